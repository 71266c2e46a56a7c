using System;
using System.IO.Ports;
using System.Text;
using CommonNamespace;

namespace Communications
{
    /// <summary>
    /// Talks to a dial-up AT modem on a port opened by CommPortClass: sends commands and reads the
    /// modem's answers line by line. CommunicationChannel.ExecuteScript runs the scripts step by
    /// step through it. The waits end early when the stop flag is set and then report
    /// timeout_error, as if no answer had come.
    /// </summary>
    class ModemInitter
    {
        /// <summary>
        /// Base initialisation; ConnectModem appends the dial step to a copy of it.
        /// </summary>
        internal ModemScript _zeroScript;

        /// <summary>
        /// Leaves data mode with "+++" between two guard pauses and hangs up.
        /// </summary>
        internal ModemScript _disconnectScript;

        private CommPortClass _commPort;
        private ILogger _logger;
        private string _strLastError;
        private string _lastCmd;
        private byte[] _rxBuffer = new byte[1024];

        /// <summary>
        /// Verbose result codes that end a command. Any of them other than the expected answer
        /// makes the command fail at once.
        /// </summary>
        private static readonly string[] _finalAnswers = { "OK", "CONNECT", "ERROR", "+CME ERROR", "+CMS ERROR",
            "NO CARRIER", "BUSY", "NO DIALTONE", "NO ANSWER" };

        internal ModemInitter()
        {
            _strLastError = "";
            _lastCmd = "";
            _logger = null;
            _commPort = null;

            // "0" is the numeric form of OK, for a modem set to numeric result codes.
            _zeroScript = new ModemScript();
            _zeroScript._name = "Standard";
            _zeroScript._description = "Dial-up modem initialisation";
            _zeroScript._isStandart = 1;
            _zeroScript._isEditable = 0;
            _zeroScript._isGsm = 0;
            _zeroScript._cmdArray.Add(new ModemScriptCmd(ModemScriptCmd.CmdType.FindModem, 1000, 9600, "AT", "OK", "0"));
            _zeroScript._cmdArray.Add(new ModemScriptCmd(ModemScriptCmd.CmdType.AtCmd, 3000, 9600, "ATZ", "OK", "0"));
            _zeroScript._cmdArray.Add(new ModemScriptCmd(ModemScriptCmd.CmdType.AtCmd, 3000, 9600, "ATE0V1", "OK", "0"));
            _zeroScript._cmdArray.Add(new ModemScriptCmd(ModemScriptCmd.CmdType.ClearRxBuf, 100, 9600, "", "", ""));

            // The pauses exceed the usual one-second escape guard time (register S12).
            _disconnectScript = new ModemScript();
            _disconnectScript._name = "Disconnect";
            _disconnectScript._description = "Dial-up modem hang-up";
            _disconnectScript._isStandart = 1;
            _disconnectScript._isEditable = 0;
            _disconnectScript._isGsm = 0;
            _disconnectScript._cmdArray.Add(new ModemScriptCmd(ModemScriptCmd.CmdType.Pause, 1200, 9600, "", "", ""));
            _disconnectScript._cmdArray.Add(new ModemScriptCmd(ModemScriptCmd.CmdType.ThreePlus, 0, 9600, "+++", "", ""));
            _disconnectScript._cmdArray.Add(new ModemScriptCmd(ModemScriptCmd.CmdType.Pause, 1200, 9600, "", "", ""));
            _disconnectScript._cmdArray.Add(new ModemScriptCmd(ModemScriptCmd.CmdType.AtCmd, 3000, 9600, "ATH0", "OK", "0"));
        }

