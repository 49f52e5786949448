// Stand-in for a calibration instrument on the far end of a Bluetooth serial link: a Modbus RTU
// slave (address 1) holding 16-bit registers. Not part of Android; the Bluetooth stand-in talks to it.
using System.Collections.Generic;

namespace AndroidHost
{
    /// <summary>
    /// A Modbus RTU slave that answers function 03 (read holding registers) from its registers and
    /// function 16 (write multiple registers) by storing the values and echoing the standard reply.
    /// Registers never set read 0. Frames with another address or a wrong CRC get no reply.
    /// </summary>
    public class ModbusInstrument
    {
        public const byte Address = 1;

        private readonly Dictionary<int, ushort> _registers = new Dictionary<int, ushort>();
        private readonly List<int> _writes = new List<int>();
        private readonly object _lock = new object();

        public ModbusInstrument(string name)
        {
            Name = name;
        }

        /// <summary>The Bluetooth name the phone sees.</summary>
        public string Name { get; }

        /// <summary>Bluetooth sockets connected to this instrument and not closed yet.</summary>
        public int OpenSockets { get; internal set; }

        /// <summary>While set, writes get exception reply 04 (slave device failure) and change nothing.</summary>
        public bool RefusesWrites { get; set; }

        /// <summary>The first register of every write (function 16) it has taken, oldest first.</summary>
        public IReadOnlyList<int> Writes
        {
            get
            {
                lock (_lock)
                {
                    return _writes.ToArray();
                }
            }
        }

        /// <summary>The register at the given Modbus address (as sent in the frame), 0..65535.</summary>
        public int GetRegister(int address)
        {
            lock (_lock)
            {
                return _registers.TryGetValue(address, out var value) ? value : 0;
            }
        }

        /// <summary>Stores the low 16 bits of value (so -1 is kept as 0xFFFF).</summary>
        public void SetRegister(int address, int value)
        {
            lock (_lock)
            {
                _registers[address] = (ushort)value;
            }
        }

        /// <summary>
        /// Answers one request frame (address, function, data, CRC low byte, CRC high byte);
        /// returns the reply frame, or null when a slave stays silent.
        /// </summary>
        public byte[] Answer(byte[] request)
        {
            if (request.Length < 4 || request[0] != Address)
            {
                return null;
            }
            ushort crc = Crc(request, request.Length - 2);
            if (request[request.Length - 2] != (byte)crc || request[request.Length - 1] != (byte)(crc >> 8))
            {
                return null;
            }
            byte function = request[1];
            if (function == 0x03 && request.Length == 8)
            {
                int start = (request[2] << 8) | request[3];
                int count = (request[4] << 8) | request[5];
                var reply = new byte[5 + 2 * count];
                reply[0] = Address;
                reply[1] = 0x03;
                reply[2] = (byte)(2 * count);
                for (int i = 0; i < count; i++)
                {
                    int value = GetRegister(start + i);
                    reply[3 + 2 * i] = (byte)(value >> 8);
                    reply[4 + 2 * i] = (byte)value;
                }
                return WithCrc(reply);
            }
            if (function == 0x10 && RefusesWrites)
            {
                return WithCrc(new byte[] { Address, 0x90, 0x04, 0, 0 });
            }
            if (function == 0x10 && request.Length >= 9 && request.Length == 9 + request[6])
            {
                int start = (request[2] << 8) | request[3];
                int count = (request[4] << 8) | request[5];
                lock (_lock)
                {
                    _writes.Add(start);
                    for (int i = 0; i < count; i++)
                    {
                        SetRegister(start + i, (request[7 + 2 * i] << 8) | request[8 + 2 * i]);
                    }
                }
                var reply = new byte[8];
                System.Array.Copy(request, reply, 6);
                return WithCrc(reply);
            }
            // Exception reply 01: illegal function.
            return WithCrc(new byte[] { Address, (byte)(function | 0x80), 0x01, 0, 0 });
        }

        /// <summary>CRC-16/Modbus (init 0xFFFF, polynomial 0xA001) over the first count bytes.</summary>
        public static ushort Crc(byte[] data, int count)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < count; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }
            return crc;
        }

        private static byte[] WithCrc(byte[] frame)
        {
            ushort crc = Crc(frame, frame.Length - 2);
            frame[frame.Length - 2] = (byte)crc;
            frame[frame.Length - 1] = (byte)(crc >> 8);
            return frame;
        }
    }
}
