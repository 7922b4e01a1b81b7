// Stands in for Xamarin.Insights: an analytics service, so nothing is sent anywhere.
namespace Xamarin
{
    public static class Insights
    {
        public static void Initialize(string apiKey, Android.Content.Context appContext)
        {
        }
    }
}
