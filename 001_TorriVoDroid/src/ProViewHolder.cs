/*
 * Puts a Pro-locked cell into a settings row. SetViewModel writes the label, then paints the row,
 * label and badge from the shared theme and follows later theme changes. Dispose ends that
 * subscription and releases the widgets.
 */
using Android.Views;
using Android.Widget;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using MvvmCross.Plugin.Color.Platforms.Android;

namespace TorriVo.Droid
{
    /// <summary>
    /// A settings row locked behind Pro: a dimmed label and the Pro badge. The adapter sets the
    /// click action, which leads to the Pro tab.
    /// </summary>
    public class ProViewHolder : ClickableViewHolder
    {
        private readonly Theme _theme;
        private readonly TextView _text;
        private readonly ImageView _badge;

        public ProViewHolder(View itemView, Theme theme) : base(itemView)
        {
            _text = itemView.FindViewById<TextView>(Resource.Id.text);
            _badge = itemView.FindViewById<ImageView>(Resource.Id.proBadge);
            _theme = theme;
        }

        public void SetViewModel(ProCellViewModel viewModel)
        {
            _text.Text = viewModel.Label;

            // Taking the handler off before adding it keeps a single theme subscription per holder
            // across rebinds. The direct call applies the current style at once.
            _theme.StyleChanged -= OnThemeStyleChanged;
            OnThemeStyleChanged(_theme.Style);
            _theme.StyleChanged += OnThemeStyleChanged;
        }

        private void OnThemeStyleChanged(ThemeStyle style)
        {
            ItemView.SetBackgroundColor(_theme.Background.ToNativeColor());
            _text.SetTextColor(_theme.TertiaryText.ToNativeColor());
            // The badge is tinted, so its image takes the theme's active colour in every style.
            _badge.ImageTintList = _theme.Active.ToColorStateList();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The handler goes first, so no theme change reaches widgets that are about to be
                // disposed.
                _theme.StyleChanged -= OnThemeStyleChanged;
                _text.Dispose();
                _badge.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
