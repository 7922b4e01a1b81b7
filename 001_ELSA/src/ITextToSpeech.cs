/*
 * Declares a single Speak method that takes the text to speak.
 */
using Xamarin.Forms;

namespace ELSA
{
    public interface ITextToSpeech
    {
        void Speak(string text);
    }
}
