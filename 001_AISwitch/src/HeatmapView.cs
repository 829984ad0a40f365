/*
 * The analytics page's activity map: seven rows (Monday first) of 24 hourly cells, each cell's
 * colour scaled to the busiest cell, with day names on the left, every sixth hour above and the
 * legend below. The input is Analytics.Heatmap: summed 5-hour usage rises per day and hour.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AISwitch
{
    internal class HeatmapView : GroupRow, ISized
    {
        const int PadX = 16, PadY = 14, DayW = 30, HourH = 16, CellH = 14, Gap = 2;
        double[,] m = new double[7, 24];

        public HeatmapView(Theme t)
            : base(t)
        {
            AccessibleRole = AccessibleRole.Graphic;
            AccessibleName = L.T("Faollik: soat va hafta kuni bo'yicha");
        }

        public void Bind(double[,] map)
        {
            m = map;
            AccessibleDescription = Legend;
            Invalidate();
        }

        double Max
        {
            get { double x = 0; foreach (double v in m) x = Math.Max(x, v); return x; }
        }

        // With no usage at all in the period the legend says so instead.
        string Legend
        {
            get { return Max > 0 ? L.T("Rang - 5 soatlik limit sarfi (shu soatda qancha foiz ishlatilgan)") : L.T("Bu davrda sarf yo'q"); }
        }

        static Font SmallFont { get { return UI.F(8.5f); } }

        int GridH { get { return 7 * UI.D(CellH) + 6 * UI.D(Gap); } }

        public int HeightFor(int w)
        {
            return 2 * UI.D(PadY) + UI.D(HourH) + GridH + UI.D(8) + UI.WrapHeight(Legend, SmallFont, w - 2 * UI.D(PadX));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            PaintGroup(g, th.Card);
            int pad = UI.D(PadX), gap = UI.D(Gap), ch = UI.D(CellH);
            int x0 = pad + UI.D(DayW), y0 = UI.D(PadY) + UI.D(HourH);
            float cw = Math.Max(1f, (Width - pad - x0 - 23 * gap) / 24f);
            double max = Max;
            for (int h = 0; h < 24; h += 6)
                UI.Text(g, When.Hour(DateTime.Today.AddHours(h)), SmallFont,
                    new Rectangle(x0 + (int)(h * (cw + gap)), UI.D(PadY), UI.D(48), UI.D(HourH) - UI.D(2)), th.Muted, TextFormatFlags.Default);
            for (int d = 0; d < 7; d++)
            {
                int y = y0 + d * (ch + gap);
                UI.Text(g, Analytics.DayName(d), SmallFont, new Rectangle(pad, y, UI.D(DayW), ch), th.Muted, TextFormatFlags.Default);
                for (int h = 0; h < 24; h++)
                {
                    // An empty cell shows the bare track; any use starts at a quarter of the accent.
                    double v = m[d, h];
                    Color c = v > 0 && max > 0 ? UI.Mix(th.Track, th.Accent, (float)(0.25 + 0.75 * v / max)) : th.Track;
                    UI.Fill(g, new RectangleF(x0 + h * (cw + gap), y, cw, ch), UI.D(3), c);
                }
            }
            int ly = y0 + GridH + UI.D(8);
            UI.Wrap(g, Legend, SmallFont, new Rectangle(pad, ly, Width - 2 * pad, Height - ly), th.Muted);
        }
    }
}
