using System.Collections.Generic;
using System.Linq;
using MvvmCross.ViewModels;

namespace TorriVo.Core.ViewModels
{
    /// <summary>
    /// Explains the rating levels and how long each waits (Queues.IntervalForHealth).
    /// </summary>
    public class HelpRatingViewModel : MvxViewModel
    {
        public HelpRatingViewModel(Theme theme) => Theme = theme;

        public Theme Theme { get; }

        public string ScreenTitle => Tools.GetText(this, "title");

        public string Text => Tools.GetText(this, "text");

        /// <summary>
        /// Row i of the view fills i + 1 half boxes, as the history's stars fill 8 - health, so
        /// the rows run from health 7 (weakest) down to health 0 (excluded).
        /// </summary>
        public List<string> Intervals => Enumerable.Range(0, VerbFormHealth.kMax + 1)
            .Select(row => Tools.GetText(this, "health" + (VerbFormHealth.kMax - row)))
            .ToList();
    }
}
