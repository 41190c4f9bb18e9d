using System;
using AndroidX.RecyclerView.Widget;
using TorriVo.Core.ViewModels;

namespace TorriVo.Droid
{
    /// <summary>
    /// Base of every list adapter: the list is a run of sections, each laid out as a header row,
    /// its item rows and a footer row. A row is addressed by an index path whose item index is -1
    /// for the header and -2 for the footer; RecyclerView itself only knows flat positions.
    /// </summary>
    public abstract class SectionedRecyclerViewAdapter : RecyclerView.Adapter
    {
        public event EventHandler<ItemClickedEventArgs> OnItemClicked;

        protected SectionedRecyclerViewAdapter(ITableViewModel viewModel)
        {
            ViewModel = viewModel;
        }

        public ITableViewModel ViewModel { get; }

        public override int ItemCount
        {
            get
            {
                var count = 0;
                for (var sectionIndex = 0; sectionIndex < NumbersOfSections(); sectionIndex++)
                {
                    count += RowsInSection(sectionIndex);
                }
                return count;
            }
        }

        public virtual int NumbersOfSections() => ViewModel.Sections?.Count ?? 0;

        /// <summary>
        /// Counts the header and footer rows too, so a section of 3 items takes 5 rows.
        /// </summary>
        public virtual int RowsInSection(int sectionIndex) => ViewModel.Sections[sectionIndex].Items.Count + 2;

        public virtual string HeaderForSection(int sectionIndex) => ViewModel.Sections[sectionIndex].Header;

        public virtual string FooterForSection(int sectionIndex) => ViewModel.Sections[sectionIndex].Footer;

        /// <summary>
        /// Header and footer rows have no item.
        /// </summary>
        public virtual object GetItem(IndexPath indexPath)
            => indexPath.ItemIndex >= 0 ? ViewModel.Sections[indexPath.SectionIndex].Items[indexPath.ItemIndex] : null;

        /// <summary>
        /// Walks the sections, taking off each one's rows, until the position falls inside one:
        /// its first row is the header, its last the footer. With sections of 5 and 7 rows,
        /// position 5 is section 1's header and position 6 its item 0.
        /// </summary>
        public IndexPath GetIndexPathWithPosition(int position)
        {
            for (var sectionIndex = 0; sectionIndex < NumbersOfSections(); sectionIndex++)
            {
                var rows = RowsInSection(sectionIndex);
                if (position < rows)
                {
                    var itemIndex = position == 0 ? -1 : position == rows - 1 ? -2 : position - 1;
                    return new IndexPath(sectionIndex, itemIndex);
                }
                position -= rows;
            }
            throw new ArgumentOutOfRangeException(nameof(position));
        }

        protected void InvokeOnItemClicked(ItemClickedEventArgs args)
        {
            OnItemClicked?.Invoke(this, args);
        }

        public class IndexPath
        {
            public IndexPath(int sectionIndex, int itemIndex)
            {
                SectionIndex = sectionIndex;
                ItemIndex = itemIndex;
            }

            public int SectionIndex { get; }

            public int ItemIndex { get; }
        }

        public class ItemClickedEventArgs : EventArgs
        {
            public IndexPath IndexPath { get; set; }
        }
    }
}
