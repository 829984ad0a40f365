/*
 * GitHub Copilot accounts are the GitHub CLI logins: Status lists what gh auth status reports, Use
 * is gh auth switch, and Save, Add and Remove point the user at gh. Usage asks the Copilot server
 * for each login's monthly quotas with a token read from gh on demand and never stored; the
 * normalized reply is cached per login under usage\copilot. Blocked and Refresh hold the request
 * rules (Codex's guards, cache age, Backoff, history) that CursorProvider shares.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AISwitch
{
    // GitHub Copilot adapteri.
    //
    // Akkauntlar: gh auth status (Gh.Accounts). O'tish: gh auth switch.
    // Usage: GET https://api.github.com/copilot_internal/user (token: gh auth token --user).
    class CopilotProvider : Provider
    {
        public const string PID = "copilot";
        /// <summary>
        /// Sandbox file fake for the usage reply, as CodexProvider.UsageFakeEnv.
        /// </summary>
        public const string UsageFakeEnv = "AI_SWITCH_COPILOT_USAGE_FILE";
        const string UsageUrl = "https://api.github.com/copilot_internal/user";

        public override string Id { get { return PID; } }
        public override string Title { get { return "GitHub Copilot"; } }
        public override string Subtitle { get { return L.T("gh va Copilot CLI"); } }
        public override bool CanSwitch { get { return Gh.Exe != null; } }

        public override bool Relevant() { return Gh.Exe != null; }

        public override ProviderStatus Status()
        {
            var st = new ProviderStatus { Id = PID, Title = Title, Subtitle = Subtitle, CanSwitch = CanSwitch };
            if (!st.CanSwitch) st.Warnings.Add(L.T("Copilot akkauntini almashtirish uchun GitHub CLI (gh) kerak: gh auth login bilan akkauntlarni qo'shing."));
            foreach (var g in Gh.Accounts())
            {
                var u = Json.TryParseObj(Store.ReadText(ApiPath(PID, g.Login)));
                st.Accounts.Add(new Account
                {
                    Provider = PID, Name = g.Login, Active = g.Active,
                    Plan = u == null ? null : CodexProvider.PlanName(u.Str("plan")),
                    Usage = CodexProvider.ToUsage(u),
                    History = History.Read(PID, g.Login, History.KeepDays)
                });
                // The gh login is the identity, so it stands for the email too.
                if (g.Active) st.Active = st.LiveEmail = g.Login;
            }
            return st;
        }

        public override SwitchResult Use(string name, bool force)
        {
            License.Require("accounts");
            if (Gh.Exe == null) throw new InvalidOperationException(L.T("Copilot akkauntini almashtirish uchun GitHub CLI (gh) kerak: gh auth login bilan akkauntlarni qo'shing."));
            using (Lock())
            {
                var cur = Gh.Accounts().FirstOrDefault(a => a.Active);
                var r = new SwitchResult { Provider = PID, From = cur == null ? null : cur.Login, To = name, Email = name };
                if (cur != null && cur.Login == name) { r.AlreadyActive = true; return r; }
                // An unknown login is left to gh, whose error message is passed on as it is.
                string err;
                if (!Gh.Switch(name, out err)) throw new InvalidOperationException(err);
                Journal.Write(PID, "switch", r.From, name, name, null);
                r.NextSteps.Add(L.T("Almashtirish gh va Copilot CLI uchun. VS Code ichidagi Copilot o'z GitHub login'idan foydalanadi."));
                return r;
            }
        }

        public override SwitchResult Next()
        {
            var s = Status();
            if (s.Accounts.Count < 2) throw new InvalidOperationException(L.T("Ikkinchi GitHub akkaunti yo'q: gh auth login bilan qo'shing."));
            return Use(s.NextName(), false);
        }

        public override List<string> Save(string name, bool force) { throw new InvalidOperationException(L.T("Copilot akkauntlari GitHub CLI'dan olinadi: gh auth login")); }
        public override int Add(string name, bool force, Action<string> say) { throw new InvalidOperationException(L.T("Copilot akkauntlari GitHub CLI'dan olinadi: gh auth login")); }
        public override void Remove(string name) { throw new InvalidOperationException(L.T("Copilot akkauntini GitHub CLI'da olib tashlang: gh auth logout --user <nom>")); }

        // ------------------------------------------------------------- USAGE

        public override List<string> FetchUsage(bool force)
        {
            var note = Blocked(Title, PID, UsageFakeEnv);
            if (note != null) return new List<string> { note };
            var log = new List<string>();
            bool inactive = License.Has("inactive");
            foreach (var g in Gh.Accounts())
            {
                // Without the inactive feature, only the active gh login is refreshed.
                if (!inactive && !g.Active) continue;
                var login = g.Login;
                log.Add(Refresh(PID, login, PID + "|" + login, force, () =>
                {
                    string err;
                    var t = Gh.Token(login, out err);
                    if (t == null) throw new InvalidOperationException(err);
                    return t;
                }, CallUsage));
            }
            return log;
        }

        private static JObj CallUsage(string token)
        {
            string json;
            if (Http.Faked(UsageFakeEnv)) json = Http.Fake(UsageFakeEnv);
            else json = Http.Get(UsageUrl, new Dictionary<string, string> { { "Authorization", "token " + token } }, 20000);
            var o = Json.TryParseObj(json);
            if (o == null) throw new FormatException(L.T("server javobi tanilmadi (format o'zgargan bo'lishi mumkin)"));
            // Three monthly quotas; an unlimited one has no percentage and is left out.
            var q = o.Obj("quota_snapshots") ?? new JObj();
            var wins = new List<object>();
            AddWin(wins, q.Obj("premium_interactions"), L.T("Premium so'rovlar"), o["quota_reset_date"]);
            AddWin(wins, q.Obj("chat"), L.T("Chat"), o["quota_reset_date"]);
            AddWin(wins, q.Obj("completions"), L.T("Kod to'ldirish"), o["quota_reset_date"]);
            return new JObj { { "t", Ts.NowMs }, { "source", "api" }, { "windows", wins }, { "plan", o.Str("copilot_plan") } };
        }

        private static void AddWin(List<object> wins, JObj s, string label, object reset)
        {
            if (s == null || s.Bool("unlimited") || s.Num("percent_remaining") == null) return;
            wins.Add(new JObj { { "kind", "monthly" }, { "label", label }, { "used_percentage", 100 - s.Num("percent_remaining").Value }, { "resets_at", reset } });
        }

        // ------------------------------------------- oylik limitli provayderlar uchun umumiy

        internal static string ApiPath(string pid, string name) { return Path.Combine(Store.Dir("usage", pid), name + ".api.json"); }

        /// <summary>
        /// Codex's guards before any request: local-only mode, a service turned off by the channel,
        /// offline mode without a fake. Returns the note to show, or null when requests may go.
        /// </summary>
        internal static string Blocked(string title, string pid, string fakeEnv)
        {
            if (Settings.UsageLocal) return LocalOnlyNote;
            if (!Channel.ServiceEnabled(pid)) return Channel.DisabledNote(title);
            if (Store.Offline && !Http.Faked(fakeEnv)) return L.T("AI_SWITCH_OFFLINE: serverga so'rov yuborilmadi");
            return null;
        }

        /// <summary>
        /// One account: a fresh cache or an active backoff skips it; otherwise the token is taken,
        /// the server asked, and the reply cached, its first monthly window added to history and
        /// the backoff cleared. Returns the log line.
        /// </summary>
        internal static string Refresh(string pid, string name, string bkey, bool force, Func<string> token, Func<string, JObj> call)
        {
            var minI = Channel.MinIntervalSec(pid, 120);
            var cache = ApiPath(pid, name);
            if (File.Exists(cache) && (DateTime.Now - File.GetLastWriteTime(cache)).TotalSeconds < (force ? minI - 120 : minI))
                return L.F("{0}: yaqinda yangilangan", name);
            string tok;
            try { tok = token(); }
            catch (Exception e) { return L.F("{0}: xato {1}", name, e.Message); }
            var guard = Backoff.TokenId(tok);
            var until = Backoff.Until(bkey, guard, force);
            if (until != null) return L.F("{0}: server rad etgan ({1}) - {2} gacha qayta so'ralmaydi", name, Backoff.Code(bkey), Fmt.Time(until));
            try
            {
                var u = call(tok);
                Store.WriteAtomic(cache, Json.Write(u, false));
                var w = (u.Arr("windows") ?? new List<object>()).OfType<JObj>().FirstOrDefault();
                History.AppendMonthly(pid, name, u.Num("t") ?? Ts.NowMs, w == null ? null : w.Num("used_percentage"));
                Backoff.Ok(bkey);
                return name + ": OK";
            }
            catch (Exception e)
            {
                var next = Backoff.Fail(bkey, Backoff.CodeOf(e), guard);
                Store.Log("usage.log", pid + " " + name + ": " + e.Message + " -> " + next.ToString("s"));
                return L.F("{0}: xato {1}", name, e.Message) + " " + L.F("(keyingi urinish: {0})", Fmt.Time(next));
            }
        }
    }
}
