/*
 * Holds a 24-byte battery status block and decodes it from a raw byte array. The block holds a
 * count byte, three reserved bytes, a six-byte day/month/year/hour/minute/second stamp, two more
 * reserved bytes, two 32-bit capacity values and a 32-bit float time estimate. The constructor
 * clears every field, and FromBuffer overwrites them in declaration order. FromBuffer returns how
 * many bytes it consumed, so a caller can step on to the next block.
 */
using System;
using CommonNamespace;
using System.Runtime.InteropServices;

namespace BelmeRex.Modem
{
    class ModemDevice_BatterySetup
    {
        public const int BATTERY_RES_MUL = 1000000;
        /// <summary>
        /// Byte length of the block FromBuffer reads: 12 single bytes plus three 4-byte values, 12
        /// + 3 * 4 = 24.
        /// </summary>
        public static int Size
        {
            get { return (24); }
        }
        /// <summary>
        /// Fixed address value exposed for this block; FromBuffer does not use it and parses from
        /// whatever offset it is given.
        /// </summary>
        public static ushort Addr
        {
            get { return 0x860; }
        }
        byte _batCnt;
        byte _res0;
        byte _res1;
        byte _res2;
        byte _day;
        byte _mon;
        byte _year;
        byte _hour;
        byte _min;
        byte _sec;
        byte _res3;
        byte _res4;
        uint _batteryCapacityInitial;
        uint _batteryCapacityLeft;
        float _estimatedTimeLeft;

        public byte BatCnt { get { return _batCnt; } set { _batCnt = value; } }
        public byte Res0 { get { return _res0; } set { _res0 = value; } }
        public byte Res1 { get { return _res1; } set { _res1 = value; } }
        public byte Res2 { get { return _res2; } set { _res2 = value; } }
        public byte Day { get { return _day; } set { _day = value; } }
        public byte Mon { get { return _mon; } set { _mon = value; } }
        public byte Year { get { return _year; } set { _year = value; } }
        public byte Hour { get { return _hour; } set { _hour = value; } }
        public byte Min { get { return _min; } set { _min = value; } }
        public byte Sec { get { return _sec; } set { _sec = value; } }
        public byte Res3 { get { return _res3; } set { _res3 = value; } }
        public byte Res4 { get { return _res4; } set { _res4 = value; } }
        public UInt32 BatteryCapacityInitial { get { return _batteryCapacityInitial; } set { _batteryCapacityInitial = value; } }
        public UInt32 BatteryCapacityLeft { get { return _batteryCapacityLeft; } set { _batteryCapacityLeft = value; } }
        public Single EstimatedTimeLeft { get { return _estimatedTimeLeft; } set { _estimatedTimeLeft = value; } }
        public ModemDevice_BatterySetup()
        {
            Clear();
        }
        public void Clear()
        {
            _batCnt = 0;
            _res0 = 0;
            _res1 = 0;
            _res2 = 0;
            _res3 = 0;
            _res4 = 0;
            _day = 0;
            _mon = 0;
            _year = 0;
            _hour = 0;
            _min = 0;
            _sec = 0;
            _batteryCapacityInitial = 0;
            _batteryCapacityLeft = 0;
            _estimatedTimeLeft = 0;
        }
        /// <summary>
        /// Reads the fields at offset in layout order and returns the number of bytes consumed.
        /// With offset 10 it reads bytes 10 to 21 singly, the capacities at 22 and 26, the float at
        /// 30, and returns 24.
        /// </summary>
        public int FromBuffer(byte[] buffer, int offset, ILogger logger)
        {
            int bufIdx = 0;
            try
            {
                _batCnt = buffer[offset + bufIdx++];
                _res0 = buffer[offset + bufIdx++];
                _res1 = buffer[offset + bufIdx++];
                _res2 = buffer[offset + bufIdx++];
                _day = buffer[offset + bufIdx++];
                _mon = buffer[offset + bufIdx++];
                _year = buffer[offset + bufIdx++];
                _hour = buffer[offset + bufIdx++];
                _min = buffer[offset + bufIdx++];
                _sec = buffer[offset + bufIdx++];
                _res3 = buffer[offset + bufIdx++];
                _res4 = buffer[offset + bufIdx++];
                // BitConverter decodes in the host's byte order, and Marshal.SizeOf gives 4 for
                // uint and float, so each of these reads advances bufIdx by 4.
                _batteryCapacityInitial = BitConverter.ToUInt32(buffer, offset + bufIdx); bufIdx += Marshal.SizeOf(_batteryCapacityInitial);
                _batteryCapacityLeft = BitConverter.ToUInt32(buffer, offset + bufIdx); bufIdx += Marshal.SizeOf(_batteryCapacityLeft);
                _estimatedTimeLeft = BitConverter.ToSingle(buffer, offset + bufIdx); bufIdx += Marshal.SizeOf(_estimatedTimeLeft);
            }
            catch (Exception ex)
            {
                // A short or null buffer lands here. Fields read before the failure keep their new
                // values, later ones keep their old values, and the smaller bufIdx is returned.
                // With a null logger the error is dropped without a trace.
                if (logger != null)
                    logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
            }
            return bufIdx;
        }
    }
}
