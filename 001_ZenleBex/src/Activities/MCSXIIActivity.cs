/*
 * Drives a calibrator over Bluetooth: it connects to the device named in the configuration, sends
 * the selected input and output ranges and the output set point, and shows the input reading as
 * text and on a time plot. OnCreate opens the link, builds the plot and loads the range lists. If
 * the device accepts the first input type, it reads the output once and starts a background thread
 * that polls the input about once a second and hands each value to the UI thread. The selector and
 * keypad screens report back through OnActivityResult, which sends the new setting to the device
 * and then updates currentInputRange or currentOutputRange. A communication failure swaps the
 * layout for panel_activity, which only offers the back button, and the logged points can be
 * written to a semicolon-separated CSV file and optionally mailed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Timers;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Newtonsoft.Json;

using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Xamarin.Android;

using Velsarix.Calibrators.Comm;

using ZenleBex.Models;
using ZenleBex.Repos;

using Xamarin.Essentials;
using Android.Support.V4.App;

namespace ZenleBex.Activities
{
    [Activity(Label = "MCSXIIActivity", Theme = "@style/Theme.AppCompat.Light.NoActionBar.FullScreen", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class MCSXIIActivity : Activity
    {
        ImageView backBtn;
        /// <summary>
        /// Held by the polling thread in StartUpdater around each input read.
        /// </summary>
        object readLocker = new object();

        private System.Timers.Timer _updateInputTimer;

        private TextView _inputTxt;
        private TextView _outputTxt;

        TextView inputType;
        TextView outputType;

        TextView inputUnit;
        TextView outputUnit;

        Velsarix.Calibrators.Comm.BluetoothCommDriver bt;
        TextView inputDescTxt;
        TextView outputDescTxt;

        TextView saveCsvBtn;

        /// <summary>
        /// Filled with the base input ranges only; inputRanges below also gets the thermocouple and
        /// RTD ranges appended.
        /// </summary>
        List<InputRange> popInputRanges = new List<InputRange>();
        /// <summary>
        /// Index 0 of this list and of outputRanges becomes the starting range in
        /// CreateInputRanges, so the base repos must return at least one entry.
        /// </summary>
        List<InputRange> inputRanges = new List<InputRange>();
        List<OutputRange> outputRanges = new List<OutputRange>();

        /// <summary>
        /// Read on the UI thread for formatting, unit and CSV decimals; OnActivityResult replaces
        /// it only after the device accepted the new type.
        /// </summary>
        InputRange currentInputRange;
        OutputRange currentOutputRange;

        /// <summary>
        /// Assigned when the CSV dialog is created; the mail button's handler dismisses the dialog
        /// through this field.
        /// </summary>
        AlertDialog dialog;

        PlotView plotViewModel;

        LinearAxis xAxis;
        LinearAxis yAxis;

        LineSeries inputSeries;
        PlotModel plotModel;

        /// <summary>
        /// The polling thread; OnDestroy waits at most one second for it to end.
        /// </summary>
        Thread updateThread;
        /// <summary>
        /// Loop flag of the polling thread. OnDestroy clears it to stop the loop, and the thread
        /// clears it itself after a read throws, which the UI callback turns into the error panel.
        /// </summary>
        bool _isReading;

        Signal inputValue;
        Signal outputValue;
        /// <summary>
        /// Counts consecutive reads that returned float.MinValue; any pass that gets past the retry
        /// resets it to zero.
        /// </summary>
        int errCnt;
        protected override void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);

            bt = new BluetoothCommDriver();
            Configuration config = Configuration.GetConfiguration();

            // On a failed connection only backBtn is looked up and the method returns, so the
            // other view fields stay unset and no polling thread is started.
            if (bt.GetBluetoothConn(config.McsXIIBluetoothName))
            {
                Toast.MakeText(this, "BT Found", ToastLength.Long).Show();
            }
            else
            {
                Toast.MakeText(this, Resource.String.error_while_comm, ToastLength.Long).Show();
                SetContentView(Resource.Layout.panel_activity);

                backBtn = FindViewById<ImageView>(Resource.Id.backBtn);
                backBtn.Click += BackBtn_Click;
                return;
            }

            SetContentView(Resource.Layout.data_mcsXII_activity);

            backBtn = FindViewById<ImageView>(Resource.Id.backBtn);
            backBtn.Click += BackBtn_Click;

            _inputTxt = FindViewById<TextView>(Resource.Id.inputTxt);

            _outputTxt = FindViewById<TextView>(Resource.Id.outputTxt);
            _outputTxt.Click += _outputTxt_Click;

            plotViewModel = FindViewById<PlotView>(Resource.Id.plotView);
            // The plot model must exist before the polling thread starts, because each reading is
            // appended to inputSeries and redraws plotModel.
            plotViewModel.Model = CreatePlotModel();

            // Uses _inputTxt and _outputTxt, so it must follow their lookups.
            SetFontFace();

            inputUnit = FindViewById<TextView>(Resource.Id.inputUnit);
            outputUnit = FindViewById<TextView>(Resource.Id.outputUnit);
            inputType = FindViewById<TextView>(Resource.Id.inputType);
            inputDescTxt = FindViewById<TextView>(Resource.Id.inputDesc);
            outputDescTxt = FindViewById<TextView>(Resource.Id.outputDesc);
            inputType.Click += InputType_Click;

            outputType = FindViewById<TextView>(Resource.Id.outputType);
            outputType.Click += OutputType_Click;

            saveCsvBtn = FindViewById<TextView>(Resource.Id.saveCsvBtn);
            saveCsvBtn.Click += SaveCsvBtn_Click;

            // CreateInputRanges writes inputDescTxt, so the view lookups must come first. When the
            // device rejects the first input type it shows the error panel and leaves
            // currentOutputRange null, and then neither the output read nor the poller may run.
            CreateInputRanges();
            if (currentOutputRange == null)
                return;
            UpdateOutputValue();
            SetUpdateTimer();

        }

        private void SaveCsvBtn_Click(object sender, EventArgs e)
        {
            // Asks for a file name and offers two actions: the positive button writes the CSV
            // only, and the image button writes it and then opens a mail chooser. With
            // SetCancelable(false), only these buttons or the cancel button close the dialog.
            LayoutInflater layoutInflater = LayoutInflater.From(this);
            View view = layoutInflater.Inflate(Resource.Layout.alert_dialog_SaveCSV, null);
            Android.App.AlertDialog.Builder alertbuilder = new AlertDialog.Builder(this);
            alertbuilder.SetView(view);


            EditText userdata = view.FindViewById<EditText>(Resource.Id.userInput_dialog);
            ImageButton mailBtn = view.FindViewById<ImageButton>(Resource.Id.imageButton3);

            mailBtn.Click += (s, v) =>
            {
                // A button inside a custom view does not close the dialog by itself, unlike the
                // positive and negative buttons.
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

            alertbuilder.SetCancelable(false).SetPositiveButton(GetString(Resource.String.saveFile), delegate
            {
                try
                {
                    SaveToCSV(userdata.Text);
                    Toast.MakeText(this, GetString(Resource.String.fileSaved) + userdata.Text, ToastLength.Long).Show();
                }
                catch (Exception)
                {
                    Toast.MakeText(this, GetString(Resource.String.fileSaveCancelled), ToastLength.Long).Show();
                }
            }).SetNegativeButton(GetString(Resource.String.cancelFileSave), delegate
            {
                alertbuilder.Dispose();
                Toast.MakeText(this, GetString(Resource.String.fileSaveCancelled), ToastLength.Long).Show();

            });
            // dialog is assigned before Show, so it is already set by the time the mail button can
            // be tapped.
            dialog = alertbuilder.Create();
            dialog.Show();

        }

        /// <summary>
        /// Writes the same file as SaveToCSV and then shares it by mail. The file write and the
        /// attachment URI both use path plus fileName plus .csv, so the file just written is the
        /// one attached.
        /// </summary>
        private void SaveToCSVAndSendMail(string fileName)
        {
            Android.Support.V4.App.ActivityCompat.RequestPermissions(this, new String[] { Android.Manifest.Permission.WriteExternalStorage }, 444);
            var inputData = new StringBuilder();

            // One row per plotted point: the local date and time from the X value, a semicolon,
            // then Y with the decimals of the range current at save time, so points logged under
            // an earlier range are formatted the same way. With 2 decimals, Y = 3.14159 is written
            // as 3.14.
            foreach (var point in inputSeries.Points)
            {
                inputData.Append(DateTimeAxis.ToDateTime(point.X).ToString());
                inputData.Append(";");
                inputData.Append(point.Y.ToString("F" + currentInputRange.DecimalPlaces.ToString()));
                inputData.AppendLine();

            }

            //Get the path on the phone  
            var path = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, "andromeda/logger");
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }


            //Create the file and write the data to that file  
            using (var streamWriter = new System.IO.StreamWriter(System.IO.Path.Combine(path, fileName + ".csv")))
            {

                // StreamWriter opened on a path overwrites an existing file of the same name; an
                // empty name gives a file called .csv.
                streamWriter.Write(inputData);
                streamWriter.Close();
            }

            //We finished the writing to the csv file. The next step is to send the email. 
            var builder = new StrictMode.VmPolicy.Builder();
            // An empty VM policy drops the file URI exposure check that newer Android versions
            // apply by default, so the file URI below can be handed to the mail app without
            // StrictMode throwing.
            StrictMode.SetVmPolicy(builder.Build());


            //create the email  
            var uri = Android.Net.Uri.FromFile(new Java.IO.File(System.IO.Path.Combine(path, fileName + ".csv")));
            var email = new Intent(Android.Content.Intent.ActionSend);
            email.PutExtra(Android.Content.Intent.ExtraEmail, new string[] { "recipient@vendor.example" });
            email.PutExtra(Android.Content.Intent.ExtraCc, new string[] { "copy@vendor.example" });
            email.PutExtra(Android.Content.Intent.ExtraSubject, "Andromeda data logger file");
            email.PutExtra(Android.Content.Intent.ExtraText, "See attached file");
            email.PutExtra(Intent.ExtraStream, uri);
            email.SetType("message/rfc822");
            // The chooser lets the user pick the mail app; the CSV travels as the ExtraStream
            // attachment.
            StartActivity(Intent.CreateChooser(email, GetString(Resource.String.chooseyourmailapp)));
        }

        /// <summary>
        /// Same rows and path as SaveToCSVAndSendMail, without the mail step; the dialog's positive
        /// button shows the saved or cancelled toast.
        /// </summary>
        private void SaveToCSV(string fileName)
        {
            Android.Support.V4.App.ActivityCompat.RequestPermissions(this, new String[] { Android.Manifest.Permission.WriteExternalStorage }, 444);

            var inputData = new StringBuilder();

            foreach (var point in inputSeries.Points)
            {
                inputData.Append(DateTimeAxis.ToDateTime(point.X).ToString());
                inputData.Append(";");
                inputData.Append(point.Y.ToString("F" + currentInputRange.DecimalPlaces.ToString()));
                inputData.AppendLine();

            }

            //Get the path on the phone  
            var path = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, "andromeda/logger");
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }


            //Create the file and write the data to that file  
            using (var streamWriter = new System.IO.StreamWriter(System.IO.Path.Combine(path, fileName + ".csv")))
            {

                streamWriter.Write(inputData);
                streamWriter.Close();
            }

        }

        /// <summary>
        /// Loads the input and output range lists, picks the first entry of each and sends them to
        /// the device, input type first. Only the input type change is guarded here; if it fails,
        /// the output ranges are never loaded.
        /// </summary>
        private void CreateInputRanges()
        {
            popInputRanges = MCSXIIInputRepo.GetInputRanges();

            inputRanges = MCSXIIInputRepo.GetInputRanges();
            inputRanges.AddRange(MCSXIITcInputRepo.GetTCInputRanges());
            inputRanges.AddRange(MCSXIIRtdInputRepo.GetRtdInputRanges());
            currentInputRange = inputRanges[0];

            try
            {
                bt.ChangeInputType(currentInputRange.Code);
            }
            catch (Exception)
            {
                Toast.MakeText(this, Resource.String.error_while_comm, ToastLength.Long).Show();
                SetContentView(Resource.Layout.panel_activity);
                backBtn = FindViewById<ImageView>(Resource.Id.backBtn);
                backBtn.Click += BackBtn_Click;

                // OnDestroy is called directly only to release the Bluetooth driver. The activity
                // is not finished, and the return leaves no output range, so OnCreate stops.
                OnDestroy();

                return;
            }

            outputRanges = MCSXIIOutputRepo.GetOutputRanges();
            outputRanges.AddRange(MCSXIITcOutputRepo.GetTCOutputRanges());
            outputRanges.AddRange(MCSXIIRtdOutputRepo.GetRtdOutputRanges());
            currentOutputRange = outputRanges[0];

            bt.ChangeOutputType(currentOutputRange.Code);
            // The set point is sent as a dot-decimal string together with its number of decimals;
            // here it is zero with four places.
            bt.ChangeSetPoint("0.0000", 4);

            inputDescTxt.Text = currentInputRange.Name;

        }

        private void _outputTxt_Click(object sender, EventArgs e)
        {
            this.StartActivityForResult(typeof(NumKeyPadActivity), 666);
        }

        /// <summary>
        /// Only starts the polling thread; no timer is created.
        /// </summary>
        private void SetUpdateTimer()
        {
            StartUpdater();
        }

        private void _editValue_Click(object sender, EventArgs e)
        {
            this.StartActivityForResult(typeof(NumKeyPadActivity), 666);
        }

        private void InputType_Click(object sender, EventArgs e)
        {
            this.StartActivityForResult(typeof(InputSelectorMCSXII), 667);
        }

        private void OutputType_Click(object sender, EventArgs e)
        {
            this.StartActivityForResult(typeof(OutputSelectorMCSXII), 665);
        }

        /// <summary>
        /// Request code 667 comes from the input selector, 665 from the output selector and 666
        /// from the numeric keypad. The selectors return the chosen range id in the string extra
        /// result, and for thermocouple or RTD ranges also a JSON copy of the range holding the
        /// user's extra settings.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == 667 && resultCode == Result.Ok)
            {
                // The id is looked up in the combined list, so base, thermocouple and RTD inputs
                // can all be chosen.
                int result = Int32.Parse(data.GetStringExtra("result"));
                var inputResult = inputRanges.GetByID<InputRange>(result);

                try
                {
                    // Code, CJC mode and CJC temperature come from the returned JSON, while the
                    // thermocouple type code comes from the list entry found by id.
                    // currentInputRange changes only after every device call succeeds, so a
                    // failure keeps the old range.
                    if (inputResult is TCInput)
                    {
                        var tcInput = JsonConvert.DeserializeObject<TCInput>((data.GetStringExtra("ThermoCouple")));

                        bt.ChangeInputType(tcInput.Code);
                        bt.ChangeThermoCoupleType((inputResult as TCInput).TypeCode);
                        bt.ChangeThermoCoupleCJCMode(tcInput.CjcCompensationMode);
                        bt.ChangeThermoCoupleCJCInputTemperature(tcInput.CJCTemp);
                        currentInputRange = inputResult;
                        inputDescTxt.Text = currentInputRange.Name;
                    }
                    else if (inputResult is RTDInput)
                    {
                        var rtdInput = JsonConvert.DeserializeObject<RTDInput>((data.GetStringExtra("ThermoResistance")));

                        bt.ChangeInputType(rtdInput.Code);
                        // The device takes the RTD type code and the wire setting together as a
                        // two-element array.
                        bt.ChangeThermoresistanceType(new int[] { (inputResult as RTDInput).TypeCode, rtdInput.Wires });
                        currentInputRange = inputResult;
                        inputDescTxt.Text = currentInputRange.Name;
                    }
                    else
                    {
                        bt.ChangeInputType(inputResult.Code);
                        currentInputRange = inputResult;
                        inputDescTxt.Text = currentInputRange.Name;
                    }
                }
                catch (Exception)
                {
                    Toast.MakeText(this, Resource.String.error_while_comm, ToastLength.Long).Show();
                    SetContentView(Resource.Layout.panel_activity);
                    backBtn = FindViewById<ImageView>(Resource.Id.backBtn);
                    backBtn.Click += BackBtn_Click;

                    OnDestroy();

                    return;
                }

            }
            else if (requestCode == 665 && resultCode == Result.Ok)
            {
                try
                {
                    int result = Int32.Parse(data.GetStringExtra("result"));
                    var outputResult = outputRanges.GetOutputByID<OutputRange>(result);

                    // Builds the zero set point for the new range: DecimalPlaces 3 turns this into
                    // .000, which is sent as 0.000 with 3 places.
                    string zeros = ".";

                    if (outputResult is TCOutput)
                    {
                        var tcOutput = JsonConvert.DeserializeObject<TCOutput>((data.GetStringExtra("ThermoCouple")));

                        bt.ChangeOutputType(tcOutput.Code);
                        bt.ChangeThermoCoupleOutputType((outputResult as TCOutput).TypeCode);
                        bt.ChangeThermoCoupleOutputCJCMode(tcOutput.CjcCompensationMode);
                        bt.ChangeThermoCoupleCJCOutputTemperature(tcOutput.CJCTemp);
                        currentOutputRange = outputResult;

                        for (int i = 0; i < outputResult.DecimalPlaces; i++)
                        {
                            zeros += "0";
                        }

                        bt.ChangeSetPoint("0" + zeros, outputResult.DecimalPlaces);
                        // Reads the output back so the display, unit and description show the new
                        // range.
                        UpdateOutputValue();
                    }
                    else if (outputResult is RTDOutput)
                    {
                        var rtdOutput = JsonConvert.DeserializeObject<RTDOutput>((data.GetStringExtra("ThermoResistance")));

                        bt.ChangeOutputType(rtdOutput.Code);
                        bt.ChangeOutputThermoResistanceType((outputResult as RTDOutput).TypeCode);
                        currentOutputRange = outputResult;

                        for (int i = 0; i < outputResult.DecimalPlaces; i++)
                        {
                            zeros += "0";
                        }

                        bt.ChangeSetPoint("0" + zeros, outputResult.DecimalPlaces);

                        UpdateOutputValue();
                    }
                    else
                    {
                        bt.ChangeOutputType(outputResult.Code);
                        currentOutputRange = outputResult;

                        for (int i = 0; i < outputResult.DecimalPlaces; i++)
                        {
                            zeros += "0";
                        }

                        bt.ChangeSetPoint("0" + zeros, outputResult.DecimalPlaces);

                        UpdateOutputValue();
                    }
                }
                catch (Exception)
                {
                    Toast.MakeText(this, Resource.String.error_while_comm, ToastLength.Long).Show();
                    SetContentView(Resource.Layout.panel_activity);
                    backBtn = FindViewById<ImageView>(Resource.Id.backBtn);
                    backBtn.Click += BackBtn_Click;

                    OnDestroy();
                }

            }
            else if (requestCode == 666)
            {
                if (resultCode == Result.Ok)
                {
                    // Parsed with the current culture. The bounds are inclusive: with Min 0 and
                    // Max 20, an entry of 20 is sent and 20.1 is rejected with a toast.
                    double enteredValue = Convert.ToDouble(data.GetStringExtra("result"));

                    if (enteredValue < currentOutputRange.Min ||
                        enteredValue > currentOutputRange.Max)
                    {
                        Toast.MakeText(this, "OUT OF RANGE", ToastLength.Long).Show();
                        return;
                    }

                    ChangeSetpoint(data);
                }
            }
        }

        private void ChangeSetpoint(Intent data)
        {
            try
            {
                // The display shows the value with the locale's separator, but the device always
                // receives a dot decimal. A failed send leaves the display as it was.
                bt.ChangeSetPoint(NumericHelper.ForceDecimalAsDot(data.GetStringExtra("result")), currentOutputRange.DecimalPlaces);

                // UpdateOutputValue below overwrites this text with the value read back from the
                // device.
                _outputTxt.Text = NumericHelper.CheckStringForDecimalSeparator(data.GetStringExtra("result"));

                UpdateOutputValue();
            }
            catch (Exception)
            {
                Toast.MakeText(this, Resource.String.error_while_comm, ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Reads the output back from the device and shows it with the range's decimals (2 places
        /// turn 1.5 into 1.50), together with its unit and name. If the read fails, it leaves the
        /// screen through base.OnBackPressed, which skips the confirmation dialog of this class's
        /// override.
        /// </summary>
        private void UpdateOutputValue()
        {
            try
            {
                var currentValue = bt.GetOutputValue(currentOutputRange.DecimalPlaces);

                _outputTxt.Text = NumericHelper.ForceDecimalAsDot(currentValue.ToString("F" + currentOutputRange.DecimalPlaces.ToString()));
                outputUnit.Text = currentOutputRange.Symbol;
                outputDescTxt.Text = currentOutputRange.Name;
            }
            catch { Toast.MakeText(this, Resource.String.value_read_error, ToastLength.Long).Show(); if (_updateInputTimer != null) { _updateInputTimer.Enabled = false; } base.OnBackPressed(); }
        }

        /// <summary>
        /// Clears the loop flag first so the poller stops after its current pass, releases the
        /// Bluetooth driver, then waits at most one second for the thread. Both steps swallow
        /// errors so that base.OnDestroy always runs.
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
            catch (Exception) { }

            base.OnDestroy();
        }

        /// <summary>
        /// Each pass reads the input under readLocker, posts the value to the UI thread and sleeps
        /// one second. A float.MinValue reading counts as no data, and the pass retries after 500
        /// ms without touching the UI. An exception clears _isReading, so the posted callback shows
        /// the error panel and the loop ends after its sleep.
        /// </summary>
        private void StartUpdater()
        {
            _isReading = true;
            updateThread = new Thread(new ThreadStart(() =>
            {
                while (_isReading)
                {
                    // Declared inside the loop, so each posted callback captures the value of its
                    // own pass.
                    float inputvalue = 0;

                    lock (readLocker)
                    {
                        try
                        {
                            inputvalue = bt.GetInputValue();

                            if (inputvalue == float.MinValue)
                            {
                                errCnt++;

                                Thread.Sleep(500);
                                // continue inside the lock still releases it, because lock exits
                                // through a finally.
                                continue;
                            }
                        }
                        catch (Exception)
                        {
                            _isReading = false;
                        }
                    }

                    errCnt = 0;

                    // The UI work runs on the main thread, where currentInputRange is also
                    // changed, so formatting and unit see the same range.
                    RunOnUiThread(() =>
                    {
                        // A screen that is closing has cleared the flag itself.
                        if (IsFinishing)
                            return;
                        if (!_isReading)
                        {
                            Toast.MakeText(this, Resource.String.error_while_comm, ToastLength.Long).Show();
                            SetContentView(Resource.Layout.panel_activity);

                            backBtn = FindViewById<ImageView>(Resource.Id.backBtn);
                            backBtn.Click += BackBtn_Click;
                            return;
                        }


                        _inputTxt.Text = NumericHelper.ForceDecimalAsDot(inputvalue.ToString("F" + currentInputRange.DecimalPlaces.ToString()));

                        inputUnit.Text = currentInputRange.Symbol;

                        // X is the current time in DateTimeAxis units, matching the axis built in
                        // CreatePlotModel; InvalidatePlot(true) makes OxyPlot re-read the series
                        // data.
                        inputSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(DateTime.Now), inputvalue));
                        plotModel.InvalidatePlot(true);
                    });

                    Thread.Sleep(1000);
                }
            }));

            updateThread.Start();
        }

        private void BackBtn_Click(object sender, EventArgs e)
        {
            // Goes through the override below, so the back arrow also asks for confirmation.
            OnBackPressed();
        }

        private void SetFontFace()
        {
            Typeface font = Typeface.CreateFromAsset(this.ApplicationContext.Assets, "lator.ttf");

            _inputTxt.SetTypeface(font, TypefaceStyle.Bold);
            _outputTxt.SetTypeface(font, TypefaceStyle.Bold);
        }

        /// <summary>
        /// Asks before leaving. Only the OK button calls the base implementation that closes the
        /// screen; the second button just dismisses the dialog.
        /// </summary>
        public override void OnBackPressed()
        {

            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            AlertDialog alert = builder.Create();
            alert.SetTitle(GetString(Resource.String.backbtn_alert_title));
            alert.SetMessage(GetString(Resource.String.backbtn_alert_content));
            alert.SetButton(GetString(Resource.String.ok), (c, ev) =>
            {
                base.OnBackPressed();
            });
            alert.SetButton2(GetString(Resource.String.cancel), (c, ev) => { });
            alert.Show();
        }

        /// <summary>
        /// Builds the plot and keeps the model, axes and series in fields, because the poller
        /// appends to inputSeries and the CSV export reads it. The time axis starts at the moment
        /// of creation, spans ten minutes and is labelled in hours and minutes.
        /// </summary>
        private PlotModel CreatePlotModel()
        {
            plotModel = new PlotModel { Title = "DATALOGGER" };

            xAxis = new DateTimeAxis
            {
                Position = AxisPosition.Bottom,
                Minimum = DateTimeAxis.ToDouble(DateTime.Now),
                Maximum = DateTimeAxis.ToDouble(DateTime.Now.AddMinutes(10)),
                MinorGridlineColor = OxyColor.FromRgb(250, 238, 207),
                MinorGridlineStyle = LineStyle.Solid,
                MinorTickSize = 1,
                MinorStep = 1,
                StringFormat = "HH:mm",
            };

            // The Y axis fits the readings, whatever the input range.
            yAxis = new LinearAxis
            {
                Position = AxisPosition.Left,
            };

            plotModel.Axes.Add(xAxis);

            plotModel.Axes.Add(yAxis);

            inputSeries = new LineSeries() { MarkerType = MarkerType.None, MarkerSize = 4, MarkerStroke = OxyColors.White };

            plotModel.Series.Add(inputSeries);

            return plotModel;
        }
    }
}
