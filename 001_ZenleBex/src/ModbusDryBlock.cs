using System;
using System.Threading;
using Java.IO;

namespace ZenleBex
{
	public class ModbusDryBlock
	{
		// READ

		private const Int32 TWO_KB_RAM_OFFSET_REGISTERS = 0;
		//Input
		private const int INPUT_REGISTER = (29050);
		private const int FIRST_READ_REGISTER = (29050);
		private const int INPUT_SELECT_REGISTER = (29060);
		private const int OUTPUT_SELECT_REGISTER = (60061);

		// INPUT ANALOG configuration
		//THERMOCOUPLE CONFIGS
		private const int INPUT_THERMOCOUPLE_SELECT_REGISTER = (29087);
		private const int INPUT_THERMOCOUPLE_MODE_REGISTER = (29088);
		private const int INPUT_THERMOCOUPLE_CJC_TEMP_REGISTER = (29089);

		
		//VOLTAGE PROBE READ
		private const int PROBE_READ_REGISTER = (29061);

		//RTD configs
		private const int INPUT_RTD_TYPE_REGISTER = (29091);
		private const int INPUT_RTD_WIRES_REGISTER = (29092);


		//OUTPUT Analog configuration

		//THERMOCOUPLE CONFIGS
		private const int OUTPUT_THERMOCOUPLE_SELECT_REGISTER = (60068);
		private const int OUTPUT_THERMOCOUPLE_MODE_REGISTER = (60069);
		private const int OUTPUT_THERMOCOUPLE_CJC_TEMP_REGISTER = (60070);

		//RTD configs
		private const int OUTPUT_RTD_TYPE_REGISTER = (60072);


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

		/// <summary>
		/// Holds a ModbusState value stored as int.
		/// </summary>
		public int ModbusStatus
		{
			get
			{
				return _modbusStatus;
			}
		}

		public string LastError { get; set; }

		object _locker = new object();

		private const int MAX_RETRIES = 20;
		private const string VERSION = "Advanced 2.2";

		private const int SETPOINT_REGISTER = (29044);

		private const string READ_ERROR = "0x001 - READ ERROR OR INTERNAL COMM ERROR.\nRETRIES NUMBER: {0}";

		/// <summary>
		/// One past 60077.
		/// </summary>
		private const int FREQUENCY_VOLTAGE_REGISTER = (60077 + 1);
		private int _modbusStatus = 0;

		private int _writeRetries;

		private short [] _int32AsByteArrayToWrite = new short [5];

		private const int BATTERY_REGISTER_ON_BLOCK = 22;
		private const int ERROR_REGISTER_ON_BLOCK = 25;

		private const int MAX_BATT_READ_RETRIES = (10);
		private const int REGISTERS_TO_READ = (30);

		private const int TEMPERATURE_UNIT_TABLE_REGISTER = 60039;


		DataOutputStream sp;
		DataInputStream rd;



		private const int DEFAULT_DECIMAL_FACTOR = 10000;

		// One pair per thread: SetArrayToWrite is static, so calls on different instances may overlap.
		[ThreadStatic]
		static uint value, temp;

		/// <summary>
		/// Computes the Modbus RTU CRC-16 (initial value 0xFFFF, reflected polynomial 0xA001) over
		/// every byte except the last two, which are the CRC slot itself. The message must be at
		/// least 2 bytes long. The result comes back low byte first in CRC[0], the order it is sent
		/// on the wire.
		/// </summary>
		void GetCRC(byte[] message, ref byte[] CRC)
		{
			//Function expects a modbus message of any length as well as a 2 byte CRC array in which to 
			//return the CRC values:

			ushort CRCFull = 0xFFFF;
			byte CRCHigh = 0xFF, CRCLow = 0xFF;
			char CRCLSB;


			// Frames passed in always include the 2-byte CRC slot, which is excluded from the sum.
			const int REMOVE_CRC_SIZE = 2; // last bytes

			int LENGTH = message.Length - REMOVE_CRC_SIZE;

			for (int i = 0; i < LENGTH; i++)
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
			CRC[1] = CRCHigh = (byte)((CRCFull >> 8) & 0xFF);
			CRC[0] = CRCLow = (byte)(CRCFull & 0xFF);
		}

