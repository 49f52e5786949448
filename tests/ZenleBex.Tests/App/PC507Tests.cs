/*
 * Checks the PC507 screen against a simulated Bluetooth instrument whose Modbus input registers
 * hold a reading as four bytes, most significant first, followed by a decimals count. Screen tests
 * pair that instrument and open the screen from the launcher. They then poll until the app shows
 * each reading in text, on the gauge needle and on the chart; changing registers through the
 * returned ModbusInstrument drives the next reading. Protocol tests bypass the app: Connect opens
 * a socket straight to the instrument and wraps its output in Wire, so the exact request bytes can
 * be compared while the instrument still answers.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using Android.Bluetooth;
using AndroidHost;
using Com.Syncfusion.Gauges.SfCircularGauge;
using Java.IO;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Xamarin.Android;
using Velsarix.Calibrators.SignalConfiguration;
using Xunit;
using ZenleBex.Activities;

namespace ZenleBex.Tests.App
{
    [Collection("app")]
    public class PC507Tests
    {
        private const string Name = "PC507-A1";
        /// <summary>
        /// The bytes 0, 0, 48, 57 make 48·256 + 57 = 12345, and decimals 3 turn it into 12.345.
        /// </summary>
        private static readonly int[] Psi12345 = { 0, 0, 48, 57, 3 };      // 12.345
        /// <summary>
        /// 2·65536 + 54·256 + 142 = 145038, divided by 10³.
        /// </summary>
        private static readonly int[] Psi145038 = { 0, 2, 54, 142, 3 };    // 145.038 psi = 10 bar

        /// <summary>Pairs a PC507 whose input registers hold the reading, opens its screen from the launcher.</summary>
        private static Host Open(int[] reading, out ModbusInstrument pc507)
        {
            // Registers 29050 to 29054 take the five reading entries in order, keyed by register
            // number as text, so reading needs at least five entries.
            var registers = Enumerable.Range(0, 5).ToDictionary(i => (29050 + i).ToString(), i => reading[i]);
            var host = AppHost.Start(new { bluetooth = new[] { new { name = Name, registers } } });
            host.Tap("calibratorBtn");
            // ta is the launcher button for the PC507 screen; the instrument is fetched after
            // start so the tests can change its registers while the app polls.
            host.Tap("ta");
            pc507 = Devices.GetInstrument(Name);
            return host;
        }

        private static void Set(ModbusInstrument pc507, int[] reading)
        {
            for (int i = 0; i < 5; i++)
                pc507.SetRegister(29050 + i, reading[i]);
        }

        /// <summary>Lets the app poll until the input text reads <paramref name="text"/> (at most 3 s).</summary>
        private static void WaitForInput(Host host, string text)
        {
            var clock = Stopwatch.StartNew();
            // Polls in 0.1 s steps and stops at the expected text or after 3 s; the final
            // assertion then reports the last text seen if the app never showed it.
            while (host.Text("pc507ValueInputTxt") != text && clock.Elapsed.TotalSeconds < 3)
                host.Wait(0.1);
            Assert.Equal(text, host.Text("pc507ValueInputTxt"));
        }

        /// <summary>
        /// These accessors read the live views, so calling them after a wait sees the newest needle
        /// value, axis range or last chart point.
        /// </summary>
        private static CircularScale Scale(Host host) => host.FindView<SfCircularGauge>("mcsxii4GaugePressure").CircularScales.Single();

        private static double Needle(Host host) => Scale(host).CircularPointers.OfType<NeedlePointer>().Single().Value;

        private static PlotModel Chart(Host host) => host.FindView<PlotView>("mcsxii4PlotView1").Model;

        private static double LastPoint(Host host) => ((LineSeries)Chart(host).Series.Single()).Points.Last().Y;

        [Fact]
        public void ConnectShowsEachReadingInTextOnTheNeedleAndOnTheChart()
        {
            using var host = Open(Psi12345, out var pc507);
            // The input text is expected with four decimals whatever the decimals register holds:
            // 12.345 shows as "12.3450", and 250 with no decimals as "250.0000".
            WaitForInput(host, "12.3450");
            Assert.Equal(12.345, Needle(host), 3);
            Assert.Equal(12.345, LastPoint(host), 3);
            // Rewriting all five registers to 0, 0, 0, 250, 0 makes the next poll read 250.
            Set(pc507, new[] { 0, 0, 0, 250, 0 });
            WaitForInput(host, "250.0000");
            Assert.Equal(250, Needle(host), 3);
            Assert.Equal(250, LastPoint(host), 3);
        }

        [Fact]
        public void NoPairedNameShowsTheStartLayout()
        {
            // The only paired device is named MCS-XII, so no PC507-named device is found; the
            // screen still opens but keeps its start layout, without the input text view.
            using var host = AppHost.Start(new { bluetooth = new[] { new { name = "MCS-XII" } } });
            host.Tap("calibratorBtn");
            host.Tap("ta");
            Assert.IsType<PC507Activity>(host.CurrentActivity);
            Assert.Contains("(ActivityStart)", host.Screen());
            Assert.Null(host.FindView("pc507ValueInputTxt"));
            Assert.Equal("Bluetooth device not found.", host.Toasts.Last());
        }

        [Fact]
        public void RangePickWritesItsCodeAndRelabelsTheUnconvertedReading()
        {
            using var host = Open(Psi12345, out var pc507);
            host.Tap("pc507InputTypeBtn");
            // The picker's buttons are found in the screen dump by their quoted text.
            var picker = host.Screen();
            foreach (var range in new[] { "Voltage (V)", "Current(mA)", "PROBE", "Pressure" })
                Assert.Contains("Button \"" + range + "\"", picker);
            host.Tap("Current(mA)");
            // Picking Current(mA) writes code 1 to register 29060 and relabels the description,
            // gauge title and unit. The value is not converted, so 12.345 stays, now shown as
            // "12.345".
            Assert.Equal(1, pc507.GetRegister(29060));
            Assert.Equal("Current(mA)", host.Text("pc507DescInputTxt"));
            Assert.Equal("Current(mA)", host.Text("pc507GaugeTitle"));
            WaitForInput(host, "12.345");
            Assert.Equal("mA", host.Text("pc507InputUnitTxt"));
            // Tapping the mA unit leaves the PC507 screen current, whereas under Pressure the same
            // tap opens a unit list.
            host.Tap("pc507InputUnitTxt");
            Assert.IsType<PC507Activity>(host.CurrentActivity);
        }

        [Fact]
        public void PressureUnitConvertsTheReadings()
        {
            using var host = Open(Psi145038, out var pc507);
            host.Tap("pc507InputTypeBtn");
            host.Tap("Pressure");
            // Pressure writes code 3, and readings are then taken as psi and converted to the unit
            // picked next.
            Assert.Equal(3, pc507.GetRegister(29060));
            WaitForInput(host, "145.038");
            host.Tap("pc507InputUnitTxt");
            host.Tap("bar");
            // 145.038 psi converts to 10.000 bar, shown with three decimals, and the needle
            // follows the converted value.
            WaitForInput(host, "10.000");
            Assert.Equal("bar", host.Text("pc507InputUnitTxt"));
            Assert.Equal(10, Needle(host), 3);
            host.Tap("pc507InputUnitTxt");
            host.Tap("kPa");
            // The same reading in kPa is 1000.002.
            WaitForInput(host, "1000.002");
        }

        [Fact]
        public void KeypadValueBecomesTheChartsAndGaugesMaximum()
        {
            using var host = Open(Psi12345, out _);
            // After the keypad enters 7.5, the gauge scale end and the chart's vertical-axis
            // maximum must both read 7.5.
            host.Keypad("pc507MaxValueTxt", "7.5");
            Assert.IsType<PC507Activity>(host.CurrentActivity);
            Assert.Equal(7.5, Scale(host).EndValue);
            Assert.Equal(7.5, Chart(host).Axes.Single(a => a.IsVertical()).Maximum);
        }

        [Fact]
        public void CsvSaveSaveAndMailAndCancel()
        {
            using var host = Open(Psi12345, out _);
            string folder = Path.Combine(AppHost.SdCard, "andromeda", "logger");
            // The logger folder is deleted first, so each file found later was written by this
            // test.
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            // Waiting for the first reading makes sure the CSV has a value row to check.
            WaitForInput(host, "12.3450");

            host.Tap("pc507SaveCsvBtn");
            host.Type("csvFileNameEdtTxt", "pc507save");
            // Dialog button 1 saves, and the file's first line must end with the reading after a
            // ';'.
            host.PressDialogButton(1);
            Assert.EndsWith(";12.3450", System.IO.File.ReadAllLines(Path.Combine(folder, "pc507save.csv")).First());
            Assert.Equal("CSV saved: pc507save", host.Toasts.Last());

            host.Tap("pc507SaveCsvBtn");
            host.Type("csvFileNameEdtTxt", "pc507mail");
            // okCSVButton saves and mails: the dialog closes, and the chooser request carries the
            // saved file as its attachment.
            host.Tap("okCSVButton");
            Assert.Null(host.OpenDialog);
            Assert.Equal(Path.Combine(folder, "pc507mail.csv"), host.ChooserRequests.Last().Attachment);
            Assert.EndsWith(";12.3450", System.IO.File.ReadAllLines(Path.Combine(folder, "pc507mail.csv")).First());

            host.Tap("pc507SaveCsvBtn");
            host.Type("csvFileNameEdtTxt", "pc507cancel");
            // Button 2 cancels, leaving no file and showing a toast.
            host.PressDialogButton(2);
            Assert.False(System.IO.File.Exists(Path.Combine(folder, "pc507cancel.csv")));
            Assert.Equal("CSV file not saved.", host.Toasts.Last());

            host.CsvWithoutStorage("pc507SaveCsvBtn", "csvFileNameEdtTxt", "okCSVButton");
        }

        [Fact]
        public void ShakeTogglesTheLegacyPanelAndBackOkLeavesClosingTheSocket()
        {
            using var host = Open(Psi12345, out var pc507);
            var legacy = "pc507LegacyLayout";
            Assert.Equal(Android.Views.ViewStates.Gone, host.FindView(legacy).Visibility);
            host.Wait(2.1);     // the screen ignores shakes for 2 s after the last one (and its start)
            Assert.True(host.Shake());
            Assert.Equal(Android.Views.ViewStates.Visible, host.FindView(legacy).Visibility);
            host.Wait(2.1);
            host.Shake();
            Assert.Equal(Android.Views.ViewStates.Gone, host.FindView(legacy).Visibility);

            // Back asks first: button 2 stays, with the one socket still open; button 1 leaves for
            // the launcher and closes it.
            host.Back();
            host.PressDialogButton(2);
            Assert.IsType<PC507Activity>(host.CurrentActivity);
            Assert.Equal(1, pc507.OpenSockets);
            host.Back();
            host.PressDialogButton(1);
            Assert.IsType<AdvancedLauncherActivity>(host.CurrentActivity);
            Assert.Equal(0, pc507.OpenSockets);

            // A second visit reacts to a shake after the same 2 s wait and opens the panel again.
            host.Tap("ta");     // a second visit shakes as the first did
            host.Wait(2.1);
            Assert.True(host.Shake());
            Assert.Equal(Android.Views.ViewStates.Visible, host.FindView(legacy).Visibility);
        }

        /// <summary>Passes writes on to the socket and keeps them: what the app put on the wire.</summary>
        private sealed class Wire : MemoryStream
        {
            private readonly Stream to;

            public Wire(Stream to)
            {
                this.to = to;
            }

            /// <summary>
            /// Bytes go to the memory buffer first and then to the socket, so ToArray afterwards
            /// holds every byte sent through this overload.
            /// </summary>
            public override void Write(byte[] buffer, int offset, int count)
            {
                base.Write(buffer, offset, count);
                to.Write(buffer, offset, count);
            }
        }

        private static Wire Connect(int[] reading, out ModbusInstrument pc507, out BluetoothSocket socket)
        {
            // Reset clears the simulated devices so the single bonded device is this PC507; Single
            // would throw if another one remained.
            Devices.Reset();
            pc507 = Devices.AddInstrument(Name);
            Set(pc507, reading);
            // The socket is opened directly on the bonded device. The tests then call
            // ModbusPRPC507 with the socket's input stream and the recording Wire for output.
            socket = BluetoothAdapter.DefaultAdapter.BondedDevices.Single().CreateInsecureRfcommSocketToServiceRecord(null);
            socket.Connect();
            return new Wire(socket.OutputStream);
        }

        /// <summary>
        /// Rows trace the decoding: 255, 255, 255, 241 is 0xFFFFFFF1, which as a signed 32-bit
        /// value is -15, and one decimal gives -1.5. Likewise 1, 2, 3, 4 is 0x01020304 = 16909060
        /// with no decimals.
        /// </summary>
        [Theory]
        [InlineData(0, 0, 48, 57, 3, 12.345)]           // decimals register divides by 10^n
        [InlineData(255, 255, 255, 241, 1, -1.5)]       // 32-bit two's complement
        [InlineData(1, 2, 3, 4, 0, 16909060)]           // most significant byte first
        public void InputIsReadFrom29050AsFourBytesAndDecimals(int b0, int b1, int b2, int b3, int decimals, double expected)
        {
            var wire = Connect(new[] { b0, b1, b2, b3, decimals }, out _, out var socket);
            // ReadInputValue takes the output stream first and the input stream second.
            float value = new ModbusPRPC507().ReadInputValue(new DataOutputStream(wire), new DataInputStream(socket.InputStream));
            // The request written must match these bytes exactly, and the reply must yield the
            // expected value to three decimals.
            Assert.Equal(new byte[] { 0x01, 0x03, 0x71, 0x7A, 0x00, 0x05, 0xBF, 0x2C }, wire.ToArray());
            Assert.Equal(expected, value, 3);
        }

        [Fact]
        public void InputSelectWritesTheCodeTo29060()
        {
            var wire = Connect(new int[5], out var pc507, out var socket);
            // ChangeInputType takes the code, then the input stream, then the output stream, the
            // reverse stream order of ReadInputValue; code 3 must end up in register 29060.
            new ModbusPRPC507().ChangeInputType(3, new DataInputStream(socket.InputStream), new DataOutputStream(wire));
            Assert.Equal(new byte[] { 0x01, 0x10, 0x71, 0x84, 0x00, 0x01, 0x02, 0x00, 0x03, 0x99, 0x12 }, wire.ToArray());
            Assert.Equal(3, pc507.GetRegister(29060));
        }

        [Theory]
        [InlineData("bar", 145.038, 10.0)]
        [InlineData("kPa", 145.038, 1000.002)]
        [InlineData("psi", 12.345, 12.345)]
        [InlineData("V", 12.345, 12.345)]       // symbols not of the quantity leave the value as it is
        public void ReadingsInPsiConvertToTheChosenUnit(string unit, double psi, double expected)
        {
            // CalculateBetween converts from psi to the named unit; a symbol outside Pressure,
            // such as V, returns the value unchanged.
            Assert.Equal(expected, new UnitConverter("Pressure").CalculateBetween("psi", unit, psi), 3);
        }

        [Fact]
        public void AnExceptionReplyToAReadIsNoReading()
        {
            // Reply supplies the given bytes as the instrument's answer, while the request goes to
            // a throwaway MemoryStream.
            var rd = new DataInputStream(new Reply("01 83 02 C0 F1"));
            // float.MinValue is what ReadInputValue returns in place of a reading when the reply
            // is an exception.
            Assert.Equal(float.MinValue, new ModbusPRPC507().ReadInputValue(new DataOutputStream(new MemoryStream()), rd));
        }
    }
}
