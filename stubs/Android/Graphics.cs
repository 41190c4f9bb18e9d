// Stand-in for Android.Graphics and Android.Graphics.Drawables. There is no renderer: drawing
// commands draw nothing, except that a Canvas records the texts drawn on it so the device can show
// (and tap) texts that only exist as drawings, such as a swiped row's button.
using System;
using System.Collections.Generic;
using Android.Content.Res;
using Android.Views;

namespace Android.Graphics
{
    public struct Color
    {
        private readonly int _argb;

        public Color(int argb) => _argb = argb;

        public Color(int r, int g, int b, int a = 255) => _argb = (a << 24) | ((r & 255) << 16) | ((g & 255) << 8) | (b & 255);

        public byte R => (byte)(_argb >> 16);
        public byte G => (byte)(_argb >> 8);
        public byte B => (byte)_argb;

        public int ToArgb() => _argb;

        public static implicit operator int(Color color) => color._argb;

        public override string ToString() => "#" + _argb.ToString("X8");
    }

    [Flags]
    public enum PaintFlags
    {
        AntiAlias = 1,
        StrikeThruText = 16
    }

    public enum TypefaceStyle
    {
        Normal
    }

    public class Typeface : Java.Lang.Object
    {
        private Typeface()
        {
        }

        /// <summary>
        /// Fails like Android does when the font file is not among the app's assets.
        /// </summary>
        public static Typeface CreateFromAsset(AssetManager assets, string path)
        {
            assets.Open(path).Dispose();
            return new Typeface();
        }
    }

    public class Paint : Java.Lang.Object
    {
        public Paint()
        {
        }

        public Paint(PaintFlags flags)
        {
        }

        // Nothing is rendered, so the colour and anti-aliasing (also from the flags) are not kept.
        public Color Color { set { } }
        public bool AntiAlias { set { } }
        public float TextSize { get; set; } = 12;

        /// <summary>
        /// No font metrics here: each character is taken as half the text size wide.
        /// </summary>
        public float MeasureText(string text) => text.Length * TextSize * 0.5f;

        public void SetShadowLayer(float radius, float dx, float dy, Color shadowColor)
        {
        }
    }

    public class Path : Java.Lang.Object
    {
        public void Reset() { }
        public void MoveTo(float x, float y) { }
        public void LineTo(float x, float y) { }
        public void ArcTo(RectF oval, float startAngle, float sweepAngle) { }
        public void Close() { }
    }

    public class Rect : Java.Lang.Object
    {
        public Rect()
        {
        }

        public Rect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }

        public int Width() => Right - Left;
        public int Height() => Bottom - Top;
    }

    public class RectF : Java.Lang.Object
    {
        public RectF(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public float Left { get; set; }
        public float Top { get; set; }
        public float Right { get; set; }
        public float Bottom { get; set; }

        public float CenterY() => (Top + Bottom) / 2;

        public bool Contains(float x, float y) => Left < Right && Top < Bottom && x >= Left && x < Right && y >= Top && y < Bottom;
    }

    /// <summary>
    /// Draws nothing; Texts keeps what was drawn as text, with the view being drawn when it was.
    /// </summary>
    public class Canvas : Java.Lang.Object
    {
        public List<(string Text, float X, float Y, View View)> Texts { get; } = new List<(string, float, float, View)>();

        internal View CurrentView { get; set; }

        public void DrawRect(RectF rect, Paint paint) { }

        public void DrawPath(Path path, Paint paint) { }

        public void DrawText(string text, float x, float y, Paint paint) => Texts.Add((text, x, y, CurrentView));
    }

    /// <summary>
    /// Nothing decodes or draws pixels here and nothing reads a bitmap's size, so it keeps nothing.
    /// </summary>
    public class Bitmap : Java.Lang.Object
    {
        private Bitmap()
        {
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            if (dstWidth <= 0 || dstHeight <= 0)
                throw new ArgumentException("width and height must be > 0");
            return new Bitmap();
        }
    }

    public class Shader : Java.Lang.Object
    {
        public enum TileMode
        {
            Repeat = 1
        }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        public Rect Bounds { get; private set; } = new Rect();

        /// <summary>
        /// Views give their background drawable their size when they are drawn, as Android does.
        /// </summary>
        public void SetBounds(int left, int top, int right, int bottom)
        {
            if (Bounds.Left == left && Bounds.Top == top && Bounds.Right == right && Bounds.Bottom == bottom)
                return;
            Bounds = new Rect(left, top, right, bottom);
            OnBoundsChange(Bounds);
        }

        protected virtual void OnBoundsChange(Rect bounds)
        {
        }

        /// <summary>
        /// Every frame draws everything again, so nothing needs asking for a redraw.
        /// </summary>
        public void InvalidateSelf()
        {
        }

        public abstract void Draw(Canvas canvas);
    }

    /// <summary>
    /// Nothing is rendered and nothing reads the colour back, so it is not kept.
    /// </summary>
    public class ColorDrawable : Drawable
    {
        public override void Draw(Canvas canvas)
        {
        }
    }

    public class ShapeDrawable : Drawable
    {
        public override void Draw(Canvas canvas)
        {
        }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Resources resources, Bitmap bitmap) => Bitmap = bitmap;

        public Bitmap Bitmap { get; }

        public void SetTileModeXY(Shader.TileMode xmode, Shader.TileMode ymode)
        {
        }

        public override void Draw(Canvas canvas)
        {
        }
    }
}
