/*
 * Lets the user pick an MCSXII input range and returns the choice to the activity that started
 * this one for a result. OnCreate builds one button per range from MCSXIIInputRepo and tags each
 * button with the range ID. Most IDs are returned at once. IDs 6 and 7 first open a thermocouple
 * or RTD sub-selector, and OnActivityResult forwards that sub-selector's answer along with the
 * chosen sensor type.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ZenleBex.Repos;
using System;
using System.Collections.Generic;

namespace ZenleBex
{
    [Activity(Label = "InputSelectorMCSXII")]
    public class InputSelectorMCSXII : Activity
    {
        List<Models.InputRange> inputs = new List<Models.InputRange>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.InputSelector);

            var template = FindViewById<Button>(Resource.Id.templateButton);
            var viewGPContainer = FindViewById<LinearLayout>(Resource.Id.optionsGridView);
            // The order of this list sets the order in which the buttons appear.
            inputs = MCSXIIInputRepo.GetInputRanges();

            //set generic GV parameters from Template Btn.
            GridLayout.LayoutParams gv_params = new GridLayout.LayoutParams();
            gv_params.Height = template.LayoutParameters.Height;
            gv_params.Width = template.LayoutParameters.Width;

            //our ViewGroup Container that we want to fill with buttons bases on Services available.
            viewGPContainer.RemoveAllViews();
            foreach (var input in inputs)
            {
                //create new insntance of button
                Button btn = new Button(this);
                // The ID kept in Tag is what Btn_Click checks and what is sent back as the result.
                btn.Tag = input.ID;
                btn.Text = input.Name;
                // Each button copies the template button's background, text colours and layout
                // parameters, so the generated buttons match the one in the layout.
                btn.Background = template.Background;
                btn.SetTextColor(template.TextColors);
                btn.LayoutParameters = template.LayoutParameters;

                viewGPContainer.AddView(btn);
                btn.Click += Btn_Click;
            }
        }

        private void Btn_Click(object sender, EventArgs e)
        {
            if (sender is Button btn)
            {
                var id = btn.Tag;

                // ID 6 opens the thermocouple sub-selector and ID 7 the RTD one. Request codes 555
                // and 556 let OnActivityResult tell their answers apart, and this activity stays
                // open until an answer arrives.
                if (Convert.ToInt32(id) == 6)
                {
                    StartActivityForResult(typeof(ZenleBex.Activities.MCSXIITCInputSelectorActivity), 555);
                }
                else if (Convert.ToInt32(id) == 7)
                {
                    StartActivityForResult(typeof(ZenleBex.Activities.MCSXIIRtdInputSelectorActivity), 556);
                }
                else
                {
                    // The Intent only carries extras back through SetResult; the class it names is
                    // not launched. For example, a range with ID 3 returns result "3".
                    Intent _result = new Intent(this, typeof(InputSelector));
                    _result.PutExtra("result", id.ToString());
                    SetResult(Result.Ok, _result);
                    Finish();
                }
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // A cancelled sub-selector fails the Result.Ok check, which leaves this activity open
            // so the user can pick again.
            if (requestCode == 555 && resultCode == Result.Ok)
            {
                // int.Parse throws when the tcr extra is missing or is not an integer. Its value
                // goes back as result in place of the tapped ID 6.
                var tcr = int.Parse(data.GetStringExtra("tcr"));

                Intent _result = new Intent(this, typeof(InputSelector));
                // The sub-selector's TC extra is passed on under the key ThermoCouple.
                _result.PutExtra("ThermoCouple", data.GetStringExtra("TC"));
                _result.PutExtra("result", tcr.ToString());
                SetResult(Result.Ok, _result);
                Finish();
            }

            if (requestCode == 556 && resultCode == Result.Ok)
            {
                // The RTD reply follows the same flow: rtdResult becomes result, and RTD is passed
                // on as ThermoResistance.
                var rtdResult = int.Parse(data.GetStringExtra("rtdResult"));
                Intent _result = new Intent(this, typeof(InputSelector));
                _result.PutExtra("ThermoResistance", data.GetStringExtra("RTD"));
                _result.PutExtra("result", rtdResult.ToString());
                SetResult(Result.Ok, _result);
                Finish();
            }
        }

        /// <summary>
        /// Exported to Java under the name KeyPress so it can be bound by name, for example from an
        /// android:onClick attribute. Unlike Btn_Click, it returns the tag directly and has no
        /// sub-selector branches.
        /// </summary>
        [Java.Interop.Export("KeyPress")]
        public void KeyPress(View sender)
        {
            if (sender is Button btn)
            {
                var id = btn.Tag;
                Intent _result = new Intent(this, typeof(InputSelector));
                _result.PutExtra("result", id.ToString());
                SetResult(Result.Ok, _result);
                Finish();
            }
        }
    }
}
