// Stand-in for an Android phone: starts the app as Android does and lets a person or a script use it on the console.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Runtime;
using Xamarin.Forms.Platform.Android;

namespace Phone
{
    static class Program
    {
        static int Main(string[] args)
        {
            var at = Array.IndexOf(args, "--data");
            if (at < 0 || at + 1 >= args.Length)
            {
                Console.Error.WriteLine("usage: dotnet run --project stubs/Device -- --data DIR   (commands on standard input)");
                return 2;
            }
            // The app's files folder is Environment.SpecialFolder.Personal: on Linux .NET gives
            // $XDG_DOCUMENTS_DIR (else $HOME/Documents), so both point at DIR.
            var data = Path.GetFullPath(args[at + 1]);
            Directory.CreateDirectory(data);
            Environment.SetEnvironmentVariable("HOME", data);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", data);
            Console.OutputEncoding = Encoding.UTF8;
            // The phone is set to German.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.GetCultureInfo("de-DE");
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("de-DE");

            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                using (var input = new StreamReader(Console.OpenStandardInput(), Encoding.UTF8))
                    for (string line; (line = input.ReadLine()) != null;)
                        lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            try
            {
                Launch();
                var app = FormsApplicationActivity.LoadedApplication
                    ?? throw new InvalidOperationException("The launcher activity loaded no Forms application.");
                var screen = new Screen(app);
                screen.Settle();
                screen.Print();
                while (true)
                {
                    if (lines.TryTake(out var line, 20))
                    {
                        if (Console.IsInputRedirected)
                            Console.Out.WriteLine("> " + line);
                        try
                        {
                            if (!screen.Run(line))
                                return 0;
                        }
                        catch (Refused refused)
                        {
                            Console.Out.WriteLine("?? " + refused.Message);
                        }
                        screen.Settle();
                        screen.Print();
                    }
                    else if (lines.IsCompleted)
                        return 0;
                    else if (MainLoop.RunUntilIdle() | screen.SyncLifecycle())
                    {
                        // Something happened while nobody typed: show the screen again if it changed.
                        screen.Settle();
                        screen.Print(true);
                    }
                }
            }
            catch (Exception crash)
            {
                // An exception nobody catches on the UI thread ends the app, as on Android.
                Console.Out.Flush();
                Console.Error.WriteLine("*** the app crashed: " + crash);
                return 1;
            }
        }

        /// <summary>As Android: the [Application] class is created and its OnCreate runs, then the main launcher activity starts.</summary>
        static void Launch()
        {
            var types = Assembly.Load("ELSA").GetTypes();
            var appType = types.Single(t => t.IsDefined(typeof(ApplicationAttribute), false));
            var app = (Application)Activator.CreateInstance(appType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            app.OnCreate();
            var launcher = types.Single(t => t.GetCustomAttribute<ActivityAttribute>(false)?.MainLauncher == true);
            app.StartActivity(new Intent(app, launcher));
        }
    }
}
