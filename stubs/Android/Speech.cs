// Stand-in for Android's text-to-speech engine: it has two Spanish voices, Spain (es-ES) and Mexico
// (es-MX), and speaks by printing "[speech] <text>".
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Java.Util;

namespace Android.Speech.Tts
{
    public enum OperationResult
    {
        Success = 0
    }

    public enum LanguageAvailableResult
    {
        NotSupported = -2,
        Available = 0,
        CountryAvailable = 1
    }

    public enum QueueMode
    {
        Flush = 0
    }

    public class TextToSpeech : Java.Lang.Object
    {
        private static readonly Locale[] _voices = { new Locale("es", "ES"), new Locale("es", "MX") };

        /// <summary>
        /// The engine starts on its own and reports to the listener later, from another thread.
        /// </summary>
        public TextToSpeech(Context context, IOnInitListener listener)
            => Task.Run(() => listener.OnInit(OperationResult.Success));

        public LanguageAvailableResult IsLanguageAvailable(Locale loc)
        {
            if (_voices.Any(voice => voice.Language == loc.Language && voice.Country == loc.Country))
                return LanguageAvailableResult.CountryAvailable;
            return _voices.Any(voice => voice.Language == loc.Language) ? LanguageAvailableResult.Available : LanguageAvailableResult.NotSupported;
        }

        public LanguageAvailableResult SetLanguage(Locale loc) => IsLanguageAvailable(loc);

        public OperationResult Speak(string text, QueueMode queueMode, Bundle @params, string utteranceId)
        {
            Console.WriteLine("[speech] " + text);
            return OperationResult.Success;
        }

        public interface IOnInitListener
        {
            void OnInit(OperationResult status);
        }
    }
}
