/*
 * Shows a live reading screen for a device reached through HttpCommunicator. OnCreate loads the
 * saved configuration and points the communicator at it. If the device answers, it builds the
 * layout and a time plot, then starts a background thread that polls the input and output values
 * with a one-second pause between passes. The thread hands each reading to the UI thread, which
 * updates the text views and appends input points to the plot. Taps open a keypad or selector
 * activity, and OnActivityResult sends the chosen setpoint or type back to the device. A missing
 * configuration, no connection or repeated empty readings leave the screen or switch to an error
 * layout.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using OxyPlot;
using Velsarix.Infrared;
using OxyPlot.Xamarin.Android;
using OxyPlot.Axes;
using OxyPlot.Series;
using System.Threading;
using ZenleBex.Models;
using OxyPlot.Annotations;

namespace ZenleBex
{
    [Activity(Label = "IsocalActivity", Theme = "@style/Theme.AppCompat.Light.NoActionBar.FullScreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class IsocalActivity : Activity
    {
        ImageView backBtn;
        System.Timers.Timer _updateInputTimer;
        HttpCommunicator _comm;
        TextView _inputTxt, _outputTxt;
        TextView inputType, outputType;
        TextView inputUnit, outputUnit;         
        PlotView plotViewModel;
        LinearAxis xAxis, yAxis;
        LineSeries inputSeries;
        PlotModel plotModel;
        Configuration config;
        Thread updateThread;
        /// <summary>
        /// The reader thread writes these each pass; a null value counts as a failed read in
        /// errCnt.
        /// </summary>
        Signal inputValue, outputValue;

        /// <summary>
        /// StartUpdater sets _isReading, and OnDestroy and the error branch clear it. errCnt counts
        /// failed reads, and any successful read resets it.
        /// </summary>
        bool _isReading;
        int errCnt = 0;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            config = Configuration.GetConfiguration();
            // With no saved configuration there is no address to reach, so the screen closes at
            // once. Calling base.OnBackPressed skips the confirmation dialog of the override
            // below.
            if (config == null)
            {
                Toast.MakeText(this, "PLEASE CONFIGURE MCS-XV ADDRESS FIRST!", ToastLength.Long).Show();
                base.OnBackPressed();
                return;
            }
            _comm = new HttpCommunicator();
            _comm.IP = config.McsXvIP;
            _comm.Port = 5000;
            _comm.Timeout = 6000;
            
            // If the device does not answer, only the error layout and its back button are shown,
            // and no reader thread is started.
            if (!_comm.HasComm())
            {
                Toast.MakeText(this, Resource.String.commErr, ToastLength.Long).Show();
                SetContentView(Resource.Layout.errLayout);
                backBtn = FindViewById<ImageView>(Resource.Id.backBtn);
                backBtn.Click += BackBtn_Click;
                return;
            }
            
            SetContentView(Resource.Layout.activity_isocal);
            backBtn = FindViewById<ImageView>(Resource.Id.backBtn);
            backBtn.Click += BackBtn_Click;

            _inputTxt = FindViewById<TextView>(Resource.Id.inputValue);
            _outputTxt = FindViewById<TextView>(Resource.Id.outputValue);
            _outputTxt.Click += _outputTxt_Click;
            
            plotViewModel = FindViewById<PlotView>(Resource.Id.plotView);
            // The plot model must exist before StartUpdater runs, because the reader thread adds
            // to inputSeries and invalidates plotModel.
            plotViewModel.Model = CreatePlotModel();
            
            SetFontFace();
            SetUpdateTimer();
            UpdateOutputValue();

            // The reader's callbacks are posted to the UI thread, so they run only after OnCreate
            // returns and these views are found.
            inputUnit = FindViewById<TextView>(Resource.Id.inputUnit);
            outputUnit = FindViewById<TextView>(Resource.Id.outputUnit);
            
            inputType = FindViewById<TextView>(Resource.Id.inputName);
            inputType.Click += InputType_Click;
            outputType = FindViewById<TextView>(Resource.Id.outputName);
            outputType.Click += OutputType_Click;
        }

        

        /// <summary>
        /// Tapping the output value opens the keypad under request code 666, and its result becomes
        /// the new setpoint.
        /// </summary>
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
            StartActivityForResult(typeof(InputSelector), 667);
        }

        private void OutputType_Click(object sender, EventArgs e)
        {
            StartActivityForResult(typeof(InputSelector), 665);
        }

        /// <summary>
        /// Request code 667 is the input type selector, 665 the output type selector and 666 the
        /// setpoint keypad. Results other than Ok do nothing.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == 667)
            {
                if (resultCode == Result.Ok)
                {
                    // The selector's "result" extra is parsed as an integer and passed to the
                    // device.
                    var selected = int.Parse(data.GetStringExtra("result"));
                    _comm.ChangeInputType(selected);
                    return;
                }
            }
            else if(requestCode == 665)
            {
                if (resultCode == Result.Ok)
                {
                    var selected = int.Parse(data.GetStringExtra("result"));
                    _comm.ChangeOutputType(selected);
                    return;
                }
            }
            if (requestCode == 666)
            {
                if (resultCode == Result.Ok)
                {
                    ChangeSetpoint(data);
                    return;
                }
            }
        }

        void ChangeSetpoint(Intent data)
        {
            try
            {
                // The typed text is sent to the device with a dot as decimal separator, and shown in
                // the local format only once the device has taken it; a "FAIL:" reply is told instead.
                if (_comm.ChangeSetPoint(NumericHelper.ForceDecimalAsDot(data.GetStringExtra("result"))).StartsWith("FAIL:"))
                {
                    Toast.MakeText(this, Resource.String.commErr, ToastLength.Long).Show();
                    return;
                }
                _outputTxt.Text = NumericHelper.CheckStringForDecimalSeparator(data.GetStringExtra("result"));
                UpdateOutputValue();
            }
            catch (Exception)
            {
                
            }
            
        }

        /// <summary>
        /// Reads the output value once on the calling thread; a null reply leaves the text
        /// unchanged. Any exception shows the error toast and leaves the screen without the dialog.
        /// </summary>
        void UpdateOutputValue()
        {
            try
            {
                var outVal = _comm.GetOutputValue();
                if (outVal != null)
                    _outputTxt.Text = outVal.Value;
            }
            catch
            {
                Toast.MakeText(this, Resource.String.commErr, ToastLength.Long).Show();
                if (_updateInputTimer != null)
                    _updateInputTimer.Enabled = false;
                base.OnBackPressed();
            }
        }

        protected override void OnDestroy()
        {
            // Clearing the flag ends the reader loop after its current pass.
            _isReading = false;

            base.OnDestroy();


        }

        object readLocker = new object();

        void StartUpdater()
        {
            // The flag is set before the thread starts, so the loop's first check passes.
            _isReading = true;
            updateThread = new Thread(() =>
            {
                while (_isReading)
                {
                    lock (readLocker)
                    {
                        inputValue = _comm.GetInputValue();
                        outputValue = _comm.GetOutputValue();
                    }
                    if (inputValue is null)
                    {
                        errCnt++;
                    }
                    else
                    {
                        errCnt = 0;
                        // The callback runs later on the UI thread, so it takes this pass's reading,
                        // not the shared field that the next pass may set to null.
                        var input = inputValue;
                        // The point is made here with the local clock as X and added on the UI
                        // thread, which draws the plot; the value is parsed with the current culture,
                        // so its separator must match.
                        var point = new DataPoint(DateTimeAxis.ToDouble(DateTime.Now), Convert.ToDouble(NumericHelper.CheckStringForDecimalSeparator(input.Value)));
                        RunOnUiThread(() => { _inputTxt.Text = input.Value; inputUnit.Text = input.Symbol; inputSeries.Points.Add(point); });
                    }
                    // Since a good read resets the count, it reaches 4 only after two passes in a
                    // row where both reads fail (0, then 2, then 4). A pass whose output read
                    // succeeds ends at 0, and one where only the output fails ends at 1.
                    if (outputValue is null)
                    {
                        errCnt++;
                    }
                    else
                    {
                        errCnt = 0;
                        var output = outputValue;
                        RunOnUiThread(() => { _outputTxt.Text = output.Value; outputUnit.Text = output.Symbol; });
                    }

                    // After the fourth failure the loop ends and the error layout replaces the
                    // screen; its back button is wired as in OnCreate's error path.
                    if (errCnt >= 4)
                    {
                        _isReading = false;
                        RunOnUiThread(() =>
                        {    
                            SetContentView(Resource.Layout.errLayout);
                            backBtn = FindViewById<ImageView>(Resource.Id.backBtn);
                            backBtn.Click += BackBtn_Click;
                        });
                    }
                    // Passing true makes OxyPlot refresh the series data. This call is queued
                    // after any point added above, so that point appears in the redraw.
                    RunOnUiThread(()=> { plotModel.InvalidatePlot(true); });
                    // The pause comes on top of the time the two reads take, so passes are at
                    // least a second apart.
                    Thread.Sleep(1000);
                }
            });
            updateThread.Start();
        }

        private void BackBtn_Click(object sender, EventArgs e)
        {
            OnBackPressed();
        }

        /// <summary>
        /// Loads the lator.ttf asset and applies it in bold to both value views, so it must run
        /// after those views are found.
        /// </summary>
        void SetFontFace()
        {
            var lcdFont = Android.Graphics.Typeface.CreateFromAsset(Application.Assets, "lator.ttf");
            _inputTxt.SetTypeface(lcdFont, Android.Graphics.TypefaceStyle.Bold);
            _outputTxt.SetTypeface(lcdFont, Android.Graphics.TypefaceStyle.Bold);
        }

        /// <summary>
        /// Back presses and the back button both ask for confirmation. Only the dialog's apply
        /// button closes the screen; cancel just dismisses the dialog.
        /// </summary>
        public override void OnBackPressed()
        {
            var alert = new AlertDialog.Builder(this);
            AlertDialog ad = alert.Create();
            ad.SetTitle(GetString(Resource.String.yes));
            ad.SetMessage(GetString(Resource.String.changeSetting));
            ad.SetButton(GetString(Resource.String.apply), (c, ev) =>
            {
                base.OnBackPressed();
            });
            ad.SetButton2(GetString(Resource.String.cancel), (c, ev) => { });
            ad.Show();
        }

        PlotModel CreatePlotModel()
        {
            // The X axis spans the ten minutes from when the plot is built, labelled in hours and
            // minutes. Its Minimum and Maximum are not changed anywhere else.
            plotModel = new PlotModel { Title = "DATALOGGER" };
            xAxis = new DateTimeAxis { Position = AxisPosition.Bottom };
            xAxis.Minimum = DateTimeAxis.ToDouble(DateTime.Now);
            xAxis.Maximum = DateTimeAxis.ToDouble(DateTime.Now.AddMinutes(10));
            xAxis.MinorGridlineColor = OxyColor.FromRgb(250, 238, 207);
            xAxis.MinorGridlineStyle = OxyPlot.LineStyle.Solid;
            xAxis.MinorTickSize = 1;
            xAxis.MinorStep = 1;
            xAxis.StringFormat = "HH:mm";
            // The Y axis fits the readings, whatever the unit of the input.
            yAxis = new LinearAxis { Position = AxisPosition.Left };
            plotModel.Axes.Add(xAxis);
            plotModel.Axes.Add(yAxis);

            // With MarkerType None no markers are drawn, so the marker size and stroke have no
            // visible effect; the series is a plain line of input readings.
            inputSeries = new LineSeries
            {
                MarkerType = MarkerType.None,
                MarkerSize = 4,
                MarkerStroke = OxyColors.White,
            };
            plotModel.Series.Add(inputSeries);
            


            return plotModel;
        }

    }
}
