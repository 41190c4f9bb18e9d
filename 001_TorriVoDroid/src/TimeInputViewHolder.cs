using System.ComponentModel;
using Android.Views;
using Android.Widget;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using MvvmCross.Plugin.Color.Platforms.Android;

namespace TorriVo.Droid
{
    /// <summary>
    /// A row showing a time of day; the adapter sets the click action, which opens the time
    /// picker, and the clock format, both after SetViewModel.
    /// </summary>
    public class TimeInputViewHolder : ClickableViewHolder
    {
        private readonly Theme _theme;
        private readonly TextView _text;
        private readonly TextView _value;
        private TimeInputCellViewModel _viewModel;
        private bool _is24HourFormat;

        /// <summary>
        /// Set after the bind, so setting it shows the time again in the new format.
        /// </summary>
        public bool Is24HourFormat
        {
            get => _is24HourFormat;
            set
            {
                _is24HourFormat = value;
                UpdateValue();
            }
        }

        public TimeInputViewHolder(View itemView, Theme theme) : base(itemView)
        {
            _text = itemView.FindViewById<TextView>(Resource.Id.text);
            _value = itemView.FindViewById<TextView>(Resource.Id.value);
            _theme = theme;
        }

        public void SetViewModel(TimeInputCellViewModel viewModel)
        {
            // The view model bound before, or this one bound again, lets go of this holder, so
            // each binding leaves one subscription.
            if (_viewModel != null)
                _viewModel.PropertyChanged -= OnPropertyChanged;
            _viewModel = viewModel;
            _text.Text = _viewModel.Label;
            UpdateValue();

            // The picker writes the view model, so the row follows its changes.
            _viewModel.PropertyChanged += OnPropertyChanged;

            _theme.StyleChanged -= OnThemeStyleChanged;
            OnThemeStyleChanged(_theme.Style);
            _theme.StyleChanged += OnThemeStyleChanged;
        }

        /// <summary>
        /// 21:30, or 9:30 PM on a 12-hour clock.
        /// </summary>
        private void UpdateValue()
        {
            if (_viewModel != null)
            {
                _value.Text = _viewModel.Value.ToString(_is24HourFormat ? "HH:mm" : "h:mm tt");
            }
        }

        private void OnThemeStyleChanged(ThemeStyle style)
        {
            ItemView.SetBackgroundColor(_theme.Background.ToNativeColor());
            _text.SetTextColor(_theme.TableText.ToNativeColor());
            _value.SetTextColor(_theme.SecondaryText.ToNativeColor());
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(TimeInputCellViewModel.Value))
            {
                UpdateValue();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _theme.StyleChanged -= OnThemeStyleChanged;
                _viewModel.PropertyChanged -= OnPropertyChanged;
                _text.Dispose();
                _value.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
