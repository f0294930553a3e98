/*
 * Parses and formats hours-and-minutes time spans using the current culture's time separator; when
 * parsing it also accepts the other of '.' and ':'.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;

using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz.Utility
{
    public class DateUtil
    {
        public static readonly string timeSeparator;
        public static readonly string wrongTimeSeparator;

        /// <summary>
        /// Runs once, on first use of the class, so a culture change made afterwards does not
        /// update either separator.
        /// </summary>
        static DateUtil()
        {
            timeSeparator = CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
            if (timeSeparator.Equals("."))
            {
                wrongTimeSeparator = ":";
            }
            else
            {
                wrongTimeSeparator = ".";
            }
        }

        public static bool TryParse(string value, out TimeSpan result)
        {
            result = new TimeSpan(0, 0, 0);

            if (value == null)
            {
                Logger.LogError("Cannot parse a null string");
                return false;
            }
            value = value.Trim();
            if (value.Equals(""))
            {
                Logger.LogError("Cannot parse an empty string");
                return false;
            }

            // E.g. with ':' as the separator, " 8.30 " is trimmed to "8.30", becomes "8:30" and
            // parses as 08:30:00.
            value = value.Replace(wrongTimeSeparator, timeSeparator);
            return TimeSpan.TryParse(value, out result);
        }

        public static string Format(TimeSpan timeSpan)
        {
            // The separator is escaped for the custom format string; days are left out, so 1 day,
            // 2 hours and 5 minutes gives "02:05".
            return timeSpan.ToString("hh\\" + timeSeparator + "mm");
        }

    }
}
