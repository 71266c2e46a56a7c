/*
 * Sends one request over a communication channel in a chosen framing (Modbus RTU and its Crc16DDD
 * variant, Modbus ASCII, Modbus TCP, a PPP-style byte-stuffed frame, or a HART peer-to-peer
 * wrapper around an RTU frame) and polls for the reply until a complete valid frame arrives or the
 * timeout passes. Transaction drives the flow: PrepareBuffer builds the wire frame in
 * _buf.TxBuffer, the channel writes it, and received bytes pile up in _buf.RxBuffer, where a local
 * echo is stripped. AnalizeBuffer then hands the bytes to a per-protocol parser that decodes the
 * payload into the caller's buffer. All of these share the per-instance _buf and TransactionId, so
 * concurrent transactions on one instance would overwrite each other.
 */
using System;
using CommonNamespace;

namespace Communications
{
    class CommunicationProtocol
    {
        /// <summary>
        /// The channel does the raw writing and reading, and supplies the stop flag, the error text
        /// and the logger.
        /// </summary>
        private CommunicationChannel _channel;
        internal CommunicationChannel Channel
        { get { return _channel; } }

        #region PPP
        /// <summary>
        /// PPP-style framing: a start flag and an end flag bound the frame. Any payload byte equal
        /// to a flag, to the escape byte or below 0x20 is sent as 0x7D followed by the byte XOR
        /// 0x20.
        /// </summary>
        const byte MARKER_PPP_START = 0x7E;
        const byte MARKER_PPP_END = 0x7F;
        const byte MARKER_PPP_ESC = 0x7D; 
        const byte MARKER_PPP_LESS = 0x20; 
        const byte MARKER_PPP_REPLACE = 0x7D; 
        const byte MARKER_PPP_MASK = 0x20; 
        #endregion

        #region AsciiMsg
        /// <summary>
        /// Modbus ASCII framing: ':' opens a frame and CR LF closes it, with every binary byte
        /// carried as two ASCII characters in between.
        /// </summary>
        const byte MARKER_ASCII_START = 0x3A;
        const byte MARKER_ASCII_END1 = 0x0D;
        const byte MARKER_ASCII_END2 = 0x0A;
        #endregion

        /// <summary>
        /// Internal working buffers: TxBuffer holds the exact bytes put on the wire and RxBuffer
        /// collects the raw reply. The RTU parser reads TxBuffer again to learn which request it is
        /// matching.
        /// </summary>
        Buffers _buf;
        /// <summary>
        /// Incremented for every Modbus TCP request. A reply is accepted only if its first two
        /// bytes equal the current value.
        /// </summary>
        public ushort TransactionId;

        /// <summary>
        /// One-byte scratch that holds the ASCII checksum, so it can be hex-encoded by the same
        /// converter as the data bytes.
        /// </summary>
        byte[] _fixBuffer = new byte[2];
        /// <summary>
        /// When true, the RTU parser also checks the reply length against the request for functions
        /// 3, 4, 16 and 72. When false, any frame with a valid CRC is accepted.
        /// </summary>
        bool _ctrlRtuLogic = true;

        #region HART P2P SERIAL        
        /// <summary>
        /// Serial bytes placed after the HART ID in outgoing frames and required at the same place
        /// in replies.
        /// </summary>
        byte[] HART_PITERFLOW_P2P_SERIAL = new byte[] { 
            // Хвост серийного номера пока реализован только маской xx xx xx
            0x13, 0x23, 0xab
        };
        #endregion

        /// <summary>
        /// The loop copies only as many bytes as both arrays have. If the broadcast serial is
        /// shorter than three bytes, the remaining bytes keep their initial values.
        /// </summary>
        public CommunicationProtocol(CommunicationChannel channel)
        {
            _buf = new Buffers();
            _channel = channel;

            for (int i = 0; i < Math.Min(HART_PITERFLOW_P2P_SERIAL.Length,
                CommunicationParams.HART_PITERFLOW_P2P_SERIAL_BROADCAST.Length); i++)
            {
                HART_PITERFLOW_P2P_SERIAL[i] = CommunicationParams.HART_PITERFLOW_P2P_SERIAL_BROADCAST[i];
            }
        }

        internal ILogger Logger { get { return _channel.Logger; } }

