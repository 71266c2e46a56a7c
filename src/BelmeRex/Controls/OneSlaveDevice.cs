/*
 * Edits one slave device entry: its device type, network address and protocol, each picked from a
 * combo box. The nested wrapper classes each hold one enum or byte value and supply the combo box
 * text through ToString, falling back to "UNK" for values they do not name. The constructor calls
 * InitControls to fill the three lists. SetValues then selects the items whose values match a
 * ModemDevice_Slave and labels the frame with the device position. GetValues copies the selections
 * back and asks the user to choose when a list has no selection.
 */
using static BelmeRex.Modem.ModemDevice_Slaves;
using System;
using System.Windows.Controls;

namespace BelmeRex.Controls
{
    public partial class OneSlaveDevice : UserControl
    {
        /// <summary>
        /// Combo item for a device type. The default size_slave has no text of its own, so it
        /// displays as "UNK".
        /// </summary>
        internal class ComboBox_Type
        {
            public ModemDevice_Slave.tType Type { get => _type; set => _type = value; }

            private ModemDevice_Slave.tType _type = ModemDevice_Slave.tType.size_slave;

            public ComboBox_Type(ModemDevice_Slave.tType type)
            {
                _type = type;
            }

            /// <summary>
            /// Maps the type to a localized name. Any exception during the lookup also gives "UNK".
            /// </summary>
            public override string ToString()
            {
                try
                {
                    switch (_type)
                    {
                        case ModemDevice_Slave.tType.none_slave:
                            return CommonNamespace.StringProvider.GetString("WindowCategoriesSettings_SlaveDevs_Device_None");
                        case ModemDevice_Slave.tType.other_slave:
                            return CommonNamespace.StringProvider.GetString("WindowCategoriesSettings_SlaveDevs_Device_Other");
                        case ModemDevice_Slave.tType.piterflow_slave:
                            return CommonNamespace.StringProvider.GetString("WindowCategoriesSettings_SlaveDevs_Device_Piterflow");
                        case ModemDevice_Slave.tType.tv7_slave:
                            return CommonNamespace.StringProvider.GetString("WindowCategoriesSettings_SlaveDevs_Device_Tv7");
                        case ModemDevice_Slave.tType.adi_slave:
                            return CommonNamespace.StringProvider.GetString("WindowCategoriesSettings_SlaveDevs_Device_Adi");
                        default:
                            break;
                    }

                    return "UNK";
                }
                catch (Exception)
                {
                }

                return "UNK";
            }
        }

        /// <summary>
        /// Combo item for a network address byte.
        /// </summary>
        internal class ComboBox_NetAddr
        {
            private byte _netAddr = 0;
            public byte NetAddr { get => _netAddr; set => _netAddr = value; }

            public ComboBox_NetAddr(byte netAddr)
            {
                _netAddr = netAddr;
            }

            public override string ToString()
            {
                try
                {
                    // D3 pads the number to three digits, so 7 shows as "007" and 200 as "200".
                    return string.Format("{0}", _netAddr.ToString("D3"));
                }
                catch (Exception)
                {
                }

                return "UNK";
            }
        }

        /// <summary>
        /// Combo item for a protocol. none_slaveprot shows a fixed "---" rather than a localized
        /// string.
        /// </summary>
        internal class ComboBox_Prot
        {
            public ModemDevice_Slave.tProt Prot { get => _prot; set => _prot = value; }

            private ModemDevice_Slave.tProt _prot = ModemDevice_Slave.tProt.size_slaveprot;

            public ComboBox_Prot(ModemDevice_Slave.tProt prot)
            {
                _prot = prot;
            }

            public override string ToString()
            {
                try
                {
                    switch (_prot)
                    {
                        case ModemDevice_Slave.tProt.none_slaveprot:
                            return "---";
                        case ModemDevice_Slave.tProt.modbus_rtu_slaveprot:
                            return CommonNamespace.StringProvider.GetString("Protocol_Slave_RTU");
                        case ModemDevice_Slave.tProt.modbus_ascii_slaveprot:
                            return CommonNamespace.StringProvider.GetString("Protocol_Slave_ASCII");
                        case ModemDevice_Slave.tProt.modbus_pf_slaveprot:
                            return CommonNamespace.StringProvider.GetString("Protocol_Slave_Piterflow");
                        default:
                            break;
                    }

                    return "UNK";
                }
                catch (Exception)
                {
                }

                return "UNK";
            }
        }

