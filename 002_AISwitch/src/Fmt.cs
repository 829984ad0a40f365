/*
 * Turns usage windows, reset times and account data into short display strings and a few derived
 * values. Every percentage goes through Pct, which reports 0 for a window whose reset time has
 * already passed, so InLimit, LimitUntil, Worst, PctText and LeftText all treat an elapsed window
 * as empty until fresh data arrives. Time and Full round a reset time to the nearest minute before
 * passing it to When, while Until and Age measure the distance from the local clock in minutes,
 * hours or days. Label and ShortLabel name a window by its Kind unless the window carries its own
 * Label.
 */
using System;
using System.Globalization;
using System.Linq;

namespace AISwitch
{
    // Vaqt va foiz qiymatlarini ekranga chiqadigan shaklga keltirish.
    static class Fmt
    {
        // Tiklanish vaqti — eng yaqin daqiqagacha yaxlitlangan.
        public static string Time(DateTime? t)
        {
            if (!t.HasValue) return "";
            // Adding 30 seconds and then dropping the seconds rounds to the nearest minute. For
            // example, 14:29:40 becomes 14:30:10 and then 14:30, while 14:29:20 stays at 14:29.
            // The DateTimeKind is kept.
            var x = t.Value.AddSeconds(30);
            x = new DateTime(x.Year, x.Month, x.Day, x.Hour, x.Minute, 0, x.Kind);
            // Only the date part is compared with today, so a reset tomorrow gets the
            // day-qualified format.
            return x.Date == DateTime.Today ? When.Time(x) : When.DayTime(x);
        }

        // Necha daqiqa qoldi.
        public static string Until(DateTime? t)
        {
            if (t == null) return "";
            // Remaining minutes are rounded up, so 59.2 minutes becomes 60 and is shown as one
            // hour.
            var m = (int)Math.Ceiling((t.Value - DateTime.Now).TotalMinutes);
            // A time that is past or under a minute away is clamped to one minute, never zero or
            // negative.
            if (m < 1) m = 1;
            if (m < 60) return L.F("{0} daq", m);
            if (m < 1440)
            {
                int h = m / 60, rm = m % 60;
                return rm == 0 ? L.F("{0} s", h) : L.F("{0} s {1} daq", h, rm);
            }
            // Hours below a day are rounded down and leftover minutes are dropped. For example, m
            // = 1530 gives d = 1 and rh = 90 / 60 = 1.
            int d = m / 1440, rh = m % 1440 / 60;
            return rh == 0 ? L.F("{0} k", d) : L.F("{0} k {1} s", d, rh);
        }

        // Tooltip uchun aniq vaqt.
        public static string Full(DateTime? t)
        {
            if (t == null) return "";
            var x = t.Value.AddSeconds(30);
            return When.Full(new DateTime(x.Year, x.Month, x.Day, x.Hour, x.Minute, 0, x.Kind));
        }

        // Limit tugagan — bloklangan, chetlanmagan.
        public static bool InLimit(Account a)
        {
            // A single window at or above 100 percent after the elapsed-reset correction marks the
            // account as blocked. Unknown percentages count as 0.
            return a != null && a.Usage != null && a.Usage.Windows.Any(w => (Pct(w) ?? 0) >= 100);
        }

        // Eng uzoq tiklanish vaqti — barcha cheklovlardan keyingina ishlaydi.
        public static DateTime? LimitUntil(Account a)
        {
            if (a == null || a.Usage == null) return null;
            DateTime? m = null;
            foreach (var w in a.Usage.Windows)
            {
                if ((Pct(w) ?? 0) < 100) continue;
                // If any exhausted window has no reset time, the whole answer is unknown, because
                // the account cannot be said to free up.
                if (w.ResetsAt == null) return null;
                // The latest reset is kept because the account is usable only once every exhausted
                // window has reset. The result is also null when nothing is exhausted.
                if (m == null || w.ResetsAt.Value > m.Value) m = w.ResetsAt;
            }
            return m;
        }

