/*
 * Shows a landscape screen with two fragments and plots live values from both on a time chart.
 * CreateFragment registers the fragments as data sources, and CreatePlotModel builds the axes and
 * two line series. A background thread then runs about once a second. It asks the UI thread to add
 * the first fragment's input value and the second fragment's output value as new points, then
 * redraws the chart. The loop runs while read is true, and OnDestroy clears that flag. Pressing
 * back opens a confirmation dialog before the activity closes.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Interop;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Xamarin.Android;
using ZenleBex.Models;
using ZenleBex.Repos;
using System;
using System.Collections.Generic;
using System.Threading;
using Velsarix.Infrared;

using static Android.App.ActionBar;

namespace ZenleBex.Activities
{
    [Activity(Label = "SuperVActivity", Theme = "@style/Theme.AppCompat.Light.NoActionBar.FullScreen", ScreenOrientation = ScreenOrientation.Landscape)]
    public class SuperVActivity : Activity
    {
        ImageView backBtn;
        PlotView plotViewModel;

        LinearAxis xAxis, yAxis;
        LineSeries inputSeries, probeSeries;
        PlotModel plotModel;

        /// <summary>
        /// Index 0 holds the MCSXIIFragment and index 1 holds the DryBlockFragment, in the order
        /// CreateFragment adds them.
        /// </summary>
        private List<IDataGetter> dataGetters = new List<IDataGetter>();
        /// <summary>
        /// The update loop checks this flag before each pass.
        /// </summary>
        bool read = true;

        Thread updateThread;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.supervactivity);
            // Must run before the thread starts, because the loop reads dataGetters[0] and [1].
            CreateFragment();
            plotViewModel = FindViewById<PlotView>(Resource.Id.visitedHostPlot);
            plotViewModel.Model = CreatePlotModel();

            updateThread = new Thread(() => 
            {
                while (read)
                {
                    // The series change on the UI thread, where the plot draws them.
                    RunOnUiThread(() =>
                    {
                        // Each point's x value is the current time converted to OxyPlot's numeric
                        // date form, so the points sit on the DateTimeAxis.
                        inputSeries.Points.Add(new DataPoint(OxyPlot.Axes.DateTimeAxis.ToDouble(DateTime.Now), dataGetters[0].GetInputValue()));
                        probeSeries.Points.Add(new DataPoint(OxyPlot.Axes.DateTimeAxis.ToDouble(DateTime.Now), dataGetters[1].GetOutputValue()));
                        // Passing true makes OxyPlot update its data before it redraws.
                        plotModel.InvalidatePlot(true);
                    });
                    // The thread posts its work and then sleeps, so the points come about one
                    // second apart.
                    Thread.Sleep(1000);
                }
            });

            updateThread.Start();
        }

        void CreateFragment()
        {
            var trans = FragmentManager.BeginTransaction();
            var mcsxii = new MCSXIIFragment();
            var dryblock = new DryBlockFragment();
            dataGetters.Add(mcsxii);
            dataGetters.Add(dryblock);
            // Each fragment goes into its own container ("fargement" and "fargement2"), so both
            // appear on screen together.
            trans.Add(Resource.Id.fargement, mcsxii);
            trans.Add(Resource.Id.fargement2, dryblock);
            // Commit only schedules the transaction, but the fragments are already in dataGetters,
            // so the loop can reach them.
            trans.Commit();
        }

        protected override void OnDestroy()
        {
            // The thread leaves its loop at its next check of read, which can be up to a second
            // after this.
            read = false;
            base.OnDestroy();
        }

        void BackBtn_Click(object sender, EventArgs e)
        {
            OnBackPressed();
        }

        void SetFontFace()
        {
            Typeface latorFont = Typeface.CreateFromAsset(this.Application.Assets, "lator.ttf");
        }

        public override void OnBackPressed()
        {
            // OK calls the base OnBackPressed, which closes the activity. Cancel only closes the
            // dialog, so the screen stays open.
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            AlertDialog alertDialog = builder.Create();
            alertDialog.SetTitle(GetString(Resource.String.warning));
            alertDialog.SetMessage(GetString(Resource.String.exit_supervisory));
            alertDialog.SetButton(GetString(Resource.String.ok), (c, ev) =>
            {
                base.OnBackPressed();
            });
            alertDialog.SetButton2(GetString(Resource.String.cancel), (c, ev) =>
            {
            });
            alertDialog.Show();
        }

        PlotModel CreatePlotModel()
        {
            plotModel = new PlotModel {Title = "DATALOGGER"};
            xAxis = new OxyPlot.Axes.DateTimeAxis { Position = AxisPosition.Bottom};
            // The time axis starts at creation time and spans ten minutes. At one point per
            // second, that is about 600 points before the data goes past the fixed maximum.
            xAxis.Minimum = OxyPlot.Axes.DateTimeAxis.ToDouble(DateTime.Now);
            xAxis.Maximum = OxyPlot.Axes.DateTimeAxis.ToDouble(DateTime.Now.AddMinutes(10));
            xAxis.MinorGridlineColor = OxyPlot.OxyColor.FromRgb(250,238,207);
            xAxis.MinorGridlineStyle = OxyPlot.LineStyle.Solid;
            xAxis.MinorTickSize = 1;
            xAxis.MinorStep = 1;
            // Labels show only hours and minutes, for example 14:05.
            xAxis.StringFormat = "HH:mm";
            // The value axis fits the readings.
            yAxis = new LinearAxis { Position = AxisPosition.Left };

            plotModel.Axes.Add(xAxis);
            plotModel.Axes.Add(yAxis);

            // Adding inputSeries first and probeSeries second keeps the input and probe lines in
            // the same order as dataGetters.
            inputSeries = new LineSeries { MarkerType = MarkerType.None, MarkerSize = 4, MarkerStroke = OxyColors.White};
            probeSeries = new LineSeries { MarkerType = MarkerType.None, MarkerSize = 4, MarkerStroke = OxyColors.Orange};

            plotModel.Series.Add(inputSeries);
            plotModel.Series.Add(probeSeries);

            return plotModel;
        }
    }
}
