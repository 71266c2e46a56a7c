/*
 * Turns the flowmeter's device type code and NAMUR diagnostics word into display text. IsPiterflow
 * picks out the four PITERFLOW type codes, and GetStrFamilyType, GetStrFlowmeterDeviceType and
 * GetStrErrors branch on those same codes, falling back to the code in hex for any other type.
 * StrNamurBits maps each bit position to a StringProvider key, and that key is turned into text
 * through StringProvider.GetString only when a call needs it. The class keeps no state besides
 * that read-only table.
 */
using System;

using CommonNamespace;
using BelmeRex.Modem;

namespace Flowmeter
{
    /// <summary>
    /// Texts of the flowmeter read over RS-485 (its device type at register 0, its NAMUR
    /// diagnostics word at register 98). Only the Piterflow family has names; any other type code
    /// is shown as the code itself.
    /// </summary>
    static class UniversalFlowmeter
    {
        /// <summary>
        /// Text of each NAMUR diagnostics bit, b0..b29.
        /// </summary>
        private static readonly string[] StrNamurBits =
        {
            StringProvider.PiterflowDevice_DiagnosticsNamur_b0,
            StringProvider.PiterflowDevice_DiagnosticsNamur_b1,
            StringProvider.PiterflowDevice_DiagnosticsNamur_b2,
            StringProvider.PiterflowDevice_DiagnosticsNamur_b3,
            StringProvider.PiterflowDevice_DiagnosticsNamur_b4,
            StringProvider.PiterflowDevice_DiagnosticsNamur_b5,
            StringProvider.PiterflowDevice_DiagnosticsNamur_b6,
            StringProvider.PiterflowDevice_DiagnosticsNamur_b7,
            StringProvider.PiterflowDevice_DiagnosticsNamur_b8,
            StringProvider.PiterflowDevice_DiagnosticsNamur_b9,
            StringProvider.PiterflowDevice_DiagnosticsNamur_b10,
            StringProvider.PiterflowDevice_DiagnosticsNamur_b11,
            StringProvider.PiterflowDevice_DiagnosticsNamur_b12,
            StringProvider.PiterflowDevice_DiagnosticsNamur_b13,
            StringProvider.PiterflowDevice_DiagnosticsNamur_b14,
            StringProvider.PiterflowDevice_DiagnosticsNamur_b15,
            StringProvider.PiterflowDevice_DiagnosticsNamur_b16,
            StringProvider.PiterflowDevice_DiagnosticsNamur_b17,
            StringProvider.PiterflowDevice_DiagnosticsNamur_b18,
            StringProvider.PiterflowDevice_DiagnosticsNamur_b19,
            StringProvider.PiterflowDevice_DiagnosticsNamur_b20,
            StringProvider.PiterflowDevice_DiagnosticsNamur_b21,
            StringProvider.PiterflowDevice_DiagnosticsNamur_b22,
            StringProvider.PiterflowDevice_DiagnosticsNamur_b23,
            StringProvider.PiterflowDevice_DiagnosticsNamur_b24,
            StringProvider.PiterflowDevice_DiagnosticsNamur_b25,
            StringProvider.PiterflowDevice_DiagnosticsNamur_b26,
            StringProvider.PiterflowDevice_DiagnosticsNamur_b27,
            StringProvider.PiterflowDevice_DiagnosticsNamur_b28,
            StringProvider.PiterflowDevice_DiagnosticsNamur_b29,
        };

        /// <summary>
        /// Any code outside the four cases answers false, including a code with no tDeviceType
        /// member at all, because a ushort cast to an enum keeps its value without any check.
        /// </summary>
        private static bool IsPiterflow(ushort devtype)
        {
            switch ((ModemDevice_Version.tDeviceType)devtype)
            {
                case ModemDevice_Version.tDeviceType.PITERFLOW_RS:
                case ModemDevice_Version.tDeviceType.PITERFLOW_K:
                case ModemDevice_Version.tDeviceType.PITERFLOW_SV:
                case ModemDevice_Version.tDeviceType.PITERFLOW_M:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Always four uppercase hex digits after "0x", so type 0x12 comes out as "0x0012".
        /// </summary>
        private static string GetStrCode(ushort devtype)
        {
            return string.Format("0x{0}", devtype.ToString("X4"));
        }

        /// <summary>
        /// An unknown family is shown as "UNK" rather than as its code, unlike
        /// GetStrFlowmeterDeviceType.
        /// </summary>
        public static string GetStrFamilyType(ushort devtype)
        {
            if (IsPiterflow(devtype))
                return StringProvider.GetString(StringProvider.PiterflowDeviceType_Family);
            return "UNK";
        }

        /// <summary>
        /// Each Piterflow code has its own text, and any other code, even a known non-flowmeter
        /// type, falls through to GetStrCode.
        /// </summary>
        public static string GetStrFlowmeterDeviceType(ushort devtype)
        {
            switch ((ModemDevice_Version.tDeviceType)devtype)
            {
                case ModemDevice_Version.tDeviceType.PITERFLOW_RS:
                    return StringProvider.GetString(StringProvider.PiterflowDeviceType_RS);
                case ModemDevice_Version.tDeviceType.PITERFLOW_K:
                    return StringProvider.GetString(StringProvider.PiterflowDeviceType_K);
                case ModemDevice_Version.tDeviceType.PITERFLOW_SV:
                    return StringProvider.GetString(StringProvider.PiterflowDeviceType_SV);
                case ModemDevice_Version.tDeviceType.PITERFLOW_M:
                    return StringProvider.GetString(StringProvider.PiterflowDeviceType_M);
                default:
                    return GetStrCode(devtype);
            }
        }

        /// <summary>
        /// For a Piterflow, the set bits as a comma-separated list of their NAMUR diagnostics texts
        /// (b0..b29; higher bits as "#" and their 1-based number), or the no-errors text for 0.
        /// For any other type the word as eight hex digits.
        /// </summary>
        public static string GetStrErrors(ushort devtype, uint errors)
        {
            string strErrors = "";

            // For a non-Piterflow the whole word is shown, so errors 0x1F reads "0x0000001F".
            if (!IsPiterflow(devtype))
                return string.Format("0x{0}", errors.ToString("X8"));

            // Zero is answered here because the loop below would otherwise return an empty string.
            if (errors == 0)
                return StringProvider.GetString(StringProvider.WindowCategoriesCommon_Common_HardwareErrors_No);

            // All 32 positions of the uint are visited from bit 0 upward, so the texts appear in
            // ascending bit order; with bits 0, 2 and 31 set the result is the b0 text, the b2
            // text and "#32".
            for (int i = 0; i < 32; i++)
            {
                if (Bits.GET_BIT(errors, i) == true)
                {
                    // The separator goes only before the second and later entries, so the result
                    // has no leading comma.
                    if (strErrors.Length != 0) { strErrors += ", "; }
                    // The table has 30 entries, so only bits 30 and 31 take the "#" form, as "#31"
                    // and "#32".
                    if (i < StrNamurBits.Length)
                        strErrors += StringProvider.GetString(StrNamurBits[i]);
                    else
                        strErrors += string.Format("#{0}", i + 1);
                }
            }
            return strErrors;
        }
    }
}