		/// <summary>
		/// Writes the modbus message and fills in the CRC
		/// according to MODBUS protocol.
		/// </summary>
		void BuildMessage(byte address, byte type, ushort start, ushort registers, ref byte[] message)
		{
			//Array to receive CRC bytes:
			byte[] CRC = new byte[2];

			message [0] = address;
			message [1] = type;

			message [2] = (byte)(start >> 8);
			message [3] = (byte)start;

			message [4] = (byte)(registers >> 8);
			message [5] = (byte)registers;

			// Fill in CRC bytes
			GetCRC(message, ref CRC);

			// CRC low byte goes first, as Modbus RTU requires.
			message [message.Length - 2] = CRC [0];
			message [message.Length - 1] = CRC [1];
		}

		bool CheckResponse(byte[] response)
		{
			// Calculate the CRC
			//Perform a basic CRC check:
			byte[] CRC = new byte[2];

			// Valid only when the whole buffer was filled. A short read leaves zeros at the end,
			// and the check then fails, save for a whole exception reply (function code with its
			// top bit set): its CRC still matches with zeros after it, so it is refused here.
			if ((response[1] & 0x80) != 0)
				return false;
			GetCRC(response, ref CRC);

			//If the calculated CRC matches, the function returns True.
			if ((CRC[0] == response[response.Length - 2]) && (CRC[1] == response[response.Length - 1]))
				return true;
			
			return false;
		}
		/// <summary>
		/// C H A N G E   I N P U T   T H E R M O C O U P L E   C O L D   J U N C T I O N   
		/// C O M P E N S A T I O N   T E M P E R A T U R E 
		/// </summary>
		/// <param name="cJCTemp"></param>
		internal void ChangeInputThermoCoupleCJCCompensationTemperature(float cJCTemp, DataInputStream rdBytes,
			DataOutputStream wrBytes)
		{
			// _writeRetries is an instance field shared by every Change method. Each call resets
			// it before looping.
			_writeRetries = 0;

			// transform in a integral value
			int intValue = Convert.ToInt32(cJCTemp * Math.Pow(10, 1)); // Always 1
			short[] values = new short[2];
			// Sent as two registers, high part then low byte. 235 becomes [0, 235], and 300
			// becomes [1, 44].
			values[0] = (short)(intValue >> 8);
			values[1] = (short)(intValue & 0xFF);

			lock (_locker)
				do
				{
					if (WriteMultipleRegisters(1, Convert.ToUInt16(INPUT_THERMOCOUPLE_CJC_TEMP_REGISTER), 2, values,
						wrBytes, rdBytes))
						break;
				} while (++_writeRetries < MAX_RETRIES);
			// Reached only after MAX_RETRIES consecutive attempts that all failed.
			if (_writeRetries >= MAX_RETRIES)
				throw new Exception("TOO MUCH RETRIES");
		}

		/// <summary>
		/// C H A N G E  O U T P U T   R T D   T Y P E
		/// </summary>
		/// <param name="typeCode"></param>
		internal void ChangeOutputRTDType(int typeCode, DataInputStream rdBytes, DataOutputStream wrBytes)
		{
			_writeRetries = 0;

			lock (_locker)
				do
				{
					if (
						WriteMultipleRegisters(1, Convert.ToUInt16(OUTPUT_RTD_TYPE_REGISTER), 1,
							new short[] { (short)typeCode }, wrBytes, rdBytes))
						break;
				} while (++_writeRetries < MAX_RETRIES);
			if (_writeRetries >= MAX_RETRIES)
				throw new Exception("TOO MUCH RETRIES");
		}

		/// <summary>
		/// C H A N G E   I N P U T   R T D   T Y P E
		/// </summary>
		/// <param name="typeCode"></param>
		internal void ChangeInputRTDType(int[] typeCode, DataInputStream rdBytes, DataOutputStream wrBytes)
		{
			_writeRetries = 0;

			lock (_locker)
				do
				{
					if (
						WriteMultipleRegisters(1, Convert.ToUInt16(INPUT_RTD_TYPE_REGISTER), 2,
							new short[] { (short)typeCode[0], (short)typeCode[1] }, wrBytes, rdBytes))
						break;
				} while (++_writeRetries < MAX_RETRIES);
			if (_writeRetries >= MAX_RETRIES)
				throw new Exception("TOO MUCH RETRIES");
		}

