/*
 * The language row of the consent page and of Settings: its title on the left and a segmented
 * picker with the three languages, each named in its own language, on the right. When the row is
 * too narrow the picker moves under the title. Picked is raised only for a language other than
 * the current one (L.Lang).
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AISwitch {
    internal class LangRow : GroupRow, ISized {
        const int PadX = 16;
        string title;
        readonly Segmented seg;
        // Optional leading glyph, as on the other settings rows.
        public string Glyph;
        public event Action<string> Picked;

        public LangRow(Theme t) : base(t) {
            seg = new Segmented(t);
            seg.Add("uz", "O'zbekcha", "O'zbekcha");
            seg.Add("en", "English", "English");
            seg.Add("ru", "Русский", "Русский");
            // Segmented raises Picked only for a segment other than its value, and its value is
            // the language in use, so picking the current language does nothing.
            seg.Value = L.Lang;
            seg.Picked += v => { if (v != L.Lang && Picked != null) Picked(v); };
            Controls.Add(seg);
            AccessibleRole = AccessibleRole.Grouping;
        }

        public string Title {
            get { return title; }
            set { title = value; AccessibleName = value; Invalidate(); }
        }

        static Font TitleFont { get { return UI.F(10f); } }
        int TextX { get { return UI.D(PadX) + (Glyph != null ? UI.D(18 + 12) : 0); } }

        /// <summary>Title and picker do not fit side by side in width w.</summary>
        bool Stacks(int w) {
            return TextX + UI.Measure(title, TitleFont).Width + UI.D(20) + seg.NaturalWidth > w - UI.D(PadX);
        }

        public int HeightFor(int w) { return (Stacks(w) ? UI.D(50) : UI.D(20)) + Segmented.H; }

        void Place() {
            // Reached from OnResize before the constructor has assigned seg.
            if (seg == null) return;
            int pad = UI.D(PadX), w = Math.Min(seg.NaturalWidth, Math.Max(0, Width - TextX - pad));
            if (Stacks(Width)) seg.SetBounds(TextX, UI.D(38), w, Segmented.H);
            else seg.SetBounds(Width - pad - seg.NaturalWidth, (Height - Segmented.H) / 2, seg.NaturalWidth, Segmented.H);
            seg.BackColor = th.Card;
        }

        protected override void OnResize(EventArgs e) { base.OnResize(e); Place(); }

        public override void SetTheme(Theme t) { base.SetTheme(t); seg.SetTheme(t); Place(); }

        protected override void OnPaint(PaintEventArgs e) {
            Graphics g = e.Graphics;
            PaintGroup(g, th.Card);
            bool stacked = Stacks(Width);
            int pad = UI.D(PadX), top = stacked ? UI.D(12) : 0, h = stacked ? UI.D(18) : Height;
            int right = stacked ? Width - pad : seg.Left - UI.D(12);
            if (Glyph != null) UI.Glyph(g, Glyph, 11.5f, new RectangleF(pad, top, UI.D(18), h), th.Muted);
            UI.Text(g, title, TitleFont, new Rectangle(TextX, top, Math.Max(0, right - TextX), h), th.Text, TextFormatFlags.Default);
        }
    }
}
