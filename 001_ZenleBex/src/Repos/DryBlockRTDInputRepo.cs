using ZenleBex.Models;
using System.Collections.Generic;

namespace ZenleBex.Repos
{
    public static class DryBlockRTDInputRepo
    {
        /// <summary>
        /// RTD input types of the dry block; a new list on every call. The IDs are the tags of the
        /// RTD buttons in DryBlockRtdSelector; all share Code 7 (RTD input) and TypeCode tells the
        /// types apart. The wire setting comes from the sub-screen.
        /// </summary>
        public static List<RTDInput> GetRtdInputRanges()
        {
            List<RTDInput> ranges = new List<RTDInput>();
            ranges.Add(new RTDInput { ID = 801, Code = 7, TypeCode = 0, Type = "Pt100", DecimalPlaces = 2, Max = 850, Min = -200, Name = "RTD-Pt100", Symbol = "ºC" });
            ranges.Add(new RTDInput { ID = 802, Code = 7, TypeCode = 1, Type = "Pt1000", DecimalPlaces = 2, Max = 850, Min = -200, Name = "RTD-Pt1000", Symbol = "ºC" });
            ranges.Add(new RTDInput { ID = 803, Code = 7, TypeCode = 2, Type = "Ni100", DecimalPlaces = 2, Max = 180, Min = -60, Name = "RTD-Ni100", Symbol = "ºC" });
            return ranges;
        }
    }
}
