// Stand-in for AndroidX RecyclerView: the list asks its adapter for every row (create and bind, no
// recycling) and lays the rows out top to bottom at a fixed row height across its width; touches
// reach the rows, the list's own touch listeners and the ItemTouchHelper as on Android.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        public const int Vertical = 1;

        private readonly List<ItemDecoration> _itemDecorations = new List<ItemDecoration>();
        private readonly List<ViewHolder> _holders = new List<ViewHolder>();
        private Adapter _adapter;
        private LayoutManager _layoutManager;
        private View _touchedRow;

        public RecyclerView(Context context) : base(context)
        {
        }

        /// <summary>
        /// 56 dp, a list item's usual height.
        /// </summary>
        internal int RowHeight => (int)(56 * Context.Resources.DisplayMetrics.Density);

        internal ItemTouchHelper ItemTouchHelper { get; set; }

        public void SetAdapter(Adapter adapter)
        {
            if (_adapter != null)
                _adapter.RecyclerView = null;
            _adapter = adapter;
            if (adapter != null)
                adapter.RecyclerView = this;
            Rebuild();
        }

        public void SetLayoutManager(LayoutManager layout)
        {
            _layoutManager = layout;
            Rebuild();
        }

        public LayoutManager GetLayoutManager() => _layoutManager;

        public void AddItemDecoration(ItemDecoration decor) => _itemDecorations.Add(decor);

        public int ItemDecorationCount => _itemDecorations.Count;

        public ViewHolder FindViewHolderForAdapterPosition(int position) => _holders.FirstOrDefault(holder => holder.AdapterPosition == position);

        /// <summary>
        /// Every row is created and bound again; without a layout manager nothing is shown.
        /// </summary>
        internal void Rebuild()
        {
            RemoveAllViews();
            _holders.Clear();
            if (_adapter == null || _layoutManager == null)
                return;
            for (var position = 0; position < _adapter.ItemCount; position++)
            {
                var viewType = _adapter.GetItemViewType(position);
                var holder = _adapter.OnCreateViewHolder(this, viewType);
                holder.AdapterPosition = position;
                _adapter.OnBindViewHolder(holder, position);
                _holders.Add(holder);
                AddView(holder.ItemView);
            }
            LayOutRows();
        }

        private void LayOutRows()
        {
            var width = Width > 0 ? Width : Context.Resources.DisplayMetrics.WidthPixels;
            for (var i = 0; i < ChildCount; i++)
                GetChildAt(i).Layout(0, i * RowHeight, width, (i + 1) * RowHeight);
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom) => LayOutRows();

        /// <summary>
        /// The decorations draw beneath the rows, as Android draws them.
        /// </summary>
        public override void Draw(Canvas canvas)
        {
            canvas.CurrentView = this;
            foreach (var decoration in _itemDecorations)
                decoration.OnDraw(canvas, this, new State());
            base.Draw(canvas);
        }

        internal ViewHolder HolderAt(float y) => _holders.FirstOrDefault(holder => y >= holder.ItemView.Top && y < holder.ItemView.Bottom);

        /// <summary>
        /// A touch in the list's coordinates. A clickable row under the finger takes the gesture and
        /// is clicked when it ends, unless the ItemTouchHelper takes it over for a swipe; otherwise
        /// the list's Touch listeners see it, then the ItemTouchHelper.
        /// </summary>
        public bool DispatchTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Down)
                _touchedRow = HolderAt(e.GetY())?.ItemView is View row && row.Clickable && row.Enabled ? row : null;
            if (ItemTouchHelper?.OnInterceptTouchEvent(e) == true)
            {
                _touchedRow = null;
                return true;
            }
            if (_touchedRow != null)
            {
                if (e.Action == MotionEventActions.Up)
                    _touchedRow.PerformClick();
                if (e.Action == MotionEventActions.Up || e.Action == MotionEventActions.Cancel)
                    _touchedRow = null;
                return true;
            }
            RaiseTouch(e);
            ItemTouchHelper?.OnTouchEvent(e);
            return true;
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal RecyclerView RecyclerView { get; set; }

            public abstract int ItemCount { get; }

            public virtual int GetItemViewType(int position) => 0;

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public void NotifyDataSetChanged() => RecyclerView?.Rebuild();
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) => ItemView = itemView;

            public View ItemView { get; }

            /// <summary>
            /// Rows are never recycled here, so this is not kept.
            /// </summary>
            public bool IsRecyclable { set { } }

            public int AdapterPosition { get; internal set; }

            /// <summary>
            /// Rows are laid out in adapter order, so the two positions are the same.
            /// </summary>
            public int LayoutPosition => AdapterPosition;
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            public virtual IParcelable OnSaveInstanceState() => null;

            public virtual void OnRestoreInstanceState(IParcelable state)
            {
            }
        }

        public abstract class ItemDecoration : Java.Lang.Object
        {
            public virtual void OnDraw(Canvas c, RecyclerView parent, State state)
            {
            }
        }

        public class State : Java.Lang.Object
        {
        }
    }

    /// <summary>
    /// Every row is laid out, so the scroll position is only kept (and saved and restored).
    /// </summary>
    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Vertical = 1;

        public LinearLayoutManager(Context context)
        {
        }

        /// <summary>
        /// Rows always go top to bottom here, so this is not kept.
        /// </summary>
        public int Orientation { set { } }

        private int _firstVisiblePosition;

        public void ScrollToPositionWithOffset(int position, int offset) => _firstVisiblePosition = position;

        public override IParcelable OnSaveInstanceState() => new SavedState { Position = _firstVisiblePosition };

        public override void OnRestoreInstanceState(IParcelable state) => _firstVisiblePosition = ((SavedState)state).Position;

        private class SavedState : Java.Lang.Object, IParcelable
        {
            public int Position;
        }
    }

    /// <summary>
    /// Swipes rows as Android's helper does: a move past the touch slop in a direction the
    /// callback's movement flags allow selects the row; each move draws it at the finger's offset
    /// through OnChildDraw; on release the row is swiped (OnSwiped) when the direction is still
    /// allowed and it went past half the list's width, else it settles back to 0 in a few drawn
    /// steps.
    /// </summary>
    public class ItemTouchHelper : Java.Lang.Object
    {
        public const int Left = 4, Right = 8, Start = 16, End = 32;
        public const int ActionStateIdle = 0, ActionStateSwipe = 1;
        private const float TouchSlop = 8;

        private readonly Callback _callback;
        private RecyclerView _recyclerView;
        private RecyclerView.ViewHolder _candidate;
        private RecyclerView.ViewHolder _selected;
        private float _startX;
        private float _dX;

        public ItemTouchHelper(Callback callback) => _callback = callback;

        public void AttachToRecyclerView(RecyclerView recyclerView)
        {
            _recyclerView = recyclerView;
            recyclerView.ItemTouchHelper = this;
        }

        private int SwipeFlags(RecyclerView.ViewHolder holder)
            => (_callback.ConvertToAbsoluteDirection(_callback.GetMovementFlags(_recyclerView, holder), 0) >> 8) & 0xFF;

        internal bool OnInterceptTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Down)
            {
                _candidate = _recyclerView.HolderAt(e.GetY());
                _startX = e.GetX();
                return false;
            }
            if (_selected != null || _candidate == null || e.Action != MotionEventActions.Move || Math.Abs(e.GetX() - _startX) <= TouchSlop)
                return false;
            var direction = e.GetX() < _startX ? Left : Right;
            if ((SwipeFlags(_candidate) & direction) == 0)
                return false;
            _selected = _candidate;
            Draw(e.GetX() - _startX, true);
            return true;
        }

        internal void OnTouchEvent(MotionEvent e)
        {
            if (_selected == null)
                return;
            if (e.Action == MotionEventActions.Move)
            {
                Draw(e.GetX() - _startX, true);
                return;
            }
            if (e.Action != MotionEventActions.Up && e.Action != MotionEventActions.Cancel)
                return;
            var direction = _dX < 0 ? Left : Right;
            var swiped = e.Action == MotionEventActions.Up && (SwipeFlags(_selected) & direction) != 0 && Math.Abs(_dX) > _recyclerView.Width * 0.5f;
            var target = swiped ? Math.Sign(_dX) * _recyclerView.Width : 0;
            var from = _dX;
            for (var step = 1; step <= 4; step++)
                Draw(from + (target - from) * step / 4, false);
            var holder = _selected;
            _selected = null;
            if (swiped)
                _callback.OnSwiped(holder, direction);
        }

        private void Draw(float dX, bool isCurrentlyActive)
        {
            _dX = dX;
            _callback.OnChildDraw(new Canvas(), _recyclerView, _selected, dX, 0, ActionStateSwipe, isCurrentlyActive);
        }

        public abstract class Callback : Java.Lang.Object
        {
            /// <summary>
            /// Flags per action state, a byte each: idle (both), swipe, drag.
            /// </summary>
            public static int MakeMovementFlags(int dragFlags, int swipeFlags)
                => (swipeFlags | dragFlags) | (swipeFlags << 8) | (dragFlags << 16);

            public abstract int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder);

            public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);

            public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);

            /// <summary>
            /// Start and End become Left and Right (the layout is left to right).
            /// </summary>
            public virtual int ConvertToAbsoluteDirection(int flags, int layoutDirection)
            {
                const int relative = (Start | End) * 0x010101;
                return (flags & ~relative) | ((flags & relative) >> 2);
            }

            /// <summary>
            /// Android moves the row sideways by dX; rows have no drawn offset here.
            /// </summary>
            public virtual void OnChildDraw(Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive)
            {
            }
        }
    }
}
