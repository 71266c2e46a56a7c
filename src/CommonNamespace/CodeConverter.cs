using System;

namespace CommonNamespace
{
    /// <summary>
    /// Modbus ASCII coding: every binary byte travels as two hex characters, high nibble first
    /// (0x3A is sent as '3' 'A').
    /// </summary>
    public static class CodeConverter
    {
        private const string HexDigits = "0123456789ABCDEF";

        /// <summary>
        /// Writes src[srcIdx] as two upper-case hex characters at dst[dstIdx] and dst[dstIdx + 1].
        /// </summary>
        public static void BinByteToAsciiByte(byte[] src, int srcIdx, byte[] dst, int dstIdx)
        {
            dst[dstIdx] = (byte)HexDigits[src[srcIdx] >> 4];
            dst[dstIdx + 1] = (byte)HexDigits[src[srcIdx] & 0x0F];
        }

        /// <summary>
        /// Reads the two hex characters at src[srcIdx] and src[srcIdx + 1] into dst[dstIdx].
        /// Lower-case digits are accepted; any other character counts as 0, which the LRC check
        /// then rejects.
        /// </summary>
        public static void AsciiByteToBinByte(byte[] src, int srcIdx, byte[] dst, int dstIdx)
        {
            dst[dstIdx] = (byte)((HexValue(src[srcIdx]) << 4) | HexValue(src[srcIdx + 1]));
        }

        private static int HexValue(byte c)
        {
            if (c >= '0' && c <= '9')
                return c - '0';
            if (c >= 'A' && c <= 'F')
                return c - 'A' + 10;
            if (c >= 'a' && c <= 'f')
                return c - 'a' + 10;
            return 0;
        }
    }
}
