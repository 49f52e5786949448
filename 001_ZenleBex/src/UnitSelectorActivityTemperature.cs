/*
 * Shows a fixed list of temperature unit symbols as buttons and returns the tapped one to the
 * calling activity. It reuses the pressure selector's layout and view IDs, so both pages share one
 * template button and container. A tap sends the button text back under result and then finishes.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;

namespace ZenleBex
{
    [Activity(Label = "UnitSelectorActivityTemperature")]
    public class UnitSelectorActivityTemperature : Activity
    {

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The pressure layout is reused, so the view IDs below must match that layout.
            SetContentView(Resource.Layout.UnitSelectorPressure);

            var template = FindViewById<Button>(Resource.Id.templateBtnPressure);
            var viewGPContainer = FindViewById<LinearLayout>(Resource.Id.optionsViewPressure);
            // These three strings are returned as they are; a caller that taps °F receives exactly
            // "°F".
            string[] units = { "°C", "°F", "K"};

            //our ViewGroup Container that we want to fill with buttons bases on Services available.
            viewGPContainer.RemoveAllViews();
            foreach (var unit in units)
            {
                //create new insntance of button
                Button btn = new Button(this);

                btn.Text = unit;
                btn.Background = template.Background;
                btn.SetTextColor(template.TextColors);
                btn.LayoutParameters = template.LayoutParameters;

                viewGPContainer.AddView(btn);
                btn.Click += Btn_Click;
            }
        }

        private void Btn_Click(object sender, System.EventArgs e)
        {
            var btnSender = sender as Button;
            var id = btnSender.Tag;
            if (sender is Button btn)
            {
                // SetResult passes this Intent's result extra to the caller once Finish closes the
                // activity.
                Intent _result = new Intent(this, typeof(UnitSelectorActivityTemperature));
                _result.PutExtra("result", btn.Text);
                SetResult(Result.Ok, _result);
                Finish();
            }
        }        
    }
}
