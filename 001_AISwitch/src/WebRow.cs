/*
 * Draws one saved web account as a card row: a lettered tile, a name and address column, and Open
 * and More buttons on the right, with an optional usage line under the tile when the account has
 * usage data. Bind stores the account and places the buttons. Paint reads only P, so data changes
 * show after Bind or Invalidate. The hover state is shared by the row and both buttons through
 * SyncHover, and the buttons' background follows the animated row fill so they blend into the
 * card.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace AISwitch {
   // Card row for a web account: service tile, name and address on the left, open and more buttons on the right.
   class WebRow : GroupRow, ISized
   {
      /// <summary>
      /// Unscaled layout units: horizontal padding, vertical padding and the tile's side length.
      /// </summary>
      const int PadX = 14, PadY = 8, Bd = 28;

      public Account P;
      public readonly PillButton Open;
      public readonly IconButton More;

      public WebRow(Theme t) : base(t) {
         Open = new PillButton(t, L.T("Ochish"), BtnKind.Standard) { Font = UI.F(9f) };
         More = new IconButton(t, "\uE712", L.T("Boshqa amallar")) { GlyphPt = 11f };
         Controls.Add(Open); Controls.Add(More);
         AccessibleRole = AccessibleRole.Grouping;
         // Starts the separator past the tile, so it runs under the text column only.
         SepInset = PadX + Bd + 12;
         // Moving the cursor onto a child button raises MouseLeave on the row, so the buttons'
         // enter and leave events also recheck hover.
         EventHandler hover = (s, e) => SyncHover();
         Open.MouseEnter += hover; Open.MouseLeave += hover;
         More.MouseEnter += hover; More.MouseLeave += hover;
      }

      /// <summary>
      /// The height depends only on the account: 8*2+28 = 44 units, or 64 with usage data for the
      /// extra line under the tile, passed through UI.D.
      /// </summary>
      public static int HeightFor(Account a) { return UI.D(PadY * 2 + Bd + (a != null && a.Usage != null ? 20 : 0)); }
      /// <summary>
      /// The width is ignored because rows keep one height at any width.
      /// </summary>
      public int HeightFor(int w) { return HeightFor(P); }

      public void Bind(Account a) {
         P = a;
         // For example, alias "Work" gives "Work, <email>, <where>". With no alias it starts at
         // the email.
         AccessibleName = (string.IsNullOrEmpty(a.Alias) ? "" : a.Alias + ", ") + a.Email + ", " + a.Where;
         Open.AccessibleName = L.F("{0} ni ochish", a.Email);
         More.AccessibleName = L.F("{0}: boshqa amallar", a.Email);
         Place(); Invalidate();
      }

      /// <summary>
      /// Hover is decided by the cursor's position, not by enter and leave events. This keeps the
      /// row highlighted while the cursor is over its own buttons. It only calls KickHover when the
      /// state actually flips.
      /// </summary>
      void SyncHover() {
         // Returns early before the handle exists or after disposal, when the position cannot be
         // mapped.
         if (IsDisposed || !IsHandleCreated) return;
         bool over = ClientRectangle.Contains(PointToClient(Cursor.Position));
         if (over != hover) { hover = over; KickHover(); }
      }
      protected override bool HoverTarget { get { return hover; } }
      protected override void OnMouseEnter(EventArgs e) { base.OnMouseEnter(e); SyncHover(); }
      protected override void OnMouseLeave(EventArgs e) { base.OnMouseLeave(e); SyncHover(); }
      protected override Color RowFill { get { return UI.Mix(th.Card, th.CardHover, hoverT); } }

      /// <summary>
      /// Vertical centre of the top line (8 + 14 = 22 units), shared by both buttons.
      /// </summary>
      int Cy { get { return UI.D(PadY + 14); } }

      void Place() {
         int bs = UI.D(26), cy = Cy;
         // More is a 26-unit square whose right edge sits 8 units in from the row edge. Open, 24
         // units high at its preferred width, sits 6 units to its left.
         More.SetBounds(Width - UI.D(PadX - 6) - bs, cy - bs / 2, bs, bs);
         int bh = UI.D(24); Size ps = Open.Preferred(bh);
         Open.SetBounds(More.Left - UI.D(6) - ps.Width, cy - bh / 2, ps.Width, bh);
         SyncBg();
      }
      /// <summary>
      /// Buttons take the row's current fill. Unchanged colours are not set again, so calls on
      /// every animation frame or paint add no work.
      /// </summary>
      void SyncBg() { Color c = RowFill; if (Open.BackColor != c) Open.BackColor = c; if (More.BackColor != c) More.BackColor = c; }
      protected override void OnResize(EventArgs e) { base.OnResize(e); Place(); }
      /// <summary>
      /// Keeps button backgrounds in step with each frame of the hover fade.
      /// </summary>
      protected override void OnHoverFrame() { SyncBg(); }
      public override void SetTheme(Theme t) { base.SetTheme(t); Open.SetTheme(t); More.SetTheme(t); Place(); }

      /// <summary>
      /// The service colour is packed as 0xRRGGBB. For example, 0x3366CC splits into (51, 102,
      /// 204). A null account or unknown service gets a fixed gray.
      /// </summary>
      public static Color ServiceColor(Account a) {
         WebService s = a == null ? null : WebProvider.Service(a.Service);
         return s != null ? UI.Rgb(s.Color)
                          : Color.FromArgb(142, 142, 147);
      }

      protected override void OnPaint(PaintEventArgs e) {
         Graphics g = e.Graphics;
         Color card = RowFill;
         PaintGroup(g, card);
         // Without an account, only the group background is painted.
         if (P == null) return;
         SyncBg();
         g.SmoothingMode = SmoothingMode.AntiAlias;

         int px = UI.D(PadX), py = UI.D(PadY), bd = UI.D(Bd);
         WebService svc = WebProvider.Service(P.Service);
         string host = (P.Url ?? "?").Replace("https://", "").Replace("http://", "").Replace("www.", "");
         string letter = svc != null ? svc.Title.Substring(0, 1)
                         : (host.Length > 0 ? host.Substring(0, 1).ToUpperInvariant() : "?");
         // A label colour set on the account takes priority. An empty result falls back to the
         // service colour.
         Color lc = th.LabelColor(P.Color);
         UI.AppTile(g, new RectangleF(px, py, bd, bd), letter, lc.IsEmpty ? WebRow.ServiceColor(P) : lc, UI.Semi(10f));

         int tx = px + bd + UI.D(10);
         // The text column runs from 10 units past the tile to 10 units before Open.
         int textRight = Open.Left - UI.D(10);
         // With an alias, the first line is the alias and the second is "email · where". Otherwise
         // the first line is the email and the second only the location.
         bool hasAlias = !string.IsNullOrEmpty(P.Alias);
         UI.Text(g, hasAlias ? P.Alias : P.Email, UI.Semi(10f), new Rectangle(tx, py - UI.D(3), textRight - tx, UI.D(19)), th.Text);
         UI.Text(g, (hasAlias ? P.Email + " · " : "") + (P.Where ?? ""), UI.F(8.5f),
                 new Rectangle(tx, py + UI.D(15), textRight - tx, UI.D(15)), th.Muted);

         if (P.Usage != null) {
            // The usage line sits 4 units below the tile, inside the extra 20 units HeightFor
            // reserves.
            int uy = py + bd + UI.D(4), x = tx; Font f = UI.F(9f);
            // Only session and weekly windows are drawn, left to right. Each gets a coloured dot
            // and its label and percent, and x advances by the text width plus 14 units.
            foreach (Win w in P.Usage.Windows.Where(k => k.Kind == "session" || k.Kind == "weekly")) {
               double? p = Fmt.Pct(w);
               UI.Dot(g, x + UI.D(3), uy + UI.D(8), UI.D(6), th.Level(p)); x += UI.D(10);
               string seg = Fmt.Label(w) + " " + Fmt.PctText(w);
               Size sz = UI.Measure(seg, f);
               // When the level colour is just the normal text colour, muted is used instead, so
               // only the level colours stand out.
               UI.Text(g, seg, f, new Rectangle(x, uy, sz.Width + UI.D(4), UI.D(16)), th.LevelText(p) == th.Text ? th.Muted : th.LevelText(p));
               x += sz.Width + UI.D(14);
            }
            // The link title takes whatever width remains after the usage segments.
            if (P.LinkTitle != null)
               UI.Text(g, P.LinkTitle, f, new Rectangle(x, uy, Width - px - x, UI.D(16)), th.Faint);
         }
         DrawRowFocus(g);
      }
   }
}
