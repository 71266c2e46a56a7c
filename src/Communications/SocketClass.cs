using System;
using System.Net.Sockets;
using CommonNamespace;

namespace Communications
{
    /// <summary>
    /// TCP client of the ipnet connection type. Same conventions as CommPortClass: every operation
    /// returns a TypeError, the text of the last error is kept for GetStrLastError, and exceptions
    /// are reported to the logger.
    /// </summary>
    internal class SocketClass
    {
        private string _strLastError;
        private string _name;
        private Socket _socket;

        private ILogger _logger;

        private const String defaultName = "unknown socket";

        internal SocketClass()
        {
            _strLastError = "";
            _name = defaultName;
            _socket = null;
            _logger = null;
        }

        /// <summary>
        /// Get and clear last error
        /// </summary>
        /// <returns>last error string or OperationCompleted</returns>
        internal string GetStrLastError()
        {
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
        /// Notify an exception on a method, as "SocketClass : OpenSocket (10.0.0.1:502) : text"
        /// </summary>
        /// <param name="method">method generating the exception</param>
        /// <param name="exception">exception info</param>
        internal void NotifyException(string method, string exception)
        {
            if (_logger != null)
                _logger.OnException(ILoggerDescription.ExceptionSource.CommunicationChannel,
                    GetType().Name + " : " + method + " (" + _name + ") : " + exception);
        }

        /// <summary>
        /// Connect to a TCP server. A socket that is still open is closed first.
        /// </summary>
        /// <param name="ip">address or host name</param>
        /// <param name="port">TCP port</param>
        /// <returns>operation error</returns>
        internal ILoggerDescription.TypeError OpenSocket(string ip, int port)
        {
            ILoggerDescription.TypeError errorOperation = CloseSocket();
            if (errorOperation != ILoggerDescription.TypeError.no_error)
                return errorOperation;

            _name = ip + ":" + port;
            try
            {
                _socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
                _socket.Connect(ip, port);
            }
            catch (Exception exc)
            {
                NotifyException("OpenSocket", exc.Message);
                _strLastError = exc.Message;
                errorOperation = ILoggerDescription.TypeError.commerror_error;
                if (_socket != null)
                {
                    _socket.Close();
                    _socket = null;
                }
            }
            return errorOperation;
        }

        /// <summary>
        /// Close the connection. Closing a socket that is not open returns no_error.
        /// </summary>
        /// <returns>operation error</returns>
        internal ILoggerDescription.TypeError CloseSocket()
        {
            ILoggerDescription.TypeError errorOperation = ILoggerDescription.TypeError.no_error;
            try
            {
                if (_socket != null)
                {
                    // Dropped even when Close throws, so a later open starts clean.
                    Socket s = _socket;
                    _socket = null;
                    s.Close();
                }
            }
            catch (Exception exc)
            {
                NotifyException("CloseSocket", exc.Message);
                _strLastError = exc.Message;
                errorOperation = ILoggerDescription.TypeError.commerror_error;
            }
            return errorOperation;
        }

        /// <summary>
        /// Write data to the socket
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
                // A blocking Send returns only when every byte is queued, so fewer bytes means
                // the connection failed.
                if (_socket == null || _socket.Send(outBuffer, offset, count, SocketFlags.None) != count)
                {
                    _strLastError = StringProvider.GetString(StringProvider.SocketClass_SendDataError) + " (" + _name + ")";
                    errorOperation = ILoggerDescription.TypeError.commerror_error;
                }
            }
            catch (Exception exc)
            {
                NotifyException("WriteData", exc.Message);
                _strLastError = exc.Message;
                errorOperation = ILoggerDescription.TypeError.commerror_error;
            }
            return errorOperation;
        }

        /// <summary>
        /// Wait for data and read what has arrived, up to count bytes
        /// </summary>
        /// <param name="inBuffer">buffer to read</param>
        /// <param name="offset">where is the data read</param>
        /// <param name="count">how much data to read at most</param>
        /// <param name="msTimeout">timeout</param>
        /// <param name="nBytesRead">how much data was read</param>
        /// <param name="stop">flag to indicate that data must not be readed anymore</param>
        /// <returns>operation error: timeout_error when nothing came in time, commerror_error on
        /// stop, on a closed connection or on a socket error</returns>
        internal ILoggerDescription.TypeError ReadAnyData(byte[] inBuffer, int offset, int count, int msTimeout, ref int nBytesRead, ref bool stop)
        {
            ILoggerDescription.TypeError errorOperation = ILoggerDescription.TypeError.no_error;
            DateTime dtStart = DateTime.Now;
            nBytesRead = 0;
            try
            {
                while (true)
                {
                    // As in CommPortClass, a stop request is reported as commerror_error.
                    if (stop)
                    {
                        errorOperation = ILoggerDescription.TypeError.commerror_error;
                        break;
                    }
                    if ((DateTime.Now - dtStart).TotalMilliseconds >= msTimeout)
                    {
                        errorOperation = ILoggerDescription.TypeError.timeout_error;
                        break;
                    }
                    if (_socket == null)
                    {
                        _strLastError = StringProvider.GetString(StringProvider.SocketClass_ReceiveDataError) + " (" + _name + ")";
                        errorOperation = ILoggerDescription.TypeError.commerror_error;
                        break;
                    }
                    // Waits at most 10 ms, so stop and the timeout are checked often. Poll also
                    // answers true when the peer has closed the connection.
                    if (_socket.Poll(10000, SelectMode.SelectRead))
                    {
                        nBytesRead = _socket.Receive(inBuffer, offset, count, SocketFlags.None);
                        if (nBytesRead == 0)
                        {
                            // Readable with no data: the other side closed the connection.
                            _strLastError = StringProvider.GetString(StringProvider.SocketClass_ReceiveDataError) + " (" + _name + ")";
                            errorOperation = ILoggerDescription.TypeError.commerror_error;
                        }
                        break;
                    }
                }
            }
            catch (Exception exc)
            {
                NotifyException("ReadAnyData", exc.Message);
                _strLastError = exc.Message;
                nBytesRead = 0;
                errorOperation = ILoggerDescription.TypeError.commerror_error;
            }
            return errorOperation;
        }
    }
}
