/*
 * A row drawn as its slice of a rounded group card. Neighbouring rows form one card: the first
 * row gets the rounded top, the last the rounded bottom, and each row after the first draws a
 * hairline separator along its top, starting at SepInset so it runs under the text column. The
 * layout (PageView, setup's Flow) tells each row its place through SetPlace; a row never placed
 * is a card of its own.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace AISwitch {
internal class GroupRow : Owned {
    bool first = true, last = true;
    // Separator inset from the left edge, in design units.
    protected int SepInset = 16;
    // Always a card of its own, with the usual gaps around it.
    public bool Solo;

    public GroupRow(Theme t) : base(t) { }

    // Joins the neighbouring group rows into one card; an unboxed caption does not.
    public virtual bool InGroup { get { return true; } }
    // The row's current background, also handed to child buttons.
    protected virtual Color RowFill { get { return th.Card; } }

    public void SetPlace(bool first, bool last) {
        if (this.first == first && this.last == last) return;
        this.first = first; this.last = last;
        Invalidate();
    }

    static float Radius { get { return UI.D(10); } }

    /// <summary>
    /// Clears to BackColor (the page), then fills this row's slice of the card in fill with the
    /// card border on its outer edges. A row inside the card extends its shape past its top or
    /// bottom edge, so only the card's ends are rounded and the border shows only at the sides.
    /// </summary>
    protected void PaintGroup(Graphics g, Color fill) {
        g.Clear(BackColor);
        g.SmoothingMode = SmoothingMode.AntiAlias;
        float over = Radius + 2;
        float top = first ? 0 : -over, bottom = last ? Height : Height + over;
        UI.Fill(g, new RectangleF(0, top, Width, bottom - top), Radius, fill);
        UI.Stroke(g, new RectangleF(0.5f, top + 0.5f, Width - 1, bottom - top - 1), Radius - 0.5f, th.GroupBorder);
        if (first) return;
        g.SmoothingMode = SmoothingMode.None;
        using (Pen p = new Pen(th.Separator)) g.DrawLine(p, UI.D(SepInset), 0, Width - 2, 0);
    }

    // The focus ring, rounded like the row's slice of the card, inside the border.
    protected void DrawRowFocus(Graphics g) {
        if (!FocusCue) return;
        float r = Radius - 2;
        g.SmoothingMode = SmoothingMode.AntiAlias;
        using (GraphicsPath p = UI.Round(new RectangleF(2, 2, Width - 4, Height - 4), first ? r : 0, last ? r : 0))
        using (Pen pen = new Pen(th.Focus, 2f)) g.DrawPath(pen, p);
    }
}
}
