/*
 * Turns each account's usage history, which holds time-stamped session (S) and weekly (W)
 * percentages, into statistics and plan advice. For builds one AccountStats from a history and the
 * journal's limit events. It takes averages and peaks inside a day window, weekly peaks over four
 * weeks and time at the limit, then passes the 28-day figures to Advise, which places NormPlan's
 * result on a per-provider tier ladder. The two Heatmap methods add up session growth by weekday
 * and hour, and Top picks the busiest cells. Every window here is measured from Now, which uses
 * NowOverride when it is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AISwitch
{
    internal static class Analytics
    {
        /// <summary>
        /// A sample counts as at the limit when either of its percentages reaches this value.
        /// </summary>
        public const double FullPct = 99.5;

        /// <summary>
        /// A single full sample adds at most this many minutes to AtLimit, so a long gap between
        /// samples is not counted as time at the limit.
        /// </summary>
        public const int GapMinutes = 15;

        public static DateTime? NowOverride;
        public static DateTime Now { get { return NowOverride ?? DateTime.Now; } }

        public static double[,] Heatmap(IEnumerable<List<HistPoint>> series, DateTime from)
        {
            double[,] m = new double[7, 24];
            foreach (List<HistPoint> pts in series)
            {
                if (pts == null) continue;
                HistPoint prev = null;
                foreach (HistPoint p in pts.OrderBy(delegate (HistPoint x) { return x.T; }))
                {
                    // Only rises in session percentage between samples at most 5 hours apart
                    // count; drops and long gaps add nothing. Example: 20 at 10:00 then 35 at
                    // 10:15 adds 15 to that weekday's 10 o'clock cell. Only the later sample has
                    // to be at or after from.
                    if (prev != null && p.T >= from
                        && prev.S.HasValue && p.S.HasValue && p.S.Value > prev.S.Value
                        && (p.T - prev.T).TotalHours <= 5)
                        m[Day(p.T), p.T.Hour] += p.S.Value - prev.S.Value;
                    prev = p;
                }
            }
            return m;
        }

        public static int Day(DateTime t)
        {
            // Shifts DayOfWeek so that Monday is 0: Sunday (0) gives 6 and Monday (1) gives 0.
            return ((int)t.DayOfWeek + 6) % 7; // 0 = Du ... 6 = Ya (DayOfWeek yakshanba=0)
        }

        static bool Full(HistPoint p)
        {
            // A missing value counts as 0, so one known percentage at FullPct is enough.
            return (p.S ?? 0) >= FullPct || (p.W ?? 0) >= FullPct;
        }

        public static TimeSpan AtLimit(List<HistPoint> pts, DateTime from)
        {
            double min = 0;
            List<HistPoint> all = (pts ?? new List<HistPoint>())
                .OrderBy(delegate (HistPoint x) { return x.T; }).ToList();
            for (int i = 0; i + 1 < all.Count; i++)
            {
                HistPoint p = all[i];
                if (p.T < from || !Full(p)) continue;
                double gap = (all[i + 1].T - p.T).TotalMinutes;
                // Example: a full sample at 10:00 followed by one at 10:40 adds 15 minutes, and
                // one followed at 10:05 adds 5. The final sample never adds anything because it
                // has no successor.
                if (gap > 0) min += Math.Min(GapMinutes, gap);
            }
            return TimeSpan.FromMinutes(min);
        }

        public static List<double?> WeeklyPeaks(List<HistPoint> pts, DateTime now, int weeks)
        {
            List<double?> o = new List<double?>();
            // Counts k down, so the list runs oldest week first; week k covers (now-7(k+1) days,
            // now-7k days], and a week without any weekly value gives null.
            for (int k = weeks - 1; k >= 0; k--)
            {
                DateTime b = now.AddDays(-7 * k);
                DateTime a = b.AddDays(-7);
                double? best = null;
                foreach (HistPoint p in pts ?? new List<HistPoint>())
                    if (p.T > a && p.T <= b && p.W.HasValue && (best == null || p.W.Value > best.Value))
                        best = p.W.Value;
                o.Add(best);
            }
            return o;
        }

        public static string NormPlan(string pid, string plan)
        {
            if (string.IsNullOrEmpty(plan)) return null;
            string p = plan.ToLowerInvariant();
            // Order matters: team-like and free names are checked before tier words, and for
            // claude 20x comes before max because a Max 20x name also contains max.
            if (p.Contains("team") || p.Contains("enterprise") || p.Contains("business") || p.Contains("edu")) return "team";
            if (p.Contains("free")) return "free";
            if (pid == "claude")
            {
                if (p.Contains("20x")) return "Max 20x";
                if (p.Contains("5x") || p.Contains("max")) return "Max 5x";
                if (p.Contains("pro")) return "Pro";
                return null;
            }
            if (pid == "codex")
            {
                if (p.Contains("pro")) return "Pro";
                if (p.Contains("plus")) return "Plus";
                return null;
            }
            return null;
        }

        public static Advice Advise(string pid, string plan, List<double?> peaks, int hits, TimeSpan atLimit, bool enoughData)
        {
            string[] tiers;
            // Index-aligned with tiers; entry 0 is never read because the lowest tier is never
            // advised down.
            double[] down; // pastga tushish chegarasi (shu foizgacha yetsa ham yetadi)
            if (pid == "claude") { tiers = ClaudeTiers; down = ClaudeDown; }
            else if (pid == "codex") { tiers = CodexTiers; down = CodexDown; }
            else return new Advice { Kind = "unknown", Text = L.T("Bu xizmat uchun tarif tavsiyasi yo'q") };
            if (!enoughData)
                return new Advice { Kind = "unknown", Text = L.T("Tavsiya uchun kamida 1 haftalik tarix kerak") };
            string norm = NormPlan(pid, plan);
            if (norm == "team")
                return new Advice { Kind = "ok", Text = L.T("Jamoa tarifi: limitlarni tashkilot boshqaradi") };
            // Free becomes -1. Every other non-null NormPlan result is a tier name of the same
            // provider, so IndexOf finds it.
            int idx = norm == "free" ? -1 : Array.IndexOf(tiers, norm);
            if (norm == null)
                return new Advice { Kind = "unknown", Text = L.T("Tarif aniqlanmadi - tavsiya yo'q") };

            List<double> xs = peaks.Where(delegate (double? x) { return x != null; })
                .Select(delegate (double? x) { return x.Value; }).ToList();
            double avgPeak = xs.Count > 0 ? xs.Average() : 0;
            double maxPeak = xs.Count > 0 ? xs.Max() : 0;
            // Upgrade pressure means 3 or more hits, 3 or more hours at the limit, or at least two
            // weekly peaks that average 90% or more.
            bool needUp = hits >= 3 || atLimit.TotalHours >= 3
                          || (xs.Count >= 2 && avgPeak >= 90);

            // A free plan is always pointed at the lowest paid tier, whatever the usage.
            if (idx < 0) // Free
                return new Advice { Kind = "up", Target = tiers[0], Text = L.F("Bepul tarif: muntazam ishlatsangiz {0} tarifi kerak bo'ladi (taxminiy)", tiers[0]) };
            if (needUp)
            {
                if (idx + 1 >= tiers.Length)
                    return new Advice { Kind = "top", Text = L.T("Eng yuqori tarif va limit yetmayapti: ikkinchi akkaunt yordam beradi") };
                // The reason follows the same order as needUp: hits first, then time at the limit,
                // then average peak.
                string why = hits >= 3 ? L.F("4 haftada limitga {0} marta urildingiz", hits)
                          : atLimit.TotalHours >= 3 ? L.F("limitda {0} o'tdi", Duration(atLimit))
                          : L.F("haftalik limit o'rtacha {0}% gacha to'ladi", Math.Round(avgPeak));
                return new Advice { Kind = "up", Target = tiers[idx + 1], Text = L.F("{0}: {1} tarifi yetishi mumkin (taxminiy)", Cap(why), tiers[idx + 1]) };
            }
            // A downgrade needs a lower tier, two weekly peaks, no hits and every peak below the
            // current tier's threshold. Example: Claude Max 20x (idx 2) with peaks 10, 12 and 15
            // stays under 18, so Max 5x is suggested.
            if (idx > 0 && xs.Count >= 2 && hits == 0 && maxPeak < down[idx])
                return new Advice { Kind = "down", Target = tiers[idx - 1], Text = L.F("Haftalik eng yuqori sarf {0}%: {1} tarifi ham yetishi mumkin (taxminiy)", Math.Round(maxPeak), tiers[idx - 1]) };
            return new Advice { Kind = "ok", Text = L.T("Hozirgi tarif sarfingizga mos") };
        }

        static string Cap(string s) { return string.IsNullOrEmpty(s) ? s : char.ToUpper(s[0]) + s.Substring(1); }
        public static string Duration(TimeSpan t)
        {
            // Hours come from TotalHours, so whole days stay counted as hours; 90 minutes gives 1
            // soat 30 daq and 45 minutes gives 45 daq.
            int h = (int)t.TotalHours, m = t.Minutes;
            if (h == 0) return L.F("{0} daq", m);
            return m == 0 ? L.F("{0} soat", h) : L.F("{0} soat {1} daq", h, m);
        }

        // Bitta akkaunt uchun ko'rsatkichlar (limitga urilishlar - journal'dan)
        public static AccountStats For(ProviderStatus ps, Account a, IEnumerable<JournalEntry> events, int days)
        {
            DateTime now = Now, from = now.AddDays(-days);
            // Averages and peaks use only samples inside the days window. First, WeeklyPeaks and
            // the advice inputs use the whole sorted history.
            List<HistPoint> all = (a.History ?? new List<HistPoint>())
                .OrderBy(delegate (HistPoint x) { return x.T; }).ToList();
            List<HistPoint> win = all.Where(delegate (HistPoint x) { return x.T >= from; }).ToList();
            AccountStats s = new AccountStats
            {
                Pid = ps.Id, Name = a.Name, Display = a.Display, Plan = a.Plan,
                Samples = win.Count,
            };
            if (all.Count > 0) s.First = all[0].T;
            List<double> ss = win.Where(delegate (HistPoint x) { return x.S != null; })
                .Select(delegate (HistPoint x) { return x.S.Value; }).ToList();
            if (ss.Count > 0) { s.AvgSession = ss.Average(); s.PeakSession = ss.Max(); }
            List<double> ws = win.Where(delegate (HistPoint x) { return x.W != null; })
                .Select(delegate (HistPoint x) { return x.W.Value; }).ToList();
            if (ws.Count > 0) s.PeakWeekly = ws.Max();
            s.WeeklyPeaks = WeeklyPeaks(all, now, 4);
            // This figure covers the days window, while the advice gets its own 28-day figure.
            s.AtLimit = AtLimit(all, from);

            DateTime four = now.AddDays(-28);
            List<JournalEntry> hits = (events ?? Enumerable.Empty<JournalEntry>())
                .Where(delegate (JournalEntry e) { return e.Kind == "limit" && e.Pid == ps.Id && e.Account == a.Name; }).ToList();
            s.LimitHits = hits.Count(delegate (JournalEntry e) { return e.T >= from; });
            int fourHits = hits.Count(delegate (JournalEntry e) { return e.T >= four; });
            // Advice is given only when the oldest sample is at least 7 days old, whatever the
            // days window.
            bool enough = s.First != null && (now - s.First.Value).TotalDays >= 7;
            s.Advice = Advise(ps.Id, a.Plan, s.WeeklyPeaks, fourHits, AtLimit(all, four), enough);
            return s;
        }

        public static List<AccountStats> All(AppStatus st, int days)
        {
            List<AccountStats> o = new List<AccountStats>();
            if (st == null || !st.Ok) return o;
            // Skips the web, copilot and cursor providers, read-only accounts and accounts with no
            // history; a null or failed status gives an empty list.
            foreach (ProviderStatus ps in st.Providers)
                if (ps.Ok && ps.Id != "web" && ps.Id != "copilot" && ps.Id != "cursor")
                    foreach (Account a in ps.Accounts)
                        if (!a.ReadOnly && a.History != null && a.History.Count > 0)
                            o.Add(For(ps, a, st.Events, days));
            return o;
        }

        // Barcha imkonli akkauntlar bo'yicha yig'ilgan
        public static double[,] Heatmap(AppStatus st, int days)
        {
            List<List<HistPoint>> series = new List<List<HistPoint>>();
            // Only the web provider is left out here, so copilot and cursor histories do count in
            // the heatmap.
            if (st != null && st.Ok)
                foreach (ProviderStatus ps in st.Providers)
                    if (ps.Ok && ps.Id != "web")
                        foreach (Account a in ps.Accounts)
                            if (!a.ReadOnly && a.History != null)
                                series.Add(a.History);
            return Heatmap(series, Now.AddDays(-days));
        }

        public static List<Tuple<int, int, double>> Top(double[,] m, int k)
        {
            List<Tuple<int, int, double>> c = new List<Tuple<int, int, double>>();
            for (int d = 0; d < 7; d++)
                for (int h = 0; h < 24; h++)
                    if (m[d, h] > 0) c.Add(Tuple.Create(d, h, m[d, h]));
            // Only cells above zero are candidates, so fewer than k may come back; equal values
            // are ordered by day and then by hour.
            return c.OrderByDescending(delegate (Tuple<int, int, double> x) { return x.Item3; })
                    .ThenBy(delegate (Tuple<int, int, double> x) { return x.Item1; })
                    .ThenBy(delegate (Tuple<int, int, double> x) { return x.Item2; })
                    .Take(k).ToList();
        }

        public static string DayName(int d)
        {
            switch (d)
            {
                case 0: return L.T("Du");
                case 1: return L.T("Se");
                case 2: return L.T("Ch");
                case 3: return L.T("Pa");
                case 4: return L.T("Ju");
                case 5: return L.T("Sh");
                // Any value outside 0..5 gets the day-6 label.
                default: return L.T("Ya");
            }
        }

        static readonly string[] ClaudeTiers = { "Pro", "Max 5x", "Max 20x" };
        static readonly double[] ClaudeDown = { 0, 14, 18 };
        static readonly string[] CodexTiers = { "Plus", "Pro" };
        static readonly double[] CodexDown = { 0, 7 };
    }

    internal class Advice
    {
        /// <summary>
        /// Set by Advise to unknown, ok, up, down or top; Target is set only for up and down.
        /// </summary>
        public string Kind;
        public string Text;
        public string Target;
    }

    internal class AccountStats
    {
        public string Pid;
        public string Name;
        public string Display;
        public string Plan;
        public int Samples;
        public DateTime? First;
        public double? AvgSession;
        public double? PeakSession;
        public double? PeakWeekly;
        public TimeSpan AtLimit;
        /// <summary>
        /// Oldest week first; For fills in four entries.
        /// </summary>
        public List<double?> WeeklyPeaks = new List<double?>();
        public int LimitHits;        // oynada
        public Advice Advice;
    }
}
