/*
 * Exchanges Modbus RTU frames with a device through a pair of Java data streams, one for requests
 * and one for replies. BuildMessage frames each request with slave address, function code, start
 * register, count and a CRC from GetCRC, and CheckResponse verifies replies the same way. Writes
 * go through WriteMultipleRegisters inside a lock on _locker and are retried up to MAX_RETRIES
 * times before an exception is thrown. Reads send function 0x03, wait a fixed time, then rebuild
 * 32-bit values from registers that each carry one byte, scaled by a power of ten.
 */
using System;
using Android.Util;
using Java.IO;

namespace ZenleBex
{
    public class ModbusPRPC507
    {
        #region DirectionReferences

        private const int TWO_KB_RAM_OFFSET_REGISTERS = 0;
        /// <summary>
        /// Register addresses used as the start field of requests; the trailing notes say whether a
        /// register is read, written or both.
        /// </summary>
        private const int INPUT_REGISTER = 29050; //READ
        private const int FIRST_READ_REGISTER = 29050; //READ   
        private const int INPUT_SELECT_REGISTER = 29060; //READ & WRITE
        private const int OUTPUT_SELECT_REGISTER = 60061; //READ & WRITE
        private const int INPUT_THERMOCOUPLE_SELECT_REGISTER = 60062; //Read and Write
        private const int INPUT_THERMOCOUPLE_MODE_REGISTER = 60063; //Read and Write
        private const int INPUT_THERMOCOUPLE_CJC_TEMP_REGISTER = 60064; //Read and Write
        private const int INPUT_RTD_TYPE_REGISTER = 60066; //Read and Write
        private const int INPUT_RTD_WIRES_REGISTER = 60067; //Read and Write
        private const int OUTPUT_THERMOCOUPLE_SELECT_REGISTER = 60068; //Read and Write
        private const int OUTPUT_THERMOCOUPLE_MODE_REGISTER = 60069; //Read and Write
        private const int OUTPUT_THERMOCOUPLE_CJC_TEMP_REGISTER = 60070; //Read and Write
        private const int OUTPUT_RTD_TYPE_REGISTER = 60072; //Read and Write

        /// <summary>
        /// Attempts allowed per write operation: the retry loops stop after this many failed writes
        /// and then throw.
        /// </summary>
        private const int MAX_RETRIES = 20; //MAX RETRIES...TOO MUCH MEANS EXCEPTION

        #endregion

        #region Class variables
        private const string VERSION = "Advanced 2.2";

        /// <summary>
        /// Outcome of the last exchange as a ModbusState number: set on read success, CRC mismatch
        /// and exceptions in reads or writes; it starts at 0, which equals PORT_OPEN_SUCCESS.
        /// </summary>
        private int _modbusStatus;

        private const int SETPOINT_REGISTER = 60055;

        private const string READ_ERROR = "0x001 - READ ERROR OR INTERNAL COMM ERROR.\nRETRIES NUMBER: {0}";

        private const int FREQUENCY_VOLTAGE_REGISTER = 60078;

        private const int BATTERY_REGISTER_ON_BLOCK = 22;
        private const int ERROR_REGISTER_ON_BLOCK = 25;
        private const int MAX_BATT_READ_RETRIES = 10;
        private const int REGISTERS_TO_READ = 30;
        private const int DEFAULT_DECIMAL_FACTOR = 10000;
        private const int TEMPERATURE_UNIT_TABLE_REGISTER = 60039;

        /// <summary>
        /// Holds the stream last passed to ReadOutputValue or ReadInputValue; the request methods
        /// send through their own stream parameters.
        /// </summary>
        private DataOutputStream sp;
        private DataInputStream rd;

        /// <summary>
        /// Retry counter shared by the Change* methods; each resets it before its loop and tests it
        /// after leaving the lock.
        /// </summary>
        private int _writeRetries;

        #endregion

        #region PUBLIC INTERFACE

        /// <summary>
        /// Values stored as int in ModbusStatus.
        /// </summary>
        public enum ModbusState
        {
            PORT_OPEN_SUCCESS = 0,
            PORT_OPEN_ERROR = 1,
            PORT_ALREADY_OPEN = 2,
            WRITE_ERROR = 3,
            WRITE_SUCCESS = 4,
            READ_ERROR = 5,
            READ_SUCCESS = 6,
            CRC_ERROR = 7,
            PORT_NOT_OPEN = 8
        }

