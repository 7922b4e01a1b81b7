/*
 * Android speech for the shared ITextToSpeech interface, registered with the Forms
 * DependencyService. The first Speak creates the engine and leaves the text for OnInit; later
 * calls speak at once, flushing anything still queued.
 */
using Android.Speech.Tts;
using Xamarin.Forms;
using System.Collections.Generic;
using ELSA;
using Android.Content;
[assembly: Dependency(typeof(TextToSpeech_Android))]

namespace ELSA
{
    public class TextToSpeech_Android : Java.Lang.Object, ITextToSpeech, TextToSpeech.IOnInitListener
    {
        TextToSpeech speaker;
        string toSpeak;

        public void Speak(string text)
        {
            var context = Forms.Context;
            toSpeak = text;
            if (speaker == null)
            {
                speaker = new TextToSpeech(context, this);
            }
            else
            {
                speaker.Speak(toSpeak, QueueMode.Flush, new Dictionary<string, string>());
            }
        }

        /// <summary>
        /// On any failed status the text is dropped silently.
        /// </summary>
        public void OnInit(OperationResult status)
        {
            if (status.Equals(OperationResult.Success))
            {
                speaker.Speak(toSpeak, QueueMode.Flush, new Dictionary<string, string>());
            }
        }
    }
}
