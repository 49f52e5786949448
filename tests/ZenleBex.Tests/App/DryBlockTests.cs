/*
 * Drives the three dry-block screens on the app host against a simulated Modbus instrument named
 * DRYBLOCK-01, then calls the driver and Modbus classes directly. Each screen test opens through
 * Open, which starts the host with that device and the shared Registers and launches the screen.
 * The Screens table maps each screen to its own view ids, so one theory covers all three. Readings
 * are checked on text views and on plot series 0 (input) and 1 (probe), setpoints as registers
 * 29044 to 29048, and the device's open sockets on leaving.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using AndroidHost;
using OxyPlot.Series;
using OxyPlot.Xamarin.Android;
using Velsarix.Calibrators.Comm;
using Velsarix.Calibrators.SignalConfiguration;
using Xunit;

namespace ZenleBex.Tests.App
{
    /// <summary>The dry block's screens (launcher buttons pcon, t1200, nir), started on top of MainScreen, on the Modbus stand-in.</summary>
    [Collection("app")]
    public class DryBlockTests
    {
        /// <summary>
        /// View ids of one screen, in the same order for each; Type and Name are optional, so the
        /// NIR entry leaves them null and NIR is not among the input type cases.
        /// </summary>
        private record Ids(string Input, string Probe, string Sp, string Unit, string Ir, string Csv, string File, string Mail, string Plot, string Failure, string Type = null, string Name = null);

        /// <summary>
        /// Keyed by activity type name, which is both what StartActivity takes and what
        /// CurrentActivity is compared with after a cancelled Back.
        /// </summary>
        private static readonly Dictionary<string, Ids> Screens = new Dictionary<string, Ids>
        {
            ["DryBlockActivity"] = new Ids("inputTxt", "outputTxt", "outType", "outputUnit", "specialOuputFunctionsBtn", "saveCsvBtn", "fileName", "cancelImgBtn", "plotDryBlock", "activity_Startup_Failure", "inputType", "inputName"),
            ["T1200Activity"] = new Ids("T1200mem_textView1p", "T1200_editvalue_outside", "T1200_outputType", "T1200_outputUnit", "t1200_probes_btn", "t1200_saveCsv_btn", "usrInput", "select_unit_done", "plotView1", "Home", "T1200_inputType", "T1200_inputDescType"),
            ["NIRActivity"] = new Ids("input_txt", "output_txt", "output_type", "output_unit", "specialOuputFunctions", "saveCsvBtn", "editText", "sendMailbtn", "plotview", "Menu"),
        };

        // Input -12.34 at 29050 and probe 25.00 at 29061: four byte-registers, then the decimals.
        private static readonly Dictionary<int, int> Registers = new Dictionary<int, int>
        {
            [29050] = 255, [29051] = 255, [29052] = 251, [29053] = 46, [29054] = 2, [29063] = 9, [29064] = 196, [29065] = 2,
        };

        /// <summary>
        /// Resolved by name on each use rather than kept, so it follows the device of the host
        /// started last.
        /// </summary>
        private static ModbusInstrument Block => Devices.GetInstrument("DRYBLOCK-01");

        /// <summary>
        /// dryBlock is the name the app has saved for its dry block; the NoPairedName cases pass
        /// one that matches no paired device.
        /// </summary>
        private static Host Open(string screen, string dryBlock = "DRYBLOCK")
        {
            // Every screen test gets the same Registers: 255, 255, 251, 46 read as one 32-bit
            // two's-complement number is -1234, which at 2 decimals is -12.34; 29061 and 29062
            // stay at 0, so the probe is 9·256+196 = 2500, or 25.00.
            var host = AppHost.Start(new { bluetooth = new[] { new { name = "DRYBLOCK-01", registers = Registers } } }, dryBlock: dryBlock);
            host.StartActivity(screen);
            return host;
        }

        /// <summary>
        /// Reads count consecutive registers from start, as 29044 to 29048 for a setpoint.
        /// </summary>
        private static int[] Regs(int start, int count) => Enumerable.Range(start, count).Select(Block.GetRegister).ToArray();

        /// <summary>
        /// Casts the nth series of the plot's model; index 0 carries the input and 1 the probe in
        /// these tests.
        /// </summary>
        private static LineSeries Series(Host host, string plot, int n) => (LineSeries)host.FindView<PlotView>(plot).Model.Series[n];

        /// <summary>Lets the app poll (once a second) until the condition holds, 5 s at most.</summary>
        private static void WaitFor(Host host, Func<bool> done)
        {
            // Returns without failing when time runs out, so the asserts after the call are what
            // report it: 25 passes of 0.2 s make the 5 s.
            for (int i = 0; i < 25 && !done(); i++)
                host.Wait(0.2);
        }

        /// <summary>
        /// charted is the input's last plotted value: NIR shows 25.06 as its input text yet still
        /// plots -12.34, and T1200 shows the probe with one decimal while every CSV row carries
        /// 25.00.
        /// </summary>
        [Theory]
        [InlineData("DryBlockActivity", "-12.340", "25.00", -12.34, ";-12.340;25.00")]
        [InlineData("T1200Activity", "-12.340", "25.0", -12.34, ";-12.340;25.00")]
        [InlineData("NIRActivity", "25.06", "25.00", -12.34, ";-12.340;25.00")]
        public void ReadingsShowEachSecondAndGoToCsvAndOkOnBackClosesTheSocket(string screen, string input, string probe, double? charted, string row)
        {
            var ids = Screens[screen];
            using var host = Open(screen);
            // The first probe point means a poll has completed, so the texts below are filled.
            WaitFor(host, () => Series(host, ids.Plot, 1).Points.Count > 0);
            Assert.Equal(input, host.Text(ids.Input));
            Assert.Equal(probe, host.Text(ids.Probe));
            // Every case passes a value here; a null would skip the chart check.
            if (charted != null)
                Assert.Equal(charted.Value, Series(host, ids.Plot, 0).Points.Last().Y, 3);
            Assert.Equal(25, Series(host, ids.Plot, 1).Points.Last().Y, 3);
            // The value axis shows the readings.
            var plot = host.FindView<PlotView>(ids.Plot).Model;
            ((OxyPlot.IPlotModel)plot).Update(true);
            Assert.All(new[] { Series(host, ids.Plot, 0).Points.Last().Y, 25 }, y => Assert.InRange(y, plot.Axes[1].ActualMinimum, plot.Axes[1].ActualMaximum));

            string dir = Path.Combine(AppHost.SdCard, "andromeda", "logger");
            // Save path: dialog button 1 writes the file with a header row and one row per input
            // point, hence Points.Count equals the row count minus one.
            host.Tap(ids.Csv);
            host.Type(ids.File, screen + "-saved");
            host.PressDialogButton(1);
            var rows = File.ReadAllLines(Path.Combine(dir, screen + "-saved.csv"));
            Assert.Equal("DATE;INPUT;PROBE", rows[0]);
            Assert.Equal(Series(host, ids.Plot, 0).Points.Count, rows.Length - 1);
            Assert.EndsWith(row, rows[1]);
            // Mail path: tapping the mail view writes the file and raises exactly one chooser
            // request with it attached; that file holds no PROBE text at all.
            host.Tap(ids.Csv);
            host.Type(ids.File, screen + "-mailed");
            host.Tap(ids.Mail);
            Assert.Equal(Path.Combine(dir, screen + "-mailed.csv"), host.ChooserRequests.Single().Attachment);
            Assert.DoesNotContain("PROBE", File.ReadAllText(Path.Combine(dir, screen + "-mailed.csv")));
            // Button 2 cancels the dialog and no file may appear.
            host.Tap(ids.Csv);
            host.Type(ids.File, screen + "-cancelled");
            host.PressDialogButton(2);
            Assert.False(File.Exists(Path.Combine(dir, screen + "-cancelled.csv")));
            host.CsvWithoutStorage(ids.Csv, ids.File, ids.Mail);

            // The first Back is answered with button 2, which keeps the screen and its one open
            // socket; the second, with button 1, returns to MainScreen and must leave no socket
            // open.
            host.Back();
            host.PressDialogButton(2);
            Assert.Equal(screen, host.CurrentActivity.GetType().Name);
            Assert.Equal(1, Block.OpenSockets);
            host.Back();
            host.PressDialogButton(1);
            Assert.IsType<MainScreen>(host.CurrentActivity);
            Assert.Equal(0, Block.OpenSockets);
        }

        [Theory]
        [InlineData("DryBlockActivity")]
        [InlineData("T1200Activity")]
        [InlineData("NIRActivity")]
        public void NoPairedNameShowsTheFailureLayout(string screen)
        {
            // The failure layout is found by its id in parentheses in the screen dump, and no
            // socket may stay open.
            using var host = Open(screen, dryBlock: "CALIBRATOR-9");
            Assert.Contains("(" + Screens[screen].Failure + ")", host.Screen());
            Assert.Equal(0, Block.OpenSockets);
        }

        [Theory]
        [InlineData("DryBlockActivity", "backBtn")]
        [InlineData("T1200Activity", "back_btn")]
        public void ARefusedFirstCommandShowsTheFailureLayoutWhoseBackLeaves(string screen, string back)
        {
            var ids = Screens[screen];
            // Started without a dryBlock argument, so the host's default saved name is used.
            using var host = AppHost.Start(new { bluetooth = new[] { new { name = "DRYBLOCK-01", registers = Registers } } });
            // Set before the screen starts, so the screen's very first write is already refused.
            Block.RefusesWrites = true;
            host.StartActivity(screen);
            // Gives the screen half a second to give up before the layout is checked.
            host.Wait(0.5);
            Assert.Contains("(" + ids.Failure + ")", host.Screen());
            Assert.Equal(0, Block.OpenSockets);
            // back is the failure layout's own back view; it still asks, button 1 leaves, and
            // Crash must stay null.
            host.Tap(back);
            host.PressDialogButton(1);
            Assert.IsType<MainScreen>(host.CurrentActivity);
            Assert.Null(host.Crash);
        }

        /// <summary>
        /// fromIr and fromKeypad are registers 29044 to 29048: the setpoint in °C times 10^decimals
        /// over four bytes, then 1. For 150 °C at 2 decimals, 58·256+152 = 15000; for T1200 at 1
        /// decimal, 5·256+220 = 1500.
        /// </summary>
        [Theory]
        [InlineData("DryBlockActivity", 2, new[] { 0, 0, 58, 152, 1 }, "1190", new[] { 0, 0, 251, 77, 1 })]
        [InlineData("T1200Activity", 1, new[] { 0, 0, 5, 220, 1 }, "1500", new[] { 0, 0, 31, 220, 1 })]
        [InlineData("NIRActivity", 2, new[] { 0, 0, 58, 152, 1 }, "1190", new[] { 0, 0, 251, 77, 1 })]
        public void SetpointFromInfraredOrKeypadIsWrittenInCelsiusWhateverTheUnit(string screen, int decimals, int[] fromIr, string keyedF, int[] fromKeypad)
        {
            var ids = Screens[screen];
            // Formats a value as the screen shows it, decimals places with a dot.
            string F(double value) => value.ToString("F" + decimals, CultureInfo.InvariantCulture);
            using var host = Open(screen);
            // 1300 is refused with a toast, and the setpoint registers stay all zero.
            host.Keypad(ids.Probe, "1300");
            Assert.Contains("OUT OF RANGE", host.Toasts);
            Assert.Equal(new int[5], Regs(29044, 5));

            // The infrared view opens a screen that echoes the keyed 150 as 150.00 in
            // sourceTempTxt; leaving it with backBtn writes 150 as the setpoint.
            host.Tap(ids.Ir);
            host.Keypad("therTempTxt", "150");
            Assert.Equal("150.00", host.Text("sourceTempTxt"));
            host.Tap("backBtn");
            Assert.Equal(fromIr, Regs(29044, 5));
            Assert.Equal("SP= " + F(150), host.Text(ids.Sp));

            // Switching to °F converts what is shown, 150 °C to 302 °F for the setpoint and 25 °C
            // to 77 °F for the probe.
            host.Tap(ids.Unit);
            host.Tap("°F");
            Assert.Equal("SP= " + F(302), host.Text(ids.Sp));
            WaitFor(host, () => host.Text(ids.Unit) == "°F");
            Assert.Equal(F(77), host.Text(ids.Probe));
            // 1190 °F is 643.33 °C and 1500 °F 815.6 °C: inside the range, which is in °C.
            host.Keypad(ids.Probe, keyedF);
            // The registers stay in °C: 251·256+77 = 64333 is 643.33 at 2 decimals and 31·256+220
            // = 8156 is 815.6 at 1, while the shown setpoint keeps the keyed °F value.
            Assert.Equal(fromKeypad, Regs(29044, 5));
            Assert.Equal("SP= " + F(double.Parse(keyedF)), host.Text(ids.Sp));
        }

        [Theory]
        [InlineData("DryBlockActivity")]
        [InlineData("T1200Activity")]
        public void InputTypeWritesItsRegistersInOrder(string screen)
        {
            var ids = Screens[screen];
            using var host = Open(screen);
            // Before any pick, 29060 already reads 2.
            Assert.Equal(2, Block.GetRegister(29060));
            // Each pick: the taps, then the registers written in order and what 29060 and 29087..29092 hold.
            var picks = new (string[] Taps, int[] Order, int[] Held)[]
            {
                (new[] { "Voltage (V)" }, new[] { 29060 }, new[] { 0, 0, 0, 0, 0, 0, 0 }),
                (new[] { "Thermocouple", "TC-J" }, new[] { 29060, 29087, 29088, 29089 }, new[] { 6, 0, 0, 0, 0, 0, 0 }),
                (new[] { "Thermocouple", "cjcOff", "cjcTempTxt", "key3", "key0", "keyEnter", "TC-K" }, new[] { 29060, 29087, 29088, 29089 }, new[] { 6, 1, 1, 1, 44, 0, 0 }),
                (new[] { "Thermocouple", "cjcProbe", "TC-C" }, new[] { 29060, 29087, 29088, 29089 }, new[] { 6, 9, 2, 0, 0, 0, 0 }),
                (new[] { "RTD", "twoWiresRadio", "Pt1000" }, new[] { 29091, 29060 }, new[] { 7, 9, 2, 0, 0, 1, 0 }),
                (new[] { "RTD", "threeWiresRadio", "Ni100" }, new[] { 29091, 29060 }, new[] { 7, 9, 2, 0, 0, 2, 1 }),
                (new[] { "RTD", "Pt100" }, new[] { 29091, 29060 }, new[] { 7, 9, 2, 0, 0, 0, 2 }),
            };
            // The picks run in sequence on one screen and build on each other: the TC-C pick's 9
            // and 2 in 29087 and 29088 remain through the RTD picks, so reordering them changes
            // Held.
            foreach (var pick in picks)
            {
                // Writes is compared from this index on, so only this pick's writes count, and
                // their order is asserted: thermocouple picks write 29060 first, RTD picks write
                // 29091 first.
                int before = Block.Writes.Count;
                host.Tap(ids.Type);
                foreach (var tap in pick.Taps)
                    host.Tap(tap);
                Assert.Equal(pick.Order, Block.Writes.Skip(before));
                // Held example: keying 30 for the manual CJC leaves 1 and 44 in 29089 and 29090,
                // 1·256+44 = 300; Pt100 with no wire radio tapped leaves 0 in 29091.
                Assert.Equal(pick.Held, new[] { Block.GetRegister(29060) }.Concat(Regs(29087, 6)));
            }
            // The name view shows the last pick as type and sensor joined by a dash.
            Assert.Equal("RTD-Pt100", host.Text(ids.Name));
        }

        [Fact]
        public void NirShowsWhatTheThermometerReadsOnTheProbeWithTheKeyedValues()
        {
            // The starting values follow the same form: (0.98·298.15⁴ − 0.03·296.15⁴)/0.95 gives
            // about 298.21 K, the 25.06 shown, where 0.03 is the source emissivity minus the
            // thermometer's.
            using var host = Open("NIRActivity");
            // Block 25 °C seen with source emissivity 0.98, thermometer emissivity 0.95, ambient 23 °C.
            WaitFor(host, () => host.Text("input_txt") != "0.0");
            Assert.Equal("25.06", host.Text("input_txt"));
            Assert.Equal("25.00", host.Text("output_txt"));
            host.Keypad("tempAmbTxt", "30");
            host.Keypad("dryBlockEmissTxt", "1");
            host.Keypad("pyrometerEmissTxt", "0.9");
            // Each keyed value is echoed with its label and two decimals; the recomputed input
            // only appears on a later poll, hence the wait.
            Assert.Equal("ɛ Ther = 1.00", host.Text("dryBlockEmissTxt"));
            Assert.Equal("ɛ Pyr = 0.90", host.Text("pyrometerEmissTxt"));
            Assert.Equal("30.00°C", host.Text("tempAmbTxt"));
            // (1·298.15⁴ − 0.1·303.15⁴) / 0.9 = Tt⁴: 297.58 K.
            WaitFor(host, () => host.Text("input_txt") == "24.43");
            Assert.Equal("24.43", host.Text("input_txt"));
        }

        /// <summary>
        /// Built on first use and shared by every case of the setpoint theory, so the instrument is
        /// added and connected once; a failed connect fails inside the factory.
        /// </summary>
        private static readonly Lazy<(BluetoothCommDriverDryBlock Driver, ModbusInstrument Instrument)> Link = new Lazy<(BluetoothCommDriverDryBlock, ModbusInstrument)>(() =>
        {
            var instrument = Devices.AddInstrument("SETPOINT-RULES");
            var driver = new BluetoothCommDriverDryBlock();
            Assert.True(driver.GetBluetoothConn("SETPOINT-RULES"));
            return (driver, instrument);
        });

        [Theory]
        [InlineData("37.25", 2, "de-DE", new[] { 0, 0, 14, 141, 1 })]
        [InlineData("-12.5", 2, "en-US", new[] { 255, 255, 251, 30, 1 })]
        [InlineData("1199.9", 1, "en-US", new[] { 0, 0, 46, 223, 1 })]
        public void SetpointIsWrittenAsFourByteRegistersAndDecimalsAndReadBack(string text, int decimals, string culture, int[] registers)
        {
            // The culture is set for the call and restored in finally, so later tests in the
            // collection run under the saved one.
            var saved = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo(culture);
            try
            {
                // Under de-DE the text still uses a dot and is read as a decimal point: 14·256+141
                // = 3725 is 37.25 at 2 decimals, and -12.5 gives 255, 255, 251, 30, which is -1250
                // in two's complement.
                Link.Value.Driver.ChangeSetPoint(text, decimals);
                Assert.Equal(registers, Enumerable.Range(29044, 5).Select(Link.Value.Instrument.GetRegister));
                // Reading back with the same decimals must give the typed number to three places.
                Assert.Equal(double.Parse(text, CultureInfo.InvariantCulture), Link.Value.Driver.GetOutputValue(decimals), 3);
            }
            finally
            {
                CultureInfo.CurrentCulture = saved;
            }
        }

        [Theory]
        [InlineData("°C", "°F", 25, 77)]
        [InlineData("°C", "K", 25, 298.15)]
        [InlineData("°F", "°C", 482, 250)]
        [InlineData("K", "°C", 0, -273.15)]
        public void ReadingsAndSetpointsConvertBetweenTemperatureUnits(string from, string to, double value, double expected)
        {
            // Checked to six decimal places; 0 K maps to -273.15 °C and 482 °F to 250 °C.
            Assert.Equal(expected, new UnitConverter("Temperature").CalculateBetween(from, to, value), 6);
        }

        /// <summary>
        /// In the echo 71 84 is start 29060 and 00 01 a count of one; the written values are not
        /// echoed, so 2 and 3 get the same answer, and only the reply stream decides the result.
        /// </summary>
        [Theory]
        [InlineData("01 10 71 84 00 01 5A DC", true)]     // the echo of address, function, start and count
        [InlineData("01 90 02 CD C1", false)]             // exception reply: illegal data address
        [InlineData("01 10 71 84 00 01", false)]          // cut short
        [InlineData("01 10 71 84 00 01 5A DD", false)]    // corrupt CRC
        public void WriteIsTakenOnlyWhenItsWholeEchoComesWithItsCrc(string reply, bool taken)
        {
            // The dry block's and the PC507's Modbus classes alike.
            Assert.Equal(taken, new ModbusDryBlock().WriteMultipleRegisters(1, 29060, 1, new short[] { 2 }, new Java.IO.DataOutputStream(new MemoryStream()), new Java.IO.DataInputStream(new Reply(reply))));
            Assert.Equal(taken, new ModbusPRPC507().WriteMultipleRegisters(1, 29060, 1, new short[] { 3 }, new Java.IO.DataOutputStream(new MemoryStream()), new Java.IO.DataInputStream(new Reply(reply))));
        }

        [Fact]
        public void AnExceptionReplyToAReadIsNoReading()
        {
            var rd = new Java.IO.DataInputStream(new Reply("01 83 02 C0 F1"));
            // ReadProbeValue answers float.MinValue, not a number, when the reply is an exception.
            Assert.Equal(float.MinValue, new ModbusDryBlock().ReadProbeValue(new Java.IO.DataOutputStream(new MemoryStream()), rd));
        }
    }
}
