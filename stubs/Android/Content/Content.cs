// Stands in for Android.Content (Mono.Android): Context and Intent.
using System;
using System.Collections.Generic;
using Android.Content.Res;

namespace Android.Content
{
    /// <summary>
    /// android.content.Context: resources, strings, system services and starting activities, all served
    /// by the host that plays the phone.
    /// </summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string UsbService = "usb";

        /// <summary>The phone this context lives on.</summary>
        internal AndroidHost.Host Host { get; set; }

        public virtual Resources Resources => Host.Resources;

        public virtual AssetManager Assets => Host.Assets;

        public virtual Context ApplicationContext => Host.Application;

        public string GetString(int resId)
        {
            return Resources.GetString(resId);
        }

        /// <summary>Only the USB service is on this phone; any other name gives null.</summary>
        public virtual Java.Lang.Object GetSystemService(string name)
        {
            return name == UsbService ? Android.Hardware.Usb.UsbManager.Instance : null;
        }

        public virtual void StartActivity(Intent intent)
        {
            Host.StartActivity(intent, null, null, -1);
        }

        public void StartActivity(Type type)
        {
            StartActivity(new Intent(this, type));
        }
    }

    /// <summary>
    /// android.content.Intent: the activity to start (or an action), a MIME type and extras (strings,
    /// string arrays, parcelables such as a Uri, or another intent for a chooser).
    /// </summary>
    public class Intent : Java.Lang.Object, Android.OS.IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraCc = "android.intent.extra.CC";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        private readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(Context packageContext, Type type)
        {
            ComponentType = type;
        }

        public string Action { get; set; }

        /// <summary>The activity class this intent names, if any.</summary>
        internal Type ComponentType { get; }

        public string Type { get; private set; }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, string[] value)
        {
            extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, Android.OS.IParcelable value)
        {
            extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name)
        {
            return extras.TryGetValue(name, out var value) ? value as string : null;
        }

        public string[] GetStringArrayExtra(string name)
        {
            return extras.TryGetValue(name, out var value) ? value as string[] : null;
        }

        public Android.OS.IParcelable GetParcelableExtra(string name)
        {
            return extras.TryGetValue(name, out var value) ? value as Android.OS.IParcelable : null;
        }

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.PutExtra(ExtraIntent, target);
            chooser.PutExtra(ExtraTitle, title);
            return chooser;
        }
    }
}
