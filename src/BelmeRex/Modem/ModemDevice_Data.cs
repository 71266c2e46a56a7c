/*
 * Gathers what is known about one modem: a raw register image plus a decoded object for each
 * device structure. Settings, passwords and manufacturing data each have a second instance that
 * holds values prepared for writing, kept apart from the values read back. The constructor
 * allocates every object once, and Clear resets them in place. GetParam hands out per-device
 * copies of entries from the shared descriptor table. The typed getters read straight from the
 * register image.
 */
using CommonNamespace;
using System;
using System.Collections.Generic;

namespace BelmeRex.Modem
{
    // Класс описывает модем
    class ModemDevice_Data
    {
        private bool _devicePermitted;
        /// <summary>
        /// Clear sets this to tick 0, the same value default(DateTime) gives a fresh instance,
        /// because the constructor does not call Clear.
        /// </summary>
        private DateTime _lastMonitoringTime;

        private ModemDevice_Version _version;
        private ModemDevice_ServiceCmd _serviceCmd;
        private ModemDevice_Settings _settings;
        private ModemDevice_Settings _settings4write;
        private ModemDevice_Status _status;
        private ModemDevice_UserPass _userPassOp;
        private ModemDevice_UserPass _userPassSe;
        private ModemDevice_UserPass _userPassOp4Write;
        private ModemDevice_UserPass _userPassSe4Write;
        private ModemDevice_MemoryMap _memoryMap;
        private ModemDevice_ManufData _manufData;
        private ModemDevice_ManufData _manufData4Write;
        private ModemDevice_BatterySetup _batterySetup;
        private ModemDevice_ArchAsyncInfo _asyncArchInfo;

        public bool DevicePermitted
        {
            get { return _devicePermitted; }
            set { _devicePermitted = value; }
        }

        public DateTime LastMonitoringTime
        {
            get { return _lastMonitoringTime; }
            set { _lastMonitoringTime = value; }
        }

        internal ModemDevice_Version Version
        {
            get { return _version; }
        }

        internal ModemDevice_ServiceCmd ServiceCmd
        {
            get { return _serviceCmd; }
        }

        internal ModemDevice_Settings Settings
        {
            get { return _settings; }
        }

        internal ModemDevice_Settings Settings4Write
        {
            get { return _settings4write; }
        }

        internal ModemDevice_Status Status
        {
            get { return _status; }
        }

        internal ModemDevice_UserPass UserPasswordOp
        {
            get { return _userPassOp; }
            set { _userPassOp = value; }
        }

        internal ModemDevice_UserPass UserPasswordSe
        {
            get { return _userPassSe; }
            set { _userPassSe = value; }
        }

        internal ModemDevice_UserPass UserPasswordOp4Write
        {
            get { return _userPassOp4Write; }
            set { _userPassOp4Write = value; }
        }

        internal ModemDevice_UserPass UserPasswordSe4Write
        {
            get { return _userPassSe4Write; }
            set { _userPassSe4Write = value; }
        }

        public ModemDevice_MemoryMap MemoryMap
        {
            get { return _memoryMap; }
        }

        internal ModemDevice_ManufData ManufData
        {
            get { return _manufData; }
            set { _manufData = value; }
        }

        internal ModemDevice_ManufData ManufData4Write
        {
            get { return _manufData4Write; }
        }

        internal ModemDevice_BatterySetup BatterySetup
        {
            get { return _batterySetup; }
        }

        public ModemDevice_ArchAsyncInfo AsyncArchInfo
        {
            get { return _asyncArchInfo; }
        }

        /// <summary>
        /// Allocates each block exactly once. The properties without setters always return these
        /// same instances. The password properties and ManufData have setters, so a caller can
        /// replace those instances.
        /// </summary>
        public ModemDevice_Data()
        {
            _memoryMap = new ModemDevice_MemoryMap();

            _version = new ModemDevice_Version();
            _serviceCmd = new ModemDevice_ServiceCmd();
            _settings = new ModemDevice_Settings();
            _settings4write = new ModemDevice_Settings();
            _status = new ModemDevice_Status();
            _userPassOp = new ModemDevice_UserPass();
            _userPassSe = new ModemDevice_UserPass();
            _userPassOp4Write = new ModemDevice_UserPass();
            _userPassSe4Write = new ModemDevice_UserPass();
            _manufData = new ModemDevice_ManufData();
            _manufData4Write = new ModemDevice_ManufData();
            _batterySetup = new ModemDevice_BatterySetup();
            _asyncArchInfo = new ModemDevice_ArchAsyncInfo();
        }

