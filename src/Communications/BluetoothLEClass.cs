/*
 * Opens a Bluetooth LE link to a device at a 48-bit address, finds a UART-style GATT service with
 * a transmit and a receive characteristic, and exchanges framed messages over them. OpenConnection
 * must succeed first: it fills _device, _txchar and _rxchar and subscribes
 * Characteristic_ValueChanged, which appends incoming indication bytes to _readBuffer under
 * _readBufferSync and signals _onRecevedEvent. WriteData frames a payload with PrepareWriteBuffer
 * and sends it in 20-byte writes through WriteDataInt. PrepareWriteBuffer adds a length header, a
 * CRC, byte stuffing and start and end markers. ReadAnyData waits on the event, unstuffs bytes up
 * to an end marker and returns the payload when the CRC matches. Failures come back as TypeError
 * codes, with their text held in _strLastError for GetStrLastError.
 */
using CommonNamespace;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Windows.Storage.Streams;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Bluetooth;
using System.Windows;
using System.IO.Ports;

namespace Communications
{
    partial class BluetoothLEClass
    {
        #region Class variables

        /// <summary>
        /// Text of the most recent failure. GetStrLastError hands it out once and then clears it,
        /// so each error path stores its message here before returning.
        /// </summary>
        private string _strLastError;
        /// <summary>
        /// Label set by OpenConnection and used only in log headers and in GetMethodName output. It
        /// is null until the first OpenConnection call.
        /// </summary>
        private string _name;
        private ILogger _logger;

        /// <summary>
        /// Framing bytes: START opens a frame and resets the decoder, REPLACE means the next byte
        /// was XORed with MASK, and END closes a frame. Any body byte equal to one of the three
        /// markers is sent as REPLACE followed by the byte XOR 0x20, so 0x7a travels as 0x7b 0x5a.
        /// </summary>
        private const byte MARKER_PPP_START = 0x7a;
        private const byte MARKER_PPP_REPLACE = 0x7b;
        private const byte MARKER_PPP_END = 0x7c;
        private const byte MARKER_PPP_MASK = 0x20;

        private ulong _bluetoothAddress;

        private BluetoothLEDevice _device;
        private GattCharacteristic _rxchar;
        private GattCharacteristic _txchar;

        /// <summary>
        /// Holds one encoded outgoing frame. In the worst case every body byte is escaped, giving 2
        /// * (count + 4) + 2 bytes, so a payload above 2043 bytes no longer fits in 4096.
        /// </summary>
        private byte[] _writeBuffer = new byte[4096];
        /// <summary>
        /// _readBuffer collects raw indication bytes from the event handler, _tempBuffer1 is the
        /// reader's snapshot of them, and _rcvBuffer holds the unstuffed frame being decoded.
        /// _readBuffer and _readLength are guarded by _readBufferSync in both the handler and
        /// ReadAnyData.
        /// </summary>
        private byte[] _readBuffer = new byte[4096];
        private byte[] _tempBuffer1 = new byte[4096];
        private byte[] _rcvBuffer = new byte[4096];
        private int _writeLength;
        private int _readLength;
        private object _readBufferSync = new object();

        /// <summary>
        /// OpenConnection overwrites this value with its own argument, so setting the property
        /// beforehand does not choose the device that is opened.
        /// </summary>
        public ulong BluetoothAddress
        {
            get { return _bluetoothAddress; }
            set { _bluetoothAddress = value; }
        }

        /// <summary>
        /// Set by the indication handler, and by ReadAnyData when it puts bytes back. An auto-reset
        /// event clears itself after releasing one wait, and several Sets before a wait act as one;
        /// this is enough because the reader takes all pending bytes at once.
        /// </summary>
        private AutoResetEvent _onRecevedEvent = new AutoResetEvent(false);

        public static string strCodeName = "AST";

        // AST custom UART service for all transfer
        public static string strUartService = "514cd95a-888d-11e9-bc42-526af7764f64";

        // AST custom UART for Host-accessible data 
        public static string strUartServiceCh4Tx = "514ce440-888d-11e9-bc42-526af7764f64";
        public static string strUartServiceCh4Rx = "514ce5b2-888d-11e9-bc42-526af7764f64";

