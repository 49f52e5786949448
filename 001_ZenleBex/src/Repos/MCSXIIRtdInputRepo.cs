using ZenleBex.Models;
using System.Collections.Generic;

namespace ZenleBex.Repos
{
    public static class MCSXIIRtdInputRepo
    {
        /// <summary>
        /// RTD input types of the MCS-XII; a new list on every call. The IDs are the tags of the
        /// RTD buttons in rtdinputselector_mcsXII_activity; all share Code 7 (RTD input) and
        /// TypeCode tells the types apart. The wire setting comes from the sub-screen.
        /// </summary>
        public static List<RTDInput> GetRtdInputRanges()
        {
            List<RTDInput> ranges = new List<RTDInput>();
            ranges.Add(new RTDInput { ID = 701, Code = 7, TypeCode = 0, Type = "Pt100", DecimalPlaces = 2, Max = 850, Min = -200, Name = "RTD-Pt100", Symbol = "ºC" });
            ranges.Add(new RTDInput { ID = 702, Code = 7, TypeCode = 1, Type = "Pt1000", DecimalPlaces = 2, Max = 850, Min = -200, Name = "RTD-Pt1000", Symbol = "ºC" });
            ranges.Add(new RTDInput { ID = 703, Code = 7, TypeCode = 2, Type = "Ni100", DecimalPlaces = 2, Max = 180, Min = -60, Name = "RTD-Ni100", Symbol = "ºC" });
            ranges.Add(new RTDInput { ID = 704, Code = 7, TypeCode = 3, Type = "Cu10", DecimalPlaces = 2, Max = 260, Min = -100, Name = "RTD-Cu10", Symbol = "ºC" });
            return ranges;
        }
    }
}
