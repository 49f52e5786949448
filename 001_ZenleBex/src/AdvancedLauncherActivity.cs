/*
 * Menu screen whose buttons each open one calibrator activity. OnCreate has to run its steps in
 * this order: Essentials init, layout, then CreateWidgets, because SetFontFace and RegisterEvents
 * use the fields CreateWidgets fills. Every button handler first shows a blocking loading dialog
 * through CreateDialog, then starts its activity with a fade. OnStop dismisses that dialog once
 * the new activity hides this one. The dialog field is the only state the handlers share.
 */
using System;
using Android.App;
using Android.OS;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Widget;
using SupportV4App = Android.Support.V4.App;
using Android.Content.PM;
using ZenleBex.Activities;
using Xamarin.Essentials;
using Android.Views;

namespace ZenleBex
{
	[Activity(Label = "AdvancedLauncherActivity", Theme = "@style/Theme.AppCompat.Light.NoActionBar.FullScreen",ScreenOrientation=ScreenOrientation.Portrait)]
	public class AdvancedLauncherActivity : Activity
	{
		/// <summary>
		/// Filled by CreateWidgets. The field names don't follow the activities they open: taBtn
		/// starts PC507Activity and pconBtn starts DryBlockActivity, so check each handler before
		/// renaming.
		/// </summary>
		private Button taBtn, pconBtn, mpyaBtn, mcsXvBtn, nirBtn, superBtn,t1200Btn;
		private ImageView backBtn;
		/// <summary>
		/// Holds only the most recent dialog; CreateDialog replaces it on each tap.
		/// </summary>
		private ProgressDialog waitLoadingDlg;
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// Xamarin.Essentials needs this call with the activity before any of its APIs are used
			// on this screen.
			Xamarin.Essentials.Platform.Init(this, savedInstanceState);
			SetContentView(Resource.Layout.advancedLauncher);
			CreateWidgets();
			SetFontFace();
			RegisterEvents();			
		}
        private void RegisterEvents()
        {
            mcsXvBtn.Click += McsXvBtn_Click;
            mpyaBtn.Click += MpyaBtn_Click;
            taBtn.Click += TaBtn_Click;
            pconBtn.Click += PconBtn_Click;
            nirBtn.Click += NirBtn_Click;
            backBtn.Click += BackBtn_Click;
            superBtn.Click += SuperBtn_Click;
			t1200Btn.Click += T1200Btn_Click;
        }

        private void T1200Btn_Click(object sender, EventArgs e)
        {
            CreateDialog();
			StartActivity(typeof(T1200Activity));
			OverridePendingTransition(Resource.Animation.fadein, Resource.Animation.fadeout);
		}

        private void SuperBtn_Click(object sender, EventArgs e)
        {
            CreateDialog();
			StartActivity(typeof(SuperVActivity));
			OverridePendingTransition(Resource.Animation.fadein, Resource.Animation.fadeout);
			
        }

        /// <summary>
        /// Calls the base method directly, so this image skips the override below and leaves with
        /// the default transition rather than the activity_back pair.
        /// </summary>
        private void BackBtn_Click(object sender, EventArgs e)
        {
			base.OnBackPressed();
		}

        private void NirBtn_Click(object sender, EventArgs e)
        {
			CreateDialog();
			StartActivity(typeof(NIRActivity));
			OverridePendingTransition(Resource.Animation.fadein, Resource.Animation.fadeout);
		}

        private void CreateWidgets()
		{

			mcsXvBtn = FindViewById<Button>(Resource.Id.mcsxv);
			taBtn = FindViewById<Button>(Resource.Id.ta);
			pconBtn = FindViewById<Button>(Resource.Id.pcon);
			mpyaBtn = FindViewById<Button>(Resource.Id.mpya);
			nirBtn = FindViewById<Button>(Resource.Id.nir);
			backBtn = FindViewById<ImageView>(Resource.Id.advancedLauncherActivity);
			superBtn = FindViewById<Button>(Resource.Id.superV);
			t1200Btn = FindViewById<Button>(Resource.Id.t1200);

		}
		private void CreateDialog()
		{
			// A dialog left from an earlier tap is closed here, as OnStop closes only the last one.
			if (waitLoadingDlg != null && waitLoadingDlg.IsShowing)
				waitLoadingDlg.Dismiss();
			waitLoadingDlg = new ProgressDialog(this);
			waitLoadingDlg.SetMessage(GetString(Resource.String.cargandoDatos));
			// Not cancelable, so Back can't close it; it stays until OnStop or the next
			// CreateDialog dismisses it.
			waitLoadingDlg.SetCancelable(false);
			waitLoadingDlg.SetInverseBackgroundForced(false);
			waitLoadingDlg.Show();
		}
		/// <summary>
		/// Reached when the started activity covers this one, which is when the loading dialog is
		/// no longer needed. Dismiss errors are swallowed so base.OnStop always runs.
		/// </summary>
		protected override void OnStop()
		{
			try
			{
				if (waitLoadingDlg != null)
				{
					if (waitLoadingDlg.IsShowing)
						waitLoadingDlg.Dismiss();
				}
			}
			catch (System.Exception e)
			{

			}
			base.OnStop();
		}
		private void PconBtn_Click(object sender, EventArgs e)
        {
			CreateDialog();
			StartActivity(typeof(DryBlockActivity));
			OverridePendingTransition(Resource.Animation.fadein, Resource.Animation.fadeout);
        }

        private void TaBtn_Click(object sender, EventArgs e)
        {
			CreateDialog();
			StartActivity(typeof(PC507Activity));
			OverridePendingTransition(Resource.Animation.fadein, Resource.Animation.fadeout);
		}

		private void MpyaBtn_Click(object sender, EventArgs e)
        {
			CreateDialog();
			StartActivity(typeof(MCSXIIActivity));
			OverridePendingTransition(Resource.Animation.fadein, Resource.Animation.fadeout);

		}

        private void McsXvBtn_Click(object sender, EventArgs e)
        {
			CreateDialog();
			StartActivity(typeof(IsocalActivity));
			OverridePendingTransition(Resource.Animation.fadein, Resource.Animation.fadeout);
		}

        private void SetFontFace()
		{
			// The font is read from the app's assets each time this runs; backBtn is an ImageView
			// and gets none.
			var typeface = Typeface.CreateFromAsset(this.Application.Assets,
															 "raleway.ttf");
			mcsXvBtn.SetTypeface(typeface, TypefaceStyle.Normal);
			taBtn.SetTypeface(typeface, TypefaceStyle.Normal);
			pconBtn.SetTypeface(typeface, TypefaceStyle.Normal);
			mpyaBtn.SetTypeface(typeface, TypefaceStyle.Normal);
			t1200Btn.SetTypeface(typeface, TypefaceStyle.Normal);
			nirBtn.SetTypeface(typeface, TypefaceStyle.Normal);
			superBtn.SetTypeface(typeface, TypefaceStyle.Normal);
		}

		public override void OnBackPressed()
		{
			base.OnBackPressed();
            OverridePendingTransition(Resource.Animation.activity_back_left, Resource.Animation.activity_back_right);
        }
		
    }
}
