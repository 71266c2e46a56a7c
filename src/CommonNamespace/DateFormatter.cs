using System;

namespace CommonNamespace
{
    /// <summary>
    /// Date and time text for the log lines and the date boxes of the developer page.
    /// </summary>
    public static class DateFormatter
    {
        /// <summary>
        /// The short date of the current culture (DD.MM.YYYY in Russian), so that the developer
        /// page's DateTime.Parse reads it back under the same culture.
        /// </summary>
        public static string Date_DDMMYYYY(DateTime dt)
        {
            return dt.ToString("d");
        }

        public static string Date_DDMMYYYY(int day, int month, int year)
        {
            return string.Format("{0}.{1}.{2}", day.ToString("D2"), month.ToString("D2"), year.ToString("D4"));
        }

        public static string Date_HHMMSS(DateTime dt)
        {
            return Date_HHMMSS(dt.Hour, dt.Minute, dt.Second);
        }

        public static string Date_HHMMSS(int hour, int minute, int second)
        {
            return string.Format("{0}:{1}:{2}", hour.ToString("D2"), minute.ToString("D2"), second.ToString("D2"));
        }
    }
}
