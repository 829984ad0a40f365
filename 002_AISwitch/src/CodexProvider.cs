/*
 * Keeps several Codex logins switchable by treating auth.json in the Codex home folder as the only
 * live state. Save copies that file's text into a named profile and records account id, email and
 * plan in the shared Index. Use writes a stored profile's text back over the file, then re-reads
 * it to check the result. Resolve ties the live file to a profile, first by token and then by
 * account id, and almost every operation starts from that answer. Usage comes from the service,
 * cached per account id, or from the newest local rollout log; Normalize turns both into one
 * windows list, and Poll passes it to CheckLimit, which may switch accounts through UseLocked.
 * Mutating calls run under the provider Lock, and Index edits reload the Index under Index.Lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace AISwitch
{
    // ChatGPT Codex adapteri.
    //
    // Login: %CODEX_HOME%\auth.json (standart ~/.codex\auth.json). Profil: oddiy yozib olish.
    // O'tish: o'sha faylga yozish.
    // Usage: GET https://chatgpt.com/backend-api/wham/usage
    class CodexProvider : Provider
    {
        /// <summary>
        /// Serves as the provider id in Index, Store, Journal and Backoff keys, as the command name
        /// looked up on PATH, and as the process name that CountSessions counts.
        /// </summary>
        public const string PID = "codex";
        /// <summary>
        /// When this environment variable is set, CallUsage takes its JSON from Http.Fake instead
        /// of the network, and the offline checks in FetchUsage and Poll no longer block the
        /// request.
        /// </summary>
        public const string UsageFakeEnv = "AI_SWITCH_CODEX_USAGE_FILE";

        public override string Id { get { return PID; } }
        public override string Title { get { return "ChatGPT Codex"; } }
        public override string Subtitle { get { return L.T("Codex ilovasi, VS Code va terminal"); } }

        // ---------------------------------------------------------------- o'qish/yozish

        // CODEX_HOME - codex o'zi ishlatadigan papka sozlamasi.
        public static string Home
        {
            get
            {
                var ch = Environment.GetEnvironmentVariable("CODEX_HOME");
                // An empty CODEX_HOME counts as unset, so the folder under the user profile is
                // used.
                return string.IsNullOrEmpty(ch) ? Path.Combine(Store.UserProfile, ".codex") : ch;
            }
        }

        // Codex login'ni fayl emas, kalitlar omborida yoki xotirada saqlasa
        // (cli_auth_credentials_store = "keyring"|"auto"|"ephemeral"), auth.json orqali almashtirib bo'lmaydi.
        public static bool KeyringMode()
        {
            // A missing config.toml reads as empty text, so the method returns false and file mode
            // is assumed.
            var cfg = Store.ReadText(Path.Combine(Home, "config.toml")) ?? "";
            // The key must start a line (multiline mode) and have a double-quoted value. A
            // commented-out line, single quotes or the value file do not match.
            return Regex.IsMatch(cfg, @"(?m)^\s*cli_auth_credentials_store\s*=\s*""(keyring|auto|ephemeral)""");
        }

        internal static string CodexExe
        {
            get
            {
                var f = Environment.GetEnvironmentVariable("AI_SWITCH_CODEX_EXE");
                // A non-empty AI_SWITCH_CODEX_EXE overrides the PATH lookup. A null result makes
                // Add fail with its command-not-found message.
                return string.IsNullOrEmpty(f) ? Sys.Which(PID) : f;
            }
        }

        public override bool Relevant()
        {
            // The provider is listed once any Codex profile is saved, even if no live login file
            // exists.
            if (Index.Load().Names(PID).Count > 0) return true;
            return File.Exists(Path.Combine(Home, "auth.json"));
        }

        // JWT payload = ikkinchi bo'lak, base64url. Imzo tekshirilmaydi.
        internal static JObj JwtPayload(string jwt)
        {
            // Returns null for empty input, fewer than two dot-separated parts, bad base64 or
            // non-JSON content, so callers only test for null.
            if (string.IsNullOrEmpty(jwt)) return null;
            var parts = jwt.Split('.');
            if (parts.Length < 2) return null;
            try
            {
                // Base64url uses - and _ and drops padding, so both characters are mapped back and
                // = is appended until the length is a multiple of 4. For example, a 22-character
                // segment gets two = to reach 24.
                var b64 = parts[1].Replace('-', '+').Replace('_', '/');
                while (b64.Length % 4 != 0) b64 += "=";
                return Json.ParseObj(Encoding.UTF8.GetString(Convert.FromBase64String(b64)));
            }
            catch { return null; }
        }

        public static CodexLive Parse(string text, string path)
        {
            // The result always carries Path and Text, so callers test Text == null for a missing
            // file. Unparseable text leaves every other field null.
            var l = new CodexLive { Path = path, Text = text };
            var j = Json.TryParseObj(text);
            if (j == null) return l;
            l.AuthMode = j.Str("auth_mode");
            // HasApiKey is set only for a non-empty OPENAI_API_KEY. SaveFrom and Status use it to
            // explain why no account id is present.
            l.HasApiKey = !string.IsNullOrEmpty(j.Str("OPENAI_API_KEY"));
            var tok = j.Obj("tokens");
            if (tok != null)
            {
                l.AccountId = tok.Str("account_id");
                l.RefreshToken = tok.Str("refresh_token");
                l.AccessToken = tok.Str("access_token");
                // Email and plan come from the id_token claims, not from the outer JSON.
                var idp = JwtPayload(tok.Str("id_token"));
                if (idp != null)
                {
                    l.Email = idp.Str("email");
                    var auth = idp.Obj("https://api.openai.com/auth");
                    if (auth != null)
                    {
                        l.Plan = auth.Str("chatgpt_plan_type");
                        // The claim's account id is used only when tokens.account_id is missing or
                        // empty.
                        if (string.IsNullOrEmpty(l.AccountId)) l.AccountId = auth.Str("chatgpt_account_id");
                    }
                }
                // AccessExp stays null when the access token has no exp claim, and the expiry
                // checks in FetchUsage and Poll then let the token through.
                var axp = JwtPayload(l.AccessToken);
                if (axp != null && axp.Num("exp") != null)
                    l.AccessExp = Ts.FromNum(axp.Num("exp").Value);
            }
            return l;
        }

        public static CodexLive ReadLive(string home)
        {
            // A null home means the main Home folder. Slot folders and the temporary login folder
            // pass their own path.
            var path = Path.Combine(home ?? Home, "auth.json");
            return Parse(Store.ReadText(path), path);
        }

        // Hozirgi login ma'lum profilga tegishlimi? Token orqali (brauzerda qayta kirilganda tokenlar
        // o'zgaradi, lekin account_id bir xil). Hech narsa topilmasa - account.id bo'yicha.
        public class Res { public string Name; public string By; }

        public static Res Resolve(CodexLive live, Index idx)
        {
            var r = new Res();
            // A missing live file gives an empty Res with Name and By null, which every caller
            // treats as no active profile.
            if (live.Text == null) return r;
            foreach (var n in idx.Names(PID))
            {
                try
                {
                    // A profile that cannot be read or parsed is skipped by the empty catch, so
                    // one broken profile does not stop the search.
                    var auth = Parse(Store.ReadProfile(PID, n).Str("auth"), null);
                    // Empty tokens never count as a match, so two files that both lack tokens are
                    // not paired.
                    var byR = !string.IsNullOrEmpty(live.RefreshToken) && live.RefreshToken == auth.RefreshToken;
                    var byA = !string.IsNullOrEmpty(live.AccessToken) && live.AccessToken == auth.AccessToken;
                    if (byR || byA) return new Res { Name = n, By = "token" };
                }
                catch { }
            }
            // The fallback compares only the account id stored in Index metadata and reports By =
            // acct. The stored tokens may then differ from the live ones.
            var byAcct = idx.FindBy(PID, "accountId", live.AccountId);
            return byAcct == null ? r : new Res { Name = byAcct, By = "acct" };
        }

        public override List<string> Save(string name, bool force)
        {
            // The license is checked before the provider lock is taken. SaveFrom takes no lock
            // itself, so code that already holds the lock calls it directly.
            License.Require("accounts");
            using (Lock()) return SaveFrom(name, null, force);
        }

        public static List<string> SaveFrom(string name, string home, bool force)
        {
            Store.AssertName(name);
            var live = ReadLive(home);
            if (live.Text == null)
                throw new InvalidOperationException(L.F("Codex login'i topilmadi ({0}). Avval: codex login", live.Path));
            // A login without an account id cannot be stored. A login that only has an API key
            // gets its own message.
            if (string.IsNullOrEmpty(live.AccountId))
            {
                if (live.HasApiKey)
                    throw new InvalidOperationException(L.T("Codex API kalit bilan ishlayapti - faqat ChatGPT login'i almashtiriladi."));
                throw new InvalidOperationException(L.T("Codex login'i qaysi akkauntga tegishli ekanini aniqlab bo'lmadi (account_id yo'q)."));
            }
            var idx = Index.Load();
            // The check for a token already saved under another name runs only for the main home.
            // Slot and temporary folders skip it.
            if (home == null)
            {
                var res = Resolve(live, idx);
                if (res.By == "token" && res.Name != name)
                    throw new InvalidOperationException(L.F("Bu login allaqachon '{0}' nomi bilan saqlangan.", res.Name));
            }
            // An account id maps to one name only. Saving account A under a new name while it is
            // stored under another fails whatever force says.
            var byAcct = idx.FindBy(PID, "accountId", live.AccountId);
            if (byAcct != null && byAcct != name)
                throw new InvalidOperationException(L.F("Bu akkaunt ({0}) allaqachon '{1}' nomi bilan saqlangan.", live.Email, byAcct));
            var existing = idx.Get(PID, name);
            // force only allows reusing a name that currently points at a different account.
            if (existing != null && existing.Str("accountId") != live.AccountId && !force)
                throw new InvalidOperationException(L.F("'{0}' nomi boshqa akkauntga band ({1}). Ustidan yozish uchun -Force qo'shing.", name, existing.Str("email")));

            // The profile keeps the raw auth.json text unchanged, so a later Use writes back
            // exactly the bytes that were read.
            var prof = new JObj { { "v", 1d }, { "savedAt", DateTime.Now.ToString("o") }, { "auth", live.Text } };
            Store.WriteProfile(PID, name, prof);

            var meta = new JObj { { "accountId", live.AccountId }, { "email", live.Email }, { "plan", live.Plan }, { "savedAt", DateTime.Now.ToString("o") } };
            JObj prev;
            using (Index.Lock())
            {
                // The Index is reloaded under its lock so changes made since the earlier Load are
                // kept. switchedAt is copied over because meta replaces the whole entry.
                idx = Index.Load();
                prev = idx.Get(PID, name);
                if (prev != null && prev.Has("switchedAt")) meta["switchedAt"] = prev["switchedAt"];
                idx.Set(PID, name, meta);
                // Only a save from the main home marks the name active. Slot and temporary saves
                // leave the active marker alone.
                if (home == null) idx.SetActive(PID, name);
                idx.Save();
            }
            // The add entry is written only for a new name, so refreshing an existing profile
            // leaves no journal entry.
            if (prev == null) Journal.Write(PID, "add", null, null, name, null);
            return new List<string> { L.F("Saqlandi: {0} ({1}, {2})", name, live.Email, live.Plan) };
        }

        // ------------------------------------------------------------- o'tish

        public override SwitchResult Use(string target, bool force)
        {
            License.Require("accounts");
            using (Lock()) return UseLocked(target, force, null);
        }

        /// <summary>
        /// autoFor is non-null only for automatic switches, where it names the account that hit its
        /// limit. It changes only which journal entry is written.
        /// </summary>
        private SwitchResult UseLocked(string target, bool force, string autoFor)
        {
            Store.AssertName(target);
            var idx = Index.Load();
            if (!idx.Has(PID, target))
                throw new InvalidOperationException(L.F("Akkaunt topilmadi: {0}. Mavjud: {1}", target, string.Join(", ", idx.Names(PID))));
            Contexts.AssertNotSlotted(PID, target);
            var prof = Store.ReadProfile(PID, target);
            var meta = idx.Get(PID, target);
            var live = ReadLive(null);
            var res = Resolve(live, idx);
            var result = new SwitchResult { Provider = PID, From = res.Name, To = target, Email = meta.Str("email") };
            // Using the account that is already live writes nothing. It copies the live file's
            // current text into its profile and returns with AlreadyActive set.
            if (res.Name == target)
            {
                SaveFrom(target, null, false);
                result.AlreadyActive = true;
                return result;
            }

            var text = prof.Str("auth");
            var want = Parse(text, null);
            // The stored text must parse and carry the account id recorded in Index. Otherwise
            // BadProfile is thrown before the live file is touched.
            if (string.IsNullOrEmpty(want.AccountId) || want.AccountId != meta.Str("accountId"))
                throw BadProfile(target);

            if (live.Text != null)
            {
                // Before the file is overwritten, the live login is saved back into its own
                // profile so that profile keeps the newest tokens.
                if (res.Name != null) SaveFrom(res.Name, null, false);
                else
                {
                    // An unmatched live login blocks the switch unless force is set. With force,
                    // its text is sent to Store.Backup and the path is reported as a warning.
                    if (!force)
                        throw new InvalidOperationException(L.F("Hozirgi Codex login'i ({0}) saqlanmagan. Avval saqlang: aiswitch save codex <nom>  (yoki -Force)", live.Email));
                    var backup = new JObj { { "auth", live.Text } };
                    result.Warnings.Add(L.F("Hozirgi login hech bir profilga tegishli emas - zaxiraga olindi: {0}", Store.Backup(PID, backup)));
                }
            }

            bool wrote = false;
            try
            {
                // wrote records whether the file was already replaced. A failure after the write
                // calls UndoFile with the old text; a failure before it passes 0 and undoes
                // nothing.
                Store.WriteAtomic(live.Path, text);
                wrote = true;
                var read = ReadLive(null);
                // The re-read must show the same account id and refresh token as the profile, or
                // the write counts as failed and is rolled back.
                if (read.AccountId != want.AccountId || read.RefreshToken != want.RefreshToken)
                    throw new InvalidOperationException(L.T("Yozishdan keyin tekshiruv o'tmadi - login fayli kutilganidek emas."));
            }
            catch (Exception e)
            {
                throw SwitchFailed(target, e, wrote ? UndoFile(live.Path, text, live.Text) : UndoOk, res.Name, live.Text != null);
            }

            try
            {
                // A failed Index update is only a warning, because auth.json already holds the new
                // login at this point.
                using (Index.Lock()) { idx = Index.Load(); idx.SetActive(PID, target); idx.MarkSwitched(PID); idx.Save(); }
            }
            catch (Exception e) { result.Warnings.Add(L.F("Akkauntlar ro'yxatini yangilab bo'lmadi: {0}", e.Message)); }

            if (autoFor != null) Journal.Write(PID, "auto", res.Name, target, autoFor, autoFor);
            else Journal.Write(PID, "switch", res.Name, target, target, null);

            // Running Codex processes keep the old login, so their count becomes a restart hint.
            int desk, vs, term; CountSessions(out desk, out vs, out term);
            result.Terminal = term; result.VsCode = vs;
            if (desk + vs + term > 0)
                result.NextSteps.Add(L.F("Ochiq Codex: {0}. Ishlab turgan Codex eski akkauntda qoladi - qayta ishga tushiring.", SessionsText(desk, vs, term)));
            result.NextSteps.Add(L.T("chatgpt.com (brauzer) o'z login'i bilan ishlaydi - u yerda alohida chiqib-kiriladi."));
            return result;
        }

        private static string SessionsText(int desk, int vs, int term)
        {
            // For desk 1, vs 2 and term 0 the result is the app label, then the editor label with
            // (2), and no terminal part. The app never gets a count because CountSessions caps it
            // at 1.
            var parts = new List<string>();
            if (desk > 0) parts.Add(L.T("Codex ilovasi"));
            if (vs > 0) parts.Add("VS Code (" + vs + ")");
            if (term > 0) parts.Add(L.T("terminal") + " (" + term + ")");
            return string.Join(", ", parts);
        }

        // Alohida oyna (slot): har slot o'z CODEX_HOME papkasini oladi - alohida auth.json,
        // config.toml asosiy papkadan ko'chiriladi.
        public List<string> SlotIn(string name, string dir)
        {
            using (Lock())
            {
                var idx = Index.Load();
                // Checks run in this order: the name is known, logins are stored in files, the
                // account is not the main login's current one, and the stored account id matches
                // Index.
                if (!idx.Has(PID, name)) throw new InvalidOperationException(L.F("Akkaunt topilmadi: {0}. Mavjud: {1}", name, string.Join(", ", idx.Names(PID))));
                if (KeyringMode()) throw new InvalidOperationException(L.T("Codex login'i fayl emas, kalitlar omborida yoki xotirada (cli_auth_credentials_store) - alohida oyna faqat file rejimida ishlaydi."));
                if (Resolve(ReadLive(null), idx).Name == name) throw new InvalidOperationException(L.F("{0} hozir asosiy login'da faol. Avval boshqa akkauntga o'ting (aiswitch use codex <nom>), keyin alohida oynaga o'tkazing.", name));
                var text = Store.ReadProfile(PID, name).Str("auth");
                var auth = Parse(text, null);
                if (string.IsNullOrEmpty(auth.AccountId) || auth.AccountId != idx.Get(PID, name).Str("accountId")) throw BadProfile(name);
                Directory.CreateDirectory(dir);
                var cfg = Path.Combine(Home, "config.toml");
                var scfg = Path.Combine(dir, "config.toml");
                // config.toml is copied only when the slot has none, so edits made inside the slot
                // survive a later SlotIn.
                if (File.Exists(cfg) && !File.Exists(scfg)) File.Copy(cfg, scfg);
                // Only the slot's auth.json is written. The Index and the active marker are not
                // changed.
                Store.WriteAtomic(Path.Combine(dir, "auth.json"), text);
                return new List<string> { L.F("Codex: {0} login'i alohida papkaga yozildi", name) };
            }
        }

        public List<string> SlotOut(string name, string dir)
        {
            using (Lock())
            {
                var jsonPath = Path.Combine(dir, "auth.json");
                // A slot without auth.json is a no-op and returns an empty message list.
                if (!File.Exists(jsonPath)) return new List<string>();
                // The slot's file is saved back into the named profile only while it still has an
                // account id. Either way the file is then deleted, so a login without an id is
                // dropped.
                if (!string.IsNullOrEmpty(ReadLive(dir).AccountId)) SaveFrom(name, dir, false);
                File.Delete(jsonPath);
                return new List<string> { L.F("Codex: {0} login'i profilga qaytarildi", name) };
            }
        }

        // codex login vaqtinchalik alohida CODEX_HOME bilan ishga tushiriladi - hozirgi login'ga tegilmaydi.
        public override int Add(string name, bool force, Action<string> say)
        {
            License.Require("accounts");
            Store.AssertName(name);
            var idx = Index.Load();
            // force allows logging in again under an existing name. It is also passed to SaveFrom,
            // where it permits overwriting a name held by another account.
            if (idx.Has(PID, name) && !force)
                throw new InvalidOperationException(L.F("'{0}' allaqachon bor. Qayta kirish (login yangilash) uchun: aiswitch add codex {0} -Force", name));
            var codex = CodexExe;
            if (codex == null) throw new InvalidOperationException(L.T("codex buyrug'i topilmadi (PATH)."));
            var tmp = Store.Dir("tmp");
            // The temporary folder name takes the first 8 hex characters of a new GUID, so
            // parallel Add calls get different folders.
            var home = Path.Combine(tmp, "codex-login-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(home);
            // The handle from TmpSweep.Hold is disposed in finally, just before the folder is
            // deleted.
            var keep = TmpSweep.Hold(home);
            int rc = 1;
            try
            {
                say("");
                say(L.F("Brauzer ochiladi. '{0}' uchun KERAKLI ChatGPT akkaunti bilan kiring.", name));
                say(L.T("Agar brauzer o'zi boshqa akkaunt bilan kirib ketsa: chiqing (Log out) yoki havolani inkognito oynada oching."));
                say(L.T("Hozirgi Codex login'iga tegilmaydi."));
                say("");
                var psi = Sys.Psi(codex, "login");
                // EnvironmentVariables only reach the child process when UseShellExecute is false.
                // The child's CODEX_HOME points at the temporary folder, so the main auth.json is
                // not written.
                psi.UseShellExecute = false;
                psi.EnvironmentVariables["CODEX_HOME"] = home;
                // Waits with no timeout until the login command exits.
                using (var p = Process.Start(psi)) { p.WaitForExit(); rc = p.ExitCode; }
                // The login is saved only on exit code 0, under the provider lock. Because the
                // temporary home is passed, the new login does not become active.
                if (rc == 0)
                    using (Lock()) foreach (var l in SaveFrom(name, home, force)) say(l);
            }
            finally { keep.Dispose(); try { Directory.Delete(home, true); } catch { } }
            // rc stays 1 if starting the process threw, but that exception escapes first, so this
            // line only reports a real non-zero exit code.
            if (rc != 0) throw new InvalidOperationException(L.F("Login yakunlanmadi (kod {0}).", rc));
            say(L.F("Endi o'tish uchun: aiswitch use codex {0}", name));
            return 0;
        }

        // ------------------------------------------------------------- USAGE

        private static string UsageDir { get { return Store.Dir("usage", PID); } }
        /// <summary>
        /// The cache is keyed by account id, so each profile mapped to the same id reads the same
        /// file.
        /// </summary>
        private static string ApiPath(string acct) { return Path.Combine(UsageDir, acct + ".api.json"); }

        private static void AddWin(List<object> list, JObj w, string label, bool model)
        {
            // A window without used_percent is dropped entirely.
            if (w == null || w.Num("used_percent") == null) return;
            var secs = w.Num("limit_window_seconds");
            // window_minutes is used only when limit_window_seconds is absent. For example, 300
            // minutes becomes 18000 s.
            if (secs == null && w.Num("window_minutes") != null) secs = w.Num("window_minutes").Value * 60;
            var kind = "model";
            // Only top-level windows are classified by length: 18000 s ±120 is session, 604800
            // ±600 weekly, 2592000 ±3600 monthly and 86400 ±300 daily. Any other length stays
            // model.
            if (!model && secs != null)
            {
                var s = secs.Value;
                if (Math.Abs(s - 18000) < 120) kind = "session";
                else if (Math.Abs(s - 604800) < 600) kind = "weekly";
                else if (Math.Abs(s - 2592000) < 3600) kind = "monthly";
                else if (Math.Abs(s - 86400) < 300) kind = "daily";
            }
            // An unlabelled window of unknown length gets an hour label: 7200 s gives 2 before the
            // word for hours.
            if (kind == "model" && label == null && secs != null) label = L.F("{0} soatlik", Math.Round(secs.Value / 3600));

            // reset_at wins over resets_at, and the raw value is kept for Ts.From to read later.
            var reset = w["reset_at"] ?? w["resets_at"];
            var used = w.Num("used_percent").Value;
            // Ishlatilmagan oyna: reset_after_seconds oyna uzunligiga teng - reset vaqti haqiqiy emas, ko'rsatilmaydi.
            var afterS = w.Num("reset_after_seconds");
            // For example, used 0, window 18000 and reset_after_seconds 17950 differ by 50, which
            // is under 90, so the reset time is dropped.
            if (used <= 0 && afterS != null && secs != null && Math.Abs(afterS.Value - secs.Value) < 90) reset = null;

            list.Add(new JObj { { "kind", kind }, { "label", label }, { "used_percentage", used }, { "resets_at", reset } });
        }

        public static JObj Normalize(JObj r, double t, string source)
        {
            // t is in milliseconds (CallUsage passes Ts.NowMs), and source records api or the
            // provider id for rollout data.
            var n = new JObj { { "t", t }, { "source", source } };
            var wins = new List<object>();
            var rl = r.Obj("rate_limit");
            // Primary and secondary windows are classified by length. Additional and code-review
            // windows are always kind model, labelled by limit_name, metered_feature or Model.
            if (rl != null) { AddWin(wins, rl.Obj("primary_window"), null, false); AddWin(wins, rl.Obj("secondary_window"), null, false); }
            foreach (var o in r.Arr("additional_rate_limits") ?? new List<object>())
            {
                var a = o as JObj; if (a == null) continue;
                var nm = a.Str("limit_name") ?? a.Str("metered_feature") ?? "Model";
                var arl = a.Obj("rate_limit");
                if (arl != null) { AddWin(wins, arl.Obj("primary_window"), nm, true); AddWin(wins, arl.Obj("secondary_window"), nm, true); }
            }
            var cr = r.Obj("code_review_rate_limit");
            if (cr != null) AddWin(wins, cr.Obj("primary_window"), "Code review", true);
            n["windows"] = wins;
            n["plan"] = r.Str("plan_type");
            // limitReached is true if rate_limit.limit_reached is set or any
            // rate_limit_reached_type is present, even without a rate_limit object.
            n["limitReached"] = rl != null && rl.Bool("limit_reached") || r.Str("rate_limit_reached_type") != null;
            n["reachedType"] = r.Str("rate_limit_reached_type");
            return n;
        }

        private static JObj CallUsage(string accessToken, string accountId)
        {
            string json;
            if (Http.Faked(UsageFakeEnv)) json = Http.Fake(UsageFakeEnv);
            else json = Http.Get("https://chatgpt.com/backend-api/wham/usage", new Dictionary<string, string> { { "Authorization", "Bearer " + accessToken }, { "ChatGPT-Account-Id", accountId } }, 20000);
            var o = Json.TryParseObj(json);
            // A reply that is not a JSON object throws FormatException, so callers' catch blocks
            // pass it to Backoff like a network failure.
            if (o == null) throw new FormatException(L.T("server javobi tanilmadi (format o'zgargan bo'lishi mumkin)"));
            return Normalize(o, Ts.NowMs, "api");
        }

        public override List<string> FetchUsage(bool force)
        {
            var log = new List<string>();
            // In local-only mode, or when the service channel is off, nothing is requested and the
            // log holds a single note.
            if (Settings.UsageLocal)
            {
                log.Add(LocalOnlyNote);
                return log;
            }
            if (!Channel.ServiceEnabled(PID))
            {
                log.Add(Channel.DisabledNote(Title));
                return log;
            }
            // The minimum refresh interval defaults to 120 seconds.
            var minI = Channel.MinIntervalSec(PID, 120);
            if (Store.Offline && !Http.Faked(UsageFakeEnv))
            {
                log.Add(L.T("AI_SWITCH_OFFLINE: serverga so'rov yuborilmadi"));
                return log;
            }
            var idx = Index.Load();
            var live = ReadLive(null);
            var res = Resolve(live, idx);
            bool inactive = License.Has("inactive");
            foreach (var name in idx.Names(PID))
            {
                // Without the inactive feature, only the account that Resolve finds live is
                // refreshed.
                if (!inactive && name != res.Name) continue;
                var m = idx.Get(PID, name);
                var acct = m == null ? null : m.Str("accountId");
                if (string.IsNullOrEmpty(acct)) continue;
                var cache = ApiPath(acct);
                // A fresh cache skips the account. force shortens the interval by 120 s: with 300
                // the limit becomes 180, and with 120 it becomes 0, so nothing is skipped.
                if (File.Exists(cache) && (DateTime.Now - File.GetLastWriteTime(cache)).TotalSeconds < (force ? minI - 120 : minI))
                {
                    log.Add(L.F("{0}: yaqinda yangilangan", name));
                    continue;
                }

                CodexLive tok;
                var slot = Contexts.SlotOf(PID, name);
                // Tokens are taken from the slot's own auth.json first, then from the live file
                // for the active account, and otherwise from the stored profile.
                if (slot != null) tok = ReadLive(Contexts.SlotDir(slot, PID));
                else if (name == res.Name) tok = live;
                else
                {
                    try
                    {
                        tok = Parse(Store.ReadProfile(PID, name).Str("auth"), null);
                    }
                    catch { continue; }
                }
                if (string.IsNullOrEmpty(tok.AccessToken)) continue;
                // Tokens that expire within the next minute are skipped and the request is not
                // sent.
                if (tok.AccessExp != null && tok.AccessExp.Value < DateTime.Now.AddMinutes(1))
                {
                    log.Add(L.F("{0}: token muddati o'tgan - akkaunt faol bo'lganda Codex o'zi yangilaydi", name));
                    continue;
                }
                // Backoff is keyed by account id and guarded by an id derived from the token, so
                // the key is shared by every name for that account.
                var bkey = "codex|" + acct;
                var guard = Backoff.TokenId(tok.AccessToken);
                var until = Backoff.Until(bkey, guard, force);
                if (until != null)
                {
                    log.Add(L.F("{0}: server rad etgan ({1}) - {2} gacha qayta so'ralmaydi", name, Backoff.Code(bkey), Fmt.Time(until)));
                    continue;
                }
                try
                {
                    var u = CallUsage(tok.AccessToken, acct);
                    // On success the cache is rewritten, a history point is appended and the
                    // backoff for the key is cleared.
                    Store.WriteAtomic(cache, Json.Write(u, false));
                    AppendHistory(name, u);
                    Backoff.Ok(bkey);
                    log.Add(name + ": OK");
                }
                catch (Exception e)
                {
                    // Backoff.Fail returns the next allowed attempt time, which is shown to the
                    // user and written to usage.log.
                    var next = Backoff.Fail(bkey, Backoff.CodeOf(e), guard);
                    log.Add(L.F("{0}: xato {1}", name, e.Message) + " " + L.F("(keyingi urinish: {0})", Fmt.Time(next)));
                    Store.Log("usage.log", "codex " + name + ": " + e.Message + " -> " + next.ToString("s"));
                }
            }
            return log;
        }

        private static void AppendHistory(string name, JObj u)
        {
            // Only session and weekly percentages are kept; a missing one stays null. If two
            // windows share a kind, the later one wins.
            double? s = null, wk = null;
            foreach (var o in u.Arr("windows") ?? new List<object>())
            {
                var w = o as JObj; if (w == null) continue;
                if (w.Str("kind") == "session") s = w.Num("used_percentage");
                if (w.Str("kind") == "weekly") wk = w.Num("used_percentage");
            }
            // The usage's own t is used when present, otherwise the current time.
            History.Append(PID, name, u.Num("t") ?? Ts.NowMs, s, wk);
        }

        // ----------------------- ROLLOUT (codex sessiya fayllari)
        // Rollout rate_limits wham/usage ga o'xshash shaklda.
        private static JObj ReadRollout()
        {
            try
            {
                var root = Path.Combine(Home, "sessions");
                if (!Directory.Exists(root)) return null;
                FileInfo newest = null;
                // Only day folders laid out as year, month and day are scanned, for today and the
                // two previous days.
                for (int i = 0; i < 3; i++)
                {
                    var d = DateTime.Now.AddDays(-i);
                    var dir = Path.Combine(root, d.ToString("yyyy"), d.ToString("MM"), d.ToString("dd"));
                    if (!Directory.Exists(dir)) continue;
                    foreach (var f in new DirectoryInfo(dir).GetFiles("rollout-*.jsonl"))
                        if (newest == null || f.LastWriteTime > newest.LastWriteTime) newest = f;
                }
                if (newest == null) return null;
                string text;
                // The file is opened with shared read, write and delete access so the client
                // writing it is not disturbed.
                using (var fs = new FileStream(newest.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                {
                    // Only the last 512 KiB is read. The first line in the buffer may be cut off;
                    // if it passes the text filter, its parse simply fails and it is skipped.
                    var take = Math.Min(fs.Length, 512 * 1024);
                    fs.Seek(fs.Length - take, SeekOrigin.Begin);
                    // take never exceeds 524288, so the int cast keeps its value.
                    var buf = new byte[take]; int n = fs.Read(buf, 0, (int)take);
                    text = Encoding.UTF8.GetString(buf, 0, n);
                }
                var lines = text.Split('\n');
                // Lines are scanned from the end, so the newest matching entry wins.
                for (int i = lines.Length - 1; i >= 0; i--)
                {
                    var line = lines[i];
                    // A plain substring test skips most lines before any JSON parsing.
                    if (line.IndexOf("\"rate_limits\"", StringComparison.Ordinal) < 0 || line.IndexOf("token_count", StringComparison.Ordinal) < 0) continue;
                    var o = Json.TryParseObj(line);
                    var p = o == null ? null : o.Obj("payload");
                    var rl = p == null ? null : p.Obj("rate_limits");
                    if (rl == null) continue;
                    // A missing or unreadable timestamp falls back to the file's last write time.
                    var t = Ts.From(o["timestamp"]) ?? newest.LastWriteTime;
                    var wrapper = new JObj();
                    var rate = new JObj();
                    // The rollout's primary and secondary entries are renamed to the window names
                    // Normalize expects, and limit_reached is derived from the reached type.
                    rate["primary_window"] = rl.Obj("primary");
                    rate["secondary_window"] = rl.Obj("secondary");
                    rate["limit_reached"] = rl.Str("rate_limit_reached_type") != null;
                    wrapper["rate_limit"] = rate;
                    wrapper["plan_type"] = rl.Str("plan_type");
                    wrapper["rate_limit_reached_type"] = rl.Str("rate_limit_reached_type");
                    // source is set to the provider id, which marks the data as coming from the
                    // local log rather than the api.
                    return Normalize(wrapper, new DateTimeOffset(t).ToUnixTimeMilliseconds(), PID);
                }
            }
            catch { }
            // Any error during the scan or read gives null, the same as having no log.
            return null;
        }

        internal static Usage ToUsage(JObj u)
        {
            if (u == null) return null;
            // T and ResetsAt go through Ts.From, so missing values become null rather than
            // failing.
            var r = new Usage { Source = u.Str("source"), T = Ts.From(u["t"]) };
            foreach (var o in u.Arr("windows") ?? new List<object>())
            {
                var w = o as JObj; if (w == null) continue;
                r.Windows.Add(new Win { Kind = w.Str("kind"), Label = w.Str("label"), Pct = w.Num("used_percentage"), ResetsAt = Ts.From(w["resets_at"]) });
            }
            return r;
        }

        // Faol akkaunt uchun: rollout keshdan yangiroq va o'tishdan keyin yozilgan bo'lsa - rollout, aks holda kesh.
        private JObj BestUsage(string acct, bool active, DateTime? switchedAt)
        {
            // Inactive accounts always get the cache, since the rollout log only reflects the live
            // login.
            var cache = Json.TryParseObj(Store.ReadText(ApiPath(acct)));
            if (!active) return cache;
            var roll = ReadRollout();
            if (roll == null) return cache;
            var rt = Ts.From(roll["t"]);
            // The rollout is used only if it is newer than the last switch and newer than the
            // cache. Otherwise a rollout left from the previous account would be shown.
            if (rt != null && (switchedAt == null || rt.Value > switchedAt.Value) && (cache == null || (roll.Num("t") ?? 0) > (cache.Num("t") ?? 0))) return roll;
            return cache;
        }

        private static void CountSessions(out int desktop, out int vscode, out int terminal)
        {
            desktop = 0; vscode = 0; terminal = 0;
            foreach (var s in Sys.Processes(PID))
            {
                // Processes without a readable path are not counted.
                var p = (s.Path ?? "").ToLowerInvariant();
                if (p == "") continue;
                // Paths are matched in lower case: an app install path counts as desktop, editor
                // extension folders as editor, and everything else as terminal.
                if (p.Contains(@"\windowsapps\") || p.Contains("openai.codex")) desktop++;
                else if (p.Contains(@"\.vscode") || p.Contains(@"\.cursor") || p.Contains(@"\.windsurf")) vscode++;
                else terminal++;
            }
            if (desktop > 0) desktop = 1; // bitta ilova ko'p jarayon sifatida uchraydi
        }
        public static bool Running() { int d, v, t; CountSessions(out d, out v, out t); return d + v + t > 0; }

        // ------------------------------------------------------------- holat

        public override ProviderStatus Status()
        {
            var st = new ProviderStatus { Id = PID, Title = Title, Subtitle = Subtitle };
            var idx = Index.Load();
            var live = ReadLive(null);
            var res = Resolve(live, idx);
            st.Active = res.Name;
            st.ActiveBy = res.By;
            // Shows the email, or the account id if there is no email, only when a live file
            // exists.
            st.LiveEmail = live.Text == null ? null : (live.Email ?? live.AccountId);
            st.SwitchedAt = idx.SwitchedAt(PID);
            foreach (var n in idx.Names(PID))
            {
                var m = idx.Get(PID, n) ?? new JObj();
                bool active = n == res.Name;
                st.Accounts.Add(new Account
                {
                    Provider = PID, Name = n, Email = m.Str("email"), Active = active,
                    Plan = PlanName(active ? (live.Plan ?? m.Str("plan")) : m.Str("plan")),
                    Usage = ToUsage(BestUsage(m.Str("accountId") ?? "", active, st.SwitchedAt)),
                    History = History.Read(PID, n, History.KeepDays),
                    Slot = Contexts.SlotOf(PID, n)
                });
            }
            int desk, vs, term; CountSessions(out desk, out vs, out term);
            // The Terminal field includes the desktop count, while Desktop still reports it
            // separately.
            st.Desktop = desk; st.VsCode = vs; st.Terminal = term + desk;
            if (desk + vs + term > 0)
                st.SessionHint = L.F("Codex ({0}): qayta ishga tushiring - ishlab turgan Codex eski akkauntda qoladi.", SessionsText(desk, vs, term));
            st.AfterSwitchHint = L.T("Codex ilovasini va ochiq codex sessiyalarini qayta ishga tushiring.");
            // Warns only for a live API-key login with no account id, the case that SaveFrom
            // refuses to store.
            if (live.Text != null && live.HasApiKey && string.IsNullOrEmpty(live.AccountId))
                st.Warnings.Add(L.T("Codex API kalit bilan ishlayapti - ChatGPT akkauntlari almashtirilmaydi."));
            if (KeyringMode())
                st.Warnings.Add(L.T("Codex login'ni Windows kalitlar omborida saqlayapti (cli_auth_credentials_store) - almashtirish ishlamasligi mumkin. Uni \"file\" qiling."));
            st.Last = ReadLastLimit();
            return st;
        }

        public static string PlanName(string p)
        {
            if (string.IsNullOrEmpty(p)) return null;
            // Capitalises only the first letter, so plus becomes Plus. Empty or null gives null.
            return char.ToUpperInvariant(p[0]) + p.Substring(1);
        }

        // ------------------------------------------------------------- POLL

        public bool Poll()
        {
            // Returns true only when CheckLimit records a new limit event. Local-only mode and a
            // disabled service both fall back to the rollout log.
            if (Settings.UsageLocal || !Channel.ServiceEnabled(PID)) return PollLocal();
            if (Store.Offline && !Http.Faked(UsageFakeEnv)) return false;
            var idx = Index.Load();
            var live = ReadLive(null);
            var res = Resolve(live, idx);
            // A live login that matches no saved profile is never polled.
            if (res.Name == null || string.IsNullOrEmpty(live.AccessToken) || string.IsNullOrEmpty(live.AccountId)) return false;
            // muddati o'tgan tokenni Codex o'zi yangilaydi - so'rov yuborilmaydi.
            if (live.AccessExp != null && live.AccessExp.Value < DateTime.Now.AddMinutes(1)) return false;
            var bkey = "codex|" + live.AccountId;
            var guard = Backoff.TokenId(live.AccessToken);
            // While backoff is active for this account, polling is silent; force is never used
            // here.
            if (Backoff.Until(bkey, guard, false) != null) return false;
            // The default here is 0, so polling is rate-limited only when a minimum interval is
            // configured.
            var minI = Channel.MinIntervalSec(PID, 0);
            var cache = ApiPath(live.AccountId);
            if (minI > 0 && File.Exists(cache) && (DateTime.Now - File.GetLastWriteTime(cache)).TotalSeconds < minI) return false;
            JObj u;
            try
            {
                u = CallUsage(live.AccessToken, live.AccountId);
            }
            catch (Exception e)
            {
                var next = Backoff.Fail(bkey, Backoff.CodeOf(e), guard);
                Store.Log("usage.log", "codex poll: " + e.Message + " -> " + next.ToString("s"));
                return false;
            }
            Backoff.Ok(bkey);
            Store.WriteAtomic(ApiPath(live.AccountId), Json.Write(u, false));
            AppendHistory(res.Name, u);
            return CheckLimit(res.Name, live.Email, u);
        }

        /// <summary>
        /// Static, so it is shared by all instances. It holds the rollout timestamp last written to
        /// history, which keeps repeated polls of the same log line from adding duplicate history
        /// points.
        /// </summary>
        private static double lastLocalT;

        // Faqat mahalliy rollout bo'yicha (serverga so'rov yuborilmaydi).
        private bool PollLocal()
        {
            var idx = Index.Load();
            var live = ReadLive(null);
            var res = Resolve(live, idx);
            if (res.Name == null) return false;
            var u = ReadRollout();
            var rt = u != null ? Ts.From(u["t"]) : null;
            // Rollout data older than 3 minutes is ignored, so a stale log cannot report a limit.
            if (rt == null || (DateTime.Now - rt.Value).TotalMinutes > 3) return false;
            var switchedAt = idx.SwitchedAt(PID);
            // A log written at or before the last switch belongs to the previous account.
            if (switchedAt != null && rt.Value <= switchedAt.Value) return false;
            double t = u.Num("t") ?? 0;
            if (t != lastLocalT) { lastLocalT = t; AppendHistory(res.Name, u); }
            return CheckLimit(res.Name, live.Email, u);
        }

        public bool CheckLimit(string name, string email, JObj u)
        {
            bool reached = u.Bool("limitReached");
            foreach (var o in u.Arr("windows") ?? new List<object>())
            {
                var w = o as JObj; if (w == null) continue;
                // A session or weekly window at 100% or more counts as reached even when the flag
                // is false.
                if ((w.Str("kind") == "session" || w.Str("kind") == "weekly") && (w.Num("used_percentage") ?? 0) >= 100) reached = true;
            }
            if (!reached) return false;
            var last = ReadLastLimit();
            // The same account reporting again within 30 minutes of its last recorded event is
            // ignored, so one limit gives one event and at most one auto-switch.
            if (last != null && last.Account == name && last.Time != null && (DateTime.Now - last.Time.Value).TotalMinutes < 30) return false;
            var ev = new JObj { { "time", DateTime.Now.ToString("o") }, { "entrypoint", PID }, { "profile", name }, { "email", email }, { "message", u.Str("reachedType") ?? L.T("limit tugadi") } };
            Journal.Write(PID, "limit", null, null, name, PID);
            // An automatic switch needs both the per-provider setting and the autoswitch license
            // feature.
            if (Settings.AutoSwitch(PID) && License.Has("autoswitch"))
            {
                string note;
                var nextName = PickTarget(name, out note);
                if (nextName != null)
                {
                    try
                    {
                        // Poll calls this without holding the provider lock, so the lock is taken
                        // here around the switch. Passing name as autoFor marks the journal entry
                        // as automatic.
                        using (Lock()) UseLocked(nextName, false, name);
                        ev["autoFrom"] = name; ev["autoTo"] = nextName;
                    }
                    catch (Exception e) { note = L.F("Avtomatik o'tib bo'lmadi: {0}", e.Message); }
                }
                if (note != null) ev["autoNote"] = note;
            }
            // The event is stored even when no switch happened, and Status reads it back as the
            // last limit.
            Store.WriteAtomic(LastLimitPath, Json.Write(ev, true));
            Store.Log("limits.log", "codex\t" + name + "\t" + ev.Str("message") + (ev.Str("autoTo") != null ? "\tauto -> " + ev.Str("autoTo") : ""));
            return true;
        }

        // Avtomatik o'tish uchun eng bo'sh akkaunt (slotdagilar va 95% dan oshganlar o'tkazib yuboriladi).
        // Topilmasa - note.
        public string PickTarget(string exclude, out string note)
        {
            note = null;
            var idx = Index.Load();
            string best = null; double bestPct = double.MaxValue;
            foreach (var n in idx.Names(PID))
            {
                if (n == exclude) continue;
                if (Contexts.SlotOf(PID, n) != null) continue;
                var m = idx.Get(PID, n) ?? new JObj();
                var u = ToUsage(Json.TryParseObj(Store.ReadText(ApiPath(m.Str("accountId") ?? ""))));
                // An account with no cache counts as 50%, so it ranks after known lightly used
                // accounts and before heavily used ones.
                double pct = 50; // kesh yo'q - noma'lum, eng yomon ham emas, eng yaxshi ham emas
                if (u != null)
                {
                    // The higher of session and weekly is used. For example, session 40 and weekly
                    // 70 give 70, and 95 or more skips the account.
                    pct = Math.Max(Fmt.Pct(u.Find("session")) ?? 0, Fmt.Pct(u.Find("weekly")) ?? 0);
                    if (pct >= 95) continue;
                }
                // Only a strictly lower value replaces the best, so ties go to the first name in
                // Index order.
                if (pct < bestPct) { bestPct = pct; best = n; }
            }
            // When nothing is picked, the note tells whether fewer than two accounts exist or all
            // others are excluded.
            if (best == null) note = idx.Names(PID).Count < 2 ? L.T("Ikkinchi akkaunt yo'q.") : L.T("Boshqa akkauntlar ham limitda.");
            return best;
        }
    }

    /// <summary>What CodexProvider.Parse reads from an auth.json; Text is null when there is no login file.</summary>
    internal class CodexLive
    {
        public string Path, Text, AuthMode, AccountId, RefreshToken, AccessToken, Email, Plan;
        public bool HasApiKey;
        public DateTime? AccessExp;
    }
}
