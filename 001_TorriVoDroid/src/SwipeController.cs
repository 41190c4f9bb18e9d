/*
 * Adds a swipe-to-reveal button to RecyclerView rows. A row swiped toward the start either springs
 * back or stops with one button's width showing, and a finger lifted inside that area raises
 * ButtonPressed with the row's position. ItemTouchHelper drives drawing through OnChildDraw, while
 * a Touch handler on the RecyclerView moves a small mode state machine on touch and release.
 * GetMovementFlags and ConvertToAbsoluteDirection read that mode to allow or block the swipe. The
 * nested ButtonDecoration paints the button background and label from the current view holder, its
 * canvas and the last drawn offset, which both paths share.
 */
using System;
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using TorriVo.Core;
using MvvmCross.Plugin.Color.Platforms.Android;
using MvvmCross.Presenters.Hints;
using Math = System.Math;

namespace TorriVo.Droid
{
    public class SwipeController : ItemTouchHelper.Callback
    {
        /// <summary>
        /// Default waits for a touch and DraggedByUser lasts until release. The two Returning modes
        /// cover the animation after release, and StoppedAtButton holds the row open until the next
        /// finger-up.
        /// </summary>
        private enum Mode { Default, DraggedByUser, ReturningToDefault, ReturningToButtonWidth, StoppedAtButton }

        public event EventHandler<int> ButtonPressed;

        private Mode _mode;
        /// <summary>
        /// Offset last passed to the base draw, negative when swiped toward the start; it sizes the
        /// painted background and decides, on release, whether the row stops at the button.
        /// </summary>
        private float _lastDX;
        /// <summary>
        /// Kept so ResetCurrentViewHolder can redraw a row at zero offset outside an OnChildDraw
        /// call.
        /// </summary>
        private Canvas _currentCanvas;
        private RecyclerView.ViewHolder _currentViewHolder;

        private RecyclerView _recyclerView;
        /// <summary>
        /// Asked for each row before it may swipe; the same test gates touch handling.
        /// </summary>
        private Func<RecyclerView.ViewHolder, bool> _canBeSwiped;
        /// <summary>
        /// Supplies the button label; a null label gives a zero button width and no text.
        /// </summary>
        private Func<RecyclerView.ViewHolder, string> _textForButton;
        private readonly float _textSize;
        private readonly float _textPadding;
        private readonly Theme _theme;

        public SwipeController(RecyclerView recyclerView, Func<RecyclerView.ViewHolder, bool> canBeSwiped, Func<RecyclerView.ViewHolder, string> textForButton, Theme theme)
        {
            _recyclerView = recyclerView;
            _recyclerView.Touch += OnRecyclerViewTouch;
            _canBeSwiped = canBeSwiped;
            _textForButton = textForButton;
            _theme = theme;
            _textSize = recyclerView.Context.Resources.GetDimension(Resource.Dimension._subheader_text_size); 
            _textPadding = recyclerView.Context.Resources.GetDimension(Resource.Dimension._textview_padding);
        }

        public override int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
            if (_canBeSwiped(viewHolder))
            {
                if (_mode == Mode.Default || _mode == Mode.DraggedByUser)
                {
                    // Only a start-direction swipe is allowed, with no drag, and only while the
                    // row is idle or being dragged; a returning or stopped row cannot be swiped
                    // again.
                    return MakeMovementFlags(ItemTouchHelper.ActionStateIdle, ItemTouchHelper.Start);
                }
            }

            // Zero flags for both drag and swipe, so the row does not move.
            return MakeMovementFlags(ItemTouchHelper.ActionStateIdle, ItemTouchHelper.ActionStateIdle);
        }

        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
            => false;

        /// <summary>
        /// Nothing happens when a swipe completes; rows are never removed here.
        /// </summary>
        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
        {
        }

