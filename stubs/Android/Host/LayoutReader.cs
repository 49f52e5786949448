// Host runtime (not an Android API): the layout inflater's work. Reads Resources/layout/<name>.xml and
// creates the views its elements name, with their id, text, tag, visibility, checked and enabled
// state, size and android:onClick.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace AndroidHost
{
    internal static class LayoutReader
    {
        private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        private static readonly ConcurrentDictionary<string, Type> Types = new ConcurrentDictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Builds the view tree of a layout; views get the root's layout parameters as Android gives them.</summary>
        public static View Inflate(Context context, int layoutId, ViewGroup root)
        {
            var table = context.Host.Table;
            var document = XDocument.Load(table.LayoutFile(layoutId));
            // The root argument goes unused: the top view's layout parameters come from its own
            // layout_width and layout_height, like any other view's, whereas Android's inflater
            // has a non-null root generate them from the attributes.
            return Create(context, document.Root, table);
        }

        private static View Create(Context context, XElement element, ResourceTable table)
        {
            if (element.Name.LocalName == "include")
            {
                var layout = (string)element.Attribute("layout");
                var name = layout.Substring(layout.IndexOf('/') + 1);
                var id = table.IdOf("layout", name) ?? throw new InvalidOperationException("<include> names layout " + name + ", which Resource.Layout lacks.");
                var included = Inflate(context, id, null);
                // Only the include's android:id is carried over to the included view; Android also
                // applies its visibility and, when both are given, its layout_width and
                // layout_height.
                SetId(included, element, table);
                return included;
            }
            var type = Resolve(element.Name.LocalName, context);
            var view = (View)Activator.CreateInstance(type, context);
            SetId(view, element, table);
            var text = Attr(element, "text");
            if (text != null && view is TextView textView)
            {
                textView.Text = table.Resolve(text);
            }
            var tag = Attr(element, "tag");
            if (tag != null)
            {
                view.Tag = table.Resolve(tag);
            }
            switch (Attr(element, "visibility"))
            {
                case "invisible":
                    view.Visibility = ViewStates.Invisible;
                    break;
                case "gone":
                    view.Visibility = ViewStates.Gone;
                    break;
            }
            if (Attr(element, "enabled") == "false")
            {
                view.Enabled = false;
            }
            if (Attr(element, "checked") == "true" && view is CompoundButton button)
            {
                button.Checked = true;
            }
            view.OnClickMethod = Attr(element, "onClick");
            view.LayoutParameters = new ViewGroup.LayoutParams(Size(Attr(element, "layout_width")), Size(Attr(element, "layout_height")));
            if (view is ViewGroup group)
            {
                foreach (var child in element.Elements())
                {
                    if (child.Name.LocalName == "requestFocus")
                    {
                        continue;
                    }
                    group.AddView(Create(context, child, table));
                }
            }
            return view;
        }

        private static void SetId(View view, XElement element, ResourceTable table)
        {
            var id = Attr(element, "id");
            if (id == null)
            {
                return;
            }
            var name = id.Substring(id.IndexOf('/') + 1);
            view.IdName = name;
            view.Id = table.IdOf("id", name) ?? View.NoId;
        }

        private static string Attr(XElement element, string name)
        {
            return (string)element.Attribute(AndroidNs + name);
        }

        /// <summary>match_parent / fill_parent = -1, wrap_content = -2, a dimension = its number.</summary>
        private static int Size(string value)
        {
            switch (value)
            {
                case null:
                case "wrap_content":
                    return ViewGroup.LayoutParams.WrapContent;
                case "match_parent":
                case "fill_parent":
                    return ViewGroup.LayoutParams.MatchParent;
            }
            // The unit is dropped, so "16dp" or "16sp" gives 16, where Android converts it by
            // screen density.
            var digits = new string(value.TakeWhile(c => char.IsDigit(c) || c == '.').ToArray());
            return double.TryParse(digits, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var number)
                ? (int)number
                : ViewGroup.LayoutParams.WrapContent;
        }

        /// <summary>
        /// An element's class: a plain name in Android.Widget or Android.Views, or a full .NET type name
        /// (any case) in the stand-in or the app.
        /// </summary>
        private static Type Resolve(string name, Context context)
        {
            return Types.GetOrAdd(name, n =>
            {
                var stubs = typeof(View).Assembly;
                var app = context.Host.AppAssembly;
                var candidates = n.Contains('.')
                    ? new[] { n }
                    : new[] { "Android.Widget." + n, "Android.Views." + n };
                foreach (var candidate in candidates)
                {
                    var type = stubs.GetType(candidate, false, true) ?? app.GetType(candidate, false, true);
                    if (type != null && typeof(View).IsAssignableFrom(type))
                    {
                        return type;
                    }
                }
                throw new InvalidOperationException("Binary XML file: Error inflating class " + n);
            });
        }
    }
}
