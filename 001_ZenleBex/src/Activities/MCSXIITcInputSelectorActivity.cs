/*
 * Lets the user pick a thermocouple input type together with its cold-junction compensation mode
 * and, for manual mode, a temperature entered on the numeric keypad. The radio buttons set
 * compensationType and the temperature field. A type button then calls KeyPress, which copies both
 * into the matching TCInput from the repository and returns the id as tcr and the range as JSON
 * under TC.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Newtonsoft.Json;

using ZenleBex.Activities;
using ZenleBex.Models;
using ZenleBex.Repos;

namespace ZenleBex.Activities
{
    [Activity(Label = "MCSXIITCInputSelectorActivity")]
    public class MCSXIITCInputSelectorActivity : Activity
    {
        RadioButton cjcOff;
        RadioButton cjcOn;
        RadioButton cjcProbe;
        TextView cjcTempTxt;
        /// <summary>
        /// Keeps the enum's default value until a radio button is checked.
        /// </summary>
        CJCEnum compensationType;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.tcinputselector_mcsXII_activity);

            cjcOff = FindViewById<RadioButton>(Resource.Id.cjcOffRB2);
            cjcOn = FindViewById<RadioButton>(Resource.Id.cjcOnRB);
            cjcProbe = FindViewById<RadioButton>(Resource.Id.cjcProbeRB);
            cjcTempTxt = FindViewById<TextView>(Resource.Id.cjctemp12Txt);

            // All three radio buttons share one handler, so the sender decides the mode.
            // CheckedChange fires for both the button being unchecked and the one being checked;
            // the handler acts only for the one being checked.
            cjcOff.CheckedChange += CjcMode_CheckedChange;
            cjcOn.CheckedChange += CjcMode_CheckedChange;
            cjcProbe.CheckedChange += CjcMode_CheckedChange;
            cjcTempTxt.Click += CjcTempTxt_Click;

        }

        private void CjcTempTxt_Click(object sender, EventArgs e)
        {
            this.StartActivityForResult(typeof(NumKeyPadActivity), 666);
        }


        /// <summary>
        /// The keypad value is parsed with the current culture and shown with two decimals, so
        /// 21.456 becomes 21.46; KeyPress later reads this text back.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == 666)
            {
                if (resultCode == Result.Ok)
                {
                    double value = Convert.ToDouble(data.GetStringExtra("result"));
                    cjcTempTxt.Text = value.ToString("F2");
                }
            }
        }

        private void CjcMode_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (!e.IsChecked)
                return;
            // Internal and probe compensation hide the temperature field, and only the off button,
            // mapped to MANUAL, shows it. Each switch resets the text to 0.0, so a temperature
            // typed earlier is dropped.
            if (sender == cjcOn)
            {
                cjcTempTxt.Visibility = ViewStates.Invisible;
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

        [Java.Interop.Export("KeyPress")]
        public void KeyPress(View sender)
        {
            if (sender is Button)
            {
                Button pressed = sender as Button;

                var code = pressed.Tag;

                Intent i = new Intent(this, typeof(MCSXIITCInputSelectorActivity));
                // The pressed button's Tag holds the range id looked up in the thermocouple list.
                var selectedTCInput = MCSXIITcInputRepo.GetTCInputRanges().GetByID<TCInput>(Convert.ToInt32(code.ToString()));
                selectedTCInput.CjcCompensationMode = compensationType;
                // Read from the field's text, which is 0.0 for internal and probe modes.
                selectedTCInput.CJCTemp = Convert.ToSingle(cjcTempTxt.Text);

                i.PutExtra("tcr", code.ToString());
                i.PutExtra("TC", JsonConvert.SerializeObject(selectedTCInput));

                SetResult(Result.Ok, i);
                Finish();
            }
        }
    }
}
