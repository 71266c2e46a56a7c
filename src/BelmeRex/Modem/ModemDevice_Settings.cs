/*
 * Models a modem settings block as a tree of objects. Each object mirrors a fixed-width slice of a
 * byte buffer and can be cleared, read from bytes, written to bytes and copied field by field. The
 * root constructor builds every child section and then calls Clear. FromBuffer and ToBuffer walk
 * the sections in one fixed order, passing each the running offset and adding the byte count it
 * returns, so each slice starts where the previous one ended. The static Size properties must add
 * up to exactly the bytes these methods move. Each shown section catches exceptions from its own
 * reads and writes and reports them to the optional logger instead of throwing.
 */
using System;


using System.Runtime.InteropServices;
using CommonNamespace;

namespace BelmeRex.Modem
{
    /// <summary>
    /// Root container that owns one object for every section. Every method here dereferences each
    /// section and each array element, so none may be null. The arrays must also keep
    /// SETTINGS_ABONENT_CNT and SETTINGS_SIM_CARD_CNT elements, or the byte counts stop matching
    /// Size.
    /// </summary>
    internal class ModemDevice_Settings
    {
        /// <summary>
        /// Mutable static read both by the constructor, to size _abonent, and by Size. If it
        /// changes after instances exist, Size no longer matches their arrays, and FromBuffer and
        /// ToBuffer then move a different number of bytes than Size reports.
        /// </summary>
        public static int SETTINGS_ABONENT_CNT = 2;
        /// <summary>
        /// Same rule as SETTINGS_ABONENT_CNT: the constructor sizes _sim from it and Size
        /// multiplies by it, so it must stay fixed once instances exist.
        /// </summary>
        public static int SETTINGS_SIM_CARD_CNT = 2;

        /// <summary>
        /// Element i covers block bytes 124*i to 124*i+123, because each abonent entry serializes
        /// to 124 bytes. With two entries the second starts at block offset 124.
        /// </summary>
        private ModemDevice_Settings_Abonent[] _abonent;
        /// <summary>
        /// Two 52-byte entries placed right after the abonents, at block offsets 248 and 300.
        /// </summary>
        private ModemDevice_Settings_SIMCard[] _sim;
        /// <summary>
        /// Four-byte section at block offset 352, right after the second SIM entry.
        /// </summary>
        private ModemDevice_Settings_RS485Settings _rs485;
        /// <summary>
        /// 36-byte section at block offset 356.
        /// </summary>
        private ModemDevice_Settings_SNTPServer _sntpServer;
        /// <summary>
        /// Eight-byte section at block offset 392.
        /// </summary>
        private ModemDevice_Settings_SysSettings _system;
        /// <summary>
        /// 188-byte section at block offset 400.
        /// </summary>
        private ModemDevice_Settings_SMS _sms;
      
        /// <summary>
        /// 52-byte section at block offset 588.
        /// </summary>
        private ModemDevice_Settings_FtpServer _ftp;
        /// <summary>
        /// 16-byte section at block offset 640. The slaves section follows it at 656.
        /// </summary>
        private ModemDevice_Permissions _permissions;

        /// <summary>
        /// Public field that also backs the Slaves property, so both reach the same object. Its
        /// byte length ModemDevice_Slaves.Size decides where every later section starts.
        /// </summary>
        public ModemDevice_Slaves _slaves;
        /// <summary>
        /// Public like _slaves. Its 20 bytes start at block offset 656 + ModemDevice_Slaves.Size.
        /// </summary>
        public ModemDevice_Settings_Inputs _inputs;
        /// <summary>
        /// Last section of the block: 48 bytes starting at 676 + ModemDevice_Slaves.Size.
        /// </summary>
        public ModemDevice_Settings_Descr _descr;

        /// <summary>
        /// Ordinals 0 through 7 name serial speeds that GetBaudRateValue converts to bits per
        /// second, in ascending order.
        /// </summary>
        public enum tBaudRate
        {
            COM_1200,
            COM_2400,
            COM_4800,
            COM_9600,
            COM_19200,
            COM_38400,
            COM_57600,
            COM_115200,

            /// <summary>
            /// Count sentinel with ordinal 8, the number of real speeds. GetBaudRateValue returns
            /// -1 for it because it falls through to the default case.
            /// </summary>
            SIZE_BAUDRATE_MAX,
        }

        /// <summary>
        /// Static, so a buffer can be sized before any instance exists. It must equal the total
        /// that FromBuffer and ToBuffer return when every section succeeds.
        /// </summary>
        public static int Size
        {
            get
            {
                // Worked total: two abonents of 124 bytes (248) plus two SIM entries of 52 (104),
                // then 4 + 36 + 8 + 188 + 52 + 16 + 20 + 48 for the single sections. The known
                // parts add to 724 bytes, with ModemDevice_Slaves.Size added on top. The terms
                // follow the same order FromBuffer and ToBuffer use, so the three can be checked
                // against each other.
                return 	ModemDevice_Settings_Abonent.Size * ModemDevice_Settings.SETTINGS_ABONENT_CNT +
						ModemDevice_Settings_SIMCard.Size * ModemDevice_Settings.SETTINGS_SIM_CARD_CNT +
						ModemDevice_Settings_RS485Settings.Size +
						ModemDevice_Settings_SNTPServer.Size +
						ModemDevice_Settings_SysSettings.Size +
						ModemDevice_Settings_SMS.Size +
						ModemDevice_Settings_FtpServer.Size +
						ModemDevice_Permissions.Size +
						ModemDevice_Slaves.Size +
						ModemDevice_Settings_Inputs.Size +
						ModemDevice_Settings_Descr.Size;
			}
        }

        /// <summary>
        /// Returns the live array, not a copy, so editing an element changes this instance. A
        /// replacement must hold SETTINGS_ABONENT_CNT non-null entries, because Clear, FromBuffer,
        /// ToBuffer and CopyFrom dereference every element.
        /// </summary>
        internal ModemDevice_Settings_Abonent[] Abonent
        {
            get { return this._abonent; }
            set { this._abonent = value; }
        }

        /// <summary>
        /// Live array like Abonent. A replacement must hold SETTINGS_SIM_CARD_CNT non-null entries
        /// for the same reason.
        /// </summary>
        internal ModemDevice_Settings_SIMCard[] Sim
        {
            get { return this._sim; }
            set { this._sim = value; }
        }

        /// <summary>
        /// The setter replaces the section reference outright. A null value would make Clear,
        /// ToBuffer, FromBuffer and CopyFrom throw NullReferenceException at this section, and the
        /// root methods do not catch it.
        /// </summary>
        internal ModemDevice_Settings_RS485Settings Rs485
        {
            get { return this._rs485; }
            set { this._rs485 = value; }
        }

        /// <summary>
        /// Same replace-by-reference rule as Rs485; whatever object is assigned here is serialized
        /// at block offset 356.
        /// </summary>
        internal ModemDevice_Settings_SNTPServer SntpServer
        {
            get { return this._sntpServer; }
            set { this._sntpServer = value; }
        }

        /// <summary>
        /// Exposes the _system field under a different name; the object holds the timezone, maximum
        /// duration and four reserved bytes.
        /// </summary>
        internal ModemDevice_Settings_SysSettings SystemSettings
        {
            get { return this._system; }
            set { this._system = value; }
        }

        /// <summary>
        /// Replace-by-reference like the other section properties; the assigned object is
        /// serialized at block offset 400.
        /// </summary>
        internal ModemDevice_Settings_SMS SMS
        {
            get { return this._sms; }
            set { this._sms = value; }
        }

        /// <summary>
        /// The assigned object is serialized at block offset 588.
        /// </summary>
        internal ModemDevice_Settings_FtpServer FTP
        {
            get { return this._ftp; }
            set { this._ftp = value; }
        }

        /// <summary>
        /// The assigned object is serialized at block offset 640.
        /// </summary>
        internal ModemDevice_Permissions Permissions
        {
            get { return _permissions; }
            set { _permissions = value; }
        }

        /// <summary>
        /// Wraps the public _slaves field, so assigning through either one replaces the same
        /// reference.
        /// </summary>
        internal ModemDevice_Slaves Slaves
        {
            get { return _slaves; }
            set { _slaves = value; }
        }

        internal ModemDevice_Settings_Inputs Inputs
        {
            get { return _inputs; }
            set { _inputs = value; }
        }

        internal ModemDevice_Settings_Descr Descr
        {
            get { return _descr; }
            set { _descr = value; }
        }

        /// <summary>
        /// Fixed constant 640, static so callers can read it without an instance. FromBuffer and
        /// ToBuffer still take their offset from the caller.
        /// </summary>
        public static ushort Addr
        {
            get { return 640; }
        }

        #region Функции
        /// <summary>
        /// Allocates every section before calling Clear. Clear calls Clear on each child and would
        /// throw on a null entry.
        /// </summary>
        public ModemDevice_Settings()
        {
            // A byte counter is enough for arrays of 2. A count above 255 would hang the loop,
            // because the counter wraps from 255 to 0 before it can reach the length.
            byte i;

            // The length is fixed here from the static count; later changes to
            // SETTINGS_ABONENT_CNT do not resize this array.
            _abonent = new ModemDevice_Settings_Abonent[SETTINGS_ABONENT_CNT];
            for (i = 0; i < _abonent.Length; i++)
            {
                _abonent[i] = new ModemDevice_Settings_Abonent();
            }

            _sim = new ModemDevice_Settings_SIMCard[SETTINGS_SIM_CARD_CNT];
            for (i = 0; i < _sim.Length; i++)
            {
                _sim[i] = new ModemDevice_Settings_SIMCard();
            }

            _rs485 = new ModemDevice_Settings_RS485Settings();
            _sntpServer = new ModemDevice_Settings_SNTPServer();
            _system = new ModemDevice_Settings_SysSettings();
            _sms = new ModemDevice_Settings_SMS();
            _ftp = new ModemDevice_Settings_FtpServer();
            _permissions = new ModemDevice_Permissions();
            _slaves = new ModemDevice_Slaves();
            _inputs = new ModemDevice_Settings_Inputs();
            _descr = new ModemDevice_Settings_Descr();

            // Resets every section to its default. For ModemDevice_Permissions, which declares no
            // constructor, this is its first explicit reset.
            Clear();
        }