		/// <summary>
		/// C H A N G E  O U T P U T  T H E R M O C O U P L E  M O D E
		/// </summary>
		/// <param name="cjcCompensationMode"></param>
		internal void ChangeOutputThermoCoupleMode(CJCEnum cjcCompensationMode, DataInputStream rdBytes,
			DataOutputStream wrBytes)
		{
			_writeRetries = 0;

			lock (_locker)
				do
				{
					if (WriteMultipleRegisters(1, Convert.ToUInt16(OUTPUT_THERMOCOUPLE_MODE_REGISTER), 1,
						new short[] { (short)cjcCompensationMode }, wrBytes, rdBytes))
						break;
				} while (++_writeRetries < MAX_RETRIES);
			if (_writeRetries >= MAX_RETRIES)
				throw new Exception("TOO MUCH RETRIES");
		}

		/// <summary>
		/// C H A N G E  O U T P U T  T H E R M O C O U P L E  T Y P E
		/// </summary>
		/// <param name="typeCode"></param>
		internal void ChangeOutputThermoCoupleType(int typeCode, DataInputStream rdBytes, DataOutputStream wrBytes)
		{
			_writeRetries = 0;

			lock (_locker)
				do
				{
					if (
						WriteMultipleRegisters(1, Convert.ToUInt16(OUTPUT_THERMOCOUPLE_SELECT_REGISTER), 1,
							new short[] { (short)typeCode }, wrBytes, rdBytes))
						break;
				} while (++_writeRetries < MAX_RETRIES);
			if (_writeRetries >= MAX_RETRIES)
				throw new Exception("TOO MUCH RETRIES");
		}

		/// <summary>
		/// C H A N G E   I N P U T  T H E R M O C O U P L E  M O D E
		/// </summary>
		/// <param name="cjcCompensationMode"></param>
		internal void ChangeInputThermoCoupleMode(CJCEnum cjcCompensationMode, DataInputStream rdBytes,
			DataOutputStream wrBytes)
		{
			_writeRetries = 0;

			lock (_locker)
				do
				{
					if (WriteMultipleRegisters(1, Convert.ToUInt16(INPUT_THERMOCOUPLE_MODE_REGISTER), 1,
						new short[] { (short)cjcCompensationMode }, wrBytes, rdBytes))
						break;
				} while (++_writeRetries < MAX_RETRIES);
			if (_writeRetries >= MAX_RETRIES)
				throw new Exception("TOO MUCH RETRIES");
		}

		/// <summary>
		/// C H A N G E  I N P U T  T H E R M O C O U P L E  T Y P E
		/// </summary>
		/// <param name="typeCode"></param>
		internal void ChangeInputThermoCoupleType(int typeCode, DataInputStream rdBytes, DataOutputStream wrBytes)
		{
			_writeRetries = 0;

			lock (_locker)
				do
				{
					if (
						WriteMultipleRegisters(1, Convert.ToUInt16(INPUT_THERMOCOUPLE_SELECT_REGISTER), 1,
							new short[] { (short)typeCode }, wrBytes, rdBytes))
						break;
				} while (++_writeRetries < MAX_RETRIES);
			if (_writeRetries >= MAX_RETRIES)
				throw new Exception("TOO MUCH RETRIES");
		}

		/// <summary>
		/// Writes a '16' (0x10, write multiple registers) command from modbus to the serial write port.
		/// </summary>
		/// <returns></returns>
		public bool WriteMultipleRegisters(Byte address, UInt16 start, UInt16 registers, short[] values, DataOutputStream sp,
			DataInputStream rd)
		{
			// Command for writting multiple registers
			const Byte FUNCTION_CODE = 16; // 0x10 function code for writting multiple q registers 
			const Int32 OUTBOUND_PACKAGE_HEADER_SIZE = 9;

			var _command = new Byte[OUTBOUND_PACKAGE_HEADER_SIZE + 2 * registers];

			// Values to write
			_command[6] = (byte)(registers * 2);

			// Data and byte count must be in place before BuildMessage runs, because the CRC
			// covers every byte except the final two. Each short goes out high byte first: 0x04D2
			// becomes 0x04, 0xD2.
			for (int i = 0; i < registers; i++)
			{
				_command[7 + 2 * i] = (byte)((values[i] >> 8) & 0xFF);
				_command[8 + 2 * i] = (byte)((values[i] >> 0) & 0xFF);
			}

			//Response to a write command is normally an echo with no data
			Byte[] response = new Byte[8];
			BuildMessage(address, FUNCTION_CODE, start, registers, ref _command);

			try
			{
				// Drops stale bytes left in the input buffer so the next Read sees only the reply
				// to this frame.
				rd.SkipBytes(rd.Available());
				sp.Write(_command);
				sp.Flush();
				// Gives the block time to answer before a single Read. Read may return fewer bytes
				// than the buffer holds.
				Thread.Sleep(150);

				// Taken only when the whole 8-byte echo came with its CRC; an error reply, a short
				// one or a corrupt one is a failed write, which the caller retries.
				return rd.Read(response) == response.Length && CheckResponse(response);
			}
			catch (Exception _WriteError)
			{
				// An exception while sending or reading is a failed write as well.
				_modbusStatus = Convert.ToInt32(ModbusState.WRITE_ERROR);
				LastError = _WriteError.Message;
				return false;
			}
		}

