/*
 * Talks Modbus RTU to one device over a pair of Java data streams, building request frames with a
 * CRC-16 and checking the CRC of each reply. Configuration setters and WriteSetPoint send function
 * 0x10 (write multiple registers) through WriteMultipleRegisters, retrying up to MAX_RETRIES times
 * and throwing once every attempt fails. ReadRegisters, ReadOutputValue and ReadInputValue send
 * function 0x03 (read holding registers) and decode the reply. The high-level methods hold _locker
 * for a whole request and reply, so two callers cannot interleave frames on the shared streams.
 * Failures are reported through ModbusStatus, LastError, sentinel return values or exceptions,
 * depending on the method.
 */
using System;
using Java.IO;
using Java.Util;
using Java.Net;
using System.Threading;

namespace ZenleBex
{
    public class ModbusPR
    {
        #region enums
        /// <summary>
        /// Result codes whose int value is stored in _modbusStatus; the methods below set only
        /// WRITE_ERROR, READ_ERROR, READ_SUCCESS and CRC_ERROR.
        /// </summary>
        public enum ModbusState
        {
            PORT_OPEN_SUCCESS,
            PORT_OPEN_ERROR,
            PORT_ALREADY_OPEN,
            WRITE_ERROR,
            WRITE_SUCCESS,
            READ_ERROR,
            READ_SUCCESS,
            CRC_ERROR,
            PORT_NOT_OPEN
        }
        #endregion

        #region Fields

        //Registers
        private const int TWO_KB_RAM_OFFSET_REGISTERS = 0;
        private const int INPUT_REGISTER = 60100;
        private const int FIRST_READ_REGISTER = 60100;

        // Configuration registers
        private const int INPUT_SELECT_REGISTER = 60060;
        private const int OUTPUT_SELECT_REGISTER = 60061;
        private const int INPUT_THERMOCOUPLE_SELECT_REGISTER = 60062;
        private const int INPUT_THERMOCOUPLE_MODE_REGISTER = 60063;
        /// <summary>
        /// The input CJC temperature is written as two registers, 60064 and 60065, so the next
        /// setting starts at 60066.
        /// </summary>
        private const int INPUT_THERMOCOUPLE_CJC_TEMP_REGISTER = 60064;
        private const int INPUT_RTD_TYPE_REGISTER = 60066;
        private const int INPUT_RTD_WIRES_REGISTER = 60067;
        private const int OUTPUT_THERMOCOUPLE_SELECT_REGISTER = 60068;
        private const int OUTPUT_THERMOCOUPLE_MODE_REGISTER = 60069;
        /// <summary>
        /// The output CJC temperature also takes two registers, 60070 and 60071, which is why the
        /// RTD type follows at 60072.
        /// </summary>
        private const int OUTPUT_THERMOCOUPLE_CJC_TEMP_REGISTER = 60070;
        private const int OUTPUT_RTD_TYPE_REGISTER = 60072;

        /// <summary>
        /// Total attempts per write, not retries after the first. Each attempt waits 150 ms, so a
        /// write that fails every time blocks for at least 3 seconds before throwing.
        /// </summary>
        private const int MAX_RETRIES = 20;
        private int _modbusStatus;
        /// <summary>
        /// Serialises whole transactions in the Change methods, WriteSetPoint and the two
        /// Read*Value methods. WriteMultipleRegisters and ReadRegisters take no lock themselves.
        /// </summary>
        private readonly Object _locker = new Object();
        /// <summary>
        /// Five-register payload for the setpoint, filled by SetArrayToWrite. It holds four bytes
        /// of a 32-bit value, one byte per register, high byte first, and a fifth register set to
        /// 1.
        /// </summary>
        private short[] _int32AsByteArrayToWrite = new short[5];
        private const string VERSION = "Advanced 2.2";
        /// <summary>
        /// Assigned by ReadOutputValue and ReadInputValue. Every method here uses its own stream
        /// parameters, which hide this field.
        /// </summary>
        private DataOutputStream sp;
        private DataInputStream rd;