        /// <summary>
        /// Resets every section in place without replacing any object, so references handed out by
        /// the properties stay valid. Most fields become zero or empty strings. Among the
        /// exceptions, each server's ProtConversion becomes the size_conversion sentinel and
        /// Inputs.ToutPMeas becomes 60.
        /// </summary>
        public void Clear()
        {
            byte i;

            for (i = 0; i < _abonent.Length; i++)
            {
                _abonent[i].Clear();
            }

            for (i = 0; i < _sim.Length; i++)
            {
                _sim[i].Clear();
            }

            _rs485.Clear();
            _sntpServer.Clear();
            _system.Clear();
            _sms.Clear();
            _ftp.Clear();
            _permissions.Clear();
            _slaves.Clear();
            _inputs.Clear();
            _descr.Clear();
        }

        /// <summary>
        /// Parses the block from buffer[offset] and returns the bytes consumed. Each section reads
        /// at offset + cur_offs and returns its own length, so the sections are read back to back
        /// in Size order; the first SIM entry, for example, starts at offset + 248 after two
        /// 124-byte abonents. The shown sections catch, log and return a short count, so a short
        /// buffer gives a result below Size instead of an exception.
        /// </summary>
        public Int32 FromBuffer(Byte[] buffer, Int32 offset, ILogger logger)
        {
            Int32 cur_offs;
            Int32 i;

            // cur_offs is relative to offset; offset + cur_offs is the absolute index where the
            // next section starts.
            cur_offs = 0;

            for (i = 0; i < _abonent.Length; i++)
            {
                cur_offs += _abonent[i].FromBuffer(buffer, offset + cur_offs, logger);
            }

            for (i = 0; i < _sim.Length; i++)
            {
                cur_offs += _sim[i].FromBuffer(buffer, offset + cur_offs, logger);
            }

            // These calls define the wire layout. Moving one shifts every later section, and the
            // change must be mirrored in ToBuffer, CopyFrom order aside, and in Size.
            cur_offs += _rs485.FromBuffer(buffer, offset + cur_offs, logger);
            cur_offs += _sntpServer.FromBuffer(buffer, offset + cur_offs, logger);
            cur_offs += _system.FromBuffer(buffer, offset + cur_offs, logger);
            cur_offs += _sms.FromBuffer(buffer, offset + cur_offs, logger);
            cur_offs += _ftp.FromBuffer(buffer, offset + cur_offs, logger);
            cur_offs += _permissions.FromBuffer(buffer, offset + cur_offs, logger);
            // Whatever count this call returns decides where _inputs and _descr begin.
            cur_offs += _slaves.FromBuffer(buffer, offset + cur_offs, logger);
            cur_offs += _inputs.FromBuffer(buffer, offset + cur_offs, logger);
            cur_offs += _descr.FromBuffer(buffer, offset + cur_offs, logger);

            // Equals Size when every section read completely; a smaller value means some section
            // stopped early after logging.
            return cur_offs;
        }

        /// <summary>
        /// Serializes the block into buffer at offset, in the same section order as FromBuffer, and
        /// returns the bytes written. The caller must supply at least offset + Size bytes. A
        /// section that runs off the end catches and logs the exception and returns a partial
        /// count, so the next section writes at a shifted position.
        /// </summary>
        public Int32 ToBuffer(Byte[] buffer, Int32 offset, ILogger logger)
        {
            Int32 cur_offs;
            Int32 i;

            // Starts at zero so the return value counts only this block's bytes, not offset.
            cur_offs = 0;

            for (i = 0; i < _abonent.Length; i++)
            {
                cur_offs += _abonent[i].ToBuffer(buffer, offset + cur_offs, logger);
            }

            for (i = 0; i < _sim.Length; i++)
            {
                cur_offs += _sim[i].ToBuffer(buffer, offset + cur_offs, logger);
            }

            // Sections holding strings zero their whole slice before writing. The numeric sections
            // write every byte they own, so old buffer contents do not leak into either kind.
            cur_offs += _rs485.ToBuffer(buffer, offset + cur_offs, logger);
            cur_offs += _sntpServer.ToBuffer(buffer, offset + cur_offs, logger);
            cur_offs += _system.ToBuffer(buffer, offset + cur_offs, logger);
            cur_offs += _sms.ToBuffer(buffer, offset + cur_offs, logger);
            cur_offs += _ftp.ToBuffer(buffer, offset + cur_offs, logger);
            cur_offs += _permissions.ToBuffer(buffer, offset + cur_offs, logger);
            cur_offs += _slaves.ToBuffer(buffer, offset + cur_offs, logger);
            cur_offs += _inputs.ToBuffer(buffer, offset + cur_offs, logger);
            cur_offs += _descr.ToBuffer(buffer, offset + cur_offs, logger);

            // The return value lets a caller place further data right after the block.
            return cur_offs;
        }

        /// <summary>
        /// Copies values from src into this instance's existing section objects instead of taking
        /// src's references, so later changes to src do not show up here. src must be non-null, and
        /// its arrays must be at least as long as this instance's, because the loops index src by
        /// this instance's lengths.
        /// </summary>
        public void CopyFrom(ModemDevice_Settings src)
        {
            byte i;

            for (i = 0; i < _abonent.Length; i++)
            {
                // Element-wise copy keeps this instance's own abonent objects; only their values
                // change.
                _abonent[i].CopyFrom(src._abonent[i]);
            }

            for (i = 0; i < _sim.Length; i++)
            {
                _sim[i].CopyFrom(src._sim[i]);
            }

            // Each section copies its own fields, including reserved bytes, so the result
            // serializes identically to src.
            _rs485.CopyFrom(src._rs485);
            _sntpServer.CopyFrom(src._sntpServer);
            _system.CopyFrom(src._system);
            _sms.CopyFrom(src._sms);
            _ftp.CopyFrom(src._ftp);
            _permissions.CopyFrom(src._permissions);
            _slaves.CopyFrom(src._slaves);
            _inputs.CopyFrom(src._inputs);
            _descr.CopyFrom(src._descr);
        }

        /// <summary>
        /// Maps a speed index to bits per second with a switch. For example, (tBaudRate)3 is
        /// COM_9600 and returns 9600. SIZE_BAUDRATE_MAX, or any cast value outside 0 to 7, reaches
        /// the default case, so callers should check for a negative result before using it as a
        /// speed.
        /// </summary>
        public static int GetBaudRateValue(tBaudRate idx)
        {
            switch (idx)
            {
                case tBaudRate.COM_1200:
                    return 1200;
                case tBaudRate.COM_2400:
                    return 2400;
                case tBaudRate.COM_4800:
                    return 4800;
                case tBaudRate.COM_9600:
                    return 9600;
                case tBaudRate.COM_19200:
                    return 19200;
                case tBaudRate.COM_38400:
                    return 38400;
                case tBaudRate.COM_57600:
                    return 57600;
                case tBaudRate.COM_115200:
                    return 115200;
                default:
                    return -1;
            }
        }
        #endregion Функции

        #region Абоненты и устройства

        #region Абоненты

        /// <summary>
        /// One 124-byte abonent entry, in this order: three server slots (3 × 36 = 108 bytes), an
        /// active byte, a retry count byte, two reserved bytes, a four-byte silence timeout and an
        /// eight-byte schedule.
        /// </summary>
        internal class ModemDevice_Settings_Abonent
        {
            /// <summary>
            /// Mutable static like the outer counts. The constructor sizes _server from it and Size
            /// multiplies by it, so it must not change once entries exist.
            /// </summary>
            public static int SETTINGS_SERVERS_CNT = 3;

            /// <summary>
            /// Created once in the constructor and exposed read-only through Server. Slot i starts
            /// at entry byte 36*i, so the slots sit at 0, 36 and 72.
            /// </summary>
            private ModemDevice_Settings_Server[] _server;
            /// <summary>
            /// Held as a bool but carried as one byte. FromBuffer treats any nonzero byte as true
            /// and ToBuffer writes 1, so a stored 0x05 is written back as 0x01.
            /// </summary>
            private bool _active;
            private byte _maxtry;                                                       //Попытки подключения
            /// <summary>
            /// Reserved bytes at entry offsets 110 and 111. They are read and written back
            /// unchanged, so whatever the buffer held there survives a read-then-write round trip.
            /// </summary>
            private byte[] _res0 = new byte[2];
            private uint _silenceTimeout;                                               //Таймаут тишины
            /// <summary>
            /// Occupies entry offsets 116 to 123, the end of the entry.
            /// </summary>
            private ModemDevice_Settings_Abonent_Schedule _schedule;

            public static int Size
            {
                // 3 × 36 + 2 + 2 + 4 + 8 = 124. The first 2 is the active and retry bytes, the
                // second 2 is the reserved bytes, and 4 is the silence timeout.
                get { return (ModemDevice_Settings_Abonent.ModemDevice_Settings_Server.Size * SETTINGS_SERVERS_CNT + 2 + 2 + 4 + ModemDevice_Settings_Abonent_Schedule.Size); }
            }

            public ModemDevice_Settings_Server[] Server
            {
                get { return this._server; }
            }

            public bool Active
            {
                get { return _active; }
                set { _active = value; }
            }

            public byte MaxTry
            {
                get { return _maxtry; }
                set { _maxtry = value; }
            }

            /// <summary>
            /// The setter swaps the whole array. A replacement must still be 2 bytes long, because
            /// Size counts 2 while the loops follow the array's actual length.
            /// </summary>
            public byte[] Res0
            {
                get { return this._res0; }
                set { this._res0 = value; }
            }

            public uint SilenceTimeout
            {
                get { return this._silenceTimeout; }
                set { this._silenceTimeout = value; }
            }

            /// <summary>
            /// Read-only reference. The schedule object lives as long as this entry and is updated
            /// in place by Clear, FromBuffer and CopyFrom.
            /// </summary>
            public ModemDevice_Settings_Abonent_Schedule Schedule
            {
                get { return _schedule; }
            }

