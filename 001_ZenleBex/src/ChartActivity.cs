/*
 * Shows a single line chart. OnCreate inflates the chart layout, finds its OxyPlot PlotView and
 * gives it a model built by CreatePlotModel. The model holds fixed data, seven points joined by a
 * line with circular markers, so the chart reads nothing from outside the activity.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Xamarin.Android;

namespace ZenleBex
{
    [Activity(Label = "ChartActivity")]
    public class ChartActivity : AppCompatActivity
    {
        private OxyPlot.Xamarin.Android.PlotView plotViewModel;

        private Android.Widget.LinearLayout mLLayoutModel;
        public PlotModel MyModel { get; set; }

        private int total;
        private int[] modelAllocValues = { 12, 5, 2, 40, 40, 1 };
        private string[] modelAllocations = { "Slice1", "Slice2", "Slice3", "Slice4", "Slice5", "Slice6" };
        private string[] colors = { "#7DA137", "#6EA6F3", "#999999", "#3B8DA5", "#F0BA22", "#EC8542" };
        /// <summary>
        /// Builds a new PlotModel on each call. The bottom X axis scales to the data, while the
        /// left Y axis is pinned to 0..10, so a Y value above 10, such as 12, would fall outside
        /// the visible area.
        /// </summary>
        private PlotModel CreatePlotModel()
        {
            var result = new PlotModel { Title = "Número de demissões causadas pelo G1" };
            result.Axes.Add(new LinearAxis { Position = AxisPosition.Bottom });
            result.Axes.Add(new LinearAxis { Position = AxisPosition.Left, Maximum = 10, Minimum = 0 });
            // Each data point gets a size-4 circle marker with a white outline.
            var series = new LineSeries
            {
                MarkerType = MarkerType.Circle,
                MarkerSize = 4,
                MarkerStroke = OxyColors.White
            };
            // Points are added in increasing X order, from 0 to 8.9, and the line joins them in
            // the order they are added.
            series.Points.Add(new DataPoint(0, 6));
            series.Points.Add(new DataPoint(1.4, 2.1));
            series.Points.Add(new DataPoint(2.0, 4.2));
            series.Points.Add(new DataPoint(3.3, 2.3));
            series.Points.Add(new DataPoint(4.7, 7.4));
            series.Points.Add(new DataPoint(6.0, 6.2));
            series.Points.Add(new DataPoint(8.9, 8.9));
            result.Series.Add(series);

            return result;
        }
        protected override void OnCreate(Bundle savedInstanceState)
        { 
            base.OnCreate(savedInstanceState);

            // Initialises Xamarin.Essentials with this activity and its saved state before any of
            // its APIs are used.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            this.SetContentView(Resource.Layout.activity_chart);

            // The layout must contain a PlotView with id plotview_model, because the next line
            // dereferences it to assign the model.
            plotViewModel = FindViewById<PlotView>(Resource.Id.plotview_model);
            plotViewModel.Model = CreatePlotModel();
        }
    }
}
