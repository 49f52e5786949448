/*
 * Checks the app's start and navigation: the main screen's date and time texts and the USB probe
 * requests made for a simulated USB device. It also checks that each listed main-menu and launcher
 * button opens its screen without leaving a dialog open, and how the quit dialog behaves. USB
 * behaviour is read from Devices.UsbRequests, the log of calls the simulated devices received,
 * after a short wait for the app's background work.
 */
using System;
using System.Linq;
using AndroidHost;
using Xunit;

namespace ZenleBex.Tests.App
{
    [Collection("app")]
    public class StartAndMenuTests
    {
        [Fact]
        public void StartsOnMainScreenWithClockAndProbesTheUsbDevice()
        {
            using var host = AppHost.Start(new { usb = new[] { new { vendorId = 0x04D8, productId = 0xF4ED } } });
            Assert.IsType<MainScreen>(host.CurrentActivity);
            // The date text is the day name, a space and the day of the month, for example "Monday
            // 7".
            Assert.Equal(DateTime.Now.ToString("dddd") + " " + DateTime.Now.Day, host.Text("dateTxt"));
            Assert.Equal(DateTime.Now.ToShortTimeString(), host.Text("hourTxt"));
            // The probe runs after start, so the log is read after half a second.
            host.Wait(0.5);
            Assert.Contains(Devices.UsbRequests, r => r.StartsWith("RequestPermission 04D8:F4ED"));
            Assert.Contains(Devices.UsbRequests, r => r.StartsWith("OpenDevice 04D8:F4ED"));
        }

        [Fact]
        public void PermittedProbeIsClaimedWithItsInterfaceAndThePollingEnds()
        {
            // With permitted set, the request list must be exactly these three in order; 1.5 s
            // later nothing more has been added, showing that the polling stopped.
            using var host = AppHost.Start(new { usb = new[] { new { vendorId = 0x04D8, productId = 0xF4ED, permitted = true } } });
            host.Wait(1.5);
            Assert.Equal(new[] { "RequestPermission 04D8:F4ED", "OpenDevice 04D8:F4ED", "ClaimInterface 04D8:F4ED force=True" }, Devices.UsbRequests);
            Assert.IsType<MainScreen>(host.CurrentActivity);
        }

        [Fact]
        public void BackOnTheMainScreenTheUsbSearchRunsAgain()
        {
            using var host = AppHost.Start();
            host.Tap("settingsBtn");
            host.Back();
            // The USB device is added only after returning to the main screen, so a permission
            // request can only come from a search started again there.
            Devices.AddUsbDevice(0x04D8, 0xF4ED);
            host.Wait(1.5);
            Assert.Contains(Devices.UsbRequests, r => r.StartsWith("RequestPermission 04D8:F4ED"));
        }

        [Theory]
        [InlineData("calibratorBtn", typeof(AdvancedLauncherActivity))]
        [InlineData("infraRedBtn", typeof(UtilityLauncherActivity))]
        [InlineData("hgBtn", typeof(HG101Activity))]
        [InlineData("settingsBtn", typeof(SettingsActivity))]
        [InlineData("aboutBtn", typeof(AboutActivity))]
        [InlineData("unitConvBtn", typeof(UnitConverterActivity))]
        public void MainMenuButtonOpensItsScreenAndBackReturns(string button, Type screen)
        {
            using var host = AppHost.Start();
            host.Tap(button);
            Assert.IsType(screen, host.CurrentActivity);
            // OpenDialog is checked both after opening and after Back, so no dialog may stay open
            // across either step.
            Assert.Null(host.OpenDialog);
            host.Back();
            Assert.IsType<MainScreen>(host.CurrentActivity);
            Assert.Null(host.OpenDialog);
        }

        [Theory]
        [InlineData("mpya", "MCSXIIActivity")]
        [InlineData("mcsxv", "IsocalActivity")]
        [InlineData("ta", "PC507Activity")]
        [InlineData("pcon", "DryBlockActivity")]
        [InlineData("t1200", "T1200Activity")]
        [InlineData("nir", "NIRActivity")]
        [InlineData("superV", "SuperVActivity")]
        public void LauncherButtonOpensItsScreenAndTheLoadingDialogIsGone(string button, string screen)
        {
            // AllInstruments pairs every simulated instrument so each screen can connect; the
            // screen is matched by its activity type name.
            using var host = AppHost.Start(AppHost.AllInstruments);
            host.Tap("calibratorBtn");
            host.Tap(button);
            Assert.Equal(screen, host.CurrentActivity.GetType().Name);
            Assert.Null(host.OpenDialog);
        }

        [Fact]
        public void UtilityLauncherOpensTheInfraredCalculator()
        {
            using var host = AppHost.Start();
            host.Tap("infraRedBtn");
            host.Tap("infraRedCalcBtn");
            Assert.IsType<InfraRed>(host.CurrentActivity);
            Assert.Null(host.OpenDialog);
            host.Back();
            // utilityBackBtn is the launcher's own back button, separate from the system Back used
            // just before.
            host.Tap("utilityBackBtn");
            Assert.IsType<MainScreen>(host.CurrentActivity);
        }

        [Fact]
        public void QuitDialogNoKeepsTheAppAndYesClosesIt()
        {
            using var host = AppHost.Start();
            host.Tap("offBtn");
            // Button 2 declines and keeps the app running; button 1 confirms and closes it.
            host.PressDialogButton(2);
            Assert.False(host.IsClosed);
            Assert.IsType<MainScreen>(host.CurrentActivity);
            host.Tap("offBtn");
            host.PressDialogButton(1);
            Assert.True(host.IsClosed);
        }

        [Theory]
        [InlineData("ChartActivity")]
        [InlineData("ChartConfigActivity")]
        [InlineData("OutputSelectorActivity")]
        public void StartOpensAScreenThatNoButtonOpens(string screen)
        {
            using var host = AppHost.Start();
            // These screens are started by name because no menu button leads to them.
            host.StartActivity(screen);
            Assert.Equal(screen, host.CurrentActivity.GetType().Name);
        }
    }
}
