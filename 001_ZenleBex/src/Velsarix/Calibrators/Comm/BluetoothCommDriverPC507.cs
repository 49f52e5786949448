/*
 * Connects to a paired Bluetooth device over RFCOMM and routes read and change requests through a
 * ModbusPRPC507 object, which writes and parses the frames on the socket streams. GetBluetoothConn
 * must have returned true before other calls, because BthSocket and the streams are used
 * unchecked. A single lock keeps requests from overlapping on those streams. Destroy releases the
 * writer, reader, socket and device and sets them to null, so the same object can connect again.
 */
using System;
using Java.IO;
using Android.OS;
using Android.Bluetooth;
using ZenleBex;
using Java.Util;
using System.Threading;
namespace Velsarix.Calibrators.Comm
{
	public class BluetoothCommDriverPC507
	{
		private DataOutputStream wrBytes;
		private DataInputStream rdBytes;
		private BluetoothSocket BthSocket;
		private BluetoothDevice device;
		private bool _read;
		/// <summary>
		/// Receives the driver's streams on every call; the driver itself keeps only the connection
		/// and the lock.
		/// </summary>
		private ModbusPRPC507 _modbus = new ModbusPRPC507();
		/// <summary>
		/// One lock for all requests, so a read and a change request never use the streams at the
		/// same time.
		/// </summary>
		private object _locker = new object();
		public event EventHandler<EventArgs> ValueRead;

		public void Destroy()
		{
			if (wrBytes != null)
			{
				try
				{
					// A dropped link makes these throw; the error is ignored so the reader and the
					// socket are still closed.
					wrBytes.Flush();
					wrBytes.Close();
				}
				catch (Exception e)
				{

				}
				wrBytes.Dispose();
				wrBytes = null;
			}
			if (rdBytes != null)
			{
				try
				{
					this.rdBytes.SkipBytes(this.rdBytes.Available());
				}
				catch (Exception e)
				{

				}
				rdBytes.Close();
				rdBytes.Dispose();
				rdBytes = null;
			}
			if (this.BthSocket != null)
			{
				this.BthSocket.Close();
				this.BthSocket.Dispose();
				BthSocket = null;
			}
			if (this.device != null)
			{
				this.device.Dispose();
				this.device = null;
			}
		}

		public BluetoothCommDriverPC507()
		{

		}
		public DataOutputStream GetOutputStream()
		{
			return this.wrBytes;
		}
		public DataInputStream GetInputStream()
		{
			return this.rdBytes;
		}
		public void WriteMessage(string Message)
		{

			short[] buf = new short[4];

		}
		public float GetInputValue()
		{
			lock (_locker)
			{
				// Without a link this returns float.MinValue and sends nothing.
				if (BthSocket.IsConnected)
				{
					return _modbus.ReadInputValue(wrBytes, rdBytes);
				}
				else
					return float.MinValue;
			}
		}
		public float GetOutputValue(int decimals)
		{
			lock (_locker)
			{
				// The no-link value here is -99, unlike GetInputValue.
				if (BthSocket.IsConnected)
				{
					return _modbus.ReadOutputValue(wrBytes, rdBytes, decimals);
				}
				else
					return -99;
			}
		}
		public void ChangeSetPoint(string setPoint, int decimalPlaces)
		{
			lock (_locker)
			{
				// The text is parsed invariantly, a comma taken as a point, and then scaled by
				// 10^decimalPlaces before writing.
				var value = Convert.ToSingle(setPoint.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture) * Math.Pow(10, decimalPlaces);

				// Rounded to the nearest whole number, so rounding error in the float product loses no unit.
				int valueToWrite = Convert.ToInt32(value);
				// For example, "1,25" with 2 decimal places becomes 1.25, then 125.0, and 125 is
				// written.
				_modbus.WriteSetPoint(valueToWrite, wrBytes, rdBytes);
			}
		}
		public void ChangeInputType(int newInput)
		{
			lock (_locker)
			{
				// The reader comes before the writer in the change calls, the reverse of the read
				// calls.
				_modbus.ChangeInputType(newInput, rdBytes, wrBytes);
			}
		}
		public void ChangeOutputType(int newOutput)
		{
			lock (_locker)
			{
				_modbus.ChangeOutputType(newOutput, rdBytes, wrBytes);
			}

		}


