namespace USBHid
{
    /// <summary>
    /// One HID device found by HIDDevice.GetSerNums: its path and strings.
    /// </summary>
    class TrackSerialNumbers
    {
        public enum HidStatus
        {
            HID_DEVICE_SUCCESS,
            HID_DEVICE_NOT_OPENED,
            HID_DEVICE_ALREADY_OPENED,
            HID_DEVICE_HANDLE_ERROR,
            HID_DEVICE_USER_INTERRUPT,
            HID_DEVICE_TRANSFER_TIMEOUT,
            HID_DEVICE_TRANSFER_FAILED,
            HID_DEVICE_BUFFER_OVERFLOW,
            HID_DEVICE_UNKNOWN_ERROR
        }

        public string devicePath = "";
        public string serialNum = "";
        public string manufacturer = "";
        public string product = "";
        /// <summary>
        /// HID_DEVICE_SUCCESS only once GetSerNums has matched the device; HIDDevice.Open refuses
        /// any other entry.
        /// </summary>
        public HidStatus deviceStatus = HidStatus.HID_DEVICE_NOT_OPENED;
    }
}