            #region Функции
            /// <summary>
            /// Creates the servers and the schedule before Clear, which dereferences both.
            /// </summary>
            public ModemDevice_Settings_Abonent()
            {
                _server = new ModemDevice_Settings_Server[SETTINGS_SERVERS_CNT];
                for (byte i = 0; i < _server.Length; i++)
                {
                    _server[i] = new ModemDevice_Settings_Server();
                }

                _schedule = new ModemDevice_Settings_Abonent_Schedule();

                Clear();
            }

            /// <summary>
            /// Zeroes this entry's own fields and resets each server and the schedule in place.
            /// Cleared servers end with an empty Url and the size_conversion sentinel.
            /// </summary>
            public void Clear()
            {
                Int32 i;

                for (i = 0; i < _server.Length; i++)
                {
                    _server[i].Clear();
                }

                _active = false;
                _maxtry = 0;
                for (i = 0; i < _res0.Length; i++)
                {
                    _res0[i] = 0;
                }
                _silenceTimeout = 0;

                _schedule.Clear();
            }

            /// <summary>
            /// Reads the three servers, then the flag bytes, timeout and schedule, and returns
            /// bytes consumed (124 on success). A server that fails handles it internally and
            /// returns a short count, so the next server starts early. An exception in this
            /// method's own reads skips the remaining fields, which keep their previous values, and
            /// is logged.
            /// </summary>
            public Int32 FromBuffer(Byte[] buffer, Int32 offset, ILogger logger)
            {
                Int32 cur_offs;
                Int32 i;

                cur_offs = 0;
                try
                {
                    for (i = 0; i < _server.Length; i++)
                    {
                        cur_offs += _server[i].FromBuffer(buffer, offset + cur_offs, logger);
                    }

                    // Active byte at entry offset 108, right after the three 36-byte servers.
                    _active = (buffer[offset + cur_offs] == 0) ? false : true;
                    cur_offs++;

                    _maxtry = buffer[offset + cur_offs];
                    cur_offs++;

                    for (i = 0; i < _res0.Length; i++)
                    {
                        _res0[i] = buffer[offset + cur_offs];
                        cur_offs++;
                    }

                    // Read as four bytes in the host's byte order by BitConverter. Marshal.SizeOf
                    // of a uint is 4, so the schedule starts at entry offset 116.
                    _silenceTimeout = BitConverter.ToUInt32(buffer, offset + cur_offs);
                    cur_offs += Marshal.SizeOf(_silenceTimeout);

                    // The schedule returns its own count (8), which brings the total to 124.
                    cur_offs += _schedule.FromBuffer(buffer, offset + cur_offs, logger);
                }
                catch (Exception ex)
                {
                    // With a null logger the exception is dropped silently. Either way the method
                    // returns normally with the bytes counted so far, so callers can detect
                    // failure only by comparing the result with Size.
                    if (logger != null)
                    {
                        logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
                    }
                }

                return cur_offs;
            }

            /// <summary>
            /// Writes the entry in the same order FromBuffer reads it. There is no pre-zeroing
            /// here: the servers zero their own slots, and this method and the schedule write every
            /// remaining byte.
            /// </summary>
            public Int32 ToBuffer(Byte[] buffer, Int32 offset, ILogger logger)
            {
                Int32 cur_offs;
                Int32 i;

                cur_offs = 0;
                try
                {
                    for (i = 0; i < _server.Length; i++)
                    {
                        cur_offs += _server[i].ToBuffer(buffer, offset + cur_offs, logger);
                    }

                    // Normalizes the flag to exactly 0 or 1.
                    buffer[offset + cur_offs] = (byte)((_active) ? 1 : 0);
                    cur_offs++;

                    buffer[offset + cur_offs] = _maxtry;
                    cur_offs++;

                    for (i = 0; i < _res0.Length; i++)
                    {
                        buffer[offset + cur_offs] = _res0[i];
                        cur_offs++;
                    }

                    // cur_offs is passed by ref and nothing is added afterwards. The schedule
                    // therefore lands at entry offset 116 only if Common.UInt32ToBuffer advances
                    // cur_offs by the four bytes it writes.
                    Common.UInt32ToBuffer(_silenceTimeout, buffer, offset + cur_offs, ref cur_offs);

                    cur_offs += _schedule.ToBuffer(buffer, offset + cur_offs, logger);
                }
                catch (Exception ex)
                {
                    if (logger != null)
                    {
                        logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
                    }
                }

                return cur_offs;
            }

            /// <summary>
            /// Copies values only. src must be non-null with arrays at least as long as this
            /// entry's, because the loops index src by this entry's lengths.
            /// </summary>
            public void CopyFrom(ModemDevice_Settings_Abonent src)
            {
                Int32 i;

                for (i = 0; i < _server.Length; i++)
                {
                    _server[i].CopyFrom(src._server[i]);
                }
                _active = src._active;
                _maxtry = src._maxtry;
                for (i = 0; i < _res0.Length; i++)
                {
                    _res0[i] = src._res0[i];
                }
                _silenceTimeout = src._silenceTimeout;
                _schedule.CopyFrom(src._schedule);
            }
            #endregion Функции

            #region Сервер
            /// <summary>
            /// One 36-byte server slot: a 32-byte fixed-width Url, a two-byte port, one
            /// protocol-conversion byte and one flags byte.
            /// </summary>
            internal class ModemDevice_Settings_Server
            {
                /// <summary>
                /// Ordinals 0 to 7 are the conversion modes carried in the byte after the port.
                /// size_conversion (8) is the count, and Clear assigns it, so a cleared slot
                /// carries 8 in that byte.
                /// </summary>
                public enum tProtConversion
                {
                    transparent_conversion,
                    tcp_rtu_conversion,
                    tcp_ascii_conversion,
                    tcp_pf_conversion,
                    ascii_rtu_conversion,
                    ascii_pf_conversion,
                    rtu_ascii_conversion,
                    rtu_pf_conversion,
                    size_conversion,
                }

                /// <summary>
                /// Bit positions within Flags. size_Server_Flags, equal to 1, is the number of
                /// defined bits.
                /// </summary>
                private enum TSettings_Server_Flags
                {
                    useServer_Server_Flags = 0,
                    size_Server_Flags,
                }
                
                /// <summary>
                /// Wire width of the Url field. Both FromBuffer and ToBuffer advance by exactly 32
                /// here, so the port always starts 32 bytes into the slot, whatever the string's
                /// length.
                /// </summary>
                public static int SETTINGS_URL_LENGTH = 32;
                /// <summary>
                /// 1 &lt;&lt; 0 = 1, the mask for bit 0 of Flags. Test it with (Flags &amp;
                /// SERVER_ACTIVE_FLAG) != 0.
                /// </summary>
                public static int SERVER_ACTIVE_FLAG = 1 << (int)TSettings_Server_Flags.useServer_Server_Flags;

                private string _url;
                private ushort _port;
                private tProtConversion _protConversion;
                private byte _flags;

                public string Url
                {
                    get { return this._url; }
                    set { this._url = value; }
                }

                public UInt16 Port
                {
                    get { return this._port; }
                    set { this._port = value; }
                }

                public tProtConversion ProtConversion
                {
                    get { return this._protConversion; }
                    set { this._protConversion = value; }
                }

                public byte Flags
                {
                    get
                    {
                        return this._flags;
                    }
                    set
                    {
                        this._flags = value;
                    }
                }

                public static int Size
                {
                    get
                    {
                        // 32 + 4, where the 4 covers the two port bytes, the conversion byte and
                        // the flags byte.
                        return (SETTINGS_URL_LENGTH + 4);
                    }
                }

                #region Функции
                public ModemDevice_Settings_Server()
                {
                    Clear();
                }

                public void Clear()
                {
                    _url = "";
                    _port = 0;
                    _protConversion = tProtConversion.size_conversion;
                    _flags = 0;
                }

                /// <summary>
                /// Reads the Url, port, conversion byte and flags in slot order and returns bytes
                /// consumed, 36 on success.
                /// </summary>
                public Int32 FromBuffer(Byte[] buffer, Int32 offset, ILogger logger)
                {
                    Int32 cur_offs;

                    cur_offs = 0;

                    try
                    {
                        // The Url occupies slot bytes 0 to 31; cur_offs advances by the full 32
                        // however long the decoded string is.
                        _url = Common.GetStringFromByteArray(buffer, offset + cur_offs, SETTINGS_URL_LENGTH);
                        cur_offs += SETTINGS_URL_LENGTH;

                        // Port at slot bytes 32 and 33, in host byte order; Marshal.SizeOf of a
                        // ushort is 2.
                        _port = BitConverter.ToUInt16(buffer, offset + cur_offs);
                        cur_offs += Marshal.SizeOf(_port);

                        // Any exception from this inner read is swallowed without logging, and
                        // cur_offs is not advanced, so the flags read below uses the same index.
                        // The cast itself never throws, since C# accepts any byte value as an enum
                        // value; 12, for example, becomes an unnamed tProtConversion.
                        try
                        {
                            _protConversion = (tProtConversion)buffer[offset + cur_offs];
                            cur_offs++;
                        }
                        catch (Exception )
                        {
                        }
                        
                        // Flags byte at slot offset 35, the last byte of the slot.
                        _flags = buffer[offset + cur_offs];
                        cur_offs++;
                    }
                    catch (Exception ex)
                    {
                        if (logger != null)
                        {
                            logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
                        }
                    }

                    return (cur_offs);
                }

