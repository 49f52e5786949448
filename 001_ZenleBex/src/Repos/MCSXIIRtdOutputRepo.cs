using ZenleBex.Models;
using System.Collections.Generic;

namespace ZenleBex.Repos
{
    public static class MCSXIIRtdOutputRepo
    {
        /// <summary>
        /// RTD output types of the MCS-XII, with the same IDs as the input table because both
        /// sub-screens use the layout rtdinputselector_mcsXII_activity; all share Code 7 (RTD
        /// output). A new list is returned on every call.
        /// </summary>
        public static List<RTDOutput> GetRtdOutputRanges()
        {
            List<RTDOutput> ranges = new List<RTDOutput>();
            ranges.Add(new RTDOutput { ID = 701, Code = 7, TypeCode = 0, Type = "Pt100", DecimalPlaces = 2, Max = 850, Min = -200, Name = "RTD-Pt100", Symbol = "ºC" });
            ranges.Add(new RTDOutput { ID = 702, Code = 7, TypeCode = 1, Type = "Pt1000", DecimalPlaces = 2, Max = 850, Min = -200, Name = "RTD-Pt1000", Symbol = "ºC" });
            ranges.Add(new RTDOutput { ID = 703, Code = 7, TypeCode = 2, Type = "Ni100", DecimalPlaces = 2, Max = 180, Min = -60, Name = "RTD-Ni100", Symbol = "ºC" });
            ranges.Add(new RTDOutput { ID = 704, Code = 7, TypeCode = 3, Type = "Cu10", DecimalPlaces = 2, Max = 260, Min = -100, Name = "RTD-Cu10", Symbol = "ºC" });
            return ranges;
        }
    }
}
