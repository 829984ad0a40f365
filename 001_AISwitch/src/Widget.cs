/*
 * Builds the taskbar-indicator settings controls: a grid of style tiles, a live preview of the
 * chosen indicator drawn on a mock taskbar beside a clock, a title-plus-segmented-choice row, and
 * the saved indicator options. The three controls derive from GroupRow, paint their card through
 * PaintGroup and report their height through HeightFor for a given width. Tile clicks and segment
 * picks only raise Picked with a string key, and the tiles and the preview change only when Bind
 * is called with new status and options. WidgetOpts.Load supplies validated options, and the
 * preview falls back to it when no options were bound.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace AISwitch
{
    /// <summary>"Vazifalar paneli ko'rsatkichi" sozlamasidagi tanlash to'ri.</summary>
    internal class WidgetGallery : GroupRow, ISized
    {
        /// <summary>
        /// Pad is the inner margin around the grid and Gap the space between tiles, both passed
        /// through UI.D before use.
        /// </summary>
        const int Pad = 12, Gap = 10;
        public event Action<string> Picked;
        readonly List<StyleTile> tiles = new List<StyleTile>();

        public WidgetGallery(Theme t) : base(t)
            {
            // One tile per entry of WidgetOpts.Styles, in that order, so tile index i matches
            // Styles[i] in the grid layout.
            foreach (string s in WidgetOpts.Styles)
                {
                var tile = new StyleTile(t, s);
                string key = s;
                // Clicking a tile does not select it here; it only raises Picked with that tile's
                // style key, and the checked state changes on the next Bind.
                tile.Click += delegate { if (Picked != null) Picked(key); };
                tiles.Add(tile);
                Controls.Add(tile);
            }
            AccessibleRole = AccessibleRole.Grouping;
            AccessibleName = L.T("Ko'rsatkich uslubi");
        }

        static int Cols(int width)
            {
            // Three columns from UI.D(600) wide upward, otherwise two.
            return width >= UI.D(600) ? 3 : 2;
        }

        public int HeightFor(int width)
            {
            // Row count is a ceiling division: with the six styles, 3 columns give (6+2)/3 = 2
            // rows and 2 columns give (6+1)/2 = 3 rows.
            int n = (WidgetOpts.Styles.Length + Cols(width) - 1) / Cols(width);
            // Height is the top and bottom padding plus n tile heights plus the n-1 gaps between
            // rows; it must agree with the row positions OnResize assigns.
            return UI.D(Pad) * 2 + n * StyleTile.TileHeight + (n - 1) * UI.D(Gap);
        }

        public void Bind(AppStatus st, WidgetOpts o)
            {
            foreach (var tile in tiles)
                {
                tile.Status = st;
                tile.Opts = o;
                // Exactly the tile whose Style equals o.Style is marked; if o.Style matched no
                // tile, all tiles would end up unselected.
                bool pick = tile.Style == o.Style;
                // Selection state and the accessibility notification change only when the value
                // differs, so repeated Binds with the same style raise no state-change
                // notifications.
                if (tile.Selected != pick)
                    {
                    tile.Selected = pick;
                    tile.CheckState = pick;
                    tile.NotifyState();
                }
                // Every tile is repainted regardless, because the new status or options can change
                // what a tile draws even when its selection does not.
                tile.Invalidate();
            }
        }

        protected override void OnResize(EventArgs e)
            {
            base.OnResize(e);
            int cols = Cols(Width), pad = UI.D(Pad), gap = UI.D(Gap);
            // Tile width is the interior width minus the gaps, split evenly; integer division can
            // leave a few pixels unused on the right.
            int w = (Width - pad * 2 - (cols - 1) * gap) / cols;
            // Tiles fill row by row: with 3 columns, tile 4 sits at column 4 % 3 = 1 and row 4 / 3
            // = 1.
            for (int i = 0; i < tiles.Count; i++)
                tiles[i].SetBounds(pad + (i % cols) * (w + gap),
                    pad + (i / cols) * (StyleTile.TileHeight + gap), w, StyleTile.TileHeight);
        }

        public override void SetTheme(Theme t)
            {
            base.SetTheme(t);
            foreach (var tile in tiles)
            {
                tile.SetTheme(t);
                // Tiles take the card colour as their background so they blend with the panel
                // painted by PaintGroup.
                tile.BackColor = t.Card;
            }
        }

        // The host re-tints this panel after construction - cascade so tiles match.
        protected override void OnBackColorChanged(EventArgs e)
            {
            base.OnBackColorChanged(e);
            foreach (var tile in tiles)
                tile.BackColor = th.Card;
        }

        protected override void OnPaint(PaintEventArgs e)
            {
            PaintGroup(e.Graphics, th.Card);
        }
    }

    /// <summary>Soat yonidagi ko'rsatkichning tirik ko'rinishi - mijoz tanlangan shaklni
    /// vazifalar paneliga o'xshash fonda ko'rib turadi. Ko'rsatkich o'chirilgan bo'lsa,
    /// namuna xira chiziladi.</summary>
    internal class WidgetPreview : GroupRow, ISized
    {
        /// <summary>
        /// Zoom enlarges the indicator over its real taskbar size; the constants below are the
        /// vertical layout from top padding through bar, caption gap and caption to bottom padding.
        /// </summary>
        const float Zoom = 1.5f;
        const int PadT = 16, BarH = 66, CapGap = 8, CapH = 16, PadB = 12;
        public AppStatus Status;
        public WidgetOpts Opts;
        public bool On = true; // tirnoq yoqilganmi

        public WidgetPreview(Theme t) : base(t)
            {
            AccessibleRole = AccessibleRole.Graphic;
            AccessibleName = L.T("Soat yonidagi ko'rsatkich");
        }

        public int HeightFor(int w)
            {
            // Height is a fixed sum of the layout constants and does not depend on the width.
            return UI.D(PadT + BarH + CapGap + CapH + PadB);
        }

        static string Caption(bool on)
            {
            return on ? L.T("Vazifalar panelida shunday ko'rinadi")
                : L.T("Hozir o'chirilgan — quyida yoqing");
        }

        public void Bind(AppStatus st, WidgetOpts o, bool on)
            {
            Status = st;
            Opts = o;
            On = on;
            // The accessible description combines the style's display name with the same caption
            // the control paints, so it tracks the enabled state.
            AccessibleDescription = WidgetOpts.StyleName(o.Style) + " · " + Caption(on);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
            {
            Graphics g = e.Graphics;
            PaintGroup(g, th.Card);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // With no options bound yet, the saved options are loaded, so painting before the
            // first Bind still shows a valid style.
            WidgetOpts o = Opts ?? WidgetOpts.Load();
            bool darkTb = Theme.TaskbarDark();
            // Foydalanuvchi paneli rangida; uning ustidagi soat shunga mos ravishda o'zgaradi.
            Color panelC = darkTb ? Color.FromArgb(32, 32, 32) : Color.FromArgb(238, 240, 243);
            Color clockC = darkTb ? Color.FromArgb(245, 245, 245) : Color.FromArgb(26, 26, 26);

            int pad = UI.D(16);
            var bar = new RectangleF(pad, UI.D(PadT), Width - pad * 2, UI.D(BarH));
            float bradius = UI.D(10);
            UI.Fill(g, bar, bradius, panelC);
            UI.Stroke(g, bar, bradius, darkTb ? Color.FromArgb(52, 52, 52)
                : UI.Mix(panelC, Color.Black, 0.07f), 1);

            DateTime now = DateTime.Now;
            Font clk = UI.F(10f);
            string tm = When.Time(now), dt = When.Date(now);
            // The clock column is as wide as the wider of the time and date strings plus UI.D(4),
            // right-aligned UI.D(16) inside the bar.
            int clockW = Math.Max(UI.Measure(tm, clk).Width, UI.Measure(dt, clk).Width) + UI.D(4);
            int clockR = (int)bar.Right - UI.D(16), clockL = clockR - clockW;
            int rowMid = (int)(bar.Y + bar.Height / 2);
            // The time sits just above the bar's vertical middle and the date just below it, both
            // right-aligned.
            TextRenderer.DrawText(g, tm, clk, new Rectangle(clockL, rowMid - UI.D(19), clockW, UI.D(18)),
                clockC, TextFormatFlags.Right | TextFormatFlags.SingleLine | TextFormatFlags.NoPadding);
            TextRenderer.DrawText(g, dt, clk, new Rectangle(clockL, rowMid + UI.D(1), clockW, UI.D(18)),
                clockC, TextFormatFlags.Right | TextFormatFlags.SingleLine | TextFormatFlags.NoPadding);

            // Hech bo'lmaganda bitta blok chiziladi.
            int blocks = Math.Max(1, TaskbarWidget.Shown(Status).Count);
            float zoom = UI.S * Zoom;
            // Blocks are laid side by side with 10 base units between them: two "bars" blocks give
            // 2 * 164 + 10 = 338 before zooming.
            int baseW = blocks * WidgetOpts.BlockWidth(o.Style) + (blocks - 1) * 10;
            int W = (int)Math.Round(baseW * zoom), H = (int)Math.Round(40 * zoom);
            // The space for the indicator runs from UI.D(12) inside the bar's left edge to
            // UI.D(18) left of the clock.
            float avail = clockL - UI.D(18) - bar.X - UI.D(12);
            // scale never exceeds 1, so the bitmap is only ever shrunk: if W is 600 and avail is
            // 450, it is drawn at 0.75 of its size, keeping its aspect ratio.
            float scale = Math.Min(1, avail / W); // juda tor kenglikda butunicha kichraytiradi
            // The bitmap is rendered at full zoomed size with the taskbar's dark or light setting
            // and disposed after drawing; the scaling happens only in DrawImage.
            using (Bitmap wb = WidgetPainter.Draw(Status, W, H, zoom, darkTb, false, o, 4))
                {
                float bw = W * scale, bh = H * scale;
                // The indicator is right-aligned against the gap before the clock and centred
                // vertically in the bar.
                var dst = new RectangleF(clockL - UI.D(18) - bw, bar.Y + (bar.Height - bh) / 2, bw, bh);
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                if (On)
                    g.DrawImage(wb, dst);
                else // o'chirilgan ko'rsatkich xira ko'rsatiladi
                    using (var ia = new ImageAttributes())
                    {
                        // A default ColorMatrix is the identity, so setting Matrix33 scales only
                        // alpha to 35% and leaves the colours unchanged.
                        var cm = new ColorMatrix { Matrix33 = 0.35f }; // faqat alfa - rangi saqlanadi
                        ia.SetColorMatrix(cm);
                        g.DrawImage(wb, Rectangle.Round(dst), 0, 0, wb.Width, wb.Height,
                            GraphicsUnit.Pixel, ia);
                    }
            }

            // The caption line sits UI.D(8) below the bar and is inset UI.D(4) on each side.
            var cap = new Rectangle((int)bar.X + UI.D(4), (int)bar.Bottom + UI.D(8), (int)bar.Width - UI.D(8), UI.D(CapH));
            // When disabled, an amber dot is drawn first and the caption text is shifted right by
            // UI.D(12) to make room for it.
            if (!On)
                UI.Dot(g, cap.X + UI.D(3), cap.Y + cap.Height / 2f, UI.D(6), th.Amber);
            UI.Text(g, Caption(On), UI.F(9.0f), new Rectangle(cap.X + (On ? 0 : UI.D(12)),
                cap.Y, cap.Width, cap.Height), th.Muted, TextFormatFlags.Default);
        }
    }

    /// <summary>Sarlavha + o'ngda segment: sozlama qatori.
    /// Joy yetmasa (Stacked) segment sarlavha ostiga tushadi va qator balandlashadi.</summary>
    internal class ChoiceRow : GroupRow, ISized
    {
        /// <summary>
        /// PadX is the horizontal inset on both sides.
        /// </summary>
        const int PadX = 16;

        public readonly string Title;
        readonly Segmented seg;
        public event Action<string> Picked;

        bool stacked;

        public bool Stacked
            {
            get { return stacked; }
            set
                {
                // Setting the same value again is ignored, so layout and repaint only run on an
                // actual change.
                if (stacked == value) return;
                stacked = value;
                Place();
                Invalidate();
            }
        }

        public ChoiceRow(Theme t, string title, params string[] pairs) : base(t)
            {
            Title = title;
            AccessibleRole = AccessibleRole.Grouping;
            AccessibleName = title;
            seg = new Segmented(t);
            // pairs is read two at a time and a trailing odd element is skipped: five strings add
            // two options; the second of each pair also forms the accessible text "title: second".
            for (int i = 0; i + 1 < pairs.Length; i += 2)
                seg.Add(pairs[i], pairs[i + 1], title + ": " + pairs[i + 1]);
            seg.Picked += v => { if (Picked != null) Picked(v); };
            Controls.Add(seg);
        }

        static Font TitleFont { get { return UI.F(10.0f); } }

        /// <summary>Sarlavha va segment bitta qatorga sig'adimi.</summary>
        public bool Fits(int width)
            {
            // Single-line layout needs the title width, a UI.D(20) gap and the segment's natural
            // width within the width minus both side insets.
            int need = UI.Measure(Title, TitleFont).Width + UI.D(20) + seg.NaturalWidth;
            return need <= width - UI.D(PadX) * 2;
        }

        public int HeightFor(int width)
            {
            // Stacked rows are UI.D(30) taller, matching the title at UI.D(12) and the segment
            // moved down to UI.D(38).
            return stacked ? UI.D(50) + Segmented.H
                : UI.D(20) + Segmented.H;
        }

        public string Value { get { return seg.Value; } set { seg.Value = value; } }

        void Place()
            {
            // Place can be reached from OnResize or SetTheme before the constructor has assigned
            // seg, so it does nothing until then.
            if (seg == null) return;
            int padX = UI.D(PadX);
            if (stacked)
                seg.SetBounds(padX, UI.D(38), Width - padX * 2, Segmented.H);
            else
                {
                // Side by side, the segment keeps its natural width unless the row is narrower,
                // and is right-aligned and centred vertically.
                int leftCap = seg.NaturalWidth, w = Math.Min(leftCap, Width - padX * 2);
                seg.SetBounds(Width - padX - w, (Height - Segmented.H) / 2, w, Segmented.H);
            }
            seg.BackColor = th.Card;
        }

        protected override void OnResize(EventArgs e) { base.OnResize(e); Place(); }

        public override void SetTheme(Theme t)
            {
            base.SetTheme(t);
            seg.SetTheme(t);
            Place();
        }

        protected override void OnBackColorChanged(EventArgs e) { base.OnBackColorChanged(e); seg.BackColor = th.Card; }

        protected override void OnPaint(PaintEventArgs e)
            {
            Graphics g = e.Graphics;
            PaintGroup(g, th.Card);
            int padX = UI.D(PadX);
            var tr = (stacked)? new Rectangle(padX, UI.D(12), Width - padX * 2, UI.D(18))
                : new Rectangle(padX, 0, Math.Max(0, seg.Left - padX - UI.D(12)), Height);
            UI.Text(g, Title, TitleFont, tr, th.Text, TextFormatFlags.Default);
        }
    }

    /// <summary>Vazifalar paneli ko'rsatkichi ko'rinishi sozlamalari.</summary>
    internal class WidgetOpts
    {
        /// <summary>
        /// Field defaults are also the fallbacks Load uses for missing or unrecognised values.
        /// </summary>
        public string Style = "bars", Center = "logo", Caption = "name", Color = "level";
        public string Metrics = "sw", Value = "used";

        public static WidgetOpts Load()
            {
            var o = new WidgetOpts();
            try
                {
                // Each stored value is accepted only if it is in its allowed list, so an unknown
                // string falls back to the default instead of reaching the painters.
                o.Style = Pick(Settings.GetPath("taskbar.style", "bars"), Styles, "bars");
                o.Center = Pick(Settings.GetPath("taskbar.center", "logo"), new[] { "logo", "account" }, "logo");
                o.Caption = Pick(Settings.GetPath("taskbar.caption", "name"), new[] { "name", "reset", "none" }, "name");
                o.Color = Pick(Settings.GetPath("taskbar.color", "level"), new[] { "level", "brand" }, "level");
                o.Metrics = Pick(Settings.GetPath("taskbar.metrics", "sw"), new[] { "sw", "sm", "wm" }, "sw");
                o.Value = Pick(Settings.GetPath("taskbar.value", "used"), new[] { "used", "left" }, "used");
            }
            catch { }
            // Without the "widget" license every option is reset to defaults; if the license check
            // itself throws, the loaded values are returned.
            try { if (!License.Has("widget")) return new WidgetOpts(); }
            catch { }
            return o;
        }

        static string Pick(string v, string[] ok, string def)
            {
            // Matching is exact and case-sensitive: "Bars" is not accepted and yields def.
            return Array.IndexOf(ok, v) >= 0 ? v : def;
        }

        public WidgetOpts With(string style)
            {
            // Returns a new copy that differs only in Style, leaving this instance unchanged.
            return new WidgetOpts { Style = style, Center = Center, Caption = Caption,
                Color = Color, Metrics = Metrics, Value = Value };
        }

        public static readonly string[] Styles = { "bars", "split", "rings", "numbers", "gauge", "minimal" };

        /// <summary>Har bir uslubdagi bitta blokning asosiy eni.</summary>
        public static int BlockWidth(string style)
            {
            // Widths are in unzoomed units and feed the preview's width calculation; any
            // unrecognised style gets the "bars" width of 164.
            switch (style)
            {
                case "split": return 142;
                case "rings": return 130;
                case "numbers": return 132;
                case "gauge": return 120;
                case "minimal": return 84;
                default: return 164; // bars
            }
        }

        public static string StyleName(string style)
            {
            // Any style not listed, including "bars", gets the "Chiziqlar" name.
            switch (style)
            {
                case "split": return L.T("Donut (ikki yarim)");
                case "rings": return L.T("Ikki halqa");
                case "numbers": return L.T("Katta raqamlar");
                case "gauge": return L.T("Spidometr");
                case "minimal": return L.T("Minimal");
                default: return L.T("Chiziqlar");
            }
        }
    }
}
