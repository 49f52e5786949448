/*
 * Drives the running app through a test host to check the screens that work without a connected
 * instrument. It also calls the unit-conversion and infrared calculation classes directly to pin
 * down their numbers. Screen tests start the app with AppHost.Start, tap views by id or text, and
 * read back texts, toasts and the current activity. The Keys helper turns a space-separated key
 * list into taps, so a keypad sequence reads as one string. Direct tests build Value inputs and
 * check Success or Amount on the results. The class shares the "app" collection with the other app
 * test classes, so xUnit does not run them in parallel with each other.
 */
using System;
using System.IO;
using System.Linq;
using AndroidHost;
using Newtonsoft.Json.Linq;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Xamarin.Android;
using Velsarix.Calibrators.ConfigurationLoader;
using Velsarix.Infrared;
using Velsarix.Projects.Temperature.TC.Utils;
using Xunit;

namespace ZenleBex.Tests.App
{
    /// <summary>The screens that need no instrument: Settings, keypad, unit converter and pickers, infrared calculator, charts.</summary>
    [Collection("app")]
    public class NoInstrumentScreensTests
    {
        /// <summary>Taps keypad keys by their texts, e.g. "1 2 . 5 ENTER".</summary>
        private static void Keys(Host host, string keys)
        {
            // Splitting on single spaces makes each token one key, so "+/-" and "BKSP" are single
            // taps.
            foreach (var key in keys.Split(' '))
                host.Tap(key);
        }

        [Fact]
        public void SettingsAreSavedToConfigJsonAndShownAgainAfterARestart()
        {
            // fields and values are parallel arrays: the loop types values[i] into fields[i], and
            // the config.json key list below must keep the same order.
            string[] fields = { "ipTxt", "btNameMcsXIITxt", "btNamePC507Txt", "btNameDryblockTxt" };
            string[] values = { "192.168.0.10", "XII-7", "PC-9", "DB-3" };
            // configured: false starts the app without a saved configuration, which is why every
            // field is expected empty; the using block disposes this host before the file is read.
            using (var host = AppHost.Start(configured: false))
            {
                host.Tap("settingsBtn");
                Assert.All(fields, f => Assert.Equal(string.Empty, host.Text(f)));   // no config.json yet
                for (var i = 0; i < fields.Length; i++)
                    host.Type(fields[i], values[i]);
                host.Tap("saveBtn");
                Assert.Equal("Configuration saved!", host.Toasts.Last());
            }
            // The file is read from the app-data directory after the first host is gone, so the
            // check sees what reached disk rather than what is on screen.
            var json = JObject.Parse(File.ReadAllText(Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "config.json")));
            // Each JSON key is read as a string in the same order as fields, so the IP goes to
            // McsXvIP and the three Bluetooth names to their instruments' keys.
            Assert.Equal(values, new[] { "McsXvIP", "McsXIIBluetoothName", "PC507BluetoothName", "DryBlockBluetoothName" }.Select(k => (string)json[k]));
            // A second host over the app's assembly opens the app again, and the Settings texts it
            // shows are expected to match the saved values.
            using var again = new Host(typeof(MainScreen).Assembly);
            again.Start();
            again.Tap("settingsBtn");
            Assert.Equal(values, fields.Select(f => again.Text(f)));
        }

        [Fact]
        public void KeypadEditsTheValueAndEnterReturnsItToTheScreenThatAsked()
        {
            using var host = AppHost.Start();
            // ChartConfigActivity is opened by name because no button leads to it; tapping one of
            // its fields brings up the keypad for that field.
            host.StartActivity("ChartConfigActivity");
            host.Tap("maxYTxt");
            // Trace: 1 2 . 5 7 gives "12.57", BKSP drops the 7, and +/- makes it "-12.5".
            Keys(host, "1 2 . 5 7 BKSP +/-");
            Assert.Equal("-12.5", host.Text("valueLbl"));
            host.Tap("ENTER");
            host.Tap("minYTxt");
            // 9 then C resets the value to "0", and 3 replaces that lone zero, so ENTER returns
            // "3" to minYTxt.
            Keys(host, "9 C 3 ENTER");
            Assert.Equal(new[] { "-12.5", "3" }, new[] { host.Text("maxYTxt"), host.Text("minYTxt") });
        }

