/*
 * Colours a section header row, or the empty placeholder row, from the shared theme. The current
 * style is applied in the constructor, and each StyleChanged event recolours the row until Dispose
 * detaches the handler.
 */
using Android.Views;
using Android.Widget;
using TorriVo.Core;
using MvvmCross.Plugin.Color.Platforms.Android;

namespace TorriVo.Droid
{
    public class HeaderViewHolder : NonRecyclableHolder
    {
        private readonly Theme _theme;
        private readonly View _itemView;

        public TextView Title { get; }

        public HeaderViewHolder(View itemView, Theme theme) : base(itemView)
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
            // The ?. skips a layout with no view of the title id; header text takes TableText,
            // while the footer uses TertiaryText.
            Title?.SetTextColor(_theme.TableText.ToNativeColor());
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