        /// <summary>
        /// Position passed to SetValues. It is used in the frame header and in the not-chosen
        /// messages of GetValues.
        /// </summary>
        private int _position = 0;

        public OneSlaveDevice()
        {
            this.InitializeComponent();

            InitControls();
        }

        /// <summary>
        /// Each list is cleared first, so a repeated call does not duplicate items. The order items
        /// are added here is the order the user sees.
        /// </summary>
        private void InitControls()
        {
            comboBoxType.Items.Clear();
            comboBoxType.Items.Add(new ComboBox_Type(ModemDevice_Slave.tType.none_slave));
            comboBoxType.Items.Add(new ComboBox_Type(ModemDevice_Slave.tType.piterflow_slave));
            comboBoxType.Items.Add(new ComboBox_Type(ModemDevice_Slave.tType.tv7_slave));
            comboBoxType.Items.Add(new ComboBox_Type(ModemDevice_Slave.tType.adi_slave));
            comboBoxType.Items.Add(new ComboBox_Type(ModemDevice_Slave.tType.other_slave));

            comboBoxNetAddr.Items.Clear();
            // Adds addresses 0 to 254 except 245, 254 items in all. A stored address of 245 or 255
            // finds no item in SetValues.
            for (int i = 0; i < 255; i++)
            {
                if (i != 245)
                    comboBoxNetAddr.Items.Add(new ComboBox_NetAddr((byte)i));
            }

            // Only three protocols are offered here. A stored Prot value that matches none of them
            // selects nothing in SetValues.
            comboBoxProt.Items.Clear();
            comboBoxProt.Items.Add(new ComboBox_Prot(ModemDevice_Slave.tProt.none_slaveprot));
            comboBoxProt.Items.Add(new ComboBox_Prot(ModemDevice_Slave.tProt.modbus_rtu_slaveprot));
            comboBoxProt.Items.Add(new ComboBox_Prot(ModemDevice_Slave.tProt.modbus_ascii_slaveprot));
        }

