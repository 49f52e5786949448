/*
 * Shows the about screen from the about layout, and fades out when the user leaves it with Back.
 */
using Android.Widget;
using Android.OS;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Content.PM;

namespace ZenleBex
{
    [Activity(Label = "AboutActivity", Theme = "@style/Theme.AppCompat.Light.NoActionBar.FullScreen",ScreenOrientation=ScreenOrientation.Portrait)]
    public class AboutActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.about);
        }
		public override void OnBackPressed()
		{
			base.OnBackPressed();
			// Applied after base.OnBackPressed so the finish uses the fade pair instead of the
			// default transition.
			OverridePendingTransition(Resource.Animation.fadein, Resource.Animation.fadeout);


		}
	}
}
