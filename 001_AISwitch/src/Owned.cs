/*
 * The base of every owner-drawn control. It keeps the theme, the hover fade (hoverT) and the
 * pressed state (down) that subclasses read in OnPaint. A press released inside the control is a
 * click, and once MakeClickable has run so are Enter and Space. Clicks are raised here and not by
 * WinForms, so a press dragged off the control and released outside clicks nothing. It also
 * answers assistive tools: an MSAA object with the default action, and the UI Automation
 * provider that UiaBridge creates on the first request (never under Mono, which sends no
 * WM_GETOBJECT and has no automation assemblies).
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AISwitch {
internal class Owned : Control {
    protected Theme th;
    // Hover amount, 0..1, easing toward HoverTarget.
    protected float hoverT;
    // A clickable control is held down by the left button or Space.
    protected bool down;
    // The pointer is over the control; subclasses may set it and call KickHover.
    protected bool hover;

    float hoverFrom, hoverTo;
    DateTime hoverStart;
    readonly Func<bool> hoverStep;
    bool pressed, dbl;   // a left press is held; it is the second click of a double click

    /// <summary>
    /// Does not call SetTheme: overrides touch fields their constructors assign after this one.
    /// </summary>
    public Owned(Theme t) {
        th = t;
        hoverStep = HoverStep;
        SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
            | ControlStyles.ResizeRedraw, true);
        SetStyle(ControlStyles.StandardClick | ControlStyles.StandardDoubleClick | ControlStyles.Selectable, false);
        TabStop = false;
    }

    public virtual void SetTheme(Theme t) { th = t; Invalidate(); }

    public bool Clickable { get; private set; }
    // Accessibility toggle state; null when the control is not a toggle.
    public bool? CheckState { get; set; }
    // The OwnedProvider, typed object so that Owned loads without the automation assemblies.
    public object UiaProvider { get; set; }
    public string UiaName { get { return AccessibleName ?? Text; } }

    protected void MakeClickable(AccessibleRole role) {
        Clickable = true;
        AccessibleRole = role;
        SetStyle(ControlStyles.Selectable, true);
        TabStop = true;
    }

    public void PerformClick() { if (Enabled && Visible) OnClick(EventArgs.Empty); }

    // Tells assistive tools that CheckState changed.
    public void NotifyState() {
        AccessibilityNotifyClients(AccessibleEvents.StateChange, -1);
        if (UiaProvider != null) try { UiaBridge.ToggleChanged(this, CheckState == true); } catch { }
    }

    void SetDown(bool on) { if (down != on) { down = on; Invalidate(); } }

    // ---------- hover ----------

    protected virtual bool HoverTarget { get { return hover && Clickable && Enabled; } }
    // Runs after every change of hoverT.
    protected virtual void OnHoverFrame() { }

    /// <summary>
    /// Eases hoverT toward HoverTarget over 150 ms; without animation it jumps there.
    /// </summary>
    protected void KickHover() {
        float to = HoverTarget ? 1f : 0f;
        if (to == hoverTo && hoverT == to) return;
        hoverFrom = hoverT; hoverTo = to; hoverStart = DateTime.Now;
        if (Anim.Enabled && IsHandleCreated && Visible) { Anim.Run(hoverStep); return; }
        hoverT = to;
        Invalidate();
        OnHoverFrame();
    }

    bool HoverStep() {
        if (IsDisposed) return false;
        float t = (float)((DateTime.Now - hoverStart).TotalMilliseconds / 150);
        hoverT = t >= 1 ? hoverTo : hoverFrom + (hoverTo - hoverFrom) * Anim.EaseOut(t);
        Invalidate();
        OnHoverFrame();
        return t < 1;
    }

    protected override void OnMouseEnter(EventArgs e) { base.OnMouseEnter(e); hover = true; KickHover(); }
    protected override void OnMouseLeave(EventArgs e) { base.OnMouseLeave(e); hover = false; SetDown(false); KickHover(); }
    protected override void OnEnabledChanged(EventArgs e) { base.OnEnabledChanged(e); KickHover(); Invalidate(); }

    // ---------- clicks and keys ----------

    // Every Owned control gets Click and DoubleClick; only a clickable one shows the press.
    protected override void OnMouseDown(MouseEventArgs e) {
        if (e.Button == MouseButtons.Left) { pressed = true; dbl = e.Clicks > 1; SetDown(Clickable); }
        base.OnMouseDown(e);
    }

    protected override void OnMouseUp(MouseEventArgs e) {
        bool click = pressed && e.Button == MouseButtons.Left && ClientRectangle.Contains(e.Location);
        if (e.Button == MouseButtons.Left) { pressed = false; SetDown(false); }
        // Only a release inside the control counts, as on a button.
        if (click) { if (dbl) OnDoubleClick(e); else OnClick(e); }
        base.OnMouseUp(e);
    }

    // Enter clicks at once; Space presses and clicks on release. Subclasses handle arrows first.
    protected override void OnKeyDown(KeyEventArgs e) {
        base.OnKeyDown(e);
        if (!Clickable || e.Handled || e.Modifiers != Keys.None) return;
        if (e.KeyCode == Keys.Enter) { e.Handled = true; PerformClick(); }
        else if (e.KeyCode == Keys.Space) { e.Handled = true; SetDown(true); }
    }

    protected override void OnKeyUp(KeyEventArgs e) {
        base.OnKeyUp(e);
        if (e.KeyCode == Keys.Space && down) { SetDown(false); PerformClick(); }
    }

    // ---------- focus ----------

    protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); Invalidate(); }
    protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); SetDown(false); Invalidate(); }
    protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); Invalidate(); }

    // The keyboard focus ring shows only while Windows shows focus cues.
    protected bool FocusCue { get { return Focused && ShowFocusCues; } }

    protected void DrawFocus(Graphics g, float radius) { DrawFocus(g, new RectangleF(0, 0, Width, Height), radius); }
    // A 2-pixel ring just inside r.
    protected void DrawFocus(Graphics g, RectangleF r, float radius) {
        if (!FocusCue) return;
        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
        UI.Stroke(g, new RectangleF(r.X + 1, r.Y + 1, r.Width - 2, r.Height - 2), radius - 1, th.Focus, 2f);
    }

    // ---------- accessibility ----------

    protected override void WndProc(ref Message m) {
        if (UiaBridge.Handle(this, ref m)) return;
        base.WndProc(ref m);
    }

    protected override AccessibleObject CreateAccessibilityInstance() { return new Access(this); }

    // MSAA: a clickable control is focusable, reports its toggle state and clicks as its default action.
    class Access : ControlAccessibleObject {
        readonly Owned o;
        public Access(Owned o) : base(o) { this.o = o; }
        public override string DefaultAction {
            get { return !o.Clickable ? base.DefaultAction : L.T(o.CheckState.HasValue ? "Almashtirish" : "Bosish"); }
        }
        public override AccessibleStates State {
            get {
                AccessibleStates s = base.State;
                if (o.Clickable) s |= AccessibleStates.Focusable;
                if (o.CheckState == true) s |= AccessibleStates.Checked;
                return s;
            }
        }
        public override void DoDefaultAction() { if (o.Clickable) o.PerformClick(); else base.DoDefaultAction(); }
    }
}
}