		/// <summary>
		/// Reads holding registers (function code 3) into values.
		/// </summary>
		/// <returns></returns>
		public bool ReadRegisters(Byte address, UInt16 start, UInt16 registers, ref short[] values, DataOutputStream sp,
			DataInputStream rd)
		{
			// A read request is always 8 bytes: address, function, start, count and CRC.
			Byte[] _command = new Byte[8];
			Byte[] _response;
			const Byte FUNCTION_CODE = 3;
			// A read reply is address, function and byte count, then 2 bytes per register, then
			// the CRC: 5 + 2n bytes.
			_response = new Byte[5 + 2 * registers];
			BuildMessage(address, FUNCTION_CODE, start, registers, ref _command);
			try
			{
				sp.Write(_command);
				sp.Flush();
				Thread.Sleep(400);
				rd.Read(_response);
			}
			catch (Exception ex)
			{
				_modbusStatus = Convert.ToInt32(ModbusState.READ_ERROR);
				LastError = ex.Message;
				return false;
			}
			if (CheckResponse(_response))
			{
				// The number of registers decoded follows the response length, so values must hold
				// at least that many.
				for (int i = 0; i < ((_response.Length - 5) / 2); i++)
				{
					// Rebuilds each register from its high and low byte in 16-bit arithmetic. For
					// example, 0x01 and 0x2C give 300.
					values[i] = _response[(2 * i) + 3];
					values[i] <<= 8;
					values[i] += _response[(2 * i) + 4];
				}
				// _modbusStatus records the last outcome, success or the kind of error.
				_modbusStatus = Convert.ToInt32(ModbusState.READ_SUCCESS);
				return true;
			}
			_modbusStatus = Convert.ToInt32(ModbusState.CRC_ERROR);
			return false;
		}

		/// <summary>
		/// Combines four byte-registers ending at index start, most significant first, then divides
		/// by conversionFactor. start must be at least 3.
		/// </summary>
		private float ConvertFromByteArrayToSingle(short[] array, int start, int conversionFactor)
		{
			float resultValue =
				Convert.ToSingle(array[start + 0] + array[start - 1] * 256 + array[start - 2] * 65536 +
					 array[start - 3] * 16777216);

			resultValue /= conversionFactor;

			return resultValue;
		}

		/// <summary>
		/// Returns false instead of throwing if the split fails. _int32AsByteArrayToWrite then
		/// keeps its previous contents.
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

		/// <summary>
		/// Splits a 32-bit value into four registers that each hold one byte, most significant
		/// first. Negative values are first mapped to their two's-complement unsigned form. The
		/// (byte) cast keeps only the low 8 bits of each quotient. For example, 1234 = 0x000004D2
		/// becomes [0, 0, 4, 0xD2, 1]. dataArray needs at least 5 elements.
		/// </summary>
		public static void SetArrayToWrite(int valueAsInt32, ref short[] dataArray)
		{
			value = valueAsInt32 < 0 ?
				Convert.ToUInt32(valueAsInt32 + 0xFFFFFFFF + 0x00000001) :
				Convert.ToUInt32(valueAsInt32);

			temp = value % (0x1000000u);
			dataArray[0] = (byte)((value) / (0x01000000u));

			temp = value % (0x10000u);
			dataArray[1] = (byte)((value) / (0x00010000u));

			temp = value % (0x100u);
			dataArray[2] = (byte)((value) / (0x00000100u));

			// temp holds value % 0x100 at this point, which is the least significant byte.
			dataArray[3] = (byte)temp;
			// The fifth register is the decimal-place count, so the block reads 1234 as 123.4.
			dataArray[4] = 1; // Decimal place for OB analog gauges.
		}

