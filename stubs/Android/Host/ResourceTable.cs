// Host runtime (not an Android API): the app's resources, found the way a built APK would hold them.
// Names come from the app's Resource class (Resource.Layout, Resource.String, ...) by reflection;
// the files are the app's Resources/layout/*.xml, Resources/values/*.xml beside its assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Android.Graphics;

namespace AndroidHost
{
    /// <summary>Resource ids and names of the app, and the values of Resources/values/*.xml.</summary>
    internal sealed class ResourceTable
    {
        private readonly Dictionary<int, (string Kind, string Name)> byId = new Dictionary<int, (string, string)>();
        private readonly Dictionary<(string Kind, string Name), int> byName = new Dictionary<(string, string), int>();
        private readonly Dictionary<string, string> strings = new Dictionary<string, string>();
        private readonly Dictionary<string, string[]> arrays = new Dictionary<string, string[]>();
        private readonly Dictionary<string, string> colors = new Dictionary<string, string>();

        public ResourceTable(Assembly appAssembly)
        {
            Folder = Path.Combine(Path.GetDirectoryName(appAssembly.Location), "Resources");
            var resource = appAssembly.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
            if (resource != null)
            {
                foreach (var nested in resource.GetNestedTypes())
                {
                    var kind = nested.Name.ToLowerInvariant();
                    foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                    {
                        var id = (int)field.GetValue(null);
                        byId[id] = (kind, field.Name);
                        byName[(kind, field.Name)] = id;
                    }
                }
            }
            var values = Path.Combine(Folder, "values");
            if (Directory.Exists(values))
            {
                // Files are read in ordinal name order, and a name defined again replaces the
                // earlier value, where the Android build rejects duplicate resources.
                foreach (var file in Directory.GetFiles(values, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
                {
                    ReadValues(XDocument.Load(file));
                }
            }
        }

        /// <summary>The app's Resources folder.</summary>
        public string Folder { get; }

        /// <summary>The resource's name (e.g. "main_screen" for Resource.Layout.main_screen), or its id in hex.</summary>
        public string NameOf(int id)
        {
            // An unknown id gives its hex form here, whereas Android's getResourceName throws.
            return byId.TryGetValue(id, out var entry) ? entry.Name : "0x" + id.ToString("x8");
        }

        /// <summary>The id of Resource.&lt;Kind&gt;.&lt;name&gt;, if the app's Resource class has one.</summary>
        public int? IdOf(string kind, string name)
        {
            return byName.TryGetValue((kind, name), out var id) ? id : (int?)null;
        }

        public string GetString(int id)
        {
            return String(Name(id, "string"));
        }

        public string[] GetStringArray(int id)
        {
            var name = Name(id, "array");
            if (!arrays.TryGetValue(name, out var items))
            {
                throw NotFound("array", name);
            }
            return items.Select(Resolve).ToArray();
        }

        public Color GetColor(int id)
        {
            return Color(Name(id, "color"));
        }

        /// <summary>The layout file of Resource.Layout.&lt;name&gt; (the exact name, or one differing in case only).</summary>
        public string LayoutFile(int id)
        {
            var name = Name(id, "layout");
            var folder = Path.Combine(Folder, "layout");
            var exact = Path.Combine(folder, name + ".xml");
            if (File.Exists(exact))
            {
                return exact;
            }
            var other = Directory.Exists(folder)
                ? Directory.GetFiles(folder, "*.xml").FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
                : null;
            return other ?? throw new FileNotFoundException("Layout resource " + name + " has no file.", exact);
        }

        /// <summary>An attribute's text: a literal (with Android's escapes) or a @string/name reference.</summary>
        public string Resolve(string text)
        {
            if (text == null)
            {
                return null;
            }
            if (text.StartsWith("@string/", StringComparison.Ordinal))
            {
                // Only @string/ references are followed; any other @ reference is returned as
                // literal text, while Android resolves it.
                return String(text.Substring("@string/".Length));
            }
            return Unescape(text);
        }

        private string String(string name)
        {
            if (!strings.TryGetValue(name, out var value))
            {
                throw NotFound("string", name);
            }
            return Resolve(value);
        }

        private Color Color(string name)
        {
            if (!colors.TryGetValue(name, out var value))
            {
                throw NotFound("color", name);
            }
            return value.StartsWith("@color/", StringComparison.Ordinal)
                ? Color(value.Substring("@color/".Length))
                : Android.Graphics.Color.ParseColor(value);
        }

        private string Name(int id, string kind)
        {
            if (!byId.TryGetValue(id, out var entry) || entry.Kind != kind)
            {
                // Android throws Resources.NotFoundException; here it is an
                // InvalidOperationException whose message carries that name.
                throw new InvalidOperationException("Resources$NotFoundException: " + kind + " resource ID #0x" + id.ToString("x"));
            }
            return entry.Name;
        }

        private static Exception NotFound(string kind, string name)
        {
            return new InvalidOperationException("Resources$NotFoundException: no " + kind + " named '" + name + "' in Resources/values");
        }

        private void ReadValues(XDocument document)
        {
            foreach (var element in document.Root.Elements())
            {
                var name = (string)element.Attribute("name");
                if (name == null)
                {
                    continue;
                }
                switch (element.Name.LocalName)
                {
                    case "string":
                        strings[name] = element.Value;
                        break;
                    case "string-array":
                    case "array":
                        arrays[name] = element.Elements("item").Select(i => i.Value).ToArray();
                        break;
                    case "color":
                        colors[name] = element.Value.Trim();
                        break;
                }
            }
        }

        /// <summary>Android's string escapes: surrounding quotes dropped, \n \t \' \" \\ \@ \? decoded.</summary>
        private static string Unescape(string text)
        {
            if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
            {
                text = text.Substring(1, text.Length - 2);
            }
            if (text.IndexOf('\\') < 0)
            {
                return text;
            }
            var result = new StringBuilder();
            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (c == '\\' && i + 1 < text.Length)
                {
                    var next = text[++i];
                    result.Append(next == 'n' ? '\n' : next == 't' ? '\t' : next);
                }
                else
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }
    }
}
