/*
 * Drives a WPF window that shows the state of the modem's service tests and sends service commands
 * to the modem. The constructor finds the two SIM controls, wires every test-row button and does a
 * first UI pass before any context exists. Externally raised handlers refresh the display, and
 * most of them call UpdateUIControls. That method reads settings and status from
 * _interParameters.MainManager.ModemDevice.Data. Button clicks build a ModemDevice_ServiceCmd and
 * hand it to SendServiceCmd, which serialises it and assigns it to the device's Params4Write. The
 * flowmeter test works differently: it raises a ReadFlowmeter flag on the device and tracks its
 * own progress in _readModemStatus.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using BelmeRex.Modem;
using BelmeRex.Source;

using CommonNamespace;
using BelmeRex.Controls;

namespace BelmeRex
{
    public partial class WindowCategoriesLaunching : System.Windows.Window
    {
        #region Variables

        /// <summary>
        /// Set from GridContent's IsVisible on every visibility change of the content grid; starts
        /// false until the first change arrives.
        /// </summary>
        private bool _mainCtrlIsVisible = false;

        private MainWindow _mainWnd;
        /// <summary>
        /// One write request object is reused for every command: SendServiceCmd clears it, refills
        /// it with a single entry and assigns the same instance to the device each time.
        /// </summary>
        private Modem.ModemDevice.ModemDevice_WriteDataParams _writeDataParams = new Modem.ModemDevice.ModemDevice_WriteDataParams();
        /// <summary>
        /// Result shown in the flowmeter row, kept in this window instead of the device status
        /// block. readFlowmeter sets Result to 1 when a read is launched. OnReadFlowmeter sets it
        /// to 0 for idle, 1 for start or running, and 2 or 3 at stop depending on success.
        /// </summary>
        private ModemDevice_Status.ServCmdStatus _readModemStatus = new ModemDevice_Status.ServCmdStatus();

        /// <summary>
        /// Shared context giving the connection status, the write state and the modem device
        /// through MainManager; it stays null until the property below is assigned.
        /// </summary>
        private InterParameters _interParameters = null;
        /// <summary>
        /// Assigning a new context does not refresh the window; the display catches up at the next
        /// handler that reaches UpdateUIControls.
        /// </summary>
        internal InterParameters InterParameters
        {
            get
            {
                return _interParameters;
            }
            set
            {
                _interParameters = value;
            }
        }

        /// <summary>
        /// Typed references to the SIM controls placed in SIM1Holder and SIM2Holder; each stays
        /// null when its holder's first child is not a SIMCardControl.
        /// </summary>
        private Controls.SIMCardControl _sim1Ctrl = null;
        private Controls.SIMCardControl _sim2Ctrl = null;

        #endregion Variables

        #region Constructor

        /// <summary>
        /// Runs the setup in a fixed order: XAML load, content detach, language subscription, SIM
        /// lookup, button wiring, then a first UI pass.
        /// </summary>
        public WindowCategoriesLaunching(MainWindow mainWnd)
        {
            _mainWnd = mainWnd;

            this.InitializeComponent();

            #region Content

            // Detaches the window's content from its logical tree, so the grid exposed by
            // CategoriesContent can take a new logical parent (WPF allows only one) when a host
            // places it.
            this.RemoveLogicalChild(this.Content);

            #endregion Content

            #region Handlers

            // Both the connection label and the test-row captions are localized, so a language
            // switch has to rebuild them.
            App.LanguageChanged += OnLanguageChanged;

            #endregion Handlers

            #region SimCard controls

            // Both fields start at 0, the same Result value OnReadFlowmeter writes for the idle
            // state.
            _readModemStatus.Status = 0;
            _readModemStatus.Result = 0;

            // An exact type comparison is used, so a subclass of SIMCardControl in the holder
            // would not be picked up, and _sim1Ctrl would stay null.
            if (SIM1Holder.Children.Count > 0 &&
                SIM1Holder.Children[0].GetType() == typeof(Controls.SIMCardControl))
            {
                _sim1Ctrl = (Controls.SIMCardControl)(SIM1Holder.Children[0]);
                // The SIM index is zero-based: the first holder gets 0 and the second gets 1.
                _sim1Ctrl.Sim = 0;
            }

            if (SIM2Holder.Children.Count > 0 &&
                SIM2Holder.Children[0].GetType() == typeof(Controls.SIMCardControl))
            {
                _sim2Ctrl = (Controls.SIMCardControl)(SIM2Holder.Children[0]);
                _sim2Ctrl.Sim = 1;
            }

            // Hidden rather than Collapsed, so the indicator keeps its layout space while it is
            // invisible.
            commonGsmIndicator.Visibility = System.Windows.Visibility.Hidden;

            #endregion SimCard controls

            // Adds the click handlers. Every call adds another set, so this must run only once, or
            // each click would send its command twice.
            InitControls();

            // _interParameters is still null at this point. This pass only sets captions and
            // button texts, disables the SIM switch button and hides the pressure sensor panel.
            // The rows that depend on settings are left as the XAML defines them.
            UpdateUIControls(_interParameters);
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Gives a host access to the content grid that the constructor detached from the window's
        /// logical tree.
        /// </summary>
        public System.Windows.Controls.Grid CategoriesContent
        {
            get
            {
                return GridContent;
            }
        }

        #endregion

        #region Handlers: OnConnectionsStatusChangedHandler

        /// <summary>
        /// Reads the status before redrawing. When no context is set, enum value 0 is passed to the
        /// connection label.
        /// </summary>
        public void OnConnectionsStatusChangedHandler(object sender, EventArgs e)
        {
            try
            {
                ILoggerDescription.ConnectionStatus status = _interParameters != null ? _interParameters.ConnectionStatus : 0;
                UpdateUIControls(_interParameters);
                UpdateConnectionsStatus(status);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Counts as connected only when a context exists and its ConnectionStatus is exactly
        /// paired; any other status gives false. Most command senders and button states depend on
        /// this.
        /// </summary>
        private bool GetConnected()
        {
            bool connected = false;

            if ((_interParameters != null) && (_interParameters.ConnectionStatus == ILoggerDescription.ConnectionStatus.paired))
            {
                connected = true;
            }

            return connected;
        }

        #endregion Handlers: OnConnectionsStatusChangedHandler

        #region Handlers: OnMainWndUpdateHandler

        /// <summary>
        /// Refreshes the header signal icon, the SIM holders and controls, and the labels for the
        /// current GSM command, then redraws the test rows. Each label is computed in its own try
        /// block, so a value that cannot be converted falls back to the N/A text without stopping
        /// the later labels.
        /// </summary>
        public void OnUpdateASTParametersHandler(object sender, EventArgs e)
        {
            try
            {
                int sim;
                int simCount = 0;
                string displayString = "";
                string nAString;

                // Reads the modem data through the context with no null check; if the context is
                // missing, this throws and the outer catch shows the warning box.
                ModemDevice_Data modemData = _interParameters.MainManager.ModemDevice.Data;
                ModemDevice_Status modemStatus = modemData.Status;

                // Taken once, so every label in this pass uses the same connected value.
                bool connected = GetConnected();

                nAString = StringProvider.GetString("WindowCategoriesCommon2_EmptyValue");

                WindowCategoriesCommon2.SetSignalStrengthIcon(imageHeaderSignalStrength, labelHeaderSignalStrengthValue, modemData, connected);

                // Counts the SIMs whose Active value is above zero; the holder visibility below
                // depends on this count.
                for (sim = 0; sim < modemData.Settings.Sim.Length; sim++)
                {
                    if (modemData.Settings.Sim[sim].Active > 0)
                    {
                        simCount++;
                    }
                }

                // A holder is shown when its own SIM is active or when no SIM is active. The
                // exchange holder is shown only when both or neither are active. Example: Sim[0]
                // active and Sim[1] inactive gives simCount 1, so SIM1 is visible and the exchange
                // and SIM2 holders are collapsed.
                SIM1Holder.Visibility = (modemData.Settings.Sim[0].Active > 0 || simCount == 0) ?
                    Visibility.Visible : Visibility.Collapsed;
                SIMExchangeHolder.Visibility = (simCount == 2 || simCount == 0) ? Visibility.Visible : Visibility.Collapsed;
                SIM2Holder.Visibility = (modemData.Settings.Sim[1].Active > 0 || simCount == 0) ?
                    Visibility.Visible : Visibility.Collapsed;

                // If _sim1Ctrl is null, or its update throws, the empty catch keeps the failure
                // local, so SIM2 and the GSM labels are still updated.
                try
                {
                    _sim1Ctrl.Settings = modemData.Settings;
                    _sim1Ctrl.Status = modemData.Status;
                    _sim1Ctrl.UpdateData();
                }
                catch (Exception exceptionSim1Updating)
                {
                }

                try
                {
                    _sim2Ctrl.Settings = modemData.Settings;
                    _sim2Ctrl.Status = modemData.Status;
                    _sim2Ctrl.UpdateData();
                }
                catch (Exception exceptionSim2Updating)
                {
                }

                try
                {
                    // The raw task byte is cast to the enum and turned into text only while
                    // connected; otherwise, or if the lookup throws, the N/A text is shown.
                    displayString = connected ? ModemDevice_Status.GetStrGSMCmdTask((ModemDevice_Status.tGSMCmdTask)modemStatus.GsmStatusCmd.Task) :
                        nAString;
                }
                catch (Exception exceptionSim2Updating)
                {
                    displayString = nAString;
                }

                label_GSMCurStat_TaskValue.Content = displayString;

                try
                {
                    // Same pattern as the task label, applied to the command status field.
                    displayString = connected ? ModemDevice_Status.GetStrGSMCmdStatus((ModemDevice_Status.tGSMCmdStatus)modemStatus.GsmStatusCmd.Status) :
                        nAString;
                }
                catch (Exception exceptionSim2Updating)
                {
                    displayString = nAString;
                }

                label_GSMCurStat_StatusValue.Content = displayString;

                try
                {
                    // Same pattern again, for the command result field.
                    displayString = connected ?
                        ModemDevice_Status.GetStrGSMCmdResult((ModemDevice_Status.tGSMCmdResult)modemStatus.GsmStatusCmd.Result) : nAString;
                }
                catch (Exception exceptionSim2Updating)
                {
                    displayString = nAString;
                }

                label_GSMCurStat_ResultValue.Content = displayString;

                try
                {
                    // The colour comes from the raw result whether or not the device is connected.
                    // A value outside the four named results falls to the default branch and is
                    // drawn red, the same as failure.
                    switch ((ModemDevice_Status.tGSMCmdResult)modemStatus.GsmStatusCmd.Result)
                    {
                        case ModemDevice_Status.tGSMCmdResult.wait_tGSMCmdResult: { label_GSMCurStat_ResultValue.Foreground = Brushes.Black; break; }
                        case ModemDevice_Status.tGSMCmdResult.pending_tGSMCmdResult: { label_GSMCurStat_ResultValue.Foreground = Brushes.DarkBlue; break; }
                        case ModemDevice_Status.tGSMCmdResult.success_tGSMCmdResult: { label_GSMCurStat_ResultValue.Foreground = Brushes.DarkGreen; break; }
                        case ModemDevice_Status.tGSMCmdResult.failure_tGSMCmdResult: { label_GSMCurStat_ResultValue.Foreground = Brushes.Red; break; }
                        default: { label_GSMCurStat_ResultValue.Foreground = Brushes.Red; break; }
                    }
                }
                catch (Exception generalException)
                {
                    // do nothing
                }

                try
                {
                    // A stored 0xFF is shown as N/A. Any other value is shown one-based, so a
                    // stored 0 reads "1", and this happens only while connected.
                    if (modemStatus.GsmStatusCmd.Abonent != 0xFF)
                    {
                        displayString = connected ? string.Format("{0}",
                            (modemStatus.GsmStatusCmd.Abonent + 1).ToString()) : nAString;
                    }
                    else
                    {
                        displayString = nAString;
                    }
                }
                catch (Exception exceptionSim2Updating)
                {
                    displayString = nAString;
                }

                label_GSMCurStat_AbonentValue.Content = displayString;

                try
                {
                    // Same 0xFF rule and one-based display as the abonent label above.
                    if (modemStatus.GsmStatusCmd.Server != 0xFF)
                    {
                        displayString = connected ? string.Format("{0}",
                            (modemStatus.GsmStatusCmd.Server + 1).ToString()) : nAString;
                    }
                    else
                    {
                        displayString = nAString;
                    }
                }
                catch (Exception exceptionSim2Updating)
                {
                    displayString = nAString;
                }

                label_GSMCurStat_ServerValue.Content = displayString;

                try
                {
                    // Attempt has no 0xFF special case: a stored 0 displays as "1" and a stored 2
                    // as "3".
                    displayString = connected ? string.Format("{0}",
                        (modemStatus.GsmStatusCmd.Attempt + 1).ToString()) : nAString;
                }
                catch (Exception exceptionSim2Updating)
                {
                    displayString = nAString;
                }

                label_GSMCurStat_AttemptValue.Content = displayString;

                // Uses the raw field even when disconnected: 0 draws black and any other value
                // draws red, while the text may show N/A.
                if (modemStatus.GsmStatusCmd.Attempt == 0)
                {
                    label_GSMCurStat_AttemptValue.Foreground = Brushes.Black;
                }
                else
                {
                    label_GSMCurStat_AttemptValue.Foreground = Brushes.Red;
                }

                // Redraws the test rows after the header labels, so the button states also follow
                // the new status.
                UpdateUIControls(_interParameters);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        #endregion Handlers: OnMainWndUpdateHandler

        #region Handlers: OnWritingChanged

        /// <summary>
        /// Redraws the rows because the activate buttons are enabled only while no write is active,
        /// and that flag changes with this event.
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
                System.Windows.MessageBox.Show(ex.Message, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        #endregion Handlers: OnWritingChanged

        #region Handlers: OnWritingCompletedNotifier

        /// <summary>
        /// Acts only when the EventArgs is exactly an InterParameters (checked by exact type, not
        /// by inheritance) and the write was started by this window. Completions of writes started
        /// by other windows are ignored.
        /// </summary>
        public void OnWritingCompletedNotifier(object sender, EventArgs e)
        {
            try
            {
                if (e.GetType() == typeof(InterParameters))
                {
                    InterParameters interParameters = e as InterParameters;

                    if (ReferenceEquals(interParameters.Params4WriteCaller, this))
                    {
                        OnWriteCompleted(interParameters);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Updates the flowmeter row only when a memory map is present and the state is start or
        /// stop. Idle and running notifications pass through without changing the row here, even
        /// though OnReadFlowmeter has cases for them.
        /// </summary>
        public void OnReadFlowmeterNotifier(object sender, EventArgs e)
        {
            try
            {
                if (e.GetType() == typeof(InterParameters))
                {
                    InterParameters interParameters = e as InterParameters;

                    if (interParameters.SlaveMeoryMap != null)
                    {
                        if ((interParameters.OperationState == MainWindow.tState.start_state) ||
                            (interParameters.OperationState == MainWindow.tState.stop_state))
                        {
                            OnReadFlowmeter(interParameters.OperationState, interParameters.OperationResult, interParameters.SlaveMeoryMap);
                            UpdateUIControls(interParameters);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        //-----------------------------------------------------------------------------
        private void OnReadFlowmeter(MainWindow.tState operstate, bool result, ModemDevice_MemoryMap slaveMemoryMap)
        {
            try
            {
                // Maps the operation state to the flowmeter row's Result: idle gives 0, start and
                // running give 1, and stop gives 2 on success or 3 on failure. A state outside
                // these four leaves the previous Result in place.
                switch (operstate)
                {
                    case MainWindow.tState.idle_state: _readModemStatus.Result = 0; break;
                    case MainWindow.tState.start_state: _readModemStatus.Result = 1; break;
                    case MainWindow.tState.running_state: _readModemStatus.Result = 1; break;
                    case MainWindow.tState.stop_state: _readModemStatus.Result = result ? (byte)2 : (byte)3; break;
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        //-----------------------------------------------------------------------------
        private void OnWriteCompleted(InterParameters interParameters)
        {

        }

        #endregion Handlers: OnWritingCompletedNotifier

        #region Handlers: OnAppSettingsChangedHandler

        public void OnAppSettingsChangedHandler(object sender, EventArgs e)
        {
            try
            {
                InterParameters interParameters = _interParameters;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        #endregion Handlers: OnAppSettingsChangedHandler

        #region UI

        /// <summary>
        /// The connection text logic lives in MainWindow's static helper; this window only supplies
        /// its own Label_MainInfo as the target.
        /// </summary>
        private void UpdateConnectionsStatus(ILoggerDescription.ConnectionStatus status)
        {
            MainWindow.UpdateConnectionsStatus(status, _interParameters, Label_MainInfo);
        }

        private void OnLanguageChanged(object sender, EventArgs e)
        {
            // When no context is set, enum value 0 is passed, as in
            // OnConnectionsStatusChangedHandler.
            UpdateConnectionsStatus(_interParameters != null ? _interParameters.ConnectionStatus : 0);
            UpdateUIControls(_interParameters);
        }

        private void listViewParams_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        #endregion UI

        #region Visibility event / Timers

        private void GridContent_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // The assignment inside the condition stores the new visibility first. The redraw
                // runs only when the grid becomes visible, so content that is being hidden is not
                // refreshed.
                if (_mainCtrlIsVisible = ((UIElement)sender).IsVisible)
                {
                    UpdateUIControls(_interParameters);
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        #endregion Visibility event / Timers

        #region Handlers: Window_Closed

        private void Window_Closed(object sender, EventArgs e)
        {

        }

        #endregion Handlers: Window_Closed

        #region Timer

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

        #endregion Timer

        #region Handlers: OnClearDataNotifier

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

        #endregion Handlers: OnClearDataNotifier

        #region Controls Send command

        /// <summary>
        /// Serialises the command into a fresh buffer of ModemDevice_ServiceCmd.Size bytes. It
        /// pairs the buffer with the device's ServiceCmd parameter descriptor and publishes a
        /// request with that one entry. It returns right after the hand-off and does not wait for
        /// the write to finish.
        /// </summary>
        private void SendServiceCmd(ModemDevice_ServiceCmd cmd)
        {
            try
            {
                byte[] buffer;

                if ((buffer = new byte[ModemDevice_ServiceCmd.Size]) != null)
                {
                    Modem.ModemDevice_ParamsDescr.Param param = null;

                    // Looks up the descriptor by its public type, so the write targets the
                    // ServiceCmd parameter whatever its position in the device data.
                    param = _interParameters.MainManager.ModemDevice.Data.GetParam(Modem.ModemDevice_ParamsDescr.Param.tPublicType.ServiceCmd);
                    cmd.ToBuffer(buffer, 0, _interParameters.MainManager);

                    // The request object is shared across commands, so it is emptied before the
                    // new entry is added; otherwise earlier entries would go out with this one.
                    _writeDataParams.Clear();

                    _writeDataParams.Sender = this;
                    _writeDataParams.Context = null;
                    _writeDataParams.Params4Write.Add(new Modem.ModemDevice.ModemDevice_WriteData(param, buffer));

                    // Assigning Params4Write is the only hand-off to the modem device in this
                    // window; the same instance is assigned again on every command.
                    _interParameters.MainManager.ModemDevice.Params4Write = _writeDataParams;
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Draws one test row. Column 5 shows the command status in grey. Column 4 shows the result
        /// in a colour chosen from the result. buttonCheck is enabled according to the result, and
        /// buttonExtra according to the connection, the write state and the task state.
        /// </summary>
        private void UpdateUIControls_OneControl(OneItemTestControl ctrl, ModemDevice_Status.ServCmdStatus cmdStatus, bool connected, string exception_str)
        {
            bool checkButtonEnabled = false;
            string str_cmdStatus = "";
            string str_cmdResult = "";

            // When disconnected, both columns show the fallback text passed in by the caller
            // instead of decoded values.
            str_cmdStatus = connected ? ModemDevice_Status.GetStrGSMCmdStatus((ModemDevice_Status.tGSMCmdStatus)cmdStatus.Status) : exception_str;
            str_cmdResult = connected ? ModemDevice_Status.GetStrGSMCmdResult((ModemDevice_Status.tGSMCmdResult)cmdStatus.Result) : exception_str;

            ctrl.labelCol5.Content = str_cmdStatus;
            ctrl.labelCol5.Foreground = Brushes.DarkGray;

            ctrl.labelCol4.Content = str_cmdResult;

            // The check button is disabled while a result is pending, so a test cannot be launched
            // again until it resolves. With any other result it follows the connection state.
            switch ((ModemDevice_Status.tGSMCmdResult)cmdStatus.Result)
            {
                case ModemDevice_Status.tGSMCmdResult.wait_tGSMCmdResult:
                    {
                        ctrl.labelCol4.Foreground = Brushes.Black;
                        ctrl.buttonCheck.IsEnabled = connected;
                        break;
                    }
                case ModemDevice_Status.tGSMCmdResult.pending_tGSMCmdResult:
                    {
                        ctrl.labelCol4.Foreground = Brushes.DarkBlue;
                        ctrl.buttonCheck.IsEnabled = false;
                        break;
                    }
                case ModemDevice_Status.tGSMCmdResult.success_tGSMCmdResult:
                    {
                        ctrl.labelCol4.Foreground = Brushes.DarkGreen;
                        ctrl.buttonCheck.IsEnabled = connected;
                        break;
                    }
                case ModemDevice_Status.tGSMCmdResult.failure_tGSMCmdResult:
                    {
                        ctrl.labelCol4.Foreground = Brushes.Red;
                        ctrl.buttonCheck.IsEnabled = connected;
                        break;
                    }
                default:
                    {
                        ctrl.labelCol4.Foreground = Brushes.Red;
                        ctrl.buttonCheck.IsEnabled = connected;
                        break;
                    }
            }

            // buttonExtra is enabled only when the device is connected, no write is in progress
            // and the modem device is not assigned to a task. Callers reach this method only after
            // settings were loaded, which requires a non-null context.
            if (connected && !_interParameters.WritingActive && !_interParameters.MainManager.ModemDevice.Assigned4Task)
            {
                checkButtonEnabled = true;
            }

            ctrl.buttonExtra.IsEnabled = checkButtonEnabled;
        }

        private void UpdateUIControls(InterParameters interParameters)
        {
            int idx;
            int iAbonent;

            OneItemTestControl[] servers;

            ModemDevice_Settings settings = null;
            ModemDevice_Status status = null;
            ModemDevice_Data data = null;

            ModemDevice_Status.ServCmdStatus cmdStatus;

            ILoggerDescription.ConnectionStatus connectionStatus = ILoggerDescription.ConnectionStatus.disconnected;

            // Without a context the rows are drawn as disconnected.
            if (_interParameters != null)
            {
                connectionStatus = _interParameters.ConnectionStatus;
            }

            bool updateActive = false;

            ModemDevice_Settings.ModemDevice_Settings_Abonent abonent;

            string str_Undefined = "---";
            string str_NotAvailable;

            bool connected = false;

            if ((connectionStatus == ILoggerDescription.ConnectionStatus.paired) && (_interParameters != null))
            {
                updateActive = _interParameters.WritingActive;
            }

            connected = GetConnected();
            // The localized N/A text goes to the row columns when disconnected; str_Undefined
            // ("---") is used only for an empty phone number or time server address.
            str_NotAvailable = StringProvider.GetString("WindowCategoriesCommon2_EmptyValue");

            // Row order matters: array index idx is the server index sent by the click handlers
            // and selects the status slot below.
            OneItemTestControl[] A1_servers = new OneItemTestControl[]
            {
                ctrlAbonent1Server1,
                ctrlAbonent1Server2,
                ctrlAbonent1Server3
            };
            OneItemTestControl[] A2_servers = new OneItemTestControl[]
            {
                ctrlAbonent2Server1,
                ctrlAbonent2Server2,
                ctrlAbonent2Server3
            };

            // Settings and status come from the same data object, so whenever settings is non-null
            // below, status is too.
            if (_interParameters != null)
            {
                data = _interParameters.MainManager.ModemDevice.Data;
                settings = data.Settings;
                status = data.Status;
            }

            for (iAbonent = 0; iAbonent < 2; iAbonent++)
            {
                servers = iAbonent == 0 ? A1_servers : A2_servers;

                for (idx = 0; idx < servers.Length; idx++)
                {
                    // Captions are rewritten on every pass, so a language change takes effect at
                    // the next redraw.
                    servers[idx].labelCol1.Content = string.Format("{0} {1}:",
                        StringProvider.GetString("WindowCategoriesLaunching_TestAbonent_Server"), (idx + 1).ToString());
                    servers[idx].ButtonCheck.Content = string.Format("{0}",
                        StringProvider.GetString("WindowCategoriesLaunching_TestAbonent_CheckOut"));

                    servers[idx].ButtonExtra.Visibility = Visibility.Visible;

                    // ActiveServerWait holds one 4-bit server index per abonent: bits 0-3 for
                    // abonent 1 and bits 4-7 for abonent 2. The matching row's activate button
                    // turns light green. Example: 0x12 gives (0x12 >> 0) & 0x0F = 2, the third row
                    // of abonent 1, and (0x12 >> 4) & 0x0F = 1, the second row of abonent 2.
                    servers[idx].ButtonExtra.Background = ((status != null) && (((status.ActiveServerWait >> (iAbonent * 4)) & 0x0F) == idx)) ?
                        Brushes.LightGreen : servers[idx].ButtonCheck.Background;

                    if (settings != null)
                    {
                        abonent = settings.Abonent[iAbonent];

                        if (abonent.Active)
                        {
                            // A row shows Url:Port only when its abonent is active and the
                            // server's SERVER_ACTIVE_FLAG bit is set. Otherwise it shows the "not
                            // in use" text in grey, whatever the connection state.
                            if ((abonent.Server[idx].Flags & ModemDevice_Settings.ModemDevice_Settings_Abonent.ModemDevice_Settings_Server.SERVER_ACTIVE_FLAG) != 0)
                            {
                                servers[idx].labelCol2.Content = string.Format("{0}:{1}",
                                    abonent.Server[idx].Url, abonent.Server[idx].Port.ToString());
                                servers[idx].labelCol2.Foreground = connected ? Brushes.DarkGreen : Brushes.DarkGray;
                            }
                            else
                            {
                                servers[idx].labelCol2.Content = string.Format("{0}",
                                    StringProvider.GetString("WindowCategoriesLaunching_TestAbonent_NotInUse"));
                                servers[idx].labelCol2.Foreground = Brushes.DarkGray;
                            }
                        }
                        else
                        {
                            servers[idx].labelCol2.Content = string.Format("{0}",
                                StringProvider.GetString("WindowCategoriesLaunching_TestAbonent_NotInUse"));
                            servers[idx].labelCol2.Foreground = Brushes.DarkGray;
                        }

                        // Status slots 0-5 belong to the six server rows, with abonent 1 in slots
                        // 0-2 and abonent 2 in slots 3-5. For example, abonent 2 server 2
                        // (iAbonent 1, idx 1) reads slot 3*1+1 = 4. Slots 6, 7 and 8 are used
                        // below for SMS, clock sync and the pressure sensor.
                        cmdStatus = status.CmdServStatus[(servers.Length * iAbonent) + idx];
                        UpdateUIControls_OneControl(servers[idx], cmdStatus, connected, str_NotAvailable);
                    }
                }
            }

            // === SMS ===

            ctrTestSendSMS.labelCol1.Content = string.Format("{0}:",
                        StringProvider.GetString("WindowCategoriesLaunching_TestAbonent_Phone"));

            if (settings != null)
            {
                // A null or empty phone number shows "---" in grey rather than the N/A text; a set
                // number turns green only while connected.
                if ((settings.SMS.PhoneNumber != null) && !settings.SMS.PhoneNumber.Equals(""))
                {
                    ctrTestSendSMS.labelCol2.Content = string.Format("{0}", settings.SMS.PhoneNumber);
                    ctrTestSendSMS.labelCol2.Foreground = connected ? Brushes.DarkGreen : Brushes.DarkGray;
                }
                else
                {
                    ctrTestSendSMS.labelCol2.Content = string.Format("{0}", str_Undefined);
                    ctrTestSendSMS.labelCol2.Foreground = Brushes.DarkGray;
                }

                // Slot 6 holds the SMS test status.
                cmdStatus = status.CmdServStatus[6];
                UpdateUIControls_OneControl(ctrTestSendSMS, cmdStatus, connected, str_NotAvailable);
            }


            ctrTestClockSync.labelCol1.Content = string.Format("{0}:",
                        StringProvider.GetString("WindowCategoriesLaunching_TestAbonent_Server"));

            if (settings != null)
            {
                // Same rule as the phone number: an empty or null address shows "---". Otherwise
                // Url:Port is shown, as for the server rows.
                if ((settings.SntpServer.Url != null) && !settings.SntpServer.Url.Equals(""))
                {
                    ctrTestClockSync.labelCol2.Content = string.Format("{0}:{1}",
                         settings.SntpServer.Url, settings.SntpServer.Port.ToString());
                    ctrTestClockSync.labelCol2.Foreground = connected ? Brushes.DarkGreen : Brushes.DarkGray;
                }
                else
                {
                    ctrTestClockSync.labelCol2.Content = string.Format("{0}", str_Undefined);
                    ctrTestClockSync.labelCol2.Foreground = Brushes.DarkGray;
                }

                // Slot 7 holds the clock sync status.
                cmdStatus = status.CmdServStatus[7];
                UpdateUIControls_OneControl(ctrTestClockSync, cmdStatus, connected, str_NotAvailable);
            }

            ctrTestFlowmeter.labelCol1.Content = string.Format("{0}:",
                StringProvider.GetString("WindowCategoriesLaunching_TestAbonent_Params"));

            if (settings != null)
            {
                // The raw baud rate setting is cast to the enum, and GetBaudRateValue turns it
                // into display text after the fixed interface name.
                ctrTestFlowmeter.labelCol2.Content = string.Format("{0} {1}",
                    "RS-485", ModemDevice_Settings.GetBaudRateValue((ModemDevice_Settings.tBaudRate)settings.Rs485.BaudRate));
                ctrTestFlowmeter.labelCol2.Foreground = connected ? Brushes.DarkGreen : Brushes.DarkGray;

                // The flowmeter row is the only row fed from this window's own _readModemStatus
                // instead of a device status slot.
                cmdStatus = _readModemStatus;
                UpdateUIControls_OneControl(ctrTestFlowmeter, cmdStatus, connected, str_NotAvailable);
            }

            ctrTestPSensor.labelCol1.Content = string.Format("{0}:",
                StringProvider.GetString("WindowCategoriesLaunching_TestAbonent_Params"));

            if (settings != null)
            {
                ctrTestPSensor.labelCol2.Content = string.Format("{0}",
                    "1Wire");
                ctrTestPSensor.labelCol2.Foreground = connected ? Brushes.DarkGreen : Brushes.DarkGray;

                // Slot 8 holds the pressure sensor status.
                cmdStatus = status.CmdServStatus[8];
                UpdateUIControls_OneControl(ctrTestPSensor, cmdStatus, connected, str_NotAvailable);
            }

            if (_interParameters != null)
            {
                bool psensorEnable = false;
                // Bit 0 of Dp1Conf marks the pressure sensor input as configured. testPSensor
                // checks the same bit.
                if ((data.Settings.Inputs.Dp1Conf & 0x01) != 0)
                {
                    psensorEnable = true;
                }
                // & binds tighter than ?:, so both conditions must be true for the panel to show.
                // The non-short-circuit & also means IsEnabled_PSensor is called even when
                // psensorEnable is false.
                panelPSensor.Visibility = MainWindow.IsEnabled_PSensor(_interParameters.MainManager.ModemDevice.Data.ManufData.Manuf) & psensorEnable ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                // Without a context the panel is Hidden rather than Collapsed, so its layout space
                // stays reserved.
                panelPSensor.Visibility = System.Windows.Visibility.Hidden;
            }

            // The SIM switch button depends only on the connection state, not on the write or task
            // state that gates the activate buttons.
            buttonSwitchActiveSIM.IsEnabled = connected;
        }

        /// <summary>
        /// Indices are zero-based; each of the six click handlers below passes the fixed (abonent,
        /// server) pair of its row.
        /// </summary>
        private void OnButtonServerCheck(int abonent, int server)
        {
            connectServer(abonent, server);
        }

        private void buttonCheck_Abonent1Server1Click(object sender, RoutedEventArgs e)
        {
            OnButtonServerCheck(0, 0);
        }

        private void buttonCheck_Abonent1Server2Click(object sender, RoutedEventArgs e)
        {
            OnButtonServerCheck(0, 1);
        }

        private void buttonCheck_Abonent1Server3Click(object sender, RoutedEventArgs e)
        {
            OnButtonServerCheck(0, 2);
        }

        private void buttonCheck_Abonent2Server1Click(object sender, RoutedEventArgs e)
        {
            OnButtonServerCheck(1, 0);
        }

        private void buttonCheck_Abonent2Server2Click(object sender, RoutedEventArgs e)
        {
            OnButtonServerCheck(1, 1);
        }

        private void buttonCheck_Abonent2Server3Click(object sender, RoutedEventArgs e)
        {
            OnButtonServerCheck(1, 2);
        }

        /// <summary>
        /// Uses the same zero-based (abonent, server) pairs as the check buttons, but is reached
        /// through each row's buttonExtra.
        /// </summary>
        private void OnButtonServerActivate(int abonent, int server)
        {
            activateServer(abonent, server);
        }

        private void buttonActivate_Abonent1Server1Click(object sender, RoutedEventArgs e)
        {
            OnButtonServerActivate(0, 0);
        }

        private void buttonActivate_Abonent1Server2Click(object sender, RoutedEventArgs e)
        {
            OnButtonServerActivate(0, 1);
        }

        private void buttonActivate_Abonent1Server3Click(object sender, RoutedEventArgs e)
        {
            OnButtonServerActivate(0, 2);
        }

        private void buttonActivate_Abonent2Server1Click(object sender, RoutedEventArgs e)
        {
            OnButtonServerActivate(1, 0);
        }

        private void buttonActivate_Abonent2Server2Click(object sender, RoutedEventArgs e)
        {
            OnButtonServerActivate(1, 1);
        }

        private void buttonActivate_Abonent2Server3Click(object sender, RoutedEventArgs e)
        {
            OnButtonServerActivate(1, 2);
        }

        private void buttonCheck_SMSClick(object sender, RoutedEventArgs e)
        {
            sendSms();
        }

        private void buttonCheck_ClockSyncClick(object sender, RoutedEventArgs e)
        {
            clockSync();
        }

        private void buttonCheck_FlowmeterClick(object sender, RoutedEventArgs e)
        {
            readFlowmeter();
        }

        private void buttonCheck_PSensorClick(object sender, RoutedEventArgs e)
        {
            testPSensor();
        }
        #endregion Controls Send command

        #region Init & function handlers

        /// <summary>
        /// Wires buttonCheck on all ten rows to its test. buttonExtra is wired for the six server
        /// rows only, where it sends the activate command.
        /// </summary>
        private void InitControls()
        {
            ctrlAbonent1Server1.buttonCheck.Click += new System.Windows.RoutedEventHandler(buttonCheck_Abonent1Server1Click);
            ctrlAbonent1Server2.buttonCheck.Click += new System.Windows.RoutedEventHandler(buttonCheck_Abonent1Server2Click);
            ctrlAbonent1Server3.buttonCheck.Click += new System.Windows.RoutedEventHandler(buttonCheck_Abonent1Server3Click);
            ctrlAbonent2Server1.buttonCheck.Click += new System.Windows.RoutedEventHandler(buttonCheck_Abonent2Server1Click);
            ctrlAbonent2Server2.buttonCheck.Click += new System.Windows.RoutedEventHandler(buttonCheck_Abonent2Server2Click);
            ctrlAbonent2Server3.buttonCheck.Click += new System.Windows.RoutedEventHandler(buttonCheck_Abonent2Server3Click);

            ctrlAbonent1Server1.buttonExtra.Click += new System.Windows.RoutedEventHandler(buttonActivate_Abonent1Server1Click);
            ctrlAbonent1Server2.buttonExtra.Click += new System.Windows.RoutedEventHandler(buttonActivate_Abonent1Server2Click);
            ctrlAbonent1Server3.buttonExtra.Click += new System.Windows.RoutedEventHandler(buttonActivate_Abonent1Server3Click);
            ctrlAbonent2Server1.buttonExtra.Click += new System.Windows.RoutedEventHandler(buttonActivate_Abonent2Server1Click);
            ctrlAbonent2Server2.buttonExtra.Click += new System.Windows.RoutedEventHandler(buttonActivate_Abonent2Server2Click);
            ctrlAbonent2Server3.buttonExtra.Click += new System.Windows.RoutedEventHandler(buttonActivate_Abonent2Server3Click);

            ctrTestSendSMS.buttonCheck.Click += new System.Windows.RoutedEventHandler(buttonCheck_SMSClick);
            ctrTestClockSync.buttonCheck.Click += new System.Windows.RoutedEventHandler(buttonCheck_ClockSyncClick);
            ctrTestFlowmeter.buttonCheck.Click += new System.Windows.RoutedEventHandler(buttonCheck_FlowmeterClick);
            ctrTestPSensor.buttonCheck.Click += new System.Windows.RoutedEventHandler(buttonCheck_PSensorClick);

        }

        /// <summary>
        /// Sends a connect command only while paired. The abonent chooses the command code, the
        /// zero-based server index goes in UShort and 5000 in ULong. An abonent other than 0 or 1
        /// matches no case and leaves Cmd as Clear() set it.
        /// </summary>
        private void connectServer(int abonent, int server)
        {
            try
            {
                if (_interParameters != null && _interParameters.ConnectionStatus == ILoggerDescription.ConnectionStatus.paired)
                {
                    if (_interParameters != null)
                    {
                        ModemDevice_ServiceCmd cmd = new ModemDevice_ServiceCmd();
                        cmd.Clear();

                        switch (abonent)
                        {
                            case 0: cmd.Cmd = (ushort)ModemDevice_ServiceCmd.tServiceCmdCode.connect_abonent1_service_cmd; break;
                            case 1: cmd.Cmd = (ushort)ModemDevice_ServiceCmd.tServiceCmdCode.connect_abonent2_service_cmd; break;
                        }

                        cmd.UShort = (ushort)server;
                        cmd.ULong = 5000;

                        SendServiceCmd(cmd);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Here UShort carries the abonent and ULong the server index. connectServer, by contrast,
        /// puts the server index in UShort.
        /// </summary>
        private void activateServer(int abonent, int server)
        {
            try
            {
                if (_interParameters != null && _interParameters.ConnectionStatus == ILoggerDescription.ConnectionStatus.paired)
                {
                    if (_interParameters != null)
                    {
                        ModemDevice_ServiceCmd cmd = new ModemDevice_ServiceCmd();
                        cmd.Clear();

                        cmd.Cmd = (ushort)ModemDevice_ServiceCmd.tServiceCmdCode.set_active_server_service_cmd; cmd.UShort = (ushort)abonent; cmd.ULong = (ushort)server;

                        SendServiceCmd(cmd);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }

        }

        /// <summary>
        /// Sends the SMS test command with only ULong set to 5000; the phone number shown in the
        /// row is not put into the command by this method.
        /// </summary>
        private void sendSms()
        {
            try
            {
                if (_interParameters != null && _interParameters.ConnectionStatus == ILoggerDescription.ConnectionStatus.paired)
                {
                    if (_interParameters != null)
                    {
                        ModemDevice_ServiceCmd cmd = new ModemDevice_ServiceCmd();
                        cmd.Clear();

                        cmd.Cmd = (ushort)ModemDevice_ServiceCmd.tServiceCmdCode.send_sms_text1_service_cmd; cmd.ULong = 5000;

                        SendServiceCmd(cmd);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }

        }

        /// <summary>
        /// ULong carries the tSyncTimeout.def_timeout_period value; no other command field is set.
        /// </summary>
        private void clockSync()
        {
            try
            {
                if (_interParameters != null && _interParameters.ConnectionStatus == ILoggerDescription.ConnectionStatus.paired)
                {
                    if (_interParameters != null)
                    {
                        ModemDevice_ServiceCmd cmd = new ModemDevice_ServiceCmd();
                        cmd.Clear();

                        cmd.Cmd = (ushort)ModemDevice_ServiceCmd.tServiceCmdCode.sync_clock_service_cmd; cmd.ULong = (uint)ModemDevice_ServiceCmd.tSyncTimeout.def_timeout_period;

                        SendServiceCmd(cmd);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }

        }

        /// <summary>
        /// Sends no service command. It refuses while GsmOn is nonzero. Otherwise it sets the
        /// device's ReadFlowmeter flag, sets the local Result to 1 and redraws at once, so the
        /// check button reflects the new state before any notification arrives.
        /// </summary>
        private void readFlowmeter()
        {
            try
            {
                if (_interParameters != null && _interParameters.ConnectionStatus == ILoggerDescription.ConnectionStatus.paired)
                {
                    // A nonzero GsmOn blocks the read: an information box is shown and nothing
                    // changes in the device or the row.
                    if (_interParameters.MainManager.ModemDevice.Data.Status.GsmOn > 0)
                    {
                        System.Windows.MessageBox.Show(StringProvider.GetString("ModbusASTException_gsm_task_active_error_modbus"),
                            StringProvider.GetString("MessageBoxes_Information"), MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }
                    _interParameters.MainManager.ModemDevice.ReadFlowmeter = true;
                    _readModemStatus.Result = 1;
                    UpdateUIControls(_interParameters);
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void testPSensor()
        {
            try
            {
                if (_interParameters != null && _interParameters.ConnectionStatus == ILoggerDescription.ConnectionStatus.paired)
                {
                    if (_interParameters != null)
                    {
                        // The timeout check applies only when the sensor input is configured (bit
                        // 0 of Dp1Conf). With that bit clear, the command is sent even if
                        // ToutPMeas is 0.
                        if (((_interParameters.MainManager.ModemDevice.Data.Settings.Inputs.Dp1Conf & 0x01) != 0) &&
                            (_interParameters.MainManager.ModemDevice.Data.Settings.Inputs.ToutPMeas == 0))
                        {
                            System.Windows.MessageBox.Show(StringProvider.GetString("psensor_timeoutMustNotBeZero"),
                                StringProvider.GetString("MessageBoxes_Information"), MessageBoxButton.OK, MessageBoxImage.Information);
                            return;
                        }
                        ModemDevice_ServiceCmd cmd = new ModemDevice_ServiceCmd();
                        cmd.Clear();

                        cmd.Cmd = (ushort)ModemDevice_ServiceCmd.tServiceCmdCode.update_pressure_service_cmd;

                        SendServiceCmd(cmd);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        #endregion Init & function handlers


        /// <summary>
        /// Sends the SIM switch command with no parameters. It uses GetConnected, which checks the
        /// same paired condition the other senders check inline.
        /// </summary>
        private void buttonSwitchActiveSIM_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_interParameters != null && GetConnected())
                {
                    if (_interParameters != null)
                    {
                        ModemDevice_ServiceCmd cmd = new ModemDevice_ServiceCmd();
                        cmd.Clear();

                        cmd.Cmd = (ushort)ModemDevice_ServiceCmd.tServiceCmdCode.switch_active_sim_service_cmd;

                        SendServiceCmd(cmd);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, CommonNamespace.StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}
