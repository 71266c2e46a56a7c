/*
 * Models the service command block at address 512: a command code, three argument slots (16-bit,
 * 32-bit and float), a Chrono timestamp and reserved words. FromBuffer and ToBuffer walk the
 * fields in the same order, cmd, ushort, uint, float, Chrono, res0, then six reserved ushorts, and
 * return the bytes covered. Size sums the same fields. The enums name the command codes, the
 * selectable protocols and the default sync timeout.
 */
using CommonNamespace;
using System;

namespace BelmeRex.Modem
{
    class ModemDevice_ServiceCmd
    {
        /// <summary>
        /// Codes 0 to 32 are stored in Cmd as a raw ushort. size_service_cmd (33) is the count of
        /// codes, not a command.
        /// </summary>
        internal enum tServiceCmdCode : int
        {
            reset_access_level_service_cmd = 0,
            set_date_time_service_cmd = 1,
            connect_abonent1_service_cmd = 2,
            connect_abonent2_service_cmd = 3,
            send_sms_text1_service_cmd = 4,
            send_sms_text2_service_cmd = 5,
            sync_clock_service_cmd = 6,
            default_settings_service_cmd = 7,
            default_user_password_service_cmd = 8,
            default_manufacture_service_cmd = 9,
            terminate_tcp_session_service_cmd = 10,
            reconnect_tcp_timeout_service_cmd = 11,
            set_battery_service_cmd = 12,
            set_rs485_modbus_slave_service_cmd = 13,
            acknowledge_hardware_errors_service_cmd = 14,
            ble_rs485_transit_enable_service_cmd = 15,                
            ble_rs485_transit_disable_service_cmd = 16,
            erase_async_arch_service_cmd = 17,
            force_firmware_update_service_cmd = 18,
            goto_rtu_protocol_service_cmd = 19,
            goto_ascii_protocol_service_cmd = 20,
            goto_tcp_protocol_service_cmd = 21,
            goto_rs_protocol_service_cmd = 22,
            goto_transparent_protocol_service_cmd = 23,
            goto_default_protocol_service_cmd = 24,
            switch_active_sim_service_cmd = 25,
            switch_active_battery_service_cmd = 26,
            start_write_settings_service_cmd = 27,
            stop_write_settings_service_cmd = 28,
            update_pressure_service_cmd = 29,
            set_active_server_service_cmd = 30,
            switch_consumption_test_service_cmd = 31,
            reset_device_service_cmd = 32,
            size_service_cmd = 33
        }

        /// <summary>
        /// size_protocol (5) is the count of the five protocols above it, not a protocol.
        /// </summary>
        internal enum tProtocol : int
        {
            modbus_RTU_protocol = 0,
            modbus_ASCII_protocol = 1,
            modbus_TCP_protocol = 2,
            modbus_PF_protocol = 3,
            transparent_protocol = 4,
            size_protocol = 5
        }

        /// <summary>
        /// ULong of sync_clock_service_cmd: the sync timeout, ms (the Launching page sends 5000).
        /// </summary>
        internal enum tSyncTimeout : uint
        {
            def_timeout_period = 5000
        }

        private ushort _cmd;  // 0
        private ushort _ushort;    // 2
        private uint _uint;      // 4
        private float _float;        // 8
        /// <summary>
        /// Public field, so callers reach the timestamp directly. It sits at byte 12, after the
        /// float, and res0 follows at 12 + ModemDevice_Chrono.Size.
        /// </summary>
        public ModemDevice_Chrono Chrono = new ModemDevice_Chrono();
        private UInt16 _res0;
        /// <summary>
        /// Six reserved words, 12 bytes, zeroed by Clear and carried through FromBuffer and
        /// ToBuffer unchanged.
        /// </summary>
        private UInt16[] _res1 = new UInt16[6];
        
        /// <summary>
        /// Nothing in this class checks the value against tServiceCmdCode.
        /// </summary>
        public UInt16 Cmd
        {
        get { return _cmd; }
        set { _cmd = value; }
        }        
        

