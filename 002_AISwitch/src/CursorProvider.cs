/*
 * Shows the account Cursor is signed in to, read-only: AI Switch never switches, saves or removes
 * it, and those calls explain that this happens in Cursor itself. The sign-in is read from
 * Cursor's own SQLite state file (ItemTable, cursorAuth/* keys), opened read-only. Usage asks the
 * Cursor server for the month's request counts with that access token and goes through the same
 * guards, cache, backoff and history rules as Copilot (CopilotProvider.Blocked and Refresh).
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;

namespace AISwitch
{
    // Cursor adapteri (faqat ko'rish).
    //
    // Login: %APPDATA%\Cursor\User\globalStorage\state.vscdb (ItemTable, cursorAuth/...).
    // Usage: GET https://www.cursor.com/api/usage?user=<userId> (WorkosCursorSessionToken cookie).
    class CursorProvider : Provider
    {
        public const string PID = "cursor";
        /// <summary>
        /// Sandbox file fake for the usage reply, as CodexProvider.UsageFakeEnv.
        /// </summary>
        public const string UsageFakeEnv = "AI_SWITCH_CURSOR_USAGE_FILE";
        const string UsageUrl = "https://www.cursor.com/api/usage?user=";

        public override string Id { get { return PID; } }
        public override string Title { get { return "Cursor"; } }
        public override string Subtitle { get { return L.T("faqat ko'rish"); } }
        public override bool CanSwitch { get { return false; } }

        private static string DbPath
        {
            get
            {
                // In sandbox mode AI_SWITCH_CURSOR_ROOT replaces the user's application data
                // folder, the base of Cursor's User folder.
                var root = Sys.Sandboxed ? Environment.GetEnvironmentVariable("AI_SWITCH_CURSOR_ROOT") : null;
                if (string.IsNullOrEmpty(root)) root = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                return Path.Combine(root, "Cursor", "User", "globalStorage", "state.vscdb");
            }
        }

        public override bool Relevant() { return File.Exists(DbPath); }

        private class Login { public string Name, Email, Plan, Token, UserId; public DateTime? Exp; }

        /// <summary>
        /// Null when Cursor holds no access token (signed out). A file that cannot be opened or
        /// has no ItemTable throws.
        /// </summary>
        private static Login ReadLogin()
        {
            var v = new Dictionary<string, string>();
            // Read-only and not pooled: the file (and its -wal) is Cursor's, which keeps writing it
            // while it runs, so no handle is held between reads.
            using (var c = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = DbPath, Mode = SqliteOpenMode.ReadOnly, Pooling = false }.ToString()))
            {
                c.Open();
                var cmd = c.CreateCommand();
                cmd.CommandText = "SELECT value FROM ItemTable WHERE key = $key";
                var p = cmd.Parameters.Add("$key", SqliteType.Text);
                foreach (var k in new[] { "accessToken", "cachedEmail", "stripeMembershipType" })
                {
                    p.Value = "cursorAuth/" + k;
                    v[k] = cmd.ExecuteScalar() as string;
                }
            }
            if (string.IsNullOrEmpty(v["accessToken"])) return null;
            var l = new Login { Email = v["cachedEmail"], Plan = v["stripeMembershipType"], Token = v["accessToken"] };
            // The name is the email's local part when it is a valid account name, else "cursor",
            // so history files keep a valid name.
            var n = (l.Email ?? "").Split('@')[0];
            l.Name = Store.ValidName(n) ? n : PID;
            // The token is a JWT: sub is "<provider>|<userId>", exp the end of the login.
            var jwt = CodexProvider.JwtPayload(l.Token);
            if (jwt != null)
            {
                var sub = jwt.Str("sub") ?? "";
                l.UserId = sub.Substring(sub.LastIndexOf('|') + 1);
                if (jwt.Num("exp") != null) l.Exp = Ts.FromNum(jwt.Num("exp").Value);
            }
            return l;
        }

        public override ProviderStatus Status()
        {
            var st = new ProviderStatus { Id = PID, Title = Title, Subtitle = Subtitle, CanSwitch = false };
            Login l;
            try { l = ReadLogin(); }
            catch (Exception e) { st.Warnings.Add(L.F("Cursor: login o'qilmadi - {0}", e.Message)); return st; }
            if (l == null) { st.Warnings.Add(L.T("Cursor: login topilmadi (Cursor'ga kiring)")); return st; }
            st.Active = l.Name;
            st.LiveEmail = l.Email;
            st.Accounts.Add(new Account
            {
                Provider = PID, Name = l.Name, Email = l.Email, Active = true, ReadOnly = true,
                Plan = CodexProvider.PlanName(l.Plan), LoginExp = l.Exp,
                Usage = CodexProvider.ToUsage(Json.TryParseObj(Store.ReadText(CopilotProvider.ApiPath(PID, l.Name)))),
                History = History.Read(PID, l.Name, History.KeepDays)
            });
            return st;
        }

        public override SwitchResult Use(string name, bool force) { throw new InvalidOperationException(L.T("Cursor akkaunti faqat ko'rish uchun - uni Cursor'ning o'zida almashtiring.")); }
        public override SwitchResult Next() { throw new InvalidOperationException(L.T("Cursor akkaunti faqat ko'rish uchun.")); }
        public override List<string> Save(string name, bool force) { throw new InvalidOperationException(L.T("Cursor akkaunti faqat ko'rish uchun.")); }
        public override void Remove(string name) { throw new InvalidOperationException(L.T("Cursor akkaunti faqat ko'rish uchun.")); }
        public override int Add(string name, bool force, Action<string> say) { throw new InvalidOperationException(L.T("Cursor akkaunti Cursor'ning o'zida qo'shiladi.")); }

        // ------------------------------------------------------------- USAGE

        public override List<string> FetchUsage(bool force)
        {
            var note = CopilotProvider.Blocked(Title, PID, UsageFakeEnv);
            if (note != null) return new List<string> { note };
            var l = ReadLogin();
            if (l == null) return new List<string>();
            return new List<string> { CopilotProvider.Refresh(PID, l.Name, PID + "|" + l.UserId, force, () => l.Token, t => CallUsage(t, l.UserId)) };
        }

        private static JObj CallUsage(string token, string userId)
        {
            string json;
            if (Http.Faked(UsageFakeEnv)) json = Http.Fake(UsageFakeEnv);
            else json = Http.Get(UsageUrl + Uri.EscapeDataString(userId ?? ""), new Dictionary<string, string> { { "Cookie", "WorkosCursorSessionToken=" + userId + "%3A%3A" + token } }, 20000);
            var o = Json.TryParseObj(json);
            if (o == null) throw new FormatException(L.T("server javobi tanilmadi (format o'zgargan bo'lishi mumkin)"));
            // One window per model with a request cap; the month restarts a month after
            // startOfMonth.
            var start = Ts.From(o["startOfMonth"]);
            var wins = new List<object>();
            foreach (var kv in o)
            {
                var m = kv.Value as JObj;
                var max = m == null ? null : m.Num("maxRequestUsage");
                if (max == null || max.Value <= 0) continue;
                wins.Add(new JObj { { "kind", "monthly" }, { "label", kv.Key }, { "used_percentage", (m.Num("numRequests") ?? 0) * 100 / max.Value }, { "resets_at", Ts.Iso(start == null ? (DateTime?)null : start.Value.AddMonths(1)) } });
            }
            return new JObj { { "t", Ts.NowMs }, { "source", "api" }, { "windows", wins } };
        }
    }
}
