/*
 * Lets the user pick a compensation mode with three radio buttons, optionally type a temperature
 * through a keypad activity, and then return a chosen TCOutput to the calling activity. The radio
 * handler stores the mode in compensationType and sets the state of the temperature field.
 * KeyPress reads both when a button is pressed, looks up the TCOutput whose ID is the button's
 * tag, stamps the mode and temperature on it, and sends it back as JSON before finishing. If no
 * radio has been checked, KeyPress uses the default value of CJCEnum.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ZenleBex.Models;
using ZenleBex.Repos;
using Velsarix.Infrared;
using Newtonsoft.Json;

namespace ZenleBex.Activities
{
    [Activity(Label = "MCSXIITCOutputSelectorActivity")]
    public class MCSXIITCOutputSelectorActivity : Activity
    {
        RadioButton cjcOff;
        RadioButton cjcOn;
        RadioButton cjcProbe;
        TextView cjcTempTxt;
        /// <summary>
        /// Written only by CjcMode_CheckedChange and read by KeyPress.
        /// </summary>
        CJCEnum compensationType;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.mcs_xii_tcoutput_menu_dialog);
            cjcOff = FindViewById<RadioButton>(Resource.Id.cjcOffRadio);
            cjcOn = FindViewById<RadioButton>(Resource.Id.cjcOnRadio);
            cjcProbe = FindViewById<RadioButton>(Resource.Id.cjcProbeRadio);
            cjcTempTxt = FindViewById<TextView>(Resource.Id.cjcTempTxt);

            cjcOff.CheckedChange += CjcMode_CheckedChange;
            cjcOn.CheckedChange += CjcMode_CheckedChange;
            cjcProbe.CheckedChange += CjcMode_CheckedChange;
            cjcTempTxt.Click += CjcTempTxt_Click;
        }

        void CjcTempTxt_Click(object sender, EventArgs e)
        {
            // The request code 666 is what OnActivityResult checks to recognise the keypad's
            // answer.
            StartActivityForResult(typeof(NumKeyPadActivity), 666);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == 666 && resultCode == Result.Ok)
            {
                // The keypad returns its number as a string extra under "result", so it is parsed
                // here and shown with two decimals, for example 12.5 becomes "12.50".
                double value = Convert.ToDouble(data.GetStringExtra("result"));
                cjcTempTxt.Text = value.ToString("F2");
            }
        }

        void CjcMode_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // CheckedChange also fires on the button that loses its check, so only the newly
            // checked button is handled.
            if (!e.IsChecked)
                return;
            if(sender == cjcOn)
            {
                // Every mode resets the text to "0.0", and only the MANUAL mode (cjcOff) leaves
                // the field visible for entry.
                cjcTempTxt.Visibility = ViewStates.Invisible;
                cjcTempTxt.Text = "0.0";
                compensationType = CJCEnum.INTERNAL;
            }
            else if(sender == cjcOff)
            {
                cjcTempTxt.Visibility = ViewStates.Visible;
                cjcTempTxt.Text = "0.0";
                compensationType = CJCEnum.MANUAL;
            }
            else if(sender == cjcProbe)
            {
                cjcTempTxt.Visibility = ViewStates.Invisible;
                cjcTempTxt.Text = "0.0";
                compensationType = CJCEnum.PROBE;
            }
        }

        /// <summary>
        /// The Export attribute exposes this method to Java under the name "KeyPress", so a
        /// layout's onClick can call it.
        /// </summary>
        [Java.Interop.Export("KeyPress")]
        public void KeyPress(View sender)
        {
            if(sender is Button)
            {
                Button b = sender as Button;
                var tag = b.Tag;
                Intent intent = new Intent(this, typeof(MCSXIITCOutputSelectorActivity));
                // The tag must parse as an integer ID, and the lookup result is changed before it
                // is returned.
                TCOutput selectedTCOutput = MCSXIITcOutputRepo.GetTCOutputRanges().GetTcOutByID(Convert.ToInt32(tag.ToString()));
                selectedTCOutput.CjcCompensationMode = compensationType;
                // If the temperature was never entered, this parses "0.0" and gives 0.
                selectedTCOutput.CJCTemp = Convert.ToSingle(cjcTempTxt.Text);
                // The caller gets the tag as "tcr" and the updated output as JSON under "TC".
                intent.PutExtra("tcr", tag.ToString());
                intent.PutExtra("TC", JsonConvert.SerializeObject(selectedTCOutput));
                SetResult(Result.Ok, intent);
                Finish();
            }
        }
    }
}
