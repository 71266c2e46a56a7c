/*
 * Wraps one System.IO.Ports.SerialPort so that callers get ILoggerDescription.TypeError codes
 * instead of exceptions. OpenPort checks that the port name is listed, then opens it with up to
 * five attempts. After opening, it takes the port's native SafeFileHandle from the stream by
 * reflection, so that the kernel32 calls can set COMMTIMEOUTS and clear device errors directly.
 * Each failure stores its message in _strLastError for GetStrLastError and, for most exception
 * types, reports it to the optional logger with a prefix built by GetMethodName. ClosePort drops
 * the native handle and the cached timeout, so the next OpenPort sets up both again.
 */
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using System;
using System.Reflection;
using CommonNamespace;
using System.IO.Ports;
using System.Threading;

namespace Communications
{
    /// <summary>
    /// One instance keeps the same SerialPort object for its whole life and can open and close it
    /// many times. The port settings can be set only while it is closed, so OpenPort must come
    /// before SetFrameParams, ReadData, WriteData and the timeout calls.
    /// </summary>
    internal class CommPortClass
    {
        /// <summary>
        /// Message from the most recent failure, or "" when there is none; GetStrLastError reads it
        /// and resets it to "".
        /// </summary>
        private string _strLastError;
        private string _name;
        private int _baudRate;
        private int _dataBits;
        /// <summary>
        /// Created once in the constructor and never replaced, so members dereference it without a
        /// null check.
        /// </summary>
        private SerialPort _handle;
        private Parity _parity;
        private StopBits _stopbits;
        private Handshake _handshake;

        private ILogger _logger;

        /// <summary>
        /// Name shown in GetMethodName prefixes until OpenPort stores a real port name.
        /// </summary>
        private const String defaultName = "unknown port";

        /// <summary>
        /// Win32 EscapeCommFunction function codes for the dwFunc argument, which set or clear
        /// XON/XOFF, RTS, DTR and break, or reset the device.
        /// </summary>
        internal const UInt32 SETXOFF = 1;
        internal const UInt32 SETXON = 2;
        internal const UInt32 SETRTS = 3;
        internal const UInt32 CLRRTS = 4;
        internal const UInt32 SETDTR = 5;
        internal const UInt32 CLRDTR = 6;
        internal const UInt32 RESETDEV = 7;
        internal const UInt32 SETBREAK = 8;
        internal const UInt32 CLRBREAK = 9;

        /// <summary>
        /// Win32 system error codes: file not found, invalid name, access denied, and the
        /// overlapped I/O pending, incomplete and aborted states.
        /// </summary>
        internal const uint ERROR_FILE_NOT_FOUND = 2;
        internal const uint ERROR_INVALID_NAME = 123;
        internal const uint ERROR_ACCESS_DENIED = 5;
        internal const uint ERROR_IO_PENDING = 997;
        internal const uint ERROR_IO_INCOMPLETE = 996;
        internal const uint ERROR_OPERATION_ABORTED = 995;

        /// <summary>
        /// Native handle behind the open port, filled by GetUnsafeHandle. It is null while closed
        /// or when reflection fails, and in that case SetTimeouts and MyClearCommError do nothing.
        /// </summary>
        private SafeFileHandle _unsafehandle;

        /// <summary>
        /// Mirrors the Win32 COMMTIMEOUTS layout field for field, so the order must not change.
        /// Values are in milliseconds: a read waits at most ReadIntervalTimeout between bytes, and
        /// at most Multiplier × bytes requested + Constant in total.
        /// </summary>
        internal struct COMMTIMEOUTS
        {
            internal int ReadIntervalTimeout;
            internal int ReadTotalTimeoutMultiplier;
            internal int ReadTotalTimeoutConstant;
            internal int WriteTotalTimeoutMultiplier;
            internal int WriteTotalTimeoutConstant;
        };

