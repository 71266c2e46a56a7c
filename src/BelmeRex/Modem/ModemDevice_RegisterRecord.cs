using CommonNamespace;
using System;
using System.Runtime.InteropServices;

namespace BelmeRex.Modem
{
    /// <summary>
    /// One record of the event log, 64 bytes, read in batches with function 0x48 after the
    /// ValueType request block (0x9C2) has named the first record. Byte layout, little-endian:
    ///   0  uint   ArchCounter     number of the record since the log was created
    ///   4  Chrono time stamp      day, month, year-2000, hour, minute, second
    ///  10  ushort Event           tRegisterRecType
    ///  12  byte[40] Data          event data, as ModemDevice_RegisterRecordParser reads it
    ///  52  ushort Bits            [3-0] active battery, [5-4] active SIM, [9-6] GSM signal level
    ///  54  ushort Voltage         supply voltage, mV
    ///  56  uint   BatCapLeft      battery capacity left, uAh
    ///  60  float  ConsumptionMom  momentary consumption, mA
    /// The records of a batch follow each other from register Addr (0x922): five records take
    /// 160 registers, end just before the ValueType block (0x9C2) and fit one 0x48 frame.
    /// </summary>
    class ModemDevice_RegisterRecord
    {
        public const int DATA_SIZE = 40;

        public static int Size
        {
            get { return (4 + ModemDevice_Chrono.Size + 2 + DATA_SIZE + 2 + 2 + 4 + 4); }
        }
        public static ushort Addr
        {
            get { return (0x922); }
        }

        /// <summary>
        /// Event codes in the order of their register_events_ keys in StringProvider; the
        /// pressure threshold, which has no key, comes last.
        /// </summary>
        public enum tRegisterRecType
        {
            restart_regtype = 0,
            dpChange_regtype,
            openClose_regtype,
            magnetKey_regtype,
            voltage_regtype,
            resource_regtype,
            defaultSettings_regtype,
            setSettings_regtype,
            defaultManufData_regtype,
            setManufData_regtype,
            defaultUserPass_regtype,
            setUserPass_regtype,
            gsm_regtype,
            clockSync_regtype,
            tcp_regtype,
            sms_regtype,
            hardware_error_regtype,
            firststart_regtype,
            firmwareupdate_regtype,
            consumption_test_regtype,
            gsmmodule_restarted_regtype,
            psensorThreshold_regtype,
        }

        /// <summary>
        /// Text of a sent SMS (Data[4] of an sms record).
        /// </summary>
        public enum tSmsText
        {
            opened_smstext = 0,
            dp_smstext,
            voltage_smstext,
            resource_smstext,
            test1_smstext,
            test2_smstext,
            pressure_low_smstext,
            pressure_high_smstext,
        }

        /// <summary>
        /// State change (Data[0]); size_transition is the count.
        /// </summary>
        public enum tTransition
        {
            onOff_transition = 0,
            offOn_transition,
            onOn_transition,
            size_transition,
        }

        /// <summary>
        /// Result of a finished session (Data[1]).
        /// </summary>
        public enum tOpResult
        {
            pending_opResult = 0,
            success_opResult,
            failure_opResult,
        }

        /// <summary>
        /// Discrete input (Data[1] of a dpChange record); size_dpNumber is the count.
        /// </summary>
        public enum tDpNumber
        {
            dp1_dpNumber = 0,
            dp2_dpNumber,
            size_dpNumber,
        }

        public uint ArchCounter = 0;
        public ModemDevice_Chrono Chrono = new ModemDevice_Chrono();
        public ushort Event = 0;
        public byte[] Data = new byte[DATA_SIZE];
        public ushort Bits = 0;
        public ushort Voltage = 0;
        public uint BatCapLeft = 0;
        public float ConsumptionMom = 0;

        public ModemDevice_RegisterRecord()
        {
            Clear();
        }
        public void Clear()
        {
            ArchCounter = 0;
            Chrono.Clear();
            Event = 0;
            Array.Clear(Data, 0, Data.Length);
            Bits = 0;
            Voltage = 0;
            BatCapLeft = 0;
            ConsumptionMom = 0;
        }
        /// <summary>
        /// Returns the bytes consumed, Size on success. A short buffer is logged and the count
        /// stops at the last field read.
        /// </summary>
        public int FromBuffer(byte[] buffer, int offset, ILogger logger)
        {
            int bufIdx = 0;
            try
            {
                ArchCounter = BitConverter.ToUInt32(buffer, offset + bufIdx); bufIdx += Marshal.SizeOf(ArchCounter);
                bufIdx += Chrono.FromBuffer(buffer, offset + bufIdx, logger);
                Event = BitConverter.ToUInt16(buffer, offset + bufIdx); bufIdx += Marshal.SizeOf(Event);
                Array.Copy(buffer, offset + bufIdx, Data, 0, Data.Length); bufIdx += Data.Length;
                Bits = BitConverter.ToUInt16(buffer, offset + bufIdx); bufIdx += Marshal.SizeOf(Bits);
                Voltage = BitConverter.ToUInt16(buffer, offset + bufIdx); bufIdx += Marshal.SizeOf(Voltage);
                BatCapLeft = BitConverter.ToUInt32(buffer, offset + bufIdx); bufIdx += Marshal.SizeOf(BatCapLeft);
                ConsumptionMom = BitConverter.ToSingle(buffer, offset + bufIdx); bufIdx += Marshal.SizeOf(ConsumptionMom);
            }
            catch (Exception ex)
            {
                if (logger != null)
                    logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
            }
            return bufIdx;
        }
        /// <summary>
        /// Copies values into this record's own Chrono and Data, so the copy stays as it is when
        /// the source is reused.
        /// </summary>
        public void CopyFrom(ModemDevice_RegisterRecord src)
        {
            ArchCounter = src.ArchCounter;
            Chrono.CopyFrom(src.Chrono);
            Event = src.Event;
            Array.Copy(src.Data, 0, Data, 0, Data.Length);
            Bits = src.Bits;
            Voltage = src.Voltage;
            BatCapLeft = src.BatCapLeft;
            ConsumptionMom = src.ConsumptionMom;
        }
    }
}
