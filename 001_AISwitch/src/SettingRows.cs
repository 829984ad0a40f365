/*
 * Custom-painted cards and rows for the settings and about screens. Each one reports its own
 * height for a given width through HeightFor, then paints to match that height in OnPaint.
 * HeightFor and OnPaint share the same width and offset helpers, so a measured wrap and a painted
 * wrap agree. Rows with a child button reposition it in a placement method, which runs from
 * OnResize, from SetTheme and from any setter that changes content. The Set, SetButton, Sub and
 * Bind methods return early when nothing changed, so repeated refreshes with the same data cause
 * no relayout or repaint.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace AISwitch {
    // ---------- cards & text ----------

    // An inline message: success / warning / error / info.
    internal class InfoBar : Owned, ISized {
        /// <summary>
        /// Severity picks both the card fill (Bg) and the icon colour (IconBg). Any value other
        /// than Success, Warning or Error falls through to the info colours.
        /// </summary>
        public Sev Severity;
        public string Title;
        public string Message;
        public string ActionText;
        public bool Closable;
        /// <summary>
        /// Both buttons are created once and are only shown, hidden and relabelled by Set, so
        /// handlers attached to them stay valid for the life of the bar.
        /// </summary>
        public readonly PillButton ActionBtn;
        public readonly IconButton CloseBtn;

        public event EventHandler ActionClick;
        public event EventHandler CloseClick;

        public InfoBar(Theme t) : base(t) {
            ActionBtn = new PillButton(t, "", BtnKind.Standard) {
                Visible = false, Font = UI.F(9.5f), Raised = true
            };
            CloseBtn = new IconButton(t, "\uE711", L.T("Yopish")) {
                Visible = false, GlyphPt = 8f
            };
            // The inner buttons' clicks are re-raised with this InfoBar as the sender. With no
            // subscriber, a click does nothing.
            ActionBtn.Click += delegate { if (ActionClick != null) ActionClick(this, EventArgs.Empty); };
            CloseBtn.Click += delegate { if (CloseClick != null) CloseClick(this, EventArgs.Empty); };
            Controls.Add(ActionBtn);
            Controls.Add(CloseBtn);
            AccessibleRole = AccessibleRole.Alert;
        }

        /// <summary>
        /// This flag makes the very first Set call always apply, even when its arguments equal the
        /// field defaults (null strings, false, the default Sev).
        /// </summary>
        bool set;
        public void Set(Sev sev, string title, string message, string action, bool closable = false) {
            // Pushing identical content again skips the relayout and the Invalidate.
            if (set && sev == Severity && title == Title && message == Message
                && action == ActionText && closable == Closable) return;
            set = true;
            Severity = sev;
            Title = title;
            Message = message;
            ActionText = action;
            Closable = closable;
            ActionBtn.Text = action ?? "";
            ActionBtn.AccessibleName = action;
            // Only null hides the action. An empty string keeps an uncaptioned pill visible, and
            // HeightFor still reserves the action strip for it.
            ActionBtn.Visible = action != null;
            CloseBtn.Visible = closable;
            CloseBtn.AccessibleName = L.T("Yopish") + ": " + title;
            AccessibleName = title;
            AccessibleDescription = message;
            // This must run after the fields are updated, because the action button's y depends on
            // the wrapped height of the new Message.
            PlaceChildren();
            Invalidate();
        }

        Color Bg {
            get {
                switch (Severity) {
                    case Sev.Success: return th.OkBg;
                    case Sev.Warning: return th.WarnBg;
                    case Sev.Error:   return th.ErrBg;
                    default:          return th.InfoBg;
                }
            }
        }
        Color IconBg {
            get {
                switch (Severity) {
                    case Sev.Success: return th.OkIcon;
                    case Sev.Warning: return th.WarnIcon;
                    case Sev.Error:   return th.ErrIcon;
                    default:          return th.InfoIcon;
                }
            }
        }

        static Font TitleFont { get { return UI.Semi(10f); } }
        static Font MsgFont { get { return UI.F(9.5f); } }

        int TextLeft { get { return UI.D(42); } }
        /// <summary>
        /// The right margin is UI.D(40) when the close button is shown and UI.D(16) otherwise. When
        /// the remainder is narrower than UI.D(40), UI.D(40) is used instead.
        /// </summary>
        int TextWidth(int w) { return Math.Max(UI.D(40), w - TextLeft - (Closable ? UI.D(40) : UI.D(16))); }

        public int HeightFor(int w) {
            // The title line occupies 11 to 31 in D units, the same y that PlaceChildren starts
            // from. The message then starts 1 lower, at 32, where OnPaint draws it.
            int h = UI.D(11 + 20);
            if (!string.IsNullOrEmpty(Message)) h += UI.D(1) + UI.WrapHeight(Message, MsgFont, TextWidth(w));
            // The 36 covers the 10 gap that PlaceChildren leaves above the action button plus its
            // 26 height. The final 13 is bottom padding.
            if (ActionText != null) h += UI.D(36);
            return h + UI.D(13);
        }

        void PlaceChildren() {
            // The close button is a 24 square, inset 10 from the top and right edges.
            int cs = UI.D(24), cm = UI.D(10);
            CloseBtn.SetBounds(Width - cm - cs, cm, cs, cs);
            int y = UI.D(31);
            if (!string.IsNullOrEmpty(Message)) y += UI.D(1) + UI.WrapHeight(Message, MsgFont, TextWidth(Width));
            Size sz = ActionBtn.Preferred(UI.D(26));
            ActionBtn.SetBounds(TextLeft, y + UI.D(10), sz.Width, UI.D(26));
            // Both buttons take the severity fill as their background, so their edges blend into
            // the card; SetTheme re-runs this after a theme change.
            ActionBtn.BackColor = Bg;
            CloseBtn.BackColor = Bg;
        }
        protected override void OnResize(EventArgs e) { base.OnResize(e); PlaceChildren(); }
        public override void SetTheme(Theme t) { base.SetTheme(t); ActionBtn.SetTheme(t); CloseBtn.SetTheme(t); PlaceChildren(); }

        protected override void OnPaint(PaintEventArgs e) {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            g.SmoothingMode = SmoothingMode.AntiAlias;

            Color bg = Bg;
            float r = UI.D(10);
            // The half-pixel origin and the width and height reduced by one keep the 1-pixel
            // stroke inside the control bounds.
            RectangleF card = new RectangleF(0.5f, 0.5f, Width - 1, Height - 1);
            UI.Fill(g, card, r, bg);
            // The outline is the fill tinted toward the icon colour, by 16% in the dark theme and
            // 12% in the light one.
            UI.Stroke(g, card, r, UI.Mix(bg, IconBg, th.Dark ? 0.16f : 0.12f), 1f);

            // Icon: circle (info/success/error), Warning triangle.
            RectangleF io = new RectangleF(UI.D(14), UI.D(12), UI.D(18), UI.D(18));
            // Warning draws a triangle; every other severity draws a filled circle.
            if (Severity == Sev.Warning) {
                Triangle(g, io, IconBg);
            } else {
                using (SolidBrush db = new SolidBrush(IconBg)) g.FillEllipse(db, io);
                // Success gets a glyph. Info gets "i", and Error or any other non-warning value
                // gets "!".
                if (Severity == Sev.Success) UI.Glyph(g, "\uE73E", 7f, io, th.IconFg);
                else UI.Text(g, Severity == Sev.Info ? "i" : "!", UI.Bold(8.5f), Rectangle.Round(io),
                             th.IconFg, TextFormatFlags.HorizontalCenter);
            }

            // The same TextWidth used by HeightFor, so the painted message wraps onto exactly the
            // measured number of lines.
            int tw = TextWidth(Width);
            UI.Text(g, Title, TitleFont, new Rectangle(TextLeft, UI.D(11), tw, UI.D(20)), th.Text);
            if (!string.IsNullOrEmpty(Message)) {
                int mh = UI.WrapHeight(Message, MsgFont, tw);
                UI.Wrap(g, Message, MsgFont, new Rectangle(TextLeft, UI.D(32), tw, mh), UI.Mix(th.Text, th.Muted, 0.35f));
            }
        }

        void Triangle(Graphics g, RectangleF r, Color c) {
            float s = r.Width;
            float x = r.X, y = r.Y + UI.D(1);
            // The triangle's base sits at 0.88 of the side, so it is slightly shorter than it is
            // wide. For s of 18 the base is at y + 15.84.
            PointF top = new PointF(x + s / 2f, y), bl = new PointF(x, y + s * 0.88f), br = new PointF(x + s, y + s * 0.88f);
            using (GraphicsPath path = new GraphicsPath()) {
                using (Pen pen = new Pen(c, UI.D(2.5f)) { LineJoin = LineJoin.Round })
                using (SolidBrush fill = new SolidBrush(c)) {
                    path.AddPolygon(new PointF[] { top, br, bl });
                    g.FillPath(fill, path);
                    // The round-joined pen drawn over the fill softens the corners and enlarges
                    // the shape by half the pen width.
                    g.DrawPath(pen, path);
                }
            }
            using (Pen pen = new Pen(Color.White, Math.Max(1.5f, UI.D(1.8f))) { StartCap = LineCap.Round, EndCap = LineCap.Round }) {
                // The white stem runs from 0.30 to 0.56 of s, and the dot sits below it at 0.73.
                // For s of 18 that is 5.4, 10.08 and 13.14 below y.
                g.DrawLine(pen, x + s / 2f, y + s * 0.30f, x + s / 2f, y + s * 0.56f);
            }
            UI.Dot(g, x + s / 2f, y + s * 0.73f, Math.Max(2f, UI.D(2.2f)), Color.White);
        }
    }

    // A settings row: title + description on the left, a switch on the right. Click anywhere.
    internal class SettingRow : GroupRow, ISized {
        const int PadX = 16, PadY = 12;
        const int SwW = 40, SwH = 24;
        const int GlyphW = 30;
        public string Title;
        public string Desc;
        string glyph;
        /// <summary>
        /// The authoritative state; CheckState and the tween only mirror it.
        /// </summary>
        bool on;
        readonly Tween pos;                  // 0=off … 1=on

        public event EventHandler CheckedChanged;

        public SettingRow(Theme t, string title, string desc) : this(t, null, title, desc) { }
        public SettingRow(Theme t, string glyph, string title, string desc) : base(t) {
            Title = title;
            Desc = desc;
            Text = title;
            Glyph = glyph;
            MakeClickable(AccessibleRole.CheckButton);
            AccessibleName = title;
            AccessibleDescription = desc;
            // Starts unchecked, matching on's default, and the tween below starts at 0 to agree.
            CheckState = false;
            // OnPaint passes pos.Value rather than on to the switch, so the knob follows the tween
            // between 0 and 1 instead of jumping.
            pos = new Tween(this, 0f, 220);
        }
        public string Glyph {
            get { return glyph; }
            // GlyphW is what TextX adds for a glyph, so the separator inset lines up with the
            // text column.
            set { glyph = value; SepInset = value != null ? PadX + GlyphW : PadX; Invalidate(); }
        }

        static Font TitleFont { get { return UI.F(10f); } }
        static Font DescFont { get { return UI.F(9f); } }
        int TextX { get { return UI.D(PadX) + (glyph != null ? UI.D(GlyphW) : 0); } }
        /// <summary>
        /// The text column loses the left inset, the right padding, the switch width and the gap
        /// before the switch, and is never narrower than UI.D(60).
        /// </summary>
        int TextW(int w) { return Math.Max(UI.D(60), w - TextX - UI.D(PadX) - UI.D(SwW) - UI.D(PadX)); }

        public int HeightFor(int w) {
            int tw = TextW(w);
            int h = UI.WrapHeight(Title, TitleFont, tw);
            if (!string.IsNullOrEmpty(Desc)) h += UI.D(2) + UI.WrapHeight(Desc, DescFont, tw);
            // A row with a short title and no description is still UI.D(44) tall.
            return Math.Max(UI.D(44), h + 2 * UI.D(PadY));
        }

        public bool Checked {
            get { return on; }
            set {
                // Assigning the same value does nothing, so there is no NotifyState and no
                // restarted animation. Setting Checked from code never raises CheckedChanged.
                if (on == value) return;
                on = value;
                CheckState = value;
                NotifyState();
                pos.Go(on ? 1f : 0f);
            }
        }
        protected override void OnClick(EventArgs e) {
            // A click always flips the value, so CheckedChanged fires on every click, after
            // Checked has already changed.
            Checked = !Checked;
            if (CheckedChanged != null) CheckedChanged(this, EventArgs.Empty);
            base.OnClick(e);
        }

        protected override void OnPaint(PaintEventArgs e) {
            Graphics g = e.Graphics;
            // The hover fraction is pushed to 1 while pressed and capped at 1, so a pressed row
            // shows the full hover colour.
            Color c = UI.Mix(th.Card, th.CardHover, Math.Min(1f, hoverT + (down ? 1f : 0f)));
            PaintGroup(g, c);
            g.SmoothingMode = SmoothingMode.AntiAlias;

            int pad = UI.D(PadX);
            int tx = TextX;
            int tw = TextW(Width);
            int th1 = UI.WrapHeight(Title, TitleFont, tw);
            int th2 = string.IsNullOrEmpty(Desc) ? 0 : UI.D(2) + UI.WrapHeight(Desc, DescFont, tw);
            // The title and description are centred together as one block; the glyph shares the
            // title's top and height.
            int y = (Height - th1 - th2) / 2;

            if (glyph != null) UI.Glyph(g, glyph, 11.5f, new RectangleF(pad, y, UI.D(18), th1),
                Enabled ? th.Muted : th.Faint, 0f);
            UI.Wrap(g, Title, TitleFont, new Rectangle(tx, y, tw, th1), Enabled ? th.Text : th.Faint);
            if (th2 > 0) UI.Wrap(g, Desc, DescFont, new Rectangle(tx, y + th1 + UI.D(2), tw, th2), th.Muted);

            int sw = UI.D(SwW), sh = UI.D(SwH);
            // The row colour c is handed to the switch so it can draw against the current hover or
            // pressed background.
            UI.Switch(g, th, new RectangleF(Width - pad - sw, (Height - sh) / 2f, sw, sh), pos.Value, hoverT, Enabled, down, c);
            DrawRowFocus(g);
        }
    }

    // A keyboard shortcut: the combo in key-caps, what it does on the right. Read-only.
    internal class KeyRow : GroupRow, ISized {
        const int PadX = 16;
        const int KeyColW = 172;             // left column width, so the labels line up

        public string Combo { get; private set; }
        public string What { get; private set; }

        public void Set(string combo, string what) {
            if (Combo == combo && What == what) return;
            Combo = combo; What = what;
            AccessibleName = combo + " — " + what;
            Invalidate();
        }

        public KeyRow(Theme t, string combo, string what) : base(t) {
            Combo = combo;
            What = what;
            AccessibleRole = AccessibleRole.ListItem;
            AccessibleName = combo + " — " + what;
        }

        public int HeightFor(int w) { return UI.D(40); }

        protected override void OnPaint(PaintEventArgs e) {
            Graphics g = e.Graphics;
            PaintGroup(g, th.Card);
            g.SmoothingMode = SmoothingMode.AntiAlias;

            int pad = UI.D(PadX);               // the content inset, as in every other row
            int capH = UI.D(22);
            int cy = (Height - capH) / 2;

            int x = pad;
            Font capFont = UI.Semi(8.5f);
            Font sepFont = UI.F(9f);
            Color capFill = th.Dark ? UI.Mix(th.Card, Color.White, 0.1f) : UI.Mix(th.Card, Color.FromArgb(120, 120, 128), 0.12f);
            Color capEdge = th.Dark ? UI.Mix(th.Card, Color.Black, 0.35f) : UI.Mix(th.Card, Color.FromArgb(120, 120, 128), 0.30f);

            // Each '+'-separated part becomes one key cap, so "Ctrl+Shift+S" draws three caps with
            // two plus signs between them. An empty part, as from a doubled plus, still draws a
            // blank cap at the minimum width.
            string[] keys = Combo.Split('+');
            for (int i = 0; i < keys.Length; i++) {
                if (i > 0) {                    // a small plus between the caps
                    int sw = UI.Measure("+", sepFont).Width;
                    UI.Text(g, "+", sepFont, new Rectangle(x + UI.D(4), 0, sw + UI.D(2), Height), th.Faint);
                    // The plus is drawn 4 after the previous cap, and x advances by its width plus
                    // 8, leaving about 4 on each side.
                    x += sw + UI.D(8);
                }
                int tw = UI.Measure(keys[i], capFont).Width;
                // The cap is the key text plus 14 of padding, but never narrower than UI.D(24), so
                // single letters get square-ish caps.
                int cw = Math.Max(UI.D(24), tw + UI.D(14));
                // a tiny drop-shadow underneath, so the cap reads as a key and not a chip
                UI.Fill(g, new RectangleF(x, cy + UI.D(1.5f), cw, capH), UI.D(5), capEdge);
                UI.Fill(g, new RectangleF(x, cy, cw, capH), UI.D(5), capFill);
                TextRenderer.DrawText(g, keys[i], capFont, new Rectangle(x, cy, cw, capH), th.Text,
                                      TextFormatFlags.HorizontalCenter | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
                x += cw;
            }

            // Labels start at the fixed KeyColW column so they line up across rows. If the caps
            // run past it, the label moves to 16 after the last cap instead.
            int what = pad + Math.Max(UI.D(KeyColW), (x - pad) + UI.D(16));
            UI.Text(g, What, UI.F(10f), new Rectangle(what, 0, Math.Max(0, Width - pad - what), Height), th.Text);
        }
    }

    // A grouped-settings row: glyph + title + description on the left, an action button on the
    // right (optional - a whole-row click target when there is none).
    internal class ActionRow : GroupRow, ISized {
        const int PadX = 16, PadY = 12;
        const int GlyphW = 30;
        public string Glyph;
        public string Title;
        public string Desc;
        public bool Danger;                  // render title/glyph in the danger colour
        public readonly PillButton Btn;

        public ActionRow(Theme t, string glyph, string title, string desc, string button) : base(t) {
            Glyph = glyph;
            Title = title;
            Desc = desc;
            Text = title;
            SepInset = glyph != null ? PadX + GlyphW : PadX;
            // With a button, the row itself is not clickable and acts as a grouping. Without one,
            // the whole row becomes a push button and Btn stays null, so BtnW is 0.
            if (button != null) {
                Btn = new PillButton(t, button, BtnKind.Standard) { Font = UI.F(9.5f), Raised = true };
                Controls.Add(Btn);
                AccessibleRole = AccessibleRole.Grouping;
            } else {
                MakeClickable(AccessibleRole.PushButton);
            }
            AccessibleName = title;
            AccessibleDescription = desc;
        }

        static Font TitleFont { get { return UI.F(10f); } }
        static Font DescFont { get { return UI.F(9f); } }
        int TextX { get { return UI.D(PadX) + (Glyph != null ? UI.D(GlyphW) : 0); } }
        /// <summary>
        /// Asked of the button on every call, so a caption changed by SetButton is picked up by the
        /// next layout and paint.
        /// </summary>
        int BtnW { get { return Btn != null ? Btn.Preferred(UI.D(28)).Width : 0; } }
        int TextW(int w) { return Math.Max(UI.D(60), w - TextX - UI.D(PadX) - (Btn != null ? BtnW + UI.D(14) : 0)); }

        public int HeightFor(int w) {
            int tw = TextW(w);
            int h = UI.WrapHeight(Title, TitleFont, tw);
            // A path description always reserves one fixed UI.D(16) line instead of a wrapped
            // height. OnPaint uses the same rule, so the two must change together.
            if (!string.IsNullOrEmpty(Desc)) h += UI.D(2) + (PathDesc ? UI.D(16) : UI.WrapHeight(Desc, DescFont, tw));
            return Math.Max(UI.D(44), h + 2 * UI.D(PadY));
        }

        void Place() {
            if (Btn == null) return;
            int bh = UI.D(28), bw = BtnW;
            // The button is right-aligned at the row's padding and vertically centred.
            Btn.SetBounds(Width - UI.D(PadX) - bw, (Height - bh) / 2, bw, bh);
            // The button always gets the plain card colour, not the hover or pressed mix the row
            // paints.
            Btn.BackColor = th.Card;
        }
        protected override void OnResize(EventArgs e) { base.OnResize(e); Place(); }
        public override void SetTheme(Theme t) { base.SetTheme(t); if (Btn != null) Btn.SetTheme(t); Place(); }

        // Swap the button's caption in place, without re-flowing the layout.
        public void SetButton(string text) {
            if (Btn == null || Btn.Text == text) return;
            Btn.Text = text;
            Btn.AccessibleName = text;
            Place();
            // Place only moves and resizes the button, so the Invalidate ensures the new caption
            // is drawn even when the bounds did not change.
            Btn.Invalidate();
        }

        public bool PathDesc;                // draw the description as a truncated path

        protected override void OnPaint(PaintEventArgs e) {
            Graphics g = e.Graphics;
            // A non-clickable row is always plain card colour. When pressed, the row is nudged 6%
            // toward white in the dark theme or 5% toward black in the light one. Otherwise it is
            // mixed toward the hover colour by hoverT.
            Color c = !Clickable ? th.Card : (down ? UI.Mix(th.Card, th.Dark ? Color.White : Color.Black, th.Dark ? 0.06f : 0.05f)
                                                       : UI.Mix(th.Card, th.CardHover, hoverT));
            PaintGroup(g, c);
            g.SmoothingMode = SmoothingMode.AntiAlias;

            int pad = UI.D(PadX);
            int tx = TextX;
            int tw = TextW(Width);
            int th1 = UI.WrapHeight(Title, TitleFont, tw);
            int th2 = string.IsNullOrEmpty(Desc) ? 0 : UI.D(2) + (PathDesc ? UI.D(16) : UI.WrapHeight(Desc, DescFont, tw));
            int y = (Height - th1 - th2) / 2;

            // Disabled wins over Danger, and the glyph keeps the danger colour only while the row
            // is enabled.
            Color titleCol = !Enabled ? th.Faint : (Danger ? th.Danger : th.Text);
            if (Glyph != null) UI.Glyph(g, Glyph, 11.5f, new RectangleF(pad, y, UI.D(18), th1),
                Danger && Enabled ? th.Danger : th.Muted, 0f);
            UI.Wrap(g, Title, TitleFont, new Rectangle(tx, y, tw, th1), titleCol);
            if (th2 > 0) {
                // th2 includes the 2 gap above the description, so that gap is taken back off the
                // drawing height.
                Rectangle dr = new Rectangle(tx, y + th1 + UI.D(2), tw, th2 - UI.D(2));
                if (PathDesc) {
                    // PathEllipsis keeps a long path on one line by replacing characters in its
                    // middle with an ellipsis, so both its start and its end stay visible.
                    TextRenderer.DrawText(g, Desc, DescFont, dr, th.Muted,
                                          TextFormatFlags.PathEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.NoPadding);
                } else {
                    UI.Wrap(g, Desc, DescFont, dr, th.Muted);
                }
            }
            DrawRowFocus(g);
        }
    }

    // The About header in one card: the logo, the name, the version and the one-line pitch.
    internal class AboutHeader : GroupRow, ISized {
        const int PadX = 20, PadY = 20;
        const int Logo = 56;
        public AboutHeader(Theme t) : base(t) {
            AccessibleRole = AccessibleRole.StaticText;
            AccessibleName = "AI Switch " + Installer.Version;
            AccessibleDescription = Desc;
        }
        static string Desc { get { return L.T("AI limitlari monitori va ish/shaxsiy akkauntlar boshqaruvi"); } }

        /// <summary>
        /// The text column starts after the left padding, the 56 logo and an 18 gap.
        /// </summary>
        int TextX { get { return UI.D(PadX + Logo + 18); } }

        public int HeightFor(int w) {
            int tw = Math.Max(UI.D(60), w - TextX - UI.D(20));
            // In D units the title is 28 tall at the block top, the version sits at 32 with height
            // 18, and the description starts at 58. So 58 plus the wrapped description height is
            // the whole text block.
            int textH = UI.D(58) + UI.WrapHeight(Desc, UI.F(10f), tw);
            // The card is as tall as the larger of the logo and the text block, plus 20 of padding
            // above and below.
            return Math.Max(UI.D(Logo), textH) + 2 * UI.D(PadY);
        }

        protected override void OnPaint(PaintEventArgs e) {
            Graphics g = e.Graphics;
            PaintGroup(g, th.Card);
            g.SmoothingMode = SmoothingMode.AntiAlias;

            int pad = UI.D(PadX), logo = UI.D(Logo);
            int tx = TextX;
            int tw = Math.Max(UI.D(60), Width - tx - pad);
            int descH = UI.WrapHeight(Desc, UI.F(10f), tw);
            int textH = UI.D(58) + descH;
            // The text block is centred vertically, independently of the logo, which is centred on
            // its own.
            int ty = (Height - textH) / 2;

            UI.Logo(g, new RectangleF(pad, (Height - logo) / 2f, logo, logo), th.Card);
            UI.Text(g, "AI Switch", UI.Title(16f), new Rectangle(tx, ty, tw, UI.D(28)), th.Text);
            UI.Text(g, L.F("Versiya {0}", Installer.Version), UI.F(9.5f), new Rectangle(tx, ty + UI.D(32), tw, UI.D(18)), th.Muted);
            UI.Wrap(g, Desc, UI.F(10f), new Rectangle(tx, ty + UI.D(58), tw, descH), th.Text);
        }
    }

    // Plain text - a muted caption or a body line. In a group it sits as one full-width row,
    // joined to its neighbours by separators at the content inset.
    internal class TextBlock : GroupRow, ISized {
        public Font TextFont;
        public bool MutedText;
        public bool Boxed;                   // draw its own card outline
        public bool IsHeader;                // a group caption
        public bool Upper;                   // show the text upper-cased, keep the Text as-is (captions)
        public string Glyph;
        string sub;                  // an optional second line - the value of a label/value row
        public Color GlyphColor = Color.Empty;   // tints an inline status glyph; empty = body text colour

        public TextBlock(Theme t, string text, Font f, bool muted = false) : base(t) {
            Text = text;
            TextFont = f;
            MutedText = muted;
            AccessibleRole = AccessibleRole.StaticText;
            AccessibleName = text;
        }

        public static TextBlock Header(Theme t, string text) {
            // Group captions are muted small semibold text, inset 14 and shown upper-case, and are
            // unboxed unless a caller sets Boxed.
            return new TextBlock(t, text, UI.Semi(8.5f), true) { Inset = 14, IsHeader = true, Upper = true };
        }
        /// <summary>
        /// Only a boxed block reports itself as in a group, so a plain caption or body line does
        /// not take part as a group row.
        /// </summary>
        public override bool InGroup { get { return Boxed; } }
        public int Inset;                    // content inset from the left edge

        public string Sub {
            get { return sub; }
            set {
                if (sub == value) return;
                sub = value;
                // The accessible name joins Text and the value with " · ". OnTextChanged rebuilds
                // it the same way, so it stays right whichever of the two changes.
                AccessibleName = Text + (string.IsNullOrEmpty(sub) ? "" : " · " + sub);
                Invalidate();
            }
        }
        protected override void OnTextChanged(EventArgs e) {
            AccessibleName = Text + (string.IsNullOrEmpty(sub) ? "" : " · " + sub);
            base.OnTextChanged(e);
        }

        /// <summary>
        /// Upper affects only what is measured and drawn. A null Text becomes empty only when
        /// upper-casing.
        /// </summary>
        string Shown { get { return Upper ? (Text ?? "").ToUpperInvariant() : Text; } }

        int Indent { get { return Glyph != null ? UI.D(22) : 0; } }   // width the glyph reserves at paint

        int PadX { get { return Boxed ? UI.D(16) : UI.D(Inset); } }
        int PadY { get { return Boxed ? UI.D(12) : 0; } }

        public int HeightFor(int w) {
            // A boxed block is padded on both sides. An unboxed one is inset only on the left and
            // runs to the right edge. For a Header without a glyph, cw is w minus UI.D(14).
            int cw = w - 2 * PadX - Indent;
            if (!Boxed) cw = w - PadX - Indent;
            int textH = UI.WrapHeight(Shown, TextFont, cw);
            // A glyph guarantees at least UI.D(16) of height even for empty text. Boxed blocks add
            // 12 of padding above and below.
            return Math.Max(Glyph != null ? UI.D(16) : 0, textH) + 2 * PadY;
        }

        protected override void OnPaint(PaintEventArgs e) {
            Graphics g = e.Graphics;
            if (Boxed) PaintGroup(g, th.Card); else g.Clear(BackColor);
            Color col = MutedText ? th.Muted : th.Text;
            int pad = PadX, py = PadY;
            // The same width rule as HeightFor, so the painted wrap matches the measured one.
            int cw = Width - pad - (Boxed ? PadX : 0);

            if (Glyph != null) {
                // The glyph box is one line of this font tall, so the glyph stays level with the
                // first text line even when the text wraps.
                Size sz = TextRenderer.MeasureText("Ag", TextFont, Size.Empty, TextFormatFlags.NoPadding);
                int gh = sz.Height;
                UI.Glyph(g, Glyph, 9.5f, new RectangleF(pad, py, UI.D(16), gh), GlyphColor.IsEmpty ? col : GlyphColor);
            }
            string shown = Shown;
            if (!string.IsNullOrEmpty(sub)) {     // value on the same line, dimmer
                // With a value, the text is kept to one line: the label gets its measured width
                // (capped to the space available), and the value starts 8 after it in a smaller,
                // fainter font.
                int vw = Math.Min(UI.Measure(shown, TextFont).Width + UI.D(2), cw - Indent);
                UI.Text(g, shown, TextFont, new Rectangle(pad + Indent, py, vw, Height - 2 * py), col);
                int sx = pad + Indent + vw + UI.D(8);
                UI.Text(g, sub, UI.F(8.5f), new Rectangle(sx, py, Math.Max(0, Width - sx), Height - 2 * py), th.Faint);
            } else {
                UI.Wrap(g, shown, TextFont, new Rectangle(pad + Indent, py, cw - Indent, Height - 2 * py), col);
            }
        }
    }

    // One row in the events list: glyph · description · time.
    internal class EventRow : GroupRow, ISized {
        const int PadX = 16;
        const int GlyphW = 30;
        public JournalEntry E;
        /// <summary>
        /// Initialised to empty strings so painting before the first Bind draws nothing instead of
        /// failing on null.
        /// </summary>
        string glyph = "", text = "", when = "";

        public EventRow(Theme t) : base(t) {
            AccessibleRole = AccessibleRole.ListItem;
            SepInset = PadX + GlyphW;
        }
        public int HeightFor(int w) { return UI.D(38); }
        /// <summary>
        /// E is stored on every call, but the text, glyph and accessible name are refreshed only
        /// when the described text or the formatted time differs from what is shown.
        /// </summary>
        public void Bind(JournalEntry e) {
            E = e;
            string t = Journal.Describe(e), w = When.DayTime(e.T);
            if (t == text && w == when) return;
            text = t; when = w;
            glyph = GlyphOf(e.Kind);
            AccessibleName = when + "  " + text;
            Invalidate();
        }

        /// <summary>
        /// Kinds not listed fall back to the last glyph.
        /// </summary>
        static string GlyphOf(string kind) {
            switch (kind) {
                case "switch": return "\uE8AB";                  // SwitchApps
                case "auto":   return "\uE945";                  // Robot
                case "limit":  return "\uE7BA";                  // Warning
                case "reset":  return "\uE72C";                  // Refresh
                case "add":    return "\uE710";                  // Add
                case "remove": return "\uE74D";                  // Delete
                default:       return "\uE946";                  // Info
            }
        }
        Color Tint {
            get {
                // A row with no entry, or an unlisted kind, is tinted muted.
                switch (E == null ? "" : E.Kind) {
                    case "limit": return th.Amber;
                    case "reset": return th.Green;
                    case "switch": case "auto": case "add": return th.AccentText;
                    default: return th.Muted;
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e) {
            Graphics g = e.Graphics;
            PaintGroup(g, th.Card);
            g.SmoothingMode = SmoothingMode.AntiAlias;

            int pad = UI.D(PadX), gw = UI.D(18);
            UI.Glyph(g, glyph, 10.5f, new RectangleF(pad, (Height - gw) / 2f, gw, gw), Tint);

            Font tf = UI.F(9f);
            // The time is measured and right-aligned first. The description gets whatever remains
            // after it and a 12 gap, and never a negative width.
            int ww = UI.Measure(when, tf).Width + UI.D(2);
            UI.Text(g, when, tf, new Rectangle(Width - pad - ww, 0, ww, Height), th.Muted, TextFormatFlags.Right);

            // The description starts at the same PadX + GlyphW offset used for SepInset, so the
            // text lines up with the separators.
            int tx = pad + UI.D(GlyphW);
            int tw = Math.Max(0, Width - pad - ww - UI.D(12) - tx);
            UI.Text(g, text, UI.F(10f), new Rectangle(tx, 0, tw, Height), th.Text);
        }
    }
}
