/*
 * One account's row on the analytics page: avatar, name and plan on the first line, then the same
 * figures `aiswitch stats` prints (5-hour average and peak, the last four weekly peaks, time at
 * the limit and limit hits) and the plan advice, coloured by its kind. AnalyticsPage keeps a pool
 * of these and rebinds them under per-provider headers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace AISwitch
{
    internal class StatsRow : GroupRow, ISized
    {
        const int PadX = 16, PadY = 12, Av = 32;
        AccountStats s;

        public StatsRow(Theme t)
            : base(t)
        {
            AccessibleRole = AccessibleRole.ListItem;
            // The separator starts under the text column, after the avatar.
            SepInset = PadX + Av + 12;
        }

        public void Bind(AccountStats st)
        {
            s = st;
            AccessibleName = st.Display;
            AccessibleDescription = string.Join("\n", Lines());
            Invalidate();
        }

        static Font NameFont { get { return UI.Semi(10f); } }
        static Font LineFont { get { return UI.F(9f); } }
        static int TextX { get { return UI.D(PadX + Av + 12); } }
        static int TextW(int w) { return Math.Max(UI.D(60), w - TextX - UI.D(PadX)); }

        // The figure lines, worded as the CLI's stats command words them, advice last.
        List<string> Lines()
        {
            var l = new List<string>();
            if (s == null) return l;
            if (s.AvgSession.HasValue)
                l.Add(L.F("5 soatlik: o'rtacha {0}%, eng yuqori {1}%", Math.Round(s.AvgSession.Value), Math.Round(s.PeakSession ?? 0)));
            l.Add(L.F("Haftalik eng yuqori (4 hafta): {0}", string.Join("  ", s.WeeklyPeaks.Select(v => v.HasValue ? Math.Round(v.Value) + "%" : "—"))));
            l.Add(L.F("Limitda: {0} · limitga urilish: {1}", Analytics.Duration(s.AtLimit), s.LimitHits));
            if (s.Advice != null) l.Add(L.F("Tavsiya: {0}", s.Advice.Text));
            return l;
        }

        public int HeightFor(int w)
        {
            int h = UI.D(20);
            foreach (string line in Lines()) h += UI.D(2) + UI.WrapHeight(line, LineFont, TextW(w));
            return Math.Max(UI.D(Av + 2 * PadY), h + 2 * UI.D(PadY));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            PaintGroup(g, th.Card);
            if (s == null) return;
            int pad = UI.D(PadX), y = UI.D(PadY), tw = TextW(Width);
            // A stand-in account gives the avatar the same initial and colour as the account's card.
            Account a = new Account { Provider = s.Pid, Name = s.Name, Alias = s.Display == s.Name ? null : s.Display };
            UI.Avatar(g, new RectangleF(pad, y, UI.D(Av), UI.D(Av)), a.Initial, th.AvatarColor(a), UI.Semi(11f));
            int nw = Math.Min(tw, UI.Measure(s.Display, NameFont).Width);
            UI.Text(g, s.Display, NameFont, new Rectangle(TextX, y, nw, UI.D(20)), th.Text, TextFormatFlags.Default);
            if (!string.IsNullOrEmpty(s.Plan))
                UI.Text(g, s.Plan, LineFont, new Rectangle(TextX + nw + UI.D(8), y, Math.Max(0, tw - nw - UI.D(8)), UI.D(20)), th.Muted, TextFormatFlags.Default);
            y += UI.D(20);
            List<string> lines = Lines();
            for (int i = 0; i < lines.Count; i++)
            {
                // Only the advice line is coloured: amber for "up"/"top", green for "down".
                bool advice = s.Advice != null && i == lines.Count - 1;
                string k = advice ? s.Advice.Kind : null;
                Color c = k == "up" || k == "top" ? th.AmberText : k == "down" ? th.GreenText : th.Muted;
                int h = UI.WrapHeight(lines[i], LineFont, tw);
                y += UI.D(2);
                UI.Wrap(g, lines[i], LineFont, new Rectangle(TextX, y, tw, h), c);
                y += h;
            }
        }
    }
}
