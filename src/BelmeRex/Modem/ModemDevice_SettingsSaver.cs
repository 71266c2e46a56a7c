using System;
using System.IO;
using System.Text;

using CommonNamespace;
using BelmeRex.Source;

namespace BelmeRex.Modem
{
    /// <summary>
    /// The *.astbin settings file:
    ///   0  4 bytes "ASTS"                 signature
    ///   4  ModemDevice_Version image      ModemDevice_Version.Size bytes
    ///      ModemDevice_Settings image     ModemDevice_Settings.Size bytes
    ///      ushort CRC16 (CheckSumm.Crc16) over all bytes before it, little-endian
    /// </summary>
    static class ModemDevice_SettingsSaver
    {
        private static readonly byte[] SIGNATURE = Encoding.ASCII.GetBytes("ASTS");

        private static int FileSize
        {
            get { return SIGNATURE.Length + ModemDevice_Version.Size + ModemDevice_Settings.Size + sizeof(ushort); }
        }

        /// <summary>
        /// Writes version and settings to path. A file error is thrown to the caller.
        /// </summary>
        public static void SaveToBinFile(string path, ModemDevice_Version version, ModemDevice_Settings settings, MainManager mainManager)
        {
            ILogger logger = mainManager;
            byte[] buffer = new byte[FileSize];
            int idx = 0;

            Array.Copy(SIGNATURE, 0, buffer, idx, SIGNATURE.Length);
            idx += SIGNATURE.Length;
            idx += version.ToBuffer(buffer, idx, logger);
            idx += settings.ToBuffer(buffer, idx, logger);
            Common.UInt16ToBuffer(CheckSumm.Crc16(buffer, idx), buffer, idx, ref idx);

            File.WriteAllBytes(path, buffer);
        }

        /// <summary>
        /// Fills version and settings from path. A file of another size or signature, a wrong CRC
        /// or an image that does not parse in full answers false and leaves both objects as they
        /// were. A file that cannot be read is thrown to the caller.
        /// </summary>
        public static bool OpenFromBinFile(string path, ModemDevice_Version version, ModemDevice_Settings settings, MainManager mainManager)
        {
            ILogger logger = mainManager;
            byte[] buffer = File.ReadAllBytes(path);
            int idx = 0;

            if (buffer.Length != FileSize ||
                !Common.CompareArrays(buffer, 0, SIGNATURE, 0, SIGNATURE.Length) ||
                CheckSumm.Crc16(buffer, buffer.Length - sizeof(ushort)) != BitConverter.ToUInt16(buffer, buffer.Length - sizeof(ushort)))
            {
                if (logger != null)
                    logger.OnException(ILoggerDescription.ExceptionSource.CommonFunctions, string.Format("{0}: not a settings file or damaged", path));
                return false;
            }
            idx += SIGNATURE.Length;

            ModemDevice_Version fileVersion = new ModemDevice_Version();
            ModemDevice_Settings fileSettings = new ModemDevice_Settings();
            if (fileVersion.FromBuffer(buffer, idx, logger) != ModemDevice_Version.Size)
                return false;
            idx += ModemDevice_Version.Size;
            if (fileSettings.FromBuffer(buffer, idx, logger) != ModemDevice_Settings.Size)
                return false;

            version.CopyFrom(fileVersion);
            settings.CopyFrom(fileSettings);
            return true;
        }
    }
}
