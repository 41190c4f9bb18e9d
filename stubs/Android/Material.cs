// Stand-in for Material components: the bottom navigation bar, tabs and cards.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Views;
using Android.Widget;

namespace Google.Android.Material.Navigation
{
    /// <summary>
    /// Selecting an item (by the device's tap or by code) raises ItemSelected first; the item
    /// becomes the selected one unless a handler leaves Handled false.
    /// </summary>
    public class NavigationBarView : FrameLayout
    {
        private readonly Menu _menu = new Menu();
        private int _selectedItemId;
        private LinearLayout _menuView;

        public NavigationBarView(Context context) : base(context)
        {
        }

        public IMenu Menu => _menu;

        public int ItemIconSize { get; set; } = (int)(24 * Resources.System.DisplayMetrics.Density);

        // Nothing is drawn here and nothing reads the colours back, so they are not kept.
        public ColorStateList ItemIconTintList { set { } }
        public ColorStateList ItemTextColor { set { } }

        /// <summary>
        /// The item views: one label per menu item, as built when first asked for.
        /// </summary>
        public ViewGroup MenuView
        {
            get
            {
                if (_menuView == null)
                {
                    _menuView = new LinearLayout(Context);
                    _menu.Items.ForEach(item => _menuView.AddView(new TextView(Context) { Text = item.Title }));
                }
                return _menuView;
            }
        }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        /// <summary>
        /// The first item starts selected, as on Android.
        /// </summary>
        public void InflateMenu(int resId)
        {
            new MenuInflater(Context).Inflate(resId, _menu);
            Select(_menu.Items.First().ItemId);
        }

        public int SelectedItemId
        {
            get => _selectedItemId;
            set
            {
                var item = _menu.FindItem(value);
                if (item == null)
                    return;
                var args = new ItemSelectedEventArgs(item);
                ItemSelected?.Invoke(this, args);
                if (args.Handled)
                    Select(value);
            }
        }

        private void Select(int itemId)
        {
            _selectedItemId = itemId;
            _menu.Items.ForEach(item => item.SetChecked(item.ItemId == itemId));
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(IMenuItem item) => Item = item;

            public IMenuItem Item { get; }

            public bool Handled { get; set; } = true;
        }
    }
}

namespace Google.Android.Material.BottomNavigation
{
    public class BottomNavigationView : Navigation.NavigationBarView
    {
        public BottomNavigationView(Context context) : base(context)
        {
        }
    }
}

namespace Google.Android.Material.Tabs
{
    /// <summary>
    /// The first tab added is selected; selecting another raises TabSelected.
    /// </summary>
    public class TabLayout : FrameLayout
    {
        public const int ModeScrollable = 0;
        public const int ModeFixed = 1;

        private readonly List<Tab> _tabs = new List<Tab>();
        private Tab _selectedTab;

        public TabLayout(Context context) : base(context)
        {
        }

        /// <summary>
        /// Tabs are not laid out here, so the mode is not kept.
        /// </summary>
        public int TabMode { set { } }

        public int SelectedTabPosition => _selectedTab?.Position ?? -1;

        public event EventHandler<TabSelectedEventArgs> TabSelected;

        public Tab NewTab() => new Tab();

        public void AddTab(Tab tab)
        {
            tab.Position = _tabs.Count;
            _tabs.Add(tab);
            if (_selectedTab == null)
                SelectTab(tab);
        }

        public int TabCount => _tabs.Count;

        public Tab GetTabAt(int index) => index >= 0 && index < _tabs.Count ? _tabs[index] : null;

        public void SelectTab(Tab tab)
        {
            if (tab == _selectedTab)
                return;
            _selectedTab = tab;
            TabSelected?.Invoke(this, new TabSelectedEventArgs(tab));
        }

        /// <summary>
        /// The indicator and the tab texts are only drawn, and nothing is drawn here.
        /// </summary>
        public void SetSelectedTabIndicatorColor(int color)
        {
        }

        public void SetTabTextColors(int normalColor, int selectedColor)
        {
        }

        public class Tab : Java.Lang.Object
        {
            public int Position { get; internal set; }

            public string Text { get; private set; }

            public Tab SetText(string text)
            {
                Text = text;
                return this;
            }
        }

        public class TabSelectedEventArgs : EventArgs
        {
            public TabSelectedEventArgs(Tab tab) => Tab = tab;

            public Tab Tab { get; }
        }
    }
}

namespace Google.Android.Material.Card
{
    public class MaterialCardView : FrameLayout
    {
        public MaterialCardView(Context context) : base(context)
        {
        }
    }
}

namespace Google.Android.Material.Snackbar
{
    /// <summary>
    /// Only named by the app's using directives.
    /// </summary>
    public class Snackbar : Java.Lang.Object
    {
    }
}
