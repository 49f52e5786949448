using System.Collections.Generic;
using System.IO;
using AndroidHost;
using Newtonsoft.Json;
using Xunit;

namespace ZenleBex.Tests.App
{
    /// <summary>App tests share the phone's static state (folders, devices, port 5000): one at a time.</summary>
    [CollectionDefinition("app", DisableParallelization = true)]
    public class AppCollection
    {
    }

    /// <summary>An instrument's reply (hex bytes) that is not waiting yet when the request goes out, as on the socket, then is read.</summary>
    internal sealed class Reply : MemoryStream
    {
        public Reply(string hex) : base(System.Convert.FromHexString(hex.Replace(" ", "")))
        {
        }

        public override bool CanSeek => false;
    }

    /// <summary>Starts the app on the host as the console does, in this process's own folders.</summary>
    public static class AppHost
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "ZenleBexTests-" + System.Environment.ProcessId);

        static AppHost()
        {
            // Configuration keeps its file path from the first use, so the folders are set once.
            Xamarin.Essentials.FileSystem.AppDataDirectory = Directory.CreateDirectory(Path.Combine(Root, "files")).FullName;
            Android.OS.Environment.ExternalStorageDirectory = new Java.IO.File(Directory.CreateDirectory(Path.Combine(Root, "sdcard")).FullName);
        }

        /// <summary>The three Bluetooth instruments and the MCS-XV of the checked-in devices file.</summary>
        public static readonly string AllInstruments = File.ReadAllText(Path.Combine(FindRoot(), "stubs", "devices.json"));

        private static string FindRoot()
        {
            var dir = new DirectoryInfo(System.AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "ZenleBex.sln")))
                dir = dir.Parent;
            return dir.FullName;
        }

        public static string SdCard => Path.Combine(Root, "sdcard");

        /// <summary>Writes config.json as Settings saves it (null removes it), loads the devices and starts the app.</summary>
        public static Host Start(object devices = null, string ip = "127.0.0.1", string mcsXII = "MCS-XII", string pc507 = "PC507", string dryBlock = "DRYBLOCK", bool configured = true)
        {
            string config = Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "config.json");
            if (configured)
                File.WriteAllText(config, JsonConvert.SerializeObject(new Dictionary<string, string> { ["McsXvIP"] = ip, ["McsXvPort"] = "5000", ["McsXIIBluetoothName"] = mcsXII, ["PC507BluetoothName"] = pc507, ["DryBlockBluetoothName"] = dryBlock }));
            else
                File.Delete(config);
            string devicesFile = null;
            Devices.Reset();
            if (devices != null)
            {
                devicesFile = Path.Combine(Root, "devices.json");
                File.WriteAllText(devicesFile, devices as string ?? JsonConvert.SerializeObject(devices));
            }
            var host = new Host(typeof(MainScreen).Assembly);
            host.Start(devicesFile);
            return host;
        }

        /// <summary>Taps the field that opens the keypad, keys the value (digits and ".") and presses ENTER.</summary>
        public static void Keypad(this Host host, string field, string value)
        {
            host.Tap(field);
            foreach (char c in value)
                host.Tap(c == '.' ? "keyDot" : "key" + c);
            host.Tap("keyEnter");
        }

        public static string Text(this Host host, string id) => host.FindView<Android.Widget.TextView>(id).Text;

        /// <summary>
        /// Saves, then saves and mails, a CSV while a file stands where the CSV folder goes, so the write fails
        /// as it does before storage access is granted: each is told "File not saved.".
        /// </summary>
        public static void CsvWithoutStorage(this Host host, string csv, string field, string mail)
        {
            string logger = Path.Combine(SdCard, "andromeda", "logger");
            if (Directory.Exists(logger))
                Directory.Delete(logger, true);
            File.WriteAllText(logger, "");
            try
            {
                host.Tap(csv);
                host.Type(field, "refused");
                host.PressDialogButton(1);
                Assert.Equal("File not saved.", host.Toasts[^1]);
                host.Tap(csv);
                host.Type(field, "refused");
                host.Tap(mail);
                Assert.Equal("File not saved.", host.Toasts[^1]);
            }
            finally
            {
                File.Delete(logger);
            }
        }
    }
}
