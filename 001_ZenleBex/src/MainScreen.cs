/*
 * Shows a portrait main menu with a clock and buttons that open other activities, and meanwhile
 * polls for one specific USB device in the background. OnCreate finds the views, wires the clicks,
 * sets the font and starts a 30-second timer that redraws the time and date on the UI thread. It
 * also starts a thread that checks the attached USB devices once per second. OnStop closes the
 * loading dialog, disposes the timer, clears the search flag and waits for the thread; OnRestart
 * starts the clock and the search again. A matching device and its claimed interface end up in
 * static fields, and intf is public so other classes can reach it.
 */
using System;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Hardware.Usb;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using ZenleBex.Activities;
using Xamarin.Essentials;
using Timer = System.Timers.Timer;

namespace ZenleBex
{
    /// <summary>
    /// Not the launcher activity, so another activity starts it; the screen stays in portrait.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/Theme.AppCompat.Light.NoActionBar.FullScreen",
        MainLauncher = false, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainScreen : Activity
    {
        #region VARIABLES

        private Button               infraRedBtn;
        private Button               unitConverterBtn;
        private Button               settingsBtn;
        private ImageButton          aboutBtn;
        private ImageButton          offBtn;
        private Button               calibratorBtn;
        private Timer                clockTimer;
        private Button               hgBtn;
        private TextView             hourTxt;
        private TextView             dateTxt;
        /// <summary>
        /// Action of the broadcast PendingIntent handed to RequestPermission; both GetBroadcast
        /// calls in SearchForUSB build their intent from it.
        /// </summary>
        private const string         ACTION_USB_PERMISSION = "br.com.velsarix.andromeda.USB_PERMISSION";
        /// <summary>
        /// Loop flag for SearchForUSB. The UI thread writes it in OnStop and OnRestart, and the
        /// search thread writes it once it claims the interface.
        /// </summary>
        private          bool         search                = true;
        private          Thread       usbSearchThread;
        private          ProgressDialog waitLoadingDlg;
        /// <summary>
        /// These three fields are static, so every MainScreen instance shares them; each OnCreate
        /// overwrites the manager.
        /// </summary>
        private static   UsbManager   _usbManager;
        private static   UsbDevice    _device;
        public static    UsbInterface intf;
        private          PendingIntent pendingIntent;

        #endregion

        #region Loading dialog

        /// <summary>
        /// Shown only before HG101Activity starts; because it cannot be cancelled, it stays until
        /// this method or OnStop dismisses it.
        /// </summary>
        private void CreateDialog()
        {
            // A dialog left from an earlier tap is closed here, as OnStop closes only the last one.
            if (waitLoadingDlg != null && waitLoadingDlg.IsShowing)
            {
                waitLoadingDlg.Dismiss();
            }
            waitLoadingDlg = new ProgressDialog(this);
            waitLoadingDlg.SetMessage(GetString(Resource.String.waitloading_text));
            waitLoadingDlg.SetCancelable(false); // disable dismiss by tapping outside of the dialog
            waitLoadingDlg.SetInverseBackgroundForced(false);
            waitLoadingDlg.Show();
        }

        #endregion

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Must run before the Permissions calls in CheckPermissions, whose results come back
            // through OnRequestPermissionsResult.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState); 
            // The layout must be set before CreateWidgets, since FindViewById searches it, and the
            // widget fields must exist before the event, clock and font setup that use them.
            SetContentView(Resource.Layout.main_screen);
            CreateWidgets();
            RegisterEvents();
            UpdateClock();
            SetFontFace();
            SetTimerClock();
            // Set before the thread starts, because SearchForUSB reads the manager on its first
            // pass.
            _usbManager = (UsbManager) GetSystemService(UsbService);
            usbSearchThread = new Thread(() => { SearchForUSB(); });
            usbSearchThread.Start();
        }

