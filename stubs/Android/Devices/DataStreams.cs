// Stand-in for Java.IO.DataInputStream and Java.IO.DataOutputStream as Xamarin binds them: wrappers
// around a System.IO.Stream (here a Bluetooth socket's streams).
using System;
using System.IO;

namespace Java.IO
{
    public class DataInputStream : Java.Lang.Object
    {
        private readonly Stream _in;

        public DataInputStream(Stream @in)
        {
            _in = @in;
        }

        /// <summary>Bytes that can be read without waiting.</summary>
        public int Available()
        {
            if (_in is Android.Bluetooth.SocketInputStream socket)
            {
                return socket.Available;
            }
            return _in.CanSeek ? (int)(_in.Length - _in.Position) : 0;
        }

        /// <summary>Skips up to n bytes; returns how many were skipped.</summary>
        public int SkipBytes(int n)
        {
            var buffer = new byte[Math.Max(n, 0)];
            int skipped = 0;
            while (skipped < n)
            {
                int read = _in.Read(buffer, skipped, n - skipped);
                if (read <= 0)
                {
                    break;
                }
                skipped += read;
            }
            return skipped;
        }

        /// <summary>Reads what is there (waiting for at least one byte), up to b.Length; -1 at the end.</summary>
        public int Read(byte[] b)
        {
            if (b.Length == 0)
            {
                return 0;
            }
            int read = _in.Read(b, 0, b.Length);
            return read == 0 ? -1 : read;
        }

        public void Close()
        {
            _in.Close();
        }
    }

    public class DataOutputStream : Java.Lang.Object
    {
        private readonly Stream _out;

        public DataOutputStream(Stream @out)
        {
            _out = @out;
        }

        public void Write(byte[] buffer)
        {
            _out.Write(buffer, 0, buffer.Length);
        }

        public void Flush()
        {
            _out.Flush();
        }

        public void Close()
        {
            _out.Close();
        }
    }
}
