/*
 * Formats only the Hours and Minutes parts of a TimeSpan as two-digit "HH:MM", so 26 h 5 min gives
 * "02:05".
 */
using System;

namespace ELSA.Utils
{
    /// <summary>
    /// Class with date/time helper functions.
    /// </summary>
    public class DateUtils
    {
        private DateUtils()
        {

        }

        public static string TimeSpanToString(TimeSpan ts)
        {
            return String.Format("{0}:{1}", ts.Hours.ToString("D2"), ts.Minutes.ToString("D2"));
        }
    }
}
