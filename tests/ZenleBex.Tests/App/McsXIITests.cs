/*
 * Runs the MCS-XII screen on the app host against a simulated paired Modbus instrument, then calls
 * ModbusPR and BluetoothCommDriver directly. Open starts the host with one paired device and a
 * saved name and opens the screen from the launcher; screen tests read text views and plot series
 * 0 and check registers from 60050 on. The rule tests build frames into memory streams, or reach a
 * fresh instrument through Link, which resets Devices and opens a socket. Values travel as four
 * byte-registers in two's complement followed by a decimals register.
 */
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Android.Bluetooth;
using AndroidHost;
using Java.IO;
using OxyPlot.Series;
using OxyPlot.Xamarin.Android;
using Velsarix.Calibrators.Comm;
using Xunit;
using File = System.IO.File;

namespace ZenleBex.Tests.App
{
    [Collection("app")]
    public class McsXIITests
    {
        /// <summary>Pairs one MCS-XII with these registers, saves its name in Settings and opens its screen.</summary>
        private static Host Open(Dictionary<string, int> registers, string settingsName = "mcs-xii")
        {
            // The paired name is Lab MCS-XII 7 while the saved one defaults to mcs-xii; NOSUCH is
            // the case that matches nothing.
            var host = AppHost.Start(new { bluetooth = new[] { new { name = "Lab MCS-XII 7", registers } } }, mcsXII: settingsName);
            host.Tap("calibratorBtn");
            host.Tap("mpya");
            return host;
        }

        private static ModbusInstrument Mcs => Devices.GetInstrument("Lab MCS-XII 7");

        private static int[] Registers(int start, int count) => Enumerable.Range(start, count).Select(a => Mcs.GetRegister(a)).ToArray();

        private static LineSeries Series(Host host) => (LineSeries)host.FindView<PlotView>("plotView").Model.Series[0];

        /// <summary>Lets time pass until the app's polling has done it (at most 3 s).</summary>
        private static void WaitFor(Host host, Func<bool> done)
        {
            // Returns without failing after 30 passes of 0.1 s; the asserts after it report the
            // timeout.
            for (int i = 0; i < 30 && !done(); i++)
                host.Wait(0.1);
        }

        [Fact]
        public void ConnectsByTheSavedNameAndShowsTheInputEachSecond()
        {
            // 60050 and 60051 stay at 0, so 48·256+57 = 12345 over 10³ gives 12.345, shown with
            // four decimals.
            using var host = Open(new() { ["60052"] = 48, ["60053"] = 57, ["60054"] = 3 });
            WaitFor(host, () => host.Text("inputTxt") != "0.0");
            Assert.Equal("12.3450", host.Text("inputTxt"));
            int points = Series(host).Points.Count;
            Assert.Equal(12.345, Series(host).Points[^1].Y, 3);
            // Writes all five registers: 255, 255, 255, 181 is -75 in two's complement, and 1
            // decimal makes it -7.5.
            for (int i = 0; i < 5; i++)
                Mcs.SetRegister(60050 + i, new[] { 255, 255, 255, 181, 1 }[i]);
            WaitFor(host, () => host.Text("inputTxt") != "12.3450");
            Assert.Equal("-7.5000", host.Text("inputTxt"));
            // The point count must have grown, so polling keeps charting after the value changes.
            Assert.True(Series(host).Points.Count > points);
            Assert.Equal(-7.5, Series(host).Points[^1].Y, 3);
            // The value axis shows the readings.
            var plot = host.FindView<PlotView>("plotView").Model;
            ((OxyPlot.IPlotModel)plot).Update(true);
            Assert.All(new[] { 12.345, -7.5 }, y => Assert.InRange(y, plot.Axes[1].ActualMinimum, plot.Axes[1].ActualMaximum));
        }

        [Fact]
        public void UnknownNameShowsTheErrorLayoutAndBackLeaves()
        {
            using var host = Open(new(), "NOSUCH");
            // The error layout is found by its id in parentheses in the screen dump; leaving asks,
            // and button 1 returns to the launcher.
            Assert.Contains("(panel_activity)", host.Screen());
            host.Back();
            host.PressDialogButton(1);
            Assert.IsType<AdvancedLauncherActivity>(host.CurrentActivity);
        }