        // Servernik bo'lmasa, keshdagi qiymat qancha yoshligi.
        public static string Age(DateTime? t)
        {
            if (t == null) return "";
            // Minutes are truncated, so 59.9 minutes shows as 59, and hours and days round down
            // too. A future t gives a negative m and lands in the first branch.
            var m = (int)(DateTime.Now - t.Value).TotalMinutes;
            if (m < 1) return L.T("hozirgina");
            if (m < 60) return L.F("{0} daq oldin", m);
            if (m < 1440) return L.F("{0} soat oldin", m / 60);
            return L.F("{0} kun oldin", m / 1440);
        }

        // Oyna o'zi allaqachon reset bo'lgan (reset sanasi o'tgan) bo'lsa,
        // kesh esa eskirgan qiymatni ko'rsatsa, haqiqatan u tugallangan —
        // lekin qayta tiklangani hali tasdiqlanmagan; hisobga olinmaydi.
        public static double? Pct(Win w)
        {
            if (w == null || w.Pct == null) return null;
            // A reset time in the past means the cached percentage is no longer current, so 0 is
            // reported. A window with no reset time keeps its value.
            return w.ResetsAt != null && w.ResetsAt.Value < DateTime.Now ? 0 : w.Pct;
        }

        public static string PctText(Win w)
        {
            var p = Pct(w);
            // Math.Round defaults to rounding half to even, so 12.5 shows as 12. The invariant
            // culture keeps the digits free of locale formatting.
            return p == null ? "—" : Math.Round(p.Value).ToString(CultureInfo.InvariantCulture) + "%";
        }

        // Qanchasi qoldi — chiqishda necha foizi ishlatilganini emas, shuni ko'rsatamiz.
        public static string LeftText(Win w)
        {
            var p = Pct(w);
            // Remaining is 100 minus the used percentage, floored at 0, so 104% used shows 0 left.
            // Null lets callers leave the line out.
            return p == null ? null : L.F("{0}% qoldi", Math.Round(Math.Max(0, 100 - p.Value)).ToString(CultureInfo.InvariantCulture));
        }

        public static string Reset(Win w)
        {
            // An elapsed reset produces the same empty string as a missing one.
            return w != null && w.ResetsAt != null && w.ResetsAt.Value >= DateTime.Now ? "↻ " + Time(w.ResetsAt) : "";
        }

        // Bitta oyna haqida bitta gap.
        public static string ResetLine(Win w)
        {
            // Order matters: staleness wins over any percentage, then missing data, then a missing
            // reset time split into used or not started, then elapsed versus upcoming.
            if (w != null && w.Stale) return L.T("ma'lumot eskirgan");
            if (w == null || w.Pct == null) return L.T("ma'lumot yo'q");
            if (w.ResetsAt == null) return w.Pct.Value > 0 ? L.T("tiklanish vaqti noma'lum") : L.T("hali boshlanmagan");
            if (w.ResetsAt.Value < DateTime.Now) return L.T("tiklandi");
            return L.F("{0} da tiklanadi", Time(w.ResetsAt));
        }

        public static string Allowance(Win w)
        {
            return w != null && w.Allowance != null ? L.F("haftalikning {0}% igacha", Math.Round(w.Allowance.Value).ToString(CultureInfo.InvariantCulture)) : null;
        }

        // Oyna nomi.
        public static string Label(Win w)
        {
            // A window's own Label always wins. Unknown kinds fall back to a generic model name.
            if (!string.IsNullOrEmpty(w.Label)) return w.Label;
            switch (w.Kind)
            {
                case "session": return L.T("5 soatlik");
                case "weekly": return L.T("Haftalik");
                case "monthly": return L.T("Oylik");
                case "daily": return L.T("Kunlik");
                default: return L.T("Model");
            }
        }

