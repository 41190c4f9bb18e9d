/*
 * Shows a fragment with three mood tabs above a list of conjugation rows that VerbProfileViewModel
 * drives. OnCreateView inflates the layout, builds the tabs and applies theme colors. OnStart then
 * creates the adapter and layout manager, sets up swipe handling once, and scrolls to the section
 * the view model reports as current. Choosing a tab writes its index into SelectedSegment and
 * refreshes the list. Pressing the swipe button flips IsExcluded on that row's cell when the cell
 * allows it. Handlers attached here are removed in OnDestroyView, and the native objects held in
 * fields are released in Dispose.
 */
using System;
using System.Globalization;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using Google.Android.Material.Tabs;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.Plugin.Color.Platforms.Android;

namespace TorriVo.Droid
{
    [MvxFragmentPresentation(
        ActivityHostViewModelType = typeof(RootViewModel),
        FragmentContentId = Resource.Id.root_content,
        AddToBackStack = true,
        IsCacheableFragment = false)]
    public class VerbProfileView : MvxFragment<VerbProfileViewModel>
    {
        private RecyclerView _recyclerView;
        /// <summary>
        /// Replaced by a new instance on every OnStart, and null before the first one;
        /// OnTabSelected and OnDestroyView check for that.
        /// </summary>
        private VerbProfileRecyclerViewAdapter _adapter;
        private TabLayout _tabs;
        private LinearLayoutManager _linearLayoutManager;
        /// <summary>
        /// Set only by SetupSwipeController, so it stays null if swiping was never set up.
        /// </summary>
        private SwipeController _swipeController;

        /// <summary>
        /// Assumes the host activity is RootView; any other host makes this cast throw.
        /// </summary>
        private ActionBar ActionBar => ((RootView)Activity).SupportActionBar;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var root = this.BindingInflate(Resource.Layout.view_verb_profile, null);

            // Needed so that OnOptionsItemSelected receives the up button shown in OnResume.
            HasOptionsMenu = true;

            _tabs = root.FindViewById<TabLayout>(Resource.Id.tabs);
            // Tabs scroll only when the two-letter UI language equals Lang.Ru; otherwise the three
            // tabs share the width in fixed mode.
            _tabs.TabMode = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == Lang.Ru
                ? TabLayout.ModeScrollable
                : TabLayout.ModeFixed;

            // Tab order must match the numeric values of VerbProfileViewModel.Selection, because
            // OnTabSelected and ScrollToVerb cast between a tab position and that enum; MoodTitles
            // needs at least three entries.
            var indicative = _tabs.NewTab();
            indicative.SetText(ViewModel.MoodTitles[0]);
            _tabs.AddTab(indicative);

            var subjunctive = _tabs.NewTab();
            subjunctive.SetText(ViewModel.MoodTitles[1]);
            _tabs.AddTab(subjunctive);

            var others = _tabs.NewTab();
            others.SetText(ViewModel.MoodTitles[2]);
            _tabs.AddTab(others);

            _recyclerView = root.FindViewById<RecyclerView>(Resource.Id.recyclerView);

            // Subscribed only after the tabs exist, because adding the first tab selects it and
            // would otherwise reset SelectedSegment to 0 before ScrollToVerb restores the stored
            // segment.
            _tabs.TabSelected += OnTabSelected;

            UpdateStyle();
            // The theme outlives this view, so OnDestroyView removes this subscription.
            ViewModel.Theme.StyleChanged += OnThemeStyleChanged;

            return root;
        }

        public override void OnStart()
        {
            base.OnStart();

            _adapter = new VerbProfileRecyclerViewAdapter(ViewModel);
            _adapter.OnItemClicked += OnConjugationSelected;

            _linearLayoutManager = new LinearLayoutManager(Activity)
            {
                Orientation = LinearLayoutManager.Vertical
            };

            _recyclerView.SetAdapter(_adapter);
            _recyclerView.SetLayoutManager(_linearLayoutManager);

            // Needs the adapter set first, because swipe callbacks resolve positions through it.
            // A view that is started again keeps the swipe handling of its first start; a second
            // set would toggle a form twice on one press.
            if (_recyclerView.ItemDecorationCount == 0)
                SetupSwipeController();

            ScrollToVerb();
        }

        public override void OnResume()
        {
            base.OnResume();

            // Set on every resume so the title returns after another fragment has changed the
            // action bar.
            ActionBar.Title = ViewModel.Title;
            ActionBar.SetDisplayHomeAsUpEnabled(true);
            ActionBar.SetShowHideAnimationEnabled(false);
            ActionBar.Show();
        }