        public int ModbusStatus
        {
            get { return _modbusStatus; }
        }

        /// <summary>
        /// Message of the last exception caught during a read or write.
        /// </summary>
        public string LastError { get; set; }

        #endregion

        #region Modbus methods

        /// <summary>
        /// Serializes whole request and reply exchanges on this instance, so one caller cannot read
        /// the reply meant for another.
        /// </summary>
        private object _locker = new object();

        /// <summary>
        /// Computes the Modbus CRC-16 (start 0xFFFF, reflected polynomial 0xA001) over every byte
        /// except the last two, which are the CRC slot in both requests and replies, so the same
        /// routine builds and checks frames. The low byte goes in CRC[0] and the high byte in
        /// CRC[1], the low-first order used on the wire.
        /// </summary>
        private void GetCRC(byte[] message, ref byte[] CRC)
        {
            ushort CRCFull = 0xFFFF;
            byte CRCHigh = 0xFF, CRCLow = 0xFF;
            char CRCLSB;
            int i;

            for (i = 0; i < (message.Length) - 2; i++)
            {
                CRCFull = (ushort)(CRCFull ^ message[i]);
                for (int j = 0; j < 8; j++)
                {
                    CRCLSB = (char)(CRCFull & 0x0001);
                    // Masking with 0x7FFF keeps the bit shifted in at the top at zero; the bit
                    // shifted out decides whether the polynomial is applied.
                    CRCFull = (ushort)((CRCFull >> 1) & 0x7FFF);

                    if (CRCLSB == 1)
                        CRCFull = (ushort)(CRCFull ^ 0xA001);
                }
            }
            CRC[1] = CRCHigh = (byte)((CRCFull >> 8) & 0xFF);
            CRC[0] = CRCLow = (byte)(CRCFull & 0xFF);
        }

        /// <summary>
        /// Fills the six header bytes (address, function, then start and count, each big-endian)
        /// and writes the CRC into the last two bytes; e.g. start 60055 becomes 0xEA, 0x97. Any
        /// payload between header and CRC must be set before the call, because the CRC covers it.
        /// </summary>
        private void BuildMessage(byte address, byte type, ushort start, ushort registers, ref byte[] message)
        {
            byte[] CRC = new byte[2];

            message[0] = address;
            message[1] = type;
            message[2] = (byte)(start >> 8);
            message[3] = (byte)start;
            message[4] = (byte)(registers >> 8);
            message[5] = (byte)registers;

            GetCRC(message, ref CRC);
            message[message.Length - 2] = CRC[0];
            message[message.Length - 1] = CRC[1];
        }

        /// <summary>
        /// A reply passes only if it is not an exception reply and its last two bytes equal the CRC
        /// of everything before them. The buffer must be sized exactly to the expected reply, since
        /// the CRC is read from its end.
        /// </summary>
        private bool CheckResponse(byte[] response)
        {
            byte[] CRC = new byte[2];

            // An exception reply (function code with its top bit set) is 5 bytes; padded with the buffer's
            // zeros its CRC still matches, so it is refused here.
            if ((response[1] & 0x80) != 0)
                return false;
            GetCRC(response, ref CRC);
            if ((CRC[0] == response[response.Length - 2]) && (CRC[1] == response[response.Length - 1]))
                return true;
            else
                return false;
        }

        #endregion

        #region ChangeOutputInputType
        