                /// <summary>
                /// Zeroes the whole 36-byte slot, then writes the fields in slot order, and returns
                /// bytes written.
                /// </summary>
                public Int32 ToBuffer(Byte[] buffer, Int32 offset, ILogger logger)
                {
                    Int32 cur_offs;
                    Int32 i;

                    cur_offs = 0;
                    try
                    {
                        // Pre-zeroing indexes offset + i directly and covers all 36 bytes, so any
                        // Url bytes that Common.PutStringToByteArray does not write hold 0, not
                        // old buffer contents.
                        for (i = 0; i < Size; i++)
                        {
                            buffer[offset + i] = 0;
                        }

                        Common.PutStringToByteArray(_url, buffer, offset + cur_offs, SETTINGS_URL_LENGTH);
                        cur_offs += SETTINGS_URL_LENGTH;

                        // Port at slot bytes 32 and 33. The next two writes land at 34 and 35 only
                        // if UInt16ToBuffer advances cur_offs through its ref parameter.
                        Common.UInt16ToBuffer(_port, buffer, offset + cur_offs, ref cur_offs);

                        // Writes the ordinal; a cleared slot writes 8 from the size_conversion
                        // default.
                        buffer[offset + cur_offs] = (byte)_protConversion;
                        cur_offs++;

                        buffer[offset + cur_offs] = _flags;
                        cur_offs++;
                    }
                    catch (Exception ex)
                    {
                        if (logger != null)
                        {
                            logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
                        }
                    }

                    return (cur_offs);
                }

                /// <summary>
                /// Strings are immutable, so sharing src's string reference behaves like a copy.
                /// </summary>
                public void CopyFrom(ModemDevice_Settings_Server src)
                {
                    _url = src._url;
                    _port = src._port;
                    _protConversion = src._protConversion;
                    _flags = src._flags;
                }
                #endregion Функции
            }
            #endregion Сервер

            #region Расписание
            /// <summary>
            /// Eight-byte schedule: single bytes for mode, hour, day and weekdays at offsets 0 to
            /// 3, then a two-byte period at 4 and 5 and a two-byte maximum duration at 6 and 7.
            /// </summary>
            internal class ModemDevice_Settings_Abonent_Schedule
            {
                /// <summary>
                /// Ordinals 0 to 4 name the modes, and size_tSchedule (5) is the count. Mode is a
                /// raw byte, and neither its setter nor FromBuffer checks it against these
                /// ordinals.
                /// </summary>
                public enum tSchedule
                {
                    off_tSchedule,
                    periodic_tSchedule,
                    dailyMode_tSchedule,
                    weeklyMode_tSchedule,
                    monthlyMode_tSchedule,
                    size_tSchedule,
                }

                private byte _mode;
                private byte _hour;
                private byte _day;
                /// <summary>
                /// Kept as one raw byte; this class gives no meaning to its individual bits.
                /// </summary>
                private byte _weekdays;
                private ushort _period;
                private ushort _maxDuration;

                public byte Mode
                {
                    get
                    {
                        return this._mode;
                    }
                    set
                    {
                        this._mode = value;
                    }
                }

                public byte Hour
                {
                    get
                    {
                        return this._hour;
                    }
                    set
                    {
                        this._hour = value;
                    }
                }

                public byte Day
                {
                    get
                    {
                        return this._day;
                    }
                    set
                    {
                        this._day = value;
                    }
                }

                public byte Weekdays
                {
                    get
                    {
                        return this._weekdays;
                    }
                    set
                    {
                        this._weekdays = value;
                    }
                }

                public ushort Period
                {
                    get
                    {
                        return this._period;
                    }
                    set
                    {
                        this._period = value;
                    }
                }

                public ushort MaxDuration
                {
                    get
                    {
                        return this._maxDuration;
                    }
                    set
                    {
                        this._maxDuration = value;
                    }
                }

                public static int Size
                {
                    get
                    {
                        // Four single bytes + 2 + 2 = 8.
                        return 8;
                    }
                }

                #region Функции
                public ModemDevice_Settings_Abonent_Schedule()
                {
                    Clear();
                }

                public void Clear()
                {
                    _mode = 0;
                    _hour = 0;
                    _day = 0;
                    _weekdays = 0;
                    _period = 0;
                    _maxDuration = 0;
                }

                /// <summary>
                /// Reads the eight bytes in layout order and returns the count consumed, or the
                /// count reached before a logged exception.
                /// </summary>
                public Int32 FromBuffer(Byte[] buffer, Int32 offset, ILogger logger)
                {
                    Int32 cur_offs;

                    cur_offs = 0;

                    try
                    {
                        _mode = buffer[offset + cur_offs];
                        cur_offs++;

                        _hour = buffer[offset + cur_offs];
                        cur_offs++;

                        _day = buffer[offset + cur_offs];
                        cur_offs++;

                        _weekdays = buffer[offset + cur_offs];
                        cur_offs++;

                        // Two-byte values in host byte order; Marshal.SizeOf of a ushort is 2, so
                        // the maximum duration starts at offset 6.
                        _period = BitConverter.ToUInt16(buffer, offset + cur_offs);
                        cur_offs += Marshal.SizeOf(_period);

                        _maxDuration = BitConverter.ToUInt16(buffer, offset + cur_offs);
                        cur_offs += Marshal.SizeOf(_maxDuration);
                    }
                    catch (Exception ex)
                    {
                        if (logger != null)
                        {
                            logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
                        }
                    }

                    return (cur_offs);
                }

                /// <summary>
                /// Writes every byte of its slice itself, so no pre-zeroing step is needed.
                /// </summary>
                public Int32 ToBuffer(Byte[] buffer, Int32 offset, ILogger logger)
                {
                    Int32 cur_offs;

                    cur_offs = 0;

                    try
                    {
                        buffer[offset + cur_offs] = _mode;
                        cur_offs++;
                        buffer[offset + cur_offs] = _hour;
                        cur_offs++;
                        buffer[offset + cur_offs] = _day;
                        cur_offs++;
                        buffer[offset + cur_offs] = _weekdays;
                        cur_offs++;

                        // Both calls take cur_offs by ref with no separate increment. The second
                        // value sits at offset + 6 only if the first call advances cur_offs by 2.
                        Common.UInt16ToBuffer(_period, buffer, offset + cur_offs, ref cur_offs);
                        Common.UInt16ToBuffer(_maxDuration, buffer, offset + cur_offs, ref cur_offs);
                    }
                    catch (Exception ex)
                    {
                        if (logger != null)
                        {
                            logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
                        }
                    }

                    return (cur_offs);
                }

                public void CopyFrom(ModemDevice_Settings_Abonent_Schedule src)
                {
                    _mode = src._mode;
                    _hour = src._hour;
                    _day = src._day;
                    _weekdays = src._weekdays;
                    _period = src._period;
                    _maxDuration = src._maxDuration;
                }
                #endregion Функции
            }
            #endregion Расписание
        }
        #endregion Абоненты

        #region SIM-карты
        /// <summary>
        /// 52-byte SIM entry: APN in 24 bytes, login in 12, password in 12, one active byte and
        /// three reserved bytes.
        /// </summary>
        internal class ModemDevice_Settings_SIMCard
        {
            /// <summary>
            /// Wire widths of the three strings. Reads and writes advance by these exact amounts
            /// whatever the string lengths, so login always starts at 24 and password at 36.
            /// </summary>
            public static int SETTINGS_SIM_APN_LENGTH = 24;
            public static int SETTINGS_SIM_LOGIN_LENGTH = 12;
            public static int SETTINGS_SIM_PASS_LENGTH = 12;

            private string _apn;
            private string _login;
            private string _password;
            /// <summary>
            /// Raw byte, unlike the abonent's bool; any value read is written back unchanged.
            /// </summary>
            private byte _active;
            /// <summary>
            /// Read and written back byte for byte at entry offsets 49 to 51.
            /// </summary>
            private byte[] _res = new byte[3];                                                     //Выравнивание

            public string Apn
            {
                get { return _apn; }
                set { _apn = value; }
            }

            public string Login
            {
                get { return _login; }
                set { _login = value; }
            }

            public string Password
            {
                get { return _password; }
                set { _password = value; }
            }

            public byte Active
            {
                get { return _active; }
                set { _active = value; }
            }

            public byte[] Res
            {
                get { return _res; }
            }

            public static int Size
            {
                get
                {
                    // 24 + 12 + 12 + 1 + 3 = 52.
                    return (SETTINGS_SIM_APN_LENGTH + SETTINGS_SIM_LOGIN_LENGTH + SETTINGS_SIM_PASS_LENGTH + 1 + 3);
                }
            }

            #region Функции
            public ModemDevice_Settings_SIMCard()
            {
                Clear();
            }

            public void Clear()
            {
                _apn = "";
                _login = "";
                _password = "";
                _active = 0;
                for (byte i = 0; i < _res.Length; i++)
                {
                    _res[i] = 0;
                }
            }

            /// <summary>
            /// Reads the three strings, the active byte and the three reserved bytes, and returns
            /// bytes consumed, 52 on success.
            /// </summary>
            public Int32 FromBuffer(Byte[] buffer, Int32 offset, ILogger logger)
            {
                Int32 cur_offs;
                Int32 i;

                cur_offs = 0;

                try
                {
                    _apn = Common.GetStringFromByteArray(buffer, offset + cur_offs, SETTINGS_SIM_APN_LENGTH);
                    cur_offs += SETTINGS_SIM_APN_LENGTH;

                    _login = Common.GetStringFromByteArray(buffer, offset + cur_offs, SETTINGS_SIM_LOGIN_LENGTH);
                    cur_offs += SETTINGS_SIM_LOGIN_LENGTH;

                    _password = Common.GetStringFromByteArray(buffer, offset + cur_offs, SETTINGS_SIM_PASS_LENGTH);
                    cur_offs += SETTINGS_SIM_PASS_LENGTH;

                    _active = buffer[offset + cur_offs];
                    cur_offs++;

                    for (i = 0; i < _res.Length; i++)
                    {
                        _res[i] = buffer[offset + cur_offs];
                        cur_offs++;
                    }
                }
                catch (Exception ex)
                {
                    if (logger != null)
                    {
                        logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
                    }
                }

                return (cur_offs);
            }

