/*
 * Holds one snapshot of a modem device's status and decodes it from a raw byte buffer, with lookup
 * tables and static helpers that turn status codes into display text. FromBuffer walks the buffer
 * field by field in a fixed order, keeping a running byte count. It then hands the following bytes
 * to one GsmCmdStatus and to nine ServCmdStatus instances; each parses its own slice and returns
 * how many bytes it took. Clear resets every field in place, so the constructor must create the
 * nested objects and arrays before calling it. Size gives the full record length, 152 bytes.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.IO.Ports;
using CommonNamespace;

namespace BelmeRex.Modem
{
    /// <summary>
    /// Instances are mutable and reused: FromBuffer overwrites the fields of an existing object and
    /// of its nested status objects rather than creating new ones.
    /// </summary>
    class ModemDevice_Status
    {
        #region Logging
        /// <summary>
        /// Indexed by the registration code as a tCREGStatus value, so entry order must stay
        /// aligned with that enum: 11 entries for codes 0 to 10, matching size_creg. undefined_creg
        /// (0xFF) has no entry, so a code must be range-checked before indexing.
        /// </summary>
        public static string[] StrCRegStatus =
        {
            "not registered not searching", //0
            "registered home network", //1
            "not registered searching", //2
            "registration denied", //3
            "unknown", //4
            "registered roaming", //5
            "registered sms only home network", //6
            "registered sms only roaming", //7
            "empty", //8
            "registered csfb only home network", //9
            "registered csfb only roaming" //10
        };
        /// <summary>
        /// Same scheme for tCGREGStatus: 9 entries for codes 0 to 8, matching size_cgreg.
        /// undefined_cgreg (0xFF) is outside the array.
        /// </summary>
        public static string[] StrCGRegStatus =
        {
            "not registered not searching", //0
            "registered home network", //1
            "not registered searching", //2
            "registration denied", //3
            "unknown", //4
            "registered roaming", //5
            "empty1", //6
            "empty2", //7
            "attached for emergency" //8
        };
        /// <summary>
        /// Indexed by tGsmStrength: six entries for levels 0 to 5, each giving the upper bound of
        /// that band, with the last band open-ended.
        /// </summary>
        public static string[] StrGSMSignal =
        {
            "< -105 dBm", //0
            "< -93 dBm", //1
            "< -81 dBm", //2
            "< -69 dBm", //3
            "< -57 dBm", //4
            "≥ -57 dBm", //5
        };
        /// <summary>
        /// Entry i names bit i of the hardware error mask and follows the order of tHardwareErrors.
        /// The nine entries match size_hwerrors, and GetStrHardwareErrors falls back to a numbered
        /// label for any set bit beyond them.
        /// </summary>
        public static string[] StrHardwareErrors =
        {
            "Flash read", //flash_read_hwerrors
            "Flash write", //flash_write_hwerrors
            "Flash", //flash_error_hwerrors
            "BLE not responding", //ble_not_respond_hwerrors
            "GSM not responding", //gsm_not_respond_hwerrors
            "SIM1 is absent", //sim1_absent_respond_hwerrors
            "SIM2 is absent", //sim2_absent_respond_hwerrors
            "Consumption", //consumption_meas_hwerrors
            "Pressure sensor", //psensor_hwerrors
        };
        /// <summary>
        /// Each member's value is a bit position in the UInt32 HardwareErrors mask, which is why
        /// the count is capped at 32. size_hwerrors equals the number of defined bits, nine.
        /// </summary>
        public enum tHardwareErrors //Error codes, no more than 32 error codes
        {
            flash_read_hwerrors,
            flash_write_hwerrors,
            flash_error_hwerrors,
            ble_not_respond_hwerrors,
            gsm_not_respond_hwerrors,
            sim1_absent_respond_hwerrors,
            sim2_absent_respond_hwerrors,
            consumption_meas_hwerrors,
            psensor_hwerrors,
            size_hwerrors
        };
        /// <summary>
        /// Builds a comma-separated list of the set bits in a 32-bit error mask. The loop runs
        /// Marshal.SizeOf(UInt32) * 8 = 32 times. For each bit Bits.GET_BIT reports as set, it
        /// appends the matching StrHardwareErrors text, or a one-based label past the table.
        /// Example: 0x11 sets bits 0 and 4 and gives "Flash read, GSM not responding". A zero mask
        /// skips the loop and returns a localized string fetched by key.
        /// </summary>
        public static string GetStrHardwareErrors(UInt32 errors)
        {
            string strErrors = "";
            if (errors != 0)
            {
                strErrors = "";
                for (int i = 0; i < Marshal.SizeOf(errors) * 8; i++)
                {
                    if (Bits.GET_BIT(errors, i) == true)
                    {
                        // The separator goes in front of every name except the first, so the
                        // result never starts or ends with a comma.
                        if (strErrors.Equals("") != true) { strErrors += ", "; }
                        if (i < StrHardwareErrors.Length)
                        {
                            strErrors += StrHardwareErrors[i];
                        }
                        else
                        {
                            // Bit positions are zero-based but the label is one-based, so a mask
                            // of 0x200, bit 9, prints as #10.
                            strErrors += string.Format("#{0}", i + 1);
                        }
                    }
                }
            }
            else
            {
                strErrors = StringProvider.GetString("WindowCategoriesCommon_Common_HardwareErrors_No");
            }
            return strErrors;
        }
        #region tGSMCmdStatus
        /// <summary>
        /// Member values run from 0 in declaration order, so inserting or reordering members
        /// changes the numeric codes they stand for.
        /// </summary>
        public enum tGSMCmdStatus
        {
            idle_tGSMCmdStatus,
            init_tGSMCmdStatus,
            wait4reg_tGSMCmdStatus,
            activateProfile_tGSMCmdStatus,
            retrieveIp_tGSMCmdStatus,
            preparation_tGSMCmdStatus,
            connectingToServer_tGSMCmdStatus,
            connectedToServerNoExchange_tGSMCmdStatus,
            connectedToServerExchange_tGSMCmdStatus,
            disconnectingFromServer_tGSMCmdStatus,
            disconnectedFromServer_tGSMCmdStatus,
            connectingToSntpServer_tGSMCmdStatus,
            connectedToSntpServer_tGSMCmdStatus,
            disconnectingFromSntpServer_tGSMCmdStatus,
            disconnectedFromSntpServer_tGSMCmdStatus,
            checkingFirmwareUpdate_tGSMCmdStatus,
            getFtpFileList_tGSMCmdStatus,
            downloadingFirmware_tGSMCmdStatus,
            disconnectingFtpServer_tGSMCmdStatus,
            sendingSMS_tGSMCmdStatus,
            updatingFirmware_tGSMCmdStatus,
            size_tGSMCmdStatus
        };
        /// <summary>
        /// Maps a command status to localized text through StringProvider. Values with no case keep
        /// the default empty-value string; this includes size_tGSMCmdStatus and any number cast
        /// from outside the enum.
        /// </summary>
        public static string GetStrGSMCmdStatus(tGSMCmdStatus val)
        {
            string str = StringProvider.GetString("WindowCategoriesCommon2_EmptyValue");
            switch (val)
            {
                case tGSMCmdStatus.idle_tGSMCmdStatus: str = StringProvider.GetString("GSMCmdStatus_idle_tGSMCmdStatus"); break;
                case tGSMCmdStatus.init_tGSMCmdStatus: str = StringProvider.GetString("GSMCmdStatus_init_tGSMCmdStatus"); break;
                case tGSMCmdStatus.wait4reg_tGSMCmdStatus: str = StringProvider.GetString("GSMCmdStatus_wait4reg_tGSMCmdStatus"); break;
                case tGSMCmdStatus.activateProfile_tGSMCmdStatus: str = StringProvider.GetString("GSMCmdStatus_activateProfile_tGSMCmdStatus"); break;
                case tGSMCmdStatus.retrieveIp_tGSMCmdStatus: str = StringProvider.GetString("GSMCmdStatus_retrieveIp_tGSMCmdStatus"); break;
                case tGSMCmdStatus.preparation_tGSMCmdStatus: str = StringProvider.GetString("GSMCmdStatus_preparation_tGSMCmdStatus"); break;
                case tGSMCmdStatus.connectingToServer_tGSMCmdStatus: str = StringProvider.GetString("GSMCmdStatus_connectingToServer_tGSMCmdStatus"); break;
                case tGSMCmdStatus.connectedToServerNoExchange_tGSMCmdStatus: str = StringProvider.GetString("GSMCmdStatus_connectedToServerNoExchange_tGSMCmdStatus"); break;
                case tGSMCmdStatus.connectedToServerExchange_tGSMCmdStatus: str = StringProvider.GetString("GSMCmdStatus_connectedToServerExchange_tGSMCmdStatus"); break;
                case tGSMCmdStatus.disconnectingFromServer_tGSMCmdStatus: str = StringProvider.GetString("GSMCmdStatus_disconnectingFromServer_tGSMCmdStatus"); break;
                case tGSMCmdStatus.disconnectedFromServer_tGSMCmdStatus: str = StringProvider.GetString("GSMCmdStatus_disconnectedFromServer_tGSMCmdStatus"); break;
                // From here on the resource keys carry no GSMCmdStatus_ prefix, so the resource
                // entries must use exactly these ten keys.
                case tGSMCmdStatus.connectingToSntpServer_tGSMCmdStatus: str = StringProvider.GetString("connectingToSntpServer_tGSMCmdStatus"); break;
                case tGSMCmdStatus.connectedToSntpServer_tGSMCmdStatus: str = StringProvider.GetString("connectedToSntpServer_tGSMCmdStatus"); break;
                case tGSMCmdStatus.disconnectingFromSntpServer_tGSMCmdStatus: str = StringProvider.GetString("disconnectingFromSntpServer_tGSMCmdStatus"); break;
                case tGSMCmdStatus.disconnectedFromSntpServer_tGSMCmdStatus: str = StringProvider.GetString("disconnectedFromSntpServer_tGSMCmdStatus"); break;
                case tGSMCmdStatus.checkingFirmwareUpdate_tGSMCmdStatus: str = StringProvider.GetString("checkingFirmwareUpdate_tGSMCmdStatus"); break;
                case tGSMCmdStatus.getFtpFileList_tGSMCmdStatus: str = StringProvider.GetString("getFtpFileList_tGSMCmdStatus"); break;
                case tGSMCmdStatus.downloadingFirmware_tGSMCmdStatus: str = StringProvider.GetString("downloadingFirmware_tGSMCmdStatus"); break;
                case tGSMCmdStatus.disconnectingFtpServer_tGSMCmdStatus: str = StringProvider.GetString("disconnectingFtpServer_tGSMCmdStatus"); break;
                case tGSMCmdStatus.sendingSMS_tGSMCmdStatus: str = StringProvider.GetString("sendingSMS_tGSMCmdStatus"); break;
                case tGSMCmdStatus.updatingFirmware_tGSMCmdStatus: str = StringProvider.GetString("updatingFirmware_tGSMCmdStatus"); break;
            }
            return str;
        }
        #endregion
        #region tGSMCmdResult
        /// <summary>
        /// Values 0 to 3 in declaration order; size_tGSMCmdResult counts them.
        /// </summary>
        public enum tGSMCmdResult
        {
            wait_tGSMCmdResult,
            pending_tGSMCmdResult,
            success_tGSMCmdResult,
            failure_tGSMCmdResult,
            size_tGSMCmdResult
        };
        /// <summary>
        /// Same lookup scheme as GetStrGSMCmdStatus: any value without a case, such as
        /// size_tGSMCmdResult, yields the empty-value string.
        /// </summary>
        public static string GetStrGSMCmdResult(tGSMCmdResult val)
        {
            string str = StringProvider.GetString("WindowCategoriesCommon2_EmptyValue");
            switch (val)
            {
                case tGSMCmdResult.wait_tGSMCmdResult: str = StringProvider.GetString("GSMCmdResult_wait_tGSMCmdResult"); break;
                case tGSMCmdResult.pending_tGSMCmdResult: str = StringProvider.GetString("GSMCmdResult_pending_tGSMCmdResult"); break;
                case tGSMCmdResult.success_tGSMCmdResult: str = StringProvider.GetString("GSMCmdResult_success_tGSMCmdResult"); break;
                case tGSMCmdResult.failure_tGSMCmdResult: str = StringProvider.GetString("GSMCmdResult_failure_tGSMCmdResult"); break;
            }
            return str;
        }
        #endregion
        #region tGSMCmdTask
        public enum tGSMCmdTask
        {
            idle_tGSMCmdTask,
            connectToServer_tGSMCmdTask,
            sendSms_tGSMCmdTask,
            clockSync_tGSMCmdTask,
            firmwareCheck_tGSMCmdTask,
            firmwareUpdate_tGSMCmdTask,
            size_tGSMCmdTask
        };
        /// <summary>
        /// Returns localized text for a task code. Unmatched values, including size_tGSMCmdTask,
        /// yield the empty-value string.
        /// </summary>
        public static string GetStrGSMCmdTask(tGSMCmdTask val)
        {
            string str = StringProvider.GetString("WindowCategoriesCommon2_EmptyValue");
            switch (val)
            {
                case tGSMCmdTask.idle_tGSMCmdTask: str = StringProvider.GetString("GSMCmdTask_idle_tGSMCmdTask"); break;
                case tGSMCmdTask.connectToServer_tGSMCmdTask: str = StringProvider.GetString("GSMCmdTask_connectToServer_tGSMCmdTask"); break;
                case tGSMCmdTask.sendSms_tGSMCmdTask: str = StringProvider.GetString("GSMCmdTask_sendSms_tGSMCmdTask"); break;
                case tGSMCmdTask.clockSync_tGSMCmdTask: str = StringProvider.GetString("GSMCmdTask_clockSync_tGSMCmdTask"); break;
                case tGSMCmdTask.firmwareCheck_tGSMCmdTask: str = StringProvider.GetString("GSMCmdTask_firmwareCheck_tGSMCmdTask"); break;
                case tGSMCmdTask.firmwareUpdate_tGSMCmdTask: str = StringProvider.GetString("GSMCmdTask_firmwareUpdate_tGSMCmdTask"); break;
            }
            return str;
        }
        #endregion
        #endregion
        
        /// <summary>
        /// Backing fields for one decoded status record: FromBuffer overwrites them and Clear
        /// resets them.
        /// </summary>
        private DateTime _date;
        private UInt16 _accessLevel;
        private byte _gsmOn;
        private byte _gsmStatus;
        private byte _gprsStatus;
        private byte _activeSim;
        private byte _activeAbonent;
        private byte _activeServer;
        private byte _activeConnection;
        private byte _activeServerWait;
        private float _voltage;
        private float _consumptionCur;
        private float _temperature;
        private UInt32 _resourceLeft;
        private UInt32 _batCapacityLeft;
        private float _consumptionAvr;
        private float _estimatedTimeLeft;
        private UInt32 _hardwareErrors;
        private UInt16 _serviceBits;
        private byte _bleStatus;
        private byte _activeBattery;
        private byte _di1Status;
        private byte _di2Status;
        private byte _tamperStatus;
        private byte _mgKeyStatus;
        private byte _signalStrengthSIM1;
        private byte _signalStrengthSIM2;
        /// <summary>
        /// Kept non-null: the initializer, Clear and FromBuffer all substitute an empty string.
        /// </summary>
        private string _operatorNameSIM1 = "";
        private string _operatorNameSIM2 = "";
        /// <summary>
        /// Six raw clock bytes from the start of the record. The constructor allocates the array
        /// once, and Clear and FromBuffer reuse the same array.
        /// </summary>
        private byte[] _rtcArray;
        private GsmCmdStatus _gsmStatusCmd;
        /// <summary>
        /// One entry per TGsmTaskSource value, nine in all, each parsed from two bytes.
        /// </summary>
        private ServCmdStatus[] _cmdServStatus;
        /// <summary>
        /// Starts as NaN rather than 0 until FromBuffer reads a value; Clear restores NaN.
        /// </summary>
        private float _pressure = float.NaN;

        /// <summary>
        /// Numeric values 0 to 10 line up with StrCRegStatus indexes; undefined_creg is set apart
        /// at 0xFF.
        /// </summary>
        public enum tCREGStatus
        {
            not_registered_not_searching_creg = 0,
            registered_home_network_creg,
            not_registered_searching_creg,
            registration_denied_creg,
            unknown_creg,
            registered_roaming_creg,
            registered_sms_only_home_network_creg,
            registered_sms_only_roaming_creg,
            empty_creg,
            registered_csfb_only_home_network_creg,
            registered_csfb_only_roaming_creg,
            size_creg,
            undefined_creg = 0xFF
        };
        /// <summary>
        /// Values 0 to 8 line up with StrCGRegStatus indexes; undefined_cgreg is set apart at 0xFF.
        /// </summary>
        public enum tCGREGStatus
        {
            not_registered_not_searching_cgreg = 0,
            registered_home_network_cgreg,
            not_registered_searching_cgreg,
            registration_denied_cgreg,
            unknown_cgreg,
            registered_roaming_cgreg,
            empty1_cgreg,
            empty2_cgreg,
            attached_for_emergency_cgreg,
            size_cgreg,
            undefined_cgreg = 0xFF
        };
        /// <summary>
        /// GsmOn values: 0 while the GSM task has not completed its start.
        /// </summary>
        public enum tActive
        {
            not_completed_tActive = 0
        };
        /// <summary>
        /// Value n is the band index used by StrGSMSignal; the trailing comments give the band
        /// limits.
        /// </summary>
        public enum tGsmStrength
        {
            less_105dBm_gsmSignalStrength,  //RSSI < -105 dBm;    AT RSSI=0
            less_93dBm_gsmSignalStrength,   //-105 <= RSSI < -93; AT RSSI=1
            less_81dBm_gsmSignalStrength,   //-93 <= RSSI < -81;  AT RSSI=2
            less_69dBm_gsmSignalStrength,   //-81 <= RSSI < -69;  AT RSSI=3
            less_57dBm_gsmSignalStrength,   //-69 <= RSSI < -57;  AT RSSI=4
            more_57dBm_gsmSignalStrength,   //-57 <= RSSI;        AT RSSI=5
            size_gsmStrength
        };
        /// <summary>
        /// The first six members encode abonent and server as abonent index * 3 + server index,
        /// zero-based: abonent 2, server 3 gives 1 * 3 + 2 = 5. size_gsm_task_source is 9 and fixes
        /// both the length of CmdServStatus and the ServCmdStatus share of Size.
        /// </summary>
        public enum TGsmTaskSource
        {
          connect_abonent1_server1_gsm_task_source = 0,
          connect_abonent1_server2_gsm_task_source = 1,
          connect_abonent1_server3_gsm_task_source = 2,
          connect_abonent2_server1_gsm_task_source = 3,
          connect_abonent2_server2_gsm_task_source = 4,
          connect_abonent2_server3_gsm_task_source = 5,
          send_sms_gsm_task_source,
          clock_sync_gsm_task_source,
          read_psensor_gsm_task_source,
          size_gsm_task_source,
        };
        /// <summary>
        /// Values 0 to 4 in declaration order, with Size counting them. The enum is internal, so it
        /// is usable only within this assembly.
        /// </summary>
        internal enum tServiceBits
        {
            Sim1Present,
            Sim2Present,
            ConsumTestActive_ServiceBits,
            ConsumTestSuccess_ServiceBits,
            ConsumTestFailure_ServiceBits,
            Size
        };
        /// <summary>
        /// Explicit values 0 to 2, with size_DIState = 3 counting them.
        /// </summary>
        public enum tDIState
        {
            unused_DIState = 0,
            active_DIState = 1,
	          passive_DIState = 2,
	          size_DIState =3
        };
        /// <summary>
        /// Values 0 to 7 in declaration order; Size_BleStatus counts them.
        /// </summary>
        public enum tBleStatus
        {
            Idle_BleStatus = 0,
            TurningOn_BleStatus,
            TurningOff_BleStatus,
            Failure_BleStatus,
            StandBy_BleStatus,
            Shutdown_BleStatus,
            InConnectionActive_BleStatus,
            InConnectionPassive_BleStatus,
            Size_BleStatus,
        }

        /// <summary>
        /// Each operator name occupies exactly this many bytes in the record, so FromBuffer
        /// advances by 32 per name whatever the decoded text length.
        /// </summary>
        private static int OPERATOR_NAME_SIZE = 32;
        #region Properties
        public DateTime Date { get { return _date; } set { _date = value; } }
        public UInt16 AccessLevel { get { return _accessLevel; } set { _accessLevel = value; } }
        public byte GsmOn { get { return _gsmOn; } set { _gsmOn = value; } }
        public byte GsmStatus { get { return _gsmStatus; } set { _gsmStatus = value; } }
        public byte GprsStatus { get { return _gprsStatus; } set { _gprsStatus = value; } }
        public byte ActiveSim { get { return _activeSim; } set { _activeSim = value; } }
        public byte ActiveAbonent { get { return _activeAbonent; } set { _activeAbonent = value; } }
        public byte ActiveServer { get { return _activeServer; } set { _activeServer = value; } }
        public byte ActiveConnection { get { return _activeConnection; } set { _activeConnection = value; } }
        public byte ActiveServerWait { get { return _activeServerWait; } set { _activeServerWait = value; } }
        /// <summary>
        /// Returns the internal array itself, so writes by a caller change this object's stored
        /// clock bytes.
        /// </summary>
        public byte[] RtcArray { get { return _rtcArray; } }
        public float Voltage { get { return _voltage; } set { _voltage = value; } }
        public float ConsumptionCur { get { return _consumptionCur; } set { _consumptionCur = value; } }
        public float Temperature { get { return _temperature; } set { _temperature = value; } }
        public UInt32 ResourceLeft { get { return _resourceLeft; } set { _resourceLeft = value; } }
        public UInt32 BatCapacityLeft { get { return _batCapacityLeft; } set { _batCapacityLeft = value; } }
        public float ConsumptionAvr { get { return _consumptionAvr; } set { _consumptionAvr = value; } }
        public float EstimatedTimeLeft { get { return _estimatedTimeLeft; } set { _estimatedTimeLeft = value; } }
        public UInt32 HardwareErrors { get { return _hardwareErrors; } set { _hardwareErrors = value; } }
        public UInt16 ServiceBits { get { return _serviceBits; } set { _serviceBits = value; } }
        public byte BleStatus { get { return _bleStatus; } set { _bleStatus = value; } }
        public byte ActiveBattery { get { return _activeBattery; } set { _activeBattery = value; } }
        public byte DI1Status { get { return _di1Status; } set { _di1Status = value; } }
        public byte DI2Status { get { return _di2Status; } set { _di2Status = value; } }
        public byte TamperStatus { get { return _tamperStatus; } set { _tamperStatus = value; } }
        public byte MGKeyStatus { get { return _mgKeyStatus; } set { _mgKeyStatus = value; } }
        public byte SignalStrengthSIM1 { get { return _signalStrengthSIM1; } set { _signalStrengthSIM1 = value; } }
        public byte SignalStrengthSIM2 { get { return _signalStrengthSIM2; } set { _signalStrengthSIM2 = value; } }
        /// <summary>
        /// Read-only: these values change only through FromBuffer or Clear.
        /// </summary>
        public string OperatorNameSIM1 { get { return _operatorNameSIM1; } }
        public string OperatorNameSIM2 { get { return _operatorNameSIM2; } }
        public GsmCmdStatus GsmStatusCmd { get { return _gsmStatusCmd; } }
        public ServCmdStatus[] CmdServStatus { get { return _cmdServStatus; } }
        public float Pressure { get { return _pressure; } }
        #endregion
        
        /// <summary>
        /// Total record length is 126 + 8 + 18 = 152. The 126 bytes are the class's own fields: 122
        /// before the command statuses plus 4 for Pressure. GsmCmdStatus adds 8, and each of the 9
        /// ServCmdStatus entries adds 2. This is the same count FromBuffer returns after a complete
        /// read.
        /// </summary>
        public static int Size { get { return 126 + GsmCmdStatus.Size + ServCmdStatus.Size * (int)ModemDevice_Status.TGsmTaskSource.size_gsm_task_source; } }
        public static UInt16 Addr { get { return 0x680; } }
        /// <summary>
        /// Three past Addr, that is 0x683.
        /// </summary>
        public static UInt16 AddrAccessLevel { get { return (UInt16)(Addr + 3); } }

        /// <summary>
        /// The arrays and nested objects must exist before Clear runs. Clear writes through
        /// _rtcArray, _gsmStatusCmd and every _cmdServStatus element and would throw on null.
        /// </summary>
        public ModemDevice_Status()
        {
            _date = new DateTime(0);
            _rtcArray = new byte[6];
            _gsmStatusCmd = new GsmCmdStatus();
            _cmdServStatus = new ServCmdStatus[(int)ModemDevice_Status.TGsmTaskSource.size_gsm_task_source];
            for (int i = 0; i < _cmdServStatus.Length; i++)
            {
              _cmdServStatus[i] = new ServCmdStatus();
            }

            Clear();
        }
        /// <summary>
        /// Resets every value in place and keeps the existing array and nested object instances.
        /// References obtained from RtcArray, GsmStatusCmd or CmdServStatus therefore stay valid
        /// and see the reset values.
        /// </summary>
        public void Clear()
        {
            _date = new DateTime(0);

            _accessLevel = 0;
            _gsmOn = 0;
            _gsmStatus = 0;
            _gprsStatus = 0;
            _activeSim = 0;
            _activeAbonent = 0;
            _activeServer = 0;
            _activeConnection = 0;
            _activeServerWait = 0;
            _voltage = 0;
            _consumptionCur = 0;
            _temperature = 0;
            for (int i = 0; i < _rtcArray.Length; i++)
            {
                _rtcArray[i] = 0;
            }
            _resourceLeft = 0;
            _batCapacityLeft = 0;
            _consumptionAvr = 0;
            _estimatedTimeLeft = 0;
            _hardwareErrors = 0;
            _serviceBits = 0;
            _bleStatus = 0;
            _activeBattery = 0;
            _di1Status = 0;
            _di2Status = 0;
            _tamperStatus = 0;
            _mgKeyStatus = 0;
            _signalStrengthSIM1 = 0;
            _signalStrengthSIM2 = 0;
            _operatorNameSIM1 = "";
            _operatorNameSIM2 = "";
            // Nested statuses reset Result to 1, not 0, through their own Clear.
            _gsmStatusCmd.Clear();
            for (int i = 0; i < _cmdServStatus.Length; i++)
            {
              _cmdServStatus[i].Clear();
            }
            _pressure = float.NaN;
        }
        /// <summary>
        /// Decodes one status record starting at offset and returns how many bytes it consumed, 152
        /// (Size) on a complete read. Fields are read in fixed order, multi-byte ones with
        /// BitConverter in the host byte order. Any exception, such as a short or null buffer, is
        /// caught and passed to logger if one is given. Fields not yet reached keep their previous
        /// values, and the count covers only bytes before the failing read.
        /// </summary>
        public int FromBuffer(byte[] buffer, int offset, ILogger logger)
        {
            int sizeCopied = 0;
            try
            {
                // Date
                for (int i = 0; i < _rtcArray.Length; i++)
                {
                    _rtcArray[i] = buffer[offset + sizeCopied];
                    sizeCopied++;
                }
                try
                {
                    // The six bytes are taken as day, month, year since 2000, hour, minute and
                    // second. Values DateTime rejects make the constructor throw, such as the
                    // all-zero bytes left by Clear, where month 0 is out of range. The catch turns
                    // that into DateTime(0), so a bad clock never aborts the rest of the parse.
                    _date = new DateTime(_rtcArray[2] + 2000, _rtcArray[1], _rtcArray[0], _rtcArray[3], _rtcArray[4], _rtcArray[5]);
                }
                catch (Exception)
                {
                    _date = new DateTime(0);
                }
                // AccessLevel
                _accessLevel = BitConverter.ToUInt16(buffer, offset + sizeCopied);
                // AccessLevel sits at record offsets 6 and 7, right after the clock bytes; eight
                // single-byte status fields follow at offsets 8 to 15.
                sizeCopied += Marshal.SizeOf(_accessLevel);
                // GsmOn
                _gsmOn = buffer[offset + sizeCopied];
                sizeCopied += Marshal.SizeOf(_gsmOn);
                // GsmStatus
                _gsmStatus = buffer[offset + sizeCopied];
                sizeCopied += Marshal.SizeOf(_gsmStatus);
                // GprsStatus
                _gprsStatus = buffer[offset + sizeCopied];
                sizeCopied += Marshal.SizeOf(_gprsStatus);
                // ActiveSim
                _activeSim = buffer[offset + sizeCopied];
                sizeCopied += Marshal.SizeOf(_activeSim);
                // ActiveAbonent
                _activeAbonent = buffer[offset + sizeCopied];
                sizeCopied += Marshal.SizeOf(_activeAbonent);
                // ActiveServer
                _activeServer = buffer[offset + sizeCopied];
                sizeCopied += Marshal.SizeOf(_activeServer);
                // ActiveConnection
                _activeConnection = buffer[offset + sizeCopied];
                sizeCopied += Marshal.SizeOf(_activeConnection);
                // ActiveServerWait
                _activeServerWait = buffer[offset + sizeCopied];
                // This is a byte field, so advancing by 1 equals Marshal.SizeOf on it; both forms
                // appear below.
                sizeCopied += 1;
                // Voltage
                _voltage = BitConverter.ToSingle(buffer, offset + sizeCopied);
                // The three floats Voltage, ConsumptionCur and Temperature occupy offsets 16 to
                // 27; ResourceLeft and BatCapacityLeft follow at 28 to 35.
                sizeCopied += Marshal.SizeOf(_voltage);
                // ConsumptionCur
                _consumptionCur = BitConverter.ToSingle(buffer, offset + sizeCopied);
                sizeCopied += Marshal.SizeOf(_consumptionCur);
                // Temperature
                _temperature = BitConverter.ToSingle(buffer, offset + sizeCopied);
                sizeCopied += Marshal.SizeOf(_temperature);
                // ResourceLeft
                _resourceLeft = BitConverter.ToUInt32(buffer, offset + sizeCopied);
                sizeCopied += Marshal.SizeOf(_resourceLeft);
                // BatCapacityLeft
                _batCapacityLeft = BitConverter.ToUInt32(buffer, offset + sizeCopied);
                sizeCopied += Marshal.SizeOf(_batCapacityLeft);
                // ConsumptionAvr
                _consumptionAvr = BitConverter.ToSingle(buffer, offset + sizeCopied);
                // ConsumptionAvr and EstimatedTimeLeft take offsets 36 to 43, then HardwareErrors
                // 44 to 47 and ServiceBits 48 to 49.
                sizeCopied += Marshal.SizeOf(_consumptionAvr);
                // EstimatedTimeLeft
                _estimatedTimeLeft = BitConverter.ToSingle(buffer, offset + sizeCopied);
                sizeCopied += Marshal.SizeOf(_estimatedTimeLeft);
                // HardwareErrors
                _hardwareErrors = BitConverter.ToUInt32(buffer, offset + sizeCopied);
                sizeCopied += Marshal.SizeOf(_hardwareErrors);
                // ServiceBits
                _serviceBits = BitConverter.ToUInt16(buffer, offset + sizeCopied);
                sizeCopied += Marshal.SizeOf(_serviceBits);
                // BleStatus
                _bleStatus = buffer[offset + sizeCopied];
                // Six single-byte fields, BleStatus through MGKeyStatus, take offsets 50 to 55,
                // then the two signal strengths take 56 and 57.
                sizeCopied += 1;
                // ActiveBattery
                _activeBattery = buffer[offset + sizeCopied];
                sizeCopied += 1;
                // DI1Status
                _di1Status = buffer[offset + sizeCopied];
                sizeCopied += 1;
                // DI2Status
                _di2Status = buffer[offset + sizeCopied];
                sizeCopied += 1;
                // TamperStatus
                _tamperStatus = buffer[offset + sizeCopied];
                sizeCopied += 1;
                // MGKeyStatus
                _mgKeyStatus = buffer[offset + sizeCopied];
                sizeCopied += 1;
                // SignalStrengthSIM1
                _signalStrengthSIM1 = buffer[offset + sizeCopied];
                sizeCopied += Marshal.SizeOf(_signalStrengthSIM1);
                // SignalStrengthSIM2
                _signalStrengthSIM2 = buffer[offset + sizeCopied];
                sizeCopied += Marshal.SizeOf(_signalStrengthSIM2);
                // OperatorNameSIM1
                _operatorNameSIM1 = Common.GetStringFromByteArray(buffer, offset + sizeCopied, OPERATOR_NAME_SIZE);
                // An operator name that decodes to null is stored as an empty string, so
                // OperatorNameSIM1 never returns null after a read.
                if (_operatorNameSIM1 == null) { _operatorNameSIM1 = ""; }
                // Advances by the fixed slot size, so SIM1's name spans offsets 58 to 89 and
                // SIM2's spans 90 to 121.
                sizeCopied += OPERATOR_NAME_SIZE;
                // OperatorNameSIM2
                _operatorNameSIM2 = Common.GetStringFromByteArray(buffer, offset + sizeCopied, OPERATOR_NAME_SIZE);
                if (_operatorNameSIM2 == null) { _operatorNameSIM2 = ""; }
                sizeCopied += OPERATOR_NAME_SIZE;
                // ModemStatusCommand
                sizeCopied += _gsmStatusCmd.FromBuffer(buffer, offset + sizeCopied, logger);
                //ModemStatusCommand for 9 server tasks
                for (int i = 0; i < _cmdServStatus.Length; i++)
                {
                    // Each nested parser catches and logs its own errors and returns the bytes it
                    // read, and that count, not the fixed Size, moves the offset. A complete pass
                    // reads the 8-byte command status at 122 to 129, then 2 bytes per task status
                    // at 130 to 147.
                    sizeCopied += _cmdServStatus[i].FromBuffer(buffer, offset + sizeCopied, logger);
                }
                
                // _pressure
                _pressure = BitConverter.ToSingle(buffer, offset + sizeCopied);
                // Pressure occupies offsets 148 to 151, so a complete read returns 152, equal to
                // Size.
                sizeCopied += Marshal.SizeOf(_pressure);
                
            }
            catch (Exception ex)
            {
                // Only the exception message reaches the logger. With no logger the failure is
                // silent, and only the short return count shows it.
                if (logger != null) { logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message); }
            }
            return sizeCopied;
        }


        /// <summary>
        /// Eight bytes describing the current GSM command, read in the order of its fields; Size
        /// and FromBuffer both count eight.
        /// </summary>
        public class GsmCmdStatus
        {
            private byte _status;
            private byte _result;
            private byte _task;
            private byte _abonent;
            private byte _server;
            private byte _attempt;
            private byte _res0;
            private byte _res1;
            public byte Status { get { return _status; } set { _status = value; } }
            public byte Result { get { return _result; } set { _result = value; } }
            public byte Task { get { return _task; } set { _task = value; } }
            public byte Abonent { get { return _abonent; } set { _abonent = value; } }
            public byte Server { get { return _server; } set { _server = value; } }
            public byte Attempt { get { return _attempt; } set { _attempt = value; } }
            public byte Res0 { get { return _res0; } set { _res0 = value; } }
            public byte Res1 { get { return _res1; } set { _res1 = value; } }


            public static int Size { get { return 1 + 1 + 1 + 1 + 1 + 1 + 1 + 1; /*8*/ } }

            public GsmCmdStatus()
            {
                Clear();
            }
            /// <summary>
            /// Result resets to 1, unlike every other byte; read as a tGSMCmdResult, that value is
            /// pending_tGSMCmdResult.
            /// </summary>
            public void Clear()
            {
                _status = 0;
                _result = 1;
                _task = 0;
                _abonent = 0;
                _server = 0;
                _attempt = 0;
                _res0 = 0;
                _res1 = 0;
            }
            /// <summary>
            /// Reads eight consecutive bytes at offset and returns the number read. An index past
            /// the buffer end is caught and logged, which leaves later bytes unchanged and the
            /// count short.
            /// </summary>
            public int FromBuffer(byte[] buffer, int offset, ILogger logger)
            {
                int sizeCopied = 0;
                try
                {
                    _status = buffer[offset + sizeCopied];
                    sizeCopied += Marshal.SizeOf(_status);
                    _result = buffer[offset + sizeCopied];
                    sizeCopied += Marshal.SizeOf(_result);
                    _task = buffer[offset + sizeCopied];
                    sizeCopied += Marshal.SizeOf(_task);
                    _abonent = buffer[offset + sizeCopied];
                    sizeCopied += Marshal.SizeOf(_abonent);
                    _server = buffer[offset + sizeCopied];
                    sizeCopied += Marshal.SizeOf(_server);
                    _attempt = buffer[offset + sizeCopied];
                    sizeCopied += Marshal.SizeOf(_attempt);
                    _res0 = buffer[offset + sizeCopied];
                    sizeCopied += Marshal.SizeOf(_res0);
                    _res1 = buffer[offset + sizeCopied];
                    sizeCopied += Marshal.SizeOf(_res1);
                }
                catch (Exception ex)
                {
                    if (logger != null) { logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message); }
                }
                return sizeCopied;
            }
        }
        /// <summary>
        /// Two-byte status and result pair, kept once per TGsmTaskSource entry.
        /// </summary>
        public class ServCmdStatus
        {
          private byte _status;
          private byte _result;
          public byte Status { get { return _status; } set { _status = value; } }
          public byte Result { get { return _result; } set { _result = value; } }

          public static int Size { get { return 1 + 1; /*2*/ } }

          public ServCmdStatus()
          {
              Clear();
          }
          /// <summary>
          /// Same reset convention as GsmCmdStatus: Status 0, Result 1.
          /// </summary>
          public void Clear()
          {
              _status = 0;
              _result = 1;
          }
          /// <summary>
          /// Reads Status then Result and returns 2, or fewer if the buffer ends first. Errors are
          /// logged, not thrown.
          /// </summary>
          public int FromBuffer(byte[] buffer, int offset, ILogger logger)
          {
              int sizeCopied = 0;
              try
              {
                  _status = buffer[offset + sizeCopied];
                  sizeCopied += Marshal.SizeOf(_status);
                  _result = buffer[offset + sizeCopied];
                  sizeCopied += Marshal.SizeOf(_result);
              }
              catch (Exception ex)
              {
                  if (logger != null) { logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message); }
              }
              return sizeCopied;
          }
        }
    }
}
