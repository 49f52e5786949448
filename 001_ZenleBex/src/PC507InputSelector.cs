/*
 * Lets the user pick a PC507 input range and returns the choice to the activity that started this
 * one for a result. OnCreate builds one tagged button per range from PC507InputRepo, styled like
 * the template button. A tap returns the tag as the result extra and closes the activity.
 * OnActivityResult and KeyPress handle thermocouple, RTD and direct returns the same way as
 * InputSelectorMCSXII.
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
    [Activity(Label = "PC507InputSelector")]
    public class PC507InputSelector : Activity
    {
        List<Models.InputRange> inputs = new List<Models.InputRange>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.InputSelector);

            var template = FindViewById<Button>(Resource.Id.templateButton);
            var viewGPContainer = FindViewById<LinearLayout>(Resource.Id.optionsGridView);
            // The repository's order sets the button order.
            inputs = PC507InputRepo.GetInputRanges();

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
                // Tag keeps the range ID that Btn_Click returns.
                btn.Tag = input.ID;
                btn.Text = input.Name;
                btn.Background = template.Background;
                btn.SetTextColor(template.TextColors);
                btn.LayoutParameters = template.LayoutParameters;

                viewGPContainer.AddView(btn);
                btn.Click += Btn_Click;
            }
        }

        /// <summary>
        /// Every range ID is returned directly here, with no sub-selector step. For example, a
        /// button tagged 4 sends result "4" and finishes.
        /// </summary>
        private void Btn_Click(object sender, EventArgs e)
        {
            if (sender is Button btn)
            {
                var id = btn.Tag;

                    // The class named in the Intent is not launched; the Intent only carries the
                    // extras for SetResult.
                    Intent _result = new Intent(this, typeof(PC507InputSelector));
                    _result.PutExtra("result", id.ToString());
                    SetResult(Result.Ok, _result);
                    Finish();
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Only a Result.Ok reply is forwarded. Request 555 passes tcr on as result and TC as
            // ThermoCouple.
            if (requestCode == 555 && resultCode == Result.Ok)
            {
                var tcr = int.Parse(data.GetStringExtra("tcr"));

                Intent _result = new Intent(this, typeof(InputSelector));
                _result.PutExtra("ThermoCouple", data.GetStringExtra("TC"));
                _result.PutExtra("result", tcr.ToString());
                SetResult(Result.Ok, _result);
                Finish();
            }

            // Request 556 passes rtdResult on as result and RTD as ThermoResistance. int.Parse
            // throws if the numeric extra is missing.
            if(requestCode == 556 && resultCode == Result.Ok)
            {
                var rtdResult = int.Parse(data.GetStringExtra("rtdResult"));
                Intent _result = new Intent(this, typeof(InputSelector));
                _result.PutExtra("ThermoResistance", data.GetStringExtra("RTD"));
                _result.PutExtra("result", rtdResult.ToString());
                SetResult(Result.Ok, _result);
                Finish();
            }
        }

        /// <summary>
        /// Exported under the Java name KeyPress so the Java side can call it by name. It returns
        /// the button's tag the same way Btn_Click does.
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
