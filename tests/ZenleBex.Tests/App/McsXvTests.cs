using System.Globalization;
using AndroidHost;
using OxyPlot.Series;
using OxyPlot.Xamarin.Android;
using Xunit;

namespace ZenleBex.Tests.App
{
    /// <summary>The MCS-XV screen (IsocalActivity) over HTTP, against the calibrator's stand-in on 127.0.0.1:5000.</summary>
    [Collection("app")]
    public class McsXvTests
    {
        private static Host OpenMcsXv(string ip = "127.0.0.1", bool configured = true, string inputSymbol = "V", string outputSymbol = "V")
        {
            // configured false starts the host with no saved address; ip is the address the screen
            // will use.
            var host = AppHost.Start(new { mcsxv = new { port = 5000, input = 1.234, inputSymbol, outputSymbol } }, ip: ip, configured: configured);
            host.Tap("calibratorBtn");
            host.Tap("mcsxv");
            return host;
        }

        [Fact]
        public void WithoutSavedSettingsTheScreenAsksForTheAddressAndCloses()
        {
            using var host = OpenMcsXv(configured: false);
            Assert.IsType<AdvancedLauncherActivity>(host.CurrentActivity);
            Assert.Contains("PLEASE CONFIGURE MCS-XV ADDRESS FIRST!", host.Toasts);
        }

        [Fact]
        public void WhereNothingAnswersTheErrorLayoutShows()
        {
            // Loopback, but the stand-in listens on 127.0.0.1 only: the connection is refused.
            using var host = OpenMcsXv(ip: "127.0.0.2");
            Assert.IsType<IsocalActivity>(host.CurrentActivity);
            Assert.Contains("(errLayout)", host.Screen());
            Assert.Null(host.FindView("inputValue"));
        }

        [Fact]
        public void InputAndOutputShowEachSecondAndTheInputIsCharted()
        {
            using var host = OpenMcsXv();
            Devices.McsXv.InputValue = 14.5;
            // Types go as General:unit, and the unit views show the part after the colon.
            Devices.McsXv.InputType = "General:mV";
            Devices.McsXv.OutputValue = -1.25;
            Devices.McsXv.OutputType = "General:mA";
            // 1.5 s lets the next poll land; the chart must then hold at least two points, the
            // last being 14.5.
            host.Wait(1.5);
            Assert.Equal("14.5", host.Text("inputValue"));
            Assert.Equal("mV", host.Text("inputUnit"));
            Assert.Equal("-1.25", host.Text("outputValue"));
            Assert.Equal("mA", host.Text("outputUnit"));
            var points = ((LineSeries)host.FindView<PlotView>("plotView").Model.Series[0]).Points;
            Assert.True(points.Count >= 2);
            Assert.Equal(14.5, points[points.Count - 1].Y);
            // The value axis shows the readings.
            var plot = host.FindView<PlotView>("plotView").Model;
            ((OxyPlot.IPlotModel)plot).Update(true);
            Assert.InRange(14.5, plot.Axes[1].ActualMinimum, plot.Axes[1].ActualMaximum);
        }

        [Fact]
        public void TypedSetpointReachesTheCalibratorWithADotAndIsReadBack()
        {
            // Under a "," culture the keypad hands back "2,5"; the calibrator must still get 2.5.
            var culture = CultureInfo.CurrentCulture;
            var uiCulture = CultureInfo.CurrentUICulture;
            // Both the format and UI cultures are switched, so the keypad runs as it would under
            // German settings.
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
            try
            {
                using var host = OpenMcsXv();
                host.Tap("outputValue");
                Assert.IsType<NumKeyPadActivity>(host.CurrentActivity);
                foreach (var key in new[] { "key2", "keyDot", "key5", "keyEnter" })
                    host.Tap(key);
                Assert.IsType<IsocalActivity>(host.CurrentActivity);
                // The calibrator received the number 2.5, not a text it would reject.
                Assert.Equal(2.5, Devices.McsXv.OutputValue);
                host.Wait(1.5);
                // The calibrator's "." reply, not the typed "2,5".
                Assert.Equal("2.5", host.Text("outputValue"));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                CultureInfo.CurrentUICulture = uiCulture;
            }
        }

