using System;
using System.Collections.Generic;

namespace ProtocolNamespace
{
    /// <summary>
    /// The device's own Modbus exception codes (from 128) and the string keys of their texts.
    /// CommonAnalyse looks codes outside the standard list up here; the first match wins.
    /// </summary>
    class ModbusExtendErrors
    {
        private List<byte> _codes = new List<byte>();
        private List<string> _strIds = new List<string>();

        public void Add(byte code, string stringId)
        {
            _codes.Add(code);
            _strIds.Add(stringId);
        }

        public int Count
        {
            get { return _codes.Count; }
        }

        public byte GetCode(int index)
        {
            return _codes[index];
        }

        /// <summary>
        /// The string key, passed on to StringProvider.GetString.
        /// </summary>
        public string GetStr(int index)
        {
            return _strIds[index];
        }
    }
}