        /// <summary>
        /// Scales the temperature by 100 and truncates it, then splits it over two registers: high
        /// byte in the first and low byte in the second. For example, 25.5 gives 2550, which is
        /// written as 9 and 246.
        /// </summary>
        internal void ChangeOutputThermoCoupleCJCCompensationTemperature(float cJCTemp, DataInputStream rdBytes, DataOutputStream wrBytes)
        {
            _writeRetries = 0;
            int value = (int)(cJCTemp * Math.Pow(10, 2));
            short[] toWrite = new short[2];
            toWrite[0] = (short)(value >> 8);
            toWrite[1] = (short)(value & 0xFF);


            lock (_locker)
            {
                // Loops until one write is confirmed by a valid echo, counting each failed
                // attempt.
                do
                {
                    if (WriteMultipleRegisters(0x01, Convert.ToUInt16(OUTPUT_THERMOCOUPLE_CJC_TEMP_REGISTER), 2, toWrite, wrBytes, rdBytes) == true)
                        break;
                    else
                        _writeRetries++;
                } while (_writeRetries < MAX_RETRIES);
            }

            // A success breaks out with the counter below the limit, so reaching it means every
            // attempt failed.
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
                    if (WriteMultipleRegisters(0x01, Convert.ToUInt16(OUTPUT_RTD_TYPE_REGISTER), 1, new short[1] { (short)typeCode }, wrBytes, rdBytes) == true)
                        break;
                    else
                        _writeRetries++;
                } while (_writeRetries < MAX_RETRIES);
            }

