/*
 * Holds a device's version record and converts it to and from a byte buffer in one fixed order:
 * four 16-bit header fields and a 32-bit serial, a 24-byte text, two 32-bit MCU words, the nested
 * Manuf and Slaves blocks, then fixed-width BLE and GSM text slots. FromBuffer and ToBuffer walk
 * this layout with a running count, return the bytes handled, and log instead of throwing on
 * failure. Clear resets every field, and CopyFrom copies another record into this one without
 * replacing the nested objects. BitConverter reads in the host's byte order.
 */
using System;
using System.Runtime.InteropServices;

using CommonNamespace;


namespace BelmeRex.Modem
{
    internal class ModemDevice_Version
       {
        /// <summary>
        /// Fixed byte widths of the text slots; the running offset always advances by the full
        /// width, whatever the string's length.
        /// </summary>
        private static int TEXT_FIELD_LENGTH_32 = 32;
        private static int TEXT_FIELD_LENGTH_16 = 16;

    public enum tDeviceType
            {
            /// <summary>
            /// Later members count up from here: TV7 is 0x1702, AST_MODEM 0x170C and
            /// SIZE_DEVICE_TYPES 0x170D, so the number of real types is SIZE_DEVICE_TYPES minus
            /// PITERFLOW_RS, which is 12.
            /// </summary>
            PITERFLOW_RS = 0x1701,
            TV7,
            RTP,
            HYDROTERM,
            IKARUSPLUS,
            KP7,
            PITERFLOW_K,
            PITERFLOW_SV,
            PITERFLOW_M,
            TV7MTOPTESTER,
            TV7MBOTTOMTESTER,
            AST_MODEM,

            SIZE_DEVICE_TYPES
            }

        /// <summary>
        /// Kept as a raw UInt16 rather than tDeviceType, so comparisons with the enum need a cast.
        /// </summary>
        public UInt16 DeviceType;
        public UInt16 SoftwareVersion;
        public UInt16 HardwareVersion;
        public UInt16 Res0;
        public UInt32 Serial;
        /// <summary>
        /// Its length, 24, sets the width of the text field in both directions; the decoded text
        /// itself goes to StrTextVers.
        /// </summary>
        public byte[] TextVersion = new byte[24];
        public UInt32 McuIDLl;
        public UInt32 McuIDLh;
        public ModemDevice_ManufDataInt Manuf = new ModemDevice_ManufDataInt();
        public ModemDevice_Slaves Slaves = new ModemDevice_Slaves();

        public string BleManufacturer = "";
        public string BleModel = "";
        public string BleLocalAddress = "";
        public string BleSoftware = "";
        public string GsmManufacturer = "";
        public string GsmModel = "";
        public string GsmSoftware = "";
        public string GsmImei = "";
        public string GsmImsi = "";

        public string StrTextVers = "";

        public static int Size
            {
            // 44 is the fixed head: 2+2+2+2+4 header bytes, 24 text bytes and 8 MCU bytes; 256 is
            // the BLE slots 32+32+32+16 = 112 plus the GSM slots 32+32+16+32+32 = 144.
            get { return 44 + ModemDevice_Slaves.Size + ModemDevice_ManufDataInt.Size + 256; }
            }
        /// <summary>
        /// Returns 0 on every call.
        /// </summary>
        public static UInt16 Addr { get { return 0; } }

        //-----------------------------------------------------------------
        public ModemDevice_Version()
            {
            Clear();
            }

        #region Разные процедуры-классуса...
        //-----------------------------------------------------------------
        public void Clear()
            {
            DeviceType		= 0;
            SoftwareVersion = 0;
            HardwareVersion = 0;
            Res0			= 0;
            Serial			= 0;
            McuIDLl			= 0;
            McuIDLh			= 0;
            // Zeroes the array in place rather than replacing it, so the 24-byte length used as
            // the field width stays.
            for (int i = 0; i < TextVersion.Length; i++)
                TextVersion[i]	= 0;
            StrTextVers		= "";
            Manuf.Clear();
            Slaves.Clear();

            BleManufacturer = "";
            BleModel        = "";
            BleLocalAddress = "";
            BleSoftware     = "";
            GsmManufacturer = "";
            GsmModel        = "";
            GsmSoftware     = "";
            GsmImei         = "";
            GsmImsi         = "";
            }

