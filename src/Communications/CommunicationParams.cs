/*
 * Holds the settings for one connection: transport type, protocol, serial framing, modem phone
 * number, TCP endpoint and Bluetooth address. Each has a plain getter and setter with no
 * validation. Defaults apply until a value is set, such as COM1 at 9600 baud with 8 data bits, one
 * stop bit and TCP port 5001. The class also carries static protocol byte constants and display
 * text constants.
 */
using System;
using System.IO.Ports;
using CommonNamespace;

namespace Communications
{
    public class CommunicationParams
    {
        /// <summary>
        /// The zero default is directcom. CommunicationChannel treats any value other than the four
        /// transports, such as size, as an unknown connection type.
        /// </summary>
        public enum tType
        {
            directcom, modemcom, ipnet, ble, size
        }

        public enum tProtocol
        {
            modbusrtu, modbusrtuddd, modbusascii, modbustcp, ppp, hart_peer_to_peer, size
        }
        /// <summary>
        /// These are static but not readonly, so any code can reassign them, and the array contents
        /// can be changed at run time.
        /// </summary>
        public static byte HART_MASTER = 0x82;
        public static byte HART_SLAVE = 0x86;
        public static byte[] HART_PITERFLOW_ID = new byte[] { 0x11, 0xA3 };
        public static byte HART_PITERFLOW_FUNCTION = 0xFA;
        public static byte[] HART_PITERFLOW_P2P_SERIAL_BROADCAST = new byte[3] { 0, 0, 0 };

        private tType _type;
        private tProtocol _protocol;
        /// <summary>
        /// Parity and Handshake have no initializer, so they start at the enums' zero value, None.
        /// </summary>
        private System.IO.Ports.Parity _comparity;
        private System.IO.Ports.Handshake _comhandshake;
        private string _comname = "COM1";
        private int _combaudRate = 9600;
        private int _comdataBits = 8;
        private System.IO.Ports.StopBits _comstopbits = System.IO.Ports.StopBits.One;
        private string _phonenumber = "0123456789";
        private string _ipaddress = "0.0.0.0";
        private int _ipport = 5001;
        /// <summary>
        /// Zero until set; Connect passes it to the BLE transport both as the address and,
        /// formatted, inside the endpoint label.
        /// </summary>
        private ulong _bluetoothAddress;

        public CommunicationParams() { }

        internal tType Type
        {
            get { return _type; }
            set { _type = value; }
        }
        internal tProtocol Protocol
        {
            get { return _protocol; }
            set { _protocol = value; }
        }
        public string ComName
        {
            get { return _comname; }
            set { _comname = value; }
        }
        public int ComBaudRate
        {
            get { return _combaudRate; }
            set { _combaudRate = value; }
        }
        public int ComDataBits
        {
            get { return _comdataBits; }
            set { _comdataBits = value; }
        }
        public Parity ComParity
        {
            get { return _comparity; }
            set { _comparity = value; }
        }
        public StopBits ComStopBits
        {
            get { return _comstopbits; }
            set { _comstopbits = value; }
        }
        public Handshake ComHandshake
        {
            get { return _comhandshake; }
            set { _comhandshake = value; }
        }
        public string PhoneNumber
        {
            get { return _phonenumber; }
            set { _phonenumber = value; }
        }
        public string IpAddress
        {
            get { return _ipaddress; }
            set { _ipaddress = value; }
        }
        public int IpPort
        {
            get { return _ipport; }
            set { _ipport = value; }
        }
        public ulong BluetoothAddress
        {
            get { return _bluetoothAddress; }
            set { _bluetoothAddress = value; }
        }

        public const string Direct = "Непосредственное";
        public const string Modem = "Модемное";
        
        public const string IPNetworkTCP = "IP network (TCP)";

        public const string ProtocolModbusRtu = "Modbus RTU";
        public const string ProtocolModbusAscii = "Modbus ASCII";
        public const string ProtocolModbusTcp = "Modbus TCP";
        public const string ProtocolPpp = "Modbus PPP";
        public const string ProtocolModbusRtuDDD = "Piterflow RS";
        public const string ProtocolHartPeerToPeer = "HART (p2p)";
    };
}
