/*
 * A global hotkey such as Ctrl+Shift+F12: Ctrl, Alt or Win (Shift optional) with one letter, digit
 * or F1-F24. Mods and Vk are the values RegisterHotKey takes.
 */
using System;
using System.Collections.Generic;

namespace AISwitch
{
    internal class KeyCombo
    {
        public const int ModAlt = 1, ModCtrl = 2, ModShift = 4, ModWin = 8;

        public int Mods;
        /// <summary>Windows virtual-key code: 'A'-'Z', '0'-'9', or 0x70 + n - 1 for Fn.</summary>
        public int Vk;

        /// <summary>Null when the text is not a supported combination.</summary>
        public static KeyCombo Parse(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return null;
            var c = new KeyCombo();
            int keys = 0;
            foreach (var raw in s.Split('+'))
            {
                var p = raw.Trim().ToUpperInvariant();
                int f;
                if (p == "CTRL" || p == "CONTROL") c.Mods |= ModCtrl;
                else if (p == "ALT") c.Mods |= ModAlt;
                else if (p == "SHIFT") c.Mods |= ModShift;
                else if (p == "WIN") c.Mods |= ModWin;
                else if (p.Length == 1 && (p[0] >= 'A' && p[0] <= 'Z' || p[0] >= '0' && p[0] <= '9')) { c.Vk = p[0]; keys++; }
                else if (p.Length > 1 && p[0] == 'F' && int.TryParse(p.Substring(1), out f) && f >= 1 && f <= 24 && p.Substring(1) == f.ToString()) { c.Vk = 0x70 + f - 1; keys++; }
                else return null;
            }
            if (keys != 1 || (c.Mods & (ModCtrl | ModAlt | ModWin)) == 0) return null;
            return c;
        }

        public bool IsFKey { get { return Vk >= 0x70; } }

        /// <summary>Ctrl+Alt with a letter or digit is AltGr+that key on some keyboard layouts.</summary>
        public bool AltGrRisk
        {
            get { return (Mods & (ModCtrl | ModAlt)) == (ModCtrl | ModAlt) && (Mods & ModWin) == 0 && !IsFKey; }
        }

        public override string ToString()
        {
            var parts = new List<string>();
            if ((Mods & ModCtrl) != 0) parts.Add("Ctrl");
            if ((Mods & ModAlt) != 0) parts.Add("Alt");
            if ((Mods & ModShift) != 0) parts.Add("Shift");
            if ((Mods & ModWin) != 0) parts.Add("Win");
            parts.Add(IsFKey ? "F" + (Vk - 0x70 + 1) : ((char)Vk).ToString());
            return string.Join("+", parts);
        }
    }
}
