/*
 * Builds a device identifier from the Android ID by turning letters a to f into digits 0 to 5,
 * keeping the first 12 characters and prefixing "a".
 */
using System;
using System.Text;
using ELSA.Services;
using Android.Provider;
[assembly: Xamarin.Forms.Dependency(typeof(ELSA.AndroidDeviceService))]

namespace ELSA
{
	public class AndroidDeviceService : IDeviceService
	{
		public string GetIdentifier()
		{
			var id = Android.Provider.Settings.Secure.GetString(Xamarin.Forms.Forms.Context.ContentResolver, Settings.Secure.AndroidId);
			id = id.Replace("a", "0");
			id = id.Replace("b", "1");
			id = id.Replace("c", "2");
			id = id.Replace("d", "3");
			id = id.Replace("e", "4");
			id = id.Replace("f", "5");

			// Substring needs at least 12 characters, so the result is always 13 characters long.
			id = id.Substring(0,12);

			return "a" + id;
		}
	}
}
