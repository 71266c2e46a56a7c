/*
 * Holds the inner manufacturing record and converts it to and from a byte array. The layout is a
 * six-byte ModemDevice_Chrono stamp, a reserved byte, a modification byte, then four text fields
 * of 24 bytes each. Text goes through Common.GetStringFromByteArray and
 * Common.PutStringToByteArray at a fixed width, so each field takes 24 bytes whatever the string
 * length. ModemDevice_ManufData embeds this record and adds its returned byte count to its own
 * index.
 */
using CommonNamespace;
using System;
using System.Text;
using System.Xml.Serialization;

namespace BelmeRex.Modem
{
    public class ModemDevice_ManufDataInt
    {
        public const int MANUFACTURE_TEXT_SIZE = 24;
        /// <summary>
        /// 6 stamp bytes + 2 single bytes + 4 * 24 text bytes = 104.
        /// </summary>
        public static int Size
        {
            get { return (ModemDevice_Chrono.Size + 2 + (4*MANUFACTURE_TEXT_SIZE)); }
        }
        public ModemDevice_Chrono Chrono = new ModemDevice_Chrono();
        public byte Res0 = 0;
        public byte Modification = 0;
        public string StrManuf = "";
        public string StrDevice = "";
        public string StrModel = "";
        public string StrDescr = "";
        /// <summary>
        /// Fixed 24-byte buffers zeroed by Clear; the read and write methods work through the
        /// string fields instead.
        /// </summary>
        private byte[] Manuf = new byte[24];
        private byte[] Device = new byte[24];
        private byte[] Model = new byte[24];
        private byte[] Descr = new byte[24];
        /// <summary>
        /// Values for the Modification byte; _size_modification holds 2, the count of the members
        /// before it. The byte itself is stored without being checked against this list.
        /// </summary>
        public enum Modifications
        {
            _001_modification = 0,
            _011_modification,
            _size_modification,
        }

        public ModemDevice_ManufDataInt()
        {
            Clear();
        }
        public void Clear()
        {
            Chrono.Clear();
            Res0 = 0;
            Modification = 0;
            int i;
            for (i = 0; i < Manuf.Length; i++)
                Manuf[i] = 0;
            for (i = 0; i < Device.Length; i++)
                Device[i] = 0;
            for (i = 0; i < Model.Length; i++)
                Model[i] = 0;
            for (i = 0; i < Descr.Length; i++)
                Descr[i] = 0;
            StrManuf = "";
            StrDevice = "";
            StrModel = "";
            StrDescr = "";
        }
        /// <summary>
        /// Advances by the stamp's returned count first, then by 1 + 1 + 4 * 24. A full read
        /// returns 104.
        /// </summary>
        public int FromBuffer(byte[] buffer, int offset, ILogger logger)
        {
            int bufIdx = 0;
            try
            {
                bufIdx += Chrono.FromBuffer(buffer, offset + bufIdx, logger);
                Res0 = buffer[offset + bufIdx]; bufIdx++;
                Modification = buffer[offset + bufIdx]; bufIdx++;
                // Each text field is read at its fixed width, and bufIdx moves by 24 whatever the
                // length of the resulting string.
                StrManuf = Common.GetStringFromByteArray(buffer, offset + bufIdx, MANUFACTURE_TEXT_SIZE); bufIdx += MANUFACTURE_TEXT_SIZE;
                StrDevice = Common.GetStringFromByteArray(buffer, offset + bufIdx, MANUFACTURE_TEXT_SIZE); bufIdx += MANUFACTURE_TEXT_SIZE;
                StrModel = Common.GetStringFromByteArray(buffer, offset + bufIdx, MANUFACTURE_TEXT_SIZE); bufIdx += MANUFACTURE_TEXT_SIZE;
                StrDescr = Common.GetStringFromByteArray(buffer, offset + bufIdx, MANUFACTURE_TEXT_SIZE); bufIdx += MANUFACTURE_TEXT_SIZE;

            }
            catch (Exception ex)
            {
                if (logger != null)
                    logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
            }
            return bufIdx;
        }
        /// <summary>
        /// Mirrors FromBuffer. It writes the stamp, Res0 and Modification, then packs each string
        /// into 24 bytes, returning 104 when all writes succeed.
        /// </summary>
        public int ToBuffer(byte[] buffer, int offset, ILogger logger)
        {
            int bufIdx = 0;
            try
            {
                bufIdx += Chrono.ToBuffer(buffer, offset + bufIdx, logger);
                buffer[offset + bufIdx] = Res0; bufIdx++;
                buffer[offset + bufIdx] = Modification; bufIdx++;
                Common.PutStringToByteArray(StrManuf, buffer, offset + bufIdx, MANUFACTURE_TEXT_SIZE); bufIdx += MANUFACTURE_TEXT_SIZE;
                Common.PutStringToByteArray(StrDevice, buffer, offset + bufIdx, MANUFACTURE_TEXT_SIZE); bufIdx += MANUFACTURE_TEXT_SIZE;
                Common.PutStringToByteArray(StrModel, buffer, offset + bufIdx, MANUFACTURE_TEXT_SIZE); bufIdx += MANUFACTURE_TEXT_SIZE;
                Common.PutStringToByteArray(StrDescr, buffer, offset + bufIdx, MANUFACTURE_TEXT_SIZE); bufIdx += MANUFACTURE_TEXT_SIZE;
            }
            catch (Exception ex)
            {
                if (logger != null)
                    logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, ex.Message);
            }
            return bufIdx;
        }
        /// <summary>
        /// Modification = 1 matches Modifications._011_modification. The manufacturer, device and
        /// model names come from StringProvider keys, while the description is a literal.
        /// </summary>
        public void SetDefaults()
        {
            Clear();
            StrManuf = StringProvider.GetString("DefaultManuf");
            StrDevice = StringProvider.GetString("DefaultDevName");
            StrModel = StringProvider.GetString("DevModification_11SV");
            StrDescr = "hardware version";
            Modification = 1;
        }
        /// <summary>
        /// Copies the stamp field by field, so this instance keeps its own Chrono. The two bytes
        /// and four strings then come from src; a null src throws.
        /// </summary>
        public void CopyFrom(ModemDevice_ManufDataInt src)
        {
            Chrono.CopyFrom(src.Chrono);
            Res0 = src.Res0;
            Modification = src.Modification;
            StrManuf = src.StrManuf;
            StrDevice = src.StrDevice;
            StrModel = src.StrModel;
            StrDescr = src.StrDescr;
            Array.Copy(Manuf, 0, src.Manuf, 0, Manuf.Length);
            Array.Copy(Device, 0, src.Device, 0, Device.Length);
            Array.Copy(Model, 0, src.Model, 0, Model.Length);
            Array.Copy(Descr, 0, src.Descr, 0, Descr.Length);
        }
    }
}
