// Stands in for the Syncfusion circular gauge for Xamarin.Android (Com.Syncfusion.Gauges.SfCircularGauge):
// a view holding headers and scales with pointers. It draws nothing; the host's screen shows each scale's
// range and the needle's value.
using System.Collections.ObjectModel;
using Android.Content;
using Android.Views;

namespace Com.Syncfusion.Gauges.SfCircularGauge
{
    public class SfCircularGauge : View
    {
        public SfCircularGauge(Context context) : base(context)
        {
        }

        public ObservableCollection<Header> Headers { get; } = new ObservableCollection<Header>();

        public ObservableCollection<CircularScale> CircularScales { get; set; } = new ObservableCollection<CircularScale>();

        public double CircularCoefficient { get; set; }
    }

    public class Header
    {
        public string Text { get; set; }
        public int TextColor { get; set; }
        public double TextSize { get; set; }
    }

    public class CircularScale
    {
        public double StartValue { get; set; }
        public double EndValue { get; set; }
        public double Interval { get; set; }
        public int RimColor { get; set; }
        public double RimWidth { get; set; }
        public int LabelColor { get; set; }
        public ObservableCollection<CircularPointer> CircularPointers { get; } = new ObservableCollection<CircularPointer>();
    }

    public abstract class CircularPointer
    {
        public double Value { get; set; }
        public int Color { get; set; }
        public double Width { get; set; }
    }

    public class NeedlePointer : CircularPointer
    {
        public int TailColor { get; set; }
        public int KnobColor { get; set; }
        public int TailStrokeColor { get; set; }
        public double KnobRadius { get; set; }
        public int KnobStrokeColor { get; set; }
        public double KnobStrokeWidth { get; set; }
    }

    public class RangePointer : CircularPointer
    {
    }
}
