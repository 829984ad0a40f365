/*
 * Keeps an append-only JSON-lines log of account events and turns its entries back into display
 * text. Write and Add serialize an entry and append it under a process-wide lock with retries;
 * Prune then drops lines older than 60 days and keeps at most 2000. Read loads the entries since a
 * given time, tolerating concurrent writers, and returns them newest first. Describe builds one
 * localized sentence per entry kind, preferring the alias fields when they are set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AISwitch
{
    // Log of switches/limits: ~\.ai-switch\events\journal.jsonl - one JSON object per line.
    // Records who, when and to what state an account was switched, hit a limit or was reset.
    internal class JournalEntry
    {
        /// <summary>
        /// Add stores this as Unix milliseconds; the alias fields below are never written to the
        /// file, only the raw names are.
        /// </summary>
        public DateTime T;
        public string Pid, Kind, From, To, Account, Note;
        // Display names; when set they are shown instead of the raw names.
        public string FromAlias, ToAlias, AccountAlias, NoteAlias;
    }

    internal static class Journal
    {
        /// <summary>
        /// Serializes appends and pruning within this process only; other processes are handled by
        /// the append retries and the shared read mode.
        /// </summary>
        private static readonly object gate = new object();
        private const int KeepDays = 60;
        private const int MaxLines = 2000;
        /// <summary>
        /// Files under 4096 bytes are never pruned; at 300 KB or more the first-line check is
        /// skipped, so every append rewrites the file.
        /// </summary>
        private const long PruneBytes = 300 * 1024;   // smaller files are rewritten only once the oldest line expires

        private static string FilePath { get { return Path.Combine(Store.Dir("events"), "journal.jsonl"); } }

        public static void Write(string pid, string kind, string from, string to, string account, string note)
        {
            Add(new JournalEntry { T = DateTime.Now, Pid = pid, Kind = kind, From = from, To = to, Account = account, Note = note });
        }

        // Appends one line (retrying while the file is busy) and prunes old lines.
        public static void Add(JournalEntry e)
        {
            // Entries without a kind are dropped, just as Read skips such lines.
            if (e == null || string.IsNullOrEmpty(e.Kind)) return;
            var o = new JObj();
            // Stored as a double of Unix milliseconds, the same scale as the Ts.NowMs cutoff in
            // Prune.
            o["t"] = (double)new DateTimeOffset(e.T).ToUnixTimeMilliseconds();
            o["pid"] = e.Pid;
            o["kind"] = e.Kind;
            // Null fields are left out instead of being written as null; pid is always written.
            if (e.From != null) o["from"] = e.From;
            if (e.To != null) o["to"] = e.To;
            if (e.Account != null) o["account"] = e.Account;
            if (e.Note != null) o["note"] = e.Note;
            string line = Json.Write(o, false) + "\n";

            lock (gate)
            {
                try
                {
                    string path = FilePath;
                    // Up to 10 attempts 50 ms apart while the file is busy; if all fail, the loop
                    // ends without writing and Prune still runs.
                    for (int i = 0; i < 10; i++)
                    {
                        try { File.AppendAllText(path, line, Store.Utf8); break; }
                        catch (IOException) { System.Threading.Thread.Sleep(50); }
                    }
                    Prune(path);
                }
                catch { }
            }
        }

        private static void Prune(string path)
        {
            var fi = new FileInfo(path);
            if (!fi.Exists || fi.Length < 4096) return;
            // Cutoff is now minus 60 days in milliseconds: 60 × 86,400,000 = 5,184,000,000 ms.
            double cut = Ts.NowMs - (double)KeepDays * 86400 * 1000;
            if (fi.Length < PruneBytes)
            {
                // Only the first line is checked here; if it is still within the cutoff, the file
                // is left untouched.
                JObj first = Json.TryParseObj(File.ReadLines(path).FirstOrDefault());
                if (first != null && (first.Num("t") ?? 0) >= cut) return;
            }
            // Unparseable lines and lines without t (read as 0) are dropped along with expired
            // ones.
            List<string> keep = File.ReadAllLines(path)
                .Where(l => { var o = Json.TryParseObj(l); return o != null && (o.Num("t") ?? 0) >= cut; })
                .ToList();
            // Keeps the last 2000 lines in file order, e.g. 2,350 surviving lines lose their first
            // 350.
            if (keep.Count > MaxLines) keep = keep.Skip(keep.Count - MaxLines).ToList();
            // An empty result leaves an empty file rather than a lone newline.
            Store.WriteAtomic(path, string.Join("\n", keep) + (keep.Count > 0 ? "\n" : ""));
        }

        public static List<JournalEntry> Read(DateTime from)
        {
            var list = new List<JournalEntry>();
            try
            {
                string path = FilePath;
                if (!File.Exists(path)) return list;
                // FileShare.ReadWrite|Delete - other processes may be appending to the file or
                // replacing it (Prune) while it is read.
                string text;
                using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                using (var r = new StreamReader(fs, System.Text.Encoding.UTF8))
                    text = r.ReadToEnd();
                // A half-written last line fails to parse and is skipped, like any other bad line.
                foreach (string line in text.Split('\n'))
                {
                    JObj o = Json.TryParseObj(line);
                    if (o == null) continue;
                    DateTime? t = Ts.From(o["t"]);
                    // Entries older than from, or without a readable time, are skipped.
                    if (t == null || t < from) continue;
                    string kind = o.Str("kind");
                    if (string.IsNullOrEmpty(kind)) continue;
                    list.Add(new JournalEntry
                    {
                        T = t.Value, Pid = o.Str("pid"), Kind = kind,
                        From = o.Str("from"), To = o.Str("to"), Account = o.Str("account"), Note = o.Str("note"),
                    });
                }
            }
            catch { }
            // Newest first; the original index breaks ties, so of two entries with the same time
            // the later line comes first.
            return list.Select((e, i) => new { e, i })
                .OrderByDescending(x => x.e.T).ThenByDescending(x => x.i)
                .Select(x => x.e).ToList();
        }

        private static string Who(string pid)
        {
            switch (pid)
            {
                case "claude": return "Claude";
                case "codex": return "Codex";
                case "copilot": return "Copilot";
                case "cursor": return "Cursor";
                case "web": return L.T("Veb");
                // Unknown ids are shown as they are, and a null id as "?".
                default: return pid ?? "?";
            }
        }

        // Note is "kind" or "kind:label"; the label comes from Fmt.Label, lower-cased for
        // "session" and "weekly".
        private static string WindowLabel(string note)
        {
            string kind, rest;
            if (string.IsNullOrEmpty(note)) return L.T("limit");
            int i = note.IndexOf(':');
            kind = i < 0 ? note : note.Substring(0, i);
            rest = i < 0 ? null : note.Substring(i + 1);
            // For example "weekly:X" gives kind weekly with label X, while plain "session" passes
            // a null label; Fmt.Label decides the text and session/weekly results are then
            // lower-cased.
            string label = Fmt.Label(new Win { Kind = kind, Label = string.IsNullOrEmpty(rest) ? null : rest });
            return kind == "session" || kind == "weekly" ? label.ToLowerInvariant() : label;
        }

        private static string N(string name, string alias) { return string.IsNullOrEmpty(alias) ? name : alias; }

        public static string Describe(JournalEntry e)
        {
            // A null name with no alias falls back to "?".
            string who = Who(e.Pid), acct = N(e.Account, e.AccountAlias) ?? "?", fromN = N(e.From, e.FromAlias) ?? "?", toN = N(e.To, e.ToAlias) ?? "?";
            switch (e.Kind)
            {
                case "switch": return L.F("{0}: {1} → {2}", who, fromN, toN);
                case "auto":
                    // The window shown prefers the note, then the account, then the from name.
                    return L.F("{0}: {1} → {2} (avtomatik, {3} limitda)", who, fromN, toN, N(e.Note, e.NoteAlias) ?? N(e.Account, e.AccountAlias) ?? fromN);
                case "limit":
                {
                    // Web entries put a colon after the source, other sources put the account
                    // straight after it; add and remove follow the same pattern.
                    string s = e.Pid == "web" ? L.F("{0}: {1} limitga tushdi", who, acct) : L.F("{0} {1} limitga tushdi", who, acct);
                    // Any note except the value codex is appended through Fmt.Surface.
                    if (!string.IsNullOrEmpty(e.Note) && e.Note != "codex") s += " · " + Fmt.Surface(e.Note);
                    return s;
                }
                case "reset": return L.F("{0} {1}: {2} limit tiklandi", who, acct, WindowLabel(e.Note));
                case "add": return e.Pid == "web" ? L.F("{0}: {1} qo'shildi", who, acct) : L.F("{0} {1} qo'shildi", who, acct);
                case "remove": return e.Pid == "web" ? L.F("{0}: {1} o'chirildi", who, acct) : L.F("{0} {1} o'chirildi", who, acct);
                // Unknown kinds fall back to the source, the raw kind and the account.
                default: return who + " " + e.Kind + " " + acct;
            }
        }
    }
}
