/*
 * Summarises and plots one account's usage history over a day, week or 30 days. Bind, Metric and
 * RangeHours each run Recalc and then invalidate. Recalc rebuilds the text summary and the
 * accessible name from hourly or daily bins. OnPaint recomputes the span, picks its own bin width
 * to suit the pixel width, and draws the header, grid, session bars, weekly line segments, hover
 * cursor and axis labels. The mouse handlers keep hoverX, which OnPaint maps to a hot bin whose
 * values replace the legend in the header. HeightFor uses the same header-height rule as painting,
 * so the measured height and the painted layout agree.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Windows.Forms;

namespace AISwitch {
    internal class HistoryChart : GroupRow, ISized {
        /// <summary>
        /// Layout sizes in unscaled units; every use passes them through UI.D before drawing or
        /// measuring.
        /// </summary>
        private const int PadX = 16;
        private const int PadTop = 14;
        /// <summary>
        /// Side of the square given to UI.Avatar, and also the minimum header height in HeadH.
        /// </summary>
        private const int Av = 28;
        private const int LineH = 18;
        private const int StatGap = 2;
        private const int ChartGap = 14;
        private const int ChartH = 104;
        private const int AxisW = 34;         // o'ng eksa — foizlar uchun
        private const int DayH = 16;
        private const int PadBottom = 10;

        /// <summary>
        /// Set by Bind; while null, Recalc leaves stats empty and OnPaint draws only the group
        /// background.
        /// </summary>
        public Account P;
        private string metric = "both";      // "session" | "weekly" | "both"
        /// <summary>
        /// The RangeHours setter only ever stores 24, 168 or 720.
        /// </summary>
        private int rangeHours = 168;
        private string stats = "";
        /// <summary>
        /// Pixel x of the pointer inside ChartRect, or -1 when the pointer is elsewhere.
        /// </summary>
        private int hoverX = -1;

        public HistoryChart(Theme t) : base(t) {
            AccessibleRole = AccessibleRole.Grouping;
        }

        /// <summary>
        /// True only when at least two history points carry a session or a weekly value.
        /// </summary>
        public static bool Has(Account p) {
            return p != null && p.History != null &&
                p.History.Count(h => h.S != null || h.W != null) >= 2;
        }

        public string Metric {
            get { return metric; }
            set {
                // Any other string, including null, becomes "both".
                string v = value == "session" || value == "weekly" ? value : "both";
                if (v == metric) return;
                metric = v;
                Recalc();
                Invalidate();
            }
        }

        public int RangeHours {
            get { return rangeHours; }
            set {
                // Snaps to three ranges: 24 or less gives 24, 720 or more gives 720, and anything
                // between (for example 100 or 500) gives 168.
                int v = value <= 24 ? 24 : value >= 720 ? 720 : 168;
                if (v == rangeHours) return;
                rangeHours = v;
                Recalc();
                Invalidate();
            }
        }

        /// <summary>
        /// Bars are drawn for "session" and "both", the weekly line for "weekly" and "both".
        /// </summary>
        private bool Bars { get { return metric != "weekly"; } }
        private bool Line { get { return metric != "session"; } }
        private bool Month { get { return rangeHours >= 720; } }
        private bool Day { get { return rangeHours <= 24; } }

        public string Stats { get { return stats; } }

        private static Font StatFont { get { return UI.F(9f); } }
        /// <summary>
        /// Left edge of the header text: padding 16 plus avatar 28 plus a 10-unit gap, 54 units
        /// before UI.D.
        /// </summary>
        static int TextX { get { return UI.D(PadX + Av + 10f); } }
        /// <summary>
        /// Stats width leaves 16 units on the right, with a floor of 40 units.
        /// </summary>
        static int StatW(int w) { return Math.Max(UI.D(40), w - TextX - UI.D(16)); }

        /// <summary>
        /// Stats text takes at most two lines, using the height of "Ag" as the line height; empty
        /// stats take no height.
        /// </summary>
        int StatH(int w) {
            if (string.IsNullOrEmpty(stats)) return 0;
            int line = UI.Measure("Ag", StatFont).Height;
            return Math.Min(2 * line, UI.WrapHeight(stats, StatFont, StatW(w)));
        }

        /// <summary>
        /// The header is at least as tall as the avatar, otherwise the name line, the gap and the
        /// stats.
        /// </summary>
        int HeadH(int w) { return Math.Max(UI.D(Av), UI.D(LineH + StatGap) + StatH(w)); }

        public int HeightFor(int w) {
            // Below the header the fixed parts add up to 14 + 104 + 4 + 16 + 10 = 148 units. The
            // stats text changes HeadH, so Recalc must run before this value matches what is
            // painted.
            return UI.D(PadTop) + HeadH(w) + UI.D(ChartGap + ChartH + 4 + DayH + PadBottom);
        }

        public void Bind(Account p) {
            P = p;
            Recalc();
            Invalidate();
        }

        /// <summary>
        /// The chart sits below the header and leaves AxisW on the right for the percentage labels.
        /// </summary>
        private Rectangle ChartRect {
            get {
                int px = UI.D(PadX), w = Width;
                int top = UI.D(PadTop) + HeadH(w) + UI.D(ChartGap);
                return new Rectangle(px, top, w - 2 * px - UI.D(AxisW), UI.D(ChartH));
            }
        }

        /// <summary>
        /// The span ends at an exclusive boundary so that every bin is complete. For example, at
        /// 14:37 with 24 hours the span is 15:00 yesterday to 15:00 today. For a month it runs from
        /// midnight 29 days ago to midnight tonight.
        /// </summary>
        private void Span(out DateTime start, out DateTime end) {
            DateTime now = DateTime.Now;
            if (Month) {
                end = DateTime.Today.AddDays(1);
                start = end.AddDays(-30);
            } else {
                end = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0).AddHours(1);
                start = end.AddHours(-rangeHours);
            }
        }

        /// <summary>
        /// Math.Round rounds halves to even by default, so 2.5 shows as "2".
        /// </summary>
        static string P0(double v) { return Math.Round(v).ToString(CultureInfo.InvariantCulture); }

        string RangeName {
            get {
                if (Day) return L.T("24 soat");
                if (Month) return L.T("30 kun");
                return L.T("7 kun");
            }
        }

        /// <summary>
        /// Builds the summary from one bin per hour, or one per day for a month, keeping the
        /// highest session value in each bin.
        /// </summary>
        void Recalc() {
            stats = "";
            if (P == null) return;
            DateTime start, end;
            Span(out start, out end);
            int binMin = Month ? 1440 : 60;
            // For example, 168 hours gives 168 hourly bins, and 30 days gives 30 daily bins.
            int bins = Math.Max(1, (int)Math.Ceiling((end - start).TotalMinutes / binMin));
            double?[] sess = new double?[bins];
            double? cur = null, hi = null;
            int hits = 0;
            bool prev = false;
            DateTime prevAt = DateTime.MinValue;
            foreach (HistPoint h in P.History) {
                // Only points inside the half-open span [start, end) count.
                if (h.T < start || h.T >= end) continue;
                if (h.S != null) {
                    int i = (int)Math.Floor((h.T - start).TotalMinutes / binMin);
                    if (i >= 0 && i < bins && (sess[i] == null || h.S.Value > sess[i].Value))
                        sess[i] = h.S;
                    // A reading of 99.5 or more counts as a new limit hit unless the previous
                    // session reading was also at the limit and the last at-limit reading came no
                    // more than 5 hours earlier. Gaps are measured in the iteration order of
                    // P.History. For example, at-limit readings at 10:00 and 12:00 count once, but
                    // a reading below the limit at 11:00 between them makes two hits.
                    bool limit = h.S.Value >= 99.5;
                    if (limit && !(prev && (h.T - prevAt).TotalHours <= 5)) hits++;
                    prev = limit;
                    if (limit) prevAt = h.T;
                }
                if (h.W != null) {
                    // cur ends as the last weekly value in iteration order, and hi is the highest.
                    cur = h.W;
                    if (hi == null || h.W.Value > hi.Value) hi = h.W;
                }
            }
            // The average and the peak are taken over bins that have data, not over the individual
            // readings.
            List<double> known = sess.Where(v => v != null).Select(v => v.Value).ToList();
            List<string> parts = new List<string>();
            if (Bars && known.Count > 0) {
                parts.Add(L.F("o'rtacha {0}%", P0(known.Average())));
                parts.Add(L.F("eng yuqori {0}%", P0(known.Max())));
                parts.Add(hits > 0 ? L.F("limitga {0} marta tushgan", hits) : L.T("limitga tushmagan"));
            }
            Win wk = P.Usage == null ? null : P.Usage.Find("weekly");
            // The weekly window's percentage from Fmt.Pct is preferred, and the last weekly
            // reading in history is the fallback.
            double? now = Fmt.Pct(wk) ?? cur;
            if (metric == "weekly") {
                if (now != null) parts.Add(L.F("hozir {0}%", P0(now.Value)));
                if (hi != null) parts.Add(L.F("eng yuqori {0}%", P0(hi.Value)));
            } else if (metric == "both" && now != null && (known.Count > 0 || hi != null))
                parts.Add(L.F("hafta hozir {0}%", P0(now.Value)));
            // With no parts, stats holds a "no data for this period" message, which still gives it
            // a non-zero StatH.
            stats = parts.Count > 0 ? string.Join(" · ", parts) : L.T("Bu davrda ma'lumot yo'q");
            // Alias first when set, then the email or, failing that, the name, followed by the
            // localized history label and range.
            AccessibleName = (string.IsNullOrEmpty(P.Alias) ? "" : P.Alias + ", ") +
                (string.IsNullOrEmpty(P.Email) ? P.Name : P.Email) + " — " + L.T("Tarix") + ", " + RangeName;
            AccessibleDescription = stats;
        }

        /// <summary>
        /// Repaints only when the hover column changes; leaving the chart area sets -1.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);
            Rectangle r = ChartRect;
            int x = r.Contains(e.Location) ? e.X : -1;
            if (x != hoverX) {
                hoverX = x;
                Invalidate();
            }
        }

        protected override void OnMouseLeave(EventArgs e) {
            base.OnMouseLeave(e);
            if (hoverX >= 0) {
                hoverX = -1;
                Invalidate();
            }
        }

        /// <summary>
        /// Indexed by DayOfWeek, so Sunday comes first.
        /// </summary>
        static string[] DayNames { get { return new[] { L.T("Ya"), L.T("Du"), L.T("Se"), L.T("Ch"), L.T("Pa"), L.T("Ju"), L.T("Sh") }; } }

        protected override void OnPaint(PaintEventArgs e) {
            Graphics g = e.Graphics;
            Color card = th.Card;
            PaintGroup(g, card);
            if (P == null) return;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            int px = UI.D(PadX), py = UI.D(PadTop), av = UI.D(Av);
            int w = Width;
            Font f9 = UI.F(9f), f8 = UI.F(8f);
            Rectangle r = ChartRect;
            // When the chart area is 20 units or narrower, nothing beyond the group background is
            // drawn, not even the header.
            if (r.Width <= UI.D(20)) return;
            DateTime start, end;
            Span(out start, out end);
            // Maps a time linearly across the chart width; Y clamps to 0–100 and maps 0% one pixel
            // above the bottom edge.
            Func<DateTime, float> X = (t) =>
                r.Left + (float)((t - start).TotalMinutes / (end - start).TotalMinutes * r.Width);
            Func<double, float> Y = (v) =>
                r.Bottom - 1 - (float)(Math.Max(0, Math.Min(100, v)) / 100 * (r.Height - UI.D(2)));

            // Candidate bin widths in minutes. The first whose slot is at least minBarW wide is
            // used, or else the coarsest. For example, a week across 600 pixels gives 168 hourly
            // bins of about 3.6 pixels, too narrow, so 120 minutes is chosen: 84 bins of about 7.1
            // pixels.
            int[] steps = Month ? new[] { 1440 } : (Day ? new[] { 30, 60 } : new[] { 60, 120, 180, 240, 360 });
            float minBarW = UI.D(Day ? 7 : 4.5f);
            int binMin = steps[steps.Length - 1];
            foreach (int m in steps) {
                if (r.Width / ((end - start).TotalMinutes / m) >= minBarW) {
                    binMin = m;
                    break;
                }
            }
            // Every candidate divides its span exactly, so rounding only guards the division.
            // These bins can be coarser than the ones Recalc uses.
            int bins = Math.Max(1, (int)Math.Round((end - start).TotalMinutes / binMin));
            double?[] sess = new double?[bins];
            double?[] weekly = new double?[bins];
            foreach (HistPoint h in P.History) {
                if (h.T < start || h.T >= end) continue;
                int i = (int)Math.Floor((h.T - start).TotalMinutes / binMin);
                if (i < 0 || i >= bins) continue;
                if (h.S != null && (sess[i] == null || h.S.Value > sess[i].Value)) sess[i] = h.S;
                // Each bin keeps the last weekly value in iteration order, and the highest session
                // value.
                if (h.W != null) weekly[i] = h.W;
            }
            int hot = -1;
            // Maps the hover pixel to a bin; for example, 300 pixels into a 600-pixel chart with
            // 84 bins gives bin 42. Min guards the right edge.
            if (hoverX >= r.Left && hoverX < r.Right)
                hot = Math.Min(bins - 1, (int)((hoverX - r.Left) * (double)bins / r.Width));

            int headH = HeadH(w);
            string initial = P.Initial;
            // Avatar centered vertically in the header; the initial's font is smaller for
            // two-character initials.
            UI.Avatar(g, new RectangleF(px, py + (headH - av) / 2f, av, av), initial,
                th.AvatarColor(P), UI.Semi(initial.Length > 1 ? 8.5f : 10.5f));

            int textX = TextX;
            // Midline of the name row, 9 units below the top padding.
            int ly = py + UI.D(LineH) / 2;
            int rightW;
            {
                if (hot >= 0) {
                    DateTime bs = start.AddMinutes((double)hot * binMin);
                    DateTime be = bs.AddMinutes(binMin);
                    // Bin label: the day name with the day and month for a month, otherwise the
                    // day name with the time, plus an en-dash and the end time when bins are not
                    // hourly.
                    string hp = Month ? DayNames[(int)bs.DayOfWeek] + " " + When.DayMonth(bs) :
                        DayNames[(int)bs.DayOfWeek] + " " + When.DayTime(bs) +
                        (binMin == 60 ? "" : "–" + When.Time(be));
                    List<string> parts = new List<string>();
                    if (Bars) parts.Add(L.T("5 soat") + " " + (sess[hot] != null ? P0(sess[hot].Value) + "%" : "—"));
                    if (Line) parts.Add(L.T("hafta") + " " + (weekly[hot] != null ? P0(weekly[hot].Value) + "%" : "—"));
                    string vals = string.Join("  ·  ", parts);
                    int valsW = UI.Measure(vals, UI.Semi(9f)).Width + UI.D(2);
                    int pl = UI.Measure(hp, f9).Width + UI.D(2);
                    // The right-hand block is capped at the space to the right of the text column.
                    rightW = Math.Min(w - px - textX, valsW + UI.D(10) + pl);
                    // The values are right-aligned at the padding, and the bin label is
                    // right-aligned 10 units to their left.
                    UI.Text(g, vals, UI.Semi(9f), new Rectangle(w - px - valsW, ly - UI.D(9), valsW, UI.D(LineH)),
                        th.Text, TextFormatFlags.Right);
                    UI.Text(g, hp, f9, new Rectangle(w - px - rightW, ly - UI.D(9), Math.Max(0, rightW - valsW - UI.D(10)), UI.D(LineH)),
                        th.Muted, TextFormatFlags.Right);
                } else {
                    // Legend widths are summed first so the legend can be right-aligned.
                    int dot = UI.D(10), labGap = UI.D(5), itemGap = UI.D(12);
                    string lab1 = L.T("5 soatlik"), lab2 = L.T("Haftalik");
                    int t1 = Bars ? UI.Measure(lab1, f9).Width : 0;
                    int t2 = Line ? UI.Measure(lab2, f9).Width : 0;
                    rightW = (Bars ? dot + labGap + t1 : 0) +
                        (Bars && Line ? itemGap : 0) + (Line ? dot + labGap + t2 : 0);
                    int rx = w - px - rightW;
                    int my = ly - UI.D(9);
                    if (Bars) {
                        UI.Fill(g, new RectangleF(rx + UI.D(2), ly - UI.D(4), UI.D(6), UI.D(8)),
                            UI.D(1.5f), UI.Mix(th.Green, card, 0.15f));
                        rx += dot + labGap;
                        UI.Text(g, lab1, f9, new Rectangle(rx, my, t1 + UI.D(2), UI.D(LineH)), th.Muted, TextFormatFlags.Default);
                        rx += t1 + itemGap;
                    }
                    if (Line) {
                        using(Pen p = new Pen(th.Accent, UI.D(2f)) { StartCap = LineCap.Round, EndCap = LineCap.Round })
                            g.DrawLine(p, rx + UI.D(1), ly, rx + dot - UI.D(1), ly);
                        rx += dot + labGap;
                        UI.Text(g, lab2, f9, new Rectangle(rx, my, t2 + UI.D(2), UI.D(LineH)), th.Muted, TextFormatFlags.Default);
                    }
                }
                // The name gets what remains after the right block and a 16-unit gap, and is
                // skipped when that is 40 units or less.
                int nameW = w - px - rightW - UI.D(16) - textX;
                if (nameW > UI.D(40)) {
                    string em = string.IsNullOrEmpty(P.Email) ? P.Name : P.Email;
                    string nm = string.IsNullOrEmpty(P.Alias) ? em : P.Alias;
                    int w1 = Math.Min(UI.Measure(nm, UI.Semi(10f)).Width + UI.D(2), nameW);
                    UI.Text(g, nm, UI.Semi(10f), new Rectangle(textX, ly - UI.D(10), w1, UI.D(20)), th.Text);
                    // The email follows the alias only when more than 48 units remain.
                    if (!string.IsNullOrEmpty(P.Alias) && nameW - w1 > UI.D(48))
                        UI.Text(g, em, f9, new Rectangle(textX + w1 + UI.D(8), ly - UI.D(9), nameW - w1 - UI.D(8), UI.D(LineH)), th.Muted);
                }
            }
            int statH = StatH(w);
            // Drawn at the same position and height HeadH reserved, and clipped with an ellipsis.
            if (statH > 0)
                UI.Wrap(g, stats, StatFont, new Rectangle(textX, py + UI.D(LineH + StatGap), StatW(w), statH),
                    th.Muted, TextFormatFlags.EndEllipsis);

            Color gridC = UI.Mix(card, th.Separator, 0.55f);
            // Grid lines are drawn without anti-aliasing on rounded coordinates so they stay one
            // pixel wide.
            g.SmoothingMode = SmoothingMode.None;
            using(Pen gp = new Pen(gridC, 1f))
            using(Pen bp = new Pen(th.Separator, 1f)) {
                // Dotted guides at 50% and 100% use the same formula as Y, with their labels in
                // the axis strip.
                foreach (int pct in new[] { 50, 100 }) {
                    float y = (float)Math.Round(r.Bottom - 1 - pct / 100.0 * (r.Height - UI.D(2)));
                    gp.DashStyle = DashStyle.Dot;
                    g.DrawLine(gp, r.Left, y, r.Right - 1, y);
                    UI.Text(g, pct + "%", f8,
                        new Rectangle(r.Right + UI.D(6), (int)y - UI.D(7), UI.D(AxisW) - UI.D(6), UI.D(14)), th.Faint);
                }
                if (Month) {
                    gp.DashStyle = DashStyle.Dot;
                    // Dotted verticals through the centers of day slots 29, 24, …, 4, that is
                    // every fifth day counting back from the last. The labels below use the same
                    // indices.
                    for (int i = 29; i >= 0; i -= 5) {
                        float x = (float)Math.Round(r.Left + (i + 0.5f) * r.Width / 30f);
                        g.DrawLine(gp, x, r.Top, x, r.Bottom - 1);
                    }
                } else {
                    gp.DashStyle = DashStyle.Solid;
                    // Solid verticals at each tick, skipping any that fall on the chart's left or
                    // right edge.
                    foreach (DateTime t in Ticks(start, end)) {
                        float x = (float)Math.Round(X(t));
                        if (x > r.Left && x < r.Right - 1) g.DrawLine(gp, x, r.Top, x, r.Bottom - 1);
                    }
                }
                // Baseline at r.Bottom, one pixel below the 0% level.
                g.DrawLine(bp, r.Left, r.Bottom, r.Right - 1, r.Bottom);
            }
            g.SmoothingMode = SmoothingMode.AntiAlias;

            float slot = (float)r.Width / bins;
            if (Bars) {
                // Thirty percent of each slot is gutter, at least one pixel, and the bar fills the
                // rest.
                float gutter = Math.Max(1, slot * 0.3f);
                float bw = Math.Max(1, slot - gutter);
                float rad = Math.Min(bw / 2, UI.D(2));
                for (int i = 0; i < bins; i++) {
                    // Empty bins and values of 0.5 or less, which would show as 0%, get no bar.
                    if (sess[i] == null || sess[i].Value <= 0.5) continue;
                    double v = Math.Max(0, Math.Min(100, sess[i].Value));
                    // Bars are at least 2 units tall so small values stay visible. Each is
                    // extended by its corner radius below r.Bottom, so the bottom corners fall
                    // under the strip the seal paints over in the card colour and only the top
                    // corners look rounded.
                    float bh = Math.Max(UI.D(2), (float)(v / 100 * (r.Height - UI.D(2))));
                    Color c = th.Level(v);
                    // With no hover, bars are lightly blended toward the card colour. While
                    // hovering, the hot bar keeps full colour and the others fade strongly.
                    c = hot < 0 ? UI.Mix(c, card, 0.22f) : (i == hot ? c : UI.Mix(c, card, 0.62f));
                    UI.Fill(g, new RectangleF(r.Left + i * slot + gutter / 2, r.Bottom - bh, bw, bh + rad), rad, c);
                }
                using(SolidBrush seal = new SolidBrush(card)) g.FillRectangle(seal, r.Left, r.Bottom + 1, r.Width, UI.D(3));
            }
            if (Line) {
                // The line breaks into a new segment where consecutive weekly readings are more
                // than 12 hours apart, or 36 hours for a month.
                double gapTol = Month ? 36 : 12;
                List<List<PointF>> segs = new List<List<PointF>>();
                List<PointF> cur = null;
                DateTime? prevAt = null;
                int prevX = int.MinValue;
                foreach (HistPoint h in P.History) {
                    if (h.W == null || h.T < start || h.T >= end) continue;
                    // X is clamped so the line never runs past the right edge.
                    PointF p = new PointF(Math.Min(r.Right, X(h.T)), Y(h.W.Value));
                    int x = (int)Math.Floor(p.X);
                    bool gap = cur == null || prevAt == null || (h.T - prevAt.Value).TotalHours > gapTol;
                    prevAt = h.T;
                    if (gap) {
                        cur = new List<PointF>();
                        segs.Add(cur);
                    }  else if (x == prevX && cur.Count > 1) {
                        cur[cur.Count - 1] = p;
                        continue;
                    }
                    cur.Add(p);
                    prevX = x;
                }
                // The fill is fainter when bars are also drawn, and stronger on dark themes.
                int fillA = Bars ? (th.Dark ? 70 : 48) : (th.Dark ? 90 : 64);
                foreach (List<PointF> seg in segs) {
                    if (seg.Count >= 2) {
                        // Closes the segment down to the baseline. The 90-degree gradient fades
                        // from fillA at the top of the chart to transparent at the bottom.
                        using(GraphicsPath area = new GraphicsPath()) {
                            area.AddLines(seg.ToArray());
                            area.AddLine(seg[seg.Count - 1], new PointF(seg[seg.Count - 1].X, r.Bottom));
                            area.AddLine(new PointF(seg[seg.Count - 1].X, r.Bottom), new PointF(seg[0].X, r.Bottom));
                            area.CloseFigure();
                            using(LinearGradientBrush lg = new LinearGradientBrush(
                                new RectangleF(r.Left, r.Top - 1, r.Width, r.Height + 2),
                                UI.Alpha(th.Accent, fillA), UI.Alpha(th.Accent, 0), 90f))
                                g.FillPath(lg, area);
                        }
                        using(Pen lp = new Pen(th.Accent, Math.Max(1.5f, 1.6f * UI.S))
                        { LineJoin = LineJoin.Round, StartCap = LineCap.Round, EndCap = LineCap.Round })
                            g.DrawLines(lp, seg.ToArray());
                    } else if (seg.Count == 1)
                        UI.Dot(g, seg[0].X, seg[0].Y, UI.D(5), th.Accent);
                }
            }

            if (hot >= 0) {
                // Cursor through the center of the hot bin; the half-pixel offset keeps the
                // one-pixel line crisp.
                float cx = (float)Math.Round(r.Left + (hot + 0.5f) * slot) + 0.5f;
                using(Pen cur = new Pen(UI.Alpha(th.Text, 90), 1))
                    g.DrawLine(cur, cx, r.Top - UI.D(2), cx, r.Bottom);
            }
            int ylab = r.Bottom + UI.D(4);
            // Hour labels sit at the six-hour ticks and are drawn only when they fit fully inside
            // the chart width.
            if (Day) {
                foreach (DateTime t in Ticks(start, end)) {
                    string s = When.Hour(t);
                    int tw = UI.Measure(s, f8).Width;
                    int x = (int)Math.Round(X(t) - tw / 2f);
                    if (x >= r.Left && x + tw <= r.Right)
                        UI.Text(g, s, f8, new Rectangle(x, ylab, tw + UI.D(2), UI.D(DayH - 2)), th.Faint);
                }
            } else if (Month) {
                for (int i = 29; i >= 0; i -= 5) {
                    string s = When.DayMonth(start.AddDays(i));
                    int tw = UI.Measure(s, f8).Width;
                    int x = (int)Math.Round(r.Left + (i + 0.5f) * r.Width / 30f - tw / 2f);
                    // Month labels are clamped inside the chart rather than dropped.
                    x = Math.Max(r.Left, Math.Min(r.Right - tw, x));
                    UI.Text(g, s, f8, new Rectangle(x, ylab, tw + UI.D(2), UI.D(DayH - 2)), th.Faint);
                }
            } else {
                // One day name per calendar-day section, centered, and only when the section is
                // wide enough; a short partial day at either end gets no label.
                for (DateTime d0 = start; d0 < end; ) {
                    DateTime d1 = d0.Date.AddDays(1);
                    if (d1 > end) d1 = end;
                    float a = X(d0), b = X(d1);
                    string s = DayNames[(int)d0.DayOfWeek];
                    int tw = UI.Measure(s, f8).Width;
                    if (b - a >= tw + UI.D(6))
                        UI.Text(g, s, f8,
                            new Rectangle((int)Math.Round((a + b - tw) / 2f), ylab, tw + UI.D(2), UI.D(DayH - 2)), th.Faint);
                    d0 = d1;
                }
            }
        }

        /// <summary>
        /// For a day, ticks fall at hours divisible by 6 and strictly after start: from 15:00 they
        /// are 18:00, 00:00, 06:00 and 12:00. For other ranges they fall at each midnight after
        /// start's date.
        /// </summary>
        IEnumerable<DateTime> Ticks(DateTime start, DateTime end) {
            if (Day) {
                DateTime t0 = new DateTime(start.Year, start.Month, start.Day, start.Hour, 0, 0);
                while (t0.Hour % 6 != 0 || t0 <= start) t0 = t0.AddHours(1);
                for (DateTime t = t0; t < end; t = t.AddHours(6)) yield return t;
            } else {
                for (DateTime t = start.Date.AddDays(1); t < end; t = t.AddDays(1)) yield return t;
            }
        }
    }
}
