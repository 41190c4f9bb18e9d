/*
 * Feeds the history RecyclerView from HistoryViewModel sections, where each section becomes a
 * header row, its items and a footer row. The base class turns flat positions into index paths.
 * GetItemViewType maps item index -1 to a header, -2 to a footer or empty placeholder, and any
 * other index to an action or record row according to the item's type. OnCreateViewHolder inflates
 * a layout for each view type, and OnBindViewHolder fills it from the same index path. Record rows
 * draw star ratings and follow theme style changes until disposed.
 */
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Card;
using System;
using System.Collections.Generic;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using MvvmCross.Plugin.Color.Platforms.Android;
using static TorriVo.Droid.ExtensionsDroid;

namespace TorriVo.Droid
{
    public class HistoryRecyclerViewAdapter : SectionedRecyclerViewAdapter
    {
        readonly HistoryViewModel _viewModel;

        /// <summary>
        /// The values are cast to and from int as RecyclerView view types, so OnCreateViewHolder
        /// and GetItemViewType must agree on them.
        /// </summary>
        public enum ItemType
        {
            Error,
            EmptyPlaceholder,
            Header,
            Footer,
            Record,
            Action
        }

        public HistoryRecyclerViewAdapter(HistoryViewModel viewModel) : base(viewModel)
        {
            _viewModel = viewModel;
        }

        /// <summary>
        /// A null section list is treated as empty and gives no rows.
        /// </summary>
        public override int NumbersOfSections()
        {
            if (_viewModel.Sections == null)
            {
                return 0;
            }
            return _viewModel.Sections.Count;
        }

        public override int RowsInSection(int sectionIndex)
        {
            // add 2 for header and footer
            return _viewModel.Sections[sectionIndex].Items.Count + 2;
        }

        public override string HeaderForSection(int sectionIndex)
        {
            return _viewModel.Sections[sectionIndex].Header;
        }

