using ZenleBex.Models;
using System.Collections.Generic;

namespace ZenleBex.Repos
{
    public static class DryBlockOutputRepo
    {
        /// <summary>
        /// The block's setpoint range in °C; a new list on every call. The dry-block screens write
        /// the setpoint with 2 decimals and read it back with DecimalPlaces, so it is 2.
        /// </summary>
        public static List<OutputRange> GetOutputRanges()
        {
            List<OutputRange> ranges = new List<OutputRange>();
            ranges.Add(new OutputRange { ID = 0, Code = 0, DecimalPlaces = 2, Max = 650, Min = -25, Name = "Block temperature", Symbol = "ºC" });
            return ranges;
        }
    }
}