        public override int ConvertToAbsoluteDirection(int flags, int layoutDirection)
        {
            // While returning, a zero direction keeps ItemTouchHelper from treating the release as
            // a finished swipe, so it animates the row back instead.
            if (_mode == Mode.ReturningToDefault || _mode == Mode.ReturningToButtonWidth)
            {
                return 0;
            }
            return base.ConvertToAbsoluteDirection(flags, layoutDirection);
        }
        public override void OnChildDraw(Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive)
        {
            if (_canBeSwiped(viewHolder))
            {
                // A different row is being drawn, so the previous row is redrawn at zero offset
                // and the state machine starts over for the new one.
                if (_currentViewHolder != viewHolder)
                {
                    _mode = Mode.Default;
                    ResetCurrentViewHolder();
                }

                _currentCanvas = c;
                _currentViewHolder = viewHolder;

                if (actionState == ItemTouchHelper.ActionStateSwipe)
                {
                    // Limits the swipe to three quarters of the list width; on a 1080-pixel-wide
                    // list, a dX of -900 is drawn at -810.
                    if (dX < -recyclerView.Width * 0.75f)
                    {
                        dX = -recyclerView.Width * 0.75f;
                    }

                    var buttonWidth = CalculateButtonWidth();
                    // During the return animation dX moves toward zero, and the mode settles once
                    // it reaches its target: zero, or minus the button width.
                    if (_mode == Mode.ReturningToDefault && dX >= 0)
                    {
                        _mode = Mode.Default;
                    }
                    else if (_mode == Mode.ReturningToButtonWidth && dX >= -buttonWidth)
                    {
                        _mode = Mode.StoppedAtButton;
                    }

                    // Pinning dX keeps the row open by exactly the button width even while
                    // ItemTouchHelper animates it back to zero.
                    if (_mode == Mode.StoppedAtButton)
                    {
                        dX = -buttonWidth;
                    }
                }

                _lastDX = dX;
            }

            // Rows that cannot be swiped are drawn with ItemTouchHelper's own offset.
            base.OnChildDraw(c, recyclerView, viewHolder, dX, dY, actionState, isCurrentlyActive);
        }

        /// <summary>
        /// Sees every touch on the list but always leaves it unhandled, so scrolling and
        /// ItemTouchHelper still receive it.
        /// </summary>
        private void OnRecyclerViewTouch(object sender, View.TouchEventArgs e)
        {
            // No row has been drawn through OnChildDraw yet, or the last one cannot swipe.
            if (_currentViewHolder == null || !_canBeSwiped(_currentViewHolder))
            {
                e.Handled = false;
                return;
            }

            var motionEventAction = e.Event.Action;
            // Any event while idle starts a drag and clears the old offset.
            if (_mode == Mode.Default)
            {
                _mode = Mode.DraggedByUser;
                _lastDX = 0;
            }
            else if (_mode == Mode.DraggedByUser && (motionEventAction == MotionEventActions.Up || motionEventAction == MotionEventActions.Cancel))
            {
                // A release past the button width stops the row at the button; for example, a
                // 200-pixel offset against a 144-pixel button. The rows then stop taking clicks
                // until the button closes.
                if (Math.Abs(_lastDX) > CalculateButtonWidth())
                {
                    _mode = Mode.ReturningToButtonWidth;
                    SetItemsClickable(false);
                }
                else
                {
                    _mode = Mode.ReturningToDefault;
                }
            }
            else if (_mode == Mode.StoppedAtButton)
            {
                Dlog.Info(motionEventAction);
                // The finger-up after a stop closes the row whatever was tapped, and the press is
                // reported only if it lands inside the button rectangle.
                if (motionEventAction == MotionEventActions.Up)
                {
                    // Redraws the row at rest before the holder reference is cleared below.
                    ResetCurrentViewHolder();
                    var buttonRect = CalculateButtonRect();
                    if (buttonRect != null && buttonRect.Contains(e.Event.GetX(), e.Event.GetY()))
                    {
                        ButtonPressed?.Invoke(this, _currentViewHolder.LayoutPosition);
                    }
                    _mode = Mode.Default;
                    _currentViewHolder = null;
                    SetItemsClickable(true);
                }
            }

            e.Handled = false;
        }

        private void ResetCurrentViewHolder()
        {
            if (_currentViewHolder != null)
            {
                // Draws the stored row on the stored canvas at zero offset in the idle state.
                base.OnChildDraw(_currentCanvas, _recyclerView, _currentViewHolder, 0, 0, ItemTouchHelper.ActionStateIdle, false);
            }
        }

