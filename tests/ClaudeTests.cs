/*
 * Exercises AI Switch's Claude Code support end to end inside a Sandbox: saving, adding,
 * switching, rotating and removing accounts, token refresh, usage, the status line, the rate-limit
 * hook, resume, settings patching and context isolation. The live login is two files under
 * Root/claude: .credentials.json holds the token and .claude.json holds the oauthAccount block.
 * Cred and Glob read those files so a test can compare them before and after a command. Most tests
 * start from Make, and Login signs in through the claude stub directly to model a sign-in made
 * outside AI Switch. The shared "Sandbox" collection keeps these tests from running in parallel
 * with others that change the same static licence state and environment.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Xunit;

namespace AISwitch.Tests
{
    [Collection("Sandbox")]
    public class ClaudeTests
    {
        // Licence gate open, stubs/claude as claude, a@x.example signed in to Claude Code and saved as A.
        static Sandbox Make(bool withB = false)
        {
            var sb = new Sandbox();
            // An empty key list, not null, is what opens the gate; the CLI tests set it back to
            // null when they need the gate closed again.
            License.KeysOverride = new string[0];
            sb.Env("AI_SWITCH_CLAUDE_EXE", Sandbox.Stub("claude"));
            // Login must run before save, because save stores whatever login is live at that
            // moment, so A is the account signed in here.
            Login("a@x.example max");
            string o;
            Assert.Equal(0, sb.Run(out o, null, "save", "A"));
            // B comes in through add, which signs in elsewhere and leaves the live login alone, so
            // A stays active and B exists only as a saved profile.
            if (withB) Assert.Equal(0, sb.Run(out o, "b@x.example pro", "add", "B"));
            return sb;
        }

        // A sign-in made in Claude Code itself (stubs/claude auth login), not through AI Switch.
        static void Login(string account)
        {
            // Stdin is redirected so the account line can be typed into the stub's prompt; stdout
            // is redirected and drained so the test console stays quiet.
            var psi = new ProcessStartInfo(Sandbox.Stub("claude"), "auth login") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            using (var p = Process.Start(psi))
            {
                // Closing stdin ends the input, so the stub is not left waiting for more lines.
                p.StandardInput.WriteLine(account); p.StandardInput.Close();
                // Stdout is read to the end before WaitForExit, so a full output pipe cannot stall
                // the child while the test waits on it.
                p.StandardOutput.ReadToEnd(); p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
            }
        }

        static string Cred(Sandbox sb) { return File.ReadAllText(Path.Combine(sb.Root, "claude", ".credentials.json")); }
        static string Glob(Sandbox sb) { return File.ReadAllText(Path.Combine(sb.Root, "claude", ".claude.json")); }
        /// <summary>
        /// Returns the path rather than the text, because the settings tests write this file as
        /// well as read it.
        /// </summary>
        static string Settings(Sandbox sb) { return Path.Combine(sb.Root, "claude", "settings.json"); }

        [Fact]
        public void SaveStoresTheLiveLoginOnce()
        {
            using (var sb = Make())
            {
                // The leading "*" marks the active account, and the "max" plan word given at
                // sign-in is shown as "[Max 5x]".
                Assert.Contains("* A        a@x.example  [Max 5x]", sb.Run("status"));
                string o;
                // A second save of the same live login under another name is refused with exit 1,
                // so each login is stored under one name only.
                Assert.Equal(1, sb.Run(out o, null, "save", "C"));
                Assert.Contains("already saved as 'A'", o);
            }
        }

        [Fact]
        public void AddSignsInAFreshFolderAndLeavesTheLiveLogin()
        {
            // Built without Make, so no live login exists in Root/claude before add runs.
            using (var sb = new Sandbox())
            {
                License.KeysOverride = new string[0];
                sb.Env("AI_SWITCH_CLAUDE_EXE", Sandbox.Stub("claude"));
                string o;
                Assert.Equal(0, sb.Run(out o, "b@x.example pro", "add", "B"));
                Assert.Contains("Saved: B (b@x.example)", o);
                // add must not write a live credentials file; the sign-in happens in a separate
                // folder.
                Assert.False(File.Exists(Path.Combine(sb.Root, "claude", ".credentials.json")));
                // The temporary sign-in folder under Home/tmp is removed once the profile is
                // saved.
                Assert.Empty(Directory.GetDirectories(Path.Combine(sb.Home, "tmp")));
                // Empty stdin gives the stub no account line, and the stub's exit code 1 is passed
                // on in the message.
                Assert.Equal(1, sb.Run(out o, "", "add", "C"));
                Assert.Contains("Sign-in did not complete (code 1)", o);
            }
        }

        [Fact]
        public void UseWritesBothFilesAndMarksTheLogin()
        {
            using (var sb = Make(true))
            {
                string o;
                Assert.Equal(0, sb.Run(out o, null, "use", "B"));
                Assert.Contains("OK: A -> B (b@x.example)", o);
                // The organizationUuid kept in the saved index for B has to reach the live
                // credentials, which proves the token file was written.
                var org = Index.Load().Get("claude", "B").Str("organizationUuid");
                Assert.Equal(org, Json.ParseObj(Cred(sb)).Str("organizationUuid"));
                // The email in .claude.json's oauthAccount block must also be B's, which proves
                // the second file was written too.
                Assert.Equal("b@x.example", Json.ParseObj(Glob(sb)).Obj("oauthAccount").Str("emailAddress"));
                Assert.Contains("* B", sb.Run("status"));
            }
        }

        [Fact]
        public void NextNeedsASecondAccountThenRotates()
        {
            using (var sb = Make())
            {
                // With only A saved there is nothing to rotate to, so next points the user at add
                // instead.
                Assert.Contains("No second account yet: aiswitch add B", sb.Run("next"));
                string o;
                // The stdin line carries no plan word here, and add still succeeds.
                Assert.Equal(0, sb.Run(out o, "b@x.example", "add", "B"));
                Assert.Contains("OK: A -> B", sb.Run("next"));
                // next cycles through the saved accounts and wraps around from the last one back
                // to the first.
                Assert.Contains("OK: B -> A", sb.Run("next"));
            }
        }

        [Fact]
        public void RemoveDropsTheProfileNotTheLogin()
        {
            using (var sb = Make(true))
            {
                // The credentials are captured first so the test can show that removing the active
                // profile leaves the live file byte-for-byte the same.
                var cred = Cred(sb);
                Assert.Contains("Removed: A", sb.Run("remove", "A"));
                Assert.DoesNotContain(" A ", sb.Run("status"));
                Assert.Equal(cred, Cred(sb));
            }
        }

        [Fact]
        public void StatusWarnsWhenMarkerAndBlockDisagree()
        {
            using (var sb = Make(true))
            {
                // Json.Span locates the oauthAccount value inside the raw text; A's block is
                // captured while A is still live.
                var aBlock = Json.Span(Glob(sb), "oauthAccount", true).Value;
                sb.Run("use", "B");
                var g = Glob(sb);
                var s = Json.Span(g, "oauthAccount", true);
                // Splices A's block into B's .claude.json, so the token says B while the account
                // block says A.
                File.WriteAllText(Path.Combine(sb.Root, "claude", ".claude.json"), g.Substring(0, s.Start) + aBlock + g.Substring(s.Start + s.Length));
                Assert.Contains("account info in ~\\.claude.json do not match. Fix: aiswitch use B", sb.Run("status"));
                string o;
                // Running use B while B is active rewrites the block, and the following status no
                // longer reports a mismatch.
                sb.Run(out o, null, "use", "B");
                Assert.Contains("B is already active. account info fixed.", o);
                Assert.DoesNotContain("do not match", sb.Run("status"));
            }
        }

        [Fact]
        public void JsonCarriesTheClaudeBlock()
        {
            using (var sb = Make())
            {
                // OfType keeps only the object entries of providers before the one with id
                // "claude" is picked.
                var p = Json.ParseObj(sb.Run("json")).Arr("providers").OfType<JObj>().First(x => x.Str("id") == "claude");
                Assert.Equal("A", p.Str("active"));
                // "token" says the active account was identified from the live token; mismatch
                // stays false because the block agrees with it.
                Assert.Equal("token", p.Str("activeBy"));
                Assert.Equal("a@x.example", p.Str("liveEmail"));
                Assert.False(p.Bool("mismatch"));
            }
        }

        [Fact]
        public void UsageFetchesFromTheFakeAndRefreshesKeysWhenForced()
        {
            using (var sb = Make())
            {
                var f = Path.Combine(sb.Root, "usage.json");
                // Sets five-hour use to 42, weekly to 13 and Opus to 7, with the Sonnet window
                // null, so a null window must not stop the parse.
                File.WriteAllText(f, "{\"five_hour\":{\"utilization\":42,\"resets_at\":\"2030-01-01T10:00:00Z\"},\"seven_day\":{\"utilization\":13},\"seven_day_opus\":{\"utilization\":7},\"seven_day_sonnet\":null}");
                sb.Env("AI_SWITCH_CLAUDE_USAGE_FILE", f);
                // -f forces the fetch and the token refresh that runs ahead of it, as the next two
                // assertions show.
                var o = sb.Run("usage", "-f");
                Assert.Contains("claude token refresh: active login token refreshed", o);
                Assert.Contains("claude A: OK", o);
                Assert.Contains("5h 42%", sb.Run("status"));
                Assert.Contains("Opus 7%", sb.Run("status"));
            }
        }

        [Fact]
        public void RefreshRotatesSavedAndLiveTokens()
        {
            using (var sb = Make(true))
            {
                var live = Cred(sb);
                // -f refreshes both the live token and B's saved one, and A stays active
                // afterwards.
                var o = sb.Run("refresh", "-f");
                Assert.Contains("active login token refreshed", o);
                Assert.Contains("B: token refreshed", o);
                // The live refresh token differs from the one captured before the refresh, so the
                // new token was written back to the live file.
                Assert.NotEqual(Json.ParseObj(live).Obj("claudeAiOauth").Str("refreshToken"), Json.ParseObj(Cred(sb)).Obj("claudeAiOauth").Str("refreshToken"));
                Assert.Contains("* A", sb.Run("status"));
                // Without -f, B, which was just refreshed, is skipped.
                Assert.Contains("B: token not refreshed", sb.Run("refresh", "B"));
                // With the override cleared and PATH reduced to the sandbox root, the claude
                // lookup fails and refresh reports that instead of refreshing.
                sb.Env("AI_SWITCH_CLAUDE_EXE", null); sb.Env("PATH", sb.Root);
                Assert.Contains("claude command not found - tokens are not refreshed", sb.Run("refresh"));
            }
        }

        [Fact]
        public void StatuslinePrintsAccountAndKeepsThePayloadAsLocalUsage()
        {
            using (var sb = Make())
            {
                string o;
                // Claude Code's status-line payload arrives on stdin; the 55% and 20% values come
                // back in the single printed line "A · 5h 55% · w 20%".
                Assert.Equal(0, sb.Run(out o, "{\"rate_limits\":{\"five_hour\":{\"used_percentage\":55,\"resets_at\":1893456000},\"seven_day\":{\"used_percentage\":20,\"resets_at\":1893856000}}}", "statusline"));
                Assert.Equal("A · 5h 55% · w 20%", o);
                // status then shows the payload's numbers tagged with Claude Code as their source,
                // so the statusline call also stored them.
                Assert.Contains("[Claude Code, ", sb.Run("status"));
            }
        }

        [Fact]
        public void HookRecordsTheLimitAndSwitchesOnceInTenMinutes()
        {
            using (var sb = Make(true))
            {
                sb.Run("set", "autoSwitch.claude", "on");
                // A StopFailure event with error rate_limit is what the limit hook reacts to; with
                // autoSwitch on it should move A to B.
                string o, ev = "{\"session_id\":\"s-1\",\"cwd\":\"/tmp\",\"hook_event_name\":\"StopFailure\",\"error\":\"rate_limit\"}";
                Assert.Equal(0, sb.Run(out o, ev, "hook", "claude-limit"));
                // The record under Home/events keeps the limited profile, the switch target and
                // the session id, which resume uses later.
                var last = Json.ParseObj(File.ReadAllText(Path.Combine(sb.Home, "events", "claude-last-limit.json")));
                Assert.Equal("A", last.Str("profile"));
                Assert.Equal("B", last.Str("autoTo"));
                Assert.Equal("s-1", last.Str("sessionId"));
                Assert.Contains("* B", sb.Run("status"));
                // The same event again within ten minutes must not switch back to A; the record
                // notes the reason instead.
                sb.Run(out o, ev, "hook", "claude-limit");
                Assert.Contains("* B", sb.Run("status"));
                Assert.Contains("within 10 minutes", File.ReadAllText(Path.Combine(sb.Home, "events", "claude-last-limit.json")));
            }
        }

        [Fact]
        public void ResumeOpensTheLimitedSessionOrTheLastOne()
        {
            using (var sb = Make())
            {
                string o;
                // With no limit record, resume falls back to continuing the most recent
                // conversation and still exits 0.
                Assert.Equal(0, sb.Run(out o, null, "resume"));
                Assert.Contains("No limit record", o);
                Assert.Contains("Continuing the most recent conversation", o);
                Directory.CreateDirectory(Path.Combine(sb.Home, "events"));
                // A record stamped now in round-trip format, with the sandbox root as cwd, is
                // recent enough to be used.
                File.WriteAllText(Path.Combine(sb.Home, "events", "claude-last-limit.json"), "{\"time\":\"" + DateTime.Now.ToString("o") + "\",\"profile\":\"A\",\"cwd\":\"" + sb.Root + "\",\"sessionId\":\"s-1\"}");
                Assert.Equal(0, sb.Run(out o, null, "resume"));
                // resume then opens the recorded session in the recorded folder.
                Assert.Contains("Opening: s-1  (" + sb.Root + ")", o);
                Assert.Contains("Resuming session s-1 in " + sb.Root, o);
            }
        }

        [Fact]
        public void InstallHooksOnceAndUninstallTakesOnlyOurs()
        {
            using (var sb = Make())
            {
                sb.Run("install-hooks");
                // The repeated install still reports the status line, and the check below shows it
                // added no second hook entry.
                Assert.Contains("statusLine: added", sb.Run("install-hooks"));
                var s = Json.ParseObj(File.ReadAllText(Settings(sb)));
                // The command ends with the quoted aiswitch.exe path followed by the statusline
                // argument.
                Assert.EndsWith("aiswitch.exe\" statusline", s.Obj("statusLine").Str("command"));
                Assert.Single(s.Obj("hooks").Arr("StopFailure"));
                Assert.Contains("hooks.StopFailure: AI Switch entry removed", sb.Run("uninstall-hooks"));
                // Uninstalling removes both entries and leaves exactly "{}", with no empty keys
                // behind.
                Assert.Equal("{}", File.ReadAllText(Settings(sb)));
            }
        }

        [Fact]
        public void PatchSettingsLeavesAForeignStatusLineAlone()
        {
            using (var sb = Make())
            {
                // A settings file that already has its own status line and its own StopFailure
                // hook.
                var foreign = "{\"statusLine\":{\"type\":\"command\",\"command\":\"mybar\"},\"hooks\":{\"StopFailure\":[{\"hooks\":[{\"type\":\"command\",\"command\":\"notify\"}]}]}}";
                File.WriteAllText(Settings(sb), foreign);
                Assert.Contains("YOU HAVE ANOTHER status line - left untouched (mybar)", sb.Run("install-hooks"));
                // The foreign hook stays, and AI Switch's entry is added beside it, giving two
                // entries.
                Assert.Equal(2, Json.ParseObj(File.ReadAllText(Settings(sb))).Obj("hooks").Arr("StopFailure").Count);
                sb.Run("uninstall-hooks");
                // After uninstall the file must equal the foreign settings as Json.Write formats
                // them, so only AI Switch's entry was removed.
                Assert.Equal(Json.Write(Json.ParseObj(foreign), true), File.ReadAllText(Settings(sb)));
            }
        }

        [Fact]
        public void ContextIsolateMovesTheLoginToItsSlotAndBack()
        {
            using (var sb = Make(true))
            {
                // Points git's global config at a sandbox file, so context commands cannot touch
                // the real one.
                sb.Env("GIT_CONFIG_GLOBAL", Path.Combine(sb.Root, "gitconfig"));
                // Using /usr/bin/env as the shell makes "context shell" print its environment,
                // which is how CLAUDE_CONFIG_DIR becomes visible to the test.
                sb.Env("AI_SWITCH_SHELL_EXE", "/usr/bin/env");
                var slot = Path.Combine(sb.Home, "sessions", "work", "claude");
                sb.Run("context", "add", "work", "--claude", "B");
                Assert.Contains("Claude Code: B sign-in written to its own folder", sb.Run("context", "isolate", "work", "on"));
                Assert.Equal("b@x.example", ClaudeProvider.ReadLive(slot).Email);
                Assert.Contains("CLAUDE_CONFIG_DIR=" + slot, sb.Run("context", "shell", "work"));
                // With B moved into the work slot, next finds no other account to switch to.
                Assert.Contains("No other account to switch to", sb.Run("next"));
                Assert.Contains("Claude Code: B sign-in returned to its profile", sb.Run("context", "isolate", "work", "off"));
                // Turning isolation off takes the credentials back out of the slot folder.
                Assert.False(File.Exists(Path.Combine(slot, ".credentials.json")));
            }
        }

        [Fact]
        public void LoginKnownOnlyByItsBlockIsBackedUpNotSaved()
        {
            using (var sb = Make(true))
            {
                // Signing in again as A gives new tokens, so the live token no longer matches A's
                // saved credentials and only the account block still names A.
                Login("a@x.example max");
                var saved = Store.ReadProfile("claude", "A").Str("credentials");
                var o = sb.Run("use", "B");
                // The switch goes ahead but does not overwrite A; the unconfirmed login goes into
                // a single backup file instead.
                Assert.Contains("The current login could not be confirmed - no account was overwritten; it was backed up: ", o);
                Assert.Equal(saved, Store.ReadProfile("claude", "A").Str("credentials"));
                Assert.Single(Directory.GetFiles(Path.Combine(sb.Home, "backups", "claude")));
            }
        }

        [Fact]
        public void StaleMarkerBesideAnotherAccountsBlockIsBackedUpNotSaved()
        {
            using (var sb = Make(true))
            {
                // use A writes AI Switch's marker for A, and the sign-in below keeps that marker
                // while the token becomes another account's.
                sb.Run("use", "A");
                var saved = Store.ReadProfile("claude", "A").Str("credentials");
                // A sign-in in Claude Code itself keeps the marker AI Switch wrote for A.
                Login("z@x.example pro");
                // The new account's refresh token is kept so the backup can be checked for it.
                var zed = Json.ParseObj(Cred(sb)).Obj("claudeAiOauth").Str("refreshToken");
                Assert.Contains("The current login could not be confirmed - no account was overwritten", sb.Run("use", "B"));
                Assert.Equal(saved, Store.ReadProfile("claude", "A").Str("credentials"));
                // ProfileEntropy is private to Store, so reflection fetches it in order to decrypt
                // the backup with Store.Unprotect.
                var entropy = (byte[])typeof(Store).GetField("ProfileEntropy", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                var backup = Directory.GetFiles(Path.Combine(sb.Home, "backups", "claude")).Single();
                Assert.Contains(zed, Store.Unprotect(File.ReadAllText(backup), entropy));
            }
        }

        /// <summary>
        /// The libc symlink call is used to build the unwritable link below, so this test needs a
        /// Unix-like runtime.
        /// </summary>
        [DllImport("libc")] static extern int symlink(string target, string link);

        [Fact]
        public void FailedSwitchLeavesBothFilesAsTheyWere()
        {
            using (var sb = Make(true))
            {
                sb.Run("use", "A");
                var cred = Cred(sb);
                var glob = Path.Combine(sb.Root, "claude", ".claude.json");
                // The second file cannot be written: .claude.json is a link into a missing folder.
                File.Delete(glob);
                // The link points into a folder that does not exist, so writing .claude.json
                // through it fails partway through the switch.
                symlink(Path.Combine(sb.Root, "none", "x.json"), glob);
                string o;
                // The switch fails with exit 1, the credentials match the earlier copy, the link
                // is still a link, and A stays active.
                Assert.Equal(1, sb.Run(out o, null, "use", "B"));
                Assert.Contains("Could not switch; the current login is unchanged", o);
                Assert.Equal(cred, Cred(sb));
                Assert.True(new FileInfo(glob).Attributes.HasFlag(FileAttributes.ReparsePoint));
                Assert.Contains("* A", sb.Run("status"));
            }
        }
    }
}