        [Fact]
        public void InputTypesWriteTheirRegisters()
        {
            using var host = Open(new());
            host.Tap("inputType");
            // The picker's buttons, read from the screen dump in order.
            Assert.Equal(new[] { "Voltage (V)", "Voltage (mV)", "Current (mA)", "Resistance (Ω)", "Frequency (Hz)", "Thermocouple", "RTD" },
                Regex.Matches(host.Screen(), "Button \"(.*)\"").Select(m => m.Groups[1].Value));
            host.Tap("Voltage (mV)");
            Assert.Equal(1, Mcs.GetRegister(60060));
            Assert.Equal("Voltage (mV)", host.Text("inputDesc"));

            host.Tap("inputType");
            host.Tap("Thermocouple");
            host.Tap("cjcOffRB2");
            // Manual CJC at 23.5 lands in 60063 to 60065 as 1, then 2350 hundredths as 9 and 46
            // (9·256+46); 60062 holds 3 after the TC-E pick.
            host.Keypad("cjctemp12Txt", "23.5");
            host.Tap("tcEBtn");
            Assert.Equal(6, Mcs.GetRegister(60060));
            Assert.Equal(new[] { 3, 1, 9, 46 }, Registers(60062, 4));
            Assert.Equal("TC-E", host.Text("inputDesc"));

            host.Tap("inputType");
            host.Tap("RTD");
            host.Tap("threewiresrb");
            host.Tap("ni100Btn");
            Assert.Equal(7, Mcs.GetRegister(60060));
            // Three wires leave 2 in 60066 and Ni100 leaves 1 in 60067.
            Assert.Equal(new[] { 2, 1 }, Registers(60066, 2));
            Assert.Equal("RTD-Ni100", host.Text("inputDesc"));
        }

        [Fact]
        public void OutputTypesWriteTheirRegistersAndZeroTheSetpoint()
        {
            using var host = Open(new() { ["60070"] = 5, ["60071"] = 5 });
            // Each pick first sets 60058 to 77, so the assert proves the pick rewrote the setpoint
            // block 60055 to 60059 as zeros with 1 last.
            void Pick(params string[] taps)
            {
                Mcs.SetRegister(60058, 77);
                host.Tap("outputType");
                foreach (var tap in taps)
                    host.Tap(tap);
                Assert.Equal(new[] { 0, 0, 0, 0, 1 }, Registers(60055, 5));
            }
            // The shown setpoint takes the output's decimals: four for mA, one for the
            // thermocouple, two for the RTD.
            Pick("Current (mA)");
            Assert.Equal(2, Mcs.GetRegister(60061));
            Assert.Equal("0.0000", host.Text("outputTxt"));
            Assert.Equal("mA", host.Text("outputUnit"));

            // The opening 5s in 60070 and 60071 are overwritten: CJC probe leaves 2, 0, 0 in 60069
            // to 60071 after 7 in 60068.
            Pick("Thermocouple", "cjcProbeRadio", "tcNBtn");
            Assert.Equal(6, Mcs.GetRegister(60061));
            Assert.Equal(new[] { 7, 2, 0, 0 }, Registers(60068, 4));
            Assert.Equal("0.0", host.Text("outputTxt"));

            Pick("RTD", "cu10Btn");
            Assert.Equal(7, Mcs.GetRegister(60061));
            Assert.Equal(3, Mcs.GetRegister(60072));
            Assert.Equal("0.00", host.Text("outputTxt"));
        }

        [Fact]
        public void SetpointIsWrittenScaledAndReadBackOutOfRangeIsNot()
        {
            using var host = Open(new());
            host.Tap("outputType");
            host.Tap("Current (mA)");
            // 4.1 mA is stored at four decimals, 160·256+40 = 41000.
            host.Keypad("outputTxt", "4.1");
            Assert.Equal("4.1000", host.Text("outputTxt"));
            // 24.5 is out of range, so both the registers and the text keep 4.1.
            host.Keypad("outputTxt", "24.5");
            Assert.Contains("OUT OF RANGE", host.Toasts);
            Assert.Equal(new[] { 0, 0, 160, 40, 1 }, Registers(60055, 5));
            Assert.Equal("4.1000", host.Text("outputTxt"));
        }

        [Fact]
        public void ARefusedSetpointIsToldAndNotShownARefusedOutputTypeShowsTheErrorPanel()
        {
            using var host = Open(new());
            // Set after the screen is up, so only the writes that follow are refused.
            Mcs.RefusesWrites = true;
            host.Keypad("outputTxt", "1.5");
            Assert.Equal("Error while communicating with the calibrator.", host.Toasts.Last());
            Assert.Equal("0.0000", host.Text("outputTxt"));
            // A refused output type swaps in the error panel, whose backBtn still asks before
            // leaving.
            host.Tap("outputType");
            host.Tap("Current (mA)");
            Assert.Contains("(panel_activity)", host.Screen());
            host.Tap("backBtn");
            host.PressDialogButton(1);
            Assert.IsType<AdvancedLauncherActivity>(host.CurrentActivity);
        }

