/*
 * A scrolling page: a column of controls, at most MaxWidth wide, padded from the sides. Pages add
 * every control they may show once, then only say which ones they want (Want) and call Relayout,
 * which stacks the wanted ones in the order Blocks gives and hides the rest. Neighbouring group
 * rows are drawn as one card. A Flow block (one per provider section) puts its cards in columns
 * when the page is wide enough. The controls live on Page, the inner auto-scrolling surface, so
 * their Top is in Page coordinates and moves with the scroll position. Sizes are design units.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace AISwitch {
internal class PageView : Control {
    protected Theme th;
    public int PadX = 28, PadTop, PadBottom = 24, MaxWidth = 760;
    // Minimum column width of Flow blocks (0 = one column), and the gap between blocks.
    public int FlowCol, BlockGap = 18;
    // Layout order, read on every Relayout; null lays out the controls in Add order.
    public Func<List<PageBlock>> Blocks;
    // Called first in every Relayout with the content width.
    protected Action<int> BeforeStack;
    // Gap in pixels after a control followed by another; -1 keeps the default.
    public Func<Control, Control, int> Gap;
    // Any change of the scroll position.
    public event EventHandler Scrolled;
    public readonly Page Page;

    readonly List<Control> added = new List<Control>();
    readonly Dictionary<Control, bool> wants = new Dictionary<Control, bool>();

    public PageView(Theme t) {
        th = t;
        Page = new Page(this) { Dock = DockStyle.Fill, BackColor = t.Bg };
        Controls.Add(Page);
        BackColor = t.Bg;
    }

    // The control stays hidden until a Relayout places it.
    public void Add(Control c, bool want) {
        added.Add(c);
        wants[c] = want;
        c.Visible = false;
        Page.Controls.Add(c);
    }
    public void Want(Control c, bool on) { wants[c] = on; }
    public bool Wants(Control c) { bool on; return wants.TryGetValue(c, out on) && on; }
    // Removed for good: the control is disposed.
    public void Drop(Control c) {
        added.Remove(c);
        wants.Remove(c);
        Page.Controls.Remove(c);
        c.Dispose();
    }

    public int ContentWidth(int width) { return Math.Max(0, Math.Min(width - 2 * UI.D(PadX), UI.D(MaxWidth))); }
    // Centred when the page is wider than MaxWidth plus the padding.
    public int ContentLeft(int width) { return Math.Max(UI.D(PadX), (width - ContentWidth(width)) / 2); }

    public bool ScrolledDown { get { return Page.AutoScrollPosition.Y < 0; } }

    internal void OnScrolled() { if (Scrolled != null) Scrolled(this, EventArgs.Empty); }

    public void ApplyTheme(Theme t) {
        th = t;
        BackColor = Page.BackColor = t.Bg;
        foreach (Control c in added) {
            c.BackColor = t.Bg;
            Owned o = c as Owned;
            if (o != null) o.SetTheme(t);
        }
    }

    protected override void OnResize(EventArgs e) { base.OnResize(e); Relayout(); }

    // ---------- layout ----------

    static bool Joins(Control c) { GroupRow r = c as GroupRow; return r != null && r.InGroup && !r.Solo; }
    static int HeightOf(Control c, int w) { ISized s = c as ISized; return s != null ? s.HeightFor(w) : c.Height; }
    static bool IsCaption(Control c) { TextBlock t = c as TextBlock; return t != null && t.IsHeader; }

    // Small after a caption, larger before one, so each caption sits with what it names.
    int GapAfter(Control c, Control next) {
        int g = Gap != null ? Gap(c, next) : -1;
        if (g >= 0) return g;
        return IsCaption(c) ? UI.D(6) : IsCaption(next) ? UI.D(22) : UI.D(12);
    }

    Point scroll;
    int tab;

    void Place(Control c, int x, int y, int w, int h) {
        c.SetBounds(x + scroll.X, y + scroll.Y, w, h);
        c.TabIndex = tab++;
        c.Visible = true;
    }

    /// <summary>
    /// Synchronous: the wanted controls get their bounds before it returns. Runs on every frame
    /// of a card's expansion, so it only moves controls.
    /// </summary>
    public void Relayout() {
        int w = ContentWidth(Width), x = ContentLeft(Width);
        if (BeforeStack != null) BeforeStack(w);
        List<PageBlock> blocks = Blocks != null ? Blocks() : new List<PageBlock> { new PageBlock(false).Add(added.ToArray()) };
        scroll = Page.AutoScrollPosition;
        tab = 0;
        HashSet<Control> shown = new HashSet<Control>();
        int y = UI.D(PadTop);
        bool any = false;
        Page.SuspendLayout();
        foreach (PageBlock b in blocks) {
            // Empty blocks take no gap; a control listed twice is placed once.
            List<Control> items = b.Items.Where(c => Wants(c) && shown.Add(c)).ToList();
            if (items.Count == 0) continue;
            if (any) y += UI.D(BlockGap);
            any = true;
            y = b.Flow ? Flow(items, x, y, w) : Stack(items, x, y, w);
        }
        foreach (Control c in added) if (!shown.Contains(c)) c.Visible = false;
        Page.AutoScrollMinSize = new Size(0, y + UI.D(PadBottom));
        Page.ResumeLayout();
        // A shorter page may have clamped the scroll position.
        Page.Moved();
    }

    // One control under the other, full width; runs of group rows become one card.
    int Stack(List<Control> items, int x, int y, int w) {
        for (int i = 0; i < items.Count; i++) {
            Control c = items[i], next = i + 1 < items.Count ? items[i + 1] : null;
            bool joinNext = next != null && Joins(c) && Joins(next);
            GroupRow r = c as GroupRow;
            if (r != null) r.SetPlace(i == 0 || !Joins(items[i - 1]) || !Joins(c), !joinNext);
            int h = HeightOf(c, w);
            Place(c, x, y, w, h);
            y += h;
            if (next != null && !joinNext) y += GapAfter(c, next);
        }
        return y;
    }

    /// <summary>
    /// A section: its leading caption full width, then its cards. When FlowCol columns fit,
    /// the cards stand in a grid, each a card of its own; the cells of a grid row share the
    /// tallest collapsed height, and an expanding card grows its row. Otherwise one grouped list.
    /// </summary>
    int Flow(List<Control> items, int x, int y, int w) {
        int lead = 0;
        while (lead < items.Count && !Joins(items[lead])) lead++;
        int gap = UI.D(12), col = UI.D(FlowCol);
        if (FlowCol <= 0 || w < 2 * col + gap || lead == items.Count) return Stack(items, x, y, w);
        if (lead > 0) y = Stack(items.GetRange(0, lead), x, y, w) + GapAfter(items[lead - 1], items[lead]);
        int n = (w + gap) / (col + gap), cw = (w - (n - 1) * gap) / n;
        for (int i = lead; i < items.Count; i += n) {
            List<Control> row = items.Skip(i).Take(n).ToList();
            int rowH = row.Max(c => c is IFlowSized ? ((IFlowSized)c).FlowHeightFor(cw) : HeightOf(c, cw)), bottom = 0;
            for (int k = 0; k < row.Count; k++) {
                (row[k] as GroupRow)?.SetPlace(true, true);
                int h = Math.Max(rowH, HeightOf(row[k], cw));
                Place(row[k], x + k * (cw + gap), y, cw, h);
                bottom = Math.Max(bottom, h);
            }
            y += bottom + (i + n < items.Count ? gap : 0);
        }
        return y;
    }

    // Scrolls as little as needed to show c whole; its top wins when it is taller than the view.
    public void Reveal(Control c) {
        int top = c.Top - Page.AutoScrollPosition.Y, at = -Page.AutoScrollPosition.Y, view = Page.ClientSize.Height;
        if (top < at || c.Height > view) Page.ScrollTo(top);
        else if (top + c.Height > at + view) Page.ScrollTo(top + c.Height - view);
    }
}

// The scrolling surface of a PageView; it holds the page's controls as direct children.
internal class Page : Panel {
    readonly PageView owner;
    int lastY;

    public Page(PageView owner) { this.owner = owner; AutoScroll = true; DoubleBuffered = true; }

    // y is a content offset, clamped to the scroll range.
    public void ScrollTo(int y) {
        int max = Math.Max(0, DisplayRectangle.Height - ClientSize.Height);
        AutoScrollPosition = new Point(0, Math.Max(0, Math.Min(y, max)));
        Moved();
    }

    // Raises the owner's Scrolled once for each new position, however it was reached.
    internal void Moved() {
        if (AutoScrollPosition.Y == lastY) return;
        lastY = AutoScrollPosition.Y;
        owner.OnScrolled();
    }

    protected override void OnScroll(ScrollEventArgs se) { base.OnScroll(se); Moved(); }
    protected override void OnMouseWheel(MouseEventArgs e) { base.OnMouseWheel(e); Moved(); }
}
}
