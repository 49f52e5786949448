using ZenleBex.Models;
using System.Collections.Generic;

namespace ZenleBex.Repos
{
    public static class DryBlockInputRepo
    {
        /// <summary>
        /// Plain inputs of the dry block (the unit under test); a new list on every call. Code is
        /// the value written to the input-select register, in the MCS-XII's numbering. [0] is the
        /// start-up input. ID 2 opens the thermocouple sub-screen (501 to 510, Code 6) and ID 3
        /// the RTD sub-screen (801 to 803, Code 7).
        /// </summary>
        public static List<InputRange> GetInputRanges()
        {
            List<InputRange> ranges = new List<InputRange>();
            ranges.Add(new InputRange { ID = 0, Code = 2, DecimalPlaces = 3, Max = 24, Min = 0, Name = "Current (mA)", Symbol = "mA" });
            ranges.Add(new InputRange { ID = 1, Code = 0, DecimalPlaces = 3, Max = 12, Min = 0, Name = "Voltage (V)", Symbol = "V" });
            ranges.Add(new InputRange { ID = 2, Code = 6, DecimalPlaces = 1, Max = 1000, Min = -1000, Name = "Thermocouple", Symbol = "ºC" });
            ranges.Add(new InputRange { ID = 3, Code = 7, DecimalPlaces = 2, Max = 850, Min = -200, Name = "RTD", Symbol = "ºC" });
            return ranges;
        }
    }
}
