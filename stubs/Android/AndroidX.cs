// Stand-in for AndroidX AppCompat (activity with action bar and options menu, AlertDialog, switch,
// radio button, search view), ConstraintLayout and Core.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;

namespace AndroidX.AppCompat.App
{
    public class ActionBar : Java.Lang.Object
    {
        public const int DisplayHomeAsUp = 4;

        public string Title { get; set; }

        public bool IsShowing { get; private set; } = true;

        public int DisplayOptions { get; private set; }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
            => DisplayOptions = showHomeAsUp ? DisplayOptions | DisplayHomeAsUp : DisplayOptions & ~DisplayHomeAsUp;

        /// <summary>
        /// Nothing is animated here: Show and Hide take effect at once either way.
        /// </summary>
        public void SetShowHideAnimationEnabled(bool enabled)
        {
        }

        public void Show() => IsShowing = true;

        public void Hide() => IsShowing = false;
    }

    /// <summary>
    /// Drives its fragments' lifecycle with its own (created, started, resumed) and gathers their
    /// options menu items.
    /// </summary>
    public class AppCompatActivity : Activity
    {
        private ActionBar _supportActionBar;
        private Menu _optionsMenu;
        private List<AndroidX.Fragment.App.Fragment> _menuFragments = new List<AndroidX.Fragment.App.Fragment>();

        public AppCompatActivity() => SupportFragmentManager = new FragmentManager(this);

        public FragmentManager SupportFragmentManager { get; }

        public ActionBar SupportActionBar => _supportActionBar ??= new ActionBar { Title = Attribute?.Label };

        /// <summary>
        /// The options menu as the fragments last built it; rebuilt, as Android does on the next
        /// frame, after InvalidateOptionsMenu.
        /// </summary>
        public IMenu OptionsMenu
        {
            get
            {
                if (_optionsMenu == null)
                    BuildOptionsMenu();
                return _optionsMenu;
            }
        }

        public void InvalidateOptionsMenu() => _optionsMenu = null;

        private void BuildOptionsMenu()
        {
            var menu = new Menu();
            var fragments = SupportFragmentManager.MenuFragments;
            foreach (var fragment in _menuFragments.Except(fragments))
                fragment.OnDestroyOptionsMenu();
            foreach (var fragment in fragments)
                fragment.OnCreateOptionsMenu(menu, MenuInflater);
            _menuFragments = fragments;
            _optionsMenu = menu;
        }

        /// <summary>
        /// A tapped options menu item (or the action bar's up button, item id Android.Resource.Id.Home)
        /// goes to the fragments: the app's activities add no menu items of their own. No activity
        /// here names a parent activity, so there is no up navigation beyond that.
        /// </summary>
        public bool OnMenuItemSelected(int featureId, IMenuItem item)
            => SupportFragmentManager.MenuFragments.Any(fragment => fragment.OnOptionsItemSelected(item));

        /// <summary>
        /// Back pops the fragment back stack while it has entries, else finishes the activity.
        /// </summary>
        public override void OnBackPressed()
        {
            if (SupportFragmentManager.BackStackEntryCount > 0)
                SupportFragmentManager.PopBackStack();
            else
                base.OnBackPressed();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SupportFragmentManager.DispatchState(AndroidX.Fragment.App.Fragment.CreatedState);
        }

        protected override void OnStart()
        {
            base.OnStart();
            SupportFragmentManager.DispatchState(AndroidX.Fragment.App.Fragment.StartedState);
        }

        protected override void OnPostResume()
        {
            base.OnPostResume();
            SupportFragmentManager.DispatchState(AndroidX.Fragment.App.Fragment.ResumedState);
        }

        protected override void OnPause()
        {
            SupportFragmentManager.DispatchState(AndroidX.Fragment.App.Fragment.StartedState);
            base.OnPause();
        }

        protected override void OnStop()
        {
            SupportFragmentManager.DispatchState(AndroidX.Fragment.App.Fragment.ViewCreatedState);
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            SupportFragmentManager.DispatchState(AndroidX.Fragment.App.Fragment.InitialState);
            base.OnDestroy();
        }
    }

    public class AlertDialog : Android.App.AlertDialog
    {
        protected AlertDialog(Context context) : base(context)
        {
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class SwitchCompat : CompoundButton
    {
        public SwitchCompat(Context context) : base(context)
        {
        }

        // Nothing is drawn here and nothing reads the tints back, so they are not kept.
        public ColorStateList ThumbTintList { set { } }
        public ColorStateList TrackTintList { set { } }
    }

    public class AppCompatRadioButton : RadioButton
    {
        public AppCompatRadioButton(Context context) : base(context)
        {
        }
    }

    /// <summary>
    /// The device types a query with SetQuery, which raises QueryTextChange.
    /// </summary>
    public class SearchView : LinearLayout
    {
        public SearchView(Context context) : base(context)
        {
        }

        public string Query { get; private set; } = string.Empty;

        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;

        public void SetQuery(string query, bool submit)
        {
            Query = query;
            QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(query));
        }

        public class QueryTextChangeEventArgs : EventArgs
        {
            public QueryTextChangeEventArgs(string newText) => NewText = newText;

            public string NewText { get; }

            public bool Handled { get; set; } = true;
        }
    }
}

namespace AndroidX.ConstraintLayout.Widget
{
    /// <summary>
    /// Children fill the layout, except that a percent height takes that share of its height.
    /// </summary>
    public class ConstraintLayout : ViewGroup
    {
        public ConstraintLayout(Context context) : base(context)
        {
        }

        internal override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                var percent = (child.LayoutParameters as LayoutParams)?.MatchConstraintPercentHeight ?? 1;
                child.Layout(0, 0, Width, (int)(Height * percent));
            }
        }

        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            // Children fill the layout whatever their guide percent or bias, so neither is kept.
            public float GuidePercent { set { } }
            public float VerticalBias { set { } }
            public float MatchConstraintPercentHeight { get; set; } = 1;
        }
    }

    public class Guideline : View
    {
        public Guideline(Context context) : base(context)
        {
        }
    }
}

namespace AndroidX.Core.Content
{
    /// <summary>
    /// Only named by the app's using directives.
    /// </summary>
    public static class ContextCompat
    {
    }
}
