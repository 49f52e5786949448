using ZenleBex.Models;
using System.Collections.Generic;

namespace ZenleBex.Repos
{
    public static class MCSXIIOutputRepo
    {
        /// <summary>
        /// Plain MCS-XII output ranges; a new list on every call. Code is the value written to the
        /// output-select register and equals the ID; Min and Max bound the setpoint and
        /// DecimalPlaces scales it. [0] is the start-up output, which MCSXIIActivity zeroes with
        /// four decimals. ID 6 opens the thermocouple sub-screen (501 to 510, Code 6) and ID 7 the
        /// RTD sub-screen (701 to 704, Code 7).
        /// </summary>
        public static List<OutputRange> GetOutputRanges()
        {
            List<OutputRange> ranges = new List<OutputRange>();
            ranges.Add(new OutputRange { ID = 0, Code = 0, DecimalPlaces = 4, Max = 20, Min = 0, Name = "Voltage (V)", Symbol = "V" });
            ranges.Add(new OutputRange { ID = 1, Code = 1, DecimalPlaces = 3, Max = 100, Min = -10, Name = "Voltage (mV)", Symbol = "mV" });
            ranges.Add(new OutputRange { ID = 2, Code = 2, DecimalPlaces = 4, Max = 24, Min = 0, Name = "Current (mA)", Symbol = "mA" });
            ranges.Add(new OutputRange { ID = 3, Code = 3, DecimalPlaces = 2, Max = 4000, Min = 0, Name = "Resistance (Ω)", Symbol = "Ω" });
            ranges.Add(new OutputRange { ID = 4, Code = 4, DecimalPlaces = 1, Max = 10000, Min = 0, Name = "Frequency (Hz)", Symbol = "Hz" });
            ranges.Add(new OutputRange { ID = 6, Code = 6, DecimalPlaces = 1, Max = 1000, Min = -1000, Name = "Thermocouple", Symbol = "ºC" });
            ranges.Add(new OutputRange { ID = 7, Code = 7, DecimalPlaces = 2, Max = 850, Min = -200, Name = "RTD", Symbol = "ºC" });
            return ranges;
        }
    }
}
