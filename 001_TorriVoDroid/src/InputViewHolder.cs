using System.ComponentModel;
using Android.Views;
using Android.Widget;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using MvvmCross.Plugin.Color.Platforms.Android;

namespace TorriVo.Droid
{
    /// <summary>
    /// A row with a label and a text field. The value is written on the keyboard's Done action,
    /// not per keystroke, because the setting may refuse a half-typed value; the field then shows
    /// what the setting kept.
    /// </summary>
    public class InputViewHolder : NonRecyclableHolder
    {
        private readonly Theme _theme;
        private readonly TextView _text;
        private readonly EditText _input;
        private InputCellViewModel _viewModel;

        public InputViewHolder(View itemView, Theme theme) : base(itemView)
        {
            _text = itemView.FindViewById<TextView>(Resource.Id.text);
            _input = itemView.FindViewById<EditText>(Resource.Id.input);
            _theme = theme;
        }

        public void SetViewModel(InputCellViewModel viewModel)
        {
            // The view model bound before, or this one bound again, lets go of this holder, so
            // each binding leaves one subscription.
            if (_viewModel != null)
                _viewModel.PropertyChanged -= OnPropertyChanged;
            _viewModel = viewModel;
            _text.Text = _viewModel.Label;
            _input.Text = _viewModel.Value;
            _input.Enabled = _viewModel.InputEnabled;

            // Removing before adding keeps a single subscription if SetViewModel runs again.
            _input.EditorAction -= OnEditorAction;
            _input.EditorAction += OnEditorAction;
            _viewModel.PropertyChanged += OnPropertyChanged;

            _theme.StyleChanged -= OnThemeStyleChanged;
            OnThemeStyleChanged(_theme.Style);
            _theme.StyleChanged += OnThemeStyleChanged;
        }

        private void OnThemeStyleChanged(ThemeStyle style)
        {
            ItemView.SetBackgroundColor(_theme.Background.ToNativeColor());
            _text.SetTextColor(_theme.TableText.ToNativeColor());
            _input.SetTextColor(_theme.SecondaryText.ToNativeColor());
        }

        private void OnEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            _viewModel.Value = _input.Text;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(InputCellViewModel.Value))
            {
                _input.Text = _viewModel.Value;
            }
            else if (e.PropertyName == nameof(InputCellViewModel.InputEnabled))
            {
                _input.Enabled = _viewModel.InputEnabled;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _theme.StyleChanged -= OnThemeStyleChanged;
                _input.EditorAction -= OnEditorAction;
                _viewModel.PropertyChanged -= OnPropertyChanged;
                _text.Dispose();
                _input.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