            public Int32 ToBuffer(Byte[] buffer, Int32 offset, ILogger logger)
            {
                Int32 cur_offs;
                Int32 i;

                cur_offs = 0;
                try
                {
                    // Clears all 52 bytes before writing, so the unused tails of the three string
                    // fields hold 0 wherever Common.PutStringToByteArray leaves them untouched.
                    for (i = 0; i < Size; i++)
                    {
                        buffer[offset + i] = 0;
                    }

                    Common.PutStringToByteArray(_apn, buffer, offset + cur_offs, SETTINGS_SIM_APN_LENGTH);
                    cur_offs += SETTINGS_SIM_APN_LENGTH;

                    Common.PutStringToByteArray(_login, buffer, offset + cur_offs, SETTINGS_SIM_LOGIN_LENGTH);
                    cur_offs += SETTINGS_SIM_LOGIN_LENGTH;

                    Common.PutStringToByteArray(_password, buffer, offset + cur_offs, SETTINGS_SIM_PASS_LENGTH);
                    cur_offs += SETTINGS_SIM_PASS_LENGTH;

                    buffer[offset + cur_offs] = _active;
                    cur_offs++;

                    for (i = 0; i < _res.Length; i++)
                    {
                        buffer[offset + cur_offs] = _res[i];
                        cur_offs++;
                    }
                }
                catch (Exception ex)
                {
                    if (logger != null)
                    {
                        logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
                    }
                }

                return (cur_offs);
            }

            /// <summary>
            /// Copies the reserved bytes too, so a copied entry serializes identically to src.
            /// </summary>
            public void CopyFrom(ModemDevice_Settings_SIMCard src)
            {
                _apn = src._apn;
                _login = src._login;
                _password = src._password;
                _active = src._active;
                for (byte i = 0; i < _res.Length; i++)
                {
                    _res[i] = src._res[i];
                }
            }
            #endregion Функции
        }
        #endregion SIM-карты

        #region RS485
        /// <summary>
        /// Four-byte section: one speed index byte followed by three reserved bytes.
        /// </summary>
        internal class ModemDevice_Settings_RS485Settings
        {
            private byte _baudRate;                                                     //Номер скорости обмена из списка
            private byte[] _res = new byte[3];                                          //Выравнивание

            public byte BaudRate
            {
                get { return this._baudRate; }
                set { this._baudRate = value; }
            }

            public byte[] Res
            {
                get { return this._res; }
            }

            public static int Size
            {
                get
                {
                    // 1 + 3 = 4.
                    return (1 + 3);
                }
            }

            #region Функции
            public ModemDevice_Settings_RS485Settings()
            {
                Clear();
            }

            public void Clear()
            {
                _baudRate = 0;
                for (byte i = 0; i < _res.Length; i++)
                {
                    _res[i] = 0;
                }
            }

            /// <summary>
            /// Reads the speed byte and the three reserved bytes and returns 4 on success. After a
            /// logged exception it returns the count read so far.
            /// </summary>
            public Int32 FromBuffer(Byte[] buffer, Int32 offset, ILogger logger)
            {
                Int32 cur_offs;
                Int32 buf_len;
                Int32 i;

                cur_offs = 0;
                buf_len = 0;

                try
                {
                    _baudRate = buffer[offset + cur_offs]; cur_offs++;
                    i = 0;
                    while (i < _res.Length)
                    {
                        _res[i] = buffer[offset + cur_offs]; cur_offs++; i++; buf_len++;
                    }
                }
                catch (Exception ex)
                {
                    if (logger != null)
                    {
                        logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
                    }
                }

                return (cur_offs);
            }

            /// <summary>
            /// Writes all four bytes directly, so no pre-zeroing is needed.
            /// </summary>
            public Int32 ToBuffer(Byte[] buffer, Int32 offset, ILogger logger)
            {
                Int32 cur_offs;
                Int32 i;

                cur_offs = 0;
                try
                {
                    buffer[offset + cur_offs] = _baudRate;
                    cur_offs++;
                    for (i = 0; i < _res.Length; i++)
                    {
                        buffer[offset + cur_offs] = _res[i];
                        cur_offs++;
                    }
                }
                catch (Exception ex)
                {
                    if (logger != null)
                    {
                        logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
                    }
                }

                return (cur_offs);
            }

            /// <summary>
            /// Copies the reserved bytes along with the speed, so the copy serializes identically.
            /// </summary>
            public void CopyFrom(ModemDevice_Settings_RS485Settings src)
            {
                _baudRate = src._baudRate;
                for (byte i = 0; i < _res.Length; i++)
                {
                    _res[i] = src._res[i];
                }
            }
            #endregion Функции
        }
        #endregion RS485

        #region SNTP
        /// <summary>
        /// 36-byte section: a 32-byte Url, a two-byte port and two reserved bytes.
        /// </summary>
        internal class ModemDevice_Settings_SNTPServer
        {
            public static int SETTINGS_URL_LENGTH = 32;

            private string _url;
            private UInt16 _port;
            private byte[] _res = new byte[2];                                          //Выравнивание

            public string Url
            {
                get { return this._url; }
                set { this._url = value; }
            }

            public UInt16 Port
            {
                get { return this._port; }
                set { this._port = value; }
            }

            public byte[] Res
            {
                get { return this._res; }
            }

            public static int Size
            {
                get
                {
                    // 32 + 2 + 2 = 36.
                    return (SETTINGS_URL_LENGTH + 2 + 2);
                }
            }

            #region Функции
            public ModemDevice_Settings_SNTPServer()
            {
                Clear();
            }

            public void Clear()
            {
                _url = "";
                _port = 0;
                for (byte i = 0; i < _res.Length; i++)
                {
                    _res[i] = 0;
                }
            }

            /// <summary>
            /// Reads the Url, port and reserved bytes in that order and returns 36 on success.
            /// </summary>
            public Int32 FromBuffer(Byte[] buffer, Int32 offset, ILogger logger)
            {
                Int32 cur_offs;
                Int32 buf_len;
                Int32 i;

                cur_offs = 0;
                buf_len = 0;

                try
                {
                    _url = Common.GetStringFromByteArray(buffer, offset + cur_offs, SETTINGS_URL_LENGTH);
                    cur_offs += SETTINGS_URL_LENGTH;

                    // Port at section bytes 32 and 33, in host byte order.
                    _port = BitConverter.ToUInt16(buffer, offset + cur_offs);
                    cur_offs += Marshal.SizeOf(_port);

                    i = 0;
                    while (i < _res.Length)
                    {
                        _res[i] = buffer[offset + cur_offs]; cur_offs++; i++; buf_len++;
                    }
                }
                catch (Exception ex)
                {
                    if (logger != null)
                    {
                        logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
                    }
                }

                return (cur_offs);
            }

            public Int32 ToBuffer(Byte[] buffer, Int32 offset, ILogger logger)
            {
                Int32 cur_offs;
                Int32 i;

                cur_offs = 0;
                try
                {
                    // Zeroes all 36 bytes first, so Url bytes that PutStringToByteArray does not
                    // write are 0.
                    for (i = 0; i < Size; i++)
                    {
                        buffer[offset + i] = 0;
                    }

                    Common.PutStringToByteArray(_url, buffer, offset + cur_offs, SETTINGS_URL_LENGTH);
                    cur_offs += SETTINGS_URL_LENGTH;

                    // The reserved bytes go to 34 and 35 only if UInt16ToBuffer has advanced
                    // cur_offs past the port through its ref parameter.
                    Common.UInt16ToBuffer(_port, buffer, offset + cur_offs, ref cur_offs);

                    for (i = 0; i < _res.Length; i++)
                    {
                        buffer[offset + cur_offs] = _res[i];
                        cur_offs++;
                    }

                }
                catch (Exception ex)
                {
                    if (logger != null)
                    {
                        logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
                    }
                }

                return (cur_offs);
            }

            public void CopyFrom(ModemDevice_Settings_SNTPServer src)
            {
                _url = src._url;
                _port = src._port;
                for (byte i = 0; i < _res.Length; i++)
                {
                    _res[i] = src._res[i];
                }
            }
            #endregion Функции
        }
        #endregion SNTP
        #endregion Абоненты и устройства

        #region Системные настройки
        /// <summary>
        /// Eight-byte section: a signed two-byte timezone, an unsigned two-byte maximum duration
        /// and four reserved bytes.
        /// </summary>
        internal class ModemDevice_Settings_SysSettings
        {
            private short _timezone;                                                    //таймзона принадлежит [-12, +14]         
            private ushort _maxDuration;                                                //Ограничение на максимальную продолжительность сеанса в секундах (по всем счетчикам).
            private byte _res0;
            private byte _res1;
            private byte _res2;
            private byte _res3;

            public short Timezone
            {
                get { return this._timezone; }
                set { this._timezone = value; }
            }

            public ushort MaxDuration
            {
                get { return this._maxDuration; }
                set { this._maxDuration = value; }
            }

            public byte Res0
            {
                get { return this._res0; }
                set { this._res0 = value; }
            }

            public byte Res1
            {
                get { return this._res1; }
                set { this._res1 = value; }
            }

            public byte Res2
            {
                get { return this._res2; }
                set { this._res2 = value; }
            }

            public byte Res3
            {
                get { return this._res3; }
                set { this._res3 = value; }
            }

            public static int Size
            {
                get
                {
                    // 2 + 2 + 4 = 8.
                    return (2+2+4);
                }
            }

            #region Функции
            public ModemDevice_Settings_SysSettings()
            {
                Clear();
            }

            public void Clear()
            {
                _timezone = 0;
                _maxDuration = 0;
                _res0 = 0;
                _res1 = 0;
                _res2 = 0;
                _res3 = 0;
            }

            /// <summary>
            /// Reads the timezone, maximum duration and the four reserved bytes and returns 8 on
            /// success. Nothing here checks the timezone against its stated range, so any 16-bit
            /// value is accepted.
            /// </summary>
            public Int32 FromBuffer(Byte[] buffer, Int32 offset, ILogger logger)
            {
                Int32 cur_offs;

                cur_offs = 0;

                try
                {
                    // Signed read: on a little-endian host, bytes 0xFD 0xFF give -3.
                    _timezone = BitConverter.ToInt16(buffer, offset + cur_offs);
                    cur_offs += Marshal.SizeOf(_timezone);

                    _maxDuration = BitConverter.ToUInt16(buffer, offset + cur_offs);
                    cur_offs += Marshal.SizeOf(_maxDuration);

                    _res0 = buffer[offset + cur_offs];
                    cur_offs++;

                    _res1 = buffer[offset + cur_offs];
                    cur_offs++;

                    _res2 = buffer[offset + cur_offs];
                    cur_offs++;

                    _res3 = buffer[offset + cur_offs];
                    cur_offs++;
                }
                catch (Exception ex)
                {
                    if (logger != null)
                    {
                        logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
                    }
                }

                return (cur_offs);
            }