        /// <summary>
        /// Start of a five-register block, 60055 to 60059, written by WriteSetPoint and read back
        /// by ReadOutputValue.
        /// </summary>
        private const int SETPOINT_REGISTER = 60055;

        private const int FREQUENCY_VOLTAGE_REGISTER = 60078;
        private const int BATTERY_REGISTER_ON_BLOCK = 22;
        private const int ERROR_REGISTER_ON_BLOCK = 25;
        private const int MAX_BATT_READ_RETRIES = 10;
        private const int REGISTERS_TO_READ = 30;
        private const int DEFAULT_DECIMAL_FACTOR = 10000;
        /// <summary>
        /// Keeps the last state set by a read or write. A successful write does not update it, so
        /// it can still show an earlier error.
        /// </summary>
        public int ModbusStatus
        {
            get { return _modbusStatus; }
        }
        /// <summary>
        /// Holds the message of the last exception caught during a transfer. It is never cleared on
        /// success.
        /// </summary>
        public string LastError { get; set; }
        private const string READ_ERROR = "0x001 - READ ERROR OR INTERNAL COMM ERROR.\nRETRIES NUMBER: {0}";
        #endregion
        private const int TEMPERATURE_UNIT_TABLE_REGISTER = 60039;

        /// <summary>
        /// Constructor
        /// </summary>
        public ModbusPR()
        {
        }

        #region Private Methods

        /// <summary>
        /// CRC sum check to detect errors in data
        /// </summary>
        /// <param name="message">Modbus message</param>
        /// <param name="CRC">CRC calculated result</param>
        private void GetCRC(byte[] message, ref byte[] CRC)
        {
            // Modbus CRC-16: start at 0xFFFF, XOR in each byte, then shift right eight times,
            // XORing 0xA001 whenever the bit shifted out was 1.
            ushort CRCFull = 0xFFFF;
            byte CRCHigh = 0xFF, CRCLow = 0xFF;
            char CRCLSB;
            // Leaves out the final two bytes because they are the slot where the CRC goes, or
            // where a reply carries its own CRC.
            for (int i = 0; i < (message.Length) - 2; i++)
            {
                CRCFull = (ushort)(CRCFull ^ message[i]);

                for (int j = 0; j < 8; j++)
                {
                    CRCLSB = (char)(CRCFull & 0x0001);
                    CRCFull = (ushort)((CRCFull >> 1) & 0x7FFF);

                    if (CRCLSB == 1)
                        CRCFull = (ushort)(CRCFull ^ 0xA001);
                }
            }
            // Modbus sends the CRC low byte first, so CRC[0] is the low byte and CRC[1] the high
            // byte.
            CRC[1] = CRCHigh = (byte)((CRCFull >> 8) & 0xFF);
            CRC[0] = CRCLow = (byte)(CRCFull & 0xFF);
        }
        /// <summary>
        /// Modbus message builder, similar to STX commands but standarized
        /// </summary>
        /// <param name="address">Address of the slave, in this protocol is 1 by default</param>
        /// <param name="type">Type of the message, could be read (0x03), or write (0x10)</param>
        /// <param name="start">Start register</param>
        /// <param name="registers">Numbre of registers to handle</param>
        /// <param name="message"></param>
        private void BuildMessage(byte address, byte type, ushort start, ushort registers, ref byte[] message)
        {
            byte[] CRC = new byte[2];

            // Bytes 0 to 5 are address, function, start register and register count, each 16-bit
            // field high byte first.
            message[0] = address;
            message[1] = type;
            message[2] = (byte)(start >> 8);
            message[3] = (byte)start;
            message[4] = (byte)(registers >> 8);
            message[5] = (byte)registers;

            // The CRC covers the whole frame except its last two bytes. WriteMultipleRegisters
            // therefore fills its byte count and data before calling this.
            GetCRC(message, ref CRC);
            message[message.Length - 2] = CRC[0];
            message[message.Length - 1] = CRC[1];
        }
        /// <summary>
        /// A reply is accepted when the CRC computed over all but its last two bytes matches those
        /// two bytes, and it is no exception reply.
        /// </summary>
        private bool CheckResponse(byte[] response)
        {
            byte[] CRC = new byte[2];

            // An exception reply (function code with its top bit set) is 5 bytes; padded with the
            // buffer's zeros its CRC still matches, so it is refused here.
            if ((response[1] & 0x80) != 0)
                return false;
            // Recomputes the CRC over the reply's fixed-size buffer, so any unused trailing bytes
            // take part in the comparison.
            GetCRC(response, ref CRC);

            //Check CRC of msg
            if ((CRC[0] == response[response.Length - 2]) && (CRC[1] == response[response.Length - 1]))
            {
                return (true); 
            }
            else
            {
                return (false);
            }
        }
        #endregion

