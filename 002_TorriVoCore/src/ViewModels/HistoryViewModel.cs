using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Navigation;

namespace TorriVo.Core.ViewModels
{
    /// <summary>
    /// The practice answers, newest first, a section per local day. The first section holds the row
    /// that explains the rating levels, so with no answers it is the only section left.
    /// </summary>
    public class HistoryViewModel : TableScreenViewModel
    {
        public HistoryViewModel(State state, Theme theme, IMvxNavigationService navigationService) : base(theme)
        {
            var helpRow = new ActionCellViewModel(Tools.GetText(nameof(HelpRatingViewModel), "title"),
                () => navigationService.Navigate<HelpRatingViewModel>());
            Sections = new List<TableSection> { new TableSection(null, new[] { helpRow }) };

            var days = state.SelectPracticeHistory()
                .OrderByDescending(record => record.Timestamp)
                .ThenByDescending(record => record.Id)
                .GroupBy(record => TimeTools.LocalDateTimeFromUtcTimestamp(record.Timestamp).Date);
            foreach (var day in days)
            {
                var header = day.Key == DateTime.Today ? Tools.GetText(this, "today") : day.Key.ToLongDateString();
                Sections.Add(new TableSection(header, day));
            }
        }

        public override string ScreenTitle => Tools.GetText(this, "title");
    }
}
