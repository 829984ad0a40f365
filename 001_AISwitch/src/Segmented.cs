/*
 * Provides a segmented picker and a style preview tile. Segmented paints a rounded track and
 * splits its width among Segment children. Each segment repaints its own slice of that same track,
 * then a fading selection pill, a divider and its text, so the control looks like one surface.
 * Clicking a segment does not change Value; it only raises Picked, and the selection moves when
 * Value is set. StyleTile draws a taskbar-like strip with a widget bitmap for one style and the
 * style name below it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace AISwitch {
   // Segmented control: a rounded track holding equal-width segments.
   class Segmented : Owned {
      /// <summary>
      /// List order is left-to-right order; Next and OnResize rely on it.
      /// </summary>
      public readonly List<Segment> Items = new List<Segment>();
      /// <summary>Raised when a segment other than the current value is clicked.</summary>
      public event Action<string> Picked;
      /// <summary>
      /// Null until Value is set, so at first every click raises Picked.
      /// </summary>
      string value;

      public Segmented(Theme t) : base(t) { AccessibleRole = AccessibleRole.Grouping; }

      public static int H { get { return UI.D(28); } }
      static int Inset { get { return UI.D(2); } }
      public static float Radius { get { return UI.D(7); } }
      public static Font SegFont { get { return UI.F(9.5f); } }

      public Segment Add(string key, string text, string accName) {
         Segment s = new Segment(th, this, key, text);
         s.AccessibleName = accName;
         // Clicking the segment that matches the current value does nothing.
         s.Click += (o, e) => { if (key != value && Picked != null) Picked(key); };
         Items.Add(s); Controls.Add(s);
         return s;
      }

      public string Value {
         get { return value; }
         // A key that matches no segment leaves every segment unselected.
         set {
            this.value = value;
            foreach (Segment s in Items) s.SetSelected(s.Key == value);
         }
      }

      /// <summary>Width that fits the longest segment text in every segment.</summary>
      public int NaturalWidth {
         get {
            int m = 0;
            foreach (Segment s in Items) m = Math.Max(m, UI.Measure(s.Text, SegFont).Width);
            // Every segment gets the longest text plus 26 units, and the track has a 2-unit inset
            // on each side. For example, three segments with a 50-pixel longest text give
            // 3*(50+26)+4 = 232 before UI.D.
            return Items.Count * (m + UI.D(26)) + 2 * Inset;
         }
      }

      /// <summary>
      /// Returns null for the last segment and for one not in Items.
      /// </summary>
      public Segment Next(Segment s) {
         int i = Items.IndexOf(s);
         return i < 0 || i + 1 >= Items.Count ? null : Items[i + 1];
      }

      protected override void OnResize(EventArgs e) {
         base.OnResize(e);
         int n = Math.Max(1, Items.Count), pad = Inset;
         // Edges are rounded from cumulative positions, so segments abut with no gaps and end
         // exactly at the inset. For example, width 104 and three items give cw = 33.33, edges 2,
         // 35, 69 and 102, and widths 33, 34 and 33.
         float cw = (Width - 2f * pad) / n;
         for (int i = 0; i < Items.Count; i++) {
            int l = pad + (int)Math.Round(i * cw), r = pad + (int)Math.Round((i + 1) * cw);
            Items[i].SetBounds(l, pad, r - l, Height - 2 * pad);
         }
      }

      public override void SetTheme(Theme t) { base.SetTheme(t); foreach (Segment s in Items) s.SetTheme(t); }

      /// <summary>
      /// Segments clear to the host's BackColor, so they must repaint when it changes.
      /// </summary>
      protected override void OnBackColorChanged(EventArgs e) {
         base.OnBackColorChanged(e);
         foreach (Segment s in Items) s.Invalidate();
      }

      protected override void OnPaint(PaintEventArgs e) {
         Graphics g = e.Graphics;
         // Clears first so the corners outside the rounded track show BackColor.
         g.Clear(BackColor);
         g.SmoothingMode = SmoothingMode.AntiAlias;
         UI.Fill(g, new RectangleF(0, 0, Width, Height), Radius, th.SegTrack);
      }
   }

   // One segment: paints its part of the host's track, then the selection pill and the text.
   class Segment : Owned {
      public readonly string Key;
      public bool Selected { get { return sel; } }

      readonly Segmented host;
      bool sel;
      /// <summary>
      /// Selection fade from 0 to 1, read in OnPaint as the pill's strength.
      /// </summary>
      readonly Tween selT;

      public Segment(Theme t, Segmented host, string key, string text) : base(t) {
         this.host = host; Key = key; Text = text;
         MakeClickable(AccessibleRole.PushButton);
         selT = new Tween(this, 0f, 180);
      }

      /// <summary>
      /// Returns early when unchanged, so the fade restarts only on a real change. Siblings are
      /// repainted because each divider depends on its neighbours' selection.
      /// </summary>
      public void SetSelected(bool on) {
         if (sel == on) return;
         sel = on; selT.Go(on ? 1f : 0f);
         if (host != null) foreach (Segment o in host.Items) if ((object)o != (object)this) o.Invalidate();
      }

      protected override void OnPaint(PaintEventArgs e) {
         Graphics g = e.Graphics;
         g.Clear(host.BackColor);
         g.SmoothingMode = SmoothingMode.AntiAlias;
         // Drawing the full host track shifted by -Left and -Top makes this slice line up exactly
         // with the host's own track.
         UI.Fill(g, new RectangleF(-Left, -Top, host.Width, host.Height), Segmented.Radius, th.SegTrack);

         float s = selT.Value;
         // The pill radius is 2 units smaller than the track's, to fit inside the inset.
         float r = Segmented.Radius - UI.D(2);
         RectangleF bgR = new RectangleF(0.5f, 0.5f, Width - 1f, Height - 1.5f);
         // The hover and press tint is drawn only while not fully selected. It blends toward the
         // track colour as the fade rises.
         if (s < 1f && (hoverT > 0f || down)) {
            Color dim = down ? th.Fill(th.SegTrack, th.Dark ? 0.05f : 0.06f)
                             : UI.Mix(th.SegTrack, th.Fill(th.SegTrack, th.Dark ? 0.02f : 0.03f), hoverT);
            UI.Fill(g, bgR, r, UI.Mix(dim, th.SegTrack, s));
         }
         if (s > 0f) {
            // Draws a shadow 1 unit lower whose alpha scales with the fade (70 dark, 26 light),
            // then a faint outline in light themes, then the pill at alpha 255*fade. A pressed
            // pill is mixed 25% toward the track.
            UI.Fill(g, new RectangleF(bgR.X, bgR.Y + UI.D(1), bgR.Width, bgR.Height), r, Color.FromArgb((int)((th.Dark ? 70 : 26) * s), 0, 0, 0));
            if (!th.Dark) UI.Stroke(g, bgR, r, Color.FromArgb((int)(14 * s), 0, 0, 0), 1f);
            UI.Fill(g, bgR, r, UI.Alpha(down ? UI.Mix(th.SegSel, th.SegTrack, 0.25f) : th.SegSel, (int)(255 * s)));
         }

         Segment nx = host.Next(this);
         // A divider is drawn at the right edge only between two unselected segments, so none
         // touches the pill. It is half the height and centred, drawn without anti-aliasing to
         // stay one pixel sharp.
         if (nx != null && !sel && !nx.Selected) {
            g.SmoothingMode = SmoothingMode.None;
            int hh = Height / 2, iy = (Height - hh) / 2;
            using (Pen ck = new Pen(th.Dark ? UI.Mix(th.SegTrack, Color.White, 0.14f) : UI.Mix(th.SegTrack, Color.Black, 0.12f), 1f))
               g.DrawLine(ck, Width - 1, iy, Width - 1, iy + hh);
            g.SmoothingMode = SmoothingMode.AntiAlias;
         }

         Color col = !Enabled ? th.Faint : th.Text;
         Font f = Segmented.SegFont;
         // Text wider than the width minus 12 units drops to a smaller font; anything still too
         // long ends in an ellipsis.
         if (UI.Measure(Text, f).Width > Width - UI.D(12)) f = UI.F(8.5f);
         TextRenderer.DrawText(g, Text, f, new Rectangle(UI.D(4), 0, Width - UI.D(8), Height - UI.D(1)), col,
                               TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.SingleLine |
                               TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
         DrawFocus(g, r + UI.D(1));
      }
   }

   // Style preview tile: a taskbar-like strip with the widget drawn in the given style, and the style name below.
   class StyleTile : Owned {
      public readonly string Style;
      public bool Selected;
      /// <summary>
      /// Status and Opts feed the preview. A null Opts falls back to a default WidgetOpts.
      /// </summary>
      public AppStatus Status;
      public WidgetOpts Opts;

      public StyleTile(Theme t, string style) : base(t) {
         Style = style;
         MakeClickable(AccessibleRole.RadioButton);
         AccessibleName = WidgetOpts.StyleName(style); Text = AccessibleName;
      }

      public static int PreviewH { get { return UI.D(52); } }
      /// <summary>
      /// The preview is 52 units, plus 28 for the name below it.
      /// </summary>
      public static int TileHeight { get { return PreviewH + UI.D(28); } }

      protected override void OnPaint(PaintEventArgs e) {
         Graphics g = e.Graphics;
         g.Clear(BackColor);
         g.SmoothingMode = SmoothingMode.AntiAlias;
         float bw = UI.D(3);
         // The frame adds a 3-unit border around the preview strip, which gets the dark rectangle.
         RectangleF fr = new RectangleF(1, 1, Width - 2, PreviewH + 2 * bw);
         RectangleF dark = new RectangleF(fr.X + bw, fr.Y + bw, fr.Width - 2 * bw, PreviewH);
         float fr_r = UI.D(7);
         // Selected tiles get an accent ring. Otherwise hover fades a ring in by hoverT, and press
         // shows it at full strength. The ring width is at least 2.
         if (Selected)
            UI.Stroke(g, new RectangleF(fr.X + 1, fr.Y + 1, fr.Width - 2, fr.Height - 2), fr_r + bw - 1, th.Accent, Math.Max(2f, UI.D(2.5f)));
         else if (hoverT > 0f || down)
            UI.Stroke(g, new RectangleF(fr.X + 1, fr.Y + 1, fr.Width - 2, fr.Height - 2), fr_r + bw - 1,
                      UI.Alpha(th.Fill(BackColor, down ? 0.12f : 0.06f), (int)(255 * Math.Max(hoverT, down ? 1f : 0f))), Math.Max(2f, UI.D(2.5f)));

         // The strip follows the taskbar's darkness, not the app theme, so the preview matches
         // where the widget appears.
         bool dk = Theme.TaskbarDark();
         Color strip = dk ? Color.FromArgb(32, 32, 32) : Color.FromArgb(238, 240, 243);
         UI.Fill(g, dark, fr_r, strip);
         UI.Stroke(g, dark, fr_r, dk ? Color.FromArgb(255, 52, 52, 52) : UI.Mix(strip, Color.Black, 0.06f), 1f);

         WidgetOpts op = (Opts ?? new WidgetOpts()).With(Style);
         int blockW = UI.D(WidgetOpts.BlockWidth(Style)), blockH = UI.D(40);
         using (Bitmap bmp = WidgetPainter.Draw(Status, blockW, blockH, UI.S, dk, false, op, 1)) {
            // The widget is shrunk to fit the strip width minus 10 units, never enlarged. For
            // example, a 200-wide block in 150 of room scales by 0.75 and is centred.
            float sc = Math.Min(1f, (dark.Width - UI.D(10)) / blockW);
            float dw = blockW * sc, dh = blockH * sc;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.DrawImage(bmp, dark.X + (dark.Width - dw) / 2, dark.Y + (dark.Height - dh) / 2, dw, dh);
         }
         // The name sits 5 units below the frame and turns semibold when selected.
         UI.Text(g, Text, Selected ? UI.Semi(9f) : UI.F(9f), new Rectangle(0, (int)fr.Bottom + UI.D(5), Width, UI.D(16)),
                 Selected ? th.Text : th.Muted,
                 TextFormatFlags.HorizontalCenter);
         DrawFocus(g, fr, fr_r + bw);
      }
   }
}
