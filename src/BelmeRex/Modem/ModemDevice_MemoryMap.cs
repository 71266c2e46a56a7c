/*
 * Keeps a 131072-byte image of 65536 16-bit registers, with register n starting at byte 2n.
 * PushData writes blocks of registers into the image, and the getters decode a value at a register
 * address in the machine's byte order. PushData and the getters catch exceptions, pass the message
 * to the logger if one is given, and carry on, so a bad address does not throw to the caller.
 */
using CommonNamespace;
using System;

namespace BelmeRex.Modem
{
    class ModemDevice_MemoryMap
    {
        public byte[] MemoryMap
        {
            get { return _memoryMap; }
        }
        /// <summary>
        /// 65536 * 2 bytes, so every ushort register address from 0 to 65535 has its two bytes.
        /// </summary>
        private byte[] _memoryMap = new byte[65536 * 2];

        public ModemDevice_MemoryMap()
        {
        }

        public void Clear()
        {
            System.Array.Clear(_memoryMap, 0, _memoryMap.Length);
        }

        /// <summary>
        /// Copies regcnt * 2 bytes from source at offset into the image from byte addr * 2 onward;
        /// for example, addr 100 with regcnt 3 fills bytes 200-205. A block that runs past the
        /// image, such as addr 65535 with regcnt 2, makes Array.Copy throw, and the error is only
        /// logged.
        /// </summary>
        public void PushData(ushort addr, ushort regcnt, byte[] source, int offset, ILogger logger)
        {
            try
            {
                System.Array.Copy(source, offset, this._memoryMap, addr * 2, regcnt * 2);
            }
            catch (Exception ex)
            {
                if (logger != null) logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
            }

            return;
        }

        /// <summary>
        /// Returns 0 when the read fails, so a failed read looks the same as a register holding
        /// zero. With a null logger the failure leaves no trace.
        /// </summary>
        public ushort GetUInt16(ushort addr, ILogger logger)
        {
            ushort result = 0;

            try
            {
                result = BitConverter.ToUInt16(_memoryMap, addr * 2);
            }
            catch (Exception ex)
            {
                if (logger != null) logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
            }

            return result;
        }

        public short GetSInt16(ushort addr, ILogger logger)
        {
            short result = 0;

            try
            {
                result = BitConverter.ToInt16(_memoryMap, addr * 2);
            }
            catch (Exception ex)
            {
                if (logger != null) logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Reads registers addr and addr + 1. Addr 65535 would need two bytes past the end, so it
        /// logs the error and returns 0.
        /// </summary>
        public uint GetUInt32(ushort addr, ILogger logger)
        {
            uint result = 0;

            try
            {
                result = BitConverter.ToUInt32(_memoryMap, addr * 2);
            }
            catch(Exception ex)
            {
                if (logger != null) logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
            }

            return result;
        }

        public int GetSInt32(ushort addr, ILogger logger)
        {
            int result = 0;

            try
            {
                result = BitConverter.ToInt32(_memoryMap, addr * 2);
            }
            catch (Exception ex)
            {
                if (logger != null) logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
            }

            return result;
        }

        public float GetFloat(ushort addr, ILogger logger)
        {
            float result = 0;

            try
            {
                result = BitConverter.ToSingle(_memoryMap, addr * 2);
            }
            catch (Exception ex)
            {
                if (logger != null) logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Needs four registers, so 65532 is the highest address that decodes. Any higher address
        /// yields 0.
        /// </summary>
        public double GetDouble(ushort addr, ILogger logger)
        {
            double result = 0;

            try
            {
                result = BitConverter.ToDouble(_memoryMap, addr * 2);
            }
            catch (Exception ex)
            {
                if (logger != null) logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
            }

            return result;
        }

    }
}
