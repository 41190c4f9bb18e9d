// Stand-in for Android.Views: the view tree (ids, properties kept as set where they are read back,
// click and touch events, a plain layout pass that gives every view bounds), menus and the soft
// keyboard service; also for the animation types (Android.Views.Animations, Android.Animation),
// which nothing animates.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    [Flags]
    public enum GravityFlags
    {
        Center = 17
    }

    public enum SoftInput
    {
        AdjustPan = 32
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3
    }

    /// <summary>
    /// A touch at a point in the coordinates of the view it is dispatched to.
    /// </summary>
    public class MotionEvent : Java.Lang.Object
    {
        private readonly float _x;
        private readonly float _y;

        public MotionEvent(MotionEventActions action, float x, float y)
        {
            Action = action;
            _x = x;
            _y = y;
        }

        public MotionEventActions Action { get; }

        public float GetX() => _x;

        public float GetY() => _y;
    }

    public class View : Java.Lang.Object
    {
        private ViewTreeObserver _viewTreeObserver;
        private EventHandler _click;

        public View(Context context) => Context = context;

        public Context Context { get; }
        public int Id { get; set; }
        public ViewGroup Parent { get; internal set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Clickable { get; set; }

        // Nothing is drawn here and nothing reads these two back, so they are not kept.
        public float Alpha { set { } }
        public ColorStateList BackgroundTintList { set { } }

        public Drawable Background { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        /// <summary>
        /// Bounds in the parent's coordinates, set by the last layout pass.
        /// </summary>
        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
        public int Width => Right - Left;
        public int Height => Bottom - Top;
        public int MeasuredHeight => Height;

        public ViewTreeObserver ViewTreeObserver => _viewTreeObserver ??= new ViewTreeObserver();

        /// <summary>
        /// There is one window and one keyboard, so no token is needed to name the window.
        /// </summary>
        public IBinder WindowToken => null;

        /// <summary>
        /// As on Android, listening for clicks makes a view clickable.
        /// </summary>
        public event EventHandler Click
        {
            add
            {
                _click += value;
                Clickable = true;
            }
            remove => _click -= value;
        }

        public event EventHandler<TouchEventArgs> Touch;

        public virtual bool PerformClick()
        {
            _click?.Invoke(this, EventArgs.Empty);
            return _click != null;
        }

        public void SetBackgroundColor(Color color) => Background = new ColorDrawable();

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public View FindViewById(int id) => FindViewTraversal(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        public void Layout(int left, int top, int right, int bottom)
        {
            var changed = left != Left || top != Top || right != Right || bottom != Bottom;
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
            OnLayout(changed, left, top, right, bottom);
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }

        /// <summary>
        /// Sizes the background to the view and draws it.
        /// </summary>
        public virtual void Draw(Canvas canvas)
        {
            canvas.CurrentView = this;
            Background?.SetBounds(0, 0, Width, Height);
            Background?.Draw(canvas);
        }

        internal virtual void DispatchGlobalLayout() => _viewTreeObserver?.DispatchOnGlobalLayout();

        protected void RaiseTouch(MotionEvent e) => Touch?.Invoke(this, new TouchEventArgs(e));

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(MotionEvent e) => Event = e;

            public MotionEvent Event { get; }

            /// <summary>
            /// The list passes every touch on to its ItemTouchHelper anyway, so this is not kept.
            /// </summary>
            public bool Handled { set { } }
        }
    }

    public class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public void AddView(View child) => AddView(child, _children.Count);

        public void AddView(View child, int index)
        {
            if (child.Parent != null)
                throw new InvalidOperationException("The specified child already has a parent.");
            child.LayoutParameters ??= GenerateDefaultLayoutParams();
            child.Parent = this;
            _children.Insert(index, child);
        }

        public void RemoveView(View child)
        {
            if (_children.Remove(child))
                child.Parent = null;
        }

        public void RemoveAllViews()
        {
            foreach (var child in _children)
                child.Parent = null;
            _children.Clear();
        }

        internal virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        internal override View FindViewTraversal(int id)
            => Id == id ? this : _children.Select(child => child.FindViewTraversal(id)).FirstOrDefault(found => found != null);

        /// <summary>
        /// Nothing is measured: every child fills its parent.
        /// </summary>
        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            foreach (var child in _children)
                child.Layout(0, 0, Width, Height);
        }

        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);
            foreach (var child in _children.Where(child => child.Visibility == ViewStates.Visible).ToList())
                child.Draw(canvas);
        }

        internal override void DispatchGlobalLayout()
        {
            base.DispatchGlobalLayout();
            foreach (var child in _children.ToList())
                child.DispatchGlobalLayout();
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            /// <summary>
            /// Every child fills its parent's width here, so the width is not kept.
            /// </summary>
            public LayoutParams(int width, int height) => Height = height;

            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            /// <summary>
            /// Children fill their parent here, so margins are not kept.
            /// </summary>
            public void SetMargins(int left, int top, int right, int bottom)
            {
            }
        }
    }

    public class ViewTreeObserver : Java.Lang.Object
    {
        private readonly List<IOnGlobalLayoutListener> _globalLayoutListeners = new List<IOnGlobalLayoutListener>();

        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener) => _globalLayoutListeners.Add(listener);

        public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener listener) => _globalLayoutListeners.Remove(listener);

        /// <summary>
        /// Runs after each layout pass; listeners may remove themselves while it runs.
        /// </summary>
        public void DispatchOnGlobalLayout()
        {
            foreach (var listener in _globalLayoutListeners.ToList())
                listener.OnGlobalLayout();
        }

        public interface IOnGlobalLayoutListener
        {
            void OnGlobalLayout();
        }
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        string Title { get; }
        bool IsChecked { get; }
        View ActionView { get; }
        IMenuItem SetTitle(string title);
        IMenuItem SetChecked(bool @checked);
    }

    public interface IMenu
    {
        IMenuItem FindItem(int id);
        IMenuItem GetItem(int index);
        int Size();
        void RemoveItem(int id);
        void SetGroupDividerEnabled(bool enabled);
    }

    public class MenuItem : Java.Lang.Object, IMenuItem
    {
        public MenuItem(int itemId, string title)
        {
            ItemId = itemId;
            Title = title;
        }

        public int ItemId { get; }
        public string Title { get; private set; }
        public bool IsChecked { get; private set; }
        public View ActionView { get; internal set; }

        /// <summary>
        /// Items of a group with checkableBehavior="single" share one group; checking one unchecks
        /// the others.
        /// </summary>
        internal List<MenuItem> SingleCheckGroup { get; set; }

        public IMenuItem SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public IMenuItem SetChecked(bool @checked)
        {
            if (@checked && SingleCheckGroup != null)
                SingleCheckGroup.ForEach(item => item.IsChecked = false);
            IsChecked = @checked;
            return this;
        }
    }

    public class Menu : Java.Lang.Object, IMenu
    {
        internal List<MenuItem> Items { get; } = new List<MenuItem>();

        public IMenuItem FindItem(int id) => Items.FirstOrDefault(item => item.ItemId == id);

        public IMenuItem GetItem(int index) => Items[index];

        public int Size() => Items.Count;

        public void RemoveItem(int id) => Items.RemoveAll(item => item.ItemId == id);

        /// <summary>
        /// Dividers are only drawn, and nothing is drawn here.
        /// </summary>
        public void SetGroupDividerEnabled(bool enabled)
        {
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags
    {
        None = 0
    }

    /// <summary>
    /// The device types straight into the fields, so no on-screen keyboard is ever up.
    /// </summary>
    public class InputMethodManager : Java.Lang.Object
    {
        internal static InputMethodManager Instance { get; } = new InputMethodManager();

        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => false;
    }
}

namespace Android.Views.Animations
{
    /// <summary>
    /// Only named by the app's using directives: nothing is animated here.
    /// </summary>
    public abstract class Animation : Java.Lang.Object
    {
    }
}

namespace Android.Animation
{
    /// <summary>
    /// Only named by the app's using directives: nothing is animated here.
    /// </summary>
    public abstract class Animator : Java.Lang.Object
    {
    }
}
