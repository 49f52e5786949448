/*
 * Shows a menu with one utility button and a back button. Tapping the button first shows a loading
 * dialog that cannot be cancelled, then opens the InfraRed screen with a fade. OnStop closes the
 * dialog once the new screen covers this one. Going back plays a slide-back animation.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content.PM;

namespace ZenleBex
{
    /// <summary>
    /// Menu of utility screens; the button shows a blocking loading dialog and then opens its
    /// screen.
    /// </summary>
    [Activity(Label = "UtilityLauncherActivity", Theme = "@style/Theme.AppCompat.Light.NoActionBar.FullScreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class UtilityLauncherActivity : Activity
    {
        private Button infraRedCalcBtn;
        private ImageView backBtn;
        /// <summary>
        /// Holds the dialog from the latest tap, which OnStop closes.
        /// </summary>
        private ProgressDialog waitLoadingDlg;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.utility_launcher);
            infraRedCalcBtn = FindViewById<Button>(Resource.Id.infraRedCalcBtn);
            backBtn = FindViewById<ImageView>(Resource.Id.utilityBackBtn);
            infraRedCalcBtn.Click += InfraRedCalcBtn_Click;
            backBtn.Click += BackBtn_Click;
        }

        private void InfraRedCalcBtn_Click(object sender, EventArgs e)
        {
            // The dialog is shown before the screen starts, so it covers the wait while the
            // InfraRed screen loads.
            CreateDialog();
            StartActivity(typeof(InfraRed));
            OverridePendingTransition(Resource.Animation.fadein, Resource.Animation.fadeout);
        }

        private void BackBtn_Click(object sender, EventArgs e)
        {
            OnBackPressed();
        }

        private void CreateDialog()
        {
            waitLoadingDlg = new ProgressDialog(this);
            waitLoadingDlg.SetMessage(GetString(Resource.String.cargandoDatos));
            // It cannot be cancelled, so it stays up until OnStop closes it.
            waitLoadingDlg.SetCancelable(false);
            waitLoadingDlg.SetInverseBackgroundForced(false);
            waitLoadingDlg.Show();
        }

        protected override void OnStop()
        {
            try
            {
                // Any error from Dismiss is swallowed, so base.OnStop still runs.
                if (waitLoadingDlg != null && waitLoadingDlg.IsShowing)
                    waitLoadingDlg.Dismiss();
            }
            catch (Exception)
            {
            }
            base.OnStop();
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            // Called right after the base back handling, so this animation replaces the default
            // one.
            OverridePendingTransition(Resource.Animation.activity_back_left, Resource.Animation.activity_back_right);
        }
    }
}
