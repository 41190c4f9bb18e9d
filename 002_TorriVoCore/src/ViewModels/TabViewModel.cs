using MvvmCross.ViewModels;

namespace TorriVo.Core.ViewModels
{
    /// <summary>
    /// A screen shown as a bottom tab; its name is the "tab.name" text of the derived type.
    /// </summary>
    public abstract class TabViewModel : MvxViewModel
    {
        /// <param name="id">Names the tab; the root screen finds tabs by their type, so it is not kept.</param>
        protected TabViewModel(string id, Theme theme)
        {
            Theme = theme;
        }

        public Theme Theme { get; }

        public string TabName => Tools.GetText(this, "tab.name");
    }
}