        // Qisqa nomi — qatorga sig'sin deb.
        public static string ShortLabel(Win w)
        {
            // Session and weekly windows use the fixed short names even when labelled, to keep the
            // row narrow. Other labelled windows keep their label.
            if (!string.IsNullOrEmpty(w.Label) && w.Kind != "session" && w.Kind != "weekly")
                return w.Label;
            switch (w.Kind)
            {
                case "session": return L.T("5 soat");
                case "weekly": return L.T("hafta");
                case "monthly": return L.T("oy");
                case "daily": return L.T("kun");
                default: return w.Label ?? L.T("model");
            }
        }

        // Akkaunt qatorida: 5 soat 12% · hafta 34% · Sonnet 3%.
        public static string Short(Account a)
        {
            if (a == null || a.Usage == null || a.Usage.Windows.Count == 0) return L.T("limit: —");
            // Windows are joined in their stored order. An account without windows gets a single
            // placeholder.
            return string.Join(" · ", a.Usage.Windows.Select(w => ShortLabel(w) + " " + PctText(w)));
        }

        // Ko'rinishning qaysi turi (api, cache, desktop, terminal, copilot, codex).
        public static string Source(Usage u)
        {
            if (u == null) return "";
            // An unrecognised source is shown raw, and a null source is shown as an empty string.
            switch (u.Source)
            {
                case "api": return L.T("server");
                case "cache": return "Claude Code";
                case "desktop": return "Desktop";
                case "terminal": return L.T("terminal");
                case "copilot": return "VS Code";
                case "codex": return L.T("Codex sessiyasi");
                default: return u.Source ?? "";
            }
        }

        // Eng katta foiz — shu bo'yicha rang chiqadi.
        public static double? Worst(Account a)
        {
            if (a == null || a.Usage == null) return null;
            double? m = null;
            foreach (var w in a.Usage.Windows)
            {
                var p = Pct(w);
                // Windows with unknown percentages are skipped. Null is returned only when no
                // window has a value.
                if (p != null && (m == null || p.Value > m.Value)) m = p;
            }
            return m;
        }

        // Where a session is talking from, off its entry value. An unknown
        // value is shown as it is rather than hidden.
        public static string Surface(string entry)
        {
            entry = entry ?? "";
            // Prefixes are tested in order. A non-empty unknown entry is returned unchanged.
            if (entry.StartsWith("claude-desktop")) return "Desktop";
            if (entry.StartsWith("claude-vscode")) return "VS Code";
            if (entry.StartsWith("cli")) return L.T("terminal");
            return entry == "" ? L.T("noma'lum") : entry;
        }

        // Login muddati va necha kun qolgani.
        public static string Login(DateTime? exp, out int days)
        {
            // days is int.MaxValue when the expiry is unknown, so callers comparing it with a
            // small day count never trigger.
            days = int.MaxValue;
            if (exp == null) return L.T("Login muddati noma'lum");
            var left = exp.Value - DateTime.Now;
            // Days are rounded down: 2.9 days left gives 2, 0.5 gives 0 (still valid), and -0.1
            // gives -1 (expired).
            days = (int)Math.Floor(left.TotalDays);
            return days < 0
                ? L.T("Login muddati tugagan — qayta kiring")
                : L.F("Login {0} gacha ({1} kun)", When.Date(exp.Value), days);
        }

        // What to reload so open sessions pick up the switched account.
        public static string Sessions(ProviderStatus st)
        {
            var parts = new System.Collections.Generic.List<string>();
            // Only surfaces with a nonzero count contribute. With neither present, the result is
            // an empty string.
            if (st.VsCode > 0) parts.Add(L.F("VS Code ({0}): Ctrl+Shift+P → Reload Window.", st.VsCode));
            if (st.Terminal > 0) parts.Add(L.F("Terminal ({0}): /exit, so'ng claude --continue.", st.Terminal));
            return string.Join(" ", parts);
        }
    }
}