        #endregion

        #region Class constructor and destructor

        internal BluetoothLEClass()
        {
            _strLastError = "";
            _bluetoothAddress = 0;
            _logger = null;
        }

        /// <summary>
        /// Finalizer: calls CloseAll on the finalizer thread. Unlike CloseConnection, it neither
        /// catches exceptions nor resets the buffer lengths.
        /// </summary>
        ~BluetoothLEClass()
        {
            CloseAll();
        }

        #endregion

        #region Class common functions

        /// <summary>
        /// Builds a log prefix from a MethodBase. It cuts the text up to the first space (the
        /// return type) and collapses a non-empty parameter list to "...". For "Void
        /// OpenConnection(System.String, UInt64)" the result is "BluetoothLEClass :
        /// OpenConnection(...) (name) : ", while an empty list stays "()".
        /// </summary>
        internal string GetMethodName(System.Reflection.MethodBase b)
        {
            int offLeft, offRight;
            string str = b.ToString();
            offLeft = str.IndexOf(" ");
            if (offLeft != -1)
            {
                str = str.Remove(0, offLeft + 1);
            }
            offLeft = str.IndexOf("(");
            offRight = str.IndexOf(")");
            if (offLeft != -1 && offRight != -1 && offRight > offLeft)
            {
                str = str.Remove(offLeft + 1, offRight - offLeft - 1);
                if (offRight - offLeft > 1)
                {
                    str = str.Insert(offLeft + 1, "...");
                }
            }
            return GetType().Name + " : " + str + " (" + _name + ") : ";
        }

        /// <summary>
        /// Read-once accessor: returns the last error text, or the OperationCompleted string when
        /// none is stored. It then clears the text, so the next call reports success unless a new
        /// error is recorded.
        /// </summary>
        internal string GetStrLastError()
        {
            string str = _strLastError != "" ? _strLastError : StringProvider.GetString("OperationCompleted");
            _strLastError = "";
            return str;
        }

        #endregion

        #region Common interface to exchange class in entire data

