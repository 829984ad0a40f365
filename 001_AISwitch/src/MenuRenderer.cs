/*
 * Renders and builds the app's themed drop-down menus on top of the WinForms professional
 * renderer. Menus creates the item kinds (plain, glyph, destructive, tile with note, meter row,
 * submenu) as MenuItemX instances, attaches a MenuRenderer and corner styling, and widens strips
 * so notes, meters and mini bars fit. MenuRenderer's overrides read each item's MenuItemX fields
 * to pick colours and layout, and they share column positions from MeterCols and MiniX so that
 * measuring and drawing agree. ShowBelow opens a menu under a control and disposes its images and
 * the menu after it closes. UiaBridge and OwnedProvider answer UI Automation root requests for
 * owner-drawn Owned elements.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Windows.Forms;

namespace AISwitch {
    // Themed dropdown. On Win11 the shadow comes from DWM and the menu draws no border of its own;
    // elsewhere one hairline keeps the edge.
    internal class MenuRenderer : ToolStripProfessionalRenderer {
        /// <summary>
        /// Theme used for every colour; the same theme also feeds the MenuColors table handed to
        /// the base renderer.
        /// </summary>
        private readonly Theme t;
        /// <summary>
        /// Turning off RoundedEdges keeps the base renderer from drawing its own rounded strip
        /// edges.
        /// </summary>
        public MenuRenderer(Theme t) : base(new MenuColors(t)) { this.t = t; RoundedEdges = false; }

        /// <summary>
        /// Recomputed from the theme on every read; dark themes darken the card colour by 12%.
        /// </summary>
        private Color Surface { get { return Menus.Surface(t); } }
        /// <summary>
        /// A disabled item is never hot, even under the mouse, so it gets no highlight pill and its
        /// glyph keeps the faint colour.
        /// </summary>
        private static bool Hot(ToolStripItem it) { return (it.Selected || it.Pressed) && it.Enabled; }
        /// <summary>
        /// Only MenuItemX carries the Danger flag; any other item is treated as ordinary.
        /// </summary>
        private static bool IsDanger(ToolStripItem it) { var d = it as MenuItemX; return d != null && d.Danger; }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e) {
            // Top-level strips, and drop-downs on older systems, fall through to the one-pixel
            // rectangle; Width - 1 and Height - 1 keep its right and bottom edges inside the
            // strip.
            if (UI.IsWin11 && e.ToolStrip is ToolStripDropDown) return;
            using (var pen = new Pen(Menus.Border(t)))
                e.Graphics.DrawRectangle(pen, 0, 0, e.ToolStrip.Width - 1, e.ToolStrip.Height - 1);
        }

        // inset pill across the visible row; the destructive row gets a light red highlight
        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e) {
            // Rows that are not hot keep the strip's own background.
            if (!Hot(e.Item)) return;
            var g = e.Graphics; g.SmoothingMode = SmoothingMode.AntiAlias;
            var surf = Surface;
            // Pressed counts only for items without a submenu, so a parent whose submenu is open
            // keeps the hover tone rather than the pressed tone.
            bool flat = e.Item.Pressed && !(e.Item is ToolStripDropDownItem d && d.HasDropDownItems);
            // Red mix strength is picked by theme and state: dark pressed 0.24, dark hover 0.15,
            // light pressed 0.17, light hover 0.10.
            Color c = IsDanger(e.Item) ? UI.Mix(surf, t.Red, flat ? (t.Dark ? 0.24f : 0.17f) : (t.Dark ? 0.15f : 0.10f))
                : (flat ? t.Pressed(surf) : t.Hover(surf));
            // Inset UI.D(5) on both sides and one pixel at top and bottom. VisibleWidth is used so
            // the right inset stays visible when the strip is narrower than the item.
            UI.Fill(g, new RectangleF(UI.D(5), 1, Menus.VisibleWidth(e.Item) - UI.D(10), e.Item.Height - 2), UI.D(5), c);
        }

        protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e) {
            // The line sits at the vertical middle of the separator item and is inset UI.D(14)
            // from both ends.
            int mid = e.Item.Height / 2;
            using (var pen = new Pen(t.Separator))
                e.Graphics.DrawLine(pen, UI.D(14), mid, e.Item.Width - UI.D(14), mid);
        }

        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e) {
            // Three paths follow: meter rows draw everything themselves, rows without a note go
            // through the base renderer, and rows with a note draw two lines by hand.
            var it = e.Item as MenuItemX;
            if (it?.Meter != null) { DrawMeter(e.Graphics, it, e.TextRectangle.X + UI.D(3)); return; }
            // Disabled plain items use Muted and disabled MenuItemX rows use Faint; enabled
            // destructive rows use Danger.
            Color c = !e.Item.Enabled ? (it == null ? t.Muted : t.Faint) : (IsDanger(e.Item) ? t.Danger : t.Text);
            if (it == null || string.IsNullOrEmpty(it.Note)) {
                var r = e.TextRectangle;
                // on drop-downs the text spans the full row height
                if (e.Item.IsOnDropDown) e.TextRectangle = new Rectangle(r.X, 0, r.Width, e.Item.Height);
                e.TextFormat |= TextFormatFlags.VerticalCenter;
                // The colour has to be set on the event args before the base call, because the
                // base renderer reads TextColor from them.
                e.TextColor = c; base.OnRenderItemText(e); return;
            }
            // label over a smaller, lighter note — the two lines read as one row
            var g = e.Graphics; var nf = Menus.NoteFont;
            // "Ag" is measured to get a full line height with ascender and descender. Example:
            // item height 60, h1 17, gap 1, h2 15 gives top = (60 - 17 - 1 - 15) / 2 = 13, so the
            // label is at 13 and the note at 31.
            int h1 = UI.Measure("Ag", e.TextFont).Height, h2 = UI.Measure("Ag", nf).Height, gap = UI.D(1);
            int top = (e.Item.Height - h1 - gap - h2) / 2, x = e.TextRectangle.X + UI.D(3);
            // Text stops UI.D(12) short of the visible edge. With a mini column it stops UI.D(10)
            // before MiniX, so the text does not run under the bars.
            int w = Menus.VisibleWidth(e.Item) - x - UI.D(12);
            if (it.Mini != null) w = MiniX(it) - UI.D(10) - x;
            // NoPrefix shows an ampersand literally instead of turning it into a mnemonic
            // underline.
            UI.Text(g, e.Text, e.TextFont, new Rectangle(x, top, w, h1), c, TextFormatFlags.NoPrefix);
            UI.Text(g, it.Note, nf, new Rectangle(x, top + h1 + gap, w, h2), e.Item.Enabled ? t.Muted : t.Faint, TextFormatFlags.NoPrefix);
            if (it.Mini != null) DrawMini(g, it);
        }

        // x where the mini column starts; one value everywhere it is drawn or measured
        private static int MiniX(MenuItemX x) { return Menus.VisibleWidth(x) - UI.D(16) - Menus.MiniSpace; }

        // up to two mini meters, stacked
        private void DrawMini(Graphics g, MenuItemX x) {
            // Entries past the second are ignored, and an empty array draws nothing.
            int rows = Math.Min(2, x.Mini.Length);
            if (rows == 0) return;
            var mf = Menus.MiniFont; int rh = UI.Measure("Ag", mf).Height, gap = UI.D(2);
            float bw = Menus.MiniWidth, bh = UI.D(4);
            // The stacked rows are centred as one block. Example: two rows of rh 14 with gap 2
            // make 30 pixels; in a 60-pixel item, top = 15.
            int r = MiniX(x), top = (x.Height - (rows * rh + (rows - 1) * gap)) / 2;
            // values are right-aligned in the space after the bar
            int tx = r + (int)bw + UI.D(6), tw = Menus.MiniSpace - (int)bw - UI.D(6);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            var track = Menus.Track(t);
            for (int i = 0; i < rows; i++) {
                var m = x.Mini[i];
                Color bc = t.Level(m.Pct);
                // Percentages of 70 or more take the level colour; null or lower values stay
                // muted.
                Color pc = m.Pct.HasValue && m.Pct.Value >= 70 ? t.LevelText(m.Pct) : t.Muted;
                // In disabled rows the bar is half-blended into the surface and the value turns
                // faint.
                if (!x.Enabled) { bc = UI.Mix(bc, Surface, 0.5f); pc = t.Faint; }
                // Each bar is centred vertically inside its own text row.
                UI.Bar(g, new RectangleF(r, top + (rh - bh) / 2, bw, bh), m.Pct, track, bc);
                UI.Text(g, m.Value, mf, new Rectangle(tx, top, tw, rh), pc, TextFormatFlags.NoPrefix | TextFormatFlags.Right);
                top += rh + gap;
            }
        }

        // label, bar, value and optional note in columns shared across the menu
        private void DrawMeter(Graphics g, MenuItemX it, int left) {
            var m = it.Meter;
            // Widths are computed from every meter row of the owning strip, so labels, bars and
            // values line up across rows; they are recomputed on each paint.
            var cols = Menus.MeterCols(it.Owner);
            int h = it.Height; TextFormatFlags f = TextFormatFlags.NoPrefix;

            UI.Text(g, m.Label, Menus.ItemFont, new Rectangle(left, 0, cols[0] + UI.D(2), h), t.Muted, f);
            // The bar starts MeterGap after the widest label, not after this row's label.
            int x = left + cols[0] + Menus.MeterGap;
            float bh = UI.D(5);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // The track colour comes from Menus.Track, so all meters share one background tone.
            UI.Bar(g, new RectangleF(x, (h - bh) / 2, Menus.MeterBar, bh), m.Pct, Menus.Track(t), t.Level(m.Pct));
            int vx = x + Menus.MeterBar + UI.D(8);
            // Values are right-aligned in a box as wide as the widest value, so they line up on
            // their right edges.
            UI.Text(g, m.Value, Menus.ValueFont, new Rectangle(vx, 0, cols[1] + UI.D(2), h),
                t.LevelText(m.Pct), TextFormatFlags.Right | f);
            if (!string.IsNullOrEmpty(m.Note)) {
                // The note starts one MeterGap after the value column. MeterWidth adds up the same
                // offsets when sizing the strip, so the two must change together.
                int nx = vx + cols[1] + UI.D(2) + Menus.MeterGap;
                UI.Text(g, m.Note, Menus.NoteFont, new Rectangle(nx, 0, Menus.VisibleWidth(it) - nx - UI.D(12), h), t.Muted, f);
            }
        }

        // all kinds read .Glyph, so an icon that loses its image keeps its meaning and its colour
        protected override void OnRenderItemImage(ToolStripItemImageRenderEventArgs e) {
            var it = e.Item as MenuItemX;
            // Glyph takes priority; otherwise Tag is used if it holds a string. Item and Rich set
            // both to the same value.
            string icon = (it != null && it.Glyph != null) ? it.Glyph : e.Item.Tag as string;
            var g = e.Graphics; var r = (RectangleF)e.ImageRectangle;
            if (it != null && !it.Tile.IsEmpty) {           // rich item: coloured tile, glyph or initial
                float s = UI.D(28);
                // A UI.D(28) square at the image rectangle's left edge, centred vertically.
                r = new RectangleF(r.X, r.Y + r.Height / 2 - s / 2, s, s);
                g.SmoothingMode = SmoothingMode.AntiAlias;
                // A disabled tile is blended 55% toward the surface.
                Color tile = e.Item.Enabled ? it.Tile : UI.Mix(it.Tile, Surface, 0.55f);
                // The tile's gradient runs top to bottom, from a 16% white mix down to the tile
                // colour. The brush rectangle extends one pixel past the path at top and bottom,
                // so the edges do not pick up the wrapped colour.
                using (var path = UI.Round(r, UI.D(7)))
                using (var b = new LinearGradientBrush(new RectangleF(r.X, r.Y - 1, r.Width, r.Height + 2),
                    UI.Mix(tile, Color.White, 0.16f), tile, 90f)) g.FillPath(b, path);
                // If an initial is set, it is drawn instead of the glyph.
                if (it.Initial != null) UI.Text(g, it.Initial, UI.Semi(10.5f), Rectangle.Round(r),
                    Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix);
                else if (icon != null) UI.Glyph(g, icon, 11, r, Color.White, 0);
                if (it.Checked) {                            // the checked one gets a green dot on a surface ring
                    float o = UI.D(10);
                    // The dot sits on the tile's bottom-right corner, pushed UI.D(2) outward. A
                    // surface-coloured disc UI.D(3) wider is drawn first, so the green dot stands
                    // apart from the tile.
                    float cx = r.Right - o / 2 + UI.D(2), cy = r.Bottom - o / 2 + UI.D(2);
                    UI.Dot(g, cx, cy, o + UI.D(3), Surface); UI.Dot(g, cx, cy, o, t.Green);
                }
                return;
            }
            // Items without a glyph get the base renderer's normal image drawing.
            if (icon == null) { base.OnRenderItemImage(e); return; }
            // Colour priority is disabled, then destructive, then hot, then the muted rest state.
            Color c = !e.Item.Enabled ? t.Faint : IsDanger(e.Item) ? t.Danger : (Hot(e.Item) ? t.Text : t.Muted);
            // The glyph is drawn in place of the item's bitmap, shifted into the tile column when
            // the menu has tiles.
            UI.Glyph(g, icon, 10, InColumn(e.ToolStrip, r), c, 0);
        }

        private static bool HasTiles(ToolStrip s) {
            if (s == null) return false;
            // One tile anywhere in the strip widens the whole image column, so every row is
            // affected.
            foreach (var it in s.Items) { var x = it as MenuItemX; if (x != null && !x.Tile.IsEmpty) return true; }
            return false;
        }

        // a wider column must not drag the ordinary glyphs in the same menu with it
        private static RectangleF InColumn(ToolStrip s, RectangleF r) {
            // Example: with tiles the column is UI.D(28) wide; a 16-wide rectangle moves right by
            // (28 - 16) / 2 = 6, so it stays centred.
            if (!HasTiles(s)) return r;
            float w = UI.D(28);
            return new RectangleF(r.X + (w - r.Width) / 2, r.Y, r.Width, r.Height);
        }

        protected override void OnRenderItemCheck(ToolStripItemImageRenderEventArgs e) {
            var it = e.Item as MenuItemX; if (it != null && !it.Tile.IsEmpty) return;   // the tile's dot carries it
            var g = e.Graphics; g.SmoothingMode = SmoothingMode.AntiAlias;
            // The check mark uses the same column shift as the glyphs, so checks and icons line
            // up.
            var r = InColumn(e.ToolStrip, (RectangleF)e.ImageRectangle);
            // Pen width scales with UI.S. The tick joins points at 22%/52%, 42%/72% and 80%/30% of
            // the rectangle.
            using (var pen = new Pen(e.Item.Enabled ? t.AccentText : t.Faint, 1.8f * UI.S) {
                StartCap = LineCap.Round, EndCap = LineCap.Round, LineJoin = LineJoin.Round })
                g.DrawLines(pen, new[] { new PointF(r.X + r.Width * 0.22f, r.Y + r.Height * 0.52f),
                    new PointF(r.X + r.Width * 0.42f, r.Y + r.Height * 0.72f), new PointF(r.X + r.Width * 0.8f, r.Y + r.Height * 0.3f) });
        }

        protected override void OnRenderArrow(ToolStripArrowRenderEventArgs e) {
            // Submenu arrows on drop-downs are drawn as a size-7 glyph that follows the hot and
            // enabled state. Arrows on top-level strips use the base arrow in Muted.
            if (e.Item != null && e.Item.IsOnDropDown) {
                UI.Glyph(e.Graphics, "\uE76C", 7, e.ArrowRectangle, e.Item.Enabled ? (Hot(e.Item) ? t.Text : t.Muted) : t.Faint, 0);
                return;
            }
            e.ArrowColor = t.Muted; base.OnRenderArrow(e);
        }
    }

    // shared menu construction: theming, item kinds, rendering helpers on MenuItemX
    internal static class Menus {
        /// <summary>
        /// These members call UI.F or UI.Semi on every read rather than holding a font.
        /// </summary>
        public static Font ItemFont { get { return UI.F(9.75f); } }
        public static Font NoteFont { get { return UI.F(8.5f); } }
        public static Font ValueFont { get { return UI.Semi(9.75f); } }
        /// <summary>
        /// Meter bar length, and the gap used between meter columns.
        /// </summary>
        public static int MeterBar { get { return UI.D(104); } }
        public static int MeterGap { get { return UI.D(12); } }

        // the mini bars and their values, with room for the widest value
        public static int MiniWidth { get { return UI.D(34); } }
        public static Font MiniFont { get { return UI.F(8f); } }
        /// <summary>
        /// The bar, a UI.D(6) gap, the width of "100%" in MiniFont, and one pixel. DrawMini gives
        /// the value whatever is left after the bar and gap.
        /// </summary>
        public static int MiniSpace { get { return MiniWidth + UI.D(6) + UI.Measure("100%", MiniFont).Width + UI.D(1); } }

        // the track's own tone, shared by every meter, so the bars read as one control
        public static Color Track(Theme t) { return t.Dark ? UI.Mix(Surface(t), Color.White, 0.17f) : UI.Mix(Surface(t), Color.FromArgb(120, 120, 128), 0.26f); }

        /// <summary>
        /// Dark menus sit 12% darker than the theme's card colour; light menus use the card colour
        /// as is.
        /// </summary>
        public static Color Surface(Theme t) { return t.Dark ? UI.Mix(t.Card, Color.Black, 0.12f) : t.Card; }
        /// <summary>
        /// The border shifts the surface 13% toward white on dark themes and 13% toward black on
        /// light ones.
        /// </summary>
        public static Color Border(Theme t) { return t.Dark ? UI.Mix(Surface(t), Color.White, 0.13f) : UI.Mix(Surface(t), Color.Black, 0.13f); }

        private static void Style(ToolStripDropDownMenu m, Theme t) {
            // Turning on ShowImageMargin reserves the column that glyphs, tiles and checks are
            // drawn in.
            m.Renderer = new MenuRenderer(t); m.Font = ItemFont; m.ShowImageMargin = true;
            // Round corners and the border colour are applied both when the handle is created and
            // on every open.
            EventHandler style = (s, e) => { UI.RoundCorners(m.Handle); UI.BorderColor(m.Handle, Border(t)); };
            m.HandleCreated += style; m.Opened += style;
        }

        // even breathing room above and below, so nothing presses against the edges
        internal static Padding Pad(Padding p) { return new Padding(p.Left, UI.D(5), p.Right, UI.D(5)); }

        // extra line width when a column carries notes, in the menu's own scaled pixels
        private static int NoteExtra(ToolStrip s) {
            // wide tracks the widest label among all available menu items; need tracks the widest
            // width any MenuItemX row asks for. cols starts at -1, so MeterWidth runs at most once
            // per call.
            int wide = 0, need = 0, cols = -1;
            foreach (var it in s.Items) {
                // Separators and hidden items do not count toward either width.
                var m = it as ToolStripMenuItem; if (m == null || !m.Available) continue;
                int w = UI.Measure(m.Text, m.Font).Width; wide = Math.Max(wide, w);
                var mx = m as MenuItemX; if (mx == null) continue;
                // A meter row needs the full meter layout width, whatever its label length.
                if (mx.Meter != null) { if (cols < 0) cols = MeterWidth(s); need = Math.Max(need, cols); continue; }
                int extra = w;
                // Example: widest label 80, note 120 wide gives extra = max(80, 120 + UI.D(4)).
                if (!string.IsNullOrEmpty(mx.Note)) extra = Math.Max(extra, UI.Measure(mx.Note, NoteFont).Width + UI.D(4));
                if (mx.Mini != null) extra += UI.D(14) + MiniSpace;   // bars and totals drawn from the right
                need = Math.Max(need, extra);
            }
            // Returns only the shortfall beyond the widest label; when labels already fit, the
            // result is zero, never negative.
            return Math.Max(0, need - wide);
        }

        // longest label, value and note across the column's meters, measured together
        internal static int[] MeterCols(ToolStrip s) {
            // Returns {label, value, note} widths. A null strip, or one without meters, yields
            // zeros, and hidden meter rows are left out.
            int lw = 0, vw = 0, nw = 0;
            if (s != null) foreach (var it in s.Items) {
                var mx = it as MenuItemX; if (mx == null || mx.Meter == null || !mx.Available) continue;
                lw = Math.Max(lw, UI.Measure(mx.Meter.Label, ItemFont).Width);
                vw = Math.Max(vw, UI.Measure(mx.Meter.Value, ValueFont).Width);
                if (!string.IsNullOrEmpty(mx.Meter.Note))
                    nw = Math.Max(nw, UI.Measure(mx.Meter.Note, NoteFont).Width);
            }
            return new[] { lw, vw, nw };
        }

        private static int MeterWidth(ToolStrip s) {
            var c = MeterCols(s);
            // Mirrors DrawMeter's offsets: UI.D(3) indent, label, gap, bar, UI.D(8), value,
            // UI.D(2), and the note column only when some meter has a note.
            return UI.D(3) + c[0] + MeterGap + MeterBar + UI.D(8) + c[1] + UI.D(2)
                + (c[2] > 0 ? MeterGap + c[2] + UI.D(2) : 0);
        }

        // autosized strips take note width into account, or the right column runs under the bars
        internal static System.Drawing.Size Fit(ToolStrip s, System.Drawing.Size pref) {
            // When nothing needs extra room, the preferred size is returned unchanged.
            int extra = NoteExtra(s);
            return extra > 0 ? new System.Drawing.Size(pref.Width + extra, pref.Height) : pref;
        }

        // every item's right padding makes room for the widest note
        internal static void Widen(ToolStrip s) {
            // Every MenuItemX gets the same right padding, UI.D(14) plus the shortfall. Items that
            // already have it are skipped, so repeated calls change nothing.
            int extra = UI.D(14) + NoteExtra(s);
            foreach (var it in s.Items) { var mx = it as MenuItemX; if (mx != null && mx.Padding.Right != extra) mx.Padding = new Padding(mx.Padding.Left, mx.Padding.Top, extra, mx.Padding.Bottom); }
        }

        // what the shortened strip actually shows; 1px for GDI coordinate truncation
        internal static int VisibleWidth(ToolStripItem it) {
            var s = it.Owner;
            // Example: strip 200 wide, item at X 2 and 210 wide gives min(210, 200 - 2 - 1) = 197.
            // Without an owner the item's own width is used, and the result is never negative.
            return s == null ? it.Width : Math.Max(0, Math.Min(it.Width, s.Width - it.Bounds.X - 1));
        }

        public static ContextMenuStrip Make(Theme t) {
            // Menus from Make are meant to be shown through ShowBelow, which disposes them after
            // closing.
            var m = new MenuStripX(); Style(m, t); return m;
        }
        public static ToolStripMenuItem Item(string text, EventHandler click) {
            // These are the default paddings every other builder starts from; only the click
            // handler is optional.
            var it = new MenuItemX(text) { Padding = new Padding(UI.D(4), UI.D(6), UI.D(14), UI.D(6)) };
            if (click != null) it.Click += click; return it;
        }
        public static ToolStripMenuItem Item(string text, string glyph, Theme t, EventHandler click) {
            var it = (MenuItemX)Item(text, click);
            // The bitmap in Text colour lets WinForms size the image margin, but the renderer
            // draws the glyph from Glyph or Tag instead of the bitmap.
            if (glyph != null) { it.Image = UI.GlyphImage(glyph, t.Text); it.Glyph = glyph; it.Tag = glyph; }
            return it;
        }
        // destructive item: red glyph and light red highlight; house colour for ordinary rows
        public static ToolStripMenuItem Danger(string text, string glyph, Theme t, EventHandler click) {
            var it = (MenuItemX)Item(text, glyph, t, click);
            // The flag only changes drawing: danger colours for text, glyph and highlight.
            it.Danger = true; return it;
        }
        // drawn tile with a glyph or initial, and a note line under the text
        public static ToolStripMenuItem Rich(string text, string note, string glyph, string initial, Color tile, EventHandler click) {
            var it = (MenuItemX)Item(text, click);
            int side = UI.D(28);
            it.Glyph = glyph; it.Tag = glyph; it.Initial = initial; it.Note = note; it.Tile = tile;
            // A blank 28-by-1 bitmap with scaling off makes WinForms reserve a 28-wide image
            // column; the renderer paints the tile there instead.
            it.Image = new Bitmap(side, 1); it.ImageScaling = ToolStripItemImageScaling.None;
            it.AccessibleDescription = note;
            // Taller padding gives room for the label and the note line.
            it.Padding = new Padding(UI.D(4), UI.D(11), UI.D(14), UI.D(11));
            return it;
        }
        // disabled display row: label, bar, value and optional note
        public static ToolStripMenuItem Meter(string label, double? pct, string value, string note) {
            var it = (MenuItemX)Item(label, null);
            // A null value becomes empty, so the accessible name and the value column never see
            // null.
            it.Meter = new MenuMeter { Label = label, Pct = pct, Value = value ?? "", Note = note };
            // Disabled, so the row cannot be clicked and never gets a highlight; the padding is
            // tighter than on ordinary rows.
            it.Enabled = false; it.Padding = new Padding(UI.D(4), UI.D(3), UI.D(14), UI.D(3));
            // Screen readers hear e.g. "Disk: 42%, 3 GB free", or just "Disk: 42%" without a note.
            it.AccessibleName = label + ": " + it.Meter.Value + (string.IsNullOrEmpty(note) ? "" : ", " + note);
            return it;
        }
        public static ToolStripMenuItem Sub(string text, string glyph, Theme t, IEnumerable<ToolStripItem> items) {
            // The parent has no click handler; its drop-down gets the same renderer and styling as
            // the root menu.
            var parent = Item(text, glyph, t, null);
            var dd = new DropDownX(); Style(dd, t);
            foreach (ToolStripItem it in items) dd.Items.Add(it);
            parent.DropDown = dd; return parent;
        }

        // disposes item images, including those of submenus
        public static void FreeImages(ToolStripItemCollection items) {
            // Recurses into submenus, so images at any depth are disposed.
            foreach (ToolStripItem it in items) {
                if (it.Image != null) it.Image.Dispose();
                var d = it as ToolStripDropDownItem;
                if (d != null && d.HasDropDownItems) FreeImages(d.DropDownItems);
            }
        }

        public static void ShowBelow(ContextMenuStrip m, Control at) {
            // Cleanup runs once the menu has closed.
            m.Closed += delegate {
                Action free = delegate { FreeImages(m.Items); m.Dispose(); };
                // When the anchor control has a live handle, disposal is queued with BeginInvoke,
                // so it runs after the Closed event returns; otherwise it runs at once.
                if (at.IsHandleCreated && !at.IsDisposed) at.BeginInvoke(free); else free();
            };
            // BelowLeft from the control's bottom-right corner aligns the menu's right edge with
            // the control, UI.D(4) below it.
            m.Show(at, new Point(at.Width, at.Height + UI.D(4)), ToolStripDropDownDirection.BelowLeft);
        }
    }

    // answers UIA root requests for owner-drawn elements with their own provider
    internal static class UiaBridge {
        /// <summary>
        /// WM_GETOBJECT is the window message assistive clients send; -25 is the UI Automation root
        /// object id.
        /// </summary>
        private const int WM_GETOBJECT = 0x3D;
        private const int UiaRootObjectId = -25;

        public static bool Handle(Owned o, ref Message m) {
            // LParam is narrowed through long so the value still compares as -25 on 64-bit
            // processes. Any other request returns false and is left to the caller.
            if (m.Msg != WM_GETOBJECT || (int)(long)m.LParam != UiaRootObjectId) return false;
            // Any failure reports the message as unhandled rather than throwing out of the window
            // procedure.
            try { return Reply(o, ref m); } catch { return false; }
        }

        // kept out of line so the automation assemblies load only when asked for
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool Reply(Owned o, ref Message m) {
            var provider = o.UiaProvider as OwnedProvider;
            // The provider is created on first request and cached on the element, so later
            // requests reuse it.
            if (provider == null) { provider = new OwnedProvider(o); o.UiaProvider = provider; }
            m.Result = AutomationInteropProvider.ReturnRawElementProvider(o.Handle, m.WParam, m.LParam, provider);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ToggleChanged(Owned o, bool on) {
            try {
                var p = o.UiaProvider as OwnedProvider;
                if (p == null || !AutomationInteropProvider.ClientsAreListening) return;
                AutomationInteropProvider.RaiseAutomationPropertyChangedEvent(p, new AutomationPropertyChangedEventArgs(
                    TogglePatternIdentifiers.ToggleStateProperty, on ? ToggleState.Off : ToggleState.On, on ? ToggleState.On : ToggleState.Off));
            } catch { }
        }
    }

    internal class OwnedProvider : IRawElementProviderSimple, IInvokeProvider, IToggleProvider {
        /// <summary>
        /// The handle is captured at construction and later serves as the host provider.
        /// </summary>
        private readonly Owned o; private readonly IntPtr hwnd;
        public OwnedProvider(Owned o) { this.o = o; hwnd = o.Handle; }

        public ProviderOptions ProviderOptions { get { return ProviderOptions.ServerSideProvider; } }
        public IRawElementProviderSimple HostRawElementProvider {
            get { return AutomationInteropProvider.HostProviderFromHandle(hwnd); }
        }

        /// <summary>
        /// Only clickable elements with a CheckState value act as toggles.
        /// </summary>
        private bool IsToggle { get { return o.Clickable && o.CheckState.HasValue; } }

        /// <summary>
        /// Non-clickable elements expose no pattern. Toggles expose only Toggle, and other
        /// clickable elements expose only Invoke.
        /// </summary>
        public object GetPatternProvider(int patternId) {
            if (!o.Clickable) return null;
            if (IsToggle) return patternId == TogglePatternIdentifiers.Pattern.Id ? (object)this : null;
            return patternId == InvokePatternIdentifiers.Pattern.Id ? (object)this : null;
        }

        // maps the WinForms role onto a UIA control type
        private int ControlTypeId {
            get {
                switch (o.AccessibleRole) {
                    case System.Windows.Forms.AccessibleRole.PushButton: return ControlType.Button.Id;
                    case System.Windows.Forms.AccessibleRole.CheckButton: return ControlType.CheckBox.Id;
                    case System.Windows.Forms.AccessibleRole.StaticText: return ControlType.Text.Id;
                    case System.Windows.Forms.AccessibleRole.Animation: return ControlType.ProgressBar.Id;
                    default: return ControlType.Group.Id;
                }
            }
        }

        /// <summary>
        /// Unknown property ids return null, which leaves them to the host provider's defaults.
        /// </summary>
        public object GetPropertyValue(int id) {
            if (id == AutomationElementIdentifiers.ControlTypeProperty.Id) return ControlTypeId;
            if (id == AutomationElementIdentifiers.NameProperty.Id) return o.UiaName;
            if (id == AutomationElementIdentifiers.HelpTextProperty.Id) return o.AccessibleDescription;
            if (id == AutomationElementIdentifiers.IsKeyboardFocusableProperty.Id) return o.Clickable;
            if (id == AutomationElementIdentifiers.IsControlElementProperty.Id) return true;
            if (id == AutomationElementIdentifiers.IsContentElementProperty.Id)
                return o.Clickable || o.AccessibleRole != System.Windows.Forms.AccessibleRole.Grouping;
            if (id == AutomationElementIdentifiers.LocalizedControlTypeProperty.Id
                && o.AccessibleRole == System.Windows.Forms.AccessibleRole.Alert) return L.T("xabar");
            return null;
        }

        /// <summary>
        /// Invoke and Toggle both end in one posted click; the element itself flips its state.
        /// </summary>
        public void Invoke() { Post(); }
        public void Toggle() { Post(); }

        private void Post() {
            // Disposed elements, or ones without a handle, report themselves gone to the
            // automation client.
            if (o.IsDisposed || !o.IsHandleCreated) throw new ElementNotAvailableException();
            // The click is queued on the element's thread, so the automation call returns without
            // waiting for it.
            o.BeginInvoke((Action)o.PerformClick);
        }

        /// <summary>
        /// Only a true CheckState reports On; false and null both report Off.
        /// </summary>
        public ToggleState ToggleState { get { return o.CheckState == true ? ToggleState.On : ToggleState.Off; } }
    }
}
