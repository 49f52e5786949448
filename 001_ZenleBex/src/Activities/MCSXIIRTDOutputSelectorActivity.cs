/*
 * Lets the user pick an RTD output type and returns it to the calling screen. The pressed button's
 * Tag holds the range id, which is sent back as rtdResult, and the matching RTDOutput from the
 * repository goes as JSON under RTD. It reuses the RTD input layout.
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
    [Activity(Label = "MCSXIIRtdOutputSelectorActivity")]
    public class MCSXIIRtdOutputSelectorActivity : Activity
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

            // The wire radios of the shared layout are hidden, since the output result carries no
            // wire setting.
            threeWiresRadio.Visibility = twoWiresRadio.Visibility = fourWiresRadio.Visibility = ViewStates.Invisible;
        }

        [Java.Interop.Export("KeyPress")]
        public void KeyPress(View sender)
        {
            if (sender is Button)
            {
                Button pressed = sender as Button;

                var code = pressed.Tag;

                Intent i = new Intent(this, typeof(MCSXIIRtdInputSelectorActivity));
                // The id is looked up in the RTD output list only.
                var outputResult = MCSXIIRtdOutputRepo.GetRtdOutputRanges().GetRtdOutputByID<RTDOutput>(Convert.ToInt32(code.ToString()));

                i.PutExtra("rtdResult", code.ToString());
                i.PutExtra("RTD", JsonConvert.SerializeObject(outputResult));

                SetResult(Result.Ok, i);
                Finish();
            }
        }
    }
}
