/*
 * Removes orphaned temporary login folders under Store.Home\tmp and stale temporary files next to
 * stored secrets. A worker calls Hold to keep an exclusively opened, delete-on-close marker in its
 * folder. Run, under a Store.Guard lock, counts a prefixed folder as orphaned when it is older
 * than two minutes and its marker is missing or can be opened. Before deleting such a folder,
 * Sweep saves any login it holds to a backup, unless the refresh token matches the live login or a
 * saved profile. Leftovers then deletes files matching the temporary-name pattern that are older
 * than ten minutes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Threading;

namespace AISwitch {
    /// <summary>
    /// Store.Home\tmp ichidagi yetim vaqtinchalik papkalarni va secret'lar yonida
    /// qolib ketgan fayllarni tozalash.
    /// </summary>
    internal static class TmpSweep {
        /// <summary>
        /// Only folders whose names start with one of these, ignoring case, are ever considered.
        /// </summary>
        private static readonly string[] Prefixes = { "login-", "live-", "refresh-", "codex-login-" };
        private const string Marker = ".inuse";
        private const int FreshSeconds = 120;
        /// <summary>
        /// This is the age limit, in minutes, for leftover files, and also the number of delete
        /// attempts in DeleteDir: 10 tries with 100 ms pauses.
        /// </summary>
        private const int LeftoverMinutes = 10;

        /// <summary>
        /// Papkani band deb belgilash — tozalovchi ishlayotgan boshqa jarayonning
        /// papkasini o'chirib yubormasligi uchun.
        /// </summary>
        public static IDisposable Hold(string dir) {
            // While the returned stream stays open, FileShare.None makes Stale's open attempt
            // fail; disposing the stream deletes the marker. If the marker cannot be created, a
            // no-op disposable keeps callers' using blocks working, but the folder then has no
            // marker and counts as orphaned after 120 s.
            try { return new FileStream(Path.Combine(dir, Marker), FileMode.Create, FileAccess.ReadWrite, FileShare.None, 1, FileOptions.DeleteOnClose); }
            catch { return new Nothing(); }
        }

        /// <summary>
        /// Eskirgan papkalarni topib o'chiradi, so'ng qolib ketgan fayllarni tozalaydi.
        /// </summary>
        public static int Run() {
            int n = 0;
            try {
                // Any exception from taking the guard, or from anything else outside the
                // per-folder try, is swallowed, and the call returns the count reached so far.
                using (IDisposable lk = Store.Guard("Sweep." + Store.HomeKey, 0)) {
                    string root = Path.Combine(Store.Home, "tmp");
                    if (Directory.Exists(root))
                        foreach (string dir in Directory.GetDirectories(root)) {
                            try {
                                // A failure in one folder is logged and the loop moves on; n
                                // counts only folders actually swept.
                                if (Stale(dir)) { Sweep(dir); n++; }
                            } catch (Exception ex) {
                                Store.Log("store.log", "tmp: " + Path.GetFileName(dir) + " tozalanmadi - " + ex.Message);
                            }
                        }
                    Leftovers();
                }
            } catch { }
            return n;
        }

        private static bool Stale(string dir) {
            string name = Path.GetFileName(dir);
            bool ours = false;
            foreach (string p in Prefixes)
                if (name.StartsWith(p, StringComparison.OrdinalIgnoreCase)) { ours = true; break; }
            // Folders without a known prefix are never touched.
            if (!ours) return false;
            // Yangi yaratilgan papka — marker hali qo'yilmagan bo'lishi mumkin.
            if ((DateTime.UtcNow - Directory.GetCreationTimeUtc(dir)).TotalSeconds < FreshSeconds) return false;

            // .inuse yo'q = papkani yaratgan, lekin tozalab ulgurmagan oqim
            string mine = Path.Combine(dir, Marker);
            if (!File.Exists(mine)) return true;

            try {
                // The marker can be opened exclusively only when no holder's stream is open. A
                // sharing violation (IOException) or a denied access means the folder is in use.
                using (new FileStream(mine, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
                return true;   // hech kim tutib turmayapti — yetim
            } catch (FileNotFoundException) { return true; }
            catch (IOException) { return false; }
            catch (UnauthorizedAccessException) { return false; }
        }

        private static void Sweep(string dir) {
            string name = Path.GetFileName(dir);
            // If .credentials.json has text, the folder is handled as "claude" and auth.json is
            // ignored; if neither has text, nothing is backed up.
            string credText = Store.ReadText(Path.Combine(dir, ".credentials.json"));
            string authText = Store.ReadText(Path.Combine(dir, "auth.json"));

            string pid = null, rt = null;
            JObj backup = null;
            if (!string.IsNullOrEmpty(credText)) {
                pid = "claude";
                rt = ClaudeToken(credText);
                backup = new JObj();
                backup["credentials"] = credText;
                string acct = null;
                try {
                    string cj = Store.ReadText(Path.Combine(dir, ".claude.json"));
                    // The raw oauthAccount value from .claude.json is stored as is; it stays null
                    // when that file or field is absent or unreadable.
                    JSpan s = cj == null ? null : Json.Span(cj, "oauthAccount", false);
                    if (s != null) acct = s.Value;
                } catch { }
                backup["oauthAccount"] = acct;
            } else if (!string.IsNullOrEmpty(authText)) {
                pid = "codex";
                rt = CodexProvider.Parse(authText, null).RefreshToken;
                backup = new JObj();
                backup["auth"] = authText;
            }

            // Refresh token hech qayerda saqlanmagan bo'lsa — login zaxiraga olinadi.
            string saved = null;
            // An empty token, or one found neither in the live login nor in any saved profile,
            // triggers a backup. A codex folder whose token equals a saved profile's is simply
            // deleted.
            if (backup != null && (string.IsNullOrEmpty(rt) || !Known(pid, rt))) {
                backup["from"] = name;
                saved = Store.Backup(pid, backup, "tmp");
            }

            // Deletion comes only after the backup. If Store.Backup throws, the folder survives
            // and Run logs the error.
            DeleteDir(dir);
            Store.Log("store.log", "tmp: " + name + " tozalandi" + (saved != null ? " (login zaxiraga olindi: " + Path.GetFileName(saved) + ")" : ""));
        }

        /// <summary>Claude'ning refresh token'i.</summary>
        private static string ClaudeToken(string credText) {
            JObj root = Json.TryParseObj(credText);
            JObj oa = root == null ? null : root.Obj("claudeAiOauth");
            // Returns null when the text does not parse or has no claudeAiOauth object.
            return oa == null ? null : oa.Str("refreshToken");
        }

        private static bool Known(string pid, string rt) {
            bool claude = pid == "claude";
            try {
                string live = claude ? ClaudeProvider.ReadLive(null).RefreshToken
                                     : CodexProvider.ReadLive(null).RefreshToken;
                if (live == rt) return true;
            } catch { }
            Index idx;
            // If the index cannot load, the token counts as unknown, so the login is backed up.
            try { idx = Index.Load(); } catch { return false; }
            foreach (string name in idx.Names(pid)) {
                try {
                    JObj p = Store.ReadProfile(pid, name);
                    // A profile that cannot be read or parsed is skipped rather than counted as a
                    // match.
                    string other = claude ? ClaudeToken(p.Str("credentials"))
                                          : CodexProvider.Parse(p.Str("auth"), null).RefreshToken;
                    if (other == rt) return true;
                } catch { }
            }
            return false;
        }

        private static void DeleteDir(string dir) {
            for (int i = 0; i < LeftoverMinutes; i++) {
                try { Directory.Delete(dir, true); }
                catch (DirectoryNotFoundException) { return; }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
                if (!Directory.Exists(dir)) return;
                Thread.Sleep(100);
            }
            // Reached after 10 failed attempts; Run catches this and logs it for the folder.
            throw new IOException(L.F("Papkani o'chirib bo'lmadi: {0}", dir));
        }

        /// <summary>Secret'larimiz turgan joylardagi qolib ketgan fayllar.</summary>
        private static void Leftovers() {
            List<string> dirs = new List<string>();
            // Everything is collected under one try: if a lookup throws, the folders gathered so
            // far are still scanned.
            try {
                ClaudePaths cp = ClaudeProvider.Paths(null);
                dirs.Add(cp.ConfigDir);
                dirs.Add(Path.GetDirectoryName(cp.Global));
                dirs.Add(CodexProvider.Home);
                dirs.Add(Store.Home);
                foreach (string sub in new[] { "providers", "backups", "usage" }) {
                    string d = Path.Combine(Store.Home, sub);
                    if (Directory.Exists(d)) dirs.AddRange(Directory.GetDirectories(d));
                }
            } catch { }

            foreach (string d in dirs) {
                try {
                    if (string.IsNullOrEmpty(d) || !Directory.Exists(d)) continue;
                    // Only names matching the .*.ais-???????? pattern in the top level of each
                    // folder are considered.
                    foreach (string f in Directory.GetFiles(d, ".*.ais-????????")) {
                        try {
                            // Files written in the last 10 minutes are skipped so that in-progress
                            // writes are not removed.
                            if ((DateTime.UtcNow - File.GetLastWriteTimeUtc(f)).TotalMinutes < LeftoverMinutes) continue;
                            File.Delete(f);
                            Store.Log("store.log", "tmp: qolib ketgan fayl o'chirildi - " + f);
                        } catch { }
                    }
                } catch { }
            }
        }

        private sealed class Nothing : IDisposable {
            public void Dispose() { }
        }
    }
}
