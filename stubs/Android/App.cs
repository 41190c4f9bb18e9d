// Stand-in for Android.App: the application, activities and their lifecycle, dialogs, and the
// device screen (DeviceScreen) that keeps the running activities and the shown dialogs, lays the
// current activity's views out and draws them, for the device stand-in to read and drive. Also
// defines Android.Content.DialogButtonType, the dialogs' button numbers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string RoundIcon { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public bool NoHistory { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
    }

    public class Application : Context
    {
        public Application() => Context = this;

        /// <summary>
        /// The running application.
        /// </summary>
        public static Context Context { get; private set; }

        public virtual void OnCreate()
        {
        }
    }

    public class Window : Java.Lang.Object
    {
        internal Window(Context context) => DecorView = new FrameLayout(context) { Id = Resource.Id.Content };

        /// <summary>
        /// The root of the activity's views: the content view is its child.
        /// </summary>
        public View DecorView { get; }
    }

    public class Activity : Context
    {
        internal const int Destroyed = 0, Created = 1, Started = 2, Resumed = 3;
        private int _state;

        public Activity() => Window = new Window(this);

        public Window Window { get; }

        public MenuInflater MenuInflater => new MenuInflater(this);

        internal ActivityAttribute Attribute => GetType().GetCustomAttribute<ActivityAttribute>();

        public virtual void SetContentView(int layoutResID) => SetContentView(LayoutInflater.From(this).Inflate(layoutResID, null));

        public virtual void SetContentView(View view)
        {
            var content = (ViewGroup)Window.DecorView;
            content.RemoveAllViews();
            content.AddView(view);
        }

        public View FindViewById(int id) => Window.DecorView.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public void Finish() => DeviceScreen.Finish(this);

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPostResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }

        public virtual void OnConfigurationChanged(Configuration newConfig) { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        public virtual void OnBackPressed() => Finish();

        /// <summary>
        /// Runs the lifecycle calls between the current state and the given one, in Android's order.
        /// </summary>
        internal void MoveTo(int state)
        {
            while (_state < state)
            {
                switch (++_state)
                {
                    case Created: OnCreate(null); break;
                    case Started: OnStart(); break;
                    case Resumed: OnResume(); OnPostResume(); break;
                }
            }
            while (_state > state)
            {
                switch (_state--)
                {
                    case Resumed: OnPause(); break;
                    case Started: OnStop(); break;
                    case Created: OnDestroy(); break;
                }
            }
        }
    }

    /// <summary>
    /// What the phone shows: its activities (the last one in front) and open dialogs (the last one
    /// on top).
    /// </summary>
    public static class DeviceScreen
    {
        private static readonly List<Activity> _activities = new List<Activity>();

        public static Activity CurrentActivity => _activities.LastOrDefault();

        public static List<Dialog> Dialogs { get; } = new List<Dialog>();

        internal static void Launch(Activity activity)
        {
            var previous = CurrentActivity;
            previous?.MoveTo(Activity.Started);
            _activities.Add(activity);
            activity.MoveTo(Activity.Resumed);
            if (previous?.Attribute?.NoHistory == true)
                previous.Finish();
            else
                previous?.MoveTo(Activity.Created);
        }

        internal static void Finish(Activity activity)
        {
            activity.MoveTo(Activity.Started);
            _activities.Remove(activity);
            CurrentActivity?.MoveTo(Activity.Resumed);
            activity.MoveTo(Activity.Destroyed);
        }

        /// <summary>
        /// One frame: lays the current activity out over the whole display, tells the global layout
        /// listeners, and draws it. The canvas keeps the texts that were drawn.
        /// </summary>
        public static Canvas Frame()
        {
            var canvas = new Canvas();
            var activity = CurrentActivity;
            if (activity == null)
                return canvas;
            var metrics = activity.Resources.DisplayMetrics;
            activity.Window.DecorView.Layout(0, 0, metrics.WidthPixels, metrics.HeightPixels);
            activity.Window.DecorView.DispatchGlobalLayout();
            activity.Window.DecorView.Draw(canvas);
            return canvas;
        }
    }

    public class Dialog : Java.Lang.Object
    {
        public Dialog(Context context) => Context = context;

        public Context Context { get; }

        public bool IsShowing => DeviceScreen.Dialogs.Contains(this);

        public event EventHandler DismissEvent;

        public void Show()
        {
            if (!IsShowing)
                DeviceScreen.Dialogs.Add(this);
        }

        public void Dismiss()
        {
            if (DeviceScreen.Dialogs.Remove(this))
                DismissEvent?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A dialog with a title, a message and up to three buttons; a button runs its handler and then
    /// closes the dialog.
    /// </summary>
    public class AlertDialog : Dialog
    {
        private readonly Dictionary<int, Button> _buttons = new Dictionary<int, Button>();

        protected AlertDialog(Context context) : base(context)
        {
        }

        public string Title { get; private set; }

        public string Message { get; private set; }

        /// <summary>
        /// DialogButtonType.Positive, Negative or Neutral; null when the dialog has no such button.
        /// </summary>
        public Button GetButton(int whichButton) => _buttons.GetValueOrDefault(whichButton);

        protected void SetButton(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
        {
            var button = new Button(Context) { Text = text };
            button.Click += (sender, e) =>
            {
                handler?.Invoke(this, new DialogClickEventArgs());
                Dismiss();
            };
            _buttons[(int)which] = button;
        }

        public class Builder : Java.Lang.Object
        {
            private readonly AlertDialog _dialog;

            public Builder(Context context) => _dialog = new AlertDialog(context);

            public Builder SetTitle(string title)
            {
                _dialog.Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                _dialog.Message = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.SetButton(DialogButtonType.Positive, text, handler);
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.SetButton(DialogButtonType.Negative, text, handler);
                return this;
            }

            public AlertDialog Show()
            {
                _dialog.Show();
                return _dialog;
            }
        }
    }

    /// <summary>
    /// OK reports the picked time to the listener; the device picks it with UpdateTime.
    /// </summary>
    public class TimePickerDialog : AlertDialog
    {
        public TimePickerDialog(Context context, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView) : base(context)
        {
            UpdateTime(hourOfDay, minute);
            SetButton(DialogButtonType.Positive, "OK", (sender, e) => listener.OnTimeSet(new TimePicker(context), Hour, Minute));
            SetButton(DialogButtonType.Negative, "Cancel", null);
        }

        public int Hour { get; private set; }

        public int Minute { get; private set; }

        public void UpdateTime(int hourOfDay, int minuteOfHour)
        {
            Hour = hourOfDay;
            Minute = minuteOfHour;
        }

        public interface IOnTimeSetListener
        {
            void OnTimeSet(TimePicker view, int hourOfDay, int minute);
        }
    }
}

namespace Android.Content
{
    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3
    }
}