        /// <summary>
        /// Clears every block in place instead of reallocating, so objects obtained earlier from
        /// the getters see the reset.
        /// </summary>
        public void Clear()
        {
            _memoryMap.Clear();

            _version.Clear();
            _serviceCmd.Clear();
            _settings.Clear();
            _settings4write.Clear();
            _status.Clear();
            _userPassOp.Clear();
            _userPassSe.Clear();
            _userPassOp4Write.Clear();
            _userPassSe4Write.Clear();
            _manufData.Clear();
            _manufData4Write.Clear();
            _batterySetup.Clear();
            _asyncArchInfo.Clear();

            _lastMonitoringTime = new DateTime(0);

            _devicePermitted = false;
        }

        /// <summary>
        /// Builds a new Param from the shared entry's fields, so CorrectAccess adjusts this copy
        /// without touching the singleton table. Returns null when no entry has that public type.
        /// </summary>
        public ModemDevice_ParamsDescr.Param GetParam(ModemDevice_ParamsDescr.Param.tPublicType publicType)
        {
            ModemDevice_ParamsDescr pd = ModemDevice_ParamsDescr.Get();
            ModemDevice_ParamsDescr.Param sourceParam;

            if ((sourceParam = pd.GetParam(publicType)) != null)
            {
                ModemDevice_ParamsDescr.Param destParam = new ModemDevice_ParamsDescr.Param(sourceParam.Addr, sourceParam.PublicType, sourceParam.ValueType, sourceParam.Access, sourceParam.Length, sourceParam.StrName, sourceParam.List, sourceParam.DateTimeType);

                this.CorrectAccess(destParam);

                return destParam;
            }
            return null;
        }

        /// <summary>
        /// Matches only an entry's own Addr. Any other address returns null, even one that falls
        /// inside a block.
        /// </summary>
        public ModemDevice_ParamsDescr.Param GetParam(ushort addr)
        {
            ModemDevice_ParamsDescr pd = ModemDevice_ParamsDescr.Get();
            ModemDevice_ParamsDescr.Param sourceParam;

            if ((sourceParam = pd.GetParam(addr)) != null)
            {
                ModemDevice_ParamsDescr.Param destParam = new ModemDevice_ParamsDescr.Param(sourceParam.Addr, sourceParam.PublicType, sourceParam.ValueType, sourceParam.Access, sourceParam.Length, sourceParam.StrName, sourceParam.List, sourceParam.DateTimeType);

                this.CorrectAccess(destParam);

                return destParam;
            }
            return null;
        }

        public void CorrectAccess(ModemDevice_ParamsDescr.Param param)
        {
        }

        /// <summary>
        /// Register addr starts at byte addr * 2 of the image and is read in the machine's byte
        /// order; for example, addr 10 reads bytes 20-21. Unlike the ModemDevice_MemoryMap getters
        /// there is no catch here, so an out-of-range read throws to the caller.
        /// </summary>
        public UInt16 GetUInt16(UInt16 addr)
        {
            return BitConverter.ToUInt16(_memoryMap.MemoryMap, addr * 2);
        }

        public Int16 GetSInt16(UInt16 addr)
        {
            return BitConverter.ToInt16(_memoryMap.MemoryMap, addr * 2);
        }

        public UInt32 GetUInt32(UInt16 addr)
        {
            // Spans two registers: addr 10 reads bytes 20-23. The highest address that fits is
            // 65534 (bytes 131068-131071), and addr 65535 throws.
            return BitConverter.ToUInt32(_memoryMap.MemoryMap, addr * 2);
        }

        public Int32 GetSInt32(UInt16 addr)
        {
            return BitConverter.ToInt32(_memoryMap.MemoryMap, addr * 2);
        }

        public float GetFloat(UInt16 addr)
        {
            return BitConverter.ToSingle(_memoryMap.MemoryMap, addr * 2);
        }

        public double GetDouble(UInt16 addr)
        {
            // Spans four registers, bytes addr * 2 through addr * 2 + 7. The highest address that
            // fits is 65532.
            return BitConverter.ToDouble(_memoryMap.MemoryMap, addr * 2);
        }
    }
}
