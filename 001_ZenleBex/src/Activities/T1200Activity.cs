/*
 * Drives a Bluetooth dry-block calibrator from an Android screen. It polls the calibrator's input
 * and probe readings on a background thread and plots both on a live time chart. OnCreate
 * connects, builds the chart, selects the first input and output ranges, reads the output once and
 * starts polling; if the connection or the first input change fails, it shows the home layout
 * instead. Choices made in selector and keypad activities return through OnActivityResult by
 * request code and become driver commands for input type, output type, display unit and set point.
 * The two plotted series are also the data log that the save dialog writes to CSV. The polling
 * thread and the UI share _isReading, the current ranges and the unit strings.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Xamarin.Android;
using Velsarix.Calibrators.Comm;
using Velsarix.Calibrators.SignalConfiguration;
using ZenleBex.Models;
using ZenleBex.Repos;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace ZenleBex.Activities
{
    [Activity(Label = "T1200Activity", Theme = "@style/Theme.AppCompat.Light.NoActionBar.FullScreen", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class T1200Activity : Activity
    {
        ImageView backBtn;
        System.Timers.Timer _updateInputTimer;
        /// <summary>
        /// Held by the polling loop around each pair of input and probe reads, so a pass reads both
        /// values as one unit.
        /// </summary>
        object readLocker = new object();

        TextView _inputTxt;
        TextView _outputTxt;
        TextView inputType;
        TextView outputType;
        TextView inputUnit;
        TextView outputUnit;
        PlotView plotViewModel;
        LinearAxis xAxis;
        LinearAxis yAxis;
        LineSeries inputSeries;
        LineSeries probeSeries;
        PlotModel plotModel;
        Thread updateThread;
        /// <summary>
        /// The calibrator driver used for every command and reading. It is created in OnCreate and
        /// released in OnDestroy.
        /// </summary>
        BluetoothCommDriverDryBlock bt;

        List<InputRange> popInputRanges = new List<InputRange>();
        /// <summary>
        /// Dry-block inputs, followed by RTD ranges and then thermocouple ranges. Index 0 is the
        /// default, and ids returned by the input selector are looked up here.
        /// </summary>
        List<InputRange> inputRanges = new List<InputRange>();
        List<OutputRange> outputRanges = new List<OutputRange>();
        TextView inputDescTxt;
        TextView outputDescTxt;
        /// <summary>
        /// unitBase is the unit the driver reports and accepts temperatures in, and unitDesired is
        /// the display unit picked in the unit selector. Both start as °C, so every conversion
        /// returns its input until the user picks another unit.
        /// </summary>
        string unitBase = "\u00b0C";
        string unitDesired = "\u00b0C";

        TextView saveCsvBtn;
        TextView specialOuputFunctionsBtn;
        InputRange currentInputRange;
        OutputRange currentOutputRange;
        UnitConverter converter;

        AlertDialog dialog;

        /// <summary>
        /// The last set point sent, kept in the base unit so it can be shown again in a newly
        /// chosen display unit.
        /// </summary>
        float setPoint;

        /// <summary>
        /// Keeps the polling loop running. OnDestroy clears it to stop the loop, and the loop
        /// clears it itself on a driver exception, which the UI callback then reports.
        /// </summary>
        bool _isReading;
        /// <summary>
        /// Incremented on each pass where a reading comes back as float.MinValue, and reset after
        /// every pass that gets past the lock.
        /// </summary>
        int errCnt;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            bt = new BluetoothCommDriverDryBlock();

            Configuration configuration = Configuration.GetConfiguration();
            // If the named device cannot be reached, only the home layout and its back button are
            // set up, and OnCreate returns before any other view, range or polling thread exists.
            if (bt.GetBluetoothConn(configuration.DryBlockBluetoothName))
                Toast.MakeText(this, "BT Found", ToastLength.Long).Show();
            else
            {
                Toast.MakeText(this, Resource.String.PLEASE_CHECK_BT, ToastLength.Long).Show();
                SetContentView(Resource.Layout.Home);
                backBtn = FindViewById<ImageView>(Resource.Id.back_btn);
                backBtn.Click += BackBtn_Click;
                return;
            }

            SetContentView(Resource.Layout.T1200);

            backBtn = FindViewById<ImageView>(Resource.Id.back_btn);
            backBtn.Click += BackBtn_Click;

            _inputTxt = FindViewById<TextView>(Resource.Id.T1200mem_textView1p);
            _outputTxt = FindViewById<TextView>(Resource.Id.T1200_editvalue_outside);
            _outputTxt.Click += _outputTxt_Click;

            plotViewModel = FindViewById<PlotView>(Resource.Id.plotView1);
            plotViewModel.Model = CreatePlotModel();

            SetFontFace();

            inputUnit = FindViewById<TextView>(Resource.Id.T1200_inputUnit);
            outputUnit = FindViewById<TextView>(Resource.Id.T1200_outputUnit);
            inputType = FindViewById<TextView>(Resource.Id.T1200_inputType);
            inputDescTxt = FindViewById<TextView>(Resource.Id.T1200_inputDescType);
            outputDescTxt = FindViewById<TextView>(Resource.Id.T1200_outputDescType);
            inputType.Click += InputType_Click;

            outputType = FindViewById<TextView>(Resource.Id.T1200_outputType);

            saveCsvBtn = FindViewById<TextView>(Resource.Id.t1200_saveCsv_btn);
            saveCsvBtn.Click += SaveCsvBtn_Click;

            specialOuputFunctionsBtn = FindViewById<TextView>(Resource.Id.t1200_probes_btn);
            specialOuputFunctionsBtn.Click += SpecialOuputFunctionsBtn_Click;

            CreateInputRanges();
            // CreateInputRanges returns before assigning currentOutputRange when the first input
            // change fails. This check keeps OnCreate from continuing against the home layout that
            // it switched to.
            if (currentOutputRange == null)
                return;
            // Reads the output once so the value and labels show before polling starts. This call
            // does not need the converter, which is created just below.
            UpdateOutputValue();

            converter = new UnitConverter("Temperature");
            outputUnit.Click += OutputUnit_Click;

            // Must run after the converter is created, because every polling pass converts
            // readings through it.
            SetUpdateTimer();
        }

        private void OutputUnit_Click(object sender, EventArgs e)
        {
            // Request code 1000; OnActivityResult handles the result as a display-unit change.
            StartActivityForResult(typeof(UnitSelectorActivityTemperature), 1000);
        }

        private void SpecialOuputFunctionsBtn_Click(object sender, EventArgs e)
        {
            // Request code 999; OnActivityResult applies the result as a new set point.
            StartActivityForResult(typeof(InfraRed), 999);
        }

        /// <summary>
        /// Opens a dialog with a file-name field. The image button saves and offers the file for
        /// email, the positive button only saves, and the negative button cancels.
        /// </summary>
        private void SaveCsvBtn_Click(object sender, EventArgs e)
        {
            LayoutInflater inflater = LayoutInflater.From(this);
            View view = inflater.Inflate(Resource.Layout.SaveCsv, null);
            AlertDialog.Builder alertbuilder = new AlertDialog.Builder(this);
            alertbuilder.SetView(view);

            EditText userdata = view.FindViewById<EditText>(Resource.Id.usrInput);

            var saveMailButton = view.FindViewById<ImageButton>(Resource.Id.select_unit_done);
            saveMailButton.Click += (s, v) =>
            {
                // dialog is the field assigned below. It is already shown by the time this button
                // can be tapped.
                dialog.Dismiss();
                try
                {
                    SaveToCSVAndSendMail(userdata.Text);
                }
                catch (Exception)
                {
                    // The storage permission asked for on the first save may not be granted yet.
                    Toast.MakeText(this, GetString(Resource.String.fileSaveCancelled), ToastLength.Long).Show();
                }
                alertbuilder.Dispose();
            };

            alertbuilder.SetCancelable(false)
        .SetPositiveButton(GetString(Resource.String.SAVE), delegate {
            try
            {
                SaveToCSV(userdata.Text);
                Toast.MakeText(this, GetString(Resource.String.DATA_SAVED) + userdata.Text, ToastLength.Long).Show();
            }
            catch (Exception)
            {
                Toast.MakeText(this, GetString(Resource.String.fileSaveCancelled), ToastLength.Long).Show();
            }
                })
        .SetNegativeButton(GetString(Resource.String.CANCEL), delegate {
            alertbuilder.Dispose();
            Toast.MakeText(this, GetString(Resource.String.CANCEL), ToastLength.Long).Show();
        });

            dialog = alertbuilder.Create();
            dialog.Show();
        }

        /// <summary>
        /// Writes only the input series, one "date;value" row per point with no header. It then
        /// offers the file to an email app.
        /// </summary>
        private void SaveToCSVAndSendMail(string fileName)
        {
            // Request code 444. The permission request is asynchronous and the method does not
            // wait for its answer before writing.
            Android.Support.V4.App.ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.WriteExternalStorage }, 444);

            StringBuilder sb = new StringBuilder();
            foreach (var item in inputSeries.Points)
            {
                // Converts OxyPlot's double time value back to a DateTime. The DateTime is written
                // in the current culture's default format.
                sb.Append(DateTimeAxis.ToDateTime(item.X));
                sb.Append(";");
                // The format follows the input range's precision. For example, with 3 decimal
                // places the format is "F3", and 21.5 is written as "21.500".
                sb.Append(item.Y.ToString("F" + currentInputRange.DecimalPlaces));
                sb.AppendLine();
            }

            var sdPath = Android.OS.Environment.ExternalStorageDirectory.Path;
            var filePath = System.IO.Path.Combine(sdPath, "andromeda/logger");

            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath);
            }

            // The StreamWriter replaces any existing file that has the same name.
            using (var streamWriter = new StreamWriter(System.IO.Path.Combine(filePath, fileName + ".csv")))
            {
                streamWriter.Write(sb.ToString());
            }

            var builder = new Android.OS.StrictMode.VmPolicy.Builder();
            Android.OS.StrictMode.SetVmPolicy(builder.Build());

            var uri = Android.Net.Uri.FromFile(new Java.IO.File(System.IO.Path.Combine(filePath, fileName + ".csv")));
            Intent emailIntent = new Intent(Android.Content.Intent.ActionSend);
            emailIntent.PutExtra(Android.Content.Intent.ExtraSubject, "Andromeda data logger file");
            emailIntent.PutExtra(Android.Content.Intent.ExtraText, "See attached file");
            emailIntent.PutExtra(Android.Content.Intent.ExtraStream, uri);
            // The message/rfc822 type limits the chooser to apps that handle email.
            emailIntent.SetType("message/rfc822");
            StartActivity(Intent.CreateChooser(emailIntent, GetString(Resource.String.SEND_MAIL)));
        }

        /// <summary>
        /// Writes a header and then one row per input point, paired by index with the probe point.
        /// The polling callback appends to both series together, so their counts match.
        /// </summary>
        private void SaveToCSV(string fileName)
        {
            Android.Support.V4.App.ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.WriteExternalStorage }, 444);

            StringBuilder sb = new StringBuilder();
            sb.Append("DATE;INPUT;PROBE");
            sb.AppendLine();
            int i = 0;
            foreach (var item in inputSeries.Points)
            {
                sb.Append(DateTimeAxis.ToDateTime(item.X));
                sb.Append(";");
                sb.Append(item.Y.ToString("F" + currentInputRange.DecimalPlaces));
                sb.Append(";");
                // Probe values are always written with two decimals, whatever the input range's
                // precision.
                sb.Append(probeSeries.Points[i++].Y.ToString("F2"));
                sb.AppendLine();
            }

            var sdPath = Android.OS.Environment.ExternalStorageDirectory.Path;
            var filePath = System.IO.Path.Combine(sdPath, "andromeda/logger");

            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath);
            }

            using (var streamWriter = new StreamWriter(System.IO.Path.Combine(filePath, fileName + ".csv")))
            {
                streamWriter.Write(sb.ToString());
            }
        }

        private void CreateInputRanges()
        {
            // A separate repository call, so this list is a different list from the one extended
            // below.
            popInputRanges = DryBlockInputRepo.GetInputRanges();

            inputRanges = DryBlockInputRepo.GetInputRanges();
            inputRanges.AddRange(DryBlockRTDInputRepo.GetRtdInputRanges());
            inputRanges.AddRange(MCSXIITcInputRepo.GetTCInputRanges());

            // The first dry-block input is the default. An empty list throws here, outside the try
            // block.
            currentInputRange = inputRanges[0];
            try
            {
                // The first command sent to the driver. A failure here is handled as a lost
                // connection.
                bt.ChangeInputType(currentInputRange.Code);
            }
            catch (Exception)
            {
                Toast.MakeText(this, Resource.String.PLEASE_CHECK_BT, ToastLength.Long).Show();
                SetContentView(Resource.Layout.Home);
                backBtn = FindViewById<ImageView>(Resource.Id.back_btn);
                backBtn.Click += BackBtn_Click;
                // OnDestroy is called directly here to stop polling and release the driver. The
                // activity itself stays open, showing the home layout, and OnCreate stops.
                OnDestroy();
                return;
            }

            // Only reached after a successful input change, so a non-null currentOutputRange tells
            // OnCreate that setup succeeded.
            outputRanges = T1200OutputRepo.GetOutputRanges();
            currentOutputRange = outputRanges[0];
            inputDescTxt.Text = currentInputRange.Name;
        }

        private void _outputTxt_Click(object sender, EventArgs e)
        {
            // Request code 666; OnActivityResult range-checks the typed value and then makes it
            // the set point.
            StartActivityForResult(typeof(NumKeyPadActivity), 666);
        }

        void SetUpdateTimer()
        {
            // Polling runs on a dedicated thread that StartUpdater creates.
            StartUpdater();
        }

        private void _editValue_Click(object sender, EventArgs e)
        {
            StartActivityForResult(typeof(NumKeyPadActivity), 666);
        }

        private void InputType_Click(object sender, EventArgs e)
        {
            // Request code 667; the result is an input range id, plus thermocouple or RTD settings
            // as JSON.
            StartActivityForResult(typeof(DryBlockInputSelectorActivity), 667);
        }

        private void OutputType_Click(object sender, EventArgs e)
        {
            // Request code 665; the result is an output range id, plus thermocouple or RTD
            // settings as JSON.
            StartActivityForResult(typeof(OutputSelectorMCSXII), 665);
        }

        /// <summary>
        /// Each request code has its own independent if block, and every block ignores results that
        /// are not Result.Ok.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // A cancelled selector leaves everything unchanged.
            if (requestCode == 1000 && resultCode == Result.Ok)
            {
                // Only the display unit changes. setPoint stays in the base unit and is converted
                // just for the "SP=" label, so a converted value of 212.04 shows as "SP= 212.0".
                unitDesired = data.GetStringExtra("result");

                double convertedSp = converter.CalculateBetween(unitBase, unitDesired, setPoint);
                outputType.Text = "SP= " + convertedSp.ToString("F1").ForceDecimalAsDot();
            }

            if (requestCode == 999 && resultCode == Result.Ok)
            {
                // The value is rewrapped under "result" because ChangeSetpoint reads only that
                // extra. The new intent is used only to carry the value and is never started.
                // Unlike the keypad path, this path does no Min/Max check.
                var result = data.GetStringExtra("result");
                result = result.CheckStringForDecimalSeparator();
                var newIntent = new Intent(this, typeof(DryBlockActivity));
                newIntent.PutExtra("result", result);
                ChangeSetpoint(newIntent);
            }

            if (requestCode == 667 && resultCode == Result.Ok)//change input type
            {
                // int.Parse sits outside the try block, so a non-numeric id throws from here.
                var id = int.Parse(data.GetStringExtra("result"));
                var inputRange = inputRanges.GetByID(id);

                try
                {
                    // For a thermocouple, the input type is switched first, then the thermocouple
                    // type, the CJC mode and the CJC temperature are sent. These settings come
                    // from the JSON extra, while the range object comes from inputRanges.
                    if (inputRange is TCInput)
                    {
                        var tc = Newtonsoft.Json.JsonConvert.DeserializeObject<TCInput>(data.GetStringExtra("ThermoCouple"));
                        bt.ChangeInputType(tc.Code);
                        bt.ChangeThermoCoupleType(tc.TypeCode);
                        bt.ChangeThermoCoupleCJCMode(tc.CjcCompensationMode);
                        bt.ChangeThermoCoupleCJCInputTemperature(tc.CJCTemp);

                        currentInputRange = inputRange;
                        inputDescTxt.Text = currentInputRange.Name;
                    }
                    else if (inputRange is RTDInput)
                    {
                        var rtd = Newtonsoft.Json.JsonConvert.DeserializeObject<RTDInput>(data.GetStringExtra("ThermoResistance"));
                        // For an RTD, the type and wire count are sent before the input type is
                        // switched, which is the reverse of the thermocouple order.
                        bt.ChangeThermoresistanceType(new int[] { rtd.TypeCode, rtd.Wires });
                        bt.ChangeInputType(rtd.Code);

                        currentInputRange = inputRange;
                        inputDescTxt.Text = currentInputRange.Name;
                    }
                    else
                    {
                        // Inputs of any other kind need only their code.
                        bt.ChangeInputType(inputRange.Code);
                    }
                }
                catch (Exception)
                {
                    // Any driver failure above is handled as in CreateInputRanges: the home layout
                    // is shown and OnDestroy stops polling.
                    Toast.MakeText(this, Resource.String.PLEASE_CHECK_BT, ToastLength.Long).Show();
                    SetContentView(Resource.Layout.Home);
                    backBtn = FindViewById<ImageView>(Resource.Id.back_btn);
                    backBtn.Click += BackBtn_Click;
                    OnDestroy();
                    return;
                }


                // Runs for every input kind, including the plain inputs that the else branch does
                // not assign.
                currentInputRange = inputRange;
                inputDescTxt.Text = currentInputRange.Name;

            }

            if (requestCode == 665 && resultCode == Result.Ok)//change output type
            {
                var id = int.Parse(data.GetStringExtra("result"));
                var outputRange = outputRanges.GetOutputByID(id);
                // Starts a zero set point that matches the new range's precision. For example, 2
                // decimal places give "0.00" and 0 decimal places give "0.". This resets the
                // output after every output-type change.
                var decimalString = ".";

                if (outputRange is TCOutput)
                {
                    var tc = Newtonsoft.Json.JsonConvert.DeserializeObject<TCOutput>(data.GetStringExtra("ThermoCouple"));
                    bt.ChangeOutputType(tc.Code);
                    // The thermocouple type code comes from the listed range, while the CJC
                    // settings come from the JSON extra. None of these output commands is wrapped
                    // in a try block.
                    bt.ChangeThermoCoupleOutputType((outputRange as TCOutput).TypeCode);
                    bt.ChangeThermoCoupleOutputCJCMode(tc.CjcCompensationMode);
                    bt.ChangeThermoCoupleCJCInputTemperature(tc.CJCTemp);

                    currentOutputRange = outputRange;

                    for (int i = 0; i < outputRange.DecimalPlaces; i++)
                    {
                        decimalString += "0";
                    }

                    bt.ChangeSetPoint("0" + decimalString, outputRange.DecimalPlaces);
                    // Reads the output back and updates the unit and name labels for the new
                    // range.
                    UpdateOutputValue();
                }
                else if (outputRange is RTDOutput)
                {
                    var rtd = Newtonsoft.Json.JsonConvert.DeserializeObject<RTDOutput>(data.GetStringExtra("ThermoResistance"));
                    bt.ChangeOutputType(rtd.Code);
                    bt.ChangeOutputThermoResistanceType((outputRange as RTDOutput).TypeCode);

                    currentOutputRange = outputRange;

                    for (int i = 0; i < outputRange.DecimalPlaces; i++)
                    {
                        decimalString += "0";
                    }

                    bt.ChangeSetPoint("0" + decimalString, outputRange.DecimalPlaces);
                    UpdateOutputValue();
                }
                else
                {
                    bt.ChangeOutputType(outputRange.Code);
                    currentOutputRange = outputRange;

                    for (int i = 0; i < outputRange.DecimalPlaces; i++)
                    {
                        decimalString += "0";
                    }


                    bt.ChangeSetPoint("0" + decimalString, outputRange.DecimalPlaces);

                    UpdateOutputValue();
                }
            }

            if (requestCode == 666 && resultCode == Result.Ok)
            {
                // The entry is converted from the display unit to the range's base unit and rounded
                // to one decimal before the range check, and the check uses the current output
                // range's Min and Max.
                double baseUnitValue = Math.Round(converter.CalculateBetween(unitDesired, unitBase, Convert.ToDouble(data.GetStringExtra("result"))), 1);

                // Min and Max are in the base unit. For example, with a 0–150 range and °F
                // display, an entry of 400 converts to about 204.4 and is rejected.
                if (baseUnitValue < currentOutputRange.Min || baseUnitValue > currentOutputRange.Max)
                {
                    Toast.MakeText(this, "OUT OF RANGE", ToastLength.Long).Show();
                    return;
                }

                // Passes the original intent, and ChangeSetpoint repeats the conversion from the
                // typed text.
                ChangeSetpoint(data);
            }

        }

        /// <summary>
        /// The typed value is rounded to one decimal in the display unit, converted, and rounded
        /// again. For example, "37.46" in °C becomes 37.5 and is sent as "37.5" with one decimal.
        /// Convert.ToSingle parses with the current culture, and any failure, including a parse
        /// error, shows the Bluetooth toast.
        /// </summary>
        private void ChangeSetpoint(Intent data)
        {
            try
            {
                double typedValue = Math.Round(Convert.ToSingle(data.GetStringExtra("result")), 1);
                double baseUnitValue = Math.Round(converter.CalculateBetween(unitDesired, unitBase, typedValue), 1);

                setPoint = Convert.ToSingle(baseUnitValue);

                // Shows the typed value at once. UpdateOutputValue then replaces it with the value
                // the driver reads back.
                _outputTxt.Text = typedValue.ToString("F1").CheckStringForDecimalSeparator();
                bt.ChangeSetPoint(baseUnitValue.ToString("F1").ForceDecimalAsDot(), 1);

                outputType.Text = "SP= " + typedValue.ToString("F1").ForceDecimalAsDot();

                UpdateOutputValue();
            }
            catch (Exception)
            {
                Toast.MakeText(this, Resource.String.PLEASE_CHECK_BT, ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Reads the output at the current range's precision and refreshes the output labels. On
        /// any failure, it calls base.OnBackPressed directly, which leaves without the confirmation
        /// dialog that the override below shows.
        /// </summary>
        private void UpdateOutputValue()
        {
            try
            {
                var result = bt.GetOutputValue(currentOutputRange.DecimalPlaces);
                _outputTxt.Text = result.ToString("F" + currentOutputRange.DecimalPlaces).ForceDecimalAsDot();

                outputUnit.Text = currentOutputRange.Symbol;
                outputDescTxt.Text = currentOutputRange.Name;
            }
            catch
            {
                Toast.MakeText(this, Resource.String.TEMP_OUT_OF_RANGE, ToastLength.Long).Show();

                // _updateInputTimer is only checked here.
                if (_updateInputTimer != null)
                {
                    _updateInputTimer.Enabled = false;
                }

                base.OnBackPressed();
            }
        }

        /// <summary>
        /// Clears the flag first so the loop exits at its next check. It then releases the driver
        /// and waits up to one second for the thread. The loop itself sleeps for a second, so the
        /// join can return before the thread ends. Errors are swallowed because this also runs from
        /// failure paths, where the connection is already gone, and may run again when the system
        /// destroys the activity.
        /// </summary>
        protected override void OnDestroy()
        {
            _isReading = false;

            try
            {
                if (bt != null)
                    bt.Destroy();
            }
            catch (Exception)
            {

            }

            try
            {
                if (updateThread != null)
                    updateThread.Join(1000);
            }
            catch (Exception)
            {

            }

            base.OnDestroy();
        }

        /// <summary>
        /// Each pass reads input and probe under the lock. If either value is float.MinValue, the
        /// pass waits 500 ms and retries, skipping the UI update; leaving the lock with continue
        /// still releases it. Otherwise it converts the readings, posts them to the UI, and sleeps
        /// a second, which gives about one sample per second plus read time.
        /// </summary>
        void StartUpdater()
        {
            _isReading = true;
            updateThread = new Thread(new ThreadStart(() =>
            {
                while (_isReading)
                {
                    float inputvalue = 0;
                    float probeValue = 0;

                    lock (readLocker)
                    {
                        try
                        {
                            inputvalue = bt.GetInputValue();
                            probeValue = bt.GetProbeValue();

                            if (inputvalue == float.MinValue || probeValue == float.MinValue)
                            {
                                errCnt++;
                                Java.Lang.Thread.Sleep(500);
                                continue;
                            }
                            else
                            {
                                // Only RTD and thermocouple inputs are temperatures, so other
                                // input kinds are plotted in their own unit without conversion.
                                if (currentInputRange is RTDInput || currentInputRange is TCInput)
                                {
                                    inputvalue = Convert.ToSingle(converter.CalculateBetween(unitBase, unitDesired, inputvalue));
                                }

                                // The probe is always a temperature and is always converted to the
                                // display unit.
                                probeValue = Convert.ToSingle(converter.CalculateBetween(unitBase, unitDesired, probeValue));
                            }
                        }
                        catch (Exception)
                        {
                            // A driver exception ends the loop after this pass. The UI callback
                            // then sees the cleared flag and shows the home layout.
                            _isReading = false;
                        }
                    }
                    errCnt = 0;

                    // The readings are captured by the closure, so the UI shows the values from
                    // this pass even though it runs later.
                    RunOnUiThread(() =>
                    {
                        // A screen that is closing has cleared the flag itself.
                        if (IsFinishing)
                            return;
                        if (!_isReading)
                        {
                            Toast.MakeText(this, Resource.String.PLEASE_CHECK_BT, ToastLength.Long).Show();

                            SetContentView(Resource.Layout.Home);
                            backBtn = FindViewById<ImageView>(Resource.Id.back_btn);
                            backBtn.Click += BackBtn_Click;
                            return;
                        }

                        _inputTxt.Text = inputvalue.ToString("F" + currentInputRange.DecimalPlaces).ForceDecimalAsDot();
                        _outputTxt.Text = probeValue.ToString("F1").ForceDecimalAsDot();

                        outputUnit.Text = unitDesired;
                        if (currentInputRange is RTDInput || currentInputRange is TCInput)
                            inputUnit.Text = unitDesired;
                        else
                            inputUnit.Text = currentInputRange.Symbol;

                        // Both series get one point in the same callback, which keeps them the
                        // same length for the index pairing in SaveToCSV.
                        inputSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(DateTime.Now), inputvalue));
                        probeSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(DateTime.Now), probeValue));
                        // Passing true makes OxyPlot re-read the series data before redrawing.
                        plotModel.InvalidatePlot(true);


                    });

                    Thread.Sleep(1000);
                }

            }));

            updateThread.Start();
        }

        void BackBtn_Click(object sender, EventArgs e)
        {
            // Goes through the confirmation dialog in OnBackPressed.
            OnBackPressed();
        }

        void SetFontFace()
        {
            var lator = Android.Graphics.Typeface.CreateFromAsset(this.Application.Assets, "lator.ttf");
            _inputTxt.SetTypeface(lator, Android.Graphics.TypefaceStyle.Bold);
            _outputTxt.SetTypeface(lator, Android.Graphics.TypefaceStyle.Bold);
        }

        /// <summary>
        /// Leaving needs confirmation: OK calls the base implementation to close the screen, and
        /// Cancel does nothing.
        /// </summary>
        public override void OnBackPressed()
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            var alert = builder.Create();
            alert.SetTitle(GetString(Resource.String.WARNING));
            alert.SetMessage(GetString(Resource.String.ASK_CONFIRM));
            alert.SetButton(GetString(Resource.String.OK), (c, ev) =>
            {
                base.OnBackPressed();
            });
            alert.SetButton2(GetString(Resource.String.CANCEL), (c, ev) => { });
            alert.Show();
        }

        /// <summary>
        /// Stores the axes and both series in fields, because the polling callback appends to the
        /// series and the CSV writers read them.
        /// </summary>
        private PlotModel CreatePlotModel()
        {
            this.plotModel = new PlotModel { Title = "DATALOGGER" };

            this.xAxis = new DateTimeAxis { Position = AxisPosition.Bottom };
            // The time axis starts at creation and spans 10 minutes. The value axis fits the
            // readings.
            xAxis.Minimum = DateTimeAxis.ToDouble(DateTime.Now);
            // The axis limits are fixed, so points added more than 10 minutes after creation fall
            // past the Maximum.
            xAxis.Maximum = DateTimeAxis.ToDouble(DateTime.Now.AddMinutes(10));
            xAxis.MinorGridlineColor = OxyColor.FromRgb(250, 238, 207);
            xAxis.MinorGridlineStyle = LineStyle.Solid;
            xAxis.MinorTickSize = 1.0;
            xAxis.MinorStep = 1.0;
            xAxis.StringFormat = "HH:mm";

            this.yAxis = new LinearAxis { Position = AxisPosition.Left };

            this.plotModel.Axes.Add(this.xAxis);
            this.plotModel.Axes.Add(this.yAxis);

            // The input series is added first and the probe series second.
            this.inputSeries = new LineSeries { MarkerType = MarkerType.None, MarkerSize = 4, MarkerStroke = OxyColors.White };
            this.probeSeries = new LineSeries { MarkerType = MarkerType.None, MarkerSize = 4, MarkerStroke = OxyColors.Orange };
            this.plotModel.Series.Add(this.inputSeries);
            this.plotModel.Series.Add(this.probeSeries);

            return this.plotModel;
        }
    }
}
