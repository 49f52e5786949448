/*
 * Supplies the four plain input ranges, each with its own bounds, precision and unit.
 */
using ZenleBex.Models;
using System.Collections.Generic;

namespace ZenleBex.Repos
{
    internal static class PC507InputRepo
    {

        internal static List<InputRange> GetInputRanges()
        {
            List<InputRange> ranges = new List<InputRange>();
            // IDs run 0 to 3 in list order, so each ID equals its index in the list. Code is a
            // DeviceInputTypeEnum value cast to int. For example, this voltage entry spans -0.5 to
            // 12 V with four decimal places.
            ranges.Add(new InputRange { ID = 0, Code = (int)DeviceInputTypeEnum.DIR_VOLTAGE, DecimalPlaces = 4, Max = 12, Min = -0.5f, Name = "Voltage (V)", Symbol = "V" });
            ranges.Add(new InputRange { ID = 1, Code = (int)DeviceInputTypeEnum.DIR_CURRENT, DecimalPlaces = 3, Max = 32, Min = -4f, Name = "Current(mA)", Symbol = "mA" });
            ranges.Add(new InputRange { ID = 2, Code = (int)DeviceInputTypeEnum.DIR_PROBE, DecimalPlaces = 4, Max = 22, Min = 0f, Name = "PROBE", Symbol = "ºC" });
            ranges.Add(new InputRange { ID = 3, Code = (int)DeviceInputTypeEnum.DIR_PRESSURE_ONLY, DecimalPlaces = 3, Max = 1000f, Min = -1000f, Name = "Pressure", Symbol = "psi" });
            return ranges;
        }

    }
}