        [Obsolete]
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The up arrow pops this fragment off the back stack and reports the item as handled;
            // all other items go to the base class.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Activity.SupportFragmentManager.PopBackStack();
            }
            else
            {
                return base.OnOptionsItemSelected(item);
            }

            return true;
        }

        private void UpdateStyle()
        {
            _tabs.SetBackgroundColor(ViewModel.Theme.Background.ToNativeColor());
            _tabs.SetSelectedTabIndicatorColor(ViewModel.Theme.Active.ToNativeColor());
            _tabs.SetTabTextColors(
                ViewModel.Theme.TableText.ToNativeColor(),
                ViewModel.Theme.Active.ToNativeColor());
        }

        private void OnThemeStyleChanged(ThemeStyle style)
        {
            UpdateStyle();
        }

        private void OnTabSelected(object sender, TabLayout.TabSelectedEventArgs e)
        {
            // A tab position becomes a Selection value, e.g. the second tab, position 1, selects
            // the value 1; _adapter is still null if this fires before the first OnStart.
            ViewModel.SelectedSegment = (VerbProfileViewModel.Selection)e.Tab.Position;
            _adapter?.NotifyDataSetChanged();
        }

        private void OnConjugationSelected(object sender, SectionedRecyclerViewAdapter.ItemClickedEventArgs e)
        {
            var item = _adapter.GetItem(e.IndexPath);
            ViewModel.OnCellSelectionCommand.Execute(item);
        }

        private void ScrollToVerb()
        {
            // The handler is detached during the programmatic selection so that restoring the
            // stored segment does not rerun OnTabSelected and force a full refresh.
            _tabs.TabSelected -= OnTabSelected;
            _tabs.SelectTab(_tabs.GetTabAt((int) ViewModel.SelectedSegment));
            _tabs.TabSelected += OnTabSelected;

            // A negative index, an index past the last section, or a section with no rows leaves
            // the scroll position unchanged.
            var sectionIndex = ViewModel.FindCurrentVerbSection();
            if (sectionIndex > -1 && sectionIndex < _adapter.NumbersOfSections() &&
                _adapter.RowsInSection(sectionIndex) > 0)
            {
                // The flat position is the sum of the rows in all earlier sections; with sections
                // of 4 and 6 rows and sectionIndex 2, position is 10, the first row of section 2.
                var position = 0;
                for (var i = 0; i < sectionIndex; i++)
                {
                    position += _adapter.RowsInSection(i);
                }

                _linearLayoutManager.ScrollToPositionWithOffset(position, 0);
            }
        }

        private void SetupSwipeController()
        {
            // The first callback allows a swipe only on verb rows whose holder says CanBeSwiped;
            // the second supplies the button label, empty for any other holder.
            _swipeController = new SwipeController(_recyclerView,
                viewHolder => viewHolder is VerbProfileRecyclerViewAdapter.VerbViewHolder holder && holder.CanBeSwiped,
                viewHolder =>
                {
                    if (viewHolder is VerbProfileRecyclerViewAdapter.VerbViewHolder holder)
                    {
                        return holder.ExcludeRestoreLabel;
                    }

                    return string.Empty;
                },
                ViewModel.Theme);
            _swipeController.ButtonPressed += OnExcludeButtonPressed;
            // This decoration is the one the ItemDecorationCount check in OnStart counts.
            _recyclerView.AddItemDecoration(new SwipeController.ButtonDecoration(_swipeController));

            var itemTouchHelper = new ItemTouchHelper(_swipeController);
            itemTouchHelper.AttachToRecyclerView(_recyclerView);
        }

        private void OnExcludeButtonPressed(object sender, int position)
        {
            // The swipe controller reports a flat adapter position, which is turned back into a
            // section and item index before the cell is looked up.
            var indexPath = _adapter.GetIndexPathWithPosition(position);
            var item = _adapter.GetItem(indexPath);
            // Only exclusion-capable profile cells are toggled; headers, footers and other items
            // make the press do nothing.
            if (item is VerbProfileCellViewModel cellModel && cellModel.CanBeExcluded)
            {
                cellModel.IsExcluded = !cellModel.IsExcluded;
            }
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            _tabs.TabSelected -= OnTabSelected;
            ViewModel.Theme.StyleChanged -= OnThemeStyleChanged;

            // Both may be null if the view is destroyed before OnStart ran.
            if (_swipeController != null)
            {
                _swipeController.ButtonPressed -= OnExcludeButtonPressed;
            }

            if (_adapter != null)
            {
                _adapter.OnItemClicked -= OnConjugationSelected;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _recyclerView?.Dispose();
                _adapter?.Dispose();
                _tabs?.Dispose();
                _linearLayoutManager?.Dispose();
                _swipeController?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
