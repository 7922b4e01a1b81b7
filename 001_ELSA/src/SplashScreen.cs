/*
 * A launcher activity shown with the splash theme: it starts Insights, waits 100 ms, opens
 * MainActivity and then finishes. NoHistory keeps it off the back stack.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Xamarin;

namespace ELSA
{
    [Activity(Label = "ELSA mobil", MainLauncher = true,
         Theme = "@style/Theme.Splash",
         NoHistory = true, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]

    public class SplashScreen : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            Insights.Initialize(XamarinInsights.ApiKey, this);
            base.OnCreate(bundle);

            var intent = new Intent(this, typeof(MainActivity));

            // This blocks the UI thread for 100 ms before MainActivity starts.
            System.Threading.Thread.Sleep(100);
            StartActivity(intent);
            // Closes the splash so that Back from MainActivity does not return to it.
            Finish();
        }
    }
}
