// The aiswitch jobs as a user runs them: Cli's entry point in a sandbox, one test per job, then the
// rules they rest on. Outside programs are the stand-ins in stubs/ and the overrides the code
// already reads (AI_SWITCH_CODEX_EXE, AI_SWITCH_CODEX_USAGE_FILE, AI_SWITCH_BROWSERS_ROOT, ...).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace AISwitch.Tests
{
    /// <summary>
    /// The shared "Sandbox" xUnit collection keeps these tests from running in parallel with
    /// ClaudeTests, since both change the static License.KeysOverride and the process environment.
    /// </summary>
    [Collection("Sandbox")]
    public class CliTests
    {
        /// <summary>A sandbox behind the licence gate: no keys means the licence is not enforced.</summary>
        static Sandbox Licensed() { var sb = new Sandbox(); License.KeysOverride = new string[0]; return sb; }

        /// <summary>
        /// Run is Feed with no stdin.
        /// </summary>
        static string Run(Sandbox sb, int rc, params string[] args) { return Feed(sb, rc, null, args); }

        static string Feed(Sandbox sb, int rc, string stdin, params string[] args)
        {
            string o;
            int got = sb.Run(out o, stdin, args);
            // A wrong exit code fails the test, and the message carries the command's output.
            Assert.True(got == rc, "exit " + got + ": " + o);
            return o;
        }

        /// <summary>
        /// Joins the parts under the sandbox root.
        /// </summary>
        static string P(Sandbox sb, params string[] parts) { return Path.Combine(new[] { sb.Root }.Concat(parts).ToArray()); }

        static int Exec(string exe, string args, string stdin)
        {
            // Stderr is redirected too, so the stub's messages stay out of the test output.
            var psi = new ProcessStartInfo(exe, args) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var p = Process.Start(psi))
            {
                p.StandardInput.Write(stdin); p.StandardInput.Close();
                // Stderr is read asynchronously while stdout is read synchronously, so neither
                // pipe can fill and block the child before WaitForExit.
                var err = p.StandardError.ReadToEndAsync(); p.StandardOutput.ReadToEnd();
                p.WaitForExit(); err.Wait();
                return p.ExitCode;
            }
        }

        /// <summary>Signs in to the live CODEX_HOME as `codex login` does (stubs/codex), then saves it.</summary>
        static void Saved(Sandbox sb, string name, string email)
        {
            // Signs in live first, then saves. The account saved last stays live, so a test that
            // calls Saved for A and then B has B active.
            Assert.Equal(0, Exec(Sandbox.Stub("codex"), "login", email + "\n"));
            Run(sb, 0, "save", "codex", name);
        }

        /// <summary>
        /// With null, rather than a context slot folder as in the isolation test, ReadLive reads
        /// the login that use and next switch.
        /// </summary>
        static string LiveEmail() { return CodexProvider.ReadLive(null).Email; }

        /// <summary>Points AI_SWITCH_CODEX_USAGE_FILE at a usage reply with these percentages.</summary>
        static void Usage(Sandbox sb, int session, int weekly, bool reached = false)
        {
            var f = P(sb, "usage.json");
            // The primary window of 18000 seconds is five hours and the secondary of 604800
            // seconds is seven days, matching the "5h" and "week" labels; plan_type plus is shown
            // as "[Plus]".
            File.WriteAllText(f, "{\"plan_type\":\"plus\",\"rate_limit\":{\"limit_reached\":" + (reached ? "true" : "false")
                + ",\"primary_window\":{\"used_percent\":" + session + ",\"limit_window_seconds\":18000,\"reset_after_seconds\":600}"
                + ",\"secondary_window\":{\"used_percent\":" + weekly + ",\"limit_window_seconds\":604800,\"reset_after_seconds\":6000}}}");
            // Every usage fetch in the sandbox then reads this file, so later calls to Usage
            // change the numbers the next fetch sees.
            sb.Env("AI_SWITCH_CODEX_USAGE_FILE", f);
        }

        static void ChannelFile(Sandbox sb)
        {
            // The payload is base64 JSON announcing version 9.0.0; the tests that call this expect
            // the file to be rejected, so 9.0.0 must never be shown or offered.
            var pay = "{\"v\":1,\"seq\":1,\"issued\":\"2026-01-01T00:00:00Z\",\"expires\":\"2099-01-01T00:00:00Z\",\"latest\":{\"version\":\"9.0.0\"}}";
            File.WriteAllText(P(sb, "channel.json"), "{\"payload\":\"" + Convert.ToBase64String(Encoding.UTF8.GetBytes(pay))
                + "\",\"sig\":\"" + Convert.ToBase64String(new byte[64]) + "\"}");
            var key = new byte[65]; key[0] = 4;
            // AI_SWITCH_CHANNEL_FILE supplies the file and AI_SWITCH_CHANNEL_KEY the key it is
            // checked against.
            sb.Env("AI_SWITCH_CHANNEL_FILE", P(sb, "channel.json"));
            sb.Env("AI_SWITCH_CHANNEL_KEY", Convert.ToBase64String(key));
        }

        static void InstallDirs(Sandbox sb)
        {
            // Install, shortcut and suffix settings all point into the sandbox; the suffix is "."
            // plus the sandbox root's folder name.
            sb.Env("AI_SWITCH_INSTALL_DIR", P(sb, "inst"));
            sb.Env("AI_SWITCH_SHORTCUT_DIR", P(sb, "lnk"));
            sb.Env("AI_SWITCH_REG_SUFFIX", "." + Path.GetFileName(sb.Root));
        }

        /// <summary>A webhook: an HTTP listener on 127.0.0.1 that keeps every body it gets.</summary>
        sealed class Hook : IDisposable
        {
            readonly HttpListener l = new HttpListener();
            public readonly List<string> Bodies = new List<string>();
            public readonly string Url;
            public Hook()
            {
                // Binding a TcpListener to port 0 lets the system pick a free port, which is read
                // back and released for the HttpListener.
                var t = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
                t.Start(); int port = ((IPEndPoint)t.LocalEndpoint).Port; t.Stop();
                // The last path segment of the URL, "ais-topic", is what
                // AlertsTestPostsToTheWebhook expects to find as the topic in the posted body.
                Url = "http://127.0.0.1:" + port + "/ais-topic";
                l.Prefixes.Add("http://127.0.0.1:" + port + "/");
                l.Start();
                new Thread(() =>
                {
                    // Each request body is stored under the lock, then the response is closed;
                    // once Dispose closes the listener, GetContext throws and the catch ends the
                    // thread.
                    try { while (true) { var c = l.GetContext(); using (var r = new StreamReader(c.Request.InputStream)) lock (Bodies) Bodies.Add(r.ReadToEnd()); c.Response.Close(); } }
                    catch { }
                }) { IsBackground = true }.Start();
            }
            public void Dispose() { l.Close(); }
        }

        // ---------------------------------------------------------------- one test per job

        [Fact]
        public void GatedCommandIsRefusedWithExit3WithoutLicence()
        {
            using (var sb = new Sandbox())
            {
                // A gated command without a licence exits 3 and prints where to buy one.
                var o = Run(sb, 3, "status");
                Assert.Contains("A license is required", o);
                Assert.Contains("Buy: https://buy.polar.sh/", o);
            }
        }

        [Fact]
        public void StatusListsAccountsAndMarksTheActiveOne()
        {
            using (var sb = Licensed())
            {
                // B, saved last, is live, so list shows B as active and marks it with "*".
                Saved(sb, "A", "a@x.example");
                Saved(sb, "B", "b@x.example");
                var o = Run(sb, 0, "list");
                Assert.Contains("ChatGPT Codex (Codex app, VS Code and terminal): B", o);
                Assert.Matches(@"\* B +b@x\.example  \[Plus\]", o);
                Assert.Matches(@"  A +a@x\.example", o);
            }
        }

        [Fact]
        public void JsonGivesTheActiveAccount()
        {
            using (var sb = Licensed())
            {
                Saved(sb, "A", "a@x.example");
                // Single fails the test if more than one provider has id "codex", and the codex
                // block lists only the one saved account.
                var codex = Json.ParseObj(Run(sb, 0, "json")).Arr("providers").Cast<JObj>().Single(p => p.Str("id") == "codex");
                Assert.Equal("A", codex.Str("active"));
                Assert.Equal("a@x.example", ((JObj)codex.Arr("accounts").Single()).Str("email"));
            }
        }

        [Fact]
        public void StatusFileIsWrittenUnderHome()
        {
            using (var sb = Licensed())
            {
                Saved(sb, "A", "a@x.example");
                // status-file prints the path it wrote, which must lie under the sandbox Home.
                var path = Run(sb, 0, "status-file").Trim();
                Assert.StartsWith(sb.Home, path);
                Assert.Contains("a@x.example", File.ReadAllText(path));
            }
        }

        [Fact]
        public void SaveKeepsTheLiveLoginUnderOneName()
        {
            using (var sb = Licensed())
            {
                Saved(sb, "A", "a@x.example");
                Assert.Equal("a@x.example", Index.Load().Get("codex", "A").Str("email"));
                // The profile data is stored as Home/providers/codex/<name>.dat, apart from the
                // index entry checked above.
                Assert.True(File.Exists(Path.Combine(sb.Home, "providers", "codex", "A.dat")));
                Assert.Contains("This login is already saved as 'A'.", Run(sb, 1, "save", "codex", "B"));
            }
        }

        [Fact]
        public void AddSignsInThroughCodexLoginAndLeavesTheLiveLogin()
        {
            using (var sb = Licensed())
            {
                Saved(sb, "A", "a@x.example");
                // add runs the codex stub's login in a separate home, so the live login and the
                // active name stay A.
                sb.Env("AI_SWITCH_CODEX_EXE", Sandbox.Stub("codex"));
                Assert.Contains("Saved: B (b@x.example, plus)", Feed(sb, 0, "b@x.example\n", "add", "codex", "B"));
                Assert.Equal("a@x.example", LiveEmail());
                Assert.Equal("A", Index.Load().Active("codex"));
                // The temporary sign-in folder is removed once B is saved.
                Assert.Empty(Directory.GetDirectories(Path.Combine(sb.Home, "tmp")));
            }
        }

        [Fact]
        public void UseAndNextSwitchTheLiveLogin()
        {
            using (var sb = Licensed())
            {
                Saved(sb, "A", "a@x.example");
                Saved(sb, "B", "b@x.example");
                Assert.Contains("OK: B -> A (a@x.example)", Run(sb, 0, "use", "codex", "A"));
                Assert.Equal("a@x.example", LiveEmail());
                Assert.Contains("OK: A -> B (b@x.example)", Run(sb, 0, "next", "codex"));
                Assert.Equal("b@x.example", LiveEmail());
            }
        }

        [Fact]
        public void RemoveIsFreeAndLeavesTheLiveLogin()
        {
            using (var sb = Licensed())
            {
                Saved(sb, "A", "a@x.example");
                Saved(sb, "B", "b@x.example");
                // Null keys close the gate again, and remove still exits 0, so removal is not
                // gated.
                License.KeysOverride = null;
                Assert.Contains("Removed: B (current login untouched)", Run(sb, 0, "remove", "codex", "B"));
                Assert.Equal(new[] { "A" }, Index.Load().Names("codex"));
                Assert.False(File.Exists(Path.Combine(sb.Home, "providers", "codex", "B.dat")));
                // B's login remains live even though its profile is gone.
                Assert.Equal("b@x.example", LiveEmail());
            }
        }

        [Fact]
        public void UsageFillsCacheHistoryAndStatus()
        {
            using (var sb = Licensed())
            {
                Saved(sb, "A", "a@x.example");
                Usage(sb, 40, 70);
                Assert.Contains("codex A: OK", Run(sb, 0, "usage"));
                // A second fetch right after the first is skipped as refreshed recently.
                Assert.Contains("codex A: refreshed recently", Run(sb, 0, "usage"));
                Assert.Matches("5h 40%.*week 70%", Run(sb, 0, "status"));
                // Each successful fetch appends to Home/history/<provider>-<name>.jsonl, which
                // history and stats read.
                Assert.True(File.Exists(Path.Combine(sb.Home, "history", "codex-A.jsonl")));
            }
        }

        [Fact]
        public void SetLanguageIsFreeAndGetShowsSettings()
        {
            using (var sb = new Sandbox())
            {
                // Clearing AI_SWITCH_LANG lets the saved language setting decide the output
                // language.
                sb.Env("AI_SWITCH_LANG", null);
                Assert.Contains("language = ru", Run(sb, 0, "set", "language", "ru"));
                // Without a licence, language can be set but thresholds cannot, and the refusal
                // arrives in the newly chosen Russian.
                Assert.Contains("Нужна лицензия", Run(sb, 3, "set", "alerts.thresholds", "70,95"));
                License.KeysOverride = new string[0];
                Run(sb, 0, "set", "alerts.thresholds", "70,95");
                var o = Run(sb, 0, "get");
                Assert.Contains("alerts.thresholds = 70,95", o);
                Assert.Contains("language = ru", o);
            }
        }

        [Fact]
        public void AlertsTestPostsToTheWebhook()
        {
            using (var sb = Licensed())
            using (var hook = new Hook())
            {
                Run(sb, 0, "set", "alerts.webhook", hook.Url);
                // alerts shows the webhook's kind, "(ntfy)" here.
                Assert.Contains("(ntfy)", Run(sb, 0, "alerts"));
                Assert.Contains("Test message sent.", Run(sb, 0, "alerts", "test"));
                Assert.Contains("\"topic\":\"ais-topic\"", hook.Bodies.Single());
            }
        }

        [Fact]
        public void NotesPrintDueWarningsAndSendThem()
        {
            using (var sb = Licensed())
            using (var hook = new Hook())
            {
                Saved(sb, "A", "a@x.example");
                // A session at 100% gives a due warning; the usage run stores it before notes
                // runs.
                Usage(sb, 100, 50);
                Run(sb, 0, "usage");
                Run(sb, 0, "set", "alerts.webhook", hook.Url);
                Assert.Contains("A: 5-hour limit at 100%", Run(sb, 0, "notes"));
                // notes prints the warning and also posts it to the webhook.
                Assert.Contains(hook.Bodies, b => b.Contains("A: 5-hour limit at 100%"));
            }
        }

        [Fact]
        public void HistoryCsvGoesToStdoutOrFile()
        {
            using (var sb = Licensed())
            {
                Saved(sb, "A", "a@x.example");
                Usage(sb, 40, 70);
                Run(sb, 0, "usage");
                var o = Run(sb, 0, "history", "--csv");
                // The header line ends in CRLF; the model and monthly columns stay empty for a
                // Codex row, which gives the trailing ",,".
                Assert.StartsWith("time,provider,account,email,session_pct,weekly_pct,model_pct,monthly_pct\r\n", o);
                Assert.Contains(",codex,A,a@x.example,40,70,,", o);
                // --out writes the same text as stdout to the file and prints the row count
                // instead.
                Assert.Contains("(1 rows)", Run(sb, 0, "history", "--csv", "--days", "3", "--out", P(sb, "h.csv")));
                Assert.Equal(o, File.ReadAllText(P(sb, "h.csv")));
            }
        }

        [Fact]
        public void StatsSummariseHistory()
        {
            using (var sb = Licensed())
            {
                Saved(sb, "A", "a@x.example");
                Usage(sb, 40, 70);
                Run(sb, 0, "usage");
                var j = Json.ParseObj(Run(sb, 0, "stats", "--days", "30", "--json"));
                Assert.Equal(30, j.Num("days"));
                // With one fetch at 40%, the peak and the average session value are both 40.
                Assert.Equal(40, ((JObj)j.Arr("accounts").Single()).Num("peakSession"));
                // The heatmap always has seven entries here, one per weekday.
                Assert.Equal(7, j.Arr("heatmap").Count);
                Assert.Contains("5-hour: average 40%, peak 40%", Run(sb, 0, "stats"));
            }
        }

        [Fact]
        public void SubscriptionsAreAddedListedAndRemoved()
        {
            using (var sb = Licensed())
            {
                // The price uses a decimal comma; the new subscription's six-hex-digit id is taken
                // from the parentheses in the output.
                var o = Run(sb, 0, "sub", "add", "claude", "19,99", "usd", "--plan", "Pro", "--renews", "2027-01-10", "--yearly");
                var id = Regex.Match(o, @"\(([0-9a-f]{6})\)").Groups[1].Value;
                Assert.Contains(id + "  Claude · Pro", Run(sb, 0, "subs"));
                // A file that cannot be read for a moment is not rewritten without its subscriptions.
                using (new FileStream(Path.Combine(sb.Home, "subscriptions.json"), FileMode.Open, FileAccess.Read, FileShare.None))
                    Run(sb, 1, "sub", "add", "codex", "20", "usd");
                Assert.Contains(id + "  Claude · Pro", Run(sb, 0, "subs"));
                Run(sb, 0, "sub", "remove", id);
                Assert.Contains("No subscriptions yet.", Run(sb, 0, "sub"));
            }
        }

        [Fact]
        public void AliasNamesAndColoursAnAccount()
        {
            using (var sb = Licensed())
            {
                Saved(sb, "A", "a@x.example");
                Assert.Contains("A: nickname - Work, color - green", Run(sb, 0, "alias", "codex", "A", "Work", "--color", "green"));
                Assert.Contains("\"Work\"", Run(sb, 0, "status"));
                // A colour outside the accepted set is refused with exit 1, and the alias stays as
                // it was.
                Assert.Contains("Invalid color: red", Run(sb, 1, "alias", "codex", "A", "--color", "red"));
                Run(sb, 0, "alias", "codex", "A", "--clear");
                // --clear resets both the nickname and the colour, which are then shown as "—".
                Assert.Contains("A: nickname - —, color - —", Run(sb, 0, "alias", "codex", "A"));
            }
        }

        [Fact]
        public void WebAccountsOpenInTheirBrowserProfile()
        {
            using (var sb = Licensed())
            {
                // A Chrome User Data tree under AI_SWITCH_BROWSERS_ROOT, with an executable and a
                // Local State whose info_cache names one profile.
                var ud = Directory.CreateDirectory(P(sb, "browsers", "Google", "Chrome", "User Data")).FullName;
                File.WriteAllText(Path.Combine(ud, "chrome.exe"), "");
                File.WriteAllText(Path.Combine(ud, "Local State"), "{\"profile\":{\"info_cache\":{\"Profile 2\":{\"gaia_name\":\"Work\",\"user_name\":\"w@x.example\"}}}}");
                sb.Env("AI_SWITCH_BROWSERS_ROOT", P(sb, "browsers"));
                // With AI_SWITCH_WEB_DRYRUN set, the test reads the launch command from
                // Home/logs/web.log.
                sb.Env("AI_SWITCH_WEB_DRYRUN", "1");
                Assert.Contains("chrome:Profile 2       Chrome · Work (w@x.example)", Run(sb, 0, "web", "profiles"));
                Assert.Contains("Added: chatgpt.", Run(sb, 0, "web", "add", "chatgpt", "chrome:Profile 2"));
                Assert.Contains("ChatGPT · Work", Run(sb, 0, "web"));
                Run(sb, 0, "web", "open", "chatgpt");
                // The logged command passes the profile folder to chrome.exe together with the
                // site's address.
                Assert.Contains("chrome.exe --profile-directory=\"Profile 2\" https://chatgpt.com/", File.ReadAllText(Path.Combine(sb.Home, "logs", "web.log")));
                Run(sb, 0, "web", "remove", "chatgpt");
                Assert.Empty(Index.Load().Names("web"));
            }
        }

        [Fact]
        public void ContextsAreAddedChangedListedAndRemoved()
        {
            using (var sb = Licensed())
            {
                Saved(sb, "A", "a@x.example");
                Run(sb, 0, "context", "add", "work", "--codex", "A", "--gh", "octo");
                // "ctx" is accepted as short for "context"; "--gh -" clears the gh account and
                // sets a git email.
                Run(sb, 0, "ctx", "set", "work", "--gh", "-", "--git-email", "jane@work.example");
                Assert.Contains("  work  Codex A · git <jane@work.example>", Run(sb, 0, "context", "list"));
                // A context that names an unsaved Codex account is refused with exit 1.
                Assert.Contains("Codex account is not saved: Z", Run(sb, 1, "context", "add", "x", "--codex", "Z"));
                // Neither a file that cannot be read for a moment nor a half-written one is rewritten without its contexts.
                var file = Path.Combine(sb.Home, "contexts.json");
                using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.None))
                    Run(sb, 1, "context", "add", "x", "--gh", "octo");
                var text = File.ReadAllText(file);
                // Cutting the file to half its length makes it unparseable, and the add names the
                // file and fails.
                File.WriteAllText(file, text.Substring(0, text.Length / 2));
                Assert.Contains("Could not read file: " + file, Run(sb, 1, "context", "add", "x", "--gh", "octo"));
                File.WriteAllText(file, text);
                // The file is restored and the gate closed; removing a context still works without
                // a licence.
                License.KeysOverride = null;
                Run(sb, 0, "context", "remove", "work");
                Assert.Contains("No contexts yet.", Run(sb, 0, "context", "list"));
            }
        }

        [Fact]
        public void ContextUseSwitchesCodexAndSetsTheGitAuthor()
        {
            using (var sb = Licensed())
            {
                Saved(sb, "A", "a@x.example");
                Saved(sb, "B", "b@x.example");
                // GIT_CONFIG_GLOBAL sends git's global writes to a sandbox file, so context use
                // cannot touch the real config.
                sb.Env("GIT_CONFIG_GLOBAL", P(sb, "gitconfig"));
                Run(sb, 0, "context", "add", "work", "--codex", "A", "--git-name", "Jane Roe", "--git-email", "jane@work.example");
                // use switches the live Codex login from B to A and writes the git author into
                // that file.
                var o = Run(sb, 0, "context", "use", "work");
                Assert.Contains("Codex: A", o);
                Assert.Contains("git: Jane Roe <jane@work.example>", o);
                Assert.Equal("a@x.example", LiveEmail());
                Assert.Contains("email = jane@work.example", File.ReadAllText(P(sb, "gitconfig")));
                // The active context is marked with "*" in the listing.
                Assert.Contains("* work", Run(sb, 0, "context"));
            }
        }

        [Fact]
        public void BindGivesAFolderTheContextGitAuthor()
        {
            using (var sb = Licensed())
            {
                var git = P(sb, "gitconfig");
                sb.Env("GIT_CONFIG_GLOBAL", git);
                var dir = Directory.CreateDirectory(P(sb, "proj")).FullName;
                Run(sb, 0, "context", "add", "work", "--git-email", "jane@work.example");
                Run(sb, 0, "context", "bind", "work", dir);
                // git's includeIf "gitdir/i:" with a trailing slash matches any repository under
                // the folder, ignoring case, and pulls in the context's own gitconfig.
                Assert.Contains("[includeIf \"gitdir/i:" + dir + "/\"]", File.ReadAllText(git));
                Assert.Contains("email = jane@work.example", File.ReadAllText(Path.Combine(sb.Home, "contexts", "work.gitconfig")));
                Run(sb, 0, "context", "unbind", "work", dir);
                // unbind removes the includeIf section again.
                Assert.DoesNotContain("includeIf", File.ReadAllText(git));
            }
        }

        [Fact]
        public void IsolatedContextHasItsOwnCodexHomeShellAndEnv()
        {
            using (var sb = Licensed())
            {
                Saved(sb, "A", "a@x.example");
                Saved(sb, "B", "b@x.example");
                Run(sb, 0, "context", "add", "work", "--codex", "A");
                Run(sb, 0, "context", "isolate", "work");
                // Isolation copies A's login into Home/sessions/work/codex.
                var slot = Path.Combine(sb.Home, "sessions", "work", "codex");
                Assert.Equal("a@x.example", CodexProvider.ReadLive(slot).Email);
                // context env prints PowerShell syntax that sets CODEX_HOME to the slot.
                Assert.Contains("$env:CODEX_HOME = '" + slot + "'", Run(sb, 0, "context", "env", "work"));
                // /bin/true exits at once, so opening the terminal does not block the test.
                sb.Env("AI_SWITCH_SHELL_EXE", "/bin/true");
                Assert.Contains("Terminal opened: work", Run(sb, 0, "context", "shell", "work"));
                // An account held by an isolated context cannot be switched to live; use exits 1.
                Assert.Contains("separate window of context 'work'", Run(sb, 1, "use", "codex", "A"));
                sb.Env("CODEX_HOME", slot);
                // With CODEX_HOME set to the slot, the terminal counts as the context's window,
                // and switching there is refused too.
                Assert.Contains("This terminal is a context's separate window", Run(sb, 1, "use", "codex", "B"));
                sb.Env("CODEX_HOME", P(sb, "codex"));
                // CODEX_HOME is put back on the live folder before isolation is turned off;
                // turning it off deletes the slot's auth.json.
                Run(sb, 0, "context", "isolate", "work", "off");
                Assert.False(File.Exists(Path.Combine(slot, "auth.json")));
            }
        }

        [Fact]
        public void LicenseCommandsAreFreeAndNeedAWellFormedKey()
        {
            using (var sb = new Sandbox())
            {
                // License commands run without a licence and report what is wrong instead of
                // exiting 3.
                Assert.Contains("No license", Run(sb, 0, "license"));
                Assert.Contains("The key format is wrong", Run(sb, 1, "license", "set", "nonsense"));
                Assert.Contains("No key entered", Run(sb, 1, "license", "activate"));
                Assert.Contains("No key entered", Run(sb, 1, "license", "devices"));
                Assert.Contains("The license was removed from this device.", Run(sb, 0, "license", "deactivate", "--local"));
            }
        }

        [Fact]
        public void ChannelCheckRefusesAFileWhoseSignatureFails()
        {
            using (var sb = new Sandbox())
            {
                ChannelFile(sb);
                var o = Run(sb, 0, "channel", "check");
                // channel check still exits 0 but states why the file was refused and never shows
                // the version it announces.
                Assert.Contains("The channel file was not accepted: the channel file signature is invalid", o);
                Assert.DoesNotContain("9.0.0", o);
                // The refusal reason is also stored in Home/channel.json.
                Assert.Contains("signature is invalid", File.ReadAllText(Path.Combine(sb.Home, "channel.json")));
            }
        }

        [Fact]
        public void UpdateStopsAtAnUnverifiedChannelAndHasNothingToRollBack()
        {
            using (var sb = new Sandbox())
            {
                ChannelFile(sb);
                // update --check fails with exit 1 at the unverified channel.
                Assert.Contains("signature is invalid", Run(sb, 1, "update", "--check"));
                // With no earlier version kept, a rollback fails with exit 1.
                Assert.Contains("no previous version is saved", Run(sb, 1, "update", "--rollback"));
            }
        }

        [Fact]
        public void DoctorChecksAndWritesAReportWithoutEmails()
        {
            using (var sb = new Sandbox())
            {
                License.KeysOverride = new string[0];
                Saved(sb, "A", "a@x.example");
                // install-hooks writes the Claude Code settings, so doctor can report the status
                // line and hook as installed.
                sb.Run("install-hooks");
                string o;
                sb.Run(out o, null, "doctor");
                // The test assembly's folder is not an install folder, so doctor reports the
                // program as not installed from there.
                Assert.Contains("not installed: " + Path.GetDirectoryName(typeof(Cli).Assembly.Location), o);
                Assert.Contains("The Claude Code status line and hook are installed.", o);
                Assert.Contains("Report saved: " + P(sb, "r.txt"), Run(sb, 0, "doctor", "--out", P(sb, "r.txt")));
                var text = File.ReadAllText(P(sb, "r.txt"));
                Assert.StartsWith("AI Switch diagnostic report", text);
                Assert.Contains("Saved accounts: 1, all readable", text);
                // The saved report counts accounts but leaves their emails out.
                Assert.DoesNotContain("a@x.example", text);
            }
        }

        /// <summary>aiswitch as installed: loaded from the install folder into a domain whose base
        /// it is, so its entry point and the libraries it loads are the installed copies.</summary>
        public sealed class InstalledCli : MarshalByRefObject
        {
            /// <summary>
            /// As a MarshalByRefObject, this runs inside the other AppDomain and is called through
            /// a proxy; static fields are per domain, so the gate has to be opened there again
            /// before the entry point runs.
            /// </summary>
            public int Main(string[] args) { License.KeysOverride = new string[0]; return (int)typeof(Cli).Assembly.EntryPoint.Invoke(null, new object[] { args }); }
        }

        [Fact]
        public void InstallCopiesTheProgramAndUninstallAsksFirst()
        {
            // Make in CopilotCursorTests supplies the sandbox, including the Cursor sign-in this
            // test reads back.
            using (var sb = CopilotCursorTests.Make())
            {
                InstallDirs(sb);
                var o = Run(sb, 0, "install", "--desktop");
                Assert.Contains("Files copied: " + P(sb, "inst"), o);
                Assert.Contains("Installed: AI Switch 1.1.1", o);
                Assert.True(File.Exists(P(sb, "inst", "aiswitch.exe")));
                // The installed copy reads Cursor's sign-in with the libraries copied beside it.
                var dom = AppDomain.CreateDomain("installed", null, new AppDomainSetup { ApplicationBase = P(sb, "inst"), ConfigurationFile = P(sb, "inst", "aiswitch.exe.config") });
                // The test assembly is copied into the install folder so the new domain can load
                // InstalledCli from it.
                File.Copy(typeof(InstalledCli).Assembly.Location, P(sb, "inst", "AISwitch.Tests.dll"), true);
                var cli = (InstalledCli)dom.CreateInstanceAndUnwrap(typeof(InstalledCli).Assembly.FullName, typeof(InstalledCli).FullName);
                // The delegate form of sb.Run captures what the installed copy prints; the domain
                // is unloaded before the output is checked.
                Assert.Equal(0, sb.Run(out o, null, () => cli.Main(new[] { "status" })));
                AppDomain.Unload(dom);
                Assert.Contains("jo@x.example", o);
                // Answering "n" cancels the uninstall with exit 1 and leaves the files in place.
                Feed(sb, 1, "n\n", "uninstall");
                Assert.True(File.Exists(P(sb, "inst", "aiswitch.exe")));
                // "y" confirms, and the following "n" keeps the saved logins while the install
                // folder is deleted.
                Assert.Contains("Saved logins were kept", Feed(sb, 0, "y\nn\n", "uninstall"));
                Assert.False(Directory.Exists(P(sb, "inst")));
            }
        }

        [Fact]
        public void MigrateImportsClaudeSwitchProfilesOnce()
        {
            using (var sb = new Sandbox())
            {
                var old = P(sb, "claude-switch");
                sb.Env("CLAUDE_SWITCH_HOME", old);
                // A claude-switch home with an index that names A as active, plus A's profile
                // data.
                Directory.CreateDirectory(Path.Combine(old, "profiles"));
                File.WriteAllText(Path.Combine(old, "index.json"), "{\"profiles\":{\"A\":{\"email\":\"a@x.example\"}},\"active\":\"A\"}");
                // The profile is protected with the UTF-8 bytes of "claude-switch/v1" as entropy.
                File.WriteAllText(Path.Combine(old, "profiles", "A.dat"), Store.Protect("{\"v\":1}", Encoding.UTF8.GetBytes("claude-switch/v1")));
                Assert.Contains("A: migrated (a@x.example)", Run(sb, 0, "migrate"));
                Assert.Equal("A", Index.Load().Active("claude"));
                // A second migrate skips A, which already exists.
                Assert.Contains("A: already exists - skipped", Run(sb, 0, "migrate"));
            }
        }

        [Fact]
        public void VersionAndHelpAreFree()
        {
            using (var sb = new Sandbox())
            {
                Assert.Equal("AI Switch 1.1.1", Run(sb, 0, "--version").Trim());
                Assert.Contains("aiswitch use <name>          switch to a specific account", Run(sb, 0, "help"));
                // "/?" and "?" print the same text as help.
                Assert.Equal(Run(sb, 0, "help"), Run(sb, 0, "/?"));
                Assert.Equal(Run(sb, 0, "help"), Run(sb, 0, "?"));
                License.KeysOverride = new string[0];
                // With the gate open, an unknown command exits 2.
                Assert.Contains("Unknown command: nope", Run(sb, 2, "nope"));
            }
        }

        [Fact]
        public void GlobalFlagsForceFromAndPause()
        {
            using (var sb = Licensed())
            {
                Saved(sb, "A", "a@x.example");
                Assert.Equal(0, Exec(Sandbox.Stub("codex"), "login", "b@x.example\n"));
                // A different live login cannot take a name already used by another account unless
                // -f is given; --from reads the login from the sandbox root.
                Assert.Contains("The name 'A' is used by another account", Run(sb, 1, "save", "codex", "A", "--from", sb.Root));
                Assert.Contains("Saved: A (b@x.example, plus)", Run(sb, 0, "save", "codex", "-f", "A", "--from", sb.Root));
                // --pause prints a prompt after the output and waits for the Enter supplied on
                // stdin.
                try { Assert.Contains("AI Switch 1.1.1\n\nPress Enter to close this window", Feed(sb, 0, "\n", "version", "--pause")); }
                finally
                {
                    // Cli keeps pause and fromDir in private static fields, so they are reset
                    // through reflection and later tests in this process do not inherit them.
                    foreach (var f in new[] { "pause", "fromDir" })
                        typeof(Cli).GetField(f, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, f == "pause" ? (object)false : null);
                }
            }
        }

        // ---------------------------------------------------------------- rules the jobs rest on

        [Fact]
        public void UseOfAnUnknownNameListsTheSavedOnes()
        {
            using (var sb = Licensed())
            {
                Saved(sb, "A", "a@x.example");
                Saved(sb, "B", "b@x.example");
                // The refusal lists the saved names, and the live login stays B.
                Assert.Contains("Account not found: Z. Available: A, B", Run(sb, 1, "use", "codex", "Z"));
                Assert.Equal("b@x.example", LiveEmail());
            }
        }

        [Fact]
        public void FailedSwitchPutsTheLoginFileBackUnlessAnotherProgramChangedIt()
        {
            using (var sb = new Sandbox())
            {
                var f = P(sb, "auth.json");
                File.WriteAllText(f, "B");
                // The file still holds the text the switch wrote ("B"), so UndoFile puts the old
                // text ("A") back and returns UndoOk.
                Assert.Equal(Provider.UndoOk, Provider.UndoFile(f, "B", "A"));
                Assert.Equal("A", File.ReadAllText(f));
                File.WriteAllText(f, "C");
                // The file now holds "C", which another program wrote, so UndoFile leaves it and
                // returns UndoForeign.
                Assert.Equal(Provider.UndoForeign, Provider.UndoFile(f, "B", "A"));
                Assert.Equal("C", File.ReadAllText(f));
            }
        }

        [Fact]
        public void PollRecordsTheLimitAndAutoSwitchSkipsBusyAccountsOncePerWindow()
        {
            using (var sb = Licensed())
            {
                Saved(sb, "B", "b@x.example");
                Saved(sb, "A", "a@x.example");
                Usage(sb, 96, 50);
                // A usage run with a 96% session happens after B and A are saved but before C
                // exists.
                Run(sb, 0, "usage");
                Saved(sb, "C", "c@x.example");
                Run(sb, 0, "use", "codex", "A");
                Run(sb, 0, "set", "autoSwitch.codex", "on");
                // The next reply reports the limit as reached, at 100%.
                Usage(sb, 100, 50, true);
                Assert.Contains("Codex: limit event recorded", Run(sb, 0, "poll"));
                // poll records the limit and switches to C, passing over B, which was saved before
                // the 96% run; the record names C as autoTo.
                Assert.Equal("c@x.example", LiveEmail());
                Assert.Equal("C", Json.ParseObj(File.ReadAllText(Path.Combine(sb.Home, "events", "codex-last-limit.json"))).Str("autoTo"));
                Run(sb, 0, "use", "codex", "A");
                // Back on A with the same reply, poll reports the limit as not reached and does
                // not switch again.
                Assert.Contains("Codex: limit not reached", Run(sb, 0, "poll"));
                Assert.Equal("a@x.example", LiveEmail());
            }
        }

        [Fact]
        public void UninstallDataDeletesOnlyTheSandboxHome()
        {
            using (var sb = Licensed())
            {
                InstallDirs(sb);
                Saved(sb, "A", "a@x.example");
                Run(sb, 0, "install");
                // --data --yes deletes Home and the install folder without asking.
                Assert.Contains("Saved logins and settings deleted: " + sb.Home, Run(sb, 0, "uninstall", "--data", "--yes"));
                Assert.False(Directory.Exists(sb.Home));
                Assert.False(Directory.Exists(P(sb, "inst")));
                // The live Codex login outside Home is left alone.
                Assert.True(File.Exists(P(sb, "codex", "auth.json")));
            }
        }
    }
}
