// Stands in for Android.Content.Res and Android.Content.PM (Mono.Android): resources read from the app's
// Resources/values/*.xml, assets, colour lists, and the enums of the package manager.
using System;
using Android.Graphics;

namespace Android.Content.Res
{
    /// <summary>android.content.res.Resources: strings, string arrays and colours by id.</summary>
    public class Resources : Java.Lang.Object
    {
        private readonly AndroidHost.ResourceTable table;

        internal Resources(AndroidHost.ResourceTable table)
        {
            this.table = table;
        }

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        public string GetString(int id)
        {
            return table.GetString(id);
        }

        public string[] GetStringArray(int id)
        {
            return table.GetStringArray(id);
        }

        public Color GetColor(int id)
        {
            return table.GetColor(id);
        }
    }

    /// <summary>android.content.res.AssetManager: the app's assets; the stand-in ships none.</summary>
    public sealed class AssetManager : Java.Lang.Object
    {
        internal AssetManager()
        {
        }
    }

    /// <summary>android.content.res.ColorStateList: a view's text colours, copied from view to view.</summary>
    public class ColorStateList : Java.Lang.Object
    {
        internal ColorStateList()
        {
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Landscape = 0,
        Portrait = 1,
    }

    public enum Permission
    {
        Granted = 0,
    }
}
