/*
 * Draws the small round service marks, preferring a PNG the user has placed under Store.Home/icons
 * named after the service id. User icons are cached per id together with the file's last-write
 * time, so a replaced file is reloaded on the next draw while an unchanged one is reused. When no
 * usable icon is found, Draw falls back to built-in vector marks for "claude" and "codex" and to a
 * plain circle in the service's brand colour for any other id.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;

namespace AISwitch
{
    /// <summary>Xizmat belgilarini chizadi. Foydalanuvchi yuklagan logotip bo'lsa, o'shani
    /// ko'rsatadi; fayl o'zgarsa (mtime tekshiriladi) qaytadan o'qiladi.</summary>
    internal static class Marks
    {
        public static Color Brand(string pid)
        {
            return UI.Rgb(AISwitch.Brand.ServiceColor(pid));
        }

        /// <summary>
        /// The cache is keyed by service id; an entry is reused only while its stored write time
        /// equals the file's current one.
        /// </summary>
        static readonly Dictionary<string, Tuple<DateTime, Image>> cache =
            new Dictionary<string, Tuple<DateTime, Image>>();

        static Image Custom(string pid)
        {
            try
            {
                string p = Path.Combine(Store.Home, "icons", pid + ".png");
                if (!File.Exists(p)) return null;
                DateTime m = File.GetLastWriteTime(p);
                Tuple<DateTime, Image> hit;
                if (cache.TryGetValue(pid, out hit) && hit.Item1 == m)
                    return hit.Item2;
                // FileShare.ReadWrite lets the file be opened even while another process holds it
                // open for writing.
                using (FileStream fs = new FileStream(p, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // Copying into a new Bitmap detaches the image from the stream, which is
                    // closed when the using block ends.
                    Image img = new Bitmap(Image.FromStream(fs));
                    cache[pid] = Tuple.Create(m, img);
                    return img;
                }
            }
            catch { return null; }
        }

        public static void Draw(Graphics g, string pid, RectangleF r, bool dark)
        {
            Image custom = Custom(pid);
            if (custom != null)
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                // A user icon is stretched to fill r exactly, whatever its own aspect ratio.
                g.DrawImage(custom, r);
                return;
            }
            if (pid == "claude")
            {
                // Claude - brend rangidagi doira ichida bitta oq ark.
                using (var br = new SolidBrush(Brand(pid))) g.FillEllipse(br, r);
                // All offsets are in tenths of r.Width and are applied to the vertical axis too;
                // the arc's 4.2-unit box starts at 2.9, so it is centred at 5.0, and its
                // 260-degree sweep from 50 degrees leaves a 100-degree opening.
                float st = r.Width / 10f;
                using (var pen = new Pen(Color.White, Math.Max(1.2f, st * 1.35f))
                { StartCap = LineCap.Round, EndCap = LineCap.Round })
                    g.DrawArc(pen, r.X + st * 2.9f, r.Y + st * 2.9f, st * 4.2f, st * 4.2f, 50, 260);
            }
            else if (pid == "codex")
            {
                // Codex - kontrast rangidagi doira ichida ">_" belgisi.
                Color ink = dark ? Color.FromArgb(240, 240, 240) : Color.FromArgb(20, 20, 20);
                // The circle and the glyph swap between near-white and near-black with dark, so
                // the glyph always contrasts with its circle.
                Color glyph = dark ? Color.FromArgb(20, 20, 20) : Color.FromArgb(245, 245, 245);
                using (var br = new SolidBrush(ink)) g.FillEllipse(br, r);
                float st = r.Width / 10f;
                using (var pen = new Pen(glyph, Math.Max(1.2f, st * 1.1f))
                { StartCap = LineCap.Round, EndCap = LineCap.Round, LineJoin = LineJoin.Round })
                {
                    // The ">" chevron runs from x 2.6 to its point at 4.6 and back, spanning y 3.4
                    // to 6.6 in tenths of the width.
                    g.DrawLines(pen, new[] {
                        new PointF(r.X + st * 2.6f, r.Y + st * 3.4f),
                        new PointF(r.X + st * 4.6f, r.Y + st * 5.0f),
                        new PointF(r.X + st * 2.6f, r.Y + st * 6.6f) });
                    // The underscore runs from x 5.4 to 7.6 along the chevron's bottom line at y
                    // 6.6.
                    g.DrawLine(pen, r.X + st * 5.4f, r.Y + st * 6.6f, r.X + st * 7.6f, r.Y + st * 6.6f);
                }
            }
            else
                using (var b = new SolidBrush(Brand(pid))) g.FillEllipse(b, r);
        }
    }
}
