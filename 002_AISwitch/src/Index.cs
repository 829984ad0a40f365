/*
 * The saved accounts of every provider, in index.json under Store.Home:
 * { "v": 1, "<pid>": { "active": name, "accounts": { name: meta, ... } } }. The order of the
 * accounts is the rotation order. A damaged file falls back to index.json.bak and is kept as
 * index.json.bad; Save writes both copies again. Changes go Load → edit → Save inside Lock().
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AISwitch
{
    internal class Index
    {
        private const int Format = 1;
        private readonly JObj root;

        /// <summary>True when Load read the backup copy because index.json was damaged.</summary>
        public bool Recovered;

        private Index(JObj root) { this.root = root; }

        static string FilePath { get { return Path.Combine(Store.Home, "index.json"); } }
        static string BackupPath { get { return FilePath + ".bak"; } }

        public static IDisposable Lock() { return Store.Guard("Index." + Store.HomeKey, 60000); }

        /// <summary>Never null: a missing file is an empty list.</summary>
        public static Index Load()
        {
            var text = Store.ReadText(FilePath);
            var o = Json.TryParseObj(text);
            bool recovered = false;
            if (o == null && text != null)
            {
                o = Json.TryParseObj(Store.ReadText(BackupPath));
                if (o == null) throw new InvalidDataException(L.F("Akkauntlar ro'yxati buzilgan va zaxira nusxasi yo'q: {0}. Saqlangan login'lar joyida turibdi (providers papkasi).", FilePath));
                Store.KeepBad(FilePath);
                Store.Log("store.log", "index.json buzilgan - zaxira nusxadan olindi");
                recovered = true;
            }
            o = o ?? new JObj { { "v", (double)Format } };
            var v = o.Num("v");
            if (v != null && v.Value > Format)
                throw new InvalidDataException(L.T("Akkauntlar ro'yxati AI Switch'ning yangiroq versiyasida yaratilgan. Ilovani yangilang."));
            return new Index(o) { Recovered = recovered };
        }

        public void Save()
        {
            root["v"] = (double)Format;
            var json = Json.Write(root, true);
            Store.WriteAtomic(FilePath, json);
            try { Store.WriteAtomic(BackupPath, json); } catch { }
            Recovered = false;
        }

        private JObj Accounts(string pid) { var p = root.Obj(pid); return p == null ? null : p.Obj("accounts"); }

        public List<string> Names(string pid)
        {
            var a = Accounts(pid);
            return a == null ? new List<string>() : a.Keys.ToList();
        }

        public bool Has(string pid, string name) { var a = Accounts(pid); return a != null && name != null && a.Has(name); }
        public JObj Get(string pid, string name) { var a = Accounts(pid); return a == null || name == null ? null : a.Obj(name); }

        /// <summary>Replaces the whole entry; a new name goes to the end.</summary>
        public void Set(string pid, string name, JObj meta) { root.Child(pid).Child("accounts")[name] = meta ?? new JObj(); }

        public void Remove(string pid, string name)
        {
            var a = Accounts(pid);
            if (a != null) a.Remove(name);
            if (Active(pid) == name) root.Obj(pid).Remove("active");
        }

        public string Active(string pid) { var p = root.Obj(pid); return p == null ? null : p.Str("active"); }
        public void SetActive(string pid, string name) { root.Child(pid)["active"] = name; }

        /// <summary>Stamps the switch time on the active account's entry.</summary>
        public void MarkSwitched(string pid)
        {
            var m = Get(pid, Active(pid));
            if (m != null) m["switchedAt"] = DateTime.Now.ToString("o");
        }

        public DateTime? SwitchedAt(string pid)
        {
            var m = Get(pid, Active(pid));
            return m == null ? null : Ts.From(m["switchedAt"]);
        }

        /// <summary>The first name whose meta field equals value; null for an empty value.</summary>
        public string FindBy(string pid, string field, string value)
        {
            if (string.IsNullOrEmpty(value)) return null;
            return Names(pid).FirstOrDefault(n => Get(pid, n).Str(field) == value);
        }
    }
}
