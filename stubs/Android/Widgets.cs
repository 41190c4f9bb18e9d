// Stand-in for Android.Widget: text, buttons, images and plain layouts; also for Android.Text spans
// and ImeAction. Widgets keep what is set on them and read back, and raise their events when the
// device delivers input (PerformClick, Text, OnEditorAction).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context)
        {
        }

        /// <summary>
        /// Nothing reads the progress back, so it is not kept.
        /// </summary>
        public int Progress { set { } }

        public int Max { get; set; } = 100;
    }

    public class TextView : View
    {
        private SpannableStringBuilder _text = new SpannableStringBuilder(string.Empty);
        private float _textSize;

        public TextView(Context context) : base(context)
        {
            SetTextSize(ComplexUnitType.Sp, 14);
        }

        /// <summary>
        /// Setting the text replaces it (and its spans) and raises AfterTextChanged, as Android's
        /// text watchers are told of every set.
        /// </summary>
        public string Text
        {
            get => _text.ToString();
            set
            {
                _text = new SpannableStringBuilder(value ?? string.Empty);
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(_text));
            }
        }

        /// <summary>
        /// The text with its spans (such as colours of parts of it).
        /// </summary>
        public IEditable EditableText => _text;

        /// <summary>
        /// Nothing here lays text out, so the gravity is not kept.
        /// </summary>
        public GravityFlags Gravity { set { } }

        public PaintFlags PaintFlags { get; set; }

        /// <summary>
        /// Read in pixels; set in scaled pixels (sp), as on Android.
        /// </summary>
        public float TextSize
        {
            get => _textSize;
            set => SetTextSize(ComplexUnitType.Sp, value);
        }

        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        public event EventHandler<EditorActionEventArgs> EditorAction;

        public void SetTextSize(ComplexUnitType unit, float size)
            => _textSize = unit == ComplexUnitType.Px ? size : size * Resources.System.DisplayMetrics.Density;

        /// <summary>
        /// Text is not drawn here and nothing reads its colour or font back, so neither is kept.
        /// </summary>
        public void SetTextColor(Color color)
        {
        }

        public void SetTextColor(ColorStateList colors)
        {
        }

        public void SetTypeface(Typeface typeface, TypefaceStyle style)
        {
        }

        /// <summary>
        /// The keyboard's action key pressed in this field. The app's handlers do not ask which key
        /// it was, so the event does not carry it.
        /// </summary>
        public void OnEditorAction(ImeAction actionCode)
            => EditorAction?.Invoke(this, new EditorActionEventArgs());

        public class EditorActionEventArgs : EventArgs
        {
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
            Clickable = true;
        }

        /// <summary>
        /// There is no cursor here, so the selection is not kept.
        /// </summary>
        public void SetSelection(int index)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
            Clickable = true;
        }
    }

    public class CompoundButton : Button
    {
        private bool _checked;

        public CompoundButton(Context context) : base(context)
        {
        }

        /// <summary>
        /// Any change, by code or by a tap, raises CheckedChange, as on Android.
        /// </summary>
        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value)
                    return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs());
            }
        }

        /// <summary>
        /// Nothing is drawn here and nothing reads the tint back, so it is not kept.
        /// </summary>
        public ColorStateList ButtonTintList { set { } }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public virtual void Toggle() => Checked = !Checked;

        /// <summary>
        /// A tap toggles first, then the click listeners run.
        /// </summary>
        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        /// <summary>
        /// The app's handlers read Checked from the button, so the event does not carry it.
        /// </summary>
        public class CheckedChangeEventArgs : EventArgs
        {
        }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context)
        {
        }

        /// <summary>
        /// A tap checks a radio button but never unchecks it.
        /// </summary>
        public override void Toggle()
        {
            if (!Checked)
                base.Toggle();
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public ColorStateList ImageTintList { get; set; }

        /// <summary>
        /// The drawable resource shown, for the device to name.
        /// </summary>
        public int ImageResourceId { get; private set; }

        public void SetImageResource(int resId) => ImageResourceId = resId;
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
            Clickable = true;
        }
    }

    /// <summary>
    /// The listener gets the picked time as arguments, so the picker view does not keep it.
    /// </summary>
    public class TimePicker : FrameLayout
    {
        public TimePicker(Context context) : base(context)
        {
        }
    }
}

namespace Android.Text
{
    public enum SpanTypes
    {
        ExclusiveExclusive = 33
    }

    public interface IEditable
    {
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
        void RemoveSpan(Java.Lang.Object what);
    }

    /// <summary>
    /// Text with spans marking ranges of it; the device reads them with GetSpans, GetSpanStart and
    /// GetSpanEnd.
    /// </summary>
    public class SpannableStringBuilder : Java.Lang.Object, IEditable
    {
        private readonly string _text;
        private readonly List<(Java.Lang.Object What, int Start, int End)> _spans = new List<(Java.Lang.Object, int, int)>();

        public SpannableStringBuilder(string text) => _text = text;

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            RemoveSpan(what);
            _spans.Add((what, start, end));
        }

        public void RemoveSpan(Java.Lang.Object what) => _spans.RemoveAll(span => span.What == what);

        public Java.Lang.Object[] GetSpans(int queryStart, int queryEnd)
            => _spans.Where(span => span.Start < queryEnd && span.End > queryStart).Select(span => span.What).ToArray();

        public int GetSpanStart(Java.Lang.Object tag) => _spans.Find(span => span.What == tag).Start;

        public int GetSpanEnd(Java.Lang.Object tag) => _spans.Find(span => span.What == tag).End;

        public override string ToString() => _text;
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) => Editable = editable;

        public IEditable Editable { get; }
    }

}

namespace Android.Views.InputMethods
{
    public enum ImeAction
    {
        Done = 6
    }
}

namespace Android.Text.Style
{
    public class ForegroundColorSpan : Java.Lang.Object
    {
        public ForegroundColorSpan(Color color) => ForegroundColor = color;

        public int ForegroundColor { get; }
    }
}
