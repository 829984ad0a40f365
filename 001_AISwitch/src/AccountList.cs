using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace AISwitch {
  internal class EmptyView : GroupRow, ISized {
    public readonly PillButton AddBtn;
    static string TitleText { get { return L.T("Hali akkaunt yo'q"); } }
    static string Message {
      get {
        return L.T("AI akkauntlaringizni qo'shing, keyin ular orasida bir bosishda almashasiz. Kirish brauzer orqali bo'ladi.");
      }
    }
    public EmptyView(Theme t) : base(t) {
      AddBtn = new PillButton(t, L.T("Akkaunt qo'shish"), BtnKind.Accent) { Glyph = "\uE710", GlyphPt = 9f };
      Controls.Add(AddBtn);
      AccessibleRole = AccessibleRole.Grouping;
      AccessibleName = TitleText;
      AccessibleDescription = Message;
    }
    static Font MsgFont { get { return UI.F(9.5f); } }
    /// <summary>
    /// The wrap width is the row width minus a margin, capped at UI.D(300) and never below
    /// UI.D(80), so very narrow rows still get a usable width.
    /// </summary>
    int MsgW(int w) { return Math.Max(UI.D(80), Math.Min(w - UI.D(48), UI.D(300))); }
    /// <summary>
    /// UI.D(134) is where OnPaint starts the message (104 + 30), and UI.D(82) covers the button's
    /// 30 plus its 32 bottom margin and a 20 gap, matching PlaceBtn.
    /// </summary>
    public int HeightFor(int w) { return UI.D(134) + UI.WrapHeight(Message, MsgFont, MsgW(w)) + UI.D(82); }
    void PlaceBtn() {
      var sz = AddBtn.Preferred(UI.D(30));
      // Centered horizontally and anchored from the bottom edge, so the button stays inside the
      // space HeightFor reserves.
      AddBtn.SetBounds((Width - sz.Width) / 2, Height - UI.D(62), sz.Width, UI.D(30));
      AddBtn.BackColor = th.Card;
    }
    protected override void OnResize(EventArgs e) { base.OnResize(e); PlaceBtn(); }
    /// <summary>
    /// PlaceBtn runs again so the button's BackColor follows the new card color.
    /// </summary>
    public override void SetTheme(Theme t) { base.SetTheme(t); AddBtn.SetTheme(t); PlaceBtn(); }
    protected override void OnPaint(PaintEventArgs e) {
      var g = e.Graphics;
      PaintGroup(g, th.Card);
      g.SmoothingMode = SmoothingMode.AntiAlias;
      int d = UI.D(56);
      var cr = new RectangleF((Width - d) / 2f, UI.D(32), d, d);
      // The circle is tinted more toward the accent on dark themes (0.22 versus 0.12).
      using (var b = new SolidBrush(UI.Mix(th.Card, th.Accent, th.Dark ? 0.22f : 0.12f))) g.FillEllipse(b, cr);
      UI.Glyph(g, "\uE8FA", 18f, cr, th.AccentText);
      int ty = UI.D(104);
      TextRenderer.DrawText(g, TitleText, UI.Title(13f), new Rectangle(0, ty, Width, UI.D(26)), th.Text,
        TextFormatFlags.HorizontalCenter | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
      ty += UI.D(30);
      int mw = MsgW(Width);
      UI.Wrap(g, Message, MsgFont, new Rectangle((Width - mw) / 2, ty, mw, UI.WrapHeight(Message, MsgFont, mw)), th.Muted, TextFormatFlags.HorizontalCenter);
    }
  }
  internal class Skeleton : GroupRow, ISized {
    readonly Func<bool> step;
    readonly DateTime t0 = DateTime.Now;
    /// <summary>
    /// step holds one delegate, created once, that every Start call passes to Anim.Run.
    /// </summary>
    public Skeleton(Theme t) : base(t) { step = Step; AccessibleRole = AccessibleRole.Animation; AccessibleName = L.T("Yuklanmoqda"); SepInset = 52; }
    public int HeightFor(int w) { return CompactCard.SkeletonHeight; }
    /// <summary>
    /// Both OnVisibleChanged and OnHandleCreated call this, because either condition may become
    /// true last.
    /// </summary>
    void Start() { if (Visible && IsHandleCreated && Anim.Enabled) Anim.Run(step); }
    /// <summary>
    /// Returning false ends the loop once the row is disposed or hidden; showing it again restarts
    /// the loop through OnVisibleChanged.
    /// </summary>
    bool Step() { if (IsDisposed || !Visible) return false; Invalidate(); return true; }
    protected override void OnVisibleChanged(EventArgs e) { base.OnVisibleChanged(e); Start(); }
    protected override void OnHandleCreated(EventArgs e) { base.OnHandleCreated(e); Start(); }
    protected override void OnPaint(PaintEventArgs e) {
      var g = e.Graphics;
      PaintGroup(g, th.Card);
      g.SmoothingMode = SmoothingMode.AntiAlias;
      // lum follows a sine wave between 0 and 1 with a period of 1300 ms, so it reaches 1 at 325
      // ms and 0 at 975 ms. With animation off it stays 0.
      float lum = Anim.Enabled ? (float)(0.5 + 0.5 * Math.Sin((DateTime.Now - t0).TotalMilliseconds / 1300.0 * 2.0 * Math.PI)) : 0f;
      // At the peak the color moves 55% from th.Skeleton toward the card color.
      Color c = UI.Mix(th.Skeleton, th.Card, 0.55f * lum);
      int pad = UI.D(14), w = Width, hh = UI.D(10), rt = UI.D(4);
      using (var br = new SolidBrush(c)) g.FillEllipse(br, pad, hh, UI.D(28), UI.D(28));
      UI.Fill(g, new RectangleF(pad + UI.D(38), hh + UI.D(9), UI.D(160), UI.D(11)), rt, c);
      // The two columns share the width left after both pads and one gap.
      int gy = hh + UI.D(36), gap = UI.D(12), col = (w - 2 * pad - gap) / 2;
      for (int k = 0; k < 2; k++) {
        int x = pad + k * (col + gap);
        UI.Fill(g, new RectangleF(x, gy + UI.D(3), UI.D(56), UI.D(10)), rt, c);
        UI.Fill(g, new RectangleF(x + col - UI.D(28), gy + UI.D(3), UI.D(28), UI.D(10)), rt, c);
        UI.Fill(g, new RectangleF(x, gy + UI.D(20), col, UI.D(4)), UI.D(2), c);
        UI.Fill(g, new RectangleF(x, gy + UI.D(28), UI.D(70), UI.D(8)), rt, c);
      }
    }
  }
}
