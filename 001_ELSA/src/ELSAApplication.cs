/*
 * Runs once at application start-up to copy bundled files out of the APK's asset store into
 * writable storage. The SQLite database goes to a path derived from the current Mandant setting
 * and is copied only if no file exists there yet, so existing data is never replaced. Six HTML,
 * CSS and PNG files go to the Personal folder and are copied when missing or when a creation-time
 * comparison holds. Each asset is opened and closed once before its check, so an asset missing
 * from the package throws before its output file is created.
 */
using System;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.OS;
using ELSA.Data;
using System.IO;
using Android.Content.Res;

namespace ELSA
{
    /// <summary>
    /// Registers this class as the manifest's application class; ManageSpaceActivity sends the
    /// system's manage-space button to MainActivity.
    /// </summary>
    [Application(Debuggable = false, ManageSpaceActivity = typeof(MainActivity))]
    public class ELSAApplication : Application
    {
        /// <summary>
        /// Xamarin.Android needs this handle constructor to wrap the Java-created application
        /// instance.
        /// </summary>
        public ELSAApplication(IntPtr handle, JniHandleOwnership ownerShip) : base(handle, ownerShip)
        {

        }

        public override void OnCreate()
        {
            // The base call comes first, and all the copying below finishes before any activity
            // starts.
            base.OnCreate();

            var path = ELSADatabaseService.DestinationPath(Settings.Instance.Mandant);
            // Probe open: throws if the asset is missing, before the destination file is touched.
            Stream file = Application.Context.Assets.Open("elsa.sqlite");
            file.Close();

            if (File.Exists(path) == false)
            {
                using (Stream assetInputStream = this.Assets.Open("elsa.sqlite"))
                using (Stream localOut = File.Create(path))
                {
                    // Both using blocks dispose their streams, which flushes and closes the new
                    // file even if CopyTo throws.
                    assetInputStream.CopyTo(localOut);
                    assetInputStream.Close();
                }
            }

            // On Android the Personal folder maps to the app's private files directory, so these
            // copies need no storage permission.
            string path_folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            String imprintPath = System.IO.Path.Combine(path_folder, "local.html");
            String logoPath = System.IO.Path.Combine(path_folder, "logo.png");
            String pathCSS = System.IO.Path.Combine(path_folder, "imprint_default.css");
            String helpPath = System.IO.Path.Combine(path_folder, "help.html");
            String helpPangePath = System.IO.Path.Combine(path_folder, "help.css");
            String settingsIconPath = System.IO.Path.Combine(path_folder, "small_settings_black.png");


            AssetManager assets = Application.Context.Assets;

            Stream imprint_in = assets.Open("local.html");
            imprint_in.Close();

            // Copies when the local file is missing, or when the creation time of the relative
            // name is earlier than that of the local copy; otherwise the existing copy stays.
            if (!File.Exists(imprintPath) || File.GetCreationTime("local.html") < File.GetCreationTime(imprintPath))
            {

                using (Stream imprint_in2 = this.Assets.Open("local.html"))
                using (Stream imprint_out = File.Create(imprintPath))
                {
                    imprint_in2.CopyTo(imprint_out);
                    imprint_in2.Close();
                }
            }

            // The logo, both style sheets, the help page and the settings icon repeat the same
            // probe-then-copy pattern with their own asset names.
            Stream logo_in = assets.Open("logo.png");
            logo_in.Close();
            if (!File.Exists(logoPath) || File.GetCreationTime("logo.png") < File.GetCreationTime(logoPath))
            {
                using (Stream logo_in2 = this.Assets.Open("logo.png"))
                using (Stream logo_out = File.Create(logoPath))
                {
                    logo_in2.CopyTo(logo_out);
                    logo_in2.Close();
                }
            }

            Stream css_in = assets.Open("imprint_default.css");
            css_in.Close();

            if (!File.Exists(pathCSS) || File.GetCreationTime("imprint_default.css") < File.GetCreationTime(pathCSS))
            {
                using (Stream csss_in2 = this.Assets.Open("imprint_default.css"))
                using (Stream csss_out = File.Create(pathCSS))
                {
                    csss_in2.CopyTo(csss_out);
                    csss_in2.Close();
                }
            }

            Stream help_in = assets.Open("help.html");
            help_in.Close();

            if (!File.Exists(helpPath) || File.GetCreationTime("help.html") < File.GetCreationTime(helpPath))
            {
                using (Stream help_in2 = this.Assets.Open("help.html"))
                using (Stream help_out = File.Create(helpPath))
                {
                    help_in2.CopyTo(help_out);
                    help_in2.Close();
                }
            }

            Stream csshelp_in = assets.Open("help.css");
            csshelp_in.Close();

            if (!File.Exists(helpPangePath) || File.GetCreationTime("help.css") < File.GetCreationTime(helpPangePath))
            {
                using (Stream csshelp_in2 = this.Assets.Open("help.css"))
                using (Stream csshelp_out = File.Create(helpPangePath))
                {
                    csshelp_in2.CopyTo(csshelp_out);
                    csshelp_in2.Close();
                }
            }

            Stream settings_in = assets.Open("small_settings_black.png");
            settings_in.Close();

            if (!File.Exists(settingsIconPath) || File.GetCreationTime("small_settings_black.png") < File.GetCreationTime(settingsIconPath))
            {
                using (Stream settings_in2 = this.Assets.Open("small_settings_black.png"))
                using (Stream settings_out = File.Create(settingsIconPath))
                {
                    settings_in2.CopyTo(settings_out);
                    settings_in2.Close();
                }
            }
        }
    }
}
