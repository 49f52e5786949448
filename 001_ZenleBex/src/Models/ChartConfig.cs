using System;

namespace ZenleBex.Models
{
    /// <summary>
    /// To hold the Chart configurations. MaxX and MinX indentfies min and max
    /// on the X axis. Same with Y axis.
    /// </summary>
    class ChartConfig
    {
        /// <summary>
        /// Y limits are plain numbers in the units of the plotted range; X limits are times.
        /// </summary>
        public double MaxY { get; set; }
        public double MinY { get; set; }
        public DateTime MinX { get; set; }
        public DateTime MaxX { get; set; }
    }
}
