// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init and the platform services Forms needs on a phone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static bool initialized;

        /// <summary>The activity given to Init.</summary>
        public static global::Android.Content.Context Context { get; private set; }

        /// <summary>
        /// Sets up Forms as on an Android phone and makes the calling thread the UI thread (see
        /// MainLoop). A repeated call only takes the new activity and moves the UI thread to the caller.
        /// </summary>
        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Context = activity;
            MainLoop.Install();
            if (initialized)
                return;
            initialized = true;
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
            DependencyService.Register<IDeserializer, PropertyStore>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute), typeof(ExportCellAttribute) });
        }

        sealed class AndroidPlatformServices : IPlatformServices
        {
            static readonly HttpClient http = new HttpClient();

            public bool IsInvokeRequired => !MainLoop.IsMainThread;

            public string RuntimePlatform => Device.Android;

            /// <summary>
            /// Always Light here; Forms on Android reports Dark when the system's night mode is on.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => MainLoop.Post(action);

            public void StartTimer(TimeSpan interval, Func<bool> callback) => MainLoop.StartTimer(interval, callback);

            public Ticker CreateTicker() => new LoopTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

            // Android's text appearances in sp: Small 14, Medium 18, Large 22; entries default to 18.
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 18;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Caption: return 12;
                    case NamedSize.Header: return 96;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Title: return 24;
                    default:
                        return typeof(Entry).IsAssignableFrom(targetElementType) || typeof(Editor).IsAssignableFrom(targetElementType)
                            || typeof(SearchBar).IsAssignableFrom(targetElementType) ? 18 : 14;
                }
            }

            // No system colours are known by name on this phone.
            public Color GetNamedColor(string name) => Color.Default;

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri, cancellationToken);

            /// <summary>
            /// Forms on Android returns the app's isolated storage here; this stub throws, so any
            /// Forms code that needs it fails.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() =>
                throw new NotSupportedException("This phone has no isolated storage for Forms.");

            /// <summary>
            /// Only prints the address, where Forms on Android hands it to another app through an
            /// intent to open it.
            /// </summary>
            public void OpenUriAction(Uri uri) => Console.Out.WriteLine("[browser] " + uri);

            public void QuitApplication() => global::Android.Util.Log.Warn(nameof(AndroidPlatformServices), "Platform doesn't implement QuitApp");

            /// <summary>
            /// Forms on Android measures the view's native control; this stub throws for every
            /// view.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
                throw new NotSupportedException("Nothing is laid out on this phone.");
        }

        /// <summary>Animation frames every 16 ms from a main-loop timer.</summary>
        sealed class LoopTicker : Ticker
        {
            int generation;

            protected override void EnableTimer()
            {
                var mine = ++generation;
                MainLoop.StartTimer(TimeSpan.FromMilliseconds(16), () =>
                {
                    if (mine == generation)
                        SendSignals();
                    return mine == generation;
                });
            }

            protected override void DisableTimer() => generation++;
        }

        /// <summary>A 1080x1920 phone at density 3 (360x640 dp), held upright.</summary>
        sealed class PhoneInfo : DeviceInfo
        {
            public PhoneInfo() => CurrentOrientation = DeviceOrientation.Portrait;

            /// <summary>
            /// Fixed sizes, unlike Forms on Android, which reads them from the display's metrics.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 1920);

            public override Size ScaledScreenSize => new Size(360, 640);

            public override double ScalingFactor => 3;
        }

        /// <summary>Device.Styles as Android's text appearances.</summary>
        sealed class ResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                var resources = new ResourceDictionary();
                void Add(string key, double size) =>
                    resources[key] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
                Add(Device.Styles.TitleStyleKey, 22);
                Add(Device.Styles.SubtitleStyleKey, 18);
                Add(Device.Styles.BodyStyleKey, 14);
                Add(Device.Styles.CaptionStyleKey, 14);
                Add(Device.Styles.ListItemTextStyleKey, 18);
                Add(Device.Styles.ListItemDetailTextStyleKey, 14);
                return resources;
            }
        }

        /// <summary>Application.Properties, kept in "PropertyStore.forms" in the app's files folder.</summary>
        sealed class PropertyStore : IDeserializer
        {
            static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "PropertyStore.forms");

            static readonly DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

            public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.Run(() =>
            {
                if (!File.Exists(FilePath))
                    return new Dictionary<string, object>();
                using (var stream = File.OpenRead(FilePath))
                    return (IDictionary<string, object>)serializer.ReadObject(stream);
            });

            public Task SerializePropertiesAsync(IDictionary<string, object> properties) => Task.Run(() =>
            {
                using (var stream = File.Create(FilePath))
                    serializer.WriteObject(stream, new Dictionary<string, object>(properties));
            });
        }
    }
}
