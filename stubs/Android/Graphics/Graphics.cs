// Stands in for Android.Graphics (Mono.Android): Color, Typeface and Drawable.
using System;
using System.Globalization;

namespace Android.Graphics
{
    /// <summary>android.graphics.Color as Xamarin binds it: an ARGB value with named colours.</summary>
    public struct Color
    {
        private readonly int argb;

        public Color(int argb)
        {
            this.argb = argb;
        }

        public static implicit operator int(Color color) => color.argb;

        /// <summary>Parses #RGB, #ARGB, #RRGGBB or #AARRGGBB.</summary>
        public static Color ParseColor(string text)
        {
            var hex = text.Trim().TrimStart('#');
            if (hex.Length == 3 || hex.Length == 4)
            {
                var expanded = string.Empty;
                foreach (var c in hex)
                {
                    expanded += new string(c, 2);
                }
                hex = expanded;
            }
            var value = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            if (hex.Length == 6)
            {
                value |= 0xFF000000;
            }
            return new Color(unchecked((int)value));
        }

        private static Color Rgb(uint rgb) => new Color(unchecked((int)(0xFF000000 | rgb)));

        public static Color Black => Rgb(0x000000);
        public static Color Gainsboro => Rgb(0xDCDCDC);
        public static Color NavajoWhite => Rgb(0xFFDEAD);
        public static Color Red => Rgb(0xFF0000);
        public static Color SkyBlue => Rgb(0x87CEEB);
        public static Color White => Rgb(0xFFFFFF);
        public static Color WhiteSmoke => Rgb(0xF5F5F5);
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
    }

    /// <summary>
    /// android.graphics.Typeface: a font from the app's assets, known by name only (the stand-in draws
    /// nothing, so no font file is needed).
    /// </summary>
    public class Typeface : Java.Lang.Object
    {
        private Typeface()
        {
        }

        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path)
        {
            return new Typeface();
        }
    }
}

namespace Android.Graphics.Drawables
{
    /// <summary>android.graphics.drawable.Drawable: a view's background, copied from view to view.</summary>
    public class Drawable : Java.Lang.Object
    {
    }

    /// <summary>android.graphics.drawable.ColorDrawable: the background SetBackgroundColor gives.</summary>
    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
        }
    }
}