		public bool GetBluetoothConn(String name)

		{
			try

			{

				var adapter = BluetoothAdapter.DefaultAdapter;

				if (adapter == null)

				{
					return false; //éste dispositivo no tiene bluetooth

				}

				// With these 300 ms pauses, a successful call blocks for at least 1.2 s plus the
				// connect time.
				Thread.Sleep(300);


				// The first bonded device whose name contains the text, ignoring case, is used, so
				// "abc" matches "XABC-1". Unpaired devices are never found.
				foreach (var dev in adapter.BondedDevices)

				{
					if (dev.Name.ToUpper().IndexOf(name.ToUpper()) >= 0)

					{
						device = dev;

						break;
					}
				}

				if (device == null)
				{
					return false;
				}


				Thread.Sleep(300);

				// The standard Serial Port Profile UUID, naming the serial-port service on the
				// device.
				var BTUuid = UUID.FromString("00001101-0000-1000-8000-00805f9b34fb");
				// API level 10 and up use the insecure socket, which needs no authenticated link.
				if ((int)Android.OS.Build.VERSION.SdkInt >= 10)
				{
					BthSocket = device.CreateInsecureRfcommSocketToServiceRecord(BTUuid);
				}

				else
				{
					BthSocket = device.CreateRfcommSocketToServiceRecord(BTUuid);
				}


				if (BthSocket != null)
				{
					Thread.Sleep(300);
					// A failed connect throws into the catch below, which closes the socket and
					// returns false.
					BthSocket.Connect();
					Thread.Sleep(300);
					if (BthSocket.IsConnected)
					{
						wrBytes = new DataOutputStream(BthSocket.OutputStream);
						rdBytes = new DataInputStream(BthSocket.InputStream);
						return true;
					}
					else
						return false;
				}
				else
					return false;

			}

			catch (Exception e)

			{
				// A socket whose Connect threw is closed, so none is left open.
				BthSocket?.Close();
				return false;

			}

		}

		internal void ChangeThermoCoupleType(int typeCode)
		{
			lock (_locker)
			{
				_modbus.ChangeInputThermoCoupleType(typeCode, rdBytes, wrBytes);
			}
		}

		internal void ChangeThermoCoupleCJCMode(CJCEnum cjcCompensationMode)
		{
			lock (_locker)
			{
				_modbus.ChangeInputThermoCoupleMode(cjcCompensationMode, rdBytes, wrBytes);
			}
		}

		internal void ChangeThermoCoupleCJCOutputTemperature(float cJCTemp)
		{
			lock (_locker)
			{
				_modbus.ChangeOutputThermoCoupleCJCCompensationTemperature(cJCTemp, rdBytes, wrBytes);
			}
		}

		internal void ChangeThermoCoupleOutputType(int typeCode)
		{
			lock (_locker)
			{
				_modbus.ChangeOutputThermoCoupleType(typeCode, rdBytes, wrBytes);
			}
		}

		internal void ChangeThermoCoupleOutputCJCMode(CJCEnum cjcCompensationMode)
		{
			lock (_locker)
			{
				_modbus.ChangeOutputThermoCoupleMode(cjcCompensationMode, rdBytes, wrBytes);
			}
		}

		internal void ChangeThermoresistanceType(int[] typeCode)
		{
			lock (_locker)
			{
				_modbus.ChangeInputRTDType(typeCode, rdBytes, wrBytes);
			}
		}

		internal void ChangeOutputThermoResistanceType(int typeCode)
		{
			lock (_locker)
			{
				_modbus.ChangeOutputRTDType(typeCode, rdBytes, wrBytes);
			}
		}
	}
}
