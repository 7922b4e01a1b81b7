/*
 * Declares a static class marked Preserve whose static constructor refers to the Akavache SQLite
 * blob cache type, plus the Preserve attribute itself.
 */
using System;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using TinyIoC;
using ELSA.PageModels;
using ELSA.Services;
using SQLite.Net.Interop;
using ELSA.Entities;
using ELSA.Data;
using ELSA.Pages;
using Xamarin.Forms;
using Splat;
using ModernHttpClient;

namespace ELSA
{
    [Preserve]
    public static class LinkerPreserve
    {
        static LinkerPreserve()
        {
            // typeof keeps a reference to SQLitePersistentBlobCache in the code; if this
            // constructor ever runs, it throws.
            throw new Exception(typeof(Akavache.Sqlite3.SQLitePersistentBlobCache).FullName);
        }
    }

    /// <summary>
    /// An attribute with no members, used only as a marker.
    /// </summary>
    public class PreserveAttribute : System.Attribute
    {
        public PreserveAttribute()
        {
        }
    }
}
