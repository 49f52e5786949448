/*
 * Lets the user pick a dry-block input range from the list returned by DryBlockInputRepo, then
 * hands the chosen range ID back to the calling activity. OnCreate clears the layout's placeholder
 * children and adds one button per range, copying the template button's background, text colour
 * and layout parameters, and tagging each button with its range ID. Clicking a button finishes at
 * once with the ID in the "result" extra. For IDs 2 and 3 it instead opens a thermocouple or RTD
 * sub-selector and waits. OnActivityResult then forwards the sub-selector's answer and sub-type
 * string and finishes.
 */
using Android.App;
using Android.OS;
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Widget;
using Android.Views;
using Android.Graphics;

using ZenleBex.Repos;
using ZenleBex.Models;
using ZenleBex.Activities;

namespace ZenleBex
{
    [Activity(Label = "DryBlockInputSelector")]
    public class DryBlockInputSelectorActivity : Activity
    {

        /// <summary>
        /// Replaced in OnCreate by the repository's list; its order sets the order of the buttons.
        /// </summary>
        private List<InputRange> inputs = new List<InputRange>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_input_selector);

            // Looked up before RemoveAllViews clears the layout, since FindViewById would not find
            // it afterwards; the detached button is kept only as a style template.
            Button defaultBtn = (Button)this.FindViewById(Resource.Id.inputSelectorBtn);
            LinearLayout parentLy = (LinearLayout)this.FindViewById(Resource.Id.selectorLayout);

            inputs = DryBlockInputRepo.GetInputRanges();

            GridLayout.LayoutParams layoutParams = new GridLayout.LayoutParams();
            layoutParams.Height = defaultBtn.LayoutParameters.Height;
            layoutParams.Width = defaultBtn.LayoutParameters.Width;

            parentLy.RemoveAllViews();

            foreach (InputRange inputR in inputs)
            {
                Button btn = new Button(this);
                // The tag holds the range ID boxed as an object; Btn_Click reads it with
                // Convert.ToInt32 and the result extra uses its ToString text.
                btn.Tag = inputR.ID;
                btn.Text = inputR.Name;
                btn.Background = defaultBtn.Background;
                btn.SetTextColor(defaultBtn.TextColors);

                // Every generated button shares the template's LayoutParameters instance.
                btn.LayoutParameters = defaultBtn.LayoutParameters;

                parentLy.AddView(btn);

                btn.Click += Btn_Click;
            }

        }


        private void Btn_Click(object sender, EventArgs e)
        {
            if (!(sender is Button))
                return;

            Button btn = (sender as Button);
            var id = btn.Tag;

            // Request codes 555 and 556 are matched in OnActivityResult to tell which sub-selector
            // answered.
            if (Convert.ToInt32(id) == 2)
            {                
                StartActivityForResult(typeof(DryBlockTCInputSelectorActivity), 555);

            }
            else if (Convert.ToInt32(id) == 3)
            {
                StartActivityForResult(typeof(DryBlockRtdInputSelectorActivity), 556);
            }
            else
            {
                // The intent only carries extras back to the caller; its target class is not
                // started.
                var result = new Intent(this, typeof(DryBlockInputSelectorActivity));
                result.PutExtra("result", id.ToString());

                SetResult(Result.Ok, result);

                Finish();
            }


        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // A cancelled sub-selector fails this test, so nothing is returned and this selector
            // stays open. Parsing and re-stringing normalises the value, so "07" is sent as "7"; a
            // missing or non-numeric "tcr" makes int.Parse throw.
            if (requestCode == 555 && resultCode == Result.Ok)
            {
                int result =  int.Parse(data.GetStringExtra("tcr"));

                var resData = new Intent(this, typeof(DryBlockInputSelectorActivity));                
                resData.PutExtra("ThermoCouple", data.GetStringExtra("TC"));
                resData.PutExtra("result", result.ToString());

                SetResult(Result.Ok, resData);

                Finish();

            }


            // Same forwarding as the thermocouple case, but the RTD answer is stored under
            // "ThermoResistance".
            if (requestCode == 556 && resultCode == Result.Ok)
            {
                int result = int.Parse(data.GetStringExtra("rtdResult"));

                var resData = new Intent(this, typeof(DryBlockInputSelectorActivity));
                resData.PutExtra("ThermoResistance", data.GetStringExtra("RTD"));
                resData.PutExtra("result", result.ToString());

                SetResult(Result.Ok, resData);

                Finish();

            }

        }


        /// <summary>
        /// Export exposes the method to Java under the name KeyPress, so an android:onClick
        /// attribute in the layout can call it. Such buttons skip the sub-selectors and return
        /// their tag directly.
        /// </summary>
        [Java.Interop.Export("KeyPress")]
        public void KeyPress(View sender)
        {

            if (!(sender is Button))
                return;

            Button btn = sender as Button;
            var id = btn.Tag;

            var result = new Intent(this, typeof(DryBlockInputSelectorActivity));
            result.PutExtra("result", id.ToString());

            SetResult(Result.Ok, result);

            Finish();
        }
    }
}