        /// <summary>
        /// Does nothing for null settings, not even storing the position. Each list is matched
        /// separately, so a failure or a missing match in one still lets the others be set. An
        /// unmatched list keeps whatever it had selected before.
        /// </summary>
        internal void SetValues(int position, ModemDevice_Slave settings)
        {
            if (settings == null)
                return;

            _position = position;

            try
            {
                // The header is the localized device label followed by the position as given, so
                // position 3 gives "<label> 3".
                groupFrame.Header = string.Format("{0} {1}",
                    CommonNamespace.StringProvider.GetString("WindowCategoriesSettings_SlaveDevs_Device"),
                    _position);
            }
            catch (Exception)
            {
            }

            try
            {
                try
                {
                    for (int i = 0; i < comboBoxType.Items.Count; i++)
                    {
                        if (comboBoxType.Items[i] != null)
                        {
                            if (comboBoxType.Items[i].GetType() == typeof(ComboBox_Type))
                            {
                                // The enum is compared as an int against the stored numeric Type,
                                // so the two must share the same numbering.
                                if ((int)(((ComboBox_Type)comboBoxType.Items[i]).Type) == settings.Type)
                                {
                                    comboBoxType.SelectedItem = comboBoxType.Items[i];
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                
                try
                {
                    for (int i = 0; i < comboBoxNetAddr.Items.Count; i++)
                    {
                        if (comboBoxNetAddr.Items[i] != null)
                        {
                            if (comboBoxNetAddr.Items[i].GetType() == typeof(ComboBox_NetAddr))
                            {
                                if (((ComboBox_NetAddr)comboBoxNetAddr.Items[i]).NetAddr == settings.NetAddr)
                                {
                                    comboBoxNetAddr.SelectedItem = comboBoxNetAddr.Items[i];
                                    break;
                                }                                
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }

                try
                {
                    for (int i = 0; i < comboBoxProt.Items.Count; i++)
                    {
                        if (comboBoxProt.Items[i] != null)
                        {
                            if (comboBoxProt.Items[i].GetType() == typeof(ComboBox_Prot))
                            {
                                if ((int)(((ComboBox_Prot)comboBoxProt.Items[i]).Prot) == settings.Prot)
                                {
                                    comboBoxProt.SelectedItem = comboBoxProt.Items[i];
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes Type, NetAddr and Prot in that order. It stops at the first list without a
        /// selection, showing which field of which device is missing, and returns false. Fields
        /// written before the stop stay changed in settings.
        /// </summary>
        internal bool GetValues(ModemDevice_Slave settings)
        {
            try
            {
                if (settings == null)
                    return false;

                try
                {
                    try
                    {
                        if (comboBoxType.SelectedItem != null)
                        {
                            // The cast throws if the selected item is not a ComboBox_Type; the
                            // inner catch reports it and returns false. The enum value is narrowed
                            // to a byte.
                            settings.Type = (byte)(((ComboBox_Type)comboBoxType.SelectedItem).Type);
                        }
                        else
                        {
                            WindowAppSettings.ShowInformationMessageBox(WindowAppSettings.FormatNotChosenMessage(string.Format("{0} {1} - {2}",
                                CommonNamespace.StringProvider.GetString("WindowCategoriesSettings_SlaveDevs_Device"),
                                _position,
                                CommonNamespace.StringProvider.GetString("WindowCategoriesSettings_SlaveDevs_DeviceType"))));
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        WindowAppSettings.ShowExceptionMessageBox(ex.Message);
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    WindowAppSettings.ShowExceptionMessageBox(ex.Message);
                }

                try
                {
                    try
                    {
                        if (comboBoxNetAddr.SelectedItem != null)
                        {
                            // Stores the byte held by the selected item. The list never contains
                            // 245 or 255, so neither can be written from here.
                            settings.NetAddr = ((ComboBox_NetAddr)comboBoxNetAddr.SelectedItem).NetAddr;
                        }
                        else
                        {
                            WindowAppSettings.ShowInformationMessageBox(WindowAppSettings.FormatNotChosenMessage(string.Format("{0} {1} - {2}",
                                CommonNamespace.StringProvider.GetString("WindowCategoriesSettings_SlaveDevs_Device"),
                                _position,
                                CommonNamespace.StringProvider.GetString("WindowCategoriesSettings_SlaveDevs_DeviceNetAddr"))));
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        WindowAppSettings.ShowExceptionMessageBox(ex.Message);
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    WindowAppSettings.ShowExceptionMessageBox(ex.Message);
                }

                try
                {
                    try
                    {
                        if (comboBoxProt.SelectedItem != null)
                        {
                            // Follows the same pattern as Type: no selection shows a message and
                            // returns false, and a wrong item type is reported and returns false.
                            settings.Prot = (byte)(((ComboBox_Prot)comboBoxProt.SelectedItem).Prot);
                        }
                        else
                        {
                            WindowAppSettings.ShowInformationMessageBox(WindowAppSettings.FormatNotChosenMessage(string.Format("{0} {1} - {2}",
                                CommonNamespace.StringProvider.GetString("WindowCategoriesSettings_SlaveDevs_Device"),
                                _position,
                                CommonNamespace.StringProvider.GetString("WindowCategoriesSettings_SlaveDevs_DeviceProt"))));
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        WindowAppSettings.ShowExceptionMessageBox(ex.Message);
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    WindowAppSettings.ShowExceptionMessageBox(ex.Message);
                }

            }
            catch (Exception ex)
            {
                WindowAppSettings.ShowExceptionMessageBox(ex.Message);
                return false;
            }

            // Reached only when all three lists had a selection and each one was copied.
            return true;
        }

    }
}
