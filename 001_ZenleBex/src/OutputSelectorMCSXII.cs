/*
 * Lets the user pick an MCSXII output range from MCSXIIOutputRepo and returns the chosen ID to the
 * caller. It reuses the input selector layout and builds one button per range, styled from the
 * template button and tagged with the range ID. IDs 6 and 7 open a thermocouple or RTD output
 * sub-selector under request codes 888 or 889. Every other ID finishes at once with the ID in the
 * "result" extra. OnActivityResult forwards the sub-selector's numeric answer, with its type
 * string under "ThermoCouple" or "ThermoResistance", and then finishes.
 */
using Android.App;
using Android.OS;
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Widget;
using Android.Support.V7.App;
using Android.Views;
using Android.Runtime;

using ZenleBex.Repos;
using ZenleBex.Models;
using ZenleBex.Activities;

namespace ZenleBex
{
    [Activity(Label = "OutputSelectorMCSXII")]
    public class OutputSelectorMCSXII : Activity
    {

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_input_selector);

            // Read before RemoveAllViews so the template's background, text colours and layout
            // parameters can be copied onto each generated button.
            Button defaultBtn = (Button)this.FindViewById(Resource.Id.inputSelectorBtn);
            LinearLayout parentLy = (LinearLayout)this.FindViewById(Resource.Id.selectorLayout);

            List<OutputRange> outputs = MCSXIIOutputRepo.GetOutputRanges();


            parentLy.RemoveAllViews();

            foreach (OutputRange outputR in outputs)
            {
                Button btn = new Button(this);
                // Btn_Click relies on this tag to choose its branch.
                btn.Tag = outputR.ID;
                btn.Text = outputR.Name;
                btn.Background = defaultBtn.Background;
                btn.SetTextColor(defaultBtn.TextColors);

                btn.LayoutParameters = defaultBtn.LayoutParameters;

                parentLy.AddView(btn);

                btn.Click += Btn_Click;
            }

        }

        private void Btn_Click(object sender, EventArgs e)
        {
            Button btn = (sender as Button);
            var id = btn.Tag;

            if (sender is Button)
            {
                // A range with ID 6 opens the thermocouple selector under code 888, and ID 7 opens
                // the RTD selector under code 889. Any other ID, for example 3, is returned
                // directly as "3".
                if (Convert.ToInt32(id) == 6)
                {
                    StartActivityForResult(typeof(MCSXIITCOutputSelectorActivity), 888);
                }
                else if (Convert.ToInt32(id) == 7)
                {
                    StartActivityForResult(typeof(MCSXIIRtdOutputSelectorActivity), 889);
                }
                else
                {
                    var result = new Intent(this, typeof(OutputSelectorMCSXII));
                    result.PutExtra("result", id.ToString());

                    SetResult(Result.Ok, result);

                    Finish();
                }
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // A result that is not Ok leaves this selector open. The "tcr" text is parsed and
            // re-stringed, so it must be an integer or int.Parse throws.
            if (requestCode == 888 && resultCode == Result.Ok)
            {
                int result = int.Parse(data.GetStringExtra("tcr"));

                var resData = new Intent(this, typeof(OutputSelectorMCSXII));

                resData.PutExtra("ThermoCouple", data.GetStringExtra("TC"));
                resData.PutExtra("result", result.ToString());

                SetResult(Result.Ok, resData);

                Finish();

            }


            // The RTD answer comes from "rtdResult" and its type string is sent on as
            // "ThermoResistance".
            if (requestCode == 889 && resultCode == Result.Ok)
            {
                int result = int.Parse(data.GetStringExtra("rtdResult"));

                var resData = new Intent(this, typeof(OutputSelectorMCSXII));
                resData.PutExtra("ThermoResistance", data.GetStringExtra("RTD"));
                resData.PutExtra("result", result.ToString());

                SetResult(Result.Ok, resData);

                Finish();

            }

        }

        /// <summary>
        /// Exported for layout onClick attributes; it returns the button's tag directly, without
        /// the sub-selector branches of Btn_Click.
        /// </summary>
        [Java.Interop.Export("KeyPress")]
        public void KeyPress(View sender)
        {

            if (!(sender is Button))
                return;

            Button btn = sender as Button;
            var id = btn.Tag;

            var result = new Intent(this, typeof(InputSelector));
            result.PutExtra("result", id.ToString());

            SetResult(Result.Ok, result);

            Finish();
        }
    }
}