		/// <summary>
		/// C H A N G E   O U T P U T   T Y P E
		/// </summary>
		/// <param name="newOutput"></param>
		internal void ChangeOutputType(int newOutput, DataInputStream rdBytes, DataOutputStream wrBytes)
		{
			_writeRetries = 0;

			lock (_locker)
				do
				{
					if (WriteMultipleRegisters(1, Convert.ToUInt16(OUTPUT_SELECT_REGISTER), 1, new short[] { (short)newOutput }, wrBytes, rdBytes))
						break;
				} while (++_writeRetries < MAX_RETRIES);
			if (_writeRetries >= MAX_RETRIES)
				throw new Exception("TOO MUCH RETRIES");
		}

		/// <summary>
		/// C H A N G E   I N P U T  T Y P E 
		/// </summary>
		/// <param name="valor"></param>
		public void ChangeInputType(int valor, DataInputStream rd, DataOutputStream sp)
		{
			_writeRetries = 0;

			lock (_locker)
				do
				{
					if (WriteMultipleRegisters(1, Convert.ToUInt16(INPUT_SELECT_REGISTER), 1, new short[] { (short)valor }, sp, rd))
						break;
				} while (++_writeRetries < MAX_RETRIES);
			if (_writeRetries >= MAX_RETRIES)
				throw new Exception("TOO MUCH RETRIES");
		}

		/// <summary>
		/// Writes the setpoint
		/// </summary>
		/// <param name="valor"></param>
		public void WriteSetPoint(int valor, DataOutputStream sp, DataInputStream rd)
		{
			int _retryWriteAttempt = 0;

			lock (_locker)
			{
				// Fills the shared _int32AsByteArrayToWrite, which is then sent as the 5 setpoint
				// registers; under the lock, so another call cannot refill it before it is sent.
				PrepareArrayValues(valor);
				do
				{
					if (WriteMultipleRegisters(1, Convert.ToUInt16(SETPOINT_REGISTER), 5, _int32AsByteArrayToWrite, sp, rd))
						break;
				} while (++_retryWriteAttempt < MAX_RETRIES);

				// Held inside the lock so that no other frame reaches the block for 500 ms after
				// the setpoint write.
				Thread.Sleep(500);
			}
			if (_retryWriteAttempt >= MAX_RETRIES)
				throw new Exception("TOO MUCH RETRIES");
		}

		public float ReadOutputValue(DataOutputStream sp, DataInputStream rd, int decimals)
		{
			if (sp == null)
				return -99;

			this.sp = sp;

			Byte[] _command = new Byte[8];
			const Byte FUNCTION_CODE = 3;

			var _data = new short[5];

			var response = new Byte[15];
			// Reads 5 registers from the setpoint address: four value bytes and the decimal-place
			// register.
			BuildMessage(1, FUNCTION_CODE, SETPOINT_REGISTER, 5, ref _command);
			lock (_locker)
			{
				try
				{
					rd.SkipBytes(rd.Available());
					sp.Write(_command);
					sp.Flush();

					// Waits 700 ms.
					Thread.Sleep(700);
					rd.Read(response);
				}
				catch (Exception e)
				{
					_modbusStatus = Convert.ToInt32(ModbusState.READ_ERROR);
					LastError = e.Message;
					return 0.0F;
				}

				if (CheckResponse(response))
				{
					for (int i = 0; i < ((response.Length - 5) / 2); i++)
					{
						_data[i] = response[(2 * i) + 3];
						_data[i] <<= 8;
						_data[i] += response[(2 * i) + 4];
					}

					// Each register carries one byte of the 32-bit value, most significant first.
					// [0, 0, 4, 0xD2] gives 1234. With decimals = 1 this returns 123.4. The scale
					// comes from the argument, not from the fifth register.
					var intValue = _data[3] + _data[2] * 0x100 + _data[1] * 0x10000 + _data[0] * 0x1000000;
					var localResult = intValue / (float)Math.Pow(10, decimals);

					_modbusStatus = Convert.ToInt32(ModbusState.READ_SUCCESS);
					return localResult;
				}
			}
			_modbusStatus = Convert.ToInt32(ModbusState.CRC_ERROR);
			return 0.0F;
		}

