/*
 * Exercises the copilot and cursor providers end to end inside a sandbox. Make stubs the gh
 * executable over a plain logins file, points environment variables at canned usage JSON, and
 * builds a SQLite state database under a fake Cursor root. Each test then drives the program
 * through sb.Run with command-line verbs and checks the printed output, the "json" report picked
 * apart by Provider, or files the run wrote. The "Sandbox" collection keeps xUnit from running
 * these alongside other sandbox tests, because they change process-wide state such as environment
 * variables and License.KeysOverride.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Data.Sqlite;
using Xunit;

namespace AISwitch.Tests
{
    [Collection("Sandbox")]
    public class CopilotCursorTests
    {
        // Two gh logins (alice active) in the stubs/gh file, a Cursor sign-in database, both usage fakes.
        internal static Sandbox Make(bool cursorLogin = true)
        {
            var sb = new Sandbox();
            License.KeysOverride = new string[0];
            Directory.CreateDirectory(Path.Combine(sb.Root, "gh"));
            File.WriteAllText(Path.Combine(sb.Root, "gh", "stub-logins"), "alice gho_a\nbob gho_b\nactive alice\n");
            sb.Env("AI_SWITCH_GH_EXE", Sandbox.Stub("gh"));
            // Called once the stub and its logins are in place, and again after the logins file is
            // rewritten in CopilotAccountsAreManagedInGh, so the next read sees the current
            // logins.
            Gh.Invalidate();
            // Premium has 80 percent remaining, which UsageWritesMonthlyWindowsAndHistory expects
            // as a single monthly window at 20 percent used; the unlimited chat quota yields no
            // window of its own.
            File.WriteAllText(Path.Combine(sb.Root, "copilot.json"), "{\"copilot_plan\":\"individual\",\"quota_reset_date\":\"2030-01-01\",\"quota_snapshots\":{"
                + "\"premium_interactions\":{\"percent_remaining\":80,\"unlimited\":false},\"chat\":{\"percent_remaining\":100,\"unlimited\":true}}}");
            // 125 of 500 requests gives the 25 percent that the cursor usage window and its
            // history line are checked against.
            File.WriteAllText(Path.Combine(sb.Root, "cursor.json"), "{\"gpt-4\":{\"numRequests\":125,\"maxRequestUsage\":500},\"startOfMonth\":\"2030-01-01T00:00:00Z\"}");
            sb.Env("AI_SWITCH_COPILOT_USAGE_FILE", Path.Combine(sb.Root, "copilot.json"));
            sb.Env("AI_SWITCH_CURSOR_USAGE_FILE", Path.Combine(sb.Root, "cursor.json"));
            sb.Env("AI_SWITCH_CURSOR_ROOT", Path.Combine(sb.Root, "app"));
            var dir = Directory.CreateDirectory(Path.Combine(sb.Root, "app", "Cursor", "User", "globalStorage")).FullName;
            // Pooling is off so disposing the connection releases the database file at once
            // instead of keeping it open in a pool.
            using (var c = new SqliteConnection("Data Source=" + Path.Combine(dir, "state.vscdb") + ";Pooling=False"))
            {
                c.Open();
                var cmd = c.CreateCommand();
                // With ON CONFLICT REPLACE, inserting an existing key replaces that row rather
                // than failing.
                cmd.CommandText = "CREATE TABLE ItemTable (key TEXT UNIQUE ON CONFLICT REPLACE, value BLOB)";
                cmd.ExecuteNonQuery();
                // Returning here still disposes the connection, leaving an empty table, which
                // DatabaseWithoutTheSignInWarns relies on.
                if (!cursorLogin) return sb;
                // Builds a token whose middle part is base64url JSON: padding is trimmed and '+'
                // and '/' become '-' and '_'. exp is in seconds, so NowMs is divided by 1000 and
                // 864000 seconds (ten days) added, giving an unexpired login that yields
                // loginExpiresAt.
                var jwt = "x." + Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"sub\":\"auth0|user_1\",\"exp\":" + (Ts.NowMs / 1000 + 864000) + "}")).TrimEnd('=').Replace('+', '-').Replace('/', '_') + ".s";
                // JsonListsGhLoginsAndTheCursorAccount expects these rows to surface as name jo,
                // the cached email, and plan Pro.
                cmd.CommandText = "INSERT INTO ItemTable VALUES ('cursorAuth/accessToken', $t), ('cursorAuth/cachedEmail', 'jo@x.example'), ('cursorAuth/stripeMembershipType', 'pro')";
                cmd.Parameters.AddWithValue("$t", jwt);
                cmd.ExecuteNonQuery();
            }
            return sb;
        }

        /// <summary>
        /// Runs the "json" command on every call and returns the first provider with that id; First
        /// throws if none matches.
        /// </summary>
        static JObj Provider(Sandbox sb, string id)
        {
            return Json.ParseObj(sb.Run("json")).Arr("providers").OfType<JObj>().First(p => p.Str("id") == id);
        }

        [Fact]
        public void JsonListsGhLoginsAndTheCursorAccount()
        {
            using (var sb = Make())
            {
                var cp = Provider(sb, "copilot");
                Assert.Equal("alice", cp.Str("active"));
                // Accounts keep the order of the stub logins file.
                Assert.Equal(new[] { "alice", "bob" }, cp.Arr("accounts").OfType<JObj>().Select(a => a.Str("name")));
                var cu = Provider(sb, "cursor").Arr("accounts").OfType<JObj>().Single();
                Assert.Equal(new[] { "jo", "jo@x.example", "Pro" }, new[] { cu.Str("name"), cu.Str("email"), cu.Str("plan") });
                Assert.NotNull(cu.Str("loginExpiresAt"));
            }
        }

        [Fact]
        public void UseAndNextSwitchTheGhLogin()
        {
            using (var sb = Make())
            {
                // A switch prints the old and new login and rewrites the active line that the stub
                // reads.
                Assert.Contains("OK: alice -> bob", sb.Run("use", "copilot", "bob"));
                Assert.Contains("active bob", File.ReadAllText(Path.Combine(sb.Root, "gh", "stub-logins")));
                // With two logins, next moves from bob back to alice.
                Assert.Contains("OK: bob -> alice", sb.Run("next", "copilot"));
                Assert.Equal("alice", Provider(sb, "copilot").Str("active"));
            }
        }

        [Fact]
        public void SwitchToAnUnknownLoginFailsWithGhsError()
        {
            using (var sb = Make())
            {
                string o;
                // This Run overload returns the exit code and hands back the output; a failed
                // switch must leave alice active.
                Assert.Equal(1, sb.Run(out o, null, "use", "copilot", "zed"));
                Assert.Contains("not logged in to github.com account zed", o);
                Assert.Equal("alice", Provider(sb, "copilot").Str("active"));
            }
        }

        [Fact]
        public void UsageWritesMonthlyWindowsAndHistory()
        {
            using (var sb = Make())
            {
                // The usage run logs one "provider account: OK" line per account it fetched.
                var log = sb.Run("usage");
                Assert.Contains("copilot alice: OK", log);
                Assert.Contains("cursor jo: OK", log);
                var w = Provider(sb, "copilot").Arr("accounts").OfType<JObj>().First().Obj("usage").Arr("windows").OfType<JObj>().Single();
                Assert.Equal(new object[] { "monthly", L.T("Premium so'rovlar"), 20d }, new[] { w["kind"], w["label"], w["pct"] });
                var cw = Provider(sb, "cursor").Arr("accounts").OfType<JObj>().Single().Obj("usage").Arr("windows").OfType<JObj>().Single();
                Assert.Equal(25d, cw.Num("pct"));
                // History goes to one provider-account .jsonl file per account under Home, holding
                // the monthly percent as "mo".
                Assert.Contains("\"mo\":20", File.ReadAllText(Path.Combine(sb.Home, "history", "copilot-alice.jsonl")));
                Assert.Contains("\"mo\":25", File.ReadAllText(Path.Combine(sb.Home, "history", "cursor-jo.jsonl")));
            }
        }

        [Fact]
        public void CopilotAccountsAreManagedInGh()
        {
            using (var sb = Make())
            {
                // Saving, adding and removing copilot accounts only print a hint, because the
                // accounts come from gh.
                Assert.Contains(L.T("Copilot akkauntlari GitHub CLI'dan olinadi: gh auth login"), sb.Run("save", "copilot", "A"));
                Assert.Contains(L.T("Copilot akkauntlari GitHub CLI'dan olinadi: gh auth login"), sb.Run("add", "copilot", "A"));
                Assert.Contains(L.T("Copilot akkauntini GitHub CLI'da olib tashlang: gh auth logout --user <nom>"), sb.Run("remove", "copilot", "bob"));
                // Cutting the stub down to one login leaves next nothing to switch to.
                File.WriteAllText(Path.Combine(sb.Root, "gh", "stub-logins"), "alice gho_a\n");
                Gh.Invalidate();
                Assert.Contains(L.T("Ikkinchi GitHub akkaunti yo'q: gh auth login bilan qo'shing."), sb.Run("next", "copilot"));
            }
        }

        [Fact]
        public void CursorIsViewOnly()
        {
            using (var sb = Make())
            {
                // use gets its own message, while next, save and remove share the shorter one.
                Assert.Contains(L.T("Cursor akkaunti faqat ko'rish uchun - uni Cursor'ning o'zida almashtiring."), sb.Run("use", "cursor", "jo"));
                foreach (var cmd in new[] { "next", "save", "remove" })
                    Assert.Contains(L.T("Cursor akkaunti faqat ko'rish uchun."), sb.Run(cmd, "cursor", "jo"));
                Assert.Contains(L.T("Cursor akkaunti Cursor'ning o'zida qo'shiladi."), sb.Run("add", "cursor", "B"));
            }
        }

        [Fact]
        public void DatabaseWithoutTheSignInWarns()
        {
            using (var sb = Make(cursorLogin: false))
            {
                // Calls Engine.Status directly: the provider still reports Ok, but with no
                // accounts and a warning.
                var st = Engine.Status().Find("cursor");
                Assert.True(st.Ok);
                Assert.Empty(st.Accounts);
                Assert.Contains(L.T("Cursor: login topilmadi (Cursor'ga kiring)"), st.Warnings);
            }
        }
    }
}