        #region Public Config Methods
        /// <summary>
        /// Scales the temperature by 100 and truncates it. For example, 25.5 becomes 2550, which is
        /// sent as values[0] = 2550 &gt;&gt; 8 = 9 and values[1] = 2550 &amp; 0xff = 246 in two
        /// consecutive registers.
        /// </summary>
        internal void ChangeOutputThermoCoupleCJCCompensationTemperature(float cJCTemp, DataInputStream rdBytes, DataOutputStream wrBytes)
        {
            _writeRetries = 0;
            int temp = (int)(cJCTemp * Math.Pow(10, 2));
            short[] values = new short[2];
            values[0] = (short)(temp >> 8);
            values[1] = (short)(temp & 0xff);
            lock (_locker)
            {
                // Attempts the write until it succeeds or _writeRetries reaches MAX_RETRIES. The
                // count is tested after the lock is released to decide whether to throw.
                do
                {
                    if (WriteMultipleRegisters(1, Convert.ToUInt16(OUTPUT_THERMOCOUPLE_CJC_TEMP_REGISTER), 2, values, wrBytes, rdBytes))
                    {
                        break;
                    }
                    _writeRetries++;
                } while (_writeRetries < MAX_RETRIES);
            }
            if (_writeRetries >= MAX_RETRIES)
                throw new Exception("TOO MUCH RETRIES");
        }

        internal void ChangeOutputRTDType(int typeCode, DataInputStream rdBytes, DataOutputStream wrBytes)
        {
            _writeRetries = 0;
            lock (_locker)
            {
                do
                {
                    if (WriteMultipleRegisters(1, Convert.ToUInt16(OUTPUT_RTD_TYPE_REGISTER), 1, new short[] { (short)typeCode }, wrBytes, rdBytes))
                    {
                        break;
                    }
                    _writeRetries++;
                } while (_writeRetries < MAX_RETRIES);
            }
            if (_writeRetries >= MAX_RETRIES)
                throw new Exception("TOO MUCH RETRIES");
        }

        /// <summary>
        /// Needs at least two codes. typeCode[0] goes to 60066 and typeCode[1] to 60067, the
        /// address named by INPUT_RTD_WIRES_REGISTER.
        /// </summary>
        internal void ChangeInputRTDType(int[] typeCode, DataInputStream rdBytes, DataOutputStream wrBytes)
        {
            _writeRetries = 0;
            lock (_locker)
            {
                do
                {
                    if (WriteMultipleRegisters(1, Convert.ToUInt16(INPUT_RTD_TYPE_REGISTER), 2, new short[] { (short)typeCode[0], (short)typeCode[1]}, wrBytes, rdBytes))
                    {
                        break;
                    }
                    _writeRetries++;
                } while (_writeRetries < MAX_RETRIES);
            }
            if (_writeRetries >= MAX_RETRIES)
                throw new Exception("TOO MUCH RETRIES");
        }

        internal void ChangeInputThermoCoupleCJCCompensationTemperature(float cJCTemp, DataInputStream rdBytes, DataOutputStream wrBytes)
        {
            _writeRetries = 0;
            int temp = (int)(cJCTemp * Math.Pow(10, 2));
            short[] values = new short[2];
            values[0] = (short)(temp >> 8);
            values[1] = (short)(temp & 0xff);
            lock (_locker)
            {
                do
                {
                    if (WriteMultipleRegisters(1, Convert.ToUInt16(INPUT_THERMOCOUPLE_CJC_TEMP_REGISTER), 2, values, wrBytes, rdBytes))
                    {
                        break;
                    }
                    _writeRetries++;
                } while (_writeRetries < MAX_RETRIES);
            }
            if (_writeRetries >= MAX_RETRIES)
                throw new Exception("TOO MUCH RETRIES");
        }

