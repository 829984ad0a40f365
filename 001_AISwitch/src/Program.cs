/*
 * The window program's start (AI Switch.exe). It sets the language as the CLI does, logs unhandled
 * errors to gui-error.log (Doctor counts them), answers --uninstall from the Apps list, keeps one
 * program per data home, offers to install a copy that runs from elsewhere, runs housekeeping and
 * then hands over to TrayApp, which runs the first-start pages before anything else.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace AISwitch {
    static class Program {
        [STAThread]
        static int Main(string[] args) {
            // As the CLI: a settings file that cannot be read falls back to Uzbek.
            string lang;
            try { lang = Settings.Language; } catch { lang = "uz"; }
            L.Set(lang);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += (s, e) => TrayApp.LogError(e.Exception);
            AppDomain.CurrentDomain.UnhandledException += (s, e) => TrayApp.LogError(e.ExceptionObject as Exception);

            // The uninstall entry of the Apps list; Installer.Uninstall stops a running tray itself.
            if (args.Contains("--uninstall")) return TrayApp.UninstallPrompt(null) ? 0 : 1;
            // Autostart starts the program with --tray: quietly, without a window.
            bool tray = args.Contains("--tray");
            if (!TrayApp.FirstInstance(tray)) return 0;

            if (!tray && !Sys.Sandboxed && !Sys.Packaged && !Installer.RunningInstalled && !Installer.IsPortable
                && MessageBox.Show(L.T("AI Switch kompyuterga o'rnatilsinmi?\n\nO'rnatilsa: Start menyusida yorliq, terminalda aiswitch buyrug'i va Windows \"Ilovalar\" ro'yxatidan o'chirish imkoni bo'ladi. Administrator huquqi kerak emas.\n\n\"Yo'q\" - o'rnatmasdan shu papkadan ishga tushirish."),
                    "AI Switch", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
                try {
                    Installer.Install(false);
                    Process.Start(Path.Combine(Installer.InstallDir, Sys.GuiExe));
                    return 0;
                } catch (Exception ex) {
                    MessageBox.Show(L.F("O'rnatib bo'lmadi: {0}", ex.Message), "AI Switch", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            // The Run value of the old name (claude-switch) moves to this program.
            if (Autostart.OldIsOn) { Autostart.RemoveOld(); Autostart.Set(true, Application.ExecutablePath); }
            Housekeeping.Run();
            Application.Run(new TrayApp(tray, null));
            return 0;
        }
    }
}
