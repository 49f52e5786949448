/*
 * Runs the dry block calibrator screen. On creation it connects to the device over Bluetooth by
 * the configured name and switches the device to the first input range. It then starts a
 * background thread that polls input and probe readings about once a second and posts them to the
 * labels and a time plot. Taps open selector and keypad activities, whose results come back
 * through OnActivityResult by request code and are forwarded to the driver as input, output, unit
 * or setpoint changes. The setpoint is kept in the Celsius base unit while labels use the chosen
 * display unit, and OnDestroy stops the poller and releases the driver.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Xamarin.Android;
using ZenleBex.Models;
using Velsarix.Calibrators.Comm;
using Environment = Android.OS.Environment;
using File = Java.IO.File;
using FileWriter = Java.IO.FileWriter;
using Velsarix.Calibrators.SignalConfiguration;

namespace ZenleBex.Activities
{

    /// <summary>
    /// Exposes through IDataGetter the last input and probe readings stored by the poller.
    /// </summary>
    [Obsolete]
    public class DryBlockFragment : Fragment, IDataGetter
    {
        Android.Widget.ImageView backBtn;
        TextView _inputTxt;
        TextView _outputTxt;
        TextView inputType, outputType, inputUnit, outputUnit;
        PlotView plotViewModel;
        LinearAxis xAxis, yAxis;
        LineSeries inputSeries;
        LineSeries probeSeries;
        PlotModel plotModel;
        /// <summary>
        /// Polling thread created by StartUpdater; OnDestroy waits up to a second for it after
        /// clearing _isReading.
        /// </summary>
        Thread updateThread;

        /// <summary>
        /// Held by the poller around each pair of device reads and their unit conversion.
        /// </summary>
        private object readLocker = new object();
        BluetoothCommDriverDryBlock bt;
        TextView inputDescTxt, outputDescTxt, saveCsvBtn, specialOuputFunctionsBtn;
        List<InputRange> popInputRanges = new List<InputRange>();
        /// <summary>
        /// Selectable inputs: the dry block list followed by the RTD and TC lists; the input
        /// selector's result ID is looked up here.
        /// </summary>
        List<InputRange> inputRanges = new List<InputRange>();
        List<OutputRange> outputRanges = new List<OutputRange>();
        InputRange currentInputRange;
        /// <summary>
        /// Supplies Min and Max for the setpoint range check, and the decimal places for output
        /// reads and for the zero setpoint sent on an output change.
        /// </summary>
        OutputRange currentOutputRange;
        UnitConverter converter;
        AlertDialog dialog;
        /// <summary>
        /// Last accepted setpoint in the base unit, rounded to two places; only its label is
        /// recomputed when the display unit changes.
        /// </summary>
        private float setPoint;
        private View rootView;
        /// <summary>
        /// Loop flag of the poller: OnDestroy clears it to stop polling, and the poller clears it
        /// after a failed read, in which case the UI callback shows an error instead of values.
        /// </summary>
        private bool _isReading;
        private int errCnt;
        /// <summary>
        /// unitBase is the unit readings arrive in and setpoints are sent in; unitDesired is the
        /// display unit from the unit selector, and every conversion runs between the two.
        /// </summary>
        string unitBase = "\u00b0C", unitDesired = "\u00b0C";
        /// <summary>
        /// Latest converted readings, stored by the poller for GetInputValue and GetOutputValue;
        /// outputValue holds the probe reading.
        /// </summary>
        private float inputValue;
        private float outputValue;
        /// <summary>
        /// Set false in OnCreateView when the connection fails; OnActivityCreated then skips all
        /// setup, because the error layout has none of the views it looks up.
        /// </summary>
        private bool btConnected = true;

        /// <summary>
        /// Keeps the inflated root so that OnActivityCreated, which runs after this, can find the
        /// views.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            rootView = view;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The connection is attempted here, before any view exists, because its result decides
            // which layout is inflated.
            bt = new BluetoothCommDriverDryBlock();
            Configuration conf = Configuration.GetConfiguration();
            if (!(bt.GetBluetoothConn(conf.DryBlockBluetoothName)))
            {
                btConnected = false;
                return inflater.Inflate(Resource.Layout.NoBtFoundErrorLayout, container, false);
            }
            return inflater.Inflate(Resource.Layout.DryBlockView, container, false);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            if (btConnected == false) { return; }

            View mainLayout = rootView;

            LinearLayout inputsContainer = (LinearLayout)mainLayout.FindViewById(Resource.Id.inputsContainer);
            inputsContainer.Visibility = ViewStates.Gone;
            
            backBtn = (ImageView) mainLayout.FindViewById(Resource.Id.backBtn);
            backBtn.Click += BackBtn_Click;
            _inputTxt = (TextView) mainLayout.FindViewById(Resource.Id.input_txt);
            _outputTxt = (TextView) mainLayout.FindViewById(Resource.Id.output_txt);
            _outputTxt.Click += _outputTxt_Click;
            plotViewModel = mainLayout.FindViewById<PlotView>(Resource.Id.plotViewModel);
            // Also assigns plotModel, inputSeries and probeSeries, which the poller and the CSV
            // methods use.
            plotViewModel.Model = CreatePlotModel();
            
            SetFontFace();

            inputUnit = mainLayout.FindViewById<TextView>(Resource.Id.inputMeasureUnit);
            outputUnit = mainLayout.FindViewById<TextView>(Resource.Id.outputMeasureUnit);
            inputType = mainLayout.FindViewById<TextView>(Resource.Id.inputMeasureDesc);
            inputDescTxt = mainLayout.FindViewById<TextView>(Resource.Id.inputDescTxt);
            outputDescTxt = mainLayout.FindViewById<TextView>(Resource.Id.outputDescTxt);
            inputType.Click += InputType_Click;
            outputType = mainLayout.FindViewById<TextView>(Resource.Id.outputMeasureDesc);
            saveCsvBtn = mainLayout.FindViewById<TextView>(Resource.Id.csvBtn);
            saveCsvBtn.Click += SaveCsvBtn_Click;
            specialOuputFunctionsBtn = mainLayout.FindViewById<TextView>(Resource.Id.specfuncBtn);
            specialOuputFunctionsBtn.Click += SpecialOuputFunctionsBtn_Click;

            // Must run before UpdateOutputValue, which reads currentOutputRange's decimal places,
            // symbol and name.
            CreateInputRanges();
            // No output range means the first command failed and the driver is released.
            if (currentOutputRange == null)
                return;

            UpdateOutputValue();

            // Created before the poller starts, since every reading and setpoint passes through
            // it.
            converter = new UnitConverter("Temperature");

            outputUnit.Click += OutputUnit_Click;

            // Polling starts last, once every field the poller touches is set.
            SetUpdateTimer();
        }

        private void OutputUnit_Click(object sender, EventArgs e)
        {
            // Request code 1000; the chosen unit string comes back as the "result" extra.
            Intent selectorActivity = new Intent(Activity, typeof(UnitSelectorActivityTemperature));
            StartActivityForResult(selectorActivity, 1000);
        }

        private void SpecialOuputFunctionsBtn_Click(object sender, EventArgs e)
        {
            // Request code 999; the returned "result" value is applied as a setpoint.
            Intent intent = new Intent(Activity, typeof(InfraRed));
            StartActivityForResult(intent, 999);
        }


        private void SaveCsvBtn_Click(object sender, EventArgs e)
        {
            // Shows a non-cancelable dialog asking for a file name: OK writes the full CSV, the
            // image button writes and mails the input rows only, and the negative button just
            // reports the cancellation.
            LayoutInflater inflater = LayoutInflater.From(Activity);
            View view = inflater.Inflate(Resource.Layout.CsvDialog, null);
            AlertDialog.Builder alertbuilder = new AlertDialog.Builder(Activity);
            alertbuilder.SetView(view);
            var userdata = view.FindViewById<EditText>(Resource.Id.fileName);

            // The image button saves and e-mails the data; the dialog's negative button cancels.
            var saveMailButton = view.FindViewById<ImageButton>(Resource.Id.cancelImgBtn);
            saveMailButton.Click += (object s, EventArgs v) =>
            {
                // dialog is assigned before Show below, so it is already set by the time this
                // button can be tapped.
                dialog.Dismiss();

                try
                {
                    SaveToCSVAndSendMail(userdata.Text);
                }
                catch (Exception)
                {
                    // The storage permission asked for on the first save may not be granted yet.
                    Toast.MakeText(Activity, Activity.GetString(Resource.String.fileSaveCancelled), ToastLength.Long).Show();
                }
                alertbuilder.Dispose();
            };
            alertbuilder.SetCancelable(false).SetPositiveButton(Activity.GetString(Resource.String.ok), (b, c) =>
            {
                try
                {
                    // The typed name gets ".csv" appended, and WriteLoggerFile overwrites any
                    // existing file with that name.
                    SaveToCSV(userdata.Text);
                    Toast.MakeText(Activity, Activity.GetString(Resource.String.txtFileSaved) + userdata.Text, ToastLength.Long).Show();
                }
                catch (Exception)
                {
                    Toast.MakeText(Activity, Activity.GetString(Resource.String.fileSaveCancelled), ToastLength.Long).Show();
                }
            }).SetNegativeButton(Activity.GetString(Resource.String.cancel), (t, v) =>
            {
                alertbuilder.Dispose();
                Toast.MakeText(Activity, Activity.GetString(Resource.String.txtSavingCanceled), ToastLength.Long).Show();
            });
            dialog = alertbuilder.Create();
            dialog.Show();
        }

        private void SaveToCSVAndSendMail(string fileName)
        {
            // The permission request is asynchronous and does not wait for the answer, so the
            // write below runs with whatever permission is held now.
            Android.Support.V4.App.ActivityCompat.RequestPermissions(Activity, new String[] { Android.Manifest.Permission.WriteExternalStorage }, 444);

            // Input rows only, without header or probe column, as DryBlockActivity mails them.
            var sb = new System.Text.StringBuilder();
            foreach (var line in inputSeries.Points)
            {
                // Each X double from the plot is converted back to a DateTime and printed in the
                // current culture's format.
                sb.Append(DateTimeAxis.ToDateTime(line.X).ToString());
                sb.Append(";");
                // Values use the current input range's decimal places, even for points recorded
                // under an earlier range; with 3 places, 4.5 becomes 4.500.
                sb.Append(line.Y.ToString("F" + currentInputRange.DecimalPlaces.ToString()));
                sb.AppendLine();
            }

            // The returned folder is used to rebuild the attachment path below.
            var dirpath = WriteLoggerFile(fileName, sb.ToString());

            var builder = new StrictMode.VmPolicy.Builder();
            StrictMode.SetVmPolicy(builder.Build());

            Android.Net.Uri uri = Android.Net.Uri.FromFile(new File(System.IO.Path.Combine(dirpath, fileName + ".csv")));

            Intent intent = new Intent(Intent.ActionSend);
            intent.PutExtra(Intent.ExtraSubject, "Andromeda data logger file");
            intent.PutExtra(Intent.ExtraText, "See attached file");
            intent.PutExtra(Intent.ExtraStream, uri);
            // The message/rfc822 type narrows the chooser to e-mail apps.
            intent.SetType("message/rfc822");
            Activity.StartActivity(Intent.CreateChooser(intent, Activity.GetString(Resource.String.sendEmailCSV)));
        }

        private void SaveToCSV(string fileName)
        {
            Android.Support.V4.App.ActivityCompat.RequestPermissions(Activity, new String[] { Android.Manifest.Permission.WriteExternalStorage }, 444);

            var sb = new System.Text.StringBuilder();
            sb.Append("DATE;INPUT;PROBE");
            sb.AppendLine();
            int cnt = 0;
            // Writes one row per input point, with the probe value always at two decimals, e.g.
            // "<time>;4.500;23.10".
            foreach (var line in inputSeries.Points)
            {
                sb.Append(DateTimeAxis.ToDateTime(line.X).ToString());
                sb.Append(";");
                sb.Append(line.Y.ToString("F" + currentInputRange.DecimalPlaces.ToString()));
                sb.Append(";");
                // Both series are added to together on the UI thread, so index cnt pairs them.
                sb.Append(probeSeries.Points[cnt++].Y.ToString("F2"));
                sb.AppendLine();
            }

            WriteLoggerFile(fileName, sb.ToString());
        }

        /// <summary>Writes fileName.csv under andromeda/logger on the external storage and returns that folder.</summary>
        private string WriteLoggerFile(string fileName, string text)
        {
            var dirpath = System.IO.Path.Combine(Environment.ExternalStorageDirectory.Path, "andromeda/logger");
            // CreateDirectory does nothing when the folder already exists, so repeated saves work;
            // WriteAllText then replaces any file of the same name.
            System.IO.Directory.CreateDirectory(dirpath);
            System.IO.File.WriteAllText(System.IO.Path.Combine(dirpath, fileName + ".csv"), text);
            return dirpath;
        }


        private void CreateInputRanges()
        {
            popInputRanges = ZenleBex.Repos.DryBlockInputRepo.GetInputRanges();
            // inputRanges comes from its own GetInputRanges call and is then extended with the RTD
            // and TC ranges, so an ID returned by the input selector can be any of the three
            // kinds.
            inputRanges = ZenleBex.Repos.DryBlockInputRepo.GetInputRanges();
            inputRanges.AddRange(ZenleBex.Repos.DryBlockRTDInputRepo.GetRtdInputRanges());
            inputRanges.AddRange(ZenleBex.Repos.MCSXIITcInputRepo.GetTCInputRanges());

            // The first dry block range is the starting input; indexing throws if the list is
            // empty.
            currentInputRange = inputRanges[0];
            try
            {
                bt.ChangeInputType(currentInputRange.Code);
            }
            catch (Exception)
            {
                Toast.MakeText(Context, Resource.String.OpError, ToastLength.Long).Show();
                // OnDestroy stops polling and releases the driver; returning here leaves
                // currentOutputRange null for OnActivityCreated to detect.
                OnDestroy();
                return;
            }

            outputRanges = ZenleBex.Repos.DryBlockOutputRepo.GetOutputRanges();
            // The first output range becomes current; no output command is sent for it here.
            currentOutputRange = outputRanges[0];

            inputDescTxt.Text = currentInputRange.Name;
        }

        void _outputTxt_Click(object sender, EventArgs e)
        {
            // Request code 666; the typed number returns as the "result" string.
            Intent numkeypad = new Intent(Activity, typeof(NumKeyPadActivity));
            StartActivityForResult(numkeypad, 666);
        }

        private void SetUpdateTimer()
        {
            StartUpdater();
        }

        void _editValue_Click(object sender, EventArgs e)
        {
            Intent numpad = new Intent(Activity, typeof(NumKeyPadActivity));
            StartActivityForResult(numpad, 666);
        }

        void InputType_Click(object sender, EventArgs e)
        {
            // Request code 667; returns the chosen range ID and, for TC and RTD ranges, their
            // settings as JSON.
            Intent inputSelectorActivity = new Intent(Activity, typeof(DryBlockInputSelectorActivity));
            StartActivityForResult(inputSelectorActivity, 667);
        }

        void OutputType_Click(object sender, EventArgs e)
        {
            // Request code 665; returns an output range ID, plus TC or RTD settings as JSON.
            Intent outputSelectorActivity = new Intent(Activity, typeof(OutputSelectorMCSXII));
            StartActivityForResult(outputSelectorActivity, 665);
        }

        /// <summary>
        /// Dispatches on the request code: 1000 is the display unit, 999 an IR setpoint, 667 the
        /// input range, 665 the output range and 666 a keypad setpoint. Each block also requires
        /// Result.Ok, so a cancelled picker changes nothing.
        /// </summary>
        public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == 1000 && resultCode == Result.Ok)
            {
                unitDesired = data.GetStringExtra("result");
                // The stored setpoint is already in the base unit, so only the SP label is
                // recomputed; readings switch to the new unit on the poller's next pass.
                double convertedSp = converter.CalculateBetween(unitBase, unitDesired, setPoint);
                outputType.Text = "SP= " + NumericHelper.ForceDecimalAsDot(convertedSp.ToString("F2"));
            }

            if (requestCode == 999 && resultCode == Result.Ok)
            {
                string result = NumericHelper.CheckStringForDecimalSeparator(data.GetStringExtra("result"));
                // Wrapped in a fresh intent under "result" so that ChangeSetpoint reads it the
                // same way as a keypad result.
                Intent dataIR = new Intent(Context, typeof(DryBlockActivity));
                dataIR.PutExtra("result", result);
                ChangeSetpoint(dataIR);
            }

            if (requestCode == 667 && resultCode == Result.Ok)
            {
                // int.Parse throws on a missing or non-numeric extra.
                int id = int.Parse(data.GetStringExtra("result"));
                var inputRange = inputRanges.GetByID(id);
                try
                {
                    // For a TC range the device gets the input type, the couple type, the CJC mode
                    // and the CJC temperature, in that order, all taken from the JSON extra.
                    if (inputRange is TCInput)
                    {
                        TCInput tcRange = Newtonsoft.Json.JsonConvert.DeserializeObject<TCInput>(data.GetStringExtra("ThermoCouple"));
                        bt.ChangeInputType(tcRange.Code);
                        bt.ChangeThermoCoupleType(tcRange.TypeCode);
                        bt.ChangeThermoCoupleCJCMode(tcRange.CjcCompensationMode);
                        bt.ChangeThermoCoupleCJCInputTemperature(tcRange.CJCTemp);
                        currentInputRange = inputRange;
                        inputDescTxt.Text = currentInputRange.Name;
                        return;
                    }
                    else if (inputRange is RTDInput)
                    {
                        RTDInput rtdRange = Newtonsoft.Json.JsonConvert.DeserializeObject<RTDInput>(data.GetStringExtra("ThermoResistance"));
                        // For an RTD range the resistance type and wire code are sent before the
                        // input type, the reverse of the TC order.
                        bt.ChangeThermoresistanceType(new int[] { rtdRange.TypeCode, rtdRange.Wires });
                        bt.ChangeInputType(rtdRange.Code);
                        currentInputRange = inputRange;
                        inputDescTxt.Text = currentInputRange.Name;
                        return;

                    }
                    else
                    {
                        // A plain range needs only its input type code.
                        bt.ChangeInputType(inputRange.Code);
                    }
                }
                catch (Exception)
                {
                    Toast.MakeText(Context, Resource.String.OpError, ToastLength.Long).Show();
                    // After any failed command the driver is released, polling stops and
                    // currentInputRange keeps its old value.
                    OnDestroy();
                    return;
                }
                // Reached only from the plain-range branch; the TC and RTD branches set the range
                // themselves before returning.
                currentInputRange = inputRange;
                inputDescTxt.Text = currentInputRange.Name;
             }

            if (requestCode == 665 && resultCode == Result.Ok)
            {
                int id = int.Parse(data.GetStringExtra("result"));
                var outputRange = outputRanges.GetOutputByID(id);

                // Every output change resets the setpoint to zero written with the range's decimal
                // places; for example, 2 places give "0.00".
                string extraZeros = ".";
                if (outputRange is TCOutput)
                {
                    // For output TC
                    TCOutput tcRange = Newtonsoft.Json.JsonConvert.DeserializeObject<TCOutput>(data.GetStringExtra("ThermoCouple"));
                    bt.ChangeOutputType(tcRange.Code);
                    // The couple type comes from the listed range, while the CJC mode and
                    // temperature come from the JSON extra.
                    bt.ChangeThermoCoupleOutputType((outputRange as TCOutput).TypeCode);
                    bt.ChangeThermoCoupleOutputCJCMode(tcRange.CjcCompensationMode);
                    bt.ChangeThermoCoupleCJCInputTemperature(tcRange.CJCTemp);
                    currentOutputRange = outputRange;
                    for (int i = 0; i < outputRange.DecimalPlaces; i++)
                    {
                        extraZeros += "0";
                    }

                    bt.ChangeSetPoint("0" + extraZeros, outputRange.DecimalPlaces);
                    // Refreshes the output value, symbol and name for the new range.
                    UpdateOutputValue();
                    return;
                }
                else if (outputRange is RTDOutput)
                {
                    // For output RTD
                    RTDOutput rtdRange = Newtonsoft.Json.JsonConvert.DeserializeObject<RTDOutput>(data.GetStringExtra("ThermoResistance"));
                    bt.ChangeOutputType(rtdRange.Code);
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
                else
                {
                    // A plain output needs only its output type code before the zero setpoint.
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

            if (requestCode == 666 && resultCode == Result.Ok)
            {
                // Range check converts the number as typed from display units to Celsius, the unit
                // of the range Min and Max.
                double baseUnitValue = Convert.ToDouble(data.GetStringExtra("result"));
                // Rounded to two places before the check, the same precision ChangeSetpoint sends.
                baseUnitValue = Math.Round(converter.CalculateBetween(unitDesired, unitBase, baseUnitValue), 2);
                // Both bounds are inclusive: with Max 150, a converted 150.00 passes and 150.01 is
                // refused.
                if (baseUnitValue < currentOutputRange.Min || baseUnitValue > currentOutputRange.Max)
                {
                    Toast.MakeText(Context, "OUT OF RANGE", ToastLength.Long).Show();
                    return;
                }
                else
                {
                    // ChangeSetpoint parses the same "result" string again itself.
                    ChangeSetpoint(data);
                }
            }
        }

        /// <summary>
        /// Treats "result" as a value in the display unit. It rounds the value, converts it to the
        /// base unit, rounds again, stores it in setPoint and sends it to the device, while the
        /// labels show the typed value. Any parse, conversion or device error ends in an error
        /// toast; steps done before the failure stay done.
        /// </summary>
        private void ChangeSetpoint(Intent data)
        {
            try
            {
                // Parsed as a float in the current culture, then widened to double.
                double typedValue = Convert.ToSingle(data.GetStringExtra("result"));
                typedValue = Math.Round(typedValue, 2);
                double baseUnitValue = Math.Round(converter.CalculateBetween(unitDesired, unitBase, typedValue), 2);
                this.setPoint = Convert.ToSingle(baseUnitValue);
                _outputTxt.Text = NumericHelper.CheckStringForDecimalSeparator(typedValue.ToString("F2"));
                // The device always gets two decimals here, whatever the current output range's
                // decimal places.
                bt.ChangeSetPoint(NumericHelper.ForceDecimalAsDot(baseUnitValue.ToString("F2")), 2);
                outputType.Text = "SP= " + NumericHelper.ForceDecimalAsDot(typedValue.ToString("F2"));
                // UpdateOutputValue then replaces _outputTxt with the device's output value.
                UpdateOutputValue();
            }
            catch (Exception)
            {
                Toast.MakeText(Context, Resource.String.OpError, ToastLength.Long).Show();
            }

        }

        /// <summary>
        /// Reads the output value at the current range's decimal places and shows it with that many
        /// decimals, together with the range's symbol and name. A failed read shows the Bluetooth
        /// error toast.
        /// </summary>
        private void UpdateOutputValue()
        {
            try
            {
                
                // This local shadows the outputValue field, which only the poller sets.
                float outputValue = bt.GetOutputValue(currentOutputRange.DecimalPlaces);
                _outputTxt.Text = NumericHelper.ForceDecimalAsDot(outputValue.ToString("F" + currentOutputRange.DecimalPlaces.ToString()));
                outputUnit.Text = currentOutputRange.Symbol;
                outputDescTxt.Text = currentOutputRange.Name;
            }
            catch
            {
                Toast.MakeText(Context, Resource.String.BtFailure, ToastLength.Long).Show();
            }

        }


        /// <summary>
        /// Clears _isReading first so the poller leaves its loop, releases the driver, then waits
        /// up to one second for the thread, about one poll interval. Errors in either step are
        /// caught, so base.OnDestroy still runs. It is also called directly after a failed device
        /// command.
        /// </summary>
        public override void OnDestroy()
        {
            _isReading = false;
            try
            {
                if (bt != null)
                {
                    bt.Destroy();
                }
            }
            catch (Exception) { }
            try
            {
                if (updateThread != null)
                    updateThread.Join(1000);
            }
            catch (Exception) { }
            base.OnDestroy();
        }

        /// <summary>
        /// Polls on a background thread. Each pass reads the input and probe values under
        /// readLocker, converts them, stores them for IDataGetter, posts them to the UI thread and
        /// then sleeps one second.
        /// </summary>
        private void StartUpdater()
        {
            _isReading = true;
            updateThread = new Thread(() =>
            {
                
                while (_isReading)
                {
                    // Declared inside the loop so that each UI callback captures its own pair of
                    // values.
                    float inputvalue = 0;
                    float probeValue = 0;
                    lock (readLocker)
                    {
                        try
                        {
                            inputvalue = bt.GetInputValue();
                            probeValue = bt.GetProbeValue();
                            // Single.MinValue from either read counts as a failed read: the pass
                            // waits 500 ms and retries, skipping the UI update and the one-second
                            // sleep, and continue releases the lock first.
                            if (inputvalue == Single.MinValue || probeValue == Single.MinValue)
                            {
                                errCnt++;
                                Java.Lang.Thread.Sleep(500);
                                continue;
                            }
                            // Only RTD and TC inputs get the display-unit conversion; other inputs
                            // stay in their range's own unit.
                            if (currentInputRange is RTDInput || currentInputRange is TCInput)
                            {
                                inputvalue = Convert.ToSingle(converter.CalculateBetween(unitBase, unitDesired, inputvalue));
                            }
                            // The probe reading is converted to the display unit on every pass.
                            probeValue = Convert.ToSingle(converter.CalculateBetween(unitBase, unitDesired, probeValue));
                            inputValue = inputvalue;
                            outputValue = probeValue;
                        }
                        catch (Exception)
                        {
                            // Any read or conversion error ends the loop after this pass, and the
                            // UI callback below shows the error toast instead of values.
                            _isReading = false;
                        }
                    }
                    errCnt = 0;

                    // Views may only be touched inside this callback, not from the polling thread.
                    Activity.RunOnUiThread(() =>
                    {
                        // A screen that is closing has cleared the flag itself.
                        if (Activity.IsFinishing)
                            return;
                        if (!_isReading)
                        {
                            Toast.MakeText(Context, Resource.String.OpError, ToastLength.Long).Show();
                            return;
                        }

                        _inputTxt.Text = NumericHelper.ForceDecimalAsDot(inputvalue.ToString("F" + currentInputRange.DecimalPlaces.ToString()));
                        _outputTxt.Text = NumericHelper.ForceDecimalAsDot(probeValue.ToString("F2"));

                        outputUnit.Text = unitDesired;
                        // The unit label follows the same rule as the conversion: the display unit
                        // for RTD and TC inputs, the range symbol otherwise.
                        inputUnit.Text = (!(currentInputRange is RTDInput) && !(currentInputRange is TCInput)) ? currentInputRange.Symbol : unitDesired;

                        // Time for Plot
                        inputSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(DateTime.Now), inputvalue));
                        probeSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(DateTime.Now), probeValue));
                        // Passing true makes OxyPlot re-read the series data, not just redraw.
                        plotModel.InvalidatePlot(true);

                    });
                    Thread.Sleep(1000);
                }
            });
            updateThread.Start();
        }


        private void BackBtn_Click(object sender, EventArgs e)
        {
            // Delegates to the host activity's back handling.
            Activity.OnBackPressed();
        }

        private void SetFontFace()
        {
            Typeface tf = Typeface.CreateFromAsset(Activity.Application.Assets, "lator.ttf");
            _inputTxt.SetTypeface(tf, TypefaceStyle.Bold);
            _outputTxt.SetTypeface(tf, TypefaceStyle.Bold);
        }

        private PlotModel CreatePlotModel()
        {
            // Builds the chart once during setup: a time axis covering the ten minutes after
            // creation with HH:mm labels, an auto-ranged value axis, and the input and probe line
            // series, all kept in fields for the poller.
            plotModel = new PlotModel { Title = "DATALOGGER" };
            xAxis = new DateTimeAxis
            {
                Position = AxisPosition.Bottom,
            };

            // Minimum and Maximum fix the visible window at setup time; created at 10:00, it shows
            // 10:00 to 10:10.
            xAxis.Minimum = DateTimeAxis.ToDouble(DateTime.Now);
            xAxis.Maximum = DateTimeAxis.ToDouble(DateTime.Now.AddMinutes(10));

            xAxis.MinorGridlineColor = OxyColor.FromRgb(250, 238, 207);
            xAxis.MinorGridlineStyle = LineStyle.Solid;
            xAxis.MinorTickSize = 1;
            xAxis.MinorStep = 1;
            xAxis.StringFormat = "HH:mm";



            // The value axis fits the readings.
            yAxis = new LinearAxis
            {
                Position = AxisPosition.Left,
            };

            plotModel.Axes.Add(xAxis);
            plotModel.Axes.Add(yAxis);

            inputSeries = new LineSeries { MarkerType = MarkerType.None, MarkerSize = 4, MarkerStroke = OxyColors.White };
            probeSeries = new LineSeries { MarkerType = MarkerType.None, MarkerSize = 4, MarkerStroke = OxyColors.Orange };

            plotModel.Series.Add(inputSeries);
            plotModel.Series.Add(probeSeries);

            return plotModel;

        }

        public float GetInputValue()
        {
            // Returns the last value stored by the poller, or 0 before its first successful read.
            return inputValue;
        }

        public float GetOutputValue()
        {
            return outputValue;
        }
    }
}
