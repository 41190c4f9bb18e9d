using System;
using Android.App;
using Android.OS;
using Android.Text.Format;
using Android.Widget;
using AndroidX.Fragment.App;
using TorriVo.Core.ViewModels;

namespace TorriVo.Droid
{
    public class TimePickerView : DialogFragment, TimePickerDialog.IOnTimeSetListener
    {
        private TimeInputCellViewModel _timeInputViewModel;

        public static TimePickerView NewInstance(TimeInputCellViewModel timeInputViewModel)
        {
            // The view model is held in a field, not in arguments; the instance is retained so a
            // configuration change keeps it, and with it the view model.
            return new TimePickerView { _timeInputViewModel = timeInputViewModel, RetainInstance = true };
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var time = _timeInputViewModel.Value;
            var is24HourFormat = DateFormat.Is24HourFormat(Activity);
            // Opens at the stored hour and minute; only those parts of the value are used.
            return new TimePickerDialog(Activity, this, time.Hour, time.Minute, is24HourFormat);
        }

        public void OnTimeSet(TimePicker view, int hourOfDay, int minute)
        {
            // Only hour and minute matter; the fixed date just makes a valid DateTime to carry
            // them.
            var time = new DateTime(2011, 1, 1, hourOfDay, minute, 0);
            _timeInputViewModel.Value = time;
        }
    }
}
