// Stands in for the Android Support Library (Xamarin.Android.Support.*): ActivityCompat and
// AppCompatActivity, plus the support namespaces the code imports without using anything from them.
using System.Linq;
using Android.App;
using Android.Content.PM;

namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
        /// <summary>
        /// The phone holds every permission the manifest asks for, so the answer (all granted) comes
        /// back to OnRequestPermissionsResult at once, on the UI thread after the caller returns.
        /// </summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            var results = permissions.Select(p => Permission.Granted).ToArray();
            activity.Host.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
        }
    }
}

namespace Android.Support.V7.App
{
    /// <summary>android.support.v7.app.AppCompatActivity: an Activity (the compat drawing is not needed here).</summary>
    public class AppCompatActivity : Activity
    {
    }
}

namespace Android.Support.V4.Content
{
    /// <summary>Placeholder: imported by the app, nothing of it is used.</summary>
    internal static class NamespacePlaceholder
    {
    }
}

namespace Android.Support.V4.Widget
{
    /// <summary>Placeholder: imported by the app, nothing of it is used.</summary>
    internal static class NamespacePlaceholder
    {
    }
}

namespace Android.Support.V7.Widget
{
    /// <summary>Placeholder: imported by the app, nothing of it is used.</summary>
    internal static class NamespacePlaceholder
    {
    }
}
