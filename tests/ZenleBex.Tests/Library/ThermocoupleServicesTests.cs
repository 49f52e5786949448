/*
 * Checks the thermocouple service, factory-built sensors and the limits helper against reference
 * table values. It covers conversion in both directions with and without a cold-junction
 * temperature, the Seebeck slope, the range and listing queries, and what happens on bad input.
 * Results come back as a Success flag, a Value and a Message. Out-of-range input gives a failed
 * result whose message holds the allowed span, while an unknown type or scale throws. xUnit builds
 * a new class instance for each test, so each test gets its own services object.
 */
using Velsarix.Projects.Temperature.TC.Factories;
using Velsarix.Projects.Temperature.TC.Helpers;
using Velsarix.Projects.Temperature.TC.Services;
using Velsarix.Projects.Temperature.TC.Utils;
using Xunit;

namespace ZenleBex.Tests.Library
{
    /// <summary>
    /// 003's public API against the NIST ITS-90 reference tables (NIST Monograph 175), whose
    /// voltages are rounded to 1 µV: a voltage is checked to ±0.0005 mV, a temperature to the
    /// temperature that half a microvolt makes (≈ 0.0125 °C at 40 µV/°C).
    /// </summary>
    public class ThermocoupleServicesTests
    {
        /// <summary>
        /// Passed as the tolerance argument of Assert.Equal, so a voltage may differ from the table
        /// by up to half the table's 1 µV rounding.
        /// </summary>
        private const double HalfMicrovolt = 0.0005;
        private const double HalfMicrovoltInDegrees = 0.0125;

        private readonly ThermocoupleServices services = new ThermocoupleServices();

        /// <summary>
        /// Wrap amounts with the unit strings that the service's results are checked against, such
        /// as "°C" and "mV".
        /// </summary>
        private static Value mV(double amount) => new Value(amount, "mV");
        private static Value C(double amount) => new Value(amount, "°C");

        /// <summary>
        /// Builds the expected span text the way the failure messages show it, e.g. -6.458 with 3
        /// decimals gives "-6.458 mV".
        /// </summary>
        private static string Format(double amount, int decimals, string unit) => $"{amount.ToString("F" + decimals)} {unit}";

        [Theory]
        [InlineData("TC-K", 4.096, 100.0)]
        [InlineData("TC-J", 5.269, 100.0)]
        public void CalculateTemperature_GivesTheTableTemperatureOfAVoltage(string type, double voltage, double expected)
        {
            var result = services.CalculateTemperature(null, type, "ITS-90", mV(voltage));

            Assert.True(result.Success);
            Assert.Equal(expected, result.Value.Amount, HalfMicrovoltInDegrees);
            Assert.Equal("°C", result.Value.Unit);
        }

        [Fact]
        public void CalculateTemperature_WithCJC_AddsTheJunctionVoltage()
        {
            // Type K: 25 °C is 1.000 mV, so 3.096 mV measured against a 25 °C junction is 4.096 mV, 100 °C.
            var result = services.CalculateTemperature(null, "TC-K", "ITS-90", mV(3.096), C(25));

            // The junction's 1.000 mV is added to the measured 3.096 mV, and the table temperature
            // of the 4.096 mV total is 100 °C.
            Assert.True(result.Success);
            Assert.Equal(100.0, result.Value.Amount, HalfMicrovoltInDegrees);
        }

        [Theory]
        [InlineData(0.0, 4.096)]
        [InlineData(25.0, 3.096)]
        public void CalculateVoltage_GivesTheTableVoltageLessTheJunctionVoltage(double cjc, double expected)
        {
            // The table voltage at 100 °C is 4.096 mV; a 0 °C junction subtracts nothing, and a 25
            // °C junction subtracts 1.000 mV.
            var result = services.CalculateVoltage(null, "TC-K", "ITS-90", C(100), C(cjc));

            Assert.True(result.Success);
            Assert.Equal(expected, result.Value.Amount, HalfMicrovolt);
            Assert.Equal("mV", result.Value.Unit);
        }

        [Theory]
        [InlineData("TC-K", 39.45)] // numeric derivative across the K polynomials' split at 0 °C
        [InlineData("TC-J", 50.38)] // derivative of the J polynomial
        public void CalculateSeebeck_GivesTheTableSlopeInMicrovoltsPerDegree(string type, double expected)
        {
            // The slope is asked for at 0 °C and reported in µV/°C, so 39.45 means about 0.03945
            // mV per degree; a 0.005 tolerance allows for the numeric derivative.
            var result = services.CalculateSeebeck(null, type, "ITS-90", C(0));

            Assert.True(result.Success);
            Assert.Equal(expected, result.Value.Amount, 0.005);
            Assert.Equal("uV/°C", result.Value.Unit);
        }

        [Fact]
        public void TemperatureRangeOf_GivesTheTypesLimits()
        {
            var range = services.TemperatureRangeOf("TC-K", "ITS-90").Value;

            Assert.Equal(C(-270), range.LowerValue);
            Assert.Equal(C(1370), range.UpperValue);
        }

