/*
 * Binds one on/off row to a SwitchCellViewModel. Toggling the switch writes IsOn, and the view
 * model's InputEnabled enables or disables the switch, both at binding and on later changes. The
 * checked state is read from the view model only at binding. SetViewModel can rebind the same
 * holder; it clears its earlier handlers before attaching new ones, and theme style changes
 * recolour the row.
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
    public class SwitchViewHolder : NonRecyclableHolder
    {
        private readonly Theme _theme;
        private readonly View _itemView;
        private readonly TextView _text;
        private readonly SwitchCompat _switch;
        private SwitchCellViewModel _viewModel;

        public SwitchViewHolder(View itemView, Theme theme) : base(itemView)
        {
            _itemView = itemView;
            _text = itemView.FindViewById<TextView>(Resource.Id.text);
            _switch = itemView.FindViewById<SwitchCompat>(Resource.Id.switchView);
            _theme = theme;
        }

        public void SetViewModel(SwitchCellViewModel viewModel)
        {
            // The view model bound before, or this one bound again, lets go of this holder, so
            // each binding leaves one subscription.
            if (_viewModel != null)
                _viewModel.PropertyChanged -= OnPropertyChanged;
            _viewModel = viewModel;
            _text.Text = _viewModel.Label;

            // Detached while Checked is set, so loading the stored state does not run
            // OnCheckedChange and write the same value back.
            _switch.CheckedChange -= OnCheckedChange;
            _switch.Checked = _viewModel.IsOn;
            _switch.CheckedChange += OnCheckedChange;

            _switch.Enabled = _viewModel.InputEnabled;
            _viewModel.PropertyChanged += OnPropertyChanged;

            // Removed first so that rebinding leaves a single theme handler; the style is also
            // applied at once rather than waiting for a StyleChanged event.
            _theme.StyleChanged -= OnThemeStyleChanged;
            OnThemeStyleChanged(_theme.Style);
            _theme.StyleChanged += OnThemeStyleChanged;
        }

        private void OnThemeStyleChanged(ThemeStyle style)
        {
            _itemView.SetBackgroundColor(_theme.Background.ToNativeColor());
            _text.SetTextColor(_theme.TableText.ToNativeColor());

            // Thumb colour: checked and enabled uses Active, checked but disabled uses Disabled,
            // and unchecked uses Disabled whether or not the switch is enabled.
            _switch.ThumbTintList = ExtensionsDroid.ConvertToColorStateList(new List<(int[], Color)>
            {
                (new[] { Android.Resource.Attribute.StateChecked, Android.Resource.Attribute.StateEnabled }, _theme.Active),
                (new[] { Android.Resource.Attribute.StateChecked, -Android.Resource.Attribute.StateEnabled }, _theme.Disabled),
                (new[] { -Android.Resource.Attribute.StateChecked }, _theme.Disabled),
            });

            // The track reuses the theme colours with the alpha replaced: 110 of 255, about 43%
            // opaque, when checked, and 90, about 35%, when unchecked.
            _switch.TrackTintList = ExtensionsDroid.ConvertToColorStateList(new List<(int[], Color)>
            {
                (new[] { Android.Resource.Attribute.StateChecked }, Color.FromArgb(110, _theme.Active)),
                (new[] { -Android.Resource.Attribute.StateChecked }, Color.FromArgb(90, _theme.Disabled)),
            });
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "InputEnabled")
            {
                _switch.Enabled = _viewModel.InputEnabled;
            }
        }

        private void OnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // PropertyChanged stays attached here because OnPropertyChanged reacts only to
            // InputEnabled, so an IsOn change raised by this write does not loop back.
            _viewModel.IsOn = _switch.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _theme.StyleChanged -= OnThemeStyleChanged;
                _switch.CheckedChange -= OnCheckedChange;
                _viewModel.PropertyChanged -= OnPropertyChanged;
                _text.Dispose();
                _switch.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
