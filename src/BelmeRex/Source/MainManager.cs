/*
 * Owns the communication channel, the protocol and the ModemDevice, and runs one background thread
 * that connects, polls the device and reacts when OpenConnection changes. Callers only flip
 * OpenConnection; the worker notices the change, disconnects, resets or rewinds the device state
 * machine and reconnects with settings from the main window or with defaults. Channel events
 * arrive through the ILogger methods, which swallow every exception, and device events through
 * callbacks wired in the constructor; both are forwarded to MainWindow. Connects, disconnects and
 * work loops on the worker thread are serialized by ExchangeSync. Initialize starts the thread and
 * UnInitialize stops it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.IO;
using System.Text;
using System.Threading;
using System.Globalization;

using CommonNamespace;
using Communications;

using BelmeRex.Modem;

namespace BelmeRex.Source
{
    class MainManager : ILogger
    {
        /// <summary>
        /// Counts transitions of OpenConnection from false to true; repeated sets to true add
        /// nothing.
        /// </summary>
        private ulong _connectionCnt;
        public UInt64 ConnectionCnt
        {
            get { return _connectionCnt; }
        }

        bool _quit;

        bool _openConnection;
        /// <summary>
        /// Starts at size, so the first real status reported is passed on; after that only changes
        /// reach the window.
        /// </summary>
        ILoggerDescription.ConnectionStatus _lastConnectionStatus = ILoggerDescription.ConnectionStatus.size;

        public Boolean OpenConnection
        {
            get { return _openConnection; }
            // Closing disconnects at once from the calling thread, while opening only counts and
            // sets the flag; the worker thread sees the new value on its next pass and does the
            // connecting.
            set
            {
                if (!value)
                {
                    if (_openConnection)
                    {
                        _communicationChannel.Disconnect();
                    }
                }
                else
                {
                    if (!_openConnection)
                    {
                        _connectionCnt++;
                    }
                }
                _openConnection = value;
            }
        }

        LogFile _dataLogger;
        CommunicationSettings _defaultCommunicationSettings = new CommunicationSettings();
        AppSettings_Common _defaultAppSettings_Common = new AppSettings_Common();

        MainWindow _mainWnd;
        Thread _mainThread;
        String _workFolder;
        Communications.CommunicationChannel _communicationChannel;
        Communications.CommunicationProtocol _communicationProtocol;
        object _sync;

        ModemDevice _modemDevice;
        public ModemDevice ModemDevice
        {
            get { return _modemDevice; }
            set { _modemDevice = value; }
        }

        /// <summary>
        /// Held around every WorkLoop, connect and disconnect the worker thread performs; other
        /// code that takes it waits for the current exchange to finish.
        /// </summary>
        object _exchangeSync = new object();
        public object ExchangeSync
        {
            get { return _exchangeSync; }
        }

    	public MainManager(MainWindow mainWnd, AppSettings appSettings)
        {
            _sync = new object();
            _mainWnd = mainWnd;
     
            _workFolder = App.StartupPath;
            // The channel reports back through this object as its ILogger, and the protocol and
            // the device are layered on it in that order.
            _communicationChannel = new CommunicationChannel(this);
            _communicationProtocol = new CommunicationProtocol(_communicationChannel);
            _modemDevice = new ModemDevice(_communicationProtocol, this, _mainWnd);

            // Most of these callbacks check for a missing window before forwarding, but
            // callCheckVersionPermitted is bound directly to a method of the window, so mainWnd
            // must not be null here or the constructor throws.
            _modemDevice.callUpdateParameters = OnUpdateBrilatoParameters;
            _modemDevice.callUpdateWriteParameters = OnUpdateWriteParameters;
            _modemDevice.callStartWriteParameter = OnStartWriteParameter;
            _modemDevice.callGetAppSettings_Common = ProvideCommonSettings;
            _modemDevice.callCheckVersionPermitted = _mainWnd.VersionPermitted_CheckPermission;
            _modemDevice.callOnReadRegisterProcess = OnReadRegisterProcess;
            _modemDevice.callOnReadAsyncArchInfo = OnReadAsyncArchInfo;
            _modemDevice.callOnReadRegister = OnReadRegister;
            _modemDevice.callOnReadFlowmeter = OnReadFlowmeter;
            _modemDevice.callOnFirmwareUpdateStatusChanged = OnFirmwareUpdateStatusChangedHandler;
            _modemDevice.callOnFinishBusyOperation = OnHideBusyIndicator;

        }

        internal void OnShowBusyIndicator()
        {
            _mainWnd.OnShowBusyIndicator();
        }

        internal void OnHideBusyIndicator()
        {
            _mainWnd.OnHideBusyIndicator();
        }

        /// <summary>
        /// Returns null when there is no window or no chosen settings; GetHardwareConnect then
        /// falls back to the defaults.
        /// </summary>
        internal CommunicationSettings ProvideCommunicationSettings()
        {
            CommunicationSettings settings = null;
            
            if (_mainWnd != null && _mainWnd.ChosenCommunicationSettings != null)
            {
                settings = _mainWnd.ChosenCommunicationSettings;
            }
            return settings;
        }

        internal CommunicationSettings ProvideDefaultCommunicationSettings()
        {
            return _defaultCommunicationSettings;
        }

        /// <summary>
        /// Falls back to a default AppSettings_Common created with this object and never replaced,
        /// so the device always receives a non-null instance.
        /// </summary>
        private AppSettings_Common ProvideCommonSettings()
        {
            AppSettings_Common settings = null;

            if (_mainWnd != null && _mainWnd.AppSettings != null)
            {
                settings = _mainWnd.AppSettings.Common;
            }
            if (settings == null)
            {
                return _defaultAppSettings_Common;
            }
            return settings;
        }

        // events
        public void OnException(ILoggerDescription.ExceptionSource source, String message)
        {
            // Any exception raised while the window logs is caught and dropped, so it never
            // reaches the code that reported it.
            try
            {
                try
                {
                    if (_mainWnd != null)
                    {
                        _mainWnd.LogException(message);
                    }
                }

                finally
                {
                }
            }

            catch (Exception)
            {
            }
       }

        public void OnInformation(ILoggerDescription.ExceptionSource source, string message)
        {
            try
            {
                try
                {
                    if (_mainWnd != null)
                    {
                        _mainWnd.LogInformation(message);
                    }
                }

                finally
                {
                }
            }

            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Forwards raw traffic with its offset, count and direction flag for display; like the
        /// other ILogger callbacks it drops any exception.
        /// </summary>
        public void OnDataExchange(String header, Byte[] buffer, Int32 offset, Int32 count, Boolean isOut)
        {
            try
            {
                try
                {
                    if (_mainWnd != null)
                    {
                        _mainWnd.LogDataExchanged(header, buffer, offset, count, isOut);
                    }
                }

                finally
                {
                }
            }

            catch (Exception)
            {
            }
        }

        public void OnConnectionsStatusChanged(ILoggerDescription.ConnectionStatus status)
        {
            try
            {
                try
                {
                    // Repeats of the last status are dropped, so StateHandler and the worker loop
                    // can report on every pass without flooding the window.
                    if (_lastConnectionStatus != status)
                    {
                        _lastConnectionStatus = status;
                        if (_mainWnd != null)
                        {
                            _mainWnd.OnConnectionsStatusChanged(status);
                        }
                    }
                }

                finally
                {
                }
            }

            catch (Exception)
            {
            }
        }

        public void OnWriting(Boolean active)
        {
            try
            {
                try
                {
                    if (_mainWnd != null)
                    {
                        // Passes the writing-active flag straight to the window; errors are
                        // dropped.
                        _mainWnd.OnWritingChanged(active);
                    }
                }

                finally
                {
                }
            }

            catch (Exception)
            {
            }
        }

        // exceptions
        internal string GetMethodName(MethodBase info)
        {
            // Builds a log prefix from a method description: the text up to the first space (the
            // return type) is removed and a non-empty parameter list is shortened to "...". "Void
            // Foo(Int32, System.String)" becomes "MainManager : Foo(...) : ", while "Void
            // MainThread()" has adjacent brackets, gets nothing inserted and becomes "MainManager
            // : MainThread() : ".
            String fullName,res;
            Int32 pos1, pos2, pos3;

            fullName = info.ToString();
            pos1 = fullName.IndexOf(" ");
            if (pos1 != -1)
                res = fullName.Remove(0, pos1 + 1);
            else
                res = fullName;

            pos2 = res.IndexOf("(");
            pos3 = res.IndexOf(")");
            if ((pos2 != -1) && (pos3 != -1) && (pos3 > pos2))
            {
                res = res.Remove(pos2+1, pos3-pos2-1);
                if (pos3-pos2 > 1)
                    res = res.Insert(pos2+1, "...");
            }
            return (GetType().Name + " : " + res + " : ");
        }
        internal void NotifyException(string method, string exception)
        {
            // The two strings are joined directly, so method is expected to end with the separator
            // GetMethodName appends.
            OnException(CommonNamespace.ILoggerDescription.ExceptionSource.MainManager, method + exception);
        }

        public void Initialize()
        {
            CreateMainThread();
        }

        public void UnInitialize()
        {
            DestroyMainThread();
        }

        public void OnLanguageChanged(System.Globalization.CultureInfo language)
        {
            try
            {
                try
                {
                    // Before Initialize or after UnInitialize there is no thread and the culture
                    // is ignored; the next CreateMainThread takes App.Language instead.
                    if (_mainThread != null)
                    {
                        _mainThread.CurrentUICulture = language;
                        _mainThread.CurrentCulture = language;
                    }
                }

                finally
                {
                }
            }

            catch (Exception)
            {
            }
        }

        private void CreateMainThread()
        {
            // _quit is cleared before the start so a thread created after an earlier stop does not
            // exit at once; as a background thread it does not keep the process alive on exit.
            _quit = false;
            _mainThread = new Thread(MainThread);
            _mainThread.CurrentUICulture = App.Language;
            _mainThread.CurrentCulture = App.Language;
            _mainThread.IsBackground = true;

            _mainThread.Start();
        }

        private void DestroyMainThread()
        {
            DateTime dateTime;
            // 3.5 seconds: how long the thread is given to leave its loops by itself before it is
            // aborted.
            TimeSpan interval = new TimeSpan(0, 0, 0, 3, 500);

            // _quit is set before the channel is stopped and closed, so the worker leaves both
            // loops at its next flag check; the 100 ms pause gives it a first chance to do so.
            _quit = true;
            try
            {
                _communicationChannel.Stop = true;
                _communicationChannel.CloseAll();
            }
            catch (Exception exc)
            {
                exc.ToString();
            }
            Thread.Sleep(100);

            try
            {
                try
                {
                    // Polls every 10 ms until the thread has ended or 3.5 s have passed, whichever
                    // comes first.
                    dateTime = DateTime.Now;
                    while (true)
                    {
                        if (!_mainThread.IsAlive)
                        {
                            break;
                        }
                        if ((DateTime.Now - dateTime) >= interval)
                            break;

                        Thread.Sleep(10);
                    }
                }

                catch (Exception exc)
                {
                    NotifyException(GetMethodName(MethodBase.GetCurrentMethod()), exc.Message);
                }

                try
                {
                    try
                    {
                        // Only a thread still running after the wait is aborted and then given up
                        // to one more second; _mainThread is cleared in every case so Initialize
                        // can create a fresh thread.
                        if (_mainThread.IsAlive)
                        {
                            _mainThread.Abort();
                            _mainThread.Join(1000);
                        }
                    }

                    catch (Exception exc)
                    {
                        NotifyException(GetMethodName(MethodBase.GetCurrentMethod()), exc.Message);
                    }
                }

                finally
                {
                    _mainThread = null;
                }

            }
            catch (Exception exc)
            {
                exc.ToString();
            }
        }

        /// <summary>
        /// MainThreadBody returns after _quit or after catching an exception; in the latter case it
        /// is called again with a fresh OpenConnection snapshot and a fresh message-enabled
        /// attempt. Only _quit, or an exception escaping the body, ends the thread.
        /// </summary>
        private void MainThread()
        {
            try
            {
                while (true)
                {
                    if (_quit)
                        break;
                    MainThreadBody();
                }
            }

            catch (Exception exc)
            {
                try
                {
                    NotifyException(GetMethodName(MethodBase.GetCurrentMethod()), exc.Message);
                }

                catch (Exception)
                {
                }
            }
        }

        private void MainThreadBody()
        {
            // connection mirrors OpenConnection as last seen by this thread, and a difference
            // means it was opened or closed. tryConnectCounter starts at 1 so only the first
            // connect attempt after a change may show an error box.
            bool connection;
            int tryConnectCounter;

            connection = _openConnection;
            tryConnectCounter = 1;


            try
            {
                while (true)
                {
                    if (_quit)
                        break;

                    // On a change the link is dropped under ExchangeSync, the device state machine
                    // is reset when opening or sent to Identification when closing, and
                    // disconnected is reported either way.
                    if (connection != _openConnection)
                    {
                        connection = _openConnection;
                        tryConnectCounter = 1;

                        if (_communicationChannel.Connected)
                        {
                            lock (ExchangeSync)
                            {
                                _communicationChannel.Disconnect();
                            }
                        }
                        
                        if (_openConnection)
                        {
                            _modemDevice.ResetStateMachine();
                        }
                        else
                        {
                            _modemDevice.GotoStateMachine(ModemDevice.tState.Identification);
                        }

                        OnConnectionsStatusChanged(ILoggerDescription.ConnectionStatus.disconnected);
                    }
                    // While open, a missing connection is retried on every pass; the counter goes
                    // from 1 to 0 after the first try and stays there, so later retries are
                    // silent.
                    if (connection)
                    {
                        if (!_communicationChannel.Connected)
                        {
                            lock (ExchangeSync)
                            {
                                GetHardwareConnect(tryConnectCounter > 0);
                                if (tryConnectCounter > 0)
                                {
                                    tryConnectCounter--;
                                }
                            }
                        }
                        
                        // StateHandler returns true when the device's work loop is not occupied,
                        // adding 100 ms to the 10 ms pause; while an exchange is in progress the
                        // passes stay short.
                        if (_communicationChannel.Connected && StateHandler())
                            Thread.Sleep(100);

                        
                        Thread.Sleep(10);
                    }
                    else
                    {
                        Thread.Sleep(10);
                    }
                }
            }

            catch (Exception exc)
            {
                NotifyException(GetMethodName(MethodBase.GetCurrentMethod()), exc.Message);
            }
        }

        private bool GetHardwareConnect(bool enableMessages)
        {
            bool res;
            res = false;

            // Settings chosen in the window win; defaults are used only when none are chosen.
            CommunicationSettings settings = ProvideCommunicationSettings();
            if (settings == null)
            {
                settings = ProvideDefaultCommunicationSettings();
            }
            if (_communicationChannel.Connected)
            {
                _communicationChannel.Disconnect();
            }
            
            // Serial framing is fixed at 8 data bits, no parity, one stop bit and no handshake,
            // and the phone number, IP address and port get fixed values; the four handled channel
            // types then overwrite the addresses from settings.
            _communicationChannel.Params.Type = settings.CommunicationType;
            _communicationChannel.Params.Protocol = settings.Protocol;
            _communicationChannel.Params.ComName = settings.CommPort;
            _communicationChannel.Params.ComBaudRate = settings.BaudRate;
            _communicationChannel.Params.ComDataBits = 8;
            _communicationChannel.Params.ComParity = System.IO.Ports.Parity.None;
            _communicationChannel.Params.ComStopBits = System.IO.Ports.StopBits.One;
            _communicationChannel.Params.ComHandshake = System.IO.Ports.Handshake.None;
            _communicationChannel.Params.PhoneNumber = "1234567890";
            _communicationChannel.Params.IpAddress = "0.0.0.0";
            _communicationChannel.Params.IpPort = 5001;

            // Device address and retry settings are applied before connecting, whatever the
            // channel type.
            _modemDevice.NetAddr = (byte)settings.NetAddr;
            _modemDevice.RepeatCnt = settings.RepeatCnt;
            _modemDevice.RepeatTout = settings.RepeatTout;

            switch (settings.CommunicationType)
            {
                case CommunicationParams.tType.directcom:
                case CommunicationParams.tType.modemcom:
                case CommunicationParams.tType.ipnet:
                case CommunicationParams.tType.ble:
                    _communicationChannel.Params.ComName = settings.CommPort;
                    _communicationChannel.Params.ComBaudRate = settings.BaudRate;
                    _communicationChannel.Params.IpAddress = settings.IpAddress;
                    _communicationChannel.Params.IpPort = settings.IpPort;
                    _communicationChannel.Params.PhoneNumber = settings.PhoneNumber;
                    _communicationChannel.Params.BluetoothAddress = settings.BluetoothAddress;
                    // HART peer-to-peer forces 1200 baud and odd parity regardless of the chosen
                    // rate.
                    if (settings.Protocol == CommunicationParams.tProtocol.hart_peer_to_peer)
                    {
                        _communicationChannel.Params.ComBaudRate = 1200;
                        _communicationChannel.Params.ComParity = System.IO.Ports.Parity.Odd;
                    }

                   // A successful connect reports connected and returns true; paired is reported
                   // later by StateHandler once WasConnected is set after a clean work loop.
                   if (_communicationChannel.Connect() == ILoggerDescription.TypeError.no_error)
                    {
                        OnConnectionsStatusChanged(ILoggerDescription.ConnectionStatus.connected);
                        res = true;
                    }
                    else
                    {
                        // Failure text is shown only for attempts that allow messages, which keeps
                        // the retry loop from opening a box on every pass.
                        if (enableMessages)
                        {
                            ShowMessageBox(
                                _communicationChannel.StrLastError,
                                StringProvider.GetString("MessageBoxes_Information"),
                                MessageBoxButton.OK,
                                MessageBoxImage.Exclamation);
                        }
                    }
                    break;

                // Any other channel type is reported as an unexpected state, and the method
                // returns false without connecting.
                default:
                    _mainWnd.ShowExceptionMessageBox(String.Format("{0} ({1})", StringProvider.GetString("fUnexpectedState"), settings.CommunicationType.ToString()));
                    break;
            }
            return res;
        }

        /// <summary>
        /// Returns Cancel when the window call throws, which includes the case of no window.
        /// </summary>
        private MessageBoxResult ShowMessageBox(String messageBoxText, String caption, MessageBoxButton button, MessageBoxImage icon)
        {
            try
            {
                return _mainWnd.MyMessageBox(messageBoxText, caption, button, icon);
            }
            catch (Exception)
            {
                return MessageBoxResult.Cancel;
            }
        }


        private bool StateHandler()
        {
            ILoggerDescription.TypeError res = ILoggerDescription.TypeError.logicerror_error;

            try
            {
                // WorkLoop runs under ExchangeSync so it never overlaps a connect or disconnect
                // done by the worker thread.
                lock (ExchangeSync)
                {
                    // A clean loop with WasConnected set reports paired, a timeout reports
                    // connected, and other errors leave the status unchanged.
                    if ((res = _modemDevice.WorkLoop()) == ILoggerDescription.TypeError.no_error)
                    {
                        if (_modemDevice.WasConnected)
                        {
                            if (_lastConnectionStatus != ILoggerDescription.ConnectionStatus.paired)
                                OnConnectionsStatusChanged(ILoggerDescription.ConnectionStatus.paired);
                        }
                    }
                    else if (res == ILoggerDescription.TypeError.timeout_error)
                    {
                        if (_lastConnectionStatus != ILoggerDescription.ConnectionStatus.connected)
                            OnConnectionsStatusChanged(ILoggerDescription.ConnectionStatus.connected);
                    }


                    switch (_communicationChannel.Params.Type)
                    {
                        case CommunicationParams.tType.directcom:
                            break;
                        case CommunicationParams.tType.modemcom:
                            break;
                        case CommunicationParams.tType.ipnet:
                            break;
                        case CommunicationParams.tType.ble:
                            break;
                    }
                }
            }

            catch (Exception exc)
            {
                // An exception is shown in a box without stopping the thread, and the return value
                // still reflects WorkLoopState.
                if (_mainWnd != null)
                {
                    _mainWnd.ShowExceptionMessageBox(exc.Message);
                }
            }
            return (_modemDevice.WorkLoopState == BelmeRex.Modem.ModemDevice.tWorkLoopState.NotOccupied);
        }

        private void OnUpdateBrilatoParameters()
        {
            if (_mainWnd != null)
            {
                _mainWnd.OnUpdateASTParameters();
            }
        }

        private void OnFirmwareUpdateStatusChangedHandler(UInt32 FirmwareUpdateBinDataWritten, UInt32 FirmwareUpdateBinDataToCopy, UInt32 FirmwareUpdateBinDataLength, Boolean Finished, Boolean Result)
        {
            if (_mainWnd != null)
            {
                // Arguments are passed through unchanged and match the fields of
                // InterParameters.FirmwareUpdateStatus.
                _mainWnd.OnFirmwareUpdateStatusChangedHandler(FirmwareUpdateBinDataWritten, FirmwareUpdateBinDataToCopy, FirmwareUpdateBinDataLength, Finished, Result);
            }
        }

        private void OnUpdateWriteParameters(List<ModemDevice.ModemDevice_WriteData> paramsLeft, Window caller, object Context)
        {
            if (_mainWnd != null)
            {
                _mainWnd.OnUpdateWriteParameters(paramsLeft, caller, Context);
            }
        }

        private void OnStartWriteParameter(ModemDevice.ModemDevice_WriteData param)
        {
            if (_mainWnd != null)
            {
                String strTmp;
                String strName;

                // A failed name lookup falls back to "?" so the status line still updates, e.g.
                // "<Status_WriteExecute text> (#12, ?)" for address 12.
                try
                {
                    strName = StringProvider.GetString(param.Param.StrName);
                }
                catch
                {
                    strName = "?";
                }
                strTmp = String.Format("{0} (#{1}, {2})", StringProvider.GetString("Status_WriteExecute"), param.Param.Addr, strName);
                _mainWnd.SetStatusInfo_Status(strTmp);
            }
        }

        private static void CorrectCommunicationParams(CommunicationSettings settings, CommunicationParams pars)
        {
            // Applies the same HART peer-to-peer override as GetHardwareConnect to a given
            // parameter set.
            if (settings.Protocol == CommunicationParams.tProtocol.hart_peer_to_peer)
            {
                pars.ComBaudRate = 1200;
                pars.ComParity = System.IO.Ports.Parity.Odd;
            }
        }

        public void OnReadAsyncArchInfo(ModemDevice_ArchAsyncInfo param)
        {
            if (_mainWnd != null)
            {
                _mainWnd.OnReadAsyncArchInfo(param);
            }
        }

        public void OnReadRegister(List<ModemDevice_RegisterRecord> param)
        {
            if (_mainWnd != null)
            {
                _mainWnd.OnReadRegister(param);
            }
        }

        private void OnReadFlowmeter(MainWindow.tState state, bool result, ModemDevice_MemoryMap slaveMemoryMap)
        {
            if (_mainWnd != null)
            {
                _mainWnd.OnReadFlowmeter(state, result, slaveMemoryMap);
            }
        }

        public void OnReadRegisterProcess(MainWindow.tState state)
        {
            if (_mainWnd != null)
            {
                _mainWnd.OnReadRegisterProcess(state);
            }
        }

        private void StartLog()
        {
            int indx;
            String workFolder;
            String curFolder;
            String folder;
            String fileName;
            DateTime dateTime;

            // Looks for the first free folder named Log\<year>_<month>_<day>_Snnn under the work
            // folder, with nnn from 001 up to 1000, which D3 prints with four digits. If S001 and
            // S002 exist, S003 is used; if none is free, or every check throws, no logger is
            // created.
            workFolder = _workFolder;
            fileName = "Log";
            folder = "";
            dateTime = DateTime.Now;
            curFolder = "";            
            _dataLogger = null;

            for (indx=0; indx<1000; indx++)
            {
                try
                {
                    folder = String.Format("{0}\\{1}\\{2}_{3}_{4}_S{5}", workFolder, fileName, 
                                                                          dateTime.Year.ToString("D4")
                                                                        , dateTime.Month.ToString("D2")
                                                                        , dateTime.Day.ToString("D2")
                                                                        , (indx + 1).ToString("D3"));

                    if (!Directory.Exists(folder))
                    {
                        curFolder = folder;
                        break;
                    }
                }

                catch (Exception exc)
                {
                    exc.ToString();
                }
            }

            if (curFolder.Equals(""))
                return;

            // The logger is opened and given its header row at once, so rows from AddToLog follow
            // the column names.
            _dataLogger = new LogFile(curFolder, "dataLogger", "xls", 30000);
            if (_dataLogger != null)
            {
                _dataLogger.Open();
                AddToLog(true);
            }
        }

        private void StopLog()
        {
            try
            {
                // Does nothing when no logger exists; if Close throws, the error is dropped and
                // the field keeps its old value.
                if (_dataLogger != null)
                {
                    _dataLogger.Close();
                    _dataLogger = null;
                }
            }

            catch (Exception exc)
            {
                exc.ToString();
            }
        }

        private void AddToLog(bool names)
        {
            String strTmp;
            DateTime dateTime;

            // Uses _dataLogger without a null check, so a logger must already be open. The header
            // and each data row have nine tab-separated columns in the same order, each ending in
            // CRLF.
            ModemDevice_Data Data = this.ModemDevice.Data;

            dateTime = DateTime.Now;
            strTmp = "";

            if (names)
            {
                strTmp += "Date[long]\t";
                strTmp += "Date\t";
                strTmp += "Time\t";
                strTmp += "Ms\t";
                strTmp += "Serial\t";
                strTmp += "Imon[mA]\t";
                strTmp += "Iave[mA]\t";
                strTmp += "Voltage[V]\t";
                strTmp += "Active battery\t";

                _dataLogger.AddLine(strTmp + "\r\n");
            }
            
            else
            {
                // The first column packs the time as day_month_year_hour_minute_second_ms, so hour
                // 9, minute 5, second 7 and millisecond 42 end it as 09_05_07_042.
                strTmp += String.Format("{0}_{1}_{2}_{3}_{4}_{5}_{6}\t", dateTime.Day.ToString("D2")
                                                                       , dateTime.Month.ToString("D2")
                                                                       , dateTime.Year.ToString("D4")
                                                                       , dateTime.Hour.ToString("D2")
                                                                       , dateTime.Minute.ToString("D2")
                                                                       , dateTime.Second.ToString("D2")
                                                                       , dateTime.Millisecond.ToString("D3"));
                strTmp += String.Format("{0}.{1}.{2}\t", dateTime.Day.ToString("D2")
                                                       , dateTime.Month.ToString("D2")
                                                       , dateTime.Year.ToString("D4"));
                strTmp += String.Format("{0}:{1}:{2}\t", dateTime.Hour.ToString("D2")
                                                       , dateTime.Minute.ToString("D2")
                                                       , dateTime.Second.ToString("D2"));
                strTmp += String.Format("{0}\t", dateTime.Millisecond.ToString("D3"));
                // Serial is zero-padded to six digits (123 becomes 000123), the three readings use
                // five decimals, and the battery index is written one higher, so 0 appears as 1.
                strTmp += String.Format("{0}\t", Data.Version.Serial.ToString("D6"));
                strTmp += String.Format("{0}\t", FloatFormatter.Set(Data.Status.ConsumptionCur, "F5"));
                strTmp += String.Format("{0}\t", FloatFormatter.Set(Data.Status.ConsumptionAvr, "F5"));
                strTmp += String.Format("{0}\t", FloatFormatter.Set(Data.Status.Voltage, "F5"));
                strTmp += String.Format("{0}\t", (Data.Status.ActiveBattery + 1).ToString());
                _dataLogger.AddLine(strTmp + "\r\n");
            }
        }
    }
}
