/*
 * Turns starting with Windows on and off through a value in the current user's Run registry key,
 * which launches the executable with --tray. When Sys.Sandboxed is true, the registry is left
 * alone and a setting records the choice instead. A separate pair of members detects and removes a
 * Run value left under an older name.
 */
using Microsoft.Win32;

namespace AISwitch
{
    // Windows bilan birga ishga tushish — joriy foydalanuvchining Run kaliti orqali.
    static class Autostart
    {
        const string Key = @"Software\Microsoft\Windows\CurrentVersion\Run";
        public const string Name = "AI Switch";
        const string SandboxKey = "sandbox.autostart";

        public static bool IsOn
        {
            get
            {
                // In the sandbox, the state comes only from the stored setting.
                if (Sys.Sandboxed) return Settings.GetBool(SandboxKey, false);
                try
                {
                    using (var k = Registry.CurrentUser.OpenSubKey(Key))
                        return k != null && k.GetValue(Name) != null;
                }
                catch { return false; }
            }
        }

        public static void Set(bool on, string exePath)
        {
            if (Sys.Sandboxed) { Settings.SetBool(SandboxKey, on); return; }
            // Registry errors here reach the caller, unlike in IsOn, where any error reads as off.
            using (var k = Registry.CurrentUser.CreateSubKey(Key))
            {
                // The path is quoted so spaces survive. DeleteValue with false does not throw when
                // the value is absent.
                if (on) k.SetValue(Name, "\"" + exePath + "\" --tray");
                else k.DeleteValue(Name, false);
            }
        }

        // Eski nom bilan qolgan yozuv.
        public static bool OldIsOn
        {
            get
            {
                try
                {
                    using (var k = Registry.CurrentUser.OpenSubKey(Key))
                        return k != null && k.GetValue("ClaudeSwitch") != null;
                }
                catch { return false; }
            }
        }

        public static void RemoveOld()
        {
            try
            {
                // The key is opened writable, and any error is ignored.
                using (var k = Registry.CurrentUser.OpenSubKey(Key, true))
                    if (k != null) k.DeleteValue("ClaudeSwitch", false);
            }
            catch { }
        }
    }
}
