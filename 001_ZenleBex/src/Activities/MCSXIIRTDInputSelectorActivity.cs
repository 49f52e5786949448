/*
 * Lets the user pick an RTD input type and its wiring, and returns the choice to the calling
 * screen. Each type button calls the exported KeyPress handler, whose Tag holds the range id. The
 * result carries that id as rtdResult and the matching RTDInput, with its wire setting, as JSON
 * under RTD.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using ZenleBex.Activities;
using ZenleBex.Models;
using ZenleBex.Repos;

namespace ZenleBex.Activities
{
    [Activity(Label = "MCSXIIRtdInputSelectorActivity")]
    public class MCSXIIRtdInputSelectorActivity : Activity
    {
        RadioButton twoWiresRadio;
        RadioButton threeWiresRadio;
        RadioButton fourWiresRadio;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.rtdinputselector_mcsXII_activity);

            twoWiresRadio = FindViewById<RadioButton>(Resource.Id.twowiresrb2);
            threeWiresRadio = FindViewById<RadioButton>(Resource.Id.threewiresrb);
            fourWiresRadio = FindViewById<RadioButton>(Resource.Id.fourwiresrb);
        }

        /// <summary>
        /// Exported so the layout can bind its buttons to this handler by name.
        /// </summary>
        [Java.Interop.Export("KeyPress")]
        public void KeyPress(View sender)
        {
            if (sender is Button)
            {
                Button pressed = sender as Button;

                var code = pressed.Tag;

                Intent i = new Intent(this, typeof(MCSXIIRtdInputSelectorActivity));
                var selectedRtdInput = MCSXIIRtdInputRepo.GetRtdInputRanges().GetRtdInputByID<RTDInput>(Convert.ToInt32(code.ToString()));
                // Two wires map to 0, three to 1, and four, or no button checked, to 2.
                selectedRtdInput.Wires = twoWiresRadio.Checked ? 0 : threeWiresRadio.Checked ? 1 : 2;

                i.PutExtra("rtdResult", code.ToString());
                i.PutExtra("RTD", JsonConvert.SerializeObject( selectedRtdInput ));

                SetResult(Result.Ok, i);
                Finish();
            }
        }
    }
}
