/*
 * Converts a typed value between pressure units or between temperature units. Two radio buttons
 * reload both spinners, pressure from UnitLoader's symbols and temperature from a fixed °C, °F, K
 * list, and set isTemperatureConverter, which Convert uses to pick the matching ConverterHelper.
 * The value is entered through NumKeyPadActivity under request code 666. When it returns, and
 * whenever either spinner selection changes, Convert parses the text, passes the two selected
 * symbols to the helper and shows its answer, or a blank if anything throws.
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
using Velsarix.Calibrators.SignalConfiguration;
using Android.Icu.Text;
using Velsarix.Calibrators.ConfigurationLoader;

namespace ZenleBex
{
    [Activity(Label = "UnitConverter", Theme = "@style/Theme.AppCompat.Light.NoActionBar.FullScreen", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class UnitConverterActivity : AppCompatActivity

    {

        Spinner input;
        Spinner output;
        /// <summary>
        /// Each UnitConverter is wrapped by the ConverterHelper of the same quantity, and Convert
        /// calls the helpers.
        /// </summary>
        UnitConverter _pressureUnitConverter;
        UnitConverter _temperatureUnitConverter;
        TextView _editValue;
        TextView _result;
        /// <summary>
        /// Adapters behind the input and output spinners. They are replaced on each quantity
        /// switch, and Convert reads the selected symbols from whichever pair is current.
        /// </summary>
        ArrayAdapter adapterOut;
        ArrayAdapter adapter;
        ConverterHelper _converterPressure;
        ConverterHelper _converterTemperature;
        ImageView backBtn;
        RadioGroup conversorType;
        RadioButton tempRB, pressRB;
        /// <summary>
        /// False after LoadPressure and true after LoadTemperature; decides which helper Convert
        /// uses.
        /// </summary>
        bool isTemperatureConverter;

        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Android.Content.Intent data)
        {

            base.OnActivityResult(requestCode, resultCode, data);

            // 666 is the keypad request code.
            if (requestCode == 666 && resultCode == Android.App.Result.Ok)
            {

                try
                {
                    // The keypad text is normalised to the culture's separator before display so
                    // Convert's own parse can read it. Convert then shows the new result at once.
                    _editValue.Text = NumericHelper.CheckStringForDecimalSeparator(data.GetStringExtra("result"));

                    Convert();
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Rebuilds both spinners with the same pressure symbols, so input and output offer
        /// identical choices. It also assigns the output field, which OnCreate needs before it
        /// subscribes to output.ItemSelected.
        /// </summary>
        private void LoadPressure()
        {
            adapter = new ArrayAdapter(this, Resource.Layout.convert_spinner, UnitLoader.GetAllSymbolsByQuantity("Pressure"));
            adapter.SetDropDownViewResource(Resource.Layout.spinner_drop);

            input.Adapter = adapter;

            output = FindViewById<Spinner>(Resource.Id.output);
            adapterOut = new ArrayAdapter(this, Resource.Layout.convert_spinner, UnitLoader.GetAllSymbolsByQuantity("Pressure"));
            adapterOut.SetDropDownViewResource(Resource.Layout.spinner_drop);
            output.Adapter = adapterOut;
            isTemperatureConverter = false;
        }

        private void LoadTemperature()
        {
            // Fixed temperature list. These strings are what Convert passes to the temperature
            // helper as unit names.
            var temperatureSymbols = new string[] { "°C", "°F", "K" };


            adapter = new ArrayAdapter<string>(this, Resource.Layout.convert_spinner, temperatureSymbols);
            adapter.SetDropDownViewResource(Resource.Layout.spinner_drop);

            input.Adapter = adapter;

            output = FindViewById<Spinner>(Resource.Id.output);
            adapterOut = new ArrayAdapter<string>(this, Resource.Layout.convert_spinner, temperatureSymbols);
            adapterOut.SetDropDownViewResource(Resource.Layout.spinner_drop);
            output.Adapter = adapterOut;
            isTemperatureConverter = true;
        }


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Xamarin.Essentials
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_unitConverter);
            input = FindViewById<Spinner>(Resource.Id.input);

            _pressureUnitConverter = new UnitConverter("Pressure");

            _temperatureUnitConverter = new UnitConverter("Temperature");

            // Both helpers are built once, before the first spinner load, from the quantity's
            // symbols and its converter.
            _converterPressure = new ConverterHelper(UnitLoader.GetAllSymbolsByQuantity("Pressure"), _pressureUnitConverter);
            _converterTemperature = new ConverterHelper(UnitLoader.GetAllSymbolsByQuantity("Temperature"), _temperatureUnitConverter);

            // Pressure is the starting mode. This call must come before the ItemSelected wiring
            // below because it sets output.
            LoadPressure();
            
            _editValue = FindViewById<TextView>(Resource.Id.editValue);

            _editValue.Click += _editValue_Click;

            _result = FindViewById<TextView>(Resource.Id.result);

            // A unit change in either spinner reruns the conversion with the value already shown.
            input.ItemSelected += UnitSpinner_ItemSelected;
            output.ItemSelected += UnitSpinner_ItemSelected;

            var im = FindViewById<ImageView>(Resource.Id.imageView);

            im.Click += Im_Click;

            backBtn = (ImageView)FindViewById(Resource.Id.backBtn);

            backBtn.Click += BackBtn_Click;

            SetFontFace();

            pressRB = FindViewById<RadioButton>(Resource.Id.pressRB);
            tempRB = FindViewById<RadioButton>(Resource.Id.tempRB);

            // Switching quantity only reloads the spinner lists; the text in _editValue is kept.
            pressRB.Click += PressRB_Click;
            tempRB.Click += TempRB_Click;
        }

        private void TempRB_Click(object sender, EventArgs e)
        {
            LoadTemperature();
        }

        private void PressRB_Click(object sender, EventArgs e)
        {
            LoadPressure();
        }

        private void ConversorType_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Goes through OnBackPressed so the back button and the system back key leave the same
        /// way.
        /// </summary>
        private void BackBtn_Click(object sender, EventArgs e)
        {
            OnBackPressed();
            this.OverridePendingTransition(Resource.Animation.zoom_out_fade, Resource.Animation.right_to_left);
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            this.OverridePendingTransition(Resource.Animation.zoom_out_fade, Resource.Animation.right_to_left);
        }

        /// <summary>
        /// Nothing here locks the field, so every tap opens the keypad.
        /// </summary>
        private void _editValue_Click(object sender, EventArgs e)
        {
            StartActivityForResult(typeof(NumKeyPadActivity), 666);
        }

        private void SetFontFace()
        {
            var Ral = Android.Graphics.Typeface.CreateFromAsset(Application.Assets, "raleway.ttf");

            var v = (_editValue.Parent.Parent as ViewGroup);

          

        }

        private void Im_Click(object sender, EventArgs e)
        {
            // Opens an external web page in the device browser when the image is tapped.
            Xamarin.Essentials.Browser.OpenAsync(new System.Uri("https://www.instrument-maker.example/en/products/calibrators/pressure"));
        }

        private void UnitSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Convert();
        }


        /// <summary>
        /// Both branches read the text, normalise and parse it, then pass the selected input and
        /// output symbols to the matching helper. For example, with "100" entered and two pressure
        /// symbols chosen, the pressure helper's returned string becomes _result.Text.
        /// </summary>
        private void Convert()
        {

            // The inner catch passes parse and conversion errors on to the outer catch, which
            // blanks the result so the previous one is not left shown.
            try
            {
                var value = _editValue.Text;

                try
                {

                    if (!isTemperatureConverter)
                    {
                        value = _editValue.Text;
                        var pressure = System.Convert.ToDouble(NumericHelper.CheckStringForDecimalSeparator(value));

                        _result.Text = _converterPressure.Calculate(pressure, adapter.GetItem(input.SelectedItemPosition).ToString(), adapterOut.GetItem(output.SelectedItemPosition).ToString());
                    }
                    else
                    {
                        
                        value = _editValue.Text;
                        var temperature = System.Convert.ToDouble(NumericHelper.CheckStringForDecimalSeparator(value));

                        _result.Text = _converterTemperature.Calculate(temperature, adapter.GetItem(input.SelectedItemPosition).ToString(), adapterOut.GetItem(output.SelectedItemPosition).ToString());
                    }

                }
                catch
                {
                    throw;
                }
            }
            catch (Exception)
            {
                // A single space replaces the old result, so a failed parse or lookup shows
                // nothing rather than a stale value.
                _result.Text = " ";
            }
        }
    }
}
