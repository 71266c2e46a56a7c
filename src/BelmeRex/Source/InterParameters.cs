/*
 * Holds a set of mutable values in one EventArgs-derived object, so it can be handed along as an
 * event argument. The values cover connection state, writing, pending parameter writes and their
 * caller, archive and register reads, the slave memory map, the operation state and firmware
 * update progress. Every member is a plain get/set over a backing field except
 * UpdateFirmwareStatus, which has no setter and is created by the constructor. No member checks or
 * copies what it is given, so lists and windows are stored as the same instances.
 */
using System;
using System.Windows;
using BelmeRex.Modem;
using CommonNamespace;
using System.Collections.Generic;

namespace BelmeRex.Source
{
    class InterParameters : EventArgs
    {
        private ILoggerDescription.ConnectionStatus _connectionStatus;

        internal ILoggerDescription.ConnectionStatus ConnectionStatus
        {
            get { return _connectionStatus; }
            set { _connectionStatus = value; }
        }

        bool _writingActive;
        public bool WritingActive
        {
            get { return _writingActive; }
            set { _writingActive = value; }
        }

        MainManager _mainManager;
        internal MainManager MainManager
        {
            get { return _mainManager; }
            set { _mainManager = value; }
        }

        #region Nested Structs/Classes
        //====================== FirmwareUpdateStatus =======================
        public class FirmwareUpdateStatus
        {
            /// <summary>
            /// Progress counters for a firmware update, in the same order as the arguments of
            /// MainManager's firmware status callback; Finished and Result carry the end flag and
            /// the outcome.
            /// </summary>
            public uint FirmwareUpdateBinDataWritten;
            public uint FirmwareUpdateBinDataToCopy;
            public uint FirmwareUpdateBinDataLength;
            public bool Finished;
            public bool Result;

            /// <summary>
            /// All counters start at zero and both flags at false, so a fresh status reads as not
            /// finished and not successful.
            /// </summary>
            public FirmwareUpdateStatus()
            {
                FirmwareUpdateBinDataWritten = 0;
                FirmwareUpdateBinDataToCopy = 0;
                FirmwareUpdateBinDataLength = 0;
                Finished = false;
                Result = false;
            }
        }
        #endregion // Nested Structs/Classes

        #region Fields
        Main _main;
        internal Main Main
        {
            get { return _main; }
            set { _main = value; }
        }

        MainWindow _mainWnd;
        public MainWindow MainWnd
        {
            get { return _mainWnd; }
            set { _mainWnd = value; }
        }

        /// <summary>
        /// The list reference is stored as given, so later changes made by its owner show here too.
        /// </summary>
        List<ModemDevice.ModemDevice_WriteData> _writeParamsLeft;
        internal List<ModemDevice.ModemDevice_WriteData> WriteParamsLeft
        {
            get { return _writeParamsLeft; }
            set { _writeParamsLeft = value; }
        }

        /// <summary>
        /// The window that asked for the pending writes; its own context object is kept beside it
        /// in Params4WriteCallerContext, also stored as given.
        /// </summary>
        Window _params4WriteCaller;
        public Window Params4WriteCaller
        {
            get { return _params4WriteCaller; }
            set { _params4WriteCaller = value; }
        }

        object _params4WriteCallerContext;
        public object Params4WriteCallerContext
        {
            get { return _params4WriteCallerContext; }
            set { _params4WriteCallerContext = value; }
        }

        ModemDevice_ArchAsyncInfo _asyncArchInfo;
        public ModemDevice_ArchAsyncInfo AsyncArchInfo
        {
            get { return _asyncArchInfo; }
            set { _asyncArchInfo = value; }
        }

        List<ModemDevice_RegisterRecord> _registerRecords;
        public List<ModemDevice_RegisterRecord> RegisterRecords
        {
            get { return _registerRecords; }
            set { _registerRecords = value; }
        }

        ModemDevice_MemoryMap _slaveMemoryMap;
        public ModemDevice_MemoryMap SlaveMeoryMap
        {
            get { return _slaveMemoryMap; }
            set { _slaveMemoryMap = value; }
        }

        bool _operationResult;
        public bool OperationResult
        {
            get { return _operationResult; }
            set { _operationResult = value; }
        }

        /// <summary>
        /// Created once in the constructor and exposed without a setter, so holders of this object
        /// update the fields of the same instance rather than replacing it.
        /// </summary>
        FirmwareUpdateStatus _updateFirmwareStatus;
        public FirmwareUpdateStatus UpdateFirmwareStatus
        {
            get { return _updateFirmwareStatus; }
        }

        /// <summary>
        /// Uses MainWindow's state enumeration, the same type MainManager forwards with register
        /// and flowmeter reads.
        /// </summary>
        MainWindow.tState _operationState;
        public MainWindow.tState OperationState
        {
            get { return _operationState; }
            set { _operationState = value; }
        }

        bool _connectionCmd;
        public bool ConnectionCmd
        {
            get { return _connectionCmd; }
            set { _connectionCmd = value; }
        }
        #endregion // Fields

        #region Construction
        public InterParameters()
        {

            _updateFirmwareStatus = new FirmwareUpdateStatus();
        }
        #endregion // Construction
    }
}
