/*
 * Draws a filled half-ellipse that fills its bounds, bulging right or left, with a drop shadow.
 * The path is rebuilt only when the bounds change to a non-zero size, and each draw paints it as
 * it stands.
 */
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Util;

namespace TorriVo.Droid
{
    public class SemicircleShape : ShapeDrawable
    {
        readonly bool _isRightPart;

        readonly Path _path;

        readonly Paint _paint;

        readonly Color _shadowColor;

        public SemicircleShape(bool isRightPart, Color backgroundColor, Color shadowColor)
        {
            _isRightPart = isRightPart;
            _path = new Path();
            _paint = new Paint(PaintFlags.AntiAlias);
            _paint.Color = backgroundColor;
            _shadowColor = shadowColor;
        }

        public override void Draw(Canvas canvas)
        {
            canvas.DrawPath(_path, _paint);
        }

        protected override void OnBoundsChange(Rect bounds)
        {
            base.OnBoundsChange(bounds);

            var width = Bounds.Width();
            var height = Bounds.Height();

            if (width != 0 && height != 0)
            {
                UpdateSemicircle(width, height);
            }
        }

        protected virtual void UpdateSemicircle(int width, int height)
        {
            _paint.SetShadowLayer(SquircleShape.ShadowRadius, 0, SquircleShape.ShadowRadius * 0.5f,
                new Color(_shadowColor.R, _shadowColor.G, _shadowColor.B, SquircleShape.ShadowTransparency));

            // The flat side sits at x = 0 for the right part and at x = width for the left part;
            // the arc's oval is twice the width and centred on that side. Example: width 40,
            // height 80, right part: oval -40..40, with the arc running from the top at (0, 0)
            // through (40, 40) to (0, 80).
            var centeredSide = _isRightPart ? 0 : width;
            _path.Reset();
            _path.MoveTo(centeredSide, 0);
            var rect = _isRightPart ?
                new RectF(-width, 0, width, height) :
                new RectF(0, 0, width * 2, height);
            var sweepAngle = _isRightPart ? 180 : -180;
            _path.ArcTo(rect, 270, sweepAngle);
            _path.LineTo(centeredSide, 0);
            _path.Close();
        }
    }
}
