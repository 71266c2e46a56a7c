/*
 * Holds two persisted values, a serial number and a battery capacity, and moves them to and from
 * an XML file through Serializer. Load returns null when the file cannot be read, so callers need
 * their own fallback.
 */
using System.Xml.Serialization;
using CommonNamespace;

namespace BelmeRex
{
    public class WindowCategoriesManufactureTest_Data
    {
        private uint _serial;
        public uint Serial { get { return _serial; } set { _serial = value; } }

        private uint _batCapacity;
        public uint BatCapacity { get { return _batCapacity; } set { _batCapacity = value; } }

        //==========================================================================================================
        public WindowCategoriesManufactureTest_Data()
        {
            SetDefaults();
        }

        public void Clear()
        {
            _serial = 21000000;
            _batCapacity = 14;
        }

        /// <summary>
        /// Clear runs first and the same values are then written again, so a new instance starts at
        /// serial 21000000 and capacity 14.
        /// </summary>
        public void SetDefaults()
        {
            Clear();

            _serial = 21000000;
            _batCapacity = 14;
        }

        public static WindowCategoriesManufactureTest_Data Load(string filename)
        {
            return ((WindowCategoriesManufactureTest_Data)Serializer.Load(typeof(WindowCategoriesManufactureTest_Data), filename));
        }

        public bool Save(string filename)
        {
            return Serializer.Save(this, filename);
        }
    }
}
