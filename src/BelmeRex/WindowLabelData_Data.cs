/*
 * Keeps the label window's last serial number and label count and stores them as XML through
 * Serializer; Load yields null on any read failure.
 */
using System.Xml.Serialization;
using CommonNamespace;

namespace BelmeRex
{
    public class WindowLabelData_Data
    {
        private uint _serial;
        public uint Serial { get { return _serial; } set { _serial = value; } }

        private uint _quantity;
        public uint Quantity { get { return _quantity; } set { _quantity = value; } }

        //==========================================================================================================
        public WindowLabelData_Data()
        {
            SetDefaults();
        }

        public void Clear()
        {
            _serial = 0;
            _quantity = 1;
        }

        /// <summary>
        /// Clear sets serial 0, which is then overwritten to 1, so a new instance starts at serial
        /// 1 with quantity 1.
        /// </summary>
        public void SetDefaults()
        {
            Clear();

            _serial = 1;
            _quantity = 1;
        }

        public static WindowLabelData_Data Load(string filename)
        {
            return ((WindowLabelData_Data)Serializer.Load(typeof(WindowLabelData_Data), filename));
        }

        public bool Save(string filename)
        {
            return Serializer.Save(this, filename);
        }
    }
}
