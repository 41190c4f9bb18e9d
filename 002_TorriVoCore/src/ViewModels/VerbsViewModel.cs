/*
 * Builds the Verbs tab's table from State's verbs. Each rebuild filters by search text and scope,
 * sorts, and groups into sections, then raises Sections so the view reloads. The search and scope
 * setters rebuild at once, but the sort choice is read only on the next UpdateVerbList. A tapped
 * row opens the verb profile, or switches to the Pro tab for a Pro verb without Pro. Swipe toggles
 * change a verb in State without a rebuild.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace TorriVo.Core.ViewModels
{
    /// <summary>
    /// Every verb State holds, filtered by search and scope, in sections of a hundred ranks or of
    /// a first letter. Pro verbs are listed for free users too, as locked rows leading to Pro.
    /// </summary>
    public class VerbsViewModel : TabViewModel, ITableViewModel
    {
        public enum Scope
        {
            All,
            EnabledOnly,
            DisabledOnly
        }

        /// <summary>
        /// Ranks 1 to 100 form the first section, headed "1–100". Rank 250 gives (250 - 1) / 100 =
        /// 2, so its header is "201–300".
        /// </summary>
        const int kRanksPerSection = 100;

        readonly State _state;
        readonly IMvxNavigationService _navigationService;
        string _searchFilter;
        Scope _selectedScope;

        public VerbsViewModel(State state, Theme theme, IMvxNavigationService navigationService)
            : base("tab_verbs", theme)
        {
            _state = state;
            _navigationService = navigationService;
            OnCellSelectionCommand = new MvxCommand<Verb>(OnCellSelection);
            // Built here so Sections is already set when the view first binds.
            UpdateVerbList();
        }

        public List<TableSection> Sections { get; private set; }

        public IMvxCommand OnCellSelectionCommand { get; }

        public bool IsProVersion => _state.IsProVersion;

        /// <summary>
        /// Matches the Spanish infinitive or the translation, ignoring case and accents.
        /// </summary>
        public string SearchFilter
        {
            // A null filter reads as empty, which Matches treats as matching every verb.
            get => _searchFilter ?? string.Empty;
            set
            {
                // SetProperty returns false for an unchanged value, so setting the same text again
                // skips the rebuild.
                if (SetProperty(ref _searchFilter, value))
                    UpdateVerbList();
            }
        }

        /// <summary>
        /// Takes effect at the next UpdateVerbList, which the view calls after setting it.
        /// </summary>
        public bool SortAlphabetically { get; set; }

        public Scope SelectedScope
        {
            get => _selectedScope;
            set
            {
                if (SetProperty(ref _selectedScope, value))
                    UpdateVerbList();
            }
        }

        public void UpdateVerbList()
        {
            var verbs = _state.SelectVerbs().Where(verb => Matches(verb) && InScope(verb));
            // GroupBy keeps the order in which keys first appear, so sections come out in the sort
            // order. Alphabetical headers are the uppercased first character of NormalizedSpanish,
            // while rows inside a section follow the Spanish infinitive.
            Sections = SortAlphabetically
                ? verbs.OrderBy(verb => verb.Spanish, StringComparer.InvariantCulture)
                    .GroupBy(verb => verb.NormalizedSpanish.Substring(0, 1).ToUpperInvariant())
                    .Select(letter => new TableSection(letter.Key, letter))
                    .ToList()
                : verbs.OrderBy(verb => verb.Rank)
                    .GroupBy(verb => (verb.Rank - 1) / kRanksPerSection)
                    .Select(range => new TableSection($"{range.Key * kRanksPerSection + 1}–{(range.Key + 1) * kRanksPerSection}", range))
                    .ToList();
            RaisePropertyChanged(nameof(Sections));
        }

        public bool VerbIsEnabled(Verb verb) => _state.VerbIsEnabled(verb);

        /// <summary>
        /// The list is not rebuilt here: the swiped row stays and shows its new state.
        /// </summary>
        public void DisableOrEnableVerb(Verb verb) => _state.EnableVerb(verb, !_state.VerbIsEnabled(verb));

        public string GetEnableDisableLabel(Verb verb) => Tools.GetText(this, _state.VerbIsEnabled(verb) ? "rowActions.disable" : "rowActions.enable");

        bool Matches(Verb verb)
        {
            var compareInfo = CultureInfo.InvariantCulture.CompareInfo;
            // IgnoreNonSpace ignores diacritics, so "freir" finds "freír". IgnoreCase lets "SER"
            // find "ser".
            var options = CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace;
            return SearchFilter.Length == 0
                || compareInfo.IndexOf(verb.Spanish, SearchFilter, options) >= 0
                || compareInfo.IndexOf(verb.Translation, SearchFilter, options) >= 0;
        }

        bool InScope(Verb verb)
        {
            switch (SelectedScope)
            {
                case Scope.EnabledOnly: return _state.VerbIsEnabled(verb);
                case Scope.DisabledOnly: return !_state.VerbIsEnabled(verb);
                default: return true;
            }
        }

        void OnCellSelection(Verb verb)
        {
            // A locked Pro row leads to the Pro tab instead of the profile.
            if (verb.IsPro && !IsProVersion)
            {
                _navigationService.ChangePresentation(new ActivateTabHint(typeof(ProViewModel)));
                return;
            }

            // Passing this type means the profile's Practice check fails, so it opens on the
            // indicative tab.
            _navigationService.Navigate<VerbProfileViewModel, VerbProfileNavigationParameter>(new VerbProfileNavigationParameter(verb, GetType()));
        }
    }
}
