/*
 * Exposes a single public string constant, ApiKey, on an internal class.
 */
using Xamarin;
using Android.Util;

namespace ELSA
{
	class XamarinInsights
	{
        public const string ApiKey = "YOUR_INSIGHTS_API_KEY";
	}
}