        //-----------------------------------------------------------------
        public int FromBuffer( byte[] buffer, int offset, ILogger logger )
            {
            // ret is the count of bytes consumed after offset; on failure it stops at the last
            // field read. Example: with 38 bytes left, the header and text take 36, McuIDLl needs
            // 4 more, BitConverter throws, and 36 is returned.
            int ret = 0;
            try
                {
                DeviceType = BitConverter.ToUInt16( buffer, offset );
                // Marshal.SizeOf gives 2 for each UInt16 and 4 for the UInt32, so the header takes
                // 12 bytes.
                ret += Marshal.SizeOf( DeviceType );
                SoftwareVersion = BitConverter.ToUInt16( buffer, offset + ret );
                ret += Marshal.SizeOf( SoftwareVersion );
                HardwareVersion = BitConverter.ToUInt16( buffer, offset + ret );
                ret += Marshal.SizeOf( HardwareVersion );
                Res0 = BitConverter.ToUInt16( buffer, offset + ret );
                ret += Marshal.SizeOf( Res0 );
                Serial = BitConverter.ToUInt32( buffer, offset + ret );
                ret += Marshal.SizeOf( Serial );

                // The text is decoded into StrTextVers; the TextVersion array only supplies the
                // length and is not filled here.
                StrTextVers = Common.GetStringFromByteArray( buffer, offset + ret, TextVersion.Length );
                ret += TextVersion.Length;

                McuIDLl = BitConverter.ToUInt32( buffer, offset + ret );
                ret += Marshal.SizeOf( McuIDLl );
                McuIDLh = BitConverter.ToUInt32( buffer, offset + ret );
                ret += Marshal.SizeOf( McuIDLh );

                // Manufacturer data
                ret += Manuf.FromBuffer(buffer, offset + ret, logger);

                // от стояков
                ret += Slaves.FromBuffer(buffer, offset+ret, logger);

                // 02/09/2016 - BLE
                BleManufacturer = Common.GetStringFromByteArray(buffer, offset + ret, TEXT_FIELD_LENGTH_32);
                // Everything from the BLE slots on sits after the Manuf and Slaves blocks, at an
                // offset that depends on the byte counts those blocks return.
                ret += TEXT_FIELD_LENGTH_32;
                BleModel = Common.GetStringFromByteArray(buffer, offset + ret, TEXT_FIELD_LENGTH_32);
                ret += TEXT_FIELD_LENGTH_32;
                BleLocalAddress = Common.GetStringFromByteArray(buffer, offset + ret, TEXT_FIELD_LENGTH_32);
                ret += TEXT_FIELD_LENGTH_32;
                BleSoftware = Common.GetStringFromByteArray(buffer, offset + ret, TEXT_FIELD_LENGTH_16);
                ret += TEXT_FIELD_LENGTH_16;

                // 02/09/2016 - GSM
                GsmManufacturer = Common.GetStringFromByteArray(buffer, offset + ret, TEXT_FIELD_LENGTH_32);
                // The GSM slots follow the BLE ones with no gap; together with them they make up
                // the 256 trailing bytes counted in Size.
                ret += TEXT_FIELD_LENGTH_32;
                GsmModel = Common.GetStringFromByteArray(buffer, offset + ret, TEXT_FIELD_LENGTH_32);
                ret += TEXT_FIELD_LENGTH_32;
                GsmSoftware = Common.GetStringFromByteArray(buffer, offset + ret, TEXT_FIELD_LENGTH_16);
                ret += TEXT_FIELD_LENGTH_16;
                GsmImei = Common.GetStringFromByteArray(buffer, offset + ret, TEXT_FIELD_LENGTH_32);
                ret += TEXT_FIELD_LENGTH_32;
                GsmImsi = Common.GetStringFromByteArray(buffer, offset + ret, TEXT_FIELD_LENGTH_32);
                ret += TEXT_FIELD_LENGTH_32;
                }
            catch (Exception e)
                {
                // With a null logger, the short count returned is the only sign of the failure.
                if (logger != null)
                    {
                    logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, e.Message);
                    }
                }

            return ret;
            }

