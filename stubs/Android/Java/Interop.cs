// Stands in for Java.Interop's ExportAttribute (Mono.Android.Export) and the namespaces the code imports
// without using anything from them (Java.Net).
using System;

namespace Java.Interop
{
    /// <summary>
    /// Exports a method to Java under a name; the layout inflater's android:onClick finds the
    /// activity's method by this name (or by the method's own name when none is given).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor, AllowMultiple = false)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute()
        {
        }

        public ExportAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}

namespace Java.Net
{
    /// <summary>Placeholder: ModbusPR imports Java.Net and uses nothing from it.</summary>
    internal static class NamespacePlaceholder
    {
    }
}
