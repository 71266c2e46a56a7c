/*
 * Holds a password string and moves it to and from a byte array as a fixed six-byte text field.
 * Size reports 8, while FromBuffer and ToBuffer each advance by 6, so the last two bytes of the
 * block are neither read nor written here.
 */
using System;
using CommonNamespace;

namespace BelmeRex.Modem
{
    class ModemDevice_UserPass
    {
        public const int USER_PASSWORD_SIZE = 6;
        string _strpass = "";
        public string StrPassword
        {
            get { return _strpass;}
            set { _strpass = value; }
        }
        public static int Size
        {
            get { return (USER_PASSWORD_SIZE + 2); }
        }
        public static ushort AddrOp
        {
            get { return 0x7a0; }
        }
        public static ushort AddrSe
        {
            get { return 0x7c0; }
        }

        public ModemDevice_UserPass()
        {
            Clear();
        }
        public void Clear()
        {
            _strpass = "";
        }
        /// <summary>
        /// Has no try block, so a short or null buffer throws to the caller.
        /// </summary>
        public int FromBuffer(byte[] buffer, int offset, ILogger logger)
        {
            int bufIdx = 0;
            _strpass = Common.GetStringFromByteArray(buffer, offset + bufIdx, USER_PASSWORD_SIZE); bufIdx += USER_PASSWORD_SIZE;
            return bufIdx;
        }
        public int ToBuffer(byte[] buffer, int offset, ILogger logger)
        {
            int bufIdx = 0;
            int pswIdx;
            try
            {
                // Zeroes all six bytes first, so any byte the string helper does not write stays 0
                // instead of keeping old buffer content.
                for (pswIdx = 0; pswIdx < USER_PASSWORD_SIZE; pswIdx++)
                    buffer[offset + pswIdx] = 0;
                Common.PutStringToByteArray(_strpass, buffer, offset + bufIdx, USER_PASSWORD_SIZE); bufIdx += USER_PASSWORD_SIZE;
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