        /// <summary>
        /// Mirrors Win32 COMSTAT, where the hold and EOF bits share one 32-bit word (Flags),
        /// followed by the input and output queue byte counts.
        /// </summary>
        internal struct COMSTAT
        {
            /// <summary>
            /// Bit masks to test against Flags, such as fCtsHold for transmission waiting on CTS or
            /// fXoffSent for an XOFF already sent.
            /// </summary>
            internal const uint fCtsHold  = 0x1;
            internal const uint fDsrHold  = 0x2;
            internal const uint fRlsdHold = 0x4;
            internal const uint fXoffHold = 0x8;
            internal const uint fXoffSent = 0x10;
            internal const uint fEof      = 0x20;
            internal const uint fTxim     = 0x40;
            internal uint Flags;
            internal uint cbInQue;
            internal uint cbOutQue;
        };

        [DllImport("kernel32.dll", SetLastError = false)]
        internal static extern bool GetCommTimeouts(SafeFileHandle hFile, out COMMTIMEOUTS lpCommTimeouts);

        [DllImport("kernel32.dll", SetLastError = false)]
        internal static extern bool SetCommTimeouts(SafeFileHandle hFile, [In] ref COMMTIMEOUTS lpCommTimeouts);

        [DllImport("kernel32.dll", SetLastError = false)]
        internal static extern bool EscapeCommFunction(SafeFileHandle hFile, uint dwFunc);

        /// <summary>
        /// Overload that takes the COMSTAT pointer as IntPtr, so a caller can pass IntPtr.Zero when
        /// it does not need queue statistics.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = false)]
        internal static extern bool ClearCommError(SafeFileHandle hFile, out uint lpErrors, IntPtr lpStat);

        /// <summary>
        /// Overload that fills a COMSTAT; MyClearCommError uses this one and discards the result.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = false)]
        internal static extern bool ClearCommError(SafeFileHandle hFile, out uint lpErrors, out COMSTAT cs);

        public string ComName
        {
            get { return _name; }
        }

        public int ComBaudRate
        {
            get
            {
                // Reads the live SerialPort value, so it reflects SetFrameParams changes; -1 is
                // returned only when no SerialPort object exists.
                if (_handle != null)
                    return _handle.BaudRate;
                return -1;
            }
        }

        /// <summary>
        /// Numeric settings start at -1 to mark "not configured" until OpenPort stores real values.
        /// </summary>
        internal CommPortClass()
        {
            _strLastError = "";
            _name = defaultName;
            _baudRate = -1;
            _dataBits = -1;
            _parity = Parity.None;
            _stopbits = StopBits.One;
            _handshake = Handshake.None;
            _logger = null;
            _handle = new SerialPort();
        }

        /// <summary>
        /// Closes the port when the object is collected while still open; ClosePort catches its own
        /// exceptions, so nothing is thrown from the finalizer.
        /// </summary>
        ~CommPortClass()
        {
            if (_handle != null && _handle.IsOpen)
                ClosePort();
        }

        /// <summary>
        /// Builds the prefix that NotifyException puts before an exception message. The method
        /// signature is shortened to its name with "..." in place of any parameter list, and the
        /// class name and port name are added.
        /// </summary>
        internal string GetMethodName(MethodBase b)
        {
            char[] szComplements = new char[] {'(', ')'};
            int nPos;
            int nPosStart;
            int nPosEnd;
            string strClassFunction = b.ToString();
            // MethodBase.ToString starts with the return type and a space, for example "Int32
            // Foo(Byte[], Int32)". Everything up to and including that first space is dropped,
            // leaving "Foo(Byte[], Int32)".
            nPos = strClassFunction.IndexOf(" ");
            if (nPos != -1)
                strClassFunction = strClassFunction.Remove(0, nPos + 1);
            nPosStart = strClassFunction.IndexOf(szComplements[0]);
            nPosEnd = strClassFunction.IndexOf(szComplements[1]);
            // For "Foo(Byte[], Int32)", nPosStart is 3 and nPosEnd is 17. The 13 characters
            // between them are removed, giving "Foo()", and then "..." is inserted, giving
            // "Foo(...)". For an empty list such as "ClosePort()" the gap is 1, so nothing is
            // removed or inserted.
            if (nPosStart != -1 && nPosEnd != -1 && nPosEnd > nPosStart)
            {
                strClassFunction = strClassFunction.Remove(nPosStart + 1, (nPosEnd - nPosStart) - 1);
                if ((nPosEnd - nPosStart) > 1)
                    strClassFunction = strClassFunction.Insert(nPosStart + 1, "...");
            }
            // For example "CommPortClass : ReadData(...) (COM3) : ". GetType() gives the runtime
            // type, so a derived class shows its own name.
            return GetType().Name + " : " + strClassFunction + " (" + _name + ") : ";
        }

