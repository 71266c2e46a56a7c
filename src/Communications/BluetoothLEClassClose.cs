namespace Communications
{
    partial class BluetoothLEClass
    {
        /// <summary>
        /// Stops the notifications, closes the GATT session of the UART service and releases the
        /// device. Exceptions reach the caller (CloseConnection reports them).
        /// </summary>
        internal void CloseAll()
        {
            if (_rxchar != null)
            {
                _rxchar.ValueChanged -= Characteristic_ValueChanged;
                // Both characteristics belong to the one UART service; disposing it closes its
                // session.
                _rxchar.Service.Dispose();
            }
            _rxchar = null;
            _txchar = null;
            if (_device != null)
            {
                _device.Dispose();
                _device = null;
            }
        }
    }
}
