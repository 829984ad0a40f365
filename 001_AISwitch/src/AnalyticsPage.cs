/*
 * Builds the analytics page, which has a period picker, an activity heatmap, one header per
 * provider followed by a stats row per account, and the subscription list with its monthly total
 * and next payment, plus the modal dialog that collects a new subscription. Apply fetches stats
 * and the heatmap for the chosen period, then grows or shrinks its cached headers and rows to
 * match the data and toggles visibility. Apply always ends with Sync, which does the same for
 * subscription rows and relays out. Build only arranges the cached controls, so it depends on
 * Apply having bound rows in the same grouped order it walks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace AISwitch
{
    // Tahlil sahifasi: davr tanlash (7/30 kun), faollik issiqlik xaritasi (soat×hafta kuni),
    // har akkaunt bo'yicha almashtirish/limit/auth hodisalari to'plami
    internal class AnalyticsPage : PageView
    {
        readonly TrayApp app;
        /// <summary>
        /// One header per provider id, kept across Apply calls so existing controls are reused and
        /// only retitled.
        /// </summary>
        readonly Dictionary<string, TextBlock> heads = new Dictionary<string, TextBlock>();
        /// <summary>
        /// Pool of stats rows, one per AccountStats, indexed in provider-grouped order.
        /// </summary>
        readonly List<StatsRow> rows = new List<StatsRow>();
        /// <summary>
        /// Pool of subscription rows; each row's Tag holds the Id of the subscription it currently
        /// shows.
        /// </summary>
        readonly List<ActionRow> subRows = new List<ActionRow>();
        readonly ChoiceRow chRange;
        readonly TextBlock capHeat, capSubs, empty, txtSubs;
        readonly HeatmapView heat;
        readonly ActionRow rowAddSub;
        /// <summary>
        /// Last bound status; null until Bind, which keeps the empty-history note hidden.
        /// </summary>
        AppStatus status;
        List<AccountStats> stats = new List<AccountStats>();
        /// <summary>
        /// Either "7d" or "30d"; Days treats anything but "30d" as 7.
        /// </summary>
        string range = "7d";

        public AnalyticsPage(TrayApp app, Theme t)
            : base(t)
        {
            this.app = app;
            PadX = 28; PadTop = 2; PadBottom = 24; MaxWidth = 900;
            // The array alternates stored value and shown label, so "7d" and "30d" are what gets
            // saved while only the labels are localized.
            chRange = new ChoiceRow(t, L.T("Davr"), new[] { "7d", L.T("7 kun"), "30d", L.T("30 kun") });
            capHeat = TextBlock.Header(t, L.T("Faollik"));
            capHeat.Sub = L.T("soat va hafta kuni bo'yicha");
            heat = new HeatmapView(t);
            empty = new TextBlock(t, L.T("Hali tarix yo'q. Limitlar kuzatila boshlagach, tahlil shu yerda ko'rinadi."), UI.F(10f), true)
            {
                Boxed = true, Glyph = "\uE9D2"
            };
            capSubs = TextBlock.Header(t, L.T("Obunalar"));
            txtSubs = new TextBlock(t, "", UI.F(9.5f), true) { Boxed = true, Glyph = "\uE8C7" };
            rowAddSub = new ActionRow(t, "\uE710", L.T("Obuna qo'shish"), L.F("Narx va keyingi to'lov sanasi: oylik jami hisoblanadi, {0} kun oldin eslatiladi", Subscriptions.RemindDays), L.T("Qo'shish"));
            rowAddSub.Btn.AccessibleName = L.T("Obuna qo'shish");
            foreach (Control c in new Control[] { chRange, capHeat, heat, capSubs, rowAddSub })
            {
                c.BackColor = t.Bg;
                Add(c, true);
            }
            // Added with the flag false; whether these two show is decided later by Want in Apply
            // and Sync.
            foreach (Control c in new Control[] { empty, txtSubs })
            {
                c.BackColor = t.Bg;
                Add(c, false);
            }
            // Picking a period persists it under analytics.range, so later Bind calls, which
            // reread settings, keep the choice.
            chRange.Picked += delegate(string v)
            {
                range = v;
                chRange.Value = v;
                Settings.SetPath("analytics.range", v);
                Apply();
            };
            rowAddSub.Btn.Click += delegate { app.AddSubscription(); };
            // BeforeStack switches the period picker to a stacked layout when it does not fit
            // width w.
            Blocks = Build; BeforeStack = delegate(int w) { chRange.Stacked = !chRange.Fits(w); };
            LoadPrefs();
        }

        public int Days { get { return range == "30d" ? 30 : 7; } }

        void LoadPrefs()
        {
            // A missing or unknown stored value falls back to "7d".
            range = Settings.GetPath("analytics.range", "7d") == "30d" ? "30d" : "7d";
            chRange.Value = range;
        }

        // Yig'ilgan bloklar: davr + issiqlik xaritasi, akkaunt bo'yicha raqamlar, keyin obunalar
        List<PageBlock> Build()
        {
            // Layout order: picker, empty note, heatmap caption and heatmap, then per provider its
            // header followed by its rows, then subscriptions.
            PageBlock head = new PageBlock(false).Add(chRange, empty, capHeat, heat);
            int si = 0;
            // GroupBy keeps first-seen key order and element order within a group, the same walk
            // Apply uses to bind rows, so rows[si] matches its header; the si check stops if the
            // pool is shorter than stats.
            foreach (IGrouping<string, AccountStats> grp in stats.GroupBy(delegate(AccountStats x) { return x.Pid; }))
            {
                TextBlock h;
                if (heads.TryGetValue(grp.Key, out h)) head.Add(h);
                foreach (AccountStats s in grp)
                    if (si < rows.Count) head.Add(rows[si++]);
            }
            head.Add(capSubs, txtSubs);
            // Subscription rows go in load order between the summary text and the add button.
            head.Items.AddRange(subRows);
            head.Add(rowAddSub);
            return new List<PageBlock> { head };
        }

        /// <summary>
        /// Rereads the saved period before recomputing, so the picker and Days match the stored
        /// setting.
        /// </summary>
        public void Bind(AppStatus st) { status = st; LoadPrefs(); Apply(); }

        void Apply()
        {
            stats = Analytics.All(status, Days);
            heat.Bind(Analytics.Heatmap(status, Days));
            // Distinct provider ids in first-seen order; headers for any other id are removed
            // below.
            List<string> keep = stats.Select(delegate(AccountStats x) { return x.Pid; }).Distinct().ToList();
            // Keys are copied with ToList so entries can be removed from the dictionary during the
            // loop.
            foreach (string k in heads.Keys.ToList())
                if (!keep.Contains(k)) { Drop(heads[k]); heads.Remove(k); }
            foreach (string pid in keep)
            {
                ProviderStatus pst = status == null ? null : status.Find(pid);
                // Without a matching provider status the raw id becomes the header text.
                string want = pst != null ? pst.Title : pid;
                TextBlock h;
                if (!heads.TryGetValue(pid, out h))
                {
                    h = TextBlock.Header(th, want);
                    h.BackColor = th.Bg;
                    heads[pid] = h;
                    Add(h, true);
                }
                if (h.Text != want) h.Text = want;
            }
            // Resizes the row pool to exactly stats.Count, trimming from the end; with 3 rows and
            // 5 stats two are added, with 5 rows and 2 stats the last three are dropped.
            while (rows.Count < stats.Count)
            {
                StatsRow r = new StatsRow(th) { BackColor = th.Bg };
                rows.Add(r);
                Add(r, true);
            }
            while (rows.Count > stats.Count)
            {
                StatsRow r = rows[rows.Count - 1];
                rows.RemoveAt(rows.Count - 1);
                Drop(r);
            }
            int i = 0;
            // Binding follows grouping, so stats [a1, b1, a2] fill rows as a1, a2, b1, matching
            // Build's header-then-rows order.
            foreach (IGrouping<string, AccountStats> grp in stats.GroupBy(delegate(AccountStats x) { return x.Pid; }))
                foreach (AccountStats s in grp)
                    rows[i++].Bind(s);
            bool has = stats.Count > 0;
            // The empty note needs a bound status and no stats; the heatmap and its caption need
            // at least one stat.
            Want(empty, status != null && !has);
            Want(capHeat, has);
            Want(heat, has);
            Sync();
        }

        // Obunalar va keyingi to'lov.
        public void Sync()
        {
            List<Sub> subs = Subscriptions.Load();
            DateTime today = DateTime.Today;
            while (subRows.Count < subs.Count)
            {
                ActionRow d = new ActionRow(th, "\uE8C7", "", "", L.T("O'chirish"))
                {
                    BackColor = th.Bg
                };
                // The delete handler reads Tag at click time, so a reused row removes whichever
                // subscription it currently shows; a null Tag does nothing.
                d.Btn.Click += delegate(object s, EventArgs e) { string id = d.Tag as string; if (id != null) app.RemoveSubscription(id); };
                subRows.Add(d);
                Add(d, true);
            }
            while (subRows.Count > subs.Count)
            {
                ActionRow d = subRows[subRows.Count - 1];
                subRows.RemoveAt(subRows.Count - 1);
                Drop(d);
            }
            // Tag is refreshed every pass; text and accessible names change only when title or
            // description differ, and the description depends on today, so it can change without
            // the data changing.
            for (int i = 0; i < subs.Count; i++)
            {
                ActionRow r = subRows[i];
                string title = Subscriptions.Title(subs[i]), desc = Subscriptions.Describe(subs[i], today);
                r.Tag = subs[i].Id;
                if (r.Title != title || r.Desc != desc)
                {
                    r.Title = title; r.Text = title;
                    r.AccessibleName = title;
                    r.Desc = desc; r.AccessibleDescription = desc;
                    r.Btn.AccessibleName = L.F("{0} obunasini o'chirish", title);
                    r.Invalidate();
                }
            }
            string txt = null;
            if (subs.Count > 0)
            {
                // MonthlyTotals yields one amount per key, each formatted with Money and joined
                // with " + ", so two currencies give two amounts rather than one converted sum.
                txt = L.F("Oyiga jami: {0}", string.Join(" + ", Subscriptions.MonthlyTotals(subs).Select(delegate(KeyValuePair<string, double> kv) { return Subscriptions.Money(kv.Value, kv.Key); })));
                // Picks the earliest next payment among subscriptions for which Next returns a
                // date; OrderBy is stable, so on equal dates the first in the list wins, and if
                // none has a date the second line is omitted.
                Tuple<Sub, DateTime?> next = subs.Select(delegate(Sub x) { return Tuple.Create(x, Subscriptions.Next(x, today)); }).Where(delegate(Tuple<Sub, DateTime?> x) { return x.Item2.HasValue; }).OrderBy(delegate(Tuple<Sub, DateTime?> x) { return x.Item2.Value; }).FirstOrDefault();
                if (next != null) txt += "\n" + L.F("Keyingi to'lov: {0} - {1}", When.Date(next.Item2.Value), Subscriptions.Title(next.Item1));
            }
            // With no subscriptions txt stays null and the summary is hidden rather than cleared.
            if (txt != null && txtSubs.Text != txt) txtSubs.Text = txt;
            Want(txtSubs, txt != null);
            Relayout();
        }
    }

    // Obuna qo'shish: xizmat, tarif, narx, valyuta, davr va keyingi to'lov sanasi
    internal static class SubDialog
    {
        /// <summary>
        /// Shows a modal form and returns the new subscription on confirm, or null on cancel,
        /// Escape or closing; plan prefills the plan field.
        /// </summary>
        public static Sub Ask(IWin32Window owner, Theme t, string plan)
        {
            using (Form f = new Form())
            {
                f.AutoScaleMode = AutoScaleMode.None;
                f.Font = UI.F(10f);
                f.Text = L.T("Obuna qo'shish");
                f.FormBorderStyle = FormBorderStyle.FixedDialog;
                f.MaximizeBox = false; f.MinimizeBox = false;
                // Without an owner the dialog gets its own taskbar entry and centers on screen.
                f.ShowInTaskbar = owner == null;
                f.StartPosition = owner != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
                f.BackColor = t.Bg;
                // Caption styling needs the window handle, so it waits for HandleCreated.
                f.HandleCreated += delegate { UI.Caption(f.Handle, t); };
                // Fields are laid out top-down with a running y; each add places a label, advances
                // by 22 scaled units, then places the field and advances by its height plus 10.
                int x = UI.D(24f), w = UI.D(400f), y = UI.D(18f);
                List<TextField> fields = new List<TextField>();
                Func<string, string, TextField> add = delegate(string label, string def)
                {
                    Label l = new Label { Text = label, Location = new Point(x, y), Size = new Size(w, UI.D(20f)), ForeColor = t.Muted, BackColor = t.Bg, Font = UI.F(9f) };
                    f.Controls.Add(l);
                    y += UI.D(22f);
                    TextField tb = new TextField(t) { Location = new Point(x, y), Size = new Size(w, TextField.H), BackColor = t.Bg };
                    tb.Box.Text = def ?? "";
                    f.Controls.Add(tb);
                    fields.Add(tb);
                    y += TextField.H + UI.D(10f);
                    return tb;
                };
                TextField fService = add(L.T("Xizmat (claude, codex, copilot, cursor yoki boshqa nom)"), "claude");
                TextField fPlan = add(L.T("Tarif (ixtiyoriy)"), plan ?? "");
                TextField fPrice = add(L.T("Narx, masalan 20 yoki 19.99"), "");
                TextField fCur = add(L.T("Valyuta: USD, EUR, UZS ..."), "USD");
                // Defaults to one month from today in the same invariant yyyy-MM-dd format that
                // submit parses.
                TextField fDate = add(L.T("Keyingi to'lov sanasi (YYYY-MM-DD, ixtiyoriy)"), DateTime.Today.AddMonths(1).ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
                ChoiceRow cycle = new ChoiceRow(t, L.T("Davr"), new[] { "monthly", L.T("Oylik"), "yearly", L.T("Yillik") });
                cycle.BackColor = t.Bg;
                cycle.Value = "monthly";
                // The picker does not update its own Value, so the handler stores the pick for
                // submit to read.
                cycle.Picked += delegate(string v) { cycle.Value = v; };
                int hh = cycle.HeightFor(w);
                cycle.SetBounds(x, y, w, hh);
                f.Controls.Add(cycle);
                y += hh + UI.D(8f);
                // Validation messages appear here and the form stays open for correction.
                Label err = new Label { Location = new Point(x, y), Size = new Size(w, UI.D(36f)), ForeColor = t.Red, BackColor = t.Bg, Font = UI.F(9f) };
                f.Controls.Add(err);
                y += UI.D(40f);
                PillButton ok = new PillButton(t, L.T("Qo'shish"), BtnKind.Accent) { BackColor = t.Bg };
                PillButton cancel = new PillButton(t, L.T("Bekor"), BtnKind.Standard) { BackColor = t.Bg, Raised = true };
                Size s1 = ok.Preferred(UI.D(30f)), s2 = cancel.Preferred(UI.D(30f));
                // Buttons are right-aligned: Add flush with the field edge, Cancel 10 scaled units
                // to its left.
                ok.SetBounds(x + w - s1.Width, y, s1.Width, s1.Height);
                cancel.SetBounds(ok.Left - UI.D(10f) - s2.Width, y, s2.Width, s2.Height);
                // Client height comes from the final y, so the form fits whatever the fields used.
                f.ClientSize = new Size(w + 2 * x, y + s1.Height + UI.D(20f));
                f.Controls.Add(ok);
                f.Controls.Add(cancel);
                Sub result = null;
                Action submit = delegate
                {
                    double price;
                    // A comma is turned into a dot before invariant parsing, so "19,99" reads as
                    // 19.99; range checks are left to Subscriptions.Validate.
                    if (!double.TryParse(fPrice.Box.Text.Trim().Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out price))
                    {
                        err.Text = L.T("Narx musbat son bo'lsin, masalan: 20, 19.99 yoki 250000");
                        return;
                    }
                    // Any cycle value other than "yearly" is stored as "monthly".
                    Sub s = new Sub
                    {
                        Service = fService.Box.Text.Trim(),
                        Plan = fPlan.Box.Text.Trim(),
                        Price = price,
                        Currency = fCur.Box.Text.Trim().ToUpperInvariant(),
                        Cycle = cycle.Value == "yearly" ? "yearly" : "monthly"
                    };
                    string st = fDate.Box.Text.Trim();
                    // An empty date leaves Renews unset; otherwise only the exact yyyy-MM-dd form
                    // is accepted.
                    if (st != "")
                    {
                        DateTime d;
                        if (!DateTime.TryParseExact(st, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out d))
                        {
                            err.Text = L.T("Sana: YYYY-MM-DD, masalan 2026-12-15");
                            return;
                        }
                        s.Renews = d;
                    }
                    // Validate returns a message to show, or null when the subscription can be
                    // saved.
                    string perr = Subscriptions.Validate(s);
                    if (perr != null) { err.Text = perr; return; }
                    // result is set before closing so the OK branch of ShowDialog returns it.
                    result = s;
                    f.DialogResult = DialogResult.OK;
                    f.Close();
                };
                ok.Click += delegate { submit(); };
                cancel.Click += delegate { f.DialogResult = DialogResult.Cancel; f.Close(); };
                // In every text field Enter submits and Escape cancels, with the key press
                // suppressed so the box does not receive it.
                foreach (TextField tf in fields)
                    tf.Box.KeyDown += delegate(object s, KeyEventArgs e)
                    {
                        if (e.KeyCode == Keys.Return) { e.SuppressKeyPress = true; submit(); }
                        else if (e.KeyCode == Keys.Escape) { e.SuppressKeyPress = true; f.DialogResult = DialogResult.Cancel; f.Close(); }
                    };
                // Price starts focused because it is the only field left blank by default.
                f.Shown += delegate { fPrice.Box.Focus(); };
                return f.ShowDialog(owner) == DialogResult.OK ? result : null;
            }
        }
    }
}