        /// <summary>
        /// The logger may be null, because every logging helper here checks for null before use.
        /// </summary>
        internal void SetLogger(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Forwards the method prefix joined with the message to the logger as a
        /// communication-channel exception. It does nothing while no logger is set.
        /// </summary>
        internal void NotifyException(string method, string exception)
        {
            if (_logger != null)
            {
                _logger.OnException(ILoggerDescription.ExceptionSource.CommunicationChannel, method + exception);
            }
        }

        /// <summary>
        /// Formats the low 48 bits as six colon-separated hex pairs, most significant byte first,
        /// and ignores higher bits. For example, 0x0011223344AA becomes 00:11:22:33:44:AA.
        /// </summary>
        internal static string FormatBluetoothAddress(ulong mac)
        {
            return string.Format("{0}:{1}:{2}:{3}:{4}:{5}",
                    (mac >> (8 * 5) & 0xff).ToString("X2"),
                    (mac >> (8 * 4) & 0xff).ToString("X2"),
                    (mac >> (8 * 3) & 0xff).ToString("X2"),
                    (mac >> (8 * 2) & 0xff).ToString("X2"),
                    (mac >> (8 * 1) & 0xff).ToString("X2"),
                    (mac & 0xff).ToString("X2"));
        }

        /// <summary>
        /// Calls CloseAll and turns any exception into commerror_error, keeping the message for
        /// GetStrLastError. The buffer lengths are reset even on failure, so the next connection
        /// starts with empty write and read counts.
        /// </summary>
        internal ILoggerDescription.TypeError CloseConnection()
        {
            ILoggerDescription.TypeError err = ILoggerDescription.TypeError.no_error;
            try
            {
                CloseAll();
            }
            catch (System.InvalidOperationException exception)
            {
                NotifyException(GetMethodName(System.Reflection.MethodBase.GetCurrentMethod()), exception.Message);
                _strLastError = exception.Message;
                err = ILoggerDescription.TypeError.commerror_error;
            }
            catch (Exception exception)
            {
                NotifyException(GetMethodName(System.Reflection.MethodBase.GetCurrentMethod()), exception.Message);
                _strLastError = exception.Message;
                err = ILoggerDescription.TypeError.commerror_error;
            }
            _writeLength = 0;
            _readLength = 0;
            return err;
        }

        /// <summary>
        /// Passes a buffer range to the logger for display, and is a no-op without a logger.
        /// </summary>
        internal void ShowBufferComm(string header, byte[] outBuffer, int offset, int count, bool isOut)
        {
            if (_logger != null)
            {
                _logger.OnDataExchange(header, outBuffer, offset, count, isOut);
            }
        }

        /// <summary>
        /// Runs the connection stages in order, each needing the one before: resolve the device,
        /// get the UART service, list its characteristics, pick Tx and Rx by UUID, then enable
        /// indications on Rx. Every async call is waited on synchronously, so this blocks the
        /// calling thread. The first failing stage stores a message, usually with the formatted
        /// address, and returns commerror_error. A no_error result means WriteData and ReadAnyData
        /// can be used.
        /// </summary>
        internal ILoggerDescription.TypeError OpenConnection(string name, ulong bluetoothAddress)
        {
            // Each loop header reassigns nMaxCounter, so the device and service stages make one
            // attempt and the characteristics and CCCD stages make up to five. Attempts are
            // separated by nTimeout milliseconds of sleep, and a failing last attempt returns
            // without sleeping.
            int i = 0, nMaxCounter = 5, nTimeout = 500;

            GattWriteResult res = null;
            GattDeviceServicesResult services = null;
            GattCharacteristicsResult chars = null;
            ILoggerDescription.TypeError err = ILoggerDescription.TypeError.no_error;

            _bluetoothAddress = bluetoothAddress;
            _writeLength = 0;
            _readLength = 0;
            _name = name;

            // A null device and a thrown exception both count as a failed attempt. If there was an
            // exception, its text is appended to the stored message.
            for (i = 0, nMaxCounter = 1; i < nMaxCounter; i++)
            {
                string strLocalError = "";
                try
                {
                    _device = BluetoothLEDevice.FromBluetoothAddressAsync(_bluetoothAddress).GetAwaiter().GetResult();
                    if (_device != null)
                    {
                        break;
                    }
                }
                catch (Exception exception)
                {
                    strLocalError = exception.Message;
                }
                if (i == (nMaxCounter - 1))
                {
                    _strLastError = string.Format("{0} ({1})", StringProvider.GetString("Bluetooth_FailedToGetDevice"),
                                                    FormatBluetoothAddress(_bluetoothAddress));
                    if (!strLocalError.Equals(""))
                    {
                        _strLastError += string.Format(" ({0})", strLocalError);
                    }
                    err = ILoggerDescription.TypeError.commerror_error;
                    return err;
                }
                Thread.Sleep(nTimeout);
            }

            for (i = 0, nMaxCounter = 1; i < nMaxCounter; i++)
            {
                string strLocalError = "";
                try
                {
                    // This step succeeds only with status Success and at least one service. Cached
                    // mode allows the answer to come from the system's GATT cache rather than a
                    // fresh query of the device.
                    services = _device.GetGattServicesForUuidAsync(new Guid(strUartService), BluetoothCacheMode.Cached).GetAwaiter().GetResult();
                    if (services != null && services.Status == GattCommunicationStatus.Success && services.Services.Any())
                    {
                        break;
                    }
                }
                catch (Exception exception)
                {
                    strLocalError = exception.Message;
                }
                if (i == (nMaxCounter - 1))
                {
                    _strLastError = string.Format("{0}",
                                                StringProvider.GetString("Bluetooth_FailedToGetUartService"));
                    if (!strLocalError.Equals(""))
                    {
                        _strLastError += string.Format(" ({0})", strLocalError);
                    }
                    err = ILoggerDescription.TypeError.commerror_error;
                    return err;
                }
                Thread.Sleep(nTimeout);
            }

            for (i = 0, nMaxCounter = 5; i < nMaxCounter; i++)
            {
                string strLocalError = "";
                try
                {
                    // Only the first returned service is used. A Success status with an empty
                    // characteristic list is retried like an error.
                    chars = services.Services.First().GetCharacteristicsAsync().GetAwaiter().GetResult();
                    if (chars != null && chars.Status == GattCommunicationStatus.Success && chars.Characteristics.Any())
                    {
                        break;
                    }
                }
                catch (Exception exception)
                {
                    strLocalError = exception.Message;
                }
                if (i == (nMaxCounter - 1))
                {
                    _strLastError = string.Format("{0} ({1})", StringProvider.GetString("Bluetooth_FailedToGetUartCharacteristicsList"),
                                                    FormatBluetoothAddress(_bluetoothAddress));
                    if (!strLocalError.Equals(""))
                    {
                        _strLastError += string.Format(" ({0})", strLocalError);
                    }
                    err = ILoggerDescription.TypeError.commerror_error;
                    return err;
                }
                Thread.Sleep(nTimeout);
            }

            // Matches on Guid.ToString text, which is lowercase and hyphenated, against the
            // lowercase UUID strings above. Both fields are cleared first, so characteristics from
            // an earlier connection cannot pass the check below.
            try
            {
                _rxchar = null;
                _txchar = null;
                foreach (GattCharacteristic ch in chars.Characteristics)
                {
                    string strUuid = ch.Uuid.ToString();
                    if (strUuid.Equals(strUartServiceCh4Tx))
                    {
                        _txchar = ch;
                    }
                    if (strUuid.Equals(strUartServiceCh4Rx))
                    {
                        _rxchar = ch;
                    }
                }
            }
            catch (Exception exception)
            {
                NotifyException(GetMethodName(System.Reflection.MethodBase.GetCurrentMethod()), exception.Message);
                _strLastError = exception.Message;
                err = ILoggerDescription.TypeError.commerror_error;
            }

            // Both directions are required, and missing either one ends the open with
            // commerror_error.
            if ((_rxchar == null) || (_txchar == null))
            {
                _strLastError = string.Format("{0} ({1})", StringProvider.GetString("Bluetooth_FailedToGetUartCharacteristics"),
                                                        FormatBluetoothAddress(_bluetoothAddress));
                err = ILoggerDescription.TypeError.commerror_error;
                return err;
            }

            // Writing Indicate to the Rx descriptor asks the device to push values. The handler is
            // attached only after that write succeeds, so no data reaches _readBuffer before then.
            for (i = 0, nMaxCounter = 5; i < nMaxCounter; i++)
            {
                string strLocalError = "";
                try
                {
                    res = _rxchar.WriteClientCharacteristicConfigurationDescriptorWithResultAsync(
                                GattClientCharacteristicConfigurationDescriptorValue.Indicate).GetAwaiter().GetResult();
                    if (res != null && res.Status == GattCommunicationStatus.Success)
                    {
                        _rxchar.ValueChanged += Characteristic_ValueChanged;
                        break;
                    }
                }
                catch (Exception exception)
                {
                    strLocalError = exception.Message;
                }
                if (i == (nMaxCounter - 1))
                {
                    _strLastError = string.Format("{0} ({1})", StringProvider.GetString("Bluetooth_FailedToWriteCCCD"),
                                                        FormatBluetoothAddress(_bluetoothAddress));
                    if (!strLocalError.Equals(""))
                    {
                        _strLastError += string.Format(" ({0})", strLocalError);
                    }
                    err = ILoggerDescription.TypeError.commerror_error;
                    return err;
                }
                Thread.Sleep(nTimeout);
            }
            return err;
        }


        /// <summary>
        /// Sends one chunk: copies the range into a new array and writes it with response, so the
        /// call waits for the device's acknowledgement. It returns protcomm_error on a non-success
        /// status and commerror_error on a null result or an exception. When _txchar is null it
        /// returns no_error without writing anything.
        /// </summary>
        private ILoggerDescription.TypeError WriteDataInt(byte[] outBuffer, int offset, int count)
        {
            GattWriteResult res = null;
            ILoggerDescription.TypeError err = ILoggerDescription.TypeError.no_error;
            try
            {
                if (_txchar != null)
                {
                    byte[] arg = new byte[count];
                    Array.Copy(outBuffer, offset, arg, 0, count);
                    res = _txchar.WriteValueWithResultAsync(arg.AsBuffer(), GattWriteOption.WriteWithResponse).GetAwaiter().GetResult();
                    if (res != null)
                    {
                        GattCommunicationStatus status = res.Status;
                        if (status != GattCommunicationStatus.Success)
                        {
                            _strLastError = string.Format("{0} ({1})", StringProvider.GetString("Bluetooth_FailedToWriteCharacteristic"),
                                                FormatBluetoothAddress(_bluetoothAddress));
                            err = ILoggerDescription.TypeError.protcomm_error;
                            return ILoggerDescription.TypeError.protcomm_error;
                        }
                    }
                    else
                    {
                        err = ILoggerDescription.TypeError.commerror_error;
                        return ILoggerDescription.TypeError.commerror_error;
                    }
                }
            }
            catch (Exception exception)
            {
                NotifyException(GetMethodName(System.Reflection.MethodBase.GetCurrentMethod()), exception.Message);
                _strLastError = exception.Message;
                err = ILoggerDescription.TypeError.commerror_error;
            }
            return err;
        }

        /// <summary>
        /// Encodes the payload into _writeBuffer, then sends it in order in slices of at most 20
        /// bytes, so a 45-byte frame goes out as 20, 20 and 5. The stop flag is checked before each
        /// slice and aborts with protcomm_error, leaving the frame partly sent. The first failing
        /// slice ends the write with its error, and only a fully sent frame is logged.
        /// </summary>
        internal ILoggerDescription.TypeError WriteData(byte[] outBuffer, int offset, int count, ref bool stop)
        {
            int nOffset = 0, nMaxPacketLength = 20, nSendPacketLength = 0;
            ILoggerDescription.TypeError err = ILoggerDescription.TypeError.no_error;

            PrepareWriteBuffer(outBuffer, offset, count);

            while (nOffset < _writeLength)
            {
                if (stop)
                {
                    err = ILoggerDescription.TypeError.protcomm_error;
                    return ILoggerDescription.TypeError.protcomm_error;
                }
                nSendPacketLength = _writeLength - nOffset;
                if (nSendPacketLength > nMaxPacketLength)
                {
                    nSendPacketLength = nMaxPacketLength;
                }
                err = WriteDataInt(_writeBuffer, nOffset, nSendPacketLength);
                if (err != ILoggerDescription.TypeError.no_error)
                {
                    return err;
                }
                nOffset += nSendPacketLength;
            }
            if (err == ILoggerDescription.TypeError.no_error)
            {
                ShowBufferComm(string.Format("BLE OUT>>> {0} ({1} bytes)", _name, _writeLength.ToString("D4")), _writeBuffer, 0, _writeLength, false);
            }
            return err;
        }

        /// <summary>
        /// Runs on a Bluetooth callback thread for each indication. It copies the value out of the
        /// WinRT buffer, appends what fits in _readBuffer under the lock, drops the rest, then
        /// signals the reader. For example, with 4090 bytes pending, a 20-byte value adds 6 bytes
        /// and loses 14.
        /// </summary>
        private void Characteristic_ValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            var reader = DataReader.FromBuffer(args.CharacteristicValue);
            byte[] tempBuffer = new byte[reader.UnconsumedBufferLength];
            reader.ReadBytes(tempBuffer);

            lock (_readBufferSync)
            {
                int nCopy = Math.Min(_readBuffer.Length - _readLength, tempBuffer.Length);
                Array.Copy(tempBuffer, 0, _readBuffer, _readLength, nCopy);
                _readLength += nCopy;
            }
            _onRecevedEvent.Set();
        }

