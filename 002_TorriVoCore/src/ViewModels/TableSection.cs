using System.Collections.Generic;
using System.Linq;
using MvvmCross.Commands;

namespace TorriVo.Core.ViewModels
{
    /// <summary>
    /// One section of a table screen: a header row, the item rows, and a footer row. A null Footer
    /// means the section ends with a plain placeholder row instead of a footer text.
    /// </summary>
    public class TableSection
    {
        public TableSection(string header, IEnumerable<object> items, string footer = null)
        {
            Header = header;
            Items = items.ToList();
            Footer = footer;
        }

        public string Header { get; }

        public List<object> Items { get; }

        public string Footer { get; }
    }

    /// <summary>
    /// A screen whose rows the theme colours.
    /// </summary>
    public interface IThemedViewModel
    {
        Theme Theme { get; }
    }

    /// <summary>
    /// A screen shown as a sectioned list. The adapters reach the theme through the table view
    /// model too, so every table is themed.
    /// </summary>
    public interface ITableViewModel : IThemedViewModel
    {
        List<TableSection> Sections { get; }

        /// <summary>
        /// Run with the item of a tapped row.
        /// </summary>
        IMvxCommand OnCellSelectionCommand { get; }
    }
}
