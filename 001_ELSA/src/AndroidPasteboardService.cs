using System;
using ELSA.Services;
using Android.Content;
[assembly: Xamarin.Forms.Dependency(typeof(ELSA.AndroidPasteboardService))]

namespace ELSA
{
    public class AndroidPasteboardService : IPasteboardService
    {
        /// <summary>
        /// Puts the text on Android's clipboard as a plain-text clip.
        /// </summary>
        public void CopyToPasteBoard(String text)
        {
            var clipboard = (ClipboardManager)Xamarin.Forms.Forms.Context.GetSystemService(Context.ClipboardService);
            clipboard.PrimaryClip = ClipData.NewPlainText("", text);
        }
    }
}
