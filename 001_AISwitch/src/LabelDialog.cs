/*
 * Lets the user give one account an alias and a colour tag, with an avatar preview that updates as
 * they type or pick a colour. Show runs Build's form modally and reports success through a flag
 * that only Build's save callback sets. Build lays the controls out top to bottom with a running y
 * cursor, then sizes the window from where that cursor ends. The text box, the swatch row and the
 * preview share two pieces of state: the box's text and a captured colour string, and each preview
 * paint reads both afresh. Saving writes through Labels.Set, and the form closes only if that call
 * does not throw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace AISwitch {
// Name and colour dialog: an alias and a colour tag for one account; the account name
// itself is unchanged.
internal static class LabelDialog {
    /// <summary>
    /// Returns true only when a save succeeded. The lambda passed to Build sets saved after
    /// Labels.Set returns, so Cancel, Escape, the close box or a failed save all leave it false.
    /// </summary>
    public static bool Show(IWin32Window owner, Theme t, string pid, Account a) {
        bool saved = false;
        // The using block disposes the form after the modal loop ends. The lambda assigns the
        // captured local itself, so the value returned below sees the change.
        using (Form f = Build(t, pid, a, () => saved = true)) {
            // With no owner the dialog gets its own taskbar entry and centres on the screen; with
            // an owner it centres over that window.
            f.ShowInTaskbar = owner == null;
            f.StartPosition = owner != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
            f.ShowDialog(owner);
        }
        return saved;
    }

    /// <summary>
    /// Builds the form but neither shows nor disposes it, so the caller owns it. onSaved may be
    /// null; it is called after the label is stored and before the form closes.
    /// </summary>
    public static Form Build(Theme t, string pid, Account a, Action onSaved) {
        Form f = new Form();
        f.AutoScaleMode = AutoScaleMode.None;
        f.Font = UI.F(10);
        f.Text = L.T("Nom va rang");
        f.FormBorderStyle = FormBorderStyle.FixedDialog;
        f.MaximizeBox = false;
        f.MinimizeBox = false;
        f.BackColor = t.Bg;
        // KeyPreview lets the form's KeyDown see Escape while the text box or a button has focus.
        f.KeyPreview = true;
        f.HandleCreated += delegate { UI.Caption(f.Handle, t); };

        int x = UI.D(24);
        int w = UI.D(372);
        int y = UI.D(20);
        // Working copy of the tag, where null or empty means no colour. Swatch clicks change it,
        // and both the preview and save read it, so the Account object is left as it is.
        string color = a.Color;

        TextField field = new TextField(t);
        field.BackColor = t.Bg;
        TextBox tb = field.Box;
        // Limits typing to 24 characters; text assigned in code is not cut.
        tb.MaxLength = 24;
        tb.Text = a.Alias ?? "";

        // Live preview - how the card will look after saving.
        int av = UI.D(44);
        PictureBox preview = new PictureBox();
        preview.Location = new Point(x, y);
        preview.Size = new Size(av, av);
        preview.BackColor = t.Bg;
        // Each repaint builds a throwaway Account from the current box text and colour, so the
        // initial and colour match what saving would produce while the real account stays
        // unchanged.
        preview.Paint += delegate(object s, PaintEventArgs e) {
            Account preview2 = new Account { Name = a.Name, Active = a.Active,
                Alias = Labels.NormName(tb.Text), Color = color };
            string ini = preview2.Initial;
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            // An initial longer than one character is drawn at 12 and a single letter at 16. The
            // colour falls back from the tag colour, to the accent for an active account, to grey.
            UI.Avatar(e.Graphics, new RectangleF(0, 0, av - 1, av - 1), ini, t.AvatarColor(preview2),
                UI.Semi(ini.Length > 1 ? 12 : 16));
        };
        f.Controls.Add(preview);

        int tx = x + av + UI.D(14);
        int tw = w - av - UI.D(14);
        f.Controls.Add(new Label {
            Text = L.F("{0} akkaunti", a.Name),
            Location = new Point(tx, y + UI.D(2)),
            Size = new Size(tw, UI.D(22)),
            ForeColor = t.Text, BackColor = t.Bg, Font = UI.Semi(11), AutoEllipsis = true
        });
        // A missing email still gets an empty label in the same slot, so the rows below stay at
        // the same height.
        f.Controls.Add(new Label {
            Text = string.IsNullOrEmpty(a.Email) ? "" : a.Email,
            Location = new Point(tx, y + UI.D(24)),
            Size = new Size(tw, UI.D(18)),
            ForeColor = t.Muted, BackColor = t.Bg, Font = UI.F(9.5f), AutoEllipsis = true
        });

        // From here y is the top of the next row, and each block adds its own height plus spacing.
        y += av + UI.D(20);

        f.Controls.Add(new Label {
            Text = L.T("Nom"), Location = new Point(x + UI.D(2), y), Size = new Size(w, UI.D(20)),
            ForeColor = t.Muted, BackColor = t.Bg, Font = UI.Semi(9)
        });
        y += UI.D(22);

        field.Location = new Point(x, y);
        field.Size = new Size(w, TextField.H);
        field.AccessibleName = L.T("Nom");
        f.Controls.Add(field);
        y += TextField.H + UI.D(6);

        string hint = L.F("Bo'sh qoldirsangiz - akkaunt nomi ({0}) ko'rinadi.", a.Name);
        // Measuring with width w and height 0 returns a height that covers every wrapped line.
        // Both the label and the next y use it, so a long account name pushes the colour row down
        // instead of clipping the hint.
        Size hs = TextRenderer.MeasureText(hint, UI.F(9), new Size(w, 0), TextFormatFlags.WordBreak);
        f.Controls.Add(new Label {
            Text = hint, Location = new Point(x + UI.D(2), y), Size = new Size(w, hs.Height + UI.D(2)),
            ForeColor = t.Faint, BackColor = t.Bg, Font = UI.F(9)
        });
        y += hs.Height + UI.D(16);

        f.Controls.Add(new Label {
            Text = L.T("Rang"), Location = new Point(x + UI.D(2), y), Size = new Size(w, UI.D(20)),
            ForeColor = t.Muted, BackColor = t.Bg, Font = UI.Semi(9)
        });
        y += UI.D(24);

        // Colour circles, in a row. None = default.
        List<Swatch> swatches = new List<Swatch>();
        int sz = UI.D(30);
        int gap = UI.D(12);
        for (int i = 0; i < Labels.Colors.Length; i++) {
            string key = Labels.Colors[i];
            Swatch s = new Swatch(t, key, t.LabelColor(key));
            s.BackColor = t.Bg;
            // Swatches run left to right at steps of sz + gap. The third one, i = 2, starts at x +
            // 2 × (sz + gap).
            s.Location = new Point(x + i * (sz + gap), y);
            s.Size = new Size(sz, sz);
            // Only a swatch whose key equals the stored colour starts ringed, so an empty or
            // unknown colour leaves every swatch unselected.
            s.Selected = key == color;
            swatches.Add(s);
            f.Controls.Add(s);
        }
        foreach (Swatch sw in swatches) {
            sw.Click += delegate {
                // Clicking the selected swatch clears the colour to null, and clicking any other
                // swatch selects its key. Every swatch is then re-marked from color, so at most
                // one stays ringed, and the preview repaints.
                color = sw.Selected ? null : sw.Key;
                foreach (Swatch other in swatches) other.Selected = other.Key == color;
                preview.Invalidate();
            };
        }
        y += sz + UI.D(26);

        PillButton bSave = new PillButton(t, L.T("Saqlash"), BtnKind.Accent);
        bSave.BackColor = t.Bg;
        PillButton bCancel = new PillButton(t, L.T("Bekor"), BtnKind.Standard);
        bCancel.BackColor = t.Bg; bCancel.Raised = true;
        Size sizeSave = bSave.Preferred(UI.D(30));
        Size sizeCancel = bCancel.Preferred(UI.D(30));
        bSave.SetBounds(x + w - sizeSave.Width, y, sizeSave.Width, sizeSave.Height);
        // Save is right-aligned to the content edge, and Cancel sits to its left with a fixed gap.
        bCancel.SetBounds(bSave.Left - UI.D(10) - sizeCancel.Width, y, sizeCancel.Width, sizeCancel.Height);
        f.Controls.Add(bSave);
        f.Controls.Add(bCancel);

        // The width is the content plus the same margin x on each side; the height ends a bottom
        // margin below the buttons.
        f.ClientSize = new Size(w + 2 * x, y + sizeSave.Height + UI.D(20));

        Action save = delegate {
            try {
                // A null colour is stored as an empty string. If Set throws, the message is shown
                // and the dialog stays open with the user's edits.
                Labels.Set(pid, a.Name, tb.Text, color ?? "");
                if (onSaved != null) onSaved();
                f.DialogResult = DialogResult.OK;
                f.Close();
            } catch (Exception ex) {
                MessageBox.Show(f, ex.Message, "AI Switch", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        };
        bSave.Click += delegate { save(); };
        bCancel.Click += delegate { f.DialogResult = DialogResult.Cancel; f.Close(); };
        tb.TextChanged += delegate { preview.Invalidate(); };
        tb.KeyDown += delegate(object s, KeyEventArgs e) {
            // Enter in the name box saves. SuppressKeyPress keeps the key from reaching the box.
            if (e.KeyCode == Keys.Return) { e.SuppressKeyPress = true; save(); }
        };
        f.KeyDown += delegate(object s, KeyEventArgs e) {
            if (e.KeyCode == Keys.Escape) { e.SuppressKeyPress = true; f.DialogResult = DialogResult.Cancel; f.Close(); }
        };
        // Selects the existing alias when the dialog first appears, so typing replaces it.
        f.Shown += delegate { tb.SelectAll(); tb.Focus(); };
        return f;
    }
}

// A colour circle: either the profile colour or "no colour" (then the usual blue-grey).
internal class Swatch : Owned {
    public readonly string Key;     // "" - none
    /// <summary>
    /// The fill colour passed in by the caller, used in both the selected and unselected drawing.
    /// </summary>
    private readonly Color c;
    /// <summary>
    /// Backing field for Selected, which OnPaint reads directly.
    /// </summary>
    private bool sel;

    /// <summary>
    /// Starts unselected. The control is made clickable with the radio-button role, and ColorName
    /// supplies its accessible name.
    /// </summary>
    public Swatch(Theme t, string key, Color color) : base(t) {
        Key = key; c = color;
        MakeClickable(AccessibleRole.RadioButton);
        AccessibleName = ColorName(key);
        CheckState = false;
    }

    public bool Selected {       // ring - selected
        get { return sel; }
        set {
            // Assigning the current value does nothing. After a click every swatch is re-marked,
            // but only the ones that changed notify and repaint.
            if (sel == value) return;
            sel = value;
            CheckState = value;
            NotifyState();
            Invalidate();
        }
    }

    /// <summary>
    /// Any key outside the five named ones, including an empty key, gets the default name.
    /// </summary>
    public static string ColorName(string key) {
        switch (key) {
            case "blue": return L.T("Ko'k");
            case "green": return L.T("Yashil");
            case "orange": return L.T("To'q sariq");
            case "purple": return L.T("Binafsha");
            case "pink": return L.T("Pushti");
            default: return L.T("Kulrang");
        }
    }

    protected override void OnPaint(PaintEventArgs e) {
        Graphics g = e.Graphics;
        g.Clear(BackColor);
        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
        float d = Width;
        // ring and lift never fall below 2.
        float ring = Math.Max(2f, UI.D(2.5f));
        float lift = Math.Max(2f, UI.D(2.5f));
        if (sel) {
            // Selected: colour ring around the circle + inner colour circle + white check.
            using (Pen p = new Pen(c, ring))
                g.DrawEllipse(p, ring / 2f, ring / 2f, d - ring - 1, d - ring - 1);
            // The filled circle starts lift inside the ring, which leaves a band of background
            // between them. With ring and lift both 2.5 and d = 30, it starts at 5 with diameter
            // 19.
            float inner = ring + lift;
            using (SolidBrush b = new SolidBrush(c))
                g.FillEllipse(b, inner, inner, d - 2 * inner - 1, d - 2 * inner - 1);
            using (Pen p = new Pen(Color.White, Math.Max(1.6f, 1.8f * UI.S))) {
                p.StartCap = p.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                p.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
                // The check points are fractions of d, so the mark scales with the swatch.
                g.DrawLines(p, new PointF[] {
                    new PointF(d * 0.34f, d * 0.52f), new PointF(d * 0.46f, d * 0.63f),
                    new PointF(d * 0.67f, d * 0.38f) });
            }
        } else {
            // Not selected: a colour circle that grows a little on hover and darkens when pressed.
            float m = UI.D(3) * (1f - 0.35f * hoverT);
            using (SolidBrush b = new SolidBrush(UI.Mix(c, Color.Black, down ? 0.12f : 0f)))
                g.FillEllipse(b, m, m, d - 2 * m - 1, d - 2 * m - 1);
        }
        // Drawn last, so the focus indicator sits over the circle in both states.
        DrawFocus(g, d / 2f);
    }
}
}
