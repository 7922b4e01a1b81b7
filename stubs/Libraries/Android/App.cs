// Stands in for Mono.Android: Java.Lang.Object, Android.Runtime, Android.OS, Android.App, Android.Content (+ .PM, .Res).
// The clipboard service holds the copied text for the process's application.
using System;
using System.IO;
using System.Xml;

namespace Java.Lang
{
    /// <summary>Root of the Java-backed types.</summary>
    public class Object
    {
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Content
{
    using Android.App;
    using Android.Content.PM;
    using Android.Content.Res;

    /// <summary>
    /// App storage, assets and the manifest are read from the program's folder: assets from
    /// "Assets/", the manifest from "Properties/AndroidManifest.xml" under AppContext.BaseDirectory.
    /// </summary>
    public class Context : Java.Lang.Object
    {
        public const string ClipboardService = "clipboard";

        ClipboardManager clipboard;

        /// <summary>The clipboard is the only system service here, one per application.</summary>
        public Java.Lang.Object GetSystemService(string name)
        {
            if (name != ClipboardService)
                return null;
            var owner = Application.Context ?? this;
            return owner.clipboard ?? (owner.clipboard = new ClipboardManager());
        }

        public AssetManager Assets
        {
            get { return new AssetManager(Path.Combine(AppContext.BaseDirectory, "Assets")); }
        }

        public ContentResolver ContentResolver
        {
            get { return new ContentResolver(); }
        }

        public PackageManager PackageManager
        {
            get { return new PackageManager(); }
        }

        public string PackageName
        {
            get { return PackageManager.ReadManifest().DocumentElement.GetAttribute("package"); }
        }

        /// <summary>
        /// Creates the activity named by the intent and runs its OnCreate, as Android does when it
        /// starts an activity.
        /// </summary>
        public virtual void StartActivity(Intent intent)
        {
            // The activity is created and its OnCreate runs before StartActivity returns, and no
            // further lifecycle call follows. Android only queues the start: the new activity is
            // created after the caller's current work ends and then also gets OnStart and
            // OnResume.
            var activity = (Activity)Activator.CreateInstance(intent.ComponentType);
            activity.PerformCreate(null);
        }
    }

    public class ClipboardManager : Java.Lang.Object
    {
        ClipData primaryClip;

        internal ClipboardManager()
        {
        }

        public event EventHandler PrimaryClipChanged;

        public ClipData PrimaryClip
        {
            get { return primaryClip; }
            set
            {
                primaryClip = value;
                PrimaryClipChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>A clip of one plain-text item; its label is not kept.</summary>
    public class ClipData : Java.Lang.Object
    {
        readonly Item item;

        ClipData(Item item)
        {
            this.item = item;
        }

        public static ClipData NewPlainText(string label, string text)
        {
            return new ClipData(new Item(text));
        }

        public Item GetItemAt(int index)
        {
            // For a bad index, Android throws Java's IndexOutOfBoundsException. This stub throws
            // .NET's IndexOutOfRangeException instead.
            if (index != 0)
                throw new IndexOutOfRangeException();
            return item;
        }

        public class Item
        {
            public Item(string text)
            {
                Text = text;
            }

            public string Text { get; }
        }
    }

    public class ContentResolver
    {
        internal ContentResolver()
        {
        }
    }

    public class Intent
    {
        public Intent(Context packageContext, Type type)
        {
            ComponentType = type;
        }

        /// <summary>The activity class to start.</summary>
        public Type ComponentType { get; }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024,
    }

    [Flags]
    public enum PackageInfoFlags
    {
    }

    public class PackageInfo
    {
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
    }

    public class PackageManager
    {
        const string AndroidNs = "http://schemas.android.com/apk/res/android";

        internal PackageManager()
        {
        }

        internal static XmlDocument ReadManifest()
        {
            var doc = new XmlDocument();
            doc.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml"));
            return doc;
        }

        /// <summary>Version name and code from the manifest's android:versionName/versionCode.</summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            // packageName and flags are ignored, and the program's own manifest is always read.
            // Android throws NameNotFoundException for a package that is not installed.
            var manifest = ReadManifest().DocumentElement;
            var code = manifest.GetAttribute("versionCode", AndroidNs);
            return new PackageInfo
            {
                VersionName = manifest.GetAttribute("versionName", AndroidNs),
                VersionCode = string.IsNullOrEmpty(code) ? 0 : int.Parse(code, System.Globalization.CultureInfo.InvariantCulture),
            };
        }
    }
}

namespace Android.Content.Res
{
    public class AssetManager
    {
        readonly string root;

        internal AssetManager(string root)
        {
            this.root = root;
        }

        /// <summary>Opens an asset for reading; a missing asset throws FileNotFoundException, as on Android.</summary>
        public Stream Open(string fileName)
        {
            var path = Path.Combine(root, fileName);
            if (!File.Exists(path))
                throw new FileNotFoundException(fileName, fileName);
            return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }
    }
}

namespace Android.App
{
    using Android.Content;
    using Android.OS;
    using Android.Runtime;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ApplicationAttribute : Attribute
    {
        public bool Debuggable { get; set; }
        public Type ManageSpaceActivity { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Theme { get; set; }
        public bool NoHistory { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Application : Context
    {
        public Application(IntPtr javaReference, JniHandleOwnership transfer)
        {
            Context = this;
        }

        /// <summary>The application object of the process.</summary>
        public static Context Context { get; private set; }

        public virtual void OnCreate()
        {
        }
    }

    public class Activity : Context
    {
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        public virtual void Finish()
        {
            // Finish only marks the activity. On Android the activity is also paused and
            // destroyed, with OnPause and OnDestroy called, which never happens here.
            IsFinishing = true;
        }
    }
}
