using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace BelmeRex.Modem
{
    /// <summary>
    /// One permitted firmware version, one line of versions.txt:
    ///   device;modification;0xHHHH;0xSSSS;build date
    /// for example "AST;011;0x0100;0x0101;XX Mon YYYY" (hardware and software as four hex digits).
    /// </summary>
    class ModemDevice_VersionControl
    {
        private const char SEPARATOR = ';';

        public string DevType;
        public string Modification;
        public ushort Hardware;
        public ushort Software;
        public string Date;
        /// <summary>
        /// Set by MakeInstance when the device type or the modification has no name here.
        /// </summary>
        public bool Unsupported = false;

        public ModemDevice_VersionControl(string devType, string modification, ushort hw, ushort sw, string date)
        {
            DevType = devType;
            Modification = modification;
            Hardware = hw;
            Software = sw;
            Date = date;
        }

        /// <summary>
        /// The entry a connected device would need in versions.txt. Only the AST modem and the
        /// modifications of ModemDevice_ManufDataInt.Modifications have names; anything else is
        /// marked Unsupported.
        /// </summary>
        public static ModemDevice_VersionControl MakeInstance(ModemDevice_Version version)
        {
            bool unsupported = false;
            string devType = "";
            string modification = "";

            if (version.DeviceType == (ushort)ModemDevice_Version.tDeviceType.AST_MODEM)
                devType = "AST";
            else
                unsupported = true;

            switch ((ModemDevice_ManufDataInt.Modifications)version.Manuf.Modification)
            {
                case ModemDevice_ManufDataInt.Modifications._001_modification:
                    modification = "001";
                    break;
                case ModemDevice_ManufDataInt.Modifications._011_modification:
                    modification = "011";
                    break;
                default:
                    unsupported = true;
                    break;
            }

            ModemDevice_VersionControl vc = new ModemDevice_VersionControl(devType, modification, version.HardwareVersion, version.SoftwareVersion, version.StrTextVers.Trim());
            vc.Unsupported = unsupported;
            return vc;
        }

        public string MakeString()
        {
            return string.Format("{0}{5}{1}{5}0x{2}{5}0x{3}{5}{4}", DevType, Modification, Hardware.ToString("X4"), Software.ToString("X4"), Date, SEPARATOR);
        }

        /// <summary>
        /// Reads a line written by MakeString; null when it has another form.
        /// </summary>
        public static ModemDevice_VersionControl FromString(string line)
        {
            string[] parts = line.Split(new char[] { SEPARATOR }, 5);
            ushort hw, sw;

            if (parts.Length != 5)
                return null;
            if (!ParseHex(parts[2], out hw) || !ParseHex(parts[3], out sw))
                return null;
            return new ModemDevice_VersionControl(parts[0].Trim(), parts[1].Trim(), hw, sw, parts[4].Trim());
        }

        private static bool ParseHex(string s, out ushort value)
        {
            s = s.Trim();
            if (s.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                s = s.Substring(2);
            return ushort.TryParse(s, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value);
        }

        public override bool Equals(object obj)
        {
            ModemDevice_VersionControl other = obj as ModemDevice_VersionControl;
            if (other == null)
                return false;
            return DevType == other.DevType && Modification == other.Modification &&
                Hardware == other.Hardware && Software == other.Software && Date == other.Date;
        }

        public override int GetHashCode()
        {
            return MakeString().GetHashCode();
        }
    }

    /// <summary>
    /// The list of permitted versions kept in versions.txt, one entry a line.
    /// </summary>
    class ModemDevice_VersionControlArray
    {
        public List<ModemDevice_VersionControl> Array = new List<ModemDevice_VersionControl>();

        public ModemDevice_VersionControlArray()
        {
        }

        /// <summary>
        /// Replaces the list with the file's entries; blank lines are skipped. A line of another
        /// form or an unreadable file answers false and leaves the list as it was.
        /// </summary>
        public bool Load(string path)
        {
            try
            {
                List<ModemDevice_VersionControl> list = new List<ModemDevice_VersionControl>();
                foreach (string line in File.ReadAllLines(path))
                {
                    if (line.Trim().Length == 0)
                        continue;
                    ModemDevice_VersionControl vc = ModemDevice_VersionControl.FromString(line);
                    if (vc == null)
                        return false;
                    list.Add(vc);
                }
                Array = list;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Save(string path)
        {
            List<string> lines = new List<string>();
            foreach (ModemDevice_VersionControl vc in Array)
            {
                lines.Add(vc.MakeString());
            }
            File.WriteAllLines(path, lines);
        }
    }
}
