// The window's base classes through real controls, under Xvfb: PageView's layout, Owned's clicks,
// GroupRow's separators.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace AISwitch.Tests
{
    [Collection("Sandbox")]
    public class GuiBaseTests
    {
        /// <summary>
        /// A single theme shared by every control and assertion, so the colours compared in the
        /// tests are the same ones used for drawing.
        /// </summary>
        static readonly Theme Th = Theme.App(false);

        /// <summary>
        /// A boxed text row, the kind that page blocks group into a card with separators.
        /// </summary>
        static TextBlock Row(string text) { return new TextBlock(Th, text, UI.F(10f)) { Boxed = true }; }

        // A shown page holding the rows in one block, in the given order.
        static PageView Page(Form f, params Control[] rows)
        {
            // Every row is added and the block order is set before the form is shown. Relayout
            // then places the rows, so their positions can be read straight away.
            var pv = new PageView(Th) { Dock = DockStyle.Fill };
            f.Controls.Add(pv);
            foreach (var c in rows) pv.Add(c, true);
            pv.Blocks = () => new List<PageBlock> { new PageBlock(false).Add(rows) };
            f.Show();
            pv.Relayout();
            return pv;
        }

        [Fact]
        public void PageViewStacksInBlockOrderAndDrops()
        {
            using (var f = new Form { ClientSize = new Size(700, 500) })
            {
                TextBlock cap = TextBlock.Header(Th, "Caption"), a = Row("A"), b = Row("B"), c = Row("C"), hidden = Row("H");
                var pv = Page(f, cap, a, b, hidden, c);
                // An unwanted row is hidden and leaves no space, so b still joins a directly.
                pv.Want(hidden, false);
                pv.Relayout();
                Assert.False(hidden.Visible);
                Assert.True(cap.Bottom < a.Top);                     // a gap after the caption
                Assert.Equal(a.Bottom, b.Top);                       // group rows join without a gap
                Assert.Equal(b.Bottom, c.Top);
                Assert.Equal(pv.ContentLeft(pv.Width), a.Left);
                Assert.Equal(pv.ContentWidth(pv.Width), a.Width);

                int top = b.Top;
                // Dropping disposes the row and removes it from the page; after Relayout, c takes
                // b's old top.
                pv.Drop(b);
                pv.Relayout();
                Assert.True(b.IsDisposed);
                Assert.DoesNotContain(b, pv.Page.Controls.Cast<Control>());
                Assert.Equal(top, c.Top);
                Assert.False(pv.Wants(b));
            }
        }

        /// <summary>
        /// A subclass so the protected mouse and key handlers can be called directly. At 80×30,
        /// (40, 20) is inside the button and (200, 20) is outside.
        /// </summary>
        class Button : PillButton
        {
            public Button() : base(Th, "Go", BtnKind.Accent) { Size = new Size(80, 30); }
            public void Press(Point down, Point up)
            {
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, down.X, down.Y, 0));
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, up.X, up.Y, 0));
            }
            public void Key(Keys k) { OnKeyDown(new KeyEventArgs(k)); OnKeyUp(new KeyEventArgs(k)); }
        }

        [Fact]
        public void OwnedClicksOnReleaseInsideAndKeysNotAfterDragOut()
        {
            using (var btn = new Button())
            {
                int clicks = 0;
                btn.Click += delegate { clicks++; };
                btn.Press(new Point(10, 10), new Point(40, 20));
                Assert.Equal(1, clicks);
                btn.Press(new Point(10, 10), new Point(200, 20));    // dragged off before release
                Assert.Equal(1, clicks);
                // Space and Enter each click once, taking the count from 1 to 3. A disabled button
                // ignores keys.
                btn.Key(Keys.Space);
                btn.Key(Keys.Enter);
                Assert.Equal(3, clicks);
                btn.Enabled = false;
                btn.Key(Keys.Enter);
                Assert.Equal(3, clicks);
            }
        }

        [Fact]
        public void GroupRowSeparatesRowsButNotAfterTheLast()
        {
            using (var f = new Form { ClientSize = new Size(500, 400) })
            {
                // Each row is drawn to a bitmap, and three pixels are compared against the theme's
                // separator and card colours.
                TextBlock[] rows = { Row("A"), Row("B"), Row("C") };
                Page(f, rows);
                var px = new List<Color[]>();
                foreach (var r in rows)
                {
                    var bmp = new Bitmap(r.Width, r.Height);
                    r.DrawToBitmap(bmp, new Rectangle(Point.Empty, r.Size));
                    // top middle, top left of the separator inset, bottom middle
                    px.Add(new[] { bmp.GetPixel(r.Width / 2, 0), bmp.GetPixel(UI.D(8), 0), bmp.GetPixel(r.Width / 2, r.Height - 1) });
                }
                int sep = Th.Separator.ToArgb();
                Assert.NotEqual(sep, px[0][0].ToArgb());                // the first row has the card's top edge
                Assert.Equal(sep, px[1][0].ToArgb());                   // a separator above each later row
                Assert.Equal(sep, px[2][0].ToArgb());
                Assert.Equal(Th.Card.ToArgb(), px[1][1].ToArgb());      // starting at the inset
                Assert.NotEqual(sep, px[2][2].ToArgb());                // none after the last
                Assert.Equal(Th.Card.ToArgb(), px[1][2].ToArgb());
            }
        }
    }
}
