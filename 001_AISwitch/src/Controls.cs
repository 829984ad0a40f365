/*
 * Paints themed buttons, a text field, a dropdown picker and context menu pieces. Each control
 * draws itself in OnPaint from the theme th and the hover and press state, hoverT and down, that
 * it inherits from Owned. PillButton and PopupButton stack a shadow, an edge and a body fill so
 * they look raised. IconButton rotates its glyph through Anim while Spinning is set. PopupButton
 * builds a new menu from Menus on every click. MenuStripX, DropDownX and MenuColors route padding,
 * sizing and colours through Menus and the theme, so menus match the controls.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
namespace AISwitch;
/// <summary>
/// Rounded button whose look depends on Kind: Accent gets a shadowed gradient, Standard gets a flat
/// or Raised fill, and every other kind gets a fill blended toward the hover colour.
/// </summary>
internal class PillButton : Owned
{
	public BtnKind Kind;

	public string Glyph;

	public float GlyphPt = 10f;

	public bool Raised;

	public bool Chevron;

	public PillButton(Theme t, string text, BtnKind kind)
		: base(t)
	{
		base.Text = text;
		Kind = kind;
		base.Font = UI.F(10f);
		MakeClickable(AccessibleRole.PushButton);
	}

	/// <summary>
	/// Width is the measured text plus side padding (16 for Subtle, 24 otherwise), plus room for
	/// the glyph, a gap when there is also text, and the chevron. It never drops below the Subtle
	/// or normal minimum and keeps the given height.
	/// </summary>
	public Size Preferred(int height)
	{
		int widthNeed = UI.Measure(base.Text, base.Font).Width + UI.D((Kind == BtnKind.Subtle) ? 16 : 24);
		if (Glyph != null)
		{
			widthNeed += UI.D(14f) + ((base.Text.Length > 0) ? UI.D(6f) : 0);
		}
		if (Chevron)
		{
			widthNeed += UI.D(14f);
		}
		return new Size(Math.Max(widthNeed, UI.D((Kind == BtnKind.Subtle) ? 28 : 56)), height);
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		Graphics g = e.Graphics;
		Color paper = base.BackColor;
		g.Clear(paper);
		g.SmoothingMode = SmoothingMode.AntiAlias;
		float cornerRadius = UI.D(6f);
		RectangleF full = new RectangleF(0f, 0f, base.Width, base.Height);
		Color fill;
		Color textCol;
		switch (Kind)
		{
		case BtnKind.Accent:
		{
			if (!base.Enabled)
			{
				fill = th.Fill(paper, 0f);
				textCol = th.Faint;
			}
			else
			{
				// hoverT blends Accent toward AccentHover, and a pressed button ignores that
				// blend.
				fill = (down ? th.AccentPressed : UI.Mix(th.Accent, th.AccentHover, hoverT));
				textCol = th.OnAccent;
			}
			if (base.Enabled)
			{
				// A translucent black shape shifted one pixel down acts as a shadow; the body
				// drawn next is one pixel shorter, so the shadow shows only along the bottom edge.
				UI.Fill(g, new RectangleF(full.X, full.Y + 1f, full.Width, full.Height - 1f), cornerRadius, Color.FromArgb((th.Dark ? 60 : 30), 0, 0, 0));
			}
			using GraphicsPath path3 = UI.Round(new RectangleF(full.X, full.Y, full.Width, full.Height - (base.Enabled ? 1 : 0)), cornerRadius);
			using LinearGradientBrush top = new LinearGradientBrush(new RectangleF(0f, -1f, base.Width, base.Height + 2), UI.Mix(fill, Color.White, base.Enabled ? 0.07f : 0f), fill, 90f);
			// The gradient runs top to bottom from fill lightened by 7% to fill itself, and its
			// rectangle extends one pixel past the control at top and bottom.
			g.FillPath(top, path3);
			break;
		}
		case BtnKind.Standard:
		{
			textCol = ((!base.Enabled) ? th.Faint : th.Text);
			if (Raised)
			{
				// Raised draws a shadow, an edge and an inset body in three passes. In light
				// themes the edge is the body darkened 6%, while in dark themes the edge equals
				// the body.
				Color body = (th.Dark ? UI.Mix(paper, Color.White, 0.16f + 0.05f * hoverT) : UI.Mix(Color.White, paper, 0.04f * hoverT));
				if (down)
				{
					body = (th.Dark ? UI.Mix(paper, Color.White, 0.1f) : UI.Mix(Color.White, paper, 0.35f));
				}
				UI.Fill(g, new RectangleF(full.X, full.Y + 1f, full.Width, full.Height - 1f), cornerRadius, Color.FromArgb((th.Dark ? 50 : 22), 0, 0, 0));
				UI.Fill(g, new RectangleF(full.X, full.Y, full.Width, full.Height - 1f), cornerRadius, th.Dark ? body : UI.Mix(body, Color.Black, 0.06f));
				UI.Fill(g, new RectangleF(full.X + 0.75f, full.Y + 0.75f, full.Width - 1.5f, full.Height - 2.5f), cornerRadius - 0.75f, body);
			}
			else
			{
				// The hover amount is scaled by hoverT, so at rest th.Fill receives 0; a pressed
				// button uses a fixed amount instead.
				fill = (down ? th.Fill(paper, th.Dark ? 0.08f : 0.1f) : th.Fill(paper, (th.Dark ? 0.04f : 0.05f) * hoverT));
				UI.Fill(g, full, cornerRadius, fill);
			}
			break;
		}
		default:
			fill = (down ? th.Pressed(paper) : UI.Mix(paper, th.Hover(paper), hoverT));
			textCol = ((!base.Enabled) ? th.Faint : th.Text);
			UI.Fill(g, full, cornerRadius, fill);
			break;
		}
		// Content is centred as one run of glyph, gap, text and chevron. Taking D values as 14 and
		// 6, a 100-wide button with 40 of text and no chevron starts at (100-14-6-40)/2 = 20, and
		// never nearer the left edge than D(6).
		int glyphBox = ((Glyph != null) ? UI.D(14f) : 0);
		int gap = ((Glyph != null && base.Text.Length > 0) ? UI.D(6f) : 0);
		int textNeed = ((base.Text.Length > 0) ? UI.Measure(base.Text, base.Font).Width : 0);
		int chevronBox = (Chevron ? UI.D(14f) : 0);
		int x = Math.Max(UI.D(6f), (base.Width - glyphBox - gap - textNeed - chevronBox) / 2);
		if (Glyph != null)
		{
			UI.Glyph(g, Glyph, GlyphPt, new RectangleF(x, ((float)base.Height - (float)glyphBox) / 2f, glyphBox, glyphBox), textCol);
		}
		if (textNeed > 0)
		{
			int textX = x + glyphBox + gap;
			// Text gets the width left after a 4 margin and the chevron box, so the chevron keeps
			// its place.
			int textWidth = base.Width - textX - UI.D(4f) - chevronBox;
			// The text on an enabled Accent button is raised one pixel, to match its body, which
			// is one pixel shorter so the shadow shows.
			int lift = ((Kind == BtnKind.Accent && base.Enabled) ? 1 : 0);
			UI.Text(g, base.Text, base.Font, new Rectangle(textX, 0, textWidth, base.Height - lift), textCol);
		}
		if (Chevron)
		{
			// The chevron is placed 4 past the end of the text run, not at the right edge.
			UI.Glyph(g, "\ue70d", 6.5f, new RectangleF(x + glyphBox + gap + textNeed + UI.D(4f), 0f, UI.D(10f), base.Height - 1), base.Enabled ? th.Muted : th.Faint);
		}
		// Accent buttons add an inner white ring while FocusCue is set, on top of what DrawFocus
		// draws.
		if (FocusCue && Kind == BtnKind.Accent)
		{
			UI.Stroke(g, new RectangleF(UI.D(2.5f), UI.D(2.5f), base.Width - UI.D(5f), base.Height - UI.D(5f)), cornerRadius - UI.D(2f), Color.FromArgb(200, 255, 255, 255), 1f);
		}
		base.DrawFocus(g, cornerRadius);
	}
}
/// <summary>
/// Glyph-only button that paints a background only while hovered or pressed, and that can rotate
/// its glyph.
/// </summary>
internal class IconButton : Owned
{
	public string Glyph;

	public float GlyphPt = 11.5f;

	private bool spinning;

	private float angle;

	private DateTime spinStart;

	/// <summary>
	/// Created once, so every StartSpin passes the same delegate instance to Anim.Run.
	/// </summary>
	private readonly Func<bool> spinStep;

	public bool Spinning
	{
		get
		{
			return spinning;
		}
		set
		{
			// Any change resets the angle and the start time. Turning spinning off still calls
			// StartSpin, which then does nothing, and the running SpinStep sees spinning is false
			// and stops.
			if (spinning != value)
			{
				spinning = value;
				angle = 0f;
				spinStart = DateTime.Now;
				StartSpin();
				Invalidate();
			}
		}
	}

	public IconButton(Theme t, string glyph, string name)
		: base(t)
	{
		Glyph = glyph;
		base.Text = name;
		base.AccessibleName = name;
		MakeClickable(AccessibleRole.PushButton);
		spinStep = SpinStep;
	}

	/// <summary>
	/// Starts only when animation is enabled and the control has a handle and is visible.
	/// OnHandleCreated and OnVisibleChanged call this again, so a spin requested earlier begins
	/// once those conditions hold.
	/// </summary>
	private void StartSpin()
	{
		if (spinning && Anim.Enabled && base.IsHandleCreated && base.Visible)
		{
			Anim.Run(spinStep);
		}
	}

	/// <summary>
	/// Returns true to keep running. Once spinning ends or the control is disposed or hidden, it
	/// resets the angle, repaints unless disposed, and returns false.
	/// </summary>
	private bool SpinStep()
	{
		if (!spinning || base.IsDisposed || !base.Visible)
		{
			angle = 0f;
			if (!base.IsDisposed)
			{
				Invalidate();
			}
			return false;
		}
		// The angle follows elapsed clock time at 0.4 degrees per millisecond, one turn per 900
		// ms, so frame timing does not change the speed; for example, 1000 ms gives 400 % 360 = 40
		// degrees.
		angle = (float)((DateTime.Now - spinStart).TotalMilliseconds * 0.4 % 360.0);
		Invalidate();
		return true;
	}

	protected override void OnVisibleChanged(EventArgs e)
	{
		base.OnVisibleChanged(e);
		StartSpin();
	}

	protected override void OnHandleCreated(EventArgs e)
	{
		base.OnHandleCreated(e);
		StartSpin();
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		Graphics g = e.Graphics;
		Color paper = base.BackColor;
		g.Clear(paper);
		g.SmoothingMode = SmoothingMode.AntiAlias;
		float cornerRadius = UI.D(6f);
		Color fill = (down ? th.Pressed(paper) : UI.Mix(paper, th.Hover(paper), hoverT));
		// With no hover and no press, the background stays the plain cleared paper.
		if (down || hoverT > 0f)
		{
			UI.Fill(g, new RectangleF(0f, 0f, base.Width, base.Height), cornerRadius, fill);
		}
		// A button marked spinning while animation is disabled is drawn faint; otherwise the ink
		// blends from Muted to Text as hover grows.
		Color ink = ((!base.Enabled) ? th.Faint : ((!spinning || Anim.Enabled) ? UI.Mix(th.Muted, th.Text, hoverT) : th.Faint));
		UI.Glyph(g, Glyph, GlyphPt, new RectangleF(0f, 0f, base.Width, base.Height), ink, angle);
		base.DrawFocus(g, cornerRadius);
	}
}
/// <summary>
/// Borderless TextBox inside a painted rounded border that shows an accent ring while the inner box
/// has focus.
/// </summary>
internal class TextField : Owned
{
	public readonly TextBox Box;

	public static int H => UI.D(32f);

	private Color FieldBg
	{
		get
		{
			if (!th.Dark)
			{
				return Color.White;
			}
			return C(56, 56, 59);
		}
	}

	public TextField(Theme t)
		: base(t)
	{
		Box = new TextBox
		{
			BorderStyle = BorderStyle.None,
			Font = UI.F(10.5f)
		};
		base.Controls.Add(Box);
		// The painted border depends on Box.Focused, so focus changes on the inner box must
		// repaint this container.
		Box.GotFocus += delegate
		{
			Invalidate();
		};
		Box.LostFocus += delegate
		{
			Invalidate();
		};
		AccessibleRole = AccessibleRole.Grouping;
		SetTheme(t);
	}

	private static Color C(int r, int g, int b)
	{
		return Color.FromArgb(r, g, b);
	}

	/// <summary>
	/// The inner TextBox is not owner-drawn, so its colours are set here on every theme change to
	/// match the painted field.
	/// </summary>
	public override void SetTheme(Theme t)
	{
		base.SetTheme(t);
		Box.BackColor = FieldBg;
		Box.ForeColor = t.Text;
	}

	protected override void OnResize(EventArgs e)
	{
		base.OnResize(e);
		int boxH = Box.PreferredHeight;
		// The box keeps its own preferred height, is centred vertically and is inset 10 on each
		// side; for example, a 32-high field with a 19-high box puts it at y = (32-19)/2 = 6.
		Box.SetBounds(UI.D(10f), (base.Height - boxH) / 2, base.Width - UI.D(20f), boxH);
	}

	protected override void OnClick(EventArgs e)
	{
		// A click on the border area moves focus into the text box.
		Box.Focus();
		base.OnClick(e);
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		Graphics g = e.Graphics;
		g.Clear(base.BackColor);
		g.SmoothingMode = SmoothingMode.AntiAlias;
		float radius = UI.D(6f);
		bool focused = Box.Focused;
		RectangleF outer = new RectangleF(0f, 0f, base.Width, base.Height);
		// When focused, an accent-tinted fill covers the whole control, and the field is inset by
		// 3 so that fill shows as a ring.
		if (focused)
		{
			UI.Fill(g, outer, radius + UI.D(1f), UI.Alpha(th.Accent, (th.Dark ? 150 : 110)));
		}
		float inset = (focused ? UI.D(3f) : 0f);
		RectangleF bounds = new RectangleF(inset, inset, (float)base.Width - 2f * inset, (float)base.Height - 2f * inset);
		// The outer fill is the border colour and the fill one pixel smaller on top is the field
		// background, which leaves a one-pixel border; the radii shrink with the inset so the
		// corners stay concentric.
		UI.Fill(g, bounds, radius - inset / 2f, th.Dark ? C(86, 86, 90) : C(206, 206, 210));
		UI.Fill(g, new RectangleF(bounds.X + 1f, bounds.Y + 1f, bounds.Width - 2f, bounds.Height - 2f), radius - inset / 2f - 1f, FieldBg);
	}
}
/// <summary>
/// Dropdown picker that shows the selected item's text and opens a menu of Items when clicked.
/// </summary>
internal class PopupButton : Owned
{
	public readonly List<object> Items = new List<object>();

	/// <summary>
	/// A value of -1 means nothing is selected.
	/// </summary>
	private int sel = -1;

	public string Label = "";

	public static int H => UI.D(30f);

	public object SelectedItem
	{
		get
		{
			// Any index out of range, including -1 or an index left over after Items shrank, reads
			// as no selection.
			if (sel < 0 || sel >= Items.Count)
			{
				return null;
			}
			return Items[sel];
		}
	}

	public int SelectedIndex
	{
		get
		{
			return sel;
		}
		set
		{
			// Only a real change updates the text and accessible name and raises
			// SelectedIndexChanged. The value is not range-checked, so an out-of-range index
			// leaves empty text through SelectedItem.
			if (value != sel)
			{
				sel = value;
				object item = SelectedItem;
				base.Text = ((item != null) ? item.ToString() : "");
				// Label becomes a prefix: a Label "Model" with item "Fast" gives "Model: Fast".
				base.AccessibleName = ((Label.Length > 0) ? (Label + ": ") : "") + base.Text;
				Invalidate();
				this.SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
			}
		}
	}

	public event EventHandler SelectedIndexChanged;

	public PopupButton(Theme t)
		: base(t)
	{
		base.Font = UI.F(10f);
		MakeClickable(AccessibleRole.PushButton);
	}

	protected override bool IsInputKey(Keys k)
	{
		// Up and Down are claimed as input keys, so they reach OnKeyDown instead of moving focus.
		if (k == Keys.Up || k == Keys.Down)
		{
			return true;
		}
		return base.IsInputKey(k);
	}

	protected override void OnKeyDown(KeyEventArgs e)
	{
		// The arrows step through the items and stop at either end. With no selection, Down picks
		// index 0 and Up does nothing.
		if (e.KeyCode == Keys.Up && sel > 0)
		{
			SelectedIndex = sel - 1;
			e.Handled = true;
		}
		else if (e.KeyCode == Keys.Down && sel + 1 < Items.Count)
		{
			SelectedIndex = sel + 1;
			e.Handled = true;
		}
		base.OnKeyDown(e);
	}

	protected override void OnClick(EventArgs e)
	{
		base.OnClick(e);
		// Built fresh on every click, so the menu always reflects the current Items and selection.
		ContextMenuStrip m = Menus.Make(th);
		for (int i = 0; i < Items.Count; i++)
		{
			// A copy of i, so each handler captures its own index and not the loop variable's
			// final value.
			int index = i;
			ToolStripMenuItem mi = Menus.Item(Items[i].ToString(), delegate
			{
				SelectedIndex = index;
			});
			mi.Checked = i == sel;
			m.Items.Add(mi);
		}
		// The menu is at least as wide as the button.
		m.MinimumSize = new Size(base.Width, 0);
		m.Closed += delegate
		{
			// Disposal is deferred with BeginInvoke so the menu is not disposed while its Closed
			// handlers are still running.
			BeginInvoke(new Action(m.Dispose));
		};
		// Opens just below the button with a gap of 2.
		m.Show(this, new Point(0, base.Height + UI.D(2f)));
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		Graphics g = e.Graphics;
		Color paper = base.BackColor;
		g.Clear(paper);
		g.SmoothingMode = SmoothingMode.AntiAlias;
		float cornerRadius = UI.D(6f);
		// Uses the same three-pass raised look as a Raised PillButton, with slightly lower
		// dark-theme tints.
		Color body = (th.Dark ? UI.Mix(paper, Color.White, 0.14f + 0.04f * hoverT) : UI.Mix(Color.White, paper, 0.04f * hoverT));
		if (down)
		{
			body = (th.Dark ? UI.Mix(paper, Color.White, 0.09f) : UI.Mix(Color.White, paper, 0.3f));
		}
		UI.Fill(g, new RectangleF(0f, 1f, base.Width, base.Height - 1), cornerRadius, Color.FromArgb((th.Dark ? 50 : 22), 0, 0, 0));
		UI.Fill(g, new RectangleF(0f, 0f, base.Width, base.Height - 1), cornerRadius, th.Dark ? body : UI.Mix(body, Color.Black, 0.06f));
		UI.Fill(g, new RectangleF(0.75f, 0.75f, (float)base.Width - 1.5f, (float)base.Height - 2.5f), cornerRadius - 0.75f, body);
		// The accent chip is a square of side Height minus 8, inset 4 from the right and top. The
		// half-pixel shift centres it on the body: its centre is 3.5 + (H-8)/2 = (H-1)/2, the same
		// as the body's.
		int chip = base.Height - UI.D(8f);
		RectangleF chev = new RectangleF(base.Width - UI.D(4f) - chip, UI.D(4f) - 0.5f, chip, chip);
		UI.Fill(g, chev, UI.D(4f), base.Enabled ? th.Accent : th.Faint);
		float cx = chev.X + chev.Width / 2f;
		float cy = chev.Y + chev.Height / 2f;
		// Two white chevrons, one pointing up above the centre and one pointing down below it,
		// sized as fractions of the chip; a 22 chip gives arms 4.4 wide and 2.86 tall, each 2.2
		// from the centre.
		float armX = (float)chip * 0.2f;
		float armY = (float)chip * 0.13f;
		float gap = (float)chip * 0.1f;
		using Pen pen = new Pen(Color.White, Math.Max(1.2f, 1.4f * UI.S))
		{
			StartCap = LineCap.Round,
			EndCap = LineCap.Round,
			LineJoin = LineJoin.Round
		};
		g.DrawLines(pen, new PointF[3]
		{
			new PointF(cx - armX, cy - gap),
			new PointF(cx, cy - gap - armY),
			new PointF(cx + armX, cy - gap)
		});
		g.DrawLines(pen, new PointF[3]
		{
			new PointF(cx - armX, cy + gap),
			new PointF(cx, cy + gap + armY),
			new PointF(cx + armX, cy + gap)
		});
		// Text starts 10 in from the left and ends 16 before the chip.
		UI.Text(g, base.Text, base.Font, new Rectangle(UI.D(10f), 0, (int)chev.X - UI.D(16f), base.Height - 1), base.Enabled ? th.Text : th.Faint);
		DrawFocus(g, cornerRadius);
	}
}
/// <summary>
/// ToolStripMenuItem with extra fields that only store values for whatever renders the item.
/// </summary>
internal class MenuItemX : ToolStripMenuItem
{
	public Color Tile { get; set; }

	public string Glyph;

	public string Initial;

	public string Note;

	public bool Danger;

	public MenuMeter[] Mini;

	public MenuMeter Meter;

	public MenuItemX(string text)
		: base(text)
	{
	}
}
/// <summary>
/// Pct is nullable, so a meter can carry a label and value without any fill amount.
/// </summary>
internal class MenuMeter
{
	public string Label;

	public string Value;

	public string Note;

	public double? Pct;
}
/// <summary>
/// Context menu whose padding, preferred size and item widths all go through Menus, so it sizes the
/// same way as DropDownX.
/// </summary>
internal class MenuStripX : ContextMenuStrip
{
	protected override Padding DefaultPadding => Menus.Pad(base.DefaultPadding);

	public override Size GetPreferredSize(Size proposed)
	{
		return Menus.Fit(this, base.GetPreferredSize(proposed));
	}

	protected override void OnLayout(LayoutEventArgs e)
	{
		// Menus.Widen runs before the base layout, so its changes are in place when the items are
		// positioned.
		Menus.Widen(this);
		base.OnLayout(e);
	}
}
/// <summary>
/// Same overrides as MenuStripX, applied to dropdown menus.
/// </summary>
internal class DropDownX : ToolStripDropDownMenu
{
	protected override Padding DefaultPadding => Menus.Pad(base.DefaultPadding);

	public override Size GetPreferredSize(Size proposed)
	{
		return Menus.Fit(this, base.GetPreferredSize(proposed));
	}

	protected override void OnLayout(LayoutEventArgs e)
	{
		Menus.Widen(this);
		base.OnLayout(e);
	}
}
/// <summary>
/// Maps every menu background, image margin and check background to the theme's menu surface, and
/// takes hover, pressed and separator colours from the theme.
/// </summary>
internal class MenuColors : ProfessionalColorTable
{
	private readonly Theme t;

	private Color Surface => Menus.Surface(t);

	public override Color MenuItemSelected => t.Hover(Surface);

	public override Color MenuItemBorder => t.Hover(Surface);

	public override Color MenuItemSelectedGradientBegin => t.Hover(Surface);

	public override Color MenuItemSelectedGradientEnd => t.Hover(Surface);

	public override Color MenuItemPressedGradientBegin => t.Pressed(Surface);

	public override Color MenuItemPressedGradientEnd => t.Pressed(Surface);

	public override Color MenuBorder => Menus.Border(t);

	public override Color ToolStripDropDownBackground => Surface;

	public override Color ImageMarginGradientBegin => Surface;

	public override Color ImageMarginGradientMiddle => Surface;

	public override Color ImageMarginGradientEnd => Surface;

	public override Color SeparatorDark => t.Separator;

	public override Color SeparatorLight => Surface;

	public override Color CheckBackground => Surface;

	public override Color CheckSelectedBackground => Surface;

	public override Color CheckPressedBackground => Surface;

	public MenuColors(Theme t)
	{
		this.t = t;
		// With UseSystemColors off, the professional colour scheme rather than system colours
		// supplies every value not overridden here.
		UseSystemColors = false;
	}
}
