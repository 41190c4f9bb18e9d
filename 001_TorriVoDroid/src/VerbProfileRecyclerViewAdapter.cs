/*
 * Feeds the verb profile screen's RecyclerView from the view model's sections, each laid out as a
 * header row, its items and a footer row. The sectioned base class turns a flat position into an
 * IndexPath. GetItemViewType picks a row kind from it, OnCreateViewHolder inflates the matching
 * layout, and OnBindViewHolder fills the holder. Verb rows restyle themselves by listening to
 * their cell view model and the theme, and report taps through the base class's item-clicked
 * event.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using TorriVo.Core.ViewModels;
using MvvmCross.Plugin.Color.Platforms.Android;
using TorriVo.Core;

namespace TorriVo.Droid
{
    public class VerbProfileRecyclerViewAdapter : SectionedRecyclerViewAdapter
    {
        private readonly VerbProfileViewModel _viewModel;

        /// <summary>
        /// Cast to and from int as RecyclerView view types, so the member order fixes those
        /// numbers.
        /// </summary>
        public enum ItemType
        {
            Error,
            EmptyPlaceholder,
            Header,
            Footer,
            Verb,
            Switch,
            Translation,
        }

        public VerbProfileRecyclerViewAdapter(VerbProfileViewModel viewModel) : base(viewModel)
        {
            _viewModel = viewModel;
        }

        /// <summary>
        /// A null Sections list counts as no sections.
        /// </summary>
        public override int NumbersOfSections() => _viewModel.Sections?.Count ?? 0;

        /// <summary>
        /// Two extra rows per section for header and footer; a section with 3 items gives 5 rows.
        /// </summary>
        public override int RowsInSection(int sectionIndex) => _viewModel.Sections[sectionIndex].Items.Count + 2;

        public override string HeaderForSection(int sectionIndex) => _viewModel.Sections[sectionIndex].Header;

        public override string FooterForSection(int sectionIndex) => _viewModel.Sections[sectionIndex].Footer;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            switch ((ItemType) viewType)
            {
                case ItemType.EmptyPlaceholder:
                    // Placeholders reuse HeaderViewHolder with an empty layout, and nothing is
                    // bound to them later.
                    return new HeaderViewHolder(
                        LayoutInflater.From(parent.Context).Inflate(Resource.Layout.EmptyItem, parent, false), _viewModel.Theme);
                case ItemType.Header:
                    return new HeaderViewHolder(
                        LayoutInflater.From(parent.Context).Inflate(Resource.Layout.HeaderItem, parent, false), _viewModel.Theme);
                case ItemType.Footer:
                    return new FooterViewHolder(
                        LayoutInflater.From(parent.Context).Inflate(Resource.Layout.FooterItem, parent, false), _viewModel.Theme);
                case ItemType.Verb:
                    return new VerbViewHolder(
                        LayoutInflater.From(parent.Context).Inflate(Resource.Layout.VerbItemLayout, parent, false), _viewModel.Theme);
                case ItemType.Switch:
                    return new SwitchViewHolder(
                        LayoutInflater.From(parent.Context).Inflate(Resource.Layout.SwitchCell, parent, false), _viewModel.Theme);
                case ItemType.Translation:
                    return new TranslationViewHolder(
                        LayoutInflater.From(parent.Context).Inflate(Resource.Layout.TranslationItem, parent, false), _viewModel.Theme);
                default:
                    // Any other view type, Error included, gets no holder.
                    return null;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Index path and type are worked out from the position again, so binding follows the
            // view model's current sections.
            var indexPath = GetIndexPathWithPosition(position);
            var itemType = (ItemType)GetItemViewType(position);
            var item = GetItem(indexPath);
            switch (itemType)
            {
                case ItemType.Header:
                    // The pattern check skips binding if the holder has no title view.
                    if ((holder as HeaderViewHolder).Title is TextView title)
                    {
                        title.Text = _viewModel.Sections[indexPath.SectionIndex].Header;
                    }
                    return;

                case ItemType.Footer:
                    if ((holder as FooterViewHolder).Title is TextView footer)
                    {
                        footer.Text = FooterForSection(indexPath.SectionIndex);
                    }

                    return;

                // The click callback captures this bind's index path, so a reused holder reports
                // the row it now shows.
                case ItemType.Verb:
                    (holder as VerbViewHolder).ClickAction = () => InvokeOnItemClicked(new ItemClickedEventArgs {IndexPath = indexPath});
                    (holder as VerbViewHolder).SetViewModel((VerbProfileCellViewModel) item);
                    return;
                
                case ItemType.Switch:
                    (holder as SwitchViewHolder).SetViewModel(item as SwitchCellViewModel);
                    return;

                case ItemType.Translation:
                    (holder as TranslationViewHolder).SetViewModel(item as TranslationCellViewModel);
                    return;
            }
        }

        public override int GetItemViewType(int position)
        {
            var indexPath = GetIndexPathWithPosition(position);


            // ItemIndex -1 marks a section's header row; the first section shows a placeholder
            // instead of a header.
            if (indexPath.ItemIndex == -1)
            {
                return indexPath.SectionIndex != 0 ? (int)ItemType.Header : (int)ItemType.EmptyPlaceholder;
            }

            // ItemIndex -2 marks the footer row; a null footer gives a placeholder instead.
            if (indexPath.ItemIndex == -2)
            {
                return FooterForSection(indexPath.SectionIndex) == null ? (int)ItemType.EmptyPlaceholder : (int)ItemType.Footer;
            }
            
            // Item rows are typed by their cell view model, and anything that is neither a switch
            // nor a translation is treated as a verb.
            var item = GetItem(indexPath);
            if (item is SwitchCellViewModel)
            {
                return (int)ItemType.Switch;
            }

            if (item is TranslationCellViewModel)
            {
                return (int)ItemType.Translation;
            }

            return (int)ItemType.Verb;
        }

        public override object GetItem(IndexPath indexPath)
        {
            // Header and footer positions have negative item indexes and return null.
            return indexPath.ItemIndex >= 0 ? _viewModel.Sections[indexPath.SectionIndex].Items[indexPath.ItemIndex] : null;
        }

        /// <summary>
        /// Shows one pronoun and its conjugated form, restyling when its cell's exclusion or the
        /// theme style changes.
        /// </summary>
        internal class VerbViewHolder : ClickableViewHolder
        {
            private readonly Theme _theme;
            private VerbProfileCellViewModel _viewModel;

            public TextView Pronoun { get; }
            public TextView Conjugation { get; }

            /// <summary>
            /// Both read from the bound cell view model, so they can only be used after
            /// SetViewModel.
            /// </summary>
            public bool CanBeSwiped => _viewModel.CanBeExcluded;

            public string ExcludeRestoreLabel => _viewModel.ExcludeRestoreLabel;
            
            public VerbViewHolder(View itemView, Theme theme) : base(itemView)
            {
                Pronoun = itemView.FindViewById<TextView>(Resource.Id.pronoun);
                Conjugation = itemView.FindViewById<TextView>(Resource.Id.conjugation);
                
                _theme = theme;
            }

            public void SetViewModel(VerbProfileCellViewModel viewModel)
            {
                // The view model bound before, or this one bound again, lets go of this holder, so
                // each binding leaves one subscription.
                if (_viewModel != null)
                    _viewModel.ExclusionChanged -= OnExclusionChanged;
                _viewModel = viewModel;
                Pronoun.Text = _viewModel.PronounLabel;
                Conjugation.Text = _viewModel.ConjugatedVerb;

                // Removing before adding keeps exactly one theme subscription however often the
                // holder is rebound.
                _theme.StyleChanged -= OnThemeStyleChanged;

                // Styling runs before subscribing, so the first paint shows the new view model's
                // state.
                UpdateStyle();
                
                _viewModel.ExclusionChanged += OnExclusionChanged;
                _theme.StyleChanged += OnThemeStyleChanged;
            }

            private void OnThemeStyleChanged(ThemeStyle style)
            {
                UpdateStyle();
            }

            private void OnExclusionChanged(object sender, bool e)
            {
                UpdateStyle();
            }
            
            private void UpdateStyle()
            {
                // Background and verb colour come from the cell, and the pronoun colour comes from
                // the theme.
                ItemView.SetBackgroundColor(_viewModel.BackgroundColor.ToNativeColor());
                Pronoun.SetTextColor(_theme.SecondaryText.ToNativeColor());
                Conjugation.SetTextColor(_viewModel.VerbColor.ToNativeColor());

                // Excluded rows get strike-through on both labels; bit operations set or clear
                // only that flag and leave the other paint flags as they were.
                if (_viewModel.IsExcluded)
                {
                    Pronoun.PaintFlags |= PaintFlags.StrikeThruText;
                    Conjugation.PaintFlags |= PaintFlags.StrikeThruText;
                }
                else
                {
                    // ReSharper disable once BitwiseOperatorOnEnumWithoutFlags
                    Pronoun.PaintFlags &= ~PaintFlags.StrikeThruText;
                    Conjugation.PaintFlags &= ~PaintFlags.StrikeThruText;
                }
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    Pronoun?.Dispose();
                    Conjugation?.Dispose();
                    // Unsubscribes so the theme and cell view model no longer reference this
                    // holder.
                    _theme.StyleChanged -= OnThemeStyleChanged;
                    _viewModel.ExclusionChanged -= OnExclusionChanged;
                }

                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Holds a single translation label coloured from the theme's background and table text
        /// colours.
        /// </summary>
        internal class TranslationViewHolder : NonRecyclableHolder
        {
            private readonly Theme _theme;
            private readonly View _itemView;
            private readonly TextView _text;
            private TranslationCellViewModel _viewModel;
            
            public TranslationViewHolder(View itemView, Theme theme) : base(itemView)
            {
                _theme = theme;
                _itemView = itemView;
                _text = itemView.FindViewById<TextView>(Resource.Id.translation);
            }

            public void SetViewModel(TranslationCellViewModel viewModel)
            {
                _viewModel = viewModel;
                _text.Text = _viewModel.Label;
                _theme.StyleChanged -= OnThemeStyleChanged;
                // Applies the current style at once, then subscribes after removing any earlier
                // subscription, so only one remains.
                OnThemeStyleChanged(_theme.Style);
                _theme.StyleChanged += OnThemeStyleChanged;
            }

            private void OnThemeStyleChanged(ThemeStyle style)
            {
                _itemView.SetBackgroundColor(_theme.Background.ToNativeColor());
                _text.SetTextColor(_theme.TableText.ToNativeColor());
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    // Drops the theme subscription before releasing the label view.
                    _theme.StyleChanged -= OnThemeStyleChanged;
                    _text?.Dispose();
                }
                
                base.Dispose(disposing);
            }
        }
    }
}
