/*
 * Lays out and paints the left navigation column: one item per page stacked from the top, the
 * refresh and exit items pinned to the bottom, and a status card just above them. Clicking a page
 * item or stepping with arrow keys raises Picked with that page's index. SetStatus recomputes the
 * layout because the card's height follows the wrapped status text. OnPaint draws the logo header,
 * the version line, the card when it has room, and a one-pixel right edge.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace AISwitch {

// ================================================================== sidebar

class Sidebar : Owned
{
    public readonly NavItem[] Pages;
    public readonly NavItem RefreshItem, ExitItem;
    public event Action<int> Picked;

    string statusText = "";
    Color statusDot;

    public Sidebar(Theme t, string[] titles, string[] glyphs) : base(t)
    {
        Pages = new NavItem[titles.Length];
        for (int i = 0; i < titles.Length; i++)
        {
            // A per-iteration copy of i: capturing i itself would hand every handler the final
            // value, titles.Length.
            int k = i;
            Pages[i] = new NavItem(t, glyphs[i], titles[i]);
            Pages[i].Click += delegate { var p = Picked; if (p != null) p(k); };
            // Arrow passes a direction d, which Step adds to this item's own index.
            Pages[i].Arrow += delegate(int d) { Step(k, d); };
            Controls.Add(Pages[i]);
        }
        RefreshItem = new NavItem(t, "\uE72C", L.T("Yangilash"));
        ExitItem = new NavItem(t, "\uF3B1", L.T("Dasturdan chiqish"));
        Controls.Add(RefreshItem);
        Controls.Add(ExitItem);
        AccessibleRole = AccessibleRole.Grouping;
        AccessibleName = "AI Switch";
        statusDot = t.Green;
        SetTheme(t);
    }

    public static int W { get { return UI.D(216f); } }

    void Step(int k, int d)
    {
        // Adding Pages.Length keeps the sum non-negative when stepping back, so it wraps: with 6
        // pages, k = 0 and d = -1 gives (0 - 1 + 6) % 6 = 5.
        int i = (k + d + Pages.Length) % Pages.Length;
        Pages[i].Focus();
        // Stepping also raises Picked, so arrow keys change the shown page and not just the focus.
        var p = Picked; if (p != null) p(i);
    }

    public void Select(int i) { for (int k = 0; k < Pages.Length; k++) Pages[k].Selected = k == i; }

    public void SetStatus(string text, Color dot)
    {
        // Unchanged text and colour return early, so repeated status pushes cost no relayout or
        // repaint.
        if (text == statusText && dot == statusDot) return;
        statusText = text;
        statusDot = dot;
        AccessibleDescription = text;
        LayoutItems();
        Invalidate();
    }

    public override void SetTheme(Theme t)
    {
        base.SetTheme(t);
        BackColor = t.Sidebar;
        foreach (NavItem it in Pages.Concat(new[] { RefreshItem, ExitItem }))
        { it.BackColor = t.Sidebar; it.SetTheme(t); }
        Invalidate();
    }

    protected override void OnResize(EventArgs e) { base.OnResize(e); LayoutItems(); }

    static Font StatusFont { get { return UI.F(8.5f); } }

    void LayoutItems()
    {
        // LayoutItems can be reached from a resize before the constructor has assigned ExitItem,
        // so it waits until the items exist.
        if (ExitItem == null) return;
        int pad = UI.D(10f);
        int w = Width - 2 * pad - 1;
        int h = UI.D(34f);
        int y = UI.D(86f);
        foreach (NavItem it in Pages) { it.SetBounds(pad, y, w, h); y += h + UI.D(2f); }
        // Anchored to the bottom edge: exit sits 12 above it and refresh sits directly above exit.
        int by = Height - UI.D(12f) - h;
        ExitItem.SetBounds(pad, by, w, h);
        RefreshItem.SetBounds(pad, by - h - UI.D(2f), w, h);
        // The 42 reserved for the dot and margins must match the text width used in OnPaint, or
        // the measured and painted wrap differ.
        int cw = w - UI.D(42f);
        // Short or empty text still gets a 36-high card.
        int ch = Math.Max(UI.D(36f), UI.WrapHeight(statusText, StatusFont, cw) + UI.D(20f));
        cardRect = new Rectangle(pad, RefreshItem.Top - UI.D(10f) - ch, w, ch);
    }

    Rectangle cardRect;

    protected override void OnPaint(PaintEventArgs e)
    {
        Graphics g = e.Graphics;
        g.Clear(th.Sidebar);
        g.SmoothingMode = SmoothingMode.AntiAlias;
        int logo = UI.D(36f);
        int x = UI.D(20f);
        int top = UI.D(24f);
        UI.Logo(g, new RectangleF(x, top, logo, logo), th.Sidebar);
        int tx = x + logo + UI.D(12f);
        UI.Text(g, "AI Switch", UI.Semi(11.5f), new Rectangle(tx, top - UI.D(1f), Width - tx - UI.D(8f), UI.D(21f)), th.SidebarText, TextFormatFlags.Default);
        UI.Text(g, "v" + Installer.Version, UI.F(8.5f), new Rectangle(tx, top + UI.D(20f), Width - tx - UI.D(8f), UI.D(16f)), th.Muted, TextFormatFlags.Default);

        // The card is skipped when it would reach up into the last page item, as in a short
        // window, or when there is no text.
        if (cardRect.Height > 0 && cardRect.Top > Pages[Pages.Length - 1].Bottom + UI.D(8f)
            && !String.IsNullOrEmpty(statusText))
        {
            RectangleF r = new RectangleF(cardRect.X + 0.5f, cardRect.Y + 0.5f, cardRect.Width - 1f, cardRect.Height - 1f);
            float rad = UI.D(10f);
            UI.Fill(g, r, rad, th.Dark ? UI.Mix(th.Sidebar, Color.White, 0.05f) : th.Card);
            UI.Stroke(g, r, rad, th.Dark ? UI.Mix(th.Sidebar, Color.White, 0.09f) : th.GroupBorder, 1f);
            int tw = cardRect.Width - UI.D(42f);
            int th2 = UI.WrapHeight(statusText, StatusFont, tw);
            // Centres the wrapped text block vertically inside the card.
            int ty = cardRect.Y + (cardRect.Height - th2) / 2;
            // The dot is centred on the first text line, not on the whole block, so it stays
            // beside the opening words when the text wraps.
            int lead = UI.Measure("Ag", StatusFont).Height;
            UI.Dot(g, cardRect.X + UI.D(12f) + UI.D(4f), ty + lead / 2f, UI.D(8f), statusDot);
            UI.Wrap(g, statusText, StatusFont, new Rectangle(cardRect.X + UI.D(30f), ty, tw, th2 + UI.D(2f)), th.Muted, TextFormatFlags.Default);
        }

        g.SmoothingMode = SmoothingMode.None;
        using (Pen p = new Pen(th.SidebarEdge, 1)) g.DrawLine(p, Width - 1, 0, Width - 1, Height);
    }
}
}
