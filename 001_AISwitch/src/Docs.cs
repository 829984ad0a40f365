/*
 * The documents shipped with the program (EULA.md, PRIVACY.md, the READMEs). The installer copies
 * them beside the exes, so they are looked for beside this exe first, then in the install folder.
 * A document that is missing simply hides the button that would open it.
 */
using System.Diagnostics;
using System.IO;

namespace AISwitch {
internal static class Docs {
    // Full path of the document, or null when it is not found.
    public static string Find(string name) {
        foreach (string dir in new[] { Path.GetDirectoryName(typeof(Docs).Assembly.Location), Installer.InstallDir }) {
            string p = Path.Combine(dir, name);
            if (File.Exists(p)) return p;
        }
        return null;
    }

    // Opens it in the program the system has for it; called from click handlers, so it never throws.
    public static void Open(string name) {
        string p = Find(name);
        if (p == null) return;
        try { Process.Start(new ProcessStartInfo(p) { UseShellExecute = true }); } catch { }
    }
}
}
