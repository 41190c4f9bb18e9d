// Stand-in for Android's resource system and inflaters: LayoutInflater builds view trees from the
// app's layout XML, MenuInflater fills menus from its menu XML. The app's resource class (the type
// named Resource in the assembly of the running Application) gives the ids; the app embeds its XML
// resources under "Resources/<folder>/<name>.xml", as aapt packs them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content.Res;
using Android.Content;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Navigation;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        private static Dictionary<string, Type> _viewTypes;
        private readonly Context _context;

        private LayoutInflater(Context context) => _context = context;

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        /// <summary>
        /// With a root, the view gets the root's kind of layout params; attached, the root is
        /// returned, as on Android.
        /// </summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Create(AppResources.Xml("layout", resource).Root);
            if (root != null)
                view.LayoutParameters = root.GenerateDefaultLayoutParams();
            if (root == null || !attachToRoot)
                return view;
            root.AddView(view);
            return root;
        }

        private View Create(XElement element)
        {
            var view = CreateView(element.Name.LocalName, _context);
            foreach (var attribute in element.Attributes().Where(a => a.Name.NamespaceName != "http://schemas.android.com/tools"))
                Apply(view, attribute.Name.LocalName, attribute.Value);
            foreach (var child in element.Elements())
                ((ViewGroup)view).AddView(Create(child));
            return view;
        }

        private static void Apply(View view, string name, string value)
        {
            switch (name)
            {
                case "id":
                    view.Id = AppResources.Id(value);
                    break;
                case "text" when view is TextView textView:
                    textView.Text = value;
                    break;
                case "visibility":
                    view.Visibility = Enum.Parse<ViewStates>(value, true);
                    break;
                case "checked" when view is CompoundButton button:
                    button.Checked = bool.Parse(value);
                    break;
                case "menu" when view is NavigationBarView navigation:
                    navigation.InflateMenu(AppResources.Id(value));
                    break;
            }
        }

        /// <summary>
        /// Plain names are Android widgets or views; qualified Java names map to the stand-in (or
        /// app) class of the same name, ignoring case ("com." dropped: com.google.android... is
        /// Google.Android...).
        /// </summary>
        internal static View CreateView(string name, Context context)
        {
            if (!name.Contains('.'))
                name = (typeof(View).Assembly.GetType("Android.Widget." + name) != null ? "Android.Widget." : "Android.Views.") + name;
            else if (name.StartsWith("com."))
                name = name.Substring(4);
            _viewTypes ??= typeof(View).Assembly.GetTypes().Concat(Application.Context.GetType().Assembly.GetTypes())
                .Where(type => typeof(View).IsAssignableFrom(type))
                .ToDictionary(type => type.FullName.ToLowerInvariant());
            return (View)Activator.CreateInstance(_viewTypes[name.ToLowerInvariant()], context);
        }
    }

    public class MenuInflater : Java.Lang.Object
    {
        private readonly Context _context;

        public MenuInflater(Context context) => _context = context;

        public void Inflate(int menuRes, IMenu menu) => AddItems(AppResources.Xml("menu", menuRes).Root, (Menu)menu, null);

        private void AddItems(XElement parent, Menu menu, List<MenuItem> singleCheckGroup)
        {
            foreach (var element in parent.Elements())
            {
                string Attribute(string name) => element.Attributes().FirstOrDefault(a => a.Name.LocalName == name)?.Value;

                if (element.Name.LocalName == "group")
                {
                    AddItems(element, menu, Attribute("checkableBehavior") == "single" ? new List<MenuItem>() : null);
                    continue;
                }
                var item = new MenuItem(AppResources.Id(Attribute("id")), Attribute("title")) { SingleCheckGroup = singleCheckGroup };
                singleCheckGroup?.Add(item);
                item.SetChecked(Attribute("checked") == "true");
                if (Attribute("actionViewClass") is string actionViewClass)
                    item.ActionView = LayoutInflater.CreateView(actionViewClass, _context);
                menu.Items.Add(item);
            }
        }
    }
}

namespace Android.Content.Res
{
    /// <summary>
    /// The app's resource ids by kind and name, and its embedded XML resources.
    /// </summary>
    internal static class AppResources
    {
        private static Assembly _assembly;
        private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
        private static readonly Dictionary<int, List<string>> _names = new Dictionary<int, List<string>>();
        private static Dictionary<string, string> _files;
        private static Dictionary<string, string> _dimens;
        private static int _nextGeneratedId = 0x7f7f0000;

        private static void Load()
        {
            if (_assembly != null)
                return;
            var assembly = _assembly = Application.Context.GetType().Assembly;
            // Ids first, so a view id's name is found before any other kind sharing the number.
            var kinds = assembly.GetTypes().First(type => type.Name == "Resource" && !type.IsNested).GetNestedTypes()
                .Concat(typeof(Resource).GetNestedTypes()).OrderBy(kind => kind.Name != "Id");
            foreach (var kind in kinds)
            {
                foreach (var field in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                    Add(kind.Name.ToLowerInvariant(), kind == typeof(Resource.Id) ? field.Name.ToLowerInvariant() : field.Name, (int)field.GetValue(null));
            }
            // Android file names are case-insensitive to the app's resource class.
            _files = assembly.GetManifestResourceNames().ToDictionary(name => name.Replace('\\', '/').ToLowerInvariant());
            _dimens = _files.Keys.Where(name => name.StartsWith("resources/values/"))
                .SelectMany(name => Load(name).Root.Elements("dimen"))
                .ToDictionary(element => (string)element.Attribute("name"), element => element.Value);
        }

        private static void Add(string kind, string name, int value)
        {
            _ids.TryAdd(kind + "/" + name, value);
            if (!_names.TryGetValue(value, out var names))
                _names[value] = names = new List<string>();
            names.Add(name);
        }

        private static XDocument Load(string file)
        {
            using var stream = _assembly.GetManifestResourceStream(_files[file]);
            return XDocument.Load(stream);
        }

        /// <summary>
        /// The value of "@+id/name", "@id/name" or "@menu/name"; an id the app's class lacks gets
        /// a new number, as aapt would give it one.
        /// </summary>
        public static int Id(string reference)
        {
            Load();
            var key = reference.TrimStart('@', '+');
            if (!_ids.ContainsKey(key))
                Add(key.Split('/')[0], key.Split('/')[1], _nextGeneratedId++);
            return _ids[key];
        }

        public static string EntryName(int id)
        {
            Load();
            return _names[id][0];
        }

        /// <summary>
        /// The XML file of a layout or menu; of the names sharing the id, the one with a file.
        /// </summary>
        public static XDocument Xml(string folder, int id)
        {
            Load();
            return Load(_names[id].Select(name => $"resources/{folder}/{name.ToLowerInvariant()}.xml").First(_files.ContainsKey));
        }

        public static string DimenValue(string name)
        {
            Load();
            return _dimens[name];
        }
    }
}