        public UInt16 UShort
        {
            get { return _ushort; }
            set { _ushort = value; }
        }
        

        public UInt32 ULong
        {
            get { return _uint; }
            set { _uint = value; }
        }
        

        public float Float
        {
            get { return _float; }
            set { _float = value; }
        }

        public UInt16 Res0
        {
            get { return _res0; }
            set { _res0 = value; }
        }

        public static int Size
        {
            // Adds up to 2 + 2 + 4 + 4 + 2 + 12 = 26 bytes plus ModemDevice_Chrono.Size. The
            // trailing 12 is _res1's six 2-byte words.
            get { return sizeof(UInt16) * 2 + sizeof(uint) + sizeof(float) + ModemDevice_Chrono.Size + sizeof(UInt16) + 12; }
        } // sizeof возвращает размер элемента структуры выравнивание не проверяю

        public static ushort Addr
        {
            get { return 512; }
        }

        public ModemDevice_ServiceCmd()
        {
            Clear();
        }

        public void Clear()
        {
            _cmd = 0;
            _ushort = 0;
            _uint = 0;
            _float = 0;
            Chrono.Clear();
            _res0 = 0;

            for (byte i = 0; i < _res1.Length; i++)
            {
                _res1[i] = 0;
            }
        }

        /// <summary>
        /// Reads fields in wire order, in the machine's byte order, and returns the bytes consumed.
        /// There is no try/catch here, so a buffer shorter than the block throws to the caller, and
        /// fields read before the failure keep their new values. The logger is only passed on to
        /// Chrono.FromBuffer.
        /// </summary>
        public int FromBuffer(byte[] buffer, int offset, ILogger logger)
        {
            int index = 0;
            int i;

            _cmd = BitConverter.ToUInt16(buffer, offset + index);
            index += System.Runtime.InteropServices.Marshal.SizeOf(_cmd);

            _ushort = BitConverter.ToUInt16(buffer, offset + index);
            index += System.Runtime.InteropServices.Marshal.SizeOf(_ushort);

            _uint = BitConverter.ToUInt32(buffer, offset + index);
            index += System.Runtime.InteropServices.Marshal.SizeOf(_uint);

            _float = BitConverter.ToSingle(buffer, offset + index);
            index += System.Runtime.InteropServices.Marshal.SizeOf(_float);

            // Chrono reports how many bytes it took, which moves index to res0.
            index += Chrono.FromBuffer(buffer, offset + index, logger);

            _res0 = BitConverter.ToUInt16(buffer, offset + index);
            index += System.Runtime.InteropServices.Marshal.SizeOf(_res0);

            for (i = 0; i < _res1.Length; i++)
            {
                _res1[i] = BitConverter.ToUInt16(buffer, offset + index);
                index += System.Runtime.InteropServices.Marshal.SizeOf(_res1[i]);
            }	        

            return index;
        }

        /// <summary>
        /// Each write goes to offset + index, so the fields land one after another only through the
        /// ref index each Common helper receives and the Chrono count added here.
        /// </summary>
        public int ToBuffer(byte[] buffer, int offset, ILogger logger)
        {
            int index = 0;
            int i;

            Common.UInt16ToBuffer(_cmd, buffer, offset + index, ref index);
            Common.UInt16ToBuffer(_ushort, buffer, offset + index, ref index);
            Common.UInt32ToBuffer(_uint, buffer, offset + index, ref index);
            Common.FloatToBuffer(_float, buffer, offset + index, ref index);
            index += Chrono.ToBuffer(buffer, offset + index, logger);
            Common.UInt16ToBuffer(_res0, buffer, offset + index, ref index);

            for (i = 0; i < _res1.Length; i++)
            {
                Common.UInt16ToBuffer(_res1[i], buffer, offset + index, ref index);
            }

            return index;
        }
    }
}