        /// <summary>
        /// bufPar.TxBuffer holds the request and bufPar.TxLength its length. The decoded reply is
        /// written into bufPar.RxBuffer and its length into bufPar.RxLength. msTimeout counts from
        /// the end of the write. Returns no_error on a valid reply, timeout_error, commerror_error
        /// when the channel is stopped or fails, or logicerror_error on a framing problem or an
        /// exception, with strLastError filled on the channel and exception paths.
        /// </summary>
        public ILoggerDescription.TypeError Transaction(Buffers bufPar, int msTimeout,
            CommunicationParams.tProtocol protoType, ref string strLastError)
        {
            int i, nBytesWrite = 0, nBytesRead = 0;
            ILoggerDescription.TypeError ret = ILoggerDescription.TypeError.no_error;
            DateTime curTime = DateTime.Now;
            TimeSpan ts;
            bool fClose = false;

            // Resetting the count makes each transaction collect its reply from offset zero of
            // RxBuffer.
            _buf.RxLength = 0;
            try
            {
                //Подготовка буфера передачи
                ret = PrepareBuffer(protoType, bufPar, ref strLastError);
                if (ret != ILoggerDescription.TypeError.no_error)
                    return ret;

                //Передача данных
                if ((ret = _channel.WriteData(_buf.TxBuffer, _buf.TxLength)) != ILoggerDescription.TypeError.no_error)
                {
                    strLastError = _channel.GetStrLastError();
                    return ret;
                }

                //Приём ответа
                curTime = DateTime.Now;
                // The loop ends on a stop request, on the timeout, on a parsed reply, or on any
                // read result other than data or timeout.
                for (; ; )
                {
                    ts = DateTime.Now - curTime;
                    if (_channel.Stop)
                    {
                        ret = ILoggerDescription.TypeError.commerror_error;
                        break;
                    }
                    if (ts.TotalMilliseconds >= msTimeout)
                    {
                        ret = ILoggerDescription.TypeError.timeout_error;
                        break;
                    }

                    // ReadData receives the current RxLength as an offset, and the count it
                    // returns is added to RxLength, so successive reads append to what has already
                    // arrived.
                    switch (ret = _channel.ReadData(_buf.RxBuffer, _buf.RxLength, ref nBytesRead, msTimeout))
                    {
                        case ILoggerDescription.TypeError.no_error:
                            _buf.RxLength += nBytesRead;

                            // On a half-duplex line the sent frame can come back as echo. If the
                            // first TxLength received bytes equal TxBuffer, they are cut off and
                            // the rest is shifted to the front. Example: 8 bytes sent and 15
                            // received with the first 8 matching leaves RxLength 7, starting at
                            // index 0. A reply shorter than the sent frame skips this check
                            // entirely.
                            if (_buf.RxLength >= _buf.TxLength) //Мы приняли больше чем переслали, может быть эхо?
                            {
                                //Проверяем, не приняли ли мы своё эхо
                                for (i = 0; i < _buf.TxLength; i++)
                                {
                                    if (_buf.TxBuffer[i] != _buf.RxBuffer[i])
                                        break;
                                }

                                //Обнаружили эхо - удаляем его из буфера
                                if (i == _buf.TxLength && _buf.RxLength >= _buf.TxLength)
                                {
                                    _buf.RxLength -= _buf.TxLength;
                                    Array.Copy(_buf.RxBuffer, _buf.TxLength, _buf.RxBuffer, 0, _buf.RxLength);
                                }

                                // Only echo has arrived so far, so polling continues. ret is set
                                // to timeout so that a loop that runs out of time reports a
                                // timeout.
                                if (_buf.RxLength == 0)
                                {
                                    ret = ILoggerDescription.TypeError.timeout_error;	//Прошли таймаут, эхо приняли
                                    System.Threading.Thread.Sleep(1);
                                    continue;
                                }
                            }

                            //Проверяем, то что приняли
                            if ((ret = AnalizeBuffer(protoType, bufPar.RxBuffer, ref nBytesWrite, ref strLastError)) == ILoggerDescription.TypeError.no_error)
                            {
                                // On success the parser's byte count becomes the caller's reply
                                // length, and fClose ends the loop after the switch.
                                bufPar.RxLength = nBytesWrite; //Длина выходного буфера
                                fClose = true;
                            }
                            else
                            {
                                // On failure the frame is treated as incomplete and more bytes are
                                // awaited. The length written is whatever the parser left in
                                // nBytesWrite, which can be a partial decode count or an earlier
                                // value.
                                bufPar.RxLength = nBytesWrite; //Длина выходного буфера
                                //Ничего не делаем, дойдём до таймаута и прочитаем ответ
                            }

                            // This break only leaves the switch. The fClose test below decides
                            // whether the loop ends.
                            break;

                        // A read timeout means no bytes arrived this time. Only the loop's own
                        // clock against msTimeout ends the wait.
                        case ILoggerDescription.TypeError.timeout_error:
                            //Ничего не делаем, дойдём до таймаута и выйдем
                            System.Threading.Thread.Sleep(1);
                            continue;

                        case ILoggerDescription.TypeError.commerror_error:
                            // Channel failures end the transaction at once, with the channel's own
                            // error text.
                            strLastError = _channel.GetStrLastError();
                            return ret;

                        case ILoggerDescription.TypeError.logicerror_error:
                            strLastError = _channel.GetStrLastError();
                            return ret;

                        default:
                            strLastError = _channel.GetStrLastError();
                            return ret;
                    }
                    if (fClose)
                        break;

                    // A 1 ms sleep between polls keeps the loop from spinning on the CPU.
                    System.Threading.Thread.Sleep(1);
                }

            }
            catch (System.Exception ex)
            {
                // Any exception, such as an index past the end of a buffer, is reported as a logic
                // error with the exception's message.
                strLastError = ex.Message;
                ret = ILoggerDescription.TypeError.logicerror_error;
                return ret;
            }
            return ret;
        }

