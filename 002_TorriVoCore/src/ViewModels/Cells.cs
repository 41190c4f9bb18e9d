using System;
using System.Collections.Generic;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace TorriVo.Core.ViewModels
{
    /// <summary>
    /// A table row with a label; a row whose input is disabled shows its value but takes no
    /// change.
    /// </summary>
    public abstract class CellViewModel : MvxNotifyPropertyChanged
    {
        bool _inputEnabled = true;

        protected CellViewModel(string label) => Label = label;

        public string Label { get; }

        public bool InputEnabled
        {
            get => _inputEnabled;
            set => SetProperty(ref _inputEnabled, value);
        }
    }

    /// <summary>
    /// An on/off row; each change is written through the delegate at once.
    /// </summary>
    public class SwitchCellViewModel : CellViewModel
    {
        readonly Action<bool> _changed;
        bool _isOn;

        public SwitchCellViewModel(string label, bool isOn, Action<bool> changed) : base(label)
        {
            _isOn = isOn;
            _changed = changed;
        }

        public bool IsOn
        {
            get => _isOn;
            set
            {
                if (SetProperty(ref _isOn, value))
                    _changed(value);
            }
        }
    }

    /// <summary>
    /// A radio row in a group that shares one list: selecting a row clears the others of its group
    /// and runs its delegate. A row is cleared only by selecting another, so one stays selected.
    /// </summary>
    public class SingleSelectionCellViewModel : CellViewModel
    {
        readonly List<SingleSelectionCellViewModel> _group;
        readonly Action _selected;
        bool _isSelected;

        public SingleSelectionCellViewModel(string label, bool isSelected, List<SingleSelectionCellViewModel> group, Action selected) : base(label)
        {
            _isSelected = isSelected;
            _group = group;
            _selected = selected;
            group.Add(this);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (!value || _isSelected)
                    return;
                foreach (var other in _group)
                    other.SetProperty(ref other._isSelected, false, nameof(IsSelected));
                SetProperty(ref _isSelected, true);
                _selected();
            }
        }
    }

    /// <summary>
    /// A row with a value the setting keeps. The setting may refuse a value, so Value always reads
    /// the stored setting back, and a change is raised after every write so the row shows what was
    /// kept.
    /// </summary>
    public abstract class ValueCellViewModel<T> : CellViewModel
    {
        readonly Func<T> _read;
        readonly Action<T> _write;

        protected ValueCellViewModel(string label, Func<T> read, Action<T> write) : base(label)
        {
            _read = read;
            _write = write;
        }

        public T Value
        {
            get => _read();
            set
            {
                _write(value);
                RaisePropertyChanged();
            }
        }
    }

    /// <summary>
    /// A row with a text field.
    /// </summary>
    public class InputCellViewModel : ValueCellViewModel<string>
    {
        public InputCellViewModel(string label, Func<string> read, Action<string> write) : base(label, read, write)
        {
        }
    }

    /// <summary>
    /// A row showing a time of day that a time picker changes; only hour and minute count.
    /// </summary>
    public class TimeInputCellViewModel : ValueCellViewModel<DateTime>
    {
        public TimeInputCellViewModel(string label, Func<DateTime> read, Action<DateTime> write) : base(label, read, write)
        {
        }
    }

    /// <summary>
    /// A row that does something when tapped.
    /// </summary>
    public class ActionCellViewModel : CellViewModel
    {
        public ActionCellViewModel(string label, Action action) : base(label) => Command = new MvxCommand(action);

        public IMvxCommand Command { get; }
    }

    /// <summary>
    /// A row locked behind Pro; its tap leads to the Pro tab.
    /// </summary>
    public class ProCellViewModel : ActionCellViewModel
    {
        public ProCellViewModel(string label, Action showPro) : base(label, showPro)
        {
        }
    }
}
