/*
 * Edits the saved connection settings on a portrait, full-screen page. OnCreate finds the text
 * fields and fills them from Configuration.GetConfiguration. The save button builds a new
 * Configuration from the fields and writes it, and the back image leaves the page.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using System;

namespace ZenleBex
{
    [Activity(Label = "SettingsActivity", Theme = "@style/Theme.AppCompat.Light.NoActionBar.FullScreen", MainLauncher = false, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class SettingsActivity : Activity
    {
        Button saveBtn;
        EditText ipTxt, btNameMcsXIITxt, btNamePC507Txt, btNameDryblockTxt;
        ImageView backBtn;
        /// <summary>
        /// Sends the custom back image through the normal back handling, which by default finishes
        /// this activity.
        /// </summary>
        private void BackBtn_Click(object sender, EventArgs e)
        {
            OnBackPressed();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Settings);

            saveBtn = FindViewById<Button>(Resource.Id.saveBtn);
            saveBtn.Click += SaveBtn_Click;

            ipTxt = FindViewById<EditText>(Resource.Id.ipTxt);
            btNameMcsXIITxt = FindViewById<EditText>(Resource.Id.btNameMcsXIITxt);
            btNamePC507Txt = FindViewById<EditText>(Resource.Id.btNamePC507Txt);
            btNameDryblockTxt = FindViewById<EditText>(Resource.Id.btNameDryblockTxt);

            // Must run after the EditText lookups above, because it writes into those fields.
            RecoverConfig();

            backBtn = FindViewById<ImageView>(Resource.Id.barback);
            backBtn.Click += BackBtn_Click;
        }

        void RecoverConfig()
        {
            var config = Configuration.GetConfiguration();
            // When there are no usable saved settings, the fields keep whatever text the layout
            // gives them.
            if (config == null)
                return;

            // Only the IP and the three Bluetooth names are shown; the port has no field.
            ipTxt.Text = config.McsXvIP;
            btNameMcsXIITxt.Text = config.McsXIIBluetoothName;
            btNamePC507Txt.Text = config.PC507BluetoothName;
            btNameDryblockTxt.Text = config.DryBlockBluetoothName;
        }

        private void SaveBtn_Click(object sender, EventArgs e)
        {
            // A new object is built from the fields instead of updating the loaded one. Every
            // property therefore comes from the page, and the port is set to 5000 on each save.
            var config = new Configuration
            {
                McsXvIP = ipTxt.Text,
                McsXvPort = "5000",
                McsXIIBluetoothName = btNameMcsXIITxt.Text,
                PC507BluetoothName = btNamePC507Txt.Text,
                DryBlockBluetoothName = btNameDryblockTxt.Text,
            };

            // SaveConfig passes a failed write on, so this shows the error instead of "saved".
            try
            {
                config.SaveConfig();
                Toast.MakeText(this, "Configuration saved!", ToastLength.Long).Show();
            }
            catch (Exception)
            {
                Toast.MakeText(this, "Error saving configuration...", ToastLength.Long).Show();
            }
        }
    }
}
