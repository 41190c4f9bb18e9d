// Stand-in for MvvmCross's Android application, activity and fragment base classes: they keep the
// view model, tell it when the view appears (ViewAppearing on resume) and own the view's bindings.
using System;
using Android.App;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross
{
    /// <summary>
    /// Keeps members from the linker; nothing is linked here.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
    }
}

namespace MvvmCross.Views
{
    public interface IMvxView<TViewModel> : IMvxBindingContextOwner where TViewModel : class, IMvxViewModel
    {
        TViewModel ViewModel { get; set; }
    }
}

namespace MvvmCross.Platforms.Android.Views
{
    /// <summary>
    /// Builds the app's setup and initializes it when the application is created.
    /// </summary>
    public abstract class MvxAndroidApplication<TMvxAndroidSetup, TApplication> : Application
        where TMvxAndroidSetup : MvxAndroidSetup<TApplication>, new()
        where TApplication : MvxApplication, new()
    {
        public override void OnCreate()
        {
            base.OnCreate();
            new TMvxAndroidSetup().Initialize();
        }
    }

    public abstract class MvxActivity : AppCompatActivity, IMvxBindingContextOwner
    {
        private IMvxViewModel _viewModel;

        public IMvxBindingContext BindingContext { get; } = new MvxBindingContext();

        public IMvxViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;
                BindingContext.DataContext = value;
            }
        }

        internal abstract IMvxViewModel LoadViewModel();

        /// <summary>
        /// The view model is the one the presenter showed, or (for the launcher activity) a new one.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            ViewModel ??= MvxAndroidViewPresenter.TakeViewModel(GetType()) ?? LoadViewModel();
            base.OnCreate(bundle);
        }

        protected override void OnResume()
        {
            base.OnResume();
            ViewModel.ViewAppearing();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            BindingContext.ClearAllBindings();
        }
    }

    public abstract class MvxActivity<TViewModel> : MvxActivity, IMvxView<TViewModel> where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }

        /// <summary>
        /// Built by the IoC container and initialized, as the navigation service would.
        /// </summary>
        internal override IMvxViewModel LoadViewModel()
        {
            var viewModel = Mvx.IoCProvider.IoCConstruct<TViewModel>();
            viewModel.Initialize();
            return viewModel;
        }
    }
}

namespace MvvmCross.Platforms.Android.Views.Fragments
{
    /// <summary>
    /// The presenter hands the view model over before the fragment is created; the bindings end
    /// with the fragment's view.
    /// </summary>
    public class MvxFragment : Fragment, IMvxBindingContextOwner
    {
        private IMvxViewModel _viewModel;

        public IMvxBindingContext BindingContext { get; } = new MvxBindingContext();

        public IMvxViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;
                BindingContext.DataContext = value;
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            ViewModel.ViewAppearing();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            BindingContext.ClearAllBindings();
        }
    }

    public class MvxFragment<TViewModel> : MvxFragment, IMvxView<TViewModel> where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }
}
