/*
 * Keeps several Claude Code logins switchable. The live state is two files: .credentials.json in
 * the config folder (the tokens) and the oauthAccount block of .claude.json (who the account is),
 * which is edited through Json.Span so no other byte of that large file changes. A profile keeps
 * both raw texts. Resolve ties the live login to a profile by token, then by the organisation
 * uuid AI Switch writes into the credentials file (the account marker), then, only as a guess,
 * by the block. Use writes both files and undoes both on failure. Tokens are refreshed by running
 * claude itself against a temporary copy of a login. Usage comes from the service, cached per
 * organisation, or from the rate_limits that Claude Code hands to the status line; the limit
 * hook records the event and may switch accounts through UseLocked.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace AISwitch
{
    // Claude Code adapteri.
    //
    // Login: %CLAUDE_CONFIG_DIR%\.credentials.json (standart ~/.claude) + ~/.claude.json dagi oauthAccount.
    // O'tish: ikkala faylga yozish. Kalit yangilash: claude buyrug'ining o'zi orqali.
    class ClaudeProvider : Provider
    {
        public const string PID = "claude";
        /// <summary>Sandbox only: a file whose text CallUsage takes instead of the service's reply.</summary>
        public const string UsageFakeEnv = "AI_SWITCH_CLAUDE_USAGE_FILE";
        private const string UsageUrl = "https://api.anthropic.com/api/oauth/usage";
        /// <summary>
        /// The account marker: a top-level key AI Switch adds to the credentials file, and the
        /// Index meta field with the same organisation uuid.
        /// </summary>
        private const string Mark = "organizationUuid";

        public override string Id { get { return PID; } }
        public override string Title { get { return "Claude Code"; } }
        public override string Subtitle { get { return L.T("Terminal va VS Code"); } }

        // ---------------------------------------------------------------- o'qish/yozish

        public static string ClaudeExe
        {
            get
            {
                var f = Environment.GetEnvironmentVariable("AI_SWITCH_CLAUDE_EXE");
                return string.IsNullOrEmpty(f) ? Sys.Which(PID) : f;
            }
        }

        // Bo'sh configDir - jonli login (CLAUDE_CONFIG_DIR yoki ~/.claude). Papka berilsa yoki
        // CLAUDE_CONFIG_DIR bo'lsa, .claude.json ham o'sha papkada turadi (Claude Code shunday qiladi).
        public static ClaudePaths Paths(string configDir)
        {
            var dir = !string.IsNullOrEmpty(configDir) ? configDir : Environment.GetEnvironmentVariable("CLAUDE_CONFIG_DIR");
            var own = !string.IsNullOrEmpty(dir);
            if (!own) dir = Path.Combine(Store.UserProfile, ".claude");
            return new ClaudePaths
            {
                ConfigDir = dir,
                Cred = Path.Combine(dir, ".credentials.json"),
                Global = own ? Path.Combine(dir, ".claude.json") : Path.Combine(Store.UserProfile, ".claude.json")
            };
        }

        public static string SettingsPath { get { return Path.Combine(Paths(null).ConfigDir, "settings.json"); } }

        public override bool Relevant()
        {
            if (Index.Load().Names(PID).Count > 0) return true;
            return File.Exists(Paths(null).Cred);
        }

        /// <summary>
        /// cred is the credentials text, block the raw oauthAccount text; either may be null. A
        /// login without a refresh token (claude setup-token) lives only as long as its access
        /// token, which then is RefreshExp too.
        /// </summary>
        private static ClaudeLive Parse(string cred, string block, ClaudePaths p)
        {
            var l = new ClaudeLive { Paths = p, CredText = cred };
            var c = Json.TryParseObj(cred);
            var oa = c == null ? null : c.Obj("claudeAiOauth");
            if (oa != null)
            {
                l.AccessToken = oa.Str("accessToken");
                l.RefreshToken = oa.Str("refreshToken");
                l.AccessExp = Ts.From(oa["expiresAt"]);
                l.HasRefresh = !string.IsNullOrEmpty(l.RefreshToken);
                if (!l.HasRefresh) l.RefreshExp = l.AccessExp;
            }
            if (c != null) l.CredOrg = c.Str(Mark);
            // A block of JSON null (after a sign-out) counts as no block.
            var b = Json.TryParseObj(block);
            if (b != null)
            {
                l.Block = block;
                l.BlockOrg = b.Str("organizationUuid");
                l.AccountUuid = b.Str("accountUuid");
                l.Email = b.Str("emailAddress");
            }
            l.Org = l.CredOrg ?? l.BlockOrg;
            l.OrgSource = l.CredOrg != null ? "org" : l.BlockOrg != null ? "block" : null;
            return l;
        }

        public static ClaudeLive ReadLive(string configDir)
        {
            var p = Paths(configDir);
            var g = Store.ReadText(p.Global);
            var s = g == null ? null : Json.Span(g, "oauthAccount", false);
            return Parse(Store.ReadText(p.Cred), s == null ? null : s.Value, p);
        }

        private static string PlanOf(string cred)
        {
            var c = Json.TryParseObj(cred);
            var oa = c == null ? null : c.Obj("claudeAiOauth");
            if (oa == null) return null;
            // rateLimitTier (default_claude_max_20x) tells the Max tiers apart, subscriptionType
            // (pro, max, team) the rest.
            return CodexProvider.PlanName(Analytics.NormPlan(PID, oa.Str("rateLimitTier") + " " + oa.Str("subscriptionType")));
        }

        // .claude.json ichidagi oauthAccount qiymatini almashtiradi, qolgan baytlarga tegmaydi.
        private static string WithBlock(string text, string block)
        {
            if (string.IsNullOrWhiteSpace(text)) return "{\n  \"oauthAccount\": " + block + "\n}";
            var s = Json.Span(text, "oauthAccount", false);
            if (s != null) return text.Substring(0, s.Start) + block + text.Substring(s.Start + s.Length);
            // Span has checked that the text is an object, so the first brace opens it.
            int i = text.IndexOf('{') + 1;
            return text.Substring(0, i) + "\n  \"oauthAccount\": " + block + (text.Substring(i).Trim() == "}" ? "" : ",") + text.Substring(i);
        }

        // Login fayliga akkaunt belgisini (organizationUuid) qo'shadi; bor bo'lsa - matn o'zgarmaydi.
        private static string WithMark(string cred, string org)
        {
            var c = Json.ParseObj(cred);
            if (c.Str(Mark) == org) return cred;
            c[Mark] = org;
            return Json.Write(c, false);
        }

        /// <summary>Writes a login into a folder: its credentials and the block in its .claude.json.</summary>
        private static void WriteLogin(string dir, string cred, string block)
        {
            var p = Paths(dir);
            Store.WriteAtomic(p.Cred, cred);
            if (block != null) Store.WriteAtomic(p.Global, WithBlock(Store.ReadText(p.Global), block));
        }

        // Hozirgi login qaysi profilga tegishli: token, keyin akkaunt belgisi, oxiri - taxminan
        // .claude.json bloki bo'yicha (By = "block").
        public static CodexProvider.Res Resolve(ClaudeLive live, Index idx)
        {
            var r = new CodexProvider.Res();
            if (live.CredText == null) return r;
            foreach (var n in idx.Names(PID))
            {
                try
                {
                    var p = Parse(Store.ReadProfile(PID, n).Str("credentials"), null, null);
                    var byR = !string.IsNullOrEmpty(live.RefreshToken) && live.RefreshToken == p.RefreshToken;
                    var byA = !string.IsNullOrEmpty(live.AccessToken) && live.AccessToken == p.AccessToken;
                    if (byR || byA) return new CodexProvider.Res { Name = n, By = "token" };
                }
                catch { }
            }
            var byOrg = idx.FindBy(PID, Mark, live.Org);
            return byOrg == null ? r : new CodexProvider.Res { Name = byOrg, By = live.OrgSource };
        }

        public override List<string> Save(string name, bool force)
        {
            License.Require("accounts");
            using (Lock()) return SaveLocked(name, null, force);
        }

        // save --from <papka>: CLI qulf olmaydi, shuning uchun qulf shu yerda.
        public static List<string> SaveProfile(string name, string fromDir, bool force)
        {
            using (Store.Guard("Provider." + PID, 60000)) return SaveLocked(name, fromDir, force);
        }

        private static List<string> SaveLocked(string name, string dir, bool force)
        {
            Store.AssertName(name);
            var live = ReadLive(dir);
            if (string.IsNullOrEmpty(live.AccessToken) && string.IsNullOrEmpty(live.RefreshToken))
                throw new InvalidOperationException(L.F("Obuna login'i topilmadi ({0}). Avval: claude auth login", live.Paths.Cred));
            var org = live.Org;
            if (string.IsNullOrEmpty(org))
                throw new InvalidOperationException(L.T("Login qaysi akkauntga tegishli ekanini aniqlab bo'lmadi (organizationUuid yo'q)."));
            var idx = Index.Load();
            if (dir == null)
            {
                var res = Resolve(live, idx);
                if (res.By == "token" && res.Name != name)
                    throw new InvalidOperationException(L.F("Bu login allaqachon '{0}' nomi bilan saqlangan.", res.Name));
            }
            var existing = idx.Get(PID, name);
            // A block of another account (the marker says otherwise) is not kept; the profile's
            // own block of the same account stays instead.
            var mine = live.BlockOrg == org;
            var email = mine ? live.Email : existing == null ? null : existing.Str("email");
            var byOrg = idx.FindBy(PID, Mark, org);
            if (byOrg != null && byOrg != name)
                throw new InvalidOperationException(L.F("Bu akkaunt ({0}) allaqachon '{1}' nomi bilan saqlangan.", email ?? org, byOrg));
            if (existing != null && existing.Str(Mark) != org && !force)
                throw new InvalidOperationException(L.F("'{0}' nomi boshqa akkauntga band ({1}). Ustidan yozish uchun -Force qo'shing.", name, existing.Str("email")));
            var lines = new List<string>();
            if (dir == null && live.CredOrg == null) lines.Add(L.F("Login faylida akkaunt belgisi yo'q - akkaunt ~\\.claude.json bo'yicha aniqlandi ({0}).", email));
            var block = mine ? live.Block : null;
            if (block == null && existing != null && existing.Str(Mark) == org)
                try { block = Store.ReadProfile(PID, name).Str("oauthAccount"); } catch { }

            Store.WriteProfile(PID, name, new JObj { { "v", 1d }, { "savedAt", DateTime.Now.ToString("o") }, { "credentials", live.CredText }, { "oauthAccount", block } });
            var meta = new JObj { { Mark, org }, { "accountUuid", mine ? live.AccountUuid : null }, { "email", email }, { "plan", PlanOf(live.CredText) },
                { "loginExp", Ts.Iso(live.RefreshExp) }, { "savedAt", DateTime.Now.ToString("o") } };
            JObj prev;
            using (Index.Lock())
            {
                idx = Index.Load();
                prev = idx.Get(PID, name);
                if (prev != null && prev.Has("switchedAt")) meta["switchedAt"] = prev["switchedAt"];
                idx.Set(PID, name, meta);
                if (dir == null) idx.SetActive(PID, name);
                idx.Save();
            }
            if (prev == null) Journal.Write(PID, "add", null, null, name, null);
            lines.Insert(0, L.F("Saqlandi: {0} ({1})", name, email));
            if (block == null) lines.Add("!" + L.T("Akkaunt ma'lumoti (oauthAccount) topilmadi - faqat login saqlandi."));
            return lines;
        }

        // ------------------------------------------------------------- o'tish

        public override SwitchResult Use(string target, bool force)
        {
            License.Require("accounts");
            using (Lock()) return UseLocked(target, force, null);
        }

        /// <summary>autoFor names the account that hit its limit when the switch is automatic.</summary>
        private SwitchResult UseLocked(string target, bool force, string autoFor)
        {
            Store.AssertName(target);
            var idx = Index.Load();
            if (!idx.Has(PID, target))
                throw new InvalidOperationException(L.F("Akkaunt topilmadi: {0}. Mavjud: {1}", target, string.Join(", ", idx.Names(PID))));
            Contexts.AssertNotSlotted(PID, target);
            var prof = Store.ReadProfile(PID, target);
            var meta = idx.Get(PID, target);
            var org = meta.Str(Mark);
            var want = Parse(prof.Str("credentials"), prof.Str("oauthAccount"), null);
            if (string.IsNullOrEmpty(want.RefreshToken + want.AccessToken) || string.IsNullOrEmpty(org)) throw BadProfile(target);
            var live = ReadLive(null);
            var res = Resolve(live, idx);
            // A marker whose tokens match no profile, beside a block of another account, is no
            // proof either (a sign-in that rewrote only the tokens): the login is not confirmed.
            if (res.By == "org" && live.BlockOrg != null && live.BlockOrg != live.CredOrg) res.By = "block";
            var result = new SwitchResult { Provider = PID, From = res.Name, To = target, Email = meta.Str("email") };
            var env = Sys.EnvSet("CLAUDE_CODE_OAUTH_TOKEN", "ANTHROPIC_API_KEY", "ANTHROPIC_AUTH_TOKEN");
            if (env.Count > 0) result.Warnings.Add(L.F("DIQQAT: bu o'zgaruvchilar login'dan ustun turadi va almashtirishni bekor qiladi: {0}", string.Join(", ", env)));

            var cred = live.CredText;
            var glob = Store.ReadText(live.Paths.Global);
            string newCred, newGlob = glob;
            var block = want.Block;
            if (res.Name == target && res.By != "block")
            {
                // The account is live already: its newest tokens go to the profile, and only a
                // missing marker or a block of another account is put right.
                SaveLocked(target, null, false);
                result.AlreadyActive = true;
                newCred = WithMark(cred, org);
                if (newCred != cred) result.Notes.Add(L.T("login fayliga akkaunt belgisi qo'shildi"));
                if (block != null && live.BlockOrg != want.BlockOrg) { newGlob = WithBlock(glob, block); result.Notes.Add(L.T("akkaunt ma'lumoti tuzatildi")); }
            }
            else
            {
                if (string.IsNullOrEmpty(live.AccessToken) && string.IsNullOrEmpty(live.RefreshToken))
                {
                    if (cred != null) result.Notes.Add(L.T("hozirgi login bo'sh edi (Claude Code'dan chiqilgan) - saqlanmadi"));
                }
                else if (res.By == "token" || res.By == "org") SaveLocked(res.Name, null, false);
                else
                {
                    // Matched by the block alone the login may belong to anyone: it is backed up
                    // and never saved over a profile.
                    if (res.By != "block" && !force)
                        throw new InvalidOperationException(L.F("Hozirgi login ({0}) hech bir profilga tegishli emas. Avval saqlang: aiswitch save <nom>  (yoki -Force bilan ustidan yozing)", live.Email));
                    var bk = Store.Backup(PID, new JObj { { "credentials", cred }, { "oauthAccount", live.Block } });
                    result.Warnings.Add(res.By == "block"
                        ? L.F("Hozirgi login aniq tasdiqlanmadi - hech bir profil ustidan yozilmadi, zaxiraga olindi: {0}", bk)
                        : L.F("Hozirgi login hech bir profilga tegishli emas - zaxiraga olindi: {0}", bk));
                }
                newCred = WithMark(want.CredText, org);
                if (block != null) newGlob = WithBlock(glob, block);
                else result.Warnings.Add(L.F("{0} profilida akkaunt ma'lumoti yo'q - /status eski email ko'rsatishi mumkin.", target));
            }

            int wrote = 0;
            try
            {
                // Claude Code rewrites the file when it refreshes its token; a change since it
                // was read stops the switch before anything is written.
                if (Store.ReadText(live.Paths.Cred) != cred)
                    throw new InvalidOperationException(L.T("Claude Code hozir login kalitini yangilayapti. Bir necha soniyadan keyin qayta urinib ko'ring."));
                if (newCred != cred) { Store.WriteAtomic(live.Paths.Cred, newCred); wrote = 1; }
                if (newGlob != glob) { Store.WriteAtomic(live.Paths.Global, newGlob); wrote = 2; }
                // An account already live keeps its own tokens; a switch must show the profile's.
                var read = ReadLive(null);
                var expect = result.AlreadyActive ? live : want;
                if (read.RefreshToken != expect.RefreshToken || read.CredOrg != org || newGlob != glob && read.BlockOrg != want.BlockOrg)
                    throw new InvalidOperationException(L.T("Yozishdan keyin tekshiruv o'tmadi - login fayli kutilganidek emas."));
            }
            catch (Exception e)
            {
                var undo = wrote > 0 ? UndoFile(live.Paths.Cred, newCred, cred) : UndoOk;
                if (wrote > 1) undo = Math.Max(undo, UndoFile(live.Paths.Global, newGlob, glob));
                throw SwitchFailed(target, e, undo, res.By == "block" ? null : res.Name, cred != null);
            }
            if (result.AlreadyActive) return result;

            try
            {
                using (Index.Lock()) { idx = Index.Load(); idx.SetActive(PID, target); idx.MarkSwitched(PID); idx.Save(); }
            }
            catch (Exception e) { result.Warnings.Add(L.F("Akkauntlar ro'yxatini yangilab bo'lmadi: {0}", e.Message)); }

            if (autoFor != null) Journal.Write(PID, "auto", res.Name, target, autoFor, autoFor);
            else Journal.Write(PID, "switch", res.Name, target, target, null);

            int desk, vs, term; CountSessions(out desk, out vs, out term);
            result.Terminal = term; result.VsCode = vs;
            if (vs + term > 0)
            {
                result.NextSteps.Add(L.F("Ochiq sessiyalar bor ({0}). Ular eski akkauntda qolishi mumkin:", vs + term));
                if (term > 0) result.NextSteps.Add(L.T(" - terminal: /exit, keyin  claude --continue"));
                if (vs > 0) result.NextSteps.Add(L.T(" - VS Code:  Ctrl+Shift+P -> 'Developer: Reload Window'"));
            }
            var last = ReadLastLimit();
            result.CanResume = last != null && last.SessionId != null && last.Time != null && (DateTime.Now - last.Time.Value).TotalHours < 12;
            if (result.CanResume) result.NextSteps.Add(L.T("Limitga tushgan sessiyani davom ettirish:  aiswitch resume"));
            result.NextSteps.Add(L.T("Desktop ilova / brauzer kengaytmasi: ilovaning o'zida Sign out -> boshqa akkaunt bilan kiring."));
            return result;
        }

        // Alohida oynada ishlayotgan akkauntlar o'tkazib yuboriladi.
        public override SwitchResult Next()
        {
            var s = Status();
            int n = s.Accounts.Count;
            if (n < 2) throw new InvalidOperationException(L.T("Ikkinchi akkaunt hali qo'shilmagan: aiswitch add B"));
            int i = s.Accounts.FindIndex(a => a.Active);
            for (int k = 1; k <= n; k++)
            {
                var a = s.Accounts[(i + k + n) % n];
                if (!a.Active && a.Slot == null) return Use(a.Name, false);
            }
            throw new InvalidOperationException(L.T("O'tish uchun boshqa akkaunt yo'q (qolganlari alohida oynada)."));
        }

        // Alohida oyna (slot): CLAUDE_CONFIG_DIR = sessions\<ctx>\claude. Asosiy .claude.json va
        // settings.json (status line, hook) bir marta ko'chiriladi, keyin login yoziladi.
        public List<string> SlotIn(string name, string dir)
        {
            using (Lock())
            {
                var idx = Index.Load();
                if (!idx.Has(PID, name)) throw new InvalidOperationException(L.F("Akkaunt topilmadi: {0}. Mavjud: {1}", name, string.Join(", ", idx.Names(PID))));
                var live = ReadLive(null);
                if (Resolve(live, idx).Name == name) throw new InvalidOperationException(L.F("{0} hozir asosiy login'da faol. Avval boshqa akkauntga o'ting (aiswitch use <nom>), keyin alohida oynaga o'tkazing.", name));
                var prof = Store.ReadProfile(PID, name);
                var org = idx.Get(PID, name).Str(Mark);
                var l = Parse(prof.Str("credentials"), null, null);
                if (string.IsNullOrEmpty(org) || string.IsNullOrEmpty(l.RefreshToken + l.AccessToken)) throw BadProfile(name);
                Directory.CreateDirectory(dir);
                var sp = Paths(dir);
                if (File.Exists(live.Paths.Global) && !File.Exists(sp.Global)) File.Copy(live.Paths.Global, sp.Global);
                var set = Path.Combine(live.Paths.ConfigDir, "settings.json");
                if (File.Exists(set) && !File.Exists(Path.Combine(dir, "settings.json"))) File.Copy(set, Path.Combine(dir, "settings.json"));
                WriteLogin(dir, WithMark(prof.Str("credentials"), org), prof.Str("oauthAccount"));
                return new List<string> { L.F("Claude Code: {0} login'i alohida papkaga yozildi", name) };
            }
        }

        public List<string> SlotOut(string name, string dir)
        {
            using (Lock())
            {
                var p = Paths(dir);
                if (!File.Exists(p.Cred)) return new List<string>();
                // The slot's newest tokens go back to the profile while they still name an
                // account; the slot keeps its .claude.json and settings.
                if (!string.IsNullOrEmpty(ReadLive(dir).Org)) SaveLocked(name, dir, false);
                File.Delete(p.Cred);
                return new List<string> { L.F("Claude Code: {0} login'i profilga qaytarildi", name) };
            }
        }

        // claude auth login vaqtinchalik CLAUDE_CONFIG_DIR bilan - hozirgi login'ga tegilmaydi.
        public override int Add(string name, bool force, Action<string> say)
        {
            License.Require("accounts");
            Store.AssertName(name);
            if (Index.Load().Has(PID, name) && !force)
                throw new InvalidOperationException(L.F("'{0}' allaqachon bor. Qayta kirish (login yangilash) uchun: aiswitch add {0} -Force", name));
            var exe = ClaudeExe;
            if (exe == null) throw new InvalidOperationException(L.T("claude buyrug'i topilmadi (PATH)."));
            var dir = TmpDir("login-");
            var keep = TmpSweep.Hold(dir);
            int rc = 1;
            try
            {
                say("");
                say(L.F("Brauzer ochiladi. '{0}' uchun KERAKLI akkaunt bilan kiring.", name));
                say(L.T("Agar brauzer o'zi boshqa akkaunt bilan kirib ketsa: chiqing (Log out) yoki havolani inkognito oynada oching."));
                say(L.T("Hozirgi terminal login'iga tegilmaydi."));
                say("");
                using (var p = Process.Start(ClaudePsi(exe, "auth login", dir, false))) { p.WaitForExit(); rc = p.ExitCode; }
                if (rc == 0)
                    using (Lock()) foreach (var l in SaveLocked(name, dir, force)) say(l);
            }
            finally { keep.Dispose(); try { Directory.Delete(dir, true); } catch { } }
            if (rc != 0) throw new InvalidOperationException(L.F("Login yakunlanmadi (kod {0}).", rc));
            say(L.F("Endi o'tish uchun: aiswitch use {0}", name));
            return 0;
        }

        private static string TmpDir(string prefix)
        {
            var d = Path.Combine(Store.Dir("tmp"), prefix + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(d);
            return d;
        }

        /// <summary>
        /// claude with CLAUDE_CONFIG_DIR set to dir (when given) and the other CLAUDE*/ANTHROPIC*
        /// variables removed, so a token in the environment cannot stand in for the login.
        /// </summary>
        private static ProcessStartInfo ClaudePsi(string exe, string args, string dir, bool quiet)
        {
            var psi = Sys.Psi(exe, args);
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = psi.RedirectStandardError = psi.CreateNoWindow = quiet;
            if (dir != null) psi.EnvironmentVariables["CLAUDE_CONFIG_DIR"] = dir;
            Sys.ScrubClaudeEnv(psi, true);
            return psi;
        }

        // ------------------------------------------------------------- kalit yangilash

        // Saqlangan login'lar nusxasi tmp\refresh-* papkada claude orqali yangilanadi; faol
        // login - tmp\live-* orqali, jonli fayl o'zgarmagan bo'lsagina qaytariladi.
        public List<string> Refresh(string name, bool force)
        {
            var log = new List<string>();
            using (Lock())
            {
                var idx = Index.Load();
                if (name != null && !idx.Has(PID, name))
                    throw new InvalidOperationException(L.F("Akkaunt topilmadi: {0}. Mavjud: {1}", name, string.Join(", ", idx.Names(PID))));
                var live = ReadLive(null);
                var res = Resolve(live, idx);
                var active = res.By == "block" ? null : res.Name;
                var exe = ClaudeExe;
                if (exe == null)
                {
                    log.Add(name != null && name == active ? L.T("claude buyrug'i topilmadi - faol login kaliti yangilanmaydi") : L.T("claude buyrug'i topilmadi - kalitlar yangilanmaydi"));
                    return log;
                }
                foreach (var n in name != null ? new List<string> { name } : idx.Names(PID))
                {
                    // A slotted login is live in its own window, where Claude Code refreshes it.
                    if (Contexts.SlotOf(PID, n) != null) continue;
                    try
                    {
                        if (n == active) { log.Add(RefreshLive(exe, live, n, force)); continue; }
                        var prof = Store.ReadProfile(PID, n);
                        var l = Parse(prof.Str("credentials"), prof.Str("oauthAccount"), null);
                        if (!l.HasRefresh) log.Add(l.RefreshExp < DateTime.Now ? L.F("{0}: login muddati tugagan - qayta kiring", n) : L.F("{0}: kalit yangilanmadi", n));
                        else log.Add(Rotate(exe, "refresh-", l, force, d => SaveLocked(n, d, false)) ? L.F("{0}: kalit yangilandi", n) : L.F("{0}: kalit yangilanmadi", n));
                    }
                    catch (Exception e)
                    {
                        log.Add(L.F("{0}: kalitni yangilab bo'lmadi - {1}", n, e.Message));
                        Store.Log("refresh.log", n + ": " + e.Message);
                    }
                }
            }
            return log;
        }

        private static string RefreshLive(string exe, ClaudeLive live, string name, bool force)
        {
            if (!live.HasRefresh) return live.RefreshExp < DateTime.Now ? L.T("faol login muddati tugagan - qayta kiring") : L.T("faol login kaliti yangilanmadi");
            var msg = L.T("faol login kaliti yangilanmadi");
            try
            {
                Rotate(exe, "live-", live, force, d =>
                {
                    // Claude Code refreshed the file itself meanwhile: its tokens win.
                    if (Store.ReadText(live.Paths.Cred) != live.CredText) { msg = L.T("faol login kaliti: Claude Code hozir o'zi yangilayapti"); return; }
                    Store.WriteAtomic(live.Paths.Cred, Store.ReadText(Paths(d).Cred));
                    SaveLocked(name, null, false);
                    msg = L.T("faol login kaliti yangilandi");
                });
            }
            catch (Exception e)
            {
                msg = L.F("faol login kaliti: {0}", e.Message);
                Store.Log("refresh.log", name + " (live): " + e.Message);
            }
            return msg;
        }

        /// <summary>
        /// Runs claude in a temporary folder holding a copy of the login; force marks the copy's
        /// access token expired so claude must renew it. True when the tokens changed, after save
        /// got the folder.
        /// </summary>
        private static bool Rotate(string exe, string prefix, ClaudeLive l, bool force, Action<string> save)
        {
            var dir = TmpDir(prefix);
            var keep = TmpSweep.Hold(dir);
            try
            {
                var cred = l.CredText;
                if (force)
                {
                    var c = Json.ParseObj(cred);
                    c.Obj("claudeAiOauth")["expiresAt"] = 0d;
                    cred = Json.Write(c, false);
                }
                WriteLogin(dir, cred, l.Block);
                string err;
                using (var p = Process.Start(ClaudePsi(exe, "auth status", dir, true)))
                {
                    var outText = p.StandardOutput.ReadToEndAsync();
                    err = p.StandardError.ReadToEnd().Trim();
                    p.WaitForExit();
                    if (p.ExitCode != 0) throw new InvalidOperationException(err != "" ? err : "rc=" + p.ExitCode);
                }
                var now = ReadLive(dir);
                if (now.RefreshToken == l.RefreshToken && now.AccessToken == l.AccessToken) return false;
                save(dir);
                return true;
            }
            finally { keep.Dispose(); try { Directory.Delete(dir, true); } catch { } }
        }

        // ------------------------------------------------------------- resume

        // Limitga tushgan sessiyani (yoki shu papkadagi oxirgi suhbatni) hozirgi akkauntda ochadi.
        public int Resume(Action<string> say)
        {
            var exe = ClaudeExe;
            if (exe == null) throw new InvalidOperationException(L.T("claude buyrug'i topilmadi (PATH)."));
            var last = ReadLastLimit();
            string args = "--continue", cwd = null;
            if (last == null || last.SessionId == null) say(L.T("Limit yozuvi yo'q - shu papkadagi oxirgi suhbat ochiladi."));
            else
            {
                if ((last.Entry ?? "").StartsWith("claude-desktop")) say(L.T("Bu sessiya Desktop ilovasida edi - terminalda ochiladi."));
                if (!string.IsNullOrEmpty(last.Cwd) && Directory.Exists(last.Cwd)) cwd = last.Cwd;
                say(L.F("Ochilmoqda: {0}  ({1})", last.SessionId, cwd ?? Environment.CurrentDirectory));
                // ReadLastLimit passed the id through Sys.SafeId, so it is safe on a command line.
                args = "--resume " + last.SessionId;
            }
            say(L.T("Ochilgach 'davom et' deb yozing."));
            var psi = ClaudePsi(exe, args, null, false);
            if (cwd != null) psi.WorkingDirectory = cwd;
            using (var p = Process.Start(psi)) { p.WaitForExit(); return p.ExitCode; }
        }

        // ------------------------------------------------------------- USAGE

        private static string UsageDir { get { return Store.Dir("usage", PID); } }
        private static string ApiPath(string org) { return Path.Combine(UsageDir, org + ".api.json"); }
        /// <summary>What the status line last received for this organisation (source "cache").</summary>
        private static string CachePath(string org) { return Path.Combine(UsageDir, org + ".cache.json"); }

        /// <summary>
        /// Both the service's reply (utilization, ISO resets_at) and the status line's rate_limits
        /// (used_percentage, epoch resets_at) are objects of windows keyed five_hour, seven_day,
        /// seven_day_opus and so on.
        /// </summary>
        public static JObj Normalize(JObj r, double t, string source)
        {
            var wins = new List<object>();
            foreach (var k in r.Keys)
            {
                var w = r.Obj(k);
                var pct = w == null ? null : w.Num("utilization") ?? w.Num("used_percentage");
                if (pct == null) continue;
                var kind = k == "five_hour" ? "session" : k == "seven_day" ? "weekly" : "model";
                var label = kind != "model" ? null : k.Contains("opus") ? "Opus" : k.Contains("sonnet") ? "Sonnet" : L.T("Boshqa");
                wins.Add(new JObj { { "kind", kind }, { "label", label }, { "used_percentage", pct.Value }, { "resets_at", w["resets_at"] } });
            }
            return new JObj { { "t", t }, { "source", source }, { "windows", wins } };
        }

        private static JObj CallUsage(string accessToken)
        {
            string json;
            if (Http.Faked(UsageFakeEnv)) json = Http.Fake(UsageFakeEnv);
            else json = Http.Get(UsageUrl, new Dictionary<string, string> { { "Authorization", "Bearer " + accessToken }, { "anthropic-beta", "oauth-2025-04-20" } }, 20000);
            var o = Json.TryParseObj(json);
            if (o == null) throw new FormatException(L.T("server javobi tanilmadi (format o'zgargan bo'lishi mumkin)"));
            return Normalize(o, Ts.NowMs, "api");
        }

        // Server javobi va status line keshidan yangirog'i.
        private static JObj BestUsage(string org)
        {
            if (string.IsNullOrEmpty(org)) return null;
            var api = Json.TryParseObj(Store.ReadText(ApiPath(org)));
            var cache = Json.TryParseObj(Store.ReadText(CachePath(org)));
            if (api == null) return cache;
            return cache != null && (cache.Num("t") ?? 0) > (api.Num("t") ?? 0) ? cache : api;
        }

        private static void AppendHistory(string name, JObj u)
        {
            // The busiest model window is the history's model value.
            double? s = null, wk = null, m = null;
            foreach (var o in u.Arr("windows") ?? new List<object>())
            {
                var w = o as JObj; if (w == null) continue;
                var p = w.Num("used_percentage");
                if (w.Str("kind") == "session") s = p;
                else if (w.Str("kind") == "weekly") wk = p;
                else if (m == null || p > m) m = p;
            }
            History.Append(PID, name, u.Num("t") ?? Ts.NowMs, s, wk, m);
        }

        public override List<string> FetchUsage(bool force, bool refreshKeys)
        {
            var log = new List<string>();
            if (refreshKeys) foreach (var l in Refresh(null, force)) log.Add(L.F("kalitni yangilash: {0}", l));
            log.AddRange(FetchUsage(force));
            return log;
        }

        public override List<string> FetchUsage(bool force)
        {
            var log = new List<string>();
            var note = CopilotProvider.Blocked(Title, PID, UsageFakeEnv);
            if (note != null) { log.Add(note); return log; }
            var minI = Channel.MinIntervalSec(PID, 120);
            var idx = Index.Load();
            var live = ReadLive(null);
            var res = Resolve(live, idx);
            bool inactive = License.Has("inactive");
            foreach (var name in idx.Names(PID))
            {
                if (!inactive && name != res.Name) continue;
                var org = idx.Get(PID, name).Str(Mark);
                if (string.IsNullOrEmpty(org)) continue;
                var cache = ApiPath(org);
                if (File.Exists(cache) && (DateTime.Now - File.GetLastWriteTime(cache)).TotalSeconds < (force ? minI - 120 : minI))
                {
                    log.Add(L.F("{0}: yaqinda yangilangan", name));
                    continue;
                }
                // Tokens come from the slot's own login, the live one, or the saved profile.
                ClaudeLive tok;
                var slot = Contexts.SlotOf(PID, name);
                if (slot != null) tok = ReadLive(Contexts.SlotDir(slot, PID));
                else if (name == res.Name && res.By != "block") tok = live;
                else
                {
                    try { tok = Parse(Store.ReadProfile(PID, name).Str("credentials"), null, null); }
                    catch { continue; }
                }
                if (string.IsNullOrEmpty(tok.AccessToken)) continue;
                if (tok.AccessExp != null && tok.AccessExp.Value < DateTime.Now.AddMinutes(1))
                {
                    log.Add(L.F("{0}: token muddati o'tgan - akkaunt faol bo'lganda yangilanadi", name));
                    continue;
                }
                var bkey = "claude|" + org;
                var guard = Backoff.TokenId(tok.AccessToken);
                var until = Backoff.Until(bkey, guard, force);
                if (until != null)
                {
                    log.Add(L.F("{0}: server rad etgan ({1}) - {2} gacha qayta so'ralmaydi", name, Backoff.Code(bkey), Fmt.Time(until)));
                    continue;
                }
                try
                {
                    var u = CallUsage(tok.AccessToken);
                    Store.WriteAtomic(cache, Json.Write(u, false));
                    AppendHistory(name, u);
                    Backoff.Ok(bkey);
                    log.Add(name + ": OK");
                }
                catch (Exception e)
                {
                    var next = Backoff.Fail(bkey, Backoff.CodeOf(e), guard);
                    log.Add(L.F("{0}: xato {1}", name, e.Message) + " " + L.F("(keyingi urinish: {0})", Fmt.Time(next)));
                    Store.Log("usage.log", "claude " + name + ": " + e.Message + " -> " + next.ToString("s"));
                }
            }
            return log;
        }

        // ------------------------------------------------------------- status line, hook

        /// <summary>
        /// Claude Code runs this often, so it sends no request. The payload's rate_limits are
        /// written to the account's usage cache and become a history point; the line shows the
        /// account and its 5-hour and weekly use. In a slot window CLAUDE_CONFIG_DIR names that
        /// window's login.
        /// </summary>
        public static string Statusline(string stdin)
        {
            var o = Json.TryParseObj(stdin) ?? new JObj();
            var live = ReadLive(null);
            var res = Resolve(live, Index.Load());
            var rl = o.Obj("rate_limits");
            JObj u = null;
            if (rl != null && !string.IsNullOrEmpty(live.Org))
            {
                u = Normalize(rl, Ts.NowMs, "cache");
                Store.WriteAtomic(CachePath(live.Org), Json.Write(u, false));
                if (res.Name != null) AppendHistory(res.Name, u);
            }
            var us = CodexProvider.ToUsage(u ?? BestUsage(live.Org));
            var parts = new List<string> { res.Name ?? L.T("akkaunt?") };
            var s = us == null ? null : us.Find("session");
            var w = us == null ? null : us.Find("weekly");
            if (s != null) parts.Add(L.T("5s") + " " + Fmt.PctText(s));
            if (w != null) parts.Add(L.T("h") + " " + Fmt.PctText(w));
            return string.Join(" · ", parts);
        }

        /// <summary>
        /// StopFailure with matcher rate_limit: the session stopped on a limit. The event keeps
        /// where and which session, not the error text.
        /// </summary>
        public void Hook(string stdin)
        {
            var o = Json.TryParseObj(stdin) ?? new JObj();
            var live = ReadLive(null);
            var name = Resolve(live, Index.Load()).Name;
            var last = ReadLastLimit();
            var ev = new JObj { { "time", DateTime.Now.ToString("o") }, { "entrypoint", Environment.GetEnvironmentVariable("CLAUDE_CODE_ENTRYPOINT") },
                { "profile", name }, { "email", live.Email }, { "cwd", o.Str("cwd") }, { "sessionId", o.Str("session_id") } };
            Journal.Write(PID, "limit", null, null, name, ev.Str("entrypoint"));
            if (name != null && Settings.AutoSwitch(PID) && License.Has("autoswitch"))
            {
                string note;
                // Two limits within 10 minutes of an automatic switch would bounce between
                // accounts, so the second one does not switch.
                if (last != null && last.AutoTo != null && last.Time != null && (DateTime.Now - last.Time.Value).TotalMinutes < 10)
                    note = L.T("Avtomatik o'tish 10 daqiqa ichida takrorlanmaydi (akkauntlar orasida aylanib qolmaslik uchun).");
                else
                {
                    var next = PickTarget(name, out note);
                    if (next != null)
                    {
                        try
                        {
                            using (Lock()) UseLocked(next, false, name);
                            ev["autoFrom"] = name; ev["autoTo"] = next;
                            note = L.T("Terminalda (yoki VS Code'da) 'davom et' deb yozing — sessiya yangi akkauntda davom etadi.");
                        }
                        catch (Exception e) { note = L.F("Avtomatik o'tib bo'lmadi: {0}", e.Message); }
                    }
                }
                if (note != null) ev["autoNote"] = note;
            }
            Store.WriteAtomic(LastLimitPath, Json.Write(ev, true));
            Store.Log("limits.log", "claude\t" + name + "\t" + ev.Str("entrypoint") + (ev.Str("autoTo") != null ? "\tauto -> " + ev.Str("autoTo") : ""));
        }

        // Avtomatik o'tish uchun eng bo'sh akkaunt (slotdagilar va 95% dan oshganlar o'tkazib yuboriladi).
        public string PickTarget(string exclude, out string note)
        {
            note = null;
            var idx = Index.Load();
            string best = null, soonName = null; double bestPct = double.MaxValue; DateTime? soon = null;
            foreach (var n in idx.Names(PID))
            {
                if (n == exclude || Contexts.SlotOf(PID, n) != null) continue;
                var u = CodexProvider.ToUsage(BestUsage((idx.Get(PID, n) ?? new JObj()).Str(Mark)));
                double pct = 50; // kesh yo'q - noma'lum
                if (u != null)
                {
                    pct = 0;
                    DateTime? free = null;
                    foreach (var w in new[] { u.Find("session"), u.Find("weekly") })
                    {
                        var p = Fmt.Pct(w) ?? 0;
                        pct = Math.Max(pct, p);
                        // The account is free again once its last full window resets.
                        if (p >= 95 && w.ResetsAt != null && (free == null || w.ResetsAt > free)) free = w.ResetsAt;
                    }
                    if (pct >= 95)
                    {
                        if (free != null && (soon == null || free < soon)) { soon = free; soonName = n; }
                        continue;
                    }
                }
                if (pct < bestPct) { bestPct = pct; best = n; }
            }
            if (best == null)
                note = idx.Names(PID).Count < 2 ? L.T("Ikkinchi akkaunt yo'q.")
                    : soon != null ? L.F("Boshqa akkauntlar ham limitda. Eng yaqin tiklanish: {0}, {1}.", soonName, Fmt.Time(soon))
                    : L.T("Boshqa akkauntlar ham limitda.");
            return best;
        }

        // ------------------------------------------------------------- holat

        // claude.exe (terminal, VS Code kengaytmasi) va Claude.exe (Desktop) bir nomda: yo'li bo'yicha ajratiladi.
        private static void CountSessions(out int desktop, out int vscode, out int terminal)
        {
            desktop = 0; vscode = 0; terminal = 0;
            foreach (var s in Sys.Processes(PID))
            {
                var p = (s.Path ?? "").ToLowerInvariant();
                if (p == "") continue;
                if (p.Contains(@"\anthropicclaude\") || p.Contains(@"\windowsapps\")) desktop++;
                else if (p.Contains(@"\.vscode") || p.Contains(@"\.cursor") || p.Contains(@"\.windsurf")) vscode++;
                else terminal++;
            }
            if (desktop > 0) desktop = 1;
        }

        public override ProviderStatus Status()
        {
            var st = new ProviderStatus { Id = PID, Title = Title, Subtitle = Subtitle };
            var idx = Index.Load();
            var live = ReadLive(null);
            var res = Resolve(live, idx);
            st.Active = res.Name;
            st.ActiveBy = res.By;
            st.LiveEmail = live.CredText == null ? null : live.Email;
            // The marker and the block name different accounts: someone signed in without AI Switch.
            st.Mismatch = live.CredOrg != null && live.BlockOrg != null && live.CredOrg != live.BlockOrg;
            st.EnvOverrides = Sys.EnvSet("CLAUDE_CODE_OAUTH_TOKEN", "ANTHROPIC_API_KEY", "ANTHROPIC_AUTH_TOKEN");
            st.SwitchedAt = idx.SwitchedAt(PID);
            foreach (var n in idx.Names(PID))
            {
                var m = idx.Get(PID, n) ?? new JObj();
                bool active = n == res.Name;
                st.Accounts.Add(new Account
                {
                    Provider = PID, Name = n, Email = m.Str("email"), Active = active, Plan = m.Str("plan"),
                    LoginExp = active && res.By != "block" ? live.RefreshExp : Ts.From(m["loginExp"]),
                    Usage = CodexProvider.ToUsage(BestUsage(m.Str(Mark))),
                    History = History.Read(PID, n, History.KeepDays),
                    Slot = Contexts.SlotOf(PID, n)
                });
            }
            int desk, vs, term; CountSessions(out desk, out vs, out term);
            st.Desktop = desk; st.VsCode = vs; st.Terminal = term;
            st.Last = ReadLastLimit();
            return st;
        }

        // ------------------------------------------------------------- settings.json

        /// <summary>True for our own commands: a quoted aiswitch.exe path, or a legacy claude-switch one.</summary>
        public static bool IsOurs(string command)
        {
            var c = (command ?? "").Replace('\\', '/').ToLowerInvariant();
            return c.Contains("/aiswitch.exe\"") || c.Contains("claude-switch");
        }

        /// <summary>
        /// Installs or removes our statusLine and our hooks.StopFailure group in Claude Code's
        /// settings.json, after a backup of the file. A statusLine of another program stays.
        /// </summary>
        public static List<string> PatchSettings(bool install, string cliPath)
        {
            var log = new List<string>();
            var path = SettingsPath;
            var text = Store.ReadText(path);
            var s = string.IsNullOrWhiteSpace(text) ? new JObj() : Json.TryParseObj(text);
            if (s == null) throw new InvalidOperationException(L.F("{0} JSON obyekt emas.", path));
            var cli = "\"" + cliPath.Replace('\\', '/') + "\"";
            var sl = s.Obj("statusLine");
            var slCmd = sl == null ? null : sl.Str("command");
            if (install)
            {
                if (!string.IsNullOrEmpty(slCmd) && !IsOurs(slCmd)) log.Add(L.F("statusLine: SIZDA BOSHQA status line bor - tegilmadi ({0})", slCmd));
                else { s["statusLine"] = new JObj { { "type", "command" }, { "command", cli + " statusline" } }; log.Add(L.T("statusLine: qo'shildi")); }
            }
            else if (IsOurs(slCmd)) { s.Remove("statusLine"); log.Add(L.T("statusLine: olib tashlandi")); }

            // Our older entries (and claude-switch's) go first, so install leaves exactly one.
            var hooks = s.Obj("hooks");
            var groups = hooks == null ? null : hooks.Arr("StopFailure");
            bool removed = false;
            if (groups != null)
                foreach (var g in groups.ToArray())
                {
                    var hs = g is JObj ? ((JObj)g).Arr("hooks") : null;
                    if (hs == null) continue;
                    removed |= hs.RemoveAll(h => h is JObj && IsOurs(((JObj)h).Str("command"))) > 0;
                    if (hs.Count == 0) groups.Remove(g);
                }
            if (install)
            {
                if (groups == null) s.Child("hooks")["StopFailure"] = groups = new List<object>();
                groups.Add(new JObj { { "matcher", "rate_limit" }, { "hooks", new List<object> { new JObj { { "type", "command" }, { "command", cli + " hook claude-limit" } } } } });
                log.Add(L.T("hooks.StopFailure (rate_limit): qo'shildi"));
            }
            else if (removed) log.Add(L.T("hooks.StopFailure: AI Switch yozuvi olib tashlandi"));
            if (groups != null && groups.Count == 0) { hooks.Remove("StopFailure"); if (!hooks.Keys.Any()) s.Remove("hooks"); }

            if (log.Count == 0) return log;
            if (text != null)
            {
                var bak = path + ".bak-" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff");
                File.Copy(path, bak, true);
                log.Add(L.F("zaxira: {0}", bak));
            }
            Store.WriteAtomic(path, Json.Write(s, true));
            return log;
        }
    }
}
