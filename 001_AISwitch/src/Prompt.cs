/*
 * Shows a modal prompt with a wrapped message, one text box and two buttons, and returns what was
 * typed. The label's measured height decides where the box goes, the box decides the button row,
 * and the button row decides the window height. Enter and Escape are handled by the text box
 * itself.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AISwitch {

// Dialog with one input field.
internal static class Prompt {
    /// <summary>
    /// Returns the trimmed text on OK, including an empty string when the box is blank, and null on
    /// Cancel, Escape or the close box. A null def starts the box empty.
    /// </summary>
    public static string Ask(IWin32Window owner, Theme t, string title, string text, string def) {
        using (Form f = new Form()) {
            f.AutoScaleMode = AutoScaleMode.None;
            f.Font = UI.F(10);
            f.Text = title;
            f.FormBorderStyle = FormBorderStyle.FixedDialog;
            f.MaximizeBox = false;
            f.MinimizeBox = false;
            f.ShowInTaskbar = owner == null;
            f.StartPosition = owner != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
            f.BackColor = t.Bg;
            f.HandleCreated += delegate { UI.Caption(f.Handle, t); };

            int d = UI.D(24), cw = UI.D(400);
            // Height 0 with WordBreak lets the measured height grow with the number of lines the
            // text wraps to at width cw.
            Size tm = TextRenderer.MeasureText(text, UI.F(10), new Size(cw, 0), TextFormatFlags.WordBreak);
            int th = tm.Height + UI.D(4);
            Label lbl = new Label { Text = text, Location = new Point(d, UI.D(20)),
                Size = new Size(cw, th), ForeColor = t.Text, BackColor = t.Bg, Font = UI.F(10) };
            TextField box = new TextField(t);
            box.Location = new Point(d, lbl.Bottom + UI.D(14));
            box.Size = new Size(cw, TextField.H);
            box.BackColor = t.Bg;
            TextBox tb = box.Box;
            tb.Text = def ?? "";

            PillButton ok = new PillButton(t, L.T("Davom etish"), BtnKind.Accent);
            ok.BackColor = t.Bg;
            PillButton cancel = new PillButton(t, L.T("Bekor"), BtnKind.Standard);
            cancel.BackColor = t.Bg; cancel.Raised = true;
            Size sOk = ok.Preferred(UI.D(30));
            Size sCan = cancel.Preferred(UI.D(30));
            int bh = box.Bottom + UI.D(22);
            // OK is right-aligned to the content edge, and Cancel sits to its left with a fixed
            // gap.
            ok.SetBounds(d + cw - sOk.Width, bh, sOk.Width, sOk.Height);
            cancel.SetBounds(ok.Left - UI.D(10) - sCan.Width, bh, sCan.Width, sCan.Height);
            f.ClientSize = new Size(cw + 2 * d, bh + sOk.Height + UI.D(20));
            ok.Click += delegate { f.DialogResult = DialogResult.OK; f.Close(); };
            cancel.Click += delegate { f.DialogResult = DialogResult.Cancel; f.Close(); };
            // The form has no KeyPreview here, so Enter and Escape act only while the text box has
            // focus.
            tb.KeyDown += delegate(object s, KeyEventArgs e) {
                if (e.KeyCode == Keys.Return) { e.SuppressKeyPress = true;
                    f.DialogResult = DialogResult.OK; f.Close(); }
                else if (e.KeyCode == Keys.Escape) { e.SuppressKeyPress = true;
                    f.DialogResult = DialogResult.Cancel; f.Close(); }
            };
            f.Controls.AddRange(new Control[] { lbl, box, ok, cancel });
            f.Shown += delegate { tb.SelectAll(); tb.Focus(); };
            // The text is read before the using block disposes the form, so the returned string is
            // still valid.
            return f.ShowDialog(owner) == DialogResult.OK ? tb.Text.Trim() : null;
        }
    }
}
}
