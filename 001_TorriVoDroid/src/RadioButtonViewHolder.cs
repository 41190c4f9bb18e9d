/*
 * Binds one single-choice row to a SingleSelectionCellViewModel in both directions: tapping the
 * radio button writes IsSelected, and an IsSelected change in the view model moves the button.
 * Each direction detaches the opposite handler while it writes, so a change is not echoed back.
 * SetViewModel may be called again on the same holder, and it removes its earlier subscriptions
 * before adding new ones. Theme style changes recolour the row.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using MvvmCross.Plugin.Color.Platforms.Android;
using Color = System.Drawing.Color;

namespace TorriVo.Droid
{
    public class RadioButtonViewHolder : NonRecyclableHolder
    {
        private readonly Theme _theme;
        private readonly View _itemView;
        private readonly AppCompatRadioButton _radioBtn;
        private readonly TextView _text;
        private SingleSelectionCellViewModel _viewModel;

        public RadioButtonViewHolder(View itemView, Theme theme) : base(itemView)
        {
            _itemView = itemView;
            _radioBtn = itemView.FindViewById<AppCompatRadioButton>(Resource.Id.radioButton);
            _text = itemView.FindViewById<TextView>(Resource.Id.text);
            _theme = theme;
        }

        public void SetViewModel(SingleSelectionCellViewModel viewModel)
        {
            // The view model bound before, or this one bound again, lets go of this holder, so
            // each binding leaves one subscription.
            if (_viewModel != null)
                _viewModel.PropertyChanged -= OnPropertyChanged;
            _viewModel = viewModel;
            _text.Text = _viewModel.Label;

            // Detached before Checked is set below, so loading the initial state does not write
            // back into the view model.
            _radioBtn.CheckedChange -= OnCheckedChange;
            // Removed and then added back at the end, so repeated binds leave one theme
            // subscription rather than one per bind.
            _theme.StyleChanged -= OnThemeStyleChanged;

            _radioBtn.Checked = _viewModel.IsSelected;
            OnThemeStyleChanged(_theme.Style);

            _viewModel.PropertyChanged += OnPropertyChanged;
            _radioBtn.CheckedChange += OnCheckedChange;
            _theme.StyleChanged += OnThemeStyleChanged;
        }

        private void OnThemeStyleChanged(ThemeStyle style)
        {
            _itemView.SetBackgroundColor(_theme.Background.ToNativeColor());
            _text.SetTextColor(_theme.TableText.ToNativeColor());

            // A checked button takes the theme's Active colour. A negative attribute matches the
            // state being absent, so an unchecked button takes Disabled.
            _radioBtn.ButtonTintList = ExtensionsDroid.ConvertToColorStateList(new List<(int[], Color)>
            {
                (new[] { Android.Resource.Attribute.StateChecked }, _theme.Active),
                (new[] { -Android.Resource.Attribute.StateChecked }, _theme.Disabled),
            });
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes are ignored; the label is read only at binding.
            if (e.PropertyName == "IsSelected")
            {
                _radioBtn.CheckedChange -= OnCheckedChange;
                _radioBtn.Checked = _viewModel.IsSelected;
                _radioBtn.CheckedChange += OnCheckedChange;
            }
        }

        private void OnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Without this detach, setting IsSelected would raise PropertyChanged and push the
            // value back into the button during its own change event.
            _viewModel.PropertyChanged -= OnPropertyChanged;
            _viewModel.IsSelected = _radioBtn.Checked;
            _viewModel.PropertyChanged += OnPropertyChanged;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _theme.StyleChanged -= OnThemeStyleChanged;
                _radioBtn.CheckedChange -= OnCheckedChange;
                _viewModel.PropertyChanged -= OnPropertyChanged;
                _text.Dispose();
                _radioBtn.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