        /// <summary>
        /// Sends the enum's numeric value as a single register.
        /// </summary>
        internal void ChangeOutputThermoCoupleMode(CJCEnum cjcCompensationMode, DataInputStream rdBytes, DataOutputStream wrBytes)
        {
            _writeRetries = 0;
            lock (_locker)
            {
                do
                {
                    if (WriteMultipleRegisters(1, Convert.ToUInt16(OUTPUT_THERMOCOUPLE_MODE_REGISTER), 1, new short[] { (short)cjcCompensationMode }, wrBytes, rdBytes))
                    {
                        break;
                    }
                    _writeRetries++;
                } while (_writeRetries < MAX_RETRIES);
            }
            if (_writeRetries >= MAX_RETRIES)
                throw new Exception("TOO MUCH RETRIES");
        }

        internal void ChangeOutputThermoCoupleType(int typeCode, DataInputStream rdBytes, DataOutputStream wrBytes)
        {
            _writeRetries = 0;
            lock (_locker)
            {
                do
                {
                    if (WriteMultipleRegisters(1, Convert.ToUInt16(OUTPUT_THERMOCOUPLE_SELECT_REGISTER), 1, new short[] { (short)typeCode }, wrBytes, rdBytes))
                    {
                        break;
                    }
                    _writeRetries++;
                } while (_writeRetries < MAX_RETRIES);
            }
            if (_writeRetries >= MAX_RETRIES)
                throw new Exception("TOO MUCH RETRIES");
        }

        internal void ChangeInputThermoCoupleMode(CJCEnum cjcCompensationMode, DataInputStream rdBytes, DataOutputStream wrBytes)
        {
            _writeRetries = 0;
            lock (_locker)
            {
                do
                {
                    if (WriteMultipleRegisters(1, Convert.ToUInt16(INPUT_THERMOCOUPLE_MODE_REGISTER), 1, new short[] { (short)cjcCompensationMode }, wrBytes, rdBytes))
                    {
                        break;
                    }
                    _writeRetries++;
                } while (_writeRetries < MAX_RETRIES);
            }
            if (_writeRetries >= MAX_RETRIES)
                throw new Exception("TOO MUCH RETRIES");
        }

