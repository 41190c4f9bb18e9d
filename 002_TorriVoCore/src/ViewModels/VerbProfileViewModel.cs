using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace TorriVo.Core.ViewModels
{
    /// <summary>
    /// One verb's conjugations, a tab per mood group. The first section holds the translation and
    /// the verb's enabled switch; then comes a section per paradigm with a row per pronoun.
    /// </summary>
    public class VerbProfileViewModel : MvxViewModel<VerbProfileNavigationParameter>, ITableViewModel
    {
        /// <summary>
        /// The order of the view's tabs: a tab's position is cast to this.
        /// </summary>
        public enum Selection
        {
            Indicative,
            Subjunctive,
            Others
        }

        static readonly string[] _pronounLabels = { "yo", "tú", "él, ella, usted", "nosotros", "vosotros", "ellos, ellas, ustedes" };

        readonly State _state;
        readonly IPronunciationService _pronunciationService;
        Verb _verb;
        Type _sourceViewModelType;
        Selection _selectedSegment;
        List<Paradigm> _paradigms;

        public VerbProfileViewModel(State state, Theme theme, IPronunciationService pronunciationService)
        {
            _state = state;
            _pronunciationService = pronunciationService;
            Theme = theme;
            OnCellSelectionCommand = new MvxCommand<object>(Pronounce);
        }

        public Theme Theme { get; }

        public List<TableSection> Sections { get; private set; }

        /// <summary>
        /// A tapped form is spoken, when a Spanish voice is there.
        /// </summary>
        public IMvxCommand OnCellSelectionCommand { get; }

        public string Title => _verb.Reflexive == Reflexive.Always ? _verb.Spanish + "se" : _verb.Spanish;

        public List<string> MoodTitles => new List<string>
        {
            Tools.GetText(this, "moodSwitch.indicative"),
            Tools.GetText(this, "moodSwitch.subjunctive"),
            Tools.GetText(this, "moodSwitch.others")
        };

        public Selection SelectedSegment
        {
            get => _selectedSegment;
            set
            {
                _selectedSegment = value;
                UpdateSections();
            }
        }

        public override void Prepare(VerbProfileNavigationParameter parameter)
        {
            _verb = parameter.Verb;
            _sourceViewModelType = parameter.SourceViewModelType;
            _state.AddConjugationsToVerb(_verb);

            // Opened from Practice on the card's verb, the profile starts on the card's mood.
            var current = Conjugation.PropertiesFromId(_state.Queues.CurrentVerbFormId);
            SelectedSegment = IsFromPractice && current.verbId == _verb.Id ? SegmentForMood(current.mood) : Selection.Indicative;
        }

        /// <summary>
        /// The section of the paradigm on the Practice card, or -1 when not opened from Practice
        /// on this verb, or when that paradigm is in another tab.
        /// </summary>
        public int FindCurrentVerbSection()
        {
            var (verbId, mood, tense, isPerfect, _) = Conjugation.PropertiesFromId(_state.Queues.CurrentVerbFormId);
            if (!IsFromPractice || verbId != _verb.Id)
            {
                return -1;
            }

            var index = _paradigms.IndexOf(Paradigm.Get(mood, tense, isPerfect));
            // Paradigm sections follow the translation section.
            return index < 0 ? -1 : index + 1;
        }

        bool IsFromPractice => _sourceViewModelType == typeof(PracticeViewModel);

        static Selection SegmentForMood(MoodType mood)
        {
            switch (mood)
            {
                case MoodType.Indicative: return Selection.Indicative;
                case MoodType.Subjunctive: return Selection.Subjunctive;
                default: return Selection.Others;
            }
        }

        void UpdateSections()
        {
            var verb = _verb;
            var enabledSwitch = new SwitchCellViewModel(Tools.GetText(this, "enabledSwitch"), _state.VerbIsEnabled(verb), isOn => _state.EnableVerb(verb, isOn));
            Sections = new List<TableSection>
            {
                new TableSection(null, new object[] { new TranslationCellViewModel(verb.Translation), enabledSwitch }, Tools.GetText(this, "rowActions.hint"))
            };

            _paradigms = Paradigm.ValidParadigms().FindAll(paradigm => SegmentForMood(paradigm.Mood) == _selectedSegment);
            var pronouns = _state.EnabledPronouns;
            foreach (var paradigm in _paradigms)
            {
                var conjugation = verb.GetConjugation(paradigm);
                var cells = new List<VerbProfileCellViewModel>();
                foreach (var pronoun in Enum.GetValues<PronounType>().Where(pronouns.Contains))
                {
                    if (!paradigm.HasPronoun(pronoun))
                        continue;
                    cells.Add(new VerbProfileCellViewModel(_state, Theme, Conjugation.ResolveId(verb.Id, paradigm, pronoun),
                        PronounLabel(paradigm, pronoun), conjugation.VerbFormForPronoun(pronoun),
                        _state.ParadigmIsPurchased(paradigm), !verb.IsRegular(paradigm, pronoun)));
                }
                Sections.Add(new TableSection(SectionHeader(paradigm), cells));
            }

            RaisePropertyChanged(nameof(Sections));
        }

        string SectionHeader(Paradigm paradigm)
        {
            var (tenseName, moodName) = paradigm.TenseAndMoodNames(_state.UseSpanishParadigmNames);
            // Indicative and subjunctive share their tab's mood; the Others tab mixes moods, so
            // its headers name the mood too.
            if (string.IsNullOrEmpty(tenseName))
                return moodName.FirstToUpper();
            if (paradigm.Mood == MoodType.Progressive)
                return $"{tenseName} {moodName}".FirstToUpper();
            return tenseName.FirstToUpper();
        }

        static string PronounLabel(Paradigm paradigm, PronounType pronoun)
        {
            // Commands address usted and ustedes, not él or ellos.
            if (paradigm.Mood == MoodType.Imperative && pronoun == PronounType.El)
                return "usted";
            if (paradigm.Mood == MoodType.Imperative && pronoun == PronounType.Ellos)
                return "ustedes";
            return _pronounLabels[(int)pronoun];
        }

        void Pronounce(object item)
        {
            if (item is VerbProfileCellViewModel cell && _pronunciationService.CanPronounceSpanish())
            {
                _ = _pronunciationService.SpeakAsync(cell.ConjugatedVerb, _state.UseVoseo);
            }
        }
    }
}
