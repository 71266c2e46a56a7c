using System;

namespace CommonNamespace
{
    /// <summary>
    /// Frame checksums. The 16-bit ones are reflected CRCs: the callers put them on the wire low
    /// byte first and read them back with BitConverter.ToUInt16.
    /// </summary>
    public static class CheckSumm
    {
        private const ushort PolyReflected = 0xA001;    // x^16 + x^15 + x^2 + 1, bit-reversed

        /// <summary>
        /// Modbus RTU CRC-16 of the first len bytes (initial value 0xFFFF).
        /// 01 03 00 00 00 0A gives 0xCDC5, sent as C5 CD.
        /// </summary>
        public static ushort Crc16(byte[] buffer, int len)
        {
            return Crc16Reflected(buffer, len, 0xFFFF);
        }

        /// <summary>
        /// CRC-16 of the modbusrtuddd and HART peer-to-peer frames: the same
        /// polynomial and byte order as Crc16, started from 0x0000 instead of 0xFFFF.
        /// </summary>
        public static ushort Crc16DDD(byte[] buffer, int len)
        {
            return Crc16Reflected(buffer, len, 0x0000);
        }

        private static ushort Crc16Reflected(byte[] buffer, int len, ushort init)
        {
            ushort crc = init;
            for (int i = 0; i < len; i++)
            {
                crc ^= buffer[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    if ((crc & 0x0001) != 0)
                        crc = (ushort)((crc >> 1) ^ PolyReflected);
                    else
                        crc >>= 1;
                }
            }
            return crc;
        }

        /// <summary>
        /// Modbus ASCII LRC of the first len bytes: the two's complement of their 8-bit sum, so
        /// the sum of the bytes and the LRC is 0. 01 03 00 00 00 01 gives 0xFB.
        /// </summary>
        public static byte Crc(byte[] buffer, int len)
        {
            byte sum = 0;
            for (int i = 0; i < len; i++)
            {
                sum += buffer[i];
            }
            return (byte)(-sum);
        }
    }
}
