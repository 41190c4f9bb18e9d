// Stand-in for MvvmCross's Android setup and view presenter: the presenter finds the view class
// for a view model (an MvxActivity<TViewModel> or MvxFragment<TViewModel> in the view assemblies)
// and shows it by its presentation attribute: activities are started, fragments replace the
// content of their container in the current activity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using MvvmCross.Core;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.Presenters;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Core
{
    /// <summary>
    /// MvvmCross hands the request to the new activity through its Intent. This stub keeps the view
    /// model in a static dictionary keyed by activity type, so a second show of the same activity
    /// type, made before that activity is created, overwrites the first.
    /// </summary>
    public abstract class MvxAndroidSetup<TApplication> : MvxSetup where TApplication : MvxApplication, new()
    {
        /// <summary>
        /// Where the presenter looks for views: the app's own assembly, which holds its setup.
        /// </summary>
        protected virtual IEnumerable<Assembly> AndroidViewAssemblies => new[] { GetType().Assembly };

        protected override MvxApplication CreateApp() => new TApplication();

        protected override IMvxViewPresenter CreateViewPresenter() => new MvxAndroidViewPresenter(AndroidViewAssemblies);
    }
}

namespace MvvmCross.Platforms.Android.Presenters.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class MvxActivityPresentationAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class MvxFragmentPresentationAttribute : Attribute
    {
        public MvxFragmentPresentationAttribute(Type activityHostViewModelType = null, int fragmentContentId = 0, bool addToBackStack = false)
        {
            ActivityHostViewModelType = activityHostViewModelType;
            FragmentContentId = fragmentContentId;
            AddToBackStack = addToBackStack;
        }

        public Type ActivityHostViewModelType { get; set; }
        public int FragmentContentId { get; set; }
        public bool AddToBackStack { get; set; }

        /// <summary>
        /// Fragments are never cached here; each show builds a new one.
        /// </summary>
        public bool IsCacheableFragment { get; set; }
    }
}

namespace MvvmCross.Platforms.Android.Presenters
{
    public class MvxAndroidViewPresenter : MvxViewPresenter, IMvxViewPresenter
    {
        /// <summary>
        /// View models handed to activities being started, by activity type.
        /// </summary>
        private static readonly Dictionary<Type, IMvxViewModel> _pendingViewModels = new Dictionary<Type, IMvxViewModel>();

        private readonly Dictionary<Type, Type> _viewTypes;

        public MvxAndroidViewPresenter(IEnumerable<Assembly> androidViewAssemblies)
        {
            _viewTypes = androidViewAssemblies.SelectMany(assembly => assembly.GetTypes())
                .Where(type => !type.IsAbstract && ViewModelTypeOf(type) != null)
                .ToDictionary(ViewModelTypeOf);
        }

        public virtual Activity CurrentActivity => DeviceScreen.CurrentActivity;

        private static Type ViewModelTypeOf(Type viewType)
        {
            for (var type = viewType; type != null; type = type.BaseType)
            {
                if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(MvxActivity<>) || type.GetGenericTypeDefinition() == typeof(MvxFragment<>)))
                    return type.GetGenericArguments()[0];
            }
            return null;
        }

        internal static IMvxViewModel TakeViewModel(Type activityType)
        {
            _pendingViewModels.Remove(activityType, out var viewModel);
            return viewModel;
        }

        public virtual Task<bool> Show(MvxViewModelRequest request)
        {
            var viewType = _viewTypes[request.ViewModelType];
            var attribute = viewType.GetCustomAttribute<MvxFragmentPresentationAttribute>();
            if (attribute != null)
                return Task.FromResult(ShowFragment(viewType, attribute, request));
            _pendingViewModels[viewType] = request.ViewModelInstance;
            (CurrentActivity ?? Application.Context).StartActivity(viewType);
            return Task.FromResult(true);
        }

        private bool ShowFragment(Type viewType, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            var fragment = (MvxFragment)Activator.CreateInstance(viewType);
            fragment.ViewModel = request.ViewModelInstance;
            // ActivityHostViewModelType is ignored here, and the fragment goes into whatever
            // activity is current, which must be an AppCompatActivity. MvvmCross first shows the
            // named host activity when a different one is current.
            var transaction = ((AppCompatActivity)CurrentActivity).SupportFragmentManager.BeginTransaction();
            OnBeforeFragmentChanging(transaction, fragment, attribute, request);
            transaction.Replace(attribute.FragmentContentId, fragment, viewType.FullName);
            if (attribute.AddToBackStack)
                transaction.AddToBackStack(viewType.FullName);
            transaction.Commit();
            return true;
        }

        protected virtual void OnBeforeFragmentChanging(FragmentTransaction ft, Fragment fragment, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
        }

        public virtual Task<bool> ChangePresentation(MvxPresentationHint hint) => HandlePresentationChange(hint);

        /// <summary>
        /// The app closes only fragments it showed onto the back stack: popping back to before one
        /// closes it.
        /// </summary>
        public virtual Task<bool> Close(IMvxViewModel viewModel)
        {
            var manager = ((AppCompatActivity)CurrentActivity).SupportFragmentManager;
            var fragment = manager.Fragments.OfType<MvxFragment>().FirstOrDefault(f => f.ViewModel == viewModel);
            // A view model shown as an activity is not closed here and gives false, whereas
            // MvvmCross finishes such an activity.
            if (fragment == null)
                return Task.FromResult(false);
            manager.PopBackStack(fragment.Tag, FragmentManager.PopBackStackInclusive);
            return Task.FromResult(true);
        }
    }
}
