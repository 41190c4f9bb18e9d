using System.Collections.Generic;
using MvvmCross.Commands;

namespace TorriVo.Core.ViewModels
{
    /// <summary>
    /// Groups of rhyming verbs from the rhymes queue (State.Queues), shown a line per verb and a
    /// line per tap; after a group's last line the next tap starts the next group. A line reads
    /// Spanish to translation, or the reverse when State.UseEnglishToSpanishInRhymes is set.
    /// </summary>
    public class RhymesViewModel : TabViewModel
    {
        readonly State _state;
        readonly IPronunciationService _pronunciationService;
        List<Verb> _group = new List<Verb>();

        public RhymesViewModel(State state, Theme theme, IPronunciationService pronunciationService)
            : base("tab_rhymes", theme)
        {
            _state = state;
            _pronunciationService = pronunciationService;
            ShowNextCommand = new MvxCommand(ShowNext);
        }

        /// <summary>
        /// The lines of the current group shown so far.
        /// </summary>
        public List<string> Lines { get; private set; } = new List<string>();

        public string Text => string.Join("\n", Lines);

        public string ShowNextLabel => Tools.GetText(this, "ax.showNext");

        public IMvxCommand ShowNextCommand { get; }

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            if (Lines.Count == 0)
            {
                ShowNext();
            }
        }

        void ShowNext()
        {
            var lines = new List<string>(Lines);
            if (lines.Count == _group.Count)
            {
                // Null when every rhyme length is switched off: nothing to show.
                var rhymeId = _state.Queues.NextRhymeId();
                _group = rhymeId == null ? new List<Verb>() : _state.VerbsForRhyme(rhymeId);
                lines.Clear();
            }

            if (lines.Count < _group.Count)
            {
                var verb = _group[lines.Count];
                // Always reflexive verbs are stored without "se", as Practice shows them.
                var spanish = verb.Reflexive == Reflexive.Always ? verb.Spanish + "se" : verb.Spanish;
                lines.Add(_state.UseEnglishToSpanishInRhymes ? $"{verb.Translation} — {spanish}" : $"{spanish} — {verb.Translation}");

                if (_state.AutoPronounceRhymes && _pronunciationService.CanPronounceSpanish())
                {
                    _ = _pronunciationService.SpeakAsync(spanish, _state.UseVoseo);
                }
            }

            Lines = lines;
            RaisePropertyChanged(nameof(Lines));
            RaisePropertyChanged(nameof(Text));
        }
    }
}
