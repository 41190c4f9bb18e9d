using System.Collections.Generic;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace TorriVo.Core.ViewModels
{
    /// <summary>
    /// A settings screen opened from the Settings tab and shown as a table; a tapped action or Pro
    /// row runs its own command.
    /// </summary>
    public abstract class TableScreenViewModel : MvxViewModel, ITableViewModel
    {
        protected TableScreenViewModel(Theme theme)
        {
            Theme = theme;
            OnCellSelectionCommand = new MvxCommand<object>(item => (item as ActionCellViewModel)?.Command.Execute());
        }

        public Theme Theme { get; }

        public List<TableSection> Sections { get; protected set; }

        public IMvxCommand OnCellSelectionCommand { get; }

        public abstract string ScreenTitle { get; }
    }
}
