/*
 * Lets the user pick an RTD input range and its wiring, then returns both to the caller and
 * closes. Each range button carries its range ID in its Tag. KeyPress looks that range up, sets
 * its wire code from the radio group, and returns the ID under "rtdResult" and the range as JSON
 * under "RTD".
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using ZenleBex.Models;
using ZenleBex.Repos;

namespace ZenleBex.Activities
{
    [Activity(Label = "DryBlockRtdInputSelectorActivity")]
    public class DryBlockRtdInputSelectorActivity : Activity
    {
        private RadioButton twoWiresRadio;
        private RadioButton threeWiresRadio;
        private RadioButton fourWiresRadio;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.DryBlockRtdSelector);

            twoWiresRadio = FindViewById<RadioButton>(Resource.Id.twoWiresRadio);
            threeWiresRadio = FindViewById<RadioButton>(Resource.Id.threeWiresRadio);
            fourWiresRadio = FindViewById<RadioButton>(Resource.Id.fourWiresRadio);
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
                Intent dataRTD = new Intent(this, typeof(DryBlockRtdInputSelectorActivity));
                RTDInput result = DryBlockRTDInputRepo.GetRtdInputRanges().GetRtdInputByID(Convert.ToInt32(parameter.ToString()));

                // Wire codes are 0 for two wires and 1 for three; anything else gives 2, so four
                // wires or no checked radio both give 2.
                result.Wires = twoWiresRadio.Checked ? 0 : threeWiresRadio.Checked ? 1 : 2; 

                dataRTD.PutExtra("rtdResult", parameter.ToString());
                dataRTD.PutExtra("RTD", JsonConvert.SerializeObject(result));
                this.SetResult(Result.Ok, dataRTD);
                this.Finish();
            }
        }
    }
}