            /// <summary>
            /// Writes all eight bytes itself. Int16ToBuffer and UInt16ToBuffer each take cur_offs
            /// by ref, so the reserved bytes start at section offset 4 only if both advance it by
            /// 2.
            /// </summary>
            public Int32 ToBuffer(Byte[] buffer, Int32 offset, ILogger logger)
            {
                Int32 cur_offs;

                cur_offs = 0;
                try
                {
                    Common.Int16ToBuffer(_timezone, buffer, offset + cur_offs, ref cur_offs);

                    Common.UInt16ToBuffer(_maxDuration, buffer, offset + cur_offs, ref cur_offs);

                    buffer[offset + cur_offs] = _res0;
                    cur_offs++;

                    buffer[offset + cur_offs] = _res1;
                    cur_offs++;

                    buffer[offset + cur_offs] = _res2;
                    cur_offs++;

                    buffer[offset + cur_offs] = _res3;
                    cur_offs++;
                }
                catch (Exception ex)
                {
                    if (logger != null)
                    {
                        logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
                    }
                }

                return (cur_offs);
            }

            public void CopyFrom(ModemDevice_Settings_SysSettings src)
            {
                _timezone = src._timezone;
                _maxDuration = src._maxDuration;
                _res0 = src._res0;
                _res1 = src._res1;
                _res2 = src._res2;
                _res3 = src._res3;
            }
            #endregion Функции
        }
        #endregion Системные настройки

        #region SMS
        /// <summary>
        /// 188-byte section: a 24-byte phone number, a 32-byte identifier, two 64-byte informers
        /// and a four-byte permission word, at section offsets 0, 24, 56, 120 and 184.
        /// </summary>
        internal class ModemDevice_Settings_SMS
        {
            public enum tSmsInformer
            {
                dp1On_smsInformer,
                dp1Off_smsInformer,
                dp2On_smsInformer,
                dp2Off_smsInformer,
                uBat_smsInformer,
                barRes_smsInformer,
                plow_smsInformer,
                phigh_smsInformer,
            }
            
            /// <summary>
            /// Number of informer slots. This mutable static sizes the array and feeds Size, so it
            /// must not change after construction.
            /// </summary>
            public static int DP_INFORMER_CNT = 2;
            public static int PHONE_NUMBER_LENGTH = 24;
            public static int STR_IDENTIFIER_LENGTH = 32;

            private string _phoneNumber;
            private string _identifier;
            private ModemDevice_Settings_SMS_DPInformer[] _dpInformers;
            /// <summary>
            /// Four-byte word that is copied and serialized as a whole; this class gives no meaning
            /// to individual bits.
            /// </summary>
            private uint _informerPermissions;

            public string PhoneNumber
            {
                get { return this._phoneNumber; }
                set { this._phoneNumber = value; }
            }

            public string Identifier
            {
                get { return this._identifier; }
                set { this._identifier = value; }
            }

            public ModemDevice_Settings_SMS_DPInformer[] DpInformers
            {
                get { return this._dpInformers; }
            }

            public uint InformerPermissions
            {
                get { return this._informerPermissions; }
                set { this._informerPermissions = value; }
            }

            public static int Size
            {
                get
                {
                    // 24 + 32 + 64 × 2 + 4 = 188.
                    return (PHONE_NUMBER_LENGTH + STR_IDENTIFIER_LENGTH + ModemDevice_Settings_SMS_DPInformer.Size * DP_INFORMER_CNT + 4);
                }
            }

            #region Функции
            /// <summary>
            /// Allocates both informers before Clear, which calls Clear on each one.
            /// </summary>
            public ModemDevice_Settings_SMS()
            {
                _dpInformers = new ModemDevice_Settings_SMS_DPInformer[DP_INFORMER_CNT];
                for(Int32 i=0; i < _dpInformers.Length; i++)
                {
                    _dpInformers[i] = new ModemDevice_Settings_SMS_DPInformer();
                }
                Clear();
            }

            public void Clear()
            {
                _phoneNumber = "";
                _identifier = "";
                for (Int32 i = 0; i < _dpInformers.Length; i++)
                {
                    _dpInformers[i].Clear();
                }
                _informerPermissions = 0;
            }

            /// <summary>
            /// Reads the two strings, then each informer at the running offset, then the permission
            /// word, and returns 188 on success. An informer that fails logs and returns a short
            /// count, and reading continues from that shortened offset.
            /// </summary>
            public Int32 FromBuffer(Byte[] buffer, Int32 offset, ILogger logger)
            {
                Int32 cur_offs;
                Int32 i;

                cur_offs = 0;

                try
                {
                    _phoneNumber = Common.GetStringFromByteArray(buffer, offset + cur_offs, PHONE_NUMBER_LENGTH);
                    cur_offs += PHONE_NUMBER_LENGTH;

                    _identifier = Common.GetStringFromByteArray(buffer, offset + cur_offs, STR_IDENTIFIER_LENGTH);
                    cur_offs += STR_IDENTIFIER_LENGTH;

                    for (i = 0; i < _dpInformers.Length; i++)
                    {
                        // The second informer starts at section offset 120 only if the first
                        // returned 64.
                        cur_offs += _dpInformers[i].FromBuffer(buffer, offset + cur_offs, logger);
                    }

                    _informerPermissions = BitConverter.ToUInt32(buffer, offset + cur_offs);
                    cur_offs += Marshal.SizeOf(_informerPermissions);
                }
                catch (Exception ex)
                {
                    if (logger != null)
                    {
                        logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
                    }
                }

                return (cur_offs);
            }

            public Int32 ToBuffer(Byte[] buffer, Int32 offset, ILogger logger)
            {
                Int32 cur_offs;
                Int32 i;

                cur_offs = 0;
                try
                {
                    // Zeroes the full 188 bytes, informers included; each informer then zeroes its
                    // own 64 bytes again before writing.
                    for(i=0; i<Size; i++)
                    {
                        buffer[offset + i] = 0;
                    }

                    Common.PutStringToByteArray(_phoneNumber, buffer, offset + cur_offs, PHONE_NUMBER_LENGTH);
                    cur_offs += PHONE_NUMBER_LENGTH;

                    Common.PutStringToByteArray(_identifier, buffer, offset + cur_offs, STR_IDENTIFIER_LENGTH);
                    cur_offs += STR_IDENTIFIER_LENGTH;

                    for (i = 0; i < _dpInformers.Length; i++)
                    {
                        cur_offs += _dpInformers[i].ToBuffer(buffer, offset + cur_offs, logger);
                    }

                    // Permission word at section offset 184, which holds only if each informer
                    // returned 64.
                    Common.UInt32ToBuffer(_informerPermissions, buffer, offset + cur_offs, ref cur_offs);
                }
                catch (Exception ex)
                {
                    if (logger != null)
                    {
                        logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
                    }
                }

                return (cur_offs);
            }

            /// <summary>
            /// Informers are copied element-wise into this instance's own objects rather than
            /// sharing src's.
            /// </summary>
            public void CopyFrom(ModemDevice_Settings_SMS src)
            {
                _phoneNumber = src._phoneNumber;
                _identifier = src._identifier;
                for (Int32 i = 0; i < _dpInformers.Length; i++)
                {
                    _dpInformers[i].CopyFrom(src._dpInformers[i]);
                }
                _informerPermissions = src._informerPermissions;
            }
            #endregion Функции

            #region Информер
            /// <summary>
            /// 64-byte pair of fixed-width 32-byte messages, with the on-message first.
            /// </summary>
            internal class ModemDevice_Settings_SMS_DPInformer
            {
                public static int STR_DP_INFORMER_LENGTH = 32;

                private string _onMessage;
                private string _offMessage;

                public string OnMessage
                {
                    get { return this._onMessage; }
                    set { this._onMessage = value; }
                }

                public string OffMessage
                {
                    get { return this._offMessage; }
                    set { this._offMessage = value; }
                }

                public static int Size
                {
                    get
                    {
                        // 32 × 2 = 64.
                        return (STR_DP_INFORMER_LENGTH * 2);
                    }
                }

                #region Функции
                public ModemDevice_Settings_SMS_DPInformer()
                {
                    Clear();
                }

                public void Clear()
                {
                    _onMessage = "";
                    _offMessage = "";
                }

                /// <summary>
                /// Reads the on-message from bytes 0 to 31 and the off-message from bytes 32 to 63,
                /// and returns 64 on success.
                /// </summary>
                public Int32 FromBuffer(Byte[] buffer, Int32 offset, ILogger logger)
                {
                    Int32 cur_offs;

                    cur_offs = 0;

                    try
                    {
                        _onMessage = Common.GetStringFromByteArray(buffer, offset + cur_offs, STR_DP_INFORMER_LENGTH);
                        cur_offs += STR_DP_INFORMER_LENGTH;

                        _offMessage = Common.GetStringFromByteArray(buffer, offset + cur_offs, STR_DP_INFORMER_LENGTH);
                        cur_offs += STR_DP_INFORMER_LENGTH;
                    }
                    catch (Exception ex)
                    {
                        if (logger != null)
                        {
                            logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
                        }
                    }

                    return (cur_offs);
                }

                public Int32 ToBuffer(Byte[] buffer, Int32 offset, ILogger logger)
                {
                    Int32 cur_offs;
                    Int32 i;

                    cur_offs = 0;
                    try
                    {
                        // Pre-zeroes all 64 bytes, so unused string tails do not keep old buffer
                        // contents where the helper leaves them.
                        for (i = 0; i < Size; i++)
                        {
                            buffer[offset + i] = 0;
                        }

                        Common.PutStringToByteArray(_onMessage, buffer, offset + cur_offs, STR_DP_INFORMER_LENGTH);
                        cur_offs += STR_DP_INFORMER_LENGTH;

                        Common.PutStringToByteArray(_offMessage, buffer, offset + cur_offs, STR_DP_INFORMER_LENGTH);
                        cur_offs += STR_DP_INFORMER_LENGTH;
                    }
                    catch (Exception ex)
                    {
                        if (logger != null)
                        {
                            logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
                        }
                    }

                    return (cur_offs);
                }