            if (_writeRetries >= MAX_RETRIES)
                throw new Exception("TOO MUCH RETRIES");
        }

        /// <summary>
        /// Writes two consecutive registers from the first two entries of typeCode, so the array
        /// needs at least two elements. By the constants, the second value lands on
        /// INPUT_RTD_WIRES_REGISTER.
        /// </summary>
        internal void ChangeInputRTDType(int[] typeCode, DataInputStream rdBytes, DataOutputStream wrBytes)
        {
            _writeRetries = 0;


            lock (_locker)
            {
                do
                {
                    if (WriteMultipleRegisters(0x01, Convert.ToUInt16(INPUT_RTD_TYPE_REGISTER), 2, new short[2] { (short)typeCode[0], (short)typeCode[1] }, wrBytes, rdBytes) == true)
                        break;
                    else
                        _writeRetries++;
                } while (_writeRetries < MAX_RETRIES);
            }

            if (_writeRetries >= MAX_RETRIES)
                throw new Exception("TOO MUCH RETRIES");
        }

        /// <summary>
        /// Same encoding as the output version: the value times 100, split into high and low byte
        /// over two registers.
        /// </summary>
        internal void ChangeInputThermoCoupleCJCCompensationTemperature(float cJCTemp, DataInputStream rdBytes, DataOutputStream wrBytes)
        {
            _writeRetries = 0;
            int value = (int)(cJCTemp * Math.Pow(10, 2));
            short[] toWrite = new short[2];
            toWrite[0] = (short)(value >> 8);
            toWrite[1] = (short)(value & 0xFF);

            lock (_locker)
            {
                do
                {
                    if (WriteMultipleRegisters(0x01, Convert.ToUInt16(INPUT_THERMOCOUPLE_CJC_TEMP_REGISTER), 2, toWrite, wrBytes, rdBytes) == true)
                        break;
                    else
                        _writeRetries++;
                } while (_writeRetries < MAX_RETRIES);
            }

            if (_writeRetries >= MAX_RETRIES)
                throw new Exception("TOO MUCH RETRIES");
        }

        /// <summary>
        /// The enum is written as its numeric value in a single register.
        /// </summary>
        internal void ChangeOutputThermoCoupleMode(CJCEnum cjcCompensationMode, DataInputStream rdBytes, DataOutputStream wrBytes)
        {
            _writeRetries = 0;


            lock (_locker)
            {
                do
                {
                    if (WriteMultipleRegisters(0x01, Convert.ToUInt16(OUTPUT_THERMOCOUPLE_MODE_REGISTER), 1, new short[1] { (short)cjcCompensationMode }, wrBytes, rdBytes) == true)
                        break;
                    else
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
                    if (WriteMultipleRegisters(0x01, Convert.ToUInt16(OUTPUT_THERMOCOUPLE_SELECT_REGISTER), 1, new short[1] { (short)typeCode }, wrBytes, rdBytes) == true)
                        break;
                    else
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
                    if (WriteMultipleRegisters(0x01, Convert.ToUInt16(INPUT_THERMOCOUPLE_MODE_REGISTER), 1, new short[1] { (short)cjcCompensationMode }, wrBytes, rdBytes) == true)
                        break;
                    else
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
                    if (WriteMultipleRegisters(0x01, Convert.ToUInt16(INPUT_THERMOCOUPLE_SELECT_REGISTER), 1, new short[1] { (short)typeCode }, wrBytes, rdBytes) == true)
                        break;
                    else
                        _writeRetries++;
                } while (_writeRetries < MAX_RETRIES);
            }

            if (_writeRetries >= MAX_RETRIES)
                throw new Exception("TOO MUCH RETRIES");
        }
        #endregion

        /// <summary>
        /// Builds a function 0x10 request. Byte 6 holds the byte count and each value follows
        /// big-endian; BuildMessage then adds the header and the CRC over them. The frame length is
        /// 9 + 2n, so 5 registers give 19 bytes. The expected reply is the 8-byte echo of address,
        /// function, start and count plus CRC. values needs at least `registers` entries.
        /// </summary>
        public bool WriteMultipleRegisters(byte address, ushort start, ushort registers, short[] values, DataOutputStream sp, DataInputStream rd)
        {
            byte[] message = new byte[9 + 2 * registers];
            byte[] response = new byte[8];

            message[6] = (byte)(registers * 2);

            for (int i = 0; i < registers; i++)
            {
                message[7 + 2 * i] = (byte)(values[i] >> 8);
                message[8 + 2 * i] = (byte)(values[i]);
            }

            BuildMessage(address, 0x10, start, registers, ref message);

            try
            {
                // Discards bytes already waiting, so a late reply to an earlier request is not
                // taken as this one's.
                rd.SkipBytes(rd.Available());
                sp.Write(message);
                sp.Flush();
                // Fixed wait for the device to answer. A single Read follows, so a reply that has
                // not fully arrived gives a short count and fails the check below.
                System.Threading.Thread.Sleep(150);

                // The reply must be the whole 8-byte echo with its CRC; an error reply, a short one or a
                // corrupt one is a failed write, which the caller retries.
                return rd.Read(response) == response.Length && CheckResponse(response);
            }
            catch (Exception ex)
            {
                // Exceptions become a false return with the message kept in LastError, so the
                // retry loops treat them like a bad reply.
                _modbusStatus = (int)ModbusState.WRITE_ERROR;
                LastError = ex.Message;
                return (false);
            }
        }

        /// <summary>
        /// Reads `registers` registers with function 0x03 into values, which must have that many
        /// entries. The reply buffer is 5 + 2n bytes: address, function, byte count, data and CRC.
        /// Failure returns false with a status of READ_ERROR or CRC_ERROR.
        /// </summary>
        public bool ReadRegisters(byte address, ushort start, ushort registers, ref short[] values, DataOutputStream sp, DataInputStream rd)
        {
            byte[] message = new byte[8];
            byte[] response = new byte[5 + 2 * registers];

            BuildMessage(address, 0x03, start, registers, ref message);

            try
            {
                sp.Write(message);
                sp.Flush();
                System.Threading.Thread.Sleep(400);
                rd.Read(response);
            }
            catch (Exception ex)
            {
                _modbusStatus = (int)ModbusState.READ_ERROR;
                LastError = ex.Message;
                return (false);
            }

            if (CheckResponse(response))
            {
                // Rebuilds each register big-endian from data bytes starting at offset 3. The
                // shift works on a short, so a high byte of 0x80 or more gives a negative value.
                for (int i = 0; i < (response.Length - 5) / 2; i++)
                {
                    values[i] = response[(2 * i) + 3];
                    values[i] <<= 8;
                    values[i] += response[(2 * i) + 4];
                }

                _modbusStatus = (int)ModbusState.READ_SUCCESS;
                return (true);
            }
            else
            {
                _modbusStatus = (int)ModbusState.CRC_ERROR;
                return (false);
            }
        }

        /// <summary>
        /// Combines four one-byte registers ending at start (start - 3 is the most significant)
        /// into one integer and divides by conversionFactor. For example, {0, 0, 9, 246} ending at
        /// index 3 with factor 100 gives 2550 / 100 = 25.5; start must be at least 3.
        /// </summary>
        private float ConvertFromByteArrayToSingle(short[] array, int start, int conversionFactor)
        {
            float final = (Convert.ToSingle(array[start] + (array[start - 1] * 256) + (array[start - 2] * 65536) + (array[start - 3] * 16777216)));
            final /= conversionFactor;
            return final;
        }

        /// <summary>
        /// Five-register buffer filled by PrepareArrayValues and sent by WriteSetPoint; it belongs
        /// to the instance, so it is filled and sent under _locker.
        /// </summary>
        private short[] _int32AsByteArrayToWrite = new short[5];

        /// <summary>
        /// Returns false instead of throwing if filling the buffer fails.
        /// </summary>
        private bool PrepareArrayValues(int value)
        {
            try
            {
                SetArrayToWrite(value, ref _int32AsByteArrayToWrite);
                return true;
            }
            catch (Exception)
            {
                return false;

            }
        }

        // One pair per thread: SetArrayToWrite is static, so calls on different instances may overlap.
        [ThreadStatic]
        private static uint value, temp;

        /// <summary>
        /// 
        /// This function convert a int32 to an array of 5 bytes when the num of 
        /// decimals are 3. Like this 
        /// {byte1, byte2, byte3, byte4, decimals} where byte1 is the most significant and byte4 the least.
        /// BITS IS ALWAY 1 on this version
        /// </summary>
        public static void SetArrayToWrite(int valueAsInt32, ref short[] dataArray)
        {
            // Negative input is mapped to its two's-complement pattern by adding 2^32 in long
            // arithmetic; e.g. -1 becomes 4294967295, and so the bytes 255, 255, 255, 255.
            value = (valueAsInt32<0)?Convert.ToUInt32(valueAsInt32 + uint.MaxValue + 1):Convert.ToUInt32(valueAsInt32);
            temp = value % 16777216;

            // Each register takes one byte: the (byte) casts keep only the low eight bits of each
            // quotient, so 2550 gives 0, 0, 9 and 246, then 1 in the last slot.
            dataArray[0] = (byte)((value) / 16777216);

            temp = value % 65536;

            dataArray[1] = (byte)((value) / 65536);


            temp = value % 256;

            dataArray[2] = (byte)((value) / 256);

            dataArray[3] = (byte)(temp);

            dataArray[4] = (1);
        }

        #region Methods
  
        internal void ChangeOutputType(int newOutput, DataInputStream rdBytes, DataOutputStream wrBytes)
        {
            _writeRetries = 0;

            lock (_locker)
            {
                do
                {
                    if (WriteMultipleRegisters(0x01, Convert.ToUInt16(OUTPUT_SELECT_REGISTER), 1, new short[] { (short)newOutput }, wrBytes, rdBytes) == true)
                        break;
                    else
                        _writeRetries++;
                } while (_writeRetries < MAX_RETRIES);
            }

            if (_writeRetries >= MAX_RETRIES)
                throw new Exception("TOO MUCH RETRIES");
        }
       

        public void ChangeInputType(int valor, DataInputStream rd, DataOutputStream sp)
        {
            _writeRetries = 0;
            

            lock (_locker)
            {
                do
                {
                    if (WriteMultipleRegisters(0x01, Convert.ToUInt16(INPUT_SELECT_REGISTER), 1, new short[] { (short)valor }, sp, rd) == true)
                        break;
                    else
                        _writeRetries++;
                } while (_writeRetries < MAX_RETRIES);
            }
            if (_writeRetries >= MAX_RETRIES)
                throw new Exception("TOO MUCH RETRIES");
        }
   
        /// <summary>
        /// Writes the value as five one-byte registers from SETPOINT_REGISTER, laid out by
        /// SetArrayToWrite. It keeps its own local retry count, then holds the lock for another 500
        /// ms, so the next exchange on this instance waits.
        /// </summary>
        public void WriteSetPoint(int valor, DataOutputStream sp, DataInputStream rd)
        {
            int writeRetries = 0;

            lock (_locker)
            {
                // Under the lock, so another call cannot refill the shared array before it is sent.
                PrepareArrayValues(valor);
                do
                {
                    if (WriteMultipleRegisters(0x01, Convert.ToUInt16(SETPOINT_REGISTER), 5, _int32AsByteArrayToWrite, sp, rd) == true)
                        break;
                    else
                        writeRetries++;
                } while (writeRetries < MAX_RETRIES);
                System.Threading.Thread.Sleep(500);
            }

            if (writeRetries >= MAX_RETRIES)
                throw new Exception("TOO MUCH RETRIES");
        }

        /// <summary>
        /// Reads the five set-point registers back and treats the first four as one 32-bit integer,
        /// divided by 10^decimals supplied by the caller; the fifth register is not used. Returns
        /// -99 when sp is null and 0 on a read exception or CRC failure.
        /// </summary>
        public float ReadOutputValue(DataOutputStream sp, DataInputStream rd, int decimals)
        {
            if (sp == null)
                return (-99);
            else
                this.sp = sp;

            byte[] message = new byte[8];
            short[] values =  new short[5];
            // 15 bytes: 3 header bytes, 5 registers of 2 bytes and 2 CRC bytes.
            byte[] response = new byte[15];

            BuildMessage(0x01, 0x03, SETPOINT_REGISTER, 0x05, ref message);

            lock (_locker)
            {
                try
                {
                    rd.SkipBytes(rd.Available());
                    sp.Write(message);
                    sp.Flush();
                    System.Threading.Thread.Sleep(700);
                    rd.Read(response);
                }
                catch (Exception ex)
                {
                    _modbusStatus = (int)ModbusState.READ_ERROR;
                    LastError = ex.Message;
                    return (0);
                }

                if (CheckResponse(response))
                {
                    for (int i = 0; i < (response.Length - 5) / 2; i++)
                    {
                        values[i] = response[(2 * i) + 3];
                        values[i] <<= 8;
                        values[i] += response[(2 * i) + 4];
                    }

                    // With registers 0, 0, 9 and 246 and decimals 2 this gives 2550 and then 25.5.
                    // In the default unchecked context, 255 in all four registers wraps to -1,
                    // mirroring SetArrayToWrite.
                    Int32 intValue =  values[3] + (values[2] * 256) + (values[1] * 65536) + (values[0] * 16777216);
                    var result =  (intValue) / (float)(Math.Pow(10, decimals));

                    _modbusStatus = (int)ModbusState.READ_SUCCESS;
                    return result;
                }
                else
                {
                    _modbusStatus = (int)ModbusState.CRC_ERROR;
                    return (0);
                }
            }
        }

        /// <summary>
        /// Counts consecutive exceptions in ReadInputValue; a reply that passes CheckResponse
        /// resets it, so CRC failures neither add to it nor clear it.
        /// </summary>
        private int readError;

        /// <summary>
        /// Reads five registers from INPUT_REGISTER: the first four form the integer and the fifth
        /// is the number of decimals. Failures return float.MinValue, and the fifth exception in a
        /// row throws instead. Returns -99 when sp is null.
        /// </summary>
        public float ReadInputValue(DataOutputStream sp, DataInputStream rd)
        {
            if (sp == null)
                return (-99);
            else
                this.sp = sp;

            byte[] message = new byte[8];
            short[] values = new short[5];
            byte[] response= new byte[15];

            BuildMessage(0x01, 0x03, INPUT_REGISTER, 5, ref message);

            lock (_locker)
            {
                try
                {
                    rd.SkipBytes(rd.Available());
                    sp.Write(message);
                    sp.Flush();
                    System.Threading.Thread.Sleep(250);
                    rd.Read(response);
                }
                catch (Exception ex)
                {
                    _modbusStatus = (int)ModbusState.READ_ERROR;
                    LastError = ex.Message;
                    readError++;
                    if (readError > 4)
                        throw new Exception("READ ERROR");
                    else
                        return (float.MinValue);
                }

                if (CheckResponse(response))
                {
                    readError = 0;
                    for (int i = 0; i < (response.Length - 5) / 2; i++)
                    {
                        values[i] = response[(2 * i) + 3];
                        values[i] <<= 8;
                        values[i] += response[(2 * i) + 4];
                    }

                    int value = values[3] + (values[2] * 256) + (values[1] * 65536) + (values[0] * 16777216);
                    // Example: registers 0, 0, 9, 246, 2 give 2550 / 10^2 = 25.5; a decimals
                    // register of 0 returns the integer unscaled.
                    float result = (value / (float)(Math.Pow(10, (values[4]))));

                    _modbusStatus = (int)ModbusState.READ_SUCCESS;
                    return (result);
                }
                else
                {
                    _modbusStatus = (int)ModbusState.CRC_ERROR;
                    return (float.MinValue);
                }
            }
        }



        #endregion
    }

}
