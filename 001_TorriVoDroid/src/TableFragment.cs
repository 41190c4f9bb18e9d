/*
 * Base fragment for list screens. It inflates a shared layout holding one RecyclerView, binds the
 * layout's background to the view model's theme, then calls Setup so subclasses can configure the
 * list. Lifecycle overrides attach a vertical layout manager on start, refresh the action bar and
 * adapter on resume, and hide the soft keyboard on pause. The Up button pops the fragment back
 * stack when CanPopBackStack is set.
 */
using System;
using TorriVo.Core.ViewModels;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.ViewModels;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.Fragment.App;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Plugin.Color;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace TorriVo.Droid
{
    public abstract class TableFragment<TViewModel> : MvxFragment<TViewModel> where TViewModel : class, IMvxViewModel, IThemedViewModel
    {
        /// <summary>
        /// Left for subclasses to set; OnResume refreshes it and Dispose releases it if present.
        /// </summary>
        protected RecyclerView.Adapter Adapter { get; set; }
        protected RecyclerView RecyclerView { get; set; }
        protected LinearLayoutManager LinearLayoutManager { get; set; }

        /// <summary>
        /// Decides both whether the action bar shows Up and whether Home pops the back stack.
        /// </summary>
        protected bool CanPopBackStack { get; set; }
        protected ActionBar ActionBar => ((RootView) Activity).SupportActionBar;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            
            var view = this.BindingInflate(Resource.Layout.Table, null);
            RecyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerView);
            
            var bindingSet = this.CreateBindingSet<TableFragment<TViewModel>, TViewModel>();
            
            // The theme colour goes through the native colour converter before becoming the view's
            // background.
            bindingSet.Bind(view).For(v => v.BindBackgroundColor())
                .To(vm => vm.Theme.FooterHeaderBackground)
                .WithConversion(new MvxNativeColorValueConverter(), null);
            
            bindingSet.Apply();
            // Runs after RecyclerView is found and bindings are applied, but before OnStart gives
            // the list its layout manager.
            Setup();

            return view;
        }

        protected virtual void Setup()
        {
        }

        public override void OnStart()
        {
            base.OnStart();
            // A fresh vertical manager is created and attached on every start.
            LinearLayoutManager = new LinearLayoutManager(Activity) {Orientation = LinearLayoutManager.Vertical};
            RecyclerView?.SetLayoutManager(LinearLayoutManager);
        }

        public override void OnResume()
        {
            base.OnResume();

            ActionBar?.SetDisplayHomeAsUpEnabled(CanPopBackStack);
            ActionBar?.SetShowHideAnimationEnabled(false);
            ActionBar?.Show();
            // Rebinds all rows so changes made while the fragment was paused are shown.
            Adapter?.NotifyDataSetChanged();
        }

        public override void OnPause()
        {
            base.OnPause();
            ((Android.Views.InputMethods.InputMethodManager) Context.GetSystemService(Android.Content.Context.InputMethodService))
                .HideSoftInputFromWindow(View.WindowToken, 0);
        }

        public override bool OnContextItemSelected(IMenuItem item)
        {
            return base.OnContextItemSelected(item);
        }

        [Obsolete]
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Home is handled here only when CanPopBackStack; otherwise the base class decides.
            if (CanPopBackStack && item.ItemId == Android.Resource.Id.Home)
            {
                Activity.SupportFragmentManager.PopBackStack();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                RecyclerView?.Dispose();
                Adapter?.Dispose();
                LinearLayoutManager?.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
