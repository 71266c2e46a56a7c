/*
 * Shows the live state of a connected modem device in a WPF grid: header clock, hardware errors,
 * battery, GSM and BLE state, discrete inputs, pressure sensor, a flowmeter panel and an About
 * panel with version data. Callers set InterParameters and then call the public handlers for
 * connection changes, parameter refreshes, write completions and flowmeter reads. Those handlers
 * refill the labels from ModemDevice.Data and use UpdateUIControls to enable or disable the
 * flowmeter and pressure buttons. Device commands are built as ModemDevice_ServiceCmd objects and
 * passed to SendServiceCmd, which serializes each one and hands a single write request to the
 * modem device. Most display steps test GetConnected and fall back to a localized empty marker,
 * and each step catches its own exceptions so one bad field does not stop the rest. The About
 * grids can also be flattened to text and saved to a file.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.Text;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using System.IO;
using Microsoft.Win32;
using CommonNamespace;
using BelmeRex.Modem;
using Communications;
using Flowmeter;
using BelmeRex.Source;

using System.Windows.Controls.Primitives;
using BelmeRex.Controls;

namespace BelmeRex
{
    /// <summary>
    /// Interaction logic for WindowCategoriesCommon2.xaml
    /// </summary>
    public partial class WindowCategoriesCommon2 : Window
    {
        /// <summary>
        /// Exposes the shared InterParameters object that every handler reads through the
        /// _interParameters field. The setter only stores the reference and redraws nothing; the
        /// display changes on the next handler call. While the field is null, each display path
        /// either falls back to the disconnected state or stops early.
        /// </summary>
        internal BelmeRex.Source.InterParameters InterParameters { 
            get { return _interParameters; }
            set { _interParameters = value; }
        }
        #region Definitions
        /// <summary>
        /// One write-request container, reused by every service command. SendServiceCmd clears it,
        /// stamps this window as Sender, adds one parameter/data pair and then assigns it to the
        /// modem device's Params4Write.
        /// </summary>
        BelmeRex.Modem.ModemDevice.ModemDevice_WriteDataParams _writeDataParams = new BelmeRex.Modem.ModemDevice.ModemDevice_WriteDataParams();
        /// <summary>
        /// Tracks whether the grid that raised GridContent_IsVisibleChanged is currently visible;
        /// that handler is the only place this field is written.
        /// </summary>
        bool _mainCtrlIsVisible;
        /// <summary>
        /// Main window passed to the constructor. OnReadFlowmeter takes the logger for its
        /// memory-map reads from this window's Main.MainManager, not from _interParameters.
        /// </summary>
        private MainWindow _mainWnd;

        /// <summary>
        /// Whether the GSM, BLE and Extra tabs are shown. It starts true, and the first Loaded
        /// event of GridContent flips it to false, so those tabs start collapsed until the Extra
        /// button is pressed.
        /// </summary>
        private bool mAboutTabsVisible = true;

        #region Images
        /// <summary>
        /// The status icons are static because the static SetSignalStrengthIcon reads them. The
        /// constructor assigns them, so until one window has been constructed they are null, and
        /// that method would set null image sources. Every construction reloads all of them.
        /// </summary>
        private static BitmapImage _pngGsmSignalStrengthOff;
        private static BitmapImage _pngGsmSignalStrength0;
        private static BitmapImage _pngGsmSignalStrength1;
        private static BitmapImage _pngGsmSignalStrength2;
        private static BitmapImage _pngGsmSignalStrength3;
        private static BitmapImage _pngGsmSignalStrength4;
        private static BitmapImage _pngGsmSignalStrength5;
        private static BitmapImage _pngBattery0;
        private static BitmapImage _pngBattery100;
        private static BitmapImage _pngBattery80;
        private static BitmapImage _pngBattery60;
        private static BitmapImage _pngBattery40;
        private static BitmapImage _pngBattery20;
        private static BitmapImage _pngNoSim;
        private static BitmapImage _pngSim1_Only;
        private static BitmapImage _pngSim2_Only;
        private static BitmapImage _pngSim1_Active;
        private static BitmapImage _pngSim2_Active;
        #endregion

        #endregion
        /// <summary>
        /// Makes GridContent_Loaded toggle the tabs on the first Loaded event only. WPF can raise
        /// Loaded again when an element is re-attached to a tree, and a second toggle would show
        /// the hidden tabs again.
        /// </summary>
        private bool mFirstLoad = true;
        /// <summary>
        /// Cached row heights that UpdateUIControls swaps between diTblRow and psensTblRow. The row
        /// that should fill the remaining space gets the star value, and the other row shrinks to
        /// its content.
        /// </summary>
        private GridLength valueAuto = GridLength.Auto;
        private GridLength valueStar = new GridLength(1, GridUnitType.Star);
        
        /// <summary>
        /// Backing field of InterParameters. The constructor does not assign it, so it is still
        /// null during the constructor's own UpdateUIControls call.
        /// </summary>
        private BelmeRex.Source.InterParameters _interParameters;
        /// <summary>
        /// Builds the window for the given main window, and the order of steps matters.
        /// InitializeComponent must run before any named control is touched. The images must be
        /// loaded before anything calls SetSignalStrengthIcon. The first UpdateUIControls call runs
        /// with _interParameters still null, which disables both update buttons and collapses the
        /// pressure sensor panel.
        /// </summary>
        public WindowCategoriesCommon2(MainWindow mainWnd)
        {
            this._mainWnd = mainWnd;
            InitializeComponent();
            // Removes the window's Content from the window's logical tree. A WPF element can have
            // only one logical parent, so this leaves that content free to be given another
            // parent.
            this.RemoveLogicalChild(this.Content);
            #region Set some language flags
            // Subscribes to the application-wide language event so that OnLanguageChanged can
            // re-render the connection-status text in Label_MainInfo in the new language.
            App.LanguageChanged += OnLanguageChanged;
            #endregion

            #region Initial update of UI
            // Each icon is loaded from a relative resource URI into a BitmapImage that all
            // instances share through the static fields.
            _pngGsmSignalStrengthOff = new BitmapImage(new Uri("Resources/Pics/SignalStrength/signal_strength_off.png", UriKind.Relative));
            _pngGsmSignalStrength0 = new BitmapImage(new Uri("Resources/Pics/SignalStrength/signal_strength0.png", UriKind.Relative));
            _pngGsmSignalStrength1 = new BitmapImage(new Uri("Resources/Pics/SignalStrength/signal_strength1.png", UriKind.Relative));
            _pngGsmSignalStrength2 = new BitmapImage(new Uri("Resources/Pics/SignalStrength/signal_strength2.png", UriKind.Relative));
            _pngGsmSignalStrength3 = new BitmapImage(new Uri("Resources/Pics/SignalStrength/signal_strength3.png", UriKind.Relative));
            _pngGsmSignalStrength4 = new BitmapImage(new Uri("Resources/Pics/SignalStrength/signal_strength4.png", UriKind.Relative));
            _pngGsmSignalStrength5 = new BitmapImage(new Uri("Resources/Pics/SignalStrength/signal_strength5.png", UriKind.Relative));
            _pngBattery0 = new BitmapImage(new Uri("Resources/Pics/Battery/battery_zero.png", UriKind.Relative));
            _pngBattery100 = new BitmapImage(new Uri("Resources/Pics/Battery/battery_100.png", UriKind.Relative));
            _pngBattery80 = new BitmapImage(new Uri("Resources/Pics/Battery/battery_80.png", UriKind.Relative));
            _pngBattery60 = new BitmapImage(new Uri("Resources/Pics/Battery/battery_60.png", UriKind.Relative));
            _pngBattery40 = new BitmapImage(new Uri("Resources/Pics/Battery/battery_40.png", UriKind.Relative));
            _pngBattery20 = new BitmapImage(new Uri("Resources/Pics/Battery/battery_20.png", UriKind.Relative));
            _pngNoSim = new BitmapImage(new Uri("Resources/Pics/Sims/no_sim.png", UriKind.Relative));
            _pngSim1_Only = new BitmapImage(new Uri("Resources/Pics/Sims/sim1_only.png", UriKind.Relative));
            _pngSim2_Only = new BitmapImage(new Uri("Resources/Pics/Sims/sim2_only.png", UriKind.Relative));
            _pngSim1_Active = new BitmapImage(new Uri("Resources/Pics/Sims/sim1_active.png", UriKind.Relative));
            _pngSim2_Active = new BitmapImage(new Uri("Resources/Pics/Sims/sim2_active.png", UriKind.Relative));
            
            UpdateUIControls(this._interParameters);
            #endregion            
            // BLE panel is always hidden
            bleContainer.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Returns the GridContent element itself.
        /// </summary>
        public Grid CategoriesContent
        {
            get { return GridContent; }
        }
        #region Event handlers
        /// <summary>
        /// Handles connection-status changes. It first re-evaluates the buttons and the pressure
        /// panel through UpdateUIControls, then writes the status text. Any exception from either
        /// step is swallowed, so a failed refresh leaves the previous display in place.
        /// </summary>
        public void OnConnectionsStatusChangedHandler(object sender, EventArgs e)
        {
            try
            {
                #region Update information in Source
                if (_interParameters != null)
                {
                    ILoggerDescription.ConnectionStatus status = _interParameters.ConnectionStatus;
                }
                #endregion
                #region Update UI
                UpdateUIControls(this._interParameters);
                // Without InterParameters, the status text is rendered for the disconnected state.
                UpdateConnectionsStatus(_interParameters != null ? _interParameters.ConnectionStatus : ILoggerDescription.ConnectionStatus.disconnected);
                #endregion
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Connected means exactly the paired status; any other status, or a null InterParameters,
        /// counts as not connected. Most label code uses this result to choose between showing a
        /// value and showing the empty marker.
        /// </summary>
        private bool GetConnected()
        {
            bool connected = false;
            if (_interParameters != null)
            {
                if (_interParameters.ConnectionStatus == ILoggerDescription.ConnectionStatus.paired)
                {
                    connected = true;
                }
            }
            return connected;
        }
        /// <summary>
        /// Re-evaluates the buttons when the writing state changes, because UpdateUIControls
        /// disables both update buttons while WritingActive is true. Exceptions are swallowed.
        /// </summary>
        public void OnWritingChangedHandler(object sender, EventArgs e)
        {
            try
            {
                #region Update UI
                UpdateUIControls(this._interParameters);
                #endregion
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Receives write-completion notifications. Only notifications whose argument is an
        /// InterParameters object and whose Params4WriteCaller is this window are passed to
        /// OnWriteCompleted.
        /// </summary>
        public void OnWritingCompletedNotifier(object sender, EventArgs e)
        {
            try
            {
                #region Update information in Source
                // This is an exact type comparison, so an argument whose type derives from
                // InterParameters does not match and is ignored.
                if (e.GetType() == typeof(BelmeRex.Source.InterParameters))
                {
                    InterParameters ip = (e as BelmeRex.Source.InterParameters);
                    if (ip.Params4WriteCaller == this)
                    {
                        OnWriteCompleted(ip);
                    }
                }
                #endregion
            }
            catch (Exception)
            {
            }
        }
        private void OnWriteCompleted(BelmeRex.Source.InterParameters interParameters)
        {
        }
        public void OnAppSettingsChangedHandler(object sender, EventArgs e)
        {
            try
            {
                if (_interParameters != null)
                {
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// Delegates to the static MainWindow.UpdateConnectionsStatus, passing this window's
        /// InterParameters and its own Label_MainInfo as the target label.
        /// </summary>
        private void UpdateConnectionsStatus(ILoggerDescription.ConnectionStatus status)
        {
            MainWindow.UpdateConnectionsStatus(status, this._interParameters, Label_MainInfo);
        }
        #region Language
        /// <summary>
        /// Only the connection-status text is refreshed here. The other labels keep their old
        /// language until the next OnUpdateASTParametersHandler call looks up the localized strings
        /// again.
        /// </summary>
        private void OnLanguageChanged(object sender, EventArgs e)
        {
            UpdateConnectionsStatus(_interParameters != null ? _interParameters.ConnectionStatus : ILoggerDescription.ConnectionStatus.disconnected);
        }
        #endregion
        private void listViewParams_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Records the visibility of the element that raised the event. The cast requires the
        /// sender to be a UIElement; any failure is shown in a message box.
        /// </summary>
        private void GridContent_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                _mainCtrlIsVisible = ((UIElement)sender).IsVisible;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        /// <summary>
        /// Requests a new user password through the Main object of InterParameters; nothing happens
        /// when no InterParameters is attached.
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
        #region Main timer
        public void OnMainTimer(object sender, EventArgs e)
        {
            try
            {
                if (_interParameters != null)
                {
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Clear
        public void OnClearDataNotifier(object sender, EventArgs e)
        {
            try
            {
                if (_interParameters != null)
                {
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
        /// <summary>
        /// Opens the "listContextMenu" resource only when exactly one list item is selected, so the
        /// menu is offered for a single selection only. FindResource throws if the resource is
        /// missing; that exception, like any other here, is shown in a message box.
        /// </summary>
        private void listViewParams_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (sender is ListView)
                {
                    ListView lv = (sender as ListView);
                    if (lv.SelectedItems.Count == 1 && lv.SelectedItem != null)
                    {
                        ContextMenu cm = this.FindResource("listContextMenu") as ContextMenu;
                        cm.PlacementTarget = (sender as Button);
                        cm.IsOpen = true;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        /// <summary>
        /// Recomputes the enabled state of the flowmeter and pressure buttons and the layout of the
        /// pressure sensor panel from the _interParameters field. It runs from the constructor, the
        /// status and writing handlers and the flowmeter path. With a null field, both buttons end
        /// up disabled and the panel collapsed.
        /// </summary>
        private void UpdateUIControls(BelmeRex.Source.InterParameters interParameters)
        {
            bool allIsActive = false;
            bool btnUpdateFlowmeterIsAllowedConnection = false;

            bool connected = GetConnected();
            ILoggerDescription.ConnectionStatus status = (_interParameters != null) ? _interParameters.ConnectionStatus : ILoggerDescription.ConnectionStatus.disconnected;

            #region Set flags
            if (_interParameters != null)
            {
                // The device counts as free only when all three conditions hold: it is paired, no
                // write is in progress, and the modem device is not flagged as Assigned4Task.
                // Either update button can be enabled only while the device is free.
                if (_interParameters.ConnectionStatus == ILoggerDescription.ConnectionStatus.paired
                    && !_interParameters.WritingActive
                    && !_interParameters.MainManager.ModemDevice.Assigned4Task)
                {
                    allIsActive = true;
                }
                // The flowmeter button also requires the configured communication type to be BLE.
                // Over any other channel it stays disabled, even when the device is free.
                if (_interParameters.MainManager != null)
                {
                    if (_interParameters.MainManager.ProvideCommunicationSettings().CommunicationType == CommunicationParams.tType.ble)
                    {
                        btnUpdateFlowmeterIsAllowedConnection = true;
                    }
                }
            }

            if (connected)
            {
                byte p1Setting = _interParameters.MainManager.ModemDevice.Data.Settings.Inputs.Dp1Conf;
            }
            #endregion
            this.buttonUpdateFlowmeter.IsEnabled = allIsActive && btnUpdateFlowmeterIsAllowedConnection;
            // This pressure-button state is provisional. OnUpdateASTParametersHandler_Common sets
            // the same button again with the extra condition that bit 0 of Dp1Conf is set, and
            // whichever method runs last decides.
            this.buttonUpdatePressure.IsEnabled = allIsActive && (connected == true);
            #region Set pressure sensor panel if neccessary
            if (_interParameters != null)
            {
                // The pressure sensor panel is shown only when MainWindow.IsEnabled_PSensor
                // accepts the device's manufacturing data. When it is shown, the discrete-input
                // row shrinks to its content and the sensor row takes the remaining height. When
                // it is hidden, the two heights are swapped back.
                if (MainWindow.IsEnabled_PSensor(_interParameters.MainManager.ModemDevice.Data.ManufData.Manuf))
                {
                    this.psensorContainer.Visibility = Visibility.Visible;
                    this.diTblRow.Height = valueAuto;
                    this.psensTblRow.Height = valueStar;
                }
                else
                {
                    this.psensorContainer.Visibility = Visibility.Collapsed;
                    this.psensTblRow.Height = valueAuto;
                    this.diTblRow.Height = valueStar;
                }
            }
            else
            {
                this.psensorContainer.Visibility = Visibility.Collapsed;
                this.psensTblRow.Height = valueAuto;
                this.diTblRow.Height = valueStar;
            }
            #endregion
        }

        #region Service Command
        /// <summary>
        /// Serializes a prepared service command and submits it as one write to the ServiceCmd
        /// parameter of the modem device. Callers must check _interParameters first; a null field
        /// makes the first dereference throw, and that exception is shown in the message box.
        /// </summary>
        private void SendServiceCmd(BelmeRex.Modem.ModemDevice_ServiceCmd cmd)
        {
            try
            {
                byte[] data;
                // The buffer length comes from ModemDevice_ServiceCmd.Size, and ToBuffer writes
                // the command into the buffer starting at offset 0.
                if ((data = new byte[BelmeRex.Modem.ModemDevice_ServiceCmd.Size]) != null)
                {
                    BelmeRex.Modem.ModemDevice_ParamsDescr.Param pCmd = null;
                    // Looks up the parameter descriptor whose public type is ServiceCmd. The write
                    // entry added below pairs this descriptor with the serialized bytes.
                    pCmd = _interParameters.MainManager.ModemDevice.Data.GetParam(BelmeRex.Modem.ModemDevice_ParamsDescr.Param.tPublicType.ServiceCmd);
                    cmd.ToBuffer(data, 0, _interParameters.MainManager);
                    // Clearing first removes any previous command's entries, so the request
                    // carries exactly one parameter/data pair. Sender marks this window as the
                    // origin of the write, and no context object is attached.
                    _writeDataParams.Clear();
                    _writeDataParams.Sender = this;
                    _writeDataParams.Context = null;
                    _writeDataParams.Params4Write.Add(new BelmeRex.Modem.ModemDevice.ModemDevice_WriteData(pCmd, data));
                    // Assigning the request to Params4Write is the hand-off to the modem device;
                    // this method does not wait for the write to finish.
                    _interParameters.MainManager.ModemDevice.Params4Write = _writeDataParams;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        /// <summary>
        /// Sends a service command that is identified only by its code. UShort is set to zero only
        /// for the BLE/RS485 transit enable command, while ULong is set to zero for every command.
        /// Nothing happens when no InterParameters is attached.
        /// </summary>
        private void SendServiceCommand(Modem.ModemDevice_ServiceCmd.tServiceCmdCode command)
        {
            try
            {
                if (_interParameters != null)
                {
                    BelmeRex.Modem.ModemDevice_ServiceCmd cmd = new Modem.ModemDevice_ServiceCmd();
                    // Clear runs before the code and arguments are set, so any field not written
                    // below keeps whatever Clear left in it.
                    cmd.Clear();
                    cmd.Cmd = (ushort)command;
                    if (command == Modem.ModemDevice_ServiceCmd.tServiceCmdCode.ble_rs485_transit_enable_service_cmd)
                    {
                        cmd.UShort = 0;
                    }
                    // The ULong assignment has its own try. A failure there shows the error and
                    // returns before SendServiceCmd, so no partial command is sent.
                    try { cmd.ULong = 0; }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                    SendServiceCmd(cmd);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        #endregion

        /// <summary>
        /// Shows the date/time input dialog prefilled with value and returns what the user entered.
        /// DateTime.MinValue is returned when the dialog is cancelled and also when creating or
        /// showing it fails, so callers must treat MinValue as "no input".
        /// </summary>
        internal DateTime RequestUserDate(string strTitle, string strParameter, DateTime value)
        {
            try
            {
                WindowUserInputDateTime winInput = new WindowUserInputDateTime(strTitle, strParameter, value);
                if (winInput != null)
                {
                    try
                    {
                        // The dialog is owned by the window that contains this control. If that
                        // lookup throws, the main window from InterParameters is tried; if that
                        // also fails, the dialog is shown without an owner.
                        winInput.Owner = Window.GetWindow(this);
                    }
                    catch (Exception)
                    {
                        try
                        {
                            winInput.Owner = this._interParameters.MainWnd;
                        }
                        catch (Exception) { }
                    }
                    // ShowDialog returns a nullable bool, and Value is true only when the dialog
                    // closed with a positive result.
                    if (winInput.ShowDialog().Value)
                    {
                        return winInput.Value;
                    }
                    else
                    {
                        return DateTime.MinValue;
                    }
                }
                else
                {
                    return DateTime.MinValue;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            return DateTime.MinValue;
        }
        /// <summary>
        /// Builds the set-date-time service command from the given time, one byte per component,
        /// and sends it through SendServiceCmd. Nothing is sent when no InterParameters is
        /// attached, and any failure while filling or sending is shown in a message box.
        /// </summary>
        private void SendDateTime(DateTime tm)
        {
            try
            {
                if (_interParameters != null)
                {
                    BelmeRex.Modem.ModemDevice_ServiceCmd cmd = new BelmeRex.Modem.ModemDevice_ServiceCmd();
                    cmd.Clear();
                    cmd.Cmd = (ushort)BelmeRex.Modem.ModemDevice_ServiceCmd.tServiceCmdCode.set_date_time_service_cmd;
                    try
                    {
                        cmd.Chrono.Day = (byte)tm.Day;
                        cmd.Chrono.Mon = (byte)tm.Month;
                        // The year is stored in one byte as an offset from 2000, so only years
                        // 2000 through 2255 fit without wrapping. The display code adds 2000 back
                        // when it reads the value.
                        cmd.Chrono.Year = (byte)(tm.Year - 2000);
                        cmd.Chrono.Hour = (byte)tm.Hour;
                        cmd.Chrono.Min = (byte)tm.Minute;
                        cmd.Chrono.Sec = (byte)tm.Second;
                        SendServiceCmd(cmd);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        /// <summary>
        /// Shows the battery input dialog prefilled with the current count and capacity. Only when
        /// the user confirms are both ref arguments overwritten and true returned. On cancel or on
        /// any failure, the arguments keep their incoming values and the result is false.
        /// </summary>
        internal bool RequestUserBattery(ref int batCnt, ref float batCapacity)
        {
            try
            {
                WindowUserInputBattery winInput = new WindowUserInputBattery(batCapacity, batCnt);
                if (winInput != null)
                {
                    try
                    {
                        winInput.Owner = Window.GetWindow(this);
                    }
                    catch (Exception)
                    {
                        try
                        {
                            winInput.Owner = this._interParameters.MainWnd;
                        }
                        catch (Exception) { }
                    }
                    if (winInput.ShowDialog().Value)
                    {
                        batCnt = winInput.BatCnt;
                        batCapacity = winInput.BatCapacity;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            return false;
        }
        /// <summary>
        /// Sends the set-battery command. UShort carries the battery count, ULong carries the
        /// capacity scaled by 1,000,000, and the Chrono fields carry the local time of the setup.
        /// The time is read once at the start, so all six parts come from the same instant.
        /// </summary>
        private void SendBatterySetup(int batCnt, float batCapacity)
        {
            try
            {
                DateTime tn = DateTime.Now;
                if (_interParameters != null)
                {
                    BelmeRex.Modem.ModemDevice_ServiceCmd cmd = new BelmeRex.Modem.ModemDevice_ServiceCmd();
                    cmd.Clear();
                    cmd.Cmd = (ushort)ModemDevice_ServiceCmd.tServiceCmdCode.set_battery_service_cmd;
                    cmd.UShort = (ushort)batCnt;
                    // For example, a capacity of 19.5 becomes 19,500,000. The About panel divides
                    // BatteryCapacityInitial by 1,000,000 to show it again, and the cast drops any
                    // fraction left after scaling.
                    cmd.ULong = (uint)(batCapacity * 1000000);
                    cmd.Chrono.Day = (byte)tn.Day;
                    cmd.Chrono.Mon = (byte)tn.Month;
                    cmd.Chrono.Year = (byte)(tn.Year - 2000);
                    cmd.Chrono.Hour = (byte)tn.Hour;
                    cmd.Chrono.Min = (byte)tn.Minute;
                    cmd.Chrono.Sec = (byte)tn.Second;
                    SendServiceCmd(cmd);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        
        /// <summary>
        /// Starts a flowmeter read from a paired device; nothing happens when the device is not
        /// paired or no InterParameters is attached.
        /// </summary>
        private void buttonUpdateFlowmeter_Click(object sender, RoutedEventArgs e)
        {
            string no_data = StringProvider.GetString("WindowCategoriesCommon2_EmptyValue");
            if (_interParameters != null)
            {
                if (_interParameters.ConnectionStatus == ILoggerDescription.ConnectionStatus.paired)
                {
                    // The read is refused while GsmOn is above zero. The user gets an information
                    // message, and the labels and buttons stay unchanged.
                    if (_interParameters.MainManager.ModemDevice.Data.Status.GsmOn > 0)
                    {
                        MessageBox.Show(StringProvider.GetString("ModbusASTException_gsm_task_active_error_modbus"), StringProvider.GetString("MessageBoxes_Information"), MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }
                    // All five flowmeter labels are reset to the empty marker in black, so no
                    // value from an earlier read remains while the new read is pending.
                    label_Flowmeter_TypeValue.Content = no_data;
                    label_Flowmeter_TypeValue.Foreground = Brushes.Black;
                    label_Flowmeter_DischargeValue.Content = no_data;
                    label_Flowmeter_DischargeValue.Foreground = Brushes.Black;
                    label_Flowmeter_VPlusValue.Content = no_data;
                    label_Flowmeter_VPlusValue.Foreground = Brushes.Black;
                    label_Flowmeter_VMinusValue.Content = no_data;
                    label_Flowmeter_VMinusValue.Foreground = Brushes.Black;
                    label_Flowmeter_StatusValue.Content = no_data;
                    label_Flowmeter_StatusValue.Foreground = Brushes.Black;
                    // Setting the ReadFlowmeter flag is the only request made here. The labels
                    // stay at the empty marker until OnReadFlowmeter fills them, and
                    // UpdateUIControls then re-evaluates the buttons.
                    _interParameters.MainManager.ModemDevice.ReadFlowmeter = true;
                    UpdateUIControls(this._interParameters);
                }
            }
        }
        /// <summary>
        /// Receives flowmeter-read notifications. The event argument must be exactly an
        /// InterParameters object, and its SlaveMeoryMap must be present before any result is
        /// shown. Exceptions are shown in a message box.
        /// </summary>
        public void OnReadFlowmeterNotifier(object sender, EventArgs e)
        {
            try
            {
                InterParameters mainManager;
                if (e.GetType() == typeof(BelmeRex.Source.InterParameters))
                {
                    if ((mainManager = (e as BelmeRex.Source.InterParameters)) != null)
                    {
                        if (mainManager.SlaveMeoryMap != null)
                        {
                            // A result is shown only once OperationState is stop_state.
                            // Notifications in other states skip OnReadFlowmeter but still refresh
                            // the buttons below.
                            if (mainManager.OperationState == MainWindow.tState.stop_state)
                            {
                                OnReadFlowmeter(mainManager.OperationResult, mainManager.SlaveMeoryMap);
                            }
                        }
                        UpdateUIControls(mainManager);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        /// <summary>
        /// Fills the five flowmeter labels. On success, each value is read from a fixed position in
        /// the slave memory map with the reader that matches its type, then formatted with its
        /// unit. On failure, every label shows the localized failure text in red.
        /// </summary>
        private void OnReadFlowmeter(bool result, ModemDevice_MemoryMap slaveMemoryMap)
        {
            try
            {
                string failure = StringProvider.GetString("WindowCategoriesCommon2_Failure");
                string info = "";
                if (result)
                {
                    #region Get values and write into UI
                    // The logger passed to each memory-map read comes from the main window's
                    // manager, not from _interParameters.
                    CommonNamespace.ILogger logger = _mainWnd.Main.MainManager;
                    ushort devtype = slaveMemoryMap.GetUInt16(0, logger);
                    uint fmid = slaveMemoryMap.GetUInt32(570, logger);
                    float flow = slaveMemoryMap.GetFloat(100, logger);
                    double vp = slaveMemoryMap.GetDouble(104, logger);
                    double vm = slaveMemoryMap.GetDouble(108, logger);
                    uint errors = slaveMemoryMap.GetUInt32(98, logger);
                    // The family and device names are both looked up from the device-type word,
                    // and the flowmeter number is padded to six digits, so 42 is shown as №000042.
                    info = string.Format("{0} {1} №{2}", UniversalFlowmeter.GetStrFamilyType(devtype), UniversalFlowmeter.GetStrFlowmeterDeviceType(devtype), fmid.ToString("D6"));
                    label_Flowmeter_TypeValue.Content = info;
                    label_Flowmeter_TypeValue.Foreground = Brushes.Black;
                    // Discharge is shown with three decimals and the two volumes with five, each
                    // followed by its localized unit in parentheses.
                    info = string.Format("{0} ({1})", FloatFormatter.Set(flow, "F3"), StringProvider.GetString("WindowCategoriesCommon2_cubicMetersPerHour")); ;
                    label_Flowmeter_DischargeValue.Content = info;
                    label_Flowmeter_DischargeValue.Foreground = Brushes.Black;
                    info = string.Format("{0} ({1})", FloatFormatter.SetD(vp, "F5"), StringProvider.GetString("WindowCategoriesCommon2_cubicMeters"));
                    label_Flowmeter_VPlusValue.Content = info;
                    label_Flowmeter_VPlusValue.Foreground = Brushes.Black;
                    info = string.Format("{0} ({1})", FloatFormatter.SetD(vm, "F5"), StringProvider.GetString("WindowCategoriesCommon2_cubicMeters"));
                    label_Flowmeter_VMinusValue.Content = info;
                    label_Flowmeter_VMinusValue.Foreground = Brushes.Black;
                    // GetStrErrors receives both the device type and the error word when it builds
                    // the status text.
                    info = UniversalFlowmeter.GetStrErrors(devtype, errors);
                    label_Flowmeter_StatusValue.Content = info;
                    label_Flowmeter_StatusValue.Foreground = Brushes.Black;
                    #endregion
                }
                else
                {
                    #region Clear values into UI
                    // On failure, every flowmeter label gets the same red text, so no stale value
                    // from an earlier read stays on screen.
                    label_Flowmeter_TypeValue.Content = failure;
                    label_Flowmeter_TypeValue.Foreground = Brushes.Red;
                    label_Flowmeter_DischargeValue.Content = failure;
                    label_Flowmeter_DischargeValue.Foreground = Brushes.Red;
                    label_Flowmeter_VPlusValue.Content = failure;
                    label_Flowmeter_VPlusValue.Foreground = Brushes.Red;
                    label_Flowmeter_VMinusValue.Content = failure;
                    label_Flowmeter_VMinusValue.Foreground = Brushes.Red;
                    label_Flowmeter_StatusValue.Content = failure;
                    label_Flowmeter_StatusValue.Foreground = Brushes.Red;
                    #endregion
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        #region Update
        /// <summary>
        /// Entry point for a parameter refresh: the main status grid is updated first, then the
        /// About panel. Each of the two methods reads ModemDevice.Data and GetConnected on its own.
        /// </summary>
        public void OnUpdateASTParametersHandler(object sender, EventArgs e)
        {
            OnUpdateASTParametersHandler_Common();
            OnUpdateASTParametersHandler_About_Common();
        }
        /// <summary>
        /// Refreshes every status label from ModemDevice.Data. Each field sits in its own try, so a
        /// failing value only replaces that field with the empty marker, often in red, and the rest
        /// still update. Fields of a disconnected device show the empty marker in black. If
        /// _interParameters or its manager is null, reading data throws before any label changes,
        /// and the outer catch ends the method silently.
        /// </summary>
        public void OnUpdateASTParametersHandler_Common()
        {
            try
            {
                int i;
                double percents;
                string str = "";
                string no_data = null;
                string strInfo = "";
                BelmeRex.Modem.ModemDevice_Data data = _interParameters.MainManager.ModemDevice.Data;
                bool connected = GetConnected();
                bool connectedAndNoMonAndAssigned = false;

                #region Set some flags
                no_data = StringProvider.GetString("WindowCategoriesCommon2_EmptyValue");
                if (_interParameters != null)
                {
                    // This is the same free-device test as in UpdateUIControls. Here it gates the
                    // pressure button together with bit 0 of Dp1Conf.
                    if (_interParameters.ConnectionStatus == ILoggerDescription.ConnectionStatus.paired && !_interParameters.WritingActive && !_interParameters.MainManager.ModemDevice.Assigned4Task)
                    {
                        connectedAndNoMonAndAssigned = true;
                    }
                }
                #endregion
                #region Update header
                // RtcArray holds day, month, year offset, hour, minute and second, in that order,
                // and 2000 is added to the year offset. Any failure, such as a short array, shows
                // the empty marker.
                try { str = connected ? string.Format("{0}.{1}.{2}", data.Status.RtcArray[0].ToString("D2"), data.Status.RtcArray[1].ToString("D2"), (data.Status.RtcArray[2] + 2000).ToString("D2")) : no_data; }
                catch (Exception) { str = no_data; }
                labelHeaderDate.Content = str;
                // For example, elements 3 to 5 holding 9, 7 and 3 give 09:07:03.
                try { str = connected ? string.Format("{0}:{1}:{2}", data.Status.RtcArray[3].ToString("D2"), data.Status.RtcArray[4].ToString("D2"), data.Status.RtcArray[5].ToString("D2")) : no_data; }
                catch (Exception) { str = no_data; }
                labelHeaderTime.Content = str;
                try
                {
                    // Builds a comma-separated list of hardware error names. Each of the 32 bit
                    // positions of the uint that Bits.GET_BIT reports as set adds its name from
                    // StrHardwareErrors. Positions past the end of that table are shown as "#"
                    // plus the one-based position, so with a 10-entry table bit 31 gives #32. When
                    // there are no errors, the list is empty.
                    if (data.Status.HardwareErrors != 0)
                    {
                        strInfo = "";
                        for (i = 0; i < sizeof(uint) * 8; i++)
                        {
                            if (Bits.GET_BIT(data.Status.HardwareErrors, i))
                            {
                                if (!strInfo.Equals(""))
                                {
                                    strInfo += ", ";
                                }
                                if (i < BelmeRex.Modem.ModemDevice_Status.StrHardwareErrors.Length)
                                {
                                    strInfo += BelmeRex.Modem.ModemDevice_Status.StrHardwareErrors[i];
                                }
                                else
                                {
                                    strInfo += string.Format("#{0}", i + 1);
                                }
                            }
                        }
                    }
                    else
                    {
                        strInfo = "";
                    }
                    str = strInfo;
                }
                catch (Exception) { str = no_data; }
                // When disconnected, the error list is blank rather than showing the empty marker,
                // and it is always drawn in red.
                labelHeaderHardwareErrors.Content = (connected) ? str : "";
                labelHeaderHardwareErrors.Foreground = Brushes.Red;
                try { str = connected ? BelmeRex.Modem.ModemDevice.GetStrAccessLevel(data.Status.AccessLevel) : no_data; }
                catch (Exception) { str = no_data; }
                labelHeaderAccessLevel.Content = str;
                // The temperature is shown with one decimal, followed by a degree-Celsius suffix.
                try { str = connected ? string.Format("{0}{1}", FloatFormatter.Set(data.Status.Temperature, "F1"), " ⁰C") : no_data; }
                catch (Exception) { str = no_data; }
                labelHeaderTemperature.Content = str;
                // The header's signal icon and label are set by the shared static helper, which
                // also handles the GSM-off case.
                SetSignalStrengthIcon(imageHeaderSignalStrength, labelHeaderSignalStrengthValue, data, connected);
                try
                {
                    // ResourceLeft is scaled by 1,000,000, so 85,500,000 becomes 85.5 and is shown
                    // as 85.5%.
                    percents = data.Status.ResourceLeft / 1000000.0;
                    str = connected ? string.Format("{0}%", FloatFormatter.SetD(percents, "F1")) : no_data;
                    if (connected)
                    {
                        // The thresholds are strict. Above 80 shows the full icon, above 60 the 80
                        // icon, above 40 the 60 icon, above 20 the 40 icon, above 5 the 20 icon in
                        // goldenrod, and 5 or less the empty icon in red. Exactly 80.0 therefore
                        // gets the 80 icon.
                        if (percents > 80/*80%*/)
                        {
                            imageHeaderBatteryLevel.Source = _pngBattery100;
                            labelHeaderBatteryResValue.Content = connected ? str : no_data;
                            labelHeaderBatteryResValue.Foreground = Brushes.DarkGreen;
                        }
                        else if (percents > 60/*60%*/)
                        {
                            imageHeaderBatteryLevel.Source = _pngBattery80;
                            labelHeaderBatteryResValue.Content = connected ? str : no_data;
                            labelHeaderBatteryResValue.Foreground = Brushes.DarkGreen;
                        }
                        else if (percents > 40/*40%*/)
                        {
                            imageHeaderBatteryLevel.Source = _pngBattery60;
                            labelHeaderBatteryResValue.Content = connected ? str : no_data;
                            labelHeaderBatteryResValue.Foreground = Brushes.DarkGreen;
                        }
                        else if (percents > 20/*20%*/)
                        {
                            imageHeaderBatteryLevel.Source = _pngBattery40;
                            labelHeaderBatteryResValue.Content = connected ? str : no_data;
                            labelHeaderBatteryResValue.Foreground = Brushes.DarkGreen;
                        }
                        else if (percents > 5/*5%*/)
                        {
                            imageHeaderBatteryLevel.Source = _pngBattery20;
                            labelHeaderBatteryResValue.Content = connected ? str : no_data;
                            labelHeaderBatteryResValue.Foreground = Brushes.Goldenrod;
                        }
                        else
                        {
                            imageHeaderBatteryLevel.Source = _pngBattery0;
                            labelHeaderBatteryResValue.Content = connected ? str : no_data;
                            labelHeaderBatteryResValue.Foreground = Brushes.Red;
                        }
                    }
                    else
                    {
                        // A disconnected device shows the empty icon and the empty marker in
                        // black. The catch below uses red instead, so a read failure looks
                        // different from a disconnected device.
                        imageHeaderBatteryLevel.Source = _pngBattery0;
                        labelHeaderBatteryResValue.Content = no_data;
                        labelHeaderBatteryResValue.Foreground = Brushes.Black;
                    }
                }
                catch (Exception)
                {
                    imageHeaderBatteryLevel.Source = _pngBattery0;
                    labelHeaderBatteryResValue.Content = no_data;
                    labelHeaderBatteryResValue.Foreground = Brushes.Red;
                }
                #endregion
                #region GSM
                try
                {
                    // The operator name and the signal strength both come from the SIM selected by
                    // ActiveSim: 0 selects SIM1, and every other value selects SIM2.
                    string OperatorName = (data.Status.ActiveSim == 0) ? data.Status.OperatorNameSIM1 : data.Status.OperatorNameSIM2;
                    // The operator is shown only when connected and GSM is on; a null name also
                    // shows the empty marker.
                    str = (connected && (data.Status.GsmOn > 0)) ? string.Format("{0}", ((OperatorName != null) ? OperatorName : no_data)) : no_data;
                }
                catch (Exception) { str = no_data; }
                label_GSM_OperatorValue.Content = str;
                try
                {
                    str = no_data;
                    // Builds the GSM tab's signal label with the same rules as
                    // SetSignalStrengthIcon. GSM off gives the localized off text, levels 1 to 5
                    // index StrGSMSignal with colours from pink to dark green, and anything else
                    // counts as level 0 in red. Disconnected values are drawn black here, where
                    // the helper uses dark blue.
                    if (data.Status.GsmOn == 0)
                    {
                        label_GSM_SignalLevelValue.Content = (connected) ? StringProvider.GetString("WindowCategoriesCommon2_SignalStrength_Off") : no_data;
                        label_GSM_SignalLevelValue.Foreground = Brushes.Black;
                    }
                    else
                    {
                        byte SignalStrengthSIM = (data.Status.ActiveSim == 0) ? data.Status.SignalStrengthSIM1 : data.Status.SignalStrengthSIM2;
                        switch (SignalStrengthSIM)
                        {
                            case 1:
                                label_GSM_SignalLevelValue.Content = (connected) ? BelmeRex.Modem.ModemDevice_Status.StrGSMSignal[SignalStrengthSIM] : no_data;
                                label_GSM_SignalLevelValue.Foreground = (connected) ? Brushes.Pink : Brushes.Black;
                                break;
                            case 2:
                                label_GSM_SignalLevelValue.Content = (connected) ? BelmeRex.Modem.ModemDevice_Status.StrGSMSignal[SignalStrengthSIM] : no_data;
                                label_GSM_SignalLevelValue.Foreground = (connected) ? Brushes.Goldenrod : Brushes.Black;
                                break;
                            case 3:
                                label_GSM_SignalLevelValue.Content = (connected) ? BelmeRex.Modem.ModemDevice_Status.StrGSMSignal[SignalStrengthSIM] : no_data;
                                label_GSM_SignalLevelValue.Foreground = (connected) ? Brushes.Goldenrod : Brushes.Black;
                                break;
                            case 4:
                                label_GSM_SignalLevelValue.Content = (connected) ? BelmeRex.Modem.ModemDevice_Status.StrGSMSignal[SignalStrengthSIM] : no_data;
                                label_GSM_SignalLevelValue.Foreground = (connected) ? Brushes.DarkGreen : Brushes.Black;
                                break;
                            case 5:
                                label_GSM_SignalLevelValue.Content = (connected) ? BelmeRex.Modem.ModemDevice_Status.StrGSMSignal[SignalStrengthSIM] : no_data;
                                label_GSM_SignalLevelValue.Foreground = (connected) ? Brushes.DarkGreen : Brushes.Black;
                                break;
                            case 0:
                            // Out-of-range levels are forced to 0 before the table lookup, so a
                            // reported 7 shows StrGSMSignal[0] in red.
                            default:
                                SignalStrengthSIM = 0;
                                label_GSM_SignalLevelValue.Content = (connected) ? BelmeRex.Modem.ModemDevice_Status.StrGSMSignal[SignalStrengthSIM] : no_data;
                                label_GSM_SignalLevelValue.Foreground = (connected) ? Brushes.Red : Brushes.Black;
                                break;
                        }
                    }
                }
                catch (Exception)
                {
                    label_GSM_SignalLevelValue.Content = no_data;
                    label_GSM_SignalLevelValue.Foreground = Brushes.Red;
                }
                // ActiveSim is zero-based, so 0 is shown as SIM1 and 1 as SIM2.
                try { str = (connected) ? string.Format("SIM{0}", data.Status.ActiveSim + 1) : no_data; }
                catch (Exception) { str = no_data; }
                label_GSM_ActiveSIMValue.Content = str;
                try
                {
                    if (connected == true)
                    {
                        // The raw GsmStatus value is cast to tCREGStatus. Home and roaming
                        // registrations are green, searching is goldenrod, SMS-only and CSFB-only
                        // registrations are fuchsia, denied, unknown and empty are red, and not
                        // searching is black. Values without a case fall to the default and show
                        // the empty marker.
                        switch ((BelmeRex.Modem.ModemDevice_Status.tCREGStatus)data.Status.GsmStatus)
                        {
                            case BelmeRex.Modem.ModemDevice_Status.tCREGStatus.not_registered_not_searching_creg:
                                {
                                    label_GSM_GSMStateValue.Content = (connected) ? StringProvider.GetString("gsm_reg_status_not_registered_not_searching_creg") : no_data;
                                    label_GSM_GSMStateValue.Foreground = (connected) ? Brushes.Black : Brushes.Black;
                                }
                                break;
                            case BelmeRex.Modem.ModemDevice_Status.tCREGStatus.registered_home_network_creg:
                                {
                                    label_GSM_GSMStateValue.Content = (connected) ? StringProvider.GetString("gsm_reg_status_registered_home_network_creg") : no_data;
                                    label_GSM_GSMStateValue.Foreground = (connected) ? Brushes.DarkGreen : Brushes.Black;
                                }
                                break;
                            case BelmeRex.Modem.ModemDevice_Status.tCREGStatus.not_registered_searching_creg:
                                {
                                    label_GSM_GSMStateValue.Content = (connected) ? StringProvider.GetString("gsm_reg_status_not_registered_searching_creg") : no_data;
                                    label_GSM_GSMStateValue.Foreground = (connected) ? Brushes.Goldenrod : Brushes.Black;
                                }
                                break;
                            case BelmeRex.Modem.ModemDevice_Status.tCREGStatus.registration_denied_creg:
                                {
                                    label_GSM_GSMStateValue.Content = (connected) ? StringProvider.GetString("gsm_reg_status_registration_denied_creg") : no_data;
                                    label_GSM_GSMStateValue.Foreground = (connected) ? Brushes.Red : Brushes.Black;
                                }
                                break;
                            case BelmeRex.Modem.ModemDevice_Status.tCREGStatus.unknown_creg:
                                {
                                    label_GSM_GSMStateValue.Content = (connected) ? StringProvider.GetString("gsm_reg_status_unknown_creg") : no_data;
                                    label_GSM_GSMStateValue.Foreground = (connected) ? Brushes.Red : Brushes.Black;
                                }
                                break;
                            case BelmeRex.Modem.ModemDevice_Status.tCREGStatus.registered_roaming_creg:
                                {
                                    label_GSM_GSMStateValue.Content = (connected) ? StringProvider.GetString("gsm_reg_status_registered_roaming_creg") : no_data;
                                    label_GSM_GSMStateValue.Foreground = (connected) ? Brushes.DarkGreen : Brushes.Black;
                                }
                                break;
                            case BelmeRex.Modem.ModemDevice_Status.tCREGStatus.registered_sms_only_home_network_creg:
                                {
                                    label_GSM_GSMStateValue.Content = (connected) ? StringProvider.GetString("gsm_reg_status_registered_sms_only_home_network_creg") : no_data;
                                    label_GSM_GSMStateValue.Foreground = (connected) ? Brushes.Fuchsia : Brushes.Black;
                                }
                                break;
                            case BelmeRex.Modem.ModemDevice_Status.tCREGStatus.registered_sms_only_roaming_creg:
                                {
                                    label_GSM_GSMStateValue.Content = (connected) ? StringProvider.GetString("gsm_reg_status_registered_sms_only_roaming_creg") : no_data;
                                    label_GSM_GSMStateValue.Foreground = (connected) ? Brushes.Fuchsia : Brushes.Black;
                                }
                                break;
                            case BelmeRex.Modem.ModemDevice_Status.tCREGStatus.empty_creg:
                                {
                                    label_GSM_GSMStateValue.Content = (connected) ? StringProvider.GetString("gsm_reg_status_empty_creg") : no_data;
                                    label_GSM_GSMStateValue.Foreground = (connected) ? Brushes.Red : Brushes.Black;
                                }
                                break;
                            case BelmeRex.Modem.ModemDevice_Status.tCREGStatus.registered_csfb_only_home_network_creg:
                                {
                                    label_GSM_GSMStateValue.Content = (connected) ? StringProvider.GetString("gsm_reg_status_registered_csfb_only_home_network_creg") : no_data;
                                    label_GSM_GSMStateValue.Foreground = (connected) ? Brushes.Fuchsia : Brushes.Black;
                                }
                                break;
                            case BelmeRex.Modem.ModemDevice_Status.tCREGStatus.registered_csfb_only_roaming_creg:
                                {
                                    label_GSM_GSMStateValue.Content = (connected) ? StringProvider.GetString("gsm_reg_status_registered_csfb_only_roaming_creg") : no_data;
                                    label_GSM_GSMStateValue.Foreground = (connected) ? Brushes.Fuchsia : Brushes.Black;
                                }
                                break;                            
                            default:
                                {
                                    label_GSM_GSMStateValue.Content = no_data;
                                    label_GSM_GSMStateValue.Foreground = Brushes.Black;
                                }
                                break;
                        }
                    }
                    else
                    {
                        label_GSM_GSMStateValue.Content = no_data;
                        label_GSM_GSMStateValue.Foreground = Brushes.Black;
                    }
                }
                catch (Exception)
                {
                    label_GSM_GSMStateValue.Content = no_data;
                    label_GSM_GSMStateValue.Foreground = Brushes.Red;
                }
                try
                {
                    if (connected == true)
                    {
                        // The GPRS status uses the same scheme with tCGREGStatus. Home and roaming
                        // registrations are green, searching is goldenrod, emergency attach is
                        // fuchsia, and denied, unknown and both empty codes are red.
                        switch ((BelmeRex.Modem.ModemDevice_Status.tCGREGStatus)data.Status.GprsStatus)
                        {
                            case BelmeRex.Modem.ModemDevice_Status.tCGREGStatus.not_registered_not_searching_cgreg:
                                {
                                    label_GSM_GPRSStateValue.Content = (connected) ? StringProvider.GetString("gprs_reg_status_not_registered_not_searching_cgreg") : no_data;
                                    label_GSM_GPRSStateValue.Foreground = (connected) ? Brushes.Black : Brushes.Black;
                                }
                                break;
                            case BelmeRex.Modem.ModemDevice_Status.tCGREGStatus.registered_home_network_cgreg:
                                {
                                    label_GSM_GPRSStateValue.Content = (connected) ? StringProvider.GetString("gprs_reg_status_registered_home_network_cgreg") : no_data;
                                    label_GSM_GPRSStateValue.Foreground = (connected) ? Brushes.DarkGreen : Brushes.Black;
                                }
                                break;
                            case BelmeRex.Modem.ModemDevice_Status.tCGREGStatus.not_registered_searching_cgreg:
                                {
                                    label_GSM_GPRSStateValue.Content = (connected) ? StringProvider.GetString("gprs_reg_status_not_registered_searching_cgreg") : no_data;
                                    label_GSM_GPRSStateValue.Foreground = (connected) ? Brushes.Goldenrod : Brushes.Black;
                                }
                                break;
                            case BelmeRex.Modem.ModemDevice_Status.tCGREGStatus.registration_denied_cgreg:
                                {
                                    label_GSM_GPRSStateValue.Content = (connected) ? StringProvider.GetString("gprs_reg_status_registration_denied_cgreg") : no_data;
                                    label_GSM_GPRSStateValue.Foreground = (connected) ? Brushes.Red : Brushes.Black;
                                }
                                break;
                            case BelmeRex.Modem.ModemDevice_Status.tCGREGStatus.unknown_cgreg:
                                {
                                    label_GSM_GPRSStateValue.Content = (connected) ? StringProvider.GetString("gprs_reg_status_unknown_cgreg") : no_data;
                                    label_GSM_GPRSStateValue.Foreground = (connected) ? Brushes.Red : Brushes.Black;
                                }
                                break;
                            case BelmeRex.Modem.ModemDevice_Status.tCGREGStatus.registered_roaming_cgreg:
                                {
                                    label_GSM_GPRSStateValue.Content = (connected) ? StringProvider.GetString("gprs_reg_status_registered_roaming_cgreg") : no_data;
                                    label_GSM_GPRSStateValue.Foreground = (connected) ? Brushes.DarkGreen : Brushes.Black;
                                }
                                break;
                            case BelmeRex.Modem.ModemDevice_Status.tCGREGStatus.empty1_cgreg:
                                {
                                    label_GSM_GPRSStateValue.Content = (connected) ? StringProvider.GetString("gprs_reg_status_empty1_cgreg") : no_data;
                                    label_GSM_GPRSStateValue.Foreground = (connected) ? Brushes.Red : Brushes.Black;
                                }
                                break;
                            case BelmeRex.Modem.ModemDevice_Status.tCGREGStatus.empty2_cgreg:
                                {
                                    label_GSM_GPRSStateValue.Content = (connected) ? StringProvider.GetString("gprs_reg_status_empty2_cgreg") : no_data;
                                    label_GSM_GPRSStateValue.Foreground = (connected) ? Brushes.Red : Brushes.Black;
                                }
                                break;
                            case BelmeRex.Modem.ModemDevice_Status.tCGREGStatus.attached_for_emergency_cgreg:
                                {
                                    label_GSM_GPRSStateValue.Content = (connected) ? StringProvider.GetString("gprs_reg_status_attached_for_emergency_cgreg") : no_data;
                                    label_GSM_GPRSStateValue.Foreground = (connected) ? Brushes.Fuchsia : Brushes.Black;
                                }
                                break;
                            default:
                                {
                                    label_GSM_GPRSStateValue.Content = no_data;
                                    label_GSM_GPRSStateValue.Foreground = Brushes.Black;
                                }
                                break;
                        }
                    }
                    else
                    {
                        label_GSM_GPRSStateValue.Content = no_data;
                        label_GSM_GPRSStateValue.Foreground = Brushes.Black;
                    }
                }
                catch (Exception)
                {
                    label_GSM_GPRSStateValue.Content = no_data;
                    label_GSM_GPRSStateValue.Foreground = Brushes.Red;
                }
                try
                {
                    // A value of 0xFF shows the empty marker. Other values are zero-based, so 0 is
                    // shown as abonent 1.
                    if (data.Status.ActiveAbonent != 0xFF)
                    {
                        str = connected ? string.Format("{0} {1}", StringProvider.GetString("WindowCategoriesCommon2_Abonent"), (data.Status.ActiveAbonent + 1).ToString()) : no_data;
                    }
                    else
                    {
                        str = no_data;
                    }
                }
                catch (Exception) { str = no_data; }
                label_GSM_ActiveAbonentValue.Content = str;
                try
                {
                    // The active server follows the same rule: 0xFF gives the empty marker, and
                    // any other value is shown as the index plus one.
                    if (data.Status.ActiveServer != 0xFF)
                    {
                        str = connected ? string.Format("{0} {1}", StringProvider.GetString("WindowCategoriesCommon2_Server"), (data.Status.ActiveServer + 1).ToString()) : no_data;
                    }
                    else
                    {
                        str = no_data;
                    }
                }
                catch (Exception) { str = no_data; }
                label_GSM_ActiveServerValue.Content = str;
                #endregion
                #region Battery
                try
                {
                    // The battery tab uses the same scaling and thresholds as the header but only
                    // changes the colour: green above 20, goldenrod above 5, red at 5 or less.
                    percents = data.Status.ResourceLeft / 1000000.0;
                    str = connected ? string.Format("{0} (%)", FloatFormatter.SetD(percents, "F1")) : no_data;
                    if (connected)
                    {
                        label_Battery_CapacityValue.Content = str;
                        if (percents > 80/*80%*/)
                        {
                            label_Battery_CapacityValue.Foreground = Brushes.DarkGreen;
                        }
                        else if (percents > 60/*60%*/)
                        {
                            label_Battery_CapacityValue.Foreground = Brushes.DarkGreen;
                        }
                        else if (percents > 40/*40%*/)
                        {
                            label_Battery_CapacityValue.Foreground = Brushes.DarkGreen;
                        }
                        else if (percents > 20/*20%*/)
                        {
                            label_Battery_CapacityValue.Foreground = Brushes.DarkGreen;
                        }
                        else if (percents > 5/*5%*/)
                        {
                            label_Battery_CapacityValue.Foreground = Brushes.Goldenrod;
                        }
                        else
                        {
                            label_Battery_CapacityValue.Foreground = Brushes.Red;
                        }
                    }
                    else
                    {
                        label_Battery_CapacityValue.Content = no_data;
                        label_Battery_CapacityValue.Foreground = Brushes.Black;
                    }
                }
                catch (Exception)
                {
                    label_Battery_CapacityValue.Content = no_data;
                    label_Battery_CapacityValue.Foreground = Brushes.Red;
                }
                // The voltage is shown with three decimals and the localized volt unit.
                try { str = connected ? string.Format("{0} ({1})", FloatFormatter.Set(data.Status.Voltage, "F3"), StringProvider.GetString("volt")) : no_data; }
                catch (Exception) { str = no_data; }
                label_Battery_VoltageValue.Content = str;
                try
                {
                    float hours;
                    int year;
                    int month;
                    int day;
                    // Remaining time in hours is split into years of 8760 hours (365 × 24), months
                    // of 720 hours (30 × 24) and days of 24 hours. The day part comes from hours
                    // modulo 720 taken directly. For example, 10,000 hours gives year 1, month 1
                    // (1,240 / 720) and day 26 (640 / 24), shown as 01.01.26.
                    hours = data.Status.EstimatedTimeLeft;
                    year = (int)(hours / 8760);
                    month = (int)((hours % 8760) / 720);
                    day = (int)((hours % 720) / 24);
                    str = connected ? string.Format("{0}.{1}.{2} ({3}.{4}.{5})", year.ToString("D2"), month.ToString("D2"), day.ToString("D2"), StringProvider.GetString("WindowCategoriesCommon2_YY"), StringProvider.GetString("WindowCategoriesCommon2_MM"), StringProvider.GetString("WindowCategoriesCommon2_DD")) : no_data;
                }
                catch (Exception) { str = no_data; }
                label_Battery_ResourceValue.Content = str;
                // The resource label copies the capacity label's colour, so this line must run
                // after the capacity block has set that colour.
                label_Battery_ResourceValue.Foreground = label_Battery_CapacityValue.Foreground;
                #endregion
                #region Discrete inputs
                // Two passes handle inputs 1 and 2, pairing each label with its own status byte.
                for (i = 0; i < 2; i++)
                {
                    Label label = (i == 0) ? label_DInputs_Input1Value : label_DInputs_Input2Value;
                    byte value = (i == 0) ? data.Status.DI1Status : data.Status.DI2Status;
                    try
                    {
                        if (connected)
                        {
                            // Unused is shown in black, active in green and passive in black.
                            BelmeRex.Modem.ModemDevice_Status.tDIState val = (BelmeRex.Modem.ModemDevice_Status.tDIState)value;
                            switch (val)
                            {
                                case BelmeRex.Modem.ModemDevice_Status.tDIState.unused_DIState:
                                    {
                                        label.Content = StringProvider.GetString("WindowCategoriesCommon2_Unused");
                                        label.Foreground = Brushes.Black;
                                    }
                                    break;
                                case BelmeRex.Modem.ModemDevice_Status.tDIState.active_DIState:
                                    {
                                        label.Content = StringProvider.GetString("WindowCategoriesCommon2_Active");
                                        label.Foreground = Brushes.DarkGreen;
                                    }
                                    break;
                                case BelmeRex.Modem.ModemDevice_Status.tDIState.passive_DIState:
                                    {
                                        label.Content = StringProvider.GetString("WindowCategoriesCommon2_NotActive");
                                        label.Foreground = Brushes.Black;
                                    }
                                    break;
                                // A value outside the enum is printed as its numeric enum text in
                                // red, so unexpected device data stays visible.
                                default:
                                    {
                                        label.Content = ((BelmeRex.Modem.ModemDevice_Status.tDIState)value).ToString();
                                        label.Foreground = Brushes.Red;
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            label.Content = no_data;
                            label.Foreground = Brushes.Black;
                        }
                    }
                    catch (Exception)
                    {
                        label.Content = no_data;
                        label.Foreground = Brushes.Red;
                    }
                }
                try
                {
                    if (connected)
                    {
                        // The tamper input reuses the tDIState values with different wording and
                        // colours: active shows Yes in red, and passive shows No in black.
                        BelmeRex.Modem.ModemDevice_Status.tDIState val = (BelmeRex.Modem.ModemDevice_Status.tDIState)data.Status.TamperStatus;
                        switch (val)
                        {
                            case BelmeRex.Modem.ModemDevice_Status.tDIState.active_DIState:
                                {
                                    label_DInputs_TamperValue.Content = StringProvider.GetString("WindowCategoriesCommon2_Yes");
                                    label_DInputs_TamperValue.Foreground = Brushes.Red;
                                }
                                break;
                            case BelmeRex.Modem.ModemDevice_Status.tDIState.passive_DIState:
                                {
                                    label_DInputs_TamperValue.Content = StringProvider.GetString("WindowCategoriesCommon2_No");
                                    label_DInputs_TamperValue.Foreground = Brushes.Black;
                                }
                                break;
                            default:
                                {
                                    label_DInputs_TamperValue.Content = ((BelmeRex.Modem.ModemDevice_Status.tDIState)data.Status.TamperStatus).ToString();
                                    label_DInputs_TamperValue.Foreground = Brushes.Red;
                                }
                                break;
                        }
                    }
                    else
                    {
                        label_DInputs_TamperValue.Content = no_data;
                        label_DInputs_TamperValue.Foreground = Brushes.Black;
                    }
                }
                catch (Exception)
                {
                    label_DInputs_TamperValue.Content = no_data;
                    label_DInputs_TamperValue.Foreground = Brushes.Red;
                }
                try
                {
                    if (connected)
                    {
                        // Active is drawn red and passive black; other values are shown as text in
                        // red.
                        BelmeRex.Modem.ModemDevice_Status.tDIState val = (BelmeRex.Modem.ModemDevice_Status.tDIState)data.Status.MGKeyStatus;
                        switch (val)
                        {
                            case BelmeRex.Modem.ModemDevice_Status.tDIState.active_DIState:
                                {
                                    label_DInputs_MGKeyValue.Content = StringProvider.GetString("WindowCategoriesCommon2_Active");
                                    label_DInputs_MGKeyValue.Foreground = Brushes.Red;
                                }
                                break;
                            case BelmeRex.Modem.ModemDevice_Status.tDIState.passive_DIState:
                                {
                                    label_DInputs_MGKeyValue.Content = StringProvider.GetString("WindowCategoriesCommon2_NotActive");
                                    label_DInputs_MGKeyValue.Foreground = Brushes.Black;
                                }
                                break;
                            default:
                                {
                                    label_DInputs_MGKeyValue.Content = ((BelmeRex.Modem.ModemDevice_Status.tDIState)data.Status.MGKeyStatus).ToString();
                                    label_DInputs_MGKeyValue.Foreground = Brushes.Red;
                                }
                                break;
                        }
                    }
                    else
                    {
                        label_DInputs_MGKeyValue.Content = no_data;
                        label_DInputs_MGKeyValue.Foreground = Brushes.Black;
                    }
                }
                catch (Exception)
                {
                    label_DInputs_MGKeyValue.Content = no_data;
                    label_DInputs_MGKeyValue.Foreground = Brushes.Red;
                }
                #endregion
                #region BLE ID
                try
                {
                    if (connected)
                    {
                        // Shows the module's local address from the version data, or the empty
                        // marker when it is null.
                        str = (data.Version.BleLocalAddress != null) ? data.Version.BleLocalAddress : no_data;
                    }
                    else
                    {
                        str = no_data;
                    }
                }
                catch (Exception) { str = no_data; }
                label_BLE_IDValue.Content = str;
                #endregion
                #region BLE
                try
                {
                    if (connected)
                    {
                        // BleStatus is mapped to localized texts. Failure is red, standby green,
                        // both connection states goldenrod, and the rest black; any other value is
                        // shown as text in red.
                        BelmeRex.Modem.ModemDevice_Status.tBleStatus val = (BelmeRex.Modem.ModemDevice_Status.tBleStatus)data.Status.BleStatus;
                        switch (val)
                        {
                            case ModemDevice_Status.tBleStatus.Idle_BleStatus:
                                label_BLE_StateValue.Content = StringProvider.GetString("WindowCategoriesCommon2_Idle_BleStatus");
                                label_BLE_StateValue.Foreground = Brushes.Black;
                                break;
                            case ModemDevice_Status.tBleStatus.TurningOn_BleStatus:
                                label_BLE_StateValue.Content = StringProvider.GetString("WindowCategoriesCommon2_Idle_TurningOn_BleStatus");
                                label_BLE_StateValue.Foreground = Brushes.Black;
                                break;
                            case ModemDevice_Status.tBleStatus.TurningOff_BleStatus:
                                label_BLE_StateValue.Content = StringProvider.GetString("WindowCategoriesCommon2_Idle_TurningOff_BleStatus");
                                label_BLE_StateValue.Foreground = Brushes.Black;
                                break;
                            case ModemDevice_Status.tBleStatus.Failure_BleStatus:
                                label_BLE_StateValue.Content = StringProvider.GetString("WindowCategoriesCommon2_Idle_Failure_BleStatus");
                                label_BLE_StateValue.Foreground = Brushes.Red;
                                break;
                            case ModemDevice_Status.tBleStatus.StandBy_BleStatus:
                                label_BLE_StateValue.Content = StringProvider.GetString("WindowCategoriesCommon2_Idle_StandBy_BleStatus");
                                label_BLE_StateValue.Foreground = Brushes.DarkGreen;
                                break;
                            case ModemDevice_Status.tBleStatus.Shutdown_BleStatus:
                                label_BLE_StateValue.Content = StringProvider.GetString("WindowCategoriesCommon2_Idle_Shutdown_BleStatus");
                                label_BLE_StateValue.Foreground = Brushes.Black;
                                break;
                            case ModemDevice_Status.tBleStatus.InConnectionActive_BleStatus:
                                label_BLE_StateValue.Content = StringProvider.GetString("WindowCategoriesCommon2_Idle_InConnectionActive_BleStatus");
                                label_BLE_StateValue.Foreground = Brushes.Goldenrod;
                                break;
                            case ModemDevice_Status.tBleStatus.InConnectionPassive_BleStatus:
                                label_BLE_StateValue.Content = StringProvider.GetString("WindowCategoriesCommon2_Idle_InConnectionPassive_BleStatus");
                                label_BLE_StateValue.Foreground = Brushes.Goldenrod;
                                break;
                            default:
                                label_BLE_StateValue.Content = ((BelmeRex.Modem.ModemDevice_Status.tDIState)data.Status.BleStatus).ToString();
                                label_BLE_StateValue.Foreground = Brushes.Red;
                                break;
                        }
                    }
                    else
                    {
                        label_BLE_StateValue.Content = no_data;
                        label_BLE_StateValue.Foreground = Brushes.Black;
                    }
                }
                catch (Exception)
                {
                    label_BLE_StateValue.Content = no_data;
                    label_BLE_StateValue.Foreground = Brushes.Red;
                }

                #endregion
                #region Object Descr
                try
                {
                    if (connected)
                    {
                        // Shows the object description text from the device settings, or the empty
                        // marker when it is null.
                        str = (data.Settings.Descr.Descr != null) ? data.Settings.Descr.Descr : no_data;
                    }
                    else
                    {
                        str = no_data;
                    }
                }
                catch (Exception) { str = no_data; }
                label_Object_DescrValue.Content = str;
                #endregion
                #region PSensor
                try 
                {
                    // Bit 0 of Dp1Conf decides whether pressure values are shown and, at the end
                    // of this block, whether the pressure button is enabled. When the bit is
                    // clear, both pressure labels show the localized Unused text.
                    bool hasP1Connected = false;
                    if (connected)
                        hasP1Connected = (data.Settings.Inputs.Dp1Conf & 0x1) != 0;

                    // Update pressure value
                    if (connected)
                    {
                        if (hasP1Connected)
                        {
                            // A NaN pressure shows the empty marker in black instead of a number.
                            if (!float.IsNaN(data.Status.Pressure))
                            {
                                str = (connected) ? FloatFormatter.Set(data.Status.Pressure, "F3") : no_data;
                                // A reading outside the configured low and high levels is drawn
                                // red; both levels themselves count as inside. For example, with
                                // levels 0.5 and 6.0, a pressure of 7.2 is red and 3.0 is black.
                                if (data.Status.Pressure < data.Settings.Inputs.PMeasLowLevel || data.Status.Pressure > data.Settings.Inputs.PMeasHighLevel)
                                {
                                    label_PSensor_ValueValue.Foreground = Brushes.Red;
                                }
                                else
                                {
                                    label_PSensor_ValueValue.Foreground = Brushes.Black;
                                }
                            }
                            else
                            {
                                str = no_data;
                                label_PSensor_ValueValue.Foreground = Brushes.Black;
                            }
                            label_PSensor_ValueValue.Content = str;
                        }
                        else
                        {
                            label_PSensor_ValueValue.Content = StringProvider.GetString("WindowCategoriesCommon2_Unused");
                            label_PSensor_ValueValue.Foreground = Brushes.Black;
                        }
                    }
                    else
                    {
                        label_PSensor_ValueValue.Content = no_data;
                        label_PSensor_ValueValue.Foreground = Brushes.Black;
                    }

                    // Update pressure state
                    if (connected)
                    {
                        if (hasP1Connected)
                        {
                            // The pressure state comes from service-command status slot 8. Its
                            // result code selects the text, through GetStrGSMCmdResult, and the
                            // colour.
                            BelmeRex.Modem.ModemDevice_Status.ServCmdStatus cmdStatus8 = data.Status.CmdServStatus[8];
                            str = BelmeRex.Modem.ModemDevice_Status.GetStrGSMCmdResult((BelmeRex.Modem.ModemDevice_Status.tGSMCmdResult)cmdStatus8.Result);
                            // Result codes: 0 (solved) in black, 1 (waiting) in dark blue, 2
                            // (executing) with the threshold check below, and 3 (error code) in
                            // red.
                            switch (cmdStatus8.Result)
                            {
                                case 0/*solved*/:
                                {
                                    label_PSensor_StateValue.Foreground = Brushes.Black;
                                    label_PSensor_StateValue.Content = str;
                                }
                                break;
                                case 1/*waiting*/:
                                {
                                    label_PSensor_StateValue.Foreground = Brushes.DarkBlue;
                                    label_PSensor_StateValue.Content = str;
                                }
                                break;
                                // While executing, the reading is compared with the thresholds
                                // only when the low and high levels differ; equal levels skip the
                                // comparison. A reading inside the range shows the result text in
                                // green.
                                case 2/*executing*/:
                                {
                                    if (data.Status.Pressure < data.Settings.Inputs.PMeasLowLevel && data.Settings.Inputs.PMeasLowLevel != data.Settings.Inputs.PMeasHighLevel)
                                    {
                                        label_PSensor_StateValue.Foreground = Brushes.Red;
                                        label_PSensor_StateValue.Content = StringProvider.GetString("psensor_lower_than_threshold");
                                    }
                                    else
                                    {
                                        if (data.Status.Pressure > data.Settings.Inputs.PMeasHighLevel && data.Settings.Inputs.PMeasLowLevel != data.Settings.Inputs.PMeasHighLevel)
                                        {
                                            label_PSensor_StateValue.Foreground = Brushes.Red;
                                            label_PSensor_StateValue.Content = StringProvider.GetString("psensor_higher_than_threshold");
                                        }
                                        else
                                        {
                                            label_PSensor_StateValue.Foreground = Brushes.DarkGreen;
                                            label_PSensor_StateValue.Content = str;
                                        }
                                    }
                                }
                                break;
                                case 3/*there is ErrCode*/:
                                {
                                    label_PSensor_StateValue.Foreground = Brushes.Red;
                                    label_PSensor_StateValue.Content = str;
                                }
                                break;
                                // Aborted and any unknown result code are drawn red, the same as
                                // an error code.
                                case 4/*aborted*/:
                                default:
                                {
                                    label_PSensor_StateValue.Foreground = Brushes.Red;
                                    label_PSensor_StateValue.Content = str;
                                }
                                break;
                            }
                        }
                        else
                        {
                            label_PSensor_StateValue.Content = StringProvider.GetString("WindowCategoriesCommon2_Unused");
                            label_PSensor_StateValue.Foreground = Brushes.Black;
                        }                        
                    }
                    else
                    {
                        label_PSensor_StateValue.Content = no_data;
                        label_PSensor_StateValue.Foreground = Brushes.Black;
                    }

                    // Update button
                    buttonUpdatePressure.IsEnabled = connectedAndNoMonAndAssigned && hasP1Connected;
                }
                catch (Exception)
                {
                    // On failure, both pressure labels fall back to the empty marker, and the
                    // pressure button keeps whatever state it had.
                    str = no_data;
                    label_PSensor_ValueValue.Content = str;
                    label_PSensor_StateValue.Content = no_data;
                    label_PSensor_StateValue.Foreground = Brushes.Black;
                }

                #endregion
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Fills the About, GSM, BLE and Extra grids from the version, status and battery-setup
        /// data. It follows the same pattern as the common refresh: each value sits in its own try,
        /// a disconnected device or a failure shows the empty marker, and if the data cannot be
        /// reached at all the method exits silently.
        /// </summary>
        public void OnUpdateASTParametersHandler_About_Common()
        {
            try
            {
                int i;
                string str = "";
                string no_data = null;
                string strInfo = "";
                BelmeRex.Modem.ModemDevice_Data data = _interParameters.MainManager.ModemDevice.Data;
                bool connected = GetConnected();

                #region Set some flags
                no_data = StringProvider.GetString("WindowCategoriesCommon2_EmptyValue");
                #endregion
                #region Update
                #region Common
                try { str = connected ? string.Format("{0}", data.Version.Manuf.StrDevice) : no_data; }
                catch (Exception) { str = no_data; }
                static_devInfo_Common_DevDeviceValue.Content = str;

                try { str = connected ? string.Format("{0}", data.Version.Manuf.StrModel) : no_data; }
                catch (Exception) { str = no_data; }
                static_devInfo_Common_DevModelValue.Content = str;

                try { str = connected ? string.Format("{0}", data.Version.Manuf.StrManuf) : no_data; }
                catch (Exception) { str = no_data; }
                static_devInfo_Common_DevManufacturerValue.Content = str;

                // The serial number is padded to eight digits, so 1234 is shown as 00001234.
                try { str = connected ? string.Format("{0}", data.Version.Serial.ToString("D8")) : no_data; }
                catch (Exception) { str = no_data; }
                static_devInfo_Common_DevSerialValue.Content = str;

                try { str = connected ? string.Format("{0}", data.Version.Manuf.StrDescr) : no_data; }
                catch (Exception) { str = no_data; }
                static_devInfo_Common_DevDescrValue.Content = str;

                // The production time uses the same layout as the RTC display, with 2000 added to
                // the stored year offset.
                try { str = connected ? string.Format("{0}.{1}.{2} {3}:{4}:{5}", data.Version.Manuf.Chrono.Day.ToString("D2"), data.Version.Manuf.Chrono.Mon.ToString("D2"), (data.Version.Manuf.Chrono.Year + 2000).ToString("D2"), data.Version.Manuf.Chrono.Hour.ToString("D2"), data.Version.Manuf.Chrono.Min.ToString("D2"), data.Version.Manuf.Chrono.Sec.ToString("D2")) : no_data; }
                catch (Exception) { str = no_data; }
                static_devInfo_Common_DevProductionDateValue.Content = str;

                // Prints McuIDLh and then McuIDLl, each as eight upper-case hex digits, giving 16
                // digits in total.
                try { str = connected ? string.Format("{0}{1}", data.Version.McuIDLh.ToString("X8"), data.Version.McuIDLl.ToString("X8")) : no_data; }
                catch (Exception) { str = no_data; }
                static_devInfo_Common_DevIDValue.Content = str;

                // Only the lower 16 bits are shown, as two hex bytes split by a dot, so 0x0103
                // becomes 01.03; the software version below uses the same rule.
                try { str = connected ? string.Format("{0}.{1}", ((data.Version.HardwareVersion >> 8) & 0xFF).ToString("X2"), (data.Version.HardwareVersion & 0xFF).ToString("X2")) : no_data; }
                catch (Exception) { str = no_data; }
                static_devInfo_Common_DevHardwareVersionValue.Content = str;

                try { str = connected ? string.Format("{0}.{1}", ((data.Version.SoftwareVersion >> 8) & 0xFF).ToString("X2"), (data.Version.SoftwareVersion & 0xFF).ToString("X2")) : no_data; }
                catch (Exception) { str = no_data; }
                static_devInfo_Common_DevSoftwareVersionValue.Content = str;

                try { str = connected ? string.Format("{0}", data.Version.StrTextVers) : no_data; }
                catch (Exception) { str = no_data; }
                static_devInfo_Common_DevBuildDateValue.Content = str;
                #endregion
                #region GSM
                // While connected, a null module field shows "---", which keeps a value missing
                // from the device apart from the empty marker used when disconnected.
                try { str = connected ? string.Format("{0}", (data.Version.GsmManufacturer != null) ? data.Version.GsmManufacturer : "---") : no_data; }
                catch (Exception) { str = no_data; }
                static_devInfo_Common_GSMModuleManufacturerValue.Content = str;

                try { str = connected ? string.Format("{0}", (data.Version.GsmModel != null) ? data.Version.GsmModel : "---") : no_data; }
                catch (Exception) { str = no_data; }
                static_devInfo_Common_GSMModuleModelValue.Content = str;

                try { str = connected ? string.Format("{0}", (data.Version.GsmSoftware != null) ? data.Version.GsmSoftware : "---") : no_data; }
                catch (Exception) { str = no_data; }
                static_devInfo_Common_GSMModuleSoftwareValue.Content = str;

                try { str = connected ? string.Format("{0}", (data.Version.GsmImei != null) ? data.Version.GsmImei : "---") : no_data; }
                catch (Exception) { str = no_data; }
                static_devInfo_Common_GSMModuleIMEIValue.Content = str;

                try { str = connected ? string.Format("{0}", (data.Version.GsmImsi != null) ? data.Version.GsmImsi : "---") : no_data; }
                catch (Exception) { str = no_data; }
                static_devInfo_Common_GSMModuleIMSIValue.Content = str;
                #endregion
                #region BLE
                try { str = connected ? string.Format("{0}", (data.Version.BleManufacturer != null) ? data.Version.BleManufacturer : "---") : no_data; }
                catch (Exception) { str = no_data; }
                static_devInfo_Common_BLEModuleManufacturerValue.Content = str;

                try { str = connected ? string.Format("{0}", (data.Version.BleModel != null) ? data.Version.BleModel : "---") : no_data; }
                catch (Exception) { str = no_data; }
                static_devInfo_Common_BLEModuleModelValue.Content = str;

                try { str = connected ? string.Format("{0}", (data.Version.BleSoftware != null) ? data.Version.BleSoftware : "---") : no_data; }
                catch (Exception) { str = no_data; }
                static_devInfo_Common_BLEModuleSoftwareValue.Content = str;

                try { str = connected ? string.Format("{0}", (data.Version.BleLocalAddress != null) ? data.Version.BleLocalAddress : "---") : no_data; }
                catch (Exception) { str = no_data; }
                static_devInfo_Common_BLEModuleLoalAddressValue.Content = str;

                #endregion
                #region Extra
                // The Extra tab repeats the RTC value as a full date and time string.
                try { str = connected ? string.Format("{0}.{1}.{2} {3}:{4}:{5}", data.Status.RtcArray[0].ToString("D2"), data.Status.RtcArray[1].ToString("D2"), (data.Status.RtcArray[2] + 2000).ToString("D2"), data.Status.RtcArray[3].ToString("D2"), data.Status.RtcArray[4].ToString("D2"), data.Status.RtcArray[5].ToString("D2")) : no_data; }
                catch (Exception) { str = no_data; }
                static_devInfo_Common_dateTimeValue.Content = str;
                try { str = connected ? FloatFormatter.Set(data.Status.Voltage, "F3") : no_data; }
                catch (Exception) { str = no_data; }
                static_devInfo_Common_VoltageValue.Content = str;
                try { str = connected ? FloatFormatter.Set(data.Status.ConsumptionCur, "F3") : no_data; }
                catch (Exception) { str = no_data; }
                static_devInfo_Common_ConsumptionMomValue.Content = str;
                try { str = connected ? FloatFormatter.Set(data.Status.ConsumptionAvr, "F3") : no_data; }
                catch (Exception) { str = no_data; }
                static_devInfo_Common_ConsumptionAveValue.Content = str;
                try { str = connected ? FloatFormatter.Set(data.Status.Temperature, "F1") : no_data; }
                catch (Exception) { str = no_data; }
                static_devInfo_Common_TemperatureValue.Content = str;
                try { str = connected ? BelmeRex.Modem.ModemDevice.GetStrAccessLevel(data.Status.AccessLevel) : no_data; }
                catch (Exception) { str = no_data; }
                static_devInfo_Common_AccessLevelValue.Content = str;
                try { str = connected ? data.BatterySetup.BatCnt.ToString() : no_data; }
                catch (Exception) { str = no_data; }
                static_devInfo_Common_BatCntValue.Content = str;
                // BatteryCapacityInitial is divided by 1,000,000, the inverse of the scaling in
                // SendBatterySetup, so a stored 19,500,000 is shown as 19.5.
                try { str = connected ? FloatFormatter.SetD(data.BatterySetup.BatteryCapacityInitial / 1000000.0, "F1") : no_data; }
                catch (Exception) { str = no_data; }
                static_devInfo_Common_BatCapIniValue.Content = str;
                try { str = connected ? string.Format("{0}.{1}.{2} {3}:{4}:{5}", data.BatterySetup.Day.ToString("D2"), data.BatterySetup.Mon.ToString("D2"), (data.BatterySetup.Year + 2000).ToString("D2"), data.BatterySetup.Hour.ToString("D2"), data.BatterySetup.Min.ToString("D2"), data.BatterySetup.Sec.ToString("D2")) : no_data; }
                catch (Exception) { str = no_data; }
                static_devInfo_Common_BatIniDateValue.Content = str;
                // Remaining capacity uses the same scaling but is shown with seven decimals.
                try { str = connected ? FloatFormatter.SetD(data.Status.BatCapacityLeft / 1000000.0, "F7") : no_data; }
                catch (Exception) { str = no_data; }
                static_devInfo_Common_BatCapLeftValue.Content = str;
                try { str = connected ? FloatFormatter.SetD(data.Status.ResourceLeft / 1000000.0, "F1") : no_data; }
                catch (Exception) { str = no_data; }
                static_devInfo_Common_BatResLeftValue.Content = str;
                try
                {
                    float hours;
                    int year;
                    int month;
                    int day;
                    // Uses the same year, month and day split as the battery tab, shown after the
                    // raw hour count with three decimals. The words of this string are fixed
                    // English rather than localized.
                    hours = data.Status.EstimatedTimeLeft;
                    year = (int)(hours / 8760);
                    month = (int)((hours % 8760) / 720);
                    day = (int)((hours % 720) / 24);
                    str = connected ? string.Format("{0} h ({1} years, {2} months, {3} days)", FloatFormatter.Set(data.Status.EstimatedTimeLeft, "F3"), year, month, day) : no_data;
                }
                catch (Exception) { str = no_data; }
                static_devInfo_Common_BatTimeLeftValue.Content = str;
                try
                {
                    // Builds the same bit listing as the header, except that zero errors shows the
                    // localized no-errors text and a disconnected device shows the empty marker.
                    if (data.Status.HardwareErrors != 0)
                    {
                        strInfo = "";
                        for (i = 0; i < sizeof(uint) * 8; i++)
                        {
                            if (Bits.GET_BIT(data.Status.HardwareErrors, i))
                            {
                                if (!strInfo.Equals(""))
                                {
                                    strInfo += ", ";
                                }
                                if (i < BelmeRex.Modem.ModemDevice_Status.StrHardwareErrors.Length)
                                {
                                    strInfo += BelmeRex.Modem.ModemDevice_Status.StrHardwareErrors[i];
                                }
                                else
                                {
                                    strInfo += string.Format("#{0}", i + 1);
                                }
                            }
                        }
                    }
                    else
                    {
                        strInfo = StringProvider.GetString("WindowCategoriesCommon_Common_HardwareErrors_No");
                    }
                    str = strInfo;
                }
                catch (Exception) { str = no_data; }
                static_devInfo_Common_HardwareErrorsValue.Content = (connected) ? str : no_data;
                #endregion
                #endregion
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The Extra button toggles the visibility of the GSM, BLE and Extra tabs.
        /// </summary>
        private void buttonExtra_Click(object sender, RoutedEventArgs e)
        {
            toggleAboutTabsVisibility();
        }

        /// <summary>
        /// Flips mAboutTabsVisible and applies it. The three extra tabs are collapsed or shown
        /// together, and the About tab stays visible with its Height set to 0 when they are hidden.
        /// When they are shown, the Height is NaN, which WPF treats as automatic sizing.
        /// </summary>
        private void toggleAboutTabsVisibility()
        {
            mAboutTabsVisible = !mAboutTabsVisible;
            foreach (TabItem item in
                new TabItem[] { tabInfoGsm, tabInfoBle, tabInfoExtra }) {

                item.Visibility = mAboutTabsVisible ?
                    Visibility.Visible : Visibility.Collapsed;
            }

            tabInfoAbout.Height = mAboutTabsVisible ? Double.NaN : 0.0;
        }

        /// <summary>
        /// On the first load, the toggle turns the initial true into false, which hides the extra
        /// tabs.
        /// </summary>
        private void GridContent_Loaded(object sender, RoutedEventArgs e)
        {
            if (mFirstLoad)
            {
                toggleAboutTabsVisibility();
                mFirstLoad = false;
            }
        }

        /// <summary>
        /// Sets a signal icon and its text label from ModemDevice.Data. The method is static and
        /// relies on the static images, which a constructor must already have loaded.
        /// </summary>
        internal static void SetSignalStrengthIcon(Image image, Label label, BelmeRex.Modem.ModemDevice_Data data, bool connected)
        {
            string no_data = StringProvider.GetString("WindowCategoriesCommon2_EmptyValue");
            try
            {
                // When GSM is off, the off icon is shown whether or not the device is connected,
                // and the label reads off only when connected. Otherwise, the active SIM's level 1
                // to 5 selects the matching icon and StrGSMSignal text. Labels of a disconnected
                // device are dark blue.
                if (data.Status.GsmOn == 0)
                {
                    image.Source = _pngGsmSignalStrengthOff;
                    label.Content = (connected) ? StringProvider.GetString("WindowCategoriesCommon2_SignalStrength_Off") : no_data;
                    label.Foreground = Brushes.DarkBlue;
                }
                else
                {
                    byte SignalStrengthSIM = (data.Status.ActiveSim == 0) ? data.Status.SignalStrengthSIM1 : data.Status.SignalStrengthSIM2;
                    switch (SignalStrengthSIM)
                    {
                        case 1:
                            image.Source = _pngGsmSignalStrength1;
                            label.Content = (connected) ? BelmeRex.Modem.ModemDevice_Status.StrGSMSignal[SignalStrengthSIM] : no_data;
                            label.Foreground = (connected) ? Brushes.Pink : Brushes.DarkBlue;
                            break;
                        case 2:
                            image.Source = _pngGsmSignalStrength2;
                            label.Content = (connected) ? BelmeRex.Modem.ModemDevice_Status.StrGSMSignal[SignalStrengthSIM] : no_data;
                            label.Foreground = (connected) ? Brushes.Goldenrod : Brushes.DarkBlue;
                            break;
                        case 3:
                            image.Source = _pngGsmSignalStrength3;
                            label.Content = (connected) ? BelmeRex.Modem.ModemDevice_Status.StrGSMSignal[SignalStrengthSIM] : no_data;
                            label.Foreground = (connected) ? Brushes.Goldenrod : Brushes.DarkBlue;
                            break;
                        case 4:
                            image.Source = _pngGsmSignalStrength4;
                            label.Content = (connected) ? BelmeRex.Modem.ModemDevice_Status.StrGSMSignal[SignalStrengthSIM] : no_data;
                            label.Foreground = (connected) ? Brushes.DarkGreen : Brushes.DarkBlue;
                            break;
                        case 5:
                            image.Source = _pngGsmSignalStrength5;
                            label.Content = (connected) ? BelmeRex.Modem.ModemDevice_Status.StrGSMSignal[SignalStrengthSIM] : no_data;
                            label.Foreground = (connected) ? Brushes.DarkGreen : Brushes.DarkBlue;
                            break;
                        case 0:
                        default:
                            // Any level outside 1 to 5 is set to 0, so the StrGSMSignal lookup
                            // uses index 0 and the level-0 icon is shown in red.
                            SignalStrengthSIM = 0;
                            image.Source = _pngGsmSignalStrength0;
                            label.Content = (connected) ? BelmeRex.Modem.ModemDevice_Status.StrGSMSignal[SignalStrengthSIM] : no_data;
                            label.Foreground = (connected) ? Brushes.Red : Brushes.DarkBlue;
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, including a null data object, falls back to the off icon with the
                // empty marker in red.
                image.Source = _pngGsmSignalStrengthOff;
                label.Content = no_data;
                label.Foreground = Brushes.Red;
            }
        }
        #endregion

        /// <summary>
        /// Collects the text rows of an info grid. A PanelHeader in row 0 becomes common, and
        /// Labels in column 0 or 1 are stored by row, so a label in row r lands at index r − 1. The
        /// output lists are rebuilt in row order, with each right label at the same index as its
        /// left label. It returns false only when an exception escapes the per-child handling.
        /// </summary>
        private bool SortElements(Grid grid, ref UIElement common, List<UIElement> leftColumn, List<UIElement> rightColumn)
        {
            int i, j, k;
            // The arrays have one slot per row definition. Labels start at row 1, so the last slot
            // stays empty.
            int rowCount = grid.RowDefinitions.Count;
            UIElement item;
            UIElement[] arr1 = new UIElement[rowCount];
            UIElement[] arr2 = new UIElement[rowCount];

            try
            {
                for (i = 0; i < grid.Children.Count; i++)
                {
                    try
                    {
                        item = grid.Children[i];
                        if (item != null)
                        {
                            j = Grid.GetRow(item);
                            k = Grid.GetColumn(item);
                            Grid.GetColumnSpan(item);
                            // The type checks compare exact types, so subclasses of PanelHeader or
                            // Label are not collected.
                            if ((j == 0) && (item.GetType() == typeof(BelmeRex.Controls.PanelHeader)))
                            {
                                common = item;
                            }
                            else if (item.GetType() == typeof(Label))
                            {
                                if (k == 0)
                                {
                                    // A Label in row 0 would give index −1. The resulting
                                    // exception is caught for that child alone, and the label is
                                    // skipped.
                                    arr1[j - 1] = item;
                                }
                                else if (k == 1)
                                {
                                    arr2[j - 1] = item;
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                // The caller's lists are cleared before filling, so they hold only this grid's
                // rows.
                leftColumn.Clear();
                rightColumn.Clear();
                for (i = 0; i < rowCount; i++)
                {
                    // Rows without a left label are dropped, even if a right label exists for that
                    // row.
                    if (arr1[i] != null)
                    {
                        leftColumn.Add(arr1[i]);
                        rightColumn.Add(arr2[i]);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            return false;
        }
        /// <summary>
        /// Appends one grid as a text section: a line break before every section except the first,
        /// the header text on its own line, then one "left right" line per row. Label contents are
        /// cast to string, so content of any other type throws and the exception reaches the
        /// caller.
        /// </summary>
        private void AddAboutString(ref string strContent, Grid grid)
        {
            int i;
            UIElement common = null;
            List<UIElement> arrLeftColumn = new List<UIElement>();
            List<UIElement> arrRightColumn = new List<UIElement>();
            if (SortElements(grid, ref common, arrLeftColumn, arrRightColumn))
            {
                if (strContent.Equals("") == false)
                {
                    strContent += "\r\n";
                }
                if (common != null)
                {
                    strContent += string.Format("{0}\r\n", ((BelmeRex.Controls.PanelHeader)common).MyText);
                }
                for (i = 0; i < arrLeftColumn.Count; i++)
                {
                    if (arrLeftColumn[i] != null)
                    {
                        strContent += string.Format("{0} {1}\r\n", (string)((Label)arrLeftColumn[i]).Content, (string)((Label)arrRightColumn[i]).Content);
                    }
                }
            }
        }
        /// <summary>
        /// Builds the report from the About, GSM, BLE and Extra grids, in that order. It reads the
        /// grids directly, so tabs that are hidden are still included. A file name is requested
        /// only when some text was produced, and any failure is shown in a message box.
        /// </summary>
        private void buttonSaveDevInfo_Click(object sender, RoutedEventArgs e)
        {
            string strContent = "";
            try
            {
                AddAboutString(ref strContent, gridAbout);
                AddAboutString(ref strContent, gridGsm);
                AddAboutString(ref strContent, gridBle);
                AddAboutString(ref strContent, gridExtra);
                if (strContent.Equals("") == false)
                {
                    SaveTextFile(strContent);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        /// <summary>
        /// Asks for a .txt target with a localized filter description and writes the whole text in
        /// one call, replacing any existing file.
        /// </summary>
        private void SaveTextFile(string text)
        {
            try
            {
                SaveFileDialog dlgSave = new SaveFileDialog();
                dlgSave.Filter = string.Format("{0}(*.{1})|*.{1}", StringProvider.GetString("SettingsSaver_TxtFileDescription"), "txt");
                // A new dialog starts with an empty InitialDirectory, so it is pointed at the
                // application startup path.
                if (dlgSave.InitialDirectory == "")
                {
                    dlgSave.InitialDirectory = App.StartupPath;
                }
                // ShowDialog returns a nullable bool, and the file is written only on a positive
                // result.
                if (dlgSave.ShowDialog().Value == true)
                {
                    File.WriteAllText(dlgSave.FileName, text);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Requests a pressure update from a paired device. When bit 0 of Dp1Conf is set, a zero
        /// ToutPMeas blocks the request with an information message; when the bit is clear, the
        /// command is sent without that check. The command carries only its code.
        /// </summary>
        private void buttonUpdatePressure_Click(object sender, RoutedEventArgs e)
        {
            string no_data = StringProvider.GetString("WindowCategoriesCommon2_EmptyValue");
            if (_interParameters != null)
            {
                if (_interParameters.ConnectionStatus == ILoggerDescription.ConnectionStatus.paired)
                {
                    if (_interParameters != null)
                    {
                        if (((_interParameters.MainManager.ModemDevice.Data.Settings.Inputs.Dp1Conf & 0x1) != 0)
                            && _interParameters.MainManager.ModemDevice.Data.Settings.Inputs.ToutPMeas == 0)
                        {
                                MessageBox.Show(StringProvider.GetString("psensor_timeoutMustNotBeZero"), StringProvider.GetString("MessageBoxes_Information"), MessageBoxButton.OK, MessageBoxImage.Information);
                                return;
                        }
                        BelmeRex.Modem.ModemDevice_ServiceCmd cmd = new Modem.ModemDevice_ServiceCmd();
                        cmd.Clear();
                        cmd.Cmd = (ushort)Modem.ModemDevice_ServiceCmd.tServiceCmdCode.update_pressure_service_cmd;
                        SendServiceCmd(cmd);
                    }
                }
            }
        }
    }
}
