using ZenleBex.Models;
using System.Collections.Generic;

namespace ZenleBex.Repos
{
    public static class T1200OutputRepo
    {
        /// <summary>
        /// The furnace's setpoint range in °C; a new list on every call. T1200Activity writes the
        /// setpoint with 1 decimal and reads it back with DecimalPlaces, so it is 1.
        /// </summary>
        public static List<OutputRange> GetOutputRanges()
        {
            List<OutputRange> ranges = new List<OutputRange>();
            ranges.Add(new OutputRange { ID = 0, Code = 0, DecimalPlaces = 1, Max = 1200, Min = 150, Name = "Furnace temperature", Symbol = "ºC" });
            return ranges;
        }
    }
}
