/*
 * Connects to a dry block over Bluetooth, then polls its input and probe readings, shows and plots
 * them, and lets the user set the output set point, pick input and output ranges, the display unit
 * and the emissivity inputs. Each of those choices goes through a child activity whose result
 * comes back in OnActivityResult. OnCreate stops early and shows the menu layout if the connection
 * or the first input selection fails. Otherwise it binds the views, builds the plot, selects the
 * first ranges and starts a background thread that reads the device every second and posts the
 * values to the UI thread. Values are held in unitBase and converted to unitDesired for display,
 * and back again for the set point. The plotted points can be saved to CSV or mailed.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Xamarin.Android;
using Velsarix.Calibrators.Comm;
using Velsarix.Calibrators.SignalConfiguration;
using Velsarix.Infrared;
using Velsarix.Projects.Temperature.TC.Utils;
using Av = Android.Views;
using AW = Android.Widget;
using Java.Lang;
using System.IO;
using System.Text;
using StringBuilder = System.Text.StringBuilder;

namespace ZenleBex.Activities
{
    [Activity(Label = "NIRActivity", Theme = "@style/Theme.AppCompat.Light.NoActionBar.FullScreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class NIRActivity : Activity
    {
        /// <summary>
        /// The polling thread holds this lock while it reads and converts device values.
        /// </summary>
        private object readLocker = new object(); 
        ImageView backBtn;
        /// <summary>
        /// Dry block input ranges only; inputRanges also gets the RTD and thermocouple ranges.
        /// </summary>
        List<Models.InputRange> popInputRanges = new List<Models.InputRange>();
        List<Models.InputRange> inputRanges = new List<Models.InputRange>();
        List<Models.OutputRange> outputRanges = new List<Models.OutputRange>();
        /// <summary>
        /// unitBase is the unit of device values and range limits; unitDesired is the display unit
        /// returned by the unit selector (request 1000).
        /// </summary>
        string unitBase = "°C";
        string unitDesired = "°C";

        /// <summary>
        /// These three feed Calculate; the keypad results for requests 4000, 3000 and 2000 replace
        /// them.
        /// </summary>
        double ambientTemp = 23.0;
        double emissPyr = 0.95;
        double emissTher = 0.98;

        /// <summary>
        /// UpdateOutputValue disables this timer on a failed read when it is set.
        /// </summary>
        System.Timers.Timer _updateInputTimer;
        AW.TextView _inputTxt;
        AW.TextView _outputTxt;
        AW.TextView inputType;
        AW.TextView outputType;
        AW.TextView inputUnit;
        AW.TextView outputUnit;

        PlotView plotViewModel;
        LinearAxis xAxis;
        LinearAxis yAxis;
        LineSeries inputSeries;
        LineSeries probeSeries;
        PlotModel plotModel;

        /// <summary>
        /// Started by StartUpdater; OnDestroy waits up to one second for it to end.
        /// </summary>
        System.Threading.Thread updateThread;
        BluetoothCommDriverDryBlock bt;
        TemperatureCalculationService service = new TemperatureCalculationService();
        AW.TextView outputDescTxt;
        AW.TextView saveCsvBtn;
        AW.TextView specialOuputFunctionsBtn;
        AW.TextView dryBlockEmissTxt;
        AW.TextView pyrometerEmissTxt;
        AW.TextView tempAmbTxt;
        Models.InputRange currentInputRange;
        Models.OutputRange currentOutputRange;
        UnitConverter converter;
        /// <summary>
        /// Kept in a field so the mail button handler can dismiss the dialog that holds it.
        /// </summary>
        AlertDialog dialog;

        /// <summary>
        /// Last set point in unitBase, converted to unitDesired when the unit changes.
        /// </summary>
        private float setPoint = 0;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // A new driver is made for each activity instance; OnDestroy releases it.
            bt = new BluetoothCommDriverDryBlock();
            Configuration config = Configuration.GetConfiguration();

            // On failure only the back button of the menu layout is wired, and no polling starts.
            if (bt.GetBluetoothConn(config.DryBlockBluetoothName))
            {
                Toast.MakeText(this, "BT Found", ToastLength.Long).Show();
            }
            else
            {
                Toast.MakeText(this, Resource.String.noBluetooth, ToastLength.Long).Show();
                SetContentView(Resource.Layout.Menu);


                backBtn = (ImageView)FindViewById(Resource.Id.back_btn);
                backBtn.Click += BackBtn_Click;
                return;
            }



            SetContentView(Resource.Layout.AndromedaLayout);
            backBtn = (ImageView)FindViewById(Resource.Id.back_btn);
            backBtn.Click += BackBtn_Click;
            _inputTxt = (TextView)FindViewById(Resource.Id.input_txt);
            _outputTxt = (TextView)FindViewById(Resource.Id.output_txt);
            _outputTxt.Click += _outputTxt_Click;

            plotViewModel = FindViewById<PlotView>(Resource.Id.plotview);
            // CreatePlotModel also fills plotModel, inputSeries and probeSeries, which the polling
            // loop and the CSV writers use, so it must run before StartUpdater.
            plotViewModel.Model = CreatePlotModel();

            // Needs _inputTxt and _outputTxt found first.
            SetFontFace();
            inputUnit = FindViewById<TextView>(Resource.Id.input_unit);
            outputUnit = FindViewById<TextView>(Resource.Id.output_unit);
            inputType = FindViewById<TextView>(Resource.Id.input_type);

            inputType.Text = GetString(Resource.String.temperature);
            dryBlockEmissTxt = FindViewById<TextView>(Resource.Id.dryBlockEmissTxt);
            pyrometerEmissTxt = FindViewById<TextView>(Resource.Id.pyrometerEmissTxt);
            tempAmbTxt = FindViewById<TextView>(Resource.Id.tempAmbTxt);
            outputDescTxt = FindViewById<TextView>(Resource.Id.output_desc);

            dryBlockEmissTxt.Click += DryBlockEmissTxt_Click;
            pyrometerEmissTxt.Click += PyrometerEmissTxt_Click;
            tempAmbTxt.Click += TempAmbTxt_Click;

            outputType = FindViewById<TextView>(Resource.Id.output_type);
            saveCsvBtn = FindViewById<TextView>(Resource.Id.saveCsvBtn);

            saveCsvBtn.Click += SaveCsvBtn_Click;
            specialOuputFunctionsBtn = FindViewById<TextView>(Resource.Id.specialOuputFunctions);
            specialOuputFunctionsBtn.Click += SpecialOuputFunctionsBtn_Click;
            // On a Bluetooth error this leaves currentOutputRange null, and the next check ends
            // setup.
            CreateInputRanges();
            if (currentOutputRange == null)
                return;
            UpdateOutputValue();

            // The converter must exist before polling starts and before any result that converts
            // units.
            converter = new UnitConverter("Temperature");
            // Runs after CreateInputRanges, so the emissivity text replaces the range name it
            // wrote to dryBlockEmissTxt.
            UpdateEmissivityCalculatorLabel();
            outputUnit.Click += OutputUnit_Click;
            SetUpdateTimer();
        }

        /// <summary>
        /// The keypad result with code 4000 becomes ambientTemp.
        /// </summary>
        private void TempAmbTxt_Click(object sender, EventArgs e)
        {
            Intent numKeyPadActivity = new Intent(this, typeof(NumKeyPadActivity));
            StartActivityForResult(numKeyPadActivity, 4000);
        }
        /// <summary>
        /// Each value is formatted with two decimals and a dot, so emissPyr 0.95 shows as "ɛ Pyr =
        /// 0.95" and ambientTemp 23 as "23.00°C".
        /// </summary>
        private void UpdateEmissivityCalculatorLabel()
        {
            dryBlockEmissTxt.Text = "ɛ Ther = " + NumericHelper.ForceDecimalAsDot(emissTher.ToString("F2"));
            pyrometerEmissTxt.Text = "ɛ Pyr = " + NumericHelper.ForceDecimalAsDot(emissPyr.ToString("F2"));
            tempAmbTxt.Text = NumericHelper.ForceDecimalAsDot(ambientTemp.ToString("F2")) + unitDesired;
        }

        /// <summary>
        /// Keypad result 3000 sets emissPyr.
        /// </summary>
        private void PyrometerEmissTxt_Click(object sender, EventArgs e)
        {
            Intent numKeyPadActivity = new Intent(this, typeof(NumKeyPadActivity));
            StartActivityForResult(numKeyPadActivity, 3000);
        }

        /// <summary>
        /// Keypad result 2000 sets emissTher.
        /// </summary>
        private void DryBlockEmissTxt_Click(object sender, EventArgs e)
        {
            Intent numKeyPadActivity = new Intent(this, typeof(NumKeyPadActivity));
            StartActivityForResult(numKeyPadActivity, 2000);
        }

        /// <summary>
        /// Result 1000 carries the new display unit.
        /// </summary>
        private void OutputUnit_Click(object sender, EventArgs e)
        {
            Intent outputActivity = new Intent(this, typeof(UnitSelectorActivityTemperature));
            StartActivityForResult(outputActivity, 1000);
        }

        /// <summary>
        /// Result 999 is applied as a new set point through ChangeSetpoint.
        /// </summary>
        private void SpecialOuputFunctionsBtn_Click(object sender, EventArgs e)
        {
            Intent infraRedActivity = new Intent(this, typeof(InfraRed));
            StartActivityForResult(infraRedActivity, 999);
        }

        /// <summary>
        /// Asks for a file name. Save writes a CSV with input and probe columns, the mail button
        /// writes an input-only CSV and opens a mail chooser, and Cancel only shows a toast. The
        /// dialog cannot be cancelled, so only these buttons close it.
        /// </summary>
        private void SaveCsvBtn_Click(object sender, EventArgs e)
        {

            LayoutInflater layoutInflater = LayoutInflater.From(this);
            View view = layoutInflater.Inflate(Resource.Layout.SaveLayout, null);
            AlertDialog.Builder alertbuilder = new AlertDialog.Builder(this);
            alertbuilder.SetView(view);
            EditText userdata = view.FindViewById<EditText>(Resource.Id.editText);
            ImageButton mailBtn = view.FindViewById<ImageButton>(Resource.Id.sendMailbtn);

            // The handler runs after the dialog is created, so the dialog field read here is set
            // by then.
            mailBtn.Click += (s, v) => {

                dialog.Dismiss();
                try
                {
                    SaveToCSVAndSendMail(userdata.Text);
                }
                catch (System.Exception)
                {
                    // The storage permission asked for on the first save may not be granted yet.
                    Toast.MakeText(this, GetString(Resource.String.fileSaveCancelled), ToastLength.Long).Show();
                }
                alertbuilder.Dispose();
            };

            alertbuilder.SetCancelable(false)
                .SetPositiveButton(GetString(Resource.String.save), (b, c) => {

                    try
                    {
                        SaveToCSV(userdata.Text);
                        Toast.MakeText(this, GetString(Resource.String.savedAs) + userdata.Text, ToastLength.Long).Show();
                    }
                    catch (System.Exception)
                    {
                        Toast.MakeText(this, GetString(Resource.String.fileSaveCancelled), ToastLength.Long).Show();
                    }

                })
                .SetNegativeButton(GetString(Resource.String.cancel2), (t, v) => {


                    alertbuilder.Dispose();
                    Toast.MakeText(this, GetString(Resource.String.canceledLogSave), ToastLength.Long).Show();

                });

            dialog = alertbuilder.Create();
            dialog.Show();

        }

        /// <summary>
        /// Writes one "date;input" row per input point, with no header. The value uses the range's
        /// decimal places, so Y 23.456 with 2 places gives "23.46". The file goes to
        /// andromeda/logger under external storage as &lt;name&gt;.csv and replaces any file of
        /// that name.
        /// </summary>
        void SaveToCSVAndSendMail(string fileName)
        {
            // The permission request does not block, so the write below can run before the user
            // answers.
            ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.WriteExternalStorage }, 444);
            StringBuilder csv = new StringBuilder();

            foreach (var data in inputSeries.Points)
            {
                csv.Append(DateTimeAxis.ToDateTime(data.X).ToString());
                csv.Append(";");
                csv.Append(data.Y.ToString("F" + currentInputRange.DecimalPlaces.ToString()));
                csv.AppendLine();
            }


            string sdCardPath = Android.OS.Environment.ExternalStorageDirectory.Path;
            string filePath = System.IO.Path.Combine(sdCardPath, "andromeda/logger");

            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath);
            }


            using (var csvWriter = new StreamWriter(System.IO.Path.Combine(filePath, fileName + ".csv")))
            {
                csvWriter.Write(csv.ToString());
            }


            StrictMode.VmPolicy.Builder builder = new StrictMode.VmPolicy.Builder();
            StrictMode.SetVmPolicy(builder.Build());

            Android.Net.Uri uri = Android.Net.Uri.FromFile(new Java.IO.File(System.IO.Path.Combine(filePath, fileName + ".csv")));

            Intent emailIntent = new Intent(Intent.ActionSend);
            emailIntent.PutExtra(Intent.ExtraSubject, "Andromeda data logger file");
            emailIntent.PutExtra(Intent.ExtraText, "See attached file");
            emailIntent.PutExtra(Intent.ExtraStream, uri);
            // This MIME type makes the chooser offer apps that handle mail messages.
            emailIntent.SetType("message/rfc822");
            this.StartActivity(Intent.CreateChooser(emailIntent, GetString(Resource.String.sendEMail)));
        }

        /// <summary>
        /// Writes a "DATE;INPUT;PROBE" header, then one row per input point, for example
        /// "date;23.46;22.10". Probe values always have two decimals.
        /// </summary>
        void SaveToCSV(string fileName)
        {


            ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.WriteExternalStorage }, 444);

            StringBuilder csv = new StringBuilder();
            csv.Append("DATE;INPUT;PROBE");
            csv.AppendLine();
            int count = 0;

            foreach (var data in inputSeries.Points)
            {
                csv.Append(DateTimeAxis.ToDateTime(data.X).ToString());
                csv.Append(";");
                csv.Append(data.Y.ToString("F" + currentInputRange.DecimalPlaces.ToString()));
                csv.Append(";");
                // count walks probeSeries in step with inputSeries; the polling loop adds to both
                // series in the same UI callback, so they have the same length.
                csv.Append(probeSeries.Points[count++].Y.ToString("F2"));
                csv.AppendLine();
            }


            string sdCardPath = Android.OS.Environment.ExternalStorageDirectory.Path;
            string filePath = System.IO.Path.Combine(sdCardPath, "andromeda/logger");

            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath);
            }


            using (var csvWriter = new StreamWriter(System.IO.Path.Combine(filePath, fileName + ".csv")))
            {
                csvWriter.Write(csv.ToString());
            }



        }


        /// <summary>
        /// Loads the dry block, RTD and thermocouple input ranges, selects the first one and sends
        /// its code to the device, then selects the first output range.
        /// </summary>
        void CreateInputRanges()
        {
            popInputRanges = Repos.DryBlockInputRepo.GetInputRanges();
            inputRanges = Repos.DryBlockInputRepo.GetInputRanges();
            inputRanges.AddRange(Repos.DryBlockRTDInputRepo.GetRtdInputRanges());
            inputRanges.AddRange(Repos.MCSXIITcInputRepo.GetTCInputRanges());

            this.currentInputRange = inputRanges[0];

            try
            {
                // Any driver exception shows the menu layout and calls OnDestroy directly to stop
                // reading and release the driver. It then returns before currentOutputRange is
                // set.
                bt.ChangeInputType(currentInputRange.Code);
            }
            catch (System.Exception)
            {
                Toast.MakeText(this, Resource.String.noBluetooth, ToastLength.Long).Show();
                SetContentView(Resource.Layout.Menu);
                backBtn = (ImageView)FindViewById(Resource.Id.back_btn);
                backBtn.Click += BackBtn_Click;

                OnDestroy();

                return;
            }

            outputRanges = Repos.DryBlockOutputRepo.GetOutputRanges();
            this.currentOutputRange = outputRanges[0];
            dryBlockEmissTxt.Text = currentInputRange.Name;
        }

        /// <summary>
        /// Keypad result 666 is range-checked and then applied as the set point.
        /// </summary>
        private void _outputTxt_Click(object sender, EventArgs e)
        {
            Intent numKeyPadActivity = new Intent(this, typeof(NumKeyPadActivity));
            StartActivityForResult(numKeyPadActivity, 666);
        }
        /// <summary>
        /// Starts only the polling thread; no timer is created here.
        /// </summary>
        void SetUpdateTimer()
        {
            StartUpdater();
        }


        private void _editValue_Click(object sender, EventArgs e)
        {
            Intent numKeyPadActivity = new Intent(this, typeof(NumKeyPadActivity));
            StartActivityForResult(numKeyPadActivity, 666);
        }

        /// <summary>
        /// The selected id comes back as request 667.
        /// </summary>
        private void InputType_Click(object sender, EventArgs e)
        {
            Intent inputSelectorActivity = new Intent(this, typeof(DryBlockInputSelectorActivity));
            StartActivityForResult(inputSelectorActivity, 667);
        }

        /// <summary>
        /// The selected id comes back as request 665.
        /// </summary>
        private void OutputType_Click(object sender, EventArgs e)
        {
            Intent outputSelectorActivity = new Intent(this, typeof(OutputSelectorMCSXII));
            StartActivityForResult(outputSelectorActivity, 665);
        }

        /// <summary>
        /// Acts only on Result.Ok and picks a branch by request code. Numeric strings are parsed
        /// with Convert in the current culture.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == 4000 && resultCode == Result.Ok)
            {
                ambientTemp = Convert.ToDouble(data.GetStringExtra("result"));
                UpdateEmissivityCalculatorLabel();
                return;
            }
            if (requestCode == 2000 && resultCode == Result.Ok)
            {
                emissTher = Convert.ToDouble(data.GetStringExtra("result"));
                UpdateEmissivityCalculatorLabel();
                return;


            }
            else if (requestCode == 3000 && resultCode == Result.Ok)
            {
                emissPyr = Convert.ToDouble(data.GetStringExtra("result"));
                UpdateEmissivityCalculatorLabel();
                return;
            }
            else if (requestCode == 1000 && resultCode == Result.Ok)
            {
                // Only the SP label is converted here; the polling loop reads unitDesired on every
                // pass, so readings switch unit on the next pass.
                unitDesired = data.GetStringExtra("result");
                var tempConvertedSP = converter.CalculateBetween(unitBase, unitDesired, setPoint);
                outputType.Text = "SP= " + NumericHelper.ForceDecimalAsDot(tempConvertedSP.ToString("F2"));
            }
            else if (requestCode == 999 && resultCode == Result.Ok)
            {
                // The normalised value is wrapped in an Intent because ChangeSetpoint reads it
                // from the "result" extra; that Intent is never started.
                var result = NumericHelper.CheckStringForDecimalSeparator(data.GetStringExtra("result"));
                Intent dataIR = new Intent(this, typeof(DryBlockActivity));
                dataIR.PutExtra("result", result);
                ChangeSetpoint(dataIR);
            }
            else if (requestCode == 667 && resultCode == Result.Ok)
            {
                // The id picks the range from inputRanges. The selector's JSON extra carries the
                // thermocouple or RTD settings, which are sent to the device before the range
                // becomes current.
                int id = int.Parse(data.GetStringExtra("result"));
                Models.InputRange newRange = inputRanges.GetByID(id);
                try
                {
                    if (newRange is Models.TCInput)
                    {
                        Models.TCInput range = Newtonsoft.Json.JsonConvert.DeserializeObject<Models.TCInput>(data.GetStringExtra("ThermoCouple"));

                        // Thermocouple order: input type, then thermocouple type, CJC mode and CJC
                        // temperature.
                        bt.ChangeInputType(range.Code);
                        bt.ChangeThermoCoupleType(range.TypeCode);
                        bt.ChangeThermoCoupleCJCMode(range.CjcCompensationMode);
                        bt.ChangeThermoCoupleCJCInputTemperature(range.CJCTemp);
                        this.currentInputRange = newRange;
                        dryBlockEmissTxt.Text = currentInputRange.Name;
                        return;
                    }
                    else if (newRange is Models.RTDInput)
                    {
                        Models.RTDInput range = Newtonsoft.Json.JsonConvert.DeserializeObject<Models.RTDInput>(data.GetStringExtra("ThermoResistance"));
                        // For an RTD the resistance type and wire count are sent before the input
                        // type.
                        bt.ChangeThermoresistanceType(new int[] { range.TypeCode, range.Wires });
                        bt.ChangeInputType(range.Code);
                        this.currentInputRange = newRange;
                        dryBlockEmissTxt.Text = currentInputRange.Name;
                        return;

                    }
                    else
                    {
                        bt.ChangeInputType(newRange.Code);
                    }
                }
                catch (System.Exception)
                {
                    // Any driver error tears down the screen as CreateInputRanges does.
                    Toast.MakeText(this, Resource.String.noBluetooth, ToastLength.Long).Show();
                    SetContentView(Resource.Layout.Menu);
                    backBtn = (ImageView)FindViewById(Resource.Id.back_btn);
                    backBtn.Click += BackBtn_Click;

                    OnDestroy();

                    return;
                }

                this.currentInputRange = newRange;
                dryBlockEmissTxt.Text = currentInputRange.Name;

                return;
            }
            else if (requestCode == 665 && resultCode == Result.Ok)
            {
                try
                {
                    int id = int.Parse(data.GetStringExtra("result"));
                    Models.OutputRange newRange = outputRanges.GetOutputByID(id);
                    // Builds the zero set point text sent after an output change: "." plus one "0"
                    // per decimal place, so 2 places gives "0.00" and 0 places gives "0.".
                    var zerosAfterFloatingOnSP = ".";

                    if (newRange is Models.TCOutput)
                    {
                        // Thermocouple output settings come from the JSON extra; the type code is
                        // taken from the selected range itself.
                        Models.TCOutput range = Newtonsoft.Json.JsonConvert.DeserializeObject<Models.TCOutput>(data.GetStringExtra("ThermoCouple"));

                        bt.ChangeOutputType(range.Code);
                        bt.ChangeThermoCoupleOutputType((newRange as Models.TCOutput).TypeCode);
                        bt.ChangeThermoCoupleOutputCJCMode(range.CjcCompensationMode);
                        bt.ChangeThermoCoupleCJCInputTemperature(range.CJCTemp);
                        this.currentOutputRange = newRange;

                        for (int i = 0; i < newRange.DecimalPlaces; i++) zerosAfterFloatingOnSP += "0";

                        bt.ChangeSetPoint("0" + zerosAfterFloatingOnSP, newRange.DecimalPlaces);

                        UpdateOutputValue();

                        return;
                    }
                    else if (newRange is Models.RTDOutput)
                    {
                        Models.RTDOutput range = Newtonsoft.Json.JsonConvert.DeserializeObject<Models.RTDOutput>(data.GetStringExtra("ThermoResistance"));

                        bt.ChangeOutputType(range.Code);
                        bt.ChangeOutputThermoResistanceType((newRange as Models.RTDOutput).TypeCode);
                        this.currentOutputRange = newRange;

                        for (int i = 0; i < newRange.DecimalPlaces; i++) zerosAfterFloatingOnSP += "0";

                        bt.ChangeSetPoint("0" + zerosAfterFloatingOnSP, newRange.DecimalPlaces);

                        UpdateOutputValue();

                        return;
                    }
                    else
                    {
                        // Other outputs only need the type code, then share the set point reset
                        // below.
                        bt.ChangeOutputType(newRange.Code);
                    }


                    this.currentOutputRange = newRange;

                    for (int i = 0; i < newRange.DecimalPlaces; i++) zerosAfterFloatingOnSP += "0";

                    bt.ChangeSetPoint("0" + zerosAfterFloatingOnSP, newRange.DecimalPlaces);

                    UpdateOutputValue();
                }
                catch (System.Exception)
                {
                    Toast.MakeText(this, Resource.String.noBluetooth, ToastLength.Long).Show();
                    SetContentView(Resource.Layout.Menu);
                    backBtn = (ImageView)FindViewById(Resource.Id.back_btn);
                    backBtn.Click += BackBtn_Click;

                    OnDestroy();
                }
            }
            else if (requestCode == 666 && resultCode == Result.Ok)
            {
                // Checks range limits on the keypad value converted to the base unit, the unit of
                // the range.
                var baseUnitValue = System.Math.Round(converter.CalculateBetween(unitDesired, unitBase, Convert.ToDouble(data.GetStringExtra("result"))), 2);

                // With Max 100, a converted 100.004 rounds to 100.00 and is accepted, while
                // 100.006 rounds to 100.01 and is rejected.
                if (baseUnitValue < currentOutputRange.Min || baseUnitValue > currentOutputRange.Max)
                {
                    Toast.MakeText(this, "OUT OF RANGE", ToastLength.Long).Show();
                    return;
                }
                ChangeSetpoint(data);

            }


        }

        /// <summary>
        /// Parses the typed value, rounds it to 2 decimals, converts it from the display unit to
        /// the base unit and stores it in setPoint. The base value goes to the device as
        /// dot-decimal text with two places. UpdateOutputValue then reads the device output back,
        /// and the polling loop overwrites _outputTxt again on its next pass. Parse or driver
        /// errors both end in the Bluetooth toast.
        /// </summary>
        void ChangeSetpoint(Intent data)
        {
            try
            {
                // "25.456" becomes 25.46.
                var typedValue = System.Math.Round(Convert.ToSingle(data.GetStringExtra("result")), 2);
                var baseUnitValue = System.Math.Round(converter.CalculateBetween(unitDesired, unitBase, typedValue), 2);

                setPoint = Convert.ToSingle(baseUnitValue);

                _outputTxt.Text = NumericHelper.CheckStringForDecimalSeparator(typedValue.ToString("F2"));

                bt.ChangeSetPoint(NumericHelper.ForceDecimalAsDot(baseUnitValue.ToString("F2")), 2);

                outputType.Text = "SP= " + NumericHelper.ForceDecimalAsDot(typedValue.ToString("F2"));
                UpdateOutputValue();

            }
            catch (System.Exception)
            {
                Toast.MakeText(this, Resource.String.noBluetooth, ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Reads the device output with the current range's decimal places and shows it with the
        /// range's symbol and name. On any failure it shows a toast, disables the timer if there is
        /// one and calls the base back handler, which skips the exit confirmation.
        /// </summary>
        void UpdateOutputValue()
        {
            try
            {
                float result = bt.GetOutputValue(currentOutputRange.DecimalPlaces);

                _outputTxt.Text = NumericHelper.ForceDecimalAsDot(result.ToString("F" + currentOutputRange.DecimalPlaces.ToString()));
                outputUnit.Text = currentOutputRange.Symbol;
                outputDescTxt.Text = currentOutputRange.Name;
            }
            catch
            {
                Toast.MakeText(this, Resource.String.noValues, ToastLength.Long).Show();
                if (_updateInputTimer != null)
                {

                    _updateInputTimer.Enabled = false;
                }
                base.OnBackPressed();

            }
        }

        /// <summary>
        /// Wraps the block temperature, ambient temperature and both emissivities in Value objects
        /// and returns the service's result with two decimals. The output is culture formatted, so
        /// callers force a dot.
        /// </summary>
        string Calculate(double blockTemperature)
        {
            return service.CalculateThermometerTemperature(new Value(blockTemperature), new Value(ambientTemp), new Value(emissTher), new Value(emissPyr)).Value.Amount.ToString("F2");
        }
        /// <summary>
        /// Clearing _isReading lets the loop end after its current pass. Error branches also call
        /// this directly, so each step ignores its own failures.
        /// </summary>
        protected override void OnDestroy()
        {

            _isReading = false;

            try
            {
                if (bt != null) { bt.Destroy(); }
            }
            catch (System.Exception)
            {

            }
            try
            {
                // Waits at most one second for the polling thread to end.
                if (updateThread != null) { updateThread.Join(1000); };
            }
            catch (System.Exception)
            {

            }

            


            base.OnDestroy();
        }
        /// <summary>
        /// Loop flag for the polling thread. It is cleared by OnDestroy or by a read exception; the
        /// UI callback treats false as a lost connection.
        /// </summary>
        private bool _isReading;

        /// <summary>
        /// Counts consecutive failed reads; the continue skips the reset below.
        /// </summary>
        private int errCnt;
        void StartUpdater()
        {
            _isReading = true;

            updateThread = new System.Threading.Thread(new System.Threading.ThreadStart(() =>
            {
                // Each pass reads the input and the probe under the lock, converts them to the
                // displayed unit, hands them to the UI thread and then sleeps one second.
                while (_isReading)
                {
                    float inputvalue = 0, probeValue = 0;
                    lock (readLocker)
                    {
                        try
                        {
                            inputvalue = bt.GetInputValue();
                            probeValue = bt.GetProbeValue();

                            // A reading of float.MinValue is treated as a failed read; the
                            // loop waits 500 ms and retries without updating the UI.
                            if (inputvalue == float.MinValue || probeValue == float.MinValue)
                            {
                                errCnt++;
                                // This sleep still holds readLocker.
                                Thread.Sleep(500);
                                continue;
                            }

                            // Only RTD and thermocouple inputs are converted to the display unit;
                            // other input values are plotted as read. The probe value is always
                            // converted.
                            if (currentInputRange is Models.RTDInput || currentInputRange is Models.TCInput)
                            {
                                inputvalue = Convert.ToSingle(converter.CalculateBetween(unitBase, unitDesired, inputvalue));
                            }
                            probeValue = Convert.ToSingle(converter.CalculateBetween(unitBase, unitDesired, probeValue));

                        }
                        catch (System.Exception)
                        {
                            // The pass still posts to the UI with the values it had, and the
                            // callback then shows the menu layout.
                            _isReading = false;

                        }
                    }
                    errCnt = 0;

                    
                    // The lambda captures this pass's inputvalue and probeValue.
                    RunOnUiThread(() =>
                    {
                        // A screen that is closing has cleared the flag itself.
                        if (IsFinishing)
                            return;
                        if (!_isReading)
                        {
                            Toast.MakeText(this, Resource.String.noBluetooth, ToastLength.Long).Show();
                            SetContentView(Resource.Layout.Menu);


                            backBtn = (ImageView)FindViewById(Resource.Id.back_btn);
                            backBtn.Click += BackBtn_Click;
                            return;
                        }

                        // The big input text shows the thermometer temperature computed from the
                        // probe reading; the output text shows the probe reading itself.
                        _inputTxt.Text = NumericHelper.ForceDecimalAsDot(Calculate(probeValue));
                        _outputTxt.Text = NumericHelper.ForceDecimalAsDot(probeValue.ToString("F2"));

                        outputUnit.Text = unitDesired;
                        inputUnit.Text = unitDesired;

                        // Both points get a timestamp at the same moment, which keeps the two
                        // series aligned for SaveToCSV.
                        inputSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(DateTime.Now), inputvalue));
                        probeSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(DateTime.Now), probeValue));
                        plotModel.InvalidatePlot(true);
                    });
                    // One second between passes, or 500 ms after a failed read.
                    System.Threading.Thread.Sleep(1000);
                }
            }));
            updateThread.Start();
        }

        /// <summary>
        /// Goes through the overridden OnBackPressed, so the exit confirmation appears.
        /// </summary>
        private void BackBtn_Click(object sender, EventArgs e)
        {
            OnBackPressed();
        }
 

        void SetFontFace()
        {

            // Loads the bundled lator.ttf asset for the two large value texts.
            Typeface font = Typeface.CreateFromAsset(Application.Assets, "lator.ttf");

            _inputTxt.SetTypeface(font, TypefaceStyle.Bold);
            _outputTxt.SetTypeface(font, TypefaceStyle.Bold);
        }
        /// <summary>
        /// Asks for confirmation. Yes runs the base handler, which closes the activity; No does
        /// nothing.
        /// </summary>
        public override void OnBackPressed()
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(this);
            AlertDialog myalert = alert.Create();
            myalert.SetTitle(GetString(Resource.String.exit));
            myalert.SetMessage(GetString(Resource.String.exitQuestion));
            myalert.SetButton(GetString(Resource.String.yes), (c, ev) =>
            {
                base.OnBackPressed();
            });
            myalert.SetButton2(GetString(Resource.String.no), (c, ev) => { });
            myalert.Show();

        }


        /// <summary>
        /// Builds the datalogger plot. The time axis is fixed from now to ten minutes ahead and
        /// labelled HH:mm. The input series has white marker strokes and the probe series orange
        /// ones, with markers off. The model, axes and series are stored in fields for the polling
        /// loop and the CSV writers.
        /// </summary>
        PlotModel CreatePlotModel()
        {


            plotModel = new PlotModel { Title = "DATALOGGER" };

            xAxis = new DateTimeAxis() { Position = AxisPosition.Bottom };
            xAxis.Minimum = DateTimeAxis.ToDouble(DateTime.Now);
            xAxis.Maximum = DateTimeAxis.ToDouble(DateTime.Now.AddMinutes(10));

            xAxis.MinorGridlineColor = OxyColor.FromRgb(250, 238, 207);
            xAxis.MinorGridlineStyle = LineStyle.Solid;
            xAxis.MinorTickSize = 1.00;
            xAxis.MinorStep = 1.00;
            xAxis.StringFormat = "HH:mm";

            // The value axis fits the readings.
            yAxis = new LinearAxis() { Position = AxisPosition.Left };


            plotModel.Axes.Add(xAxis);
            plotModel.Axes.Add(yAxis);

            inputSeries = new LineSeries()
            {
                MarkerType = MarkerType.None,
                MarkerSize = 4,
                MarkerStroke = OxyColors.White

            };

            probeSeries = new LineSeries()
            {
                MarkerType = MarkerType.None,
                MarkerSize = 4,
                MarkerStroke = OxyColors.Orange
            };

            plotModel.Series.Add(inputSeries);
            plotModel.Series.Add(probeSeries);
            return plotModel;
        }
    }
}