        [Fact]
        public void UnitConverterShowsTheTypedValueInTheChosenUnitToSevenFigures()
        {
            using var host = AppHost.Start();
            host.Tap("unitConvBtn");
            // Spinner positions are looked up in UnitLoader's symbol list, so they follow that
            // list's order rather than fixed numbers.
            var pressure = UnitLoader.GetAllSymbolsByQuantity("Pressure");
            host.Select("input", Array.IndexOf(pressure, "bar"));
            host.Select("output", Array.IndexOf(pressure, "psi"));
            // 1 bar is 14.50377 psi; results keep seven significant figures, which is why
            // "212.0000" and "373.1500" below carry four decimals.
            Assert.Equal("14.50377", host.Text("result"));   // the value starts at 1
            // The temperature radio button switches the spinners to temperature units; with 100
            // typed in, output positions 1 and 2 are expected to give °F and K.
            host.Tap("tempRB");
            host.Tap("editValue");
            Keys(host, "1 0 0 ENTER");
            host.Select("output", 1);
            Assert.Equal("212.0000", host.Text("result"));
            host.Select("output", 2);
            Assert.Equal("373.1500", host.Text("result"));
            // The image tap must produce exactly one browser request, to an https address; Back
            // then leaves the converter for the main screen.
            host.Tap("imageView");
            Assert.StartsWith("https://", host.BrowserRequests.Single());
            host.Back();
            Assert.IsType<MainScreen>(host.CurrentActivity);
        }

        [Theory]
        [InlineData("UnitSelectorActivityPressure", "Pressure", "psi")]
        [InlineData("UnitSelectorActivityTemperature", "Temperature", "K")]
        public void UnitPickerListsTheSymbolsOfItsQuantityAndATapClosesIt(string picker, string quantity, string symbol)
        {
            using var host = AppHost.Start();
            host.StartActivity(picker);
            // Reads the screen dump line by line, keeps lines with a quoted Button, and takes the
            // text between the first quote and the closing one, so the buttons are compared in
            // order with the quantity's symbols.
            var buttons = host.Screen().Split('\n').Select(l => l.Trim()).Where(l => l.Contains(" Button \""))
                .Select(l => l.Substring(l.IndexOf('"') + 1).TrimEnd('"'));
            Assert.Equal(UnitLoader.GetAllSymbolsByQuantity(quantity), buttons);
            host.Tap(symbol);
            Assert.IsType<MainScreen>(host.CurrentActivity);
        }

        [Fact]
        public void InfraredCalculatorSolvesTheChosenFieldAndKeepsItWhenThereIsNoSolution()
        {
            using var host = AppHost.Start();
            host.Tap("infraRedBtn");
            host.Tap("infraRedCalcBtn");
            // cpt makes the thermometer temperature the computed field, so setting the thermometer
            // emissivity to 1 recomputes it from the other inputs.
            host.Tap("cpt");
            host.Tap("therEmissTxt");
            Keys(host, "1 ENTER");
            Assert.Equal("97.15", host.Text("therTempTxt"));   // source 100 °C, ε 0.95, ambient 23 °C
            // cst makes the source temperature the computed field; solved back from 97.15 it
            // returns to 100.00.
            host.Tap("cst");
            Assert.Equal("100.00", host.Text("sourceTempTxt"));
            // -200 is typed as 2 0 0 then +/- because the keypad toggles the sign of what has been
            // typed; the unsolvable input leaves the last source temperature in place.
            host.Tap("therTempTxt");
            Keys(host, "2 0 0 +/- ENTER");                      // no real source temperature
            Assert.Equal("100.00", host.Text("sourceTempTxt"));
            host.Tap("backBtn");
            Assert.IsType<UtilityLauncherActivity>(host.CurrentActivity);
        }

        [Fact]
        public void ChartShowsItsSampleAndOutputSelectorClosesOnAButton()
        {
            using var host = AppHost.Start();
            host.StartActivity("ChartActivity");
            // The sample chart holds one line series, whose seven points are expected to end at
            // (8.9, 8.9).
            var series = (LineSeries)host.FindView<PlotView>("plotview_model").Model.Series.Single();
            Assert.Equal(7, series.Points.Count);
            Assert.Equal(new DataPoint(8.9, 8.9), series.Points.Last());
            // OutputSelectorActivity is started on top of the chart, and tapping mA closes it back
            // to ChartActivity.
            host.StartActivity("OutputSelectorActivity");
            host.Tap("mA");
            Assert.IsType<ChartActivity>(host.CurrentActivity);
        }

