/*
 * Builds a scrolling page that groups usage-limit charts under one header per provider, followed
 * by a capped list of recent events and a notice bar for export results. Bind takes a status
 * snapshot, filters providers and accounts into groups, and grows or shrinks pools of headers,
 * charts and event rows so existing controls are reused. Build then walks the same groups in the
 * same order to place each chart under its header. Metric and range choices are saved to settings
 * and reloaded on every Bind, while Apply pushes a changed choice to the existing charts without
 * regrouping.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace AISwitch {
    internal class HistoryPage : PageView {
        /// <summary>
        /// Upper bound on event rows; events in the period beyond this count are cut off by Take in
        /// BindEvents.
        /// </summary>
        const int MaxEvents = 50;
        readonly InfoBar ibExport;
        readonly ChoiceRow chMetric, chRange;
        readonly TextBlock empty, capEvents, noEvents;
        /// <summary>
        /// Keyed by provider Id and kept across binds, so a header is created once and dropped only
        /// when its provider leaves the groups.
        /// </summary>
        readonly Dictionary<string, TextBlock> heads = new Dictionary<string, TextBlock>();
        /// <summary>
        /// Chart pool indexed in the order Bind and Build walk groups and their accounts; after
        /// Bind its length equals the total account count.
        /// </summary>
        readonly List<HistoryChart> charts = new List<HistoryChart>();
        readonly List<EventRow> events = new List<EventRow>();
        /// <summary>
        /// Rebuilt on every Bind; Build depends on this order matching the chart indices.
        /// </summary>
        List<Tuple<ProviderStatus, List<Account>>> groups = new List<Tuple<ProviderStatus, List<Account>>>();
        AppStatus status;
        string exportPath;
        string metric = "both";
        string range = "7d";

        public HistoryPage(Theme t) : base(t) {
            PadX = 28; PadTop = 2; PadBottom = 24; MaxWidth = 900;

            ibExport  = new InfoBar(t);
            chMetric  = new ChoiceRow(t, L.T("Limit"), "session", L.T("5 soatlik"), "weekly", L.T("Haftalik"), "both", L.T("Ikkalasi"));
            chRange   = new ChoiceRow(t, L.T("Davr"), "24h", L.T("24 soat"), "7d", L.T("7 kun"), "30d", L.T("30 kun"));
            empty     = new TextBlock(t, L.T("Hali tarix yo'q. Limitlar kuzatila boshlagach, har bir akkauntning grafigi shu yerda ko'rinadi."),
                            UI.F(10f), true) { Boxed = true, Glyph = "\uE81C" };
            capEvents = TextBlock.Header(t, L.T("Hodisalar"));
            noEvents  = new TextBlock(t, L.T("Bu davrda hodisa yo'q"), UI.F(9.5f), true) { Boxed = true };

            foreach (Control c in new Control[] { chMetric, chRange, capEvents }) {
                c.BackColor = t.Bg; Add(c, true);
            }
            foreach (Control c in new Control[] { ibExport, empty, noEvents }) {
                c.BackColor = t.Bg; Add(c, false);
            }

            // The handler sets Value itself and saves the choice under history.metric, which
            // LoadPrefs reads back on the next Bind.
            chMetric.Picked += v => { metric = v; chMetric.Value = v; Settings.SetPath("history.metric", v); Apply(); };
            chRange.Picked  += v => { range = v; chRange.Value = v; Settings.SetPath("history.range", v); Apply(); };
            // Closing only hides the bar; exportPath keeps its value.
            ibExport.CloseClick  += delegate { Want(ibExport, false); Relayout(); };
            ibExport.ActionClick += delegate { OpenExportFolder(); };
            Blocks = Build;
            // Both choice rows stack together if either one fails to fit width w, so they never
            // mix layouts.
            BeforeStack = w => {
                bool stack = !chMetric.Fits(w) || !chRange.Fits(w);
                chMetric.Stacked = stack; chRange.Stacked = stack;
            };
            LoadPrefs();
        }

        /// <summary>
        /// Any range other than 24h or 30d maps to 168, e.g. 7d gives 168 and 30d gives 720.
        /// </summary>
        public int RangeHours {
            get { return range == "24h" ? 24 : range == "30d" ? 720 : 168; }
        }

        /// <summary>
        /// 24h gives 1, 7d gives 7, 30d gives 30.
        /// </summary>
        public int RangeDays {
            get { return Math.Max(1, RangeHours / 24); }
        }

        void LoadPrefs() {
            string m = Settings.GetPath("history.metric", "both");
            string r = Settings.GetPath("history.range", "7d");
            // Stored values outside the known keys fall back to both and 7d.
            metric = m == "session" || m == "weekly" ? m : "both";
            range = r == "24h" || r == "30d" ? r : "7d";
            chMetric.Value = metric;
            chRange.Value = range;
        }

        /// <summary>
        /// Charts are taken in sequence by the counter i, and the i &lt; charts.Count check keeps
        /// the index inside the pool. Which blocks are actually visible is decided elsewhere
        /// through Want.
        /// </summary>
        List<PageBlock> Build() {
            var a = new PageBlock(false).Add(ibExport, chMetric, chRange);
            int i = 0;
            foreach (var grp in groups) {
                TextBlock head;
                if (heads.TryGetValue(grp.Item1.Id, out head)) a.Add(head);
                foreach (Account acc in grp.Item2)
                    if (i < charts.Count) a.Add(charts[i++]);
            }
            a.Add(empty, capEvents);
            a.Items.AddRange(events);
            a.Add(noEvents);
            return new List<PageBlock> { a };
        }

        public void Bind(AppStatus st) {
            status = st;
            LoadPrefs();
            groups = new List<Tuple<ProviderStatus, List<Account>>>();
            // A null or failed status leaves groups empty, so every header and chart is dropped
            // below.
            if (st != null && st.Ok) {
                foreach (ProviderStatus ps in st.Providers) {
                    // Failed providers and the one with Id web are skipped; only accounts that are
                    // not read-only and pass HistoryChart.Has get a chart, and a provider left
                    // with none adds no group.
                    if (!ps.Ok || ps.Id == "web") continue;
                    List<Account> accs = ps.Accounts.Where(a => !a.ReadOnly && HistoryChart.Has(a)).ToList();
                    if (accs.Count > 0) groups.Add(Tuple.Create(ps, accs));
                }
            }

            // The keys are copied with ToList so heads can be changed while looping.
            foreach (string key in heads.Keys.ToList())
                if (!groups.Any(x => x.Item1.Id == key)) { Drop(heads[key]); heads.Remove(key); }
            foreach (var grp in groups) {
                TextBlock head;
                if (!heads.TryGetValue(grp.Item1.Id, out head)) {
                    head = TextBlock.Header(th, grp.Item1.Title);
                    head.BackColor = th.Bg;
                    heads[grp.Item1.Id] = head;
                    Add(head, true);
                }
                // A title is only reassigned when it differs.
                if (head.Text != grp.Item1.Title) head.Text = grp.Item1.Title;
            }

            // For two providers with 2 and 3 accounts, count is 5; the pool then grows, or shrinks
            // from the end, to exactly 5.
            int count = groups.Sum(x => x.Item2.Count);
            while (charts.Count < count) {
                var c = new HistoryChart(th) { BackColor = th.Bg, Solo = true };
                charts.Add(c); Add(c, true);
            }
            while (charts.Count > count) {
                var c = charts[charts.Count - 1];
                charts.RemoveAt(charts.Count - 1);
                Drop(c);
            }
            // Charts are handed out in group order, so a given chart control may show a different
            // account after a bind if the order shifts.
            int i = 0;
            foreach (var grp in groups)
                foreach (Account acc in grp.Item2) {
                    HistoryChart c = charts[i++];
                    c.Metric = metric;
                    c.RangeHours = RangeHours;
                    c.Bind(acc);
                }

            // The empty notice shows only when a status exists and no group qualified; with a null
            // status it stays hidden.
            Want(empty, st != null && groups.Count == 0);
            BindEvents();
            Relayout();
        }

        /// <summary>
        /// Only metric and range are pushed to existing charts; accounts are not rebound, but
        /// events are refiltered for the new range.
        /// </summary>
        void Apply() {
            foreach (HistoryChart c in charts) { c.Metric = metric; c.RangeHours = RangeHours; }
            BindEvents();
            Relayout();
        }

        void BindEvents() {
            // The window ends now, e.g. 24h keeps events whose T is within the last 24 hours; Take
            // runs after Where, so the first 50 in status.Events order within the window are kept.
            DateTime from = DateTime.Now.AddHours(-RangeHours);
            var all = status == null
                ? new List<JournalEntry>()
                : status.Events.Where(e => e.T >= from).Take(MaxEvents).ToList();
            while (events.Count < all.Count) {
                var r = new EventRow(th) { BackColor = th.Bg };
                events.Add(r); Add(r, true);
            }
            while (events.Count > all.Count) {
                var r = events[events.Count - 1];
                events.RemoveAt(events.Count - 1);
                Drop(r);
            }
            for (int i = 0; i < all.Count; i++) events[i].Bind(all[i]);
            // The caption and the no-events notice appear only once a status exists.
            Want(capEvents, status != null);
            Want(noEvents, status != null && all.Count == 0);
        }

        /// <summary>
        /// The path is kept for the folder action and shown with the row count in the bar.
        /// </summary>
        public void ShowExported(string path, int rows) {
            exportPath = path;
            ibExport.Set(Sev.Success, L.T("Tarix CSV ga saqlandi"),
                L.F("{0} qator · {1}", rows, path), L.T("Papkani ochish"), true);
            Want(ibExport, true);
            Relayout();
            Page.ScrollTo(0);
        }

        public void ShowExportError(string message) {
            // Clearing the path makes the folder action do nothing after a failed export.
            exportPath = null;
            ibExport.Set(Sev.Error, L.T("Eksport qilib bo'lmadi"), message, null, true);
            Want(ibExport, true);
            Relayout();
            Page.ScrollTo(0);
        }

        void OpenExportFolder() {
            if (string.IsNullOrEmpty(exportPath)) return;
            // Explorer opens with the file selected through /select, and the quotes keep paths
            // with spaces whole; any failure to start it is ignored.
            try { Process.Start(new ProcessStartInfo("explorer.exe", "/select,\"" + exportPath + "\"") { UseShellExecute = true }); }
            catch { }
        }
    }
}