        /// <summary>
        /// Builds the wire frame for protoType in _buf.TxBuffer from bufPar.TxBuffer. Every branch
        /// except HART starts writing at TxLength 0. The HART branch also writes its CRC into the
        /// caller's buffer. An unknown protocol returns logicerror_error with a localized message.
        /// </summary>
        private ILoggerDescription.TypeError PrepareBuffer(CommunicationParams.tProtocol protoType, Buffers bufPar, ref string strLastError)
        {
            ILoggerDescription.TypeError ret = ILoggerDescription.TypeError.no_error;
            ushort crc16;
            ushort length;
            byte lrc = 0;

            _buf.TxLength = 0;
            try
            {
                switch (protoType)
                {
                    //ModbusRTU
                    case CommunicationParams.tProtocol.modbusrtu:
                    case CommunicationParams.tProtocol.modbusrtuddd:
                        // RTU frames are copied as built. Plain RTU adds no checksum here. The DDD
                        // variant computes Crc16DDD over all but the last two bytes and stores it
                        // low byte first. Example: TxLength 8 gives a CRC over bytes 0–5, low byte
                        // at 6 and high byte at 7.
                        Array.Copy(bufPar.TxBuffer, 0, _buf.TxBuffer, 0, bufPar.TxLength);
                        _buf.TxLength = bufPar.TxLength;
                        if (protoType == CommunicationParams.tProtocol.modbusrtuddd)
                        {
                            crc16 = CheckSumm.Crc16DDD(_buf.TxBuffer, _buf.TxLength - 2);
                            _buf.TxBuffer[_buf.TxLength - 2] = (byte)crc16;
                            _buf.TxBuffer[_buf.TxLength - 2 + 1] = (byte)(crc16 >> 8);
                        }
                        break;

                    //ModbusAscii
                    case CommunicationParams.tProtocol.modbusascii:
                        // The checksum covers the data without the caller's last two bytes, and
                        // only its low byte is sent. The frame is ':' plus two characters per data
                        // byte plus two for the checksum plus CR LF. Example: TxLength 8 gives 6
                        // data bytes and 1 + 12 + 2 + 2 = 17 bytes on the wire.
                        crc16 = CheckSumm.Crc(bufPar.TxBuffer, bufPar.TxLength - 2);
                        _fixBuffer[0] = (byte)crc16;
                        _buf.TxBuffer[_buf.TxLength] = MARKER_ASCII_START;
                        _buf.TxLength++;
                        for (int j = 0; j < bufPar.TxLength - 2; j++)
                        {
                            CodeConverter.BinByteToAsciiByte(bufPar.TxBuffer, j, _buf.TxBuffer, _buf.TxLength);
                            _buf.TxLength += 2;
                        }
                        CodeConverter.BinByteToAsciiByte(_fixBuffer, 0, _buf.TxBuffer, _buf.TxLength);
                        _buf.TxLength += 2;
                        _buf.TxBuffer[_buf.TxLength] = MARKER_ASCII_END1;
                        _buf.TxLength++;
                        _buf.TxBuffer[_buf.TxLength] = MARKER_ASCII_END2;
                        _buf.TxLength++;
                        break;

                    //ModbusTCP
                    case CommunicationParams.tProtocol.modbustcp:
                        // Builds the 6-byte Modbus TCP header: transaction id big-endian, protocol
                        // id 0, then the payload length big-endian. The caller's last two bytes
                        // are not sent. Example: TxLength 8 gives length 6 and a 12-byte frame.
                        TransactionId++;
                        length = (ushort)(bufPar.TxLength - 2);
                        _buf.TxBuffer[_buf.TxLength] = (byte)(TransactionId >> 8);                      //Hi TransactionId
                        _buf.TxLength++;
                        _buf.TxBuffer[_buf.TxLength] = (byte)(TransactionId);                           //Lo TransactionId
                        _buf.TxLength++;
                        _buf.TxBuffer[_buf.TxLength] = 0;				//Protocol Id
                        _buf.TxLength++;
                        _buf.TxBuffer[_buf.TxLength] = 0;
                        _buf.TxLength++;
                        _buf.TxBuffer[_buf.TxLength] = (byte)(length >> 8);		                        //Hi length
                        _buf.TxLength++;
                        _buf.TxBuffer[_buf.TxLength] = (byte)(length);   //Lo length
                        _buf.TxLength++;

                        Array.Copy(bufPar.TxBuffer, 0, _buf.TxBuffer, _buf.TxLength, length);

                        _buf.TxLength += length;
                        break;

                    //PPP
                    case CommunicationParams.tProtocol.ppp:
                        // Byte stuffing: 0x7E becomes 0x7D 0x5E and 0x05 becomes 0x7D 0x25. All
                        // bufPar.TxLength bytes are sent and no checksum is added here, so any CRC
                        // has to be in the caller's data already.
                        _buf.TxBuffer[_buf.TxLength] = MARKER_PPP_START;
                        _buf.TxLength++;
                        for (int j = 0; j < bufPar.TxLength; j++)
                        {
                            if (bufPar.TxBuffer[j] == MARKER_PPP_START || bufPar.TxBuffer[j] == MARKER_PPP_END ||
                                bufPar.TxBuffer[j] == MARKER_PPP_ESC || bufPar.TxBuffer[j] < MARKER_PPP_LESS)
                            {
                                _buf.TxBuffer[_buf.TxLength] = MARKER_PPP_REPLACE;
                                _buf.TxLength++;
                                _buf.TxBuffer[_buf.TxLength] = (byte)(bufPar.TxBuffer[j] ^ MARKER_PPP_MASK);
                                _buf.TxLength++;
                            }
                            else
                            {
                                _buf.TxBuffer[_buf.TxLength] = bufPar.TxBuffer[j];
                                _buf.TxLength++;
                            }
                        }

                        _buf.TxBuffer[_buf.TxLength] = MARKER_PPP_END;
                        _buf.TxLength++;
                        break;

                    //Hart P2P модем "Сайриус-корректор"
                    case CommunicationParams.tProtocol.hart_peer_to_peer:

                        //Добавляем к сообщению контрольную сумму
                        crc16 = CheckSumm.Crc16DDD(bufPar.TxBuffer, bufPar.TxLength - 2);
                        // The CRC goes into the caller's own buffer, because that whole buffer,
                        // CRC included, becomes the HART payload below.
                        bufPar.TxBuffer[bufPar.TxLength - 2] = (byte)crc16;
                        bufPar.TxBuffer[bufPar.TxLength - 2 + 1] = (byte)(crc16 >> 8);

                        _buf.TxLength = 0;

                        // HART frame layout: five 0xFF preamble bytes, master address, device ID,
                        // serial, function code, data length byte, the RTU frame, then an XOR
                        // checksum.
                        for (int j = 0; j < 5; j++)
                        {
                            _buf.TxBuffer[_buf.TxLength] = 0xff;
                            _buf.TxLength++;
                        }

                        _buf.TxBuffer[_buf.TxLength] = CommunicationParams.HART_MASTER;
                        _buf.TxLength++;

                        Array.Copy(CommunicationParams.HART_PITERFLOW_ID, 0, _buf.TxBuffer, _buf.TxLength, CommunicationParams.HART_PITERFLOW_ID.Length);
                        _buf.TxLength += CommunicationParams.HART_PITERFLOW_ID.Length;

                        Array.Copy(HART_PITERFLOW_P2P_SERIAL, 0, _buf.TxBuffer, _buf.TxLength, HART_PITERFLOW_P2P_SERIAL.Length);
                        _buf.TxLength += HART_PITERFLOW_P2P_SERIAL.Length;

                        _buf.TxBuffer[_buf.TxLength] = CommunicationParams.HART_PITERFLOW_FUNCTION;
                        _buf.TxLength++;

                        //Длина данных в пакете
                        _buf.TxBuffer[_buf.TxLength] = (byte)bufPar.TxLength;
                        _buf.TxLength++;

                        //Копируем данные из внешнего буфера в внутренний
                        Array.Copy(bufPar.TxBuffer, 0, _buf.TxBuffer, _buf.TxLength, bufPar.TxLength);
                        _buf.TxLength += bufPar.TxLength;

                        // Расчитываем контрольную сумму
                        for (int j = 1; j < _buf.TxLength; j++)
                        {
                            // The XOR starts at index 1, so it covers four of the five 0xFF bytes.
                            // Those four cancel out (0xFF ^ 0xFF = 0), so the result equals the
                            // XOR from the master address onward. That is the same span the reply
                            // parser checks from the address byte.
                            lrc ^= _buf.TxBuffer[j];
                        }
                        _buf.TxBuffer[_buf.TxLength] = lrc;
                        _buf.TxLength++;
                        break;

                    default:
                        strLastError = StringProvider.GetString("UnknownProtocolType");
                        ret = ILoggerDescription.TypeError.logicerror_error;
                        break;
                }
            }
            catch (System.Exception ex)
            {
                strLastError = ex.Message;
                ret = ILoggerDescription.TypeError.logicerror_error;
            }

            return ret;
        }