        [Theory]
        [InlineData("0 0 5", "5")]                      // a lone leading zero is replaced
        [InlineData(". 5 .", "0.5")]                    // one "." only
        [InlineData("7 +/- +/-", "7")]                  // the sign toggles
        [InlineData("4 BKSP BKSP +/-", "")]             // nothing left to remove or sign
        [InlineData("8 . 2 C", "0")]
        [InlineData("BKSP ENTER", "")]                 // ENTER without a number does nothing
        [InlineData("5 +/- BKSP ENTER", "-")]
        public void KeypadEditRules(string keys, string shown)
        {
            using var host = AppHost.Start();
            host.StartActivity("NumKeyPadActivity");
            Keys(host, keys);
            // valueLbl shows the raw edit text, so an empty string or a lone "-" can result: "5
            // +/- BKSP" goes "5", "-5", "-" because BKSP removes the digit but not the sign.
            Assert.Equal(shown, host.Text("valueLbl"));
        }

        [Theory]
        [InlineData("Pressure", "bar", "psi", 1, 14.50377)]
        [InlineData("Pressure", "psi", "kPa", 1, 6.894757)]
        [InlineData("Temperature", "°C", "°F", 100, 212)]
        [InlineData("Temperature", "°F", "K", 32, 273.15)]
        [InlineData("Pressure", "psi", "V", 3.5, 3.5)]       // PC507 converts its other readings "from psi"
        [InlineData("Pressure", "psi", "ºC", 21.5, 21.5)]
        public void UnitLoaderConvertsThroughTheBaseAndLeavesOtherSymbolsAlone(string quantity, string from, string to, double value, double expected)
        {
            // The converter is built once per row and applied to the value, with equality checked
            // to five decimals (for example, 32 °F is 273.15 K). The last two rows pass symbols
            // outside the pressure list and expect the value back unchanged.
            Assert.Equal(expected, UnitLoader.CreateGenericConvertFunction(quantity, from, to)(value), 5);
        }

        [Fact]
        public void InfraredServicesSolveTheRadiationBalanceForEachUnknown()
        {
            var temperatures = new TemperatureCalculationService();
            var emissivities = new EmissivityCalculationService();
            Value ts = new Value(100), ta = new Value(23), es = new Value(0.95), et = new Value(1);
            // Ts 100 °C, Ta 23 °C, εs 0.95 and εt 1 give the thermometer temperature. The three
            // later calls feed that result back in to solve each other unknown, and each must
            // reproduce its original input to nine decimals.
            var tt = temperatures.CalculateThermometerTemperature(ts, ta, es, et).Value;
            // 0.95·373.15⁴ + 0.05·296.15⁴ = 370.304⁴ (K)
            Assert.Equal(97.154, tt.Amount, 3);
            Assert.Equal(100, temperatures.CalculateSourceTemperature(tt, ta, es, et).Value.Amount, 9);
            Assert.Equal(1, emissivities.CalculateThermometerEmissivity(tt, ts, ta, es).Value.Amount, 9);
            Assert.Equal(0.95, emissivities.CalculateSourceEmissivity(tt, ts, ta, et).Value.Amount, 9);
        }

        /// <summary>t: the temperature the service takes first; e: the emissivity it takes; other: the remaining input.</summary>
        [Theory]
        [InlineData("thermometer temperature", -200, 23, 1, 0.1)]   // negative fourth power
        [InlineData("source temperature", -200, 23, 0.95, 1)]
        [InlineData("source temperature", 50, 23, 0, 1)]             // εs = 0
        [InlineData("thermometer emissivity", 23, 23, 0.95, 100)]    // thermometer at ambient
        [InlineData("source emissivity", 23, 23, 1, 100)]           // source at ambient
        public void InfraredServicesFailWithoutARealSolution(string unknown, double t, double ambient, double e, double other)
        {
            var temperatures = new TemperatureCalculationService();
            var emissivities = new EmissivityCalculationService();
            Value vt = new Value(t), ta = new Value(ambient), ve = new Value(e), vo = new Value(other);
            // Each case places the inputs where the balance test above puts them. For thermometer
            // emissivity, vt is the thermometer temperature and vo the source temperature. For
            // source emissivity, vo is the thermometer temperature, vt the source temperature and
            // ve the thermometer emissivity.
            var result = unknown switch
            {
                "thermometer temperature" => temperatures.CalculateThermometerTemperature(vt, ta, ve, vo),
                "source temperature" => temperatures.CalculateSourceTemperature(vt, ta, ve, vo),
                "thermometer emissivity" => emissivities.CalculateThermometerEmissivity(vt, vo, ta, ve),
                _ => emissivities.CalculateSourceEmissivity(vo, vt, ta, ve),
            };
            // Only Success is checked; no Value is read from a failed result.
            Assert.False(result.Success);
        }
    }
}
