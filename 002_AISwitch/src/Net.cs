/*
 * Provides the HTTP and operating-system helpers the rest of the program calls. Http sends GET and
 * JSON POST requests with a shared user agent and turns every failure into HttpError with the
 * status code, or 0 when no response arrived. In a sandboxed run, Fake can replace a response with
 * a file named by an environment variable. Sys finds executables on PATH and builds start
 * information that runs batch files through cmd.exe only after a character check. It also removes
 * Claude-related variables from child environments, lists processes with their image paths, and
 * derives instance names and packaging state from AI_SWITCH_HOME and the MSIX runtime.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Linq;

namespace AISwitch
{
    // ---------------------------------------------------------------- HTTP

    class HttpError : Exception
    {
        /// <summary>
        /// Only PostJson fills Body, from the error response; Get leaves it null. Code 0 means no
        /// HTTP response was received.
        /// </summary>
        public int Code; public string Body;
        public HttpError(int code, string msg) : base(msg) { Code = code; }
    }

    static class Http
    {
        /// <summary>
        /// Drops the last dot-separated part of the version, so a version of the form x.y.z.w gives
        /// "ai-switch/x.y.z".
        /// </summary>
        public static readonly string Agent =
            "ai-switch/" + AppVersion.Current.Substring(0, AppVersion.Current.LastIndexOf('.'));

        /// <summary>
        /// The static constructor runs before any Http member is used, so the protocol flags are
        /// set before the first request. OR-ing keeps any protocols already enabled, and if the
        /// runtime rejects the combined value only TLS 1.2 is added.
        /// </summary>
        static Http()
        {
            // TLS 1.2 va 1.3 ni yoqish; 1.3 qo'llab-quvvatlanmasa - faqat TLS 1.2.
            try { ServicePointManager.SecurityProtocol |= (SecurityProtocolType)(3072 | 12288); }
            catch { ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12; }

        }

        // Sinov: soxta "API"ni muhit o'zgaruvchisidagi fayl (birinchi qator: HTTP NNN
        // - HttpError; aks holda JSON javob tanasi).
        public static bool Faked(string envName)
        {
            // Faking needs sandbox mode, meaning AI_SWITCH_HOME is set, and also a non-empty
            // variable, so a normal run ignores these variables.
            return Sys.Sandboxed && !string.IsNullOrEmpty(Environment.GetEnvironmentVariable(envName));
        }
        public static string Fake(string envName)
        {
            if (!Faked(envName)) return null;
            // The variable holds a file path, and the whole file is read on every call. A file
            // starting with "HTTP 429" throws HttpError with Code 429; any other content is
            // returned as the body.
            var body = File.ReadAllText(Environment.GetEnvironmentVariable(envName));
            var m = Regex.Match(body, "^\\s*HTTP (\\d{3})");
            if (m.Success) throw new HttpError(int.Parse(m.Groups[1].Value), m.Groups[1].Value + " (sinov)");
            return body;
        }

        public static string Get(string url, IDictionary<string, string> headers, int timeoutMs)
        {
            var req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "GET";
            // Timeout covers getting the response and ReadWriteTimeout covers reading the body;
            // both use the same value.
            req.Timeout = timeoutMs;
            req.ReadWriteTimeout = timeoutMs;
            req.UserAgent = Agent;
            req.Accept = "application/json";
            // HttpWebRequest rejects User-Agent set through its header collection, so a caller's
            // User-Agent is skipped and Agent is kept. Other headers are copied as given.
            if (headers != null)
                foreach (var kv in headers)
                    if (!string.Equals(kv.Key, "User-Agent", StringComparison.OrdinalIgnoreCase))
                        req.Headers[kv.Key] = kv.Value;
            try
            {
                // The body is always decoded as UTF-8, whatever charset the response declares.
                using (var resp = (HttpWebResponse)req.GetResponse())
                using (var sr = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
                    return sr.ReadToEnd();
            }
            catch (WebException e)
            {
                // An error status arrives as a WebException with a Response and becomes HttpError
                // with the code and status text. Timeouts and connection or name failures have no
                // response and become code 0.
                var resp = e.Response as HttpWebResponse;
                if (resp != null)
                    throw new HttpError((int)resp.StatusCode, ((int)resp.StatusCode) + " " + resp.StatusDescription);
                throw new HttpError(0, e.Message);
            }
        }

        // POST (JSON tana bilan). Qayta yo'naltirilmaydi (AllowAutoRedirect=false).
        // Xato bo'lsa HttpError - javob TANASI ham yetkaziladi.
        public static string PostJson(string url, string json, int timeoutMs)
        {
            var req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";
            req.Timeout = timeoutMs;
            req.ReadWriteTimeout = timeoutMs;
            req.UserAgent = Agent;
            req.Accept = "application/json";
            req.ContentType = "application/json; charset=utf-8";
            // A redirect response is returned or reported as it is; the request is not followed to
            // another URL.
            req.AllowAutoRedirect = false;
            // UTF8Encoding(false) adds no byte-order mark, so the body starts with the JSON text.
            // ContentLength is the byte count, not the character count.
            var data = new UTF8Encoding(false).GetBytes(json);
            req.ContentLength = data.Length;
            try
            {
                using (var stream = req.GetRequestStream()) stream.Write(data, 0, data.Length);
                using (var resp = (HttpWebResponse)req.GetResponse())
                using (var sr = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
                    return sr.ReadToEnd();
            }
            catch (WebException e)
            {
                var resp = e.Response as HttpWebResponse;
                if (resp == null) throw new HttpError(0, e.Message);
                string body = null;
                // Reading the error body is best effort: if it fails, Body stays null and the
                // status is still reported.
                try { using (var sr = new StreamReader(resp.GetResponseStream(), Encoding.UTF8)) body = sr.ReadToEnd(); } catch { }
                throw new HttpError((int)resp.StatusCode, ((int)resp.StatusCode) + " " + resp.StatusDescription) { Body = body };
            }
        }
    }

    // ---------------------------------------------------------------- Sys

    static class Sys
    {
        public const string GuiExe = "AI Switch.exe";
        public const string GuiProcess = "AI Switch";
        public const string CliExe = "aiswitch.exe";

        // PATH bo'ylab tezkor qidiruv
        public static string Which(string name)
        {
            // With PATHEXT ".COM;.EXE", Which("node") checks each PATH directory in order for
            // node.COM and then node.EXE, and returns the first file that exists. A name that
            // already has an extension is tried as is first, then with each extension appended.
            var exts = (Environment.GetEnvironmentVariable("PATHEXT") ?? ".COM;.EXE;.BAT;.CMD").Split(';');
            var have = exts.Where(e => e != "").ToList();
            var dirs = (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator);
            // Unix (mono): programs carry no extension, so "git.exe" is looked up as plain "git".
            if (Path.PathSeparator == ':') { name = Path.GetFileNameWithoutExtension(name); have = new List<string> { "" }; }
            foreach (var d0 in dirs)
            {
                // Entries are trimmed and stripped of surrounding quotes, and empty ones are
                // skipped. A directory that makes Path.Combine throw is ignored.
                var d = d0.Trim().Trim('"');
                if (d == "") continue;
                try
                {
                    var cand = Path.Combine(d, name);
                    if (Path.HasExtension(name) && File.Exists(cand)) return cand;
                    foreach (var e in have)
                        if (File.Exists(cand + e)) return cand + e;
                }
                catch { }
            }
            return null;
        }

        // Xavfsiz identifikator: harf/raqam, birinchi belgidan keyin '-' va '_' ham.
        public static bool SafeId(string s)
        {
            // Accepts 1 to 64 characters: ASCII letters and digits, plus '-' and '_' anywhere
            // except the first position. "a-b" passes; "-ab" and "a b" fail.
            if (string.IsNullOrEmpty(s) || s.Length > 64) return false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                bool ok = (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9');
                if (!ok && !(i > 0 && (c == '-' || c == '_'))) return false;
            }
            return true;
        }

        // cmd.exe'ga beriladigan parametrlar (.cmd yo'li kabi): belgilar whitelist'i.
        public static bool CmdSafe(string args)
        {
            // Only ASCII letters, digits and these punctuation characters pass, and null or empty
            // passes. This rejects characters cmd.exe treats specially, such as &, |, <, >, ^, %,
            // quotes and parentheses.
            string ok = " -_./:=,+@";
            foreach (char c in args ?? "")
                if (!((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9')) && ok.IndexOf(c) < 0)
                    return false;
            return true;
        }

        // .cmd/.bat yo'li cmd.exe orqali ishga tushiriladi: exe yo'li VA
        // parametrlar whitelist bilan tekshiriladi - aks holda ishga tushirmaydi.
        // Boshqa fayllar - oddiy exe sifatida.
        public static ProcessStartInfo Psi(string exe, string args)
        {
            // The extension check ignores case, so .CMD and .Bat also go through cmd.exe.
            string ext = Path.GetExtension(exe).ToLowerInvariant();
            if (ext == ".cmd" || ext == ".bat")
            {
                // A quote inside the path would close the quoted program name early, so such a
                // path is refused, as is any argument that fails CmdSafe.
                if (!CmdSafe(args) || exe.IndexOf('"') >= 0) throw new ArgumentException(L.T("Buyruq qatorida ruxsat etilmagan belgi bor - ishga tushirilmadi."));
                var cs = Environment.GetEnvironmentVariable("ComSpec") ?? "cmd.exe";
                // /d skips cmd.exe AutoRun commands, and /s with /c makes cmd.exe strip only the
                // outer quote pair. For a.cmd with args "run -v", the command line becomes /d /s
                // /c ""a.cmd" run -v".
                return new ProcessStartInfo(cs, "/d /s /c \"\"" + exe + "\" " + args + "\"");
            }
            // Any other file is started directly, with args passed unchanged.
            return new ProcessStartInfo(exe, args);
        }

        // Child agent environment'idan CLAUDE*/ANTHROPIC* o'zgaruvchilarini
        // olib tashlash. keepConfigDir: CLAUDE_CONFIG_DIR saqlanadi - agent
        // o'sha hisob papkasi bilan ishlaydi.
        public static void ScrubClaudeEnv(ProcessStartInfo psi, bool keepConfigDir)
        {
            // The keys are copied to a list first, because removing entries while enumerating the
            // live collection would break the enumeration. Matching uses upper-cased prefixes, so
            // lowercase names are removed too.
            var keys = psi.EnvironmentVariables.Keys.Cast<string>().ToList();
            foreach (var k in keys)
            {
                var u = k.ToUpperInvariant();
                if (u.StartsWith("CLAUDE") || u.StartsWith("ANTHROPIC"))
                {
                    if (keepConfigDir && u == "CLAUDE_CONFIG_DIR") continue;
                    psi.EnvironmentVariables.Remove(k);
                }
            }
        }

        // Argumentni buyruq qatori uchun qo'shtirnoqqa olish. Faqat ASCII
        // bo'shliq/tab va ichki qo'shtirnoqni hisobga oladi; qolgan barcha
        // belgilar - shu jumladan unicode bo'shliqlar - argumentning bir
        // qismi bo'lib qoladi.
        public static string Quote(string arg)
        {
            // Null or empty becomes a pair of quotes. Text with no space, tab or quote is returned
            // unchanged. Otherwise each inner quote gets a backslash and the whole text is wrapped
            // in quotes.
            if (string.IsNullOrEmpty(arg)) return "\"\"";
            if (arg.IndexOfAny(new char[] { ' ', '\t', '"' }) < 0) return arg;
            return "\"" + arg.Replace("\"", "\\\"") + "\"";
        }

        // ---- jarayon yo'llari - P/Invoke

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern IntPtr OpenProcess(int access, bool inherit, int pid);
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool QueryFullProcessImageName(IntPtr h, int flags, System.Text.StringBuilder name, ref int size);
        [DllImport("kernel32.dll")]
        static extern bool CloseHandle(IntPtr h);

        public static string ProcessPath(Process p)
        {
            // Limited query access is enough to read the image name. If the process cannot be
            // opened, the result is null.
            IntPtr h = OpenProcess(0x1000 /* PROCESS_QUERY_LIMITED_INFORMATION */, false, p.Id);
            if (h == IntPtr.Zero) return null;
            try
            {
                var sb = new System.Text.StringBuilder(1024);
                // size is in and out: it passes the buffer capacity and receives the number of
                // characters written, which sets the returned length. A path longer than the
                // buffer makes the call fail and return null.
                int size = sb.Capacity;
                return QueryFullProcessImageName(h, 0, sb, ref size) ? sb.ToString(0, size) : null;
            }
            finally { CloseHandle(h); }
        }

        public class Proc { public int Id; public string Path; }

        /// <summary>
        /// Each Process object is disposed after its id and path are read. An entry whose reading
        /// throws is skipped, and a failed enumeration returns an empty list.
        /// </summary>
        public static List<Proc> Processes(string name)
        {
            var list = new List<Proc>();
            Process[] ps;
            try { ps = Process.GetProcessesByName(name); }
            catch { return list; }
            foreach (var p in ps)
            {
                try
                {
                    try { list.Add(new Proc { Id = p.Id, Path = ProcessPath(p) }); }
                    catch { }
                }
                finally { p.Dispose(); }
            }
            return list;
        }

        /// <summary>
        /// True when at least one process with that name exists; enumeration errors report false.
        /// </summary>
        public static bool Running(string name)
        {
            try
            {
                var ps = Process.GetProcessesByName(name);
                foreach (var p in ps) p.Dispose();
                return ps.Length > 0;
            }
            catch { return false; }
        }

        /// <summary>
        /// Each name is checked in process, user and machine scope, and each scope where it is
        /// non-empty adds an entry such as "NAME (User)". Scopes that cannot be read are ignored.
        /// </summary>
        public static List<string> EnvSet(params string[] names)
        {
            var set = new List<string>();
            foreach (var n in names)
                foreach (var target in new[] { EnvironmentVariableTarget.Process, EnvironmentVariableTarget.User, EnvironmentVariableTarget.Machine })
                    try { if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable(n, target))) set.Add(n + " (" + target + ")"); } catch { }
            return set;
        }

        public static string ExeDir
        {
            // Directory of the program's own exe (under mono the main module is mono itself),
            // computed again on each access.
            get { return Path.GetDirectoryName(typeof(Sys).Assembly.Location); }
        }

        // AI_SWITCH_HOME berilganda global nomga (mutex/pipe) uning xeshi
        // qo'shiladi: sinov nusxasi haqiqiy nusxa bilan to'qnashmaydi.
        public static string InstanceName(string kind)
        {
            var h = Environment.GetEnvironmentVariable("AI_SWITCH_HOME");
            // The suffix is the lowercased home path's hash, printed as eight hex digits, so case
            // differences in the path give the same name. The Local\ prefix limits the kernel
            // object name to the current session.
            string suffix = string.IsNullOrEmpty(h) ? "" : "." + ((uint)h.ToLowerInvariant().GetHashCode()).ToString("x8");
            return "Local\\AISwitch." + kind + suffix;
        }

        // Sinov rejimi: AI_SWITCH_HOME berilgan
        public static bool Sandboxed { get { return !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("AI_SWITCH_HOME")); } }

        public static string GuiPath { get { return Path.Combine(ExeDir, GuiExe); } }
        public static string CliPath { get { return Path.Combine(ExeDir, CliExe); } }

        // MSIX (Store) paketi ichida ishlayaptimi. Sinov rejimida
        // AI_SWITCH_PACKAGED bilan almashtirish mumkin.
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        static extern int GetCurrentPackageFullName(ref int length, System.Text.StringBuilder name);
        /// <summary>
        /// -1 means not yet computed and 0 or 1 is the cached result, so the check runs once per
        /// process.
        /// </summary>
        static int packaged = -1;
        public static bool Packaged
        {
            get
            {
                if (packaged < 0)
                {
                    bool p;
                    // The override applies only in sandbox mode and only when the variable exists;
                    // "1" means packaged and any other value means not packaged.
                    if (Sandboxed && Environment.GetEnvironmentVariable("AI_SWITCH_PACKAGED") != null)
                        p = Environment.GetEnvironmentVariable("AI_SWITCH_PACKAGED") == "1";
                    else
                        try { int n = 0; p = GetCurrentPackageFullName(ref n, null) != 15700 /* NO_PACKAGE */; }
                        catch { p = false; }
                    packaged = p ? 1 : 0;
                }
                return packaged == 1;
            }
        }

        // Agent CLI ishga tushirish manzili: MSIX'da WindowsApps alias'i
        // (mavjud bo'lsa), aks holda exe yonidagi CLI.
        public static string CliLaunchPath
        {
            get
            {
                // A packaged run whose alias file is missing also falls back to the CLI next to
                // the executable.
                if (!Packaged) return CliPath;
                string alias = PackageAliasPath;
                return File.Exists(alias) ? alias : CliPath;
            }
        }
        public static string PackageAliasPath
        {
            // The alias is looked up under local application data in Microsoft\WindowsApps.
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "Microsoft", "WindowsApps", CliExe); }
        }
        public static bool IsOwnCli(string path)
        {
            // Compares full paths without regard to case, so relative or differently cased forms
            // of the same path match. A path that cannot be resolved compares as different instead
            // of throwing.
            Func<string, string, bool> same = delegate(string a, string b) {
                try { return string.Equals(Path.GetFullPath(a), Path.GetFullPath(b), StringComparison.OrdinalIgnoreCase); }
                catch { return false; }
            };
            // The package alias counts as the program's own CLI only in a packaged run.
            return same(path, CliPath) || (Packaged && same(path, PackageAliasPath));
        }
    }
}
