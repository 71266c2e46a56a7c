/*
 * Holds a manufacturing record and converts it to and from a byte array: a 32-bit serial, a 16-bit
 * device type, two reserved bytes, then a nested ModemDevice_ManufDataInt. FromBuffer and ToBuffer
 * pass the nested record the current offset and add its returned byte count to their own. Load and
 * Save persist the whole object to a file through Serializer.
 */
using CommonNamespace;
using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace BelmeRex.Modem
{
    public class ModemDevice_ManufData
    {
        /// <summary>
        /// 8 bytes for serial, type and reserved bytes plus the nested record: 8 + 104 = 112.
        /// </summary>
        public static int Size
        {
            get { return (8 + ModemDevice_ManufDataInt.Size); }
        }
        public static ushort Addr
        {
            get { return (0x7E0); }
        }
        public UInt32 Serial = 0;
        public ushort DeviceType = 0;
        public byte Res0 = 0;
        public byte Res1 = 0;
        public ModemDevice_ManufDataInt Manuf = new ModemDevice_ManufDataInt();
        public ModemDevice_ManufData()
        {
            Clear();
        }
        public void Clear()
        {
            Serial = 0;
            DeviceType = 0;
            Res0 = 0;
            Res1 = 0;
           Manuf.Clear();
        }
        public int FromBuffer(byte[] buffer, int offset, ILogger logger)
        {
            int bufIdx = 0;
            try
            {
                Serial = BitConverter.ToUInt32(buffer, offset + bufIdx); bufIdx += Marshal.SizeOf(Serial);
                DeviceType = BitConverter.ToUInt16(buffer, offset + bufIdx); bufIdx += Marshal.SizeOf(DeviceType);
                Res0 = buffer[offset + bufIdx]; bufIdx++;
                Res1 = buffer[offset + bufIdx]; bufIdx++;
                // The nested record catches and logs its own exceptions, so a short buffer inside
                // it does not reach the catch below. Only its smaller returned count shows the
                // failure.
                bufIdx += Manuf.FromBuffer(buffer, offset + bufIdx, logger);
            }
            catch (Exception ex)
            {
                if(logger != null)
                    logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
            }
            return bufIdx;
        }
        public int ToBuffer(byte[] buffer, int offset, ILogger logger)
        {
            int bufIdx = 0;
            try
            {
                // These helpers take bufIdx by ref, unlike the byte writes below, which advance it
                // explicitly.
                Common.UInt32ToBuffer(Serial, buffer, offset + bufIdx, ref bufIdx);
                Common.UInt16ToBuffer(DeviceType, buffer, offset + bufIdx, ref bufIdx);
                buffer[offset + bufIdx] = Res0; bufIdx++;
                buffer[offset + bufIdx] = Res1; bufIdx++;
                bufIdx += Manuf.ToBuffer(buffer, offset + bufIdx, logger);
            }
            catch (Exception ex)
            {
                if (logger != null)
                    logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
            }
            return bufIdx;
        }
        /// <summary>
        /// Clear runs first so the reserved bytes and the nested stamp are zeroed. A fixed device
        /// type and the nested defaults are then applied.
        /// </summary>
        public void SetDefaults()
        {
            Clear();
            Serial = 0;
            DeviceType = 5900;
            Manuf.SetDefaults();
        }

        /// <summary>
        /// The Serializer result is cast: an object of another type throws InvalidCastException,
        /// while null passes through as null.
        /// </summary>
        public static ModemDevice_ManufData Load(string filename)
        {
            return (ModemDevice_ManufData)Serializer.Load(typeof(ModemDevice_ManufData), filename);
        }

        public bool Save(string filename)
        {
            return Serializer.Save(this, filename);
        }
    }
}
