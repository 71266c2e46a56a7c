using CommonNamespace;
using System;
using System.Runtime.InteropServices;

namespace BelmeRex.Modem
{
    /// <summary>
    /// Information block of the event log (asynchronous archive), 10 bytes at register 0x9C8,
    /// just after the ValueType request block (0x9C2..0x9C7). Byte layout, little-endian:
    ///   0  uint   TotalCounter   records written since the log was created
    ///   4  then one 6-byte ArchInfo entry per log (ARCH_CNT):
    ///      0  ushort Bits          bit 0: the log has wrapped and holds MaxCount records
    ///      2  ushort IndexToWrite  index the next record goes to
    ///      4  ushort MaxCount      capacity of the log in records
    /// </summary>
    class ModemDevice_ArchAsyncInfo
    {
        public const int ARCH_CNT = 1;

        public static uint Size
        {
            get { return (uint)(4 + ArchInfoItem.Size * ARCH_CNT); }
        }
        public static ushort Addr
        {
            get { return (0x9c8); }
        }

        internal class ArchInfoItem
        {
            public static int Size
            {
                get { return (2 * 3); }
            }
            public ushort Bits = 0;
            public ushort IndexToWrite = 0;
            public ushort MaxCount = 0;

            public void Clear()
            {
                Bits = 0;
                IndexToWrite = 0;
                MaxCount = 0;
            }
            public int FromBuffer(byte[] buffer, int offset, ILogger logger)
            {
                int bufIdx = 0;
                try
                {
                    Bits = BitConverter.ToUInt16(buffer, offset + bufIdx); bufIdx += Marshal.SizeOf(Bits);
                    IndexToWrite = BitConverter.ToUInt16(buffer, offset + bufIdx); bufIdx += Marshal.SizeOf(IndexToWrite);
                    MaxCount = BitConverter.ToUInt16(buffer, offset + bufIdx); bufIdx += Marshal.SizeOf(MaxCount);
                }
                catch (Exception ex)
                {
                    if (logger != null)
                        logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
                }
                return bufIdx;
            }
        }

        public uint TotalCounter = 0;
        public ArchInfoItem[] ArchInfo;

        public ModemDevice_ArchAsyncInfo()
        {
            ArchInfo = new ArchInfoItem[ARCH_CNT];
            for (int i = 0; i < ArchInfo.Length; i++)
            {
                ArchInfo[i] = new ArchInfoItem();
            }
            Clear();
        }
        public void Clear()
        {
            TotalCounter = 0;
            for (int i = 0; i < ArchInfo.Length; i++)
            {
                ArchInfo[i].Clear();
            }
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
                TotalCounter = BitConverter.ToUInt32(buffer, offset + bufIdx); bufIdx += Marshal.SizeOf(TotalCounter);
                for (int i = 0; i < ArchInfo.Length; i++)
                {
                    bufIdx += ArchInfo[i].FromBuffer(buffer, offset + bufIdx, logger);
                }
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
