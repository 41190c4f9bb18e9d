/*
 * Turns VerbsViewModel.Sections into one flat RecyclerView list of section headers, verb rows and
 * footer rows, using the inherited GetIndexPathWithPosition to map a flat position to a section
 * and item index. GetItemViewType picks the row kind for each position. OnCreateViewHolder
 * inflates the matching layout, and OnBindViewHolder fills it and routes clicks on verb and pro
 * rows to the base item-click event. The nested holders recolor themselves when the shared Theme
 * changes style.
 */
using System;
using System.Linq;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using Google.Android.Material.Snackbar;
using MvvmCross.Plugin.Color.Platforms.Android;

namespace TorriVo.Droid
{
    public class VerbRecyclerViewAdapter : SectionedRecyclerViewAdapter
    {
        /// <summary>
        /// Cast to int, these values are the view type ids shared by GetItemViewType and
        /// OnCreateViewHolder; Error has a case in neither.
        /// </summary>
        public enum ItemType
        {
            Error,
            EmptyPlaceholder,
            Header,
            Footer,
            Verb,
            Pro
        }

        private readonly VerbsViewModel _viewModel;

        public VerbRecyclerViewAdapter(VerbsViewModel viewModel) : base(viewModel)
        {
            _viewModel = viewModel;
        }

        public override int NumbersOfSections()
        {
            return _viewModel.Sections.Count;
        }

        public override int RowsInSection(int sectionIndex)
        {
            // Two rows are added for the header and footer, which the index mapping reports as
            // item index -1 and -2; e.g. a section with 5 verbs gives 7 rows.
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

        /// <summary>
        /// EmptyPlaceholder reuses HeaderViewHolder with its own layout, and no case in
        /// OnBindViewHolder binds it, so it stays as inflated.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return (ItemType) viewType switch
            {
                ItemType.EmptyPlaceholder => new HeaderViewHolder(
                    LayoutInflater.From(parent.Context).Inflate(Resource.Layout.row_empty_placeholder, parent, false),
                    _viewModel.Theme),
                ItemType.Header => new HeaderViewHolder(
                    LayoutInflater.From(parent.Context).Inflate(Resource.Layout.row_verb_section_header, parent, false),
                    _viewModel.Theme),
                ItemType.Footer => new FooterViewHolder(
                    LayoutInflater.From(parent.Context).Inflate(Resource.Layout.row_verb_section_footer, parent, false),
                    _viewModel.Theme),
                ItemType.Verb => new VerbViewHolder(
                    LayoutInflater.From(parent.Context).Inflate(Resource.Layout.row_verb, parent, false),
                    _viewModel.Theme),
                ItemType.Pro => new ProViewHolder(
                    LayoutInflater.From(parent.Context).Inflate(Resource.Layout.row_pro, parent, false),
                    _viewModel.Theme),
                _ => null,
            };
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var indexPath = GetIndexPathWithPosition(position);
            var type = (ItemType) GetItemViewType(position);

            switch (type)
            {
                // The Title null checks keep the bind from failing when a layout has no title
                // view.
                case ItemType.Header when holder is HeaderViewHolder headerHolder && headerHolder.Title != null:
                    headerHolder.Title.Text = _viewModel.Sections[indexPath.SectionIndex].Header;
                    break;
                case ItemType.Footer when holder is FooterViewHolder footerHolder && footerHolder.Title != null:
                    footerHolder.Title.Text = FooterForSection(indexPath.SectionIndex);
                    break;
                case ItemType.Verb:
                    var verb = GetVerb(indexPath);

                    (holder as VerbViewHolder).ClickAction = () =>
                        InvokeOnItemClicked(new ItemClickedEventArgs {IndexPath = indexPath});

                    // The view model decides whether the verb is enabled; disabled verbs are drawn
                    // struck through and dimmed by the holder.
                    var isEnabled = _viewModel.VerbIsEnabled(verb);
                    (holder as VerbViewHolder).SetVerb(verb, isEnabled);
                    break;
                case ItemType.Pro:
                    var proHolder = holder as ProViewHolder;
                    // A Pro row shows only the Spanish name, with no translation.
                    proHolder.SpanishName.Text = GetVerb(indexPath).Spanish;
                    proHolder.ClickAction = () => InvokeOnItemClicked(new ItemClickedEventArgs {IndexPath = indexPath});
                    break;
            }
        }

        public override int GetItemViewType(int position)
        {
            var indexPath = GetIndexPathWithPosition(position);

            if (indexPath.ItemIndex == -1)
            {
                return (int) ItemType.Header;
            }

            if (indexPath.ItemIndex == -2)
            {
                // Only a null footer gives the placeholder; an empty string still gets a footer
                // row.
                return (FooterForSection(indexPath.SectionIndex) == null) ? (int) ItemType.EmptyPlaceholder : (int) ItemType.Footer;
            }

            // A verb flagged IsPro gets the Pro row while IsProVersion is false; with the pro
            // version it is an ordinary verb row.
            if (GetVerb(indexPath).IsPro && !_viewModel.IsProVersion)
            {
                return (int) ItemType.Pro;
            }

            return (int) ItemType.Verb;
        }