                public void CopyFrom(ModemDevice_Settings_SMS_DPInformer src)
                {
                    _onMessage = src._onMessage;
                    _offMessage = src._offMessage;
                }
                #endregion Функции
            }
            #endregion Информер
        }
        #endregion SMS

        #region FTP
        /// <summary>
        /// 52-byte section shaped like the SIM entry: a 24-byte Url, a 12-byte login, a 12-byte
        /// password, a passive byte and three reserved bytes.
        /// </summary>
        internal class ModemDevice_Settings_FtpServer
        {
            /// <summary>
            /// The Url width here is 24, not the 32 used by the server and SNTP sections.
            /// </summary>
            public static int SETTINGS_FTP_FTP_LENGTH = 24;
            public static int SETTINGS_FTP_LOGIN_LENGTH = 12;
            public static int SETTINGS_FTP_PASS_LENGTH = 12;

            private string _url;
            private string _login;
            private string _password;
            private byte _passive;
            private byte[] _res = new byte[3];                                          //Выравнивание

            public string Url
            {
                get { return _url; }
                set { _url = value; }
            }

            public string Login
            {
                get { return _login; }
                set { _login = value; }
            }

            public string Password
            {
                get { return _password; }
                set { _password = value; }
            }

            public byte Passive
            {
                get { return _passive; }
                set { _passive = value; }
            }

            public byte[] Res
            {
                get { return _res; }
            }

            public static int Size
            {
                get
                {
                    // 24 + 12 + 12 + 1 + 3 = 52.
                    return (SETTINGS_FTP_FTP_LENGTH + SETTINGS_FTP_LOGIN_LENGTH + SETTINGS_FTP_PASS_LENGTH + 1 + 3);
                }
            }

            #region Функции
            public ModemDevice_Settings_FtpServer()
            {
                Clear();
            }

            public void Clear()
            {
                _url = "";
                _login = "";
                _password = "";
                _passive = 0;
                for (byte i = 0; i < _res.Length; i++)
                {
                    _res[i] = 0;
                }
            }

            /// <summary>
            /// Reads in layout order and returns 52 on success. Each string advances cur_offs by
            /// its full width, so the passive byte is always at offset 48.
            /// </summary>
            public Int32 FromBuffer(Byte[] buffer, Int32 offset, ILogger logger)
            {
                Int32 cur_offs;
                Int32 i;

                cur_offs = 0;

                try
                {
                    _url = Common.GetStringFromByteArray(buffer, offset + cur_offs, SETTINGS_FTP_FTP_LENGTH);
                    cur_offs += SETTINGS_FTP_FTP_LENGTH;

                    _login = Common.GetStringFromByteArray(buffer, offset + cur_offs, SETTINGS_FTP_LOGIN_LENGTH);
                    cur_offs += SETTINGS_FTP_LOGIN_LENGTH;

                    _password = Common.GetStringFromByteArray(buffer, offset + cur_offs, SETTINGS_FTP_PASS_LENGTH);
                    cur_offs += SETTINGS_FTP_PASS_LENGTH;

                    _passive = buffer[offset + cur_offs];
                    cur_offs++;

                    for (i = 0; i < _res.Length; i++)
                    {
                        _res[i] = buffer[offset + cur_offs];
                        cur_offs++;
                    }
                }
                catch (Exception ex)
                {
                    if (logger != null)
                    {
                        logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
                    }
                }

                return (cur_offs);
            }

            public Int32 ToBuffer(Byte[] buffer, Int32 offset, ILogger logger)
            {
                Int32 cur_offs;
                Int32 i;

                cur_offs = 0;
                try
                {
                    // Zeroes the whole 52 bytes first, as the other string sections do.
                    for (i = 0; i < Size; i++)
                    {
                        buffer[offset + i] = 0;
                    }

                    Common.PutStringToByteArray(_url, buffer, offset + cur_offs, SETTINGS_FTP_FTP_LENGTH);
                    cur_offs += SETTINGS_FTP_FTP_LENGTH;

                    Common.PutStringToByteArray(_login, buffer, offset + cur_offs, SETTINGS_FTP_LOGIN_LENGTH);
                    cur_offs += SETTINGS_FTP_LOGIN_LENGTH;

                    Common.PutStringToByteArray(_password, buffer, offset + cur_offs, SETTINGS_FTP_PASS_LENGTH);
                    cur_offs += SETTINGS_FTP_PASS_LENGTH;

                    buffer[offset + cur_offs] = _passive;
                    cur_offs++;

                    for (i = 0; i < _res.Length; i++)
                    {
                        buffer[offset + cur_offs] = _res[i];
                        cur_offs++;
                    }
                }
                catch (Exception ex)
                {
                    if (logger != null)
                    {
                        logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
                    }
                }

                return (cur_offs);
            }

            /// <summary>
            /// Copies the reserved bytes too, so a copy serializes identically to src.
            /// </summary>
            public void CopyFrom(ModemDevice_Settings_FtpServer src)
            {
                _url = src._url;
                _login = src._login;
                _password = src._password;
                _passive = src._passive;
                for (byte i = 0; i < _res.Length; i++)
                {
                    _res[i] = src._res[i];
                }
            }
            #endregion Функции
        }
        #endregion FTP

        #region Расширенные права модема
        /// <summary>
        /// 16-byte section: a four-byte flag word and twelve reserved bytes. It declares no
        /// constructor, so _res0 comes from its initializer, and the root's Clear gives it its
        /// first explicit reset.
        /// </summary>
        internal class ModemDevice_Permissions
        {
            /// <summary>
            /// Four named ordinals, 0 to 3, with size_permissions (4) as the count.
            /// </summary>
            public enum tPermissions
            {
                ble_const_work_permissions,
                firmware_update_rs485_permissions,
                firmware_update_ble_permissions,
                firmware_update_gsm_permissions,
                size_permissions,
            }

            /// <summary>
            /// Matches the 12-byte _res0 array and the 12 in Size. These are three separate
            /// literals, so changing one means changing all three.
            /// </summary>
            public const int ResLen = 12;
           
            private UInt32 _flags;
            private byte[] _res0 = new byte[12];

            public UInt32 Flags
            {
                get { return _flags; }
                set { _flags = value; }
            }

            public static int Size
            {
                get
                {
                    // 4 + 12 = 16.
                    return (4 + 12);
                }
            }

            public void Clear()
            {
                _flags = 0;
                for (Int32 i = 0; i < _res0.Length; i++)
                {
                    _res0[i] = 0;
                }
            }

            /// <summary>
            /// Reads the flag word, then the twelve reserved bytes, and returns 16 on success.
            /// </summary>
            public Int32 FromBuffer(Byte[] buffer, Int32 offset, ILogger logger)
            {
                Int32 cur_offs;
                Int32 i;

                cur_offs = 0;

                try
                {
                    // Four bytes in host byte order; Marshal.SizeOf of a UInt32 is 4, so the
                    // reserved bytes start at offset 4.
                    _flags = BitConverter.ToUInt32(buffer, offset + cur_offs);
                    cur_offs += Marshal.SizeOf(_flags);

                    for (i = 0; i < _res0.Length; i++)
                    {
                        _res0[i] = buffer[offset + cur_offs];
                        // Marshal.SizeOf of a byte is 1, so this advances one byte per element.
                        cur_offs += Marshal.SizeOf(_res0[i]);
                    }
                }
                catch (Exception ex)
                {
                    if (logger != null)
                    {
                        logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
                    }
                }

                return (cur_offs);
            }

            /// <summary>
            /// No pre-zeroing: the flag word and all twelve bytes are written explicitly, provided
            /// UInt32ToBuffer advances cur_offs by 4 through its ref parameter.
            /// </summary>
            public Int32 ToBuffer(Byte[] buffer, Int32 offset, ILogger logger)
            {
                Int32 cur_offs;
                Int32 i;

                cur_offs = 0;
                try
                {
                    Common.UInt32ToBuffer(_flags, buffer, offset + cur_offs, ref cur_offs);
                    for (i = 0; i < _res0.Length; i++)
                    {
                        buffer[offset + cur_offs] = _res0[i];
                        cur_offs++;
                    }
                }
                catch (Exception ex)
                {
                    if (logger != null)
                    {
                        logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
                    }
                }

                return (cur_offs);
            }

            /// <summary>
            /// Copies the twelve reserved bytes by value, so this instance keeps its own array.
            /// </summary>
            public void CopyFrom(ModemDevice_Permissions src)
            {
                _flags = src._flags;
                for (Int32 i = 0; i < _res0.Length; i++)
                {
                    _res0[i] = src._res0[i];
                }
            }
        }
        #endregion Расширенные права модема

        #region Входы
        /// <summary>
        /// 20-byte section laid out as two single-byte timeouts, a two-byte ToutPMeas, six single
        /// bytes, a two-byte PSensConfTime and two four-byte floats.
        /// </summary>
        internal class ModemDevice_Settings_Inputs
        {
            public const byte DP1_PSENS_MODE = 0x01;                                    //0-тек.вход, 1-давл.

            /// <summary>
            /// Four distinct single-bit masks (1, 2, 4, 8), so any combination can be OR-ed into
            /// one value; PMEAS_LOW_ABONENT1 | PMEAS_HIGH_ABONENT2 gives 0x0009.
            /// </summary>
            public const UInt16 PMEAS_LOW_ABONENT1 = 0x0001;
            public const UInt16 PMEAS_HIGH_ABONENT1 = 0x0002;
            public const UInt16 PMEAS_LOW_ABONENT2 = 0x0004;
            public const UInt16 PMEAS_HIGH_ABONENT2 = 0x0008;

            /// <summary>
            /// Two distinct codes, 0 and 1.
            /// </summary>
            public const UInt16 npk_vip_psensor = 0x00;
            public const UInt16 piezus_psensor = 0x01;