        /// <summary>
        /// Dispatches to the parser for protoType. Every parser returns timeout_error while the
        /// received bytes do not yet form a valid frame, which tells Transaction to keep waiting.
        /// HART is always passed rtuddd = true, so the embedded RTU frame is checked with Crc16DDD,
        /// the same CRC PrepareBuffer wrote.
        /// </summary>
        private ILoggerDescription.TypeError AnalizeBuffer(CommunicationParams.tProtocol protoType,
          byte[] buffer, ref int nBytesRead, ref string strLastError)
        {
            ILoggerDescription.TypeError ret = ILoggerDescription.TypeError.timeout_error;

            try
            {
                switch (protoType)
                {
                    //ModbusRTU
                    case CommunicationParams.tProtocol.modbusrtu:
                    case CommunicationParams.tProtocol.modbusrtuddd:
                        ret = AnalizeBuffer_ModbusRTU(buffer, ref nBytesRead, ref strLastError, protoType == CommunicationParams.tProtocol.modbusrtuddd);
                        break;

                    //ModbusAscii
                    case CommunicationParams.tProtocol.modbusascii:
                        ret = AnalizeBuffer_ModbusASCII(buffer, ref nBytesRead, ref strLastError);
                        break;

                    //ModbusTCP
                    case CommunicationParams.tProtocol.modbustcp:
                        ret = AnalizeBuffer_ModbusTCP(buffer, ref nBytesRead, ref strLastError);
                        break;

                    //PPP
                    case CommunicationParams.tProtocol.ppp:
                        ret = AnalizeBuffer_PPP(buffer, ref nBytesRead, ref strLastError);
                        break;

                    //Hart P2P
                    case CommunicationParams.tProtocol.hart_peer_to_peer:
                        ret = AnalizeBuffer_HartP2P(buffer, ref nBytesRead, ref strLastError, true);
                        break;

                    default:
                        strLastError = StringProvider.GetString("UnknownProtocolType");
                        ret = ILoggerDescription.TypeError.logicerror_error;
                        break;
                }
            }
            catch (System.Exception ex)
            {
                strLastError = ex.Message;
                ret = ILoggerDescription.TypeError.logicerror_error;
            }

            return ret;
        }

