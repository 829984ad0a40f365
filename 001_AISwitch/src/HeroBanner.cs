/*
 * Builds an owner-drawn card that summarizes at most two providers' active accounts and offers up
 * to two account-switch buttons. Bind rebuilds the shared lists: parts (main provider first), fcs
 * (per-provider forecasts) and sugg (switch suggestions). It then sets accessible names, shows or
 * hides buttons and places them. OnPaint reads the same lists to draw the background, one DrawPart
 * per part and one suggestion row per entry in sugg. HeightFor reports the height the host should
 * give: the base area plus one row per suggestion. Bind must run before painting or sizing is
 * meaningful.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace AISwitch
{
    // Hero card: the main provider on the left (donut + percentage lines),
    // Codex on the right when it is a second active provider.
    internal class HeroBanner : Owned, ISized
    {
        /// <summary>
        /// Switches sizes, fonts and padding to their smaller values. Setting it does not re-place
        /// buttons or repaint by itself; the next Bind, resize or theme change does.
        /// </summary>
        public bool Compact;
        /// <summary>
        /// Raised with the provider Id and the target account Name of the suggestion behind the
        /// clicked button.
        /// </summary>
        public event Action<string, string> SwitchRequested;
        /// <summary>
        /// Zero, one or two providers; index 0 is always the main part and gets the wider column
        /// and larger fonts.
        /// </summary>
        private readonly List<ProviderStatus> parts = new List<ProviderStatus>();
        /// <summary>
        /// Keyed by provider Id. Each array holds the session forecast at index 0 and the weekly
        /// forecast at index 1, an order ResetLines depends on.
        /// </summary>
        private readonly Dictionary<string, FcResult[]> fcs = new Dictionary<string, FcResult[]>();
        /// <summary>
        /// At most one suggestion per part, so never more than two, matching btns. Suggestion i is
        /// drawn in strip row i and triggered by button i.
        /// </summary>
        private readonly List<Suggestion> sugg = new List<Suggestion>();
        private readonly PillButton[] btns = new PillButton[2];

        /// <summary>
        /// Both buttons are created once and kept; Bind only toggles visibility and accessible
        /// names.
        /// </summary>
        public HeroBanner(Theme t) : base(t)
        {
            AccessibleRole = AccessibleRole.Grouping;
            for (int i = 0; i < btns.Length; i++)
            {
                // k captures a per-iteration copy of i. The handler re-checks k against sugg.Count
                // because a later Bind can leave fewer suggestions than buttons.
                int k = i;
                var b = new PillButton(t, L.T("O'tish"), BtnKind.Accent) { Visible = false };
                b.Click += delegate { if (k < sugg.Count && SwitchRequested != null) SwitchRequested(sugg[k].Ps.Id, sugg[k].To.Name); };
                btns[i] = b;
                Controls.Add(b);
            }
        }
        public bool HasContent { get { return parts.Count > 0; } }
        /// <summary>
        /// Height of one suggestion strip row below the base area.
        /// </summary>
        private int RowH { get { return UI.D(Compact ? 32 : 40); } }
        /// <summary>
        /// Base area height, 16 taller when the main email needs its own line. Example, non-compact
        /// with one suggestion: 92 + 40 = 132 before scaling.
        /// </summary>
        private int BaseH(int w) { return UI.D(Compact ? 82 : 92) + (EmailOwnLine(w) ? UI.D(16) : 0); }
        public int HeightFor(int w) { return BaseH(w) + sugg.Count * RowH; }

        public void SetBusy(bool on)
        {
            // Disables the switch buttons while on is true; visibility is untouched.
            foreach (var b in btns) b.Enabled = !on;
        }

        // Main part: the first provider with a logged-in, writable account;
        // Codex is added as the second part when it isn't already the first.
        public void Bind(AppStatus st)
        {
            // Clearing all three lists first means a null or failed status leaves an empty card:
            // HasContent is false and all buttons are hidden.
            parts.Clear();
            fcs.Clear();
            sugg.Clear();
            if (st != null && st.Ok)
            {
                // Candidates exclude "web", monthly-metered providers, providers without an active
                // account, and providers whose active account is read-only.
                var prov = st.Providers.Where(p => p.Ok && p.Id != "web" && !Meter.Monthly(p.Id) && p.ActiveAccount != null && !p.ActiveAccount.ReadOnly).ToList();
                if (prov.Count > 0) parts.Add(prov[0]);
                // Codex is added only as a second part. When Codex is itself prov[0], nothing more
                // is added.
                var second = prov.FirstOrDefault(p => p.Id == "codex" && p != prov[0]);
                if (second != null) parts.Add(second);
            }
            foreach (var ps in parts)
            {
                var a = ps.ActiveAccount;
                // Forecasts are stored before Suggest and before ResetLines below, because
                // ResetLines reads fcs.
                fcs[ps.Id] = new FcResult[] { Forecast.Of(a, "session"), Forecast.Of(a, "weekly") };
                var to = Suggest(ps);
                if (to != null) sugg.Add(new Suggestion { Ps = ps, To = to });
            }
            var lines = new List<string>();
            foreach (var ps in parts)
            {
                var a = ps.ActiveAccount;
                var vals = Values(a);
                var rs = ResetLines(ps, true);
                // The reset part uses candidate index 1 when there are several, which is the
                // variant without the trailing parenthesis. Example: in limit with a known time,
                // the candidates are [full, time only, plain]; index 1 is the time-only text.
                lines.Add(Title(ps) + (vals.Count > 0 ? ", " + string.Join(", ", vals.Select(x => x.Item1 + " " + x.Item2)) : "") + (rs.Count > 0 ? ". " + rs[rs.Count > 1 ? 1 : 0].Item1 : ""));
            }
            foreach (var s in sugg) lines.Add(SuggestText(s, false));
            AccessibleName = string.Join("; ", lines);
            for (int i = 0; i < btns.Length; i++)
            {
                // Only buttons with a matching suggestion are shown. Visible is assigned only on
                // change to avoid needless layout work.
                bool show = i < sugg.Count;
                if (show) btns[i].AccessibleName = L.T("O'tish") + " — " + SuggestText(sugg[i], true);
                if (show != btns[i].Visible) btns[i].Visible = show;
            }
            // Placement comes after the lists are rebuilt, because BaseH depends on parts through
            // EmailOwnLine.
            PlaceButtons();
            Invalidate();
        }

        // Usage-based switch suggestion: current account at/over the warn
        // thresholds (or in limit) → the least-used ready candidate, but only
        // when it offers headroom (≥20 pt better on the higher percentage).
        private static Account Suggest(ProviderStatus ps)
        {
            var cur = ps.ActiveAccount;
            // No suggestion when the account has no usage data, the provider can't switch, or the
            // "accounts" license feature is absent.
            if (cur == null || cur.Usage == null || !ps.CanSwitch || !License.Has("accounts")) return null;
            // A missing percentage counts as 0, so an account with no session data is judged only
            // on weekly.
            double cs = Fmt.Pct(cur.Usage.Find("session")) ?? 0, cw = Fmt.Pct(cur.Usage.Find("weekly")) ?? 0;
            bool limited = Fmt.InLimit(cur);
            // Trigger: session at least 70, weekly at least 80, or the account is in limit.
            if (cs < 70 && cw < 80 && !limited) return null;
            // An account in limit counts as 100 regardless of its percentages.
            double curMax = limited ? 100 : Math.Max(cs, cw);
            Account best = null;
            double bestMax = double.MaxValue;
            foreach (var a in ps.Accounts)
            {
                // Candidates must be inactive, writable, have no Slot, have usage data and not be
                // in limit.
                if (a.Active || a.ReadOnly || a.Slot != null || a.Usage == null || Fmt.InLimit(a)) continue;
                // Only a login expiry time already passed excludes the account; a missing expiry
                // is accepted.
                if (a.LoginExp.HasValue && a.LoginExp.Value < DateTime.Now) continue; // login expired
                double m = Math.Max(Fmt.Pct(a.Usage.Find("session")) ?? 0, Fmt.Pct(a.Usage.Find("weekly")) ?? 0);
                // Strict less-than keeps the first account among equal lowest scores.
                if (m < bestMax) { bestMax = m; best = a; }
            }
            // Example: current session 85, weekly 60 gives curMax 85. A candidate at 60 qualifies
            // (60 ≤ 65); one at 70 does not.
            return best != null && bestMax <= curMax - 20 ? best : null;
        }

        /// <summary>
        /// prefix adds the provider's short name and is used for button accessible names. The
        /// card's accessible text omits it.
        /// </summary>
        private string SuggestText(Suggestion s, bool prefix)
        {
            var u = s.To.Usage;
            return (prefix ? ShortName(s.Ps) + ": " : "") + L.F("{0} ga o'tsangiz:", s.To.Display) + " " +
                   L.T("5 soat") + " " + Fmt.PctText(u.Find("session")) + " · " + L.T("hafta") + " " + Fmt.PctText(u.Find("weekly"));
        }

        /// <summary>
        /// Codex and Claude get fixed short names; any other provider uses its Title.
        /// </summary>
        private static string ShortName(ProviderStatus p) { return p.Id == "codex" ? "Codex" : p.Id == "claude" ? "Claude" : p.Title; }
        private static string Title(ProviderStatus p) { return L.F("{0} {1} faol", ShortName(p), p.ActiveAccount.Display); }

        /// <summary>
        /// Returns one tuple per usage window, in window order: label, percent text, and numeric
        /// percent (possibly null) for colouring.
        /// </summary>
        private static List<Tuple<string, string, double?>> Values(Account a)
        {
            var outp = new List<Tuple<string, string, double?>>();
            if (a == null || a.Usage == null) return outp;
            foreach (var w in a.Usage.Windows)
            {
                string label = w.Kind == "session" ? L.T("sessiya") : w.Kind == "weekly" ? L.T("hafta") : Fmt.ShortLabel(w);
                outp.Add(Tuple.Create(label, Fmt.PctText(w), Fmt.Pct(w)));
            }
            return outp;
        }

        // Candidate lines, longest first: limit state, else the exhaustion
        // forecast, else the soonest future reset (full label only when main).
        private List<Tuple<string, Color>> ResetLines(ProviderStatus ps, bool main)
        {
            var r = new List<Tuple<string, Color>>();
            var a = ps.ActiveAccount;
            if (a == null || a.Usage == null) return r;
            // In limit, the two timed variants appear only when LimitUntil has a value. The plain
            // label is always last, so this branch never returns an empty list.
            if (Fmt.InLimit(a))
            {
                var u = Fmt.LimitUntil(a);
                if (u.HasValue)
                {
                    r.Add(Tuple.Create(L.F("Limitda · ↻ {0}", Fmt.Time(u)) + " (" + Fmt.Until(u) + ")", th.Red));
                    r.Add(Tuple.Create(L.F("Limitda · ↻ {0}", Fmt.Time(u)), th.Red));
                }
                r.Add(Tuple.Create(L.T("Limitda"), th.Red));
                return r;
            }
            FcResult fc = null;
            FcResult[] fl;
            // The session forecast takes precedence over weekly; the indices rely on the order set
            // in Bind.
            if (fcs.TryGetValue(ps.Id, out fl)) fc = fl[0].WillExhaust ? fl[0] : (fl[1].WillExhaust ? fl[1] : null);
            if (fc != null)
            {
                var w = a.Usage.Find(fc.Kind);
                string t = Fmt.Time(fc.ExhaustAt);
                // The window's reset time is shown only when that reset is still in the future.
                bool relevant = w != null && w.ResetsAt.HasValue && w.ResetsAt.Value > DateTime.Now;
                if (relevant) r.Add(Tuple.Create(L.F("{0} ~{1} da tugaydi (↻ {2})", Fmt.Label(w), t, Fmt.Time(w.ResetsAt)), th.Amber));
                r.Add(Tuple.Create(L.F("{0} ~{1} da tugaydi", Fmt.Label(w), t), th.Amber));
                if (relevant) r.Add(Tuple.Create(L.F("~{0} da tugaydi (↻ {1})", t, Fmt.Time(w.ResetsAt)), th.Amber));
                r.Add(Tuple.Create(L.F("~{0} da tugaydi", t), th.Amber));
                return r;
            }
            Win first = null;
            foreach (var w in a.Usage.Windows)
                if (w.ResetsAt.HasValue && w.ResetsAt.Value > DateTime.Now && (first == null || w.ResetsAt.Value < first.ResetsAt.Value)) first = w;
            if (first == null) return r;
            string at = Fmt.Time(first.ResetsAt);
            string until = " (" + Fmt.Until(first.ResetsAt) + ")";
            // Only the main part gets the labelled variants. A secondary part starts at the
            // shorter glyph form.
            if (main) { r.Add(Tuple.Create(L.F("{0} limit {1} da tiklanadi", Fmt.Label(first), at) + until, th.HeroMuted)); r.Add(Tuple.Create(L.F("{0} limit {1} da tiklanadi", Fmt.Label(first), at), th.HeroMuted)); }
            r.Add(Tuple.Create("↻ " + at + until, th.HeroMuted));
            r.Add(Tuple.Create("↻ " + at, th.HeroMuted));
            return r;
        }

        private int Pad { get { return UI.D(Compact ? 14 : 20); } }

        // One part rect, or two split with the main part wider.
        private List<Rectangle> PartRects(int W, int H)
        {
            var outp = new List<Rectangle>();
            int pad = Pad;
            // A single part spans the full width minus padding on both sides.
            if (parts.Count == 1) outp.Add(new Rectangle(pad, 0, W - 2 * pad, H));
            else if (parts.Count > 1)
            {
                // Example, width 500 non-compact, before scaling: div 290. The main part is x=20,
                // width 252; the second part is x=308, width 172. OnPaint repeats this ratio for
                // the divider, so the two must stay in sync.
                int div = (int)(W * (Compact ? 0.53f : 0.58f));
                int inner = UI.D(Compact ? 10 : 18);
                outp.Add(new Rectangle(pad, 0, div - pad - inner, H));
                outp.Add(new Rectangle(div + inner, 0, W - div - inner - pad, H));
            }
            return outp;
        }

        private int DonutD(bool main) { return UI.D(Compact ? (main ? 46 : 40) : (main ? 62 : 48)); }
        private int TextX(Rectangle rect, bool main) { return rect.X + DonutD(main) + UI.D(Compact ? 12 : 16); }
        private Font TitleFont(bool main) { return UI.Semi(Compact ? 10.5f : (main ? 13f : 11f)); }
        private Font ValueFont(bool main) { return UI.F(Compact ? 9f : (main ? 10f : 9.5f)); }

        // True when the title and the email don't fit side by side in the
        // main column, so the email moves to its own line under the title.
        private bool EmailOwnLine(int w)
        {
            if (Compact || parts.Count == 0) return false;
            var a = parts[0].ActiveAccount;
            if (a == null || string.IsNullOrEmpty(a.Email)) return false;
            // A fixed base height is used because BaseH itself calls this method; only the widths
            // matter here.
            var rect = PartRects(w, UI.D(92))[0];
            int tw = rect.Right - TextX(rect, true);
            // Mirrors DrawPart's title line: the title width plus 2, an 8 gap, then the email
            // width.
            int av = UI.Measure(Title(parts[0]), TitleFont(true)).Width + UI.D(2) + UI.D(8) + UI.Measure(a.Email, ValueFont(true)).Width;
            return av > tw;
        }

        // Suggestion-strip background.
        private Color StripBg { get { return UI.Mix(th.HeroBg, Color.White, th.Dark ? 0.06f : 0.07f); } }

        private void PlaceButtons()
        {
            // Buttons are right-aligned in their row and vertically centred. Example, non-compact:
            // row 40, button 26, offset (40 − 26) / 2 = 7.
            int baseH = BaseH(Width), rh = RowH, bh = UI.D(Compact ? 22 : 26);
            for (int i = 0; i < btns.Length; i++)
            {
                var b = btns[i];
                b.Font = UI.F(Compact ? 8.5f : 9.5f);
                var sz = b.Preferred(bh);
                b.SetBounds(Width - Pad - sz.Width, baseH + i * rh + (rh - bh) / 2, sz.Width, bh);
                // The button background matches the strip so the pill sits on the strip colour.
                b.BackColor = StripBg;
            }
        }
        /// <summary>
        /// A width change can flip EmailOwnLine and move baseH, so the buttons are re-placed.
        /// </summary>
        protected override void OnResize(EventArgs e) { base.OnResize(e); PlaceButtons(); }

        public override void SetTheme(Theme t)
        {
            base.SetTheme(t);
            foreach (var b in btns) b.SetTheme(t);
            // Re-placed after the theme change because StripBg and fonts depend on the theme.
            PlaceButtons();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            // The background is cleared before the early return, so an empty card paints only
            // BackColor.
            if (parts.Count == 0) return;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            float r = UI.D(Compact ? 10 : 12);
            // The half-pixel inset keeps the 1-pixel outline on whole pixels.
            var rc = new RectangleF(0.5f, 0.5f, Width - 1f, Height - 1f);
            int baseH = BaseH(Width);
            using (GraphicsPath p = UI.Round(rc, r))
            {
                using (var br = new LinearGradientBrush(new RectangleF(0, -1, Width, Height + 2), UI.Mix(th.HeroBg, Color.White, 0.045f), th.HeroBg, 90f))
                    g.FillPath(br, p);
                if (sugg.Count > 0)
                {
                    // Clipping to the rounded path keeps the strip inside the card's rounded
                    // bottom corners. The saved clip is restored so later drawing isn't clipped.
                    using (var clipSave = g.Clip)
                    {
                        g.SetClip(p, CombineMode.Intersect);
                        using (var sb = new SolidBrush(StripBg)) g.FillRectangle(sb, 0, baseH, Width, Height - baseH);
                        g.Clip = clipSave;
                    }
                    // Antialiasing is off for the 1-pixel separator so it stays crisp, then it is
                    // turned back on.
                    g.SmoothingMode = SmoothingMode.None;
                    using (var sp = new Pen(UI.Mix(th.HeroBg, Color.White, 0.13f), 1)) g.DrawLine(sp, 1, baseH, Width - 2, baseH);
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                }
            }
            // The outline is drawn only when the edge colour differs from the background.
            if (th.HeroEdge != th.HeroBg) UI.Stroke(g, rc, r, th.HeroEdge);

            // Parts are laid out within baseH, so their content centres above the suggestion
            // strip.
            var prs = PartRects(Width, baseH);
            DrawPart(g, parts[0], prs[0], true);
            if (parts.Count > 1)
            {
                int div = (int)(Width * (Compact ? 0.53f : 0.58f));
                g.SmoothingMode = SmoothingMode.None;
                // The vertical divider spans roughly the middle half of the base area, from 24% to
                // 76%.
                using (var sp = new Pen(UI.Mix(th.HeroBg, Color.White, 0.13f), 1)) g.DrawLine(sp, div, baseH * 0.24f, div, baseH * 0.76f);
                g.SmoothingMode = SmoothingMode.AntiAlias;
                DrawPart(g, parts[1], prs[1], false);
            }
            for (int i = 0; i < sugg.Count; i++) DrawSuggestion(g, i, baseH + i * RowH);
        }

        private void DrawSuggestion(Graphics g, int idx, int y)
        {
            var s = sugg[idx];
            int pad = Pad, rh = RowH, cy = y + rh / 2;
            int ico = UI.D(16);
            UI.Glyph(g, "\uE82F", Compact ? 9.5f : 10.5f, new RectangleF(pad, cy - ico / 2f, ico, ico), th.Amber);
            int x = pad + ico + UI.D(Compact ? 6 : 8);
            // Text stops 12 short of this row's button. Math.Min keeps the index within btns.
            int maxX = Width - Pad - btns[Math.Min(idx, btns.Length - 1)].Width - UI.D(12);
            var fN = UI.F(Compact ? 9f : 9.5f);
            var fB = UI.Semi(Compact ? 9f : 9.5f);
            int lh = UI.D(18), ly = cy - lh / 2;
            var u = s.To.Usage;
            List<Tuple<string, Font, Color>> runs = null;
            string sep = Compact ? " · " : "  ·  ";
            // Three attempts, shortest last. Level 0 adds the provider prefix only when there are
            // several suggestions or parts. Level 1 drops the prefix. Level 2 also drops the
            // period labels. If nothing fits, the level-2 runs are kept and clipped below.
            for (int lvl = 0; lvl < 3; lvl++)
            {
                bool pfx = lvl == 0 && (sugg.Count > 1 || parts.Count > 1);
                bool hours = lvl < 2;
                runs = new List<Tuple<string, Font, Color>> {
                    Tuple.Create((pfx ? ShortName(s.Ps) + ": " : "") + L.F("{0} ga o'tsangiz:", s.To.Display) + " ", fB, th.HeroText),
                    Tuple.Create(hours ? L.T("5 soat") + " " : "", fN, th.HeroMuted),
                    Tuple.Create(Fmt.PctText(u.Find("session")), fB, PctColor(Fmt.Pct(u.Find("session")))),
                    Tuple.Create(sep + (hours ? L.T("hafta") + " " : ""), fN, th.HeroMuted),
                    Tuple.Create(Fmt.PctText(u.Find("weekly")), fB, PctColor(Fmt.Pct(u.Find("weekly"))))
                };
                if (x + runs.Sum(t => UI.Measure(t.Item1, t.Item2).Width) <= maxX) break;
            }
            foreach (var t in runs)
            {
                // Runs starting at or past maxX are skipped; the one crossing it is drawn
                // narrowed.
                if (x >= maxX) break;
                int tw = UI.Measure(t.Item1, t.Item2).Width;
                UI.Text(g, t.Item1, t.Item2, new Rectangle(x, ly, Math.Min(tw + UI.D(2), maxX - x), lh), t.Item3);
                x += tw;
            }
        }

        private void DrawPart(Graphics g, ProviderStatus ps, Rectangle rect, bool main)
        {
            var a = ps.ActiveAccount;
            int d = DonutD(main);
            // The donut is vertically centred in the part's rectangle.
            var donutR = new RectangleF(rect.X, rect.Y + (rect.Height - d) / 2f, d, d);
            var u = a.Usage;
            var we = u == null ? null : u.Find("session");
            var wk = u == null ? null : u.Find("weekly");
            double? pe = Fmt.Pct(we), pk = Fmt.Pct(wk);
            float thick = d * 0.115f;
            WidgetPainter.SplitDonut(g, donutR, thick, pe, pk, th.Level(pe), th.Level(pk), th.HeroTrack);
            // Mark size is the diameter minus both ring thicknesses minus a 20% margin. Example:
            // d=62 gives thick 7.13 and ins ≈ 35.3.
            float ins = d - 2 * thick - d * 0.20f;
            var im = g.PixelOffsetMode; var ip = g.InterpolationMode;
            Marks.Draw(g, ps.Id, new RectangleF(donutR.X + (d - ins) / 2f, donutR.Y + (d - ins) / 2f, ins, ins), true);
            // Restores whatever pixel-offset and interpolation modes Marks.Draw left set, before
            // text drawing.
            g.PixelOffsetMode = im; g.InterpolationMode = ip;

            int tx = TextX(rect, main), tw = rect.Right - tx;
            // When the column is narrower than 30, only the donut is drawn.
            if (tw < UI.D(30)) return;
            var fT = TitleFont(main);
            var fV = ValueFont(main);
            var fVs = UI.Semi(Compact ? 9f : (main ? 10f : 9.5f));
            int hT = UI.D(Compact ? 18 : (main ? 24 : 20));
            int hV = UI.D(Compact ? 16 : (main ? 19 : 17));
            var vals = Values(a);
            var lines = new List<Line>();
            // Shorten the title when the full one doesn't fit the column.
            string title = Title(ps);
            // Drops the trailing status word first. The shortened title can still overflow and is
            // then clipped.
            if (UI.Measure(title, fT).Width + UI.D(2) > tw) title = ShortName(ps) + " " + a.Display;
            bool emailSame = main && !Compact && !string.IsNullOrEmpty(a.Email) && !EmailOwnLine(Width);
            // Pri 0 is never dropped; higher values are dropped first when space runs out.
            lines.Add(new Line { H = hT, Pri = 0, Draw = delegate(int y)
            {
                int titleW = Math.Min(UI.Measure(title, fT).Width + UI.D(2), tw);
                UI.Text(g, title, fT, new Rectangle(tx, y, titleW, hT), th.HeroText);
                if (emailSame)
                    UI.Text(g, a.Email, fV, new Rectangle(tx + titleW + UI.D(8), y + UI.D(1), tw - titleW - UI.D(8), hT), th.HeroMuted);
            } });
            if (main && !Compact && !string.IsNullOrEmpty(a.Email) && !emailSame)
                lines.Add(new Line { H = UI.D(17), Pri = 4, Draw = delegate(int y) { UI.Text(g, a.Email, fV, new Rectangle(tx, y - UI.D(1), tw, UI.D(17)), th.HeroMuted); } });
            if (vals.Count == 0)
                lines.Add(new Line { H = hV, Pri = 1, Draw = delegate(int y) { UI.Text(g, L.T("Limit ma'lumoti yo'q"), fV, new Rectangle(tx, y, tw, hV), th.HeroMuted); } });
            else
            {
                // Values wrap onto further lines instead of being ellipsised.
                string sepT = Compact ? " · " : "  ·  ";
                int sepW = UI.Measure(sepT, fV).Width;
                var rows = new List<List<Tuple<string, string, double?>>>();
                int cur = 0;
                foreach (var v in vals)
                {
                    int iw = UI.Measure(v.Item1 + " ", fV).Width + UI.Measure(v.Item2, fVs).Width;
                    // A new row starts when the item would overflow tw. An item wider than tw
                    // still gets a row of its own.
                    if (rows.Count == 0 || cur + sepW + iw > tw) { rows.Add(new List<Tuple<string, string, double?>>()); cur = iw; }
                    else cur += sepW + iw;
                    rows[rows.Count - 1].Add(v);
                }
                for (int i = 0; i < rows.Count; i++)
                {
                    var row = rows[i];
                    // First value row ranks with the essentials (1), the second at 2, any further
                    // rows at 3.
                    lines.Add(new Line { H = hV, Pri = i == 0 ? 1 : (i == 1 ? 2 : 3), Draw = delegate(int y)
                    {
                        int x = tx;
                        for (int n = 0; n < row.Count; n++)
                        {
                            if (n > 0) x = Run(g, sepT, fV, x, y, hV, th.HeroMuted);
                            x = Run(g, row[n].Item1 + " ", fV, x, y, hV, th.HeroMuted);
                            x = Run(g, row[n].Item2, fVs, x, y, hV, PctColor(row[n].Item3));
                        }
                    } });
                }
            }
            // One reset/forecast line: the first candidate that fits the
            // column, else the shortest (last) one.
            var resets = ResetLines(ps, main);
            if (resets.Count > 0)
            {
                var pick = resets[resets.Count - 1];
                // Takes the first candidate that fits the width, else the shortest, which is last.
                foreach (var c in resets) if (UI.Measure(c.Item1, fV).Width <= tw) { pick = c; break; }
                // A red or amber limit or forecast line ranks like the first value row. A muted
                // reset line is dropped earlier.
                bool colored = pick.Item2 != th.HeroMuted;
                lines.Add(new Line { H = hV, Pri = colored ? 1 : 2, Draw = delegate(int y) { UI.Text(g, pick.Item1, fV, new Rectangle(tx, y, tw, hV), pick.Item2); } });
            }
            // Drop lines by priority until they fit, then center the block vertically.
            int avail = rect.Height - 2 * UI.D(Compact ? 8 : 12);
            while (lines.Sum(l => l.H) > avail && lines.Any(l => l.Pri > 0)) lines.RemoveAt(lines.FindLastIndex(l => l.Pri == lines.Max(m => m.Pri)));
            int total = lines.Sum(l => l.H);
            // When the kept lines still exceed the rect, the offset is negative and the block
            // spills evenly above and below.
            int py = rect.Y + (rect.Height - total) / 2;
            foreach (var l in lines) { l.Draw(py); py += l.H; }
        }

        private Color PctColor(double? p)
        {
            if (!p.HasValue) return th.HeroMuted;
            // Example: 75 is amber, 92 is red, 50 uses the normal text colour.
            return p.Value >= 90 ? th.Red : (p.Value >= 70 ? th.Amber : th.HeroText);
        }

        /// <summary>
        /// The 2 extra in the drawing width avoids clipping the last glyph. Only the measured width
        /// is returned, so runs sit end to end.
        /// </summary>
        private static int Run(Graphics g, string s, Font f, int x, int y, int h, Color c)
        {
            int w = UI.Measure(s, f).Width;
            UI.Text(g, s, f, new Rectangle(x, y, w + UI.D(2), h), c);
            return x + w;
        }

        /// <summary>
        /// H is the line height. Draw receives the line's top y. Pri sets the drop order.
        /// </summary>
        private class Line { public int H, Pri; public Action<int> Draw; }
        private class Suggestion { public ProviderStatus Ps; public Account To; }
    }
}
