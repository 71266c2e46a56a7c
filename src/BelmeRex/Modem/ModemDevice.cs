/*
 * Drives one modem over a Modbus channel as a polled state machine. A caller invokes WorkLoop
 * repeatedly, and each call runs one step of the handler for _machineState, then advances
 * _machineSubState or switches state through GotoStateMachine. Identification reads the version
 * block. ReadParams loads manufacture data, settings, status, battery setup and archive info.
 * Monitoring then polls status at the ReadoutTout interval and dispatches queued work: parameter
 * writes, archive reads, a flowmeter read through BLE transit and firmware upload. Register reads
 * land in the shared _data.MemoryMap image at byte offset address*2, writes that need rights first
 * raise the device access level, and while a dialog is open the loop thread waits and keeps the
 * link busy with one-register reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Windows;

using System.Runtime.InteropServices;

using BelmeRex;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Controls;

namespace BelmeRex.Modem
{
	/// <summary>
	/// Per-device driver object. Its fields hold the state machine position, request flags that
	/// other code sets through setters, the write queue and the cached device data; WorkLoop and
	/// its handlers read and change all of these one step at a time.
	/// </summary>
	class ModemDevice
	{
		public const float BatCapacityDefault = 14f;

		#region Identification
		/// <summary>
		/// Cached user password. WriteOneParam and WorkLoop_UpdateFirmware try it before prompting,
		/// clear it when the device still lacks the password bit afterwards, and store a prompted
		/// password only when it actually granted that bit.
		/// </summary>
		public string StrUserPassword { get { return _strUserPassword; } set { _strUserPassword = value; } }
		/// <summary>
		/// Set true when ReadParams finishes and false by ResetStateMachine. While false, the next
		/// ReadParams completion captures the serial into _lastSerial.
		/// </summary>
		public bool WasConnected	{ get { return _wasConnected; } set { _wasConnected = value; } }
		private bool _wasConnected = false;
		/// <summary>
		/// Serial captured on the first full read after a reset. Each finished monitoring pass
		/// compares the current serial against it to notice that a different device now answers.
		/// </summary>
		private uint _lastSerial;
		/// <summary>
		/// Set to Busy at the start of every WorkLoop call. Only WorkLoop_MonitoringEx sets it back
		/// to NotOccupied, and only when it finds nothing to do on that call.
		/// </summary>
		private ModemDevice.tWorkLoopState _workLoopState = ModemDevice.tWorkLoopState.NotOccupied;
		internal ModemDevice.tWorkLoopState WorkLoopState { get { return _workLoopState; } }
		/// <summary>
		/// Localized driver name that NotifyInformation puts in front of every information message.
		/// </summary>
		internal string StrName { get { return CommonNamespace.StringProvider.GetString("ModemDeviceDriver_Name"); } }
		#endregion
		private string _strUserPassword = "";
		#region Timing
		/// <summary>
		/// Inclusive register range from StartAddr to EndAddr, used by
		/// AddDebugParametersToAddrDiapason to merge requested ranges into request windows.
		/// </summary>
		private class ModbusAddrDiap
		{
			private ushort _startAddr = 0;
			private ushort _endAddr = 0;

			public ushort StartAddr { get { return _startAddr; } set { _startAddr = value; } }
			public ushort EndAddr { get { return _endAddr; } set { _endAddr = value; } }

			public ModbusAddrDiap(ushort startAddr, ushort endAddr)
			{
				_startAddr = startAddr;
				_endAddr = endAddr;
			}
		}
		#endregion

		#region TransactionID
		/// <summary>
		/// Static, so all instances share one counter. It is passed by ref into ReadWriteModbus_48,
		/// which receives it for each combined read/write transaction.
		/// </summary>
		private static ushort _transactionId = 1;
		#endregion

		#region Task
		/// <summary>
		/// A new or reset object always begins with Identification, because the version block must
		/// be known before anything else is read.
		/// </summary>
		private ModemDevice.tState _machineState = ModemDevice.tState.Identification;
		/// <summary>
		/// Step within the current state. GotoStateMachine resets it to 0. The flowmeter and
		/// firmware handlers use 255 as their common finishing step, so failures can jump straight
		/// to cleanup.
		/// </summary>
		private int _machineSubState = 0;
		private byte[] _rtcarray = new byte[6];

		/// <summary>
		/// True from the start of a monitoring pass (substate 0) until WorkLoop_Monitoring
		/// completes that pass, so readers can tell when status values are being refreshed.
		/// </summary>
		private bool _readCurrentInProgress = false;

		public bool ReadCurrentInProgress { get { return _readCurrentInProgress; } }

		/// <summary>
		/// Main window used for dialogs, electronic key operations, status text and connection
		/// notifications. Many call sites check it for null before use.
		/// </summary>
		private MainWindow _mainWnd;
		/// <summary>
		/// True while a user-requested task (archive read, flowmeter read, firmware update) is
		/// pending or running. Handlers clear it when they finish, and WorkLoop raises
		/// callOnFinishBusyOperation when it falls from true to false within a call.
		/// </summary>
		private bool _assigned4Task;
		internal bool Assigned4Task { get { return _assigned4Task; } }
		#endregion

		#region Slave
		/// <summary>
		/// Receives the registers read from the slave at network address 0 during the flowmeter
		/// sequence. The same object is passed to callOnReadFlowmeter at start and stop.
		/// </summary>
		private ModemDevice_MemoryMap _slaveMemoryMap = new ModemDevice_MemoryMap();
		public ModemDevice_MemoryMap SlaveMemoryMap { get { return _slaveMemoryMap; } }
		#endregion

		#region Write
		/// <summary>
		/// One queued parameter write: the descriptor, the boxed value, and the bytes
		/// WorkLoop_WriteParams encodes from that value before sending.
		/// </summary>
		internal class ModemDevice_WriteData
		{
			#region Param
			private ModemDevice_ParamsDescr.Param _param;
			public ModemDevice_ParamsDescr.Param Param { get { return _param; } set { _param = value; } }
			#endregion
			#region Value
			/// <summary>
			/// Its boxed runtime type must exactly match the type implied by Param.ValueType,
			/// otherwise WorkLoop_WriteParams drops the item. For example, a boxed int for a USHORT
			/// parameter is rejected.
			/// </summary>
			private object _value;
			public object Value { get { return _value; } set { _value = value; } }
			#endregion
			#region Bytearray
			/// <summary>
			/// Stays null until WorkLoop_WriteParams encodes Value. WriteOneParam and ModifyAccess
			/// then read it as the payload.
			/// </summary>
			private byte[] _bytearray;
			public byte[] ByteArray { get { return _bytearray; } set { _bytearray = value; } }
			#endregion

			#region CTOR
			public ModemDevice_WriteData()
			{
				_param = null;
				_value = null;
				_bytearray = null;
			}
			public ModemDevice_WriteData(ModemDevice_ParamsDescr.Param param, object value)
			{
				_param = param;
				_value = value;
				_bytearray = null;
			}
			#endregion
		}
		/// <summary>
		/// Batch handed to the Params4Write setter. Sender and Context are echoed back to
		/// callUpdateWriteParameters together with the items that failed to write.
		/// </summary>
		internal class ModemDevice_WriteDataParams
		{
			#region Params4Write
			private List<ModemDevice_WriteData> _params4Write = new List<ModemDevice_WriteData>();
			public List<ModemDevice_WriteData> Params4Write { get { return _params4Write; } set { _params4Write = value; } }
			#endregion

			#region Sender
			private Window _sender;
			public Window Sender { get { return _sender; } set { _sender = value; } }
			#endregion

			#region Context
			private object _context;
			public object Context { get { return _context; } set { _context = value; } }
			#endregion

			#region CTOR
			public ModemDevice_WriteDataParams()
			{
			}
			#endregion

			/// <summary>
			/// Empties the list and drops the window and context so the same object can carry a new
			/// batch.
			/// </summary>
			internal void Clear()
			{
				_params4Write.Clear();
				_context = null;
				_sender = null;
			}
		}
		#endregion

		#region Delegates
		/// <summary>
		/// Signatures of the callbacks the UI assigns to the public fields below. Every invocation
		/// in this class checks the field for null first, so an unassigned callback is simply
		/// skipped.
		/// </summary>
		public delegate bool CheckVersionPermittedDelegate(ModemDevice_Version version);
		public delegate void StartWriteParametersDelegate(ModemDevice_WriteData param);
		public delegate void UpdateParametersDelegate();
		public delegate void UpdateWriteParametersDelegate(List<ModemDevice_WriteData> paramsLeft, Window caller, object Context);
		public delegate AppSettings_Common GetAppSettings_CommonDelegate();
		/// <summary>
		/// Called with start_state when an archive read begins and stop_state when it ends or
		/// fails.
		/// </summary>
		public delegate void OnReadRegisterProcessDelegate(MainWindow.tState state);
		public delegate void OnReadAsyncArchInfoDelegate(ModemDevice_ArchAsyncInfo param);
		public delegate void OnReadRegisterDelegate(List<ModemDevice_RegisterRecord> param);
		/// <summary>
		/// Receives start_state or stop_state, whether the last flowmeter read succeeded, and the
		/// slave register image.
		/// </summary>
		public delegate void OnReadFlowmeterDelegate(MainWindow.tState state, bool result, ModemDevice_MemoryMap slaveMemoryMap);
		/// <summary>
		/// Reports bytes already written, bytes in the current block and total length. Finished and
		/// Result are true/true after a block is accepted, true/false after a block fails, and
		/// false/false just before a block is sent.
		/// </summary>
		public delegate void OnFirmwareUpdateStatusChangedHandler(uint FirmwareUpdateBinDataWritten, uint FirmwareUpdateBinDataToCopy, uint FirmwareUpdateBinDataLength, bool Finished, bool Result);
		public delegate void OnFinishBusyOperationDelegate();

		/// <summary>
		/// Optional gate run right after the version is read; returning false keeps the machine in
		/// Identification.
		/// </summary>
		public CheckVersionPermittedDelegate callCheckVersionPermitted;
		public UpdateParametersDelegate callUpdateParameters;
		public StartWriteParametersDelegate callStartWriteParameter;
		public UpdateWriteParametersDelegate callUpdateWriteParameters;
		public GetAppSettings_CommonDelegate callGetAppSettings_Common;
		public OnReadRegisterProcessDelegate callOnReadRegisterProcess;
		public OnReadAsyncArchInfoDelegate callOnReadAsyncArchInfo;
		public OnReadRegisterDelegate callOnReadRegister;
		public OnReadFlowmeterDelegate callOnReadFlowmeter;
		public OnFirmwareUpdateStatusChangedHandler callOnFirmwareUpdateStatusChanged;
		/// <summary>
		/// Called when WorkLoop catches an exception and whenever _assigned4Task drops from true to
		/// false during a call.
		/// </summary>
		public OnFinishBusyOperationDelegate callOnFinishBusyOperation;
		#endregion

		#region Params4Write
		/// <summary>
		/// Sender and context of the most recent batch. Each new batch replaces them even if
		/// earlier items are still queued.
		/// </summary>
		private Window _params4WriteCaller = null;
		private object _params4WriteCallerContext = null;
		/// <summary>
		/// Guards _params4Write, which the Params4Write setter fills. _params4WriteWork is used
		/// without the lock, by the work loop methods.
		/// </summary>
		private object _syncParams4Write = new object();
		/// <summary>
		/// Items taken out of _params4Write by WorkLoop_MonitoringEx. WorkLoop_WriteParams drains
		/// this list.
		/// </summary>
		private List<ModemDevice_WriteData> _params4WriteWork = new List<ModemDevice_WriteData>();
		private List<ModemDevice_WriteData> _params4Write = new List<ModemDevice_WriteData>();
		/// <summary>
		/// Appends rather than replaces, so several batches accumulate until WorkLoop_MonitoringEx
		/// moves them all into the work list in one step.
		/// </summary>
		internal ModemDevice_WriteDataParams Params4Write { set { lock (_syncParams4Write) {
					for (int i = 0; i < value.Params4Write.Count; i++)
					{ _params4Write.Add(value.Params4Write[i]); }
					_params4WriteCaller = value.Sender;
					_params4WriteCallerContext = value.Context;
				}
			}
		}
		#endregion

		#region AutorizationBuffer
		/// <summary>
		/// 20-byte authorization block. ReadAutorizationInfo fills it from the device and the main
		/// window transforms it with the electronic key. WriteAutorizationInfo then stamps bytes
		/// 16–19 with the current time and writes all of it back.
		/// </summary>
		private byte[] _autorizationArray = new byte[20];

		/// <summary>
		/// C runtime time(). It is called with 0, so nothing is stored through the pointer and only
		/// the returned seconds count is used.
		/// </summary>
		[DllImport("MSVCRT.DLL", EntryPoint = "time", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		private static extern uint time(uint dest);
		#endregion

		#region ReadEntireRegister

		/// <summary>
		/// Setting true also clears any pending stop and marks the object busy. Setting false only
		/// withdraws the request. The next idle WorkLoop_MonitoringEx call consumes the flag.
		/// </summary>
		public bool ReadEntireRegister { set { _readEntireRegister = value; if(value){ _stopReadRegister = false; _assigned4Task = true; } } }
		/// <summary>
		/// Same contract as ReadEntireRegister, but it leads to a read of the archive info block
		/// only.
		/// </summary>
		public bool ReadRegisterInfo { set { _readRegisterInfo = value; if (value) { _stopReadRegister = false; _assigned4Task = true; } } }
		/// <summary>
		/// Same contract as ReadEntireRegister, but the range to read is asked from the user first.
		/// </summary>
		public bool ReadPartialRegister { set { _readPartialRegister = value; if (value) { _stopReadRegister = false; _assigned4Task = true; } } }
		/// <summary>
		/// Polled in substate 1 of the entire and partial archive reads. When set, it ends the read
		/// after the current batch and is cleared again.
		/// </summary>
		public bool StopReadRegister { set { _stopReadRegister = value; } }
		private bool _readEntireRegister = false;
		private bool _readRegisterInfo = false;
		private bool _readPartialRegister = false;
		private bool _stopReadRegister = false;
		/// <summary>
		/// At most five records per request. _registerRecords is preallocated with exactly this
		/// many slots and reused for each batch.
		/// </summary>
		private const int _registerRecords_MaxToRead = 5;
		private ModemDevice_ValueType _valueType;
		private ModemDevice_RegisterRecord[] _registerRecords;
		private List<ModemDevice_RegisterRecord> _registerRecordsArray;
		/// <summary>
		/// Records still to fetch in the current archive read. It is counted down once per parsed
		/// record.
		/// </summary>
		private ushort _registerRecords_ToReadLeft = 0;
		/// <summary>
		/// Record number requested next. It is advanced after each parsed record using the
		/// archive's MaxCount as the wrap bound.
		/// </summary>
		private ushort _registerRecords_IdxToRead = 0;
		/// <summary>
		/// Record capacity reported by the archive info; it is the upper bound for advancing
		/// _registerRecords_IdxToRead.
		/// </summary>
		private ushort _registerRecords_MaxRecords = 0;
		public static int MaxRegisterRecords { get { return _registerRecords_MaxToRead; } }
		#endregion

		#region ReadFlowmeter
		/// <summary>
		/// Setting true marks the object busy. ReadParams also sets it on connection when the
		/// status reports GsmOn equal to 0.
		/// </summary>
		public bool ReadFlowmeter { set { _readFlowmeter = value; if (value) { _assigned4Task = true; } } }
		private bool _readFlowmeter = false;
		/// <summary>
		/// True only when the flowmeter sequence reached its last step and the transit-disable
		/// command succeeded.
		/// </summary>
		private bool _readFlowmeterResult = false;
		#endregion
		#region UpdateFirmware
		/// <summary>
		/// File read in substate 0 of the firmware update. An empty path or a missing file ends the
		/// update as failed.
		/// </summary>
		private string _firmwareUpdatePath = "";
		public string FirmwareUpdatePath { get { return _firmwareUpdatePath; } set { _firmwareUpdatePath = value; } }
		
		private bool _firmwareUpdateCmd = false;
		/// <summary>
		/// Setting true marks the object busy. The next idle WorkLoop_MonitoringEx call clears it
		/// and the result flag and enters UpdateFirmware.
		/// </summary>
		public bool FirmwareUpdateCmd { get { return _firmwareUpdateCmd; } set { _firmwareUpdateCmd = value; if (value) { _assigned4Task = true; } } }
		/// <summary>
		/// Set true only by WorkLoop_WriteFirmware once every byte has been sent. The final step
		/// shows it and passes it to the status callback.
		/// </summary>
		private bool _firmwareUpdateResult = false;
		public bool FirmwareUpdateResult { get { return _firmwareUpdateResult; } set { _firmwareUpdateResult = value; } }
		/// <summary>
		/// Whole firmware image loaded into memory. It is sent in blocks of up to 256 bytes.
		/// </summary>
		private byte[] _firmwareUpdateBinData = null;
		private uint _firmwareUpdateBinDataLength = 0;
		/// <summary>
		/// Bytes already accepted by the device. It is also the file offset of the next block and
		/// is put in each block header.
		/// </summary>
		private uint _firmwareUpdateBinDataWritten = 0;
		#endregion

		#region data
		/// <summary>
		/// Cached device data: the register image plus the typed blocks parsed from it.
		/// ResetStateMachine clears it.
		/// </summary>
		private ModemDevice_Data _data;
		internal ModemDevice_Data Data { get { return _data; } }
		#endregion

		#region CommParams
		/// <summary>
		/// Retry timeout passed to reads and combined read/writes. The constructor sets it to 1500.
		/// </summary>
		public int RepeatTout { get { return _repeatTout; } set { _repeatTout = value; } }
		/// <summary>
		/// Writes use the larger of RepeatTout and 10000. For example, 1500 gives 10000 and 12000
		/// gives 12000.
		/// </summary>
		public int RepeatTout4Write { get { if (_repeatTout >= 10000) { return _repeatTout; } else { return 10000; } } }
		public int RepeatCnt { get { return _repeatCnt; } set { _repeatCnt = value; } }
		/// <summary>
		/// Modbus slave address for every request. The flowmeter sequence temporarily replaces it
		/// with 0.
		/// </summary>
		public byte NetAddr { get { return _netAddr; } set { _netAddr = value; } }
		/// <summary>
		/// Interval in milliseconds between monitoring passes. WorkLoop_MonitoringEx overwrites it
		/// from the common app settings on each idle call.
		/// </summary>
		public int ReadoutTout { get { return _readoutTout; } set { _readoutTout = value; } }

		public const byte DEFAULT_MODEM_NET_ADDR = 245;
		public const byte DEFAULT_SLAVE_NET_ADDR = 0;

		private Communications.CommunicationProtocol _communicationProtocol;
		private CommonNamespace.ILogger _logger;
		private int _repeatTout = 0;
		private int _repeatCnt = 0;
		private byte _netAddr = 0;
		/// <summary>
		/// Holds the modem address while the flowmeter sequence talks to address 0. Every exit path
		/// of that sequence restores _netAddr from it.
		/// </summary>
		private byte _netAddrSaved = 0;
		private int _readoutTout = 1000;
		#endregion

		#region Exceptions
		/// <summary>
		/// Table from extension exception code to string key. Every Modbus call passes it so the
		/// protocol layer can turn such codes into _strLastError text.
		/// </summary>
		internal ProtocolNamespace.ModbusExtendErrors ExtErrors { get { return _extErrors; } }
		private ProtocolNamespace.ModbusExtendErrors _extErrors = new ProtocolNamespace.ModbusExtendErrors();

		/// <summary>
		/// Size limit passed to ReadWriteModbus_48 for the combined read/write function.
		/// </summary>
		public const int EXTENDED_MODBUS_SIZE = 350;

		/***эехтентид модбус эррорс***/
		public const byte nonstandart_error_modbus = 128;
		/// <summary>
		/// Codes 128–143 extend the standard Modbus exception codes. The constructor registers each
		/// one in _extErrors with its message key.
		/// </summary>
		public const byte ble_interface_only_error_modbus = 129;
		public const byte unavailable_when_gsm_active_error_modbus = 130;
		public const byte pass_access_needed_error_modbus = 131;
		public const byte key_button_access_needed_error_modbus = 132;
		public const byte button_access_needed_error_modbus = 133;
		public const byte abonent_inactive_error_modbus = 134;
		public const byte server_inactive_error_modbus = 135;
		public const byte command_is_executing_error_modbus = 136;
		public const byte invalid_sms_number_error_modbus = 137;
		public const byte firmware_update_forbidden_error_modbus = 138;
		public const byte only_one_sim_available_error_modbus = 139;
		public const byte gsm_task_active_error_modbus = 140;
		public const byte invalid_firmware_error_modbus = 141;
		public const byte invalid_firmware_crc_error_modbus = 142;
		public const byte firmware_update_in_progress_error_modbus = 143;

		#endregion

		#region Functions
		#region CTOR
		/// <summary>
		/// Sets default communication values (1500 ms retry timeout, 3 retries, address 0, 1000 ms
		/// readout), creates the data holders and preallocates the record slots. Then it resets the
		/// state machine and fills the extension error table.
		/// </summary>
		public ModemDevice(Communications.CommunicationProtocol communicationProtocol, CommonNamespace.ILogger logger, MainWindow mainWnd)
		{
			_communicationProtocol = communicationProtocol;
			_mainWnd = mainWnd;
			_strLastError = "";
			_logger = logger;
			_repeatTout = 1500;
			_repeatCnt = 3;
			_netAddr = 0;
			_readoutTout = 1000;
			_data = new ModemDevice_Data();
			_valueType = new ModemDevice_ValueType();
			// The slots are created once here and cleared and refilled on every archive batch, so
			// callbacks receive the same record objects each time.
			_registerRecords = new ModemDevice_RegisterRecord[MaxRegisterRecords];
			_registerRecordsArray = new List<ModemDevice_RegisterRecord>();
			_slaveMemoryMap = new ModemDevice_MemoryMap();
			for (int i = 0; i < _registerRecords.Length; i++)
			{
				_registerRecords[i] = new ModemDevice_RegisterRecord();
			}
			// Clears _data and all request flags and starts at Identification. This needs _data to
			// exist already, which the lines above ensure.
			ResetStateMachine();

			_extErrors.Add(nonstandart_error_modbus, "ModbusASTException_nonstandart_error_modbus");			
			_extErrors.Add(ble_interface_only_error_modbus, "ModbusASTException_ble_interface_only_error_modbus");			
			_extErrors.Add(unavailable_when_gsm_active_error_modbus, "ModbusASTException_unavailable_when_gsm_active_error_modbus");			
			_extErrors.Add(pass_access_needed_error_modbus, "ModbusASTException_pass_access_needed_error_modbus");			
			_extErrors.Add(key_button_access_needed_error_modbus, "ModbusASTException_key_button_access_needed_error_modbus");			
			_extErrors.Add(button_access_needed_error_modbus, "ModbusASTException_button_access_needed_error_modbus");			
			_extErrors.Add(abonent_inactive_error_modbus, "ModbusASTException_abonent_inactive_error_modbus");			
			_extErrors.Add(server_inactive_error_modbus, "ModbusASTException_server_inactive_error_modbus");			
			_extErrors.Add(command_is_executing_error_modbus, "ModbusASTException_command_is_executing_error_modbus");			
			_extErrors.Add(invalid_sms_number_error_modbus, "ModbusASTException_invalid_sms_number_error_modbus");			
			_extErrors.Add(firmware_update_forbidden_error_modbus, "ModbusASTException_firmware_update_forbidden_error_modbus");			
			_extErrors.Add(only_one_sim_available_error_modbus, "ModbusASTException_only_one_sim_available_error_modbus");			
			_extErrors.Add(gsm_task_active_error_modbus, "ModbusASTException_gsm_task_active_error_modbus");			
			_extErrors.Add(invalid_firmware_error_modbus, "ModbusASTException_invalid_firmware_error_modbus");			
			_extErrors.Add(invalid_firmware_crc_error_modbus, "ModbusASTException_invalid_firmware_crc_error_modbus");			
			_extErrors.Add(firmware_update_in_progress_error_modbus, "ModbusASTException_firmware_update_in_progress_error_modbus");			
		}
		#endregion

		#region Modbus exception extend
		/// <summary>
		/// Builds a readable list from the access level word. Bit 0x0001 adds the Pass text, 0x0002
		/// the Key text and 0x0004 the Lock text, joined by ", ". Zero returns the None text. A
		/// value with only other bits, such as 8, returns the Unknown text, and 3 returns "Pass,
		/// Key".
		/// </summary>
		internal static string GetStrAccessLevel(ushort AccessLevel)
		{
			string result = "";
			if (AccessLevel == 0)
			{
				return CommonNamespace.StringProvider.GetString("BrilatoDevice_AccessLevel_None");
			}
			if ((AccessLevel & 0x0001) != 0)
			{
				if (!result.Equals(""))
				{
					result += ", ";
				}
				result += CommonNamespace.StringProvider.GetString("BrilatoDevice_AccessLevel_Pass");
			}
			if ((AccessLevel & 0x0002) != 0)
			{
				if (!result.Equals(""))
				{
					result += ", ";
				}
				result += CommonNamespace.StringProvider.GetString("BrilatoDevice_AccessLevel_Key");
			}
			if ((AccessLevel & 0x0004) != 0)
			{
				if (!result.Equals(""))
				{
					result += ", ";
				}
				result += CommonNamespace.StringProvider.GetString("BrilatoDevice_AccessLevel_Lock");
			}
			if (result.Equals(""))
			{
				result = CommonNamespace.StringProvider.GetString("BrilatoDevice_AccessLevel_Unkn");
			}
			return result;
		}
		#endregion

		/// <summary>
		/// Joins the method prefix from GetMethodName with the message and reports it as a
		/// communication channel exception. Nothing happens without a logger.
		/// </summary>
		internal void NotifyException(string method, string exception)
		{
			if (_logger != null)
			{
				_logger.OnException(CommonNamespace.ILoggerDescription.ExceptionSource.CommunicationChannel, method + exception);
			}
		}

		/// <summary>
		/// Prefixes StrName and reports an information message when a logger exists.
		/// </summary>
		private void NotifyInformation(string message)
		{
			if (_logger != null)
			{
				_logger.OnInformation(CommonNamespace.ILoggerDescription.ExceptionSource.CommunicationChannel, StrName + " : " + message);
			}
		}

		#region LastError
		private string _strLastError;
		/// <summary>
		/// Read-and-clear. It returns the last protocol error text and empties it, or the localized
		/// "operation completed" text when no error was stored.
		/// </summary>
		internal string GetStrLastError()
		{
			string strResult = (_strLastError != "") ? _strLastError : CommonNamespace.StringProvider.GetString("OperationCompleted");
			_strLastError = "";
			return strResult;
		}
		#endregion

		/// <summary>
		/// Builds the log prefix from a reflected method. It drops everything up to the first
		/// space, which is the return type, and replaces a non-empty argument list with "...". For
		/// example, "Int32 Foo(Int32, System.String)" becomes "ModemDevice : Foo(...) : " and "Void
		/// Bar()" becomes "ModemDevice : Bar() : ".
		/// </summary>
		private string GetMethodName(MethodBase mb)
		{
			int idx;
			int idxS, idxE;
			string str = mb.ToString();

			idx = str.IndexOf(" ");
			if (idx != -1)
			{
				str = str.Remove(0, idx + 1);
			}
			idxS = str.IndexOf("(");
			idxE = str.IndexOf(")");
			if ((idxS != -1) && (idxE != -1) && (idxE > idxS))
			{
				str = str.Remove(idxS + 1, idxE - idxS - 1);
				if (idxE - idxS > 1)
				{
					str = str.Insert(idxS + 1, "...");
				}
			}
			return (GetType().Name + " : " + str + " : ");
		}


		#region Read/Write Layer
		#region ReadDataDiapason
		/// <summary>
		/// Reads regcnt input registers with function 0x04. The response goes into dest at byte
		/// offset addr*2, so dest acts as a full register image indexed by address; reading 10
		/// registers at address 100, for example, fills bytes 200–219. Timeouts are also logged as
		/// information, and an exception is logged and yields logicerror.
		/// </summary>
		public CommonNamespace.ILoggerDescription.TypeError ReadDataDiapason(ushort addr, uint regcnt, byte[] dest, Communications.CommunicationParams.tProtocol protoType)
		{
			CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			try
			{
				byte errcode = 0;
				byte[] dataDst = dest;

				if ((result = ProtocolNamespace.ModbusProtocol.ReadModbus_03_04(
					_communicationProtocol,
					protoType,
					_repeatTout,
					_repeatCnt,
					_communicationProtocol.Channel.Buffer,
					_netAddr,
					0x04,
					addr,
					regcnt,
					dataDst,
					(uint)(addr * 2),
					ref errcode,
					_extErrors,
					ref _strLastError
					)) != CommonNamespace.ILoggerDescription.TypeError.no_error)
				{
					if (result == CommonNamespace.ILoggerDescription.TypeError.timeout_error)
					{
						NotifyInformation(CommonNamespace.StringProvider.GetString("fTimeout"));
					}
				}
			}
			catch (Exception exc)
			{
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
			}
			return result;
		}


		/// <summary>
		/// Writes data as holding registers with function 0x10, starting at addr and taking bytes
		/// from offset 0. The register count is data.Length/2, so a trailing odd byte is not sent;
		/// 7 bytes, for example, give 3 registers. Writes use the longer RepeatTout4Write.
		/// </summary>
		public CommonNamespace.ILoggerDescription.TypeError WriteDataDiapason(ushort addr, byte[] data, ref byte errorcode, Communications.CommunicationParams.tProtocol protoType)
		{
			CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			try
			{
				// Cleared first so that a nonzero code afterwards comes from this call;
				// WriteOneParam shows a dialog only when it is nonzero.
				errorcode = 0;
				byte[] dataSrc = data;

				if ((result = ProtocolNamespace.ModbusProtocol.WriteModbus_10(
					_communicationProtocol,
					protoType,
					RepeatTout4Write,
					_repeatCnt,
					_communicationProtocol.Channel.Buffer,
					_netAddr,
					0x10,
					addr,
					(uint)(data.Length / 2),
					dataSrc,
					0,
					ref errorcode,
					_extErrors,
					ref _strLastError
					)) != CommonNamespace.ILoggerDescription.TypeError.no_error)
				{
					if (result == CommonNamespace.ILoggerDescription.TypeError.timeout_error)
					{
						NotifyInformation(CommonNamespace.StringProvider.GetString("fTimeout"));
					}
				}
			}
			catch (Exception exc)
			{
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
			}
			return result;
		}
		#endregion

		#region ReadWriteDataDiapason
		/// <summary>
		/// Combined write-then-read in one transaction through ReadWriteModbus_48, using the shared
		/// transaction counter. The archive reader writes a request block and reads records back in
		/// one exchange. Firmware upload uses it write-only, with a zero read count and a null
		/// buffer.
		/// </summary>
		public CommonNamespace.ILoggerDescription.TypeError ReadWriteDataDiapason(
			ushort addrR, uint regcntR, byte[] destBuffer, ushort destOffset, 
			ushort addrW, uint regcntW, byte[] dataW,
			Communications.CommunicationParams.tProtocol protoType)
		{
			CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			try
			{
				byte errcode = 0;

				if ((result = ProtocolNamespace.ModbusProtocol.ReadWriteModbus_48(
					_communicationProtocol,
					protoType,
					_repeatTout,
					_repeatCnt,
					_communicationProtocol.Channel.Buffer,
					_netAddr,
					ref _transactionId,
					addrR,
					regcntR,
					destBuffer,
					destOffset,
					addrW,
					regcntW,
					dataW,
					ref errcode,
					EXTENDED_MODBUS_SIZE,
					_extErrors,
					ref _strLastError
					)) != CommonNamespace.ILoggerDescription.TypeError.no_error)
				{
					if (result == CommonNamespace.ILoggerDescription.TypeError.timeout_error)
					{
						NotifyInformation(CommonNamespace.StringProvider.GetString("fTimeout"));
					}
				}
			}
			catch (Exception exc)
			{
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
			}
			return result;
		}
		#endregion
		#endregion

		#region Device Identificationworkloop
		/// <summary>
		/// Returns to Identification, clears cached data and all task flags, and drops the busy
		/// mark. It does not touch the write queues, _lastSerial or the network address.
		/// </summary>
		public void ResetStateMachine()
		{
			_data.Clear();
			
			_assigned4Task = false;
			_machineState = ModemDevice.tState.Identification;
			_machineSubState = 0;
			
			_wasConnected = false;

			_readEntireRegister = false;
			_readRegisterInfo = false;
			_readPartialRegister = false;
			_stopReadRegister = false;
			_readFlowmeter = false;
			_readFlowmeterResult = false;
			_firmwareUpdateCmd = false;
			_firmwareUpdatePath = "";
			_firmwareUpdateResult = false;
		}

		/// <summary>
		/// Changes state and always restarts at substate 0, which every handler treats as its entry
		/// step.
		/// </summary>
		public void GotoStateMachine(ModemDevice.tState state)
		{
			_machineState = state;
			_machineSubState = 0;
		}

		/// <summary>
		/// Runs one step of the current state and returns its result. It records whether a task was
		/// assigned on entry, so the finally block can raise callOnFinishBusyOperation exactly when
		/// a handler cleared _assigned4Task during this call. An exception is logged and also
		/// raises that callback.
		/// </summary>
		public CommonNamespace.ILoggerDescription.TypeError WorkLoop()
		{
			bool oldAssigned = _assigned4Task;
			CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			// Marked Busy on every call. Only an idle monitoring call marks it NotOccupied again,
			// so callers can use it to see whether the loop is doing real work.
			_workLoopState = ModemDevice.tWorkLoopState.Busy;
			try
			{
				switch(_machineState)
				{
					case ModemDevice.tState.Identification:
						result = WorkLoop_Identification();
						break;
					case ModemDevice.tState.ReadParams:
						result = WorkLoop_ReadParams();
						break;
					case ModemDevice.tState.Monitoring:
						result = WorkLoop_MonitoringEx();
						break;
					case ModemDevice.tState.WriteParams:
						result = WorkLoop_WriteParamsEx();
						break;
					case ModemDevice.tState.ReadEntireRegister:
						result = WorkLoop_ReadEntireRegister();
						break;
					case ModemDevice.tState.ReadRegisterInfo:
						result = WorkLoop_ReadRegisterInfo();
						break;
					case ModemDevice.tState.ReadPartialRegister:
						result = WorkLoop_ReadPartialRegister();
						break;
					case ModemDevice.tState.ReadFlowmeter:
						result = WorkLoop_ReadFlowmeter();
						break;
					case ModemDevice.tState.UpdateFirmware:
						result = WorkLoop_UpdateFirmware();
						break;
					default:
						NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), string.Format("{0} ({1})", CommonNamespace.StringProvider.GetString("fUnexpectedState"), _machineState.ToString()));
						break;
				}
			}
			catch (Exception exc)
			{
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
				if (callOnFinishBusyOperation != null)
				{
					callOnFinishBusyOperation();
				}
			}
			finally
			{
				// Compares against the snapshot taken on entry, so a task that both starts and
				// finishes in one call still triggers the callback, and a newly assigned task does
				// not.
				if (oldAssigned != _assigned4Task)
				{
					if (oldAssigned)
					{
						if (callOnFinishBusyOperation != null)
						{
							callOnFinishBusyOperation();
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Substate 0 reads the version and, when a permission callback exists, stores its verdict.
		/// A rejected device or a failed read keeps substate 0, so every later call retries.
		/// Substate 1 moves on to ReadParams.
		/// </summary>
		public CommonNamespace.ILoggerDescription.TypeError WorkLoop_Identification()
		{
			CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			try
			{
				switch(_machineSubState)
				{
					case 0:
						if ((result = WorkLoop_Identification_GetVersion(_communicationProtocol.Channel.Params.Protocol)) == CommonNamespace.ILoggerDescription.TypeError.no_error)
						{
							if (callCheckVersionPermitted != null)
							{
								_data.DevicePermitted = callCheckVersionPermitted(_data.Version);
								if (!_data.DevicePermitted)
								{
									// Returns without advancing, so the machine stays in
									// Identification and asks again on the next call.
									return CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
								}
							}
							_machineSubState++;
						}
						break;
					case 1:
						GotoStateMachine(ModemDevice.tState.ReadParams);
						result = CommonNamespace.ILoggerDescription.TypeError.no_error;
						break;
					default:
						NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), string.Format("{0} ({1})", CommonNamespace.StringProvider.GetString("fUnexpectedState"), _machineSubState.ToString()));
						break;
				}
			}
			catch (Exception exc)
			{
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
			}
			return result;
		}

		/// <summary>
		/// Reads ModemDevice_Version.Size bytes (Size/2 registers) at the version address and
		/// parses them from the register image. Success requires the parser to consume exactly Size
		/// bytes.
		/// </summary>
		public CommonNamespace.ILoggerDescription.TypeError WorkLoop_Identification_GetVersion(Communications.CommunicationParams.tProtocol protoType)
		{
			CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			try
			{
				int len = 0;
				ushort addr = ModemDevice_Version.Addr;
				uint size = (uint)ModemDevice_Version.Size;
				byte[] dataDst = _data.MemoryMap.MemoryMap;

				NotifyInformation(CommonNamespace.StringProvider.GetString("Queries_GetVersion"));
				if ((result = ReadDataDiapason(addr, (ushort)(size / 2), dataDst,
					protoType)) == CommonNamespace.ILoggerDescription.TypeError.no_error)
				{
					if ((len = _data.Version.FromBuffer(dataDst, addr * 2, _logger)) == size)
					{
						NotifyInformation(CommonNamespace.StringProvider.GetString("fSuccess"));
						// Records the protocol that just worked in the channel parameters; every
						// later request reads the protocol from there.
						_communicationProtocol.Channel.Params.Protocol = protoType;
						return result;
					}
					else
					{
						NotifyInformation(string.Format("{0} ({1}/{2})", CommonNamespace.StringProvider.GetString("fUnexpectedLength"), size, len));
						result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
						return result;
					}
				}
				else
				{
					return result;
				}
			}
			catch (Exception exc)
			{
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
				result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			}
			return result;
		}

		/// <summary>
		/// Same pattern as the version read, but it uses the protocol already stored in the
		/// channel. A length mismatch becomes logicerror even though the transfer itself succeeded.
		/// </summary>
		public CommonNamespace.ILoggerDescription.TypeError WorkLoop_Identification_GetManufactureData()
		{
			CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			try
			{
				int len = 0;
				ushort addr = ModemDevice_ManufData.Addr;
				uint size = (uint)ModemDevice_ManufData.Size;
				byte[] dataDst = _data.MemoryMap.MemoryMap;
				Communications.CommunicationParams.tProtocol proto = _communicationProtocol.Channel.Params.Protocol;

				NotifyInformation(CommonNamespace.StringProvider.GetString("Queries_GetManufactureData"));
				if ((result = ReadDataDiapason(addr, (ushort)(size / 2), dataDst,
					proto)) == CommonNamespace.ILoggerDescription.TypeError.no_error)
				{
					if ((len = _data.ManufData.FromBuffer(dataDst, addr * 2, _logger)) == size)
					{
						NotifyInformation(CommonNamespace.StringProvider.GetString("fSuccess"));
					}
					else
					{
						NotifyInformation(string.Format("{0} ({1}/{2})", CommonNamespace.StringProvider.GetString("fUnexpectedLength"), ModemDevice_Settings.Size, len));
						result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
					}
				}
			}
			catch (Exception exc)
			{
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
				result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			}
			return result;
		}

		/// <summary>
		/// Reads the settings block into the register image and parses it into _data.Settings.
		/// CreateSubdiapasonsArray compares against this copy, so it is reread after every settings
		/// write.
		/// </summary>
		public CommonNamespace.ILoggerDescription.TypeError WorkLoop_Identification_GetSettings()
		{
			CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			try
			{
				int len = 0;
				ushort addr = ModemDevice_Settings.Addr;
				uint size = (uint)ModemDevice_Settings.Size;
				byte[] dataDst = _data.MemoryMap.MemoryMap;
				Communications.CommunicationParams.tProtocol proto = _communicationProtocol.Channel.Params.Protocol;

				NotifyInformation(CommonNamespace.StringProvider.GetString("Queries_GetSettings"));
				if ((result = ReadDataDiapason(addr, (ushort)(size / 2), dataDst,
					proto)) == CommonNamespace.ILoggerDescription.TypeError.no_error)
				{
					if ((len = _data.Settings.FromBuffer(dataDst, addr * 2, _logger)) == size)
					{
						NotifyInformation(CommonNamespace.StringProvider.GetString("fSuccess"));
					}
					else
					{
						NotifyInformation(string.Format("{0} ({1}/{2})", CommonNamespace.StringProvider.GetString("fUnexpectedLength"), ModemDevice_Settings.Size, len));
						result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
					}
				}
			}
			catch (Exception exc)
			{
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
				result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			}
			return result;
		}

		/// <summary>
		/// Reads the status block. Monitoring calls it each pass and ReadParams on connection, and
		/// _data.Status.GsmOn decides whether a flowmeter read is requested.
		/// </summary>
		public CommonNamespace.ILoggerDescription.TypeError WorkLoop_Identification_GetStatus()
		{
			CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			try
			{
				int len = 0;
				ushort addr = ModemDevice_Status.Addr;
				uint size = (uint)ModemDevice_Status.Size;
				byte[] dataDst = _data.MemoryMap.MemoryMap;
				Communications.CommunicationParams.tProtocol proto = _communicationProtocol.Channel.Params.Protocol;

				NotifyInformation(CommonNamespace.StringProvider.GetString("Queries_GetStatus"));
				if ((result = ReadDataDiapason(addr, (ushort)(size / 2), dataDst,
					proto)) == CommonNamespace.ILoggerDescription.TypeError.no_error)
				{
					if ((len = _data.Status.FromBuffer(dataDst, addr * 2, _logger)) == size)
					{
						NotifyInformation(CommonNamespace.StringProvider.GetString("fSuccess"));
					}
					else
					{
						NotifyInformation(string.Format("{0} ({1}/{2})", CommonNamespace.StringProvider.GetString("fUnexpectedLength"), ModemDevice_Status.Size, len));
						result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
					}
				}
			}
			catch (Exception exc)
			{
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
				result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			}
			return result;
		}

		/// <summary>
		/// Reads the battery setup block. It runs on connection and again after a set_battery
		/// service command is written.
		/// </summary>
		public CommonNamespace.ILoggerDescription.TypeError WorkLoop_Identification_GetBatterySetup()
		{
			CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			try
			{
				int len = 0;
				ushort addr = ModemDevice_BatterySetup.Addr;
				uint size = (uint)ModemDevice_BatterySetup.Size;
				byte[] dataDst = _data.MemoryMap.MemoryMap;
				Communications.CommunicationParams.tProtocol proto = _communicationProtocol.Channel.Params.Protocol;

				NotifyInformation(CommonNamespace.StringProvider.GetString("Queries_GetBatterySetup"));
				if ((result = ReadDataDiapason(addr, (ushort)(size / 2), dataDst,
					proto)) == CommonNamespace.ILoggerDescription.TypeError.no_error)
				{
					if ((len = _data.BatterySetup.FromBuffer(dataDst, addr * 2, _logger)) == size)
					{
						NotifyInformation(CommonNamespace.StringProvider.GetString("fSuccess"));
					}
					else
					{
						NotifyInformation(string.Format("{0} ({1}/{2})", CommonNamespace.StringProvider.GetString("fUnexpectedLength"), ModemDevice_Status.Size, len));
						result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
					}
				}
			}
			catch (Exception exc)
			{
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
				result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			}
			return result;
		}
		#endregion

		#region WorkLoop_Aux
		/// <summary>
		/// Reads one register at the AccessLevel parameter address and returns its value through
		/// the ref argument. On a failed read the ref value is left unchanged and the error is
		/// returned.
		/// </summary>
		public CommonNamespace.ILoggerDescription.TypeError ReadAccessLevel(ref ushort currentAccessLevel)
		{
			string strParam;
			uint cnt;
			ushort addr;
			string strAccessLevel = "";
			CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.no_error;

			ModemDevice_ParamsDescr.Param paramAccessLevel = _data.GetParam(ModemDevice_ParamsDescr.Param.tPublicType.AccessLevel);
			try
			{
				addr = paramAccessLevel.Addr;
				cnt = 1;
				strParam = string.Format("{0} \"{1}\"", CommonNamespace.StringProvider.GetString("Messages_ReadParam"), "Access level");

				NotifyInformation(strParam);
				if ((result = ReadDataDiapason(addr, cnt, _data.MemoryMap.MemoryMap,
					_communicationProtocol.Channel.Params.Protocol)) != CommonNamespace.ILoggerDescription.TypeError.no_error)
				{
					return result;
				}
				currentAccessLevel = _data.GetUInt16(paramAccessLevel.Addr);
				strAccessLevel = GetStrAccessLevel(currentAccessLevel);
				NotifyInformation(string.Format("{0}, Access level=\"{1}\"", CommonNamespace.StringProvider.GetString("fSuccess"), strAccessLevel));
			}
			catch (Exception exc)
			{
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
				result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			}
			return result;
		}

		/// <summary>
		/// Reads the authorization block into the register image and copies its first 20 bytes from
		/// byte offset Addr*2 into _autorizationArray, which MakeElectronicKeyAutorization then
		/// transforms.
		/// </summary>
		public CommonNamespace.ILoggerDescription.TypeError ReadAutorizationInfo()
		{
			CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			try
			{
				byte[] buffer = _data.MemoryMap.MemoryMap;
				Communications.CommunicationParams.tProtocol protoType = _communicationProtocol.Channel.Params.Protocol;
				NotifyInformation(CommonNamespace.StringProvider.GetString("Queries_GetAuthorization"));
				if ((result = ReadDataDiapason(ModemDevice_Authorization.Addr, (ushort)(ModemDevice_Authorization.Size/2), buffer,
					protoType)) == CommonNamespace.ILoggerDescription.TypeError.no_error)
				{
					NotifyInformation(CommonNamespace.StringProvider.GetString("fSuccess"));
					Array.Copy(buffer, ModemDevice_Authorization.Addr*2, _autorizationArray, 0, _autorizationArray.Length);
				}
			}
			catch (Exception exc)
			{
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
				result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			}
			return result;
		}

		/// <summary>
		/// Writes the current C runtime time into bytes 16–19 in the machine's byte order, then
		/// writes all 20 bytes (10 registers) to the Authorization parameter address.
		/// </summary>
		public CommonNamespace.ILoggerDescription.TypeError WriteAutorizationInfo()
		{
			ushort addr;
			byte errCode = 0;
			ModemDevice_ParamsDescr.Param paramAuth = _data.GetParam(ModemDevice_ParamsDescr.Param.tPublicType.Authorization);
			CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.no_error;
			try
			{
				byte[] arrTime = BitConverter.GetBytes(time(0));
				Array.Copy(arrTime, 0, _autorizationArray, 16, 4);

				addr = paramAuth.Addr;
				NotifyInformation(string.Format("{0} \"{1}\"", CommonNamespace.StringProvider.GetString("Messages_WriteParam"), CommonNamespace.StringProvider.GetString("ModemParameters_Auth")));
				if ((result = WriteDataDiapason(addr, _autorizationArray, ref errCode,
					_communicationProtocol.Channel.Params.Protocol)) == CommonNamespace.ILoggerDescription.TypeError.no_error)
				{
					NotifyInformation(CommonNamespace.StringProvider.GetString("fSuccess"));
				}
				else
				{
					return result;
				}
			}
			catch (Exception exc)
			{
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
				result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			}
			return result;
		}

		/// <summary>
		/// Encodes the password into a ModemDevice_UserPass.Size buffer through
		/// _data.UserPasswordOp4Write and writes it at ModemDevice_UserPass.AddrOp. The caller
		/// rereads the access level to see whether it was accepted.
		/// </summary>
		public CommonNamespace.ILoggerDescription.TypeError WriteUserPasswordOp(string strUserPassword)
		{
			ushort addr;
			byte errCode = 0;
			ModemDevice_ParamsDescr.Param paramUserPassOp = _data.GetParam(ModemDevice_ParamsDescr.Param.tPublicType.UserPasswordOp);
			CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.no_error;
			try
			{
				addr = ModemDevice_UserPass.AddrOp;
				byte[] buffer = new byte[ModemDevice_UserPass.Size];
				_data.UserPasswordOp4Write.StrPassword = strUserPassword;
				_data.UserPasswordOp4Write.ToBuffer(buffer, 0, _logger);
				NotifyInformation(string.Format("{0} \"{1}\"", CommonNamespace.StringProvider.GetString("Messages_WriteParam"), CommonNamespace.StringProvider.GetString("ModemParameters_UserPassOp")));
				if ((result = WriteDataDiapason(addr, buffer, ref errCode,
					_communicationProtocol.Channel.Params.Protocol)) == CommonNamespace.ILoggerDescription.TypeError.no_error)
				{
					NotifyInformation(CommonNamespace.StringProvider.GetString("fSuccess"));
				}
				else
				{
					return result;
				}
			}
			catch (Exception exc)
			{
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
				result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			}
			return result;
		}
		#endregion

		#region Device Read Params workloop
		/// <summary>
		/// Substate 0 loads every block and repeats on the next call until all succeed. Substate 1
		/// reports the paired status, enters Monitoring, records the serial on first connection and
		/// may queue a flowmeter read.
		/// </summary>
		public CommonNamespace.ILoggerDescription.TypeError WorkLoop_ReadParams()
		{
			CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			try
			{
				switch(_machineSubState)
				{
					case 0:
						if ((result = WorkLoop_ReadParams_AllData()) == CommonNamespace.ILoggerDescription.TypeError.no_error)
						{
							_machineSubState++;
						}
						break;
					case 1:
						if (_logger != null)
						{
							_logger.OnConnectionsStatusChanged(CommonNamespace.ILoggerDescription.ConnectionStatus.paired);
						}
						GotoStateMachine(ModemDevice.tState.Monitoring);
						result = CommonNamespace.ILoggerDescription.TypeError.no_error;
						if (!_wasConnected)
						{
							// Captured only when no earlier connection was seen since the last
							// reset, so the monitoring comparison always refers to the serial of
							// the device first identified.
							_lastSerial = GetSerial();
						}
						_wasConnected = true;
						//Читаем скорость потока, только если gsm не активен
						if (_data.Status.GsmOn == 0)
						{
							ReadFlowmeter = true;
						}
						break;
					default:
						NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), string.Format("{0} ({1})", CommonNamespace.StringProvider.GetString("fUnexpectedState"), _machineSubState.ToString()));
						break;
				}
			}
			catch (Exception exc)
			{
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
			}
			return result;
		}

		/// <summary>
		/// Loads manufacture data, settings, status, battery setup and archive info in that order,
		/// stopping at the first failure. The caller then retries the whole sequence from the
		/// start.
		/// </summary>
		public CommonNamespace.ILoggerDescription.TypeError WorkLoop_ReadParams_AllData()
		{
			CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			try
			{
				if ((result = WorkLoop_Identification_GetManufactureData()) != CommonNamespace.ILoggerDescription.TypeError.no_error)
				{
					return result;
				}
				if ((result = WorkLoop_Identification_GetSettings()) != CommonNamespace.ILoggerDescription.TypeError.no_error)
				{
					return result;
				}
				if ((result = WorkLoop_Identification_GetStatus()) != CommonNamespace.ILoggerDescription.TypeError.no_error)
				{
					return result;
				}
				if ((result = WorkLoop_Identification_GetBatterySetup()) != CommonNamespace.ILoggerDescription.TypeError.no_error)
				{
					return result;
				}
				if ((result = WorkLoop_ReadRegister_GetInfo()) != CommonNamespace.ILoggerDescription.TypeError.no_error)
				{
					return result;
				}
			}
			catch (Exception exc)
			{
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
				result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			}
			return result;
		}
		#endregion

		#region Device Monitoring workloop
		#region Monitoring
		/// <summary>
		/// The readout map holds only Status, so substate 0 reads status and advances to 1, and the
		/// call with substate 1 completes the pass. Completion resets the substate through
		/// GotoStateMachine, refreshes the UI and compares the serial held in _data.Version with
		/// _lastSerial.
		/// </summary>
		public CommonNamespace.ILoggerDescription.TypeError WorkLoop_Monitoring()
		{
			CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			try
			{
				uint _newSerial;
				//Собираем карту чтения
				List<ModemDevice_ParamsDescr.Param.tPublicType> readoutMap = new List<ModemDevice_ParamsDescr.Param.tPublicType>();
				List<ModemDevice_ParamsDescr.Param.tPublicType> channelSourcesMap = new List<ModemDevice_ParamsDescr.Param.tPublicType>();

				readoutMap.Add(ModemDevice_ParamsDescr.Param.tPublicType.Status);
				//Читаем пачками
				if (_machineSubState < readoutMap.Count)
				{
					if (_machineSubState == 0)
					{
						// The interval in WorkLoop_MonitoringEx is measured from the start of the
						// pass, not from its end.
						_data.LastMonitoringTime = DateTime.Now;
						_readCurrentInProgress = true;
					}
					NotifyInformation(string.Format("{0} (#{1})", CommonNamespace.StringProvider.GetString("Queries_GetMutableParams"), _machineSubState + 1));
					ModemDevice_ParamsDescr.Param.tPublicType paramForReadout = readoutMap[_machineSubState];
					switch (paramForReadout)
					{
						case ModemDevice_ParamsDescr.Param.tPublicType.Status:
							if ((result = WorkLoop_Identification_GetStatus()) == CommonNamespace.ILoggerDescription.TypeError.no_error)
							{
								NotifyInformation(CommonNamespace.StringProvider.GetString("fSuccess"));
								_machineSubState++;
							}
							break;
						default:
							NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), string.Format("{0} (param for readout - {1})", CommonNamespace.StringProvider.GetString("fUnexpectedState"), paramForReadout.ToString()));
							_machineSubState++;
							break;
					}
				}
				else
				{
					_readCurrentInProgress = false;
					GotoStateMachine(ModemDevice.tState.Monitoring);
					if (callUpdateParameters != null)
					{
						callUpdateParameters();
					}
					result = CommonNamespace.ILoggerDescription.TypeError.no_error;
					//Если серийник сменился - Имсходим из монитора -> Событие смены статуса подкл.
					_newSerial = GetSerial();
					if (_lastSerial != _newSerial)
					{
						if (_logger != null)
						{
							_logger.OnConnectionsStatusChanged(CommonNamespace.ILoggerDescription.ConnectionStatus.connected);
						}
						ResetStateMachine();
						_lastSerial = _newSerial;
					}
				}
			}
			catch (Exception exc)
			{
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
			}
			return result;
		}

		/// <summary>
		/// Scheduler run in Monitoring. While a pass is in progress (substate not 0) it only
		/// continues that pass. Otherwise it serves at most one request per call in fixed priority:
		/// queued writes, entire archive, archive info, partial archive, flowmeter, firmware. With
		/// nothing pending it polls when ReadoutTout has elapsed; for example, with 1000 ms and the
		/// last pass 600 ms ago it just marks itself NotOccupied.
		/// </summary>
		public CommonNamespace.ILoggerDescription.TypeError WorkLoop_MonitoringEx()
		{
			int i;
			bool monitoringRequired = false;
			AppSettings_Common common = null;
			CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			if (_machineSubState != 0)
			{
				monitoringRequired = true;
			}
			else
			{
				// Moves every queued item into the work list under the lock, so the setter can
				// keep appending while writes run outside the lock.
				lock (_syncParams4Write)
				{
					if (_params4Write.Count != 0)
					{
						for (i = 0; i < _params4Write.Count; i++)
						{
							_params4WriteWork.Add(_params4Write[i]);
						}
						_params4Write.Clear();
					}
				}
				if (_params4WriteWork.Count != 0)
				{
					GotoStateMachine(ModemDevice.tState.WriteParams);
					monitoringRequired = false;
					return CommonNamespace.ILoggerDescription.TypeError.no_error;
				}
				// Each request flag is cleared as soon as it is taken, so a request set again
				// during the task runs once more afterwards.
				if (_readEntireRegister)
				{
					_readEntireRegister = false;
					GotoStateMachine(ModemDevice.tState.ReadEntireRegister);
					monitoringRequired = false;
					return CommonNamespace.ILoggerDescription.TypeError.no_error;
				}
				if (_readRegisterInfo)
				{
					_readRegisterInfo = false;
					GotoStateMachine(ModemDevice.tState.ReadRegisterInfo);
					monitoringRequired = false;
					return CommonNamespace.ILoggerDescription.TypeError.no_error;
				}
				if (_readPartialRegister)
				{
					_readPartialRegister = false;
					GotoStateMachine(ModemDevice.tState.ReadPartialRegister);
					monitoringRequired = false;
					return CommonNamespace.ILoggerDescription.TypeError.no_error;
				}
				if (_readFlowmeter)
				{
					_readFlowmeter = false;
					_readFlowmeterResult = false;
					GotoStateMachine(ModemDevice.tState.ReadFlowmeter);
					monitoringRequired = false;
					return CommonNamespace.ILoggerDescription.TypeError.no_error;
				}
				if (_firmwareUpdateCmd)
				{
					_firmwareUpdateCmd = false;
					_firmwareUpdateResult = false;
					GotoStateMachine(ModemDevice.tState.UpdateFirmware);
					monitoringRequired = false;
					return CommonNamespace.ILoggerDescription.TypeError.no_error;
				}
				// The interval is refreshed from the common settings before each check, so a
				// changed setting applies to the next poll.
				if (callGetAppSettings_Common != null)
				{
					if ((common = callGetAppSettings_Common()) != null)
					{
						_readoutTout = common.ReadoutTout;
					}
				}
				TimeSpan ts = new TimeSpan(0, 0, 0, 0, _readoutTout);
				// A zero timestamp counts as never polled and forces an immediate pass.
				if ((_data.LastMonitoringTime == new DateTime(0)) ||
					(DateTime.Now - _data.LastMonitoringTime >= ts))
				{
					monitoringRequired = true;
				}
			}
			if (monitoringRequired)
			{
				result = WorkLoop_Monitoring();
			}
			else
			{
				_workLoopState = ModemDevice.tWorkLoopState.NotOccupied;
				result = CommonNamespace.ILoggerDescription.TypeError.no_error;
			}
			return result;
		}
		#endregion

		#region WriteParams
		/// <summary>
		/// Runs the writes only when the work list has items. Otherwise it returns to Monitoring at
		/// once.
		/// </summary>
		public CommonNamespace.ILoggerDescription.TypeError WorkLoop_WriteParamsEx()
		{
			if (_params4WriteWork.Count != 0)
			{
				return WorkLoop_WriteParams();
			}

			GotoStateMachine(ModemDevice.tState.Monitoring);
			return CommonNamespace.ILoggerDescription.TypeError.no_error;
		}

		/// <summary>
		/// Drains the whole work list in one call. Each item is validated, encoded, compared with
		/// the cached value and, when it differs, passed to WriteOneParam. Items that fail to write
		/// are collected and reported through callUpdateWriteParameters. The three flags are shared
		/// across the batch, so each kind of access dialog appears at most once per batch.
		/// </summary>
		public CommonNamespace.ILoggerDescription.TypeError WorkLoop_WriteParams()
		{
			int i;
			bool valueEquals;
			Type paramType;
			int paramLength;
			List<ModemDevice_WriteData> params4WriteLeft = new List<ModemDevice_WriteData>();
			ModemDevice_WriteData param4Write;
			CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			string strFinishInfo;
			string strParamName = "";
			bool noProtectButton, noKeyFound, wasNotCrypted;
			noProtectButton = noKeyFound = wasNotCrypted = false;
			// Signals the logger that writing is active. The matching false call runs at the end
			// even when an exception was caught.
			if (_logger != null)
			{
				_logger.OnWriting(true);
			}
			try
			{
				while (_params4WriteWork.Count > 0)
				{
					// Always takes the head of the list, and every path through the body removes
					// it, so the loop ends after each item is handled once.
					param4Write = _params4WriteWork[0];
					try
					{try
						{
							// A missing string key is replaced by "?" so logging cannot stop the
							// write.
							strParamName = CommonNamespace.StringProvider.GetString(param4Write.Param.StrName);
						}
						catch (Exception)
						{
							strParamName = "?";
						}
						NotifyInformation(string.Format("{0} \"Address #{1}\" ({2})", CommonNamespace.StringProvider.GetString("Messages_StartWriteParam"), param4Write.Param.Addr, strParamName));
						strFinishInfo = string.Format("{0} \"Address #{1}\" ({2})", CommonNamespace.StringProvider.GetString("Messages_EndWriteParam"), param4Write.Param.Addr, strParamName);
						if (callStartWriteParameter != null)
						{
							callStartWriteParameter(param4Write);
						}
						if (param4Write.Value == null)
						{
							NotifyInformation(strFinishInfo);
							NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), "Null value during write");
							_params4WriteWork.Remove(param4Write);
							continue;
						}
						// Expected boxed type and byte length per value type: USHORT and SSHORT
						// are 2 bytes, ULONG, SLONG and FLOAT 4, DOUBLE 8, and byte or char arrays
						// their own length. Unknown value types drop the item.
						switch (param4Write.Param.ValueType)
						{
							case ModemDevice_ParamsDescr.Param.tValueType.USHORT:
								paramType = typeof(ushort);
								paramLength = 2;
								break;
							case ModemDevice_ParamsDescr.Param.tValueType.SSHORT:
								paramType = typeof(short);
								paramLength = 2;
								break;
							case ModemDevice_ParamsDescr.Param.tValueType.ULONG:
								paramType = typeof(uint);
								paramLength = 4;
								break;
							case ModemDevice_ParamsDescr.Param.tValueType.SLONG:
								paramType = typeof(int);
								paramLength = 4;
								break;
							case ModemDevice_ParamsDescr.Param.tValueType.FLOAT:
								paramType = typeof(float);
								paramLength = 4;
								break;
							case ModemDevice_ParamsDescr.Param.tValueType.DOUBLE:
								paramType = typeof(double);
								paramLength = 8;
								break;
							case ModemDevice_ParamsDescr.Param.tValueType.CHARARRAY:
							case ModemDevice_ParamsDescr.Param.tValueType.BYTEARRAY:
								paramType = typeof(byte[]);
								try
								{
									paramLength = ((byte[])param4Write.Value).Length;
								}
								catch (Exception)
								{
									// A value that is not a byte array gets -1 here, and the type
									// check just below rejects it.
									paramLength = -1;
								}
								break;
							default:
								NotifyInformation(strFinishInfo);
								NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), string.Format("{0} (ValueType - {1})", CommonNamespace.StringProvider.GetString("fUnexpectedState"), param4Write.Param.ValueType.ToString()));
								_params4WriteWork.Remove(param4Write);
								continue;
						}
						if (param4Write.Value.GetType() != paramType)
						{
							NotifyInformation(strFinishInfo);
							NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), string.Format("{0} (Type of value {1}, expected {2})", CommonNamespace.StringProvider.GetString("fUnexpectedState"), param4Write.Value.GetType().ToString(), paramType.ToString()));
							_params4WriteWork.Remove(param4Write);
							continue;
						}
						// The descriptor's declared Length must match. For example, a FLOAT
						// parameter described with Length 2 is dropped instead of written.
						if (param4Write.Param.Length != paramLength)
						{
							NotifyInformation(strFinishInfo);
							NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), string.Format("{0} (Length {1}, expected {2})", CommonNamespace.StringProvider.GetString("fUnexpectedState"), param4Write.Param.Length.ToString(), paramLength.ToString()));
							_params4WriteWork.Remove(param4Write);
							continue;
						}
						// Numbers are encoded by BitConverter in the machine's byte order. Arrays
						// are copied, so later changes to Value do not alter the bytes that are
						// sent.
						switch (param4Write.Param.ValueType)
						{
							case ModemDevice_ParamsDescr.Param.tValueType.USHORT:
								param4Write.ByteArray = BitConverter.GetBytes((ushort)param4Write.Value);
								break;
							case ModemDevice_ParamsDescr.Param.tValueType.SSHORT:
								param4Write.ByteArray = BitConverter.GetBytes((short)param4Write.Value);
								break;
							case ModemDevice_ParamsDescr.Param.tValueType.ULONG:
								param4Write.ByteArray = BitConverter.GetBytes((uint)param4Write.Value);
								break;
							case ModemDevice_ParamsDescr.Param.tValueType.SLONG:
								param4Write.ByteArray = BitConverter.GetBytes((int)param4Write.Value);
								break;
							case ModemDevice_ParamsDescr.Param.tValueType.FLOAT:
								param4Write.ByteArray = BitConverter.GetBytes((float)param4Write.Value);
								break;
							case ModemDevice_ParamsDescr.Param.tValueType.DOUBLE:
								param4Write.ByteArray = BitConverter.GetBytes((double)param4Write.Value);
								break;
							case ModemDevice_ParamsDescr.Param.tValueType.CHARARRAY:
							case ModemDevice_ParamsDescr.Param.tValueType.BYTEARRAY:
								byte[] valueArray = ((byte[])param4Write.Value);
								param4Write.ByteArray = new byte[valueArray.Length];
								Array.Copy(valueArray, 0, param4Write.ByteArray, 0, valueArray.Length);
								break;
							default:
								NotifyInformation(strFinishInfo);
								NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), string.Format("{0} (ValueType - {1})", CommonNamespace.StringProvider.GetString("fUnexpectedState"), param4Write.Param.ValueType.ToString()));
								_params4WriteWork.Remove(param4Write);
								continue;
						}
						/* Checking for match between written and current values */
						valueEquals = false;
						// Compares the new value with the cached one at Param.Addr. Arrays are
						// checked byte by byte against the image from offset Addr*2; the loop
						// leaves i equal to the length only when no byte differed. For example, 4
						// bytes that differ at index 2 stop with i = 2, so the value is written.
						switch (param4Write.Param.ValueType)
						{
							case ModemDevice_ParamsDescr.Param.tValueType.USHORT:
								if (_data.GetUInt16(param4Write.Param.Addr) == (ushort)param4Write.Value) valueEquals = true;
								break;
							case ModemDevice_ParamsDescr.Param.tValueType.SSHORT:
								if (_data.GetSInt16(param4Write.Param.Addr) == (short)param4Write.Value) valueEquals = true;
								break;
							case ModemDevice_ParamsDescr.Param.tValueType.ULONG:
								if (_data.GetUInt32(param4Write.Param.Addr) == (uint)param4Write.Value) valueEquals = true;
								break;
							case ModemDevice_ParamsDescr.Param.tValueType.SLONG:
								if (_data.GetSInt32(param4Write.Param.Addr) == (int)param4Write.Value) valueEquals = true;
								break;
							case ModemDevice_ParamsDescr.Param.tValueType.FLOAT:
								if (_data.GetFloat(param4Write.Param.Addr) == (float)param4Write.Value) valueEquals = true;
								break;
							case ModemDevice_ParamsDescr.Param.tValueType.DOUBLE:
								if (_data.GetDouble(param4Write.Param.Addr) == (double)param4Write.Value) valueEquals = true;
								break;
							case ModemDevice_ParamsDescr.Param.tValueType.CHARARRAY:
							case ModemDevice_ParamsDescr.Param.tValueType.BYTEARRAY:
								byte[] byteArray = param4Write.ByteArray;
								for (i = 0; i < byteArray.Length; i++)
								{
									if (byteArray[i] != _data.MemoryMap.MemoryMap[param4Write.Param.Addr * 2 + i])
									{
										break;
									}
								}
								if (i >= byteArray.Length)
								{
									valueEquals = true;
								}
								break;
							default:
								NotifyInformation(strFinishInfo);
								NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), string.Format("{0} (ValueType - {1})", CommonNamespace.StringProvider.GetString("fUnexpectedState"), param4Write.Param.ValueType.ToString()));
								_params4WriteWork.Remove(param4Write);
								continue;
						}
						// Service commands are actions, not stored values, so they are always sent
						// even when the bytes match.
						if (param4Write.Param.PublicType == ModemDevice_ParamsDescr.Param.tPublicType.ServiceCmd)
						{
							valueEquals = false;
						}
						if (valueEquals)
						{
							NotifyInformation(strFinishInfo + CommonNamespace.StringProvider.GetString("Messages_ValueEquals"));
							NotifyInformation(CommonNamespace.StringProvider.GetString("Messages_ValueEquals"));
							_params4WriteWork.Remove(param4Write);
							continue;
						}
						// A failed write goes into the left-over list handed to the UI, but it is
						// removed from the work list either way and is not retried here.
						if ((result = WriteOneParam(param4Write, ref noProtectButton, ref noKeyFound, ref wasNotCrypted)) != CommonNamespace.ILoggerDescription.TypeError.no_error)
						{
							params4WriteLeft.Add(param4Write);
						}
						_params4WriteWork.Remove(param4Write);
						NotifyInformation(strFinishInfo);
					}
					catch (Exception exc)
					{
						NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
						_params4WriteWork.Remove(param4Write);
					}
				}
				// Once the list has drained, the state returns to Monitoring and the UI is asked
				// to refresh from the cache.
				if (_params4WriteWork.Count == 0)
				{
					result = CommonNamespace.ILoggerDescription.TypeError.no_error;
					GotoStateMachine(ModemDevice.tState.Monitoring);
					if (callUpdateParameters != null)
					{
						callUpdateParameters();
					}
				}
				if (callUpdateWriteParameters != null)
				{
					callUpdateWriteParameters(params4WriteLeft, _params4WriteCaller, _params4WriteCallerContext);
				}
			}
			catch (Exception exc)
			{
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
			}
			if (_logger != null)
			{
				_logger.OnWriting(false);
			}
			return result;
		}
		
		/// <summary>
		/// Writes the password and rereads the access level into the ref argument. A null password
		/// writes nothing and returns no_error. The caller checks bit 0x0001 of the returned level
		/// to see whether it was accepted.
		/// </summary>
		public CommonNamespace.ILoggerDescription.TypeError WriteAutorizationUserPasswordOp(string strUserPassword, ref ushort currentAccessLevel)
		{
			CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.no_error;
			try
			{
				if (strUserPassword != null)
				{
					if ((result = WriteUserPasswordOp(strUserPassword)) != CommonNamespace.ILoggerDescription.TypeError.no_error)
					{
						return result;
					}
					if ((result = ReadAccessLevel(ref currentAccessLevel)) != CommonNamespace.ILoggerDescription.TypeError.no_error)
					{
						return result;
					}
				}
				else
				{
					result = CommonNamespace.ILoggerDescription.TypeError.no_error;
				}
			}
			catch (Exception exc)
			{
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
				result = CommonNamespace.ILoggerDescription.TypeError.no_error;
			}
			return result;
		}

		/// <summary>
		/// Electronic key login. It reads the 20-byte authorization block, has the main window
		/// transform it using the device type and serial, writes it back with a time stamp, and
		/// rereads the access level. A failed transform shows a dialog only if none was shown
		/// earlier in this batch, then sets wasNotCrypted.
		/// </summary>
		public CommonNamespace.ILoggerDescription.TypeError MakeElectronicKeyAutorization(ModemDevice_WriteData param, ref bool wasNotCrypted, ref ushort currentAccessLevel)
		{
			bool encryptExecOk = false;
			string strInfo = "";
			CommonNamespace.StringByReference errorMessage = new CommonNamespace.StringByReference();

			ModemDevice_ParamsDescr.Param paramAuth = _data.GetParam(ModemDevice_ParamsDescr.Param.tPublicType.Authorization);

			// Taken from the cached version block before any exchange, so they describe the device
			// identified last.
			ushort devType = GetDeviceType();
			uint ser = GetSerial();

			CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.no_error;

			try
			{
				if ((result = ReadAutorizationInfo()) != CommonNamespace.ILoggerDescription.TypeError.no_error)
				{
					return result;
				}
				if (_mainWnd != null)
				{
					encryptExecOk = _mainWnd.CryptOnElectronicKey(_autorizationArray, 0x10, devType, ser,
						errorMessage);
				}
				if (!encryptExecOk)
				{
					strInfo = string.Format("{0} - {1} ({2} {3})",
						CommonNamespace.StringProvider.GetString("Messages_ElectronicKeyUsageFail"),
						errorMessage.Value,
						CommonNamespace.StringProvider.GetString("Messages_ForTheParameterWithAddress"), param.Param.Addr);
					if (!wasNotCrypted)
					{
						ShowMessageBox(strInfo,
							CommonNamespace.StringProvider.GetString("MessageBoxes_Information"), MessageBoxButton.OK,
							MessageBoxImage.Asterisk);
					}
					NotifyInformation(strInfo);
					wasNotCrypted = true;
					return CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
				}
				if ((result = WriteAutorizationInfo()) != CommonNamespace.ILoggerDescription.TypeError.no_error)
				{
					return result;
				}
				if ((result = ReadAccessLevel(ref currentAccessLevel)) != CommonNamespace.ILoggerDescription.TypeError.no_error)
				{
					return result;
				}
			}
			catch (Exception exc)
			{
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
				result = CommonNamespace.ILoggerDescription.TypeError.no_error;
			}
			return result;
		}

		/// <summary>
		/// Raises the access level as the parameter requires, then writes. ModifyAccess may first
		/// add flags for service commands. The button, key and password checks run in turn on the
		/// current level word (0x0001 password, 0x0002 key, 0x0004 button). The write itself
		/// happens only when that word is numerically at least the parameter's Access value.
		/// Otherwise a dialog explains which access is missing.
		/// </summary>
		public CommonNamespace.ILoggerDescription.TypeError WriteOneParam(ModemDevice_WriteData param, ref bool noProtectButton, ref bool noKeyFound, ref bool wasNotCrypted)
		{
			string strInfo;
			byte errCode = 0;
			ushort currentAccessLevel = 0;
			byte[] buffer = _data.MemoryMap.MemoryMap;
			string strParam = "";
			bool findElectronicKey = false;
			int i;
			CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.no_error;

			ModemDevice_ParamsDescr.Param paramAuth = _data.GetParam(ModemDevice_ParamsDescr.Param.tPublicType.Authorization);

			// Flags are ORed into the shared descriptor object itself and nothing here clears
			// them, so they stay for later writes of that descriptor.
			ModifyAccess(_data.Version, param.Param, param.ByteArray);
			try
			{
				if ((result = ReadAccessLevel(ref currentAccessLevel)) != CommonNamespace.ILoggerDescription.TypeError.no_error)
				{
					return result;
				}
				// Button-protected parameter. Without the 0x0004 bit and with too low a level, the
				// user is told to remove the hardware protection, at most once per batch, and the
				// item fails.
				if ((param.Param.Access & ModemDevice_ParamsDescr.Param.tAccess.buttonaccess) != 0)
				{
					if ((currentAccessLevel & 0x0004) == 0)
					{
						if (currentAccessLevel < (ushort)param.Param.Access)
						{
							strInfo = string.Format("{0} ({1} {2})",
								CommonNamespace.StringProvider.GetString("Messages_HardwareProtectMustBeRemoved"),
								CommonNamespace.StringProvider.GetString("Messages_ForTheParameterWithAddress"), param.Param.Addr);
							if (!noProtectButton)
							{
								ShowMessageBox(strInfo,
									CommonNamespace.StringProvider.GetString("MessageBoxes_Information"), MessageBoxButton.OK,
									MessageBoxImage.Asterisk);
							}
							NotifyInformation(strInfo);
							noProtectButton = true;
							return CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
						}
					}
				}
				// For a nonzero Access value up to 2, it tries a key login when the key bit is
				// missing and a key is present. Finding no key is not an error in this step.
				if (((ushort)param.Param.Access != 0) && ((ushort)param.Param.Access <= 2))

				{
					if ((currentAccessLevel & 0x0002) == 0)
					{
						if (_mainWnd != null)
						{
							// findElectronicKey is local, so each WriteOneParam call searches for
							// the key at most once, even though two blocks may need it.
							if (!findElectronicKey)
							{
								findElectronicKey = _mainWnd.FindElectronicKey();
							}
							if (findElectronicKey)
							{
								if ((result = MakeElectronicKeyAutorization(param, ref wasNotCrypted, ref currentAccessLevel)) != CommonNamespace.ILoggerDescription.TypeError.no_error)
								{
									return result;
								}
							}
						}
					}
				}

				// Key-protected parameter. Without the key bit and with too low a level, it
				// requires a key, and reports a missing key at most once per batch.
				if ((param.Param.Access & ModemDevice_ParamsDescr.Param.tAccess.keyaccess) != 0)
				{
					if ((currentAccessLevel & 0x0002) == 0)
					{
						if (currentAccessLevel < (ushort)param.Param.Access)
						{
							if (_mainWnd != null)
							{
								if (!findElectronicKey)
								{
									findElectronicKey = _mainWnd.FindElectronicKey();
								}
							}
							if (!findElectronicKey)
							{
								strInfo = string.Format("{0} ({1} {2})",
									CommonNamespace.StringProvider.GetString("Messages_ElectronicKeyNotFound"),
									CommonNamespace.StringProvider.GetString("Messages_ForTheParameterWithAddress"), param.Param.Addr);
								if (!noKeyFound)
								{
									ShowMessageBox(strInfo,
										CommonNamespace.StringProvider.GetString("MessageBoxes_Information"), MessageBoxButton.OK,
										MessageBoxImage.Asterisk);
								}
								NotifyInformation(strInfo);
								noKeyFound = true;
								return CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
							}
							if ((result = MakeElectronicKeyAutorization(param, ref wasNotCrypted, ref currentAccessLevel)) != CommonNamespace.ILoggerDescription.TypeError.no_error)
							{
								return result;
							}
						}
					}
				}
				// Password-protected parameter. It tries the cached password first and forgets it
				// if the device still lacks bit 0x0001. It then prompts, and keeps the new
				// password only if it set the bit. A null prompt result means the user cancelled,
				// and the item fails.
				if ((param.Param.Access & ModemDevice_ParamsDescr.Param.tAccess.passaccess) != 0)
				{
					if ((currentAccessLevel & 0x0001) == 0)
					{
						if (currentAccessLevel < (ushort)param.Param.Access)
						{
							if (_strUserPassword == null) { _strUserPassword = ""; }
							if (!_strUserPassword.Equals(""))
							{
								if ((result = WriteAutorizationUserPasswordOp(_strUserPassword, ref currentAccessLevel)) != CommonNamespace.ILoggerDescription.TypeError.no_error)
								{
									return result;
								}
								if ((currentAccessLevel & 0x0001) == 0)
								{
									_strUserPassword = "";
								}
							}

							if (_strUserPassword.Equals(""))
							{
								strParam = GetStrUserPassword();
								if (strParam != null)
								{
									if ((result = WriteAutorizationUserPasswordOp(strParam, ref currentAccessLevel)) != CommonNamespace.ILoggerDescription.TypeError.no_error)
									{
										return result;
									}
									if ((currentAccessLevel & 0x0001) != 0)
									{
										_strUserPassword = strParam;
									}
								}
								else
								{
									strInfo = string.Format("{0} - {1} ({2} {3})",
										CommonNamespace.StringProvider.GetString("EnterPassword"),
										CommonNamespace.StringProvider.GetString(CommonNamespace.StringProvider.Abort),
										CommonNamespace.StringProvider.GetString("Messages_ForTheParameterWithAddress"), param.Param.Addr);
									NotifyInformation(strInfo);
									return CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
								}
							}
						}
					}
				}

				// Compares the level word with the numeric value of the Access flags. For example,
				// a level of 1 passes a requirement of 1 but fails one of 3.
				if (currentAccessLevel >= (ushort)param.Param.Access)
				{
					// Settings are written as runs of changed registers, placed between start and
					// stop service commands. The stop command carries a CRC16 of the full new
					// settings image. The block is then reread so the cache matches the device.
					if (param.Param.PublicType == ModemDevice_ParamsDescr.Param.tPublicType.Settings)
					{
						ModemDevice_ServiceCmd cmdSettingsWrite = new ModemDevice_ServiceCmd();
						List<ushort> addresses4Write = new List<ushort>();
						List<byte[]> buffers4Write = new List<byte[]>();
						/* Making subdiapasons */
						CreateSubdiapasonsArray(param.ByteArray, addresses4Write, buffers4Write,
							_communicationProtocol.Channel.Params.Protocol);
						/* Writing through start & continue cmd */
						if (addresses4Write.Count > 0)
						{
							// The start command is sent only when at least one register differs.
							// With no difference, nothing is written, but the settings are still
							// reread below.
							cmdSettingsWrite.Cmd = (byte)ModemDevice_ServiceCmd.tServiceCmdCode.start_write_settings_service_cmd;
							if ((result = SendServiceCmd(cmdSettingsWrite)) != CommonNamespace.ILoggerDescription.TypeError.no_error)
							{
								if (result == CommonNamespace.ILoggerDescription.TypeError.logicerror_error)
								{
									ShowMessageBox(_strLastError,
										CommonNamespace.StringProvider.GetString("MessageBoxes_Error"), MessageBoxButton.OK,
										MessageBoxImage.Error);

								}
								return result;
							}
						}
						// Runs are written in ascending order. The first failure aborts without
						// sending the stop command, and a nonzero device error code is shown to
						// the user.
						for (i = 0; i < addresses4Write.Count; i++)
						{
							if ((result = WriteDataDiapason(addresses4Write[i], buffers4Write[i], ref errCode,
								_communicationProtocol.Channel.Params.Protocol)) == CommonNamespace.ILoggerDescription.TypeError.no_error)
							{
								NotifyInformation(CommonNamespace.StringProvider.GetString("fSuccess"));
							}
							else
							{
								if (result == CommonNamespace.ILoggerDescription.TypeError.logicerror_error)
								{
									if (errCode != 0)
									{
										ShowMessageBox(_strLastError,
											CommonNamespace.StringProvider.GetString("MessageBoxes_Error"), MessageBoxButton.OK,
											MessageBoxImage.Error);
									}
								}
								return result;
							}
						}

						/* Ending correct write through stop cmd */
						if (addresses4Write.Count > 0)
						{
							// CRC16 over ModemDevice_Settings.Size bytes of the new image, so
							// param.ByteArray must be at least that long.
							cmdSettingsWrite.Cmd = (byte)ModemDevice_ServiceCmd.tServiceCmdCode.stop_write_settings_service_cmd;
							cmdSettingsWrite.UShort = CommonNamespace.CheckSumm.Crc16(param.ByteArray, ModemDevice_Settings.Size);
							if ((result = SendServiceCmd(cmdSettingsWrite)) != CommonNamespace.ILoggerDescription.TypeError.no_error)
							{
								if (result == CommonNamespace.ILoggerDescription.TypeError.logicerror_error)
								{
									ShowMessageBox(_strLastError,
										CommonNamespace.StringProvider.GetString("MessageBoxes_Error"), MessageBoxButton.OK,
										MessageBoxImage.Error);

								}
								return result;
							}
						}
						if ((result = WorkLoop_Identification_GetSettings())
							!= CommonNamespace.ILoggerDescription.TypeError.no_error)
						{
							return result;
						}
						// Reporting paired status again makes the UI reload the values it shows
						// for this device.
						if (_mainWnd != null)
						{
							_mainWnd.OnConnectionsStatusChanged(CommonNamespace.ILoggerDescription.ConnectionStatus.paired);
						}
					}
					else
					{
						// Other parameters are written whole at their address and then read back
						// (Length/2 registers) into the image. A failed read-back is not returned
						// at once; result carries it unless a later step replaces it.
						if ((result = WriteDataDiapason(param.Param.Addr, param.ByteArray, ref errCode,
							_communicationProtocol.Channel.Params.Protocol)) == CommonNamespace.ILoggerDescription.TypeError.no_error)
						{
							NotifyInformation(CommonNamespace.StringProvider.GetString("fSuccess"));
						}
						else
						{
							if (result == CommonNamespace.ILoggerDescription.TypeError.logicerror_error)
							{
								if (errCode != 0)
								{
									ShowMessageBox(_strLastError,
										CommonNamespace.StringProvider.GetString("MessageBoxes_Error"), MessageBoxButton.OK,
										MessageBoxImage.Error);
								}
							}
							return result;
						}
						if ((result = ReadDataDiapason(param.Param.Addr, (uint)param.Param.Length / 2,
							buffer,
							_communicationProtocol.Channel.Params.Protocol)) == CommonNamespace.ILoggerDescription.TypeError.no_error)
						{
							NotifyInformation(CommonNamespace.StringProvider.GetString("fSuccess"));
							if (callUpdateParameters != null)
							{
								callUpdateParameters();
							}
						}
					}
					// Follow-up after a successful write. Some service commands reread the block
					// they change, and a Manufacture write reloads the version and briefly cycles
					// the connection status.
					switch (param.Param.PublicType)
					{
						case ModemDevice_ParamsDescr.Param.tPublicType.ServiceCmd:
							if (param.ByteArray != null)
							{
								byte[] arr = param.ByteArray;
								if (arr.Length == ModemDevice_ServiceCmd.Size)
								{
									ModemDevice_ServiceCmd paramServiceCmd = new ModemDevice_ServiceCmd();
									paramServiceCmd.FromBuffer(arr, 0, _logger);
									switch ((ModemDevice_ServiceCmd.tServiceCmdCode)paramServiceCmd.Cmd)
									{
										case ModemDevice_ServiceCmd.tServiceCmdCode.reset_access_level_service_cmd:
											break;
										case ModemDevice_ServiceCmd.tServiceCmdCode.terminate_tcp_session_service_cmd:
										case ModemDevice_ServiceCmd.tServiceCmdCode.reconnect_tcp_timeout_service_cmd:
										case ModemDevice_ServiceCmd.tServiceCmdCode.set_rs485_modbus_slave_service_cmd:
										case ModemDevice_ServiceCmd.tServiceCmdCode.acknowledge_hardware_errors_service_cmd:
										case ModemDevice_ServiceCmd.tServiceCmdCode.ble_rs485_transit_enable_service_cmd:
										case ModemDevice_ServiceCmd.tServiceCmdCode.ble_rs485_transit_disable_service_cmd:
										case ModemDevice_ServiceCmd.tServiceCmdCode.goto_rtu_protocol_service_cmd:
										case ModemDevice_ServiceCmd.tServiceCmdCode.goto_ascii_protocol_service_cmd:
										case ModemDevice_ServiceCmd.tServiceCmdCode.goto_tcp_protocol_service_cmd:
										case ModemDevice_ServiceCmd.tServiceCmdCode.goto_rs_protocol_service_cmd:
										case ModemDevice_ServiceCmd.tServiceCmdCode.goto_transparent_protocol_service_cmd:
										case ModemDevice_ServiceCmd.tServiceCmdCode.goto_default_protocol_service_cmd:
										case ModemDevice_ServiceCmd.tServiceCmdCode.update_pressure_service_cmd:
											break;
										// A battery change is followed by rereading the battery
										// setup so the cache reflects it.
										case ModemDevice_ServiceCmd.tServiceCmdCode.set_battery_service_cmd:
											if ((result = WorkLoop_Identification_GetBatterySetup())
												!= CommonNamespace.ILoggerDescription.TypeError.no_error)
											{
												return result;
											}
											if (_mainWnd != null)
											{
												_mainWnd.OnConnectionsStatusChanged(CommonNamespace.ILoggerDescription.ConnectionStatus.paired);
											}
											break;
										case ModemDevice_ServiceCmd.tServiceCmdCode.default_settings_service_cmd:
											if ((result = WorkLoop_Identification_GetSettings()) != CommonNamespace.ILoggerDescription.TypeError.no_error)
											{
												return result;
											}
											if (_mainWnd != null)
											{
												_mainWnd.OnConnectionsStatusChanged(CommonNamespace.ILoggerDescription.ConnectionStatus.paired);
											}
											break;
										case ModemDevice_ServiceCmd.tServiceCmdCode.default_manufacture_service_cmd:
											if ((result = WorkLoop_Identification_GetManufactureData()) != CommonNamespace.ILoggerDescription.TypeError.no_error)
											{
												return result;
											}
											if (_mainWnd != null)
											{
												_mainWnd.OnConnectionsStatusChanged(CommonNamespace.ILoggerDescription.ConnectionStatus.paired);
											}
											break;
										case ModemDevice_ServiceCmd.tServiceCmdCode.default_user_password_service_cmd:
											break;
										// Erasing the archive changes its counters, so the archive
										// info block is reread.
										case ModemDevice_ServiceCmd.tServiceCmdCode.erase_async_arch_service_cmd:

											if ((result = WorkLoop_ReadRegister_GetInfo())
																	 != CommonNamespace.ILoggerDescription.TypeError.no_error)
											{
												return result;
											}
											if (_mainWnd != null)
											{
												_mainWnd.OnConnectionsStatusChanged(CommonNamespace.ILoggerDescription.ConnectionStatus.paired);
											}
											break;
										case ModemDevice_ServiceCmd.tServiceCmdCode.set_date_time_service_cmd:
										case ModemDevice_ServiceCmd.tServiceCmdCode.connect_abonent1_service_cmd:
										case ModemDevice_ServiceCmd.tServiceCmdCode.connect_abonent2_service_cmd:
										case ModemDevice_ServiceCmd.tServiceCmdCode.send_sms_text1_service_cmd:
										case ModemDevice_ServiceCmd.tServiceCmdCode.send_sms_text2_service_cmd:
										case ModemDevice_ServiceCmd.tServiceCmdCode.sync_clock_service_cmd:
										case ModemDevice_ServiceCmd.tServiceCmdCode.force_firmware_update_service_cmd:
										case ModemDevice_ServiceCmd.tServiceCmdCode.switch_active_sim_service_cmd:
										case ModemDevice_ServiceCmd.tServiceCmdCode.switch_active_battery_service_cmd:
										case ModemDevice_ServiceCmd.tServiceCmdCode.start_write_settings_service_cmd:
										case ModemDevice_ServiceCmd.tServiceCmdCode.stop_write_settings_service_cmd:
										case ModemDevice_ServiceCmd.tServiceCmdCode.set_active_server_service_cmd:
										case ModemDevice_ServiceCmd.tServiceCmdCode.switch_consumption_test_service_cmd:
										case ModemDevice_ServiceCmd.tServiceCmdCode.reset_device_service_cmd:
											break;
									}
								}
							}
							break;
						// Rereads the version, applies the permission callback again, and toggles
						// connected then paired with a 100 ms pause so listeners see a fresh
						// connection.
						case ModemDevice_ParamsDescr.Param.tPublicType.Manufacture:
							if ((result = WorkLoop_Identification_GetVersion(_communicationProtocol.Channel.Params.Protocol)) == CommonNamespace.ILoggerDescription.TypeError.no_error)
							{
								if (callCheckVersionPermitted != null)
								{
									_data.DevicePermitted = callCheckVersionPermitted(_data.Version);
								}
								if (_logger != null)
								{
									_logger.OnConnectionsStatusChanged(CommonNamespace.ILoggerDescription.ConnectionStatus.connected);
									System.Threading.Thread.Sleep(100);
									_logger.OnConnectionsStatusChanged(CommonNamespace.ILoggerDescription.ConnectionStatus.paired);
								}
							}
							else
							{
								return result;
							}
							break;
					}
				}
				else
				{
					// Picks the reason in priority order: missing password bit, then button bit,
					// then key bit, then a generic message with the address.
					if (((param.Param.Access & ModemDevice_ParamsDescr.Param.tAccess.passaccess) != 0) && ((currentAccessLevel & 0x0001) == 0))
					{
						strInfo = string.Format("{0}",
							CommonNamespace.StringProvider.GetString("Messages_passAccess_needed"));
					}
					else if (((param.Param.Access & ModemDevice_ParamsDescr.Param.tAccess.buttonaccess) != 0) && ((currentAccessLevel & 0x0004) == 0))
					{
						strInfo = string.Format("{0}",
							CommonNamespace.StringProvider.GetString("Messages_buttonAccess_needed"));
					}
					else if (((param.Param.Access & ModemDevice_ParamsDescr.Param.tAccess.keyaccess) != 0) && ((currentAccessLevel & 0x0002) == 0))
					{
						strInfo = string.Format("{0}",
							CommonNamespace.StringProvider.GetString("Messages_keyAccess_needed"));
					}
					else
					{
						strInfo = string.Format("{0} ({1} {2})",
							CommonNamespace.StringProvider.GetString("Messages_InsufficientAccess"),
							CommonNamespace.StringProvider.GetString("Messages_ForTheParameterWithAddress"), param.Param.Addr);
					}
					ShowMessageBox(strInfo,
						CommonNamespace.StringProvider.GetString("MessageBoxes_Information"), MessageBoxButton.OK,
						MessageBoxImage.Asterisk);
					NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), strInfo);
					NotifyInformation(strInfo);
					return CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
				}
			}
			catch (Exception exc)
			{
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
				result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			}
			return result;
		}
		#endregion
		#endregion

		#region Data and Info Getter
		internal ushort GetDeviceType()
		{
			return _data.Version.DeviceType;
		}

		internal uint GetSerial()
		{
			return _data.Version.Serial;
		}

		internal string GetStrFamilyType()
		{
			string strResult = "";
			try
			{
				strResult = GetStrFamilyType(GetDeviceType());
			}
			catch (Exception exc)
			{
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
			}
			return strResult;
		}
		/// <summary>
		/// Maps a device type code to a family name. Only 5900 has one; every other code gives
		/// "UNK".
		/// </summary>
		internal static string GetStrFamilyType(ushort devType)
		{
			string strResult = "UNK";
			try
			{
				switch (devType)
				{
					case 5900:
						{
							strResult = CommonNamespace.StringProvider.GetString("ModemDeviceType_Family");
							break;
						}
				}
			}
			catch (Exception)
			{
			}
			return strResult;
		}

		internal string GetStrDeviceType()
		{
			string strResult = "";
			try
			{
				strResult = GetStrDeviceType(_data.Version);
			}
			catch (Exception exc)
			{
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
			}
			return strResult;
		}
		/// <summary>
		/// Formats "device-model" from the version's manufacture fields. Any exception during
		/// formatting gives "UNK".
		/// </summary>
		internal static string GetStrDeviceType(ModemDevice_Version version)
		{
			string strResult = "UNK";
			try
			{
				strResult = string.Format("{0}-{1}", version.Manuf.StrDevice, version.Manuf.StrModel);
			}
			catch (Exception)
			{
			}
			return strResult;
		}

		/// <summary>
		/// Splits a 16-bit value into its high and low bytes, printed as two-digit decimals. For
		/// example, 0x0203 gives "02.03" and 0x1A05 gives "26.05".
		/// </summary>
		internal string Format_Version(ushort crc)
		{
			return string.Format("{0}.{1}", ((crc >> 8) & 0xff).ToString("D2"), (crc & 0xff).ToString("D2"));
		}

		/// <summary>
		/// The status clock bytes are laid out as day, month, year since 2000, hour, minute,
		/// second. An impossible value, such as month 0, makes the constructor throw and returns
		/// DateTime.MaxValue.
		/// </summary>
		internal DateTime GetRTCBin()
		{
			byte[] array = _data.Status.RtcArray;
			try
			{
				return new DateTime(2000 + array[2], array[1], array[0], array[3], array[4], array[5]);
			}
			catch (Exception)
			{
				return DateTime.MaxValue;
			}
		}

		/// <summary>
		/// Inverse layout of GetRTCBin. The year offset is cast to byte, so only years 2000–2255
		/// round-trip.
		/// </summary>
		internal byte[] MakeRTCBinArray(DateTime dateTime)
		{
			byte[] arrayForWrite = new byte[] { (byte)dateTime.Day, (byte)(dateTime.Month),
				(byte)(dateTime.Year-2000), (byte)dateTime.Hour, (byte)(dateTime.Minute),
				(byte)(dateTime.Second) };
			return arrayForWrite;
		}

		#endregion

		#region Primary functions
		/* Possible diapason answer length less than request length */
		private void AddDebugParametersToAddrDiapason(List<ModbusAddrDiap> inAddrDiap, List<ModbusAddrDiap> outAddrDiap)
		{
			// Merges register ranges into request windows that stay below maxRegsEnabled
			// registers. For example, with a limit of 10, the ranges 0–2, 4–5 and 8–12 become 0–5
			// (extending to 12 would span 13) and 8–12. Results are appended to outAddrDiap, and
			// the input list is not reordered.
			int i, j;
			int maxRegsEnabled = ProtocolNamespace.ModbusProtocol.GetMaxRegsEnabled(_communicationProtocol.Channel.Params.Protocol, true);
			ModbusAddrDiap diap;
			List<ModbusAddrDiap> inAddrDiapCopy = new List<ModbusAddrDiap>();
			int t1, o1;
			int idxS, idxE;
			int diapLength;

			// An empty input adds nothing to the output.
			if (inAddrDiap.Count < 1)
			{
				return;
			}
			/* Copying input diaps to temp copy */
			for (i = 0; i < inAddrDiap.Count; i++)
			{
				inAddrDiapCopy.Add(inAddrDiap[i]);
			}
			/* Sorting diap by address ascending */
			for (j = 0; j < inAddrDiapCopy.Count; j++)
			{
				// Exchange sort by start address on the copy, so the caller's list keeps its
				// order.
				for (i = j + 1; i < inAddrDiapCopy.Count; i++)
				{
					if (inAddrDiapCopy[i].StartAddr < inAddrDiapCopy[j].StartAddr)
					{
						diap = inAddrDiapCopy[j];
						inAddrDiapCopy[j] = inAddrDiapCopy[i];
						inAddrDiapCopy[i] = diap;
					}
				}
			}
			diapLength = 0;
			/* Continue until any diaps exists */
			for (i = 0; i < inAddrDiapCopy.Count;)
			{
				// Each outer pass starts a new window at the first range not yet taken. The inner
				// loop advances the shared index i for every range it absorbs.
				diapLength = 0;
				o1 = t1 = -1;
				for (j = i; j < inAddrDiapCopy.Count; j++)
				{
					idxS = inAddrDiapCopy[j].StartAddr;
					idxE = inAddrDiapCopy[j].EndAddr;

					/* Initialization */
					if (o1 == -1) { o1 = idxS; }
					if (t1 == -1) { t1 = idxE; }
					// A single range longer than the limit is only logged here.
					if (idxE - idxS + 1 > maxRegsEnabled)
					{
						NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), "Unexpected length!");
					}
					// A window closes when it would reach the limit, so every window covers fewer
					// than maxRegsEnabled registers.
					if (idxE - o1 + 1 >= maxRegsEnabled)
					{
						break;
					}
					if (idxS < o1) { o1 = idxS; }
					if (idxE > t1) { t1 = idxE; }
					diapLength = t1 - o1 + 1;
					i++;
				}

				if ((diapLength == 0) || (o1 == -1) || (t1 == -1)) { break; }
				outAddrDiap.Add(new ModbusAddrDiap((ushort)o1, (ushort)t1));
			}
		}

		/// <summary>
		/// Adds access flags to a service command parameter according to the command code parsed
		/// from a payload of exactly ModemDevice_ServiceCmd.Size bytes. Reset-access, TCP, RS-485,
		/// protocol-switch and pressure commands are left unchanged. Default-manufacture gets key
		/// and button, and every other code gets password access. Other payloads and parameter
		/// types pass through untouched, and any exception is swallowed.
		/// </summary>
		public void ModifyAccess(ModemDevice_Version version, ModemDevice_ParamsDescr.Param param, object context)
		{
			try
			{
				if (param.PublicType == ModemDevice_ParamsDescr.Param.tPublicType.ServiceCmd)
				{
					if ((context != null) && (context.GetType() == typeof(byte[])))
					{
						byte[] arrData = context as byte[];
						if (arrData.Length == ModemDevice_ServiceCmd.Size)
						{
							ModemDevice_ServiceCmd paramServiceCmd = new ModemDevice_ServiceCmd();
							paramServiceCmd.FromBuffer(arrData, 0, _logger);

							switch ((ModemDevice_ServiceCmd.tServiceCmdCode)paramServiceCmd.Cmd)
							{
								case ModemDevice_ServiceCmd.tServiceCmdCode.reset_access_level_service_cmd:
									break;
								case ModemDevice_ServiceCmd.tServiceCmdCode.terminate_tcp_session_service_cmd:
								case ModemDevice_ServiceCmd.tServiceCmdCode.reconnect_tcp_timeout_service_cmd:
								case ModemDevice_ServiceCmd.tServiceCmdCode.set_rs485_modbus_slave_service_cmd:
								case ModemDevice_ServiceCmd.tServiceCmdCode.acknowledge_hardware_errors_service_cmd:
								case ModemDevice_ServiceCmd.tServiceCmdCode.ble_rs485_transit_enable_service_cmd:
								case ModemDevice_ServiceCmd.tServiceCmdCode.ble_rs485_transit_disable_service_cmd:
								case ModemDevice_ServiceCmd.tServiceCmdCode.goto_rtu_protocol_service_cmd:
								case ModemDevice_ServiceCmd.tServiceCmdCode.goto_ascii_protocol_service_cmd:
								case ModemDevice_ServiceCmd.tServiceCmdCode.goto_tcp_protocol_service_cmd:
								case ModemDevice_ServiceCmd.tServiceCmdCode.goto_rs_protocol_service_cmd:
								case ModemDevice_ServiceCmd.tServiceCmdCode.goto_transparent_protocol_service_cmd:
								case ModemDevice_ServiceCmd.tServiceCmdCode.goto_default_protocol_service_cmd:
								case ModemDevice_ServiceCmd.tServiceCmdCode.update_pressure_service_cmd:
									break;
								case ModemDevice_ServiceCmd.tServiceCmdCode.default_settings_service_cmd:
								case ModemDevice_ServiceCmd.tServiceCmdCode.default_user_password_service_cmd:
									param.Access |= ModemDevice_ParamsDescr.Param.tAccess.passaccess;
									break;
								case ModemDevice_ServiceCmd.tServiceCmdCode.default_manufacture_service_cmd:
									param.Access |= ModemDevice_ParamsDescr.Param.tAccess.keyaccess | ModemDevice_ParamsDescr.Param.tAccess.buttonaccess;
									break;
								case ModemDevice_ServiceCmd.tServiceCmdCode.set_battery_service_cmd:
									param.Access |= ModemDevice_ParamsDescr.Param.tAccess.passaccess;
									break;
								case ModemDevice_ServiceCmd.tServiceCmdCode.set_date_time_service_cmd:
								case ModemDevice_ServiceCmd.tServiceCmdCode.connect_abonent1_service_cmd:
								case ModemDevice_ServiceCmd.tServiceCmdCode.connect_abonent2_service_cmd:
								case ModemDevice_ServiceCmd.tServiceCmdCode.send_sms_text1_service_cmd:
								case ModemDevice_ServiceCmd.tServiceCmdCode.send_sms_text2_service_cmd:
								case ModemDevice_ServiceCmd.tServiceCmdCode.sync_clock_service_cmd:
								case ModemDevice_ServiceCmd.tServiceCmdCode.erase_async_arch_service_cmd:
								case ModemDevice_ServiceCmd.tServiceCmdCode.force_firmware_update_service_cmd:
								case ModemDevice_ServiceCmd.tServiceCmdCode.switch_active_sim_service_cmd:
								case ModemDevice_ServiceCmd.tServiceCmdCode.switch_active_battery_service_cmd:
								case ModemDevice_ServiceCmd.tServiceCmdCode.start_write_settings_service_cmd:
								case ModemDevice_ServiceCmd.tServiceCmdCode.stop_write_settings_service_cmd:
								case ModemDevice_ServiceCmd.tServiceCmdCode.set_active_server_service_cmd:
								case ModemDevice_ServiceCmd.tServiceCmdCode.switch_consumption_test_service_cmd:
								case ModemDevice_ServiceCmd.tServiceCmdCode.reset_device_service_cmd:
									param.Access |= ModemDevice_ParamsDescr.Param.tAccess.passaccess;
									break;
								default:
									param.Access |= ModemDevice_ParamsDescr.Param.tAccess.passaccess;
									break;
							}
						}
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// Substate 0 announces the start and loads the archive info, which sets the counters to
		/// the whole archive. Substate 1 fetches one batch per call until the counter reaches zero
		/// or a stop is requested. Substate 2 clears the busy mark, returns to Monitoring and
		/// announces the stop. A failed info read repeats substate 0, so the start notification may
		/// be sent more than once.
		/// </summary>
		public CommonNamespace.ILoggerDescription.TypeError WorkLoop_ReadEntireRegister()
		{
			CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			try
			{
				switch (_machineSubState)
				{
					case 0:
						if (callOnReadRegisterProcess != null)
						{
							callOnReadRegisterProcess(MainWindow.tState.start_state);
						}
						if ((result = WorkLoop_ReadRegister_GetInfo()) == CommonNamespace.ILoggerDescription.TypeError.no_error)
						{
							_machineSubState++;
						}
						break;
					case 1:
						if (_stopReadRegister)
						{
							_stopReadRegister = false;
							_machineSubState++;
							break;
						}
						// A failed batch keeps substate 1, so the same records are requested again
						// on the next call.
						if ((result = WorkLoop_ReadRegister_GetData()) != CommonNamespace.ILoggerDescription.TypeError.no_error)
						{
							break;
						}
						break;
					case 2:
						_assigned4Task = false;
						GotoStateMachine(ModemDevice.tState.Monitoring);
						if (callOnReadRegisterProcess != null)
						{
							callOnReadRegisterProcess(MainWindow.tState.stop_state);
						}
						result = CommonNamespace.ILoggerDescription.TypeError.no_error;
						break;
					default:
						if (callOnReadRegisterProcess != null)
						{
							callOnReadRegisterProcess(MainWindow.tState.stop_state);
						}
						NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), string.Format("{0} ({1})", CommonNamespace.StringProvider.GetString("fUnexpectedState"), _machineSubState.ToString()));
						break;
				}
			}
			catch (Exception exc)
			{
				if (callOnReadRegisterProcess != null)
				{
					callOnReadRegisterProcess(MainWindow.tState.stop_state);
				}
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
			}
			return result;
		}
		/// <summary>
		/// Loads only the archive info block, which also triggers callOnReadAsyncArchInfo, then
		/// finishes the same way as the full read.
		/// </summary>
		public CommonNamespace.ILoggerDescription.TypeError WorkLoop_ReadRegisterInfo()
		{
			CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			try
			{
				switch (_machineSubState)
				{
					case 0:
						if (callOnReadRegisterProcess != null)
						{
							callOnReadRegisterProcess(MainWindow.tState.start_state);
						}
						if ((result = WorkLoop_ReadRegister_GetInfo()) == CommonNamespace.ILoggerDescription.TypeError.no_error)
						{
							_machineSubState++;
						}
						break;
					case 1:
						_assigned4Task = false;
						GotoStateMachine(ModemDevice.tState.Monitoring);
						if (callOnReadRegisterProcess != null)
						{
							callOnReadRegisterProcess(MainWindow.tState.stop_state);
						}
						result = CommonNamespace.ILoggerDescription.TypeError.no_error;
						break;
					default:
						if (callOnReadRegisterProcess != null)
						{
							callOnReadRegisterProcess(MainWindow.tState.stop_state);
						}
						NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), string.Format("{0} ({1})", CommonNamespace.StringProvider.GetString("fUnexpectedState"), _machineSubState.ToString()));
						break;
				}
			}
			catch (Exception exc)
			{
				if (callOnReadRegisterProcess != null)
				{
					callOnReadRegisterProcess(MainWindow.tState.stop_state);
				}
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
			}
			return result;
		}
		/// <summary>
		/// Like the full archive read, but after loading the info it asks the user for a 1-based
		/// range and skips ahead to its first record. For example, with 100 available and a choice
		/// of 11 to 20, the start becomes 10 and the end 19, the index moves 10 records forward,
		/// and 19-10+1 = 10 records are read. A cancelled dialog goes straight to the finishing
		/// step.
		/// </summary>
		public CommonNamespace.ILoggerDescription.TypeError WorkLoop_ReadPartialRegister()
		{
			uint i;
			uint reqStart = 0;
			uint reqRecords = 0;
			CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			try
			{
				switch (_machineSubState)
				{
					case 0:
						if (callOnReadRegisterProcess != null)
						{
							callOnReadRegisterProcess(MainWindow.tState.start_state);
						}
						if ((result = WorkLoop_ReadRegister_GetInfo()) == CommonNamespace.ILoggerDescription.TypeError.no_error)
						{

							reqStart = 1;
							reqRecords = _registerRecords_ToReadLeft;
							if (RequestRegisterRange4ReadWithoutExchangeStop(_registerRecords_ToReadLeft, ref reqStart, ref reqRecords))
							{
								reqStart--;
								reqRecords--;
								for (i = 0; i < reqStart; i++)
								{
									// Advanced one record per step with the same bounds, 0 to
									// MaxRecords-1, that the batch reader uses, so the skip lines
									// up with later reads.
									_registerRecords_IdxToRead = (ushort)CommonNamespace.Common.GetNextIdx(_registerRecords_IdxToRead, 0, _registerRecords_MaxRecords - 1);
								}
								_registerRecords_ToReadLeft = (ushort)(reqRecords - reqStart + 1);
								_machineSubState++;
							}
							else
							{
								_machineSubState = 2;
							}
						}
						break;
					case 1:
						if (_stopReadRegister)
						{
							_stopReadRegister = false;
							_machineSubState++;
							break;
						}
						if ((result = WorkLoop_ReadRegister_GetData()) != CommonNamespace.ILoggerDescription.TypeError.no_error)
						{
							break;
						}
						break;
					case 2:
						_assigned4Task = false;
						GotoStateMachine(ModemDevice.tState.Monitoring);
						if (callOnReadRegisterProcess != null)
						{
							callOnReadRegisterProcess(MainWindow.tState.stop_state);
						}
						result = CommonNamespace.ILoggerDescription.TypeError.no_error;
						break;
					default:
						if (callOnReadRegisterProcess != null)
						{
							callOnReadRegisterProcess(MainWindow.tState.stop_state);
						}
						NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), string.Format("{0} ({1})", CommonNamespace.StringProvider.GetString("fUnexpectedState"), _machineSubState.ToString()));
						break;
				}
			}
			catch (Exception exc)
			{
				if (callOnReadRegisterProcess != null)
				{
					callOnReadRegisterProcess(MainWindow.tState.stop_state);
				}
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
			}
			return result;
		}

		/// <summary>
		/// Reads the archive info and sets the read counters from its first entry. With bit 0 of
		/// Bits clear, it reads IndexToWrite records from index 0; with it set, it reads MaxCount
		/// records from IndexToWrite. For example, MaxCount 1000 and IndexToWrite 250 give 250
		/// records from 0, or 1000 records from 250.
		/// </summary>
		public CommonNamespace.ILoggerDescription.TypeError WorkLoop_ReadRegister_GetInfo()
		{
			CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			try
			{
				int len = 0;
				ushort addr = ModemDevice_ArchAsyncInfo.Addr;
				uint size = ModemDevice_ArchAsyncInfo.Size;
				byte[] dataDst = _data.MemoryMap.MemoryMap;
				Communications.CommunicationParams.tProtocol proto = _communicationProtocol.Channel.Params.Protocol;
				int i = 0;
				// Counters are zeroed first, so a failed read leaves nothing to fetch.
				_registerRecords_ToReadLeft = 0;
				_registerRecords_IdxToRead = 0;
				_registerRecords_MaxRecords = 0;

				NotifyInformation(CommonNamespace.StringProvider.GetString("Queries_GetRegisterInfo"));
				if ((result = ReadDataDiapason(addr, (ushort)(size / 2), dataDst,
					proto)) == CommonNamespace.ILoggerDescription.TypeError.no_error)
				{
					if ((len = _data.AsyncArchInfo.FromBuffer(dataDst, addr * 2, _logger)) == size)
					{
						NotifyInformation(CommonNamespace.StringProvider.GetString("fSuccess"));
						if (CommonNamespace.Bits.GET_BIT(_data.AsyncArchInfo.ArchInfo[i].Bits, 0) == false)
						{
							_registerRecords_ToReadLeft = _data.AsyncArchInfo.ArchInfo[i].IndexToWrite;
							_registerRecords_IdxToRead = 0;
						}
						else
						{
							_registerRecords_ToReadLeft = _data.AsyncArchInfo.ArchInfo[i].MaxCount;
							_registerRecords_IdxToRead = _data.AsyncArchInfo.ArchInfo[i].IndexToWrite;
						}
						_registerRecords_MaxRecords = _data.AsyncArchInfo.ArchInfo[i].MaxCount;
						if (callOnReadAsyncArchInfo != null)
						{
							callOnReadAsyncArchInfo(_data.AsyncArchInfo);
						}
					}
					else
					{
						NotifyInformation(string.Format("{0} ({1}/{2})", CommonNamespace.StringProvider.GetString("fUnexpectedLength"), ModemDevice_Settings.Size, len));
						result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
					}
				}
				else
				{
					return result;
				}
			}
			catch (Exception exc)
			{
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
				result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			}
			return result;
		}
		/// <summary>
		/// Fetches one batch of up to five records. It sends a request block with DataType 0 and
		/// the next record number, and reads the records in the same transaction. Each parsed
		/// record advances the index and decreases the counter. For example, 12 remaining records
		/// arrive as 5, 5 and 2, and the next call sees 0 and advances the caller's substate.
		/// </summary>
		public CommonNamespace.ILoggerDescription.TypeError WorkLoop_ReadRegister_GetData()
		{
			CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			try
			{
				int i;
				int len = 0;
				// Local copy of the class constant (5) used to cap the batch size.
				int _registerRecords_MaxToRead = ModemDevice._registerRecords_MaxToRead;
				int _registerRecords_ToRead = 0;
				// Sized for every preallocated slot, so any batch up to the maximum fits.
				byte[] dataDst = new byte[ModemDevice_RegisterRecord.Size * _registerRecords.Length];
				Communications.CommunicationParams.tProtocol proto = _communicationProtocol.Channel.Params.Protocol;

				byte[] dataSrc = new byte[ModemDevice_ValueType.Size];
				// The request block and all record slots are cleared before each batch, so
				// consumers must copy records they want to keep.
				_valueType.Clear();
				for (i = 0; i < _registerRecords.Length; i++)
				{
					_registerRecords[i].Clear();
				}

				if (_registerRecords_ToReadLeft > 0)
				{
					if (_registerRecords_ToReadLeft >= _registerRecords_MaxToRead)
					{
						_registerRecords_ToRead = _registerRecords_MaxToRead;
					}
					else
					{
						_registerRecords_ToRead = _registerRecords_ToReadLeft;
					}
				}
				else
				{
					// Advancing the substate here ends the loop in the entire and partial read
					// handlers, whose next step is the finish.
					_machineSubState++;
					return CommonNamespace.ILoggerDescription.TypeError.no_error;
				}
				_valueType.DataType = 0;
				_valueType.RecNum = _registerRecords_IdxToRead;
				_valueType.ToBuffer(dataSrc, 0, _logger);


				NotifyInformation(string.Format("{0} (idx={1}, number of records {2})", CommonNamespace.StringProvider.GetString("Queries_GetRegisterData"), _registerRecords_IdxToRead, _registerRecords_ToRead));

				if ((result = ReadWriteDataDiapason(
					ModemDevice_RegisterRecord.Addr,
					(ushort)(ModemDevice_RegisterRecord.Size / 2 * _registerRecords_ToRead),
					dataDst,
					0,
					ModemDevice_ValueType.Addr,
					(ushort)(ModemDevice_ValueType.Size / 2),
					dataSrc,
					proto
					)) == CommonNamespace.ILoggerDescription.TypeError.no_error)
				{
					// The list handed to callOnReadRegister is the same instance each time and
					// holds only this batch.
					_registerRecordsArray.Clear();
					for (i = 0; i < _registerRecords_ToRead; i++)
					{
						if ((len = _registerRecords[i].FromBuffer(dataDst, ModemDevice_RegisterRecord.Size * i, _logger)) != ModemDevice_RegisterRecord.Size)
						{
							NotifyInformation(string.Format("{0} ({1}/{2})", CommonNamespace.StringProvider.GetString("fUnexpectedLength"), ModemDevice_Settings.Size, len));
							return CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
						}
						_registerRecords_IdxToRead = (ushort)CommonNamespace.Common.GetNextIdx(_registerRecords_IdxToRead, 0, _registerRecords_MaxRecords - 1);
						_registerRecords_ToReadLeft -= 1;
						_registerRecordsArray.Add(_registerRecords[i]);
					}
					NotifyInformation(CommonNamespace.StringProvider.GetString("fSuccess"));
					if (callOnReadRegister != null)
					{
						callOnReadRegister(_registerRecordsArray);
					}
				}
				else
				{
					return result;
				}
			}
			catch (Exception exc)
			{
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
				result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			}
			return result;
		}
		#endregion

		#region Flowmeter
		/// <summary>
		/// Reads the flowmeter behind the modem. On a BLE channel it announces the start and
		/// enables RS-485 transit, saves the modem address, switches to address 0 and reads the
		/// slave's description, serial and data. It then restores the address and disables transit.
		/// Any failure, or a non-BLE channel, jumps to step 255, which restores the address if
		/// needed, clears the busy mark, returns to Monitoring and reports the result.
		/// </summary>
		public CommonNamespace.ILoggerDescription.TypeError WorkLoop_ReadFlowmeter()
		{
			CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			try
			{
				switch (_machineSubState)
				{
					case 0:
						///Делаем подключение
						if (_communicationProtocol.Channel.Params.Type == Communications.CommunicationParams.tType.ble)
						{
							if (callOnReadFlowmeter != null)
							{
								callOnReadFlowmeter(MainWindow.tState.start_state, _readFlowmeterResult, _slaveMemoryMap);
							}
							ModemDevice_ServiceCmd cmdSettingsWrite = new ModemDevice_ServiceCmd();
							cmdSettingsWrite.Cmd = (byte)ModemDevice_ServiceCmd.tServiceCmdCode.ble_rs485_transit_enable_service_cmd;
							cmdSettingsWrite.UShort = 0;
							if ((result = SendServiceCmd(cmdSettingsWrite)) == CommonNamespace.ILoggerDescription.TypeError.no_error)
							{
								_machineSubState++;
							}
							else
							{
								_readFlowmeterResult = false;
								// Saved here too, so the restore in step 255 leaves the address
								// unchanged when transit never started.
								_netAddrSaved = _netAddr;
								_machineSubState = 255;
							}
						}
						else
						{
							_readFlowmeterResult = false;
							_netAddrSaved = _netAddr;
							_machineSubState = 255;
						}
						break;
					case 1:
						// From here on, requests go to the slave at address 0 until step 5 or 255
						// restores the modem address.
						_netAddrSaved = _netAddr;
						_netAddr = 0;
						_machineSubState++;
						break;
					case 2:
						if ((result = WorkLoop_ReadFlowmeter_GetVersion()) == CommonNamespace.ILoggerDescription.TypeError.no_error)
						{
							_machineSubState++;
						}
						else
						{
							_machineSubState = 255;
						}
						break;
					case 3:
						if ((result = WorkLoop_ReadFlowmeter_GetSerial()) == CommonNamespace.ILoggerDescription.TypeError.no_error)
						{
							_machineSubState++;
						}
						else
						{
							_machineSubState = 255;
						}
						break;
					case 4:
						if ((result = WorkLoop_ReadFlowmeter_GetData()) == CommonNamespace.ILoggerDescription.TypeError.no_error)
						{
							_machineSubState++;
						}
						else
						{
							_machineSubState = 255;
						}
						break;
					case 5:
						_netAddr = _netAddrSaved;
						_machineSubState++;
						break;
					case 6:
						///Отключаемся, если подключались
						{
							ModemDevice_ServiceCmd cmdSettingsWrite = new ModemDevice_ServiceCmd();
							cmdSettingsWrite.Cmd = (byte)ModemDevice_ServiceCmd.tServiceCmdCode.ble_rs485_transit_disable_service_cmd;
							if ((result = SendServiceCmd(cmdSettingsWrite)) == CommonNamespace.ILoggerDescription.TypeError.no_error)
							{
								_readFlowmeterResult = true;
							}
						}
						// Step 255 follows whether or not the disable command succeeded. Only its
						// success sets the result true.
						_machineSubState = 255;
						break;
					case 255:
						// On success the address was already restored in step 5. On failure it is
						// restored here from the saved copy.
						if (!_readFlowmeterResult)
						{
							_netAddr = _netAddrSaved;
						}
						_assigned4Task = false;
						GotoStateMachine(ModemDevice.tState.Monitoring);
						if (callOnReadFlowmeter != null)
						{
							callOnReadFlowmeter(MainWindow.tState.stop_state, _readFlowmeterResult, _slaveMemoryMap);
						}
						result = CommonNamespace.ILoggerDescription.TypeError.no_error;
						break;
					default:
						if (callOnReadFlowmeter != null)
						{
							callOnReadFlowmeter(MainWindow.tState.stop_state, _readFlowmeterResult, _slaveMemoryMap);
						}
						NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), string.Format("{0} ({1})", CommonNamespace.StringProvider.GetString("fUnexpectedState"), _machineSubState.ToString()));
						break;
				}
			}
			catch (Exception exc)
			{
				if (callOnReadFlowmeter != null)
				{
					callOnReadFlowmeter(MainWindow.tState.stop_state, _readFlowmeterResult, _slaveMemoryMap);
				}
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
			}
			return result;
		}

		/// <summary>
		/// Reads 43 registers from address 0 of the slave into _slaveMemoryMap. Success lets the
		/// flowmeter sequence advance, and the data stays in the image that callOnReadFlowmeter
		/// receives.
		/// </summary>
		public CommonNamespace.ILoggerDescription.TypeError WorkLoop_ReadFlowmeter_GetVersion()
		{
			CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			try
			{
				byte[] dataDst = _slaveMemoryMap.MemoryMap;
				Communications.CommunicationParams.tProtocol proto = _communicationProtocol.Channel.Params.Protocol;

				ushort addr = 0;
				uint size = 43;

				NotifyInformation("Read flowmeter description");
				if ((result = ReadDataDiapason(addr, (ushort)(size), dataDst,
					proto)) == CommonNamespace.ILoggerDescription.TypeError.no_error)
				{
					ushort version = _slaveMemoryMap.GetUInt16(0, _logger);
				}
				else
				{
					return result;
				}
			}
			catch (Exception exc)
			{
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
				result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			}
			return result;
		}

		/// <summary>
		/// Reads two registers at address 570 of the slave into the same image. Its success or
		/// failure decides whether the sequence continues.
		/// </summary>
		public CommonNamespace.ILoggerDescription.TypeError WorkLoop_ReadFlowmeter_GetSerial()
		{
			CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			try
			{
				byte[] dataDst = _slaveMemoryMap.MemoryMap;
				Communications.CommunicationParams.tProtocol proto = _communicationProtocol.Channel.Params.Protocol;

				ushort addr = 570;
				uint size = 2;

				NotifyInformation("Read flowmeter serial number");
				if ((result = ReadDataDiapason(addr, (ushort)(size), dataDst,
					proto)) == CommonNamespace.ILoggerDescription.TypeError.no_error)
				{
					uint serial = _slaveMemoryMap.GetUInt32(570, _logger);
				}
				else
				{
					return result;
				}
			}
			catch (Exception exc)
			{
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
				result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			}
			return result;
		}

		/// <summary>
		/// Reads 24 registers starting at address 96 of the slave, covering the addresses read back
		/// from the image (98, 100, 104 and 108).
		/// </summary>
		public CommonNamespace.ILoggerDescription.TypeError WorkLoop_ReadFlowmeter_GetData()
		{
			CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			try
			{
				byte[] dataDst = _slaveMemoryMap.MemoryMap;
				Communications.CommunicationParams.tProtocol proto = _communicationProtocol.Channel.Params.Protocol;

				ushort addr = 96;
				uint size = 24;

				NotifyInformation("Read flowmeter data");
				if ((result = ReadDataDiapason(addr, (ushort)(size), dataDst,
					proto)) == CommonNamespace.ILoggerDescription.TypeError.no_error)
				{
					float pressure = _slaveMemoryMap.GetFloat(100, _logger);
					double q = _slaveMemoryMap.GetDouble(104, _logger);
					double v = _slaveMemoryMap.GetDouble(108, _logger);
					uint timestamp = _slaveMemoryMap.GetUInt32(98, _logger);
				}
				else
				{
					return result;
				}
			}
			catch (Exception exc)
			{
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
				result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			}
			return result;
		}
		#endregion

		#region Service
		/// <summary>
		/// Encodes the command into a ModemDevice_ServiceCmd.Size buffer and writes it to the
		/// ServiceCmd parameter address. The device error text, if any, is left in _strLastError
		/// for the caller.
		/// </summary>
		private CommonNamespace.ILoggerDescription.TypeError SendServiceCmd(ModemDevice_ServiceCmd cmd)
		{
			CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			try
			{
				byte[] dataSrc;
				byte errCode = 0;
				if ((dataSrc = new byte[ModemDevice_ServiceCmd.Size]) != null)
				{
					ModemDevice_ParamsDescr.Param param = null;

					param = _data.GetParam(ModemDevice_ParamsDescr.Param.tPublicType.ServiceCmd);
					cmd.ToBuffer(dataSrc, 0, _logger);

					if ((result = WriteDataDiapason(param.Addr, dataSrc, ref errCode,
						_communicationProtocol.Channel.Params.Protocol)) == CommonNamespace.ILoggerDescription.TypeError.no_error)
					{
						NotifyInformation(CommonNamespace.StringProvider.GetString("fSuccess"));
					}
					else
					{
						return result;
					}
				}
			}
			catch (Exception exc)
			{
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
				result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			}
			return result;
		}
		#endregion

		#region Update firmware
		/// <summary>
		/// Substate 0 ensures password access and loads the firmware file, substate 1 sends one
		/// block per call, substate 2 and any failure lead to step 255, and step 255 shows the
		/// outcome, clears the busy mark, returns to Monitoring and sends the final status
		/// callback. A password that fails to set the access bit leaves substate 0, so the next
		/// call checks the level again.
		/// </summary>
		public CommonNamespace.ILoggerDescription.TypeError WorkLoop_UpdateFirmware()
		{
			string forInfo = "";
			ushort currentAccessLevel = 0;
			CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			try
			{
				switch (_machineSubState)
				{
					case 0:
						if ((result = ReadAccessLevel(ref currentAccessLevel)) != CommonNamespace.ILoggerDescription.TypeError.no_error)
						{
							_machineSubState = 255;
							break;
						}
						// Without the password bit the method only tries to log in and then
						// breaks. The file is loaded on a later call, after the level has been
						// reread.
						if ((currentAccessLevel & 0x0001) == 0)
						{
							if (_strUserPassword == null) { _strUserPassword = ""; }
							if (!_strUserPassword.Equals(""))
							{
								if ((result = WriteAutorizationUserPasswordOp(_strUserPassword, ref currentAccessLevel)) != CommonNamespace.ILoggerDescription.TypeError.no_error)
								{
									_machineSubState = 255;
									break;
								}
								if ((currentAccessLevel & 0x0001) == 0)
								{
									_strUserPassword = "";
								}
							}

							if (_strUserPassword.Equals(""))
							{
								forInfo = GetStrUserPassword();
								if (forInfo != null)
								{
									if ((result = WriteAutorizationUserPasswordOp(forInfo, ref currentAccessLevel)) != CommonNamespace.ILoggerDescription.TypeError.no_error)
									{
										break;
									}
									if ((currentAccessLevel & 0x0001) != 0)
									{
										_strUserPassword = forInfo;
									}
								}
								else
								{
									forInfo = string.Format("{0} - {1} ({2} {3})",
										CommonNamespace.StringProvider.GetString("EnterPassword"),
										CommonNamespace.StringProvider.GetString(CommonNamespace.StringProvider.Abort),
										CommonNamespace.StringProvider.GetString("Messages_ForTheParameterWithAddress"), "Firmware update");
									NotifyInformation(forInfo);
									_machineSubState = 255;
									return CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
								}
							}
							break;
						}

						// Counters are reset before the file checks, so a failed load reports zero
						// progress.
						_firmwareUpdateBinDataLength = 0;
						_firmwareUpdateBinDataWritten = 0;
						if (_firmwareUpdatePath.Equals(""))
						{
							_machineSubState = 255;
							break;
						}
						if (!File.Exists(_firmwareUpdatePath))
						{
							_machineSubState = 255;
							break;
						}

						// Drops the image from an earlier update before loading the new file.
						if (_firmwareUpdateBinData != null)
						{
							_firmwareUpdateBinData = null;
						}
						if ((_firmwareUpdateBinData = File.ReadAllBytes(_firmwareUpdatePath)) == null)
						{
							_machineSubState = 255;
							break;
						}
						if (_firmwareUpdateBinData.Length == 0)
						{
							_machineSubState = 255;
							break;
						}
						_firmwareUpdateBinDataLength = (uint)_firmwareUpdateBinData.Length;
						_firmwareUpdateBinDataWritten = 0;
						_machineSubState++;
						break;
					case 1:
						if ((result = WorkLoop_WriteFirmware()) != CommonNamespace.ILoggerDescription.TypeError.no_error)
						{
							_machineSubState = 255;
							break;
						}
						break;
					case 2:
						_machineSubState = 255;
						break;
					case 255:
						// Uses _mainWnd without a null check, and the message box waits on the
						// loop thread until the user closes it.
						_mainWnd.SetStatusInfo_Status(CommonNamespace.StringProvider.GetString(_firmwareUpdateResult ? "OperationCompleted" : "OperationFailed") + "...");
						ShowMessageBox(CommonNamespace.StringProvider.GetString(_firmwareUpdateResult ? "OperationCompleted" : "OperationFailed"),
							CommonNamespace.StringProvider.GetString("MessageBoxes_Information"), MessageBoxButton.OK,
							MessageBoxImage.Asterisk);
						_assigned4Task = false;
						GotoStateMachine(ModemDevice.tState.Monitoring);
						if (callOnFirmwareUpdateStatusChanged != null)
						{
							callOnFirmwareUpdateStatusChanged(_firmwareUpdateBinDataWritten, 0, _firmwareUpdateBinDataLength, true, _firmwareUpdateResult);
						}
						result = CommonNamespace.ILoggerDescription.TypeError.no_error;
						break;
					default:
						NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), string.Format("{0} ({1})", CommonNamespace.StringProvider.GetString("fUnexpectedState"), _machineSubState.ToString()));
						break;
				}
			}
			catch (Exception exc)
			{
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
				_machineSubState = 255;
			}
			return result;
		}

		/// <summary>
		/// Sends the next block of at most 256 bytes to register 2626 as a write-only combined
		/// transaction. Each block has a 12-byte header: the stream type at byte 0 and the file
		/// offset at byte 4. Type 1 marks the first block, 3 the last and 2 the others; a file that
		/// fits in one block gets type 1. For a 600-byte file, the blocks are 256 bytes at 0 (type
		/// 1), 256 at 256 (type 2) and 88 at 512 (type 3), and the next call sees 600 ≥ 600 and
		/// reports success.
		/// </summary>
		private CommonNamespace.ILoggerDescription.TypeError WorkLoop_WriteFirmware()
		{
			CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.logicerror_error;
			try
			{
				if (_firmwareUpdateBinDataWritten < _firmwareUpdateBinDataLength)
				{
					int addr = 0;
					uint curBlockSize;
					uint fwBlockSize = 0x100;
					ushort addrW = 2626;
					int fwHeaderSize = 12;
					ushort streamType;
					string strInfo = "";

					curBlockSize = (_firmwareUpdateBinDataLength - _firmwareUpdateBinDataWritten);
					if (curBlockSize > fwBlockSize)
					{
						curBlockSize = fwBlockSize;
					}

					if (_firmwareUpdateBinDataWritten == 0)
					{
						streamType = 0x0001;
					}
					else if (_firmwareUpdateBinDataWritten + curBlockSize >= _firmwareUpdateBinDataLength)
					{
						streamType = 0x0003;
					}
					else
					{
						streamType = 0x0002;
					}

					// One padding byte is added when the block length is odd, so the buffer covers
					// whole registers. For example, 87 data bytes give 12+87+1 = 100 bytes, or 50
					// registers.
					byte[] firmwareUpdateData2Write = new byte[fwHeaderSize + curBlockSize + (curBlockSize & 1)];

					/* Making write data array */
					Array.Clear(firmwareUpdateData2Write, 0, firmwareUpdateData2Write.Length);
					CommonNamespace.Common.UInt16ToBuffer(streamType, firmwareUpdateData2Write, 0, ref addr);
					CommonNamespace.Common.UInt32ToBuffer(_firmwareUpdateBinDataWritten, firmwareUpdateData2Write, 4, ref addr);

					Array.Copy(_firmwareUpdateBinData, _firmwareUpdateBinDataWritten, firmwareUpdateData2Write, 0xC, curBlockSize);

					strInfo = string.Format("{0} ({1} / {2} / {3})", CommonNamespace.StringProvider.GetString("WindowCategoriesService_FirmwareUpdate_InProgress"), _firmwareUpdateBinDataWritten, curBlockSize, _firmwareUpdateBinDataLength);
					NotifyInformation(strInfo);
					_mainWnd.SetStatusInfo_Status(strInfo + "...");
					if (callOnFirmwareUpdateStatusChanged != null)
					{
						callOnFirmwareUpdateStatusChanged(_firmwareUpdateBinDataWritten, curBlockSize, _firmwareUpdateBinDataLength, false, false);
					}

					if ((result = ReadWriteDataDiapason(0, 0, null, 0, addrW, (ushort)(firmwareUpdateData2Write.Length / 2), firmwareUpdateData2Write,
						_communicationProtocol.Channel.Params.Protocol)) == CommonNamespace.ILoggerDescription.TypeError.no_error)
					{
						// The offset advances only after the device accepts the block, so a failed
						// block is not skipped over.
						_firmwareUpdateBinDataWritten += curBlockSize;
						NotifyInformation(CommonNamespace.StringProvider.GetString("fSuccess"));
						if (callOnFirmwareUpdateStatusChanged != null)
						{
							callOnFirmwareUpdateStatusChanged(_firmwareUpdateBinDataWritten, curBlockSize, _firmwareUpdateBinDataLength, true, true);
						}
					}
					else
					{
						if (callOnFirmwareUpdateStatusChanged != null)
						{
							callOnFirmwareUpdateStatusChanged(_firmwareUpdateBinDataWritten, curBlockSize, _firmwareUpdateBinDataLength, true, false);
						}
						return result;
					}
				}
				else
				{
					// All bytes are sent. The result is set and the substate moves to 2, which
					// leads to the finishing step on the next call.
					_firmwareUpdateResult = true;
					result = CommonNamespace.ILoggerDescription.TypeError.no_error;
					_machineSubState++;
				}
			}
			catch (Exception exc)
			{
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
			}
			return result;
		}
		#endregion

		#region Help
		//Dividing huge blocks of params into a smaller subdiapasons
		private void CreateSubdiapasonsArray(byte[] srcArray, List<ushort> addresses, List<byte[]> buffers, Communications.CommunicationParams.tProtocol proto)
		{
			// Compares the new settings image with the cached _data.Settings one register (2
			// bytes) at a time. It collects runs that start at a changed register and extend to
			// the last changed register, closing a run once it spans maxRegs bytes. For example,
			// with a limit of 8 bytes and changes at bytes 2, 6 and 20, it emits bytes 2–7 and
			// 20–21. Unchanged registers inside a run are sent again with their same values.
			int i;
			int subStart = -1, subEnd = 0, subLength = 0;
			ModemDevice_ParamsDescr.Param param = null;
			byte[] checkArray = null;

			checkArray = new byte[ModemDevice_Settings.Size];
			_data.Settings.ToBuffer(checkArray, 0, _logger);
			param = _data.GetParam(ModemDevice_ParamsDescr.Param.tPublicType.Settings);
			// The protocol's register limit is converted to bytes, since the loop indexes bytes.
			int maxRegs = ProtocolNamespace.ModbusProtocol.GetMaxRegsEnabled(proto, true) * 2;
			// Reads srcArray[i+1] and checkArray[i], so srcArray is expected to be of even length
			// and no longer than ModemDevice_Settings.Size.
			for (i = 0; i < srcArray.Length; i += 2)
			{
				if ((srcArray[i] != checkArray[i]) || (srcArray[i + 1] != checkArray[i + 1]))
				{
					if (subStart == -1)
					{
						subStart = i;
						subLength = 0;
					}
					subLength = i - subStart + 2;
				}
				if (subStart != -1)
				{
					if (i - subStart >= maxRegs)
					{
						byte[] wArr = new byte[subLength];
						buffers.Add(wArr);
						// Byte offset halved and added to the Settings base address gives the
						// register address of the run.
						addresses.Add((ushort)(param.Addr + subStart / 2));
						Array.Copy(srcArray, subStart, wArr, 0, subLength);
						subStart = -1;
					}
				}
			}
			// Emits the run still open when the image ends.
			if (subStart != -1)
			{
				byte[] wArr = new byte[subLength];
				buffers.Add(wArr);
				addresses.Add((ushort)(param.Addr + subStart / 2));
				Array.Copy(srcArray, subStart, wArr, 0, subLength);
			}
		}
		#endregion

		#region Special functions
		/// <summary>
		/// Uses the waiting variant, which keeps polling the device while the dialog is open.
		/// </summary>
		internal string GetStrUserPassword()
		{
			return GetStrUserPasswordWithoutExchangeStop();
		}
		internal MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
		{
			return ShowMessageBoxWithoutExchangeStop(messageBoxText, caption, button, icon);
		}

		/// <summary>
		/// Asks the main window directly and sends no keep-alive reads while it waits. Returns null
		/// without a main window.
		/// </summary>
		internal string GetStrUserPasswordWithExchangeStop()
		{
			if (_mainWnd != null)
			{
				return _mainWnd.RequestUserpassword();
			}
			return null;
		}
		/// <summary>
		/// Asks the UI to prompt from its own thread, then waits in 100 ms steps until the dialog
		/// finishes. On each step, while the connection is paired or connected, it reads one status
		/// register so the link stays active. The loop thread is blocked the whole time. It returns
		/// the entered text, or whatever the dialog stored for a cancel.
		/// </summary>
		internal string GetStrUserPasswordWithoutExchangeStop()
		{
			if (_mainWnd != null)
			{
				CommonNamespace.ILoggerDescription.ConnectionStatus connectionStatus;
				CommonNamespace.StringByReference str = new CommonNamespace.StringByReference();
				CommonNamespace.BoolByReference finished = new CommonNamespace.BoolByReference();
				_mainWnd.RequestUserPasswordFromThread(str, finished);
				do
				{
					if (_mainWnd != null)
					{
						connectionStatus = _mainWnd.GetConnectionStatus();
						switch(connectionStatus)
						{
							case CommonNamespace.ILoggerDescription.ConnectionStatus.paired:
							case CommonNamespace.ILoggerDescription.ConnectionStatus.connected:
								ReadDummyRegister();
								break;
						}
					}
					System.Threading.Thread.Sleep(100);
				} while (finished.Value == false);
				return str.Value;
			}
			return null;
		}
		/// <summary>
		/// Shows the dialog through the main window with no keep-alive reads, and returns None
		/// without a main window.
		/// </summary>
		internal MessageBoxResult ShowMessageBoxWithExchangeStop(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
		{
			if (_mainWnd != null)
			{
				return _mainWnd.MyMessageBox(messageBoxText, caption, button, icon);
			}
			return MessageBoxResult.None;
		}
		/// <summary>
		/// Same wait-and-poll pattern as the password prompt, but for a message box. It returns
		/// None without a main window.
		/// </summary>
		internal MessageBoxResult ShowMessageBoxWithoutExchangeStop(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
		{
			if (_mainWnd != null)
			{
				CommonNamespace.ILoggerDescription.ConnectionStatus connectionStatus;
				CommonNamespace.MessageBoxResultByReference result = new CommonNamespace.MessageBoxResultByReference();
				CommonNamespace.BoolByReference finished = new CommonNamespace.BoolByReference();
				_mainWnd.ShowMessageBoxFromThread(messageBoxText, caption, button, icon, result, finished);
				do
				{
					if (_mainWnd != null)
					{
						connectionStatus = _mainWnd.GetConnectionStatus();
						switch (connectionStatus)
						{
							case CommonNamespace.ILoggerDescription.ConnectionStatus.paired:
							case CommonNamespace.ILoggerDescription.ConnectionStatus.connected:
								ReadDummyRegister();
								break;
						}
					}
					System.Threading.Thread.Sleep(100);
				} while (finished.Value == false);
				return result.Value;
			}
			return MessageBoxResult.None;
		}
		/// <summary>
		/// Reads one register at the status address only to keep traffic flowing; the result is
		/// ignored and errors are only logged.
		/// </summary>
		internal void ReadDummyRegister()
		{
			try
			{
				byte[] buffer = _data.MemoryMap.MemoryMap;
				Communications.CommunicationParams.tProtocol protoType = _communicationProtocol.Channel.Params.Protocol;
				ReadDataDiapason(
						ModemDevice_Status.Addr,
						1,
						buffer,
						protoType);
			}
			catch (Exception exc)
			{
				NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
			}
		}
		/// <summary>
		/// Asks the UI for a record range, passing the available count and the initial from/to
		/// values, then waits with keep-alive reads. The ref arguments are updated only when the
		/// user confirms. It returns false when the user cancels or there is no main window.
		/// </summary>
		internal bool RequestRegisterRange4ReadWithoutExchangeStop(uint avail, ref uint from, ref uint to)
		{
			if (_mainWnd != null)
			{
				CommonNamespace.ILoggerDescription.ConnectionStatus connectionStatus;
				CommonNamespace.uintByReference availForRead = new CommonNamespace.uintByReference();
				CommonNamespace.uintByReference fromByReference = new CommonNamespace.uintByReference();
				CommonNamespace.uintByReference toByReference = new CommonNamespace.uintByReference();
				CommonNamespace.BoolByReference finished = new CommonNamespace.BoolByReference();
				CommonNamespace.BoolByReference responseOk = new CommonNamespace.BoolByReference();
				availForRead.Value = avail;
				fromByReference.Value = from;
				toByReference.Value = to;
				_mainWnd.RequestRegisterRange4ReadFromThread(responseOk, availForRead, fromByReference,
					toByReference, finished);
				do
				{
					if (_mainWnd != null)
					{
						connectionStatus = _mainWnd.GetConnectionStatus();
						switch (connectionStatus)
						{
							case CommonNamespace.ILoggerDescription.ConnectionStatus.paired:
							case CommonNamespace.ILoggerDescription.ConnectionStatus.connected:
								ReadDummyRegister();
								break;
						}
					}
					System.Threading.Thread.Sleep(100);
				} while (finished.Value == false);
				if (responseOk.Value)
				{
					from = fromByReference.Value;
					to = toByReference.Value;
					return true;
				}
				return false;
			}
			return false;
		}
		#endregion
		#endregion

		#region States
		/// <summary>
		/// State numbers are not in the order the machine passes through them; WorkLoop dispatches
		/// on the names.
		/// </summary>
		public enum tState
		{
			Identification = 0,
			ReadParams = 1,
			Monitoring = 2,
			WriteParams = 3,
			ReadEntireRegister = 4,
			ReadFlowmeter = 5,
			UpdateFirmware = 6,
			ReadRegisterInfo = 7,
			ReadPartialRegister = 8,
		}

		/// <summary>
		/// Busy while a WorkLoop call is doing work, and NotOccupied when monitoring found nothing
		/// to do. Size counts the members before it.
		/// </summary>
		internal enum tWorkLoopState
		{
			NotOccupied = 0,
			Busy = 1,
			Size = 2,
		}
		#endregion
	}
}
