/*
 * Holds the settings of one communication channel as public fields and lets callers copy or
 * compare whole sets. The fields cover the channel type and protocol, serial port, phone number,
 * IP address and port, retry, history and graph values, descriptive text, and a Bluetooth address.
 * The constructor gives every field a default, so the string fields start non-null, and Equals
 * relies on that.
 */
using CommonNamespace;
using System;
using System.Windows;

namespace Communications
{
    #region class CommunicationSetting

    public class CommunicationSettings
    {
        #region Variables

        /// <summary>
        /// Instance field used only as the constructor's BaudRate value of 9600.
        /// </summary>
        private int DefaultBaudRate = 9600;

        public CommunicationParams.tType CommunicationType;
        public CommunicationParams.tProtocol Protocol;

        public string CommPort;
        public int BaudRate;

        public string PhoneNumber;

        public string IpAddress;
        public int IpPort;

        public int RepeatTout;
        public int RepeatCnt;

        public int HistoryDepth;
        public int PointsOnGraph;

        public string Name;
        public string Address;
        public string Comment;
        public int NetAddr;

        // Bluetooth Low Energy address
        public ulong BluetoothAddress;

        #endregion

        #region Constructor
        public CommunicationSettings()
        {
            CommunicationType = CommunicationParams.tType.directcom;
            Protocol = CommunicationParams.tProtocol.modbusrtu;

            CommPort = "COM1";
            BaudRate = DefaultBaudRate;

            PhoneNumber = "1234567890";

            IpAddress = "127.0.0.1";
            IpPort = 502;

            RepeatTout = 3000;
            RepeatCnt = 3;

            HistoryDepth = 1000;
            PointsOnGraph = 250;

            Name = "---";
            Address = "---";
            Comment = "---";
            NetAddr = 0;
            BluetoothAddress = 0;
        }
        #endregion

        #region Common functions

        /// <summary>
        /// Copies all sixteen public fields from src but not DefaultBaudRate. String references are
        /// shared, which is harmless because strings are immutable. A null src throws
        /// NullReferenceException.
        /// </summary>
        public void CopyFrom(CommunicationSettings src)
        {
            this.CommunicationType = src.CommunicationType;
            this.Protocol = src.Protocol;

            this.CommPort = src.CommPort;
            this.BaudRate = src.BaudRate;

            this.PhoneNumber = src.PhoneNumber;

            this.IpAddress = src.IpAddress;
            this.IpPort = src.IpPort;

            this.RepeatTout = src.RepeatTout;
            this.RepeatCnt = src.RepeatCnt;

            this.HistoryDepth = src.HistoryDepth;
            this.PointsOnGraph = src.PointsOnGraph;

            this.Name = src.Name;
            this.Address = src.Address;
            this.Comment = src.Comment;
            this.NetAddr = src.NetAddr;
            this.BluetoothAddress = src.BluetoothAddress;
        }

        // --------------------------------------------------------------------
        // compares with another CommunicationSettings

        public bool Equals(CommunicationSettings cmp)
        {
            // Counts mismatching fields across all sixteen public fields and reports equality only
            // when the count is zero. Strings are compared with string.Equals, which is ordinal
            // and case-sensitive, so "com1" differs from "COM1". A null cmp, or a null string
            // field on this object, throws NullReferenceException. This overload does not replace
            // object.Equals(object).
            int nError = 0;

            if (this.CommunicationType != cmp.CommunicationType) nError++;
            if (this.Protocol != cmp.Protocol) nError++;

            if (!this.CommPort.Equals(cmp.CommPort)) nError++;
            if (this.BaudRate != cmp.BaudRate) nError++;

            if (!this.PhoneNumber.Equals(cmp.PhoneNumber)) nError++;

            if (!this.IpAddress.Equals(cmp.IpAddress)) nError++;
            if (this.IpPort != cmp.IpPort) nError++;

            if (this.RepeatTout != cmp.RepeatTout) nError++;
            if (this.RepeatCnt != cmp.RepeatCnt) nError++;

            if (this.HistoryDepth != cmp.HistoryDepth) nError++;
            if (this.PointsOnGraph != cmp.PointsOnGraph) nError++;

            if (!this.Name.Equals(cmp.Name)) nError++;
            if (!this.Address.Equals(cmp.Address)) nError++;
            if (!this.Comment.Equals(cmp.Comment)) nError++;
            if (this.NetAddr != cmp.NetAddr) nError++;
            if (this.BluetoothAddress != cmp.BluetoothAddress) nError++;
            return (nError == 0);
        }

        #endregion

    }  // of class CommunicationSettings

    #endregion
}
