/*
 * Exposes thermocouple calculations as ServiceResult values. Each call builds a fresh thermocouple
 * from the factory with the key "type|scale", pushes inputs through its settable properties and
 * reads a derived property back. Range failures come back as a false flag, an
 * "out_of_range:low:high" message and a null value. The class holds no fields, so calls share no
 * state and can run in any order.
 */
using Velsarix.Projects.Temperature.TC.Factories;
using Velsarix.Projects.Temperature.TC.Utils;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Velsarix.Projects.Temperature.TC.Services
{

    public class ThermocoupleServices
    {

        #region Public Methods



        #region CalculateTemperature()

        /// <summary>
        /// Defaults the cold junction to 0 °C.
        /// </summary>
        public ServiceResult<Value> CalculateTemperature(string table, string type, string scale, Value mV)
        {
            return CalculateTemperature(table, type, scale, mV, new Value(0, "°C"));
        }
        public ServiceResult<Value> CalculateTemperature(string table, string type, string scale, Value mV, Value CJC)
        {
            var tc = ITCFactory.CreateNewTC($"{type}|{scale}");
            // The cold-junction value is assigned before mV, the same order CalculateVoltage uses
            // with Temperature.
            tc.CJC = CJC.Amount;
            tc.mV = mV.Amount;
            // A temperature exactly one degree outside either limit is treated as the out-of-range
            // marker; with limits 0 to 1000, a result of -1 or 1001 takes this branch, while any
            // other value is returned as a success.
            if (tc.Temperature == tc.TemperatureLimits.LowerValue - 1 || tc.Temperature == tc.TemperatureLimits.UpperValue + 1)
            {
                // Reuses the same instance, with CJC still set, to read the EMF at each limit so
                // the message gives the accepted mV span.
                tc.Temperature = tc.TemperatureLimits.LowerValue;
                Value mVLow = new Value(tc.mV, "mV");
                tc.Temperature = tc.TemperatureLimits.UpperValue;
                Value mVHigh = new Value(tc.mV, "mV");
                // Message layout is out_of_range:low:high in mV, each part formatted by
                // Value.ToString(3).
                return new ServiceResult<Value>(false, $"out_of_range:{mVLow.ToString(3)}:{mVHigh.ToString(3)}", null);
            }
            else
                return new ServiceResult<Value>(true, string.Empty, new Value(tc.Temperature, "°C"));
        }

        #endregion


        #region CalculateVoltage()

        public ServiceResult<Value> CalculateVoltage(string table, string type, string scale, Value temperature)
        {
            // Defaults the cold junction to 0 °C.
            return CalculateVoltage(table, type, scale, temperature, new Value(0, "°C"));
        }
        public ServiceResult<Value> CalculateVoltage(string table, string type, string scale, Value temperature, Value CJC)
        {
            var tc = ITCFactory.CreateNewTC($"{type}|{scale}");
            // Checked before anything is assigned, inclusive at both ends: with limits 0 to 1000,
            // 1000 passes and 1000.5 fails, and the message gives the limits in °C via
            // ToString(2).
            if (temperature.Amount < tc.TemperatureLimits.LowerValue || temperature.Amount > tc.TemperatureLimits.UpperValue)
                return new ServiceResult<Value>(false, $"out_of_range:{new Value(tc.TemperatureLimits.LowerValue, "°C").ToString(2)}:{new Value(tc.TemperatureLimits.UpperValue, "°C").ToString(2)}", null);

            tc.CJC = CJC.Amount;
            // Temperature is set last, after CJC, and mV is read back on the next line.
            tc.Temperature = temperature.Amount;
            return new ServiceResult<Value>(true, string.Empty, new Value(tc.mV, "mV"));
        }

        #endregion


        #region CalculateSeebeck()

        /// <summary>
        /// Unlike the other calculations, it neither checks the limits nor sets a cold junction.
        /// </summary>
        public ServiceResult<Value> CalculateSeebeck(string table, string type, string scale, Value temperature)
        {
            var tc = ITCFactory.CreateNewTC($"{type}|{scale}");
            tc.Temperature = temperature.Amount;
            return new ServiceResult<Value>(true, string.Empty, new Value(tc.duVdT, "uV/°C"));
        }

        #endregion


        #region TemperatureRangeOf()

        public ServiceResult<Range> TemperatureRangeOf(string type, string scale)
        {
            // Reports the factory's limits relabelled as °C, with no conversion applied.
            var tc = ITCFactory.CreateNewTC($"{type}|{scale}");
            var range = tc.TemperatureLimits;
            return new ServiceResult<Range>(true, string.Empty, new Range(new Value(range.LowerValue, "°C"), new Value(range.UpperValue, "°C")));
        }

        #endregion


        #region EMFRangeOf()

        public ServiceResult<Range> EMFRangeOf(string type, string scale)
        {
            var tc = ITCFactory.CreateNewTC($"{type}|{scale}");
            var range = tc.TemperatureLimits;
            // The EMF span comes from setting Temperature to each limit in turn and reading mV,
            // with CJC left as the new instance starts.
            tc.Temperature = tc.TemperatureLimits.LowerValue;
            var lowValue = tc.mV;
            tc.Temperature = tc.TemperatureLimits.UpperValue;
            var highValue = tc.mV;
            return new ServiceResult<Range>(true, string.Empty, new Range(new Value(lowValue, "mV"), new Value(highValue, "mV")));
        }

        #endregion


        #region ListOfAvailableThermocouplesFor()

        public ServiceResult<List<string>> ListOfAvailableThermocouplesFor(string scale)
        {
            var thermocouples = ITCFactory.GetAvailableThermocouples(string.Empty);
            // Matching is by substring of the constructor string, and ITS-90 also admits any entry
            // containing AuPt; each hit contributes its text before the first '|', so "X|ITS-90"
            // yields "X", and no de-duplication is applied.
            var list = thermocouples.Where(t => t.ConstructorString.Contains(scale) || (scale == "ITS-90" && t.ConstructorString.Contains("AuPt"))).Select(t => t.ConstructorString.Split('|')[0]).ToList();
            return new ServiceResult<List<string>>(true, string.Empty, list);
        }

        #endregion


        #region ListOfAvailableTemperatureScales()

        public ServiceResult<List<string>> ListOfAvailableTemperatureScales()
        {
            var thermocouples = ITCFactory.GetAvailableThermocouples(string.Empty);
            // Entries without a '|' are skipped, and each second segment appears once, so "A|S1"
            // and "B|S1" give a single "S1".
            var list = thermocouples.Where(t => t.ConstructorString.Split('|').Length > 1).Select(t => t.ConstructorString.Split('|')[1]).Distinct().ToList();
            return new ServiceResult<List<string>>(true, string.Empty, list);
        }

        #endregion



        #endregion

    }
}
