/*
 * Returns the file URL of the Android app's asset folder as the base URL.
 */
using ELSA.Services;
[assembly: Xamarin.Forms.Dependency(typeof(ELSA.BaseUrl_Android))]

namespace ELSA
{
    public class BaseUrl_Android : IBaseUrl
    {
        public string Get()
        {
            return "file:///android_asset";
        }
    }
}