		/// <summary>
		/// Counts consecutive read exceptions, shared by ReadProbeValue and ReadInputValue. A valid
		/// CRC reply resets it to zero.
		/// </summary>
		int readError;

		/// <summary>
		/// READ PROBE VALUE
		/// </summary>
		public float ReadProbeValue(DataOutputStream sp, DataInputStream rd)
		{

			// Returns -99 when no output stream is given, before any frame is sent.
			if (sp == null)
				return -99;

			this.sp = sp;

			Byte[] _command = new Byte[8];
			const Byte FUNCTION_CODE = 3;

			var data = new short[5];

			var response = new Byte[15];
			// Five registers: four value bytes plus a decimal-place count.
			BuildMessage(1, FUNCTION_CODE, PROBE_READ_REGISTER, 5, ref _command); // It is a 5 int
			lock (_locker)
			{
				try
				{
					rd.SkipBytes(rd.Available());
					sp.Write(_command);
					sp.Flush();

					Thread.Sleep(250);
					rd.Read(response);
				}
				catch (Exception e)
				{
					_modbusStatus = Convert.ToInt32(ModbusState.READ_ERROR);
					LastError = e.Message;
					// The fifth consecutive exception is rethrown. Earlier ones return
					// float.MinValue so the caller can skip that sample. CRC failures do not
					// count.
					if (++readError > 4)
						throw new Exception("READ ERROR");
					return float.MinValue;
				}

				if (CheckResponse(response))
				{
					readError = 0;
					for (int i = 0; i < ((response.Length - 5) / 2); i++)
					{
						data[i] = response[(2 * i) + 3];
						data[i] <<= 8;
						data[i] += response[(2 * i) + 4];
					}

					var intValue = data[3] + data[2] * 0x100 + data[1] * 0x10000 + data[0] * 0x1000000;
					// data[4] is the decimal-place count sent by the block. Registers [0, 0, 4,
					// 0xD2, 2] give 12.34.
					var localResult = intValue / (float)Math.Pow(10, data[4]);

					_modbusStatus = Convert.ToInt32(ModbusState.READ_SUCCESS);
					return localResult;
				}
			}
			_modbusStatus = Convert.ToInt32(ModbusState.CRC_ERROR);
			// float.MinValue marks a reply that failed the CRC check.
			return float.MinValue;
		}

		/// <summary>
		/// READ INPUT VALUE
		/// </summary>
		public float ReadInputValue(DataOutputStream sp, DataInputStream rd)
		{
			if (sp == null)
				return -99;

			this.sp = sp;
			Byte[] _command = new Byte[8];
			const Byte FUNCTION_CODE = 3;

			var data = new short[5];

			var response = new Byte[15];
			BuildMessage(1, FUNCTION_CODE, FIRST_READ_REGISTER, 5, ref _command); // It is a 5 int
			lock (_locker)
			{
				try
				{
					rd.SkipBytes(rd.Available());
					sp.Write(_command);
					sp.Flush();

					Thread.Sleep(250);
					rd.Read(response);
				}
				catch (Exception e)
				{
					_modbusStatus = Convert.ToInt32(ModbusState.READ_ERROR);
					LastError = e.Message;
					if (++readError > 4)
						throw new Exception("READ ERROR");
					return float.MinValue;
				}

				if (CheckResponse(response))
				{
					readError = 0;
					for (int i = 0; i < ((response.Length - 5) / 2); i++)
					{
						data[i] = response[(2 * i) + 3];
						data[i] <<= 8;
						data[i] += response[(2 * i) + 4];
					}

					var intValue = data[3] + data[2] * 0x100 + data[1] * 0x10000 + data[0] * 0x1000000;
					// Same layout as the probe read: four byte-registers followed by a
					// decimal-place count.
					var localResult = intValue / (float)Math.Pow(10, data[4]); // It is a 5 int

					_modbusStatus = Convert.ToInt32(ModbusState.READ_SUCCESS);
					return localResult;
				}
			}
			_modbusStatus = Convert.ToInt32(ModbusState.CRC_ERROR);
			return float.MinValue;
		}
	}
}
