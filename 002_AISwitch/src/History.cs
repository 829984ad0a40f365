/*
 * Records per-account quota percentages as JSON lines, one file per provider and account, and
 * reads or exports them. Append checks each reading against the file's last line under a shared
 * lock, writes it, then calls Prune to drop lines older than KeepDays. Read parses the file back
 * into HistPoint values within a day window. WriteCsv takes the history already attached to
 * accounts in an AppStatus, sorts it by time, provider and account, and writes CSV rows ending in
 * CRLF.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace AISwitch {
  internal static class History {
    public const int KeepDays = 31;
    public const string CsvHeader = "time,provider,account,email,session_pct,weekly_pct,model_pct,monthly_pct";

    static string PathOf(string pid, string name) { return Path.Combine(Store.Dir("history"), pid + "-" + name + ".jsonl"); }
    static readonly object gate = new object();
    public static void Append(string pid, string name, double tMs, double? s, double? w) { Append(pid, name, tMs, s, w, null); }
    public static void Append(string pid, string name, double tMs, double? s, double? w, double? m) { Append(pid, name, tMs, s, w, m, null); }
    public static void AppendMonthly(string pid, string name, double tMs, double? mo) { Append(pid, name, tMs, null, null, null, mo); }
    /// <summary>
    /// A reading is written only if it differs from the last line and is at least 60 s newer, or
    /// matches it and is at least 15 min newer. If the last line is at t0 with equal values, a
    /// reading at t0+600000 is dropped and one at t0+960000 is written. A changed reading 30 s
    /// later is dropped. Any reading older than the last line is dropped. Errors are swallowed.
    /// </summary>
    static void Append(string pid, string name, double tMs, double? s, double? w, double? m, double? mo) {
      if (!Store.ValidName(name) || (!s.HasValue && !w.HasValue && !m.HasValue && !mo.HasValue)) return;
      try {
        lock (gate) {
          var p = PathOf(pid, name);
          var last = LastLine(p);
          if (last != null) {
            double t0 = last.Num("t") ?? 0;
            // m is compared only when given, so calls without it don't count a stored m as a
            // change. s, w and mo must match exactly in presence, so a monthly-only reading
            // differs from a line holding s or w.
            bool same = Near(last.Num("s"), s) && Near(last.Num("w"), w) && (!m.HasValue || Near(last.Num("m"), m)) && Near(last.Num("mo"), mo);
            double age = tMs - t0;
            if (age < 0) return;
            if (same && age < 900000) return;
            if (!same && age < 60000) return;
          }
          var o = new JObj(); o["t"] = Math.Round(tMs);
          o["s"] = s.HasValue ? (object)Math.Round(s.Value, 1) : null;
          o["w"] = w.HasValue ? (object)Math.Round(w.Value, 1) : null;
          if (m.HasValue) o["m"] = Math.Round(m.Value, 1);
          if (mo.HasValue) o["mo"] = Math.Round(mo.Value, 1);
          File.AppendAllText(p, Json.Write(o, false) + "\n", Store.Utf8);
          Prune(p);
        }
      } catch { }
    }
    /// <summary>
    /// Two missing values count as equal and one missing counts as a change. Otherwise values under
    /// 0.5 apart match, so 41.0 and 41.4 match while 41.0 and 41.5 differ.
    /// </summary>
    static bool Near(double? a, double? b) {
      if (!a.HasValue || !b.HasValue) return a.HasValue == b.HasValue;
      return Math.Abs(a.Value - b.Value) < 0.5;
    }
    /// <summary>
    /// Reads only the final 512 bytes and takes the last non-empty line, so only a last line
    /// shorter than that is seen whole.
    /// </summary>
    static JObj LastLine(string path) {
      if (!File.Exists(path)) return null;
      using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
        long len = fs.Length;
        if (len == 0) return null;
        int n = (int)Math.Min(len, 512);
        fs.Seek(len - n, SeekOrigin.Begin);
        var buf = new byte[n];
        int read = fs.Read(buf, 0, n);
        var lines = Encoding.UTF8.GetString(buf, 0, read).Split('\n');
        var nonEmpty = new List<string>(); foreach (var l in lines) if (l.Trim() != "") nonEmpty.Add(l);
        return nonEmpty.Count > 0 ? Json.TryParseObj(nonEmpty[nonEmpty.Count - 1]) : null;
      }
    }
    /// <summary>
    /// Files under 4096 bytes are left alone. Append never writes a time older than the last line,
    /// so lines stay in time order. The first line is therefore the oldest, and the file is
    /// rewritten only when that line is past the cutoff. Lines that fail to parse are dropped in
    /// the rewrite.
    /// </summary>
    static void Prune(string path) {
      var fi = new FileInfo(path);
      if (fi.Length < 4096) return;
      var first = System.Linq.Enumerable.FirstOrDefault(File.ReadLines(path));
      var probe = Json.TryParseObj(first);
      double cut = Ts.NowMs - KeepDays * 86400000.0;
      if (probe == null || (probe.Num("t") ?? 0) >= cut) return;
      var kept = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(File.ReadAllLines(path), l => { var o = Json.TryParseObj(l); return o != null && (o.Num("t") ?? 0) >= cut; }));
      Store.WriteAtomic(path, string.Join("\n", kept) + (kept.Length > 0 ? "\n" : ""));
    }
    /// <summary>
    /// The window runs back from local now. Any read error returns the points parsed so far.
    /// </summary>
    public static List<HistPoint> Read(string pid, string name, int days) {
      var list = new List<HistPoint>();
      if (!Store.ValidName(name)) return list;
      var p = PathOf(pid, name);
      if (!File.Exists(p)) return list;
      DateTime cut = DateTime.Now.AddDays(-days);
      string txt;
      try {
        using (var fs = new FileStream(p, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) using (var sr = new StreamReader(fs, Encoding.UTF8)) txt = sr.ReadToEnd();
        foreach (var line in txt.Split('\n')) {
          var o = Json.TryParseObj(line); if (o == null) continue;
          var t = Ts.From(o["t"]); if (!t.HasValue || t.Value < cut) continue;
          list.Add(new HistPoint { T = t.Value, S = o.Num("s"), W = o.Num("w"), M = o.Num("m"), Mo = o.Num("mo") });
        }
      }
      catch { }
      return list;
    }

    class Row { public DateTime T; public string Pid; public string Name; public string Email; public HistPoint P; }

    /// <summary>
    /// Requires the history license before doing any work, and treats days as at least 1. Providers
    /// that aren't Ok are skipped, as is the "web" provider. Read-only accounts are kept only if
    /// some point has a monthly value. Returns the number of data rows written.
    /// </summary>
    public static int WriteCsv(AppStatus st, int days, TextWriter w) {
      License.Require("history");
      DateTime cut = DateTime.Now.AddDays(-Math.Max(1, days));
      var rows = new List<Row>();
      if (st != null) foreach (var prov in st.Providers) {
        if (!prov.Ok || prov.Id == "web") continue;
        foreach (var a in prov.Accounts) {
          if (a.History == null) continue;
          if (a.ReadOnly && !System.Linq.Enumerable.Any(a.History, h => h.Mo.HasValue)) continue;
          foreach (var h in a.History)
            if (h.T >= cut) rows.Add(new Row { T = h.T, Pid = prov.Id, Name = a.Name, Email = a.Email, P = h });
        }
      }
      rows = System.Linq.Enumerable.ToList(System.Linq.Enumerable.ThenBy(System.Linq.Enumerable.ThenBy(System.Linq.Enumerable.OrderBy(rows, r => r.T), r => r.Pid, StringComparer.Ordinal), r => r.Name, StringComparer.Ordinal));
      w.Write(CsvHeader + "\r\n");
      foreach (var r in rows)
        w.Write(string.Join(",", new[] { r.T.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture), Cell(r.Pid), Cell(r.Name), Cell(r.Email), Num(r.P.S), Num(r.P.W), Num(r.P.M), Num(r.P.Mo) }) + "\r\n");
      return rows.Count;
    }
    /// <summary>
    /// Creates the target directory if needed and overwrites the file as UTF-8 with a byte order
    /// mark.
    /// </summary>
    public static int WriteCsv(AppStatus st, int days, string path) {
      var dir = Path.GetDirectoryName(Path.GetFullPath(path)); if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
      using (var sw = new StreamWriter(path, false, new UTF8Encoding(true))) return WriteCsv(st, days, sw);
    }
    /// <summary>
    /// Rounds to one decimal and drops a trailing zero: 42.04 gives "42", 42.06 gives "42.1", and
    /// null gives an empty cell.
    /// </summary>
    static string Num(double? v) { return v.HasValue ? Math.Round(v.Value, 1).ToString("0.#", CultureInfo.InvariantCulture) : ""; }
    /// <summary>
    /// Quotes a value that contains a comma, quote, CR or LF, doubling inner quotes, so a"b becomes
    /// "a""b".
    /// </summary>
    static string Cell(string s) { if (string.IsNullOrEmpty(s)) return ""; return s.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? s : "\"" + s.Replace("\"", "\"\"") + "\""; }
  }
}
