using System;
using System.Runtime.InteropServices;

namespace USBHid
{
    /// <summary>
    /// Turns a Windows system error code into its message text on one line.
    /// </summary>
    class MessageFormatter
    {
        private const UInt32 FORMAT_MESSAGE_ALLOCATE_BUFFER = 0x00000100;
        private const UInt32 FORMAT_MESSAGE_IGNORE_INSERTS = 0x00000200;
        private const UInt32 FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000;
        private const UInt32 FORMAT_MESSAGE_ARGUMENT_ARRAY = 0x00002000;
        private const UInt32 FORMAT_MESSAGE_FROM_HMODULE = 0x00000800;
        private const UInt32 FORMAT_MESSAGE_FROM_STRING = 0x00000400;

        private const UInt32 LANG_NEUTRAL = 0x00;
        private const UInt32 SUBLANG_NEUTRAL = 0x00;
        private const UInt32 SUBLANG_DEFAULT = 0x01;
        private const UInt32 SUBLANG_SYS_DEFAULT = 0x02;

        [DllImport("Kernel32.dll", SetLastError = true)]
        private static extern UInt32 FormatMessage(UInt32 dwFlags,
            IntPtr lpSource, UInt32 dwMessageId, UInt32 dwLanguageId, ref IntPtr lpBuffer,
            UInt32 nSize, IntPtr pArguments);

        [DllImport("kernel32.dll", ExactSpelling = true, SetLastError = true)]
        static extern IntPtr LocalFree(IntPtr hMem);

        /// <summary>
        /// MAKELANGID(LANG_NEUTRAL, SUBLANG_DEFAULT) = (1 &lt;&lt; 10) | 0 = 0x400, the user
        /// default language.
        /// </summary>
        public static UInt32 MAKELANGID(UInt32 p, UInt32 s)
        {
            return (s << 10) | p;
        }

        /// <summary>
        /// Returns "" when FormatMessage returns 0. With ALLOCATE_BUFFER the system allocates the
        /// text and stores its pointer in pBuffer, which LocalFree must release. Without a CharSet
        /// the import binds to FormatMessageA, so the text is ANSI.
        /// </summary>
        public static string FormatStringMessage(UInt32 error)
        {
            IntPtr pBuffer = IntPtr.Zero;
            string strMessage = "";

            if (FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM | FORMAT_MESSAGE_IGNORE_INSERTS | FORMAT_MESSAGE_ALLOCATE_BUFFER,
                IntPtr.Zero, error, MAKELANGID(LANG_NEUTRAL, SUBLANG_DEFAULT),
                ref pBuffer, 0, IntPtr.Zero) > 0)
            {
                strMessage = Marshal.PtrToStringAnsi(pBuffer);
                pBuffer = LocalFree(pBuffer);
                // System messages end with CR LF.
                strMessage = strMessage.Replace("\r", "");
                strMessage = strMessage.Replace("\n", "");
            }

            return strMessage;
        }
    }
}
