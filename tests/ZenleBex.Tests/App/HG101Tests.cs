using System.Net.Http;
using AndroidHost;
using Xunit;

namespace ZenleBex.Tests.App
{
    /// <summary>The HG101 screen and its web API, asked over real HTTP on the screen's port.</summary>
    [Collection("app")]
    public class HG101Tests
    {
        /// <summary>
        /// Shared by every test here; the 3 s timeout bounds a request when nothing answers.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = System.TimeSpan.FromSeconds(3) };

        static HG101Tests()
        {
            // Keep-alive is off, so no pooled connection carries over and a request after the
            // server stops fails at connect.
            Client.DefaultRequestHeaders.ConnectionClose = true;
        }

        /// <summary>The answer's body; a found route answers JSON.</summary>
        private static string Get(string route)
        {
            using var response = Client.GetAsync("http://127.0.0.1:" + HG101Activity.PORT + "/hg101/" + route).GetAwaiter().GetResult();
            // Throws on a non-success status, which is why the unknown route is checked with
            // GetAsync directly.
            response.EnsureSuccessStatusCode();
            Assert.Equal("application/json", response.Content.Headers.ContentType.MediaType);
            return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
        }

        private static Host OpenHG101()
        {
            var host = AppHost.Start();
            host.Tap("hgBtn");
            Assert.IsType<HG101Activity>(host.CurrentActivity);
            return host;
        }

        [Fact]
        public void OpeningTheScreenStartsTheApi()
        {
            using var host = OpenHG101();
            Assert.Equal("\"Hallo\"", Get("alive"));
            Assert.Equal(System.Net.HttpStatusCode.NotFound, Client.GetAsync("http://127.0.0.1:" + HG101Activity.PORT + "/hg101/unknown").GetAwaiter().GetResult().StatusCode);
            // The screen shows the wildcard prefix the server listens on, not the loopback address
            // used to reach it.
            Assert.Equal("http://*:" + HG101Activity.PORT + "/hg101", host.Text("hgPortTxt"));
        }

        [Theory]
        [InlineData("45.25", "23")]
        [InlineData("80", "18.5")]
        public void TypedRhAndTemperatureAreWhatTheApiAnswers(string rh, string temp)
        {
            using var host = OpenHG101();
            host.Keypad("hgRhTxt", rh);
            host.Keypad("hgTempTxt", temp);
            Assert.IsType<HG101Activity>(host.CurrentActivity);
            Assert.Equal("\"" + rh + "\"", Get("rh"));
            Assert.Equal("\"" + temp + "\"", Get("temp"));
        }

        [Fact]
        public void ChangeRhIsRequestedAndShownAndANonNumberChangesNothing()
        {
            using var host = OpenHG101();
            Assert.Equal("\"REQ\"", Get("changerh/45.5"));
            // A non-number is answered FALSE, and after the wait the requested RH shown is still
            // the earlier 45.5.
            Assert.Equal("\"FALSE\"", Get("changerh/abc"));
            host.Wait(1.2);
            Assert.Equal("45.5", host.Text("hgReqRhTxt"));
        }

        [Fact]
        public void LeavingStopsTheServerAndOpeningAgainStartsIt()
        {
            using var host = OpenHG101();
            Assert.Equal("\"Hallo\"", Get("alive"));
            host.Back();
            Assert.IsType<MainScreen>(host.CurrentActivity);
            // After Back the port no longer answers; tapping hgBtn again must bring the API back.
            Assert.ThrowsAny<HttpRequestException>(() => Get("alive"));
            host.Tap("hgBtn");
            Assert.Equal("\"Hallo\"", Get("alive"));
        }
    }
}