        public override string FooterForSection(int sectionIndex)
        {
            return _viewModel.Sections[sectionIndex].Footer;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            switch ((ItemType)viewType)
            {
                // A section without footer text gets this row instead of a footer. It reuses the
                // header holder with the section-header layout, and OnBindViewHolder sets no text
                // on it.
                case ItemType.EmptyPlaceholder:
                    var emptyPlaceholderView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.holder_section_header, parent, false);
                    return new HeaderViewHolder(emptyPlaceholderView, _viewModel.Theme);
                case ItemType.Header:
                    var headerView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.holder_history_header, parent, false);
                    return new HeaderViewHolder(headerView, _viewModel.Theme);
                case ItemType.Footer:
                    var footerView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.holder_section_footer, parent, false);
                    return new FooterViewHolder(footerView, _viewModel.Theme);
                case ItemType.Record:
                    var recordView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.holder_record_history, parent, false);
                    return new RecordViewHolder(recordView, _viewModel.Theme);
                case ItemType.Action:
                    var actionView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.holder_focus_action, parent, false);
                    return new ActionViewHolder(actionView, ViewModel.Theme);
                // Error has no layout here, so that type and any unknown value produce null.
                default:
                    return null;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var indexPath = GetIndexPathWithPosition(position);
            var itemType = (ItemType)GetItemViewType(position);
            // GetItem returns null for header and footer rows, so item is used only by the record
            // and action cases.
            var item = GetItem(indexPath);

            switch (itemType)
            {
                case ItemType.Header:
                    if (holder is HeaderViewHolder headerHolder)
                    {
                        if (headerHolder.Title != null)
                        {
                            // The header reads the section directly while the footer goes through
                            // FooterForSection; both give the section's stored text.
                            headerHolder.Title.Text = _viewModel.Sections[indexPath.SectionIndex].Header;
                        }
                    }
                    break;
                case ItemType.Footer:
                    if (holder is FooterViewHolder footerHolder)
                    {
                        if (footerHolder.Title != null)
                        {
                            footerHolder.Title.Text = FooterForSection(indexPath.SectionIndex);
                        }
                    }
                    break;
                case ItemType.Record:
                    // Nothing is bound when the item is not a HistoryRecord, so the holder stays
                    // as it was created.
                    if (holder is RecordViewHolder recordHolder && item is HistoryRecord record)
                    {
                        recordHolder.Setup(record.VerbForm, record.NewHealth);
                    }
                    break;
                case ItemType.Action:
                    if (holder is ActionViewHolder actionHolder)
                    {
                        actionHolder.SetViewModel(item as ActionCellViewModel);
                    }
                    break;
            }
        }

        /// <summary>
        /// Example: index path (0, -2) on a section whose Footer is null returns EmptyPlaceholder.
        /// Index path (0, 1) returns Action when that item is an ActionCellViewModel and Record
        /// otherwise.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            var indexPath = GetIndexPathWithPosition(position);

            if (indexPath.ItemIndex == -1)
            {
                return (int)ItemType.Header;
            }
            else if (indexPath.ItemIndex == -2)
            {
                if (FooterForSection(indexPath.SectionIndex) == null)
                {
                    return (int)ItemType.EmptyPlaceholder;
                }
                return (int)ItemType.Footer;
            }
            else
            {
                if (GetItem(indexPath) is ActionCellViewModel)
                {
                    return (int)ItemType.Action;
                }
                return (int)ItemType.Record;
            }
        }

        /// <summary>
        /// Header and footer paths carry negative item indexes and have no backing item, so they
        /// return null.
        /// </summary>
        public override object GetItem(IndexPath indexPath)
        {
            if (indexPath.ItemIndex >= 0)
            {
                return _viewModel.Sections[indexPath.SectionIndex].Items[indexPath.ItemIndex];
            }

            return null;
        }

        /// <summary>
        /// Row for one history record: the verb form text plus four star images, coloured from the
        /// shared Theme and recoloured whenever its style changes.
        /// </summary>
        public class RecordViewHolder : NonRecyclableHolder
        {
            readonly Theme _theme;

            readonly View _itemView;
            readonly TextView _text;
            readonly List<ImageView> _stars;

            public RecordViewHolder(View itemView, Theme theme) : base(itemView)
            {
                _itemView = itemView;
                _text = itemView.FindViewById<TextView>(Resource.Id.text);
                _stars = new List<ImageView>()
            {
                itemView.FindViewById<ImageView>(Resource.Id.star1),
                itemView.FindViewById<ImageView>(Resource.Id.star2),
                itemView.FindViewById<ImageView>(Resource.Id.star3),
                itemView.FindViewById<ImageView>(Resource.Id.star4)
            };

                _theme = theme;
            }

            /// <summary>
            /// Four stars of two halves each, filled with halfStars = 8 - health halves. Example:
            /// health 4 gives 4, so stars 1-2 full and 3-4 empty; health 5 gives 3, so star 1
            /// full, star 2 half. A health above 8 wraps the unsigned value to a large number,
            /// filling every star.
            /// </summary>
            public void Setup(string verbForm, uint health)
            {
                _text.Text = verbForm;
                // Star i covers half-steps 2i and 2i+1. It is empty if 2i is at or past halfStars,
                // half if halfStars equals 2i+1, and full otherwise. Example: halfStars 3 gives
                // star 1 full, star 2 half, and stars 3 and 4 empty.
                for (int i = 0; i < 4; i++)
                {
                    // The value does not depend on i. In unsigned arithmetic, health equal to kMax
                    // + 1 gives exactly zero, and every star is then empty.
                    uint halfStars = VerbFormHealth.kMax - health + 1;

                    var star = _stars[i];
                    if (i * 2 >= halfStars)
                    {
                        star.SetImageResource(Resource.Drawable.star_unlearned);
                    }
                    else if (((i * 2) + 1) == halfStars)
                    {
                        star.SetImageResource(Resource.Drawable.star_half_learned);
                    }
                    else
                    {
                        star.SetImageResource(Resource.Drawable.star_learned);
                    }
                }

                // Unsubscribing first keeps repeated Setup calls from stacking duplicate handlers.
                // The direct call applies the current colours before any change event arrives.
                _theme.StyleChanged -= OnThemeStyleChanged;
                OnThemeStyleChanged(_theme.Style);
                _theme.StyleChanged += OnThemeStyleChanged;
            }

            /// <summary>
            /// The style argument is not read; every colour comes from the theme's current
            /// properties, so all stars get the same SecondaryText tint.
            /// </summary>
            void OnThemeStyleChanged(ThemeStyle style)
            {
                _itemView.SetBackgroundColor(_theme.Background.ToNativeColor());
                _text.SetTextColor(_theme.TableText.ToNativeColor());
                for (int i = 0; i < 4; i++)
                {
                    _stars[i].ImageTintList = _theme.SecondaryText.ToColorStateList();
                }
            }

            /// <summary>
            /// Detaching from StyleChanged stops the theme from holding this holder through its
            /// handler and from recolouring disposed views.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    _theme.StyleChanged -= OnThemeStyleChanged;
                    _text.Dispose();
                    foreach (var star in _stars)
                    {
                        star.Dispose();
                    }
                    _stars.Clear();
                }
                base.Dispose(disposing);
            }
        }
    }
}
