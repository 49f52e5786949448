using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using EmbedIO;
using EmbedIO.WebApi;
using Timer = System.Timers.Timer;

namespace ZenleBex
{
    /// <summary>
    /// Hosts the HG101 web API (XVController) for one humidity-generator signal and shows its RH,
    /// temperature and the RH last requested through the API. RH and temperature are typed in
    /// through NumKeyPadActivity.
    /// </summary>
    [Activity(Label = "HG101Activity", Theme = "@style/Theme.AppCompat.Light.NoActionBar.FullScreen", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class HG101Activity : Activity
    {
        /// <summary>
        /// Port of the HG101 API, e.g. http://<phone address>:9101/hg101/rh.
        /// </summary>
        public const int PORT = 9101;

        private const int RH_REQUEST = 1;
        private const int TEMPERATURE_REQUEST = 2;

        private FensorHGSignal signal = new FensorHGSignal();
        private WebServer server;
        private Timer refreshTimer;
        private TextView hgRhTxt, hgTempTxt, hgReqRhTxt, hgPortTxt;
        private ImageView backBtn;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.hg101_activity);

            hgRhTxt = FindViewById<TextView>(Resource.Id.hgRhTxt);
            hgTempTxt = FindViewById<TextView>(Resource.Id.hgTempTxt);
            hgReqRhTxt = FindViewById<TextView>(Resource.Id.hgReqRhTxt);
            hgPortTxt = FindViewById<TextView>(Resource.Id.hgPortTxt);
            backBtn = FindViewById<ImageView>(Resource.Id.backBtn);

            hgRhTxt.Click += HgRhTxt_Click;
            hgTempTxt.Click += HgTempTxt_Click;
            backBtn.Click += BackBtn_Click;

            // Takes requests on all of the phone's addresses, for the other machines that call the API.
            string url = "http://*:" + PORT + "/";
            server = new WebServer(o => o
                    .WithUrlPrefix(url)
                    .WithMode(HttpListenerMode.EmbedIO))
                .WithWebApi("/", m => m.WithController(() => new XVController(signal)));
            server.RunAsync();
            hgPortTxt.Text = url + "hg101";

            // Timer ticks arrive off the UI thread, so the views are refreshed through
            // RunOnUiThread, as MainScreen's clock does.
            refreshTimer = new Timer();
            refreshTimer.Interval = 1000;
            refreshTimer.Elapsed += RefreshTimer_Elapsed;
            refreshTimer.Start();
        }

        private void RefreshTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            RunOnUiThread(() =>
            {
                hgRhTxt.Text = NumericHelper.ForceDecimalAsDot(signal.RH.ToString("F1"));
                hgTempTxt.Text = NumericHelper.ForceDecimalAsDot(signal.Temperature.ToString("F1"));
                hgReqRhTxt.Text = NumericHelper.ForceDecimalAsDot(signal.NewRH.ToString("F1"));
            });
        }

        private void HgRhTxt_Click(object sender, EventArgs e)
        {
            StartActivityForResult(typeof(NumKeyPadActivity), RH_REQUEST);
        }

        private void HgTempTxt_Click(object sender, EventArgs e)
        {
            StartActivityForResult(typeof(NumKeyPadActivity), TEMPERATURE_REQUEST);
        }

        private void BackBtn_Click(object sender, EventArgs e)
        {
            OnBackPressed();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (resultCode != Result.Ok)
                return;

            // The keypad returns the number in the current culture's format.
            double value = Convert.ToDouble(data.GetStringExtra("result"));
            if (requestCode == RH_REQUEST)
                signal.RH = value;
            else if (requestCode == TEMPERATURE_REQUEST)
                signal.Temperature = value;
        }

        protected override void OnDestroy()
        {
            if (refreshTimer != null)
            {
                refreshTimer.Stop();
                refreshTimer.Dispose();
            }
            if (server != null)
                server.Dispose();
            base.OnDestroy();
        }
    }
}