        /// <summary>
        /// Works on _buf.RxBuffer and needs at least 5 bytes. The CRC over all but the last two
        /// bytes must equal those two bytes read with BitConverter, which on a little-endian
        /// machine gives low byte first, the order the sender uses. A CRC mismatch only means "not
        /// yet": polling continues until the timeout.
        /// </summary>
        private ILoggerDescription.TypeError AnalizeBuffer_ModbusRTU(byte[] buffer, ref int nBytesRead,
            ref string strLastError, bool rtuddd)
        {
            bool fClose = false;
            ushort crc16;
            ushort crc16Rx;
            ushort nBytesReq;
            ILoggerDescription.TypeError ret = ILoggerDescription.TypeError.timeout_error;

            //Проверяем контрольную сумму
            if (_buf.RxLength >= 5)
            {
                if (!rtuddd)
                    crc16 = CheckSumm.Crc16(_buf.RxBuffer, _buf.RxLength - 2);
                else
                    crc16 = CheckSumm.Crc16DDD(_buf.RxBuffer, _buf.RxLength - 2);

                crc16Rx = BitConverter.ToUInt16(_buf.RxBuffer, _buf.RxLength - 2);

                //КС успешно рассчитана
                if (crc16 == crc16Rx)
                {
                    // With the logic check off, a matching CRC alone is enough, and the whole
                    // frame is returned.
                    if (!_ctrlRtuLogic)		//Тупо КС
                    {
                        ret = ILoggerDescription.TypeError.no_error;
                        Array.Copy(_buf.RxBuffer, buffer, _buf.RxLength);
                        nBytesRead = _buf.RxLength;
                        return ret;
                    }

                    //Проверяем, сообщение или подтверждение - выходим только на подтверждении
                    switch (_buf.TxBuffer[1])
                    {
                        // The request function code in TxBuffer[1] decides the expected length.
                        // For 3 and 4, the register count N in request bytes 4–5 gives address +
                        // function + byte count + 2N + CRC = 2N + 5 bytes. Example: N = 10 expects
                        // 25 bytes. An exception reply, with the high bit of the function byte
                        // set, is accepted at any length.
                        case 3:
                        case 4:
                            if ((_buf.RxBuffer[1] & 0x80) > 0)	//Если сообщение об ошибке - выходим
                            {
                                fClose = true; break;
                            }

                            //Проверяем количество данных в принятом сообщении
                            nBytesReq = (ushort)((_buf.TxBuffer[4] << 8) + _buf.TxBuffer[5]);
                            if (_buf.RxLength != nBytesReq * 2 + 5)	//Принято не верное количество данных
                                break;

                            //Количество совпадает, выходим
                            fClose = true; break;

                        // A normal reply to function 16 is always 8 bytes long.
                        case 16:
                            if ((_buf.RxBuffer[1] & 0x80) > 0)	//Если сообщение об ошибке - выходим
                            {
                                fClose = true; break;
                            }
                            if (_buf.RxLength != 8)	//Принято не верное количество данных
                                break;
                            fClose = true;
                            break;

                        // The reply's bytes 4–5 must repeat request bytes 12–13, or the frame is
                        // ignored. This check also applies to exception replies. With N from
                        // request bytes 4–5, N = 0 expects 8 bytes and otherwise 2N + 8. Example:
                        // N = 3 expects 14 bytes.
                        case 72:	//Modbus-транзакция HART
                            if (_buf.TxBuffer[12] != _buf.RxBuffer[4] || _buf.TxBuffer[13] != _buf.RxBuffer[5])
                                break;
                            if ((_buf.RxBuffer[1] & 0x80) > 0)	//Если сообщение об ошибке - выходим
                            {
                                fClose = true; break;
                            }

                            //Проверяем количество данных в принятом сообщении
                            nBytesReq = (ushort)((_buf.TxBuffer[4] << 8) + _buf.TxBuffer[5]);

                            if (nBytesReq == 0)
                            {
                                if (_buf.RxLength != 8)	//Принято не верное количество данных
                                    break;
                                fClose = true; break;
                            }
                            else
                            {
                                if (_buf.RxLength != nBytesReq * 2 + 8)	//Принято не верное количество данных
                                    break;
                                //Количество совпадает, выходим
                                fClose = true; break;
                            }

                        // Other function codes are accepted on the CRC alone. This also covers
                        // calls from the HART parser, because there TxBuffer holds the HART frame,
                        // whose byte 1 is a 0xFF preamble byte.
                        default:
                            fClose = true;
                            break;
                    }

                    if (fClose)
                    {
                        ret = ILoggerDescription.TypeError.no_error;
                        // The whole frame, address and CRC included, is copied into the caller's
                        // buffer.
                        Array.Copy(_buf.RxBuffer, buffer, _buf.RxLength);
                        nBytesRead = _buf.RxLength;
                    }

                }

            }
            return ret;
        }

