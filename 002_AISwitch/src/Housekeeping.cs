/*
 * Runs the background cleanup steps in order: the tmp-folder sweep, backup pruning, a one-time
 * scrub of legacy files, and installer cleanup, which runs only when the program is running
 * installed. RunThrottled limits this to at most once per 10 minutes per process. Each later step
 * has its own catch, so a failure in one does not stop the others.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AISwitch {
    /// <summary>
    /// Fon tozalash. Har buyruqda chaqiriladi, lekin 10 daqiqada bir marta ishlaydi.
    /// </summary>
    internal static class Housekeeping {
        /// <summary>
        /// Held only in memory, so every new process runs the cleanup on its first throttled call.
        /// </summary>
        private static DateTime lastRun = DateTime.MinValue;

        /// <summary>Zaxira shuncha kundan keyin o'chadi.</summary>
        public const int BackupKeepDays = 60;
        public const int BackupKeepCount = 50;

        public static void RunThrottled() {
            // The stamp is set before Run, so calls within the next 10 minutes are skipped even if
            // a step fails. For example, a run at minute 0 means a call at minute 9 returns and a
            // call at minute 10 runs.
            if ((DateTime.UtcNow - lastRun).TotalMinutes < 10) return;
            lastRun = DateTime.UtcNow;
            Run();
        }

        public static void Run() {
            TmpSweep.Run();
            try { PurgeBackups(); } catch { }
            try { ScrubLegacy(); } catch { }
            try { if (Installer.RunningInstalled) Installer.CleanOld(); } catch { }
        }

        /// <summary>
        /// Zaxirani eskirgani (kunlar bo'yicha) va ortig'i (soni bo'yicha) bilan o'chirish.
        /// </summary>
        public static int PurgeBackups() {
            int n = 0;
            string root = Path.Combine(Store.Home, "backups");
            if (!Directory.Exists(root)) return 0;

            foreach (string provDir in Directory.GetDirectories(root)) {
                // Newest first, so i is each file's rank within its provider folder.
                List<FileInfo> files = new DirectoryInfo(provDir).GetFiles("*.dat")
                    .OrderByDescending(f => f.LastWriteTimeUtc).ToList();
                for (int i = 0; i < files.Count; i++) {
                    bool old = (DateTime.UtcNow - files[i].LastWriteTimeUtc).TotalDays > BackupKeepDays;
                    // A file is kept only if it is both recent and among the newest 50. With 53
                    // recent files, ranks 50 to 52 are deleted, and a 70-day-old file at rank 3 is
                    // deleted too.
                    if (!old && i < BackupKeepCount) continue;
                    try {
                        files[i].Delete();
                        n++;
                        Store.Log("store.log", "zaxira o'chirildi (" + (old ? "eskirgan" : "soni ko'p") + "): " + Path.GetFileName(provDir) + "\\" + files[i].Name);
                    } catch { }
                }
            }
            // This is the total across all provider folders; it is 0 when there is no backups
            // folder.
            return n;
        }

        /// <summary>Eski oqimning iz-qoldiqlarini bir marta tozalash.</summary>
        public static bool ScrubLegacy() {
            string logs = Path.Combine(Store.Home, "logs");
            string marker = Path.Combine(logs, ".scrub1");
            // The marker is written only after the steps succeed. If creating it throws, Run
            // swallows the error and the scrub repeats on a later run.
            if (File.Exists(marker)) return false;

            foreach (string old in new[] { "limits.log", "limits-old.log" }) {
                try { File.Delete(Path.Combine(logs, old)); } catch { }
            }
            try {
                string p = Path.Combine(Store.Home, "events", "claude-last-limit.json");
                JObj o = Json.TryParseObj(Store.ReadText(p));
                // The file is rewritten only when a "message" field was present and removed.
                if (o != null && o.Has("message")) { o.Remove("message"); Store.WriteAtomic(p, Json.Write(o, true)); }
            } catch { }

            Directory.CreateDirectory(logs);
            File.WriteAllText(marker, DateTime.Now.ToString("s"));
            return true;
        }
    }
}
