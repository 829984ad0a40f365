/*
 * Assembles the main window from the Sidebar, six pages and two title-strip buttons, and routes
 * status, theme and keyboard input to them. A sidebar pick calls Select, which shows one page,
 * toggles the add or export button and repaints the title strip this control paints itself.
 * Selection waits until the control has a parent: the constructor stores an initial index and
 * OnParentChanged applies it. ShowStatus keeps the latest AppStatus, passes it to every page, and
 * recomputes the sidebar status card and the accounts item's warning badge.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace AISwitch {
// ============================================================= oyna yig'uvchi
// Sahifalarni yig'uvchi, status/theme/klaviatura mantig'i shu yerda.

class WindowShell : Control, IStatusView
{
    readonly TrayApp app;
    Theme th;
    readonly Sidebar side;
    readonly PageView[] pages;
    readonly PageView accPage;
    readonly AccountsView acc;
    readonly HistoryPage history;
    readonly AnalyticsPage analytics;
    readonly WidgetPage widget;
    readonly SettingsPage settings;
    readonly AboutPage about;
    readonly PillButton btnAdd, btnExport;
    readonly ToolTip tip;
    readonly string[] titles;
    /// <summary>
    /// -1 means no page has been shown yet; OnPaint and PlaceTitleButtons check for it.
    /// </summary>
    int cur = -1;
    /// <summary>
    /// Last status from ShowStatus, or null before the first one; Export and both status summaries
    /// read it.
    /// </summary>
    AppStatus status;
    bool refreshing, busy;
    /// <summary>
    /// Page index to show once the control has a parent.
    /// </summary>
    int initial;

    public WindowShell(TrayApp app, Theme theme, string page)
    {
        this.app = app;
        th = theme;
        SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw
            | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

        tip = new ToolTip { InitialDelay = 600, ReshowDelay = 100, ShowAlways = true };
        // This order must match the glyphs, the pages array and PageKeys, because all of them are
        // indexed by the same position.
        titles = new[] { L.T("Akkauntlar"), L.T("Tarix"), L.T("Tahlil"), L.T("Ko'rsatkich"), L.T("Sozlamalar"), L.T("Haqida") };
        side = new Sidebar(th, titles,
            new[] { "\uE716", "\uE81C", "\uE9D2", "\uEC4A", "\uE713", "\uE946" });

        btnAdd = new PillButton(th, L.T("Qo'shish"), BtnKind.Standard)
        { Glyph = "\uE710", GlyphPt = 9f, Font = UI.F(9.5f), Raised = true, Chevron = true, Visible = false };
        btnExport = new PillButton(th, L.T("Eksport"), BtnKind.Standard)
        { Glyph = "\uE896", GlyphPt = 9f, Font = UI.F(9.5f), Raised = true, Visible = false };
        tip.SetToolTip(btnAdd, L.T("Akkaunt qo'shish") + " (Ctrl+N)");
        tip.SetToolTip(btnExport, L.T("Tarixni CSV ga eksport qilish") + " (Ctrl+E)");
        btnAdd.Click += delegate { OpenAddMenu(); };
        btnExport.Click += delegate { Export(); };

        accPage = new PageView(th) { PadX = 28, PadTop = 0, PadBottom = 14, FlowCol = 330, BlockGap = 18, MaxWidth = 1120 };
        acc = new AccountsView(app, accPage, th, false, tip);
        history = new HistoryPage(th);
        analytics = new AnalyticsPage(app, th);
        widget = new WidgetPage(app, th);
        settings = new SettingsPage(app, th);
        about = new AboutPage(app, th);
        pages = new PageView[] { accPage, history, analytics, widget, settings, about };
        foreach (PageView p in pages)
        {
            p.Visible = false;
            // Scrolling toggles the separator under the title, which this control paints, so the
            // title strip is repainted.
            p.Scrolled += delegate { InvalidateTitle(); };
            Controls.Add(p);
        }
        Controls.Add(side);
        Controls.Add(btnAdd);
        Controls.Add(btnExport);
        // Both title buttons share tab index 1; Select shows at most one of them at a time.
        side.TabIndex = 0; btnAdd.TabIndex = 1; btnExport.TabIndex = 1;
        foreach (PageView p in pages) p.TabIndex = 2;

        side.Picked += delegate(int i) { Select(i, false); };
        side.RefreshItem.Click += delegate { app.UserRefresh(); };
        side.ExitItem.Click += delegate { app.ExitApp(); };

        // Before any ShowStatus call, status is null, so the card shows the loading state.
        UpdateSideStatus();
        ApplyTheme(th);
        // An unknown page key gives -1 from IndexOf, which Math.Max turns into 0, the accounts
        // page.
        initial = Math.Max(0, Array.IndexOf(PageKeys, page));
    }

    protected override void OnParentChanged(EventArgs e)
    {
        base.OnParentChanged(e);
        // Applies the stored page only the first time a parent appears, while cur is still -1.
        if (cur < 0 && Parent != null) Select(initial, false);
    }

    /// <summary>
    /// Before any page is shown, cur is -1 and the first key is reported.
    /// </summary>
    public string Current { get { return PageKeys[Math.Max(0, cur)]; } }

    public void Select(string key, bool focus)
    {
        int i = Array.IndexOf(PageKeys, key);
        if (i >= 0) Select(i, focus);
    }

    void Select(int i, bool focus)
    {
        if (i < 0 || i >= pages.Length) return;
        // Without a parent the choice is only stored, and OnParentChanged shows it later.
        if (Parent == null) { initial = i; return; }
        if (i != cur)
        {
            cur = i;
            side.Select(i);
            // Widget and settings are resynced each time they become visible.
            if (pages[i] == widget) widget.Sync();
            if (pages[i] == settings) settings.Sync();
            for (int k = 0; k < pages.Length; k++) pages[k].Visible = (k == i);
            btnAdd.Visible = (pages[i] == accPage);
            btnExport.Visible = (pages[i] == history);
            pages[i].Relayout();
            PlaceTitleButtons();
            // Only the title strip is invalidated, since that is where the title text and the
            // button positions change.
            Invalidate(new Rectangle(Sidebar.W, 0, Math.Max(0, Width - Sidebar.W), TitleH));
        }
        // Focus is moved even when the page was already current, so keyboard shortcuts always land
        // on the sidebar item.
        if (focus) side.Pages[i].Focus();
    }

    static int TitleH { get { return UI.D(58f); } }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        if (side == null) return;
        side.SetBounds(0, 0, Sidebar.W, Height);
        // Pages fill the area right of the sidebar and below the title strip, with sizes clamped
        // at zero.
        foreach (PageView p in pages) p.SetBounds(Sidebar.W, TitleH, Math.Max(0, Width - Sidebar.W), Math.Max(0, Height - TitleH));
        PlaceTitleButtons();
    }

    void PlaceTitleButtons()
    {
        if (btnAdd == null || cur < 0) return;
        PageView page = pages[cur];
        int h = UI.D(30f);
        // The buttons' right edge matches the right edge of the page's content column.
        int xmax = Sidebar.W + page.ContentLeft(page.Width) + page.ContentWidth(page.Width);
        // Centres the buttons in the title strip below its 4-unit top offset, which is where the
        // title text is drawn.
        int y = UI.D(4f) + (TitleH - UI.D(4f) - h) / 2;
        foreach (PillButton b in new[] { btnAdd, btnExport })
        {
            int w = b.Preferred(h).Width;
            b.SetBounds(xmax - w, y, w, h);
            b.BackColor = th.Bg;
        }
    }

    PillButton TitleButton
    {
        // Matches the visibility set in Select: the add button on the accounts page, export on
        // history, otherwise none.
        get { return cur >= 0 && pages[cur] == accPage ? btnAdd : cur >= 0 && pages[cur] == history ? btnExport : null; }
    }

    void OpenAddMenu()
    {
        // Ctrl+N jumps to the accounts page first, even when the guard below then keeps the menu
        // closed.
        Select(0, false);
        // The menu is not opened while busy, during a modal, or before the window handle exists.
        if (busy || app.InModal || !btnAdd.Visible || !IsHandleCreated) return;
        Menus.ShowBelow(app.AddMenu(th), btnAdd);
    }

    void Export()
    {
        // Export is reached from both the button and Ctrl+E, so it checks again that history is
        // the current page.
        if (cur < 0 || pages[cur] != history || app.InModal) return;
        string path = app.AskSavePath("ai-switch-tarix-" + DateTime.Now.ToString("yyyyMMdd") + ".csv");
        // A null path from AskSavePath ends the export without writing anything.
        if (path == null) return;
        try
        {
            // The count returned by WriteCsv is passed to the history page with the path, and any
            // exception is shown there instead of propagating.
            int n = History.WriteCsv(status, history.RangeDays, path);
            history.ShowExported(path, n);
        }
        catch (Exception ex) { history.ShowExportError(ex.Message); }
    }

    void InvalidateTitle()
    {
        // Posted with BeginInvoke so the repaint runs later on the UI thread; it needs a created
        // handle.
        if (IsHandleCreated) BeginInvoke(new Action(delegate
        { Invalidate(new Rectangle(Sidebar.W, 0, Math.Max(0, Width - Sidebar.W), TitleH)); }));
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        Graphics g = e.Graphics;
        g.Clear(th.Bg);
        if (cur < 0) return;
        PageView page = pages[cur];
        int x = Sidebar.W + page.ContentLeft(page.Width) + UI.D(2f);
        PillButton tb = TitleButton;
        // The title is clipped 12 before the visible title button, or 16 before the window edge
        // when there is none.
        int right = tb != null ? tb.Left - UI.D(12f) : Width - UI.D(16f);
        UI.Text(g, titles[cur], UI.Title(18f), new Rectangle(x, UI.D(4f), Math.Max(0, right - x), TitleH - UI.D(4f)), th.Text, TextFormatFlags.Default);
        // The separator under the title appears only while the page is scrolled down.
        if (page.ScrolledDown)
        { using (Pen p = new Pen(th.Separator)) g.DrawLine(p, Sidebar.W, TitleH - 1, Width, TitleH - 1); }
    }

    // ---- holat → sahifalar --------------------------------------------------
    public void ShowStatus(AppStatus st)
    {
        status = st;
        acc.ShowStatus(st);
        history.Bind(st);
        analytics.Bind(st);
        widget.Bind(st);
        settings.Bind(st);
        UpdateSideStatus();
        UpdateNavBadge();
    }

    void UpdateNavBadge()
    {
        var over = new List<string>();
        var warn = new List<string>();
        // No badge is computed unless the overall status is Ok.
        if (status != null && status.Ok)
            foreach (ProviderStatus p in status.Providers)
            {
                if (!p.Ok || p.Id == "web") continue;
                Account a = p.ActiveAccount;
                // Read-only accounts and accounts without usage data never add to the badge.
                if (a == null || a.ReadOnly || a.Usage == null) continue;
                string who = (p.Id == "codex" ? "Codex" : p.Id == "claude" ? "Claude" : p.Title) + " " + a.Display;
                // A null worst value counts as 0, so it cannot trigger a warning.
                double w = Fmt.Worst(a) ?? 0;
                // An account in its limit goes to the red list; otherwise 90% or more goes to the
                // amber list, so 92.4 shows as "92" under the invariant culture.
                if (Fmt.InLimit(a)) over.Add(L.F("{0} limitda", who));
                else if (w >= 90) warn.Add(L.F("{0}: limit {1}%", who, Math.Round(w).ToString(System.Globalization.CultureInfo.InvariantCulture)));
            }
        // Red wins over amber; Color.Empty with a null tip clears both the badge and its tooltip.
        Color color = over.Count > 0 ? th.Red : warn.Count > 0 ? th.Amber : Color.Empty;
        string tip = over.Count + warn.Count > 0 ? string.Join("; ", over.Concat(warn)) : null;
        side.Pages[0].SetBadge(color, tip);
        this.tip.SetToolTip(side.Pages[0], tip);
    }

    public void SetBusy(bool on, string target, string text)
    {
        busy = on;
        acc.SetBusy(on, target, text);
        side.RefreshItem.Enabled = !on;
        btnAdd.Enabled = !on;
    }

    public void SetRefreshing(bool on) { refreshing = on; side.RefreshItem.Spinning = on; UpdateSideStatus(); }

    public void SyncToggles()
    {
        widget.Sync();
        settings.Sync();
        analytics.Sync();
        about.Sync();
    }

    public void ApplyTheme(Theme t)
    {
        th = t;
        BackColor = t.Bg;
        side.SetTheme(t);
        acc.ApplyTheme(t);
        foreach (PageView p in pages) p.ApplyTheme(t);
        foreach (PillButton b in new[] { btnAdd, btnExport }) { b.BackColor = t.Bg; b.SetTheme(t); }
        UpdateNavBadge();
        Invalidate(true);
    }

    void UpdateSideStatus()
    {
        // Priority order: a refresh in progress, then no status yet, then any failed provider,
        // then data freshness.
        if (refreshing) { side.SetStatus(L.T("Yangilanmoqda…"), th.Accent); return; }
        if (status == null) { side.SetStatus(L.T("Yuklanmoqda"), th.Unknown); return; }
        if (!status.Ok || status.Providers.Any(p => !p.Ok))
        { side.SetStatus(L.T("Holatni o'qib bo'lmadi"), th.Red); return; }
        // active ends up as the oldest timestamp among active, writable accounts, and latest as
        // the newest timestamp among all accounts; web is skipped.
        DateTime? active = null, latest = null;
        foreach (ProviderStatus p in status.Providers)
        {
            if (p.Id == "web") continue;
            foreach (Account a in p.Accounts)
                if (a.Usage != null && a.Usage.T != null)
                {
                    if (latest == null || a.Usage.T.Value > latest.Value) latest = a.Usage.T;
                    // Taking the oldest means the least fresh active account sets the colour:
                    // timestamps 10 and 40 minutes old give 40, which shows amber.
                    if (a.Active && !a.ReadOnly && (active == null || a.Usage.T.Value < active.Value)) active = a.Usage.T;
                }
        }
        // When no active account has a timestamp, the newest one from any account is used instead.
        if (active == null) active = latest;
        if (active == null) { side.SetStatus(L.T("Limit ma'lumoti yo'q"), th.Unknown); return; }
        // Older than 30 minutes shows amber, otherwise green.
        side.SetStatus(L.F("Limitlar yangilangan · {0}", Fmt.Age(active)),
            (DateTime.Now - active.Value).TotalMinutes > 30 ? th.Amber : th.Green);
    }

    // ---- klaviatura ----------------------------------------------------------
    public bool HandleKey(Keys keyData)
    {
        Keys k = keyData & Keys.KeyCode, m = keyData & Keys.Modifiers;
        if (m == Keys.Control)
        {
            // Ctrl+1 to Ctrl+6 select pages 0 to 5; digits beyond the page count fall through.
            if (k >= Keys.D1 && (int)k < (int)Keys.D1 + pages.Length) { Select((int)k - (int)Keys.D1, true); return true; }
            if (k == Keys.N) { OpenAddMenu(); return true; }
            // Ctrl+E counts as handled only on the history page; elsewhere it falls through.
            if (k == Keys.E && cur >= 0 && pages[cur] == history) { Export(); return true; }
        }
        if (k == Keys.Tab && (m == Keys.Control || m == (Keys.Control | Keys.Shift)))
        { bool back = (keyData & Keys.Shift) != 0; Select((cur + (back ? pages.Length - 1 : 1)) % pages.Length, true); return true; }
        if (keyData == Keys.F1) { Select(Array.IndexOf(pages, about), true); about.RevealShortcuts(); return true; }
        // The app's switch combo is checked after the built-in shortcuts, so those take
        // precedence.
        if (app.IsNextCombo(keyData)) { app.SwitchNextClaude(); return true; }
        return false;
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
        // ProcessCmdKey runs before the focused child handles the key, so these shortcuts work
        // from inside any page.
        if (HandleKey(keyData)) return true;
        return base.ProcessCmdKey(ref msg, keyData);
    }

    protected override bool ProcessDialogKey(Keys keyData)
    {
        // F5 is handled here, only after the command-key handling above has let the key through.
        if (keyData == Keys.F5) { app.UserRefresh(); return true; }
        return base.ProcessDialogKey(keyData);
    }

    /// <summary>
    /// Same order as the pages array; it maps page names to indices and back.
    /// </summary>
    public static readonly string[] PageKeys = { "accounts", "history", "analytics", "widget", "settings", "about" };
}
}
