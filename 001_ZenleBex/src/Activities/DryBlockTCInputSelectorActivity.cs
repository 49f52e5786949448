/*
 * Lets the user pick a thermocouple input range with its cold-junction compensation mode and, in
 * manual mode, a reference temperature, then returns them and closes. The radio buttons set
 * compensationType and show the temperature field only in manual mode. Tapping that field opens
 * the numeric keypad under request code 666. KeyPress looks up the range from the button's Tag,
 * fills in the CJC mode and temperature, and returns the ID under "tcr" and the range as JSON
 * under "TC".
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using ZenleBex.Models;
using ZenleBex.Repos;
using Velsarix.Calibrators.SignalConfiguration;

namespace ZenleBex.Activities
{
    [Activity(Label = "DryBlockTCInputSelectorActivity")]
    public class DryBlockTCInputSelectorActivity : Activity
    {
        RadioButton cjcOff;
        RadioButton cjcOn;
        RadioButton cjcProbe;
        TextView cjcTempTxt;
        /// <summary>
        /// Stays at the enum's default value until a radio button is checked.
        /// </summary>
        CJCEnum compensationType;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.DryBlockTcSelector);

            cjcOff = FindViewById<RadioButton>(Resource.Id.cjcOff);
            cjcOn = FindViewById<RadioButton>(Resource.Id.cjcOn);
            cjcProbe = FindViewById<RadioButton>(Resource.Id.cjcProbe);
            cjcTempTxt = FindViewById<TextView>(Resource.Id.cjcTempTxt);

            cjcOff.CheckedChange += CjcMode_CheckedChange;
            cjcProbe.CheckedChange += CjcMode_CheckedChange;
            cjcOn.CheckedChange += CjcMode_CheckedChange;
            cjcTempTxt.Click += CjcTempTxt_Click;
        }

        private void CjcTempTxt_Click(object sender, System.EventArgs e)
        {
            StartActivityForResult(typeof(NumKeyPadActivity), 666);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == 666 && resultCode == Result.Ok)
            {
                double cjcTemp = Convert.ToDouble(data.GetStringExtra("result"));
                // Shown with one decimal, so 23.46 becomes 23.5; KeyPress later parses this text
                // as the CJC temperature.
                cjcTempTxt.Text = cjcTemp.ToString("F1");
            }

        }


        private void CjcMode_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // CheckedChange fires for the radio being unchecked too; only the newly checked one
            // sets the mode.
            if (!e.IsChecked)
                return;
            if (sender == cjcOn)
            {
                cjcTempTxt.Visibility = ViewStates.Invisible;
                // Each mode switch resets the temperature to 0.0, so internal and probe modes send
                // 0.0 and manual mode starts from 0.0.
                cjcTempTxt.Text = "0.0";
                compensationType = CJCEnum.INTERNAL;
            }
            else if (sender == cjcOff)
            {
                cjcTempTxt.Visibility = ViewStates.Visible;
                cjcTempTxt.Text = "0.0";
                compensationType = CJCEnum.MANUAL;
            }
            else if (sender == cjcProbe)
            {
                cjcTempTxt.Visibility = ViewStates.Invisible;
                cjcTempTxt.Text = "0.0";
                compensationType = CJCEnum.PROBE;
            }
        }

        /// <summary>
        /// Export makes the method callable by name from the layout's onClick attribute.
        /// </summary>
        [Java.Interop.Export]
        public void KeyPress(View sender)
        {
            if (sender is Button)
            {
                Button myButton = (Button)sender;

                var parameter = myButton.Tag;
                Intent dataTC = new Intent(this, typeof(DryBlockTCInputSelectorActivity));
                TCInput result = MCSXIITcInputRepo.GetTCInputRanges().GetByID(Convert.ToInt32(parameter.ToString()));

                result.CjcCompensationMode = compensationType;
                // Parsed in the current culture, the same culture that formatted the field's text.
                result.CJCTemp = Convert.ToSingle(cjcTempTxt.Text);

                dataTC.PutExtra("tcr", parameter.ToString());
                dataTC.PutExtra("TC", JsonConvert.SerializeObject(result));
                this.SetResult(Result.Ok, dataTC);
                this.Finish();
            }
        }
    }
}