        protected override void OnStop()
        {
            try
            {
                if (waitLoadingDlg != null && waitLoadingDlg.IsShowing)
                {
                    waitLoadingDlg.Dismiss();
                }
            }
            catch (Exception)
            {
                // The dialog may no longer be attached to the activity; ignore.
            }
            if (clockTimer != null)
            {
                clockTimer.Stop();
                clockTimer.Dispose();
            }

            // The loop sees the cleared flag at its next check, which comes within about one
            // second of sleep, so the 2000 ms Join normally outlasts it; after the timeout the
            // reference is dropped anyway.
            search = false;
            if (usbSearchThread != null)
            {
                usbSearchThread.Join(2000);
                usbSearchThread = null;
            }

            base.OnStop();
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            // OnStop stopped the clock and the USB search; they start again as in OnCreate.
            UpdateClock();
            // OnStop disposed the old timer, so a new one is created here rather than restarted.
            SetTimerClock();
            // Must be true before the thread starts, or the while loop would exit at once.
            search = true;
            usbSearchThread = new Thread(() => { SearchForUSB(); });
            usbSearchThread.Start();
        }

        private void RegisterEvents()
        {
            infraRedBtn.Click += InfraRedBtn_Click;
            aboutBtn.Click += AboutBtn_Click;
            calibratorBtn.Click += CalibratorBtn_Click;
            offBtn.Click += OffBtn_Click;
            settingsBtn.Click += SettingsBtn_Click;
            hgBtn.Click += HgBtn_Click;
            unitConverterBtn.Click += UnitConverterBtn_Click;
        }

        private void HgBtn_Click(object sender, EventArgs e)
        {
            CreateDialog();
            // The dialog goes up first so it covers the wait while the next activity loads; OnStop
            // closes it once this screen is hidden.
            StartActivity(typeof(HG101Activity));
            OverridePendingTransition(Resource.Animation.fadein, Resource.Animation.fadeout);
        }

