// Stand-in for the phone that launches the app: creates the app's Application, starts the activity
// marked MainLauncher, delivers input lines as touches, keys and system changes, and prints the
// screen as text. It does the device's part and no more.
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Navigation;
using Google.Android.Material.Tabs;
using AlertDialog = Android.App.AlertDialog;
using SearchView = AndroidX.AppCompat.Widget.SearchView;

namespace Device
{
    /// <summary>
    /// Start clears any running activities and dialogs, creates the app's Application, and launches
    /// its MainLauncher activity. Input splits a line into a verb and an argument and hands it to
    /// one handler, which returns false when nothing matched; that false adds a "(nothing to …)"
    /// line. Screen then rebuilds _frame, which the next Tap uses to find buttons drawn on swiped
    /// rows.
    /// </summary>
    public class Phone
    {
        private Canvas _frame = new Canvas();

        private static AppCompatActivity Activity => DeviceScreen.CurrentActivity as AppCompatActivity;

        public bool IsRunning => Activity != null;

        public string Start()
        {
            // A fresh boot: nothing from an earlier run of the app is left on the screen.
            while (Activity != null)
                Activity.Finish();
            DeviceScreen.Dialogs.Clear();
            var appAssembly = typeof(TorriVo.Droid.MainApplication).Assembly;
            var application = (Application)Activator.CreateInstance(appAssembly.GetTypes().Single(type => type.GetCustomAttribute<ApplicationAttribute>() != null));
            application.OnCreate();
            application.StartActivity(appAssembly.GetTypes().Single(type => type.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
            return Screen();
        }

        /// <summary>
        /// Delivers one input line and returns the screen after it.
        /// </summary>
        public string Input(string line)
        {
            var parts = line.Trim().Split(' ', 2);
            var argument = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            var delivered = parts[0] switch
            {
                "tap" => Tap(argument),
                "type" => Type(argument),
                "done" => Field(argument) is EditText field && Act(() => field.OnEditorAction(Android.Views.InputMethods.ImeAction.Done)),
                "swipe" => Swipe(argument),
                "time" => SetTime(argument),
                "back" => Back(),
                "night" => Night(argument == "on"),
                "quit" => Act(() => Activity.Finish()),
                _ => false
            };
            return (delivered ? string.Empty : $"(nothing to {line.Trim()})\n") + Screen();
        }

        private static bool Act(Action action)
        {
            action();
            return true;
        }

        private static bool Matches(string name, string what) => !string.IsNullOrEmpty(name) && string.Equals(name.Trim(), what, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// A menu item or bottom tab is named by its title or its id name.
        /// </summary>
        private static bool Named(IMenuItem item, string what) => Matches(item.Title, what) || Matches(Activity.Resources.GetResourceEntryName(item.ItemId), what);

        /// <summary>
        /// A view is named by its id name or its text.
        /// </summary>
        private static bool Named(View view, string what) => Matches(IdName(view), what) || (view is TextView text && Matches(text.Text, what));

        private static string IdName(View view) => view.Id == 0 ? null : view.Context.Resources.GetResourceEntryName(view.Id);

        private static IEnumerable<View> Visible(View view)
        {
            if (view.Visibility != ViewStates.Visible)
                yield break;
            yield return view;
            if (view is ViewGroup group)
                for (var i = 0; i < group.ChildCount; i++)
                    foreach (var child in Visible(group.GetChildAt(i)))
                        yield return child;
        }

        private static IEnumerable<View> Views => Visible(Activity.Window.DecorView);

        private static List<(RecyclerView list, View row)> Rows
            => Views.OfType<RecyclerView>().SelectMany(list => Enumerable.Range(0, list.ChildCount).Select(i => (list, list.GetChildAt(i)))).ToList();

        private static (RecyclerView list, View row) Row(string what)
        {
            var rows = Rows;
            if (int.TryParse(what, out var number))
                return number >= 1 && number <= rows.Count ? rows[number - 1] : default;
            return rows.FirstOrDefault(entry => Visible(entry.row).Any(view => Named(view, what)));
        }

        private static void Touch(RecyclerView list, params (MotionEventActions action, float x, float y)[] touches)
        {
            foreach (var touch in touches)
                list.DispatchTouchEvent(new MotionEvent(touch.action, touch.x, touch.y));
        }

        private bool Tap(string what)
        {
            if (DeviceScreen.Dialogs.LastOrDefault() is AlertDialog dialog)
            {
                var button = new[] { DialogButtonType.Positive, DialogButtonType.Negative, DialogButtonType.Neutral }
                    .Select(which => dialog.GetButton((int)which)).FirstOrDefault(b => b != null && Matches(b.Text, what));
                return button != null && Act(() => button.PerformClick());
            }
            var item = MenuItems.FirstOrDefault(menuItem => Named(menuItem, what));
            if (item != null)
                return Act(() => Activity.OnMenuItemSelected(0, item));
            foreach (var bar in Views.OfType<NavigationBarView>())
            {
                var tab = Items(bar.Menu).FirstOrDefault(menuItem => Named(menuItem, what));
                if (tab != null)
                    return Act(() => bar.SelectedItemId = tab.ItemId);
            }
            foreach (var tabs in Views.OfType<TabLayout>())
            {
                var tab = Tabs(tabs).FirstOrDefault(t => Matches(t.Text, what));
                if (tab != null)
                    return Act(() => tabs.SelectTab(tab));
            }
            // A button that a swiped row shows is drawn, not a view: touch it where it was drawn.
            var drawn = _frame.Texts.FirstOrDefault(text => text.View is RecyclerView && Matches(text.Text, what));
            if (drawn.View is RecyclerView swiped)
                return Act(() => Touch(swiped, (MotionEventActions.Down, drawn.X + 2, drawn.Y - 2), (MotionEventActions.Up, drawn.X + 2, drawn.Y - 2)));

            var view = Views.FirstOrDefault(v => v is not RecyclerView && Named(v, what));
            var row = Row(what);
            // Plain texts inside a list row are touched through the list, so the row takes the tap.
            if (row.row != null && (view == null || (!view.Clickable && Visible(row.row).Contains(view))))
            {
                // A row that takes no taps itself passes the finger to its control (a switch, a radio button).
                if (!row.row.Clickable && Visible(row.row).FirstOrDefault(v => v.Clickable) is View control)
                    return Act(() => control.PerformClick());
                return Act(() => Touch(row.list, (MotionEventActions.Down, row.row.Width / 2f, (row.row.Top + row.row.Bottom) / 2f), (MotionEventActions.Up, row.row.Width / 2f, (row.row.Top + row.row.Bottom) / 2f)));
            }
            return view != null && Act(() => view.PerformClick());
        }

        private static IEnumerable<IMenuItem> Items(IMenu menu) => menu == null ? Enumerable.Empty<IMenuItem>() : Enumerable.Range(0, menu.Size()).Select(menu.GetItem);

        private static IEnumerable<IMenuItem> MenuItems => Items(Activity.OptionsMenu);

        private static IEnumerable<TabLayout.Tab> Tabs(TabLayout tabs) => Enumerable.Range(0, tabs.TabCount).Select(tabs.GetTabAt);

        private static View Field(string what)
            => Views.FirstOrDefault(v => (v is EditText || v is SearchView) && Named(v, what))
               ?? MenuItems.FirstOrDefault(item => Named(item, what) || (item.ActionView is SearchView && Matches("search", what)))?.ActionView
               ?? (Row(what).row is View row ? Visible(row).OfType<EditText>().FirstOrDefault() : null);

        private static bool Type(string argument)
        {
            var parts = argument.Split(' ', 2);
            var text = parts.Length > 1 ? parts[1] : string.Empty;
            switch (Field(parts[0]))
            {
                case SearchView search:
                    search.SetQuery(text, false);
                    return true;
                case EditText field:
                    field.Text = text;
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// A finger moving left across the row and lifting, as far as the swipe holds the row open.
        /// </summary>
        private static bool Swipe(string what)
        {
            var (list, row) = Row(what);
            if (row == null)
                return false;
            var y = (row.Top + row.Bottom) / 2f;
            var x = row.Width * 0.9f;
            Touch(list, (MotionEventActions.Down, x, y), (MotionEventActions.Move, x - 30, y), (MotionEventActions.Move, x - 30 - row.Width * 0.45f, y), (MotionEventActions.Up, x - 30 - row.Width * 0.45f, y));
            return true;
        }

        private static bool SetTime(string argument)
        {
            if (DeviceScreen.Dialogs.LastOrDefault() is not TimePickerDialog picker || !TimeOnly.TryParse(argument, out var time))
                return false;
            picker.UpdateTime(time.Hour, time.Minute);
            return picker.GetButton((int)DialogButtonType.Positive).PerformClick();
        }

        private static bool Back()
        {
            if (DeviceScreen.Dialogs.LastOrDefault() is Dialog dialog)
                return Act(dialog.Dismiss);
            // Unlike Android, where the system back key calls OnBackPressed whether or not an Up
            // arrow is shown, here Back presses the action bar's Up item
            // (Android.Resource.Id.Home) whenever home-as-up is displayed. It returns whatever the
            // activity's OnMenuItemSelected returns.
            if (Activity.SupportActionBar.IsShowing && (Activity.SupportActionBar.DisplayOptions & AndroidX.AppCompat.App.ActionBar.DisplayHomeAsUp) != 0)
                return Activity.OnMenuItemSelected(0, new MenuItem(Android.Resource.Id.Home, null));
            return Act(Activity.OnBackPressed);
        }

        private static bool Night(bool on)
        {
            var configuration = Activity.Resources.Configuration;
            // Unlike Android, which recreates the activity on a night-mode change unless the
            // activity declares that it handles uiMode changes, this always keeps the running
            // activity. It updates that activity's configuration and calls OnConfigurationChanged
            // on it.
            configuration.UiMode = UiMode.TypeNormal | (on ? UiMode.NightYes : UiMode.NightNo);
            return Act(() => Activity.OnConfigurationChanged(configuration));
        }

        /// <summary>
        /// The screen as text: action bar, visible views in tree order (id name, text, state), list
        /// rows numbered, texts drawn on lists (a swiped row's button), the open dialog, the options
        /// menu and the bottom tabs.
        /// </summary>
        public string Screen()
        {
            _frame = DeviceScreen.Frame();
            var screen = new StringBuilder();
            var activity = Activity;
            if (activity == null)
                return "(the app is closed)";
            var bar = activity.SupportActionBar;
            if (bar.IsShowing)
                screen.AppendLine($"== {((bar.DisplayOptions & AndroidX.AppCompat.App.ActionBar.DisplayHomeAsUp) != 0 ? "< " : string.Empty)}{bar.Title} ==");
            var rows = Rows;
            var inRows = rows.SelectMany(entry => Visible(entry.row)).ToHashSet();
            foreach (var view in Views.Where(v => !inRows.Contains(v)))
            {
                var line = Describe(view);
                if (line != null)
                    screen.AppendLine(line);
                if (view is RecyclerView list)
                {
                    foreach (var (_, row) in rows.Where(entry => entry.list == list))
                        screen.AppendLine($"  {rows.FindIndex(entry => entry.row == row) + 1}. " + string.Join("  ", Visible(row).Select(Describe).Where(text => text != null)));
                    foreach (var drawn in _frame.Texts.Where(text => text.View == list))
                        screen.AppendLine($"  [{drawn.Text}] (shown on a swiped row)");
                }
            }
            var menu = MenuItems.Where(item => !string.IsNullOrEmpty(item.Title) || item.ActionView != null)
                .Select(item => item.ActionView is View actionView ? Describe(actionView) : item.Title + (item.IsChecked ? " (checked)" : string.Empty)).ToList();
            if (menu.Count > 0)
                screen.AppendLine("menu: " + string.Join(" | ", menu));
            foreach (var navigation in Views.OfType<NavigationBarView>())
                screen.AppendLine("tabs: " + string.Join(" | ", Items(navigation.Menu).Select(item => item.ItemId == navigation.SelectedItemId ? $"[{item.Title}]" : item.Title)));
            if (DeviceScreen.Dialogs.LastOrDefault() is AlertDialog dialog)
            {
                screen.AppendLine($"-- dialog: {dialog.Title} --");
                if (dialog is TimePickerDialog picker)
                    screen.AppendLine($"{picker.Hour:D2}:{picker.Minute:D2}");
                if (!string.IsNullOrEmpty(dialog.Message))
                    screen.AppendLine(dialog.Message);
                screen.AppendLine(string.Join("  ", new[] { DialogButtonType.Negative, DialogButtonType.Neutral, DialogButtonType.Positive }
                    .Select(which => dialog.GetButton((int)which)).Where(b => b != null).Select(b => $"[{b.Text}]")));
            }
            return screen.ToString();
        }

        private static string Describe(View view)
        {
            var name = IdName(view);
            var text = view switch
            {
                SearchView search => $"search \"{search.Query}\"",
                EditText field => $"\"{field.Text}\"" + Colours(field),
                CompoundButton compound => string.IsNullOrEmpty(compound.Text) ? string.Empty : $"\"{compound.Text}\"",
                TextView label when !string.IsNullOrEmpty(label.Text) => $"\"{label.Text}\"",
                ImageView image when image.ImageResourceId != 0 => view.Context.Resources.GetResourceEntryName(image.ImageResourceId),
                TabLayout tabs => string.Join(" | ", Tabs(tabs).Select(t => t.Position == tabs.SelectedTabPosition ? $"[{t.Text}]" : t.Text)),
                Button or ImageButton => "(button)",
                _ => null
            };
            if (text == null)
                return null;
            var state = (view is CompoundButton button ? (button.Checked ? " (on)" : " (off)") : string.Empty) + (view.Enabled ? string.Empty : " (disabled)")
                + (view is TextView crossed && (crossed.PaintFlags & PaintFlags.StrikeThruText) != 0 ? " (crossed out)" : string.Empty);
            return $"{(name == null ? string.Empty : name + ": ")}{text}{state}";
        }

        /// <summary>
        /// The colour of each typed letter, where the app colours them.
        /// </summary>
        private static string Colours(EditText field)
        {
            if (field.EditableText is not Android.Text.SpannableStringBuilder spans)
                return string.Empty;
            var colours = spans.GetSpans(0, field.Text.Length).OfType<Android.Text.Style.ForegroundColorSpan>()
                .Select(span => $"{field.Text.Substring(spans.GetSpanStart(span), spans.GetSpanEnd(span) - spans.GetSpanStart(span))}={new Color(span.ForegroundColor).ToArgb():X8}").ToList();
            return colours.Count == 0 ? string.Empty : " letters " + string.Join(" ", colours);
        }
    }
}
