namespace BelmeRex.Modem
{
    /// <summary>
    /// Task word that ble_rs485_transit_enable_service_cmd carries in ModemDevice_ServiceCmd.UShort.
    /// None (0) is the value WindowCategoriesCommon writes there as 0x0000.
    /// </summary>
    internal enum tBleRs485Task : ushort
    {
        None = 0
    }
}
