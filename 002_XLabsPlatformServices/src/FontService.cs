/*
 * Answers a request for font names with an empty sequence of strings.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace XLabs.Platform.Services
{
    public class FontService
    {
        public IEnumerable<string> GetFontNames()
        {
            // Each call builds a new list, so callers never share one instance.
            return new List<String>();
        }
    }
}
