/*
 * Formats dates and times in one display culture, which is chosen once and cached. Twelve and
 * DayMonthPattern are derived from that culture and cached too, so Use resets all three together.
 * The public helpers build on Time, Date and DayMonth, and the 12-hour check only changes
 * TimeCompact and Hour.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace AISwitch
{
    /// <summary>
    /// Dates and clock times in the display culture (`21:40` on a
    /// `d.MM.yyyy H:mm` culture, `9:40 PM` on an `M/d/yyyy h:mm tt` one),
    /// plus a compact day-and-month form.
    /// </summary>
    internal static class When
    {
        private static CultureInfo culture;            // cached; cleared by Use()
        private static string dayMonth;
        private static bool? twelve;

        /// <summary>
        /// The culture dates and times are printed in.
        ///
        /// A sandboxed build takes it from AI_SWITCH_CULTURE when that names
        /// a valid culture; otherwise, and for a bad value, the current
        /// culture is used. Tests pin the culture through Use().
        /// </summary>
        public static CultureInfo Culture
        {
            get
            {
                // The culture is cached after the first call, including when a bad variable value
                // led to the fallback. Later changes to the variable have no effect until Use is
                // called.
                if (culture != null) return culture;
                CultureInfo c = CultureInfo.CurrentCulture;
                string pinned = Sys.Sandboxed ? Environment.GetEnvironmentVariable("AI_SWITCH_CULTURE") : null;
                if (!string.IsNullOrEmpty(pinned))
                    try { c = CultureInfo.GetCultureInfo(pinned); } catch { }
                return culture = c;
            }
        }

        internal static void Use(CultureInfo c) { culture = c; dayMonth = null; twelve = null; }

        private static bool Twelve
        {
            get
            {
                if (twelve == null)
                {
                    DateTimeFormatInfo f = Culture.DateTimeFormat;
                    // A culture counts as 12-hour only when its short time pattern has a "t" and
                    // both its AM and PM designators are non-empty.
                    twelve = f.ShortTimePattern.Contains("t") && !string.IsNullOrEmpty(f.AMDesignator) && !string.IsNullOrEmpty(f.PMDesignator);
                }
                return twelve.Value;
            }
        }

        private static string DayMonthPattern
        {
            get
            {
                if (dayMonth != null) return dayMonth;
                // The culture's short date pattern with quoted text and the year removed. Where the day or the
                // month is then missing, fall back to day.month.
                string p = Regex.Replace(Culture.DateTimeFormat.ShortDatePattern, "'[^']*'", "");
                // Examples: "M/d/yyyy" becomes "M/d", "d.MM.yyyy" becomes "d.MM", and "yyyy-MM-dd"
                // becomes "MM-dd", because the separator touching the year is removed along with
                // it.
                p = Regex.Replace(p, "[^dM]*y+[^dM]*", "").Trim();
                // The fallback is "dd.MM".
                string use = p.Contains("d") && p.Contains("M") ? p : "dd.MM";
                dayMonth = use;
                return use;
            }
        }

        public static string Time(DateTime d) { return d.ToString("t", Culture); }

        /// <summary>Short date in the display culture.</summary>
        public static string Date(DateTime d) { return d.ToString("d", Culture); }

        /// <summary>Day and month only, in the culture's own order and separator.</summary>
        public static string DayMonth(DateTime d) { return d.ToString(DayMonthPattern, Culture); }

        public static string DayTime(DateTime d) { return DayMonth(d) + " " + Time(d); }

        /// <summary>Full date and time for places with the room: titles, notifications, links.</summary>
        public static string Full(DateTime d) { return Date(d) + " " + Time(d); }

        /// <summary>Short clock, `9:40 PM` narrowed to `9:40PM` so four of them fit where one `HH:mm` a row fit before.</summary>
        public static string TimeCompact(DateTime d)
        {
            string t = Time(d);
            if (!Twelve) return t;
            // Ordinary spaces, no-break spaces and narrow no-break spaces are all removed, because
            // cultures use any of the three between the time and the AM/PM mark.
            return t.Replace(" ", "").Replace("\u00A0", "").Replace("\u202F", "");
        }

        // On a 12-hour culture a time on the full hour drops its minutes.
        public static string Hour(DateTime d)
        {
            if (!Twelve || d.Minute != 0) return Time(d);
            // Example: 21:00 on a 12-hour culture gives "9 PM", while 21:05 stays the full short
            // time.
            return d.ToString("h tt", Culture);
        }
    }
}
