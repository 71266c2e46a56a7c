/*
 * Drives a WPF window that reads a device register, shows its records in a list view and exports
 * them to a CSV file. Button handlers never talk to the device directly. They set request flags or
 * a write-parameter object on MainManager.ModemDevice, reached through the InterParameters
 * property, and they do nothing while that property is null. Results come back through the public
 * Notifier and Handler methods, which accept only an InterParameters instance as the event
 * argument. Those methods then update labels, the bound record collection and button states.
 * UpdateUIControls is the one place that sets button enabling, and it runs after connection,
 * writing and read-progress changes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using CommonNamespace;

namespace BelmeRex
{
    /// <summary>
    /// Interaction logic for WindowCategoriesRegister.xaml
    /// </summary>
    public partial class WindowCategoriesRegister : Window
    {
        /// <summary>
        /// Reached only through the InterParameters property. While it is null, every handler
        /// treats the window as disconnected and UpdateUIControls disables every device button
        /// except Save.
        /// </summary>
        Source.InterParameters _interParameters = null;

        /// <summary>
        /// Set from the content grid's IsVisible value each time that visibility changes.
        /// </summary>
        bool _mainCtrlIsVisible = false;
        /// <summary>
        /// True while a register read is in progress, as reported by OnReadRegisterProcess. It
        /// alone enables the Stop button, and a disconnect forces it back to false.
        /// </summary>
        bool _readingRegister = false;

        MainWindow _mainWnd = null;

        /// <summary>
        /// Backs the list view: its Array is the ItemsSource, so Add and Clear on this object are
        /// what the user sees. Full and partial reads clear it, OnReadRegister appends to it, and
        /// SaveRegisterToCsv walks it in order.
        /// </summary>
        Modem.ModemDevice_RegisterRecordParserArray _registerRecords = null;

        internal Source.InterParameters InterParameters
        {
            get { return _interParameters; }
            set { _interParameters = value; }
        }


        /// <summary>
        /// One instance is reused for every service command. SendServiceCmd clears and refills it,
        /// then hands this same object to the device as Params4Write.
        /// </summary>
        Modem.ModemDevice.ModemDevice_WriteDataParams _writeDataParams = new Modem.ModemDevice.ModemDevice_WriteDataParams();


        public WindowCategoriesRegister(MainWindow mainWnd)
        {
            _mainWnd = mainWnd;
            _registerRecords = new Modem.ModemDevice_RegisterRecordParserArray();

            // InitializeComponent must run first, since the named controls used below are null
            // until it has built the XAML tree.
            InitializeComponent();
            listViewRegisterRecords.ItemsSource = _registerRecords.Array;

            // Detaches the window's content from its logical tree so the element can be given
            // another parent; WPF refuses to add an element that still has a logical parent.
            this.RemoveLogicalChild(this.Content);
            // The handler is attached to a static event, so App keeps a reference to this window
            // from here on.
            App.LanguageChanged += new EventHandler(OnLanguageChanged);
            // _interParameters is still null here. This leaves Read, Clear, Update-info, Partial
            // and Stop disabled, with only Save enabled.
            UpdateUIControls(_interParameters);

            // The loopback and index rows start hidden. OnReadAsyncArchInfo fills their values,
            // but nothing in this class makes them visible again.
            static_regInfo_LoopbackName.Visibility = Visibility.Hidden;
            static_regInfo_LoopbackValue.Visibility = Visibility.Hidden;
            static_regInfo_IndexName.Visibility = Visibility.Hidden;
            static_regInfo_IndexValue.Visibility = Visibility.Hidden;
        }

         

        public Grid CategoriesContent
        {
            get { return GridContent; }
        }


        /// <summary>
        /// Reacts to a connection change: a disconnect cancels the local reading state, then button
        /// states and the status label are refreshed. A null InterParameters is reported as
        /// disconnected.
        /// </summary>
        public void OnConnectionsStatusChangedHandler(object sender, EventArgs e)
        {
            try
            {
                if (_interParameters != null)
                {
                    switch (_interParameters.ConnectionStatus)
                    {
						case ILoggerDescription.ConnectionStatus.disconnected:
                        {
                                // Stop is enabled only by _readingRegister, so clearing it here
                                // disables Stop once the link is gone.
                                _readingRegister = false;
                            break;
                        }
                        case ILoggerDescription.ConnectionStatus.paired:
                        {
                            break;
                        }
                    }
                }

                UpdateUIControls(_interParameters);
                UpdateConnectionsStatus(_interParameters != null ? _interParameters.ConnectionStatus : ILoggerDescription.ConnectionStatus.disconnected);
            }
            catch (Exception exc)
            {

            }
        }

        public void OnUpdateASTParametersHandler(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Refreshes the buttons, since WritingActive is one of the conditions UpdateUIControls
        /// checks.
        /// </summary>
        public void OnWritingChangedHandler(object sender, EventArgs e)
        {
            try
            {
                UpdateUIControls(_interParameters);
            }
            catch (Exception exc)
            {

            }
        }

        /// <summary>
        /// Forwards a write completion only when the event argument is exactly InterParameters and
        /// its Params4WriteCaller is this window. Completions of writes requested by other callers
        /// are therefore ignored.
        /// </summary>
        public void OnWritingCompletedNotifier(object sender, EventArgs e)
        {
            try
            {
                
                // An exact type comparison: a subclass of InterParameters would not pass, unlike
                // an is or as test.
                if (e.GetType() == typeof(BelmeRex.Source.InterParameters))
                {
                    BelmeRex.Source.InterParameters val = e as BelmeRex.Source.InterParameters;
                    if (val.Params4WriteCaller == this)
                    {
                        OnWriteCompleted(val);
                    }
                }
            }
            catch (Exception exc)
            {

            }
        }

        /// <summary>
        /// Accepts archive info only when the argument is exactly InterParameters and carries a
        /// non-null AsyncArchInfo.
        /// </summary>
        public void OnReadAsyncArchInfoNotifier(object sender, EventArgs e)
        {
            try
            {

                if (e.GetType() == typeof(BelmeRex.Source.InterParameters))
                {
                    BelmeRex.Source.InterParameters val = e as BelmeRex.Source.InterParameters;
                    if (val.AsyncArchInfo != null)
                    {
                        OnReadAsyncArchInfo(val.AsyncArchInfo);
                    }
                }
            }
            catch (Exception exc)
            {

            }
        }

        /// <summary>
        /// Passes the read-progress state on to OnReadRegisterProcess, which sets _readingRegister
        /// and refreshes the buttons.
        /// </summary>
        public void OnReadRegisterNotifier(object sender, EventArgs e)
        {
            try
            {

                if (e.GetType() == typeof(BelmeRex.Source.InterParameters))
                {
                    BelmeRex.Source.InterParameters val = e as BelmeRex.Source.InterParameters;
                    if (val != null)
                    {
                        OnReadRegisterProcess(val.OperationState);
                    }
                }
            }
            catch (Exception exc)
            {

            }
        }

        /// <summary>
        /// Delivers a batch of register records. A null list is dropped here, before OnReadRegister
        /// would append it.
        /// </summary>
        public void OnReadRegisteRecordsNotifier(object sender, EventArgs e)
        {
            try
            {

                if (e.GetType() == typeof(BelmeRex.Source.InterParameters))
                {
                    BelmeRex.Source.InterParameters val = e as BelmeRex.Source.InterParameters;
                    if (val.RegisterRecords != null)
                    {
                        OnReadRegister(val.RegisterRecords );
                    }
                }
            }
            catch (Exception exc)
            {

            }
        }

        void OnWriteCompleted(BelmeRex.Source.InterParameters interParameters )
        {
           
        }


        public void OnAppSettingsChangedHandler(object sender, EventArgs e)
        {
        }


        private void UpdateConnectionsStatus(ILoggerDescription.ConnectionStatus status)
        {
            // Delegates to the static MainWindow helper, which writes the text for this status
            // into Label_MainInfo.
            MainWindow.UpdateConnectionsStatus(status, _interParameters, Label_MainInfo);
        }

        private void OnLanguageChanged(object sender, System.EventArgs e)
        {
            // Re-renders the status label after a language switch so its text is rebuilt under the
            // new language.
            UpdateConnectionsStatus(_interParameters != null ? _interParameters.ConnectionStatus : ILoggerDescription.ConnectionStatus.disconnected);
        }

        private void listViewParams_SizeChanged(object sender, SizeChangedEventArgs e)
        {
             

        }

        private void GridContent_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // The cast assumes the sender is a Grid. Any other sender makes as return null,
                // and the property access then throws into the message box below.
                _mainCtrlIsVisible = (sender as Grid).IsVisible;
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);

            }
        }


        /// <summary>
        /// Acts only when InterParameters is set; the actual work is left to Main.NewUserPassword.
        /// </summary>
        void OnButtonSetUserPassword()
        {
           if( _interParameters != null)
           {
                _interParameters.Main.NewUserPassword();
            }
        }



        private void Window_Closed(object sender, EventArgs e)
        {

        }

        public void OnMainTimer(object sender, EventArgs e)
        {
        }

        public void OnClearDataNotifier(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Opens the listContextMenu resource on right-button release, but only when exactly one
        /// item is selected.
        /// </summary>
        private void listViewParams_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (sender is ListView)
                {
                    ListView view = sender as ListView;
                    if ((view.SelectedItems.Count == 1) && (view.SelectedItem != null))
                    {
                        // FindResource throws when the key is missing, and the catch below reports
                        // that in a message box.
                        ContextMenu menu = this.FindResource("listContextMenu") as ContextMenu;
                        menu.PlacementTarget = sender as Button;
                        menu.IsOpen = true;
                    }
                }

            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);

            }
        }


        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {

            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);

            }
        }



        /// <summary>
        /// Computes one enable flag for all device-bound buttons. It is true only when paired, no
        /// write is active and the modem device is not assigned to a task. For example, paired with
        /// WritingActive true gives false, so Read, Clear, Update-info and Partial all grey out.
        /// </summary>
        void UpdateUIControls(Source.InterParameters interParameters)
        {
            bool enable_read_filter_params = false;

            if ((_interParameters != null) &&
                (_interParameters.ConnectionStatus == ILoggerDescription.ConnectionStatus.paired) &&
                !_interParameters.WritingActive &&
                !_interParameters.MainManager.ModemDevice.Assigned4Task)
            {
                enable_read_filter_params = true;
            }


            buttonReadRegister.IsEnabled = enable_read_filter_params;
            // Stop ignores connection state and depends only on whether a read is running.
            buttonStopReadRegister.IsEnabled = _readingRegister;
            buttonClearRegister.IsEnabled = enable_read_filter_params;
            // Save stays enabled in every state because it only writes the records already held in
            // memory.
            buttonSaveRegister.IsEnabled = true;

            buttonUpdateRegInfo.IsEnabled = enable_read_filter_params;
            buttonPartialReadout.IsEnabled = enable_read_filter_params;


        }

        /// <summary>
        /// Fills the register-info labels from the first archive entry only (index 0) of the
        /// reported info.
        /// </summary>
        private void OnReadAsyncArchInfo(Modem.ModemDevice_ArchAsyncInfo param)
        {
            int archIndex = 0;
            static_regInfo_TotalRecordsValue.Content = String.Format("{0}", param.TotalCounter);
            static_regInfo_CapacityValue.Content = String.Format("{0}", param.ArchInfo[archIndex].MaxCount);
            // Bit 0 of the entry's Bits, the same bit shown as Loopback Yes, selects the count:
            // MaxCount when set, IndexToWrite when clear. For example, MaxCount 1000 and
            // IndexToWrite 250 give 1000 with bit 0 set and 250 with it clear.
            static_regInfo_RecordsMadeValue.Content = String.Format("{0}", 
                Bits.GET_BIT(param.ArchInfo[archIndex].Bits, 0)?
                param.ArchInfo[archIndex].MaxCount:
                param.ArchInfo[archIndex].IndexToWrite );
            // Shows the same bit 0 as above as the localised Yes or No text.
            static_regInfo_LoopbackValue.Content= String.Format("{0}", Bits.GET_BIT(param.ArchInfo[archIndex].Bits, 0) ? StringProvider.GetString("BrilatoDevice_Lists_YesNo_Yes") : StringProvider.GetString("BrilatoDevice_Lists_YesNo_No"));
            static_regInfo_IndexValue.Content= String.Format("{0}", param.ArchInfo[archIndex].IndexToWrite);
        }
        

        /// <summary>
        /// Appends a batch to the bound collection in arrival order, so records accumulate across
        /// calls until a full or partial read clears them.
        /// </summary>
        private void OnReadRegister( List<Modem.ModemDevice_RegisterRecord> param )
        {

            for (int j = 0; j < param.Count; j++)
            {
                _registerRecords.Add( param[j] );
            }
            try
            {
                if (listViewRegisterRecords.Items != null)
                {
                    // Scrolls to the newest row after each batch. With no rows there is nothing to
                    // scroll to, so the call is skipped.
                    if (listViewRegisterRecords.Items.Count > 0)
                    {
                        listViewRegisterRecords.ScrollIntoView(listViewRegisterRecords.Items[listViewRegisterRecords.Items.Count - 1]);
                    }
                }
            }
            catch (Exception exc)
            {

            }

        }


        
        /// <summary>
        /// Requests a full read by setting the device's ReadEntireRegister flag; nothing is sent
        /// from this method itself. The old records and info labels are reset to "---" so earlier
        /// values are not shown beside the new read.
        /// </summary>
        private void ButtonReadRegister_Click(object sender, RoutedEventArgs e)
        {
            System.String empty = "---";
            if ((_interParameters != null) && (_interParameters.ConnectionStatus == ILoggerDescription.ConnectionStatus.paired))
            {

                _interParameters.MainManager.ModemDevice.ReadEntireRegister = true;
                _registerRecords.Clear();
                static_regInfo_TotalRecordsValue.Content = empty;
                static_regInfo_CapacityValue.Content = empty;
                static_regInfo_RecordsMadeValue.Content = empty;
                static_regInfo_LoopbackValue.Content = empty;
                static_regInfo_IndexValue.Content = empty;
            }
        }

        /// <summary>
        /// Sets StopReadRegister on the device when paired. This handler does not change
        /// _readingRegister itself, so the Stop button stays as it is until a read-progress or
        /// disconnect notification arrives.
        /// </summary>
        private void ButtonStopReadRegister_Click(object sender, RoutedEventArgs e)
        {
            if ((_interParameters != null) && (_interParameters.ConnectionStatus == ILoggerDescription.ConnectionStatus.paired))
            {
                _interParameters.MainManager.ModemDevice.StopReadRegister = true;
            }
        }

        /// <summary>
        /// Asks for confirmation and, only on Yes, sends the erase_async_arch_service_cmd service
        /// command. It does nothing while not paired.
        /// </summary>
        private void ButtonClearRegister_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (GetConnected())
                {
                    MessageBoxResult result = MessageBox.Show(this, StringProvider.GetString("WindowCategoriesCommon_Common_ServiceOperations_ConfirmOperation"), StringProvider.GetString("MessageBoxes_Confirmation"), MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (result == MessageBoxResult.Yes)
                    {
                        SendServiceCommand(BelmeRex.Modem.ModemDevice_ServiceCmd.tServiceCmdCode.erase_async_arch_service_cmd);

                    }
                }
            }
            catch (Exception exc)
            {

            }
        }

        /// <summary>
        /// True only when InterParameters is set and the connection status is paired; every other
        /// status, and null, gives false.
        /// </summary>
        bool GetConnected()
        {
            bool res = false;
            if ((_interParameters != null) && (_interParameters.ConnectionStatus == ILoggerDescription.ConnectionStatus.paired))
            {
                res = true;
            }
            return res;
        }

        /// <summary>
        /// Builds a service command with the given code and zeroes its ULong field, plus UShort for
        /// the transit-enable code. It then passes the command to the local SendServiceCmd, which
        /// hands the write to the device.
        /// </summary>
        private void SendServiceCommand(BelmeRex.Modem.ModemDevice_ServiceCmd.tServiceCmdCode command)
        {
            // Serialises the command into a buffer of ModemDevice_ServiceCmd.Size bytes and pairs
            // it with the device's ServiceCmd parameter descriptor. Sender is set to this window,
            // and OnWritingCompletedNotifier only forwards completions whose Params4WriteCaller is
            // this window.
            void SendServiceCmd(BelmeRex.Modem.ModemDevice_ServiceCmd cmd)
            {
                try
                {

                    byte[] buff = new byte[BelmeRex.Modem.ModemDevice_ServiceCmd.Size];
                    if (buff != null)
                    {
                        BelmeRex.Modem.ModemDevice_ParamsDescr.Param cmdParam = null;

                        cmdParam = _interParameters.MainManager.ModemDevice.Data.GetParam(BelmeRex.Modem.ModemDevice_ParamsDescr.Param.tPublicType.ServiceCmd);
                        cmd.ToBuffer(buff, 0, this._interParameters.MainManager);

                        // Clear must come first because the same object is reused; without it,
                        // entries from an earlier command would remain in Params4Write.
                        _writeDataParams.Clear();
                        _writeDataParams.Sender = this;
                        _writeDataParams.Context = null;
                        _writeDataParams.Params4Write.Add(new Modem.ModemDevice.ModemDevice_WriteData(cmdParam, buff));

                        // Assigning the object is the step that hands the write over to the
                        // device; everything before only prepares it.
                        _interParameters.MainManager.ModemDevice.Params4Write = _writeDataParams;

                    }

                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            };
            try
            {
                if (_interParameters != null)
                {
                    BelmeRex.Modem.ModemDevice_ServiceCmd cmd = new Modem.ModemDevice_ServiceCmd();

                    // Clear resets the command's fields before the code and arguments are set.
                    cmd.Clear();
                    cmd.Cmd = (UInt16)command;
                    if (command == Modem.ModemDevice_ServiceCmd.tServiceCmdCode.ble_rs485_transit_enable_service_cmd)
                    {
                        cmd.UShort = 0;
                    }
                    try
                    {
                        // A failure here shows its own message and returns before anything is
                        // handed to the device.
                        cmd.ULong = 0;
                    }
                    catch (Exception exc)
                    {
                        MessageBox.Show(exc.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                    SendServiceCmd(cmd);
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);

            }
        }


        /// <summary>
        /// Only start_state counts as reading. Any other state clears the flag, which disables Stop
        /// on the refresh that follows.
        /// </summary>
        private void OnReadRegisterProcess(MainWindow.tState state)
        {
            _readingRegister = (state == MainWindow.tState.start_state);
            UpdateUIControls(_interParameters);
        } 


        /// <summary>
        /// Shows a save dialog limited to *.csv and writes the register only when the user
        /// confirms.
        /// </summary>
        private void ButtonSaveRegister_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Create SaveFileDialog 
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();


                // Set filter for file extension and default file extension 
                StringBuilder filterString = new StringBuilder();
                
                dlg.Filter = String.Format("{0} (*.csv)|*.csv", StringProvider.GetString("WindowCategoriesRegister_RegisterName"));
                // A new dialog starts with an empty InitialDirectory, so the startup path is used.
                if (dlg.InitialDirectory == "")
                {
                    dlg.InitialDirectory = App.StartupPath;
                }

                // Display SaveFileDialog by calling ShowDialog method 
                Nullable<bool> result = dlg.ShowDialog();

                // Save the register to the selected file 
                if ((result == true) && (dlg.FilterIndex == 1))
                {
                    // Runs only on OK with the first filter selected; with a single filter
                    // defined, that is the CSV entry.
                    SaveRegisterToCsv(dlg.FileName);
                }
            }

            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);

            }
        }


        /// <summary>
        /// Writes one line per record as Idx;RecordNo;DateTime;Descr;Extra; with a trailing
        /// semicolon and CRLF, and no header row. An empty collection writes an empty file, and an
        /// existing file is overwritten.
        /// </summary>
        void SaveRegisterToCsv(String path)
        { 
            int j = 0;
            String strTableData = "";
            
            try
            {
                
                for (j = 0; j < _registerRecords.Array.Count; ++j)
                {
                    Modem.ModemDevice_RegisterRecordParser param = _registerRecords.Array[j];
                    
                    // ≥ and ≤ in the Extra text are rewritten as the ASCII pairs >= and <= before
                    // encoding. For example, Extra "≥ 5" is saved as ">= 5".
                    String valueStr =param.Extra;
                    valueStr= valueStr.Replace("≥", ">=");
                    valueStr= valueStr.Replace("≤", "<=");
                    strTableData += String.Format("{0};{1};{2};{3};{4};\r\n",
                        param.Idx, param.RecordNo, param.DateTime, param.Descr, valueStr);
                }

                
                
                string filePath = path;
                

                // The whole text is encoded with code page 1251 and written in one call. Any I/O
                // or encoding error goes to the message box below.
                System.IO.File.WriteAllText(filePath, strTableData, Encoding.GetEncoding(1251));

            } 
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, StringProvider.GetString("MessageBoxes_Exception"), MessageBoxButton.OK, MessageBoxImage.Exclamation);

            }
        }

        /// <summary>
        /// Requests only the register info by setting ReadRegisterInfo and blanks the info labels.
        /// Unlike the full and partial reads, it keeps the loaded records.
        /// </summary>
        private void buttonUpdateRegInfo_Click(object sender, RoutedEventArgs e)
        {
            System.String empty = "---";
            if ((_interParameters != null) && (_interParameters.ConnectionStatus == ILoggerDescription.ConnectionStatus.paired))
            {

                _interParameters.MainManager.ModemDevice.ReadRegisterInfo = true;
                static_regInfo_TotalRecordsValue.Content = empty;
                static_regInfo_CapacityValue.Content = empty;
                static_regInfo_RecordsMadeValue.Content = empty;
                static_regInfo_LoopbackValue.Content = empty;
                static_regInfo_IndexValue.Content = empty;
            }
        }

        /// <summary>
        /// Requests a partial read through ReadPartialRegister. Like a full read, it blanks the
        /// info labels and clears the loaded records.
        /// </summary>
        private void buttonPartialReadout_Click(object sender, RoutedEventArgs e)
        {
            System.String empty = "---";
            if ((_interParameters != null) && (_interParameters.ConnectionStatus == ILoggerDescription.ConnectionStatus.paired))
            {

                _interParameters.MainManager.ModemDevice.ReadPartialRegister = true;
                
                static_regInfo_TotalRecordsValue.Content = empty;
                static_regInfo_CapacityValue.Content = empty;
                static_regInfo_RecordsMadeValue.Content = empty;
                static_regInfo_LoopbackValue.Content = empty;
                static_regInfo_IndexValue.Content = empty;
                _registerRecords.Clear();

            }
        }
    }
}