            private byte _dp1ConfTout;
            private byte _dp2ConfTout;
            /// <summary>
            /// Two-byte field at section offsets 2 and 3, so the six single bytes that follow start
            /// at offset 4.
            /// </summary>
            private UInt16 _toutPMeas;
            private byte _dpLevels;
            private byte _dp1Conf;
            private byte _dpConnectOn;
            private byte _dpConnectOff;
            private byte _pMeasInformer;
            private byte _pSensType;
            /// <summary>
            /// Two-byte field at section offsets 10 and 11.
            /// </summary>
            private UInt16 _pSensConfTime;
            /// <summary>
            /// Single-precision floats carried as four bytes each, at section offsets 12 and 16.
            /// </summary>
            private Single _pMeasLowLevel;
            private Single _pMeasHighLevel;

            public byte Dp1ConfTout
            {
                get { return _dp1ConfTout; }
                set { _dp1ConfTout = value; }
            }

            public byte Dp2ConfTout
            {
                get { return _dp2ConfTout; }
                set { _dp2ConfTout = value; }
            }

            public UInt16 ToutPMeas
            {
                get { return _toutPMeas; }
                set { _toutPMeas = value; }
            }

            public byte DpLevels
            {
                get { return _dpLevels; }
                set { _dpLevels = value; }
            }

            public byte Dp1Conf
            {
                get { return _dp1Conf; }
                set { _dp1Conf = value; }
            }

            public byte DpConnectOn
            {
                get { return _dpConnectOn; }
                set { _dpConnectOn = value; }
            }

            public byte DpConnectOff
            {
                get { return _dpConnectOff; }
                set { _dpConnectOff = value; }
            }

            public byte PMeasInformer
            {
                get { return _pMeasInformer; }
                set { _pMeasInformer = value; }
            }

            public byte PSensType
            {
                get { return _pSensType; }
                set { _pSensType = value; }
            }

            public UInt16 PSensConfTime
            {
                get { return _pSensConfTime; }
                set { _pSensConfTime = value; }
            }

            public Single PMeasLowLevel
            {
                get { return _pMeasLowLevel; }
                set { _pMeasLowLevel = value; }
            }

            public Single PMeasHighLevel
            {
                get { return _pMeasHighLevel; }
                set { _pMeasHighLevel = value; }
            }

            public static int Size
            {
                get
                {
                    // 1 + 1 + 2 + 1 × 6 + 2 + 4 + 4 = 20.
                    return (1 + 1 + 2 + 1 + 1 + 1 + 1 + 1 + 1 + 2 + 4 + 4);
                }
            }

            #region Функции
            public ModemDevice_Settings_Inputs()
            {
                Clear();
            }

            public void Clear()
            {
                _dp1ConfTout = 0;
                _dp2ConfTout = 0;
                // The only non-zero default in this section; a cleared object serializes 60 into
                // bytes 2 and 3.
                _toutPMeas = 60;
                _dpLevels = 0;
                _dp1Conf = 0;
                _dpConnectOn = 0;
                _dpConnectOff = 0;
                _pMeasInformer = 0;
                _pSensType = 0;
                _pSensConfTime = 0;
                _pMeasLowLevel = 0;
                _pMeasHighLevel = 0;
            }

            /// <summary>
            /// Reads the twenty bytes in layout order and returns 20 on success, or the count
            /// reached before a logged exception.
            /// </summary>
            public Int32 FromBuffer(Byte[] buffer, Int32 offset, ILogger logger)
            {
                Int32 cur_offs;

                cur_offs = 0;

                try
                {
                    _dp1ConfTout = buffer[offset + cur_offs];
                    cur_offs++;

                    _dp2ConfTout = buffer[offset + cur_offs];
                    cur_offs++;

                    _toutPMeas = BitConverter.ToUInt16(buffer, offset + cur_offs);
                    cur_offs += Marshal.SizeOf(_toutPMeas);

                    _dpLevels = buffer[offset + cur_offs];
                    cur_offs++;

                    _dp1Conf = buffer[offset + cur_offs];
                    cur_offs++;

                    _dpConnectOn = buffer[offset + cur_offs];
                    cur_offs++;

                    _dpConnectOff = buffer[offset + cur_offs];
                    cur_offs++;

                    _pMeasInformer = buffer[offset + cur_offs];
                    cur_offs++;

                    _pSensType = buffer[offset + cur_offs];
                    cur_offs++;

                    // Read at section offset 10, after the six single bytes at 4 to 9.
                    _pSensConfTime = BitConverter.ToUInt16(buffer, offset + cur_offs);
                    cur_offs += Marshal.SizeOf(_pSensConfTime);

                    // BitConverter.ToSingle reinterprets four bytes in host byte order as a float,
                    // and any bit pattern, NaN included, is accepted.
                    _pMeasLowLevel = BitConverter.ToSingle(buffer, offset + cur_offs);
                    cur_offs += Marshal.SizeOf(_pMeasLowLevel);

                    _pMeasHighLevel = BitConverter.ToSingle(buffer, offset + cur_offs);
                    cur_offs += Marshal.SizeOf(_pMeasHighLevel);
                }
                catch (Exception ex)
                {
                    if (logger != null)
                    {
                        logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
                    }
                }

                return (cur_offs);
            }

            /// <summary>
            /// Writes every byte of its slice itself, so there is no pre-zeroing. The 16-bit and
            /// float helpers take cur_offs by ref without a separate increment, so the single bytes
            /// after ToutPMeas start at offset 4 only if UInt16ToBuffer advances it by 2.
            /// </summary>
            public Int32 ToBuffer(Byte[] buffer, Int32 offset, ILogger logger)
            {
                Int32 cur_offs;

                cur_offs = 0;
                try
                {
                    buffer[offset + cur_offs] = _dp1ConfTout;
                    cur_offs++;

                    buffer[offset + cur_offs] = _dp2ConfTout;
                    cur_offs++;

                    Common.UInt16ToBuffer(_toutPMeas, buffer, offset + cur_offs, ref cur_offs);

                    buffer[offset + cur_offs] = _dpLevels;
                    cur_offs++;

                    buffer[offset + cur_offs] = _dp1Conf;
                    cur_offs++;

                    buffer[offset + cur_offs] = _dpConnectOn;
                    cur_offs++;

                    buffer[offset + cur_offs] = _dpConnectOff;
                    cur_offs++;

                    buffer[offset + cur_offs] = _pMeasInformer;
                    cur_offs++;

                    buffer[offset + cur_offs] = _pSensType;
                    cur_offs++;

                    Common.UInt16ToBuffer(_pSensConfTime, buffer, offset + cur_offs, ref cur_offs);

                    // The two floats go to offsets 12 and 16, each placed by the helper through
                    // the shared ref offset.
                    Common.FloatToBuffer(_pMeasLowLevel, buffer, offset + cur_offs, ref cur_offs);

                    Common.FloatToBuffer(_pMeasHighLevel, buffer, offset + cur_offs, ref cur_offs);
                }
                catch (Exception ex)
                {
                    if (logger != null)
                    {
                        logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
                    }
                }

                return (cur_offs);
            }

            /// <summary>
            /// All twelve fields are value types, so this produces a fully independent copy.
            /// </summary>
            public void CopyFrom(ModemDevice_Settings_Inputs src)
            {
                _dp1ConfTout = src._dp1ConfTout;
                _dp2ConfTout = src._dp2ConfTout;
                _toutPMeas = src._toutPMeas;
                _dpLevels = src._dpLevels;
                _dp1Conf = src._dp1Conf;
                _dpConnectOn = src._dpConnectOn;
                _dpConnectOff = src._dpConnectOff;
                _pMeasInformer = src._pMeasInformer;
                _pSensType = src._pSensType;
                _pSensConfTime = src._pSensConfTime;
                _pMeasLowLevel = src._pMeasLowLevel;
                _pMeasHighLevel = src._pMeasHighLevel;
            }
            #endregion Функции
        }
        #endregion Входы

        #region Надпись на корпусе
        /// <summary>
        /// 48-byte fixed-width text field, the last section of the block.
        /// </summary>
        internal class ModemDevice_Settings_Descr
        {
            public static int OBJECT_DESCR_LENGTH = 48;

            private string _descr;

            public string Descr
            {
                get { return this._descr; }
                set { this._descr = value; }
            }

            public static int Size
            {
                get
                {
                    // Equals OBJECT_DESCR_LENGTH, 48.
                    return (OBJECT_DESCR_LENGTH);
                }
            }

            #region Функции
            public ModemDevice_Settings_Descr()
            {
                Clear();
            }

            public void Clear()
            {
                _descr = "";
            }

            /// <summary>
            /// Reads 48 bytes as a string and returns 48, or 0 if the read throws.
            /// </summary>
            public Int32 FromBuffer(Byte[] buffer, Int32 offset, ILogger logger)
            {
                Int32 cur_offs;

                cur_offs = 0;

                try
                {
                    _descr = Common.GetStringFromByteArray(buffer, offset + cur_offs, OBJECT_DESCR_LENGTH);
                    cur_offs += OBJECT_DESCR_LENGTH;
                }
                catch (Exception ex)
                {
                    if (logger != null)
                    {
                        logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
                    }
                }

                return (cur_offs);
            }

            public Int32 ToBuffer(Byte[] buffer, Int32 offset, ILogger logger)
            {
                Int32 cur_offs;
                Int32 i;

                cur_offs = 0;
                try
                {
                    // Zeroes all 48 bytes before writing the string, so bytes the helper does not
                    // write are 0.
                    for (i = 0; i < Size; i++)
                    {
                        buffer[offset + i] = 0;
                    }

                    Common.PutStringToByteArray(_descr, buffer, offset + cur_offs, OBJECT_DESCR_LENGTH);
                    cur_offs += OBJECT_DESCR_LENGTH;
                }
                catch (Exception ex)
                {
                    if (logger != null)
                    {
                        logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
                    }
                }

                return (cur_offs);
            }

            public void CopyFrom(ModemDevice_Settings_Descr src)
            {
                // Strings are immutable, so sharing src's reference behaves like a copy.
                _descr = src._descr;
            }
            #endregion Функции
        }
        #endregion Надпись на корпусе

    }
}
