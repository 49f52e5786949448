/*
 * Works out one of four infrared measurement quantities from the values held in five text fields:
 * source temperature, pyrometer temperature, source emissivity or pyrometer emissivity. Four radio
 * buttons pick the unknown. Calculate then reads every field into a double, calls the matching
 * TemperatureCalculationService or EmissivityCalculationService method, writes the answer with two
 * decimals, and colours and tags that field "N" so it cannot be edited. Tapping any other field
 * opens NumKeyPadActivity with request code 666 and remembers the field in _resultTxt;
 * OnActivityResult writes the returned text there and recalculates. The back button hands the
 * source temperature text back to the caller as the "result" extra.
 */
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V7.App;
using Xamarin.Essentials;
using Android.Content.Res;
using OxyPlot.Xamarin.Android;
using ZenleBex;
using System.Timers;
using Velsarix.Infrared;
using Velsarix.Projects.Temperature.TC.Utils;
using Android.Icu.Text;
using Android.Icu.Util;
using System.Globalization;

namespace ZenleBex
{
    [Activity(Label = "InfraRed", Theme = "@style/Theme.AppCompat.Light.NoActionBar.FullScreen", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class InfraRed : Android.App.Activity
    {
        Spinner sp;

        /// <summary>
        /// Temperature results go through "service". Emissivity results go through
        /// "emissivityCalculationService", which holds the EmissivityCalculationService.
        /// </summary>
        TemperatureCalculationService service = new TemperatureCalculationService();
        EmissivityCalculationService emissivityCalculationService = new EmissivityCalculationService();
        TextView sourceTempTxt,  sourceEmissTxt, thermTempTxt, therEmissTxt, ambTempTxt;
        ImageView backBtn;
        /// <summary>
        /// Last values parsed from the five fields. A field that fails to parse keeps its earlier
        /// value here, which starts at 0.
        /// </summary>
        double srcTemp, srcEmiss, thermTemp, therEmiss, ambTemp;
        /// <summary>
        /// Mode buttons in the order of the switch in Calculate: cst computes source temperature,
        /// cpt pyrometer temperature, cse source emissivity and cpe pyrometer emissivity.
        /// </summary>
        RadioButton cst, cpt, cse, cpe;

        /// <summary>
        /// Resets every field to white and clears its tag, so only the field marked afterwards by
        /// Calculate stays locked. It also gives each Tag a non-null value, which ValueTxt_Click
        /// relies on when it calls Tag.ToString().
        /// </summary>
        private void SetAllWhite()
        {
            sourceTempTxt.SetBackgroundColor(Android.Graphics.Color.White);
            sourceEmissTxt.SetBackgroundColor(Android.Graphics.Color.White);
            thermTempTxt.SetBackgroundColor(Android.Graphics.Color.White);
            therEmissTxt.SetBackgroundColor(Android.Graphics.Color.White);
            ambTempTxt.SetBackgroundColor(Android.Graphics.Color.White);
            sourceTempTxt.Tag = "";
            sourceEmissTxt.Tag = "";
            thermTempTxt.Tag = "";
            therEmissTxt.Tag = "";
            ambTempTxt.Tag = "";
        }


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);

            SetContentView(Resource.Layout.activity_infrared);

            // Widgets are found and wired here, after SetContentView, because FindViewById needs
            // the inflated layout.
            CreateWidgets();
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            this.OverridePendingTransition(Resource.Animation.zoom_out_fade, Resource.Animation.right_to_left);
        }

        private void Calculate()
        {
            // Maps the checked button to a mode number in the order cst, cpt, cse, cpe. If none is
            // checked, the chain falls through to 3, pyrometer emissivity.
            int mode = cst.Checked ? 0 : cpt.Checked ? 1 : cse.Checked ? 2 : 3;

            // Inputs are refreshed before every calculation so the service sees what is shown now,
            // including a value just entered from the keypad.
            GetCurrentValues();

            switch (mode)
            {
                case 0:
                    // Each case first clears every highlight and tag, then marks only the field
                    // being computed, so the other four stay editable.
                    SetAllWhite();
                    sourceTempTxt.SetBackgroundColor(Resources.GetColor(Resource.Color.purple_700));
                    // Tag "N" marks the computed field. ValueTxt_Click checks it and will not
                    // open the keypad for that field.
                    sourceTempTxt.Tag = "N";
                    //Calculate Source Temperature
                    CalculateSourceTemperature();
                    break;
                case 1:
                    SetAllWhite();
                    //Calculate Pyrometer Temperature
                    CalculatePyrometerTemperature();
                    thermTempTxt.SetBackgroundColor(Resources.GetColor(Resource.Color.purple_700));
                    thermTempTxt.Tag = "N";
                    break;
                case 2:
                    SetAllWhite();
                    //Calculate Source Emissivity
                    CalculateSourceEmissivity();
                    sourceEmissTxt.SetBackgroundColor(Resources.GetColor(Resource.Color.purple_700));
                    sourceEmissTxt.Tag = "N";
                    break;
                case 3:
                    SetAllWhite();
                    //Calculate Thermmometer Emissivity
                    CalculatePyrometerEmissivity();
                    therEmissTxt.SetBackgroundColor(Resources.GetColor(Resource.Color.purple_700));
                    therEmissTxt.Tag = "N";
                    break;
                default:
                    break;
            }
        }




        /// <summary>
        /// Solves for the pyrometer emissivity from the pyrometer temperature, source temperature,
        /// ambient temperature and source emissivity. If the result is not a success, the field
        /// keeps whatever text it had.
        /// </summary>
        private void CalculatePyrometerEmissivity()
        {

            var res = emissivityCalculationService.CalculateThermometerEmissivity(new Value(thermTemp), new Value(srcTemp), new Value(ambTemp), new Value(srcEmiss));

            if (res.Success)
            {
                therEmissTxt.Text = res.Value.Amount.ToString("F2");
            }

        }

        /// <summary>
        /// Mirrors CalculatePyrometerEmissivity but takes the pyrometer emissivity as input and
        /// writes the source emissivity instead.
        /// </summary>
        private void CalculateSourceEmissivity()
        {
            var res = emissivityCalculationService.CalculateSourceEmissivity(new Value(thermTemp), new Value(srcTemp), new Value(ambTemp), new Value(therEmiss));

            if (res.Success)
            {
                sourceEmissTxt.Text = res.Value.Amount.ToString("F2");
            }
        }

        /// <summary>
        /// Gives the temperature the pyrometer should read from the source temperature, ambient
        /// temperature and both emissivities. A result of 123.456 shows as 123.46, with the
        /// culture's decimal separator.
        /// </summary>
        private void CalculatePyrometerTemperature()
        {
            var res = service.CalculateThermometerTemperature(new Value(srcTemp), new Value(ambTemp), new Value(srcEmiss), new Value(therEmiss));

            if (res.Success)
            {
                thermTempTxt.Text = res.Value.Amount.ToString("F2");
            }
        }

        /// <summary>
        /// Derives the source temperature from the pyrometer reading, the ambient temperature and
        /// both emissivities, the inverse of CalculatePyrometerTemperature.
        /// </summary>
        private void CalculateSourceTemperature()
        {
            var res = service.CalculateSourceTemperature(new Value(thermTemp), new Value(ambTemp), new Value(srcEmiss), new Value(therEmiss));

            if (res.Success)
            {
                sourceTempTxt.Text = res.Value.Amount.ToString("F2");
            }
        }

        private void GetCurrentValues()
        {
            try
            {
                srcTemp = Convert.ToDouble(sourceTempTxt.Text);
            }
            catch (Exception)
            {

            }
            try
            {
                srcEmiss = Convert.ToDouble(sourceEmissTxt.Text);
            }
            catch (Exception)
            {

            }
            try
            {
                thermTemp = Convert.ToDouble(thermTempTxt.Text);
            }
            catch (Exception)
            {

            }
            try
            {
                therEmiss = Convert.ToDouble(therEmissTxt.Text);
            }
            catch (Exception)
            {

            }
            try
            {
                ambTemp = Convert.ToDouble(ambTempTxt.Text);
            }
            catch (Exception)
            {

            }

        }

        private void CreateWidgets()
        {
            sourceTempTxt = FindViewById<TextView>(Resource.Id.sourceTempTxt);
            sourceEmissTxt = FindViewById<TextView>(Resource.Id.sourceEmissTxt);
            thermTempTxt = FindViewById<TextView>(Resource.Id.therTempTxt);
            therEmissTxt = FindViewById<TextView>(Resource.Id.therEmissTxt);
            ambTempTxt = FindViewById<TextView>(Resource.Id.ambTempTxt);

            // Layout default texts go through the same separator helper the keypad applies before
            // parsing, so GetCurrentValues can read them in the Calculate call at the end of this
            // method.
            sourceTempTxt.Text = NumericHelper.CheckStringForDecimalSeparator(sourceTempTxt.Text);
            sourceEmissTxt.Text = NumericHelper.CheckStringForDecimalSeparator(sourceEmissTxt.Text);
            thermTempTxt.Text = NumericHelper.CheckStringForDecimalSeparator(thermTempTxt.Text);
            therEmissTxt.Text = NumericHelper.CheckStringForDecimalSeparator(therEmissTxt.Text);
            ambTempTxt.Text = NumericHelper.CheckStringForDecimalSeparator(ambTempTxt.Text);

            // The array must hold at least four names; they label the buttons in the same order as
            // the modes in Calculate.
            string[] modeNames = Resources.GetStringArray(Resource.Array.infrared_array);

            cst = (RadioButton)FindViewById(Resource.Id.cst);
            cst.Text = modeNames[0];
            cpt = (RadioButton)FindViewById(Resource.Id.cpt);
            cpt.Text = modeNames[1];
            cse = (RadioButton)FindViewById(Resource.Id.cse);
            cse.Text = modeNames[2];
            cpe = (RadioButton)FindViewById(Resource.Id.cpe);
            cpe.Text = modeNames[3];

            // Clearing all four before checking cst leaves exactly one mode on, so the screen
            // starts by computing the source temperature.
            cpe.Checked = cpt.Checked = cse.Checked = cst.Checked = false;
            cst.Checked = true;

            // Listeners are attached only after the buttons exist and their checked state is set.
            RegisterEventListeners();


            backBtn = (ImageView)FindViewById(Resource.Id.backBtn);

            backBtn.Click += BackBtn_Click;

            // Running Calculate here fills the first result and sets every field's Tag before any
            // click can reach ValueTxt_Click.
            Calculate();

        }

        /// <summary>
        /// Keeps one mode checked by hand: all four are cleared, the clicked one is rechecked, and
        /// the new unknown is computed at once.
        /// </summary>
        private void ModeBtn_Click(object sender, System.EventArgs e)
        {
            cpe.Checked = cpt.Checked = cse.Checked = cst.Checked = false;
            (sender as RadioButton).Checked = true;
            Calculate();
        }

        private void SetFontFace()
        {
            var Ral = Android.Graphics.Typeface.CreateFromAsset(Application.Assets, "raleway.ttf");
        }

        /// <summary>
        /// Returns the source temperature text to the caller under the "result" key with Result.Ok,
        /// then closes; the other fields are not passed back.
        /// </summary>
        private void BackBtn_Click(object sender, EventArgs e)
        {
            var resultIntent = new Android.Content.Intent(this, typeof(InfraRed));

            resultIntent.PutExtra("result", sourceTempTxt.Text);
            SetResult(Android.App.Result.Ok, resultIntent);
            Finish();
        }

        private void RegisterEventListeners()
        {
            sourceTempTxt.Click += ValueTxt_Click;
            sourceEmissTxt.Click += ValueTxt_Click;
            thermTempTxt.Click += ValueTxt_Click;
            therEmissTxt.Click += ValueTxt_Click;
            ambTempTxt.Click += ValueTxt_Click;
            cst.Click += ModeBtn_Click;
            cse.Click += ModeBtn_Click;
            cpe.Click += ModeBtn_Click;
            cpt.Click += ModeBtn_Click;
        }

        private void Sp_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Calculate();
        }


        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Android.Content.Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // 666 matches the keypad request code. Any other result leaves
            // the fields untouched.
            if (requestCode == 666 && resultCode == Android.App.Result.Ok)
            {
                // Any exception while writing the text is swallowed, leaving the field as it was.
                try
                {
                    // Any '.' in the returned text becomes ',' when the current UI culture uses a
                    // comma as decimal separator, so "12.5" is stored as "12,5".
                    var sepa = System.Globalization.CultureInfo.CurrentUICulture.NumberFormat.NumberDecimalSeparator;


                    if (sepa == ",")
                    {
                        _resultTxt.Text = data.GetStringExtra("result").Replace(".", ",");
                    }
                    else
                    {
                        _resultTxt.Text = data.GetStringExtra("result");
                    }


                }
                catch (Exception)
                {

                }

                // Recalculates even when the write failed, so the computed field is refreshed from
                // whatever the inputs now hold.
                Calculate();
            }


        }

        /// <summary>
        /// The field the keypad is filling. ValueTxt_Click sets it on each tap and OnActivityResult
        /// reads it when the result arrives, so only one keypad request is tracked at a time.
        /// </summary>
        TextView _resultTxt = null;
        private void ValueTxt_Click(object sender, EventArgs e)
        {
            if (sender == null) return;

            if (!(sender is TextView)) return;

            _resultTxt = (sender as TextView);

            // The computed field carries Tag "N", so tapping it does nothing; only input fields
            // can be edited.
            if (_resultTxt.Tag.ToString() == "N")
            {
                return;
            }


            // Request code 666 is what OnActivityResult checks before accepting the returned
            // value.
            StartActivityForResult(typeof(NumKeyPadActivity), 666);
        }
    }
}
