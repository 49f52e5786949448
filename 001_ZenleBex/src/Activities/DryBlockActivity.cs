/*
 * Runs a dry-block calibrator screen over Bluetooth. The screen reads an input value and a probe
 * value from the device about once a second on a background thread, shows them in the user's
 * chosen temperature unit, and plots both against time. Input and output types are picked in
 * selector activities, and setpoints come from a keypad or the InfraRed screen; each choice comes
 * back through OnActivityResult and is sent to the device. The plotted points can be written to a
 * CSV file, and optionally passed to an email app. The reader thread and the UI share the current
 * ranges, the units and the reading flag, and OnDestroy clears that flag to stop the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Timers;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Xamarin.Android;
using Velsarix.Calibrators;
using Velsarix.Calibrators.Comm;
using Velsarix.Calibrators.SignalConfiguration;
using ZenleBex.Models;
using ZenleBex.Repos;

namespace ZenleBex.Activities
{
    /// <summary>
    /// A full-screen activity fixed to landscape. If the device cannot be reached, at startup or on
    /// a later command, it swaps in the startup-failure layout, which has only a back button.
    /// </summary>
    [Activity(Label = "DryBlockActivity", Theme = "@style/Theme.AppCompat.Light.NoActionBar.FullScreen", ScreenOrientation = ScreenOrientation.Landscape)]
    public class DryBlockActivity : Activity
    {
        private ImageView backBtn;
        /// <summary>
        /// Only ever disabled in the shown code, and only after a null check, so it stays null
        /// unless set elsewhere.
        /// </summary>
        private System.Timers.Timer _updateInputTimer;
        private TextView _inputTxt;
        private TextView _outputTxt;

        private TextView inputType;
        private TextView outputType;

        private TextView inputUnit;
        private TextView outputUnit;

        /// <summary>
        /// The plot objects are built once in CreatePlotModel. The reader thread adds points to the
        /// two series through RunOnUiThread.
        /// </summary>
        PlotView plotViewModel;
        LinearAxis xAxis;
        LinearAxis yAxis;
        LineSeries inputSeries;
        LineSeries probeSeries;
        PlotModel plotModel;
        Thread updateThread;

        /// <summary>
        /// Device driver opened in OnCreate and released in OnDestroy. Every read and every change
        /// command goes through it.
        /// </summary>
        BluetoothCommDriverDryBlock bt;
        /// <summary>
        /// Held by the reader thread around each pair of reads, so the input and probe values are
        /// read together.
        /// </summary>
        readonly object readLocker = new object();
        TextView inputDescTxt;
        TextView outputDescTxt;

        /// <summary>
        /// popInputRanges holds only the dry-block ranges. inputRanges adds the RTD and
        /// thermocouple ranges and is the list that selector ids are looked up in.
        /// </summary>
        List<InputRange> popInputRanges = new List<InputRange>();
        List<InputRange> inputRanges = new List<InputRange>();
        List<OutputRange> outputRanges = new List<OutputRange>();

        TextView saveCsvBtn;
        InputRange currentInputRange;
        OutputRange currentOutputRange;
        UnitConverter converter;

        /// <summary>
        /// unitBase is the unit the device reads and takes setpoints in. unitDesired is the unit
        /// shown on screen and is changed by the unit selector. Both start equal, so nothing is
        /// converted until the user picks another unit.
        /// </summary>
        string unitBase = "°C";
        string unitDesired = "°C";

        /// <summary>
        /// Kept as a field so the save-and-mail image button inside the dialog's own view can
        /// dismiss it.
        /// </summary>
        AlertDialog dialog;

        /// <summary>
        /// Last setpoint sent to the device, in unitBase, so the "SP=" label can be converted again
        /// when the display unit changes.
        /// </summary>
        float setPoint;
        /// <summary>
        /// Loop flag of the reader thread. It is set in StartUpdater and cleared by a failed read
        /// or by OnDestroy.
        /// </summary>
        bool _isReading;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            bt = new BluetoothCommDriverDryBlock();
            Configuration config = Configuration.GetConfiguration();
            // With no connection, OnCreate stops after wiring the failure layout's back button, so
            // none of the main views, ranges or reader thread are set up.
            if (!bt.GetBluetoothConn(config.DryBlockBluetoothName))
            {
                Toast.MakeText(this, Resource.String.lostConnection, ToastLength.Long).Show();
                SetContentView(Resource.Layout.activity_Startup_Failure);
                backBtn = FindViewById<ImageView>(Resource.Id.backBtn);
                backBtn.Click += BackBtn_Click;
                return;
            }
            Toast.MakeText(this, "BT Found", ToastLength.Long).Show();
            SetContentView(Resource.Layout.activity_DryBlock);

            backBtn = FindViewById<ImageView>(Resource.Id.backBtn);
            backBtn.Click += BackBtn_Click;

            _inputTxt = FindViewById<TextView>(Resource.Id.inputTxt);
            _outputTxt = FindViewById<TextView>(Resource.Id.outputTxt);

            _outputTxt.Click += _outputTxt_Click;

            plotViewModel = FindViewById<PlotView>(Resource.Id.plotDryBlock);
            plotViewModel.Model = CreatePlotModel();

            // Must come after _inputTxt and _outputTxt are found, because it sets their typeface.
            SetFontFace();

            inputUnit = FindViewById<TextView>(Resource.Id.inputUnit);
            outputUnit = FindViewById<TextView>(Resource.Id.outputUnit);

            inputType = FindViewById<TextView>(Resource.Id.inputType);
            inputDescTxt = FindViewById<TextView>(Resource.Id.inputName);
            outputDescTxt = FindViewById<TextView>(Resource.Id.outputName);
            inputType.Click += InputType_Click;

            outputType = FindViewById<TextView>(Resource.Id.outType);

            saveCsvBtn = FindViewById<TextView>(Resource.Id.saveCsvBtn);
            saveCsvBtn.Click += SaveCsvBtn_Click;

            specialOuputFunctionsBtn = FindViewById<TextView>(Resource.Id.specialOuputFunctionsBtn);
            specialOuputFunctionsBtn.Click += SpecialOuputFunctionsBtn_Click;

            // Sends the first input range to the device. On failure it shows the failure layout
            // and runs OnDestroy, and leaves currentOutputRange null.
            CreateInputRanges();
            // No output range means the first command failed and the failure layout is shown.
            if (currentOutputRange == null)
                return;
            // Reads the device's current output value once, so the output text, unit and name show
            // before the first loop tick.
            UpdateOutputValue();

            // Created before the updater starts, because the reader thread converts every probe
            // value with it.
            converter = new UnitConverter("Temperature");
            outputUnit.Click += OutputUnit_Click;

            SetUpdateTimer();
        }

        /// <summary>
        /// Request code 1000. OnActivityResult takes the chosen unit name from the "result" extra.
        /// </summary>
        private void OutputUnit_Click(object sender, EventArgs e)
        {
            // open unit selector
            StartActivityForResult(typeof(UnitSelectorActivityTemperature), 1000);
        }

        TextView specialOuputFunctionsBtn;
        /// <summary>
        /// Request code 999. The returned value is treated as a new setpoint.
        /// </summary>
        private void SpecialOuputFunctionsBtn_Click(object sender, EventArgs e)
        {
            StartActivityForResult(typeof(InfraRed), 999);
        }

        /// <summary>
        /// Builds a file-name dialog with two ways to save. The image button saves, then offers the
        /// file by email. OK saves only. Cancel saves nothing. SetCancelable(false) means the
        /// dialog closes only through one of these.
        /// </summary>
        private void SaveCsvBtn_Click(object sender, EventArgs e)
        {
            LayoutInflater inflater = LayoutInflater.From(this);
            View view = inflater.Inflate(Resource.Layout.CsvDialog, null);
            AlertDialog.Builder alertbuilder = new AlertDialog.Builder(this);
            alertbuilder.SetView(view);
            var userdata = view.FindViewById<EditText>(Resource.Id.fileName);

            var saveMailButton = view.FindViewById<ImageButton>(Resource.Id.cancelImgBtn);
            // The dialog is dismissed first, so it closes whether or not the save then succeeds.
            saveMailButton.Click += (object s, EventArgs v) =>
            {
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
            alertbuilder.SetCancelable(false).SetPositiveButton(GetString(Resource.String.ok), (b, c) =>
            {
                try
                {
                    // The typed text becomes the file name with ".csv" added. An existing file of
                    // that name is overwritten.
                    SaveToCSV(userdata.Text);
                    Toast.MakeText(this, GetString(Resource.String.txtFileSaved) + userdata.Text, ToastLength.Long).Show();
                }
                catch (Exception)
                {
                    Toast.MakeText(this, GetString(Resource.String.fileSaveCancelled), ToastLength.Long).Show();
                }
            }).SetNegativeButton(GetString(Resource.String.cancel), (t, v) =>
            {
                alertbuilder.Dispose();
                Toast.MakeText(this, GetString(Resource.String.txtSavingCanceled), ToastLength.Long).Show();
            });
            dialog = alertbuilder.Create();
            dialog.Show();
        }

        /// <summary>
        /// Writes a CSV with no header, one "date;input" line per plotted input point, to
        /// andromeda/logger under external storage, then starts a send chooser with that file
        /// attached.
        /// </summary>
        void SaveToCSVAndSendMail(string fileName)
        {
            // The permission request does not wait for the user's answer. The file write below
            // runs straight away, so on the very first use it can fail if access has not already
            // been granted; the dialog's handlers then report the file as not saved.
            ActivityCompat.RequestPermissions(this, new String[] { Android.Manifest.Permission.WriteExternalStorage }, 444);

            var sb = new System.Text.StringBuilder();

            foreach (var line in inputSeries.Points)
            {
                sb.Append(OxyPlot.Axes.DateTimeAxis.ToDateTime(line.X).ToString());
                sb.Append(";");
                // Every row uses the current input range's decimal places. For example, with
                // DecimalPlaces 3 a reading of 12.3456 is written as "12.346".
                sb.Append(line.Y.ToString("F" + currentInputRange.DecimalPlaces.ToString()));
                sb.AppendLine();
            }

            var sdcard = Android.OS.Environment.ExternalStorageDirectory.Path;
            var dirpath = System.IO.Path.Combine(sdcard, "andromeda/logger");
            if (!System.IO.Directory.Exists(dirpath))
            {
                System.IO.Directory.CreateDirectory(dirpath);
            }
            using (var file = new StreamWriter(System.IO.Path.Combine(dirpath, fileName + ".csv")))
            {
                file.Write(sb.ToString());
            }

            var builder = new StrictMode.VmPolicy.Builder();
            StrictMode.SetVmPolicy(builder.Build());

            Android.Net.Uri uri = Android.Net.Uri.FromFile(new Java.IO.File(System.IO.Path.Combine(dirpath, fileName + ".csv")));

            Intent intent = new Intent(Intent.ActionSend);
            intent.PutExtra(Intent.ExtraSubject, "Andromeda data logger file");
            intent.PutExtra(Intent.ExtraText, "See attached file");
            intent.PutExtra(Intent.ExtraStream, uri);
            // "message/rfc822" limits the chooser to apps that send email.
            intent.SetType("message/rfc822");
            StartActivity(Intent.CreateChooser(intent, GetString(Resource.String.sendEmailCSV)));
        }

        /// <summary>
        /// Writes a CSV with a "DATE;INPUT;PROBE" header, one line per plotted time, to the same
        /// folder and file name as SaveToCSVAndSendMail.
        /// </summary>
        void SaveToCSV(string fileName)
        {
            // Request access to files
            ActivityCompat.RequestPermissions(this, new String[] { Android.Manifest.Permission.WriteExternalStorage }, 444);

            var sb = new System.Text.StringBuilder();
            sb.Append("DATE;INPUT;PROBE");
            sb.AppendLine();
            int cnt = 0;
            // Probe points are matched to input points by position. Each UI tick adds one point to
            // both series, so the two lists have the same length.
            foreach (var line in inputSeries.Points)
            {
                // The date is formatted with the device's current culture, and the separator is a
                // semicolon.
                sb.Append(OxyPlot.Axes.DateTimeAxis.ToDateTime(line.X).ToString());
                sb.Append(";");
                sb.Append(line.Y.ToString("F" + currentInputRange.DecimalPlaces.ToString()));
                sb.Append(";");
                // The probe column always has two decimals, whatever the input range's setting.
                sb.Append(probeSeries.Points[cnt++].Y.ToString("F2"));
                sb.AppendLine();
            }

            var sdcard = Android.OS.Environment.ExternalStorageDirectory.Path;
            var dirpath = System.IO.Path.Combine(sdcard, "andromeda/logger");
            if (!System.IO.Directory.Exists(dirpath))
            {
                System.IO.Directory.CreateDirectory(dirpath);
            }
            using (var file = new StreamWriter(System.IO.Path.Combine(dirpath, fileName + ".csv")))
            {
                file.Write(sb.ToString());
            }
        }

        private void CreateInputRanges()
        {
            // The list returned by GetInputRanges is extended with AddRange on the next lines. A
            // first call that returned the same list as the second would grow popInputRanges as
            // well.
            popInputRanges = DryBlockInputRepo.GetInputRanges();
            inputRanges = DryBlockInputRepo.GetInputRanges();
            inputRanges.AddRange(DryBlockRTDInputRepo.GetRtdInputRanges());
            inputRanges.AddRange(MCSXIITcInputRepo.GetTCInputRanges());

            // The first combined range is the startup input, and it is sent to the device at once
            // so the screen and the device agree.
            currentInputRange = inputRanges[0];
            try
            {
                bt.ChangeInputType(currentInputRange.Code);
            }
            catch (Exception)
            {
                Toast.MakeText(this, Resource.String.lostConnection, ToastLength.Long).Show();
                SetContentView(Resource.Layout.activity_Startup_Failure);
                backBtn = FindViewById<ImageView>(Resource.Id.backBtn);
                backBtn.Click += BackBtn_Click;
                // OnDestroy is called by hand here to stop the driver. The activity itself stays
                // open on the failure layout.
                OnDestroy();
                return;
            }
            // Set only after the input command succeeds, so a null currentOutputRange tells
            // OnCreate that setup failed.
            outputRanges = DryBlockOutputRepo.GetOutputRanges();
            currentOutputRange = outputRanges[0];

            inputDescTxt.Text = currentInputRange.Name;
        }

        private void _outputTxt_Click(object sender, EventArgs e)
        {
            StartActivityForResult(typeof(NumKeyPadActivity), 666);
        }

        /// <summary>
        /// Only starts the reader thread.
        /// </summary>
        void SetUpdateTimer()
        {
            StartUpdater();
        }

        private void _editValue_Click(object sender, EventArgs e)
        {
            StartActivityForResult(typeof(NumKeyPadActivity), 666);
        }

        private void InputType_Click(object sender, EventArgs e)
        {
            StartActivityForResult(typeof(DryBlockInputSelectorActivity), 667);
        }

        private void OutputType_Click(object sender, EventArgs e)
        {
            StartActivityForResult(typeof(OutputSelectorMCSXII), 665);
        }

        /// <summary>
        /// Sends each returning activity to its handler by request code. Results other than
        /// Result.Ok are ignored, and each handled case returns once it is done.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == 1000)
            {
                if (resultCode == Result.Ok)
                {
                    unitDesired = data.GetStringExtra("result");
                    // Example: with setPoint 100 and a change from °C to °F, the label becomes
                    // "SP= 212.00". setPoint itself stays in the base unit.
                    var newValue = converter.CalculateBetween(unitBase, unitDesired, setPoint);
                    outputType.Text = "SP= " + NumericHelper.ForceDecimalAsDot(newValue.ToString("F2"));
                    return;
                }
            }

            if (requestCode == 999)
            {
                if (resultCode == Result.Ok)
                {
                    var result = NumericHelper.CheckStringForDecimalSeparator(data.GetStringExtra("result"));
                    // Wraps the InfraRed value in an Intent under "result", so ChangeSetpoint
                    // reads it the same way as a keypad result.
                    Intent intent = new Intent(this, typeof(DryBlockActivity));
                    intent.PutExtra("result", result);
                    ChangeSetpoint(intent);
                    return;
                }
            }

            if (requestCode == 667)
            {
                if (resultCode == Result.Ok)
                {
                    // The selector returns the range id as a string, and the id is looked up in
                    // the combined inputRanges list.
                    int id = int.Parse(data.GetStringExtra("result"));
                    InputRange inputRange = inputRanges.GetByID(id);
                    try
                    {
                        // For a thermocouple, the selector's JSON gives the settings. They are
                        // sent in this order: input code, thermocouple type, CJC mode, then CJC
                        // temperature.
                        if (inputRange is TCInput)
                        {
                            TCInput thermoCouple = JsonConvert.DeserializeObject<TCInput>(data.GetStringExtra("ThermoCouple"));
                            bt.ChangeInputType(thermoCouple.Code);
                            bt.ChangeThermoCoupleType(thermoCouple.TypeCode);
                            bt.ChangeThermoCoupleCJCMode(thermoCouple.CjcCompensationMode);
                            bt.ChangeThermoCoupleCJCInputTemperature(thermoCouple.CJCTemp);
                            currentInputRange = inputRange;
                            inputDescTxt.Text = currentInputRange.Name;
                            return;
                        }
                        if (inputRange is RTDInput)
                        {
                            RTDInput thermoResistance = JsonConvert.DeserializeObject<RTDInput>(data.GetStringExtra("ThermoResistance"));
                            // For an RTD, the type code and wire count go as a two-element array,
                            // then the input code.
                            bt.ChangeThermoresistanceType(new int[] { thermoResistance.TypeCode, thermoResistance.Wires });
                            bt.ChangeInputType(thermoResistance.Code);
                            currentInputRange = inputRange;
                            inputDescTxt.Text = currentInputRange.Name;
                            return;
                        }
                        bt.ChangeInputType(inputRange.Code);
                    }
                    catch (Exception)
                    {
                        // Any failed command ends the session the same way as at startup.
                        // currentInputRange keeps its old value, because it is only set after the
                        // device accepted the change.
                        Toast.MakeText(this, Resource.String.lostConnection, ToastLength.Long).Show();
                        SetContentView(Resource.Layout.activity_Startup_Failure);
                        backBtn = FindViewById<ImageView>(Resource.Id.backBtn);
                        backBtn.Click += BackBtn_Click;
                        OnDestroy();
                        return;
                    }
                    currentInputRange = inputRange;
                    inputDescTxt.Text = currentInputRange.Name;
                    return;
                }
            }

            if (requestCode == 665)
            {
                if (resultCode == Result.Ok)
                {
                    int id = int.Parse(data.GetStringExtra("result"));
                    OutputRange outputRange = outputRanges.GetOutputByID(id);

                    // Builds a zero with the range's decimal places, so the setpoint is reset to
                    // zero for the new output. For example, DecimalPlaces 2 gives "." + "00" and
                    // sends "0.00".
                    var extraZeros = ".";
                    if (outputRange is TCOutput)
                    {
                        TCOutput thermoCouple = JsonConvert.DeserializeObject<TCOutput>(data.GetStringExtra("ThermoCouple"));
                        bt.ChangeOutputType(thermoCouple.Code);
                        // The thermocouple type code is taken from the range in outputRanges. The
                        // CJC mode and temperature come from the deserialized selector result.
                        bt.ChangeThermoCoupleOutputType((outputRange as TCOutput).TypeCode);
                        bt.ChangeThermoCoupleOutputCJCMode(thermoCouple.CjcCompensationMode);
                        bt.ChangeThermoCoupleCJCInputTemperature(thermoCouple.CJCTemp);
                        currentOutputRange = outputRange;
                        for (int i = 0; i < outputRange.DecimalPlaces; i++)
                        {
                            extraZeros += "0";
                        }
                        bt.ChangeSetPoint("0" + extraZeros, outputRange.DecimalPlaces);
                        // Reads back the output value so the text, symbol and name show the new
                        // range.
                        UpdateOutputValue();
                        return;
                    }
                    if (outputRange is RTDOutput)
                    {
                        RTDOutput thermoResistance = JsonConvert.DeserializeObject<RTDOutput>(data.GetStringExtra("ThermoResistance"));
                        bt.ChangeOutputType(thermoResistance.Code);
                        bt.ChangeOutputThermoResistanceType((outputRange as RTDOutput).TypeCode);
                        currentOutputRange = outputRange;
                        for (int i = 0; i < outputRange.DecimalPlaces; i++)
                        {
                            extraZeros += "0";
                        }
                        bt.ChangeSetPoint("0" + extraZeros, outputRange.DecimalPlaces);
                        UpdateOutputValue();
                        return;
                    }
                    bt.ChangeOutputType(outputRange.Code);
                    currentOutputRange = outputRange;
                    for (int i = 0; i < outputRange.DecimalPlaces; i++)
                    {
                        extraZeros += "0";
                    }
                    bt.ChangeSetPoint("0" + extraZeros, outputRange.DecimalPlaces);
                    UpdateOutputValue();
                    return;
                }
            }

            if (requestCode == 666)
            {
                if (resultCode == Result.Ok)
                {
                    // The range is in the base unit, so the typed value is converted to it first.
                    var baseUnitValue = Math.Round(converter.CalculateBetween(unitDesired, unitBase, Convert.ToDouble(data.GetStringExtra("result"))), 2);
                    if (baseUnitValue < currentOutputRange.Min || baseUnitValue > currentOutputRange.Max)
                    {
                        Toast.MakeText(this, "OUT OF RANGE", ToastLength.Long).Show();
                        return;
                    }
                    // Gets the same Intent, so the value is parsed and converted again there.
                    ChangeSetpoint(data);
                }
            }
        }

        /// <summary>
        /// Sends a setpoint to the device and updates the labels. A value that cannot be parsed, or
        /// a failed command, shows an OpError toast and leaves the labels as they were at the point
        /// of failure.
        /// </summary>
        void ChangeSetpoint(Intent data)
        {
            try
            {
                // typedValue is the value in the user's chosen unit. baseUnitValue is that value converted
                // back to the base unit, and only baseUnitValue is sent to the device, always with 2
                // decimals and a dot separator. For example, 212 °F becomes 100.00.
                double typedValue = Math.Round(Convert.ToSingle(data.GetStringExtra("result")), 2);
                double baseUnitValue = Math.Round(converter.CalculateBetween(unitDesired, unitBase, typedValue), 2);
                setPoint = Convert.ToSingle(baseUnitValue);
                // This typed value is only briefly shown, because UpdateOutputValue below
                // overwrites _outputTxt with the value read from the device.
                _outputTxt.Text = NumericHelper.CheckStringForDecimalSeparator(typedValue.ToString("F2"));
                bt.ChangeSetPoint(NumericHelper.ForceDecimalAsDot(baseUnitValue.ToString("F2")), 2);
                outputType.Text = "SP= " + NumericHelper.ForceDecimalAsDot(typedValue.ToString("F2"));
                UpdateOutputValue();
            }
            catch (Exception)
            {
                Toast.MakeText(this, Resource.String.OpError, ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Reads the device's output at the current range's decimal places and shows it with that
        /// range's symbol and name. On any failure it leaves the screen.
        /// </summary>
        private void UpdateOutputValue()
        {
            try
            {
                var value = bt.GetOutputValue(currentOutputRange.DecimalPlaces);
                _outputTxt.Text = NumericHelper.ForceDecimalAsDot(value.ToString("F" + currentOutputRange.DecimalPlaces.ToString()));
                outputUnit.Text = currentOutputRange.Symbol;
                outputDescTxt.Text = currentOutputRange.Name;
            }
            catch
            {
                Toast.MakeText(this, Resource.String.txtLostConnection, ToastLength.Long).Show();
                if (_updateInputTimer != null)
                {
                    _updateInputTimer.Enabled = false;
                }
                // Calls the base method directly, so this overridden OnBackPressed does not show
                // its exit dialog and the activity closes at once.
                base.OnBackPressed();
            }
        }

        /// <summary>
        /// Also called by hand from the failure paths. Clearing _isReading first lets the loop end,
        /// and the Join waits at most one second for it. Errors are swallowed, so base.OnDestroy
        /// always runs.
        /// </summary>
        protected override void OnDestroy()
        {
            _isReading = false;
            try
            {
                if (bt != null)
                {
                    bt.Destroy();
                }
            }
            catch (Exception)
            {
            }
            try
            {
                if (updateThread != null)
                {
                    updateThread.Join(1000);
                }
            }
            catch (Exception)
            {
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Counts invalid reads in a row. It is cleared once a read gets past the check or fails
        /// with an exception.
        /// </summary>
        int errCnt = 0;

        /// <summary>
        /// Starts the background read loop. Each pass reads both values under readLocker, converts
        /// them for display, posts them to the UI thread, then sleeps one second. A tick therefore
        /// takes a little over a second.
        /// </summary>
        void StartUpdater()
        {
            _isReading = true;

            updateThread = new Thread(() =>
            {
                while (_isReading)
                {
                    // Declared inside the loop, so each posted UI callback keeps its own pair of
                    // values.
                    float inputvalue = 0;
                    float probeValue = 0;
                    lock (readLocker)
                    {
                        try
                        {
                            inputvalue = bt.GetInputValue();
                            probeValue = bt.GetProbeValue();
                            // float.MinValue from the driver marks a failed read. The pass waits
                            // 500 ms and tries again without posting anything, and the lock is
                            // released as the loop moves on.
                            if (inputvalue == float.MinValue || probeValue == float.MinValue)
                            {
                                errCnt++;
                                Java.Lang.Thread.Sleep(500);
                                continue;
                            }
                            // Only RTD and thermocouple inputs are temperatures in the base unit.
                            // Other inputs keep their own unit and are not converted.
                            if (currentInputRange is RTDInput || currentInputRange is TCInput)
                            {
                                inputvalue = Convert.ToSingle(converter.CalculateBetween(unitBase, unitDesired, inputvalue));
                            }
                            // The probe is always a temperature. For example, 100 °C shown in °F
                            // becomes 212.
                            probeValue = Convert.ToSingle(converter.CalculateBetween(unitBase, unitDesired, probeValue));
                        }
                        catch (Exception)
                        {
                            // An exception ends the loop after this pass. The UI callback that
                            // follows sees the cleared flag and shows the failure layout.
                            _isReading = false;
                        }
                    }
                    errCnt = 0;
                    RunOnUiThread(() =>
                    {
                        // This checks the flag as it stands when the UI callback runs, not as it
                        // was when the values were read. OnDestroy clears the flag too, so a
                        // screen that is closing skips it.
                        if (IsFinishing)
                            return;
                        if (!_isReading)
                        {
                            Toast.MakeText(this, Resource.String.lostConnection, ToastLength.Long).Show();
                            SetContentView(Resource.Layout.activity_Startup_Failure);
                            backBtn = FindViewById<ImageView>(Resource.Id.backBtn);
                            backBtn.Click += BackBtn_Click;
                            return;
                        }
                        // Input text uses the input range's decimal places, and probe text always
                        // uses two.
                        _inputTxt.Text = (NumericHelper.ForceDecimalAsDot(inputvalue.ToString("F" + currentInputRange.DecimalPlaces.ToString())));
                        _outputTxt.Text = NumericHelper.ForceDecimalAsDot(probeValue.ToString("F2"));

                        outputUnit.Text = unitDesired;
                        // The label shows the range's own symbol for non-temperature inputs and
                        // the chosen unit for RTD and thermocouple inputs, matching the conversion
                        // done on the reader thread.
                        inputUnit.Text = (!(currentInputRange is RTDInput) && !(currentInputRange is TCInput)) ? currentInputRange.Symbol : unitDesired;

                        // Both series get a point with the same UI-thread time, which keeps them
                        // the same length for SaveToCSV.
                        inputSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(DateTime.Now), inputvalue));
                        probeSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(DateTime.Now), probeValue));

                        // Passing true makes the plot recompute its data, so the y axis fits the
                        // new points.
                        plotModel.InvalidatePlot(true);
                    });
                    Thread.Sleep(1000);
                }
            });

            updateThread.Start();
        }

        private void BackBtn_Click(object sender, EventArgs e)
        {
            OnBackPressed();
        }

        void SetFontFace()
        {
            Typeface tf = Typeface.CreateFromAsset(Application.Assets, "lator.ttf");
            _inputTxt.SetTypeface(tf, TypefaceStyle.Bold);
            _outputTxt.SetTypeface(tf, TypefaceStyle.Bold);
        }

        /// <summary>
        /// Asks before leaving. Only OK calls the base method and closes the activity, and Cancel
        /// leaves the screen as it is.
        /// </summary>
        public override void OnBackPressed()
        {
            Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
            Android.App.AlertDialog myalert = alert.Create();
            myalert.SetTitle(this.GetString(Resource.String.Exit));
            myalert.SetMessage(this.GetString(Resource.String.ExitMsg));
            myalert.SetButton(this.GetString(Resource.String.Ok), (c, ev) => { base.OnBackPressed(); });
            myalert.SetButton2(this.GetString(Resource.String.Cancel), (c, ev) => { });
            myalert.Show();
        }

        /// <summary>
        /// Builds the plot and stores it, its axes and its two series in fields, because the reader
        /// callback and the CSV writers use them later.
        /// </summary>
        private PlotModel CreatePlotModel()
        {
            plotModel = new PlotModel();
            plotModel.Title = "DATALOGGER";

            this.xAxis = new DateTimeAxis
            {
                Position = AxisPosition.Bottom
            };

            // The x axis starts fixed at a ten-minute window from the moment the activity is
            // created. The y axis fits the readings.
            this.xAxis.Minimum = DateTimeAxis.ToDouble(DateTime.Now);
            this.xAxis.Maximum = DateTimeAxis.ToDouble(DateTime.Now.AddMinutes(10));
            // The axis values are OxyPlot date numbers, and the labels show hours and minutes.
            this.xAxis.MinorGridlineColor = OxyColor.FromRgb(250, 238, 207);
            this.xAxis.MinorGridlineStyle = LineStyle.Solid;
            this.xAxis.MinorTickSize = 1;
            this.xAxis.MinorStep = 1;
            this.xAxis.StringFormat = "HH:mm";

            this.yAxis = new LinearAxis
            {
                Position = AxisPosition.Left
            };

            plotModel.Axes.Add(this.xAxis);
            plotModel.Axes.Add(this.yAxis);

            // With MarkerType None, no markers are drawn, so the marker size and stroke colours do
            // not show. The input series is added first and the probe series second.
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
