/*
 * Drives all UI animations from one Windows Forms timer, which calls each registered step function
 * until it reports it is finished. Tween is the usual client. Its Go records a start value, a
 * target and a start time, then registers a cached step that moves Value along an ease-out curve
 * and repaints the owner on each tick. When animations are off, or the owner has no handle or is
 * hidden, Go jumps straight to the target.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AISwitch {

// Shared animation timer, 15 ms (~60 fps); a step is dropped once it returns false.
// Disabled when the system turns UI effects off.
internal static class Anim {
    static readonly List<Func<bool>> steps = new List<Func<bool>>();
    static Timer timer;

    public static bool Off;   // For tests - without animation, the state changes immediately

    public static bool Enabled {
        get { if (Off) return false; try { return SystemInformation.UIEffectsEnabled; } catch { return true; } }
    }

    public static void Run(Func<bool> step) {
        // A delegate already in the list is not added twice, so calling Go repeatedly during an
        // animation keeps one registration.
        if (step == null || steps.Contains(step)) return;
        steps.Add(step);
        // The timer is created once, on first use, and restarted whenever a step arrives while it
        // is stopped.
        if (timer == null) { timer = new Timer(); timer.Interval = 15; timer.Tick += Tick; }
        if (!timer.Enabled) timer.Start();
    }

    static void Tick(object sender, EventArgs e) {
        // Iterates over a copy, so steps can be removed, or added by Run, during the loop. A step
        // that throws is dropped just like one that returns false.
        foreach (Func<bool> step in steps.ToArray()) {
            bool alive;
            try { alive = step(); } catch { alive = false; }
            if (!alive) steps.Remove(step);
        }
        if (steps.Count == 0) timer.Stop();
    }

    /// <summary>
    /// The input is clamped to 0..1; t = 0.5 gives 1 − 0.125 = 0.875.
    /// </summary>
    public static float EaseOut(float t) { t = Math.Max(0, Math.Min(1, t)); float u = 1 - t; return 1 - u * u * u; }
    public static float EaseInOut(float t) {
        t = Math.Max(0, Math.Min(1, t));
        // The curve is symmetric around 0.5: t = 0.25 gives 0.0625 and t = 0.75 gives 0.9375.
        return t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(-2f * t + 2f, 3) / 2f;
    }
}

// One animated value, reusable.
internal class Tween {
    public float Value;
    float from, to;
    DateTime t0;
    readonly int ms;
    readonly Control owner;
    readonly Func<bool> step;

    public Tween(Control owner, float initial, int durationMs) {
        this.owner = owner; Value = to = from = initial; ms = durationMs;
        // Cached, so every Go passes the same delegate to Anim.Run.
        step = Step;
    }

    // `to` - where the value is heading/arrived; readable also between `Go` calls.
    public float Target { get { return to; } }

    public void Go(float target) {
        // Skips the call when the value is already resting at the target. A new target during an
        // animation starts from the current Value, so the motion carries on without a jump.
        if (target == to && Value == target) return;
        from = Value; to = target; t0 = DateTime.Now;
        if (Anim.Enabled && owner.IsHandleCreated && owner.Visible) Anim.Run(step);
        else { Value = target; owner.Invalidate(); }
    }

    public void Snap(float v) { Value = from = to = v; owner.Invalidate(); }

    bool Step() {
        if (owner.IsDisposed) return false;
        // The fraction of the duration that has elapsed. With a 200 ms duration and 100 ms
        // elapsed, t = 0.5 and Value is 87.5 % of the way from from to to.
        float t = (float)((DateTime.Now - t0).TotalMilliseconds / ms);
        Value = from + (to - from) * Anim.EaseOut(t);
        // Pins the value exactly at to, and returning false then removes the step.
        if (t >= 1) Value = to;
        owner.Invalidate();
        return t < 1;
    }
}
}
