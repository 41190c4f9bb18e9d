// Stand-in for MvvmCross view models, property change notification, interactions and the app class.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.Navigation;

namespace MvvmCross.Base
{
    public class MvxValueEventArgs<T> : EventArgs
    {
        public MvxValueEventArgs(T value) => Value = value;
        public T Value { get; }
    }
}

namespace MvvmCross.ViewModels
{
    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// This stub raises PropertyChanged on the calling thread, unlike MvvmCross, which by
        /// default marshals it onto the UI thread.
        /// </summary>
        public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public interface IMvxViewModel : INotifyPropertyChanged
    {
        Task Initialize();
        void ViewAppearing();
    }

    public interface IMvxViewModel<TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        public virtual Task Initialize() => Task.CompletedTask;
        public virtual void ViewAppearing() { }
    }

    public abstract class MvxViewModel<TParameter> : MvxViewModel, IMvxViewModel<TParameter>
    {
        public abstract void Prepare(TParameter parameter);
    }

    /// <summary>
    /// What a presenter is asked to show: the view model type and, once built, its instance.
    /// </summary>
    public class MvxViewModelRequest
    {
        public MvxViewModelRequest(Type viewModelType) => ViewModelType = viewModelType;
        public Type ViewModelType { get; set; }
        public IMvxViewModel ViewModelInstance { get; set; }
    }

    public interface IMvxInteraction<T>
    {
        event EventHandler<MvxValueEventArgs<T>> Requested;
    }

    public class MvxInteraction<T> : IMvxInteraction<T>
    {
        public event EventHandler<MvxValueEventArgs<T>> Requested;

        public void Raise(T request) => Requested?.Invoke(this, new MvxValueEventArgs<T>(request));
    }

    public abstract class MvxApplication
    {
        public virtual void Initialize() { }

        /// <summary>
        /// On Android the activity marked MainLauncher is the app's start, so nothing is kept.
        /// </summary>
        protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel
        {
        }
    }
}
