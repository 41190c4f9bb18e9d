/*
 * Shows the verb list of VerbsViewModel in a RecyclerView inside the RootViewModel activity, with
 * a search box, sort and scope menus, and a swipe action on each verb row. OnCreateView inflates
 * and binds the layout and subscribes to the view model; every property change then makes the
 * adapter rebind all rows. OnStart builds a fresh adapter each time and installs the swipe
 * handling once. A swipe button toggles a verb through the view model and redraws just that row.
 * OnPause saves the scroll state that OnResume puts back, and OnDestroyView removes the handlers.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using TorriVo.Droid.Bindings;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.Plugin.Color;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;
using Debug = System.Diagnostics.Debug;

namespace TorriVo.Droid
{
    [MvxFragmentPresentation(
        ActivityHostViewModelType = typeof(RootViewModel),
        FragmentContentId = Resource.Id.root_content,
        AddToBackStack = true, // needed because we want to present the HelpView as a detail view side by side with VerbsView
        IsCacheableFragment = false)] // force a recreation of the fragment when we come back to it from the back stack, otherwise are have a second toolbar above the first on returning to the verb list
    public class VerbsView : MvxFragment<VerbsViewModel>
    {
        /// <summary>
        /// Set in OnCreateOptionsMenu from the search item's action view and detached from its
        /// QueryTextChange event in OnDestroyOptionsMenu.
        /// </summary>
        SearchView _searchView; // Must be a SearchView, not IMenuItemActionView
        /// <summary>
        /// Held from OnCreateOptionsMenu on; UpdateMenuItems reads it, so that method must not run
        /// before the menu exists.
        /// </summary>
        IMenu _menu;
        RecyclerView _recyclerView;
        /// <summary>
        /// Layout manager state captured in OnPause and handed back in OnResume; it is null until
        /// the first pause, so the first resume restores nothing.
        /// </summary>
        IParcelable _recyclerViewState;
        /// <summary>
        /// Replaced on each OnStart and null before the first one, which is why OnPropertyChanged
        /// checks it.
        /// </summary>
        VerbRecyclerViewAdapter _adapter;
        SwipeController _swipeController;

        /// <summary>
        /// Casts the host activity to AppCompatActivity, so any other host throws
        /// InvalidCastException here.
        /// </summary>
        private AndroidX.AppCompat.App.ActionBar ActionBar => ((AndroidX.AppCompat.App.AppCompatActivity)Activity).SupportActionBar;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            View rootView = this.BindingInflate(Resource.Layout.VerbsView, null);
            // Without this the fragment's OnCreateOptionsMenu and OnOptionsItemSelected are not
            // called, and no search or sort menu appears.
            HasOptionsMenu = true;

            _recyclerView = rootView.FindViewById<RecyclerView>(Resource.Id.recyclerView);

            var bindings = this.CreateBindingSet<VerbsView, VerbsViewModel>();
            var colorConverter = new MvxNativeColorValueConverter();
            // The root background follows Theme.FooterHeaderBackground; the converter turns the
            // portable color into an Android color, and nothing is bound until Apply runs.
            bindings.Bind(rootView).For(v => v.BindBackgroundColor())
                .To(vm => vm.Theme.FooterHeaderBackground).WithConversion(colorConverter);
            bindings.Apply();

            // Any property change, whatever its name, refreshes the whole list; the handler is
            // removed again in OnDestroyView.
            ViewModel.PropertyChanged += OnPropertyChanged;

            return rootView;
        }

        public override void OnStart()
        {
            base.OnStart(); 

            // The adapter is built in OnStart, so the list reflects the current view model each
            // time the fragment becomes visible.
            _adapter = new VerbRecyclerViewAdapter(ViewModel);
            _adapter.OnItemClicked += OnVerbSelected;

            _recyclerView.SetAdapter(_adapter);
            // A new layout manager is set on each start; OnResume restores the scroll state saved
            // in OnPause onto this one.
            _recyclerView.SetLayoutManager(new LinearLayoutManager(Activity) { Orientation = RecyclerView.Vertical });
            // A view that is started again keeps the swipe handling of its first start; a second
            // set would toggle a verb twice on one press.
            if (_recyclerView.ItemDecorationCount == 0)
                SetupSwipeController();
        }

        public override void OnResume()
        {
            base.OnResume();

            // Each resume resets the shared action bar: title from TabName, no Up arrow, and shown
            // at once without animation.
            ActionBar.Title = ViewModel.TabName;
            ActionBar.SetDisplayHomeAsUpEnabled(false);
            ActionBar.SetShowHideAnimationEnabled(false);
            ActionBar.Show();

            // scroll state restoration must happen when the recycler view is relaid-out (after adapter refresh),
            // that is why we're storing the position in OnPause and applying in OnResume
            if (_recyclerViewState != null)
            {
                _recyclerView.GetLayoutManager().OnRestoreInstanceState(_recyclerViewState);
            }
        }

        public override void OnPause()
        {
            base.OnPause();
            // Saved here, before the view is left, so OnResume can put the list back at the same
            // scroll position.
            _recyclerViewState = _recyclerView.GetLayoutManager().OnSaveInstanceState();
            // Hides the soft keyboard, which the search box may have opened, for this fragment's
            // window.
            var inputManager = (Android.Views.InputMethods.InputMethodManager)Context.GetSystemService(Android.Content.Context.InputMethodService);
            inputManager.HideSoftInputFromWindow(View.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
        }

        void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Rebinds every row rather than only the changed one; the null check covers changes
            // raised before OnStart builds the first adapter.
            _adapter?.NotifyDataSetChanged();
        }

        void OnVerbSelected(object sender, SectionedRecyclerViewAdapter.ItemClickedEventArgs e)
        {
            // A tap whose index path yields no verb is ignored; otherwise the view model's
            // selection command receives the verb.
            var verb = _adapter.GetVerb(e.IndexPath);
            if (verb != null)
                ViewModel.OnCellSelectionCommand.Execute(verb);
        }

        /// <summary>
        /// The controller gets the list, a test that allows swiping only on verb rows, a function
        /// for the swipe button's label, and the theme.
        /// </summary>
        private void SetupSwipeController()
        {
            // create a controller which describes the swipe actions
            _swipeController = new SwipeController(_recyclerView,
                viewHolder => viewHolder is VerbRecyclerViewAdapter.VerbViewHolder, // is the view holder for the verb rows (not for the headers)
                viewHolder => { // textual representation of swipe 
                    var verbCell = viewHolder as VerbRecyclerViewAdapter.VerbViewHolder;
                    // Rows that are not verb rows get an empty label; verb rows get the enable or
                    // disable text from the view model.
                    return verbCell == null ? string.Empty : ViewModel.GetEnableDisableLabel(verbCell.Verb);
                }, ViewModel.Theme);

            // conect the control with the action handler
            _swipeController.ButtonPressed += OnDisableOrEnableButtonPressed;
            // Installing the decorator is what signals the recycler to show the background behind the swiped row
            _recyclerView.AddItemDecoration(new SwipeController.ButtonDecoration(_swipeController));
            // establish finger tracking behaviors
            var itemTouchHelper = new ItemTouchHelper(_swipeController);
            itemTouchHelper.AttachToRecyclerView(_recyclerView);
        }

        void OnDisableOrEnableButtonPressed(object sender, int position)
        {
            // The flat adapter position from the swipe is mapped to a section and row before the
            // item is looked up.
            SectionedRecyclerViewAdapter.IndexPath indexPath = _adapter.GetIndexPathWithPosition(position);
            var verb = _adapter.GetItem(indexPath) as Verb;
            if (verb != null)
            {
                ViewModel.DisableOrEnableVerb(verb);

                // update the ui
                var viewHolder = _recyclerView.FindViewHolderForAdapterPosition(position) as VerbRecyclerViewAdapter.VerbViewHolder;
                // FindViewHolderForAdapterPosition gives null for a row that is not currently laid
                // out; in that case only the view model is changed.
                if (viewHolder != null)
                {
                    bool isEnabled = ViewModel.VerbIsEnabled(verb);
                    // Redraws just this row with the new enabled state read back from the view
                    // model, without a full list refresh.
                    viewHolder.SetVerb(verb, isEnabled);
                }
            }
        }

        #region IDisposable implementation
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _recyclerView?.Dispose();
                _recyclerViewState?.Dispose();
                _adapter?.Dispose();
                _swipeController?.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Inflates the main menu, which holds the search item, first, then adds the verb_list sort
        /// and scope items to the same menu, then sets localized titles and checkmarks.
        /// </summary>
        [Obsolete]
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            _menu = menu;
            inflater.Inflate(Resource.Menu.main, _menu);
            var searchItem = _menu.FindItem(Resource.Id.action_search);
            _searchView = (SearchView)searchItem.ActionView;
            _searchView.QueryTextChange += OnSearchQueryTextChange;
            inflater.Inflate(Resource.Menu.verb_list, _menu);
            // Group dividers exist only from API level 28 (Android P), so older versions skip
            // them.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.P)
                _menu.SetGroupDividerEnabled(true);

            // Titles come from Tools.GetText with the view model and a text key, replacing
            // whatever the menu resource holds.
            _menu.FindItem(Resource.Id.sortRank)        .SetTitle            (Tools.GetText(ViewModel, "sort.rank"));
            _menu.FindItem(Resource.Id.sortAlphabetical).SetTitle            (Tools.GetText(ViewModel, "sort.az"));
            _menu.FindItem(Resource.Id.scopeAll)        .SetTitle            (Tools.GetText(ViewModel, "search.all"));
            _menu.FindItem(Resource.Id.scopeEnabled)    .SetTitle            (Tools.GetText(ViewModel, "search.enabled"));
            _menu.FindItem(Resource.Id.scopeDisabled)   .SetTitle            (Tools.GetText(ViewModel, "search.disabled"));
            UpdateMenuItems();
        }

        [Obsolete]
        public override void OnDestroyOptionsMenu()
        {
            base.OnDestroyOptionsMenu();
            _searchView.QueryTextChange -= OnSearchQueryTextChange;
        }

        void OnSearchQueryTextChange(object sender, SearchView.QueryTextChangeEventArgs e)
        {
            // Every keystroke, including clearing the box to an empty string, goes to
            // SearchFilter.
            ViewModel.SearchFilter = e.NewText;
        }

        [Obsolete]
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Sort items set the flag and then ask for a rebuilt list with UpdateVerbList; scope
            // items only set SelectedScope; the search item has no action here.
            switch (item.ItemId)
            {
                case Resource.Id.sortRank:
                    ViewModel.SortAlphabetically = false;
                    ViewModel.UpdateVerbList();
                    break;
                case Resource.Id.sortAlphabetical:
                    ViewModel.SortAlphabetically = true;
                    ViewModel.UpdateVerbList();
                    break;
                case Resource.Id.scopeAll:
                    ViewModel.SelectedScope = VerbsViewModel.Scope.All;
                    break;
                case Resource.Id.scopeEnabled:
                    ViewModel.SelectedScope = VerbsViewModel.Scope.EnabledOnly;
                    break;
                case Resource.Id.scopeDisabled:
                    ViewModel.SelectedScope = VerbsViewModel.Scope.DisabledOnly;
                    break;
                case Resource.Id.action_search:
                    break;
            }
            // Checkmarks are re-synced after any item, so the checked items match the view model
            // state again.
            UpdateMenuItems();

            // True is returned for every item, listed or not, so the base class never handles a
            // selection here.
            return true;
        }

        void UpdateMenuItems()
        {
            _menu.FindItem(Resource.Id.sortAlphabetical).SetChecked(ViewModel.SortAlphabetically);
            _menu.FindItem(Resource.Id.sortRank).SetChecked(!ViewModel.SortAlphabetically);
            // Exactly one scope item ends up checked; any scope value not listed falls to the All
            // case through default.
            switch (ViewModel.SelectedScope)
            {
                case VerbsViewModel.Scope.All:
                default:
                    _menu.FindItem(Resource.Id.scopeAll).SetChecked(true);
                    _menu.FindItem(Resource.Id.scopeEnabled).SetChecked(false);
                    _menu.FindItem(Resource.Id.scopeDisabled).SetChecked(false);
                    break;
                case VerbsViewModel.Scope.EnabledOnly:
                    _menu.FindItem(Resource.Id.scopeAll).SetChecked(false);
                    _menu.FindItem(Resource.Id.scopeEnabled).SetChecked(true);
                    _menu.FindItem(Resource.Id.scopeDisabled).SetChecked(false);
                    break;
                case VerbsViewModel.Scope.DisabledOnly:
                    _menu.FindItem(Resource.Id.scopeAll).SetChecked(false);
                    _menu.FindItem(Resource.Id.scopeEnabled).SetChecked(false);
                    _menu.FindItem(Resource.Id.scopeDisabled).SetChecked(true);
                    break;
            }
        }

        /// <summary>
        /// Undoes the subscriptions made in OnCreateView and OnStart so the view model and adapter
        /// stop calling into this view.
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // unregister handlers
            ViewModel.PropertyChanged -= OnPropertyChanged;

            if (_adapter != null)
                _adapter.OnItemClicked -= OnVerbSelected;
            if (_swipeController != null)
                _swipeController.ButtonPressed -= OnDisableOrEnableButtonPressed;
        }
    }
}
