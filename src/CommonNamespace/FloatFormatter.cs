using System;
using System.Globalization;

namespace CommonNamespace
{
    /// <summary>
    /// Float text for the pages, dialogs and data log. The program switches CurrentCulture
    /// between ru-RU (decimal comma) and en-US (decimal point); values are always shown with a
    /// point, and typed values are accepted with either a point or a comma.
    /// </summary>
    public static class FloatFormatter
    {
        private const string DefaultFormat = "G";

        public static string Set(float value)
        {
            return Set(value, DefaultFormat);
        }

        /// <summary>
        /// fmt is a standard numeric format, e.g. "F3" gives 1.500 for 1.5.
        /// </summary>
        public static string Set(float value, string fmt)
        {
            return value.ToString(fmt, CultureInfo.InvariantCulture);
        }

        public static string SetD(double value)
        {
            return SetD(value, DefaultFormat);
        }

        public static string SetD(double value, string fmt)
        {
            return value.ToString(fmt, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Throws FormatException for text that is not a number; the callers report it.
        /// </summary>
        public static float Get(string str)
        {
            return float.Parse(Normalize(str), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public static double GetD(string str)
        {
            return double.Parse(Normalize(str), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static string Normalize(string str)
        {
            return str.Replace(',', '.');
        }
    }
}