        /// <summary>
        /// Waits for one complete frame and copies its payload into inBuffer at offset. The timeout
        /// counts from entry rather than per wait, and each pass waits at most 100 ms, so the
        /// deadline is checked at least that often. Stop gives commerror_error and the deadline
        /// gives timeout_error, and nBytesRead is set only on success. Escape state and decoded
        /// length are locals, so a partly decoded frame is lost when the call returns.
        /// </summary>
        internal ILoggerDescription.TypeError ReadAnyData(byte[] inBuffer, int offset, int count, int msTimeout, ref int nBytesRead, ref bool stop)
        {
            DateTime DT = DateTime.Now;
            int nPacketNumReceived = 0, nPacketLength = 0, responseLen = 0, i;
            bool fScreen = false, fTrailer = false;
            ILoggerDescription.TypeError err = ILoggerDescription.TypeError.no_error;

            nBytesRead = 0;
            while (true)
            {
                if (stop)
                {
                    err = ILoggerDescription.TypeError.commerror_error;
                    break;
                }
                if ((DateTime.Now - DT).TotalMilliseconds >= msTimeout)
                {
                    err = ILoggerDescription.TypeError.timeout_error;
                    break;
                }
                int colBytes = 0;
                // All pending bytes are taken in one step under the lock and the shared count is
                // zeroed. The handler can therefore keep appending while this copy is decoded.
                if (_onRecevedEvent.WaitOne(100))
                {
                    lock (_readBufferSync)
                    {
                        Array.Copy(_readBuffer, 0, _tempBuffer1, 0, _readLength);
                        colBytes = _readLength;
                        _readLength = 0;
                    }

                    ShowBufferComm(string.Format("BLE IN >>> {0} ({1} bytes)", _name, colBytes.ToString("D4")), _tempBuffer1, 0, colBytes, false);

                    nPacketNumReceived++;
                    fTrailer = false;
                    // Unstuffing loop. On continue, the for increment runs before the !fTrailer
                    // test, so after END the index sits on the first byte past it. fScreen
                    // survives between chunks, so an escape split across two indications still
                    // decodes, and bytes beyond _rcvBuffer's 4096 are dropped.
                    for (i = 0; i < colBytes && !fTrailer; i++)
                    {
                        if (stop)
                        {
                            err = ILoggerDescription.TypeError.commerror_error;
                            break;
                        }
                        // Escaped byte: the XOR is undone, so 0x5a after REPLACE becomes 0x7a.
                        if (fScreen)
                        {
                            if (responseLen < _rcvBuffer.Length)
                            {
                                _rcvBuffer[responseLen++] = (byte)(_tempBuffer1[i] ^ MARKER_PPP_MASK);
                            }
                            fScreen = false;
                            continue;
                        }
                        switch (_tempBuffer1[i])
                        {
                            // START discards anything decoded so far, so noise or a broken frame
                            // before it is ignored.
                            case MARKER_PPP_START:
                                fScreen = false;
                                responseLen = 0;
                                continue;
                            case MARKER_PPP_REPLACE:
                                {
                                    fScreen = true;
                                    continue;
                                }
                            case MARKER_PPP_END:
                                {
                                    fTrailer = true;
                                    continue;
                                }
                        }
                        if (responseLen < _rcvBuffer.Length)
                        {
                            _rcvBuffer[responseLen++] = _tempBuffer1[i];
                        }
                    }

                    // Bytes after an END marker are put back in front of the pending data so the
                    // next frame is decoded on a later wake-up.
                    if (fTrailer && i < colBytes)
                    {
                        // Pending bytes are shifted right by nLeft and the leftover is placed in
                        // front, keeping arrival order; Array.Copy handles the overlapping move
                        // correctly. nLeft is clipped to the free space, so leftover that does not
                        // fit is lost.
                        lock (_readBufferSync)
                        {
                            int nLeft = Math.Min(colBytes - i, _readBuffer.Length - _readLength);
                            Array.Copy(_readBuffer, 0, _readBuffer, nLeft, _readLength);
                            Array.Copy(_tempBuffer1, i, _readBuffer, 0, nLeft);
                            _readLength += nLeft;
                        }
                        // Signalling makes the next WaitOne return at once, so the leftover is
                        // decoded without waiting for new data.
                        _onRecevedEvent.Set();
                    }

                    // The trailer is examined once decoding stops at an END marker or the chunk
                    // ends. Four bytes is the minimum: a 2-byte header plus a 2-byte CRC.
                    if (fTrailer)
                    {
                        // A frame shorter than four bytes is not cleared here. It keeps
                        // accumulating until the next START resets it.
                        if (responseLen >= 4)
                        {
                            // The header length is big-endian and is only logged. Acceptance
                            // depends on the CRC and on whether the payload fits in count.
                            int realDataLen = (_rcvBuffer[0] << 8) & 0xFF00 | (_rcvBuffer[1] & 0x00FF);
                            // The CRC check covers the header and payload, which is everything but
                            // the last two bytes. The stored CRC is read low byte first, matching
                            // PrepareWriteBuffer.
                            int checksummAtEnd = CheckSumm.Crc16(_rcvBuffer, responseLen - 2);
                            int checksummNormal = ((_rcvBuffer[responseLen - 2] & 0x00FF) | ((_rcvBuffer[responseLen - 1] << 8) & 0xFF00));
                            string strLog = string.Format("{0} bytes arrived, {1} mentioned in header, data length[{2}] {3}, crc[0x{4}, 0x{5}] {6}",
                                                responseLen.ToString("D3"), realDataLen.ToString("D3"),
                                                (responseLen - 4).ToString("D3"), realDataLen == (responseLen - 4) ? "Ok" : "Error",
                                                checksummAtEnd.ToString("X4"), checksummNormal.ToString("X4"), checksummAtEnd == checksummNormal ? "Ok" : "Error");
                            if (_logger != null)
                            {
                                _logger.OnInformation(ILoggerDescription.ExceptionSource.CommunicationChannel, strLog);
                            }

                            // The payload starts after the 2-byte header, so for responseLen 7
                            // three bytes from _rcvBuffer[2] are copied. Leftover bytes already
                            // put back stay pending for the next call.
                            if (checksummAtEnd == checksummNormal && (responseLen - 4) <= count)
                            {
                                nPacketLength = responseLen - 4;
                                Array.Copy(_rcvBuffer, 2, inBuffer, offset, nPacketLength);
                                nBytesRead = nPacketLength;
                                return ILoggerDescription.TypeError.no_error;
                            }
                            // A CRC mismatch or a payload larger than count discards the frame,
                            // and waiting goes on within the same deadline.
                            responseLen = 0;
                            fTrailer = false;
                        }
                    }
                }
            }
            return err;
        }

