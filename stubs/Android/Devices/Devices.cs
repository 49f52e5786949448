// Stand-in for the phone's surroundings: the paired Bluetooth instruments, the attached USB devices
// and the MCS-XV on the network, read from the host's devices file. Not part of Android.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Android.Hardware.Usb;

namespace AndroidHost
{
    /// <summary>
    /// The devices around the phone. The devices file is JSON, every part optional:
    /// <code>
    /// {
    ///   "bluetooth": [ { "name": "MCS-XII", "registers": { "60050": 0, "60051": 0, "60052": 48, "60053": 57, "60054": 3 } } ],
    ///   "usb": [ { "vendorId": 1240, "productId": 62701, "permitted": false } ],
    ///   "mcsxv": { "port": 5000, "input": 1.234, "inputSymbol": "V", "outputSymbol": "V" }
    /// }
    /// </code>
    /// "bluetooth": the paired devices, each a Modbus RTU slave (address 1) with its starting
    /// registers (Modbus address as sent in the frame: 16-bit value; registers not listed are 0).
    /// "usb": attached devices; "permitted" (default false) says whether OpenDevice gets a connection.
    /// "mcsxv": starts the MCS-XV HTTP stand-in on 127.0.0.1:port with that input reading and
    /// symbol; its output starts at 0 with "outputSymbol" (default "V").
    /// </summary>
    public static class Devices
    {
        private static readonly List<ModbusInstrument> _instruments = new List<ModbusInstrument>();
        private static readonly List<UsbDevice> _usbDevices = new List<UsbDevice>();
        private static readonly List<string> _usbRequests = new List<string>();
        private static readonly object _lock = new object();

        /// <summary>The paired Bluetooth instruments, in the order they were added.</summary>
        public static IReadOnlyList<ModbusInstrument> Instruments
        {
            get
            {
                lock (_lock)
                {
                    return _instruments.ToArray();
                }
            }
        }

        /// <summary>The attached USB devices.</summary>
        public static IReadOnlyList<UsbDevice> UsbDevices
        {
            get
            {
                lock (_lock)
                {
                    return _usbDevices.ToArray();
                }
            }
        }

        /// <summary>
        /// What the app asked of USB, in order: "RequestPermission 04D8:F4ED",
        /// "OpenDevice 04D8:F4ED -> null" (or without " -> null" when opened),
        /// "ClaimInterface 04D8:F4ED [interface=null ]force=True".
        /// </summary>
        public static IReadOnlyList<string> UsbRequests
        {
            get
            {
                lock (_lock)
                {
                    return _usbRequests.ToArray();
                }
            }
        }

        /// <summary>The running MCS-XV stand-in, or null.</summary>
        public static McsXvServer McsXv { get; private set; }

        /// <summary>Forgets every device (stopping the MCS-XV stand-in), then reads the devices file.</summary>
        public static void Load(string path)
        {
            Reset();
            using (var document = JsonDocument.Parse(File.ReadAllText(path)))
            {
                var root = document.RootElement;
                if (root.TryGetProperty("bluetooth", out var bluetooth))
                {
                    foreach (var item in bluetooth.EnumerateArray())
                    {
                        var registers = new Dictionary<int, int>();
                        if (item.TryGetProperty("registers", out var regs))
                        {
                            foreach (var reg in regs.EnumerateObject())
                            {
                                registers[int.Parse(reg.Name)] = reg.Value.GetInt32();
                            }
                        }
                        AddInstrument(item.GetProperty("name").GetString(), registers);
                    }
                }
                if (root.TryGetProperty("usb", out var usb))
                {
                    foreach (var item in usb.EnumerateArray())
                    {
                        bool permitted = item.TryGetProperty("permitted", out var p) && p.GetBoolean();
                        AddUsbDevice(item.GetProperty("vendorId").GetInt32(), item.GetProperty("productId").GetInt32(), permitted);
                    }
                }
                if (root.TryGetProperty("mcsxv", out var xv))
                {
                    string outputSymbol = xv.TryGetProperty("outputSymbol", out var os) ? os.GetString() : "V";
                    StartMcsXv(xv.GetProperty("port").GetInt32(), xv.GetProperty("input").GetDouble(),
                        xv.GetProperty("inputSymbol").GetString(), outputSymbol);
                }
            }
        }

        /// <summary>No instruments, no USB devices, no USB records; stops the MCS-XV stand-in.</summary>
        public static void Reset()
        {
            StopMcsXv();
            lock (_lock)
            {
                _instruments.Clear();
                _usbDevices.Clear();
                _usbRequests.Clear();
            }
        }

        /// <summary>Pairs a new instrument with the given starting registers (address to value).</summary>
        public static ModbusInstrument AddInstrument(string name, IDictionary<int, int> registers = null)
        {
            var instrument = new ModbusInstrument(name);
            if (registers != null)
            {
                foreach (var pair in registers)
                {
                    instrument.SetRegister(pair.Key, pair.Value);
                }
            }
            lock (_lock)
            {
                _instruments.Add(instrument);
            }
            return instrument;
        }

        /// <summary>The paired instrument with exactly this name, or null.</summary>
        public static ModbusInstrument GetInstrument(string name)
        {
            lock (_lock)
            {
                return _instruments.Find(i => i.Name == name);
            }
        }

        /// <summary>Attaches a USB device.</summary>
        public static UsbDevice AddUsbDevice(int vendorId, int productId, bool permitted = false)
        {
            lock (_lock)
            {
                var device = new UsbDevice("/dev/bus/usb/001/" + (_usbDevices.Count + 2).ToString("D3"), vendorId, productId, permitted);
                _usbDevices.Add(device);
                return device;
            }
        }

        internal static void RecordUsb(string request)
        {
            lock (_lock)
            {
                _usbRequests.Add(request);
            }
        }

        /// <summary>Starts the MCS-XV stand-in on 127.0.0.1:port (stopping a running one first).</summary>
        public static McsXvServer StartMcsXv(int port, double input, string inputSymbol, string outputSymbol = "V")
        {
            StopMcsXv();
            var server = new McsXvServer(port, input, inputSymbol, outputSymbol);
            server.Start();
            McsXv = server;
            return server;
        }

        public static void StopMcsXv()
        {
            if (McsXv != null)
            {
                McsXv.Dispose();
                McsXv = null;
            }
        }
    }
}
