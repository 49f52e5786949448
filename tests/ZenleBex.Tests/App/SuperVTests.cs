/*
 * Checks the SuperV screen, which shows an MCS-XII fragment and a dry-block fragment side by side
 * and charts both readings. Instruments builds the simulated Bluetooth setup, Registers encodes
 * each reading into the register layout those instruments use, and Written decodes a setpoint the
 * app wrote back. Tests open the screen from the launcher and wait just over one second for a
 * poll. They read texts through In, which finds a view inside one fragment's container because
 * both fragments use the same ids. Changing a reading's lowest byte makes the next poll differ, so
 * updates can be seen or ruled out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Widget;
using AndroidHost;
using OxyPlot.Series;
using OxyPlot.Xamarin.Android;
using Xunit;

namespace ZenleBex.Tests.App
{
    /// <summary>SuperV: the MCS-XII and dry-block fragments side by side, charted once a second.</summary>
    [Collection("app")]
    public class SuperVTests
    {
        /// <summary>
        /// Container ids of the MCS-XII and dry-block fragments.
        /// </summary>
        const string Mcs = "fargement", Dry = "fargement2";

        /// <summary>MCS-XII input 1.5 V; dry block input 30.00 and probe 29.50 (no MCS-XV: its port is shared).</summary>
        static object Instruments(bool mcsXII = true, bool dryBlock = true)
        {
            // Each flag can leave one instrument unpaired, which the missing-instrument test uses
            // to reach each fragment's error layout.
            var bluetooth = new List<object>();
            if (mcsXII)
                bluetooth.Add(new { name = "MCS-XII", registers = Registers((60050, 1.5, 4)) });
            if (dryBlock)
                bluetooth.Add(new { name = "DRYBLOCK", registers = Registers((29044, 25, 2), (29050, 30, 2), (29061, 29.5, 2)) });
            return new { bluetooth };
        }

        /// <summary>Readings as the instruments hold them: four byte-registers, most significant first, then the decimals.</summary>
        static Dictionary<string, int> Registers(params (int At, double Value, int Decimals)[] readings)
        {
            var registers = new Dictionary<string, int>();
            foreach (var (at, value, decimals) in readings)
            {
                // Example: 1.5 with 4 decimals gives raw 15000 = 0x3A98, stored as 0, 0, 58, 152,
                // with 4 in the fifth register.
                int raw = (int)Math.Round(value * Math.Pow(10, decimals));
                for (int i = 0; i < 4; i++)
                    registers[(at + i).ToString()] = (raw >> (24 - 8 * i)) & 0xFF;
                registers[(at + 4).ToString()] = decimals;
            }
            return registers;
        }

        static int Written(string instrument, int at)
        {
            var device = Devices.GetInstrument(instrument);
            // Reassembles the four byte-registers into one int, the reverse of Registers without
            // the decimals: a 12.50 setpoint stored with two decimals reads back as 1250.
            return (device.GetRegister(at) << 24) | (device.GetRegister(at + 1) << 16) | (device.GetRegister(at + 2) << 8) | device.GetRegister(at + 3);
        }

        static Host OpenSuperV(object devices)
        {
            var host = AppHost.Start(devices);
            host.Tap("calibratorBtn");
            host.Tap("superV");
            return host;
        }

        /// <summary>A text view of one fragment (both have input_txt and inputDescTxt).</summary>
        static TextView In(Host host, string container, int id) => host.FindView(container).FindViewById<TextView>(id);

        /// <summary>
        /// Series 0 is the MCS-XII reading and series 1 the dry-block probe, as the expected values
        /// 1.5 and 29.5 show.
        /// </summary>
        static LineSeries[] Chart(Host host) => host.FindView<PlotView>("visitedHostPlot").Model.Series.Cast<LineSeries>().ToArray();

        [Fact]
        public void OpensWithBothInstrumentsShownAndChartsBothEachSecond()
        {
            using var host = OpenSuperV(Instruments());
            var chart = Chart(host);
            // Taking the smaller count before waiting lets the later check prove that both series
            // gained a point.
            int before = Math.Min(chart[0].Points.Count, chart[1].Points.Count);
            host.Wait(1.2);
            Assert.Equal("1.5000", In(host, Mcs, Resource.Id.input_txt).Text);
            Assert.Equal("V", In(host, Mcs, Resource.Id.inputMeasureUnit).Text);
            // output_txt is the dry-block probe, 29.50 from register 29061.
            Assert.Equal("29.50", host.Text("output_txt"));
            Assert.Equal("30.000", In(host, Dry, Resource.Id.input_txt).Text);
            Assert.True(chart[0].Points.Count > before && chart[1].Points.Count > before);
            Assert.Equal(1.5, chart[0].Points.Last().Y, 3);
            Assert.Equal(29.5, chart[1].Points.Last().Y, 3);

            // Zeroing the probe's lowest byte turns 2950 (0x0B86) into 2816 (0x0B00), so the probe
            // reads 28.16; the 2.2 s wait covers two polls.
            Devices.GetInstrument("DRYBLOCK").SetRegister(29064, 0);
            host.Wait(2.2);
            Assert.Equal("28.16", host.Text("output_txt"));
            Assert.Equal(28.16, chart[1].Points.Last().Y, 3);
            // Both value axes show the readings.
            foreach (var plot in new[] { "visitedHostPlot", "plotViewModel" }.Select(id => host.FindView<PlotView>(id).Model))
            {
                ((OxyPlot.IPlotModel)plot).Update(true);
                // Update(true) recalculates the axes, so ActualMinimum and ActualMaximum cover the
                // new data before the range check.
                Assert.InRange(28.16, plot.Axes[1].ActualMinimum, plot.Axes[1].ActualMaximum);
            }
            Assert.Null(host.Crash);
        }

        [Fact]
        public void DryBlockSaveCsvWritesTheChartsRowsMailsTheInputRowsAndCancelWritesNothing()
        {
            using var host = OpenSuperV(Instruments());
            // The saved rows are compared with this plot's first series, whose point count must
            // equal the number of data rows.
            var series = host.FindView<PlotView>("plotViewModel").Model.Series.Cast<LineSeries>().ToArray();
            host.Wait(1.2);
            string dir = Path.Combine(AppHost.SdCard, "andromeda", "logger");
            // Button 1 saves and button 2 cancels, so only superv-saved.csv may exist afterwards.
            foreach (var (name, button) in new[] { ("superv-saved", 1), ("superv-cancelled", 2) })
            {
                host.Tap("csvBtn");
                host.Type("fileName", name);
                host.PressDialogButton(button);
            }
            var rows = File.ReadAllLines(Path.Combine(dir, "superv-saved.csv"));
            // The header names three columns, and the first data row ends with the input and the
            // probe, 30.000 and 29.50.
            Assert.Equal("DATE;INPUT;PROBE", rows[0]);
            Assert.Equal(series[0].Points.Count, rows.Length - 1);
            Assert.EndsWith(";30.000;29.50", rows[1]);
            Assert.False(File.Exists(Path.Combine(dir, "superv-cancelled.csv")));

            host.Tap("csvBtn");
            host.Type("fileName", "superv-mailed");
            // Here cancelImgBtn saves and mails: one chooser request carries the file, whose first
            // line ends with only the input column.
            host.Tap("cancelImgBtn");
            Assert.Equal(Path.Combine(dir, "superv-mailed.csv"), host.ChooserRequests.Single().Attachment);
            Assert.EndsWith(";30.000", File.ReadAllLines(Path.Combine(dir, "superv-mailed.csv"))[0]);
            host.CsvWithoutStorage("csvBtn", "fileName", "cancelImgBtn");
        }

        [Fact]
        public void DryBlockBackAsksAndOkLeaves()
        {
            using var host = OpenSuperV(Instruments());
            host.Tap("backBtn");
            // Button 2 keeps the screen; button 1 returns to the launcher.
            host.PressDialogButton(2);
            Assert.IsType<Activities.SuperVActivity>(host.CurrentActivity);
            host.Tap("backBtn");
            host.PressDialogButton(1);
            Assert.IsType<AdvancedLauncherActivity>(host.CurrentActivity);
        }

        [Fact]
        public void DryBlockSetpointFromKeypadAndInfraredIsWrittenAndTheUnitOnlyChangesTheDisplay()
        {
            using var host = OpenSuperV(Instruments());
            host.Keypad("output_txt", "12.5");
            // 12.5 is written with two decimals, so Written reads 1250 at 29044.
            Assert.Equal(1250, Written("DRYBLOCK", 29044));
            Assert.Equal("SP= 12.50", host.Text("outputMeasureDesc"));

            // specfuncBtn and then backBtn return to SuperV with the setpoint at 100.00, stored as
            // 10000.
            foreach (var key in new[] { "specfuncBtn", "backBtn" })
                host.Tap(key);
            Assert.IsType<Activities.SuperVActivity>(host.CurrentActivity);
            Assert.Equal(10000, Written("DRYBLOCK", 29044));
            Assert.Equal("SP= 100.00", host.Text("outputMeasureDesc"));

            // Switching the output unit to °F changes only the display: SP 100 °C shows as 212.00
            // and the probe's 29.5 °C as 85.10, while register 29044 still holds 10000.
            host.Tap("outputMeasureUnit");
            host.Tap("°F");
            Assert.Equal("SP= 212.00", host.Text("outputMeasureDesc"));
            host.Wait(1.2);
            Assert.Equal("°F", host.Text("outputMeasureUnit"));
            Assert.Equal("85.10", host.Text("output_txt"));
            Assert.Equal(10000, Written("DRYBLOCK", 29044));
            // 1190 °F is 643.33 °C, inside the range, which is in °C.
            host.Keypad("output_txt", "1190");
            // (1190 − 32)·5/9 = 643.33 °C, written with two decimals as 64333.
            Assert.Equal(64333, Written("DRYBLOCK", 29044));
        }

        [Fact]
        public void DryBlockInputTypesFromTheTcAndRtdSubScreensAreWrittenAndShown()
        {
            using var host = OpenSuperV(Instruments());
            var block = Devices.GetInstrument("DRYBLOCK");
            // The taps walk the thermocouple sub-screen: CJC off, the CJC temperature typed on the
            // keypad as 2 2, then type K; those keys appear in 29090 as 220.
            foreach (var tap in new[] { "inputMeasureDesc", "Thermocouple", "cjcOff", "cjcTempTxt", "key2", "key2", "keyEnter", "tcKBtn" })
                host.Tap(tap);
            Assert.Equal("TC-K", In(host, Dry, Resource.Id.inputDescTxt).Text);
            // 29060 holds the input type code, 6 for this thermocouple, and 29087 to 29090 hold
            // the thermocouple settings.
            Assert.Equal(new[] { 6, 1, 1, 0, 220 }, new[] { 29060, 29087, 29088, 29089, 29090 }.Select(block.GetRegister));

            foreach (var tap in new[] { "inputMeasureDesc", "RTD", "threeWiresRadio", "pt1000Btn" })
                host.Tap(tap);
            Assert.IsType<Activities.SuperVActivity>(host.CurrentActivity);
            Assert.Equal("RTD-Pt1000", In(host, Dry, Resource.Id.inputDescTxt).Text);
            // The RTD path writes type code 7 to 29060 and its settings to 29091 and 29092.
            Assert.Equal(new[] { 7, 1, 1 }, new[] { 29060, 29091, 29092 }.Select(block.GetRegister));
        }

        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void AMissingInstrumentShowsItsErrorLayoutAndTheOtherKeepsWorking(bool mcsXII, bool dryBlock)
        {
            using var host = OpenSuperV(Instruments(mcsXII, dryBlock));
            var chart = Chart(host);
            int before = Math.Min(chart[0].Points.Count, chart[1].Points.Count);
            host.Wait(1.2);
            // missing names the fragment whose instrument was not configured.
            string missing = mcsXII ? Dry : Mcs;
            // The regex needs the missing fragment's FrameLayout line to be followed directly by
            // an indented TextView with the not-found message, with either line ending.
            Assert.Matches(missing + @" FrameLayout\r?\n +#\d+ TextView ""Bluetooth device not found.""", host.Screen());
            Assert.Equal(mcsXII ? "1.5000" : "30.000", In(host, mcsXII ? Mcs : Dry, Resource.Id.input_txt).Text);
            Assert.True(chart[0].Points.Count > before && chart[1].Points.Count > before);
            // The chart keeps adding points for both series, and the missing instrument's series
            // gets 0.
            Assert.Equal(mcsXII ? 1.5 : 0, chart[0].Points.Last().Y, 3);
            Assert.Equal(dryBlock ? 29.5 : 0, chart[1].Points.Last().Y, 3);
            Assert.Null(host.Crash);
        }

        [Fact]
        public void ADryBlockRefusingItsFirstCommandIsNotPolled()
        {
            using var host = AppHost.Start(Instruments());
            // RefusesWrites is set before the screen opens, so the dry block's first command
            // already fails.
            Devices.GetInstrument("DRYBLOCK").RefusesWrites = true;
            host.Tap("calibratorBtn");
            host.Tap("superV");
            host.Wait(1.2);
            // Told once, by the first command; nothing reads the released link afterwards.
            Assert.Single(host.Toasts, "Operation failed: check the connection to the instrument.");
            Assert.DoesNotContain("Bluetooth communication failed.", host.Toasts);
            // An empty chart and zero open sockets show that the link was given up after the first
            // failure.
            Assert.Empty(host.FindView<PlotView>("plotViewModel").Model.Series.Cast<LineSeries>().SelectMany(s => s.Points));
            Assert.Equal(0, Devices.GetInstrument("DRYBLOCK").OpenSockets);
        }

        [Fact]
        public void BackAsksOkLeavesAndLeavingStopsTheUpdates()
        {
            using var host = OpenSuperV(Instruments());
            host.Back();
            host.PressDialogButton(2);
            Assert.IsType<Activities.SuperVActivity>(host.CurrentActivity);
            // The chart series and both input views are captured while the screen is current, so
            // they can still be read after it is left.
            var chart = Chart(host);
            var texts = new[] { In(host, Mcs, Resource.Id.input_txt), In(host, Dry, Resource.Id.input_txt) };
            host.Back();
            host.PressDialogButton(1);
            Assert.IsType<AdvancedLauncherActivity>(host.CurrentActivity);
            int points = chart[0].Points.Count;
            var shown = texts.Select(t => t.Text).ToArray();
            // Zeroing each reading's lowest byte changes both values, 1.5 to 1.4848 and 30 to
            // 28.16, so any further poll would alter the texts or add points.
            Devices.GetInstrument("MCS-XII").SetRegister(60053, 0);
            Devices.GetInstrument("DRYBLOCK").SetRegister(29053, 0);
            host.Wait(1.2);
            Assert.Equal(points, chart[0].Points.Count);
            Assert.Equal(shown, texts.Select(t => t.Text));
            Assert.Null(host.Crash);
        }
    }
}
