/*
 * Code-behind for a service window that shows live readings from a connected modem device and
 * sends it one-off service commands: firmware update, default settings, password and access-level
 * resets, error acknowledgement, RS485 slave mode, battery setup and switching, and a consumption
 * test. Outside code assigns InterParameters and calls the public On… handlers; each handler
 * refreshes labels from the device's status data and then re-evaluates which buttons may be used.
 * Button clicks ask for confirmation, build a ModemDevice_ServiceCmd, serialise it into a byte
 * buffer and hand it to the device as a single write request. A battery capacity value is kept
 * between runs in a small settings file under the startup folder.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Win32;
using CommonNamespace;

namespace BelmeRex
{
    #region WindowCategoriesService Class
    /// <summary>
    /// Interaction logic for WindowCategoriesService.xaml
    /// </summary>
    public partial class WindowCategoriesService : Window
    {

        #region Functions
        #region Inter parameters
        /// <summary>
        /// Shared connection and device state, assigned from outside after construction. It stays
        /// null until then, so every handler and button path checks it before reaching MainManager
        /// or ModemDevice.
        /// </summary>
        BelmeRex.Source.InterParameters _interParameters = null;
        internal Source.InterParameters InterParameters { get { return _interParameters; } set { _interParameters = value; } }
        #endregion
        #region WriteDataParams
        /// <summary>
        /// One write request object reused by every command sent from this window. Each send clears
        /// it and refills it before handing it to the device.
        /// </summary>
        Modem.ModemDevice.ModemDevice_WriteDataParams _writeDataParams = new Modem.ModemDevice.ModemDevice_WriteDataParams();
        #endregion
        #region MainWndMethods
        /// <summary>
        /// Tracks whether the content grid is visible, updated from GridContent_IsVisibleChanged.
        /// </summary>
        protected bool _mainCtrlIsVisible = false;

        /// <summary>
        /// Last consumption-test state shown on the button. The button caption is re-bound only
        /// when the device's state differs from this value.
        /// </summary>
        protected bool _consumptionTestActive = false;
        #endregion

        #endregion Functions


        #region Variables

        /// <summary>
        /// Base folder for the settings file, taken from App.StartupPath in the constructor.
        /// </summary>
        string _workFolder = "";

        MainWindow _mainWnd = null;

        /// <summary>
        /// Persisted window settings. After the constructor finishes it is never null, because a
        /// missing file is replaced by defaults.
        /// </summary>
        WindowCategoriesService_Data _data = null;

        #endregion Variables


        #region Functions
        #region Constructors
        /// <summary>
        /// Builds the window, loads or creates the persisted settings, fills the battery combo
        /// boxes and sets the initial visibility of optional controls.
        /// </summary>
        public WindowCategoriesService(MainWindow mainWnd)
        {
            _mainWnd = mainWnd;

            _workFolder = App.StartupPath;

            // Must run before anything below, because the named controls used later are only
            // created when the XAML is loaded here.
            InitializeComponent();

            // Если не убрать, контрол записывает себя в свой Tag
            this.RemoveLogicalChild(this.Content);

            // The status label text is built in code rather than bound to a resource, so a
            // language change has to trigger a redraw.
            App.LanguageChanged += OnLanguageChanged;

            // A null result from loading means no usable file. Defaults are then created and
            // written at once, so the next start finds a file.
            if ((_data = ReStoreServiceData()) == null)
            {
                _data = new WindowCategoriesService_Data();
                _data.SetDefaults();
                StoreServiceData(_data);
            }

            // Each item pairs a numeric value with its display text. Index 2 preselects three
            // batteries.
            comboNumberOfBatteries.Items.Clear();
            comboNumberOfBatteries.Items.Add(new WindowCategoriesService_ComboFloatNumber(1f, "1"));
            comboNumberOfBatteries.Items.Add(new WindowCategoriesService_ComboFloatNumber(2f, "2"));
            comboNumberOfBatteries.Items.Add(new WindowCategoriesService_ComboFloatNumber(3f, "3"));
            comboNumberOfBatteries.SelectedIndex = 2;

            comboBatteryCapacity.Items.Clear();
            // Only one capacity choice is offered, 14, shown with the F0 format string.
            comboBatteryCapacity.Items.Add(new WindowCategoriesService_ComboFloatNumber(14f, CommonNamespace.FloatFormatter.Set(14f, "F0")));
            comboBatteryCapacity.SelectedIndex = 0;

            comboActiveBatteryNumber.Items.Clear();
            // Stored values are zero-based (0–2) but shown as 1–3. The stored number is sent as-is
            // in the switch command, matching the +1 applied when the active battery is displayed.
            comboActiveBatteryNumber.Items.Add(new WindowCategoriesService_ComboFloatNumber(0f, "1"));
            comboActiveBatteryNumber.Items.Add(new WindowCategoriesService_ComboFloatNumber(1f, "2"));
            comboActiveBatteryNumber.Items.Add(new WindowCategoriesService_ComboFloatNumber(2f, "3"));
            comboActiveBatteryNumber.SelectedIndex = 0;

            // _interParameters is still null here, so this call disables every service button
            // until a paired connection is reported.
            UpdateUIControls(_interParameters);

            // Starts the firmware progress label at 0 percent in the current language.
            labelFirmwareUpdate.Content = String.Format("{0} {1}{2}", CommonNamespace.StringProvider.GetString("Common_Completed"), CommonNamespace.FloatFormatter.Set(0f, "F0"), "%");
            buttonDefaultManufSettings.Visibility = Visibility.Hidden;
            buttonResetAccessLevel.Visibility = Visibility.Hidden;
            // Zero row heights collapse the battery-count and capacity-combo rows, even though
            // their combo boxes were filled above.
            rowNumberOfBatteries.Height = new GridLength(0);
            rowComboBatCapacity.Height = new GridLength(0);
            // The capacity edit box starts from the persisted value rather than the combo's 14.
            editBatteryCapacity.Text = CommonNamespace.FloatFormatter.Set(_data.BatCapacity);
            switchBatteryBlock.Visibility = Visibility.Hidden;
            paneConsumptionTest.Visibility = Visibility.Hidden;
        }
        #endregion
        #region CategoriesContentProp
        /// <summary>
        /// Exposes the content grid so a host can place this window's content elsewhere.
        /// </summary>
        public Grid CategoriesContent { get { return this.GridContent; } }
        #endregion

        #region Settings/Exe Dir & DataFile
        /// <summary>
        /// Paths are joined with backslashes. With startup folder S the data file is
        /// S\Settings\Exe\service.txt.
        /// </summary>
        public string FOLDER_Settings { get { return (_workFolder + "\\" + "Settings"); } }
        public string FOLDER_Settings_Exe { get { return (FOLDER_Settings + "\\" + "Exe"); } }
        public string PATH_ServiceData { get { return (FOLDER_Settings_Exe + "\\" + "service.txt"); } }
        #endregion
        #region Service Data
        /// <summary>
        /// Returns whatever WindowCategoriesService_Data.Load yields for the data file path. The
        /// constructor treats null as "no saved data".
        /// </summary>
        internal WindowCategoriesService_Data ReStoreServiceData()
        {
            WindowCategoriesService_Data data = WindowCategoriesService_Data.Load(this.PATH_ServiceData);

            return data;
        }
        /// <summary>
        /// Writes the settings to the same path that ReStoreServiceData reads.
        /// </summary>
        internal void StoreServiceData(WindowCategoriesService_Data data)
        {
            data.Save(this.PATH_ServiceData);
        }
        #endregion
        #region Connection Message Handling
        /// <summary>
        /// Connection changes first re-evaluate button availability, then redraw the status label.
        /// With no InterParameters the label shows the disconnected state.
        /// </summary>
        public void OnConnectionsStatusChangedHandler(object sender, EventArgs e)
        {
            try
            {
                if (_interParameters != null)
                {
                    ILoggerDescription.ConnectionStatus status = _interParameters.ConnectionStatus;
                }
                UpdateUIControls(_interParameters);
                this.UpdateConnectionsStatus((_interParameters != null) ? _interParameters.ConnectionStatus : ILoggerDescription.ConnectionStatus.disconnected);
            }

            catch (Exception excp)
            {
            }
        }
        #endregion
        #region UpdateASTParameters Message Handling
        /// <summary>
        /// Refreshes the live readings and the consumption-test display from the device status,
        /// then re-evaluates the buttons. Nothing happens while InterParameters is unset.
        /// </summary>
        public void OnUpdateASTParametersHandler(object sender, EventArgs e)
        {
            try
            {
                if (_interParameters != null)
                {
                    string strBuff = "";
                    string strNbsp4EmptyValue = "";
                    BelmeRex.Modem.ModemDevice_Data astData = _interParameters.MainManager.ModemDevice.Data;
                    bool consumptionTestActive = false;
                    // Connection state is read once, so all four readings in one refresh agree on
                    // showing values or placeholders.
                    bool connected = GetConnected();

                    // Placeholder text shown when disconnected, or when reading or formatting a
                    // value throws.
                    strNbsp4EmptyValue = CommonNamespace.StringProvider.GetString("WindowCategoriesCommon2_EmptyValue");

                    // Each reading has its own try block, so one failing value falls back to the
                    // placeholder without stopping the others.
                    try
                    {
                        // Instantaneous consumption, formatted with the F3 format string.
                        strBuff = (connected) ? CommonNamespace.FloatFormatter.Set(astData.Status.ConsumptionCur, "F3") : strNbsp4EmptyValue;
                    }
                    catch (Exception exception)
                    {
                        strBuff = strNbsp4EmptyValue;
                    }
                    label_CurrentMomValue.Content = strBuff;

                    try
                    {
                        // Average consumption, also F3.
                        strBuff = (connected) ? CommonNamespace.FloatFormatter.Set(astData.Status.ConsumptionAvr, "F3") : strNbsp4EmptyValue;
                    }
                    catch (Exception exception)
                    {
                        strBuff = strNbsp4EmptyValue;
                    }
                    label_CurrentAverValue.Content = strBuff;

                    try
                    {
                        // Supply voltage, also F3.
                        strBuff = (connected) ? CommonNamespace.FloatFormatter.Set(astData.Status.Voltage, "F3") : strNbsp4EmptyValue;
                    }
                    catch (Exception exception)
                    {
                        strBuff = strNbsp4EmptyValue;
                    }
                    label_Voltage.Content = strBuff;

                    try
                    {
                        // The device reports the active battery zero-based; adding 1 makes index 0
                        // display as 1.
                        strBuff = (connected) ? (astData.Status.ActiveBattery + 1).ToString() : strNbsp4EmptyValue;
                    }
                    catch (Exception exception)
                    {
                        strBuff = strNbsp4EmptyValue;
                    }
                    label_ActiveBatValue.Content = strBuff;

                    // Bit 2 (mask 4) of ServiceBits marks a running consumption test. For example,
                    // ServiceBits 0x0C has bits 2 and 3 set, so the test counts as active and the
                    // result below reads Success.
                    consumptionTestActive = (astData.Status.ServiceBits & (1 << 2)) != 0;
                    if (consumptionTestActive != _consumptionTestActive)
                    {
                        // SetResourceReference ties the caption to a resource key rather than
                        // fixed text, so it follows later language changes without this code
                        // running again.
                        buttonConsumptionTest.SetResourceReference(ContentControl.ContentProperty,
                            (consumptionTestActive) ? "WindowCategoriesService_ServiceOperations_ConsumTestStop" : "WindowCategoriesService_ServiceOperations_ConsumTestStart");
                        _consumptionTestActive = consumptionTestActive;
                    }
                    if (consumptionTestActive)
                    {
                        // Bit 3 means success and bit 4 failure. Bit 3 is tested first, so if both
                        // are set, Success is shown; if neither is set, Undefined is shown.
                        if ((astData.Status.ServiceBits & (1 << 3)) != 0)
                        {
                            labelConsumptionTestResult.Content = String.Format("{0}: {1}", CommonNamespace.StringProvider.GetString("consumptionTest_Result"),
                                CommonNamespace.StringProvider.GetString("consumptionTest_Success"));
                        }
                        else if ((astData.Status.ServiceBits & (1 << 4)) != 0)
                        {
                            labelConsumptionTestResult.Content = String.Format("{0}: {1}", CommonNamespace.StringProvider.GetString("consumptionTest_Result"),
                                CommonNamespace.StringProvider.GetString("consumptionTest_Failure"));
                        }
                        else
                        {
                            labelConsumptionTestResult.Content = String.Format("{0}: {1}", CommonNamespace.StringProvider.GetString("consumptionTest_Result"), 
                                CommonNamespace.StringProvider.GetString("consumptionTest_Undefined"));
                        }
                    }
                    else
                    {
                        // With no test running, the result label is cleared.
                        labelConsumptionTestResult.Content = "";
                    }

                    UpdateUIControls(_interParameters);
                }
            }

            catch (Exception excp)
            {
            }
        }
        #endregion
        #region OnWritingChanged message handling
        /// <summary>
        /// Any change in write activity can change whether buttons may be used, so only the
        /// availability check runs here.
        /// </summary>
        public void OnWritingChangedHandler(object sender, EventArgs e)
        {
            try
            {
                UpdateUIControls(_interParameters);
            }
            catch (Exception exception)
            {
            }
        }
        #endregion
        #region OnWritingCompleted message handling
        /// <summary>
        /// Write completions are reported for every caller. Only those whose Params4WriteCaller is
        /// this window reach OnWriteCompleted; the buttons are refreshed in every case.
        /// </summary>
        public void OnWritingCompletedNotifier(object sender, EventArgs e)
        {
            try
            {
                // The test is for the exact type, so an event argument of a derived type is not
                // treated as InterParameters.
                if(e.GetType() == typeof(BelmeRex.Source.InterParameters))
                {
                    BelmeRex.Source.InterParameters interParameters = (Object)e as BelmeRex.Source.InterParameters;
                    if (interParameters.Params4WriteCaller == this)
                    {
                        OnWriteCompleted(interParameters);
                    }
                }

                UpdateUIControls(_interParameters);
            }
            catch (Exception exception)
            {
            }
        }
        private void OnWriteCompleted(BelmeRex.Source.InterParameters interParameters)
        {
        }
        #endregion
        #region OnApplicationSettingsChanged message handling
        public void OnAppSettingsChangedHandler(object sender, EventArgs e)
        {
            try
            {
            }

            catch (Exception exp)
            {
            }
        }
        #endregion

        #region UpdateConnectionsStatus
        /// <summary>
        /// Delegates to the static MainWindow routine, which renders the status for this window's
        /// Label_MainInfo.
        /// </summary>
        private void UpdateConnectionsStatus(ILoggerDescription.ConnectionStatus status)
        {
            MainWindow.UpdateConnectionsStatus(status, _interParameters, Label_MainInfo);
        }
        #endregion
        #region OnLanguageChanged message handling
        /// <summary>
        /// Re-renders the status text in the new language using the current status, or disconnected
        /// when there is no InterParameters.
        /// </summary>
        private void OnLanguageChanged(object sender, EventArgs e)
        {
            UpdateConnectionsStatus((_interParameters != null) ? _interParameters.ConnectionStatus : ILoggerDescription.ConnectionStatus.disconnected);
        }
        #endregion

        private void listViewParams_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /********************************************************************/
        /* Handlers
         */
        #region GridContent_IsVisibleChanged

        private void GridContent_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Stores the new visibility of the sender in _mainCtrlIsVisible.
                bool visible = (_mainCtrlIsVisible = ((UIElement)sender).IsVisible);
            }

            catch (Exception exp)
            {
                MessageBox.Show(exp.Message, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        #endregion

        private void Window_Closed(object sender, EventArgs e)
        {
        }

        #region OnMainTimer message handling
        public void OnMainTimer(object sender, EventArgs e)
        {
            try
            {
            }
            catch (Exception exception)
            {
            }
            finally
            {
            }
        }
        #endregion

        #region OnClearDataNotifier message handling
        public void OnClearDataNotifier(object sender, EventArgs e)
        {
            try
            {
                if (_interParameters != null)
                {
                    UpdateUIControls(_interParameters);
                }
            }
            catch (Exception exp)
            {
            }
            finally
            {
            }
        }
        #endregion

        #region UpdateUIControls
        /// <summary>
        /// Service buttons are enabled only when the device is paired, no parameter write is in
        /// progress and the modem is not assigned to another task. Otherwise all ten are disabled
        /// together. The check reads the _interParameters field; every caller passes that same
        /// field.
        /// </summary>
        private void UpdateUIControls(BelmeRex.Source.InterParameters interParameters)
        {
            bool enabled = false;
            if (_interParameters != null)
            {
                ILoggerDescription.ConnectionStatus status = _interParameters.ConnectionStatus;
            }
            if (_interParameters != null && _interParameters.ConnectionStatus == ILoggerDescription.ConnectionStatus.paired && 
                !_interParameters.WritingActive && !_interParameters.MainManager.ModemDevice.Assigned4Task)
            {
                enabled = true;
            }
            buttonFirmwareUpdate.IsEnabled = enabled;
            buttonDefaultManufSettings.IsEnabled = enabled;
            buttonResetAccessLevel.IsEnabled = enabled;
            buttonDefaultSettings.IsEnabled = enabled;
            buttonDefaultUserPass.IsEnabled = enabled;
            buttonAcknowledgeHardwareErrors.IsEnabled = enabled;
            buttonRS485SetSlaveMode.IsEnabled = enabled;
            buttonSwitchBattery.IsEnabled = enabled;
            buttonBatterySetup.IsEnabled = enabled;
            buttonConsumptionTest.IsEnabled = enabled;
        }
        #endregion

        /// <summary>
        /// Lets the user pick a .bin file and puts its full path into the firmware text box;
        /// cancelling leaves the box unchanged.
        /// </summary>
        private void buttonFirmwareBrowse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog fileDialog = new OpenFileDialog();
                StringBuilder strBld = new StringBuilder("");

                fileDialog.Filter = String.Format("{0}(*.bin)|*.bin", "Binary files");

                // A new dialog has an empty initial directory, so browsing starts in the
                // application's startup folder.
                if (fileDialog.InitialDirectory.Equals(""))
                {
                    fileDialog.InitialDirectory = App.StartupPath;
                }
                // ShowDialog returns a nullable bool; Value is false when the user cancels.
                if (fileDialog.ShowDialog().Value)
                {
                    textBoxFirmwareUrl.Text = fileDialog.FileName;
                }
            }

            catch (Exception excp)
            {
                MessageBox.Show(excp.Message, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning); 
            }
        }

        /// <summary>
        /// The path must be non-empty and must point to an existing file; either failure shows a
        /// message and starts nothing.
        /// </summary>
        private void buttonFirmwareUpdate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string path = "";

                path = textBoxFirmwareUrl.Text;
                if (path.Equals(""))
                {
                    MessageBox.Show(CommonNamespace.StringProvider.GetString("WindowCategoriesService_FirmwareUpdate_ChooseFile"),
                        CommonNamespace.StringProvider.GetString("MessageBoxes_Information"), MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                if (!File.Exists(path))
                {
                    MessageBox.Show(CommonNamespace.StringProvider.GetString("WindowCategoriesService_FirmwareUpdate_FileNotExist"),
                        CommonNamespace.StringProvider.GetString("MessageBoxes_Information"), MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                StartFirmwareUpdate(path);
            }

            catch (Exception excp)
            {
                MessageBox.Show(excp.Message, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Hands the firmware path to the device object and raises its update command flag,
        /// assigning the path first. The progress bar is reset to 0 and the buttons refresh, which
        /// disables them once the device reports being busy.
        /// </summary>
        private void StartFirmwareUpdate(string path)
        {
            try
            {
                _interParameters.MainManager.ModemDevice.FirmwareUpdatePath = path;
                _interParameters.MainManager.ModemDevice.FirmwareUpdateCmd = true;
                progressFirmwareUpdate.Value = 0;
                UpdateUIControls(_interParameters);
            }

            catch (Exception excp)
            {
                MessageBox.Show(excp.Message, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Restores manufacturer defaults. The access-level check runs only after the user
        /// confirms, and levels below 4 are refused with a message.
        /// </summary>
        private void Button_DefaultManufSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (GetConnected())
                {
                    if (MessageBox.Show(this, CommonNamespace.StringProvider.GetString("WindowCategoriesCommon_Common_ServiceOperations_ConfirmOperation"),
                        CommonNamespace.StringProvider.GetString("MessageBoxes_Confirmation"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        if(_interParameters.MainManager.ModemDevice.Data.Status.AccessLevel < 4)
                        {
                            MessageBox.Show(CommonNamespace.StringProvider.GetString("AccessLevelNeeded_KeyButton"),
                                CommonNamespace.StringProvider.GetString("MessageBoxes_Information"), MessageBoxButton.OK, MessageBoxImage.Information);
                            return;
                        }
                        SendServiceCommand(Modem.ModemDevice_ServiceCmd.tServiceCmdCode.default_manufacture_service_cmd);
                        UpdateUIControls(_interParameters);
                    }
                }
            }
            catch (Exception exp)
            {

            }
        }

        /// <summary>
        /// True only when InterParameters is set and the connection status is paired; other
        /// statuses count as not connected.
        /// </summary>
        bool GetConnected()
        {
            bool bres = false;
            if(_interParameters != null && _interParameters.ConnectionStatus == ILoggerDescription.ConnectionStatus.paired)
            {
                bres = true;
            }
            return bres;
        }

        /// <summary>
        /// Serialises the command into a buffer of ModemDevice_ServiceCmd.Size bytes, then pairs it
        /// with the device's ServiceCmd parameter descriptor as the only entry of the shared write
        /// request. Assigning Params4Write hands the request to the device.
        /// </summary>
        private void SendServiceCmd(BelmeRex.Modem.ModemDevice_ServiceCmd cmd)
        {
            try
            {
                byte[] cmdPack = new byte[BelmeRex.Modem.ModemDevice_ServiceCmd.Size];
                if (cmdPack != null)
                {
                    BelmeRex.Modem.ModemDevice_ParamsDescr.Param param = null;
                    param = _interParameters.MainManager.ModemDevice.Data.GetParam(BelmeRex.Modem.ModemDevice_ParamsDescr.Param.tPublicType.ServiceCmd);
                    cmd.ToBuffer(cmdPack, 0, _interParameters.MainManager);

                    // Clear removes entries from any earlier request, so the device receives
                    // exactly one command per send.
                    _writeDataParams.Clear();
                    // Sender records this window as the origin of the request.
                    _writeDataParams.Sender = this;
                    _writeDataParams.Context = null;
                    _writeDataParams.Params4Write.Add(new Modem.ModemDevice.ModemDevice_WriteData(param, cmdPack));
                    _interParameters.MainManager.ModemDevice.Params4Write = _writeDataParams;
                }
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        /// <summary>
        /// Builds a command that carries only a code. ULong is set to 0, and for the RS485
        /// transit-enable code UShort is also set to 0 explicitly. Without InterParameters nothing
        /// is sent.
        /// </summary>
        private void SendServiceCommand(BelmeRex.Modem.ModemDevice_ServiceCmd.tServiceCmdCode command)
        {
            try
            {
                if(_interParameters != null)
                {
                    BelmeRex.Modem.ModemDevice_ServiceCmd cmd = new Modem.ModemDevice_ServiceCmd();
                    cmd.Clear();
                    cmd.Cmd = (UInt16)command;
                    if (command == BelmeRex.Modem.ModemDevice_ServiceCmd.tServiceCmdCode.ble_rs485_transit_enable_service_cmd)
                    {
                        cmd.UShort = 0;
                    }
                    try
                    {
                        cmd.ULong = 0;
                    }
                    catch (System.Exception excp)
                    {
                        MessageBox.Show(excp.Message, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    SendServiceCmd(cmd);
                }
            }

            catch (Exception excp)
            {
                MessageBox.Show(excp.Message, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        #region OnFirmwareUpdateStatusChanged message handling
        /// <summary>
        /// Progress is redrawn only while paired; the buttons refresh whenever InterParameters is
        /// set.
        /// </summary>
        public void OnFirmwareUpdateStatusChangedHandler(object sender, EventArgs e)
        {
            try
            {
                if (_interParameters != null)
                {
                    if (_interParameters.ConnectionStatus == ILoggerDescription.ConnectionStatus.paired)
                    {
                        float percent = 0f;
                        Source.InterParameters.FirmwareUpdateStatus param = InterParameters.UpdateFirmwareStatus;

                        // Percent is bytes written divided by total length, times 100. For
                        // example, 512 of 2048 bytes gives 25. A zero length under float division
                        // gives NaN or infinity rather than an exception.
                        percent = ((float)param.FirmwareUpdateBinDataWritten / param.FirmwareUpdateBinDataLength) * 100;
                        progressFirmwareUpdate.Value = percent;
                        // The label shows the same percent rounded with F0.
                        labelFirmwareUpdate.Content = String.Format("{0} {1}{2}", CommonNamespace.StringProvider.GetString("Common_Completed"), CommonNamespace.FloatFormatter.Set(percent, "F0"), "%");
                    }

                    UpdateUIControls(_interParameters);
                }
            }
            catch (Exception exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// Each of the following single-command buttons requires a paired connection and a Yes
        /// confirmation before sending its code through SendServiceCommand.
        /// </summary>
        private void buttonDefaultSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (GetConnected())
                {
                    if (MessageBox.Show(this, CommonNamespace.StringProvider.GetString("WindowCategoriesCommon_Common_ServiceOperations_ConfirmOperation"),
                        CommonNamespace.StringProvider.GetString("MessageBoxes_Confirmation"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        SendServiceCommand(Modem.ModemDevice_ServiceCmd.tServiceCmdCode.default_settings_service_cmd);
                    }
                }
            }

            catch (Exception exp)
            {
            }
        }

        private void buttonDefaultUserPass_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (GetConnected())
                {
                    if (MessageBox.Show(this, CommonNamespace.StringProvider.GetString("WindowCategoriesCommon_Common_ServiceOperations_ConfirmOperation"),
                        CommonNamespace.StringProvider.GetString("MessageBoxes_Confirmation"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        SendServiceCommand(Modem.ModemDevice_ServiceCmd.tServiceCmdCode.default_user_password_service_cmd);
                    }
                }
            }

            catch (Exception exp)
            {
            }
        }

        private void buttonResetAccessLevel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (GetConnected())
                {
                    if (MessageBox.Show(this, CommonNamespace.StringProvider.GetString("WindowCategoriesCommon_Common_ServiceOperations_ConfirmOperation"),
                        CommonNamespace.StringProvider.GetString("MessageBoxes_Confirmation"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        SendServiceCommand(Modem.ModemDevice_ServiceCmd.tServiceCmdCode.reset_access_level_service_cmd);
                    }
                }
            }

            catch (Exception exp)
            {
            }
        }

        private void buttonAcknowledgeHardwareErrors_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (GetConnected())
                {
                    if (MessageBox.Show(this, CommonNamespace.StringProvider.GetString("WindowCategoriesCommon_Common_ServiceOperations_ConfirmOperation"),
                        CommonNamespace.StringProvider.GetString("MessageBoxes_Confirmation"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        SendServiceCommand(Modem.ModemDevice_ServiceCmd.tServiceCmdCode.acknowledge_hardware_errors_service_cmd);
                    }
                }
            }

            catch (Exception exp)
            {
            }
        }

        /// <summary>
        /// Sends the battery setup command. It needs access level 4 or higher, a capacity that
        /// parses, and a successful timestamp fill before anything is sent.
        /// </summary>
        private void buttonBatterySetup_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (GetConnected())
                {
                    if (MessageBox.Show(this, CommonNamespace.StringProvider.GetString("WindowCategoriesCommon_Common_ServiceOperations_ConfirmOperation"),
                        CommonNamespace.StringProvider.GetString("MessageBoxes_Confirmation"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        if(_interParameters != null)
                        {
                            if (_interParameters.MainManager.ModemDevice.Data.Status.AccessLevel < 4)
                            {
                                MessageBox.Show(CommonNamespace.StringProvider.GetString("AccessLevelNeeded_Button"),
                                    CommonNamespace.StringProvider.GetString("MessageBoxes_Information"), MessageBoxButton.OK, MessageBoxImage.Information);
                                return;
                            }

                            BelmeRex.Modem.ModemDevice_ServiceCmd cmd =
                                new Modem.ModemDevice_ServiceCmd();
                            cmd.Clear();
                            cmd.Cmd = (UInt16)Modem.ModemDevice_ServiceCmd.tServiceCmdCode.set_battery_service_cmd;
                            // UShort is always the fixed value 2 here; the battery-count combo is
                            // not read.
                            cmd.UShort = 1 + 1;
                            try
                            {
                                // Capacity is scaled by 1,000,000 into an unsigned 32-bit value,
                                // so 14 becomes 14,000,000. A parse failure shows the error and
                                // returns before anything is saved or sent.
                                cmd.ULong = (UInt32)(CommonNamespace.FloatFormatter.Get(editBatteryCapacity.Text) * 1000000);
                                _data.BatCapacity = CommonNamespace.FloatFormatter.Get(editBatteryCapacity.Text);
                             }
                            catch (System.Exception excp)
                            {
                                MessageBox.Show(excp.Message, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
                                return;
                            }
                            // The capacity is persisted before the command is sent, so the edit
                            // box shows it again on the next start even if the send fails.
                            this.StoreServiceData(_data);
                            try
                            {
                                // The command carries the local time, with the year stored as a
                                // single byte offset from 2000.
                                DateTime dtx = DateTime.Now;
                                cmd.Chrono.Day = (byte)dtx.Day;
                                cmd.Chrono.Mon = (byte)dtx.Month;
                                cmd.Chrono.Year = (byte)(dtx.Year - 2000);
                                cmd.Chrono.Hour = (byte)dtx.Hour;
                                cmd.Chrono.Min = (byte)dtx.Minute;
                                cmd.Chrono.Sec = (byte)dtx.Second;
                            }
                            catch (System.Exception excp)
                            {
                                MessageBox.Show(excp.Message, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
                                return;
                            }
                            SendServiceCmd(cmd);
                        }
                    }
                }
            }

            catch (Exception exp)
            {
            }
        }

        private void buttonRS485SetSlaveMode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (GetConnected())
                {
                    if (MessageBox.Show(this, CommonNamespace.StringProvider.GetString("WindowCategoriesCommon_Common_ServiceOperations_ConfirmOperation"),
                        CommonNamespace.StringProvider.GetString("MessageBoxes_Confirmation"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        SendServiceCommand(Modem.ModemDevice_ServiceCmd.tServiceCmdCode.set_rs485_modbus_slave_service_cmd);
                    }
                }
            }

            catch (Exception exp)
            {
            }
        }

        /// <summary>
        /// Switches the active battery to the zero-based index behind the selected combo item, so
        /// the item shown as "1" sends 0.
        /// </summary>
        private void buttonSwitchBattery_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (GetConnected())
                {
                    if (MessageBox.Show(this, CommonNamespace.StringProvider.GetString("WindowCategoriesCommon_Common_ServiceOperations_ConfirmOperation"),
                        CommonNamespace.StringProvider.GetString("MessageBoxes_Confirmation"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        if(_interParameters != null)
                        {
                            BelmeRex.Modem.ModemDevice_ServiceCmd cmd =
                                new Modem.ModemDevice_ServiceCmd();
                            cmd.Clear();
                            cmd.Cmd = (UInt16)Modem.ModemDevice_ServiceCmd.tServiceCmdCode.switch_active_battery_service_cmd;
                            cmd.UShort = (UInt16)((WindowCategoriesService_ComboFloatNumber)comboActiveBatteryNumber.SelectedItem).Number;
                            SendServiceCmd(cmd);
                        }
                    }
                }
            }

            catch (Exception exp)
            {
            }
        }

        /// <summary>
        /// The same command code both starts and stops the test; the button caption follows bit 2
        /// of the device's ServiceBits, updated in OnUpdateASTParametersHandler.
        /// </summary>
        private void buttonConsumptionTest_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (GetConnected())
                {
                    if (MessageBox.Show(this, CommonNamespace.StringProvider.GetString("WindowCategoriesCommon_Common_ServiceOperations_ConfirmOperation"),
                        CommonNamespace.StringProvider.GetString("MessageBoxes_Confirmation"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        SendServiceCommand(Modem.ModemDevice_ServiceCmd.tServiceCmdCode.switch_consumption_test_service_cmd);
                    }
                }
            }

            catch (Exception exp)
            {
            }
        }
        #endregion Functions

        
        #region Classes

        /// <summary>
        /// Combo box item that pairs a float value with its display text. ToString returns the
        /// text, which is what the combo box shows, while Number carries the value read back on
        /// sending.
        /// </summary>
        public class WindowCategoriesService_ComboFloatNumber
        {
            float _number = 0F;
            public float Number { get { return _number; } }
            string _string = "";
            public string String { get { return _string; } }
            public WindowCategoriesService_ComboFloatNumber(float number, string str)
            {
                _number = number;
                _string = str;
            }
            public override string ToString()
            {
                return (_string);
            }
        }

        #endregion

    }

    #endregion WindowCategoriesService Class
}
