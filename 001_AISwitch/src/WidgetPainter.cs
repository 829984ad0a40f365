/*
 * Renders the taskbar widget into a new ARGB bitmap. Draw sets up the theme colours, picks the
 * providers to show and lays them out left to right as fixed-width blocks. Block turns each
 * provider's active account into two or three Metric values and hands them to one of six style
 * layouts. SplitDonut, Ring, Gauge, NumCap, DotRow and BarRow only draw what they are given. The
 * static showLeft flag is shared state: Block sets it before building any Metric, so each M call
 * reads the current block's value choice.
 */
using System; using System.Collections.Generic; using System.Drawing; using System.Drawing.Drawing2D; using System.Linq;
namespace AISwitch {
	// Taskbar widget art: one block per shown provider, separated by thin dividers; hover is handled by the host.
	internal static class WidgetPainter {
		// "Show remaining usage" switch: display values are inverted (100 − used). The caption stays.
		static bool showLeft;
		/// <summary>
		/// w and h are the bitmap size in pixels, s scales every layout length, and maxBlocks caps
		/// how many provider blocks are painted. The returned bitmap is new on each call, so the
		/// caller owns it and must dispose it.
		/// </summary>
		public static Bitmap Draw(AppStatus st, int w, int h, float s, bool dark, bool hover, WidgetOpts o, int maxBlocks) {
			Theme t = Theme.Make(dark);
			// Text, muted and track colours differ only in alpha and base per theme; track is also
			// reused for block dividers and separators.
			var pal = new Palette { T = t, Dark = dark, Text = dark ? Color.FromArgb(255, 245, 245, 245) : Color.FromArgb(255, 26, 26, 26),
				Muted = dark ? Color.FromArgb(205, 255, 255, 255) : Color.FromArgb(175, 0, 0, 0),
				Track = dark ? Color.FromArgb(70, 255, 255, 255) : Color.FromArgb(40, 0, 0, 0) };
			var bmp = new Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			using (var g = Graphics.FromImage(bmp)) {
				g.SmoothingMode = SmoothingMode.AntiAlias; g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
				g.Clear(Color.FromArgb(1, 0, 0, 0)); // a near-invisible hit target
				// The hover background is inset by half a pixel and shrunk by one, so its
				// antialiased edge stays inside the bitmap.
				if (hover) UI.Fill(g, new RectangleF(0.5f, 0.5f, w - 1, h - 1), 5 * s, dark ? Color.FromArgb(26, 255, 255, 255) : Color.FromArgb(20, 0, 0, 0));
				var blocks = TaskbarWidget.Shown(st);
				if (blocks.Count == 0) blocks.Add(null);      // no providers selected → a single placeholder block
				// The cap is applied after the placeholder is added, so a maxBlocks of zero or
				// less leaves only the background and no blocks.
				if (blocks.Count > maxBlocks) blocks = blocks.Take(maxBlocks).ToList(); // never paint off the painter rect
				// With several blocks, the bars layout swaps its first tag for the provider name,
				// and the third model row is never added.
				bool multi = blocks.Count > 1;
				float bw = WidgetOpts.BlockWidth(o.Style) * s, gap = 10 * s;
				for (int i = 0; i < blocks.Count; i++) {
					// Blocks are placed at multiples of block width plus gap; with bw 100 and gap
					// 15, block 2 starts at 230, and its divider sits at 222.5, centred in the gap
					// and spanning the middle half of the height.
					float x0 = i * (bw + gap);
					if (i > 0) using (var pen = new Pen(pal.Track, 1)) g.DrawLine(pen, x0 - gap / 2, h * 0.25f, x0 - gap / 2, h * 0.75f);
					Block(g, new RectangleF(x0, 0, bw, h), s, st, blocks[i], o, pal, multi);
				}
			}
			return bmp;
		}
		// A usage window with its label, used percentage and displayed value.
		sealed class Metric { public Win W; public string Label; public double? Pct, Disp; }
		/// <summary>
		/// Pct comes from Fmt.Pct. Disp is inverted only when showLeft is set and Pct exists, so a
		/// used 82 shows as 18 and a missing value stays null. The label is the localised session
		/// or weekly name, otherwise the window's own label or the localised model name; with no
		/// window at all, the caller's fallback is used.
		/// </summary>
		static Metric M(Win w, string kindFallbackLabel) {
			var m = new Metric { W = w, Pct = Fmt.Pct(w) }; m.Disp = showLeft && m.Pct.HasValue ? 100 - m.Pct.Value : m.Pct;
			m.Label = (w != null ? w.Kind=="session" ? L.T("sessiya") : w.Kind=="weekly" ? L.T("hafta") : (w.Label ?? L.T("model")) : kindFallbackLabel);
			// Labels are cut to their first eight characters.
			if (m.Label.Length > 8) m.Label = m.Label.Substring(0, 8);
			return m;
		}
		sealed class Palette {
			public Theme T; public bool Dark; public Color Text, Muted, Track;
		}
		/// <summary>
		/// Paints one provider block. The colour helper gives index 0 the brand colour and later
		/// indexes a 35% mix toward white (dark) or black (light) in brand mode; otherwise it uses
		/// the level colour for the used percentage.
		/// </summary>
		static void Block(Graphics g, RectangleF r, float s, AppStatus st, ProviderStatus ps, WidgetOpts o, Palette pal, bool multi) {
			// Must run before any M call below, because M reads this flag.
			showLeft = o.Value == "left";
			// bad needs a non-null status, so the placeholder block with no status is never marked
			// bad.
			bool bad = st != null && (!st.Ok || (ps != null && !ps.Ok));
			Account a = ps != null && ps.Ok ? ps.ActiveAccount : null;
			var u = a == null ? null : a.Usage; Win sw = u == null ? null : u.Find("session"), wk = u == null ? null : u.Find("weekly"), mdl = u == null ? null : u.Find("model");
			Metric m1, m2, m3;
			// "sm" pairs session with model, falling back to weekly; "wm" pairs weekly with model,
			// falling back to session; anything else pairs session with weekly. A missing window
			// still yields a Metric whose null value prints "—".
			switch (o.Metrics) { case "sm": m1 = M(sw, L.T("sessiya")); m2 = mdl != null ? M(mdl, L.T("model")) : M(wk, L.T("hafta")); break; case "wm": m1 = M(wk, L.T("hafta")); m2 = mdl != null ? M(mdl, L.T("model")) : M(sw, L.T("sessiya")); break; default: m1 = M(sw, L.T("sessiya")); m2 = M(wk, L.T("hafta")); break; }
			// The third metric exists only in "sw" mode with a model window and a single block,
			// and only the bars layout draws it.
			m3 = o.Metrics == "sw" && mdl != null && !multi ? M(mdl, L.T("model")) : null;
			// The placeholder block has no provider, so it borrows the "claude" id for its brand
			// colour and mark.
			string pid = ps == null ? "claude" : ps.Id;
			// Color mode "brand": the primary metric in provider colour, the secondary as its lighter shade.
			// Otherwise the usage level scale.
			Func<Metric, int, Color> colorFor = (m, idx) => o.Color == "brand"
				? (idx == 0 ? Marks.Brand(pid) : UI.Mix(Marks.Brand(pid), pal.Dark ? Color.White : Color.Black, idx == 1 ? 0.35f : 0.35f))
				: pal.T.Level(m.Pct);

			// The provider mark is drawn only in "logo" centre mode with a status present and
			// nothing bad. Otherwise a badge is drawn, coloured unknown with no status or account,
			// red when bad, accent when the account has no usage, else by the worst window's
			// level. The badge shows the name when there is no alias, else the initial, or "!" or
			// "?" with no account.
			Action<RectangleF, bool> logo = (cr, small) => {
				if (o.Center == "logo" && !bad && st != null) { Marks.Draw(g, pid, cr, pal.Dark); return; }
				Color c = st == null ? pal.T.Unknown : (bad ? pal.T.Red : (a == null ? pal.T.Unknown : (u == null ? pal.T.Accent : pal.T.Level(Fmt.Worst(a)))));
				UI.Badge(g, cr, a != null ? (string.IsNullOrEmpty(a.Alias) ? a.Name : a.Initial) : (bad ? "!" : "?"), c, UI.Px((small ? 9.5f : 13f) * s, true), pal.Dark ? Color.FromArgb(24, 24, 24) : Color.FromArgb(255, 255, 255));
			};
			// "none" returns null, which makes NumCap draw a larger number alone. "reset" gives
			// "—" for a missing or past reset. The time is shifted 30 seconds before the today
			// check, so a reset at 23:59:45 is treated as the next day and shown as day and month.
			Func<Metric, string> capFor = (m) => {
				if (o.Caption == "none") return null;
				if (o.Caption == "reset") { if (m.W == null || !m.W.ResetsAt.HasValue || m.W.ResetsAt.Value < DateTime.Now) return "—";
					var rr = m.W.ResetsAt.Value.AddSeconds(30); return "↻" + (rr.Date == DateTime.Today ? When.TimeCompact(rr) : When.DayMonth(rr)); }
				return m.Label;
			};
			// Math.Round rounds halves to even here, so 82.5 prints as 82% and 83.5 as 84%.
			string n1 = m1.Disp == null ? "—" : Math.Round(m1.Disp.Value) + "%", n2 = m2.Disp == null ? "—" : Math.Round(m2.Disp.Value) + "%";

			float bh = r.Height, row1 = r.Y + bh / 2;
			switch (o.Style) {
				case "split": {
					// The donut is centred horizontally, with a number column on each side; at s 1
					// and width 120, the donut starts 44 in and each side column is 40 wide,
					// ending 4 short of the donut.
					float ds = 32 * s, x0 = r.X + (r.Width - ds) / 2f, y0 = row1 - ds / 2f; var donut = new RectangleF(x0, y0, ds, ds);
					float th = 4.2f * s; SplitDonut(g, donut, th, m1.Disp, m2.Disp, colorFor(m1, 0), colorFor(m2, 1), pal.Track);
					// The logo fits inside both stroke widths with a 3-pixel margin each side: 32
					// − 8.4 − 6 = 17.6 at s 1.
					float inner = ds - 2 * th - 6 * s; logo(new RectangleF(Cx(donut) - inner / 2, row1 - inner / 2, inner, inner), true);
					float side = x0 - r.X - 4 * s;
					NumCap(g, s, new RectangleF(r.X, 0, side, bh), n1, capFor(m1), pal, StringAlignment.Far); // ends 4px before the donut
					NumCap(g, s, new RectangleF(donut.Right + 4 * s, 0, side, bh), n2, capFor(m2), pal, StringAlignment.Near);
					break;
				}
				case "rings": {
					// The outer ring shows the second metric, and the inner ring, shrunk by one
					// stroke plus 1.6 gap each side, shows the first; at s 1 the inner box is
					// 20.8.
					float rs = 32 * s, mth = 4 * s; var outer = new RectangleF(r.X + 6 * s, row1 - rs / 2f, rs, rs);
					var inner = RectangleF.Inflate(outer, -mth - 1.6f * s, -mth - 1.6f * s);
					Ring(g, outer, mth, m2.Disp, colorFor(m2, 1), pal.Track); Ring(g, inner, mth, m1.Disp, colorFor(m1, 0), pal.Track);
					float logo2 = inner.Width - 2 * mth - 2 * s;
					// The logo is drawn only if it is at least 7·s and centre mode is "logo"; at s
					// 1 it measures 20.8 − 8 − 2 = 10.8.
					if (logo2 >= 7 * s && o.Center == "logo") logo(new RectangleF(Cx(inner) - logo2 / 2, row1 - logo2 / 2, logo2, logo2), true);
					float tx = outer.Right + 8 * s;
					// The two legend rows sit 8·s above and below the block's centre line, each
					// led by a dot in its ring's colour.
					DotRow(g, s, tx, row1 - 8 * s, colorFor(m1, 0), n1, capFor(m1), pal); DotRow(g, s, tx, row1 + 8 * s, colorFor(m2, 1), n2, capFor(m2), pal);
					break;
				}
				case "numbers": {
					float ls = 22 * s; logo(new RectangleF(r.X + 6 * s, row1 - ls / 2, ls, ls), false);
					// After the 22·s logo and its margins, the rest of the block is split into two
					// equal columns with a divider between them; here the numbers themselves carry
					// the metric colours.
					float c0 = r.X + 6 * s + ls + 6 * s, cw = (r.Right - c0) / 2f;
					NumCap(g, s, new RectangleF(c0, 0, cw, bh), n1, capFor(m1), pal, StringAlignment.Center, colorFor(m1, 0));
					using (var sep = new Pen(pal.Track, 1)) g.DrawLine(sep, c0 + cw, bh * 0.28f, c0 + cw, bh * 0.72f);
					NumCap(g, s, new RectangleF(c0 + cw, 0, cw, bh), n2, capFor(m2), pal, StringAlignment.Center, colorFor(m2, 1));
					break;
				}
				case "gauge": {
					float ls = 16 * s; logo(new RectangleF(r.X + 5 * s, row1 - ls / 2, ls, ls), true);
					// The arc box is pushed 7·s down so that the upper half-circle drawn by Gauge
					// sits around the block's centre; only the first metric gets the gauge.
					float gs = 46 * s, gx = r.X + 5 * s + ls + 5 * s; var garc = new RectangleF(gx, row1 - gs / 2 + 7 * s, gs, gs);
					Gauge(g, garc, 4.6f * s, m1.Disp, colorFor(m1, 0), pal.Track);
					using (var f = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center }) {
						using (var br = new SolidBrush(pal.Text)) g.DrawString(n1, UI.Px(12 * s, true), br, new RectangleF(gx, row1 - 6 * s, gs, 14 * s), f);
						// The caption box is 4·s wider than the gauge on each side, so short
						// captions are not clipped at the arc's width.
						string cp = capFor(m1); if (cp != null) { using (var cb = new SolidBrush(pal.Muted)) g.DrawString(cp, UI.Px(8.5f * s, false), cb, new RectangleF(gx - 4 * s, row1 + 6 * s, gs + 8 * s, 11 * s), f); }
					}
					// The second metric is drawn as plain text beside the gauge, in the text
					// colour at a smaller 11-pixel base size.
					NumCap(g, s, new RectangleF(gx + gs + 4 * s, 0, r.Right - gx - gs - 4 * s, bh), n2, capFor(m2), pal, StringAlignment.Near, null, 11);
					break;
				}
				case "minimal": {
					// The metric with the higher usage gets the ring (the first one when equal / missing).
					double v1 = m1.Pct ?? -1, v2 = m2.Pct ?? -1; Metric big = v1 >= v2 ? m1 : m2;
					float rs = 30 * s, mth = 3.4f * s; var outer = new RectangleF(r.X + 6 * s, row1 - rs / 2, rs, rs);
					// A missing percentage counts as −1, so any real value wins; colour index 0 is
					// used even when the second metric is chosen, so brand mode shows it in the
					// primary colour.
					Ring(g, outer, mth, big.Disp, colorFor(big, 0), pal.Track);
					// The logo fills the ring's hole less a 2.5·s margin each side: 30 − 6.8 − 5 =
					// 18.2 at s 1.
					float lg = rs - 2 * mth - 5 * s; logo(new RectangleF(Cx(outer) - lg / 2, row1 - lg / 2, lg, lg), true);
					NumCap(g, s, new RectangleF(outer.Right + 6 * s, 0, r.Right - outer.Right - 6 * s, bh), big.Disp == null ? "—" : Math.Round(big.Disp.Value) + "%", capFor(big), pal, StringAlignment.Near);
					break;
				}
				default: { // bars
					float ls = 24 * s; float lx = r.X + 6 * s; logo(new RectangleF(lx, row1 - ls / 2, ls, ls), false);
					// The optional third row reuses colour index 0, so in brand mode it matches
					// the first row.
					var rows = new List<Tuple<Metric, int>> { Tuple.Create(m1, 0), Tuple.Create(m2, 1) }; if (m3 != null) rows.Add(Tuple.Create(m3, 0));
					// Rows are centred on the block: with bh 40 and two 16-pixel rows, rowTop is
					// 40/2 − 16/2 = 12, giving row centres at 12 and 28. Three rows switch to the
					// compact 12.5·s pitch.
					float x0 = lx + ls + 8 * s; var compact = rows.Count > 2; float rsH = compact ? 12.5f * s : 16 * s; float rowTop = bh / 2 - rsH * (rows.Count - 1) / 2f;
					for (int i = 0; i < rows.Count; i++) {
						var m = rows[i].Item1;
						// In multi-block mode the first row is tagged with the provider name,
						// using fixed names for "codex" and "claude" and the title otherwise; in
						// reset mode the tag is the reset caption.
						string tag = multi && i == 0 && ps != null ? (ps.Id=="codex" ? "Codex" : ps.Id=="claude" ? "Claude" : ps.Title) : (o.Caption == "reset" ? (capFor(m) ?? m.Label) : m.Label);
						BarRow(g, s, tag, m, x0, rowTop + i * rsH, compact, pal, rows[i].Item2 == 0 ? colorFor(m, 0) : colorFor(m, 1)); }
					break;
				}
			}
		}
		static float Cx(RectangleF r) => r.X + r.Width / 2f;
		/// <summary>
		/// Two 132° arcs facing each other, each shifted sideways by the gap of max(1, 4.5% of
		/// width); at width 32 the gap is 1.44. GDI+ angles run clockwise from the x-axis, so the
		/// left arc runs 114°→246° and the right arc runs 66°→−66°, both filling from the bottom
		/// up. Values are clamped to 0–100, so 50 sweeps 66°.
		/// </summary>
		internal static void SplitDonut(Graphics g, RectangleF r, float th, double? a, double? b, Color ca, Color cb, Color track) {
			var oc = RectangleF.Inflate(r, -th / 2f, -th / 2f); float gap = Math.Max(1f, r.Width * 0.045f);
			var left = new RectangleF(oc.X - gap, oc.Y, oc.Width, oc.Height); var right = new RectangleF(oc.X + gap, oc.Y, oc.Width, oc.Height);
			using (var tp = new Pen(track, th) { StartCap = LineCap.Round, EndCap = LineCap.Round }) { g.DrawArc(tp, left, 114, 132); g.DrawArc(tp, right, 66, -132); }
			float sa = (float)(Math.Max(0, Math.Min(100, a ?? 0)) / 100 * 132), sb2 = (float)(Math.Max(0, Math.Min(100, b ?? 0)) / 100 * 132);
			// Sweeps of 0.5° or less are skipped, so a near-zero value draws no fill, only the
			// track.
			if (sa > 0.5f) using (var pen = new Pen(ca, th) { StartCap = LineCap.Round, EndCap = LineCap.Round }) g.DrawArc(pen, left, 114, sa);
			if (sb2 > 0.5f) using (var pen = new Pen(cb, th) { StartCap = LineCap.Round, EndCap = LineCap.Round }) g.DrawArc(pen, right, 66, -sb2);
		}
		/// <summary>
		/// The box is inset by half the stroke so the pen stays inside r. The fill starts at the
		/// top (−90°) and runs clockwise; 25% sweeps 90°, ending at the right.
		/// </summary>
		static void Ring(Graphics g, RectangleF r, float th, double? pct, Color c, Color track) {
			var hr = RectangleF.Inflate(r, -th / 2f, -th / 2f); using (var p = new Pen(track, th)) g.DrawEllipse(p, hr);
			float sweep = (float)(Math.Max(0, Math.Min(100, pct ?? 0)) / 100 * 360);
			if (sweep > 0.5f) using (var p = new Pen(c, th) { StartCap = LineCap.Round, EndCap = LineCap.Round }) g.DrawArc(p, hr, -90, sweep);
		}
		/// <summary>
		/// The track is the upper half of the ellipse from 180° (left) through the top; the fill
		/// sweeps the same way, so 50% sweeps 90° and ends at the top.
		/// </summary>
		static void Gauge(Graphics g, RectangleF r, float th, double? pct, Color c, Color track) {
			var hr = RectangleF.Inflate(r, -th / 2f, -th / 2f);
			using (var p = new Pen(track, th) { StartCap = LineCap.Round, EndCap = LineCap.Round }) g.DrawArc(p, hr, 180, 180);
			float sweep = (float)(Math.Max(0, Math.Min(100, pct ?? 0)) / 100 * 180);
			if (sweep > 0.5f) using (var p = new Pen(c, th) { StartCap = LineCap.Round, EndCap = LineCap.Round }) g.DrawArc(p, hr, 180, sweep);
		}
		/// <summary>"82% / session" — number above its caption; without a caption the number alone, slightly larger.</summary>
		static void NumCap(Graphics g, float s, RectangleF r, string num, string cap, Palette pal, StringAlignment align, Color? numColor = null, float numPx = 14f) {
			using var sf = new StringFormat { Alignment = align, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap, Trimming = StringTrimming.None };
			using var nb = new SolidBrush(numColor ?? pal.Text); using var mb = new SolidBrush(pal.Muted);
			float mid = r.Y + r.Height / 2f; // caller's height
			// Without a caption, the number is drawn 1.5 pixels larger in a 20·s box centred on
			// the middle.
			if (cap == null) { g.DrawString(num, UI.Px((numPx + 1.5f) * s, true), nb, new RectangleF(r.X, mid - 10 * s, r.Width, 20 * s), sf); return; }
			// With a caption, the number box ends 2·s below the middle and the caption starts 1·s
			// below it, so the two boxes overlap by 1·s.
			g.DrawString(num, UI.Px(numPx * s, true), nb, new RectangleF(r.X, mid - 15 * s, r.Width, 17 * s), sf);
			g.DrawString(cap, UI.Px(9.5f * s, false), mb, new RectangleF(r.X, mid + 1 * s, r.Width, 13 * s), sf);
		}
		/// <summary>
		/// A 6·s dot is centred on cy; the number starts 9·s to the right in a 38·s box, and the
		/// caption starts at 41·s, so a wide number can run under the caption.
		/// </summary>
		static void DotRow(Graphics g, float s, float x, float cy, Color c, string pct, string cap, Palette pal) {
			using (var db = new SolidBrush(c)) g.FillEllipse(db, x, cy - 3 * s, 6 * s, 6 * s);
			using var sf = new StringFormat { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap };
			using (var pb = new SolidBrush(pal.Text)) g.DrawString(pct, UI.Px(11.5f * s, true), pb, new RectangleF(x + 9 * s, cy - 9 * s, 38 * s, 18 * s), sf);
			if (cap != null) using (var mb = new SolidBrush(pal.Muted)) g.DrawString(cap, UI.Px(10 * s, false), mb, new RectangleF(x + 41 * s, cy - 9 * s, 44 * s, 18 * s), sf);
		}
		/// <summary>
		/// Each row has a 40·s muted label, a 44·s track starting 41·s from x0, and a right-aligned
		/// value in a 40·s box after the track. The compact mode shrinks the font by one pixel and
		/// the track from 4·s to 3·s.
		/// </summary>
		static void BarRow(Graphics g, float s, string label, Metric m, float x0, float cy, bool compact, Palette pal, Color c) {
			using var sf = new StringFormat { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap };
			using var vf = new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap };
			float fs = (compact ? 10.5f : 11.5f) * s;
			using var mb = new SolidBrush(pal.Muted);
			g.DrawString(label, UI.Px(fs, false), mb, new RectangleF(x0, cy - 9 * s, 40 * s, 18 * s), sf);
			float trX = x0 + 41 * s, trW = 44 * s, th = (compact ? 3 : 4) * s;
			UI.Bar(g, new RectangleF(trX, cy - th / 2, trW, th), m.Disp, pal.Track, c);
			using var nb = new SolidBrush(pal.Text);
			g.DrawString(m.Disp == null ? "—" : Math.Round(m.Disp.Value) + "%", UI.Px(fs, true), nb, new RectangleF(trX + trW, cy - 9 * s, 40 * s, 18 * s), vf);
		}
	}
}
