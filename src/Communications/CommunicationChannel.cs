/*
 * Wraps four transports behind one connect, disconnect, write and read surface: a serial port, a
 * serial port driven through a dial-up modem, a TCP socket and Bluetooth LE. Each call picks the
 * transport from _params.Type. Connect calls Disconnect first, then opens the selected transport,
 * and sets _connected only on success. WriteData and ReadData dispatch on the same type; on any
 * write error, or any read error other than a timeout, they call Disconnect and report a
 * disconnected status to the logger. The _stop flag is checked between steps here and is passed by
 * reference into the transport and modem calls. Failure text waits in _strLastError until
 * GetStrLastError consumes it.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.IO.Ports;
using CommonNamespace;

namespace Communications
{
    class CommunicationChannel
    {
        /// <summary>
        /// The three transport objects are created once in the constructor and reused by every
        /// later Connect; serial and modem modes share _commPort.
        /// </summary>
        private CommPortClass _commPort;
        private SocketClass _socket;
        private BluetoothLEClass _ble;
        /// <summary>
        /// Set true only by a successful Connect or by the public setter; Disconnect clears it
        /// whether or not closing succeeds.
        /// </summary>
        private bool _connected;
        private CommunicationParams _params;
        private CommonNamespace.ILogger _logger;
        /// <summary>
        /// Cancellation flag checked before each write, on every pass of the read loop and between
        /// modem script commands. Nothing in this class resets it, so a caller must set Stop back
        /// to false before the channel will write again.
        /// </summary>
        private bool _stop;
        private CommunicationProtocol _communicationProtocol;
        private Buffers _buf;

        /// <summary>
        /// Endpoint label built in Connect and used as the prefix of log lines; it stays empty
        /// until the first Connect.
        /// </summary>
        private string _strName = "";
        /// <summary>
        /// Most recent failure text; error paths write it, and only GetStrLastError clears it.
        /// </summary>
        private string _strLastError = "";

        public bool Connected
        {
            get
            {
                return _connected;
            }
            set
            {
                _connected = value;
            }
        }
        internal CommunicationParams Params
        {
            get
            {
                return _params;
            }
            set
            {
                _params = value;
            }
        }
        internal CommonNamespace.ILogger Logger
        {
            get
            {
                return _logger;
            }
        }
        public string StrLastError
        {
            get
            {
                return _strLastError;
            }
        }
        public bool Stop
        {
            get
            {
                return _stop;
            }
            set
            {
                // Setting true logs an information message before the flag changes; setting false
                // is silent.
                if (value)
                    NotifyInformation(StringProvider.GetString("CommunicationChannel_Stop"));
                _stop = value;
            }
        }
        internal CommunicationProtocol CommunicationProtocol
        {
            get
            {
                return _communicationProtocol;
            }
        }
        internal Buffers Buffer
        {
            get
            {
                return _buf;
            }
            set
            {
                _buf = value;
            }
        }


        /// <summary>
        /// Each transport gets the same logger. The params start at their defaults, so Type is
        /// directcom, the enum's zero value, until a caller assigns Params.
        /// </summary>
        public CommunicationChannel(CommonNamespace.ILogger logger)
        {
            _logger = logger;
            _params = new CommunicationParams();
            _commPort = new CommPortClass();
            _commPort.SetLogger(_logger);
            _socket = new SocketClass();
            _socket.SetLogger(_logger);
            _ble = new BluetoothLEClass();
            _ble.SetLogger(_logger);
            _communicationProtocol = new CommunicationProtocol(this);
            _buf = new Buffers();
        }

        /// <summary>
        /// Returns the pending error text, or the localized completed-operation text when none is
        /// pending, and empties the field so each error is handed out once.
        /// </summary>
        internal string GetStrLastError()
        {
            string ret = _strLastError != "" ? _strLastError :
                StringProvider.GetString("OperationCompleted");
            _strLastError = "";
            return ret;
        }

        private void NotifyInformation(string message)
        {
            // With a null logger this does nothing, so the channel also runs without logging.
            if (_logger != null)
                _logger.OnInformation(ILoggerDescription.ExceptionSource.CommunicationChannel, message);
        }

        /// <summary>
        /// Closes the transport selected by the current Type before opening anything; if that close
        /// fails, its error is returned and nothing is opened.
        /// </summary>
        public CommonNamespace.ILoggerDescription.TypeError Connect()
        {
            string strmessage;
            CommonNamespace.ILoggerDescription.TypeError ret = CommonNamespace.ILoggerDescription.TypeError.commerror_error;
            ret = Disconnect();
            if (ret != CommonNamespace.ILoggerDescription.TypeError.no_error)
                return ret;
            switch (_params.Type)
            {
                case CommunicationParams.tType.directcom:

                    // With ComName "COM3" and ComBaudRate 9600, the label becomes "COM3 9600".
                    _strName = String.Format("{0} {1}", _params.ComName, _params.ComBaudRate);
                    strmessage = String.Format("{0} ({1})", StringProvider.GetString("CommunicationChannel_OpenAttempt"), _strName);
                    NotifyInformation(strmessage);
                    // The serial sequence is open, raise DTR, then raise RTS; each step runs only
                    // after the previous one succeeds, and the first failure's text is stored and
                    // logged.
                    ret = _commPort.OpenPort(_params.ComName, _params.ComBaudRate, _params.ComDataBits, _params.ComParity, _params.ComStopBits, _params.ComHandshake);
                    if (ret != CommonNamespace.ILoggerDescription.TypeError.no_error)
                    {
                        _strLastError = _commPort.GetStrLastError();
                        strmessage = String.Format("{0}: {1}", StringProvider.GetString("fFail"), _strLastError);
                        NotifyInformation(strmessage);
                    }
                    else
                    {
                        NotifyInformation(StringProvider.GetString("fSuccess"));
                        NotifyInformation(StringProvider.GetString("CommunicationChannel_SetDTR"));
                        ret = _commPort.SetDTR(true);
                        if (ret != CommonNamespace.ILoggerDescription.TypeError.no_error)
                        {
                            _strLastError = _commPort.GetStrLastError();
                            strmessage = String.Format("{0}: {1}", StringProvider.GetString("fFail"), _strLastError);
                            NotifyInformation(strmessage);
                        }
                        else
                        {
                            NotifyInformation(StringProvider.GetString("fSuccess"));
                            NotifyInformation(StringProvider.GetString("CommunicationChannel_SetRTS"));
                            ret = _commPort.SetRTS(true);
                            if (ret != CommonNamespace.ILoggerDescription.TypeError.no_error)
                            {
                                _strLastError = _commPort.GetStrLastError();
                                strmessage = String.Format("{0}: {1}", StringProvider.GetString("fFail"), _strLastError);
                                NotifyInformation(strmessage);
                            }
                            else
                            {
                                NotifyInformation(StringProvider.GetString("fSuccess"));
                            }
                        }

                    }
                    break;
                case CommunicationParams.tType.modemcom:
                    _strName = String.Format("{0} {1}", _params.ComName, _params.ComBaudRate);
                    strmessage = String.Format("{0} ({1})", StringProvider.GetString("CommunicationChannel_OpenAttempt"), _strName);

                    NotifyInformation(strmessage);
                    // ConnectModem opens the port and dials by itself; on failure, the text logged
                    // here is read again from the serial port object.
                    ret = ConnectModem();
                    if (ret != CommonNamespace.ILoggerDescription.TypeError.no_error)
                    {
                        _strLastError = _commPort.GetStrLastError();
                        strmessage = String.Format("{0}: {1}", StringProvider.GetString("fFail"), _strLastError);
                        NotifyInformation(strmessage);
                    }
                    else
                        NotifyInformation(StringProvider.GetString("fSuccess"));

                    break;
                case CommunicationParams.tType.ipnet:
                    _strName = String.Format("{0}:{1}", _params.IpAddress, _params.IpPort);
                    strmessage = String.Format("{0} ({1})", StringProvider.GetString("CommunicationChannel_OpenAttempt"), _strName);

                    NotifyInformation(strmessage);
                    // Opens a socket to IpAddress at IpPort, so the label reads as that address, a
                    // colon and the port.
                    ret = _socket.OpenSocket(_params.IpAddress, _params.IpPort);
                    if (ret != CommonNamespace.ILoggerDescription.TypeError.no_error)
                    {
                        _strLastError = _socket.GetStrLastError();
                        strmessage = String.Format("{0}: {1}", StringProvider.GetString("fFail"), _strLastError);
                        NotifyInformation(strmessage);
                    }
                    else
                        NotifyInformation(StringProvider.GetString("fSuccess"));

                    break;

                case CommunicationParams.tType.ble:
                    // The label combines a prefix with the formatted Bluetooth address, and it is
                    // also passed to OpenConnection as the connection name.
                    _strName = String.Format("BLE : {0}", BluetoothLEClass.FormatBluetoothAddress(_params.BluetoothAddress));
                    strmessage = String.Format("{0} ({1})", StringProvider.GetString("CommunicationChannel_OpenAttempt"), _strName);

                    NotifyInformation(strmessage);
                    ret = _ble.OpenConnection(_strName, _params.BluetoothAddress);
                    if (ret != CommonNamespace.ILoggerDescription.TypeError.no_error)
                    {
                        _strLastError = _ble.GetStrLastError();
                        strmessage = String.Format("{0}: {1}", StringProvider.GetString("fFail"), _strLastError);
                        NotifyInformation(strmessage);
                    }
                    else
                        NotifyInformation(StringProvider.GetString("fSuccess"));

                    break;


                // An unrecognised type, including tType.size, fails without touching any
                // transport.
                default:
                    _strLastError = StringProvider.GetString("UnknownConnectionType");
                    ret = CommonNamespace.ILoggerDescription.TypeError.commerror_error;
                    break;
            }
            // Any failure blocks the caller for one second before returning.
            if (ret != CommonNamespace.ILoggerDescription.TypeError.no_error)
                Thread.Sleep(1000);
            // _connected becomes true only here; after a failed Connect it stays false, because
            // the opening Disconnect cleared it.
            if (ret == ILoggerDescription.TypeError.no_error)
            {
                NotifyInformation(StringProvider.GetString("CommunicationChannel_Opened"));
                _connected = true;
            }
            return ret;
        }


        /// <summary>
        /// Closes only the transport selected by the current Type and returns the close result;
        /// _connected is cleared in every case.
        /// </summary>
        public CommonNamespace.ILoggerDescription.TypeError Disconnect()
        {
            CommonNamespace.ILoggerDescription.TypeError ret = CommonNamespace.ILoggerDescription.TypeError.commerror_error;

            NotifyInformation(StringProvider.GetString("CommunicationChannel_Disconnect"));
            switch (_params.Type)
            {
                case CommunicationParams.tType.directcom:
                    ret = _commPort.ClosePort();
                    if (ret != CommonNamespace.ILoggerDescription.TypeError.no_error)
                        _strLastError = _commPort.GetStrLastError();
                    break;
                case CommunicationParams.tType.modemcom:
                    // DisconnectModem stores its own error text when closing the port fails.
                    ret = DisconnectModem();
                    if (ret != CommonNamespace.ILoggerDescription.TypeError.no_error)
                        break;
                    break;
                case CommunicationParams.tType.ipnet:
                    ret = _socket.CloseSocket();
                    if (ret != CommonNamespace.ILoggerDescription.TypeError.no_error)
                        _strLastError = _socket.GetStrLastError();
                    break;
                case CommunicationParams.tType.ble:
                    ret = _ble.CloseConnection();
                    if (ret != CommonNamespace.ILoggerDescription.TypeError.no_error)
                        _strLastError = _ble.GetStrLastError();
                    break;
                default:
                    _strLastError = StringProvider.GetString("UnknownConnectionType");
                    ret = CommonNamespace.ILoggerDescription.TypeError.commerror_error;
                    break;
            }
            _connected = false;
            return ret;
        }

        /// <summary>
        /// With Stop set, it returns commerror without writing. Outgoing bytes are logged before
        /// the write, so even a failed write appears in the exchange log. Any transport error,
        /// timeout included, closes the channel and raises a disconnected status. Exceptions become
        /// commerror, with the exception message saved.
        /// </summary>
        public CommonNamespace.ILoggerDescription.TypeError WriteData(byte[] buffer, int count)
        {
            CommonNamespace.ILoggerDescription.TypeError ret = CommonNamespace.ILoggerDescription.TypeError.commerror_error;
            try
            {
                if (_stop)
                    return CommonNamespace.ILoggerDescription.TypeError.commerror_error;

                if (_logger != null)
                    _logger.OnDataExchange(string.Format("{0} : {1}", _strName, " Out-> "), buffer, 0, count, true);

                switch (_params.Type)
                {
                    case CommunicationParams.tType.directcom:
                    // Once the modem is connected, modem mode writes through the same serial port.
                    case CommunicationParams.tType.modemcom:
                        ret = _commPort.WriteData(buffer, 0, count);
                        if (ret != CommonNamespace.ILoggerDescription.TypeError.no_error)
                        {
                            _strLastError = _commPort.GetStrLastError();
                            // A timeout gets a short message; other errors also include the stored
                            // error text.
                            if (ret != CommonNamespace.ILoggerDescription.TypeError.timeout_error)
                                NotifyInformation(string.Format("{0} : {1} - {2}", _strName, StringProvider.GetString("fFail"), _strLastError));
                            else
                                NotifyInformation(string.Format("{0} : {1}", _strName, StringProvider.GetString("fTimeout")));
                            Disconnect();
                            if (_logger != null)
                            {
                                _logger.OnConnectionsStatusChanged(CommonNamespace.ILoggerDescription.ConnectionStatus.disconnected);
                            }

                        }
                        break;
                    case CommunicationParams.tType.ipnet:
                        ret = _socket.WriteData(buffer, 0, count);
                        if (ret != CommonNamespace.ILoggerDescription.TypeError.no_error)
                        {
                            _strLastError = _socket.GetStrLastError();
                            if (ret != CommonNamespace.ILoggerDescription.TypeError.timeout_error)
                                NotifyInformation(string.Format("{0} : {1} - {2}", _strName, StringProvider.GetString("fFail"), _strLastError));
                            else
                                NotifyInformation(string.Format("{0} : {1}", _strName, StringProvider.GetString("fTimeout")));
                            Disconnect();
                            if (_logger != null)
                            {
                                _logger.OnConnectionsStatusChanged(CommonNamespace.ILoggerDescription.ConnectionStatus.disconnected);
                            }
                        }
                        break;

                    case CommunicationParams.tType.ble:
                        // The BLE write receives _stop by reference, which the serial and socket
                        // writes do not.
                        ret = _ble.WriteData(buffer, 0, count, ref _stop);
                        if (ret != CommonNamespace.ILoggerDescription.TypeError.no_error)
                        {
                            _strLastError = _ble.GetStrLastError();
                            if (ret != CommonNamespace.ILoggerDescription.TypeError.timeout_error)
                                NotifyInformation(string.Format("{0} : {1} - {2}", _strName, StringProvider.GetString("fFail"), _strLastError));
                            else
                                NotifyInformation(string.Format("{0} : {1}", _strName, StringProvider.GetString("fTimeout")));
                            Disconnect();
                            if (_logger != null)
                            {
                                _logger.OnConnectionsStatusChanged(CommonNamespace.ILoggerDescription.ConnectionStatus.disconnected);
                            }
                        }
                        break;


                    default:
                        _strLastError = StringProvider.GetString("UnknownConnectionType");
                        ret = CommonNamespace.ILoggerDescription.TypeError.commerror_error;
                        break;
                }
            }
            catch (System.Exception ex)
            {
                _strLastError = ex.Message;
                ret = CommonNamespace.ILoggerDescription.TypeError.commerror_error;
            }
            return ret;
        }

        /// <summary>
        /// Waits up to msTimeout ms for any data and stores it from buffer[offset], filling at most
        /// to the end of the buffer. It returns after the first successful read, so fewer bytes
        /// than the free space may arrive. A single poll timing out only repeats the loop until the
        /// overall deadline; other errors disconnect and end the loop.
        /// </summary>
        public CommonNamespace.ILoggerDescription.TypeError ReadData(
            byte[] buffer, int offset, ref int nBytesRead, int msTimeout)
        {
            System.Int32 bytesRead = 0;
            // Serial and socket polls each wait at most 100 ms, or less when msTimeout is smaller,
            // so the deadline and Stop are checked again about every 100 ms. With msTimeout 50,
            // each poll waits 50 ms; with 5000, there are up to 50 polls of 100 ms.
            System.Int32 varTimeoutPart = 100;
            CommonNamespace.ILoggerDescription.TypeError ret =
                CommonNamespace.ILoggerDescription.TypeError.no_error;
            DateTime dtTo = DateTime.Now;
            TimeSpan tsTo;
            bool isCriticalError = false;
            nBytesRead = 0;
            try
            {
                switch (_params.Type)
                {
                    case CommunicationParams.tType.directcom:
                    case CommunicationParams.tType.modemcom:
                        // For serial and modem modes, the port timeout is set from the baud-rate
                        // table before polling; at 9600 baud it gets 15.
                        SetCommPortTimeoutsEx(GetRxToutRecommended());
                        break;
                    case CommunicationParams.tType.ipnet:
                        break;
                    case CommunicationParams.tType.ble:
                        break;
                }

                if (varTimeoutPart > msTimeout)
                    varTimeoutPart = msTimeout;
                while (true)
                {
                    // Elapsed time is measured from method entry, so the whole call, not each
                    // poll, is bounded by msTimeout.
                    tsTo = DateTime.Now - dtTo;
                    // Stop is checked before the deadline, so when both apply, the call reports an
                    // interrupt rather than a timeout.
                    if (_stop)
                    {
                        NotifyInformation(string.Format("{0} : {1}", _strName, StringProvider.GetString("fInterrupt")));
                        ret = CommonNamespace.ILoggerDescription.TypeError.commerror_error;
                        break;
                    }
                    if (tsTo.TotalMilliseconds >= msTimeout)
                    {
                        NotifyInformation(string.Format("{0} : {1}", _strName, StringProvider.GetString("fTimeout")));
                        ret = CommonNamespace.ILoggerDescription.TypeError.timeout_error;
                        break;
                    }
                    switch (_params.Type)
                    {
                        case CommunicationParams.tType.directcom:
                        case CommunicationParams.tType.modemcom:
                            // Free space is buffer.Length minus offset minus bytes already read;
                            // with a 256-byte buffer and offset 10, the first poll may fill up to
                            // 246 bytes.
                            ret = _commPort.ReadAnyData(buffer, offset + nBytesRead, buffer.Length - offset - nBytesRead, varTimeoutPart, ref bytesRead, ref _stop);
                            if (ret != CommonNamespace.ILoggerDescription.TypeError.no_error)
                            {
                                _strLastError = _commPort.GetStrLastError();
                                if (ret != CommonNamespace.ILoggerDescription.TypeError.timeout_error)
                                {
                                    isCriticalError = true;
                                    Disconnect();
                                    if (_logger != null)
                                    {
                                        _logger.OnConnectionsStatusChanged(CommonNamespace.ILoggerDescription.ConnectionStatus.disconnected);
                                    }
                                }
                            }
                            break;
                        case CommunicationParams.tType.ipnet:
                            ret = _socket.ReadAnyData(buffer, offset + nBytesRead, buffer.Length - offset - nBytesRead, varTimeoutPart, ref bytesRead, ref _stop);

                            if (ret != CommonNamespace.ILoggerDescription.TypeError.no_error)
                            {
                                _strLastError = _socket.GetStrLastError();
                                if (ret != CommonNamespace.ILoggerDescription.TypeError.timeout_error)
                                {
                                    isCriticalError = true;
                                    Disconnect();
                                    if (_logger != null)
                                    {
                                        _logger.OnConnectionsStatusChanged(CommonNamespace.ILoggerDescription.ConnectionStatus.disconnected);
                                    }
                                }
                            }
                            break;

                        case CommunicationParams.tType.ble:
                            // BLE polls use the whole timeout capped at 3000 ms instead of the 100
                            // ms slice; with msTimeout 10000, each poll waits 3000 ms.
                            ret = _ble.ReadAnyData(buffer, offset + nBytesRead, buffer.Length - offset - nBytesRead, Math.Min(msTimeout, 3000), ref bytesRead, ref _stop);

                            if (ret != CommonNamespace.ILoggerDescription.TypeError.no_error)
                            {
                                _strLastError = _ble.GetStrLastError();
                                if (ret != CommonNamespace.ILoggerDescription.TypeError.timeout_error)
                                {
                                    isCriticalError = true;
                                    Disconnect();
                                    if (_logger != null)
                                    {
                                        _logger.OnConnectionsStatusChanged(CommonNamespace.ILoggerDescription.ConnectionStatus.disconnected);
                                    }
                                }
                            }
                            break;


                        // An unknown type counts as critical and ends the loop at once.
                        default:
                            _strLastError = StringProvider.GetString("UnknownConnectionType");
                            ret = CommonNamespace.ILoggerDescription.TypeError.commerror_error;
                            isCriticalError = true;
                            break;
                    }
                    switch (ret)
                    {
                        case CommonNamespace.ILoggerDescription.TypeError.no_error:
                            // Received bytes are logged from where they were placed, that is
                            // offset plus bytes read earlier.
                            if (_logger != null)
                                _logger.OnDataExchange(string.Format("{0} : {1}", _strName, " In -> "),
                                    buffer, offset + nBytesRead, bytesRead, false);
                            break;

                        case CommonNamespace.ILoggerDescription.TypeError.timeout_error:
                            break;

                        default:
                            NotifyInformation(string.Format("{0} : {1} - {2}", _strName, StringProvider.GetString("fFail"), _strLastError));
                            break;
                    }
                    if (isCriticalError)
                        break;
                    // When one poll times out, the loop sleeps 1 ms and polls again, and the
                    // deadline check at the top decides the final timeout.
                    if (ret == CommonNamespace.ILoggerDescription.TypeError.timeout_error)
                    {
                        Thread.Sleep(1);
                        continue;
                    }

                    // Success leaves the loop after a single read.
                    break;
                }
                // nBytesRead was zeroed on entry and the loop leaves after one successful read, so
                // it ends up equal to that read's count.
                if (ret == CommonNamespace.ILoggerDescription.TypeError.no_error)
                    nBytesRead += bytesRead;
                else
                    return ret;
            }
            catch (System.Exception ex)
            {
                // An exception becomes commerror without disconnecting.
                _strLastError = ex.Message;
                ret = CommonNamespace.ILoggerDescription.TypeError.commerror_error;
            }
            return ret;
        }

        public void SetCommPortTimeoutsEx(int msTimeout)
        {
            // Passes the value straight to the serial port object; ReadData calls this with the
            // value from the baud-rate table.
            _commPort.SetTimeoutsEx(msTimeout);
        }

        /// <summary>
        /// Fixed per-baud values for the serial read timeout. Lower rates get equal or larger
        /// values, and any rate not in the table gets 10; for example 19200 gives 10 and 115200
        /// gives 5.
        /// </summary>
        private int GetRxToutRecommended()
        {
            int tOut;

            switch (_params.ComBaudRate)
            {
                case 1200: tOut = 75; break;
                case 2400: tOut = 60; break;
                case 4800: tOut = 50; break;
                case 9600: tOut = 15; break;
                case 19200: tOut = 10; break;
                case 38400: tOut = 7; break;
                case 57600: tOut = 5; break;
                case 115200: tOut = 5; break;
                default: tOut = 10; break;

            }
            return tOut;
        }

        /// <summary>
        /// Closes all three transports whatever the Type and ignores any exception, but an
        /// exception in one close skips the closes after it. Unlike Disconnect, it changes neither
        /// _connected nor _strLastError.
        /// </summary>
        public void CloseAll()
        {
            try
            {
                _commPort.ClosePort();
                _socket.CloseSocket();
                _ble.CloseConnection();
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Builds a dial script by copying the initter's _zeroScript and appending a dial command.
        /// It then opens the serial port with the configured framing, raises RTS, reads any pending
        /// modem answer into a discarded string, and runs the script. A failure opening the port or
        /// raising RTS returns before any script runs.
        /// </summary>
        public CommonNamespace.ILoggerDescription.TypeError ConnectModem()
        {
            int comBaudRate;
            string answer = "";
            CommonNamespace.ILoggerDescription.TypeError result = CommonNamespace.ILoggerDescription.TypeError.no_error;
            ModemScript initConnScript = new ModemScript();
            ModemInitter modemInitter = new ModemInitter();
            modemInitter.SetLogger(_logger);
            modemInitter.SetCommPortClass(_commPort);

            comBaudRate = _params.ComBaudRate;
            modemInitter._zeroScript.CopyThisToParam(initConnScript);
            // The dial text is ATDT followed by the phone number; with the default PhoneNumber it
            // becomes "ATDT0123456789".
            initConnScript._cmdArray.Add(new ModemScriptCmd(ModemScriptCmd.CmdType.DialUp, 120000, 9600, "ATDT" + _params.PhoneNumber, "CONNECT", "0"));

            result = _commPort.OpenPort(_params.ComName, _params.ComBaudRate, _params.ComDataBits, _params.ComParity, _params.ComStopBits, _params.ComHandshake);
            if (result != CommonNamespace.ILoggerDescription.TypeError.no_error)
            {
                _strLastError = _commPort.GetStrLastError();
                return result;
            }

            result = _commPort.SetRTS(true);
            if (result != CommonNamespace.ILoggerDescription.TypeError.no_error)
            {
                _strLastError = _commPort.GetStrLastError();
                return result;
            }

            modemInitter.RecieveModemAnswer(ref answer, 100, ref _stop);
            result = ExecuteScript(modemInitter, initConnScript);
            return result;
        }
        /// <summary>
        /// Runs the initter's disconnect script only while the port is open, then closes the port.
        /// The close result replaces the script's result, so only a close failure is reported. If
        /// the port is already closed, it returns no_error.
        /// </summary>
        public CommonNamespace.ILoggerDescription.TypeError DisconnectModem()
        {
            CommonNamespace.ILoggerDescription.TypeError result = ILoggerDescription.TypeError.no_error;
            ModemInitter modemInitter = new ModemInitter();
            modemInitter.SetLogger(_logger);
            modemInitter.SetCommPortClass(_commPort);
            ModemScript disconnScript = modemInitter._disconnectScript;
            if (_commPort.IsOpen())
            {
                result = ExecuteScript(modemInitter, disconnScript);
                result = _commPort.ClosePort();
                if (result != CommonNamespace.ILoggerDescription.TypeError.no_error)
                    _strLastError = _commPort.GetStrLastError();
            }
            return result;
        }

        /// <summary>
        /// Runs script commands in order, stopping at the first one that sets exitFlag or when Stop
        /// is set, and returns the status of the last command that set iRet. Failure text goes to
        /// the initter through AddMessageInt. Pause and ClearRxBuf leave iRet unchanged, so a
        /// script that ends with them returns an earlier command's status.
        /// </summary>
        public CommonNamespace.ILoggerDescription.TypeError ExecuteScript(ModemInitter modemInitter, ModemScript script)
        {
            bool exitFlag = false;
            int i, j, rep;
            // FindModem uses this rate from params, not any rate set by an earlier SetBaudRate
            // step in the script.
            int baudRate = _params.ComBaudRate;
            string answer = "";
            string noModemMessage = StringProvider.GetString("ModemInitter_ModemNotFound");
            CommonNamespace.ILoggerDescription.TypeError iRet = CommonNamespace.ILoggerDescription.TypeError.no_error;
            for (i = 0; i < script._cmdArray.Count; i++)
            {
                if (_stop)
                {
                    exitFlag = true;
                    break;
                }
                ModemScriptCmd cmd = (ModemScriptCmd)script._cmdArray[i];
                switch (cmd._cmdType)
                {
                    case ModemScriptCmd.CmdType.FindModem:
                        // A FindModem failure logs a message but sets exitFlag only when Stop
                        // caused the timeout, so otherwise the script goes on.
                        iRet = modemInitter.FindModem(baudRate, ref _stop);
                        if (iRet != ILoggerDescription.TypeError.no_error)
                        {
                            if (iRet == ILoggerDescription.TypeError.timeout_error)
                            {
                                if (_stop)
                                    exitFlag = true;
                                else
                                    modemInitter.AddMessageInt(noModemMessage);
                            }
                            else
                                modemInitter.AddMessageInt(modemInitter.GetStrLastError());
                        }
                        break;
                    case ModemScriptCmd.CmdType.Pause:
                        // A pause is slept in 100 ms steps so Stop is checked at each step; _pause
                        // 250 gives 2 steps (200 ms), and any value below 100 still gives one 100
                        // ms step.
                        int pauseLoops = cmd._pause / 100;
                        if (pauseLoops == 0)
                            pauseLoops++;
                        for (j = 0; j < pauseLoops; j++)
                        {
                            if (_stop)
                            {
                                exitFlag = true;
                                break;
                            }
                            Thread.Sleep(100);
                        }
                        break;
                    case ModemScriptCmd.CmdType.SetBaudRate:
                        // Switches to 8 data bits, no parity, one stop bit and no handshake at the
                        // command's rate, replacing the configured framing.
                        iRet = _commPort.SetFrameParams(cmd._baudRate, 8, Parity.None, StopBits.One, Handshake.None);
                        if (iRet != ILoggerDescription.TypeError.no_error)
                        {
                            modemInitter.AddMessageInt(_commPort.GetStrLastError());
                            exitFlag = true;
                            break;
                        }
                        break;
                    case ModemScriptCmd.CmdType.AtCmd:
                        // An AT command is tried at most twice. A send failure stops the script at
                        // once; a first answer failure retries silently; a second failure logs a
                        // message and stops. exitFlag is reset at each attempt so that a
                        // first-round answer failure does not end the script.
                        for (rep = 0; rep < 2; rep++)
                        {
                            exitFlag = false;
                            iRet = modemInitter.SendModemCommand(cmd._atCmd);
                            if (iRet != ILoggerDescription.TypeError.no_error)
                            {
                                modemInitter.AddMessageInt(modemInitter.GetStrLastError());
                                exitFlag = true;
                                break;
                            }
                            iRet = modemInitter.RecieveModemAnswerEx(cmd._atCmd, cmd._atCmdAns1, cmd._atCmdAns2, cmd._pause, ref _stop);
                            if (iRet == ILoggerDescription.TypeError.no_error)
                                break;
                            if (!_stop)
                            {
                                if (rep > 0)
                                {
                                    if (iRet == ILoggerDescription.TypeError.timeout_error)
                                        modemInitter.AddMessageInt(noModemMessage);
                                    else
                                        modemInitter.AddMessageInt(modemInitter.GetStrLastError());
                                    exitFlag = true;
                                }
                            }
                            else exitFlag = true;
                        }
                        break;

                    case ModemScriptCmd.CmdType.ThreePlus:
                        // Sends the three-plus escape text without waiting for an answer; a send
                        // failure stops the script without logging a message.
                        iRet = modemInitter.SendData("+++");
                        if (iRet != ILoggerDescription.TypeError.no_error)
                        {
                            exitFlag = true;
                            break;
                        }
                        break;

                    case ModemScriptCmd.CmdType.DialUp:
                        iRet = modemInitter.SendModemCommand(cmd._atCmd);
                        if (iRet != ILoggerDescription.TypeError.no_error)
                        {
                            modemInitter.AddMessageInt(modemInitter.GetStrLastError());
                            exitFlag = true;
                        }
                        else
                        {
                            // The wait for the dial answer uses the command's _pause. A timeout is
                            // reported as the modem-not-found message unless Stop was set, and any
                            // failure ends the script.
                            iRet = modemInitter.RecieveModemAnswerDialUp(cmd._pause, ref _stop);
                            if (iRet != ILoggerDescription.TypeError.no_error)
                            {
                                if (!_stop)
                                {
                                    if (iRet == ILoggerDescription.TypeError.timeout_error)
                                        modemInitter.AddMessageInt(noModemMessage);
                                    else modemInitter.AddMessageInt(modemInitter.GetStrLastError());
                                }
                                exitFlag = true;
                            }
                        }
                        break;

                    case ModemScriptCmd.CmdType.ClearRxBuf:
                        // Reads any pending text and logs it with CR and LF removed; iRet is not
                        // affected.
                        answer = "";
                        modemInitter.RecieveModemAnswer(ref answer, 100, ref _stop);
                        if (answer != "")
                        {
                            answer = answer.Replace("\r", "");
                            answer = answer.Replace("\n", "");
                            modemInitter.AddMessageInt("Answer  \"" + answer + "\"");
                        }
                        break;

                    default:
                        break;
                }
                if (exitFlag)
                    break;
            }
            return iRet;
        }
    }
}