        internal void SetLogger(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// The port the modem is on; it must be opened by the owner.
        /// </summary>
        internal void SetCommPortClass(CommPortClass commPort)
        {
            _commPort = commPort;
        }

        /// <summary>
        /// Passes a script message to the log.
        /// </summary>
        internal void AddMessageInt(string message)
        {
            if (_logger != null)
                _logger.OnInformation(ILoggerDescription.ExceptionSource.CommunicationChannel, message);
        }

        /// <summary>
        /// Get and clear last error
        /// </summary>
        /// <returns>last error string or ModemInitter_OperationComplete</returns>
        internal string GetStrLastError()
        {
            string sRet = ((_strLastError != "")
                ? _strLastError
                : StringProvider.GetString(StringProvider.ModemInitter_OperationComplete));
            _strLastError = "";
            return sRet;
        }

        /// <summary>
        /// Sends a string as it is, without a line end ("+++").
        /// </summary>
        internal ILoggerDescription.TypeError SendData(string data)
        {
            byte[] buf = Encoding.ASCII.GetBytes(data);
            if (_logger != null)
                _logger.OnDataExchange(string.Format("{0} : {1}", _commPort.ComName, " Out-> "), buf, 0, buf.Length, true);
            ILoggerDescription.TypeError errorOperation = _commPort.WriteData(buf, 0, buf.Length);
            if (errorOperation != ILoggerDescription.TypeError.no_error)
                _strLastError = _commPort.GetStrLastError();
            return errorOperation;
        }

        /// <summary>
        /// Sends an AT command ended by CR. The command is kept to recognise its echo.
        /// </summary>
        internal ILoggerDescription.TypeError SendModemCommand(string cmd)
        {
            _lastCmd = cmd;
            return SendData(cmd + "\r");
        }

        /// <summary>
        /// Collects everything the modem sends during ms milliseconds and appends it to ans.
        /// </summary>
        /// <returns>no_error when something came, timeout_error when nothing came or on stop,
        /// commerror_error on a port error</returns>
        internal ILoggerDescription.TypeError RecieveModemAnswer(ref string ans, int ms, ref bool stop)
        {
            bool received = false;
            DateTime dtStart = DateTime.Now;
            while (true)
            {
                int nBytesRead = 0;
                ILoggerDescription.TypeError errorOperation = ReadChunk(dtStart, ms, ref nBytesRead, ref stop);
                if (errorOperation == ILoggerDescription.TypeError.timeout_error)
                    break;
                if (errorOperation != ILoggerDescription.TypeError.no_error)
                    return errorOperation;
                ans += Encoding.ASCII.GetString(_rxBuffer, 0, nBytesRead);
                received = true;
            }
            return received ? ILoggerDescription.TypeError.no_error : ILoggerDescription.TypeError.timeout_error;
        }

        /// <summary>
        /// Waits up to pause milliseconds for the answer to cmd: a line that begins with ans1 or
        /// ans2 (the echo of cmd is skipped).
        /// </summary>
        /// <returns>no_error on the expected answer, protcomm_error on another result code or on
        /// other text only, timeout_error when nothing came or on stop, commerror_error on a port
        /// error</returns>
        internal ILoggerDescription.TypeError RecieveModemAnswerEx(string cmd, string ans1, string ans2, int pause, ref bool stop)
        {
            return WaitAnswer(cmd, ans1, ans2, pause, ref stop);
        }

        /// <summary>
        /// Waits up to pause milliseconds for CONNECT after the dial command.
        /// </summary>
        /// <returns>as RecieveModemAnswerEx; NO CARRIER, BUSY, NO DIALTONE, NO ANSWER or ERROR
        /// give protcomm_error</returns>
        internal ILoggerDescription.TypeError RecieveModemAnswerDialUp(int pause, ref bool stop)
        {
            return WaitAnswer(_lastCmd, "CONNECT", null, pause, ref stop);
        }

        /// <summary>
        /// Sets the port to baud (8N1, as the SetBaudRate step does) if it runs at another rate,
        /// then sends "AT" up to three times, waiting a second each time for OK.
        /// </summary>
        /// <returns>no_error when the modem answered, timeout_error when it did not (or on stop),
        /// protcomm_error on another answer, commerror_error on a port error</returns>
        internal ILoggerDescription.TypeError FindModem(int baud, ref bool stop)
        {
            ILoggerDescription.TypeError errorOperation = ILoggerDescription.TypeError.no_error;
            if (_commPort.ComBaudRate != baud)
            {
                errorOperation = _commPort.SetFrameParams(baud, 8, Parity.None, StopBits.One, Handshake.None);
                if (errorOperation != ILoggerDescription.TypeError.no_error)
                {
                    _strLastError = _commPort.GetStrLastError();
                    return errorOperation;
                }
            }
            for (int i = 0; i < 3; i++)
            {
                errorOperation = SendModemCommand("AT");
                if (errorOperation != ILoggerDescription.TypeError.no_error)
                    break;
                errorOperation = WaitAnswer("AT", "OK", "0", 1000, ref stop);
                if (errorOperation == ILoggerDescription.TypeError.no_error || stop)
                    break;
            }
            return errorOperation;
        }

        /// <summary>
        /// Reads one chunk into _rxBuffer, waiting at most until ms after dtStart.
        /// </summary>
        private ILoggerDescription.TypeError ReadChunk(DateTime dtStart, int ms, ref int nBytesRead, ref bool stop)
        {
            nBytesRead = 0;
            int msLeft = ms - (int)(DateTime.Now - dtStart).TotalMilliseconds;
            if (stop || msLeft <= 0)
                return ILoggerDescription.TypeError.timeout_error;
            ILoggerDescription.TypeError errorOperation = _commPort.ReadAnyData(_rxBuffer, 0, _rxBuffer.Length, msLeft, ref nBytesRead, ref stop);
            if (errorOperation == ILoggerDescription.TypeError.no_error)
            {
                if (_logger != null)
                    _logger.OnDataExchange(string.Format("{0} : {1}", _commPort.ComName, " In -> "), _rxBuffer, 0, nBytesRead, false);
            }
            else if (stop)
            {
                // CommPortClass reports a stop as commerror_error; here it ends the wait.
                errorOperation = ILoggerDescription.TypeError.timeout_error;
            }
            else if (errorOperation != ILoggerDescription.TypeError.timeout_error)
            {
                _strLastError = _commPort.GetStrLastError();
            }
            return errorOperation;
        }

        private ILoggerDescription.TypeError WaitAnswer(string echo, string ans1, string ans2, int ms, ref bool stop)
        {
            string pending = "";
            string answer = "";
            DateTime dtStart = DateTime.Now;
            while (true)
            {
                int nBytesRead = 0;
                ILoggerDescription.TypeError errorOperation = ReadChunk(dtStart, ms, ref nBytesRead, ref stop);
                if (errorOperation == ILoggerDescription.TypeError.timeout_error)
                    break;
                if (errorOperation != ILoggerDescription.TypeError.no_error)
                    return errorOperation;
                pending += Encoding.ASCII.GetString(_rxBuffer, 0, nBytesRead);

                // Only whole lines (ended by CR or LF) are judged; the rest waits for more data.
                int end;
                while ((end = pending.IndexOfAny(new char[] { '\r', '\n' })) != -1)
                {
                    string line = pending.Substring(0, end).Trim();
                    pending = pending.Substring(end + 1);
                    if (line == "" || (echo != null && line == echo.Trim()))
                        continue;
                    answer += (answer == "" ? "" : " ") + line;
                    if (IsAnswer(line, ans1) || IsAnswer(line, ans2))
                        return ILoggerDescription.TypeError.no_error;
                    foreach (string final in _finalAnswers)
                    {
                        if (line.StartsWith(final))
                        {
                            _strLastError = UnexpectedAnswer(answer);
                            return ILoggerDescription.TypeError.protcomm_error;
                        }
                    }
                }
            }
            pending = pending.Trim();
            if (pending != "" && (echo == null || pending != echo.Trim()))
                answer += (answer == "" ? "" : " ") + pending;
            if (answer != "" && !stop)
            {
                _strLastError = UnexpectedAnswer(answer);
                return ILoggerDescription.TypeError.protcomm_error;
            }
            return ILoggerDescription.TypeError.timeout_error;
        }

        private static bool IsAnswer(string line, string ans)
        {
            return !string.IsNullOrEmpty(ans) && line.StartsWith(ans);
        }

        private static string UnexpectedAnswer(string answer)
        {
            return StringProvider.GetString(StringProvider.ModemInitter_ModemUnexpectedAnswer) + " \"" + answer + "\"";
        }
    }
}
