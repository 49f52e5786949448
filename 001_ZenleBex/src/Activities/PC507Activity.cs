/*
 * Connects to a PC507 device over Bluetooth, polls its input value about once a second on a
 * background thread, and shows the converted pressure on a circular gauge, a text readout and a
 * time plot. Input type, output type, pressure unit, set point and chart maximum are picked in
 * other activities, and OnActivityResult sends each choice to the driver and updates the labels.
 * The plot's points can be saved as a semicolon-separated CSV file, which can also be handed to a
 * mail app. The polling loop and the UI thread share the _isReading flag, the driver and the plot
 * series. OnCreate must build the plot and input ranges before the gauge and the poller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Com.Syncfusion.Gauges.SfCircularGauge;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Xamarin.Android;
using ZenleBex.Models;
using ZenleBex.Repos;
using Velsarix.Calibrators.Comm;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Velsarix.Calibrators.SignalConfiguration;
using Path = System.IO.Path;

namespace ZenleBex.Activities
{
    /// <summary>
    /// Registered as an activity locked to landscape, with a theme that hides the action bar so the
    /// layout fills the screen.
    /// </summary>
    [Activity(Label = "PC507Activity",Theme = "@style/Theme.AppCompat.Light.NoActionBar.FullScreen",ScreenOrientation = Android.Content.PM.ScreenOrientation.Landscape)]

    public class PC507Activity : Activity
    {

        private ImageView backBtn;
        /// <summary>
        /// Taken around each device read in the polling loop, which is the only place in this class
        /// that locks it.
        /// </summary>
        object readLocker = new object();

        //OxyPlot
        private System.Timers.Timer _updateInputTimer;
        /// <summary>
        /// Large readout of the latest converted input value, set in bold by SetFontFace.
        /// </summary>
        private TextView _inputTxt;
        private TextView _outputTxt;
        //Labels
        //Labels
        private TextView inputType;
        private TextView outputType;
        private TextView inputUnit;
        private TextView outputUnit;
        private PlotView plotViewModel;
        private LinearAxis xAxis;
        private LinearAxis yAxis;
        /// <summary>
        /// Gets one point per successful poll and is also the only data source for the CSV export.
        /// </summary>
        private LineSeries inputSeries;
        private PlotModel plotModel;
        /// <summary>
        /// Polling thread started by StartUpdater; OnDestroy waits up to one second for it to end.
        /// </summary>
        private Thread updateThread;

        //Valores
        private Signal inputValue;
        private Signal outputValue;

        //Bluetooth Communication
        BluetoothCommDriverPC507 bt;
        private TextView inputDescTxt;
        private TextView outputDescTxt;

        List<InputRange> popInputRanges = new List<InputRange>();//List with input ranges for the menu
        List<InputRange> inputRanges = new List<InputRange>();//List with input ranges
        List<OutputRange> outputRanges = new List<OutputRange>();//List with output ranges
        private TextView saveCsvBtn;
        private TextView pc507MaxValueTxt;
        private TextView pc507SGaugeTitle;
        private SfCircularGauge pressureGauge;
        private NeedlePointer pressurePointer;
        private RangePointer setPointPointer;
        /// <summary>
        /// Readings arrive in unitBase and are converted to unitDesired before display. unitDesired
        /// changes through the unit selector or when a plain input range is chosen.
        /// </summary>
        private string unitBase = "psi", unitDesired = "psi";
        private Header pressureHeader;
        /// <summary>
        /// Starts as the first repository entry. It supplies the gauge bounds, decimal places for
        /// display and CSV, and the ID check that allows unit selection.
        /// </summary>
        private InputRange currentInputRange;
        /// <summary>
        /// Stays null until an output type is chosen (request 665); set-point entry (666) reads its
        /// Min and Max.
        /// </summary>
        private OutputRange currentOutputRange;
        /// <summary>
        /// Kept in a field so the OK button inside the inflated prompt layout can dismiss the
        /// dialog that holds it.
        /// </summary>
        private AlertDialog dialog;
        private UnitConverter converter;
        private float setPoint;
        private LinearLayout legacyLayout;
        /// <summary>
        /// Last chart maximum typed in through the keypad (request 660).
        /// </summary>
        private double maxValue;
        private SensorSpeed sensorSpeed;
        /// <summary>
        /// Loop condition of the polling thread. OnDestroy clears it, and so does a read that
        /// throws, which also makes the UI callback switch to the start layout.
        /// </summary>
        private bool _isReading;
        /// <summary>
        /// Time of the last shake that toggled the legacy layout, used for a two-second debounce.
        /// </summary>
        DateTime lastShake = DateTime.Now;
        /// <summary>
        /// Counts reads in a row that returned float.MinValue; it is set back to zero once a read
        /// gets past that check.
        /// </summary>
        private int errCnt;
        /// <summary>
        /// Kept so request 660 can move the scale's end value after the gauge is built.
        /// </summary>
        private CircularScale scale;

        /// <summary>
        /// The connection is tried first. On failure only the start layout and its back button are
        /// set up and the method returns, so the plot, gauge, accelerometer and poller are never
        /// created.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            
            bt = new BluetoothCommDriverPC507();
            var currentConfiguration = Configuration.GetConfiguration();
            // The device name comes from the stored configuration; the call returns whether a link
            // was made.
            if (bt.GetBluetoothConn(currentConfiguration.PC507BluetoothName))//Search for both BT transmitters
            {
                Android.Widget.Toast.MakeText(this, "BT Found", Android.Widget.ToastLength.Long).Show();
            }
            else
            {
                Android.Widget.Toast.MakeText(this, Resource.String.bt_not_fuound, Android.Widget.ToastLength.Long).Show();
                SetContentView(Resource.Layout.ActivityStart);
                backBtn = FindViewById<ImageView>(Resource.Id.startBackBtn);
                backBtn.Click += BackBtn_Click;
                return;
            }

            SetContentView(Resource.Layout.ActivityPC507);

            backBtn = FindViewById<ImageView>(Resource.Id.startBackBtn);
            backBtn.Click += BackBtn_Click;
            _inputTxt = FindViewById<TextView>(Resource.Id.pc507ValueInputTxt);
            plotViewModel = FindViewById<PlotView>(Resource.Id.mcsxii4PlotView1);
            // CreatePlotModel also fills the plotModel, axis and inputSeries fields, which the
            // poller needs before it adds points.
            plotViewModel.Model = CreatePlotModel();
            // Must come after _inputTxt is found, since the font is applied to it.
            SetFontFace();
            inputUnit = FindViewById<TextView>(Resource.Id.pc507InputUnitTxt);
            inputType = FindViewById<TextView>(Resource.Id.pc507InputTypeBtn);
            inputDescTxt = FindViewById<TextView>(Resource.Id.pc507DescInputTxt);
            inputType.Click += InputType_Click;
            saveCsvBtn = FindViewById<TextView>(Resource.Id.pc507SaveCsvBtn);
            saveCsvBtn.Click += SaveCsvBtn_Click;
            pc507MaxValueTxt = FindViewById<TextView>(Resource.Id.pc507MaxValueTxt);
            pc507MaxValueTxt.Click += Pc507MaxValueTxt_Click;
            legacyLayout = FindViewById<LinearLayout>(Resource.Id.pc507LegacyLayout);
            inputUnit.Click += InputUnit_Click;
            pc507SGaugeTitle = FindViewById<TextView>(Resource.Id.pc507GaugeTitle);
            // Must run before CreateGauge, which reads currentInputRange.Min and Max; it also
            // writes to inputDescTxt and the gauge title found above.
            CreateInputRanges();
            CreateGauge();
            converter = new UnitConverter("Pressure");
            sensorSpeed = SensorSpeed.UI;
            // ToggleAccelerometer starts monitoring only when it is not already running; if
            // another screen left it on, this call stops it instead.
            Accelerometer.ShakeDetected += Accelerometer_ShakeDetected;
            ToggleAccelerometer();
            // Starts the polling thread; no timer object is created here.
            SetUpdateTimer();
        }

        private void InputUnit_Click(object sender, EventArgs e)
        {
            // Units can be picked only while the current input range has ID 3; for any other range
            // the tap does nothing.
            if (currentInputRange.ID != 3)
                return;
            StartActivityForResult(typeof(UnitSelectorActivityPressure), 1000);
        }

        private void Pc507MaxValueTxt_Click(object sender, EventArgs e)
        {
            // The keypad's value comes back as request 660 and becomes the chart and gauge
            // maximum.
            StartActivityForResult(typeof(NumKeyPadActivity), 660);
        }

        /// <summary>
        /// Flips the accelerometer between started and stopped. All errors are swallowed, so on a
        /// device without the sensor shakes never toggle anything.
        /// </summary>
        public void ToggleAccelerometer()
        {
            try
            {
                if (Accelerometer.IsMonitoring)
                    Accelerometer.Stop();
                else
                    Accelerometer.Start(sensorSpeed);
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                // Feature not supported on device
                
            }
            catch (Exception ex)
            {
                // Other error has occurred.
            }
        }

        private void Accelerometer_ShakeDetected(object sender, EventArgs e)
        {
            // Debounce: with a toggle at t = 0 s, a shake at t = 1.5 s is ignored and one at t =
            // 2.5 s toggles again.
            if(lastShake.AddSeconds(2) > DateTime.Now)
            {
                return;
            }
            if (legacyLayout.Visibility == ViewStates.Visible)
                legacyLayout.Visibility = ViewStates.Gone;
            else
                legacyLayout.Visibility = ViewStates.Visible;
            // Updated only after a toggle, so ignored shakes do not extend the two-second window.
            lastShake = DateTime.Now;
        }

        /// <summary>
        /// Builds a non-cancelable prompt for a file name with three exits: the OK image button in
        /// the layout saves and opens the mail chooser, the positive button only saves, and the
        /// negative button cancels with a toast.
        /// </summary>
        private void SaveCsvBtn_Click(object sender, EventArgs e)
        {
            LayoutInflater li = LayoutInflater.From(this);
            View dialogViewPrompt = li.Inflate(Resource.Layout.PromptCSVFileName, null);
            AlertDialog.Builder alertbuilder = new AlertDialog.Builder(this);
            alertbuilder.SetView(dialogViewPrompt);
            var userdata = dialogViewPrompt.FindViewById<EditText>(Resource.Id.csvFileNameEdtTxt);
            var okButton = dialogViewPrompt.FindViewById<ImageButton>(Resource.Id.okCSVButton);
            okButton.Click += (s, v) =>
            {
                // The click handler is attached before Create runs, but dialog is assigned at the
                // end of this method, before the user can tap.
                dialog.Dismiss();
                try
                {
                    SaveToCSVAndSendMail(userdata.Text);
                }
                catch (Exception)
                {
                    // The storage permission asked for on the first save may not be granted yet.
                    Android.Widget.Toast.MakeText(this, GetString(Resource.String.fileSaveCancelled), Android.Widget.ToastLength.Long).Show();
                }
                alertbuilder.Dispose();
            };
            alertbuilder.SetCancelable(false)
                      .SetPositiveButton(GetString(Resource.String.save), delegate
                      {
                          try
                          {
                              // The typed text is used as the file name as it stands, with ".csv"
                              // added.
                              SaveToCSV(userdata.Text);
                              Android.Widget.Toast.MakeText(this, GetString(Resource.String.csv_saved) + userdata.Text, Android.Widget.ToastLength.Long).Show();
                          }
                          catch (Exception)
                          {
                              Android.Widget.Toast.MakeText(this, GetString(Resource.String.fileSaveCancelled), Android.Widget.ToastLength.Long).Show();
                          }
                      })
                      .SetNegativeButton(GetString(Resource.String.cancel2), delegate
                      {
                          alertbuilder.Dispose();
                          Android.Widget.Toast.MakeText(this, GetString(Resource.String.csv_cancel), Android.Widget.ToastLength.Long).Show();
                      });
            dialog = alertbuilder.Create();
            dialog.Show();

        }

        /// <summary>
        /// Builds a white needle with a red knob; its starting value of 25 shows until the first
        /// reading replaces it.
        /// </summary>
        private NeedlePointer PointerBuild()
        {
            NeedlePointer pointer = new NeedlePointer();
            pointer.Color = (int)Color.White;
            pointer.TailColor = (int)Color.White;
            pointer.KnobColor = (int)Color.Red;

            pointer.TailStrokeColor = (int)Color.Red;
            pointer.KnobRadius = 10;
            pointer.KnobStrokeColor = (int)Color.Gainsboro;
            pointer.KnobStrokeWidth = 2;
            pointer.Width = 1;
            pointer.Value = 25;

            return pointer;
        }

        /// <summary>
        /// Builds one circular scale that carries both the reading needle and a range pointer. Its
        /// bounds come from the input range current at creation; later input changes do not reset
        /// them, and only request 660 moves EndValue.
        /// </summary>
        private void CreateGauge()
        {
            pressureGauge = FindViewById<SfCircularGauge>(Resource.Id.mcsxii4GaugePressure);
            pressureHeader = new Header();
            pressureHeader.Text = unitDesired;
            pressureHeader.TextColor = (int)Color.WhiteSmoke;
            pressureHeader.TextSize = 16;

            // The header shows the unit name and is updated by the unit and max-value results.
            pressureGauge.Headers.Add(pressureHeader);
            pressureGauge.SetBackgroundColor(Android.Graphics.Color.Black);
            pressureGauge.SetPadding(20, 10, 20, 10);

            ObservableCollection<CircularScale> scales = new ObservableCollection<CircularScale>();
            scale = new CircularScale();

            pressureGauge.CircularCoefficient = 0.85f;
            scale.StartValue = currentInputRange.Min;
            scale.EndValue = currentInputRange.Max;                              //Espera-se que seja configurado pela Base
            // The cast applies to the absolute span, so the division by six is an integer
            // division: Min 0 and Max 100 give 100 / 6 = 16, with labels at 0, 16, 32 and on to
            // 96.
            scale.Interval = (int)Math.Abs(currentInputRange.Max - currentInputRange.Min) / 6;
            scale.RimColor = (int)Color.SkyBlue;
            scale.RimWidth = 100;
            scale.LabelColor = (int)Color.NavajoWhite;
            scales.Add(scale);
            pressurePointer = PointerBuild();
            scale.CircularPointers.Add(pressurePointer);
            setPointPointer = new RangePointer();
            // Range pointer added with its default settings.
            scale.CircularPointers.Add(setPointPointer);
            pressureGauge.CircularScales = scales;

        }


        /// <summary>
        /// Writes the same CSV as SaveToCSV and then opens a mail chooser with the file attached.
        /// The permission request does not wait for an answer, so the write runs straight away and
        /// may throw before permission is granted.
        /// </summary>
        private void SaveToCSVAndSendMail(string fileName)
        {
            ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.WriteExternalStorage }, 444);
            var stringBuilder = new StringBuilder();
            foreach (DataPoint point in inputSeries.Points)
            {
                // Each row is the point's OxyPlot time turned back into a DateTime, a semicolon,
                // and the value with the current range's decimal places. With two places, 14.5
                // becomes "14.50". The timestamp uses the current culture's DateTime format.
                stringBuilder.Append(DateTimeAxis.ToDateTime(point.X));
                stringBuilder.Append(";");
                stringBuilder.Append(point.Y.ToString("F" + currentInputRange.DecimalPlaces));
                stringBuilder.AppendLine();
            }
            var path = Android.OS.Environment.ExternalStorageDirectory.Path;
            // The logger folder under external storage is created if missing; an existing file
            // with the same name is overwritten.
            var loggerPath = Path.Combine(path, "andromeda/logger");
            if (!Directory.Exists(loggerPath))
            {
                Directory.CreateDirectory(loggerPath);
            }
            using (var streamWriter = new StreamWriter(Path.Combine(loggerPath, fileName + ".csv")))
            {
                streamWriter.Write(stringBuilder.ToString());
            }
            StrictMode.VmPolicy.Builder builder = new StrictMode.VmPolicy.Builder();
            StrictMode.SetVmPolicy(builder.Build());

            Android.Net.Uri uri = Android.Net.Uri.FromFile(new Java.IO.File(Path.Combine(loggerPath, fileName + ".csv")));
            var email = new Intent(Android.Content.Intent.ActionSend);
            email.PutExtra(Android.Content.Intent.ExtraEmail, new string[] { "recipient@mail.example" });
            email.PutExtra(Android.Content.Intent.ExtraCc, new string[] { "copy@mail.example" });
            email.PutExtra(Android.Content.Intent.ExtraSubject, "Andromeda data logger file");
            email.PutExtra(Android.Content.Intent.ExtraText, "See attached file");
            email.PutExtra(Android.Content.Intent.ExtraStream, uri);

            // The message/rfc822 type makes the chooser offer apps that handle mail.
            email.SetType("message/rfc822");
            this.StartActivity(Android.Content.Intent.CreateChooser(email, GetString(Resource.String.choose_email)));
        }

        /// <summary>
        /// Same export as SaveToCSVAndSendMail without sharing. Permission is requested without
        /// waiting, so the first save can fail and is reported by the caller's catch.
        /// </summary>
        private void SaveToCSV(string fileName)
        {
            ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.WriteExternalStorage }, 444);
            var stringBuilder = new StringBuilder();
            foreach (DataPoint point in inputSeries.Points)
            {
                stringBuilder.Append(DateTimeAxis.ToDateTime(point.X));
                stringBuilder.Append(";");
                stringBuilder.Append(point.Y.ToString("F" + currentInputRange.DecimalPlaces));
                stringBuilder.AppendLine();
            }
            var path = Android.OS.Environment.ExternalStorageDirectory.Path;
            var loggerPath = Path.Combine(path, "andromeda/logger");
            if (!Directory.Exists(loggerPath))
            {
                Directory.CreateDirectory(loggerPath);
            }
            using (var streamWriter = new StreamWriter(Path.Combine(loggerPath, fileName + ".csv")))
            {
                streamWriter.Write(stringBuilder.ToString());
            }

        }

        /// <summary>
        /// Loads input and output range lists from the repositories and makes the first input range
        /// current; an empty input list would throw at index 0.
        /// </summary>
        private void CreateInputRanges()
        {
            popInputRanges = PC507InputRepo.GetInputRanges();
            inputRanges = PC507InputRepo.GetInputRanges();
            currentInputRange = inputRanges[0];
            outputRanges = MCSXIIOutputRepo.GetOutputRanges();
            inputDescTxt.Text = currentInputRange.Name;

            pc507SGaugeTitle.Text = currentInputRange.Name;
        }

        private void _outputTxt_Click(object sender, EventArgs e)
        {
            StartActivityForResult(typeof(NumKeyPadActivity), 666);
        }

        private void SetUpdateTimer()
        {
            StartUpdater();
        }

        private void _editValue_Click(object sender, EventArgs e)
        {
            StartActivityForResult(typeof(NumKeyPadActivity), 666);
        }

        private void InputType_Click(object sender, EventArgs e)
        {
            StartActivityForResult(typeof(PC507InputSelector), 667);
        }

        private void OutputType_Click(object sender, EventArgs e)
        {
            StartActivityForResult(typeof(OutputSelectorMCSXII), 665);
        }

        /// <summary>
        /// Dispatches on request code, and each branch acts only on Result.Ok, so a cancelled
        /// selector changes nothing. The codes are 1000 for unit, 667 for input type, 665 for
        /// output type, 666 for set point and 660 for chart maximum.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            //Request 665 is ouput config activity
            if (requestCode == 1000 && resultCode == Result.Ok)
            {
                // The chosen unit is shown on the gauge header and the input label and is used by
                // the next poll's conversion.
                unitDesired = data.GetStringExtra("result");
                pressureHeader.Text = inputUnit.Text = unitDesired;
                return;
            }
            if (requestCode == 667 && resultCode == Result.Ok)
            {
                // The selector returns the range ID as text, which is parsed and looked up in
                // inputRanges.
                var dataResult = int.Parse(data.GetStringExtra("result"));
                var inputResult = inputRanges.GetByID(dataResult);
                try
                {
                    // Thermocouple: the thermocouple type code comes from the range entry, while
                    // the CJC mode and temperature come from the JSON in the result. This branch
                    // and the RTD one return early, so unitDesired keeps its value.
                    if (inputResult is TCInput)
                    {
                        var tcInput = JsonConvert.DeserializeObject<TCInput>(data.GetStringExtra("ThermoCouple"));
                        bt.ChangeInputType(tcInput.Code);
                        bt.ChangeThermoCoupleType((inputResult as TCInput).TypeCode);
                        bt.ChangeThermoCoupleCJCMode(tcInput.CjcCompensationMode);
                        bt.ChangeThermoCoupleCJCOutputTemperature(tcInput.CJCTemp);
                        currentInputRange = inputResult;
                        inputDescTxt.Text = currentInputRange.Name;
                        pc507SGaugeTitle.Text = currentInputRange.Name;
                        return;

                    }
                    if (inputResult is RTDInput)
                    {
                        var rtdInput = JsonConvert.DeserializeObject<RTDInput>(data.GetStringExtra("ThermoResistance"));
                        bt.ChangeInputType(rtdInput.Code);
                        // The RTD type is sent as a pair: type code and wire count from the range
                        // entry.
                        bt.ChangeThermoresistanceType(new int[] { (inputResult as RTDInput).TypeCode, (inputResult as RTDInput).Wires });
                        currentInputRange = inputResult;
                        inputDescTxt.Text = currentInputRange.Name;
                        pc507SGaugeTitle.Text = currentInputRange.Name;
                        return;

                    }
                    // Other inputs need only their input type code; after the try, the range's
                    // symbol becomes the display unit.
                    bt.ChangeInputType(inputResult.Code);
                }
                catch (Exception e)
                {
                    // A failed device command is reported as a lost connection. The start layout
                    // is shown with its back button, and OnDestroy is run directly to stop polling
                    // and release the driver.
                    Android.Widget.Toast.MakeText(this, Resource.String.bt_not_fuound, Android.Widget.ToastLength.Long).Show();
                    SetContentView(Resource.Layout.ActivityStart);
                    backBtn = FindViewById<ImageView>(Resource.Id.startBackBtn);
                    backBtn.Click += BackBtn_Click;
                    OnDestroy();
                    return;
                }
                currentInputRange = inputResult;
                inputDescTxt.Text = currentInputRange.Name;
                // From the next poll the reading is converted from unitBase to this symbol.
                unitDesired = inputResult.Symbol;
                pc507SGaugeTitle.Text = currentInputRange.Name;
                return;
            }
            // Output changes also reset the set point to zero written with the range's decimal
            // places, then read the output back. With three decimal places, zeros becomes ".000"
            // and "0.000" is sent.
            if (requestCode == 665 && resultCode == Result.Ok)
            {
                var dataResult = int.Parse(data.GetStringExtra("result"));
                var outputResult = outputRanges.GetOutputByID(dataResult);
                var zeros = ".";
                if (outputResult is TCOutput)
                {
                    var tcOutput = JsonConvert.DeserializeObject<TCOutput>(data.GetStringExtra("ThermoCouple"));
                    bt.ChangeOutputType(tcOutput.Code);
                    bt.ChangeThermoCoupleOutputType((outputResult as TCOutput).TypeCode);
                    bt.ChangeThermoCoupleOutputCJCMode(tcOutput.CjcCompensationMode);
                    bt.ChangeThermoCoupleCJCOutputTemperature(tcOutput.CJCTemp);
                    currentOutputRange = outputResult;
                    for (var i = 0; i < outputResult.DecimalPlaces; i++)
                        zeros += "0";
                    bt.ChangeSetPoint("0" + zeros, outputResult.DecimalPlaces);
                    UpdateOutputValue();
                    return;
                }
                if (outputResult is RTDOutput)
                {
                    var rtdOutput = JsonConvert.DeserializeObject<RTDOutput>(data.GetStringExtra("ThermoResistance"));
                    bt.ChangeOutputType(rtdOutput.Code);
                    bt.ChangeOutputThermoResistanceType((outputResult as RTDOutput).TypeCode);
                    currentOutputRange = outputResult;
                    for (var i = 0; i < outputResult.DecimalPlaces; i++)
                        zeros += "0";
                    bt.ChangeSetPoint("0" + zeros, outputResult.DecimalPlaces);
                    UpdateOutputValue();
                    return;
                }
                bt.ChangeOutputType(outputResult.Code);
                currentOutputRange = outputResult;
                for (var i = 0; i < outputResult.DecimalPlaces; i++)
                    zeros += "0";
                bt.ChangeSetPoint("0" + zeros, outputResult.DecimalPlaces);
                UpdateOutputValue();
                return;
            }
            if (requestCode == 666 && resultCode == Result.Ok)
            {
                var enteredValue = Convert.ToDouble(data.GetStringExtra("result"));
                // Bounds are inclusive: Min and Max themselves are accepted, anything outside only
                // shows a toast.
                if(enteredValue < currentOutputRange.Min || enteredValue > currentOutputRange.Max)
                {            
                    Android.Widget.Toast.MakeText(this, "OUT OF RANGE", Android.Widget.ToastLength.Long).Show();
                    return;
                }
                ChangeSetpoint(data);
                return;
            }
            if (requestCode == 660 && resultCode == Result.Ok)
            {
                var enteredValue = Convert.ToDouble(data.GetStringExtra("result"));
                // The axis change shows at the next InvalidatePlot, which each successful poll
                // triggers. The header is reset from the unit name to the range symbol.
                maxValue = enteredValue;
                yAxis.Maximum = enteredValue;
                scale.EndValue = enteredValue;
                pressureHeader.Text = currentInputRange.Symbol;
            }
        }

        /// <summary>
        /// The display gets the text after CheckStringForDecimalSeparator, while the device gets it
        /// with the decimal forced to a dot. Errors are swallowed, so a failed send leaves the new
        /// text shown.
        /// </summary>
        private void ChangeSetpoint(Intent data)
        {
            try
            {
                _outputTxt.Text = data.GetStringExtra("result").CheckStringForDecimalSeparator();
                bt.ChangeSetPoint(data.GetStringExtra("result").ForceDecimalAsDot(), currentOutputRange.DecimalPlaces);
                UpdateOutputValue();
            }
            catch (Exception e)
            {
            }
        }

        

        /// <summary>
        /// Reads the output back from the device and shows it with the range's decimal places,
        /// symbol and name. Any failure counts as a lost connection: the timer is disabled if
        /// present and base.OnBackPressed closes the screen without the confirmation dialog.
        /// </summary>
        void UpdateOutputValue()
        {
            try
            {
                float value = bt.GetOutputValue(currentOutputRange.DecimalPlaces);
                _outputTxt.Text = value.ToString("F" + currentOutputRange.DecimalPlaces).ForceDecimalAsDot();
                outputUnit.Text = currentOutputRange.Symbol;
                outputDescTxt.Text = currentOutputRange.Name;

            }
            catch
            {
                Android.Widget.Toast.MakeText(this, Resource.String.bt_lost_connection, Android.Widget.ToastLength.Long).Show();
                if (_updateInputTimer != null)
                    _updateInputTimer.Enabled = false;
                base.OnBackPressed();
            }
        }

        /// <summary>
        /// The flag is cleared first so the poller ends its loop, then the shake handler and sensor
        /// are released, the driver is destroyed with errors ignored, and the thread gets up to one
        /// second to finish.
        /// </summary>
        protected override void OnDestroy()
        {
            _isReading = false;
            // The accelerometer is static: left running, the next PC507 screen's toggle would stop it.
            Accelerometer.ShakeDetected -= Accelerometer_ShakeDetected;
            if (Accelerometer.IsMonitoring)
                ToggleAccelerometer();
            try
            {
                if (bt != null)
                {
                    bt.Destroy();
                }
            }
            catch (Exception e)
            {
            }
            try
            {
                if (updateThread != null)
                    updateThread.Join(1000);
            }
            catch (Exception ej)
            { }
            base.OnDestroy();
        }

        /// <summary>
        /// Each pass reads under the lock and then posts the UI update. A float.MinValue reading
        /// waits 500 ms and retries without touching the UI. A thrown read clears _isReading, so
        /// the posted callback shows the start layout and the loop ends. Successful passes sleep
        /// one second, so about 600 points fall in the chart's ten-minute window.
        /// </summary>
        private void StartUpdater()
        {
            _isReading = true;
            updateThread = new Thread(() =>
            {
                while (_isReading)//Makes repeats idefinetely
                {
                    var value = 0f;
                    lock (readLocker)
                    {
                        try
                        {
                            value = bt.GetInputValue();
                            if (value == float.MinValue)
                            {
                                errCnt++;
                                // The sleep happens while the lock is held, and continue re-checks
                                // _isReading before the next read.
                                Java.Lang.Thread.Sleep(500);
                                continue;
                            }
                        }
                        catch (Exception e)
                        {
                            _isReading = false;
                        }
                    }
                    //If it timed out, retry
                    errCnt = 0;
                    RunOnUiThread(() =>
                    {
                        // A screen that is closing has cleared the flag itself.
                        if (IsFinishing)
                            return;
                        if (!_isReading)
                        {
                            Android.Widget.Toast.MakeText(this, Resource.String.bt_not_fuound, Android.Widget.ToastLength.Long).Show();
                            SetContentView(Resource.Layout.ActivityStart);
                            backBtn = FindViewById<ImageView>(Resource.Id.startBackBtn);
                            backBtn.Click += BackBtn_Click;
                            return;
                        }
                        // The value captured by the closure is converted here on the UI thread, so
                        // a unit change takes effect at the next posted update.
                        value = Convert.ToSingle(converter.CalculateBetween(unitBase, unitDesired, value));
                        pressurePointer.Value = value;
                        _inputTxt.Text = value.ToString("F" + currentInputRange.DecimalPlaces).ForceDecimalAsDot();
                        inputUnit.Text = unitDesired;
                        // X is the wall-clock time in OxyPlot's double date form, matching the
                        // DateTimeAxis.
                        inputSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(DateTime.Now), value));
                        plotModel.InvalidatePlot(true);
                    });
                    // Sets the poll rate of about one reading per second plus the read time.
                    Thread.Sleep(1000); // 1sec
                }
            });
            updateThread.Start();
        }


        private void BackBtn_Click(object sender, EventArgs e)
        {
            // Goes through the override below, so the back button also asks for confirmation.
            OnBackPressed();
        }

        private void SetFontFace()
        {
            // The font asset is applied, bold, only to the input readout.
            Typeface typeface = Typeface.CreateFromAsset(Application.Assets, "lator.ttf");
            _inputTxt.SetTypeface(typeface, TypefaceStyle.Bold);




        }

        /// <summary>
        /// Asks for confirmation; only the OK button calls base.OnBackPressed to close the screen.
        /// Code in this class that calls base.OnBackPressed directly skips this dialog.
        /// </summary>
        public override void OnBackPressed()
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            AlertDialog dialog = builder.Create();

            dialog.SetTitle(GetString(Resource.String.exit_validation));
            dialog.SetMessage(GetString(Resource.String.exit_validation_text));

            dialog.SetButton(GetString(Resource.String.ok), (c, ev) =>
            {
                base.OnBackPressed();
            });

            dialog.SetButton2(GetString(Resource.String.cancel), (c, ev) => { });
            dialog.Show();
        }

        /// <summary>
        /// Builds the plot with a fixed ten-minute time window starting now and stores the model,
        /// axes and series in fields. Nothing in this class moves the window, so points taken later
        /// than ten minutes lie past the set maximum.
        /// </summary>
        private PlotModel CreatePlotModel()
        {
            plotModel = new PlotModel { Title = "DATALOGGER" };
            xAxis = new DateTimeAxis { Position = AxisPosition.Bottom };
            xAxis.Minimum = DateTimeAxis.ToDouble(DateTime.Now);
            xAxis.Maximum = DateTimeAxis.ToDouble(DateTime.Now.AddMinutes(10));
            xAxis.MinorGridlineColor = OxyColor.FromRgb(250, 238, 207);
            xAxis.MinorGridlineStyle = LineStyle.Solid;
            xAxis.MinorTickSize = 1;
            xAxis.MinorStep = 1;
            xAxis.StringFormat = "HH:mm";

            // The value axis runs 0 to 10 until request 660 sets a new maximum.
            yAxis = new LinearAxis { Position = AxisPosition.Left, Maximum = 10, Minimum = 0 };
            plotModel.Axes.Add(xAxis);
            plotModel.Axes.Add(yAxis);

            inputSeries = new LineSeries
            {
                MarkerType = MarkerType.None,
                MarkerSize = 4,
                MarkerStroke = OxyColors.White
            };
            plotModel.Series.Add(inputSeries);
            return plotModel;
        }
    }
}
