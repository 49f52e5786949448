// Stands in for Android.OS, Android.Net.Uri, Android.Util.DisplayMetrics, Android.Manifest and
// Android.Runtime (Mono.Android), plus the namespaces the code imports without using anything from them.
using System;

namespace Android.OS
{
    /// <summary>android.os.Bundle: saved state; the host never recreates an activity, so activities get null.</summary>
    public class Bundle : Java.Lang.Object
    {
        private readonly System.Collections.Generic.Dictionary<string, int> ints = new System.Collections.Generic.Dictionary<string, int>();

        public void PutInt(string key, int value)
        {
            ints[key] = value;
        }

        /// <summary>0 when the key is missing, as on Android.</summary>
        public int GetInt(string key)
        {
            return ints.TryGetValue(key, out var value) ? value : 0;
        }
    }

    /// <summary>android.os.Parcelable: what an intent extra may carry besides strings.</summary>
    public interface IParcelable
    {
    }

    public enum BuildVersionCodes
    {
        P = 28,
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The phone runs Android 9 (API 28).</summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }

    /// <summary>
    /// android.os.Environment: the shared storage is a folder of the host's. Android has no setter; the
    /// stand-in has one so the console and the tests choose the folder.
    /// </summary>
    public static class Environment
    {
        private static string externalStorage = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "AndroidHost", "sdcard");

        public static Java.IO.File ExternalStorageDirectory
        {
            get
            {
                System.IO.Directory.CreateDirectory(externalStorage);
                return new Java.IO.File(externalStorage);
            }
            set
            {
                externalStorage = value.Path;
            }
        }
    }

    /// <summary>android.os.StrictMode: no VM policy is enforced here.</summary>
    public static class StrictMode
    {
        public static void SetVmPolicy(VmPolicy policy)
        {
        }

        public sealed class VmPolicy : Java.Lang.Object
        {
            private VmPolicy()
            {
            }

            public sealed class Builder : Java.Lang.Object
            {
                public VmPolicy Build()
                {
                    return new VmPolicy();
                }
            }
        }
    }
}

namespace Android.Net
{
    /// <summary>android.net.Uri: only file URIs are made (for e-mail attachments).</summary>
    public class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        private Uri(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public static Uri FromFile(Java.IO.File file)
        {
            return new Uri(file.Path);
        }

        public override string ToString()
        {
            return "file://" + Path;
        }
    }
}

namespace Android.Util
{
    /// <summary>android.util.DisplayMetrics: a 1080-pixel-wide portrait screen.</summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; } = 1080;
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.Runtime
{
    /// <summary>Marks a parameter whose int Xamarin binds as an enum; no effect here.</summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android.Icu.Text
{
    /// <summary>Placeholder: imported by the app, nothing of it is used.</summary>
    internal static class NamespacePlaceholder
    {
    }
}

namespace Android.Icu.Util
{
    /// <summary>Placeholder: imported by the app, nothing of it is used.</summary>
    internal static class NamespacePlaceholder
    {
    }
}

namespace Android.Webkit
{
    /// <summary>Placeholder: imported by the app, nothing of it is used.</summary>
    internal static class NamespacePlaceholder
    {
    }
}
