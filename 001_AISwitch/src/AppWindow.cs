/*
 * The main window: a plain Form that hosts WindowShell filling its client area. Closing it only
 * hides it (the program keeps running in the tray); Esc hides it too. TrayApp closes it for real
 * when the program exits, and swaps the shell when the language changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AISwitch {
    internal sealed class AppWindow : Form {
        readonly TrayApp app;
        Theme th;
        public WindowShell Shell { get; private set; }

        public AppWindow(TrayApp app, Theme theme, string page) {
            this.app = app;
            th = theme;
            Text = "AI Switch";
            AutoScaleMode = AutoScaleMode.None;
            StartPosition = FormStartPosition.CenterScreen;
            MinimumSize = new Size(Sidebar.W + UI.D(520), UI.D(520));
            Size = new Size(Sidebar.W + UI.D(860), UI.D(680));
            BackColor = th.Bg;
            try { Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath); } catch { }
            HandleCreated += delegate { UI.Caption(Handle, th); };
            SetShell(new WindowShell(app, th, page));
        }

        /// <summary>Replaces the shell (its pages build their texts once, in the new language).</summary>
        public void SetShell(WindowShell shell) {
            WindowShell old = Shell;
            Shell = shell;
            shell.Dock = DockStyle.Fill;
            Controls.Add(shell);
            if (old != null) { Controls.Remove(old); old.Dispose(); }
        }

        public void ApplyTheme(Theme t) {
            th = t;
            BackColor = t.Bg;
            if (IsHandleCreated) UI.Caption(Handle, t);
            Shell.ApplyTheme(t);
        }

        protected override void OnFormClosing(FormClosingEventArgs e) {
            // The close box hides; only TrayApp.ExitApp closes the window.
            if (e.CloseReason == CloseReason.UserClosing && !app.Exiting) { e.Cancel = true; app.HideWindow(true); }
            base.OnFormClosing(e);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            if (keyData == Keys.Escape) { app.HideWindow(false); return true; }
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
