using System;
using System.Threading;

namespace USBHid
{
    /// <summary>
    /// State of the one opened HID device: its handle, the overlapped events of both directions,
    /// the timeouts and the report lengths from HidP_GetCaps.
    /// </summary>
    class HIDDeviceData
    {
        public IntPtr hndHidDevice;
        public bool bDeviceOpen;
        /// <summary>
        /// Wait per read poll, in ms.
        /// </summary>
        public uint uGetReportTimeout;
        /// <summary>
        /// Wait per written report, in ms.
        /// </summary>
        public uint uSetReportTimeout;
        public NativeOverlapped oRead;
        public NativeOverlapped oWrite;
        public ushort wInReportBufferLength;
        public ushort wOutReportBufferLength;
        public int inBufferUsed;
        /// <summary>
        /// Receives one input report. An overlapped ReadFile may fill it after the call has
        /// returned, so it is allocated pinned and never moves.
        /// </summary>
        public byte[] inBuffer = GC.AllocateArray<byte>(256, pinned: true);
    }
}