        internal void ChangeInputThermoCoupleType(int typeCode, DataInputStream rdBytes, DataOutputStream wrBytes)
        {
            _writeRetries = 0;
            lock (_locker)
            {
                do
                {
                    if (WriteMultipleRegisters(1, Convert.ToUInt16(INPUT_THERMOCOUPLE_SELECT_REGISTER), 1, new short[] { (short)typeCode }, wrBytes, rdBytes))
                    {
                        break;
                    }
                    _writeRetries++;
                } while (_writeRetries < MAX_RETRIES);
            }
            if (_writeRetries >= MAX_RETRIES)
                throw new Exception("TOO MUCH RETRIES");
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Write
        /// </summary>
        /// <param name="address"></param>
        /// <param name="start"></param>
        /// <param name="registers"></param>
        /// <param name="values"></param>
        public bool WriteMultipleRegisters(byte address, ushort start, ushort registers, short[] values, DataOutputStream sp, DataInputStream rd)
        {
            // Frame size is 7 header bytes (address, function, start, count, byte count), 2 bytes
            // per register, and 2 CRC bytes. One register gives an 11-byte frame.
            byte[] buffer = new byte[9 + 2 * registers];
            byte[] resp = new byte[8];

            // Byte count field. values must hold at least `registers` elements, or the loop below
            // throws IndexOutOfRangeException.
            buffer[6] = (byte)(registers * 2);

            for (int i = 0; i < registers; i++)
            {
                // Each register is sent high byte first.
                buffer[7 + 2 * i] = (byte)(values[i] >> 8);
                buffer[8 + 2 * i] = (byte)(values[i]);
            }

            BuildMessage(address, 0x10, start, registers, ref buffer);

            try
            {
                // Drops bytes already waiting on the input so a stale reply is not read as the
                // answer to this request.
                rd.SkipBytes(rd.Available());
                sp.Write(buffer);
                sp.Flush();
                // Gives the device time to answer before the single read below.
                Thread.Sleep(150);

                // The reply must be the whole 8-byte echo; an error reply or a short one is a failed
                // write, as is one whose CRC fails below.
                if (rd.Read(resp) != resp.Length)
                    return false;
            }
            catch (Exception ex)
            {
                _modbusStatus = (int)ModbusState.WRITE_ERROR;
                LastError = ex.Message;
                return false;
            }
            // A valid echo returns true without changing ModbusStatus.
            return CheckResponse(resp);
        }
        //***********************************************
        // Modbus RTU Commands
        //***********************************************
        public bool ReadRegisters(byte address, ushort start, ushort registers, ref short[] values, DataOutputStream sp, DataInputStream rd)
        {
            byte[] bufferTx = new byte[8];
            // Reply size is address, function and byte count, then 2 bytes per register, then 2
            // CRC bytes. Five registers give 15 bytes.
            byte[] bufferRx = new byte[5 + 2 * registers];

            BuildMessage(address, 0x03, start, registers, ref bufferTx);

            try
            {
                // Unlike the other transfers, this one does not discard pending input first.
                sp.Write(bufferTx);
                sp.Flush();
                Thread.Sleep(400);

                // Reads once without checking the count, so a short reply leaves zeros at the end
                // of the buffer and is judged only by CheckResponse.
                rd.Read(bufferRx);
            }
            catch (Exception ex)
            {
                _modbusStatus = (int)ModbusState.READ_ERROR;
                LastError = ex.Message;
                return false;
            }

            if (CheckResponse(bufferRx))
            {
                for (int i = 0; i < ((bufferRx.Length - 5) / 2); i++)
                {
                    // Rebuilds each register big-endian into a short. A high byte of 0x80 or more
                    // gives a negative value. values needs room for `registers` entries.
                    values[i] = bufferRx[2 * i + 3];
                    values[i] <<= 8;
                    values[i] += bufferRx[2 * i + 4];
                }
                _modbusStatus = (int)ModbusState.READ_SUCCESS;
                return true;
            }
            else
            {
                _modbusStatus = (int)ModbusState.CRC_ERROR;
                return false;
            }
        }
        /// <summary>
        /// Combines four elements ending at start as bytes, high first, then divides by the factor.
        /// For array [0,0,1,44] with start 3 and factor 100, the result is 300 / 100 = 3.0.
        /// </summary>
        private float ConvertFromByteArrayToSingle(short[] array, int start, int conversionFactor)
        {
            float result = Convert.ToSingle(array[start] + (array[start - 1] * 256) + (array[start - 2] * 0x00010000) + (array[start - 3] * 0x01000000));
            
            result = result / conversionFactor;
            
            return result;
        }

        /// <summary>
        /// Fills the array to write with the given value
        /// </summary>
        /// <param name="value">value to write</param>
        /// <returns></returns>
        private bool PrepareArrayValues(int value)
        {
            // Returns false instead of letting an exception from SetArrayToWrite escape, for
            // example when the array has fewer than five elements.
            try
            {
                SetArrayToWrite(value, ref _int32AsByteArrayToWrite);
                return true;
            }
            catch (Exception e1)
            {
                return false;
            }
        }

        // One of each per thread: SetArrayToWrite is static, so calls on different instances may overlap.
        [ThreadStatic]
        private static uint value;
        /// <summary>
        /// Only its final assignment, the remainder of value by 0x100, is used; it becomes the low
        /// byte.
        /// </summary>
        [ThreadStatic]
        private static uint temp;
        public static void SetArrayToWrite(int valueAsInt32, ref short[] dataArray)
        {
            // Maps a negative int to its two's-complement unsigned value, so -1 becomes
            // 4294967295.
            value = (valueAsInt32 < 0) ? Convert.ToUInt32(4294967296 + valueAsInt32) : Convert.ToUInt32(valueAsInt32);

            temp = value % (0x01000000);
            // Each (byte) cast keeps only the low 8 bits of the quotient, so elements 0 to 3
            // receive bits 24–31, 16–23, 8–15 and 0–7. For example, 300 (0x12C) gives [0, 0, 1,
            // 44].
            dataArray[0] = (byte)(value / (0x01000000));
            temp = value % (0x00010000);
            dataArray[1] = (byte)(value / (0x00010000));
            temp = value % (0x00000100);
            dataArray[2] = (byte)(value / (0x00000100));
            dataArray[3] = (byte)(temp);

            dataArray[4] = 1; //conversion factor need to convert to float value.
        }

        /// <summary>
        /// Shared by every Change method. Each one resets it, counts failed attempts with it, and
        /// compares it with MAX_RETRIES after leaving the lock.
        /// </summary>
        private int _writeRetries;
        /// <summary>
        /// Counts consecutive stream exceptions in ReadInputValue. Only a reply that passes the CRC
        /// check resets it.
        /// </summary>
        private int readError;

        internal void ChangeOutputType(int newOutput, DataInputStream rdBytes, DataOutputStream wrBytes)
        {
            _writeRetries = 0;
            lock (_locker)
            {
                do
                {
                    if (WriteMultipleRegisters(1, Convert.ToUInt16(OUTPUT_SELECT_REGISTER), 1, new short[] { (short)newOutput }, wrBytes, rdBytes))
                    {
                        break;
                    }
                    _writeRetries++;
                } while (_writeRetries < MAX_RETRIES);
            }
            if (_writeRetries >= MAX_RETRIES)
                throw new Exception("TOO MUCH RETRIES");
        }

        /// <summary>
        /// Takes its streams in the order (rd, sp) and passes them to WriteMultipleRegisters in
        /// that method's own (sp, rd) order.
        /// </summary>
        public void ChangeInputType(int valor, DataInputStream rd, DataOutputStream sp)
        {
            _writeRetries = 0;
            lock (_locker)
            {
                do
                {
                    if (WriteMultipleRegisters(1, Convert.ToUInt16(INPUT_SELECT_REGISTER), 1, new short[] { (short)valor }, sp, rd))
                    {
                        break;
                    }
                    _writeRetries++;
                } while (_writeRetries < MAX_RETRIES);
            }
            if (_writeRetries >= MAX_RETRIES)
                throw new Exception("TOO MUCH RETRIES");
        }

        /// <summary>
        /// Writes the value as five registers from 60055 using the layout built by SetArrayToWrite.
        /// The retry counter is local, and the method throws after MAX_RETRIES failures.
        /// </summary>
        public void WriteSetPoint(int valor, DataOutputStream sp, DataInputStream rd) {
            int writeRetries = 0;
            lock (_locker)
            {
                // Fills the shared five-element write array that the loop below sends; under the
                // lock, so another call cannot refill it before it is sent.
                PrepareArrayValues(valor);
                do
                {
                    if (WriteMultipleRegisters(1, Convert.ToUInt16(SETPOINT_REGISTER), 5, _int32AsByteArrayToWrite, sp, rd))
                    {
                        break;
                    }
                    writeRetries++;
                } while (writeRetries < MAX_RETRIES);
                // Still inside the lock and run whether or not the write succeeded, so other
                // transactions wait an extra half second after a setpoint write.
                Thread.Sleep(500);
            }
            if (writeRetries >= MAX_RETRIES)
                throw new Exception("TOO MUCH RETRIES");
            
        }

        public float ReadOutputValue(DataOutputStream sp, DataInputStream rd, int decimals) {
			// A null output stream returns -99 without touching the device. rd is not checked.
			if (sp == null) {
				return -99f;
			}
            this.sp = sp;
			byte[] bufferTx = new byte[8];
			short[] bufferByte = new short[5];
			byte[] bufferRx = new byte[15];
            // The request is built before taking the lock because the frame is local to this call.
            BuildMessage(1, 0x03, SETPOINT_REGISTER, 5, ref bufferTx);
            lock (_locker)
            {
                try
                {
                    rd.SkipBytes(rd.Available());
                    sp.Write(bufferTx);
                    sp.Flush();
                    // Waits 700 ms for the 15-byte reply to five registers, then reads once.
                    Thread.Sleep(700);

                    rd.Read(bufferRx);
                }
                catch (Exception ex)
                {
                    _modbusStatus = (int)ModbusState.READ_ERROR;
                    LastError = ex.Message;
                    // Returns 0 on a stream error and on a CRC error, so only ModbusStatus tells a
                    // failure apart from a true zero reading.
                    return 0;
                }
                if (CheckResponse(bufferRx))
                {
                    for (int i = 0; i < ((bufferRx.Length - 5) / 2); i++)
                    {
                        bufferByte[i] = bufferRx[2 * i + 3];
                        bufferByte[i] <<= 8;
                        bufferByte[i] += bufferRx[2 * i + 4];
                    }

                    // Each of the first four registers carries one byte. For registers
                    // [0,0,1,44,x] the value is 300, and with decimals = 2 the result is 3.0.
                    int intValue = bufferByte[3] + bufferByte[2] * 256 + bufferByte[1] * 65536 + bufferByte[0] * 16777216;
                    float resOutput = intValue / (float)(Math.Pow(10, decimals));
                    
                    _modbusStatus = (int)ModbusState.READ_SUCCESS;
                    return resOutput;
                }
                else
                {
                    _modbusStatus = (int)ModbusState.CRC_ERROR;
                    return 0;
                }
            }
        }

        /// <summary>
        /// Reads five registers from 60050. The first four hold a 32-bit value and the fifth the
        /// number of decimal places. Failures return float.MinValue.
        /// </summary>
        public float ReadInputValue(DataOutputStream sp, DataInputStream rd) {
			if (sp == null) {
				return -99f;
			}
            this.sp = sp;
			byte[] bufferTx = new byte[8];
			short[] bufferByte = new short[5];
			byte[] bufferRx = new byte[15];
            // Unlike ReadOutputValue, the scale comes from the device's fifth register rather than
            // from a parameter.
            BuildMessage(1, 0x03, 60050, 5, ref bufferTx);
            lock (_locker)
            {

                try
                {
                    rd.SkipBytes(rd.Available());
                    sp.Write(bufferTx);
                    sp.Flush();
                    Thread.Sleep(250);

                    rd.Read(bufferRx);
                }
                catch (Exception ex)
                {
                    _modbusStatus = (int)ModbusState.READ_ERROR;
                    LastError = ex.Message;
                    // The first four consecutive exceptions return float.MinValue, and the fifth
                    // throws. Because readError stays above 4, every later exception also throws
                    // until a reply passes the CRC check.
                    readError++;
                    if(readError > 4) {
                        throw new Exception ("READ ERROR");
                    }
					return float.MinValue;
                }
                if (CheckResponse(bufferRx))
                {
                    readError = 0;
                    for (int i = 0; i < ((bufferRx.Length - 5) / 2); i++)
                    {
                        bufferByte[i] = bufferRx[2 * i + 3];
                        bufferByte[i] <<= 8;
                        bufferByte[i] += bufferRx[2 * i + 4];
                    }

                    int intValue = bufferByte[3] + bufferByte[2] * 256 + bufferByte[1] * 65536 + bufferByte[0] * 16777216;
                    // For registers [0,0,9,246,1] the value is 9 × 256 + 246 = 2550, divided by
                    // 10^1, giving 255.0.
                    float resOutput = intValue / (float)(Math.Pow(10, bufferByte[4]));
                    
                    _modbusStatus = (int)ModbusState.READ_SUCCESS;
                    return resOutput;
                }
                else
                {
                    _modbusStatus = (int)ModbusState.CRC_ERROR;
                    // A failed CRC returns the same sentinel but leaves readError unchanged.
                    return float.MinValue;
                }
            }
        }
        //***********************************************
        #endregion
    }
}
