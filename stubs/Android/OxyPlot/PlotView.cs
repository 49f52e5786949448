// Stands in for OxyPlot.Xamarin.Android's PlotView: a view holding a real OxyPlot.Core PlotModel. It
// draws nothing; the host's screen shows a set vertical maximum and each series' point count and last point.
using Android.Content;
using Android.Views;
using OxyPlot;

namespace OxyPlot.Xamarin.Android
{
    public class PlotView : View
    {
        public PlotView(Context context) : base(context)
        {
        }

        public PlotModel Model { get; set; }
    }
}
