using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace Communications
{
    partial class BluetoothLEClass
    {
        /// <summary>
        /// Stops the notifications, closes the GATT session of the UART service and releases the
        /// device. The fields are cleared first, so a failed close does not block the next
        /// connection; exceptions reach the caller (CloseConnection reports them).
        /// </summary>
        internal void CloseAll()
        {
            GattCharacteristic rx = _rxchar;
            BluetoothLEDevice device = _device;

            _rxchar = null;
            _txchar = null;
            _device = null;
            if (rx != null)
            {
                rx.ValueChanged -= Characteristic_ValueChanged;
                // Both characteristics belong to the one UART service; disposing it closes its
                // session.
                rx.Service.Dispose();
            }
            if (device != null)
            {
                device.Dispose();
            }
        }
    }
}