        [Fact]
        public void CsvSaveWritesARowAPointMailAttachesItCancelNothing()
        {
            using var host = Open(new() { ["60052"] = 48, ["60053"] = 57, ["60054"] = 3 });
            string logger = Path.Combine(AppHost.SdCard, "andromeda", "logger");
            // Deleted first so files left by another test cannot satisfy the checks below.
            if (Directory.Exists(logger))
                Directory.Delete(logger, true);
            // Waits for more than one point, so the saved file has several rows to compare.
            WaitFor(host, () => Series(host).Points.Count > 1);
            // Button 0 stands for the mail view rather than a dialog button; 1 saves and 2
            // cancels.
            foreach (var (name, button) in new[] { ("saved", 1), ("mailed", 0), ("cancelled", 2) })
            {
                host.Tap("saveCsvBtn");
                host.Type("userInput_dialog", name);
                if (button == 0)
                    host.Tap("imageButton3");
                else
                    host.PressDialogButton(button);
            }
            // These files have no header: one row per plotted point, each ending in the reading.
            var rows = File.ReadAllLines(Path.Combine(logger, "saved.csv"));
            Assert.Equal(Series(host).Points.Count, rows.Length);
            Assert.All(rows, r => Assert.EndsWith(";12.3450", r));
            Assert.Equal(rows, File.ReadAllLines(Path.Combine(logger, "mailed.csv")));
            Assert.Equal(Path.Combine(logger, "mailed.csv"), host.ChooserRequests.Single().Attachment);
            Assert.False(File.Exists(Path.Combine(logger, "cancelled.csv")));
            host.CsvWithoutStorage("saveCsvBtn", "userInput_dialog", "imageButton3");
        }

        [Fact]
        public void BackAsksAndOkLeavesAndClosesTheSocket()
        {
            using var host = Open(new());
            Assert.Equal(1, Mcs.OpenSockets);
            host.Back();
            host.PressDialogButton(2);
            Assert.IsType<Activities.MCSXIIActivity>(host.CurrentActivity);
            host.Back();
            host.PressDialogButton(1);
            Assert.IsType<AdvancedLauncherActivity>(host.CurrentActivity);
            Assert.Equal(0, Mcs.OpenSockets);
        }

        // ---- The rules ----

        [Theory]
        [InlineData(0, 10, "01 03 00 00 00 0A C5 CD")]
        [InlineData(60050, 5, "01 03 EA 92 00 05 10 3C")]
        [InlineData(1, 2, "01 10 00 01 00 02 04 00 0A 01 02 92 30", 10, 258)]
        [InlineData(60060, 1, "01 10 EA 9C 00 01 02 00 03 B0 03", 3)]
        public void RequestFrameEndsWithItsCrcLowByteFirst(int start, int count, string frame, params int[] written)
        {
            // A case with written values is a write of them, otherwise a read of count registers
            // into zeros; only the bytes sent are compared, so the empty reply stream does not
            // matter.
            var values = written.Length > 0 ? written.Select(r => (short)r).ToArray() : new short[count];
            var sent = new MemoryStream();
            var modbus = new ModbusPR();
            if (written.Length == 0)
                modbus.ReadRegisters(1, (ushort)start, (ushort)count, ref values, new DataOutputStream(sent), new DataInputStream(new MemoryStream()));
            else
                modbus.WriteMultipleRegisters(1, (ushort)start, (ushort)count, values, new DataOutputStream(sent), new DataInputStream(new MemoryStream()));
            // 60050 is EA 92 with count 00 05; a write adds byte count 04 and each value as two
            // bytes, 10 as 00 0A and 258 as 01 02, before the CRC.
            Assert.Equal(frame.Replace(" ", ""), Convert.ToHexString(sent.ToArray()));
        }

        [Theory]
        [InlineData("01 03 02 00 2A 39 9B", true)]
        [InlineData("01 03 02 00 2A 39 9C", false)]
        public void ReplyIsTakenOnlyWithItsCrc(string reply, bool taken)
        {
            var values = new short[1];
            var rd = new DataInputStream(new MemoryStream(Convert.FromHexString(reply.Replace(" ", ""))));
            // The register 00 2A is 42; with a corrupt CRC the read fails and the array keeps its
            // 0.
            Assert.Equal(taken, new ModbusPR().ReadRegisters(1, 0, 1, ref values, new DataOutputStream(new MemoryStream()), rd));
            Assert.Equal(taken ? 42 : 0, values[0]);
        }

