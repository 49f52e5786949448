// Stand-in for Android.Hardware.Usb (UsbManager, UsbDevice, UsbInterface, UsbDeviceConnection): the
// attached devices are the USB devices of AndroidHost.Devices; what the app asks is recorded in
// Devices.UsbRequests. There is no user to grant a permission: a device is open to the app only
// when the devices file marks it "permitted".
using System.Collections.Generic;
using Android.App;
using AndroidHost;

namespace Android.Hardware.Usb
{
    public class UsbManager : Java.Lang.Object
    {
        /// <summary>What Context.GetSystemService(Context.UsbService) returns.</summary>
        public static UsbManager Instance { get; } = new UsbManager();

        /// <summary>The attached devices by device name ("/dev/bus/usb/001/NNN").</summary>
        public IDictionary<string, UsbDevice> DeviceList
        {
            get
            {
                var list = new Dictionary<string, UsbDevice>();
                foreach (var device in Devices.UsbDevices)
                {
                    list[device.DeviceName] = device;
                }
                return list;
            }
        }

        /// <summary>Recorded; no dialog answers it, so nothing is granted.</summary>
        public void RequestPermission(UsbDevice device, PendingIntent pi)
        {
            Devices.RecordUsb("RequestPermission " + device);
        }

        /// <summary>Null while the device has no permission.</summary>
        public UsbDeviceConnection OpenDevice(UsbDevice device)
        {
            Devices.RecordUsb("OpenDevice " + device + (device.Permitted ? "" : " -> null"));
            return device.Permitted ? new UsbDeviceConnection(device) : null;
        }
    }

    public class UsbDevice : Java.Lang.Object
    {
        internal UsbDevice(string deviceName, int vendorId, int productId, bool permitted)
        {
            DeviceName = deviceName;
            VendorId = vendorId;
            ProductId = productId;
            Permitted = permitted;
        }

        public string DeviceName { get; }
        public int VendorId { get; }
        public int ProductId { get; }

        /// <summary>Whether the app may open it (set by the devices file or a test).</summary>
        public bool Permitted { get; set; }

        private readonly UsbInterface _interface = new UsbInterface();

        /// <summary>The device's interface; the devices here have one.</summary>
        public UsbInterface GetInterface(int index)
        {
            return _interface;
        }

        /// <summary>"VVVV:PPPP" in hex, as the records show it.</summary>
        public override string ToString()
        {
            return VendorId.ToString("X4") + ":" + ProductId.ToString("X4");
        }
    }

    public class UsbInterface : Java.Lang.Object
    {
    }

    public class UsbDeviceConnection : Java.Lang.Object
    {
        private readonly UsbDevice _device;

        internal UsbDeviceConnection(UsbDevice device)
        {
            _device = device;
        }

        /// <summary>Recorded; as on Android, a null interface is a null reference.</summary>
        public bool ClaimInterface(UsbInterface intf, bool force)
        {
            Devices.RecordUsb("ClaimInterface " + _device + (intf == null ? " interface=null" : "") + " force=" + force);
            if (intf == null)
            {
                throw new System.NullReferenceException("Attempt to claim a null UsbInterface");
            }
            return true;
        }
    }
}
