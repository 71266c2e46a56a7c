/*
 * Developer service panel for a modem device. Its buttons build ModemDevice_ServiceCmd records for
 * the date/time, for a command picked from a combo box, and for battery settings. Each record is
 * serialized and handed to the modem device as a single write request that names this window as
 * sender. Outside code must assign InterParameters and call the public handlers; until then the
 * command and read actions do nothing and the three command buttons stay disabled. Connection and
 * writing events refresh the button states and the status label, and a write-completed
 * notification is acted on only when this window started the write. A flowmeter read is requested
 * by raising a flag on the modem device, and OnReadFlowmeterNotifier later decodes the returned
 * memory map into text.
 */
using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using BelmeRex.Modem;
using BelmeRex.Source;
using CommonNamespace;
using Flowmeter;
using QRCoder;

namespace BelmeRex
{
    /// <summary>
    /// Логика взаимодействия для WindowCategoriesDeveloper.xaml
    /// </summary>
    public partial class WindowCategoriesDeveloper : Window
    {
        /// <summary>
        /// Holds the IsVisible value of the element that raised GridContent_IsVisibleChanged.
        /// </summary>
        private bool _mainCtrlIsVisible;
        /// <summary>
        /// Owner window; OnReadFlowmeter passes its Main.MainManager as the ILogger to the
        /// memory-map getters.
        /// </summary>
        private MainWindow _mainWnd;
        /// <summary>
        /// Null until the InterParameters setter is called. Every method that talks to the device
        /// checks it first, and a null value is shown as disconnected.
        /// </summary>
        private InterParameters _interParameters;
        /// <summary>
        /// One request object reused by SendServiceCmd: each send clears it, refills it with a
        /// single entry and assigns it to the modem device again.
        /// </summary>
        private ModemDevice.ModemDevice_WriteDataParams _writeDataParams = new ModemDevice.ModemDevice_WriteDataParams();

        /// <summary>
        /// Assigning does not refresh the controls. The buttons reflect the new value only after
        /// the next handler that runs UpdateUIControls.
        /// </summary>
        internal InterParameters InterParameters
        {
            get { return _interParameters; }
            set { _interParameters = value; }
        }

        public WindowCategoriesDeveloper(MainWindow mainWnd)
        {
            _mainWnd = mainWnd;

            this.InitializeComponent();
            // Removes the content from this window's logical tree; the same grid is exposed
            // through CategoriesContent.
            this.RemoveLogicalChild(Content);

            // Subscribes to a static application event so that the status label is rebuilt when
            // the language changes.
            App.LanguageChanged += OnLanguageChanged;

            // Fills the command combo box and the default texts of the input boxes.
            InitControls();
            
            // At this point _interParameters is still null, so this call disables the three
            // command buttons.
            UpdateUIControls(_interParameters);
        }

        public Grid CategoriesContent
        {
            get { return GridContent; }
        }

        /// <summary>
        /// Refreshes the button states and the status label; a missing InterParameters is shown as
        /// disconnected. Exceptions are swallowed without any message.
        /// </summary>
        public void OnConnectionsStatusChangedHandler(object sender, EventArgs e)
        {
            try
            {
                ILoggerDescription.ConnectionStatus status = ILoggerDescription.ConnectionStatus.disconnected;
                if (_interParameters != null)
                {
                    status = _interParameters.ConnectionStatus;
                }
                UpdateUIControls(_interParameters);
                UpdateConnectionsStatus(status);
            }
            catch (Exception ex)
            {
            }
        }

