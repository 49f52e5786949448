/*
 * Shows the pressure unit symbols known to UnitLoader as buttons and returns the tapped symbol to
 * the calling activity. OnCreate gets the symbols from LoadPressure and builds one button per
 * symbol, styled like the layout's template button. Each tap sends the button text back under
 * result and finishes.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Velsarix.Calibrators.ConfigurationLoader;
using System;

namespace ZenleBex
{
    [Activity(Label = "UnitSelectorActivityPressure")]
    public class UnitSelectorActivityPressure : Activity
    {

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.UnitSelectorPressure);

            var template = FindViewById<Button>(Resource.Id.templateBtnPressure);
            var viewGPContainer = FindViewById<LinearLayout>(Resource.Id.optionsViewPressure);
            string[] units = LoadPressure();

            //our ViewGroup Container that we want to fill with buttons bases on Services available.
            viewGPContainer.RemoveAllViews();
            // An empty symbol array leaves the container with no buttons.
            foreach (var unit in units)
            {
                //create new insntance of button
                Button btn = new Button(this);

                // The visible text is also the value returned, so each symbol goes back exactly as
                // UnitLoader spells it.
                btn.Text = unit;
                btn.Background = template.Background;
                btn.SetTextColor(template.TextColors);
                btn.LayoutParameters = template.LayoutParameters;

                viewGPContainer.AddView(btn);
                btn.Click += Btn_Click;
            }
        }

        private string[] LoadPressure()
        {
            // The quantity is passed as the literal "Pressure", and UnitLoader does the lookup.
            return UnitLoader.GetAllSymbolsByQuantity("Pressure");
        }

        private void Btn_Click(object sender, System.EventArgs e)
        {
            var btnSender = sender as Button;
            var id = btnSender.Tag;
            if (sender is Button btn)
            {
                // The Intent only carries the result extra; the class it names is not started.
                Intent _result = new Intent(this, typeof(UnitSelectorActivityTemperature));
                _result.PutExtra("result", btn.Text);
                SetResult(Result.Ok, _result);
                Finish();
            }
        }        
    }
}
