/*
 * The user's alias and colour for each account, kept in labels.json under Store.Home as
 * { pid: { name: { "text", "color" } } }. Apply puts them on a status snapshot and its journal
 * entries, which are the only places the UI reads them from.
 */
using System;
using System.IO;
using System.Linq;

namespace AISwitch
{
    internal static class Labels
    {
        /// <summary>The colour keys in swatch order; "" (no colour) is not one of them.</summary>
        public static readonly string[] Colors = { "blue", "green", "orange", "purple", "pink", "gray" };

        static string FilePath { get { return Path.Combine(Store.Home, "labels.json"); } }

        /// <summary>The canonical colour key, or null when the colour is not accepted.</summary>
        public static string NormColor(string s)
        {
            if (s == null) return null;
            s = s.Trim().ToLowerInvariant();
            if (s == "grey") s = "gray";
            return Colors.Contains(s) ? s : null;
        }

        /// <summary>Trimmed, without control characters, at most 24 characters; empty gives null.</summary>
        public static string NormName(string s)
        {
            if (s == null) return null;
            s = new string(s.Where(c => !char.IsControl(c)).ToArray()).Trim();
            if (s.Length > 24) s = s.Substring(0, 24).Trim();
            return s.Length == 0 ? null : s;
        }

        public static JObj Load()
        {
            return Json.TryParseObj(Store.ReadText(FilePath)) ?? new JObj();
        }

        public static void Get(JObj all, string pid, string name, out string text, out string color)
        {
            var e = all.Obj(pid) == null ? null : all.Obj(pid).Obj(name);
            text = e == null ? null : NormName(e.Str("text"));
            color = e == null ? null : NormColor(e.Str("color"));
        }

        /// <summary>A null part is left as it is; "" clears it. An entry with neither part is dropped.</summary>
        public static void Set(string pid, string name, string text, string color)
        {
            if (!string.IsNullOrEmpty(color) && NormColor(color) == null)
                throw new ArgumentException(L.F("Rang noto'g'ri: {0}. Mavjud: {1}", color, string.Join(", ", Colors)));
            Change(all =>
            {
                var e = all.Child(pid).Child(name);
                if (text != null) e["text"] = NormName(text) ?? "";
                if (color != null) e["color"] = NormColor(color) ?? "";
                if (string.IsNullOrEmpty(e.Str("text")) && string.IsNullOrEmpty(e.Str("color"))) all.Obj(pid).Remove(name);
            });
        }

        public static void Remove(string pid, string name)
        {
            Change(all => { if (all.Obj(pid) != null) all.Obj(pid).Remove(name); });
        }

        static void Change(Action<JObj> change)
        {
            using (Store.Guard("Labels." + Store.HomeKey, 10000))
            {
                // Only a missing file starts empty: one that cannot be read or parsed is not rewritten.
                var text = Store.ReadText(FilePath);
                var all = text == null ? new JObj() : Json.TryParseObj(text);
                if (all == null) throw new InvalidOperationException(L.F("Faylni o'qib bo'lmadi: {0}", FilePath));
                change(all);
                Store.WriteAtomic(FilePath, Json.Write(all, true));
            }
        }

        public static void Apply(AppStatus s)
        {
            var all = Load();
            Func<string, string, string> alias = (pid, name) =>
            {
                string t, c;
                if (pid == null || name == null) return null;
                Get(all, pid, name, out t, out c);
                return t;
            };
            foreach (var p in s.Providers)
                foreach (var a in p.Accounts)
                {
                    string t, c;
                    Get(all, p.Id, a.Name, out t, out c);
                    a.Alias = t;
                    a.Color = c;
                }
            foreach (var e in s.Events)
            {
                e.FromAlias = alias(e.Pid, e.From);
                e.ToAlias = alias(e.Pid, e.To);
                e.AccountAlias = alias(e.Pid, e.Account);
                e.NoteAlias = alias(e.Pid, e.Note);
            }
        }
    }
}
