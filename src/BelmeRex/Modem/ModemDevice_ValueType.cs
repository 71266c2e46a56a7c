/*
 * Holds a 12-byte record header and converts it to and from a byte array. The layout is a six-byte
 * ModemDevice_Chrono stamp followed by three 16-bit values: data type, record number and a
 * reserved value. Both directions handle the stamp first and add its returned count to the index,
 * so the 16-bit values follow right after the bytes it handled.
 */
using CommonNamespace;
using System;
using System.Runtime.InteropServices;

namespace BelmeRex.Modem
{
    internal class ModemDevice_ValueType
    {
        public static int Size
        {
            // 6 stamp bytes + three 2-byte values = 12.
            get { return (ModemDevice_Chrono.Size + 2 * 3); }
        }
        public static ushort Addr
        {
            get { return (0x9c2); }
        }
        ModemDevice_Chrono _chrono;
        public ModemDevice_Chrono Chrono
        {
            get { return _chrono; }
            set { _chrono = value; }
        }
        ushort _dataType = 0;
        public ushort DataType
        {
            get { return _dataType; }
            set { _dataType = value; }
        }
        ushort _recNum = 0;
        public ushort RecNum
        {
            get { return _recNum; }
            set { _recNum = value; }
        }
        ushort _res0 = 0;
        public ushort Res0
        {
            get { return _res0; }
            set { _res0 = value; }
        }

        public ModemDevice_ValueType()
        {
            _chrono = new ModemDevice_Chrono();
            Clear();
        }
        public void Clear()
        {
            _chrono.Clear();
            _dataType = 0;
            _recNum = 0;
            _res0 = 0;
        }
        /// <summary>
        /// With offset 0, the stamp fills bytes 0 to 5, DataType 6 to 7, RecNum 8 to 9 and Res0 10
        /// to 11, and 12 is returned. BitConverter reads in the host's byte order. After an
        /// exception, the count reached so far is returned.
        /// </summary>
        public int FromBuffer(byte[] buffer, int offset, ILogger logger)
        {
            int bufIdx = 0;
            try
            {
                bufIdx += _chrono.FromBuffer(buffer, offset + bufIdx, logger);
                _dataType = BitConverter.ToUInt16(buffer, offset + bufIdx); bufIdx += Marshal.SizeOf(_dataType);
                _recNum = BitConverter.ToUInt16(buffer, offset + bufIdx); bufIdx += Marshal.SizeOf(_recNum);
                _res0 = BitConverter.ToUInt16(buffer, offset + bufIdx); bufIdx += Marshal.SizeOf(_res0);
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
                bufIdx += _chrono.ToBuffer(buffer, offset + bufIdx, logger);
                // Common.UInt16ToBuffer takes bufIdx by ref, so no explicit advance follows these
                // calls here.
                Common.UInt16ToBuffer(_dataType, buffer, offset + bufIdx, ref bufIdx);
                Common.UInt16ToBuffer(_recNum, buffer, offset + bufIdx, ref bufIdx);
                Common.UInt16ToBuffer(_res0, buffer, offset + bufIdx, ref bufIdx);
            }
            catch (Exception ex)
            {
                if (logger != null)
                    logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
            }
            return bufIdx;
        }

    }
}
