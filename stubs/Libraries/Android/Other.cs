// Stands in for Mono.Android: Android.Provider, Android.Util, Android.Speech.Tts, Android.Views, Android.Widget, Android.Text, Android.Graphics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Android.Provider
{
    using Android.Content;

    public class Settings
    {
        public class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>
            /// AndroidId: 16 lowercase hex digits, made once per app storage folder (the Personal
            /// folder) and kept there in ".android_id". Other names are unknown settings: null.
            /// </summary>
            public static string GetString(ContentResolver resolver, string name)
            {
                if (name != AndroidId)
                    return null;

                var folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                var file = Path.Combine(folder, ".android_id");
                lock (typeof(Secure))
                {
                    if (File.Exists(file))
                    {
                        var kept = File.ReadAllText(file).Trim();
                        if (kept.Length == 16)
                            return kept;
                    }
                    var bytes = new byte[8];
                    System.Security.Cryptography.RandomNumberGenerator.Fill(bytes);
                    var id = Convert.ToHexString(bytes).ToLowerInvariant();
                    Directory.CreateDirectory(folder);
                    File.WriteAllText(file, id);
                    return id;
                }
            }
        }
    }
}

namespace Android.Util
{
    /// <summary>Logcat: one line "P/tag: msg" on standard error.</summary>
    public class Log
    {
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Warn(string tag, string msg) => Write("W", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);

        static int Write(string priority, string tag, string msg)
        {
            Console.Error.WriteLine(priority + "/" + tag + ": " + msg);
            return 0;
        }
    }
}

namespace Android.Speech.Tts
{
    using Android.Content;

    public enum OperationResult
    {
        Success = 0,
    }

    public enum QueueMode
    {
        Flush = 0,
    }

    /// <summary>The phone prints what it would say: "[speech] text" on standard output.</summary>
    public class TextToSpeech : Java.Lang.Object
    {
        public interface IOnInitListener
        {
            void OnInit(OperationResult status);
        }

        /// <summary>
        /// The engine is ready at once. As on Android, OnInit is delivered after the constructor has
        /// returned (posted to the caller's main loop), so the caller has its engine when OnInit runs.
        /// </summary>
        public TextToSpeech(Context context, IOnInitListener listener)
        {
            var loop = SynchronizationContext.Current;
            if (loop != null)
                loop.Post(_ => listener.OnInit(OperationResult.Success), null);
            else
                Task.Run(() => listener.OnInit(OperationResult.Success));
        }

        public OperationResult Speak(string text, QueueMode queueMode, IDictionary<string, string> @params)
        {
            Console.Out.WriteLine("[speech] " + text);
            return OperationResult.Success;
        }
    }
}

namespace Android.Text
{
    public class TextUtils
    {
        public sealed class TruncateAt
        {
            readonly string name;

            TruncateAt(string name)
            {
                this.name = name;
            }

            public static TruncateAt End { get; } = new TruncateAt("END");

            public override string ToString() => name;
        }
    }
}

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        int left, top, right, bottom;

        public class LayoutChangeEventArgs : EventArgs
        {
            internal LayoutChangeEventArgs(int top, int bottom)
            {
                Top = top;
                Bottom = bottom;
            }

            public int Top { get; }
            public int Bottom { get; }
        }

        public event EventHandler<LayoutChangeEventArgs> LayoutChange;

        /// <summary>Places the view; raises LayoutChange when its bounds change, as Android does.</summary>
        public void Layout(int l, int t, int r, int b)
        {
            if (l == left && t == top && r == right && b == bottom)
                return;
            left = l; top = t; right = r; bottom = b;
            LayoutChange?.Invoke(this, new LayoutChangeEventArgs(t, b));
        }
    }
}

namespace Android.Widget
{
    using Android.Text;

    public class TextView : Android.Views.View
    {
        public TextUtils.TruncateAt Ellipsize { get; set; }

        /// <summary>Height of one line in pixels (Android's default text at a typical density).</summary>
        public int LineHeight { get; } = 40;

        public int MaxLines { get; private set; } = int.MaxValue;

        public virtual void SetMaxLines(int maxLines)
        {
            MaxLines = maxLines;
        }
    }
}

namespace Android.Graphics
{
    // Imported by the app but nothing from it is used; a type makes the namespace exist.
    internal static class NamespacePlaceholder
    {
    }
}