        public override object GetItem(IndexPath indexPath)
        {
            // Header and footer positions carry negative item indexes and so return null here.
            if (indexPath.ItemIndex >= 0)
            {
                return _viewModel.Sections[indexPath.SectionIndex].Items[indexPath.ItemIndex];
            }

            return null;
        }

        public Verb GetVerb(IndexPath indexPath)
        {
            // Header, footer and out-of-range index paths give null rather than throwing; a
            // negative SectionIndex is not checked.
            if (indexPath.ItemIndex < 0 || indexPath.SectionIndex >= _viewModel.Sections.Count ||
                indexPath.ItemIndex >= _viewModel.Sections[indexPath.SectionIndex].Items.Count)
            {
                return null;
            }

            // Throws InvalidCastException if a section item is not a Verb.
            return (Verb) _viewModel.Sections[indexPath.SectionIndex].Items[indexPath.ItemIndex];
        }

        public class VerbViewHolder : ClickableViewHolder
        {
            private bool _isEnabled;
            private readonly Theme _theme;
            private readonly View _itemView;

            public TextView SpanishName { get; }

            public TextView TranslationName { get; }

            public ImageView Chevron { get; }

            public Verb Verb { get; private set; }

            public VerbViewHolder(View itemView, Theme theme) : base(itemView)
            {
                _itemView = itemView;
                SpanishName = itemView.FindViewById<TextView>(Resource.Id.spanish);
                TranslationName = itemView.FindViewById<TextView>(Resource.Id.translation);
                Chevron = itemView.FindViewById<ImageView>(Resource.Id.chevron);
                _theme = theme;
            }

            /// <summary>
            /// Unsubscribing before subscribing keeps exactly one theme subscription however often
            /// the recycled holder is rebound, and the current style is applied at once.
            /// </summary>
            public void SetVerb(Verb verb, bool enabled)
            {
                Verb = verb;
                _isEnabled = enabled;
                SpanishName.Text = verb.Spanish;
                TranslationName.Text = verb.Translation;

                _theme.StyleChanged -= OnThemeStyleChanged;
                OnThemeStyleChanged(_theme.Style);
                _theme.StyleChanged += OnThemeStyleChanged;
            }

            /// <summary>
            /// Strike-through is cleared for enabled verbs because a recycled holder may still
            /// carry it from a disabled verb bound earlier.
            /// </summary>
            private void OnThemeStyleChanged(ThemeStyle style)
            {
                _itemView.SetBackgroundColor(_theme.Background.ToNativeColor());
                if (_isEnabled)
                {
                    SpanishName.SetTextColor(_theme.TableText.ToNativeColor());
                    SpanishName.PaintFlags &= ~PaintFlags.StrikeThruText;
                    TranslationName.SetTextColor(_theme.SecondaryText.ToNativeColor());
                    TranslationName.PaintFlags &= ~PaintFlags.StrikeThruText;
                    Chevron.ImageTintList = _theme.TertiaryText.ToColorStateList();
                }
                else
                {
                    SpanishName.SetTextColor(_theme.TertiaryText.ToNativeColor());
                    SpanishName.PaintFlags |= PaintFlags.StrikeThruText;
                    TranslationName.SetTextColor(_theme.TertiaryText.ToNativeColor());
                    TranslationName.PaintFlags |= PaintFlags.StrikeThruText;
                    Chevron.ImageTintList = _theme.TertiaryText.ToColorStateList();
                }
            }

            /// <summary>
            /// The Theme is shared and outlives the holder, so the subscription is removed before
            /// the child views are released.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    _theme.StyleChanged -= OnThemeStyleChanged;
                    SpanishName?.Dispose();
                    TranslationName?.Dispose();
                    Chevron?.Dispose();
                }

                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Subscribes once in its constructor and applies the current style there, since its colors
        /// depend only on the theme and not on the bound verb.
        /// </summary>
        protected class ProViewHolder : ClickableViewHolder
        {
            private readonly Theme _theme;
            private readonly View _itemView;
            private readonly ImageView _badge;

            public TextView SpanishName { get; }

            public ProViewHolder(View itemView, Theme theme) : base(itemView)
            {
                _itemView = itemView;
                _badge = itemView.FindViewById<ImageView>(Resource.Id.proBadge);
                SpanishName = itemView.FindViewById<TextView>(Resource.Id.spanish);
                _theme = theme;

                _theme.StyleChanged += OnThemeStyleChanged;
                OnThemeStyleChanged(_theme.Style);
            }

            private void OnThemeStyleChanged(ThemeStyle style)
            {
                _itemView.SetBackgroundColor(_theme.Background.ToNativeColor());
                // The badge tint follows the theme's Active color, wrapped as a single-color
                // ColorStateList.
                _badge.ImageTintList = ColorStateList.ValueOf(_theme.Active.ToNativeColor());
                SpanishName.SetTextColor(_theme.TertiaryText.ToNativeColor());
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    _theme.StyleChanged -= OnThemeStyleChanged;
                    _badge?.Dispose();
                    SpanishName?.Dispose();
                }

                base.Dispose(disposing);
            }
        }
    }
}
