using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Math = System.Math;

namespace TorriVo.Droid
{
    public static class Squircle
    {
        /// <summary>
        /// The corners drawn rounded; the others stay square, e.g. a button that sits in a card's
        /// bottom left corner rounds only that one.
        /// </summary>
        [Flags]
        public enum Corners
        {
            None = 0,
            TopLeft = 1,
            TopRight = 2,
            BottomRight = 4,
            BottomLeft = 8,
            All = TopLeft | TopRight | BottomRight | BottomLeft,
        }
    }

    /// <summary>
    /// Rectangle whose rounded corners are superellipse curves rather than circle arcs, so each
    /// corner runs into its straight edges without a visible kink. A shape with a shadow colour is
    /// inset by the shadow radius so the shadow fits inside its bounds.
    /// </summary>
    public class SquircleShape : ShapeDrawable
    {
        /// <summary>
        /// n in |x|^n + |y|^n = 1: 2 would give a circle arc, larger values a flatter, longer curve.
        /// </summary>
        private const double kExponent = 5;
        private const int kCornerSteps = 8;

        /// <summary>
        /// Set once from the screen width by RootView, so every shadow scales with the display.
        /// </summary>
        public static int ShadowRadius { get; set; }

        /// <summary>
        /// Alpha of the shadow colour, out of 255.
        /// </summary>
        public const int ShadowTransparency = 40;

        private readonly SquircleType _type;
        private readonly Color? _shadowColor;
        private readonly float? _radius;
        private readonly Squircle.Corners _corners;
        private readonly Path _path;
        private readonly Paint _paint;
        private float _radiusMax = float.MaxValue;

        /// <summary>
        /// A null radius takes one from the shape's size (FindRadius).
        /// </summary>
        public SquircleShape(SquircleType type, Color backgroundColor, Color? shadowColor, float? radius, Squircle.Corners corners)
        {
            _type = type;
            _shadowColor = shadowColor;
            _radius = radius;
            _corners = corners;
            _path = new Path();
            _paint = new Paint(PaintFlags.AntiAlias);
            _paint.Color = backgroundColor;
        }

        public override void Draw(Canvas canvas)
        {
            canvas.DrawPath(_path, _paint);
        }

        protected override void OnBoundsChange(Rect bounds)
        {
            base.OnBoundsChange(bounds);
            UpdateForBounds();
        }

        /// <summary>
        /// Caps the corner radius, e.g. so a button in a card's corner curves no wider than the
        /// card does.
        /// </summary>
        public void EnforceRadius(float radiusMax)
        {
            _radiusMax = radiusMax;
            UpdateForBounds();
            InvalidateSelf();
        }

        /// <summary>
        /// A tenth of the shorter side for cards, three tenths for the smaller shapes, within the
        /// enforced cap: a 1000 x 1200 card gets 100.
        /// </summary>
        protected float FindRadius(int width, int height)
        {
            var radius = _radius ?? Math.Min(width, height) * (_type == SquircleType.Card ? 0.1f : 0.3f);
            return Math.Min(radius, _radiusMax);
        }

        private void UpdateForBounds()
        {
            // A path built on zero width or height would be empty, so the shape waits for real
            // bounds.
            if (Bounds.Width() != 0 && Bounds.Height() != 0)
            {
                UpdateSuperellipse(Bounds.Width(), Bounds.Height());
            }
        }

        /// <summary>
        /// Traces the outline clockwise from the top left corner; each corner is a quarter
        /// superellipse around a centre one radius inside it, a square corner a single point.
        /// </summary>
        protected virtual void UpdateSuperellipse(int width, int height)
        {
            float inset = 0;
            if (_shadowColor is Color shadowColor)
            {
                inset = ShadowRadius;
                _paint.SetShadowLayer(ShadowRadius, 0, ShadowRadius * 0.5f,
                    new Color(shadowColor.R, shadowColor.G, shadowColor.B, ShadowTransparency));
            }

            var radius = FindRadius(width, height);
            var corners = new (Squircle.Corners corner, float x, float y, int signX, int signY)[]
            {
                (Squircle.Corners.TopLeft, inset, inset, -1, -1),
                (Squircle.Corners.TopRight, width - inset, inset, 1, -1),
                (Squircle.Corners.BottomRight, width - inset, height - inset, 1, 1),
                (Squircle.Corners.BottomLeft, inset, height - inset, -1, 1),
            };

            _path.Reset();
            for (var index = 0; index < corners.Length; index++)
            {
                var (corner, x, y, signX, signY) = corners[index];
                var cornerRadius = _corners.HasFlag(corner) ? radius : 0;
                var centreX = x - signX * cornerRadius;
                var centreY = y - signY * cornerRadius;
                for (var step = 0; step <= kCornerSteps; step++)
                {
                    // The top left and bottom right corners run from their vertical edge to their
                    // horizontal one, the other two the reverse, which keeps the outline clockwise.
                    var angle = (index % 2 == 0 ? step : kCornerSteps - step) * Math.PI / 2 / kCornerSteps;
                    var pointX = centreX + signX * cornerRadius * (float)Math.Pow(Math.Cos(angle), 2 / kExponent);
                    var pointY = centreY + signY * cornerRadius * (float)Math.Pow(Math.Sin(angle), 2 / kExponent);
                    if (index == 0 && step == 0)
                    {
                        _path.MoveTo(pointX, pointY);
                    }
                    else
                    {
                        _path.LineTo(pointX, pointY);
                    }
                }
            }
            _path.Close();
        }
    }
}
