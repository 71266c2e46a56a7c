using System;
using Communications;

namespace ProtocolNamespace
{
    /// <summary>
    /// One request for ModbusProtocol.Transaction: what to read or write, where the data goes,
    /// and the channel, protocol and retry settings to use.
    /// </summary>
    class ModbusProtocolParams
    {
        public byte netAddr;
        public byte func;

        // Register ranges; for function 0x14 Fileno/Recno name the record and RegsR its length.
        public ushort AddrR;
        public uint RegsR;
        public ushort AddrW;
        public uint RegsW;
        public ushort Fileno;
        public ushort Recno;

        // Read data goes to dest from destoffset, write data comes from src at srcoffset (bytes).
        public byte[] dest;
        public uint destoffset;
        public byte[] src;
        public uint srcoffset;

        public Buffers bufPar;
        public CommunicationProtocol tp;
        public CommunicationParams.tProtocol protoType;

        // Attempts on timeout, and the reply wait of each attempt in ms.
        public int repeatCnt;
        public int repeatTimeoutMs;
    }
}
