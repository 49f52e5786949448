using Android.App;
using Android.OS;

namespace ZenleBex
{
    /// <summary>
    /// The app's entry point: opens MainScreen and finishes, so back from MainScreen leaves the app.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/Theme.AppCompat.Light.NoActionBar.FullScreen", MainLauncher = true)]
    public class LauncherActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            StartActivity(typeof(MainScreen));
            Finish();
        }
    }
}
