/*
 * Android activity that starts Xamarin.Forms and loads the App. Its ConfigurationChanges let
 * rotation and resizes reach the running activity instead of recreating it.
 */
using Android.App;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace ELSA
{
    /// <summary>
    /// Hosts the Forms application; started by the splash screen.
    /// </summary>
    [Activity(Label = "ELSA mobil",
         ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]

    public class MainActivity : FormsApplicationActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Forms has to be initialised before LoadApplication receives the App.
            global::Xamarin.Forms.Forms.Init(this, bundle);
            LoadApplication(new App());
        }
    }
}
