/*
 * Draws one account as a grouped card whose height depends on how many meters wrap into grid rows
 * and on how far the details block is expanded. Bind stores an account and caches what painting
 * needs: the forecasts, the limit state, the sparkline buckets and the bar targets. OnPaint then
 * lays out the header status, the name line and the meter grid from that cached state, and records
 * hit rectangles that the mouse handlers later use to choose tooltip text. Three step functions
 * drive the animations: bar tweens, the busy stripe and expand/collapse. Each one reads its own
 * start time and returns whether it should keep running. While the expansion changes, the new
 * height is reported through HeightAnimating so that a container can lay the cards out again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace AISwitch
{
    /// Compact layout: a single grouped card per account. It holds an avatar with a name/service
    /// and plan row, a status on the right, a wrapping grid of meter columns, and an optional
    /// sparkline on the name line. Clicking the card expands a details block below it.
    internal class CompactCard : GroupRow, ISized, IFlowSized
    {
        // Inner padding.
        private const int PadX = 14;
        /// <summary>
        /// Used both above the avatar and again below it in CollapsedFor, so the header row has the
        /// same space above and below.
        /// </summary>
        private const int PadTop = 10;
        // Avatar size and the gap between the header and the meter grid.
        private const int Av = 28;
        private const int HeadGap = 8;
        // A single meter column: label/% row, bar and reset line.
        private const int ColH = 38;
        // Between meter-cell rows.
        private const int ColRowGap = 10;
        // Horizontal gap between meter columns.
        private const int ColGap = 12;
        // Narrowest a column may be before the grid wraps onto another row.
        private const int MinColW = 92;
        private const int PadBottom = 10;
        // Expanded details: gap + separator + per-row height.
        private const int DetSep = 10;
        private const int DetTop = 8;
        private const int DetLine = 18;
        // Sparkline on the name line: 48 30-minute buckets over 24h.
        private const int SparkW = 56;
        private const int SparkH = 16;
        /// <summary>
        /// 48 buckets of 30 minutes cover 24 hours. Spark clamps a reading taken exactly at the
        /// current time into the last index, 47.
        /// </summary>
        private const int SparkN = 48;

        /// <summary>
        /// The bound account. When it is null the card is a placeholder: OnPaint stops after the
        /// background, and OnClick does not expand.
        /// </summary>
        public Account P;
        /// <summary>
        /// Read only by Subtitle, for the status text of the active account.
        /// </summary>
        public string Where;
        /// <summary>
        /// Joined after the email, when an alias exists, in the muted secondary text on the name
        /// line.
        /// </summary>
        public string ServiceLine;
        /// <summary>
        /// May stay null. SetTip then does nothing, and Bind skips clearing the bubble.
        /// </summary>
        public ToolTip Tip;

        public readonly PillButton Action;  // switch to this account
        public readonly IconButton More;    // More actions

        /// <summary>
        /// Backing delegate for the explicit event accessors. RaiseHeight invokes it directly.
        /// </summary>
        private EventHandler heightAnimating;

        /// Raised while the expanded height changes.
        public event EventHandler HeightAnimating
        {
            add { heightAnimating = (EventHandler)Delegate.Combine(heightAnimating, value); }
            remove { heightAnimating = (EventHandler)Delegate.Remove(heightAnimating, value); }
        }

        /// <summary>
        /// Non-null while this card is busy. It then draws the status text and the moving stripe,
        /// hides the switch button, and is the first thing Subtitle reports.
        /// </summary>
        private string busyText;
        /// <summary>
        /// Disables both buttons. It is set from SetBusy's anyBusy flag, so it can be on while this
        /// card has no busy text of its own.
        /// </summary>
        private bool locked;

        /// <summary>
        /// shown, from and to are parallel lists indexed by meter position. TweenStep moves each
        /// shown value from its from value toward its to value.
        /// </summary>
        private readonly List<double> shown = new List<double>();  // one animated bar per column
        private readonly List<double> from = new List<double>();
        private readonly List<double> to = new List<double>();
        private DateTime tweenStart;
        private DateTime busyStart;
        /// <summary>
        /// The step delegates are created once in the constructor, so every Anim.Run call receives
        /// the same delegate instance.
        /// </summary>
        private readonly Func<bool> tweenStep;
        private readonly Func<bool> busyStep;

        /// <summary>
        /// Session and weekly forecasts, recomputed in Bind. Describe, ColumnTip and Details read
        /// them.
        /// </summary>
        private FcResult fcS;
        private FcResult fcW;
        /// <summary>
        /// Null unless at least two 30-minute buckets hold data. DrawHeadText skips the sparkline
        /// when it is null.
        /// </summary>
        private double?[] spark;
        private bool inLimit;
        private DateTime? limitUntil;
        /// <summary>
        /// Both are reset to empty at the start of every paint and set only when their element is
        /// drawn, so TipAt never matches a chip or age text that is no longer shown.
        /// </summary>
        private Rectangle ageRect;
        private Rectangle chipRect;
        /// <summary>
        /// The last text given to Tip. It lets SetTip skip calls that would not change anything.
        /// </summary>
        private string tipText;

        /// Hit rects of the meter columns from the last paint, used for tooltips.
        private readonly List<Rectangle> colRects = new List<Rectangle>();

        // Expand/collapse.
        private bool expanded;
        /// <summary>
        /// Expansion position from 0 (collapsed) to 1 (fully expanded). It drives both HeightFor
        /// and the fade in DrawDetails. exFrom holds its value when the current animation began.
        /// </summary>
        private float ex;
        private float exFrom;
        private DateTime exStart;
        private readonly Func<bool> exStep;

        public bool Expanded
        {
            get { return expanded; }
        }

        /// <summary>
        /// Returns early only when both the flag and the animated position already match. Reversing
        /// mid-animation therefore restarts from the current ex value instead of jumping. Without a
        /// handle, while hidden, or with animation off, the card snaps to the target and reports
        /// the new height once.
        /// </summary>
        public void SetExpanded(bool on, bool animate)
        {
            float target = on ? 1f : 0f;
            if (expanded == on && ex == target)
            {
                return;
            }
            expanded = on;
            exFrom = ex;
            exStart = DateTime.Now;
            // The accessible description ends with an expanded marker, so it has to be rebuilt
            // whenever the flag flips.
            AccessibleDescription = Describe();
            if (animate && Anim.Enabled && IsHandleCreated && Visible)
            {
                Anim.Run(exStep);
            }
            else
            {
                ex = target;
                RaiseHeight();
                Invalidate();
            }
        }

        /// <summary>
        /// The animation lasts 220 ms. After 110 ms going from 0 to 1, raw is 0.5 and ex is the
        /// eased value at 0.5. From raw 1 on, ex is set exactly to the target, so rounding cannot
        /// leave it short, and the step returns false.
        /// </summary>
        private bool ExStep()
        {
            if (IsDisposed)
            {
                return false;
            }
            float raw = (float)((DateTime.Now - exStart).TotalMilliseconds / 220.0);
            float target = expanded ? 1f : 0f;
            ex = raw >= 1f ? target : exFrom + ((target - exFrom) * Anim.EaseInOut(raw));
            // The height is reported on every frame, so the container can resize while the details
            // slide in or out.
            RaiseHeight();
            Invalidate();
            return raw < 1f;
        }

        private void RaiseHeight()
        {
            if (heightAnimating != null)
            {
                heightAnimating(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A placeholder card with no account does not toggle, but base handling still runs.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            if (P != null)
            {
                SetExpanded(!expanded, true);
            }
            base.OnClick(e);
        }

        public CompactCard(Theme t) : base(t)
        {
            Action = new PillButton(t, L.T("O'tish"), BtnKind.Accent) { Font = UI.F(9f) };
            More = new IconButton(t, "\uE712", L.T("Boshqa amallar")) { GlyphPt = 10.5f };
            Controls.Add(Action);
            Controls.Add(More);
            MakeClickable(AccessibleRole.Grouping);
            SepInset = 52;
            tweenStep = TweenStep;
            busyStep = BusyStep;
            exStep = ExStep;
            // Moving onto a child button makes the card itself get MouseLeave. Re-checking the
            // cursor position on the children's enter and leave events keeps the card highlighted
            // while the pointer is over its buttons.
            EventHandler childHover = (s, e) => SyncHover();
            Action.MouseEnter += childHover;
            Action.MouseLeave += childHover;
            More.MouseEnter += childHover;
            More.MouseLeave += childHover;
        }

        /// Column count for `n` meters: never more columns than meters, and never so many that
        /// a column would drop below `MinColW`. `n <= 0` degrades to a single column.
        private static int Cols(int n, int w)
        {
            // With no meters the result is one column, so callers that divide by it never divide
            // by zero.
            if (n <= 0)
            {
                return 1;
            }
            int inner = w - (2 * UI.D(PadX));
            // Counts how many minimum-width columns plus gaps fit in the inner width. Example,
            // taking each UI.D result as its argument: w = 360 gives inner 332, then (332 + 12) /
            // (92 + 12) = 3. Five meters give min(5, 3) = 3 columns.
            int maxCols = Math.Max(1, (inner + UI.D(ColGap)) / (UI.D(MinColW) + UI.D(ColGap)));
            return Math.Min(n, maxCols);
        }

        /// Meter cell rows wrapped across `w`'s column grid (0 rows when there are no meters).
        private static int MeterRows(int n, int w)
        {
            if (n <= 0)
            {
                return 0;
            }
            int cols = Cols(n, w);
            // Ceiling division. Five meters in 3 columns give (5 + 2) / 3 = 2 rows.
            return (n + cols - 1) / cols;
        }

        private static int CollapsedFor(Account p, int w)
        {
            int rows = MeterRows(Meter.Of(p).Count, w);
            // The header alone is top padding + avatar + the same padding again. With the values
            // as written that is 10 + 28 + 10 = 48.
            int h = UI.D(PadTop) + UI.D(Av) + UI.D(PadTop);
            if (rows > 0)
            {
                // Adds the header gap, the row heights and the gaps between rows, with no gap
                // after the last row. Two rows give 8 + 76 + 10 = 94, so the collapsed height is
                // 142.
                h += UI.D(HeadGap) + (rows * UI.D(ColH)) + ((rows - 1) * UI.D(ColRowGap));
            }
            return h;
        }

        /// The placeholder card's height.
        public static int SkeletonHeight
        {
            // Measured with no account at a fixed width passed through UI.D.
            get { return CollapsedFor(null, UI.D(360f)); }
        }

        // Expanded-details geometry (sep + 8 + rows*18).
        private int DetailsH()
        {
            if (P == null)
            {
                return 0;
            }
            // Separator gap + top gap + one line per details row. Five rows give 10 + 8 + 90 =
            // 108.
            return UI.D(DetSep) + UI.D(DetTop) + (Details().Count * UI.D(DetLine));
        }

        public int HeightFor(int w)
        {
            int h = CollapsedFor(P, w);
            // A tiny expansion is treated as none. Above that, the details height is scaled by ex,
            // so at ex = 0.5 a 108-pixel block adds 54.
            if (ex > 0.001f)
            {
                h += (int)Math.Round(DetailsH() * ex);
            }
            return h;
        }

        /// <summary>
        /// Ignores the expansion, so flow layout can reserve the collapsed size only.
        /// </summary>
        public int FlowHeightFor(int w)
        {
            return CollapsedFor(P, w);
        }

        private int HeadCy
        {
            // The vertical centre of the avatar. All header text, the chip and both buttons are
            // centred on it.
            get { return UI.D(PadTop + (Av / 2)); }
        }

        public void Bind(Account p, string where)
        {
            P = p;
            Where = where;
            // Everything derived from the account is cached here. OnPaint and TipAt read only
            // these fields, so a changed account must be bound again before it shows.
            fcS = Forecast.Of(p, "session");
            fcW = Forecast.Of(p, "weekly");
            inLimit = Fmt.InLimit(p);
            limitUntil = inLimit ? Fmt.LimitUntil(p) : (DateTime?)null;
            spark = Spark(p);
            AccessibleName = L.F("{0} akkaunti", p.Full) +
                             (string.IsNullOrEmpty(p.Email) ? "" : ", " + p.Email) +
                             (string.IsNullOrEmpty(p.Plan) ? "" : ", " + p.Plan) +
                             (p.Active ? ", " + L.T("faol") : "") +
                             (inLimit ? ", " + L.T("Limitda") : "");
            AccessibleDescription = Describe();
            Action.AccessibleName = L.F("{0} akkauntiga o'tish", p.Display);
            More.AccessibleName = L.F("{0}: boshqa amallar", p.Display);
            // A meter with no readable percentage targets 0, so its bar shrinks instead of keeping
            // the old value.
            SetTargets(Meter.Of(p).ConvertAll(delegate(Meter m)
            {
                double? pct = Fmt.Pct(m.W);
                return pct.HasValue ? pct.Value : 0d;
            }));
            // Called after P changes, because button visibility depends on the active, read-only
            // and slot state of the new account.
            UpdateButtons();
            // A bubble set for the previously bound account must not stay on.
            tipText = null;
            if (Tip != null)
            {
                Tip.SetToolTip(this, null);
            }
            Invalidate();
        }

        private string Describe()
        {
            if (P == null)
            {
                return "";
            }
            string s = Fmt.Short(P);
            // Prefers the session forecast when it predicts exhaustion, falls back to the weekly
            // one, and otherwise passes null.
            string fc = Forecast.Text(fcS != null && fcS.WillExhaust ? fcS : fcW != null && fcW.WillExhaust ? fcW : null);
            if (fc != null)
            {
                s += " · " + fc;
            }
            return s + (expanded ? " · " + L.T("yoyilgan") : "");
        }

        /// Highest session reading per 30-minute bucket over the last 24h, with the current
        /// session reading in the last bucket; null when fewer than two buckets are filled.
        private static double?[] Spark(Account p)
        {
            // Read-only accounts get no sparkline.
            if (p == null || p.History == null || p.ReadOnly)
            {
                return null;
            }
            DateTime now = DateTime.Now;
            DateTime start = now.AddHours(-24);
            double?[] buckets = new double?[SparkN];
            int filled = 0;
            foreach (HistPoint h in p.History)
            {
                if (!h.S.HasValue || h.T < start || h.T > now)
                {
                    continue;
                }
                // Bucket index is the minutes since the window start divided by 30. A reading 95
                // minutes after the start goes to bucket 3, and one taken exactly now would be
                // index 48, which is clamped to 47.
                int i = Math.Min(SparkN - 1, (int)((h.T - start).TotalMinutes / 30.0));
                if (!buckets[i].HasValue)
                {
                    filled++;
                }
                // Keeps the highest session reading in each bucket. The filled count rises only
                // the first time a bucket receives a value.
                if (!buckets[i].HasValue || h.S.Value > buckets[i].Value)
                {
                    buckets[i] = h.S;
                }
            }
            double? current = p.Usage != null ? Fmt.Pct(p.Usage.Find("session")) : null;
            if (current.HasValue)
            {
                if (!buckets[SparkN - 1].HasValue)
                {
                    filled++;
                }
                // The live reading replaces the last bucket even when a history point there was
                // higher, so the line ends at the current level.
                buckets[SparkN - 1] = current;
            }
            // A single point would draw as a lone dot, so fewer than two filled buckets means no
            // sparkline.
            return filled < 2 ? null : buckets;
        }

        public void SetBusy(bool anyBusy, string text)
        {
            bool was = busyText != null;
            locked = anyBusy;
            busyText = text;
            // The start time is reset and the stripe animation started only when busy text first
            // appears. Changing the text while already busy keeps the stripe moving without a
            // jump.
            if (text != null && !was)
            {
                busyStart = DateTime.Now;
                if (Anim.Enabled)
                {
                    Anim.Run(busyStep);
                }
            }
            UpdateButtons();
            Invalidate();
        }

        private void UpdateButtons()
        {
            bool active = P != null && P.Active;
            bool readOnly = P != null && P.ReadOnly;
            // Switching is offered only for a bound account that is not active, not read-only, not
            // tied to a slot, and not busy.
            actionOn = P != null && !active && !readOnly && P.Slot == null && busyText == null;
            moreOn = P != null;
            Action.Visible = actionOn;
            More.Visible = moreOn;
            Action.Enabled = !locked;
            More.Enabled = !locked;
            // Placement runs last because PlaceButtons reads moreOn to decide where the switch
            // button goes.
            PlaceButtons();
        }

        private bool actionOn, moreOn;

        private void SetTargets(List<double> vals)
        {
            // A change in meter count, or any value moving by more than 0.01, counts as new
            // targets. Otherwise a running tween is left alone.
            bool changed = vals.Count != to.Count;
            for (int i = 0; !changed && i < vals.Count; i++)
            {
                if (Math.Abs(vals[i] - to[i]) > 0.01)
                {
                    changed = true;
                }
            }
            if (!changed)
            {
                return;
            }
            // New columns are padded with 0 so their bars grow from empty. Removed columns are
            // trimmed from the end.
            while (shown.Count < vals.Count)
            {
                shown.Add(0);
            }
            while (shown.Count > vals.Count)
            {
                shown.RemoveAt(shown.Count - 1);
            }
            // The start values are a snapshot of what is shown now, so retargeting mid-tween
            // continues from the current bar positions.
            from.Clear();
            from.AddRange(shown);
            to.Clear();
            to.AddRange(vals);
            // With animation off the bars jump straight to the targets.
            if (!Anim.Enabled)
            {
                shown.Clear();
                shown.AddRange(vals);
                return;
            }
            tweenStart = DateTime.Now;
            Anim.Run(tweenStep);
        }

        private bool TweenStep()
        {
            if (IsDisposed)
            {
                return false;
            }
            // The tween lasts 260 ms. raw keeps growing past 1, so this relies on Anim.EaseOut to
            // hold the end value. The loop is bounded by both lists, in case they differ in
            // length.
            float raw = (float)((DateTime.Now - tweenStart).TotalMilliseconds / 260.0);
            float k = Anim.EaseOut(raw);
            for (int i = 0; i < shown.Count && i < to.Count; i++)
            {
                shown[i] = from[i] + ((to[i] - from[i]) * k);
            }
            Invalidate();
            return raw < 1f;
        }

        private bool BusyStep()
        {
            if (IsDisposed)
            {
                return false;
            }
            Invalidate();
            // Repaints for as long as busy text exists. Clearing it through SetBusy ends the
            // stripe loop on its next frame.
            return busyText != null;
        }

        private void SyncHover()
        {
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }
            // Hover is decided by the cursor position over the whole client area, not by which
            // control received the mouse event.
            bool inside = ClientRectangle.Contains(PointToClient(Cursor.Position));
            if (inside != hover)
            {
                hover = inside;
                KickHover();
            }
        }

        protected override bool HoverTarget
        {
            get { return hover; }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            SyncHover();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            SyncHover();
            // Leaving the card also removes any tooltip, so a bubble does not linger after the
            // pointer exits.
            SetTip(null);
        }

        /// Keeps the child buttons' background in step with the card's hover fill.
        protected override void OnHoverFrame()
        {
            SyncChildBg();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Re-probes on every move. SetTip ignores repeats, so moving inside one region does
            // not reset the bubble.
            SetTip(TipAt(e.Location));
        }

        /// Probing order: each meter column first, then the limit chip, then the age text.
        private string TipAt(Point p)
        {
            if (P == null)
            {
                return null;
            }
            List<Meter> meters = Meter.Of(P);
            // colRects come from the last paint and follow the same order as Meter.Of, so index i
            // maps to meter i. The loop stops at the shorter list.
            for (int i = 0; i < colRects.Count && i < meters.Count; i++)
            {
                if (colRects[i].Contains(p))
                {
                    return ColumnTip(meters[i]);
                }
            }
            if (!chipRect.IsEmpty && chipRect.Contains(p))
            {
                return limitUntil.HasValue
                    ? L.F("{0} da tiklanadi", Fmt.Full(limitUntil))
                    : L.T("Limitda");
            }
            // Age text is drawn only for read-only accounts, and the tooltip needs a usage
            // timestamp. It adds a second line when the data is stale.
            if (!ageRect.IsEmpty && ageRect.Contains(p) && P.Usage != null && P.Usage.T.HasValue)
            {
                return Fmt.Source(P.Usage) + " · " + Fmt.Age(P.Usage.T) +
                       (Stale ? "\n" + L.T("VS Code'da Copilot ishlatilganda yangilanadi") : "");
            }
            return null;
        }

        private string ColumnTip(Meter m)
        {
            // Without a percentage the tooltip is one line, with the label telling stale data
            // apart from missing data.
            if (m.W == null || !m.W.Pct.HasValue)
            {
                return m.Label + ": " + L.T(m.W != null && m.W.Stale ? "ma'lumot eskirgan" : "ma'lumot yo'q");
            }
            List<string> lines = new List<string> { m.Label + ": " + Fmt.PctText(m.W) + "  ·  " + Fmt.LeftText(m.W) };
            // Absolute reset time first, the relative one in brackets; otherwise the plain reset line.
            if (m.W.ResetsAt.HasValue && m.W.ResetsAt.Value > DateTime.Now)
            {
                lines.Add(L.F("{0} da tiklanadi", Fmt.Full(m.W.ResetsAt)) + " (" + Fmt.Until(m.W.ResetsAt) + ")");
            }
            else
            {
                lines.Add(Fmt.ResetLine(m.W));
            }
            // Only session and weekly windows have forecasts. Any other kind gets no forecast
            // line.
            FcResult f = m.W.Kind == "session" ? fcS : (m.W.Kind == "weekly" ? fcW : null);
            if (f != null && f.WillExhaust)
            {
                lines.Add(Forecast.Text(f));
            }
            if (!string.IsNullOrEmpty(m.Extra))
            {
                lines.Add(m.Extra);
            }
            return string.Join("\n", lines.ToArray());
        }

        private void SetTip(string t)
        {
            // Skips identical text, so SetToolTip is not called on every mouse move.
            if (Tip == null || t == tipText)
            {
                return;
            }
            tipText = t;
            Tip.SetToolTip(this, t);
        }

        private string TitleText
        {
            get
            {
                if (P == null)
                {
                    return "";
                }
                // Alias first, then email, then name.
                return string.IsNullOrEmpty(P.Alias) ? (string.IsNullOrEmpty(P.Email) ? P.Name : P.Email) : P.Alias;
            }
        }

        private bool Stale
        {
            get
            {
                // Applies only to read-only accounts whose usage is over 12 hours old. It paints
                // the age text amber and adds the extra hint line.
                return P != null && P.ReadOnly && P.Usage != null && P.Usage.T.HasValue &&
                       (DateTime.Now - P.Usage.T.Value).TotalHours > 12;   // `stale` > 12h
            }
        }

        private bool Old
        {
            get
            {
                // The counterpart of Stale for accounts that are not read-only, with a 30-minute
                // limit. The two can never both be true.
                return P != null && !P.ReadOnly && P.Usage != null && P.Usage.T.HasValue &&
                       (DateTime.Now - P.Usage.T.Value).TotalMinutes > 30;  // age turns amber at 30 min
            }
        }

        /// The card's current background: hover blend, or a pressed tint while the mouse is down.
        protected override Color RowFill
        {
            get
            {
                // hoverT blends the card colour toward its hover colour. While the mouse is
                // pressed, hover is ignored and a fixed light or dark tint over the base card
                // colour is used instead.
                Color baseC = UI.Mix(th.Card, th.CardHover, hoverT);
                if (!down)
                {
                    return baseC;
                }
                Color mark = th.Dark ? Color.White : Color.Black;
                return UI.Mix(th.Card, mark, th.Dark ? 0.06f : 0.045f);
            }
        }

        private void SyncChildBg()
        {
            Color fill = RowFill;
            // Assigns only on change, since setting BackColor can repaint the child.
            if (Action.BackColor != fill)
            {
                Action.BackColor = fill;
            }
            if (More.BackColor != fill)
            {
                More.BackColor = fill;
            }
        }

        public override void SetTheme(Theme t)
        {
            // Child buttons take the theme first, then get their background from the new RowFill.
            base.SetTheme(t);
            Action.SetTheme(t);
            More.SetTheme(t);
            SyncChildBg();
        }

        private void PlaceButtons()
        {
            int bs = UI.D(26);
            int by = HeadCy;
            // More sits 8 from the right edge. The switch button sits 4 to its left, or 14 from
            // the edge when More is hidden. Both are centred on the header line.
            More.SetBounds(Width - UI.D(8) - bs, by - (bs / 2), bs, bs);
            int ah = UI.D(24);
            Size aw = Action.Preferred(ah);
            int aRight = moreOn ? More.Left - UI.D(4) : Width - UI.D(14);
            Action.SetBounds(aRight - aw.Width, by - (ah / 2), aw.Width, ah);
            SyncChildBg();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Button positions depend on Width, so they are recomputed on every resize.
            PlaceButtons();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // The pressed tint changes RowFill, so the children's background is updated on press
            // and release.
            SyncChildBg();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            SyncChildBg();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Color fill = RowFill;
            PaintGroup(g, fill);
            // Hit rectangles are cleared before the early return, so a placeholder card never
            // reports stale tooltip regions.
            colRects.Clear();
            ageRect = Rectangle.Empty;
            chipRect = Rectangle.Empty;
            if (P == null)
            {
                return;
            }
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // Keep the buttons' cached fill in step with whatever triggered this repaint.
            SyncChildBg();
            bool active = P.Active;
            int w = Width;
            int pad = UI.D(PadX);
            int tx = pad;
            int ty = UI.D(PadTop);
            int av = UI.D(Av);
            int cy = HeadCy;

            // --- Avatar ---
            string ini = P.Initial;
            UI.Avatar(g, new RectangleF(tx, ty, av, av), ini, th.AvatarColor(P), UI.Semi(ini.Length > 1 ? 8.5f : 10.5f));

            int headX = tx + av + UI.D(10);
            // The header's right boundary steps left past More and then past the switch button
            // when they are visible. nameRight then moves further left past whichever status
            // element is drawn.
            int headRight = (moreOn ? More.Left - UI.D(2) : w - pad);
            int cardRight = (actionOn ? Action.Left - UI.D(8) : headRight - UI.D(4));
            int nameRight = cardRight - UI.D(6);

            Font sm = UI.F(9f);
            // Only one status element is drawn, chosen in priority order: busy text, limit chip,
            // slot label, read-only age, active marker. An account that is not active, not
            // read-only and not limited, with no slot, shows none.
            if (busyText != null)
            {
                Size bsz = UI.Measure(busyText, sm);
                // The busy text is capped at half the header span so the name keeps at least the
                // other half.
                int bw = Math.Min(bsz.Width + UI.D(2), Math.Max(0, (cardRight - headX) / 2));
                UI.Text(g, busyText, sm, new Rectangle(cardRight - bw, cy - UI.D(9), bw, UI.D(18)), th.AccentText, TextFormatFlags.Right);
                nameRight = cardRight - bw - UI.D(10);
            }
            else if (inLimit)
            {
                Font semi = UI.Semi(8.5f);
                string txt = limitUntil.HasValue
                    ? L.F("Limitda · ↻ {0}", Fmt.Time(limitUntil))
                    : L.T("Limitda");
                Size tsz = UI.Measure(txt, semi);
                int chipW = tsz.Width + UI.D(16);
                Size nsz = UI.Measure(TitleText, UI.Semi(10f));
                int nameW = nsz.Width + UI.D(2);
                // If the full chip would leave the name less room than its own width, capped at
                // 160, the chip falls back to the short label without the reset time.
                if (cardRight - chipW - UI.D(10) - headX < Math.Min(nameW, UI.D(160)))
                {
                    txt = L.T("Limitda");
                    Size shortSz = UI.Measure(txt, semi);
                    chipW = shortSz.Width + UI.D(16);
                }
                int chipH = UI.D(20);
                Rectangle chipR = new Rectangle(cardRight - chipW, cy - chipH / 2, chipW, chipH);
                UI.Fill(g, chipR, chipH / 2f, UI.Mix(fill, th.Red, th.Dark ? 0.24f : 0.13f));
                UI.Text(g, txt, semi, new Rectangle(chipR.X + UI.D(8), chipR.Y, chipR.Width - UI.D(14), chipR.Height),
                        th.RedText, TextFormatFlags.Default);
                chipRect = chipR;
                // nameRight becomes the chip's left edge minus a gap, so DrawHeadText stops before
                // the chip.
                nameRight = chipR.X - UI.D(10);
            }
            else if (P.Slot != null && !active)
            {
                string slotTxt = L.F("{0} oynasida", P.Slot);
                Size ssz = UI.Measure(slotTxt, sm);
                // Like the busy text, the slot label takes at most half the header span, and ends
                // with an ellipsis when cut.
                int sw = Math.Min(ssz.Width + UI.D(2), Math.Max(0, (cardRight - headX) / 2));
                UI.Text(g, slotTxt, sm, new Rectangle(cardRight - sw, cy - UI.D(9), sw, UI.D(18)),
                        th.Muted, TextFormatFlags.EndEllipsis | TextFormatFlags.Right);
                nameRight = cardRight - sw - UI.D(10);
            }
            else if (P.ReadOnly)
            {
                string age = P.Usage != null ? Fmt.Age(P.Usage.T) : null;
                if (age != null)
                {
                    Size asz = UI.Measure(age, sm);
                    int aw = Math.Min(asz.Width + UI.D(2), Math.Max(0, (cardRight - headX) / 2));
                    Rectangle ar = new Rectangle(cardRight - aw, cy - UI.D(9), aw, UI.D(18));
                    // The age rectangle is kept for TipAt. Its colour turns amber once Stale
                    // holds.
                    UI.Text(g, age, sm, ar, Stale ? th.AmberText : th.Faint, TextFormatFlags.Right);
                    ageRect = ar;
                    nameRight = cardRight - aw - UI.D(10);
                }
            }
            else if (active)
            {
                string act = L.T("Faol");
                int aw = UI.Measure(act, sm).Width;
                int dot = UI.D(7);
                int dx = cardRight - aw;
                UI.Text(g, act, sm, new Rectangle(dx, cy - UI.D(9), aw + UI.D(2), UI.D(18)), th.Muted, TextFormatFlags.Default);
                // The green dot is drawn to the left of the text, and nameRight is moved past
                // both.
                UI.Dot(g, dx - UI.D(6) - (dot / 2f), cy + 0.5f, dot, th.Green);
                nameRight = dx - UI.D(6) - dot - UI.D(10);
            }

            DrawHeadText(g, headX, nameRight, cy, fill);

            // --- Meter columns ---
            List<Meter> meters = Meter.Of(P);
            if (meters.Count > 0)
            {
                // Uses the same Cols calculation as the height code, so the grid drawn here
                // matches the reserved height.
                int cols = Cols(meters.Count, w);
                int rowsTop = ty + av + UI.D(HeadGap);
                // Column width shares the inner width evenly after the gaps. With 360 wide and 3
                // columns: (360 − 28 − 24) / 3 = 102.
                int colW = (w - (2 * pad) - ((cols - 1) * UI.D(ColGap))) / cols;
                for (int i = 0; i < meters.Count; i++)
                {
                    // Meters fill row by row. With 3 columns, meter 4 goes to column 1 of row 1.
                    int col = i % cols;
                    int mrow = i / cols;
                    int cx = pad + (col * (colW + UI.D(ColGap)));
                    int cTop = rowsTop + (mrow * (UI.D(ColH) + UI.D(ColRowGap)));
                    Rectangle cr = new Rectangle(cx, cTop, colW, UI.D(ColH));
                    // A meter with no tween entry yet is drawn at 0.
                    DrawColumn(g, meters[i], i < shown.Count ? shown[i] : 0, cr);
                    colRects.Add(cr);
                }
            }

            // Busy stripe and details are positioned from the collapsed height, not from Height,
            // so they stay put while the card grows.
            int collapsedH = CollapsedFor(P, w);
            if (busyText != null)
            {
                DrawBusy(g, new RectangleF(pad, collapsedH - UI.D(6), w - (2 * pad), UI.D(2.5f)));
            }
            if (ex > 0.001f)
            {
                // The details start 10 above the collapsed bottom, which keeps the separator close
                // to the meter grid.
                DrawDetails(g, collapsedH - UI.D(10), w, pad, fill);
            }
            DrawRowFocus(g);
        }

        /// The account name, secondary line, plan badge and sparkline on the header row.
        /// `right` is the left edge of whatever status text is drawn on the right.
        private void DrawHeadText(Graphics g, int tx, int right, int cy, Color fill)
        {
            Font semi = UI.Semi(10f);
            Font sm = UI.F(9f);
            bool haveAlias = !string.IsNullOrEmpty(P.Alias);
            string title = TitleText;
            List<string> parts = new List<string>();
            if (haveAlias && !string.IsNullOrEmpty(P.Email))
            {
                parts.Add(P.Email);
            }
            if (!string.IsNullOrEmpty(ServiceLine))
            {
                parts.Add(ServiceLine);
            }
            string sub = string.Join(" · ", parts.ToArray());

            // Gives up entirely when 10 or less is left for the name.
            int space = right - tx;
            if (space <= UI.D(10))
            {
                return;
            }
            Size tsz = UI.Measure(title, semi);
            // The title is clipped to the space. If it needed all of it, keep turns false and
            // nothing else follows.
            int titleW = Math.Min(tsz.Width + UI.D(2), space);
            UI.Text(g, title, semi, new Rectangle(tx, cy - UI.D(10), titleW, UI.D(20)), th.Text, TextFormatFlags.Default);
            int xAcc = tx + titleW + UI.D(8);
            // Everything after a truncated title is dropped.
            bool keep = titleW < space;
            if (keep && sub.Length > 0)
            {
                Size ssz = UI.Measure(sub, sm);
                int subW = ssz.Width + UI.D(2);
                int subSpace = right - xAcc;
                // The secondary text is drawn only when at least 40 is left, possibly clipped.
                // Once clipped, the badge and sparkline are dropped.
                if (subSpace >= UI.D(40))
                {
                    UI.Text(g, sub, sm, new Rectangle(xAcc, cy - UI.D(9), Math.Min(subW, subSpace), UI.D(18)),
                            th.Muted, TextFormatFlags.Default);
                    keep = subW <= subSpace;
                    xAcc += subW + UI.D(8);
                }
                else
                {
                    keep = false;
                }
            }
            if (keep && !string.IsNullOrEmpty(P.Plan))
            {
                Font pF = UI.Semi(7.5f);
                int pW = UI.Measure(P.Plan, pF).Width + UI.D(12);
                int pH = UI.D(16);
                // The plan badge is drawn only when it fits whole. Otherwise everything after it
                // is dropped.
                if (xAcc + pW <= right)
                {
                    Rectangle pR = new Rectangle(xAcc, cy - pH / 2, pW, pH);
                    UI.Fill(g, pR, pH / 2f, UI.Mix(fill, th.Muted, th.Dark ? 0.20f : 0.12f));
                    TextRenderer.DrawText(g, P.Plan, pF, pR, th.Muted,
                        TextFormatFlags.HorizontalCenter | TextFormatFlags.SingleLine |
                        TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
                    xAcc += pW + UI.D(8);
                }
                else
                {
                    keep = false;
                }
            }
            // The sparkline is right-aligned against the status boundary, at most SparkW wide, and
            // only when at least 40 remains after a 6 gap.
            int sparkW = Math.Min(UI.D(SparkW), right - xAcc - UI.D(6));
            if (keep && spark != null && sparkW >= UI.D(40))
            {
                DrawSpark(g, new RectangleF(right - sparkW, cy - UI.D(SparkH) / 2f, sparkW, UI.D(SparkH)), fill);
            }
        }

        /// Draws the sparkline: a baseline, then filled curve segments split at gaps, single
        /// points as dots.
        private void DrawSpark(Graphics g, RectangleF r, Color fill)
        {
            double? now = P.Usage != null ? Fmt.Pct(P.Usage.Find("session")) : null;
            // State colour names the current level; the line is the trend
            Color c = UI.Mix(th.Level(now ?? spark.Where(delegate(double? v) { return v.HasValue; }).LastOrDefault() ?? 0d), fill, 0.18f);

            // The baseline is drawn without antialiasing and offset by half a pixel, so it stays a
            // crisp one-pixel rule.
            g.SmoothingMode = SmoothingMode.None;
            using (Pen rule = new Pen(UI.Mix(fill, th.Separator, 0.70f), 1f))
            {
                g.DrawLine(rule, r.Left, r.Bottom - 0.5f, r.Right, r.Bottom - 0.5f);
            }
            g.SmoothingMode = SmoothingMode.AntiAlias;

            List<List<PointF>> groups = new List<List<PointF>>();
            List<PointF> cur = null;
            // prev starts far below 0, so the first filled bucket always opens a group.
            int prev = -10;
            for (int i = 0; i < spark.Length; i++)
            {
                if (!spark[i].HasValue)
                {
                    continue;
                }
                PointF p = new PointF(
                    r.X + ((i + 0.5f) * r.Width / spark.Length),
                    r.Bottom - 1f - ((float)(Math.Max(0, Math.Min(100, spark[i].Value)) / 100.0) * (r.Height - 2f)));
                // A jump of more than 2 indices, meaning two or more empty buckets, starts a new
                // segment. A single empty bucket is bridged.
                if (cur == null || i - prev > 2)
                {
                    cur = new List<PointF>();
                    groups.Add(cur);
                }
                cur.Add(p);
                prev = i;
            }
            foreach (List<PointF> g2 in groups)
            {
                // An isolated reading cannot form a line, so it becomes a small dot.
                if (g2.Count == 1)
                {
                    UI.Dot(g, g2[0].X, g2[0].Y, UI.D(3), c);
                    continue;
                }
                using (GraphicsPath fl = new GraphicsPath())
                {
                    fl.AddLines(g2.ToArray());
                    // The fill path runs down from the last point to the bottom edge, across to
                    // below the first point, and closes back up, shading the area under the curve.
                    fl.AddLine(g2[g2.Count - 1], new PointF(g2[g2.Count - 1].X, r.Bottom));
                    fl.AddLine(new PointF(g2[g2.Count - 1].X, r.Bottom), new PointF(g2[0].X, r.Bottom));
                    fl.CloseFigure();
                    using (SolidBrush f = new SolidBrush(UI.Alpha(c, th.Dark ? 60 : 44)))
                    {
                        g.FillPath(f, fl);
                    }
                }
                using (Pen line = new Pen(c, Math.Max(1.2f, 1.3f * UI.S)) { LineJoin = LineJoin.Round, StartCap = LineCap.Round, EndCap = LineCap.Round })
                {
                    g.DrawLines(line, g2.ToArray());
                }
            }
        }

        /// One meter column: label and percentage, bar, then reset and remaining text.
        private void DrawColumn(Graphics g, Meter m, double shownPct, Rectangle r)
        {
            double? pct = Fmt.Pct(m.W);
            Font metaF = UI.F(9f);
            Font semiF = UI.Semi(9.5f);
            Font tinyF = UI.F(8.5f);
            string pctTxt = Fmt.PctText(m.W);
            Size pctSz = UI.Measure(pctTxt, semiF);
            int pctW = pctSz.Width + UI.D(2);
            UI.Text(g, m.Label, metaF, new Rectangle(r.X, r.Y, Math.Max(0, r.Width - pctW - UI.D(4)), UI.D(16)),
                    th.Text, TextFormatFlags.Default);
            UI.Text(g, pctTxt, semiF, new Rectangle(r.Right - pctW, r.Y, pctW, UI.D(16)), th.LevelText(pct), TextFormatFlags.Right);

            // A missing percentage gives the bar a null value, while known ones use the animated
            // shownPct, not the raw percentage.
            UI.Bar(g, new RectangleF(r.X, r.Y + UI.D(20), r.Width, UI.D(4)), pct.HasValue ? (double?)shownPct : null, th.Track, th.Level(pct));

            int floor = r.Y + UI.D(26);
            int lineH = UI.D(14);
            int gap = UI.D(6);
            string left = Fmt.LeftText(m.W);
            // The long reset form is tried first. The shorter form is measured only when the reset
            // and remaining texts collide.
            string reset = Meter.ResetShort(m.W, true);
            int leftW = left != null ? UI.Measure(left, tinyF).Width + UI.D(2) : 0;
            int resetW = !string.IsNullOrEmpty(reset) ? UI.Measure(reset, tinyF).Width + UI.D(2) : 0;
            // When both do not fit, first try the shorter reset form, then drop the remaining text.
            if (resetW > 0 && leftW > 0 && resetW + gap + leftW > r.Width)
            {
                reset = Meter.ResetShort(m.W, false);
                resetW = UI.Measure(reset, tinyF).Width + UI.D(2);
            }
            // If even the short reset form plus the remaining text overflows the column, the
            // remaining text is dropped and the reset text gets the full width.
            if (resetW > 0 && leftW > 0 && resetW + gap + leftW > r.Width)
            {
                left = null;
                leftW = 0;
            }
            if (resetW > 0)
            {
                UI.Text(g, reset, tinyF, new Rectangle(r.X, floor, Math.Max(0, r.Width - (leftW > 0 ? leftW + gap : 0)), lineH),
                        th.Muted, TextFormatFlags.Default);
            }
            if (left != null)
            {
                UI.Text(g, left, tinyF, new Rectangle(r.Right - leftW, floor, leftW, lineH), th.Faint, TextFormatFlags.Right);
            }
        }

        /// <summary>
        /// One details row: key, value and value colour.
        /// </summary>
        private class Det { public string K; public string V; public Color C; }

        /// Rows of the expanded details block.
        private List<Det> Details()
        {
            List<Det> rows = new List<Det>();
            Color subC;
            string sub = Subtitle(out subC);
            // The status row reuses Subtitle. Its muted default colour is shown as normal text
            // here.
            rows.Add(new Det { K = L.T("Holat"), V = sub, C = subC == th.Muted ? th.Text : subC });
            if (P.LoginExp.HasValue)
            {
                TimeSpan ls = P.LoginExp.Value - DateTime.Now;
                // Whole days left, rounded down. 4.5 days shows 4 and is amber (under 5). −0.2
                // days floors to −1, which counts as expired and shows red.
                int days = (int)Math.Floor(ls.TotalDays);
                rows.Add(new Det
                {
                    K = L.T("Login"),
                    V = days < 0 ? L.T("muddati tugagan — qayta kiring")
                                 : L.F("{0} gacha ({1} kun)", When.Date(P.LoginExp.Value), days),
                    C = days < 0 ? th.RedText : (days < 5 ? th.AmberText : th.Text)
                });
            }
            if (!string.IsNullOrEmpty(P.Plan))
            {
                rows.Add(new Det { K = L.T("Tarif"), V = P.Plan, C = th.Text });
            }
            rows.Add(new Det
            {
                K = L.T("Ma'lumot"),
                V = P.Usage == null ? L.T("limit ma'lumoti yo'q") : (Fmt.Source(P.Usage) + " · " + Fmt.Age(P.Usage.T)),
                C = (Stale || Old) ? th.AmberText : th.Text
            });
            if (Stale)
            {
                rows.Add(new Det { K = "", V = L.T("VS Code'da Copilot ishlatilganda yangilanadi"), C = th.Muted });
            }
            foreach (Meter m in Meter.Of(P))
            {
                if (m.W != null)
                {
                    // Meters without a window are left out of the details.
                    rows.Add(new Det { K = m.Label, V = Fmt.ResetLine(m.W) + (m.Extra != null ? " · " + m.Extra : ""), C = th.Text });
                }
            }
            // Both windows are forecast independently, each line tagged with its window.
            bool first = true;
            foreach (FcResult f in new[] { fcS, fcW })
            {
                string line = Forecast.TextLower(f);
                // A forecast line appears only when its text exists and the usage still has the
                // window of that kind. Only the first line carries the key label.
                Win fw = f == null || P.Usage == null ? null : P.Usage.Find(f.Kind);
                if (line != null && fw != null)
                {
                    rows.Add(new Det { K = first ? L.T("Prognoz") : "", V = Fmt.Label(fw) + ": " + line,
                        C = f.WillExhaust ? th.AmberText : th.Text });
                    first = false;
                }
            }
            return rows;
        }

        private void DrawDetails(Graphics g, int y0, int W, int pad, Color fill)
        {
            // The fade runs faster than the expansion and reaches full opacity at ex ≈ 0.71. Keys
            // and values fade from the card fill toward their colours.
            float a = Math.Min(1f, ex * 1.4f);  // separator leads, rows trail
            int y = y0 + UI.D(DetSep);
            g.SmoothingMode = SmoothingMode.None;
            using (Pen p = new Pen(UI.Mix(fill, th.Separator, a), 1))
            {
                g.DrawLine(p, pad, y, W - pad, y);
            }
            g.SmoothingMode = SmoothingMode.AntiAlias;
            Font sm = UI.F(9f);
            List<Det> rows = Details();
            int kw = 0;
            foreach (Det d in rows)
            {
                // The key column is as wide as the widest key plus 16, but never more than
                // two-fifths of the inner width.
                kw = Math.Max(kw, UI.Measure(d.K, sm).Width);
            }
            kw = Math.Min(kw + UI.D(16), (W - 2 * pad) * 2 / 5);
            int dy = y + UI.D(DetTop);
            foreach (Det d in rows)
            {
                UI.Text(g, d.K, sm, new Rectangle(pad, dy, kw - UI.D(8), UI.D(DetLine)), UI.Mix(fill, th.Muted, a), TextFormatFlags.Default);
                UI.Text(g, d.V, sm, new Rectangle(pad + kw, dy, W - (2 * pad) - kw, UI.D(DetLine)), UI.Mix(fill, d.C, a), TextFormatFlags.Default);
                dy += UI.D(DetLine);
            }
        }

        private string Subtitle(out Color c)
        {
            // Muted is the default colour. Only busy, limit-reached and near-limit states change
            // it.
            c = th.Muted;
            if (busyText != null)
            {
                c = th.AccentText;
                return busyText;
            }
            if (P.ReadOnly)
            {
                return L.T("VS Code'dagi oxirgi ma'lumot");
            }
            if (P.Active)
            {
                return !string.IsNullOrEmpty(Where) ? L.F("{0} shu akkauntda", Where) : L.T("Faol akkaunt");
            }
            if (P.Usage == null)
            {
                return L.T("Limit ma'lumoti yo'q");
            }
            // A missing window or percentage counts as 0.
            double sessPct = P.Usage.Find("session") != null ? (Fmt.Pct(P.Usage.Find("session")) ?? 0) : 0;
            double weekPct = P.Usage.Find("weekly") != null ? (Fmt.Pct(P.Usage.Find("weekly")) ?? 0) : 0;
            double worst = Math.Max(sessPct, weekPct);
            // The higher of the two windows decides. Session 95 and weekly 40 give 95, which is
            // amber. The 100 case names the weekly limit first whenever weekly has reached it.
            if (worst >= 100)
            {
                c = th.RedText;
                return weekPct >= 100 ? L.T("Haftalik limit tugagan") : L.T("5 soatlik limit tugagan");
            }
            if (worst >= 90)
            {
                c = th.AmberText;
                return L.T("Limit tugashiga yaqin");
            }
            return L.T("O'tishga tayyor");
        }

        private void DrawBusy(Graphics g, RectangleF r)
        {
            UI.Fill(g, r, r.Height / 2f, th.Track);
            // The cycle lasts 1400 ms and is shifted by 400 ms, so it does not start at the edge.
            // With animation off it is frozen at 0.45, which the cosine eases to about 0.42.
            double phase = Anim.Enabled ? (((DateTime.Now - busyStart).TotalMilliseconds + 400) % 1400) / 1400.0 : 0.45;
            // Cosine easing slows the segment near both ends of its travel.
            phase = (1 - Math.Cos(Math.PI * phase)) / 2;
            float seg = r.Width * 0.35f;
            // The segment, 35% of the track wide, travels from fully off the left end to the right
            // end.
            float x = r.X - seg + (float)((r.Width + seg) * phase);
            // The segment is clipped to the track, and slivers under half a pixel are not drawn.
            RectangleF bar = RectangleF.Intersect(new RectangleF(x, r.Y, seg, r.Height), r);
            if (bar.Width > 0.5f)
            {
                UI.Fill(g, bar, r.Height / 2f, th.Accent);
            }
        }
    }
}
