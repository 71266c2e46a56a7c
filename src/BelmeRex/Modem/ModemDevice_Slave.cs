/*
 * Holds a fixed table of eight slave entries and converts it to and from a byte array as one
 * 32-byte block. Each entry is four bytes: type, network address, protocol and a reserved byte.
 * The outer class loops over the entries, passing each the running offset and summing the counts
 * they return, so entry i sits at offset + 4 * i. No method here catches exceptions, so a short
 * buffer throws to the caller instead of being logged.
 */
using System;
using CommonNamespace;

namespace BelmeRex.Modem
{
    class ModemDevice_Slaves
    {
        public const int MAX_SLAVES_CNT = 8;
        ModemDevice_Slave[] _slaves;
        public static int Size
        {
            get { return ModemDevice_Slave.Size * MAX_SLAVES_CNT; }
        }
        /// <summary>
        /// Returns the internal array itself, so callers edit the entries in place rather than a
        /// copy.
        /// </summary>
        public ModemDevice_Slave[] Slaves
        {
            get { return _slaves; }
        }
        /// <summary>
        /// Every slot gets an instance before Clear runs, because Clear calls a method on each
        /// entry.
        /// </summary>
        public ModemDevice_Slaves()
        {
            _slaves = new ModemDevice_Slave[MAX_SLAVES_CNT];
            for (int i = 0; i < _slaves.Length; i++)
                _slaves[i] = new ModemDevice_Slave();
            Clear();
        }
        internal void Clear()
        {
            for (int i = 0; i < _slaves.Length; i++)
                _slaves[i].Clear();
        }

        /// <summary>
        /// A full read returns 8 * 4 = 32; with offset 100, entry 3 is read from bytes 112 to 115.
        /// </summary>
        public int FromBuffer(byte[] buffer, int offset, ILogger logger)
        {
            int i, bufIdx = 0;
            for(i = 0; i < _slaves.Length; i++)
                bufIdx += _slaves[i].FromBuffer(buffer, offset + bufIdx, logger);
            return bufIdx;

        }
        public int ToBuffer(byte[] buffer, int offset, ILogger logger)
        {
            int i, bufIdx = 0;
            for (i = 0; i < _slaves.Length; i++)
                bufIdx += _slaves[i].ToBuffer(buffer, offset + bufIdx, logger);
            return bufIdx;
        }
        /// <summary>
        /// Copies entry by entry into the existing instances; src.Slaves must hold at least eight
        /// entries or the loop throws.
        /// </summary>
        internal void CopyFrom(ModemDevice_Slaves src)
        {
            for (int i = 0; i < _slaves.Length; i++)
                _slaves[i].CopyFrom(src.Slaves[i]);
        }

        internal class ModemDevice_Slave
        {
            /// <summary>
            /// Values for the Prot byte. Here and in tType, the size_ member holds the count of the
            /// members before it. The stored bytes are not checked against either list.
            /// </summary>
            internal enum tProt
            {
                none_slaveprot = 0,
                modbus_rtu_slaveprot,
                modbus_ascii_slaveprot,
                modbus_pf_slaveprot,
                size_slaveprot,
            };
            internal enum tType
            {
                none_slave = 0,
                other_slave,
                piterflow_slave,
                tv7_slave,
                adi_slave,
                size_slave,
            };
            byte _type = 0;
            byte _netAddr = 0;
            byte _prot = 0;
            byte _res0 = 0;

            public ModemDevice_Slave() { Clear(); }
            public static int Size
            {
                get { return 4; }
            }
            public byte Type { get { return _type; } set { _type = value; } }
            public byte NetAddr { get { return _netAddr; } set { _netAddr = value; } }
            public byte Prot { get { return _prot; } set { _prot = value; } }
            public byte Res0 { get { return _res0; } set { _res0 = value; } }

            internal void Clear()
            {
                Type = 0;
                NetAddr = 0;
                Prot = 0;
                Res0 = 0;
            }
            public int FromBuffer(byte[] buffer, int offset, ILogger logger)
            {
                int bufIdx = 0;
                Type = buffer[offset + bufIdx]; bufIdx++;
                NetAddr = buffer[offset + bufIdx]; bufIdx++;
                Prot = buffer[offset + bufIdx]; bufIdx++;
                Res0 = buffer[offset + bufIdx]; bufIdx++;
                return bufIdx;
            }
            public int ToBuffer(byte[] buffer, int offset, ILogger logger)
            {
                int bufIdx = 0;
                buffer[offset + bufIdx] = Type; bufIdx++;
                buffer[offset + bufIdx] = NetAddr; bufIdx++;
                buffer[offset + bufIdx] = Prot; bufIdx++;
                buffer[offset + bufIdx] = Res0; bufIdx++;
                return bufIdx;
            }
            internal void CopyFrom(ModemDevice_Slave src)
            {
                Type = src.Type;
                NetAddr = src.NetAddr;
                Prot = src.Prot;
                Res0 = src.Res0;
            }
        }
    }
}