        /// <summary>
        /// Scans the whole received buffer. Each ':' restarts the state and records the start
        /// index, CR after a start moves to state 2, and LF in state 2 completes the frame. A ':'
        /// arriving after a finished frame starts over.
        /// </summary>
        private ILoggerDescription.TypeError AnalizeBuffer_ModbusASCII(byte[] buffer, ref int nBytesRead,
            ref string strLastError)
        {
            int nState = 0;
            int i, j;
            int startDataIndex = -1;
            int endDataIndex = -1;
            int len;
            ushort lrc;
            ushort clrc;
            ILoggerDescription.TypeError ret = ILoggerDescription.TypeError.timeout_error;


            if (_buf.RxLength >= 5)
            {
                for (i = 0; i < _buf.RxLength; i++)
                {
                    switch (_buf.RxBuffer[i])
                    {
                        case MARKER_ASCII_END1:
                            if (nState == 1)
                                nState = 2;
                            break;
                        case MARKER_ASCII_END2:
                            if (nState == 2)
                            {
                                nState = 3;
                                endDataIndex = i;
                            }
                            break;
                        case MARKER_ASCII_START:
                            nState = 1;
                            startDataIndex = i;
                            break;
                    }
                }
                if (nState == 3 && startDataIndex != -1 && endDataIndex != -1 &&
                    endDataIndex > startDataIndex)   //Нашли полный пакет
                {
                    //Конвертируем данные в бинарный вид
                    len = endDataIndex - startDataIndex - 2;
                    nBytesRead = 0;
                    for (j = 0; j < len; j += 2)
                    {
                        CodeConverter.AsciiByteToBinByte(_buf.RxBuffer, startDataIndex + 1 + j, buffer, nBytesRead);
                        nBytesRead++;
                    }

                    //Проверяем контрольную сумму
                    clrc = CheckSumm.Crc(buffer, nBytesRead - 1);
                    lrc = buffer[nBytesRead - 1];
                    if (clrc == lrc)
                    {
                        ret = ILoggerDescription.TypeError.no_error;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Needs the 6-byte header first. The transaction id comes from bytes 0–1 and the length
        /// from bytes 4–5, both big-endian; the protocol id bytes are not checked.
        /// </summary>
        private ILoggerDescription.TypeError AnalizeBuffer_ModbusTCP(byte[] buffer, ref int nBytesRead,
            ref string strLastError)
        {
            //Переменные для промежуточного хранения значений
            ushort packageId;
            ushort length;
            ILoggerDescription.TypeError ret = ILoggerDescription.TypeError.timeout_error;

            if (_buf.RxLength >= 6)	//Содержит протокольный заголовок
            {
                packageId = (ushort)((_buf.RxBuffer[0] << 8) + _buf.RxBuffer[1]);	//Hi
                length = (ushort)((_buf.RxBuffer[4] << 8) + _buf.RxBuffer[5]);		//Lo

                // The reply is accepted only once 6 + length bytes are present and the id matches
                // the last request, so a reply with another id is waited past until the timeout.
                // Example: length 6 needs 12 bytes, and the 6 bytes after the header are returned.
                if (_buf.RxLength >= 6 + length && packageId == TransactionId)
                {
                    ret = ILoggerDescription.TypeError.no_error;
                    Array.Copy(_buf.RxBuffer, 6, buffer, 0, length);
                    nBytesRead = length;
                }
            }

            return ret;
        }

        /// <summary>
        /// Locates the frame between the last start flag and the first end flag after it, needing
        /// more than 3 bytes. Escaped bytes are restored, so 0x7D 0x5E becomes 0x7E. The last two
        /// decoded bytes are the Crc16, compared with the CRC of the bytes before them.
        /// </summary>
        private ILoggerDescription.TypeError AnalizeBuffer_PPP(byte[] buffer, ref int nBytesRead,
            ref string strLastError)
        {
            int nState = 0;
            int i, j;
            int startDataIndex = -1;
            int endDataIndex = -1;
            int len;
            ushort crc16;
            ushort crc16Rx;
            ILoggerDescription.TypeError ret = ILoggerDescription.TypeError.timeout_error;

            //Проверяем контрольную сумму
            if (_buf.RxLength > 3)
            {
                for (i = 0; i < _buf.RxLength; i++)
                {
                    switch (_buf.RxBuffer[i])
                    {
                        case MARKER_PPP_START:
                            nState = 1;
                            startDataIndex = i;
                            break;
                        case MARKER_PPP_END:
                            if (nState == 1)
                            {
                                nState = 2;
                                endDataIndex = i;
                            }
                            break;
                    }
                }

                if (nState == 2 && startDataIndex != -1 && endDataIndex != -1 &&
                    endDataIndex > startDataIndex)   //Нашли полный пакет
                {
                    //Декодируем данные
                    len = endDataIndex - startDataIndex - 1;
                    nBytesRead = 0;
                    for (j = 0; j < len; j++)
                    {
                        if (_buf.RxBuffer[startDataIndex + 1 + j] == MARKER_PPP_ESC)
                        {
                            buffer[nBytesRead] = (byte)(_buf.RxBuffer[startDataIndex + 1 + j + 1] ^ MARKER_PPP_MASK);
                            nBytesRead++;
                            // The extra increment skips the escaped byte that was just consumed
                            // along with the escape.
                            j++;
                        }
                        else
                        {
                            buffer[nBytesRead] = _buf.RxBuffer[startDataIndex + 1 + j];
                            nBytesRead++;
                        }
                    }

                    //Проверяем контрольную сумму
                    crc16 = CheckSumm.Crc16(buffer, nBytesRead - 2);
                    crc16Rx = BitConverter.ToUInt16(buffer, nBytesRead - 2);

                    if (crc16 == crc16Rx)
                    {
                        ret = ILoggerDescription.TypeError.no_error;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Looks for five 0xFF bytes followed by the slave address. packageStart points at that
        /// address byte. The frame then holds the ID at +1, the serial at +3, the function at +6,
        /// the length byte N at +7, the data at +8 and the XOR checksum at +8 + N.
        /// </summary>
        private ILoggerDescription.TypeError AnalizeBuffer_HartP2P(byte[] buffer, ref int nBytesRead, ref string strLastError, bool rtuddd)
        {
            int i;
            int packageStart = -1;
            int pos;
            ILoggerDescription.TypeError ret = ILoggerDescription.TypeError.timeout_error;
            byte[] masterPreambula = new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff, CommunicationParams.HART_SLAVE };
            byte lrc = 0;

            //Проверяем контрольную сумму
            pos = 0;
            if (_buf.RxLength >= 9)
            {
                for (i = 0; i < _buf.RxLength - masterPreambula.Length + 1; i++)
                {
                    if (Common.CompareArrays(masterPreambula, 0, _buf.RxBuffer, i, masterPreambula.Length))
                    {
                        packageStart = i + masterPreambula.Length - 1;
                        break;
                    }
                }

                if (packageStart != -1)
                {
                    //Проверяем текущий пакет
                    pos = packageStart + 1;
                    //Сигнатура питтерфлоу-пакета
                    if (Common.CompareArrays(CommunicationParams.HART_PITERFLOW_ID, 0, _buf.RxBuffer, pos, CommunicationParams.HART_PITERFLOW_ID.Length))
                    {
                        pos += 2;
                        //Серийный номер
                        if (Common.CompareArrays(HART_PITERFLOW_P2P_SERIAL, 0, _buf.RxBuffer,
                            pos, HART_PITERFLOW_P2P_SERIAL.Length))
                        {
                            pos += 3;

                            //Код функции
                            if (_buf.RxBuffer[pos] == CommunicationParams.HART_PITERFLOW_FUNCTION)
                            {
                                pos++;

                                //Размер блока данных
                                int nBytes = _buf.RxBuffer[pos];
                                pos++;

                                //Пакет пришёл полностью
                                if (packageStart + 8 + nBytes + 1 <= _buf.RxLength)
                                {
                                    //Рассчитываем контрольную сумму
                                    lrc = 0;
                                    for (i = 0; i < 8 + nBytes; i++)
                                    {
                                        lrc ^= _buf.RxBuffer[packageStart + i];
                                    }

                                    //КС принятого пакета рассчитана верно
                                    if (lrc == _buf.RxBuffer[packageStart + 8 + nBytes])
                                    {
                                        // Удаляем ShortFrame подпись двух байт
                                        if(nBytes > 2)
                                        {
                                            // The first two data bytes are dropped. The rest is
                                            // moved to the front of RxBuffer and RxLength is
                                            // shortened, so the RTU parser sees only the embedded
                                            // frame. When N is 2 or less, the buffer is left as it
                                            // is.
                                            byte[] messageAnalize = new byte[nBytes-2];
                                            Array.Copy(_buf.RxBuffer, packageStart + 8 + 2, messageAnalize, 0, messageAnalize.Length);
                                            Array.Copy(messageAnalize, 0, _buf.RxBuffer, 0, messageAnalize.Length);
                                            _buf.RxLength = messageAnalize.Length;
                                        }

                                        // Передаём управление на интерпретацию Modbus RTU
                                        ret = AnalizeBuffer_ModbusRTU(buffer, ref nBytesRead, ref strLastError, rtuddd);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return ret;
        }
}
}
