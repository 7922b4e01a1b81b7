using System;
using ELSA.Services;
[assembly: Xamarin.Forms.Dependency(typeof(ELSA.AndroidPasteboardService))]

namespace ELSA
{
    public class AndroidPasteboardService : IPasteboardService
    {
        /// <summary>
        /// Does nothing on Android; the text is dropped.
        /// </summary>
        public void CopyToPasteBoard(String text)
        {
        }
    }
}