        public void OnUpdateASTParametersHandler(object sender, EventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Re-evaluates the buttons, which stay disabled while a write is active.
        /// </summary>
        public void OnWritingChangedHandler(object sender, EventArgs e)
        {
            try
            {
                InterParameters interParameters = _interParameters;
                UpdateUIControls(_interParameters);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The type check is an exact match, so e must be an InterParameters and not a subclass.
        /// Params4WriteCaller is compared with this window, so completions of writes started by
        /// other callers are ignored; SendServiceCmd sets Sender to this window.
        /// </summary>
        public void OnWritingCompletedNotifier(object sender, EventArgs e)
        {
            try
            {
                if (e.GetType() == typeof(InterParameters))
                {
                    InterParameters interParameters = e as InterParameters;
                    if (interParameters.Params4WriteCaller == this)
                    {
                        OnWriteCompleted(interParameters);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Acts only when the event carries a memory map and the operation is in stop_state;
        /// otherwise the notification is ignored. Unlike most handlers here, errors are shown in a
        /// message box.
        /// </summary>
        public void OnReadFlowmeterNotifier(object sender, EventArgs e)
        {
            try
            {
                if (e.GetType() == typeof(InterParameters))
                {
                    InterParameters interParameters = e as InterParameters;
                    if (interParameters.SlaveMeoryMap != null && interParameters.OperationState == MainWindow.tState.stop_state)
                    {
                        OnReadFlowmeter(interParameters.OperationResult, interParameters.SlaveMeoryMap);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Reads fixed offsets of the slave memory map: a UInt16 device type at 0, a UInt32 serial
        /// at 570, a float discharge at 100, and doubles for V+ and V- at 104 and 108. The text box
        /// is overwritten in both outcomes.
        /// </summary>
        private void OnReadFlowmeter(bool result, ModemDevice_MemoryMap slaveMemoryMap)
        {
            try
            {
                String strFlowmeterInfo = "";

                if (result == true)
                {
                    ILogger iLogger = _mainWnd.Main.MainManager;
                    ushort type = slaveMemoryMap.GetUInt16(0, iLogger);
                    UInt32 serial = slaveMemoryMap.GetUInt32(570, iLogger);
                    float q3 = slaveMemoryMap.GetFloat(100, iLogger);
                    Double vp = slaveMemoryMap.GetDouble(104, iLogger);
                    Double vm = slaveMemoryMap.GetDouble(108, iLogger);

                    strFlowmeterInfo += String.Format("Connected device type = {0}\r\n", UniversalFlowmeter.GetStrFlowmeterDeviceType(type));
                    // D6 pads the serial to six digits, so 4217 is shown as 004217.
                    strFlowmeterInfo += String.Format("Connected device serial = {0}\r\n", serial.ToString("D6"));
                    strFlowmeterInfo += String.Format("Current discharge = {0} (m³/h)\r\n", FloatFormatter.Set(q3, "F3"));
                    strFlowmeterInfo += String.Format("Integral V+ = {0} (m³)\r\n", FloatFormatter.SetD(vp, "F5"));
                    strFlowmeterInfo += String.Format("Integral V- = {0} (m³)\r\n", FloatFormatter.SetD(vm, "F5"));
                }
                else
                {
                    // On a failed read the map is not read and only this line is shown.
                    strFlowmeterInfo += "Readout attempt failure!";
                }
                textFlowmeterData.Text = strFlowmeterInfo;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void OnWriteCompleted(InterParameters interParameters)
        {
            try
            {
            }
            catch (Exception ex)
            {
            }
        }

        public void OnAppSettingsChangedHandler(object sender, EventArgs e)
        {
            try
            {
                InterParameters interParameters = _interParameters;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The label text is built by MainWindow's static helper from the status and the current
        /// parameters.
        /// </summary>
        private void UpdateConnectionsStatus(ILoggerDescription.ConnectionStatus status)
        {
            MainWindow.UpdateConnectionsStatus(status, _interParameters, Label_MainInfo);
        }

        /// <summary>
        /// Rebuilds the status label after a language switch; the button states are not touched.
        /// </summary>
        private void OnLanguageChanged(object sender, EventArgs e)
        {
            ILoggerDescription.ConnectionStatus status = ILoggerDescription.ConnectionStatus.disconnected;
            if (_interParameters != null)
            {
                status = _interParameters.ConnectionStatus;
            }
            UpdateConnectionsStatus(status);
        }

        private void listViewParams_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void GridContent_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                UIElement uIElement = (sender as UIElement);
                _mainCtrlIsVisible = uIElement.IsVisible;
                bool flag = _mainCtrlIsVisible;

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Delegates to Main.NewUserPassword and does nothing while no parameters are set.
        /// </summary>
        private void OnButtonSetUserPassword()
        {
            if (_interParameters != null)
            {
                _interParameters.Main.NewUserPassword();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
        }

        public void OnMainTimer(object sender, EventArgs e)
        {
            try
            {
                InterParameters interParameters = _interParameters;
            }
            catch (Exception ex)
            {
            }
        }

        public void OnClearDataNotifier(object sender, EventArgs e)
        {
            try
            {
                InterParameters interParameters = _interParameters;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Opens the listContextMenu resource only when exactly one item is selected. FindResource
        /// throws if the resource is absent, and that error ends in the message box.
        /// </summary>
        private void listViewParams_MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                if (sender is ListView)
                {
                    ListView listView = (sender as ListView);
                    if (listView.SelectedItems.Count == 1 && listView.SelectedItem != null)
                    {
                        System.Windows.Controls.ContextMenu contextMenu = this.FindResource("listContextMenu") as ContextMenu;
                        contextMenu.PlacementTarget = sender as Button;
                        contextMenu.IsOpen = true;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// The three command buttons are enabled only when parameters exist, the status is paired
        /// and no write is active. Any other status, including the null case shown as disconnected,
        /// disables them.
        /// </summary>
        private void UpdateUIControls(InterParameters interParameters)
        {
            ILoggerDescription.ConnectionStatus status = ILoggerDescription.ConnectionStatus.disconnected;
            if (_interParameters != null)
            {
                status = _interParameters.ConnectionStatus;
            }
            bool enabled = false;
            if (_interParameters != null && _interParameters.ConnectionStatus == ILoggerDescription.ConnectionStatus.paired && _interParameters.WritingActive == false)
            {
                enabled = true;
            }
            buttonSetChrono.IsEnabled = enabled;
            buttonExecuteCmd.IsEnabled = enabled;
            buttonBatterySet.IsEnabled = enabled;
        }

        private void InitControls()
        {
            int cmd;

            DateTime current = DateTime.Now;

            comboServiceCmd.Items.Clear();
            for (cmd = 0; cmd < 33; ++cmd)
            {
                ModemDevice_ServiceCmd.tServiceCmdCode x = (ModemDevice_ServiceCmd.tServiceCmdCode)cmd;
                // Keeps codes above 1 except 10 to 12, so 0, 1, 10, 11 and 12 are left out. That
                // lists 28 of the 33 values, and index 0 selects code 2.
                if ((int)x > 1 && ((int)x < 10 || (int)x > 12))
                {
                    comboServiceCmd.Items.Add(new WindowCategoriesDeveloper_ComboCmd((ModemDevice_ServiceCmd.tServiceCmdCode)cmd));
                }
            }
            comboServiceCmd.SelectedIndex = 0;

            // The date boxes start at the current local time in DateFormatter's formats. The set
            // buttons parse them back with DateTime.Parse, so these formats must stay parseable
            // under the current culture.
            String strBuf = String.Format("{0} {1}", DateFormatter.Date_DDMMYYYY(current), DateFormatter.Date_HHMMSS(current));
            textBoxDateTime.Text = strBuf;

            // Default value 5000, which buttonExecuteCmd_Click parses into ULong.
            strBuf = String.Format("{0}", 5000);
            textBoxServiceCmdTout.Text = strBuf;

            strBuf = String.Format("{0} {1}", DateFormatter.Date_DDMMYYYY(current), DateFormatter.Date_HHMMSS(current));
            textBoxBatteryDateTime.Text = strBuf;
            // Battery defaults are a count of 3 and a capacity of 14 with one decimal;
            // ButtonBatterySet_Click scales the capacity by 1000000.
            textBoxBatteryCnt.Text = "3";
            textBoxBatteryCapacity.Text = FloatFormatter.Set(14f, "F1");

        }

        /// <summary>
        /// Resets the chrono date box to the current time.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            String strBuf = "";
            DateTime current = DateTime.Now;

            strBuf = String.Format("{0} {1}", DateFormatter.Date_DDMMYYYY(current), DateFormatter.Date_HHMMSS(current));
            textBoxDateTime.Text = strBuf;
        }

        /// <summary>
        /// Builds a set_date_time command from the date box and sends it. It needs
        /// _interParameters; the paired status is enforced only by the button being disabled.
        /// </summary>
        private void buttonSetChrono_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DateTime dtBuffer;
                String strBuffer = "";

                if (_interParameters != null)
                {
                    ModemDevice_ServiceCmd serviceCmd = new ModemDevice_ServiceCmd();

                    serviceCmd.Clear();

                    serviceCmd.Cmd = (ushort)ModemDevice_ServiceCmd.tServiceCmdCode.set_date_time_service_cmd;
                    try
                    {
                        dtBuffer = DateTime.Parse(textBoxDateTime.Text);
                        serviceCmd.Chrono.Day = (Byte)dtBuffer.Day;
                        serviceCmd.Chrono.Mon = (Byte)dtBuffer.Month;
                        // The year is stored in a byte as an offset from 2000, so 2024 gives 24.
                        serviceCmd.Chrono.Year = (Byte)(dtBuffer.Year - 2000);
                        serviceCmd.Chrono.Hour = (Byte)dtBuffer.Hour;
                        serviceCmd.Chrono.Min = (Byte)dtBuffer.Minute;
                        serviceCmd.Chrono.Sec = (Byte)dtBuffer.Second;
                    }
                    catch (Exception ex1)
                    {
                        // On a parse failure the box only shows a zero date. No command is sent.
                        strBuffer = String.Format("{0} {1}", DateFormatter.Date_DDMMYYYY(0, 0, 0), DateFormatter.Date_HHMMSS(0, 0, 0));
                        textBoxDateTime.Text = strBuffer;
                        return;
                    }
                    SendServiceCmd(serviceCmd);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Sends the command chosen in the combo box, with the value box parsed into ULong. With no
        /// selection combo is null, and the resulting exception is reported in the message box.
        /// </summary>
        private void buttonExecuteCmd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                String strBuffer = "";

                if (_interParameters != null)
                {
                    ModemDevice_ServiceCmd serviceCmd = new ModemDevice_ServiceCmd();
                    serviceCmd.Clear();

                    WindowCategoriesDeveloper_ComboCmd combo = comboServiceCmd.SelectedItem as WindowCategoriesDeveloper_ComboCmd;

                    serviceCmd.Cmd = (ushort)combo.Cmd;
                    // UShort is set explicitly, to 0, only for ble_rs485_transit_enable.
                    if (combo.Cmd == ModemDevice_ServiceCmd.tServiceCmdCode.ble_rs485_transit_enable_service_cmd)
                    {
                        serviceCmd.UShort = 0;
                    }

                    try
                    {
                        // uint.Parse throws on text, fractions and negative numbers.
                        serviceCmd.ULong = uint.Parse(textBoxServiceCmdTout.Text);
                    }
                    catch (Exception ex1)
                    {
                        // The box is reset to 0 but the command is still sent, with ULong left as
                        // Clear set it.
                        strBuffer = String.Format("{0}", 0);
                        textBoxServiceCmdTout.Text = strBuffer;
                    }
                    SendServiceCmd(serviceCmd);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Serializes the command into a new buffer of ModemDevice_ServiceCmd.Size bytes and pairs
        /// it with the device's ServiceCmd parameter descriptor. It then publishes the single-entry
        /// request by assigning Params4Write on the modem device. _interParameters must be
        /// non-null; every caller checks it.
        /// </summary>
        private void SendServiceCmd(ModemDevice_ServiceCmd cmd)
        {
            try
            {
                byte[] rawBuffer;
                if ((rawBuffer = new byte[ModemDevice_ServiceCmd.Size]) != null)
                {
                    ModemDevice_ParamsDescr.Param param = null;

                    param = _interParameters.MainManager.ModemDevice.Data.GetParam(ModemDevice_ParamsDescr.Param.tPublicType.ServiceCmd);
                    cmd.ToBuffer(rawBuffer, 0, _interParameters.MainManager);

                    // Clearing first drops the entries of the previous send, so the request holds
                    // exactly this one command.
                    _writeDataParams.Clear();
                    // Sender identifies this window as the originator of the write.
                    _writeDataParams.Sender = this;
                    _writeDataParams.Context = null;
                    _writeDataParams.Params4Write.Add(
                        new ModemDevice.ModemDevice_WriteData(param, rawBuffer));
                    _interParameters.MainManager.ModemDevice.Params4Write = _writeDataParams;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Sends set_battery with UShort as the battery count, ULong as the capacity times 1000000,
        /// and the date from the battery date box.
        /// </summary>
        private void ButtonBatterySet_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DateTime dtBuffer;
                String strBuffer = "";

                if (_interParameters != null)
                {
                    ModemDevice_ServiceCmd serviceCmd = new ModemDevice_ServiceCmd();

                    serviceCmd.Clear();

                    serviceCmd.Cmd = (ushort)ModemDevice_ServiceCmd.tServiceCmdCode.set_battery_service_cmd;
                    try
                    {
                        serviceCmd.UShort = ushort.Parse(textBoxBatteryCnt.Text);
                    }

                    catch (Exception ex)
                    {
                        // An unreadable count falls back to 1, not to the default text of 3.
                        serviceCmd.UShort = 1;
                    }

                    try
                    {
                        // For example, 14.0 gives 14000000 and 2.5 gives 2500000; the uint cast
                        // drops any fraction left after scaling.
                        serviceCmd.ULong = (uint)(FloatFormatter.Get(textBoxBatteryCapacity.Text) * 1000000);
                    }

                    catch (Exception ex)
                    {
                        // The same value as the default capacity of 14.0 after scaling.
                        serviceCmd.ULong = 14000000;
                    }

                    try
                    {
                        // Same date encoding as buttonSetChrono_Click: the year is sent as an
                        // offset from 2000, and a failed parse sends no command.
                        dtBuffer = DateTime.Parse(textBoxBatteryDateTime.Text);
                        serviceCmd.Chrono.Day = (Byte)dtBuffer.Day;
                        serviceCmd.Chrono.Mon = (Byte)dtBuffer.Month;
                        // Same offset-from-2000 year encoding as the chrono command.
                        serviceCmd.Chrono.Year = (Byte)(dtBuffer.Year - 2000);
                        serviceCmd.Chrono.Hour = (Byte)dtBuffer.Hour;
                        serviceCmd.Chrono.Min = (Byte)dtBuffer.Minute;
                        serviceCmd.Chrono.Sec = (Byte)dtBuffer.Second;
                    }
                    catch (Exception ex1)
                    {
                        strBuffer = String.Format("{0} {1}", DateFormatter.Date_DDMMYYYY(0, 0, 0), DateFormatter.Date_HHMMSS(0, 0, 0));
                        textBoxBatteryDateTime.Text = strBuffer;
                        return;
                    }
                    SendServiceCmd(serviceCmd);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Resets the battery date box to the current time.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            String strBuf = "";
            DateTime current = DateTime.Now;

            strBuf = String.Format("{0} {1}", DateFormatter.Date_DDMMYYYY(current), DateFormatter.Date_HHMMSS(current));
            textBoxBatteryDateTime.Text = strBuf;
        }

        /// <summary>
        /// Runs only when paired. It clears the result box and raises the ReadFlowmeter flag on the
        /// modem device; OnReadFlowmeter fills the box once OnReadFlowmeterNotifier receives a
        /// memory map.
        /// </summary>
        private void ButtonReadFlowmeter_Click(object sender, RoutedEventArgs e)
        {
            if (_interParameters != null && _interParameters.ConnectionStatus == ILoggerDescription.ConnectionStatus.paired)
            {
                textFlowmeterData.Text = "";
                _interParameters.MainManager.ModemDevice.ReadFlowmeter = true;
            }
        }

        /// <summary>
        /// Combo-box item wrapping a command code. The combo box shows its ToString text, and
        /// buttonExecuteCmd_Click reads Cmd back from the selected item.
        /// </summary>
        private class WindowCategoriesDeveloper_ComboCmd
        {
            /// <summary>
            /// Starts as size_service_cmd and is overwritten by the constructor.
            /// </summary>
            private ModemDevice_ServiceCmd.tServiceCmdCode _cmd = ModemDevice_ServiceCmd.tServiceCmdCode.size_service_cmd;
            public ModemDevice_ServiceCmd.tServiceCmdCode Cmd { get { return _cmd; } set { _cmd = value; } }

            public WindowCategoriesDeveloper_ComboCmd(ModemDevice_ServiceCmd.tServiceCmdCode cmd)
            {
                _cmd = cmd;
            }

            /// <summary>
            /// Maps each code to its label; any code without a case is shown as UNK.
            /// </summary>
            public override string ToString()
            {
                switch (_cmd)
                {
                    case ModemDevice_ServiceCmd.tServiceCmdCode.reset_access_level_service_cmd: return "reset access level";
                    case ModemDevice_ServiceCmd.tServiceCmdCode.set_date_time_service_cmd: return "set date/time";
                    case ModemDevice_ServiceCmd.tServiceCmdCode.connect_abonent1_service_cmd: return "connect abonent1";
                    case ModemDevice_ServiceCmd.tServiceCmdCode.connect_abonent2_service_cmd: return "connect abonent2";
                    case ModemDevice_ServiceCmd.tServiceCmdCode.send_sms_text1_service_cmd: return "send sms text1";
                    case ModemDevice_ServiceCmd.tServiceCmdCode.send_sms_text2_service_cmd: return "send sms text2";
                    case ModemDevice_ServiceCmd.tServiceCmdCode.sync_clock_service_cmd: return "synchronize clock";
                    case ModemDevice_ServiceCmd.tServiceCmdCode.default_settings_service_cmd: return "default settings";
                    case ModemDevice_ServiceCmd.tServiceCmdCode.default_user_password_service_cmd: return "default userpass";
                    case ModemDevice_ServiceCmd.tServiceCmdCode.default_manufacture_service_cmd: return "default manufacture data";
                    case ModemDevice_ServiceCmd.tServiceCmdCode.terminate_tcp_session_service_cmd: return "terminate tcp session";
                    case ModemDevice_ServiceCmd.tServiceCmdCode.reconnect_tcp_timeout_service_cmd: return "reconnect tcp timeout";
                    case ModemDevice_ServiceCmd.tServiceCmdCode.set_battery_service_cmd: return "set battery";
                    case ModemDevice_ServiceCmd.tServiceCmdCode.set_rs485_modbus_slave_service_cmd: return "set RS-485 modbus slave mode";
                    case ModemDevice_ServiceCmd.tServiceCmdCode.acknowledge_hardware_errors_service_cmd: return "acknowledge hardware errors";
                    case ModemDevice_ServiceCmd.tServiceCmdCode.ble_rs485_transit_enable_service_cmd: return "ble-rs485 transit enable";
                    case ModemDevice_ServiceCmd.tServiceCmdCode.ble_rs485_transit_disable_service_cmd: return "ble-rs485 transit disable";
                    case ModemDevice_ServiceCmd.tServiceCmdCode.erase_async_arch_service_cmd: return "erase async archives";
                    case ModemDevice_ServiceCmd.tServiceCmdCode.force_firmware_update_service_cmd: return "force_firmware_update";
                    case ModemDevice_ServiceCmd.tServiceCmdCode.goto_rtu_protocol_service_cmd: return "goto_rtu_protocol";
                    case ModemDevice_ServiceCmd.tServiceCmdCode.goto_ascii_protocol_service_cmd: return "goto_ascii_protocol";
                    case ModemDevice_ServiceCmd.tServiceCmdCode.goto_tcp_protocol_service_cmd: return "goto_tcp_protocol";
                    case ModemDevice_ServiceCmd.tServiceCmdCode.goto_rs_protocol_service_cmd: return "goto_rs_protocol";
                    case ModemDevice_ServiceCmd.tServiceCmdCode.goto_transparent_protocol_service_cmd: return "goto_transparent_protocol";
                    case ModemDevice_ServiceCmd.tServiceCmdCode.goto_default_protocol_service_cmd: return "goto_default_protocol";
                    case ModemDevice_ServiceCmd.tServiceCmdCode.switch_active_sim_service_cmd: return "switch_active_sim";
                    case ModemDevice_ServiceCmd.tServiceCmdCode.switch_active_battery_service_cmd: return "switch_active_battery";
                    case ModemDevice_ServiceCmd.tServiceCmdCode.start_write_settings_service_cmd: return "start_write_settings";
                    case ModemDevice_ServiceCmd.tServiceCmdCode.stop_write_settings_service_cmd: return "stop_write_settings";
                    case ModemDevice_ServiceCmd.tServiceCmdCode.update_pressure_service_cmd: return "update pressure";
                    case ModemDevice_ServiceCmd.tServiceCmdCode.set_active_server_service_cmd: return "set_active_server";
                    case ModemDevice_ServiceCmd.tServiceCmdCode.switch_consumption_test_service_cmd: return "start_consumption_test_service_cmd";
                    case ModemDevice_ServiceCmd.tServiceCmdCode.reset_device_service_cmd: return "restart device";

                    default:
                        return "UNK";

                }
            }
        }
    }
}