        [Theory]
        [InlineData("V", "mA", "General:V")]
        [InlineData("mV", "V", "General:mV")]
        [InlineData("mA", "V", "General:mA")]
        public void TypePickerSendsTheTypeAndTheUnitsFollow(string button, string startSymbol, string sent)
        {
            // startSymbol differs from the button in each case, so the unit views can only match
            // after the change.
            using var host = OpenMcsXv(inputSymbol: startSymbol, outputSymbol: startSymbol);
            host.Tap("inputName");
            Assert.IsType<InputSelector>(host.CurrentActivity);
            host.Tap(button);
            Assert.Equal(sent, Devices.McsXv.InputType);
            host.Tap("outputName");
            host.Tap(button);
            Assert.Equal(sent, Devices.McsXv.OutputType);
            host.Wait(1.5);
            Assert.Equal(button, host.Text("inputUnit"));
            Assert.Equal(button, host.Text("outputUnit"));
        }

        [Fact]
        public void BackAsksApplyLeavesAndTheReaderStops()
        {
            using var host = OpenMcsXv();
            // Held from before leaving so its text can still be read once the screen is gone.
            var input = host.FindView<Android.Widget.TextView>("inputValue");
            host.Wait(0.5);   // the reader's first pass has answered before the screen is left
            host.Back();
            host.PressDialogButton(2);
            Assert.IsType<IsocalActivity>(host.CurrentActivity);
            host.Back();
            host.PressDialogButton(1);
            Assert.IsType<AdvancedLauncherActivity>(host.CurrentActivity);
            // Changed after leaving: if the reader still ran, the held view would show 9, not
            // 1.234.
            Devices.McsXv.InputValue = 9;
            host.Wait(1.5);
            Assert.Equal("1.234", input.Text);
            Assert.Null(host.Crash);
            Assert.False(host.IsClosed);
        }

        // ---- The rules: HttpCommunicator against the stand-in ----

        private static HttpCommunicator Calibrator(string ip = "127.0.0.1")
        {
            return new HttpCommunicator { IP = ip, Port = 5000, Timeout = 2000 };
        }

        [Theory]
        [InlineData(1.234, "General:V", "1.234", "V")]
        [InlineData(-0.5, "General:mA", "-0.5", "mA")]
        [InlineData(12, "General:mV", "12", "mV")]
        public void ReplyIsSplitIntoValueAndSymbol(double value, string type, string text, string symbol)
        {
            // Started for this case and removed by Reset in finally, so no calibrator lingers into
            // the next case.
            var xv = Devices.StartMcsXv(5000, value, "V");
            try
            {
                xv.InputType = xv.OutputType = type;
                xv.OutputValue = value;
                var input = Calibrator().GetInputValue();
                var output = Calibrator().GetOutputValue();
                // Value and Symbol come back as text: 12 stays 12 and -0.5 stays -0.5, with the
                // symbol being the part of the type after the colon.
                Assert.Equal((text, symbol), (input.Value, input.Symbol));
                Assert.Equal((text, symbol), (output.Value, output.Symbol));
            }
            finally
            {
                Devices.Reset();
            }
        }

        [Theory]
        [InlineData("127.0.0.2", "getinput.cgi")]
        [InlineData("127.0.0.1", "nosuchpage.cgi")]
        [InlineData("127.0.0.1", "setoutputvalue.cgi?newOutputValue=abc")]
        public void AFailedRequestAnswersFail(string ip, string page)
        {
            Devices.StartMcsXv(5000, 1.234, "V");
            try
            {
                // A refused connection, an unknown page and a non-numeric value all answer a
                // string starting FAIL:.
                Assert.StartsWith("FAIL:", Calibrator(ip).SendRequest(page));
            }
            finally
            {
                Devices.Reset();
            }
        }

        [Fact]
        public void AFailReplyGivesNoReading()
        {
            var calibrator = Calibrator("127.0.0.2");
            Assert.Null(calibrator.GetInputValue());
            Assert.Null(calibrator.GetOutputValue());
        }
    }
}