        private void SettingsBtn_Click(object sender, EventArgs e)
        {
            StartActivity(typeof(SettingsActivity));
            OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_left);
        }

        private void OffBtn_Click(object sender, EventArgs e)
        {
            QuitClick();
        }

        /// <summary>
        /// Acts only on a Denied status: it asks once and shows a toast if the answer is not
        /// Granted; every other status falls to default and nothing happens.
        /// </summary>
        private async void CheckPermissions()
        {
            switch (await Permissions.CheckStatusAsync<Permissions.Camera>())
            {
                case PermissionStatus.Denied:
                    {
                        var result = await Permissions.RequestAsync<Permissions.Camera>();
                        if (result != PermissionStatus.Granted)
                        {
                            Toast.MakeText(this, "NO PERMISSION", ToastLength.Long).Show();
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        private void QuitClick()
        {
            // Yes calls FinishAffinity, which finishes this activity and the ones below it in its
            // task; No has an empty handler, so the dialog just closes.
            AlertDialog.Builder dialog = new AlertDialog.Builder(this);
            AlertDialog         alert  = dialog.Create();
            alert.SetTitle(GetString(Resource.String.quit_title_txt));
            alert.SetMessage(GetString(Resource.String.quit_msg_txt));
            alert.SetButton(GetString(Resource.String.yes_txt),
                (c, ev) => { this.FinishAffinity(); });
            alert.SetButton2(GetString(Resource.String.no_txt),
                (c, ev) => { });
            alert.Show();
        }

        private void CalibratorBtn_Click(object sender, EventArgs e)
        {
            StartActivity(typeof(AdvancedLauncherActivity));
            OverridePendingTransition(Resource.Animation.fadein, Resource.Animation.fadeout);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Hands the result to Xamarin.Essentials so that an awaiting Permissions.RequestAsync
            // can complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Create all widgets
        /// </summary>
        private void CreateWidgets()
        {
            infraRedBtn      = FindViewById<Button>(Resource.Id.infraRedBtn);
            unitConverterBtn = FindViewById<Button>(Resource.Id.unitConvBtn);
            calibratorBtn    = FindViewById<Button>(Resource.Id.calibratorBtn);
            hourTxt          = (TextView) FindViewById(Resource.Id.hourTxt);
            dateTxt          = (TextView) FindViewById(Resource.Id.dateTxt);
            aboutBtn         = (ImageButton) FindViewById(Resource.Id.aboutBtn);
            offBtn           = (ImageButton) FindViewById(Resource.Id.offBtn);
            settingsBtn      = FindViewById<Button>(Resource.Id.settingsBtn);
            hgBtn            = FindViewById<Button>(Resource.Id.hgBtn);
        }

        /// <summary>
        /// Start and configures clock timer
        /// </summary>
        private void SetTimerClock()
        {
            //Sets up a timer to update Clock
            clockTimer          =  new Timer();
            // 30000 ms means the shown minute can lag the real one by up to 30 seconds: if the
            // minute changes at 10:00:05 and the timer ticks at 10:00:29, the old time shows until
            // the tick.
            clockTimer.Interval =  30000;
            // Elapsed runs on a thread-pool thread, which is why UpdateClock posts its changes
            // with RunOnUiThread.
            clockTimer.Elapsed  += ClockTimer_Elapsed;
            clockTimer.Start();
        }

        /// <summary>
        /// Sets custom fonts family
        /// </summary>
        private void SetFontFace()
        {
            var font = Typeface.CreateFromAsset(Application.Assets, "raleway.ttf");

            dateTxt.SetTypeface(font, TypefaceStyle.Normal);
            hourTxt.SetTypeface(font, TypefaceStyle.Normal);
            infraRedBtn.SetTypeface(font, TypefaceStyle.Normal);
            calibratorBtn.SetTypeface(font, TypefaceStyle.Normal);
            settingsBtn.SetTypeface(font, TypefaceStyle.Normal);
            hgBtn.SetTypeface(font, TypefaceStyle.Normal);
        }

        private void UpdateClock()
        {
            RunOnUiThread(() =>
            {
                hourTxt.Text = DateTime.Now.ToShortTimeString();
                // "dddd" gives the full weekday name in the current culture, followed by the day
                // of the month, such as "Monday 7" on the seventh.
                dateTxt.Text = DateTime.Now.ToString("dddd") + " " + DateTime.Now.Day;
            });
        }

        private void ClockTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            UpdateClock();
        }

        private void AboutBtn_Click(object sender, EventArgs e)
        {
            StartActivity(typeof(AboutActivity));
            OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_left);
        }

        private void UnitConverterBtn_Click(object sender, EventArgs e)
        {
            StartActivity(typeof(UnitConverterActivity));
            OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_left);
        }

        private void InfraRedBtn_Click(object sender, EventArgs e)
        {
            StartActivity(typeof(UtilityLauncherActivity));
            OverridePendingTransition(Resource.Animation.fadein, Resource.Animation.fadeout);
        }

        /// <summary>
        /// Runs on the background thread started in OnCreate and OnRestart and polls the attached
        /// USB devices once per second until search is cleared, either here or by OnStop.
        /// </summary>
        private void SearchForUSB()
        {
            while (search)
            {
                // Check USB vendor/PID
                foreach (UsbDevice device in _usbManager.DeviceList.Values)
                {
                    // Matches a fixed product and vendor ID; the first matching device ends the
                    // scan.
                    if ((device.ProductId == 0xF4ed) && (device.VendorId == 0x4D8))
                    {
                        _device = device;

                        // RequestPermission returns right away and asks the user asynchronously,
                        // so OpenDevice may return null if permission has not been granted yet.
                        PendingIntent pi = PendingIntent.GetBroadcast(this, 0, new Intent(ACTION_USB_PERMISSION), 0);
                        _usbManager.RequestPermission(_device, pi);
                        UsbDeviceConnection connection = _usbManager.OpenDevice(_device);
                        // The probe has one interface, the one claimed below.
                        intf = _device.GetInterface(0);

                        // With force set to true, ClaimInterface detaches any kernel driver bound
                        // to the interface before claiming it.
                        if ((connection != null) && (connection.ClaimInterface(intf, true)))
                        {
                            search = false;

                            // The field gets an intent only once, so a later successful claim
                            // keeps the first one.
                            if (pendingIntent == null)
                            {
                                pendingIntent = PendingIntent.GetBroadcast(this, 0, new Intent(ACTION_USB_PERMISSION), 0);
                            }
                        }

                        // Ends the method whether or not the claim worked, so polling stops at the
                        // first matching device; if the claim failed, search stays true until
                        // OnStop clears it.
                        return;
                    }
                }
                // Waits one second between passes when no matching device is attached.
                Thread.Sleep(1000);
            }
        }
    }
}
