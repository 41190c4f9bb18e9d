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
        // The lines of the current group shown so far.
        readonly List<string> _lines = new List<string>();

        public RhymesViewModel(State state, Theme theme, IPronunciationService pronunciationService)
            : base("tab_rhymes", theme)
        {
            _state = state;
            _pronunciationService = pronunciationService;
            ShowNextCommand = new MvxCommand(ShowNext);
        }

        public string Text => string.Join("\n", _lines);

        public string ShowNextLabel => Tools.GetText(this, "ax.showNext");

        public IMvxCommand ShowNextCommand { get; }

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            if (_lines.Count == 0)
            {
                ShowNext();
            }
        }

        void ShowNext()
        {
            if (_lines.Count == _group.Count)
            {
                // Null when every rhyme length is switched off: nothing to show.
                var rhymeId = _state.Queues.NextRhymeId();
                _group = rhymeId == null ? new List<Verb>() : _state.VerbsForRhyme(rhymeId);
                _lines.Clear();
            }

            if (_lines.Count < _group.Count)
            {
                var verb = _group[_lines.Count];
                // Always reflexive verbs are stored without "se", as Practice shows them.
                var spanish = verb.Reflexive == Reflexive.Always ? verb.Spanish + "se" : verb.Spanish;
                _lines.Add(_state.UseEnglishToSpanishInRhymes ? $"{verb.Translation} — {spanish}" : $"{spanish} — {verb.Translation}");

                if (_state.AutoPronounceRhymes && _pronunciationService.CanPronounceSpanish())
                {
                    _ = _pronunciationService.SpeakAsync(spanish, _state.UseVoseo);
                }
            }

            RaisePropertyChanged(nameof(Text));
        }
    }
}
