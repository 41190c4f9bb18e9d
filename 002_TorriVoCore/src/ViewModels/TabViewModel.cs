using MvvmCross.ViewModels;

namespace TorriVo.Core.ViewModels
{
    /// <summary>
    /// A screen shown as a bottom tab; its name is the "tab.name" text of the derived type.
    /// </summary>
    public abstract class TabViewModel : MvxViewModel
    {
        protected TabViewModel(string id, Theme theme)
        {
            Id = id;
            Theme = theme;
        }

        public string Id { get; }

        public Theme Theme { get; }

        public string TabName => Tools.GetText(this, "tab.name");
    }
}