        /// <summary>
        /// Builds the frame in _writeBuffer as START, stuffed body, END. The body is a big-endian
        /// 2-byte length, the payload and a CRC stored low byte first; for count 300 the header is
        /// 0x01 0x2C. Any body byte equal to a marker is escaped, including length and CRC bytes.
        /// The range offset..offset+count must lie inside outBuffer.
        /// </summary>
        private void PrepareWriteBuffer(byte[] outBuffer, int offset, int count)
        {
            _writeLength = 0;
            _writeBuffer[_writeLength++] = MARKER_PPP_START;
            int i;
            byte[] out_buff = new byte[count + 4];
            Array.Copy(outBuffer, offset, out_buff, 2, count);
            out_buff[0] = (byte)((count >> 8) & 0xff);
            out_buff[1] = (byte)(count & 0xff);
            // The CRC is taken over the length header and payload, which are the first count + 2
            // bytes.
            ushort usCrc16 = CheckSumm.Crc16(out_buff, out_buff.Length - 2);
            out_buff[out_buff.Length - 2] = (byte)((usCrc16 >> 0) & 0xff);
            out_buff[out_buff.Length - 1] = (byte)((usCrc16 >> 8) & 0xff);
            for (i = 0; i < out_buff.Length; i++)
            {
                byte ch_out = out_buff[i];
                switch (ch_out)
                {
                    case MARKER_PPP_START:
                    case MARKER_PPP_REPLACE:
                    case MARKER_PPP_END:
                        {
                            _writeBuffer[_writeLength++] = MARKER_PPP_REPLACE;
                            _writeBuffer[_writeLength++] = (byte)(out_buff[i] ^ MARKER_PPP_MASK);
                            break;
                        }
                    default:
                        {
                            _writeBuffer[_writeLength++] = out_buff[i];
                            break;
                        }
                }
            }
            _writeBuffer[_writeLength++] = MARKER_PPP_END;
        }
        #endregion

    } // of class BLE
}
