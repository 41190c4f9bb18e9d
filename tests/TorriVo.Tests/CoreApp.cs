/*
 * Tests get a running core from one object. Its constructor points HOME at a temp folder and runs
 * MvxSetup's Initialize, which asks this class for the App, for the view presenter (itself) and,
 * last of all, to register a speech service. Show, ChangePresentation and Close then only update
 * the Shown and Hints lists. The speech service answers from CanSpeak and writes to Spoken, so
 * tests read navigation and speech from these members.
 */
using MvvmCross;
using MvvmCross.Core;
using MvvmCross.Presenters;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;
using TorriVo.Core;

// Settings and data live in HOME, which every test sets anew: no two tests may run at once.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TorriVo.Tests
{
    /// <summary>
    /// Starts the core as the app does (App's registrations) over a fresh HOME, with a presenter
    /// that records what it is asked to show.
    /// </summary>
    public class CoreApp : MvxSetup, IMvxViewPresenter
    {
        public List<IMvxViewModel> Shown { get; } = new List<IMvxViewModel>();
        public List<MvxPresentationHint> Hints { get; } = new List<MvxPresentationHint>();
        public List<string> Spoken { get; } = new List<string>();
        public bool CanSpeak { get; set; } = true;

        public CoreApp(string home = null)
        {
            // A test passes its own folder when it has put preferences there before the app
            // starts.
            Home = home ?? Directory.CreateTempSubdirectory("torrivo").FullName;
            // This is set before Initialize, so the App's startup already reads this folder.
            Environment.SetEnvironmentVariable("HOME", Home);
            Initialize();
        }

        public string Home { get; }

        public State State => Mvx.IoCProvider.Resolve<State>();

        /// <summary>
        /// Each call builds a new instance, with its constructor arguments resolved from the
        /// container.
        /// </summary>
        public T Create<T>() where T : class => Mvx.IoCProvider.IoCConstruct<T>();

        protected override MvxApplication CreateApp() => new App();

        protected override IMvxViewPresenter CreateViewPresenter() => this;

        protected override void InitializeLastChance()
            => Mvx.IoCProvider.RegisterSingleton<IPronunciationService>(new TestSpeech(this));

        public Task<bool> Show(MvxViewModelRequest request)
        {
            Shown.Add(request.ViewModelInstance);
            return Task.FromResult(true);
        }

        public Task<bool> ChangePresentation(MvxPresentationHint hint)
        {
            Hints.Add(hint);
            return Task.FromResult(true);
        }

        public Task<bool> Close(IMvxViewModel viewModel)
        {
            // Removing a view model that was never shown still reports true.
            Shown.Remove(viewModel);
            return Task.FromResult(true);
        }

        class TestSpeech : PronunciationService
        {
            readonly CoreApp _app;
            public TestSpeech(CoreApp app) => _app = app;
            public override Task InitializeAsync() => Task.CompletedTask;
            /// <summary>
            /// CanSpeak is read on every call, so a test can switch speech on between two commands.
            /// </summary>
            public override bool CanPronounceSpanish() => _app.CanSpeak;
            public override Task SpeakAsync(string text, bool useEuropeanSpanish)
            {
                _app.Spoken.Add(text);
                return Task.CompletedTask;
            }
        }
    }
}
