using System;
using System.Drawing;
using MvvmCross.ViewModels;

namespace TorriVo.Core.ViewModels
{
    /// <summary>
    /// One conjugated form in the verb profile. Excluding it sets its health to
    /// VerbFormHealth.kExcluded, which keeps it out of practice until it is restored.
    /// </summary>
    public class VerbProfileCellViewModel : MvxNotifyPropertyChanged
    {
        readonly State _state;
        readonly Theme _theme;
        readonly bool _isIrregular;

        public VerbProfileCellViewModel(State state, Theme theme, int verbFormId, string pronounLabel, string conjugatedVerb, bool canBeExcluded, bool isIrregular)
        {
            _state = state;
            _theme = theme;
            _isIrregular = isIrregular;
            VerbFormId = verbFormId;
            PronounLabel = pronounLabel;
            ConjugatedVerb = conjugatedVerb;
            CanBeExcluded = canBeExcluded;
        }

        /// <summary>
        /// Raised with the new IsExcluded value.
        /// </summary>
        public event EventHandler<bool> ExclusionChanged;

        public int VerbFormId { get; }

        public string PronounLabel { get; }

        public string ConjugatedVerb { get; }

        public bool CanBeExcluded { get; }

        /// <summary>
        /// Health 0 marks a form the learner excluded; practice stops at health 1.
        /// </summary>
        public bool IsExcluded
        {
            get => _state.HealthForVerbForm(VerbFormId).Value == VerbFormHealth.kExcluded;
            set
            {
                _state.ExcludeVerbForm(VerbFormId, value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(ExcludeRestoreLabel));
                ExclusionChanged?.Invoke(this, value);
            }
        }

        public string ExcludeRestoreLabel => Tools.GetText(nameof(VerbProfileViewModel), IsExcluded ? "rowActions.restore" : "rowActions.exclude");

        public Color BackgroundColor => _theme.Background;

        /// <summary>
        /// Forms that stray from the regular pattern stand out in the active colour.
        /// </summary>
        public Color VerbColor => _isIrregular ? _theme.Active : _theme.TableText;
    }

    /// <summary>
    /// The verb's translation, shown at the top of its profile.
    /// </summary>
    public class TranslationCellViewModel : CellViewModel
    {
        public TranslationCellViewModel(string label) : base(label)
        {
        }
    }
}