        [Fact]
        public void EMFRangeOf_GivesTheVoltagesAtTheLimits()
        {
            // Type K: -270 °C is -6.458 mV, 1370 °C is 54.819 mV.
            var range = services.EMFRangeOf("TC-K", "ITS-90").Value;

            // The EMF range is the table voltage at each temperature limit, -270 °C and 1370 °C.
            Assert.Equal(-6.458, range.LowerValue.Amount, HalfMicrovolt);
            Assert.Equal(54.819, range.UpperValue.Amount, HalfMicrovolt);
        }

        [Fact]
        public void ListOfAvailableThermocouplesFor_ITS90_ListsItsTypesAndAuPt()
        {
            var list = services.ListOfAvailableThermocouplesFor("ITS-90").Value;

            // Assert.Equal compares sequences in order, so the service must list the types in
            // exactly this order.
            Assert.Equal(new[] { "TC-J", "TC-K", "TC-T", "TC-B", "TC-R", "TC-S", "TC-E", "TC-N", "TC-C", "TC-AuPt" }, list);
        }

        [Fact]
        public void ListOfAvailableTemperatureScales_GivesEachScaleOnce()
        {
            Assert.Equal(new[] { "ITS-90", "IPTS-68", "GOST" }, services.ListOfAvailableTemperatureScales().Value);
        }

        [Fact]
        public void CreateNewTC_BuildsASensorFromItsKeyWithCustomDecimalPlaces()
        {
            // The third part of the key sets DecimalPlaces to 3.
            var tc = ITCFactory.CreateNewTC("TC-T|ITS-90|3");
            // Setting Temperature drives the mV reading, and for type T 100 °C gives 4.279 mV.
            tc.Temperature = 100;

            Assert.Equal(3, tc.DecimalPlaces);
            Assert.Equal(4.279, tc.mV, HalfMicrovolt);
        }

        [Fact]
        public void ATCWithCJC_ReadsBackTheTemperatureAndTheVoltageSet()
        {
            // Type K: 100 °C against a 25 °C junction measures 4.096 - 1.000 mV.
            var tc = ITCFactory.CreateNewTC("TC-K|ITS-90");
            tc.CJC = 25;
            tc.Temperature = 100;

            Assert.Equal(3.096, tc.mV, HalfMicrovolt);
            Assert.Equal(100.0, tc.Temperature, 1e-6);
            // Setting mV directly reads back exactly, with no tolerance.
            tc.mV = 3.0;
            Assert.Equal(3.0, tc.mV);
        }

        [Fact]
        public void TCLimitsHelper_GivesAndChecksTheLimitsOfAKey()
        {
            Assert.Equal(new[] { -210.0, 1200.0 }, TCLimitsHelper.GetLimitsFromTCType("TC-J|ITS-90"));
            // Only values beyond the upper limit count as out, so 1200.5 is out and 1200 itself is
            // in.
            Assert.True(TCLimitsHelper.CheckIfIsOutOfRange("TC-J|ITS-90", 1200.5));
            Assert.False(TCLimitsHelper.CheckIfIsOutOfRange("TC-J|ITS-90", 1200.0));
            // A key without its scale part throws; Assert.Throws matches the exact type, so only
            // System.Exception itself with this message passes.
            Assert.Equal("invalid_tc_type", Assert.Throws<System.Exception>(() => TCLimitsHelper.GetLimitsFromTCType("TC-K")).Message);
        }

        [Theory]
        [InlineData(-6.5)]
        [InlineData(60.0)]
        public void CalculateTemperature_OutOfTheTable_FailsWithTheVoltageSpan(double voltage)
        {
            // -6.5 lies below -6.458 mV and 60 lies above 54.819 mV, so both fall outside the
            // table.
            var result = services.CalculateTemperature(null, "TC-K", "ITS-90", mV(voltage));

            Assert.False(result.Success);
            Assert.Null(result.Value);
            // The message holds the voltage span with 3 decimals.
            Assert.Equal($"out_of_range:{Format(-6.458, 3, "mV")}:{Format(54.819, 3, "mV")}", result.Message);
        }

        [Fact]
        public void CalculateVoltage_OutOfTheLimits_FailsWithTheTemperatureSpan()
        {
            var result = services.CalculateVoltage(null, "TC-K", "ITS-90", C(1370.5));

            Assert.False(result.Success);
            Assert.Null(result.Value);
            // For a temperature the span is given in °C with 2 decimals.
            Assert.Equal($"out_of_range:{Format(-270, 2, "°C")}:{Format(1370, 2, "°C")}", result.Message);
        }

        [Theory]
        [InlineData("TC-X", "ITS-90", "unkown_tc_type")]
        [InlineData("TC-K", "ITS-91", "unkown_temperature_scale")]
        [InlineData("TC-L", "ITS-90", "invalid_thermocouple")]
        public void AnUnknownTypeOrScale_Throws(string type, string scale, string message)
        {
            // Each case needs exactly ArgumentException: an unknown type, an unknown scale, and
            // TC-L, which is missing from the ITS-90 list, each give their own message.
            var e = Assert.Throws<ArgumentException>(() => services.CalculateTemperature(null, type, scale, mV(1)));

            Assert.Equal(message, e.Message);
        }
    }
}
