/*
 * Colours a section footer row from the shared theme. The constructor applies the current style at
 * once and subscribes to StyleChanged, so later style switches recolour the row until Dispose
 * removes the handler.
 */
using Android.Views;
using Android.Widget;
using TorriVo.Core;
using MvvmCross.Plugin.Color.Platforms.Android;

namespace TorriVo.Droid
{
    public class FooterViewHolder : NonRecyclableHolder
    {
        private readonly Theme _theme;
        private readonly View _itemView;

        public TextView Title { get; }

        public FooterViewHolder(View itemView, Theme theme) : base(itemView)
        {
            _itemView = itemView;
            Title = itemView.FindViewById<TextView>(Resource.Id.title);
            _theme = theme;
            _theme.StyleChanged += OnThemeStyleChanged;
            OnThemeStyleChanged(_theme.Style);
        }

        private void OnThemeStyleChanged(ThemeStyle style)
        {
            _itemView.SetBackgroundColor(_theme.FooterHeaderBackground.ToNativeColor());
            // Title is null when the layout has no view with the title id, and the ?. then skips
            // it; footer text uses the theme's tertiary text colour.
            Title?.SetTextColor(_theme.TertiaryText.ToNativeColor());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _theme.StyleChanged -= OnThemeStyleChanged;
            }
            base.Dispose(disposing);
        }
    }
}
