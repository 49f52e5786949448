// Stand-in for Android.Bluetooth (BluetoothAdapter, BluetoothDevice, BluetoothSocket): the paired
// devices are the instruments of AndroidHost.Devices, and an RFCOMM socket carries bytes to and
// from one of them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using AndroidHost;
using Java.Util;

namespace Android.Bluetooth
{
    /// <summary>The phone's Bluetooth adapter; its bonded devices are the host's instruments.</summary>
    public class BluetoothAdapter : Java.Lang.Object
    {
        private static readonly BluetoothAdapter _default = new BluetoothAdapter();

        public static BluetoothAdapter DefaultAdapter
        {
            // Always an adapter here. Android's DefaultAdapter is null on a device without
            // Bluetooth.
            get { return _default; }
        }

        public ICollection<BluetoothDevice> BondedDevices
        {
            get
            {
                var list = new List<BluetoothDevice>();
                foreach (var instrument in Devices.Instruments)
                {
                    list.Add(new BluetoothDevice(instrument));
                }
                return list;
            }
        }
    }

    /// <summary>A paired device.</summary>
    public class BluetoothDevice : Java.Lang.Object
    {
        private readonly ModbusInstrument _instrument;

        internal BluetoothDevice(ModbusInstrument instrument)
        {
            _instrument = instrument;
        }

        public string Name
        {
            get { return _instrument.Name; }
        }

        public BluetoothSocket CreateRfcommSocketToServiceRecord(UUID uuid)
        {
            // The uuid is ignored here, as is the choice of a secure or insecure link. Android
            // uses the uuid to look up the service's channel when connecting.
            return new BluetoothSocket(_instrument);
        }

        public BluetoothSocket CreateInsecureRfcommSocketToServiceRecord(UUID uuid)
        {
            return new BluetoothSocket(_instrument);
        }
    }

    /// <summary>
    /// An RFCOMM link: each write to OutputStream is one frame to the instrument, whose whole reply
    /// is then waiting in InputStream.
    /// </summary>
    public class BluetoothSocket : Java.Lang.Object
    {
        private readonly SocketInputStream _input = new SocketInputStream();
        private readonly SocketOutputStream _output;
        private readonly ModbusInstrument _instrument;

        internal BluetoothSocket(ModbusInstrument instrument)
        {
            _instrument = instrument;
            _output = new SocketOutputStream(instrument, _input);
        }

        public bool IsConnected { get; private set; }

        public Stream InputStream
        {
            get { return _input; }
        }

        public Stream OutputStream
        {
            get { return _output; }
        }

        public void Connect()
        {
            // Connect neither blocks nor fails here, even after Close. Android's blocks, and
            // throws IOException when the link can't be made or the socket is closed.
            if (!IsConnected)
            {
                _instrument.OpenSockets++;
            }
            IsConnected = true;
        }

        public void Close()
        {
            if (IsConnected)
            {
                _instrument.OpenSockets--;
            }
            IsConnected = false;
            _input.Close();
            _output.Close();
        }
    }

    /// <summary>Bytes received from the instrument; Read waits until some are there.</summary>
    internal class SocketInputStream : Stream
    {
        private readonly Queue<byte> _bytes = new Queue<byte>();
        private bool _closed;

        public int Available
        {
            get
            {
                lock (_bytes)
                {
                    return _bytes.Count;
                }
            }
        }

        public void Receive(byte[] data)
        {
            lock (_bytes)
            {
                foreach (var b in data)
                {
                    _bytes.Enqueue(b);
                }
                Monitor.PulseAll(_bytes);
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            lock (_bytes)
            {
                while (_bytes.Count == 0 && !_closed && count > 0)
                {
                    Monitor.Wait(_bytes);
                }
                if (_closed)
                {
                    throw new IOException("bt socket closed");
                }
                int n = Math.Min(count, _bytes.Count);
                for (int i = 0; i < n; i++)
                {
                    buffer[offset + i] = _bytes.Dequeue();
                }
                return n;
            }
        }

        protected override void Dispose(bool disposing)
        {
            lock (_bytes)
            {
                _closed = true;
                Monitor.PulseAll(_bytes);
            }
            base.Dispose(disposing);
        }

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
    }

    /// <summary>Bytes sent to the instrument; each Write is one frame, answered at once.</summary>
    internal class SocketOutputStream : Stream
    {
        private readonly ModbusInstrument _instrument;
        private readonly SocketInputStream _input;
        private bool _closed;

        public SocketOutputStream(ModbusInstrument instrument, SocketInputStream input)
        {
            _instrument = instrument;
            _input = input;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (_closed)
            {
                throw new IOException("bt socket closed");
            }
            var frame = new byte[count];
            Array.Copy(buffer, offset, frame, 0, count);
            // A real RFCOMM link is one byte stream with no frame boundaries, and the reply
            // arrives later, possibly in pieces. Here each Write goes whole to Answer, and its
            // reply is queued before Write returns.
            var reply = _instrument.Answer(frame);
            if (reply != null)
            {
                _input.Receive(reply);
            }
        }

        protected override void Dispose(bool disposing)
        {
            _closed = true;
            base.Dispose(disposing);
        }

        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
    }
}
