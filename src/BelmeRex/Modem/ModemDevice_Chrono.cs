/*
 * Stores a six-byte date and time stamp (day, month, year, hour, minute, second, one byte each)
 * and moves it to and from a byte array in that fixed order. FromBuffer and ToBuffer mirror each
 * other and return the bytes handled, which enclosing records add to their own running index.
 */
using CommonNamespace;
using System;


namespace BelmeRex.Modem
{
    public class ModemDevice_Chrono
    {
        public static int Size
        {
            get { return (6); }
        }
        /// <summary>
        /// Each part is a raw byte, so values run from 0 to 255 and no calendar range is checked.
        /// </summary>
        public byte Day = 0;
        public byte Mon = 0;
        public byte Year = 0;
        public byte Hour = 0;
        public byte Min = 0;
        public byte Sec = 0;

        public ModemDevice_Chrono()
        {
            Clear();
        }
        public void Clear()
        {
            Day = 0;
            Mon = 0;
            Year = 0;
            Hour = 0;
            Min = 0;
            Sec = 0;
        }
        /// <summary>
        /// Returns 6 on success. If the buffer ends early, it returns the count read before the
        /// exception and leaves the remaining parts unchanged.
        /// </summary>
        public int FromBuffer(byte[] buffer, int offset, ILogger logger)
        {
            int bufIdx = 0;
            try
            {
                Day = buffer[offset + bufIdx]; bufIdx++;
                Mon = buffer[offset + bufIdx]; bufIdx++;
                Year = buffer[offset + bufIdx]; bufIdx++;
                Hour = buffer[offset + bufIdx]; bufIdx++;
                Min = buffer[offset + bufIdx]; bufIdx++;
                Sec = buffer[offset + bufIdx]; bufIdx++;
            }
            catch (Exception ex)
            {
                if(logger != null)
                    logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
            }
            return bufIdx;
        }
        /// <summary>
        /// Writes in the same order FromBuffer reads, so a stamp written at an offset reads back
        /// unchanged from that offset.
        /// </summary>
        public int ToBuffer(byte[] buffer, int offset, ILogger logger)
        {
            int bufIdx = 0;
            try
            {
                buffer[offset + bufIdx] = Day; bufIdx++;
                buffer[offset + bufIdx] = Mon; bufIdx++;
                buffer[offset + bufIdx] = Year; bufIdx++;
                buffer[offset + bufIdx] = Hour; bufIdx++;
                buffer[offset + bufIdx] = Min; bufIdx++;
                buffer[offset + bufIdx] = Sec; bufIdx++;
            }
            catch (Exception ex)
            {
                if (logger != null)
                    logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
            }
            return bufIdx;
        }
        /// <summary>
        /// Copies the values rather than the reference, so later changes to src do not show up
        /// here; a null src throws, as nothing here catches it.
        /// </summary>
        public void CopyFrom(ModemDevice_Chrono src)
        {
            Day = src.Day;
            Mon = src.Mon;
            Year = src.Year;
            Hour = src.Hour;
            Min = src.Min;
            Sec = src.Sec;
        }
    }
}
