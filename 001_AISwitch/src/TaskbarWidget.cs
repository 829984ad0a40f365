/*
 * The gauge next to the taskbar clock. It is a topmost layered window that never takes focus,
 * placed left of the clock (TrayNotifyWnd inside Shell_TrayWnd) and filled by one
 * UpdateLayeredWindow call with the bitmap WidgetPainter draws, so its edges keep their alpha.
 * Hover redraws it, a left click toggles the main window and a right click opens the tray menu.
 * It docks again when Explorer restarts ("TaskbarCreated"). Where there is no taskbar to dock to
 * (or no user32, as under mono) it is not shown and the reason goes to widget.log.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AISwitch {
    internal sealed class TaskbarWidget : Form {
        readonly TrayApp app;
        AppStatus status;
        bool hover;
        uint taskbarCreated;

        /// <summary>
        /// Providers with a block: Claude, and Codex when the codex option is on and it has saved
        /// accounts; a failed one stays (it is drawn with a red "!"). A new list every call, which
        /// WidgetPainter may extend; empty for a null status.
        /// </summary>
        public static new List<ProviderStatus> Shown(AppStatus st) {
            var list = new List<ProviderStatus>();
            if (st == null) return list;
            foreach (ProviderStatus p in st.Providers)
                if (p.Id == "claude" || p.Id == "codex" && Settings.WidgetCodex && (!p.Ok || p.Accounts.Count > 0))
                    list.Add(p);
            return list;
        }

        TaskbarWidget(TrayApp app) {
            this.app = app;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            TopMost = true;
        }

        /// <summary>Docks and shows the gauge; null when it cannot be shown here.</summary>
        public static TaskbarWidget Open(TrayApp app, AppStatus st) {
            var w = new TaskbarWidget(app) { status = st };
            if (!w.Place()) { w.Dispose(); return null; }
            w.Show();
            return w;
        }

        public void Bind(AppStatus st) { status = st; Redraw(); }

        public void Redraw() { Place(); }

        protected override CreateParams CreateParams {
            get {
                CreateParams cp = base.CreateParams;
                // WS_EX_LAYERED | WS_EX_TOOLWINDOW | WS_EX_TOPMOST | WS_EX_NOACTIVATE
                cp.ExStyle |= 0x80000 | 0x80 | 0x8 | 0x8000000;
                return cp;
            }
        }

        protected override bool ShowWithoutActivation { get { return true; } }

        // Places the window left of the clock and pushes a fresh bitmap; false (logged) on failure.
        bool Place() {
            try {
                IntPtr bar = FindWindow("Shell_TrayWnd", null);
                IntPtr clock = FindWindowEx(bar, IntPtr.Zero, "TrayNotifyWnd", null);
                RECT b, c;
                if (bar == IntPtr.Zero || clock == IntPtr.Zero || !GetWindowRect(bar, out b) || !GetWindowRect(clock, out c))
                    throw new InvalidOperationException("Shell_TrayWnd/TrayNotifyWnd");
                if (taskbarCreated == 0) taskbarCreated = RegisterWindowMessage("TaskbarCreated");
                float s = UI.S;
                WidgetOpts o = WidgetOpts.Load();
                int n = Math.Max(1, Shown(status).Count);
                // The same size the Widget page's preview gives the bitmap before zooming.
                int h = (int)Math.Round(40 * s), w = (int)Math.Round(n * WidgetOpts.BlockWidth(o.Style) * s + (n - 1) * 10 * s);
                var at = new Point(c.Left - w - UI.D(8), b.Top + (b.Bottom - b.Top - h) / 2);
                // Bounds first, so Show does not move the window back to the form's own bounds.
                Bounds = new Rectangle(at, new Size(w, h));
                using (Bitmap bmp = WidgetPainter.Draw(status, w, h, s, Theme.TaskbarDark(), hover, o, n)) Push(bmp, at);
                return true;
            } catch (Exception ex) {
                Store.Log("widget.log", "not shown: " + ex.GetType().Name + ": " + ex.Message);
                return false;
            }
        }

        void Push(Bitmap bmp, Point at) {
            IntPtr screen = GetDC(IntPtr.Zero), mem = CreateCompatibleDC(screen);
            IntPtr hb = bmp.GetHbitmap(Color.FromArgb(0)), old = SelectObject(mem, hb);
            try {
                var size = bmp.Size;
                var src = Point.Empty;
                // AC_SRC_OVER with the bitmap's own per-pixel alpha (AC_SRC_ALPHA); ULW_ALPHA.
                var blend = new BLEND { Alpha = 255, Format = 1 };
                UpdateLayeredWindow(Handle, screen, ref at, ref size, mem, ref src, 0, ref blend, 2);
            } finally {
                SelectObject(mem, old);
                DeleteObject(hb);
                DeleteDC(mem);
                ReleaseDC(IntPtr.Zero, screen);
            }
        }

        protected override void OnMouseEnter(EventArgs e) { base.OnMouseEnter(e); hover = true; Redraw(); }
        protected override void OnMouseLeave(EventArgs e) { base.OnMouseLeave(e); hover = false; Redraw(); }

        protected override void OnMouseUp(MouseEventArgs e) {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left) app.ToggleWindow();
            else if (e.Button == MouseButtons.Right) app.ShowMenu(Cursor.Position);
        }

        protected override void WndProc(ref Message m) {
            if (taskbarCreated != 0 && m.Msg == (int)taskbarCreated) Redraw();
            base.WndProc(ref m);
        }

        [StructLayout(LayoutKind.Sequential)] struct RECT { public int Left, Top, Right, Bottom; }
        [StructLayout(LayoutKind.Sequential)] struct BLEND { public byte Op, Flags, Alpha, Format; }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)] static extern IntPtr FindWindow(string cls, string name);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)] static extern IntPtr FindWindowEx(IntPtr parent, IntPtr after, string cls, string name);
        [DllImport("user32.dll")] static extern bool GetWindowRect(IntPtr h, out RECT r);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)] static extern uint RegisterWindowMessage(string name);
        [DllImport("user32.dll")] static extern bool UpdateLayeredWindow(IntPtr h, IntPtr dst, ref Point at, ref Size size, IntPtr src, ref Point from, int key, ref BLEND blend, int flags);
        [DllImport("user32.dll")] static extern IntPtr GetDC(IntPtr h);
        [DllImport("user32.dll")] static extern int ReleaseDC(IntPtr h, IntPtr dc);
        [DllImport("gdi32.dll")] static extern IntPtr CreateCompatibleDC(IntPtr dc);
        [DllImport("gdi32.dll")] static extern IntPtr SelectObject(IntPtr dc, IntPtr obj);
        [DllImport("gdi32.dll")] static extern bool DeleteObject(IntPtr obj);
        [DllImport("gdi32.dll")] static extern bool DeleteDC(IntPtr dc);
    }
}
