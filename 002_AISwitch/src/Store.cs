/*
 * The data home (~\.ai-switch, or AI_SWITCH_HOME in sandbox mode) and the file primitives every
 * store goes through: reads that tolerate writers, atomic writes through a temp file beside the
 * target, never-throwing logs, named locks across processes, DPAPI for secrets, and the encrypted
 * saved logins under providers\<pid>\<name>.dat with their backups.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace AISwitch
{
    internal static class Store
    {
        /// <summary>The entropy of every saved login and backup blob.</summary>
        private static readonly byte[] ProfileEntropy = Encoding.UTF8.GetBytes("ai-switch/profile/v1");
        private const int ProfileVersion = 1;
        private const long LogMaxBytes = 1 << 20;

        public static readonly Encoding Utf8 = new UTF8Encoding(false);

        public static string UserProfile { get { return Environment.GetFolderPath(Environment.SpecialFolder.UserProfile); } }

        public static string Home
        {
            get
            {
                var h = Environment.GetEnvironmentVariable("AI_SWITCH_HOME");
                return string.IsNullOrEmpty(h) ? Path.Combine(UserProfile, ".ai-switch") : h;
            }
        }

        /// <summary>A short hash of the home path, so two data folders never share a lock.</summary>
        public static string HomeKey
        {
            get
            {
                using (var sha = SHA1.Create())
                {
                    var b = sha.ComputeHash(Utf8.GetBytes(Home.ToLowerInvariant()));
                    return BitConverter.ToString(b, 0, 6).Replace("-", "").ToLowerInvariant();
                }
            }
        }

        public static bool Offline { get { return !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("AI_SWITCH_OFFLINE")); } }

        /// <summary>A folder under Home, created when missing.</summary>
        public static string Dir(params string[] parts)
        {
            var all = new string[parts.Length + 1];
            all[0] = Home;
            parts.CopyTo(all, 1);
            var d = Path.Combine(all);
            Directory.CreateDirectory(d);
            return d;
        }

        /// <summary>The whole file as text, or null when it does not exist.</summary>
        public static string ReadText(string path)
        {
            for (int i = 0; ; i++)
            {
                try
                {
                    using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                    using (var r = new StreamReader(fs, Utf8, true))
                        return r.ReadToEnd();
                }
                catch (FileNotFoundException) { return null; }
                catch (DirectoryNotFoundException) { return null; }
                catch (IOException e)
                {
                    if (i >= 4) throw new IOException(L.F("Faylni o'qib bo'lmadi: {0}", path), e);
                    Thread.Sleep(50);
                }
            }
        }

        /// <summary>
        /// Writes a temp file .&lt;name&gt;.ais-XXXXXXXX in the target's folder and then puts it in
        /// place, so a reader sees either the old or the new text. TmpSweep removes leftovers.
        /// </summary>
        public static void WriteAtomic(string path, string text)
        {
            var dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            var tmp = Path.Combine(dir, "." + Path.GetFileName(path) + ".ais-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            try
            {
                File.WriteAllText(tmp, text ?? "", Utf8);
                for (int i = 0; ; i++)
                {
                    try
                    {
                        if (File.Exists(path)) File.Replace(tmp, path, null);
                        else File.Move(tmp, path);
                        return;
                    }
                    catch (IOException) when (i < 4) { Thread.Sleep(100); }
                    catch (UnauthorizedAccessException) when (i < 4) { Thread.Sleep(100); }
                }
            }
            catch (Exception e)
            {
                try { File.Delete(tmp); } catch { }
                throw new IOException(L.F("Faylga yozib bo'lmadi (band bo'lishi mumkin): {0}", path), e);
            }
        }

        /// <summary>Appends a stamped line to logs\&lt;file&gt;. Never throws.</summary>
        public static void Log(string file, string line)
        {
            try
            {
                var path = Path.Combine(Dir("logs"), file);
                var fi = new FileInfo(path);
                if (fi.Exists && fi.Length > LogMaxBytes)
                {
                    var old = Path.Combine(fi.DirectoryName, Path.GetFileNameWithoutExtension(file) + "-old" + fi.Extension);
                    File.Delete(old);
                    File.Move(path, old);
                }
                File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + " " + line + Environment.NewLine, Utf8);
            }
            catch { }
        }

        /// <summary>
        /// A named lock shared by every process of this home; Dispose releases it. A timeout of 0
        /// tries once. A lock left by a process that died counts as free.
        /// </summary>
        public static IDisposable Guard(string name, int timeoutMs)
        {
            var m = new Mutex(false, Sys.InstanceName("Guard." + name));
            bool got;
            try { got = m.WaitOne(timeoutMs); }
            catch (AbandonedMutexException) { got = true; }
            if (!got)
            {
                m.Dispose();
                throw new TimeoutException(L.F("Boshqa amal tugashini kutib bo'lmadi ({0} s).", timeoutMs / 1000));
            }
            return new Held(m);
        }

        private sealed class Held : IDisposable
        {
            private Mutex m;
            public Held(Mutex m) { this.m = m; }
            public void Dispose()
            {
                var x = Interlocked.Exchange(ref m, null);
                if (x == null) return;
                try { x.ReleaseMutex(); } catch { }
                x.Dispose();
            }
        }

        public static string Protect(string plain) { return Protect(plain, null); }

        /// <summary>DPAPI for the current user; the result is base64 text.</summary>
        public static string Protect(string plain, byte[] entropy)
        {
            return Convert.ToBase64String(ProtectedData.Protect(Utf8.GetBytes(plain), entropy, DataProtectionScope.CurrentUser));
        }

        public static string Unprotect(string blob) { return Unprotect(blob, null); }

        /// <summary>Throws when the blob is not one of this user's.</summary>
        public static string Unprotect(string blob, byte[] entropy)
        {
            return Utf8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(blob.Trim()), entropy, DataProtectionScope.CurrentUser));
        }

        private static string ProfilePath(string pid, string name)
        {
            return Path.Combine(Home, "providers", pid, name + ".dat");
        }

        public static JObj ReadProfile(string pid, string name)
        {
            AssertName(name);
            var blob = ReadText(ProfilePath(pid, name));
            if (blob == null) throw new FileNotFoundException(L.F("Profil fayli yo'q: {0}", name));
            JObj p;
            try { p = Json.ParseObj(Unprotect(blob, ProfileEntropy)); }
            catch (Exception e) { throw new InvalidOperationException(L.F("Profilni ochib bo'lmadi ({0}): {1}", name, e.Message), e); }
            if (p == null) throw new InvalidOperationException(L.F("Profilni ochib bo'lmadi ({0}): {1}", name, L.T("fayl buzilgan")));
            var v = p.Num("v");
            if (v != null && v.Value > ProfileVersion)
                throw new InvalidOperationException(L.F("'{0}' profili AI Switch'ning yangiroq versiyasida saqlangan. Ilovani yangilang.", name));
            return p;
        }

        public static void WriteProfile(string pid, string name, JObj profile)
        {
            AssertName(name);
            WriteAtomic(ProfilePath(pid, name), Protect(Json.Write(profile, false), ProfileEntropy));
        }

        /// <summary>No error when there is no file.</summary>
        public static void DeleteProfile(string pid, string name)
        {
            AssertName(name);
            var p = ProfilePath(pid, name);
            if (File.Exists(p)) File.Delete(p);
        }

        public static bool ValidName(string name) { return Contexts.ValidName(name); }

        public static void AssertName(string name)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException(L.T("Akkaunt nomini yozing, masalan: A"));
            if (!ValidName(name)) throw new ArgumentException(L.F("Nom faqat lotin harf, raqam, _ . - dan iborat bo'lsin (32 belgigacha): {0}", name));
        }

        public static string Backup(string pid, JObj data) { return Backup(pid, data, null); }

        /// <summary>An encrypted copy of a login about to be lost; returns its full path.</summary>
        public static string Backup(string pid, JObj data, string tag)
        {
            var name = DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + (string.IsNullOrEmpty(tag) ? "" : "-" + tag) + ".dat";
            var path = Path.Combine(Dir("backups", pid), name);
            WriteAtomic(path, Protect(Json.Write(data, false), ProfileEntropy));
            return path;
        }

        /// <summary>Sets a damaged file aside as &lt;path&gt;.bad before it is rewritten.</summary>
        public static void KeepBad(string path)
        {
            try { File.Copy(path, path + ".bad", true); } catch { }
        }
    }
}
