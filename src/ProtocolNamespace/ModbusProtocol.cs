using Communications;
using CommonNamespace;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace ProtocolNamespace
{
    /// <summary>
    /// Static helpers that build Modbus requests in the shared TxBuffer, run them through the
    /// CommunicationProtocol with retries, check the reply and copy register data out. In caller
    /// buffers each register takes two bytes, low byte first. Frames carry them high byte first.
    /// </summary>
    class ModbusProtocol
    {
        //Function numbers
        public const byte FUNCTION_03       = 0x03;
        public const byte FUNCTION_04       = 0x04;
        public const byte FUNCTION_10       = 0x10;
        public const byte FUNCTION_14       = 0x14;
        public const byte FUNCTION_48       = 0x48;

        // Maximum Modbus frame size
        public const ushort DEFAULT_MODBUS_SIZE = 256;

        // Sugested internal services
        public const ushort SERVICE_READ_0X48_REGISTERS = 0x04;
        public const ushort SERVICE_WRITE_0X48_REGISTERS = 0x08;

        //Exception Codes
        public const byte no_error = 0;
        public const byte illegal_function = 0x01;
        public const byte illegal_data_address = 0x02;
        public const byte illegal_data_value = 0x03;
        public const byte slave_device_failure = 0x04;
        public const byte acknowledge = 0x05;
        public const byte slave_device_busy = 0x06;
        public const byte empty1 = 0x07;
        public const byte memory_parity_error = 0x08;
        public const byte empty2 = 0x09;
        public const byte gateway_path_anavalible = 0x0A;
        public const byte gateway_target_device_failure_to_responde = 0x0B;
        /// <summary>
        /// This is not a device code. It is set locally when the reply has the wrong function,
        /// format or length, or when the function is not handled.
        /// </summary>
        public const byte error_modbus = 0xFF;

		/// <summary>
		/// Largest register count per frame that keeps the whole frame within DEFAULT_MODBUS_SIZE,
		/// or within 18 bytes less for HART peer-to-peer. Read: (256 - 5) / 2 = 125, or 116 for
		/// HART. Write: (256 - 9) / 2 = 123, or 114 for HART. Integer division drops the odd byte.
		/// </summary>
		public static ushort GetMaxRegsEnabled(CommunicationParams.tProtocol protoType, bool write)
		{
            ushort maxMsgLength;

			maxMsgLength = (protoType == CommunicationParams.tProtocol.hart_peer_to_peer) ? (ushort)(DEFAULT_MODBUS_SIZE - 18) : DEFAULT_MODBUS_SIZE;

            if (write == false)
                return (ushort)((maxMsgLength - 1/*address*/ - 1/*function*/ - 1/*details*/ - 2/*crc*/) / 2);
            else
                return (ushort)((maxMsgLength - 1/*address*/ - 1/*function*/ - 2/*addr*/ - 2 /*regs*/ - 1/*details*/ - 2 /*crc*/) / 2);
        }

        /// <summary>
        /// Turns a MethodBase into a log prefix, so "Int32 Foo(System.String)" becomes
        /// "ModbusProtocol : Foo(...) : ". Everything up to the first space (the return type) is
        /// dropped. The parameter list becomes "..." or stays "()".
        /// </summary>
        internal static string GetMethodName(MethodBase apDebugMethod)
        {
            int iStartPos;
            int iFinishPos;
            string strMethodName;

            // The instance only supplies the class name for the prefix.
            ModbusProtocol ModbusProto = new ModbusProtocol();
            strMethodName = apDebugMethod.ToString();

            iStartPos = strMethodName.IndexOf(" ");

            if (iStartPos != -1)
            {
                strMethodName = strMethodName.Remove(0, iStartPos + 1);
            }

            iStartPos = strMethodName.IndexOf("(");
            iFinishPos = strMethodName.IndexOf(")");

            if ((iStartPos != -1) && (iFinishPos != -1) && (iFinishPos > iStartPos))
            {
                strMethodName = strMethodName.Remove(iStartPos + 1, iFinishPos - iStartPos - 1);

                // "..." is inserted only when something stood between the parentheses.
                if (iFinishPos - iStartPos > 1)
                {
                    strMethodName = strMethodName.Insert(iStartPos + 1, "...");
                }
            }

            return ModbusProto.GetType().Name + " : " + strMethodName + " : ";
        }

        internal static void NotifyException(ILogger logger, string method, string exception)
        {
            if (logger != null)
                logger.OnException(ILoggerDescription.ExceptionSource.ModbusProtocol, method + exception);
        }

        internal static void NotifyInformation(ILogger logger, string strmessage)
        {
            if (logger != null)
                logger.OnInformation(ILoggerDescription.ExceptionSource.ModbusProtocol, strmessage);
        }

        /// <summary>
        /// Reads Regs registers in chunks of at most GetMaxRegsEnabled(read), one transaction per
        /// chunk. Example: 300 registers go as 125, 125 and 50, stored at destoffset, +250 and +500
        /// bytes. A Regs of 0 sends nothing and returns no_error. The first failed chunk returns
        /// its error, and chunks already read stay in dest.
        /// </summary>
        internal static ILoggerDescription.TypeError ReadModbus_03_04(CommunicationProtocol tp, CommunicationParams.tProtocol protoType, int repeatTimeoutMs, int repeatCnt, Buffers bufPar, //
            byte netAddr, byte func, ushort Addr, UInt32 Regs, byte[] dest, UInt32 destoffset, ref byte errorcode, ModbusExtendErrors extErrors, ref string strLastError)
        {
            string strMessage = "";
            UInt32 lodAddr = Addr;
            UInt32 lodRegister = 0;
            UInt32 lodRegs;
            ILoggerDescription.TypeError error = ILoggerDescription.TypeError.no_error;

            ushort maxregs = GetMaxRegsEnabled(protoType, false);

            ModbusProtocolParams serialize = new ModbusProtocolParams();

            lodRegs = Regs;
            while (lodRegs > 0)
            {
                // Stop is checked before each chunk and ends the loop with commerror_error.
                if (tp.Channel.Stop)
                {
                    strLastError = StringProvider.GetString("CommunicationChannel_Stop");
                    error = ILoggerDescription.TypeError.commerror_error;
                    break;
                }
                if (lodRegs > maxregs)
                    lodRegister = maxregs;
                else
                    lodRegister = lodRegs;
                serialize.netAddr = netAddr;
                serialize.func = func;
                serialize.AddrR = (ushort)lodAddr;
                serialize.RegsR = lodRegister;

                serialize.AddrW = 0;
                serialize.RegsW = 0;
                serialize.src = null;
                serialize.srcoffset = 0;

                serialize.dest = dest;
                // The byte offset grows by 2 for every register already read.
                serialize.destoffset = destoffset + ((Regs - lodRegs) * 2);

                serialize.bufPar = bufPar;

                serialize.tp = tp;
                serialize.protoType = protoType;
                serialize.repeatTimeoutMs = repeatTimeoutMs;
                serialize.repeatCnt = repeatCnt;

                strMessage = "";
                strMessage += string.Format("{0} {1} ({2} {3})", StringProvider.GetString("ModbusInformation_ReadRegistersFromAddr"), serialize.AddrR, StringProvider.GetString("ModbusInformation_RegistersAmount"), serialize.RegsR);

                NotifyInformation(serialize.tp.Logger, strMessage);
                if ((error = Transaction(serialize, ref errorcode, extErrors, ref strLastError)) != ILoggerDescription.TypeError.no_error)
                    return error;

                lodAddr += lodRegister;
                lodRegs -= lodRegister;
            }
            return error;
        }
        /// <summary>
        /// Writes Regs registers in chunks of at most 123, or 114 for HART. The first failed chunk
        /// returns its error, and earlier chunks have already been written to the device. A Regs of
        /// 0 sends nothing.
        /// </summary>
        internal static ILoggerDescription.TypeError WriteModbus_10(CommunicationProtocol tp, CommunicationParams.tProtocol protoType, int repeatTimeoutMs, int repeatCnt, Buffers bufPar, //
            byte netAddr, byte func, ushort Addr, UInt32 Regs, byte[] src, UInt32 srcoffset, ref byte errorcode, ModbusExtendErrors extErrors, ref string strLastError)
        {
            string strMessage = "";
            UInt32 lodAddr = Addr;
            UInt32 lodRegister = 0;
            UInt32 lodRegs;
            ILoggerDescription.TypeError error = ILoggerDescription.TypeError.no_error;

            ushort maxregs = GetMaxRegsEnabled(protoType, true);

            ModbusProtocolParams serialize = new ModbusProtocolParams();

            //разбиваем на порции длиной не больше ..
            lodRegs = Regs;
            while (lodRegs > 0)
            {
                if (tp.Channel.Stop)
                {
                    strLastError = StringProvider.GetString("CommunicationChannel_Stop");
                    error = ILoggerDescription.TypeError.commerror_error;
                    break;
                }
                if (lodRegs > maxregs)
                    lodRegister = maxregs;
                else
                    lodRegister = lodRegs;
                serialize.netAddr = netAddr;
                serialize.func = func;
                serialize.AddrR = 0;
                serialize.RegsR = 0;

                serialize.AddrW = (ushort)lodAddr;
                serialize.RegsW = lodRegister;
                serialize.src = src;
                // The byte offset grows by 2 for every register already sent.
                serialize.srcoffset = srcoffset + ((Regs - lodRegs) * 2);

                serialize.dest = null;
                serialize.destoffset = 0;

                serialize.bufPar = bufPar;

                serialize.tp = tp;
                serialize.protoType = protoType;
                serialize.repeatTimeoutMs = repeatTimeoutMs;
                serialize.repeatCnt = repeatCnt;
                strMessage = "";
                strMessage += string.Format("{0} {1} ({2} {3})", StringProvider.GetString("ModbusInformation_WriteRegistersFromAddr"), serialize.AddrW, StringProvider.GetString("ModbusInformation_RegistersAmount"), serialize.RegsW);
                NotifyInformation(serialize.tp.Logger, strMessage);
                if ((error = Transaction(serialize, ref errorcode, extErrors, ref strLastError)) != ILoggerDescription.TypeError.no_error)
                    return error;

                lodAddr += lodRegister;
                lodRegs -= lodRegister;
            }
            return error;
        }
        /// <summary>
        /// Chunk limits come from extendedBufSize, not from GetMaxRegsEnabled. maxregs =
        /// extendedBufSize / 2, the read part is at most maxregs - 4 and the write part at most
        /// maxregs - 8. Example: 512 bytes give 256, so up to 252 read and 248 write registers per
        /// frame. The loop runs while either side has registers left, and the finished side goes
        /// out with count 0.
        /// </summary>
        internal static ILoggerDescription.TypeError ReadWriteModbus_48(CommunicationProtocol tp, CommunicationParams.tProtocol protoType, int repeatTimeoutMs, int repeatCnt, Buffers bufPar, //
            byte netAddr, ref ushort transactionId, ushort AddrR, UInt32 RegsR, byte[] dest, UInt32 destoffset, ushort AddrW, UInt32 RegsW, byte[] src, ref byte errorcode, int extendedBufSize, ModbusExtendErrors extErrors, ref string strLastError)
        {
            string strMessage = "";
            UInt32 lodAddrR = AddrR;
            UInt32 lodRegisterR = 0;
            UInt32 lodRegsR;
            UInt32 lodAddrW = AddrW;
            UInt32 lodRegisterW = 0;
            UInt32 lodRegsW;
            ushort maxregs = (ushort)(extendedBufSize / sizeof(ushort));
            ILoggerDescription.TypeError error = ILoggerDescription.TypeError.no_error;

            ModbusProtocolParams serialize = new ModbusProtocolParams();

            lodRegsR = RegsR;
            lodRegsW = RegsW;
            while (lodRegsR > 0 || lodRegsW > 0)    // Пока не считали все регистры
            {
                if (tp.Channel.Stop)
                {
                    strLastError = StringProvider.GetString("CommunicationChannel_Stop");
                    error = ILoggerDescription.TypeError.commerror_error;
                    break;
                }
                if (lodRegsR > maxregs - 4)
                    lodRegisterR = (ushort)(maxregs - 4);
                else
                    lodRegisterR = lodRegsR;
                if (lodRegsW > maxregs - 8)
                    lodRegisterW = (ushort)(maxregs - 8);
                else
                    lodRegisterW = lodRegsW;

                serialize.netAddr = netAddr;
                serialize.func = FUNCTION_48;
                serialize.AddrR = (ushort)lodAddrR;
                serialize.RegsR = lodRegisterR;
                serialize.AddrW = (ushort)lodAddrW;
                serialize.RegsW = lodRegisterW;
                serialize.src = src;
                // The write data always starts at src[0]. Unlike dest, no base offset is added.
                serialize.srcoffset = (RegsW - lodRegsW) * 2;

                serialize.dest = dest;
                serialize.destoffset = destoffset + ((RegsR - lodRegsR) * 2);

                serialize.bufPar = bufPar;

                // перенос текущих параметров протокола и связи
                serialize.tp = tp;
                serialize.protoType = protoType;
                serialize.repeatTimeoutMs = repeatTimeoutMs;
                serialize.repeatCnt = repeatCnt;
                strMessage = "";
                strMessage += string.Format("{0} {1} ({2} {3})", StringProvider.GetString("ModbusInformation_ReadRegistersFromAddr"), serialize.AddrR, StringProvider.GetString("ModbusInformation_RegistersAmount"), serialize.RegsR);
                strMessage += "; ";
                strMessage += string.Format("{0} {1} ({2} {3})", StringProvider.GetString("ModbusInformation_WriteRegistersFromAddr"), serialize.AddrW, StringProvider.GetString("ModbusInformation_RegistersAmount"), serialize.RegsW);
                NotifyInformation(serialize.tp.Logger, strMessage);
                if ((error = Transaction(serialize, ref errorcode, extErrors, ref strLastError)) != ILoggerDescription.TypeError.no_error)
                    return error;

                lodAddrR += lodRegisterR;
                lodRegsR -= lodRegisterR;
                lodAddrW += lodRegisterW;
                lodRegsW -= lodRegisterW;
            }

            return error;
        }
        /// <summary>
        /// Reads one file record in a single transaction, without chunking. RecLen counts
        /// registers, so RecLen * 2 bytes go to dest starting at index 0.
        /// </summary>
        internal static ILoggerDescription.TypeError ReadModbus_14(CommunicationProtocol tp, CommunicationParams.tProtocol protoType, int repeatTimeoutMs, int repeatCnt, Buffers bufPar, //
            byte netAddr, ushort FileNo, ushort RecNo, ushort RecLen, byte[] dest, ref byte errorcode, ModbusExtendErrors extErrors, ref string strLastError)
        {
            ILoggerDescription.TypeError error = ILoggerDescription.TypeError.no_error;

            ModbusProtocolParams serialize = new ModbusProtocolParams();
            if (tp.Channel.Stop)
            {
                strLastError = StringProvider.GetString("CommunicationChannel_Stop");
                error = ILoggerDescription.TypeError.commerror_error;
                return error;
            }

            serialize.netAddr = netAddr;
            serialize.func = FUNCTION_14;
            serialize.Fileno = FileNo;
            serialize.Recno = RecNo;
            serialize.RegsR = RecLen;

            serialize.src = null;
            serialize.srcoffset = 0;

            serialize.dest = dest;
            serialize.destoffset = 0;

            serialize.bufPar = bufPar;

            // перенос текущих параметров протокола и связи
            serialize.tp = tp;
            serialize.protoType = protoType;
            serialize.repeatTimeoutMs = repeatTimeoutMs;
            serialize.repeatCnt = repeatCnt;

            error = Transaction(serialize, ref errorcode, extErrors, ref strLastError);
            return error;
        }

        //создание и исполнение
        private static ILoggerDescription.TypeError CreateModbus_03_04(byte netAddr, byte func, ushort Addr, ushort Regs, Buffers bufPar, ILogger ilogger)
        {
            ushort tmpcrc = 0;
            ILoggerDescription.TypeError error = ILoggerDescription.TypeError.no_error;

            // создание запроса
            try
            {
                // Builds an 8-byte request: address, function, then start and count high byte
                // first, then CRC16 over the first 6 bytes, low byte first. Exceptions here, such
                // as a too-small TxBuffer, are logged and returned as logicerror_error.
                bufPar.TxLength = 0;
                bufPar.TxBuffer[0] = netAddr;
                bufPar.TxBuffer[1] = func;
                bufPar.TxBuffer[2] = (byte)(Addr >> 8);
                bufPar.TxBuffer[3] = (byte)Addr;
                bufPar.TxBuffer[4] = (byte)(Regs >> 8);
                bufPar.TxBuffer[5] = (byte)Regs;
                bufPar.TxLength = 6;

                //подсчет crc, запись crc в буфер запроса
                tmpcrc = CheckSumm.Crc16(bufPar.TxBuffer, bufPar.TxLength);
                // The CRC is computed only after TxLength covers the whole body.
                bufPar.TxBuffer[6] = (byte)tmpcrc;
                bufPar.TxBuffer[7] = (byte)(tmpcrc >> 8);
                bufPar.TxLength += 2;
            }
            catch (Exception exc)
            {
                NotifyException(ilogger, GetMethodName(MethodBase.GetCurrentMethod()), exc.Message);
                error = ILoggerDescription.TypeError.logicerror_error;
            }
            return error;
        }

        /// <summary>
        /// Write-multiple request: 7 header bytes, then data, then CRC. Byte 6 holds RegsW * 2 and
        /// must fit one byte. At 123 registers the frame is 7 + 246 + 2 = 255 bytes.
        /// </summary>
        private static ILoggerDescription.TypeError CreateModbus_10(byte netAddr, ushort AddrW, ushort RegsW, byte[] src, uint srcoffset, Buffers bufPar, ILogger ilogger)
        {
            int i;
            ushort tmpcrc = 0;
            ILoggerDescription.TypeError error = ILoggerDescription.TypeError.no_error;

            // создание запроса
            try
            {
                bufPar.TxLength = 0;
                bufPar.TxBuffer[0] = netAddr;
                bufPar.TxBuffer[1] = FUNCTION_10;
                bufPar.TxBuffer[2] = (byte)(AddrW >> 8);
                bufPar.TxBuffer[3] = (byte)AddrW;
                bufPar.TxBuffer[4] = (byte)(RegsW >> 8);
                bufPar.TxBuffer[5] = (byte)RegsW;
                bufPar.TxBuffer[6] = (byte)(RegsW * 2);
                bufPar.TxLength = 7;

                for (i = 0; i < RegsW; i++)
                {
                    // Source registers are stored low byte first and sent high byte first.
                    bufPar.TxBuffer[bufPar.TxLength] = src[srcoffset + i * 2 + 1];
                    bufPar.TxBuffer[bufPar.TxLength + 1] = src[srcoffset + i * 2];
                    bufPar.TxLength += 2;
                }

                //подсчет crc, запись crc в буфер запроса
                tmpcrc = CheckSumm.Crc16(bufPar.TxBuffer, bufPar.TxLength);
                bufPar.TxBuffer[bufPar.TxLength] = (byte)tmpcrc;
                bufPar.TxBuffer[bufPar.TxLength + 1] = (byte)(tmpcrc >> 8);
                bufPar.TxLength += 2;
            }
            catch (Exception exc)
            {
                NotifyException(ilogger, GetMethodName(MethodBase.GetCurrentMethod()), exc.Message);
                error = ILoggerDescription.TypeError.logicerror_error;
            }
            return error;
        }

        /// <summary>
        /// 0x48 request: a 14-byte header (read start/count, write start/count, write byte count as
        /// 16 bits, transaction id), then the write data swapped to high byte first, then CRC.
        /// </summary>
        private static ILoggerDescription.TypeError CreateModbus_48(byte netAddr, ushort AddrR, ushort RegsR, ushort AddrW, ushort RegsW, byte[] src, uint srcoffset, Buffers bufPar, ref ushort transactionId, ILogger ilogger)                                                                   //
        {
            int i;
            ushort tmpcrc = 0;
            ILoggerDescription.TypeError error = ILoggerDescription.TypeError.no_error;

            // The id is incremented before the frame is built. Every call therefore uses a new id,
            // including each retry and a failed build. The ushort wraps from 65535 to 0.
            transactionId++;

            // создание запроса
            try
            {
                bufPar.TxLength = 0;
                bufPar.TxBuffer[0] = netAddr;
                bufPar.TxBuffer[1] = FUNCTION_48;
                bufPar.TxBuffer[2] = (byte)(AddrR >> 8);
                bufPar.TxBuffer[3] = (byte)AddrR;
                bufPar.TxBuffer[4] = (byte)(RegsR >> 8);
                bufPar.TxBuffer[5] = (byte)RegsR;
                bufPar.TxBuffer[6] = (byte)(AddrW >> 8);
                bufPar.TxBuffer[7] = (byte)AddrW;
                bufPar.TxBuffer[8] = (byte)(RegsW >> 8);
                bufPar.TxBuffer[9] = (byte)RegsW;
                bufPar.TxBuffer[10] = (byte)((RegsW * 2) >> 8);
                bufPar.TxBuffer[11] = (byte)(RegsW * 2);
                bufPar.TxBuffer[12] = (byte)(transactionId >> 8);
                bufPar.TxBuffer[13] = (byte)transactionId;
                bufPar.TxLength = 14;

                for (i = 0; i < RegsW; i++)
                {
                    bufPar.TxBuffer[bufPar.TxLength] = src[srcoffset + i * 2 + 1];
                    bufPar.TxBuffer[bufPar.TxLength + 1] = src[srcoffset + i * 2];
                    bufPar.TxLength += 2;
                }

                //подсчет crc, запись crc в буфер запроса
                tmpcrc = CheckSumm.Crc16(bufPar.TxBuffer, bufPar.TxLength);
                bufPar.TxBuffer[bufPar.TxLength] = (byte)tmpcrc;
                bufPar.TxBuffer[bufPar.TxLength + 1] = (byte)(tmpcrc >> 8);
                bufPar.TxLength += 2;
            }
            catch (Exception exc)
            {
                NotifyException(ilogger, GetMethodName(MethodBase.GetCurrentMethod()), exc.Message);
                error = ILoggerDescription.TypeError.logicerror_error;
            }
            return error;

        }

        /// <summary>
        /// Read File Record with one sub-request. 0x07 is the byte count of that sub-request
        /// (reference type, file, record, length: 1 + 2 + 2 + 2). 0x06 is the reference type the
        /// Modbus standard requires. With CRC the frame is 12 bytes.
        /// </summary>
        private static ILoggerDescription.TypeError CreateModbus_14(byte netAddr, ushort fileno, ushort recno, ushort reclen, Buffers bufPar, ILogger ilogger)
        {
            ushort tmpcrc = 0;
            ILoggerDescription.TypeError error = ILoggerDescription.TypeError.no_error;

            // создание запроса
            try
            {
                bufPar.TxLength = 0;
                bufPar.TxBuffer[0] = netAddr;
                bufPar.TxBuffer[1] = FUNCTION_14;
                bufPar.TxBuffer[2] = 0x07;
                bufPar.TxBuffer[3] = 0x06;
                bufPar.TxBuffer[4] = (byte)(fileno >> 8);
                bufPar.TxBuffer[5] = (byte)fileno;
                bufPar.TxBuffer[6] = (byte)(recno >> 8);
                bufPar.TxBuffer[7] = (byte)recno;
                bufPar.TxBuffer[8] = (byte)(reclen >> 8);
                bufPar.TxBuffer[9] = (byte)reclen;
                bufPar.TxLength = 10;

                //подсчет crc, запись crc в буфер запроса
                tmpcrc = CheckSumm.Crc16(bufPar.TxBuffer, bufPar.TxLength);
                bufPar.TxBuffer[10] = (byte)tmpcrc;
                bufPar.TxBuffer[11] = (byte)(tmpcrc >> 8);
                bufPar.TxLength += 2;
            }
            catch (Exception exc)
            {
                NotifyException(ilogger, GetMethodName(MethodBase.GetCurrentMethod()), exc.Message);
                error = ILoggerDescription.TypeError.logicerror_error;
            }
            return error;
        }

        // выполнение загруженного сообщения
        private static ILoggerDescription.TypeError Transaction(ModbusProtocolParams par, ref byte errorcode, ModbusExtendErrors extErrors, ref string strLastError)
        {
            // Builds the frame for par.func, exchanges it, checks the reply and copies read data
            // into dest with bytes swapped. Only timeout_error leads to another attempt, up to
            // repeatCnt, and every other error returns at once. After the last timeout,
            // timeout_error is returned without analysing any reply.
            int i;
            ILoggerDescription.TypeError error = ILoggerDescription.TypeError.no_error;

            bool isDataPresent = false;

            ILogger ilogger = par.tp.Logger;

            // Сброс сообщения об ошибке
            strLastError = "";

            try
            {
                for (i = 0; i < par.repeatCnt; i++)
                {
                    // The frame is rebuilt on every attempt, so each 0x48 retry carries a fresh
                    // transaction id.
                    if (par.tp.Channel.Stop)
                    {
                        strLastError = StringProvider.GetString("CommunicationChannel_Stop");
                        error = ILoggerDescription.TypeError.commerror_error;
                        break;
                    }

                    //создание запроса в бинарном формате
                    switch (par.func)
                    {
                        case FUNCTION_03:
                        case FUNCTION_04:
                            if ((error = CreateModbus_03_04(par.netAddr, par.func, par.AddrR, (ushort)par.RegsR, par.bufPar, ilogger)) != ILoggerDescription.TypeError.no_error)
                                return error;
                            break;
                        case FUNCTION_10:
                            if ((error = CreateModbus_10(par.netAddr, par.AddrW, (ushort)par.RegsW, par.src, par.srcoffset, par.bufPar, ilogger)) != ILoggerDescription.TypeError.no_error)
                                return error;
                            break;
                        case FUNCTION_14:
                            if ((error = CreateModbus_14(par.netAddr, par.Fileno, par.Recno, (ushort)par.RegsR, par.bufPar, ilogger)) != ILoggerDescription.TypeError.no_error)
                                return error;
                            break;
                        case FUNCTION_48:
                            if ((error = CreateModbus_48(par.netAddr, par.AddrR, (ushort)par.RegsR, par.AddrW, (ushort)par.RegsW, par.src, par.srcoffset, par.bufPar, ref par.tp.TransactionId, ilogger)) != ILoggerDescription.TypeError.no_error)
                                return error;
                            break;
                        default:
                            strLastError = string.Format("{0} (code 0x{1})", StringProvider.GetString("ModbusException_IllegalFunction"), par.func.ToString("X2"));
                            NotifyException(ilogger, GetMethodName(MethodBase.GetCurrentMethod()), strLastError);
                            error = ILoggerDescription.TypeError.logicerror_error;
                            errorcode = error_modbus;
                            return error;
                    }

                    // обмен с прибором
                    switch (error = par.tp.Transaction(par.bufPar, par.repeatTimeoutMs, par.protoType, ref strLastError))
                    {
                        // Only a timeout falls through to the next attempt.
                        case ILoggerDescription.TypeError.timeout_error:
                            break;
                        case ILoggerDescription.TypeError.commerror_error:
                            return error;
                        case ILoggerDescription.TypeError.no_error:
                            // Ends the retry loop after a successful exchange.
                            i = par.repeatCnt;
                            break;
                        case ILoggerDescription.TypeError.checksumm_error:
                            return error;
                        case ILoggerDescription.TypeError.logicerror_error:
                            return error;
                        default:
                            return error;
                    }
                }

                if (error == ILoggerDescription.TypeError.no_error)
                {
                    // Анализ принятого сообщения
                    if ((error = CommonAnalyse(par.protoType, par.bufPar, ref errorcode, ilogger, extErrors, ref strLastError)) == ILoggerDescription.TypeError.no_error)
                    {
                        switch (par.func)
                        {
                            case FUNCTION_03:
                            case FUNCTION_04:
                                if (par.RegsR > 0)
                                {
                                    // Data follows address, function and byte count.
                                    Array.Copy(par.bufPar.RxBuffer, 3, par.dest, (int)par.destoffset, (int)(par.RegsR * 2));
                                    isDataPresent = true;
                                }
                                break;
                            case FUNCTION_14:
                                if (par.RegsR > 0)
                                {
                                    // Data follows address, function, response length,
                                    // sub-response length and reference type.
                                    Array.Copy(par.bufPar.RxBuffer, 5, par.dest, (int)par.destoffset, (int)(par.RegsR * 2));
                                    isDataPresent = true;
                                }
                                break;
                            case FUNCTION_48:
                                if (par.RegsR > 0)
                                {
                                    // Data starts at byte 6 of the 0x48 reply.
                                    Array.Copy(par.bufPar.RxBuffer, (3 + 2 + 1), par.dest, (int)par.destoffset, (int)(par.RegsR * 2));
                                    isDataPresent = true;
                                }
                                break;
                            case FUNCTION_10:
                                break;
                            default:
                                strLastError = string.Format("{0} (code 0x{1})", StringProvider.GetString("ModbusException_IllegalFunction"), par.func.ToString("X2"));
                                NotifyException(ilogger, GetMethodName(MethodBase.GetCurrentMethod()), strLastError);
                                error = ILoggerDescription.TypeError.logicerror_error;
                                errorcode = error_modbus;
                                break;
                        }

                        if (isDataPresent)
                        {
                            // Swaps each copied register from high byte first to the
                            // low-byte-first layout callers use. Only the RegsR registers of this
                            // chunk are touched.
                            for (i = 0; i < par.RegsR; i++)
                            {
                                byte temp = par.dest[par.destoffset + i * 2];
                                par.dest[par.destoffset + i * 2] = par.dest[par.destoffset + i * 2 + 1];
                                par.dest[par.destoffset + i * 2 + 1] = temp;
                            }
                        }
                    }
                    else
                        NotifyException(ilogger, GetMethodName(MethodBase.GetCurrentMethod()), strLastError);
                }
            }
            catch (Exception exc)
            {
                NotifyException(ilogger, GetMethodName(MethodBase.GetCurrentMethod()), exc.Message);
                error = ILoggerDescription.TypeError.logicerror_error;
            }

            return error;
        }

        //анализ общий для всех функций
        private static ILoggerDescription.TypeError CommonAnalyse(CommunicationParams.tProtocol protoType, Buffers bufPar, ref byte errorcode, ILogger ilogger, ModbusExtendErrors extErrors, ref string strLastError)
        {
            // Checks a reply against the request still in TxBuffer. An exception reply (bit 0x80
            // in the function byte) always returns logicerror_error with errorcode and a message
            // set, even when the code is 0. A normal reply must carry the function that was sent
            // and the expected length.
            int     i;
            string  strerr = "";
            ushort  reqressize = 0;

            errorcode = 0;

            if ((bufPar.RxBuffer[1] & 0x80) != 0)   //тест - действительно ли это стандартное modbus - исключение
            {
                //если 48-я функция, то первый байт ошибки не является ошибкой, у него могут быть другие значения - читаем вторую ошибку, если она есть
                if ((bufPar.RxBuffer[1] & 0x7F) != FUNCTION_48)
                {
                    errorcode = bufPar.RxBuffer[2];
                }
                else
                {
                    // For 0x48 a nonzero byte 2 is the error code. Only when it is zero is byte 3
                    // used.
                    if (bufPar.RxBuffer[2] != 0)
                    {
                        errorcode = bufPar.RxBuffer[2];
                    }
                    else
                    {
                        errorcode = bufPar.RxBuffer[3];
                    }
                }
                switch (errorcode)
                {
                    case no_error:
                        strerr = StringProvider.GetString("ModbusException_NoError");
                        break;
                    case illegal_function:
                        strerr = StringProvider.GetString("ModbusException_IllegalFunction");
                        break;
                    case illegal_data_address:
                        strerr = StringProvider.GetString("ModbusException_IllegalDataAddress");
                        break;
                    case illegal_data_value:
                        strerr = StringProvider.GetString("ModbusException_IllegalDataValue");
                        break;
                    case slave_device_failure:
                        strerr = StringProvider.GetString("ModbusException_SlaveDeviceFailure");
                        break;
                    case acknowledge:
                        strerr = StringProvider.GetString("ModbusException_Acknowledge");
                        break;
                    case slave_device_busy:
                        strerr = StringProvider.GetString("ModbusException_SlaveDeviceBusy");
                        break;
                    case empty1:
                        strerr = StringProvider.GetString("ModbusException_Empty1");
                        break;
                    case memory_parity_error:
                        strerr = StringProvider.GetString("ModbusException_MemoryParityError");
                        break;
                    case empty2:
                        strerr = StringProvider.GetString("ModbusException_Empty2");
                        break;
                    case gateway_path_anavalible:
                        strerr = StringProvider.GetString("ModbusException_GatewayPathAnavalible");
                        break;
                    case gateway_target_device_failure_to_responde:
                        strerr = StringProvider.GetString("ModbusException_GatewayTargetDeviceFailureToResponde");
                        break;
                    default:
                        // Codes outside the standard list are looked up in extErrors and the first
                        // match wins. Otherwise the message shows the code in decimal.
                        for (i = 0; i < extErrors.Count; i++)
                        {
                            if (extErrors.GetCode(i) == errorcode)
                            {
                                strerr = StringProvider.GetString(extErrors.GetStr(i));
                                break;
                            }
                        }
                        if (strerr.Equals(""))
                        {
                            strerr = string.Format("{0} (code {1})", StringProvider.GetString("ModbusException_UnknownException"), errorcode);
                        }
                        break;
                }
                if (strerr != "")
                {
                    strLastError = strerr;
                }

                return ILoggerDescription.TypeError.logicerror_error;
            }
            else
            {
                switch (bufPar.RxBuffer[1])
                {
                    case FUNCTION_03:
                    case FUNCTION_04:
                        // Expected length for 0x03/0x04 is count * 2 + 5 (address, function, byte
                        // count, 2 CRC). Example: 125 registers give 255 bytes.
                        reqressize = (ushort)((bufPar.TxBuffer[4] << 8) | (bufPar.TxBuffer[5]));
                        reqressize *= 2;
                        reqressize += 5;
                        break;
                    case FUNCTION_10:
                        // A 0x10 reply is an 8-byte echo, and its start address and count must
                        // match the request.
                        reqressize = 8;
                        if ((bufPar.RxBuffer[2] != bufPar.TxBuffer[2])//
                         || (bufPar.RxBuffer[3] != bufPar.TxBuffer[3])//
                         || (bufPar.RxBuffer[4] != bufPar.TxBuffer[4])//
                         || (bufPar.RxBuffer[5] != bufPar.TxBuffer[5]))//
                        {
                            strLastError = string.Format("{0} (function 0x{1})", StringProvider.GetString("ModbusLogicError_WrongReplyFormat"), FUNCTION_10.ToString("X2"));
                            errorcode = error_modbus;
                            return ILoggerDescription.TypeError.logicerror_error;
                        }
                        break;
                    case FUNCTION_48:
                        // Expected length for 0x48 is read count * 2 + 6 header bytes + 2 CRC, so
                        // 252 registers give 512.
                        reqressize = (ushort)((bufPar.TxBuffer[4] << 8) | (bufPar.TxBuffer[5]));
                        reqressize *= 2;
                        reqressize += 3 + 2 + 1;
                        reqressize += 2;
                        break;
                    case FUNCTION_14:
                        // 0x14 replies are exempt from the length check below.
                        break;
                    default:
                        strLastError = string.Format("{0} (code 0x{1})", StringProvider.GetString("ModbusException_IllegalFunction"), bufPar.RxBuffer[1].ToString("X2"));
                        errorcode = error_modbus;
                        return ILoggerDescription.TypeError.logicerror_error;
                }

                // A reply reaching here has a known function, but it may still differ from the one
                // sent.
                if (bufPar.RxBuffer[1] != bufPar.TxBuffer[1])
                {
                    strLastError = string.Format("{0} (function 0x{1})", StringProvider.GetString("ModbusLogicError_UnknownFunctionInReply"), bufPar.RxBuffer[1].ToString("X2"));
                    errorcode = error_modbus;
                    return ILoggerDescription.TypeError.logicerror_error;
                }

                // The expected count is one byte less for ASCII and two less for TCP than the RTU
                // figure. RxLength from the transport must be counted to match.
                if (protoType == CommunicationParams.tProtocol.modbusascii)
                    reqressize--;

                // Если протокол MODBUS TCP, нужно отсечь 2 байта - TransactionIdentifierLow.
                if (protoType == CommunicationParams.tProtocol.modbustcp)
                    reqressize -= 2;

                // Количество полученных байт не совпадает с ожидаемым
                if (reqressize != bufPar.RxLength && bufPar.RxBuffer[1] != FUNCTION_14)
                {
                    strLastError = string.Format("{0} (received {1}, expected {2})", StringProvider.GetString("ModbusLogicError_WrongNumberOfBytesReceived"), bufPar.RxLength, reqressize);
                    errorcode = error_modbus;
                    return ILoggerDescription.TypeError.logicerror_error;
                }
                return ILoggerDescription.TypeError.no_error;
            }
        }
    }

}
