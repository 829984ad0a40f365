// Test helper: a throwaway data home and tool folders, and a run of aiswitch's own entry point
// with captured output. Tests that use it share the "Sandbox" collection, so they never run at
// the same time as each other.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using Xunit;

namespace AISwitch.Tests
{
    [CollectionDefinition("Sandbox", DisableParallelization = true)]
    public class SandboxCollection { }

    public sealed class Sandbox : IDisposable
    {
        public static readonly string Repo = FindRepo();
        public readonly string Root = Path.Combine(Path.GetTempPath(), "ais-test-" + Guid.NewGuid().ToString("N").Substring(0, 8));
        readonly Dictionary<string, string> saved = new Dictionary<string, string>();

        public string Home { get { return Path.Combine(Root, "home"); } }

        // Every HTTP request of a test goes to a closed local port, so none reaches a network
        // host; loopback stays direct (the webhook listeners).
        static Sandbox() { WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:9", true); }

        public Sandbox()
        {
            Directory.CreateDirectory(Root);
            Env("AI_SWITCH_HOME", Home);
            Env("CODEX_HOME", Path.Combine(Root, "codex"));
            Env("CLAUDE_CONFIG_DIR", Path.Combine(Root, "claude"));
            Env("GH_CONFIG_DIR", Path.Combine(Root, "gh"));
            Env("AI_SWITCH_LANG", "en");
            Env("AI_SWITCH_OFFLINE", null);
            L.Set("en");
        }

        /// <summary>Sets a variable for this test; Dispose puts the old value back.</summary>
        public void Env(string name, string value)
        {
            if (!saved.ContainsKey(name)) saved[name] = Environment.GetEnvironmentVariable(name);
            Environment.SetEnvironmentVariable(name, value);
        }

        public static string Stub(string name) { return Path.Combine(Repo, "stubs", name); }

        /// <summary>Runs aiswitch as the exe does; returns the exit code and what it printed.
        /// Main sets Console.OutputEncoding, which under mono opens a new writer on file
        /// descriptor 1, so for the run fd 1 also points at a file, read after it. stdin goes to
        /// fd 0 the same way, where statusline, hook and child programs read it.</summary>
        public int Run(out string output, string stdin, params string[] args)
        {
            return Run(out output, stdin, () => (int)typeof(Cli).Assembly.EntryPoint.Invoke(null, new object[] { args }));
        }

        /// <summary>The same for another entry point (an installed copy's).</summary>
        public int Run(out string output, string stdin, Func<int> main)
        {
            var o = Console.Out; var e = Console.Error; var i = Console.In;
            var w = new StringWriter();
            var file = Path.Combine(Root, "stdout.txt");
            o.Flush();
            int keep = dup(1), keepIn = dup(0);
            using (var fs = File.Create(file)) dup2(fs.SafeFileHandle.DangerousGetHandle().ToInt32(), 1);
            File.WriteAllText(file + ".in", stdin ?? "");
            using (var fs = File.OpenRead(file + ".in")) dup2(fs.SafeFileHandle.DangerousGetHandle().ToInt32(), 0);
            Console.SetOut(w); Console.SetError(w); Console.SetIn(new StringReader(stdin ?? ""));
            try { return main(); }
            finally
            {
                Console.Out.Flush(); dup2(keep, 1); close(keep); dup2(keepIn, 0); close(keepIn);
                Console.SetOut(o); Console.SetError(e); Console.SetIn(i); output = w.ToString() + File.ReadAllText(file);
            }
        }

        [DllImport("libc")] static extern int dup(int fd);
        [DllImport("libc")] static extern int dup2(int fd, int to);
        [DllImport("libc")] static extern int close(int fd);

        public string Run(params string[] args) { string s; Run(out s, null, args); return s; }

        public void Dispose()
        {
            License.KeysOverride = null;
            foreach (var kv in saved) Environment.SetEnvironmentVariable(kv.Key, kv.Value);
            try { Directory.Delete(Root, true); } catch { }
        }

        static string FindRepo()
        {
            var d = AppDomain.CurrentDomain.BaseDirectory;
            while (d != null && !Directory.Exists(Path.Combine(d, "002_AISwitch"))) d = Path.GetDirectoryName(d);
            return d;
        }
    }
}
