/*
 * Performs a per-user installation of the app and its command-line exe, and reverses it. Install
 * stops any copy running from the install folder and swaps the two exes in through SwapFiles,
 * which retries and rolls back on failure. It then copies the docs, adds the folder to the user
 * PATH, creates shortcuts through the WScript.Shell COM object and writes the uninstall registry
 * key. Finally it points the CLI's .cmd shims, the ClaudeProvider hooks and autostart at the new
 * exe. Uninstall undoes these steps and, when it runs from the install folder, leaves deleting
 * that folder to a delayed cmd process. Environment variables redirect the folder, registry key
 * and shortcut folder, and a redirected folder leaves shims, hooks and autostart untouched.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using Microsoft.Win32;

namespace AISwitch
{
    // "AI Switch" per-user setup. Install: copy the files to %LOCALAPPDATA%\Programs,
    // create shortcuts, add to PATH, register in "Settings > Apps". Uninstall undoes
    // all of it. Everything is per-user, no admin rights.
    internal static class Installer
    {
        public const string AppName = "AI Switch";

        // Set when a running copy had to be stopped for the installation.
        public static bool Stopped;

        public static string Version
        {
            get { Version v = typeof(Installer).Assembly.GetName().Version; return v.Major + "." + v.Minor + "." + v.Build; }
        }

        public static string InstallDir
        {
            get
            {
                // A non-empty AI_SWITCH_INSTALL_DIR replaces the default folder entirely; other
                // members check only whether this variable is set, and when it is they skip the
                // changes that reach outside the folder.
                string dir = Environment.GetEnvironmentVariable("AI_SWITCH_INSTALL_DIR");
                return string.IsNullOrEmpty(dir) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Programs", AppName) : dir;
            }
        }

        // AI_SWITCH_REG_SUFFIX gives a separate "Settings > Apps" key.
        private static string Suffix
        {
            // Appended to the uninstall key name; when unset the key ends in plain AISwitch.
            get { return Environment.GetEnvironmentVariable("AI_SWITCH_REG_SUFFIX") ?? ""; }
        }

        private static string UninstallKey
        {
            get { return @"Software\Microsoft\Windows\CurrentVersion\Uninstall\AISwitch" + Suffix; }
        }

        // AI_SWITCH_SHORTCUT_DIR - a separate folder instead of the real ones.
        private static List<string> ShortcutDirs(bool desktop)
        {
            // An override yields a single folder and ignores the desktop flag, so Install and
            // Uninstall then touch only that folder.
            string over = Environment.GetEnvironmentVariable("AI_SWITCH_SHORTCUT_DIR");
            if (!string.IsNullOrEmpty(over)) return new List<string> { over };
            // The Start menu Programs folder is always included; Uninstall passes true so a
            // desktop shortcut is removed whether or not one was created.
            var dirs = new List<string> { Environment.GetFolderPath(Environment.SpecialFolder.Programs) };
            if (desktop) dirs.Add(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            return dirs;
        }

        private static bool SameDir(string a, string b)
        {
            // Compares full paths ignoring case and trailing backslashes, so C:\App\ equals
            // c:\app; a path that makes GetFullPath throw counts as different.
            try { return string.Equals(Path.GetFullPath(a).TrimEnd('\\'), Path.GetFullPath(b).TrimEnd('\\'), StringComparison.OrdinalIgnoreCase); }
            catch { return false; }
        }

        // Installed: the app exe is in the installation folder.
        public static bool IsInstalled
        {
            // Only the GUI exe is checked; the CLI exe and the docs play no part.
            get { return File.Exists(Path.Combine(InstallDir, "AI Switch.exe")); }
        }

        // Is this copy running from the installation folder (not portable).
        public static bool RunningInstalled
        {
            get { return SameDir(Sys.ExeDir, InstallDir); }
        }

        // Portable: running from the build output (build.ps1 one level up) or marked by portable.txt.
        public static bool IsPortable
        {
            get { return File.Exists(Path.Combine(Sys.ExeDir, "..", "build.ps1")) || File.Exists(Path.Combine(Sys.ExeDir, "portable.txt")); }
        }

        // Message for the MSIX package: Windows itself updates and removes it.
        public static string StoreManaged
        {
            get { return L.T("AI Switch Microsoft Store orqali o'rnatilgan: uni Windows o'zi yangilaydi va o'chiradi (Sozlamalar -> Ilovalar)."); }
        }

        // Returns the steps taken. desktopShortcut - create an icon on the desktop too.
        public static List<string> Install(bool desktopShortcut)
        {
            // Packaged builds refuse with an exception whose message is the StoreManaged text.
            if (Sys.Packaged) throw new InvalidOperationException(StoreManaged);
            var steps = new List<string>();
            string src = Sys.ExeDir, dir = InstallDir;
            Directory.CreateDirectory(dir);

            // Already running from the installation folder - nothing to copy.
            if (!SameDir(src, dir))
            {
                // The installed copy is asked to exit first so its exes are less likely to be
                // locked; SwapFiles still renames a locked exe aside if it stays.
                StopRunning();
                // Both exes are swapped together with rollback; an exe missing from the source
                // folder is skipped rather than failing.
                SwapFiles(src, dir, new[] { "AI Switch.exe", "aiswitch.exe" });
                foreach (string doc in DocFiles)
                {
                    // Docs are copied over any existing copies; a missing or locked doc is
                    // silently skipped.
                    try { string s = Path.Combine(src, doc); if (File.Exists(s)) File.Copy(s, Path.Combine(dir, doc), true); }
                    catch { }
                }
                foreach (string lib in Directory.GetFiles(src, "*.dll").Concat(Directory.GetFiles(src, "*.exe.config")))
                {
                    // The libraries the exes load (SQLite for Cursor) and their config files go
                    // beside them the same way.
                    try { File.Copy(lib, Path.Combine(dir, Path.GetFileName(lib)), true); }
                    catch { }
                }
                steps.Add(L.F("Fayllar nusxalandi: {0}", dir));
            }

            string appPath = Path.Combine(dir, "AI Switch.exe"), cliPath = Path.Combine(dir, "aiswitch.exe");

            // AddToPath returns false when the folder is already listed, so a reinstall adds
            // neither a duplicate entry nor this step.
            if (AddToPath(dir)) steps.Add(L.T("Papka foydalanuvchi PATH'iga qo'shildi (yangi terminal oynalarida aiswitch buyrug'i ishlaydi)."));
            foreach (string folder in ShortcutDirs(desktopShortcut))
            {
                // A shortcut failure becomes a step message and does not stop the remaining
                // folders or the install.
                try { MakeShortcut(Path.Combine(folder, AppName + ".lnk"), appPath, dir); }
                catch (Exception ex) { steps.Add(L.F("Yorliq yaratilmadi: {0}", ex.Message)); }
            }
            steps.Add(L.T("Start menyusiga yorliq qo'shildi."));

            // Opened or created under HKCU, so no admin rights are needed; values from an earlier
            // install are overwritten.
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(UninstallKey))
            {
                k.SetValue("DisplayName", AppName);
                k.SetValue("DisplayVersion", Version);
                k.SetValue("Publisher", AppName);
                k.SetValue("InstallLocation", dir);
                k.SetValue("DisplayIcon", appPath + ",0");
                // The GUI exe handles --uninstall, while the silent variant runs the CLI with
                // uninstall --yes.
                k.SetValue("UninstallString", "\"" + appPath + "\" --uninstall");
                k.SetValue("QuietUninstallString", "\"" + cliPath + "\" uninstall --yes");
                k.SetValue("NoModify", 1, RegistryValueKind.DWord);
                k.SetValue("NoRepair", 1, RegistryValueKind.DWord);
                // Size is the sum of top-level file lengths divided by 1024, e.g. 3,145,728 bytes
                // gives 3072 KB; subfolders are not counted and any error just leaves the value
                // out.
                try { k.SetValue("EstimatedSize", (int)(new DirectoryInfo(dir).GetFiles().Sum(f => f.Length) / 1024), RegistryValueKind.DWord); }
                catch { }
            }

            // Existing .cmd launchers that mention aiswitch.exe are rewritten to call the
            // installed CLI, and each one rewritten becomes a step.
            foreach (string s in RepointShims(cliPath)) steps.Add(s);
            // With AI_SWITCH_INSTALL_DIR set, the hooks are left pointing where they were.
            if (ClaudeHooksInstalled() && Environment.GetEnvironmentVariable("AI_SWITCH_INSTALL_DIR") == null)
            {
                ClaudeProvider.PatchSettings(true, cliPath);
                steps.Add(L.T("Claude Code status line va limit hook'i yangi joyga ko'chirildi."));
            }

            // Autostart is re-registered to the installed exe.
            if (Autostart.IsOn && Environment.GetEnvironmentVariable("AI_SWITCH_INSTALL_DIR") == null)
            {
                // Only an autostart that is already on is moved to the installed exe; a failure
                // here does not fail the install.
                try { Autostart.Set(true, appPath); } catch { }
            }

            steps.Add(L.F("O'rnatildi: {0} {1}", AppName, Version));
            return steps;
        }

        // The "Settings > Apps" version is refreshed after an update.
        public static void SetDisplayVersion(string version)
        {
            // Skipped for a redirected install; a missing key or any registry error is ignored, so
            // this never throws.
            if (Environment.GetEnvironmentVariable("AI_SWITCH_INSTALL_DIR") != null) return;
            try { using (RegistryKey k = Registry.CurrentUser.OpenSubKey(UninstallKey, true)) if (k != null) k.SetValue("DisplayVersion", version); }
            catch { }
        }

        // == Installation/updating: swap, cleaning ==========================
        // Number of attempts for a locked file (250 ms apart).

        internal static int FileTries = 20;

        /// <summary>
        /// Copied beside the exes on install but not swapped, so they get no .new or .old handling.
        /// </summary>
        public static readonly string[] DocFiles = new[] { "README.md", "README.uz.md", "README.ru.md", "EULA.md", "PRIVACY.md" };

        /// <summary>
        /// Retries only IO and access errors: with FileTries at 20 that is up to 19 waits of 250
        /// ms, about 4.75 seconds, before the last error is rethrown. Any other exception passes
        /// straight out on the first try.
        /// </summary>
        private static void Retry(Action a)
        {
            for (int i = 1; ; i++)
            {
                try { a(); return; }
                catch (IOException) { if (i >= FileTries) throw; }
                catch (UnauthorizedAccessException) { if (i >= FileTries) throw; }
                Thread.Sleep(250);
            }
        }

        // Copies the listed files from src to dst: each is first copied as <name>.new, then the
        // live file is renamed to <name>.old* (Windows allows renaming a running exe) and the
        // new one takes its place. On failure the replaced files are rolled back.
        public static void SwapFiles(string src, string dst, IEnumerable<string> names)
        {
            // Only names present in src take part, so a file absent from the source leaves its
            // live copy untouched.
            var all = names.Where(n => File.Exists(Path.Combine(src, n))).ToList();
            Directory.CreateDirectory(dst);
            // Leftover .new and .old files from an earlier attempt are cleared first so staging
            // and renaming start from a known state.
            CleanOld(dst, all);
            var backups = new Dictionary<string, string>();
            var replaced = new List<string>();
            try
            {
                // Every new copy is staged before any live file is touched, so a copy failure
                // leaves all live files in place.
                foreach (string n in all)
                {
                    string from = Path.Combine(src, n), tmp = Path.Combine(dst, n + ".new");
                    Retry(() => File.Copy(from, tmp, true));
                }
                foreach (string n in all)
                {
                    string live = Path.Combine(dst, n), tmp = live + ".new";
                    if (File.Exists(live))
                    {
                        // The live file is renamed rather than deleted, since a running exe can be
                        // renamed but not deleted.
                        string old = FreeOldName(live);
                        Retry(() => File.Move(live, old));
                        backups[n] = old;
                    }
                    Retry(() => File.Move(tmp, live));
                    // replaced and backups record progress, so the rollback knows which names to
                    // undo.
                    replaced.Add(n);
                }
            }
            catch
            {
                // Rollback walks the names in reverse, deletes any newly placed file, restores its
                // backup if the live name is free and removes the staged .new; the original error
                // is then rethrown.
                for (int i = all.Count - 1; i >= 0; i--)
                {
                    string n = all[i], live = Path.Combine(dst, n);
                    try
                    {
                        if (replaced.Contains(n)) File.Delete(live);
                        if (backups.TryGetValue(n, out string old) && !File.Exists(live)) File.Move(old, live);
                    }
                    catch (Exception ex) { Store.Log("store.log", "install: " + n + " eski holatiga qaytmadi - " + ex.Message); }
                    try { File.Delete(live + ".new"); } catch { }
                }
                throw;
            }
            // A second cleanup removes the renamed originals; any still locked by a running
            // process stay until a later CleanOld.
            CleanOld(dst, all);
        }

        // The first free name live.old, live.old1 ... (an existing one is reused if it can be
        // deleted); after 50 locked ones a random suffix is used.
        private static string FreeOldName(string live)
        {
            // For example, if live.old exists and is locked but live.old1 does not exist,
            // live.old1 is returned.
            for (int i = 0; i < 50; i++)
            {
                string cand = live + ".old" + (i == 0 ? "" : i.ToString());
                if (!File.Exists(cand)) return cand;
                try { File.Delete(cand); return cand; }
                catch { }
            }
            // Eight hex characters of a new GUID give a name that is almost certainly unused.
            return live + ".old" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>
        /// Deletes name.old* and name.new for each name; every error, including a missing folder,
        /// is swallowed, so this never throws.
        /// </summary>
        public static void CleanOld(string dir, IEnumerable<string> names)
        {
            try
            {
                if (!Directory.Exists(dir)) return;
                foreach (string n in names)
                    foreach (string pat in new[] { n + ".old*", n + ".new" })
                        foreach (string f in Directory.GetFiles(dir, pat))
                            try { File.Delete(f); } catch { }
            }
            catch { }
        }

        // Removes leftovers of both exes in the installation folder.
        public static void CleanOld() { CleanOld(InstallDir, new[] { "AI Switch.exe", "aiswitch.exe" }); }

        // == Stopping a running app ==========================================

        // Asks the running app to close through its named "Exit" event, then waits up to
        // 10 seconds for copies running from the installation folder to end.
        public static void StopRunning()
        {
            try
            {
                // If no copy is listening, OpenExisting throws and is ignored, and the wait below
                // still runs.
                using (EventWaitHandle ev = EventWaitHandle.OpenExisting(Sys.InstanceName("Exit")))
                    ev.Set();
            }
            catch { }
            // 40 checks 250 ms apart give the 10-second limit; the method returns as soon as no
            // other copy from the install folder is seen, and after that gives up without error.
            for (int i = 0; i < 40; i++)
            {
                bool alive = false;
                foreach (Sys.Proc p in Sys.Processes(AppName))
                    if (p.Id != Process.GetCurrentProcess().Id && p.Path != null && SameDir(Path.GetDirectoryName(p.Path), InstallDir)) alive = true;
                if (!alive) return;
                // Set only when at least one other installed copy was still seen running.
                Stopped = true;
                Thread.Sleep(250);
            }
        }

        // == Claude Code, shims, PATH ========================================

        // Claude Code settings reference aiswitch.exe (status line / limit hook).
        public static bool ClaudeHooksInstalled()
        {
            try
            {
                JObj s = Json.TryParseObj(Store.ReadText(ClaudeProvider.SettingsPath));
                // The hooks are detected by a case-insensitive search for aiswitch.exe anywhere in
                // the re-serialized settings; unreadable or non-object settings count as absent.
                return s != null && Json.Write(s, false).IndexOf("aiswitch.exe", StringComparison.OrdinalIgnoreCase) >= 0;
            }
            catch { return false; }
        }

        // Folder of the launch .cmd files created by the CLI (~/.local/bin).
        private static string ShimDir
        {
            get { return Path.Combine(Store.UserProfile, ".local", "bin"); }
        }

        private static List<string> RepointShims(string cli)
        {
            var steps = new List<string>();
            // A redirected install never rewrites the shims in the user profile.
            if (Environment.GetEnvironmentVariable("AI_SWITCH_INSTALL_DIR") != null) return steps;
            foreach (string name in new[] { "aiswitch.cmd", "claude-switch.cmd" })
            {
                string f = Path.Combine(ShimDir, name), cur = Store.ReadText(f);
                // Only shims that already mention aiswitch.exe are replaced; missing files and
                // shims without that name are left as they are.
                if (cur != null && cur.IndexOf("aiswitch.exe", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // The rewritten shim passes all arguments through %* to the installed CLI.
                    Store.WriteAtomic(f, "@echo off\r\n\"" + cli + "\" %*\r\n");
                    steps.Add(L.F("Yangilandi: {0}", f));
                }
            }
            return steps;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SendMessageTimeout(IntPtr h, int msg, IntPtr w, string l, int flags, int timeout, out IntPtr result);
        private static void Broadcast()
        {
            // Sends WM_SETTINGCHANGE for "Environment" with a 3000 ms timeout so that programs
            // listening for it reload the environment; any error is ignored.
            try { SendMessageTimeout(new IntPtr(0xffff), 0x001A /*WM_SETTINGCHANGE*/, IntPtr.Zero, "Environment", 2, 3000, out _); }
            catch { }
        }

        // The user's PATH is read raw (with %VAR% unexpanded) and written back with its own value kind.
        private static string RawPath(RegistryKey k) { return k.GetValue("Path", "", RegistryValueOptions.DoNotExpandEnvironmentNames) as string ?? ""; }
        private static RegistryValueKind PathKind(RegistryKey k)
        {
            // A new Path value defaults to ExpandString so %VAR% entries keep working; an existing
            // value keeps its own kind.
            try { return k.GetValueNames().Contains("Path") ? k.GetValueKind("Path") : RegistryValueKind.ExpandString; }
            catch { return RegistryValueKind.ExpandString; }
        }

        public static bool AddToPath(string dir)
        {
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey("Environment"))
            {
                string path = RawPath(k);
                string[] parts = path.Split(';');
                // Entries are expanded before comparing, so a %LOCALAPPDATA%-based entry matches
                // the expanded folder and is not added twice.
                if (parts.Any(p => p.Trim() != "" && SameDir(Environment.ExpandEnvironmentVariables(p.Trim()), dir))) return false;
                // Appends at the end and keeps a trailing-semicolon style: "A;B" becomes
                // "A;B;dir", "A;B;" becomes "A;B;dir;", and an empty PATH becomes just dir.
                string next = path.Trim() == "" ? dir : (path.EndsWith(";") ? path + dir + ";" : path + ";" + dir);
                k.SetValue("Path", next, PathKind(k)); // ← xuddi shundayligicha qaytaradi (ExpandString)
            }
            Broadcast();
            return true;
        }

        public static bool RemoveFromPath(string dir)
        {
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey("Environment"))
            {
                string path = RawPath(k);
                var parts = path.Split(';').ToList();
                // Every matching entry is removed, duplicates and %VAR% forms included; empty
                // segments stay, so the rest of the string is unchanged.
                int i = parts.FindIndex(p => p.Trim() != "" && SameDir(Environment.ExpandEnvironmentVariables(p.Trim()), dir));
                // When the folder is not listed, nothing is written or broadcast.
                if (i < 0) return false;
                while (i >= 0) { parts.RemoveAt(i); i = parts.FindIndex(p => p.Trim() != "" && SameDir(Environment.ExpandEnvironmentVariables(p.Trim()), dir)); }
                k.SetValue("Path", string.Join(";", parts), PathKind(k));
            }
            Broadcast();
            return true;
        }

        // ---- Shortcuts (.lnk) ----------------------------------------------------
        private static void MakeShortcut(string lnk, string target, string workDir)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(lnk));
            // WScript.Shell is used through late binding, so each shortcut property is set by name
            // with InvokeMember.
            Type t = Type.GetTypeFromProgID("WScript.Shell");
            object shell = Activator.CreateInstance(t);
            try
            {
                object sc = t.InvokeMember("CreateShortcut", BindingFlags.InvokeMethod, null, shell, new object[] { lnk });
                Type st = sc.GetType();
                st.InvokeMember("TargetPath", BindingFlags.SetProperty, null, sc, new object[] { target });
                st.InvokeMember("WorkingDirectory", BindingFlags.SetProperty, null, sc, new object[] { workDir });
                // Icon index 0 of the target exe, the same form as DisplayIcon in the uninstall
                // key.
                st.InvokeMember("IconLocation", BindingFlags.SetProperty, null, sc, new object[] { target + ",0" });
                st.InvokeMember("Description", BindingFlags.SetProperty, null, sc, new object[] { L.T("AI limitlari monitori va ish/shaxsiy akkauntlar boshqaruvi") });
                st.InvokeMember("Save", BindingFlags.InvokeMethod, null, sc, null);
                Marshal.FinalReleaseComObject(sc);
            }
            finally { Marshal.FinalReleaseComObject(shell); }
        }

        // ---- Delete ---------------------------------------------------------------
        // removeData: true - the data folder is deleted too; false - saved logins and
        // settings stay, only the program is removed.

        public static List<string> Uninstall(bool removeData)
        {
            if (Sys.Packaged) throw new InvalidOperationException(StoreManaged);
            var steps = new List<string>();
            // A redirected install folder leaves hooks, autostart and shims as they are, as
            // Install does.
            bool redirected = Environment.GetEnvironmentVariable("AI_SWITCH_INSTALL_DIR") != null;

            // Other copies from the install folder are asked to exit before their files and
            // settings are removed.
            StopRunning();

            // Unlike in Install, an error from PatchSettings here is caught and reported as a
            // step.
            if (!redirected && ClaudeHooksInstalled())
                try { ClaudeProvider.PatchSettings(false, Sys.CliPath); steps.Add(L.T("Claude Code sozlamalaridan status line va hook olib tashlandi (zaxira olingan).")); }
                catch (Exception ex) { steps.Add(L.F("Claude sozlamalari o'zgarmadi: {0}", ex.Message)); }
            if (!redirected) try { Autostart.Set(false, ""); } catch { }
            License.CleanupTrial();

            // Both the Start menu and desktop folders are checked, whatever was created at
            // install; missing or locked shortcuts are skipped.
            foreach (string folder in ShortcutDirs(true))
            {
                string lnk = Path.Combine(folder, AppName + ".lnk");
                try { if (File.Exists(lnk)) File.Delete(lnk); } catch { }
            }

            // The PATH entry and uninstall key are removed even for a redirected install;
            // DeleteSubKeyTree with false tolerates an absent key.
            RemoveFromPath(InstallDir);
            try { Registry.CurrentUser.DeleteSubKeyTree(UninstallKey, false); } catch { }

            if (!redirected)
            {
                foreach (string name in new[] { "aiswitch.cmd", "claude-switch.cmd" })
                {
                    string f = Path.Combine(ShimDir, name), cur = Store.ReadText(f);
                    // Same test Install uses to repoint shims, so only launchers that call
                    // aiswitch.exe are deleted.
                    if (cur != null && cur.IndexOf("aiswitch.exe", StringComparison.OrdinalIgnoreCase) >= 0) try { File.Delete(f); } catch { }
                }
            }
            steps.Add(L.T("Yorliqlar, PATH yozuvi va \"Ilovalar\" ro'yxatidagi yozuv olib tashlandi."));

            if (removeData)
            {
                // The data folder is removed recursively; a failure becomes a step message instead
                // of an exception.
                try { Directory.Delete(Store.Home, true); steps.Add(L.F("Saqlangan login'lar va sozlamalar o'chirildi: {0}", Store.Home)); }
                catch (Exception ex) { steps.Add(L.F("Ma'lumot papkasi o'chmadi: {0}", ex.Message)); }
            }
            else steps.Add(L.F("Saqlangan login'lar joyida qoldi: {0} (qayta o'rnatsangiz tiklanadi).", Store.Home));

            // A running installed exe cannot delete its own folder: a helper cmd process
            // removes it a few seconds after this process exits.
            string installed = InstallDir;
            if (Directory.Exists(installed))
            {
                // When this process runs from the folder, deletion is left to cmd: ping -n 4 waits
                // about three seconds, giving this process time to exit before rmdir runs.
                if (RunningInstalled)
                {
                    var psi = new ProcessStartInfo(Environment.GetEnvironmentVariable("ComSpec") ?? "cmd.exe",
                        "/d /c ping -n 4 127.0.0.1 >nul & rmdir /s /q \"" + installed + "\"")
                    { CreateNoWindow = true, UseShellExecute = false, WorkingDirectory = Path.GetTempPath() };
                    // The helper starts in the temp folder, so its working directory does not hold
                    // the install folder open.
                    Process.Start(psi);
                }
                else { StopRunning(); try { Directory.Delete(installed, true); } catch { } }
                // This step is added whether the folder was deleted now, scheduled for deletion or
                // failed silently.
                steps.Add(L.F("Dastur papkasi o'chiriladi: {0}", installed));
            }
            return steps;
        }
    }
}
