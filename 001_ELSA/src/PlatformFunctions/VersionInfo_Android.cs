/*
 * Reports the app's version name and version code from the Android package manager, fetching the
 * package info afresh on every property read; registered for DependencyService lookup.
 */
using Android.Content.PM;
using ELSA.Services;
[assembly: Xamarin.Forms.Dependency(typeof(ELSA.PlatformFunctions.VersionInfo_Android))]

namespace ELSA.PlatformFunctions
{
	public class VersionInfo_Android : IVersinInfo
	{  
		public string AppVersion
		{
			get 
			{
				var context = Xamarin.Forms.Forms.Context;
				return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
			}
		}

		public string BuildCode
		{
			get
			{
				var context = Xamarin.Forms.Forms.Context;
				// VersionCode is an int, so it is turned into a string here.
				return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionCode.ToString();
			} 
		}
	}
}