        /// <summary>
        /// Get and clear last error
        /// </summary>
        /// <returns>last error string or OperationCompleted</returns>
        internal string GetStrLastError()
        {
            // Tests against "" rather than null; every assignment in this class stores a string,
            // so "" is the "no error" state.
            string sRet = ((_strLastError != "")
                ? _strLastError
                : StringProvider.GetString("OperationCompleted"));
            _strLastError = "";
            return sRet;
        }

        /// <summary>
        /// Set logger
        /// </summary>
        /// <param name="logger">logger</param>
        internal void SetLogger(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Notify an exception on a method
        /// </summary>
        /// <param name="method">method generating the exception</param>
        /// <param name="exception">exception info</param>
        internal void NotifyException(string method, string exception)
        {
            // Without a logger set, the call does nothing; the caller still records the message in
            // _strLastError itself.
            if (_logger != null)
                _logger.OnException(ILoggerDescription.ExceptionSource.CommunicationChannel,
                    method + exception);
        }

        /// <summary>
        /// Close communication channel
        /// </summary>
        /// <returns>operation error</returns>
        internal ILoggerDescription.TypeError ClosePort()
        {
            var errorOperation = ILoggerDescription.TypeError.no_error;
            try
            {
                // A closed port is a no-op that returns no_error.
                if (IsOpen())
                {
                    _handle.Close();
                    // Clearing the native handle makes SetTimeouts and MyClearCommError skip their
                    // kernel32 calls while closed. Resetting _msTimeout to -1 makes the next
                    // OpenPort apply its timeouts again, because SetTimeoutsEx skips a value equal
                    // to the cached one.
                    _unsafehandle = null;
                    _msTimeout = -1;
                }
            }
            catch (InvalidOperationException exc)
            {
                NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
                _strLastError = exc.Message;
                errorOperation = ILoggerDescription.TypeError.commerror_error;
            }
            catch (Exception exc)
            {
                NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
                _strLastError = exc.Message;
                errorOperation = ILoggerDescription.TypeError.commerror_error;
            }
            return errorOperation;
        }

        /// <summary>
        /// Open a communication channel
        /// </summary>
        /// <param name="name">port name</param>
        /// <param name="baudRate">port baud rate</param>
        /// <param name="dataBits">port databits</param>
        /// <param name="parity">port parity</param>
        /// <param name="stopbits">port stop bits</param>
        /// <param name="handshake">port handshake</param>
        /// <returns>operation error</returns>
        internal ILoggerDescription.TypeError OpenPort(string name, int baudRate, int dataBits, Parity parity,
            StopBits stopbits, Handshake handshake)
        {
            int i = 0;
            const int szTimeout = 5;
            string[] strList = null;
            ILoggerDescription.TypeError errorOperation = ILoggerDescription.TypeError.no_error;

            // The settings are recorded before any check, so even a failed OpenPort leaves _name
            // set, and later log prefixes show that name.
            _name = name;
            _baudRate = baudRate;
            _dataBits = dataBits;
            _parity = parity;
            _stopbits = stopbits;
            _handshake = handshake;

            // These setters run outside any try. A value SerialPort rejects, or a change to an
            // already open port, throws to the caller instead of returning an error code.
            _handle.PortName = name;
            _handle.BaudRate = baudRate;
            _handle.DataBits = dataBits;
            _handle.Parity = parity;
            _handle.StopBits = stopbits;
            _handle.Handshake = handshake;
            // DTR and RTS are raised on every open. ReadTimeout gives 100 ms and WriteTimeout
            // gives 10 s on the managed side; SetTimeoutsEx below then uses WriteTimeout as the
            // native write constant.
            _handle.DtrEnable = true;
            _handle.RtsEnable = true;
            _handle.ReadTimeout = 100;
            _handle.WriteTimeout = 10000;

            try
            {
                // If enumerating the ports fails, strList stays null and the name is treated as
                // not present.
                strList = SerialPort.GetPortNames();
            }
            catch (Exception )
            {
                // ignored
            }

            if (strList != null)
            {
                // The comparison is an exact, case-sensitive string match. When no entry matches,
                // i ends equal to strList.Length, which the check below uses to detect "not
                // found".
                for (i = 0; i < strList.Length; i++)
                {
                    if (strList[i].Equals(_handle.PortName))
                        break;
                }
            }
            // Returns without trying to open, so no exception is logged for a missing port; only
            // _strLastError is set.
            if (strList == null || (strList != null && (i >= strList.Length)))
            {
                _strLastError = StringProvider.GetString("SerialPortDoesntExist") + " (" + _handle.PortName + ")";
                errorOperation = ILoggerDescription.TypeError.commerror_error;
                return errorOperation;
            }

            // Up to five open attempts. A success breaks out before the 100 ms sleep, so the delay
            // only follows a failed attempt, for at most about 500 ms of sleeping in total.
            for (i = 0; i < szTimeout; i++)
            {
                try
                {
                    // Order matters. The native handle exists only after Open, and the timeout and
                    // clear calls need it. Errors are cleared before and after setting timeouts,
                    // so the port starts with no pending error state.
                    _handle.Open();
                    GetUnsafeHandle();
                    MyClearCommError();
                    SetTimeoutsEx(10);
                    MyClearCommError();
                    errorOperation = ILoggerDescription.TypeError.no_error;
                    break;
                }
                catch (InvalidOperationException exc)
                {
                    NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
                    _strLastError = exc.Message;
                    errorOperation = ILoggerDescription.TypeError.commerror_error;
                }
                catch (ArgumentOutOfRangeException exc)
                {
                    NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
                    _strLastError = exc.Message;
                    errorOperation = ILoggerDescription.TypeError.commerror_error;
                }
                catch (ArgumentException exc)
                {
                    NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
                    _strLastError = exc.Message;
                    errorOperation = ILoggerDescription.TypeError.commerror_error;
                }
                catch (System.IO.IOException exc)
                {
                    NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
                    _strLastError = exc.Message;
                    errorOperation = ILoggerDescription.TypeError.commerror_error;
                }
                catch (UnauthorizedAccessException exc)
                {
                    _strLastError = exc.Message;
                    errorOperation = ILoggerDescription.TypeError.commerror_error;
                }
                catch (Exception exc)
                {
                    NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
                    _strLastError = exc.Message;
                    errorOperation = ILoggerDescription.TypeError.commerror_error;
                }

                Thread.Sleep(100);
            }

            // Returns the result of the last attempt only: no_error after any success, otherwise
            // commerror_error with the final attempt's message in _strLastError.
            return errorOperation;
        }

        /// <summary>
        /// Set RTS line state
        /// </summary>
        /// <param name="state">RTS state</param>
        /// <returns>operation error</returns>
        internal ILoggerDescription.TypeError SetRTS(bool state)
        {
            int x;
            const int szTimeout = 5;
            ILoggerDescription.TypeError errorOperation = ILoggerDescription.TypeError.no_error;
            // Up to five attempts with no delay between them; the result of the last attempt is
            // returned.
            for (x = 0; x < szTimeout; x++)
            {
                try
                {
                    // SerialPort throws InvalidOperationException here, for example when the
                    // handshake mode itself drives RTS; each attempt logs and records it.
                    _handle.RtsEnable = state;
                    errorOperation = ILoggerDescription.TypeError.no_error;
                    break;
                }
                catch (InvalidOperationException exc)
                {
                    NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
                    _strLastError = exc.Message;
                    errorOperation = ILoggerDescription.TypeError.commerror_error;
                }
                catch (Exception exc)
                {
                    NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
                    _strLastError = exc.Message;
                    errorOperation = ILoggerDescription.TypeError.commerror_error;
                }
            }
            return errorOperation;
        }

        /// <summary>
        /// Set DTR line state
        /// </summary>
        /// <param name="state">DTR state</param>
        /// <returns>operation error</returns>
        internal ILoggerDescription.TypeError SetDTR(bool state)
        {
            int x;
            const int szTimeout = 5;
            ILoggerDescription.TypeError errorOperation = ILoggerDescription.TypeError.no_error;
            for (x = 0; x < szTimeout; x++)
            {
                try
                {
                    // Same retry pattern as SetRTS, applied to the DTR line.
                    _handle.DtrEnable = state;
                    errorOperation = ILoggerDescription.TypeError.no_error;
                    break;
                }
                catch (InvalidOperationException exc)
                {
                    NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
                    _strLastError = exc.Message;
                    errorOperation = ILoggerDescription.TypeError.commerror_error;
                }
                catch (Exception exc)
                {
                    NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
                    _strLastError = exc.Message;
                    errorOperation = ILoggerDescription.TypeError.commerror_error;
                }
            }
            return errorOperation;
        }

        /// <summary>
        /// Set baud rate, data bits, parity and stop bits
        /// </summary>
        /// <param name="baudRate">port baud rate</param>
        /// <param name="dataBits">port databits</param>
        /// <param name="parity">port parity</param>
        /// <param name="stopbits">port stop bits</param>
        /// <param name="handshake">port handshake</param>
        /// <returns>operation error</returns>
        internal ILoggerDescription.TypeError SetFrameParams(int baudRate, int dataBits, Parity parity, StopBits stopbits, Handshake handshake)
        {
            ILoggerDescription.TypeError errorOperation = ILoggerDescription.TypeError.no_error;
            try
            {
                // Applied one at a time; if a setter throws, the earlier settings stay applied and
                // the later ones are skipped. Only the SerialPort changes; the fields recorded by
                // OpenPort keep their values.
                _handle.BaudRate = baudRate;
                _handle.DataBits = dataBits;
                _handle.Parity = parity;
                _handle.StopBits = stopbits;
                _handle.Handshake = handshake;
            }
            catch (Exception exc)
            {
                NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
                _strLastError = exc.Message;
                errorOperation = ILoggerDescription.TypeError.commerror_error;
            }
            return errorOperation;
        }

        /// <summary>
        /// Check port is opened
        /// </summary>
        /// <returns>true/false opened/closed</returns>
        internal bool IsOpen()
        {
            return _handle.IsOpen;
        }

        /// <summary>
        /// Write data to port
        /// </summary>
        /// <param name="outBuffer">buffer to write</param>
        /// <param name="offset">where is the start of the buffer</param>
        /// <param name="count">how much data to write</param>
        /// <returns>operation error</returns>
        internal ILoggerDescription.TypeError WriteData(byte[] outBuffer, int offset, int count)
        {
            ILoggerDescription.TypeError errorOperation = ILoggerDescription.TypeError.no_error;
            try
            {
                // Blocks until the data is handed off or the write timeout expires.
                _handle.Write(outBuffer, offset, count);
            }
            catch (ArgumentNullException exc)
            {
                NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
                _strLastError = exc.Message;
                errorOperation = ILoggerDescription.TypeError.commerror_error;
            }
            catch (InvalidOperationException exc)
            {
                NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
                _strLastError = exc.Message;
                errorOperation = ILoggerDescription.TypeError.commerror_error;
            }
            catch (ArgumentOutOfRangeException exc)
            {
                NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
                _strLastError = exc.Message;
                errorOperation = ILoggerDescription.TypeError.commerror_error;
            }
            catch (ArgumentException exc)
            {
                NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
                _strLastError = exc.Message;
                errorOperation = ILoggerDescription.TypeError.commerror_error;
            }
            catch (TimeoutException exc)
            {
                _strLastError = exc.Message;
                errorOperation = ILoggerDescription.TypeError.timeout_error;
            }
            catch (Exception exc)
            {
                NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
                _strLastError = exc.Message;
                errorOperation = ILoggerDescription.TypeError.commerror_error;
            }
            return errorOperation;
        }

        /// <summary>
        /// Read data from port
        /// </summary>
        /// <param name="inBuffer">buffer to read</param>
        /// <param name="offset">where is the data read</param>
        /// <param name="count">how much data to read</param>
        /// <param name="nBytesRead">how much data was read</param>
        /// <returns>operation error</returns>
        internal ILoggerDescription.TypeError ReadData(byte[] inBuffer, int offset, int count, ref int nBytesRead)
        {
            ILoggerDescription.TypeError errorOperation = ILoggerDescription.TypeError.no_error;
            // Reset first, so any exception path reports zero bytes read.
            nBytesRead = 0;
            try
            {
                // SerialPort.Read may return fewer than count bytes; only nBytesRead of them,
                // starting at offset, are valid.
                nBytesRead = _handle.Read(inBuffer, offset, count);
            }
            catch (ArgumentNullException exc)
            {
                NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
                _strLastError = exc.Message;
                errorOperation = ILoggerDescription.TypeError.commerror_error;
            }
            catch (InvalidOperationException exc)
            {
                NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
                _strLastError = exc.Message;
                errorOperation = ILoggerDescription.TypeError.commerror_error;
            }
            catch (ArgumentOutOfRangeException exc)
            {
                NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
                _strLastError = exc.Message;
                errorOperation = ILoggerDescription.TypeError.commerror_error;
            }
            catch (ArgumentException exc)
            {
                NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
                _strLastError = exc.Message;
                errorOperation = ILoggerDescription.TypeError.commerror_error;
            }
            catch (TimeoutException exc)
            {
                // A timeout with no data is an expected outcome for polling callers such as
                // ReadAnyData, so it is not logged.
                _strLastError = exc.Message;
                errorOperation = ILoggerDescription.TypeError.timeout_error;
            }
            catch (Exception exc)
            {
                NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
                _strLastError = exc.Message;
                errorOperation = ILoggerDescription.TypeError.commerror_error;
            }
            return errorOperation;
        }

        /// <summary>
        /// Read data from port
        /// </summary>
        /// <param name="inBuffer">buffer to read</param>
        /// <param name="offset">where is the data read</param>
        /// <param name="count">how much data to read</param>
        /// <param name="msTimeout">timeout</param>
        /// <param name="nBytesRead">how much data was read</param>
        /// <param name="stop">flag to indicate that data must not be readed anymore</param>
        /// <returns>operation error</returns>
        internal ILoggerDescription.TypeError ReadAnyData(byte[] inBuffer, int offset, int count, int msTimeout, ref int nBytesRead, ref bool stop)
        {
            ILoggerDescription.TypeError errorOperation = ILoggerDescription.TypeError.no_error;
            // Polls ReadData until something other than a timeout happens, the deadline passes, or
            // stop becomes true. The deadline uses wall-clock DateTime.Now and is checked only
            // between reads, so one ReadData call can run past msTimeout.
            DateTime dtStart = DateTime.Now;
            nBytesRead = 0;
            while (true)
            {
                // stop is re-read on every pass and is checked before the deadline. A stop request
                // returns commerror_error with nBytesRead 0, even when the deadline has also
                // passed.
                if (stop)
                {
                    errorOperation = ILoggerDescription.TypeError.commerror_error;
                    break;
                }
                nBytesRead = 0;
                // With msTimeout 0 or less, this returns timeout_error on the first pass without
                // reading at all.
                if ((DateTime.Now - dtStart).TotalMilliseconds >= msTimeout)
                {
                    errorOperation = ILoggerDescription.TypeError.timeout_error;
                    break;
                }
                // Reads into the buffer after offset, up to count
                // bytes.
                errorOperation = ReadData(inBuffer, offset, count, ref nBytesRead);
                // Success and every non-timeout error both end the loop, so the caller gets the
                // bytes or the failure from that single read; only timeouts are retried, after a 1
                // ms sleep.
                if (errorOperation != ILoggerDescription.TypeError.timeout_error)
                    break;
                Thread.Sleep(1);
            }
            return errorOperation;
        }

        /// <summary>
        /// Get unsafe handle of port to improve managed performance
        /// </summary>
        internal void GetUnsafeHandle()
        {
            try
            {
                // Reads the non-public instance field "_handle" from the runtime type of the
                // port's BaseStream. BaseStream throws while the port is closed, and a missing
                // field leaves f null so GetValue throws; both cases end in the catch below.
                var bs = _handle.BaseStream;
                var type = bs.GetType();
                var f = type.GetField("_handle", BindingFlags.Instance | BindingFlags.NonPublic);
                _unsafehandle = (SafeFileHandle)f.GetValue(bs);
            }
            catch (Exception )
            {
                // Failure is silent. With a null handle, the port still works through SerialPort,
                // but the native timeout and error-clear calls are skipped.
                _unsafehandle = null;
            }
        }

        /// <summary>
        /// Set timeouts method
        /// </summary>
        /// <param name="ReadIntervalTimeout">read interval timeout</param>
        /// <param name="ReadTotalTimeoutMultiplier">read total timeout multiplier</param>
        /// <param name="ReadTotalTimeoutConstant">read total timeout constant</param>
        /// <param name="WriteTotalTimeoutMultiplier">write total timeout multiplier</param>
        /// <param name="WriteTotalTimeoutConstant">write total timeout constant</param>
        internal void SetTimeouts(int ReadIntervalTimeout, int ReadTotalTimeoutMultiplier, int ReadTotalTimeoutConstant,  
            int WriteTotalTimeoutMultiplier, int WriteTotalTimeoutConstant)
        {
            try
            {
                int i;
                // Packs the five values into a COMMTIMEOUTS. For the Win32 meaning of each field,
                // see the struct above.
                COMMTIMEOUTS ct = new COMMTIMEOUTS();
                ct.ReadIntervalTimeout = ReadIntervalTimeout;
                ct.ReadTotalTimeoutMultiplier = ReadTotalTimeoutMultiplier;
                ct.ReadTotalTimeoutConstant = ReadTotalTimeoutConstant;
                ct.WriteTotalTimeoutMultiplier = WriteTotalTimeoutMultiplier;
                ct.WriteTotalTimeoutConstant = WriteTotalTimeoutConstant;
                if (_unsafehandle != null)
                {
                    // Makes up to two attempts, ignoring the final result. Since SetLastError is
                    // false, no Win32 error is recorded, and the caller is not told whether the
                    // timeouts took effect.
                    for (i = 0; i < 2; i++)
                    {
                        if (SetCommTimeouts(_unsafehandle, ref ct))
                            break;
                    }
                }
            }
            catch (Exception exc)
            {
                NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
                _strLastError = exc.Message;
            }
        }

        /// <summary>
        /// Last read timeout value passed to SetTimeoutsEx; -1 means none since the last open or
        /// close.
        /// </summary>
        private int _msTimeout = -1;

        /// <summary>
        ///  Set a global timeout
        /// </summary>
        /// <param name="msTimeout">timeout in milliseconds</param>
        public void SetTimeoutsEx(int msTimeout)
        {
            try
            {
                // Repeated calls with the same value make no kernel32 call.
                if (_msTimeout != msTimeout)
                { 
                    // For example, with msTimeout 10 and WriteTimeout 10000: a read ends after a
                    // 10 ms gap between bytes or 0 × count + 11 = 11 ms in total, and a write may
                    // take up to 10000 ms regardless of length.
                    SetTimeouts(msTimeout, 0, msTimeout + 1, 0, _handle.WriteTimeout);
                    _msTimeout = msTimeout;
                }
            }
            catch (Exception exc)
            {
                NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
                _strLastError = exc.Message;
            }
        }

        /// <summary>
        /// Clear communication errors
        /// </summary>
        internal void MyClearCommError()
        {
            try
            {
                int i;
                uint dwErrorFlags;
                COMSTAT cs;
                // Clears the device's error state so I/O can continue, up to two attempts. The
                // returned error flags and COMSTAT are discarded, and with no native handle
                // nothing is done.
                if (_unsafehandle != null)
                {
                    for (i = 0; i < 2; i++)
                    {
                        if (ClearCommError(_unsafehandle, out dwErrorFlags, out cs))
                            break;
                    }
                }
            }
            catch (Exception exc)
            {
                NotifyException(GetMethodName(MethodInfo.GetCurrentMethod()), exc.Message);
                _strLastError = exc.Message;
            }
        }
    }
}
