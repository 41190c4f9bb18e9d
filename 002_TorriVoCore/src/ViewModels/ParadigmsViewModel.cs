using System.Collections.Generic;
using System.Linq;
using MvvmCross.Navigation;

namespace TorriVo.Core.ViewModels
{
    /// <summary>
    /// The paradigms practised, one switch each, grouped under the "paradigms.*.title" headings; a
    /// paradigm not purchased shows a Pro row instead. Both general switches change the rows (their
    /// names, the progressive group), so the sections are rebuilt and Sections is raised.
    /// </summary>
    public class ParadigmsViewModel : TableScreenViewModel
    {
        readonly State _state;
        readonly IMvxNavigationService _navigationService;

        public ParadigmsViewModel(State state, Theme theme, IMvxNavigationService navigationService) : base(theme)
        {
            _state = state;
            _navigationService = navigationService;
            Sections = BuildSections();
        }

        public override string ScreenTitle => Tools.GetText(nameof(SettingsViewModel), "practice.paradigms");

        List<TableSection> BuildSections()
        {
            var general = new TableSection(Tools.GetText("shared", "sectionTitles.general"), new[]
            {
                new SwitchCellViewModel(Tools.GetText(this, "general.useSpanishParadigmNames"), _state.UseSpanishParadigmNames, on =>
                {
                    _state.UseSpanishParadigmNames = on;
                    Rebuild();
                }),
                new SwitchCellViewModel(Tools.GetText(this, "general.useProgressiveParadigms"), _state.UseProgressiveParadigms, on =>
                {
                    _state.UseProgressiveParadigms = on;
                    Rebuild();
                }),
            }, Tools.GetText(this, "general.footer"));

            // Practice leaves progressive paradigms out while they are off, so their switches are
            // shown only while on.
            var paradigms = Paradigm.ValidParadigms()
                .Where(paradigm => paradigm.Mood != MoodType.Progressive || _state.UseProgressiveParadigms);
            return paradigms
                .GroupBy(GroupKey)
                .Select(group => new TableSection(Tools.GetText("paradigms", group.Key + ".title"), group.Select(Row)))
                .Prepend(general)
                .ToList();
        }

        /// <summary>
        /// Perfect tenses of the indicative and subjunctive have their own group; the negative
        /// imperative, marked perfect too, stays with the imperative.
        /// </summary>
        static string GroupKey(Paradigm paradigm)
        {
            var mood = paradigm.Mood.ToString().ToLowerInvariant();
            return paradigm.IsPerfect && paradigm.Mood != MoodType.Imperative ? mood + ".perfect" : mood;
        }

        CellViewModel Row(Paradigm paradigm)
        {
            // The imperatives carry their whole name in the mood name.
            var (tenseName, moodName) = paradigm.TenseAndMoodNames(_state.UseSpanishParadigmNames);
            var label = (tenseName.Length > 0 ? tenseName : moodName).FirstToUpper();
            if (!_state.ParadigmIsPurchased(paradigm))
                return new ProCellViewModel(label, () => _navigationService.ChangePresentation(new ActivateTabHint(typeof(ProViewModel))));
            return new SwitchCellViewModel(label, _state.ParadigmIsEnabled(paradigm), on => _state.EnableParadigm(paradigm, on));
        }

        void Rebuild()
        {
            Sections = BuildSections();
            RaisePropertyChanged(nameof(Sections));
        }
    }
}