        /// <summary>A new stand-in instrument and a socket to it, opened as the driver opens it.</summary>
        private static (ModbusInstrument, DataOutputStream, DataInputStream) Link()
        {
            // Reset drops earlier instruments so each case works with R alone.
            Devices.Reset();
            var instrument = Devices.AddInstrument("R");
            var socket = BluetoothAdapter.DefaultAdapter.BondedDevices.Single(d => d.Name == instrument.Name)
                .CreateInsecureRfcommSocketToServiceRecord(Java.Util.UUID.FromString("00001101-0000-1000-8000-00805f9b34fb"));
            socket.Connect();
            return (instrument, new DataOutputStream(socket.OutputStream), new DataInputStream(socket.InputStream));
        }

        [Theory]
        [InlineData(new[] { 0, 0, 48, 57, 3 }, 12.345)]
        [InlineData(new[] { 255, 255, 207, 199, 3 }, -12.345)]
        public void ReadingIsFourBytesTwosComplementOverTenToTheDecimals(int[] registers, double value)
        {
            var (instrument, write, read) = Link();
            // registers[i % 5] fills 60050 to 60059 with the same five values twice, so input and
            // output reads see one value; ReadOutputValue takes the decimals from the fifth.
            for (int i = 0; i < 10; i++)
                instrument.SetRegister(60050 + i, registers[i % 5]);
            var modbus = new ModbusPR();
            // 255, 255, 207, 199 is -12345 in two's complement, which over 10³ is -12.345.
            Assert.Equal(value, modbus.ReadInputValue(write, read), 3);
            Assert.Equal(value, modbus.ReadOutputValue(write, read, registers[4]), 3);
        }

        [Theory]
        [InlineData("en-US", "12.345", 3, new[] { 0, 0, 48, 57, 1 })]
        [InlineData("de-DE", "-250.5", 1, new[] { 255, 255, 246, 55, 1 })]
        public void SetpointIsScaledByTheDecimalsInEveryCulture(string culture, string text, int decimals, int[] registers)
        {
            var (instrument, _, _) = Link();
            var driver = new BluetoothCommDriver();
            // The driver opens its own connection to R by name; Destroy in finally closes it
            // whatever the write did.
            Assert.True(driver.GetBluetoothConn("R"));
            var before = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo(culture);
            try
            {
                // Under de-DE, -250.5 at 1 decimal is -2505, written as 255, 255, 246, 55: the dot
                // is read as a decimal point in both cultures.
                driver.ChangeSetPoint(text, decimals);
            }
            finally
            {
                CultureInfo.CurrentCulture = before;
                driver.Destroy();
            }
            Assert.Equal(registers, Enumerable.Range(60055, 5).Select(instrument.GetRegister));
        }

        [Theory]
        [InlineData(true, CJCEnum.MANUAL, 23.5f, new[] { 1, 9, 46 })]
        [InlineData(true, CJCEnum.PROBE, 0f, new[] { 2, 0, 0 })]
        [InlineData(false, CJCEnum.MANUAL, -5.25f, new[] { 1, 65533, 243 })]
        [InlineData(false, CJCEnum.INTERNAL, 100f, new[] { 0, 39, 16 })]
        public void CjcModeAndTemperatureInHundredthsGoToTheirRegisters(bool input, CJCEnum mode, float temperature, int[] registers)
        {
            // The CJC writes are internal to ModbusPR: reached by name, as the driver calls them.
            var (instrument, write, read) = Link();
            var modbus = new ModbusPR();
            // Finds the non-public Change{Input|Output}{name} method and passes value, then the
            // read and write streams, in that order.
            void Call(string name, object value) => typeof(ModbusPR).GetMethod("Change" + (input ? "Input" : "Output") + name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(modbus, new[] { value, read, write });
            Call("ThermoCoupleMode", mode);
            Call("ThermoCoupleCJCCompensationTemperature", temperature);
            // Input CJC lands in 60063 to 60065, output in 60069 to 60071: the mode, then the
            // temperature in hundredths shifted right by eight, then its low byte. -5.25 is -525,
            // giving -3 (held as 65533) and 243; 100 gives 39 and 16.
            Assert.Equal(registers, Enumerable.Range(input ? 60063 : 60069, 3).Select(instrument.GetRegister));
        }

        [Fact]
        public void AnExceptionReplyToAReadIsNoReading()
        {
            var values = new short[1];
            var rd = new DataInputStream(new MemoryStream(Convert.FromHexString("018302C0F1")));
            // An exception reply fails the read and leaves values untouched.
            Assert.False(new ModbusPR().ReadRegisters(1, 0, 1, ref values, new DataOutputStream(new MemoryStream()), rd));
            Assert.Equal(0, values[0]);
        }
    }
}
