/*
 * Holds every colour the UI paints with for one light or dark palette, plus helpers that pick
 * colours by state. App fills the palette in two passes: fixed values for each theme first, then
 * fields derived from them, such as the accent hover and pressed tones, focus and the notification
 * tints. Make starts from App and replaces only the four level colours. AppsDark and TaskbarDark
 * read the current user's Windows personalisation values from the registry, and only the app theme
 * can be overridden from the environment. The instance helpers read Dark and the palette fields,
 * so they return the colours of whichever palette built the instance.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AISwitch {
// Colours for the current system theme.
internal class Theme {
    /// <summary>
    /// Set by App. LabelColor, AvatarColor, Fill, Hover and Pressed branch on it.
    /// </summary>
    public bool Dark;
    public Color Bg;            // Form background
    public Color Card;          // Card
    public Color CardHover;
    public Color Separator;     // Divider inside the card / hairline
    public Color GroupBorder;   // Card container border
    public Color Frame;         // Off-state toggle stroke and input border
    public Color Text;          // Primary text
    public Color Muted;         // Secondary text
    public Color Faint;         // Tertiary text
    public Color Track;         // Usage bar track
    public Color Skeleton;      // Skeleton row
    public Color Focus;         // Keyboard focus ring
    public Color Accent;
    public Color AccentHover;
    public Color AccentPressed;
    public Color OnAccent;      // Text on an accent fill
    public Color AccentText;    // Accent links and small text on a window background
    public Color SwitchOn;
    public Color SwitchOff;
    public Color Knob;          // Toggle knob - white
    public Color SegTrack;      // Segmented control track
    public Color SegSel;        // Segmented control selected segment
    public Color Green, Amber, Red;   // Level colours - fills, rings, dots, icons
    public Color Unknown;
    public Color GreenText, AmberText, RedText;  // Level text - on a window background
    public Color Danger;
    public Color InfoBg, InfoIcon;    // Info
    public Color OkBg, OkIcon;        // Success
    public Color WarnBg, WarnIcon;    // Warning
    public Color ErrBg, ErrIcon;      // Error
    public Color IconFg;        // Symbol on the status icon tint
    // Sidebar and hero surfaces.
    public Color Sidebar, SidebarSel, SidebarHover, SidebarEdge, SidebarText;
    public Color HeroBg, HeroEdge, HeroText, HeroMuted, HeroTrack;

    // Light unless the value is present and 0; also light when the registry can't be read.
    static bool ReadLight(string name) {
        try {
            using (Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(
                @"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize"))
                return !(k != null && k.GetValue(name) is int && (int)k.GetValue(name) == 0);
        } catch {
            return true;
        }
    }
    // Test override: AI_SWITCH_THEME = light | dark.
    static string Forced {
        // An unset variable gives an empty string. Values are trimmed and lower-cased, so " Dark "
        // counts as dark, and anything other than light or dark falls through to the registry.
        get { string v = Environment.GetEnvironmentVariable("AI_SWITCH_THEME"); return v == null ? "" : v.Trim().ToLowerInvariant(); }
    }
    // The app theme (AppsUseLightTheme) and the taskbar theme (SystemUsesLightTheme)
    // are separate settings.
    public static bool AppsDark() {
        string f = Forced;
        if (f == "dark") return true;
        if (f == "light") return false;
        return !ReadLight("AppsUseLightTheme");
    }
    /// <summary>
    /// There is no environment override here, so the taskbar value always comes from the registry.
    /// </summary>
    public static bool TaskbarDark() { return !ReadLight("SystemUsesLightTheme"); }

    /// <summary>
    /// Builds a fully opaque colour from three channels.
    /// </summary>
    static Color C(int r, int g, int b) { return Color.FromArgb(r, g, b); }

    // Base palette for the app window.
    public static Theme App(bool dark) {
        Theme t = new Theme();
        t.Dark = dark;
        // Surfaces and text on them:
        //   light window #f5f5f7, card #fff, title #1d1d1f, subtitle #6e6e73
        //   dark window #1e1e1e, card #2c2c2e, title #f5f5f7, subtitle #98989d
        if (!dark) {
            t.Bg = C(245, 245, 247);
            t.Card = C(255, 255, 255);
            t.Text = C(29, 29, 31);
            t.Muted = C(110, 110, 115);
            t.Faint = C(142, 142, 147);
            t.Accent = C(0, 122, 255);
            t.AccentText = C(0, 113, 235);
            t.Green = C(52, 199, 89);
            t.Amber = C(255, 149, 0);
            t.Red = C(255, 59, 48);
            t.GreenText = C(36, 138, 61);
            t.AmberText = C(184, 94, 0);
            t.RedText = C(215, 0, 21);
            t.Unknown = C(142, 142, 147);
            t.Separator = UI.Mix(t.Card, C(60, 60, 67), 0.17f);
            t.GroupBorder = C(226, 226, 230);
            t.Frame = C(196, 196, 200);
            t.Track = UI.Mix(t.Card, C(120, 120, 128), 0.15f);
            t.Skeleton = C(234, 234, 237);
            t.SwitchOff = C(226, 226, 231);
            t.SegTrack = UI.Mix(t.Card, C(118, 118, 128), 0.12f);
            t.SegSel = C(255, 255, 255);
            t.CardHover = UI.Mix(t.Card, C(0, 0, 0), 0.022f);
            t.Sidebar = C(236, 236, 239);
            t.SidebarSel = C(218, 218, 223);
            t.SidebarHover = C(227, 227, 231);
            t.SidebarEdge = C(222, 222, 226);
            t.HeroBg = C(28, 28, 31);
            t.HeroEdge = C(28, 28, 31);
            t.HeroMuted = C(168, 168, 174);
        } else {
            t.Bg = C(30, 30, 30);
            t.Card = C(44, 44, 46);
            t.Text = C(245, 245, 247);
            t.Muted = C(152, 152, 157);
            t.Faint = C(118, 118, 123);
            t.Accent = C(10, 132, 255);
            t.AccentText = C(64, 156, 255);
            t.Green = C(48, 209, 88);
            t.Amber = C(255, 159, 10);
            t.Red = C(255, 69, 58);
            t.GreenText = C(48, 209, 88);
            t.AmberText = C(255, 179, 64);
            t.RedText = C(255, 105, 97);
            t.Unknown = C(142, 142, 147);
            t.Separator = UI.Mix(t.Card, C(84, 84, 88), 0.5f);
            t.GroupBorder = C(54, 54, 57);
            t.Frame = C(74, 74, 78);
            t.Track = UI.Mix(t.Card, C(120, 120, 128), 0.3f);
            t.Skeleton = C(58, 58, 61);
            t.SwitchOff = C(72, 72, 76);
            t.SegTrack = UI.Mix(t.Card, C(118, 118, 128), 0.24f);
            t.SegSel = C(99, 99, 102);
            t.CardHover = UI.Mix(t.Card, C(255, 255, 255), 0.03f);
            t.Sidebar = C(39, 39, 41);
            t.SidebarSel = C(64, 64, 68);
            t.SidebarHover = C(52, 52, 55);
            t.SidebarEdge = C(50, 50, 53);
            t.HeroBg = C(16, 16, 18);
            t.HeroEdge = C(58, 58, 62);
            t.HeroMuted = C(158, 158, 164);
        }
        // Every field from here on is derived from values set in the branch above, so these lines
        // must stay after the if/else.
        t.SidebarText = t.Text;
        // The hero is a dark surface in both themes, so its text is always light.
        t.HeroText = C(250, 250, 252);
        t.HeroTrack = UI.Mix(t.HeroBg, Color.White, 0.17f);
        t.AccentHover = UI.Mix(t.Accent, Color.White, 0.1f);
        t.AccentPressed = UI.Mix(t.Accent, Color.Black, 0.16f);
        t.OnAccent = Color.White;
        // The accent's RGB with alpha 200 in dark and 170 in light.
        t.Focus = Color.FromArgb(dark ? 200 : 170, t.Accent);
        t.SwitchOn = t.Green;     // Toggle on and the low level share the same green
        t.Knob = Color.White;
        t.Danger = t.RedText;
        // Notification tints: accent, green, amber and red mixed over the page background.
        t.InfoBg = UI.Mix(t.Bg, t.Accent, dark ? 0.2f : 0.09f);
        t.OkBg = UI.Mix(t.Bg, t.Green, dark ? 0.18f : 0.12f);
        t.WarnBg = UI.Mix(t.Bg, t.Amber, dark ? 0.18f : 0.13f);
        t.ErrBg = UI.Mix(t.Bg, t.Red, dark ? 0.18f : 0.09f);
        t.InfoIcon = t.Accent;
        t.OkIcon = t.Green;
        t.WarnIcon = t.Amber;
        t.ErrIcon = t.Red;
        t.IconFg = Color.White;
        return t;
    }

    // App palette with level colours tuned for contrast.
    public static Theme Make(bool dark) {
        // Everything App derived from Green, Amber and Red, such as SwitchOn, OkBg, WarnBg, ErrBg
        // and the icon colours, keeps App's values. Only the four level fields are replaced.
        Theme t = App(dark);
        if (!dark) {
            t.Green = C(16, 124, 16);
            t.Amber = C(202, 105, 0);
            t.Red = C(196, 43, 28);
            t.Unknown = C(138, 138, 138);
        } else {
            t.Green = C(108, 203, 95);
            t.Amber = C(252, 185, 0);
            t.Red = C(255, 153, 164);
            t.Unknown = C(140, 140, 140);
        }
        return t;
    }

    // Account tag colours: the same colour for the dot, the avatar and the selector ring.
    public Color LabelColor(string name) {
        // A key gives a different colour in dark and in light, except gray, which is the same in
        // both.
        switch (name) {
            case "blue": return Dark ? C(10, 132, 255) : C(0, 122, 255);
            case "green": return Dark ? C(48, 209, 88) : C(52, 199, 89);
            case "orange": return Dark ? C(255, 159, 10) : C(255, 149, 0);
            case "purple": return Dark ? C(191, 90, 242) : C(175, 82, 222);
            case "pink": return Dark ? C(255, 55, 95) : C(255, 45, 85);
            case "gray": return Dark ? C(142, 142, 147) : C(142, 142, 147);
            default: return Color.Empty;   // "" and the unknown - not selected
        }
    }

    // Avatar colour: the account's tag colour, else the accent for the active account,
    // else a neutral grey.
    public Color AvatarColor(Account a) {
        // A null account skips LabelColor, and an empty, null or unknown tag yields Color.Empty,
        // which IsEmpty catches. For example, tag purple returns purple whether or not the account
        // is active; no tag and active gives Accent; no tag and inactive gives grey.
        Color c = a == null ? Color.Empty : LabelColor(a.Color);
        if (!c.IsEmpty)
            return c;
        if (a != null && a.Active) return Accent;
        return Dark ? C(110, 112, 120) : C(152, 156, 166);
    }

    // Usage level - green < 70 <= amber < 90 <= red; without data, grey.
    public Color Level(double? pct) {
        // The checks run from the top, so 95 stops at red. For example, 69.9 is green, 70 is amber
        // and 90 is red.
        if (pct == null) return Unknown;
        if (pct.Value >= 90) return Red;
        if (pct.Value >= 70) return Amber;
        return Green;
    }

    // Same, on the window background.
    public Color LevelText(double? pct) {
        if (pct == null) return Faint;
        if (pct.Value >= 90) return RedText;
        if (pct.Value >= 70) return AmberText;
        // Below 70 the text keeps the normal text colour rather than turning green.
        return Text;
    }

    // Used percentage bar fill on a surface.
    public Color Fill(Color surface, float level) {
        // level is added to the base mix fraction. Level 0 gives the base fraction, and on light
        // level 0.1 mixes at 0.25.
        return Dark
            ? UI.Mix(surface, Color.White, 0.1f + level)
            : UI.Mix(surface, C(120, 120, 128), 0.15f + level);
    }

    // Hover and pressed colours for a surface.
    public Color Hover(Color surface) {
        if (Dark) return UI.Mix(surface, Color.White, 0.08f);
        return UI.Mix(surface, C(120, 120, 128), 0.12f);
    }
    /// <summary>
    /// Pressed uses a larger mix fraction than Hover in both themes: 0.13 against 0.08 in dark and
    /// 0.2 against 0.12 in light.
    /// </summary>
    public Color Pressed(Color surface) {
        if (Dark) return UI.Mix(surface, Color.White, 0.13f);
        return UI.Mix(surface, C(120, 120, 128), 0.2f);
    }
}
}
