using System;
using System.Runtime.InteropServices;

namespace OscillNamespace
{
    static class Win32
    {
        /// <summary>
        /// Copies a block of pixels between device contexts (here within one, to scroll the plot).
        /// </summary>
        [DllImport("gdi32.dll", SetLastError = true)]
        public static extern bool BitBlt(IntPtr hdc, int nXDest, int nYDest, int nWidth, int nHeight,
            IntPtr hdcSrc, int nXSrc, int nYSrc, int dwRop);
    }
}
