using System.Threading.Tasks;
using Android.App;
using Android.Speech.Tts;
using Java.Util;
using TorriVo.Core;

namespace TorriVo.Droid
{
    /// <summary>
    /// Speaks through Android's text-to-speech engine, which is only usable once its OnInit has
    /// reported success.
    /// </summary>
    public class PronunciationServiceDroid : PronunciationService
    {
        private static readonly Locale EuropeanSpanish = new Locale("es", "ES");
        private static readonly Locale LatinAmericanSpanish = new Locale("es", "MX");

        private TextToSpeech _textToSpeech;

        public override async Task InitializeAsync()
        {
            var listener = new InitListener();
            _textToSpeech = new TextToSpeech(Application.Context, listener);
            var status = await listener.Initialized.Task;
            DidInitialize = status == OperationResult.Success;
        }

        /// <summary>
        /// Any Spanish voice will do: asking for one by country falls back to the language's
        /// other voices.
        /// </summary>
        public override bool CanPronounceSpanish()
        {
            return DidInitialize && _textToSpeech.IsLanguageAvailable(EuropeanSpanish) >= LanguageAvailableResult.Available;
        }

        public override Task SpeakAsync(string text, bool useEuropeanSpanish)
        {
            _textToSpeech.SetLanguage(useEuropeanSpanish ? EuropeanSpanish : LatinAmericanSpanish);
            // Flush drops anything still being spoken, so a quick second tap is not queued behind
            // the first.
            _textToSpeech.Speak(text, QueueMode.Flush, null, text);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The engine reports its start to a Java listener; this turns that into a task.
        /// </summary>
        private class InitListener : Java.Lang.Object, TextToSpeech.IOnInitListener
        {
            public TaskCompletionSource<OperationResult> Initialized { get; } = new TaskCompletionSource<OperationResult>();

            public void OnInit(OperationResult status)
            {
                Initialized.TrySetResult(status);
            }
        }
    }
}
