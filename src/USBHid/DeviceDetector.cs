using System;
using System.Runtime.InteropServices;

namespace USBHid
{
    /// <summary>
    /// user32 registration for WM_DEVICECHANGE messages about a device interface class.
    /// </summary>
    static class DeviceDetector
    {
        public const uint DBT_DEVTYP_DEVICEINTERFACE = 0x00000005;

        [StructLayout(LayoutKind.Sequential)]
        public struct DEV_BROADCAST_DEVICEINTERFACE
        {
            public uint dbcc_size;
            public uint dbcc_devicetype;
            public uint dbcc_reserved;
            public Guid dbcc_classguid;
            public short dbcc_name;
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, IntPtr NotificationFilter, uint Flags);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int UnregisterDeviceNotification(IntPtr Handle);
    }
}
