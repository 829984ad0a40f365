/*
 * Reads and writes user preferences in settings.json under the app's home folder, addressing
 * nested values by dot-separated paths such as "notify.warn". Every read reloads the file, using
 * the .bak copy when the file exists but cannot be parsed, and defaults otherwise. Every write
 * goes through Change, which holds a named guard while it reads, repairs from the backup if
 * needed, applies the edit and rewrites both the file and the backup. Typed accessors for
 * language, usage source, notifications, alert thresholds, quiet hours, webhook and hotkey sit on
 * top of these.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace AISwitch
{
    // Foydalanuvchi ayrim qabul qilishni xohlamasligi mumkin — masalan,
    // avtomatik o'tish: shu yerda nuqta uchun kalit bilan o'qib/yozamiz.
    static class Settings
    {
        /// <summary>
        /// A stored "local" selects local. Any other value, or no value, means server.
        /// </summary>
        public const string UsageSourceKey = "usage.source"; // bo'lmasa = server
        public const string AlertThresholds = "alerts.thresholds";
        public const string AlertQuiet = "alerts.quiet";
        public const string AlertWebhook = "alerts.webhook";
        public const string AlertWebhookKind = "alerts.webhookKind"; // auto|slack|discord|ntfy
        public const string DefaultThresholds = "80,90";
        public const string HotkeyNext = "hotkey.next";
        public const string HotkeyNextKeys = "hotkey.nextKeys";

        static string FilePath { get { return Path.Combine(Store.Home, "settings.json"); } }
        static string BackupPath { get { return FilePath + ".bak"; } }

        static JObj Load()
        {
            string text = null;
            // A read error is treated like a missing file.
            try { text = Store.ReadText(FilePath); } catch { }
            var o = Json.TryParseObj(text);
            if (o != null) return o;
            // Fayl bor-u o'qilmasa — zaxira nusxadan.
            if (File.Exists(FilePath))
                try { o = Json.TryParseObj(Store.ReadText(BackupPath)); } catch { }
            return o ?? new JObj();
        }

        static void Change(Action<JObj> change)
        {
            try
            {
                // The read, edit and write all happen inside the guard, so two concurrent changes
                // cannot overwrite each other's edits.
                using (Store.Guard("Settings." + Store.HomeKey, 10000))
                {
                    var text = Store.ReadText(FilePath);
                    var o = Json.TryParseObj(text);
                    // Text that is present but unparseable counts as corrupt. A missing file
                    // simply starts empty without touching the backup.
                    if (o == null && text != null)
                    {
                        o = Json.TryParseObj(Store.ReadText(BackupPath));
                        Store.KeepBad(FilePath);
                        Store.Log("store.log", "settings.json buzilgan - " + (o != null ? "zaxira nusxadan olindi" : "standart qiymatlardan boshlandi"));
                    }
                    if (o == null) o = new JObj();
                    change(o);
                    var json = Json.Write(o, true);
                    Store.WriteAtomic(FilePath, json);
                    // The backup is written after the main file succeeds, and a failed backup
                    // write alone is ignored.
                    try { Store.WriteAtomic(BackupPath, json); } catch { }
                }
            }
            catch (Exception e)
            {
                // Any failure, including not getting the guard, is logged. The change is then lost
                // and the caller sees no exception.
                Store.Log("store.log", "settings.json yozilmadi: " + e.Message);
            }
        }

        /// <summary>
        /// Walks every segment except the last and returns the object that holds the final key. For
        /// example, "notify.warn" yields the notify object.
        /// </summary>
        static JObj Leaf(JObj root, string[] parts)
        {
            var o = root;
            for (int i = 0; i < parts.Length - 1; i++) o = o.Child(parts[i]);
            return o;
        }

        /// <summary>
        /// A missing intermediate object returns the default, so reads never create structure.
        /// </summary>
        public static bool GetBool(string path, bool def)
        {
            var o = Load();
            var parts = path.Split('.');
            for (int i = 0; i < parts.Length - 1; i++)
            {
                o = o.Obj(parts[i]);
                if (o == null) return def;
            }
            return o.Bool(parts[parts.Length - 1], def);
        }

        public static void SetBool(string path, bool value)
        {
            var parts = path.Split('.');
            Change(root => { Leaf(root, parts)[parts[parts.Length - 1]] = value; });
        }

        public static string GetStr(string key)
        {
            // The key is used literally at the top level, with no dot splitting.
            return Load().Str(key);
        }

        public static string GetPath(string path, string def)
        {
            var o = Load();
            var parts = path.Split('.');
            for (int i = 0; i < parts.Length - 1; i++)
            {
                o = o.Obj(parts[i]);
                if (o == null) return def;
            }
            var s = o.Str(parts[parts.Length - 1]);
            // An empty string is treated like a missing value and yields def.
            return string.IsNullOrEmpty(s) ? def : s;
        }

        public static void SetPath(string path, string value)
        {
            var parts = path.Split('.');
            Change(root => { Leaf(root, parts)[parts[parts.Length - 1]] = value; });
        }

        public static void SetStr(string key, string value)
        {
            // The key is stored literally at the top level, so it can be read with GetStr but not
            // as a dotted path.
            Change(root => { root[key] = value; });
        }

        public static bool Exists { get { return File.Exists(FilePath); } }

        public static string Language
        {
            get
            {
                // The environment variable overrides the saved language, which overrides the
                // system default.
                var env = Environment.GetEnvironmentVariable("AI_SWITCH_LANG");
                if (!string.IsNullOrEmpty(env)) return env;
                var s = GetStr("language");
                if (!string.IsNullOrEmpty(s)) return s;
                return L.SystemDefault();
            }
            set { SetStr("language", value); }
        }

        public static bool TaskbarWidget
        {
            get { return GetBool("widget", true); }
            set { SetBool("widget", value); }
        }

        public static string UsageSource
        {
            get { return GetPath(UsageSourceKey, "server") == "local" ? "local" : "server"; }
        }

        public static bool UsageLocal { get { return UsageSource == "local"; } }

        /// <summary>
        /// True once any non-empty value is stored, even one UsageSource does not recognise.
        /// </summary>
        public static bool UsageChosen { get { return GetPath(UsageSourceKey, "") != ""; } }

        public static bool AutoSwitch(string pid)
        {
            return GetBool("autoSwitch." + pid, false);
        }

        public static void SetAutoSwitch(string pid, bool on)
        {
            SetBool("autoSwitch." + pid, on);
        }

        public static string AutoSwitchWarning
        {
            get
            {
                return L.T("Avtomatik o'tish limit tugaganda akkauntni sizdan so'ramasdan almashtiradi. Ba'zi xizmatlarning foydalanish shartlari limitni chetlab o'tish uchun bir nechta akkaunt ishlatishni taqiqlaydi; oqibati (jumladan akkaunt cheklanishi) uchun javobgarlik sizda. Faqat o'zingizga tegishli va shunday ishlatishga ruxsat etilgan akkauntlar bilan yoqing.");
            }
        }

        public static bool Notify(string kind)
        {
            // Every notification kind is on unless it is explicitly disabled.
            return GetBool("notify." + kind, true);
        }

        public static void SetNotify(string kind, bool on)
        {
            SetBool("notify." + kind, on);
        }

        // Kamayish tartibida: eng yuqori chegara birinchi.
        public static int[] Thresholds
        {
            // An invalid stored list silently falls back to the default.
            get { return ParseThresholds(GetPath(AlertThresholds, DefaultThresholds)) ?? ParseThresholds(DefaultThresholds); }
        }

        public static int[] ParseThresholds(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return null;
            var list = new List<int>();
            foreach (var part in s.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int v;
                // A trailing percent sign is accepted, and any bad token rejects the whole list.
                // For example, "90%, 80" gives {90, 80}, while "85,40" gives null because 40 is
                // below 50.
                if (!int.TryParse(part.Trim().TrimEnd('%'), NumberStyles.Integer, CultureInfo.InvariantCulture, out v)) return null;
                if (v < 50 || v > 100) return null;
                if (!list.Contains(v)) list.Add(v);
            }
            // Between one and three distinct values are allowed after duplicates are dropped.
            if (list.Count < 1 || list.Count > 3) return null;
            list.Sort();
            // The list is sorted in descending order, which the warning loop in Notifier depends
            // on.
            list.Reverse();
            return list.ToArray();
        }

        public static string FormatThresholds(int[] th)
        {
            // The array is cloned so the caller's array is not reordered. Output is ascending, so
            // {90, 80} becomes "80,90".
            var a = (int[])th.Clone();
            Array.Sort(a);
            return string.Join(",", Array.ConvertAll(a, x => x.ToString(CultureInfo.InvariantCulture)));
        }

        // "22:00-07:30" ko'rinishida; daqiqalarda qaytadi.
        public static bool ParseQuiet(string s, out int from, out int to)
        {
            from = to = 0;
            if (string.IsNullOrWhiteSpace(s)) return false;
            var m = Regex.Match(s.Trim(), @"^(\d{1,2}):(\d{2})\s*-\s*(\d{1,2}):(\d{2})$");
            if (!m.Success) return false;
            int fh = int.Parse(m.Groups[1].Value), fm = int.Parse(m.Groups[2].Value);
            int th = int.Parse(m.Groups[3].Value), tm = int.Parse(m.Groups[4].Value);
            // Hours must be 0 to 23 and minutes 0 to 59. Equal start and end times are rejected
            // below.
            if (fh > 23 || th > 23 || fm > 59 || tm > 59) return false;
            // "22:00-07:30" gives from = 1320 and to = 450.
            from = fh * 60 + fm;
            to = th * 60 + tm;
            return from != to;
        }

        public static string FormatQuiet(int from, int to)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}-{2:00}:{3:00}", from / 60, from % 60, to / 60, to % 60);
        }

        // Yarim tundan o'tadigan oraliq ham hisobga olinadi.
        public static bool InQuiet(DateTime now)
        {
            int from, to;
            if (!ParseQuiet(GetPath(AlertQuiet, ""), out from, out to)) return false;
            int m = now.Hour * 60 + now.Minute;
            // from >= to marks a range that wraps past midnight. With 1320 to 450, 23:15 (1395) is
            // quiet and 07:30 (450) is not, because the end is exclusive.
            return from >= to ? m >= from || m < to : m >= from && m < to;
        }

        // Diskda himoyalangan holda saqlanadi.
        public static string Webhook
        {
            get
            {
                var s = GetPath(AlertWebhook, "");
                if (s == "") return null;
                // The stored value is protected text. If it cannot be unprotected, there is no
                // webhook.
                try { return Store.Unprotect(s); } catch { return null; }
            }
        }

        public static void SetWebhook(string url)
        {
            // An empty or null url clears the stored value.
            SetPath(AlertWebhook, string.IsNullOrEmpty(url) ? "" : Store.Protect(url));
        }

        public static string WebhookKind
        {
            get
            {
                var k = GetPath(AlertWebhookKind, "auto");
                // Any unrecognised kind reads as "auto".
                return k == "slack" || k == "discord" || k == "ntfy" ? k : "auto";
            }
        }

        public static bool HotkeyOn { get { return GetBool(HotkeyNext, false); } }

        public static KeyCombo NextCombo
        {
            // A stored combination that cannot be parsed falls back to Ctrl+Alt+N.
            get { return KeyCombo.Parse(GetPath(HotkeyNextKeys, "Ctrl+Alt+N")) ?? KeyCombo.Parse("Ctrl+Alt+N"); }
        }

        public static bool DefaultOf(string key)
        {
            // autoSwitch.* and hotkey.next default to off and other keys to on, matching the
            // defaults the accessors above pass to GetBool.
            return !key.StartsWith("autoSwitch.") && key != HotkeyNext;
        }

        public static bool WidgetCodex { get { return GetBool("taskbar.codex", true); } }

        /// <summary>
        /// These are the known boolean keys.
        /// </summary>
        public static readonly string[] Known =
        {
            "autoSwitch.claude", "autoSwitch.codex", "notify.warn", "notify.reset", "notify.login",
            "notify.renewal", "widget", "taskbar.codex", "hotkey.next", "channel.check"
        };
    }
}