        private void SetItemsClickable(bool isClickable)
        {
            // Only children currently attached to the list are changed.
            for (int i = 0; i < _recyclerView.ChildCount; i ++)
            {
                _recyclerView.GetChildAt(i).Clickable = isClickable;
            }
        }

        /// <summary>
        /// A new Paint is built on each read, so theme colour changes show on the next draw.
        /// </summary>
        private Paint TextPaint => new Paint
        {
            Color = _theme.TextOnActiveBackground.ToNativeColor(),
            AntiAlias = true,
            TextSize = _textSize
        };

        private Paint BackgroundPaint => new Paint
        {
            Color = _theme.Active.ToNativeColor()
        };

        /// <summary>
        /// Called from ButtonDecoration on each list draw; the background goes first so the label
        /// lies on top.
        /// </summary>
        public void OnDecorationDraw(Canvas canvas)
        {
            DrawButtonBackground(canvas);
            DrawButtonText(canvas);
        }

        private void DrawButtonBackground(Canvas canvas)
        {
            if (_currentViewHolder == null)
            {
                return;
            }

            var itemView = _currentViewHolder.ItemView;
            if (itemView == null)
            {
                return;
            }

            // Spans from the row's uncovered edge (Right plus the negative offset) to its right
            // edge, so the area grows with the swipe; an offset of -150 with Right at 1080 fills
            // 930 to 1080.
            var backgroundRect = new RectF(
                itemView.Right + (int) _lastDX,
                itemView.Top,
                itemView.Right,
                itemView.Bottom
            );

            canvas.DrawRect(backgroundRect, BackgroundPaint);
        }

        private void DrawButtonText(Canvas canvas)
        {
            if (_currentViewHolder == null)
            {
                return;
            }

            var buttonRect = CalculateButtonRect();
            if (buttonRect == null)
            {
                return;
            }

            var text = _textForButton(_currentViewHolder);
            if (text == null)
            {
                return;
            }

            var textWidth = TextPaint.MeasureText(text);
            // Right-aligned one padding in from the button's edge; lowering the baseline by 0.4 of
            // the text size roughly centres the glyphs vertically.
            canvas.DrawText(text,
                buttonRect.Right - _textPadding - textWidth,
                buttonRect.CenterY() + _textSize * 0.4F, TextPaint);
        }

        private RectF CalculateButtonRect()
        {
            if (_currentViewHolder == null)
            {
                return null;
            }

            var itemView = _currentViewHolder.ItemView;
            if (itemView == null)
            {
                return null;
            }

            // The button stays anchored to the row's right edge however far the row is swiped.
            return new RectF(
                itemView.Right - CalculateButtonWidth(),
                itemView.Top,
                itemView.Right,
                itemView.Bottom);
        }

        private float CalculateButtonWidth()
        {
            if (_currentViewHolder == null)
            {
                return 0;
            }

            var text = _textForButton(_currentViewHolder);
            if (text == null)
            {
                return 0;
            }

            // Label width plus 2.2 paddings; a 100-pixel label with 20-pixel padding gives 144.
            return TextPaint.MeasureText(text) + _textPadding * 2.2f;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unhooks the Touch handler added in the constructor and drops the held list, row,
                // canvas and callbacks.
                _recyclerView.Touch -= OnRecyclerViewTouch;
                _recyclerView = null;
                _currentCanvas = null;
                _currentViewHolder = null;
                _canBeSwiped = null;
                _textForButton = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// ItemDecoration.OnDraw runs before rows are drawn, so the button is painted underneath
        /// and shows through the space the swiped row leaves.
        /// </summary>
        public class ButtonDecoration : RecyclerView.ItemDecoration
        {
            private readonly SwipeController _swipeController;

            public ButtonDecoration(SwipeController swipeController)
            {
                _swipeController = swipeController;
            }

            public override void OnDraw(Canvas c, RecyclerView parent, RecyclerView.State state)
            {
                _swipeController.OnDecorationDraw(c);
            }
        }
    }
}