        //-----------------------------------------------------------------
        public int ToBuffer(byte[] buffer, int offset, ILogger logger)
            {
            // Writing mirrors FromBuffer field for field, so the two must change together or
            // records will no longer read back.
            int ret = 0;
            try
                {
                // The helpers take ret by reference and later fields are placed at offset + ret,
                // so the layout matches FromBuffer only if each helper advances ret by the size it
                // wrote.
                Common.UInt16ToBuffer(DeviceType, buffer, offset + ret, ref ret);
                Common.UInt16ToBuffer(SoftwareVersion, buffer, offset + ret, ref ret);
                Common.UInt16ToBuffer(HardwareVersion, buffer, offset + ret, ref ret);
                Common.UInt16ToBuffer(Res0, buffer, offset + ret, ref ret);
                Common.UInt32ToBuffer(Serial, buffer, offset + ret, ref ret);

                // Writes StrTextVers, not the TextVersion array, into the 24-byte field.
                Common.PutStringToByteArray(StrTextVers, buffer, offset + ret, TextVersion.Length);
                ret += TextVersion.Length;

                Common.UInt32ToBuffer(McuIDLl, buffer, offset + ret, ref ret);
                Common.UInt32ToBuffer(McuIDLh, buffer, offset + ret, ref ret);

                // Manufacturer data
                ret += Manuf.ToBuffer(buffer, offset + ret, logger);

                // от стояков
                ret += Slaves.ToBuffer(buffer, offset + ret, logger);

                // 02/09/2016 - BLE
                Common.PutStringToByteArray(BleManufacturer, buffer, offset + ret, TEXT_FIELD_LENGTH_32);
                ret += TEXT_FIELD_LENGTH_32;
                Common.PutStringToByteArray(BleModel, buffer, offset + ret, TEXT_FIELD_LENGTH_32);
                ret += TEXT_FIELD_LENGTH_32;
                Common.PutStringToByteArray(BleLocalAddress, buffer, offset + ret, TEXT_FIELD_LENGTH_32);
                ret += TEXT_FIELD_LENGTH_32;
                Common.PutStringToByteArray(BleSoftware, buffer, offset + ret, TEXT_FIELD_LENGTH_16);
                ret += TEXT_FIELD_LENGTH_16;

                // 02/09/2016 - GSM
                Common.PutStringToByteArray(GsmManufacturer, buffer, offset + ret, TEXT_FIELD_LENGTH_32);
                ret += TEXT_FIELD_LENGTH_32;
                Common.PutStringToByteArray(GsmModel, buffer, offset + ret, TEXT_FIELD_LENGTH_32);
                ret += TEXT_FIELD_LENGTH_32;
                Common.PutStringToByteArray(GsmSoftware, buffer, offset + ret, TEXT_FIELD_LENGTH_16);
                ret += TEXT_FIELD_LENGTH_16;
                Common.PutStringToByteArray(GsmImei, buffer, offset + ret, TEXT_FIELD_LENGTH_32);
                ret += TEXT_FIELD_LENGTH_32;
                Common.PutStringToByteArray(GsmImsi, buffer, offset + ret, TEXT_FIELD_LENGTH_32);
                ret += TEXT_FIELD_LENGTH_32;
                }
            catch (Exception e)
                {
                // As in FromBuffer, the exception is logged and the count of bytes written before
                // it is returned.
                if (logger != null)
                    {
                    logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, e.Message);
                    }
                }

            return ret;
            }

        //-----------------------------------------------------------------
        public void CopyFrom(ModemDevice_Version src)
            {
            try
                {			
                // A null src throws here before anything is assigned, and the catch leaves this
                // record unchanged; a failure later on leaves a partial copy.
                DeviceType          = src.DeviceType;
                SoftwareVersion     = src.SoftwareVersion;
                HardwareVersion     = src.HardwareVersion;
                Res0                = src.Res0;
                Serial              = src.Serial; 
                StrTextVers         = src.StrTextVers;
                McuIDLl             = src.McuIDLl;
                McuIDLh             = src.McuIDLh;
                // Copies exactly TextVersion.Length bytes, 24, so src's array must be at least
                // that long.
                Array.Copy(src.TextVersion, 0, TextVersion, 0, TextVersion.Length);
  
                // Nested blocks are copied through their own CopyFrom, so this record keeps its
                // own Manuf and Slaves instances.
                Manuf.CopyFrom(src.Manuf);
                Slaves.CopyFrom(src.Slaves);

                BleManufacturer     = src.BleManufacturer; 
                BleModel            = src.BleModel;
                BleLocalAddress     = src.BleLocalAddress;
                BleSoftware         = src.BleSoftware;
                GsmManufacturer     = src.GsmManufacturer;
                GsmModel            = src.GsmModel;
                GsmSoftware         = src.GsmSoftware;
                GsmImei             = src.GsmImei;
                GsmImsi             = src.GsmImsi;
                }
            catch (Exception)
                {
                }
            }
        #endregion
        }
    }
