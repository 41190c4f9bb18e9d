/*
 * Puts an action cell into a settings row. SetViewModel writes the label and stores a click action
 * that runs the cell's command. It then paints the row in the theme's colours and keeps repainting
 * on every style change until Dispose unsubscribes.
 */
using Android.Views;
using Android.Widget;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using MvvmCross.Plugin.Color.Platforms.Android;

namespace TorriVo.Droid
{
    /// <summary>
    /// A row that runs its cell's command when tapped; the label takes the active colour so it
    /// reads as a button.
    /// </summary>
    public class ActionViewHolder : ClickableViewHolder
    {
        private readonly Theme _theme;
        private readonly TextView _text;

        public ActionViewHolder(View itemView, Theme theme) : base(itemView)
        {
            _text = itemView.FindViewById<TextView>(Resource.Id.text);
            _theme = theme;
        }

        public void SetViewModel(ActionCellViewModel viewModel)
        {
            _text.Text = viewModel.Label;
            // The action is replaced on every bind, so a reused holder runs only the command of
            // the cell it was last bound to.
            ClickAction = () => viewModel.Command.Execute();

            // Removing before adding leaves one theme handler per holder, however often the row is
            // bound. The direct call paints the current style first.
            _theme.StyleChanged -= OnThemeStyleChanged;
            OnThemeStyleChanged(_theme.Style);
            _theme.StyleChanged += OnThemeStyleChanged;
        }

        private void OnThemeStyleChanged(ThemeStyle style)
        {
            ItemView.SetBackgroundColor(_theme.Background.ToNativeColor());
            _text.SetTextColor(_theme.Active.ToNativeColor());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribing stops the shared theme from keeping and repainting a disposed
                // holder.
                _theme.StyleChanged -= OnThemeStyleChanged;
                _text.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
