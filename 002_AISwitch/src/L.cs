/*
 * Interface text lookup. Every message in the code is its Uzbek source text; Set picks the table
 * (Tr.En or Tr.Ru) once per language, and T returns the translation or the key itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace AISwitch
{
    internal static class L
    {
        private static readonly Dictionary<string, Dictionary<string, string>> tables = new Dictionary<string, Dictionary<string, string>>();
        private static Dictionary<string, string> table;
        private static string lang = "uz";

        /// <summary>"uz", "en" or "ru".</summary>
        public static string Lang { get { return lang; } }

        /// <summary>Any value other than en or ru reads as uz. Each table is built only once.</summary>
        public static void Set(string language)
        {
            var l = (language ?? "").Trim().ToLowerInvariant();
            if (l != "en" && l != "ru") l = "uz";
            Dictionary<string, string> t = null;
            if (l != "uz")
                lock (tables)
                    if (!tables.TryGetValue(l, out t)) tables[l] = t = l == "en" ? Tr.En() : Tr.Ru();
            table = t;
            lang = l;
        }

        public static string T(string uz)
        {
            var t = table;
            string s;
            return uz != null && t != null && t.TryGetValue(uz, out s) ? s : uz;
        }

        public static string F(string uzFormat, params object[] args)
        {
            return string.Format(T(uzFormat), args);
        }

        /// <summary>The operating system's language when nothing else chose one.</summary>
        public static string SystemDefault()
        {
            var two = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            return two == "uz" || two == "ru" ? two : "en";
        }
    }
}
