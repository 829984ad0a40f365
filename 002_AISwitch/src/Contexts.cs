/*
 * Keeps named contexts in a versioned JSON file under the app home. Each context combines Claude
 * and Codex account names, a GitHub CLI user, a git author and its bound folders. Every change
 * goes through the same steps: take Lock, re-read the full list with List, edit it in memory, then
 * rewrite the whole file with Write, passing back the active name read from disk. Use applies a
 * context globally, while Isolate moves its accounts into per-context slot folders. OpenShell
 * starts PowerShell with environment variables that point at those slots and set the git author
 * and GitHub token. Bind and Unbind add or remove includeIf entries in the global git config, each
 * pointing at a per-context .gitconfig file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace AISwitch
{
    // "Kontekstlar" - Claude + Codex + GitHub + git muallifi + papkalar bitta nom ostida.
    // aiswitch context bind: papkani, undan pastidagi hamma repolarni biriktiradi - git o'zi tanlaydi
    // (includeIf gitdir/i:). Yangi repo = avtomatik.
    internal static class Contexts
    {
        /// <summary>
        /// Highest file version this code reads. Load refuses anything newer. Write stamps this
        /// version only when some context carries the isolated flag, and stamps 1 otherwise.
        /// </summary>
        public const int Format = 2; // kontekstlar.json formati

        static string FilePath
        {
            get { return Path.Combine(Store.Home, "contexts.json"); }
        }
        static string GitDir
        {
            // Folder holding one <name>.gitconfig per context; git reaches these files through the
            // includeIf keys built by IncludeKey.
            get { return Path.Combine(Store.Home, "contexts"); }
        }

        /// <summary>
        /// Names are 1 to 32 characters: a letter or digit, then letters, digits, underscore, dot
        /// or hyphen. For example, "work.2" passes but "-x" and "" fail. Names also become file and
        /// folder names in GitFile and SlotDir, and text inside the PowerShell title command.
        /// </summary>
        static readonly Regex NameRx = new Regex(@"^[A-Za-z0-9][A-Za-z0-9_.-]{0,31}$");
        /// <summary>
        /// A GitHub user is a leading letter or digit plus up to 38 letters, digits or hyphens, so
        /// at most 39 characters.
        /// </summary>
        static readonly Regex GhUserRx = new Regex(@"^[A-Za-z0-9](?:[A-Za-z0-9-]{0,38})$");
        /// <summary>
        /// Only a loose shape check: exactly one @, with non-empty parts on both sides free of
        /// whitespace, double quotes and angle brackets. So "a@b" passes and "a b@c" fails.
        /// </summary>
        static readonly Regex EmailRx = new Regex(@"^[^\s""<>@]+@[^\s""<>@]+$");

        public static bool ValidName(string n)
        {
            // Null-safe. List also uses this to drop stored items whose name does not match.
            return n != null && NameRx.IsMatch(n);
        }

        // ---------- saqlash: kontekstlar.json ----------

        static JObj Load()
        {
            // Only a missing file acts as an empty store. A read failure propagates and an
            // unparsable file throws, so no Write can replace content that was not read.
            if (!File.Exists(FilePath)) return new JObj();
            JObj root = Json.TryParseObj(Store.ReadText(FilePath));
            if (root == null) throw new InvalidOperationException(L.F("Faylni o'qib bo'lmadi: {0}", FilePath));
            // A missing version counts as 0, so files stamped 0, 1 or 2 all load.
            double v = root.Num("v") ?? 0;
            // Throwing is needed because ToJ rebuilds every item from ContextItem fields.
            // Rewriting a newer file would drop any fields this code does not know.
            if (v > Format) throw new InvalidOperationException(L.T("contexts.json ilovaning yangiroq versiyasida yozilgan - ilovani yangilang."));
            return root;
        }

        static ContextItem FromJ(JObj j)
        {
            var c = new ContextItem
            {
                Name = j.Str("name"),
                Claude = j.Str("claude"),
                Codex = j.Str("codex"),
                Gh = j.Str("gh"),
                GitName = j.Str("gitName"),
                GitEmail = j.Str("gitEmail"),
                Isolated = j.Bool("isolated"),
            };
            // Only string entries of "folders" are kept; any other values are skipped without
            // error.
            foreach (string f in (j.Arr("folders") ?? new List<object>()).OfType<string>()) c.Folders.Add(f);
            return c;
        }

        static JObj ToJ(ContextItem c)
        {
            // Empty fields and a false isolated flag are left out rather than written, and FromJ
            // reads them back as absent. The name is always written.
            var j = new JObj();
            j["name"] = c.Name;
            if (!string.IsNullOrEmpty(c.Claude)) j["claude"] = c.Claude;
            if (!string.IsNullOrEmpty(c.Codex)) j["codex"] = c.Codex;
            if (!string.IsNullOrEmpty(c.Gh)) j["gh"] = c.Gh;
            if (!string.IsNullOrEmpty(c.GitName)) j["gitName"] = c.GitName;
            if (!string.IsNullOrEmpty(c.GitEmail)) j["gitEmail"] = c.GitEmail;
            if (c.Folders.Count > 0) j["folders"] = c.Folders.Cast<object>().ToList();
            if (c.Isolated) j["isolated"] = true;
            return j;
        }

        public static List<ContextItem> List()
        {
            // Reads and parses the file on every call, with no cache. Non-object entries and items
            // with invalid names are dropped, so they vanish on the next Write.
            return (Load().Arr("items") ?? new List<object>()).OfType<JObj>()
                .Select(FromJ).Where(c => ValidName(c.Name)).ToList();
        }

        public static string Active
        {
            get
            {
                // The stored name counts only if a context with exactly that spelling still exists
                // (case-sensitive); a stale name gives null. This reads the file twice: once here
                // and once inside List.
                string a = Load().Str("active");
                return List().Any(c => c.Name == a) ? a : null;
            }
        }

        public static ContextItem Find(string name)
        {
            // Matching is case-insensitive, unlike Active's exact comparison, and the first match
            // wins.
            return List().FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Writes the whole file from items, atomically through Store.WriteAtomic. Passing null for
        /// active drops the key, which is why callers re-read "active" from disk when they want to
        /// keep it.
        /// </summary>
        static void Write(List<ContextItem> items, string active)
        {
            var root = new JObj();
            // For example, two contexts with neither isolated are written as v 1. Isolating one of
            // them makes the next Write stamp v 2.
            root["v"] = items.Any(c => c.Isolated) ? (double)Format : 1;
            if (active != null) root["active"] = active;
            root["items"] = items.Select(ToJ).Cast<object>().ToList();
            Store.WriteAtomic(FilePath, Json.Write(root, true));
        }

        static IDisposable Lock()
        {
            // Every read-modify-write in this class runs inside this guard. Its key includes
            // Store.HomeKey, so the guard is scoped per home key.
            return Store.Guard("Contexts." + Store.HomeKey, 10000);
        }

        // ---------- tekshiruv ----------

        static void Validate(ContextItem c)
        {
            // Checks run in order and the first failure throws ArgumentException.
            if (!ValidName(c.Name))
                throw new ArgumentException(L.T("Kontekst nomi: lotin harf, raqam, _ . - (32 belgigacha), masalan: work"));
            if (!string.IsNullOrEmpty(c.Gh) && !GhUserRx.IsMatch(c.Gh))
                throw new ArgumentException(L.F("GitHub foydalanuvchi nomi noto'g'ri: {0}", c.Gh));
            if (!string.IsNullOrEmpty(c.GitEmail) && !EmailRx.IsMatch(c.GitEmail))
                throw new ArgumentException(L.F("Email noto'g'ri: {0}", c.GitEmail));
            // Limited to 100 characters, with no control characters, double quote or backslash.
            // WriteGitFile places the name inside double quotes in the .gitconfig file.
            if (!string.IsNullOrEmpty(c.GitName) && (c.GitName.Length > 100 || c.GitName.Any(ch => ch < 0x20 || ch == '"' || ch == '\\')))
                throw new ArgumentException(L.T("Git ismida qo'shtirnoq, teskari chiziq va boshqaruv belgilari bo'lmasin (100 belgigacha)."));
            // Account names must exactly match (case-sensitive) an account the engine currently
            // reports. Each call queries the engine's status.
            if (!string.IsNullOrEmpty(c.Claude) && !Engine.Claude.Status().Accounts.Any(a => a.Name == c.Claude))
                throw new ArgumentException(L.F("Claude akkaunti saqlanmagan: {0}", c.Claude));
            if (!string.IsNullOrEmpty(c.Codex) && !Engine.Codex.Status().Accounts.Any(a => a.Name == c.Codex))
                throw new ArgumentException(L.F("Codex akkaunti saqlanmagan: {0}", c.Codex));
            // A context must set at least one of the five identity fields. Folders alone do not
            // count.
            if (string.IsNullOrEmpty(c.Claude) && string.IsNullOrEmpty(c.Codex) && string.IsNullOrEmpty(c.Gh)
                && string.IsNullOrEmpty(c.GitName) && string.IsNullOrEmpty(c.GitEmail))
                throw new ArgumentException(L.T("Kontekstda kamida bitta narsa bo'lsin: --claude, --codex, --gh, --git-name yoki --git-email."));
        }

        // ---------- kontekst: mavjud bo'lsa yangilanadi, qolgan maydonlar saqlanadi ----------

        public static ContextItem Set(string name, string claude, string codex, string gh, string gitName, string gitEmail)
        {
            License.Require("contexts");
            ContextItem c;
            using (Lock())
            {
                var items = List();
                // Names match case-insensitively, so Set("Work", ...) updates an existing "work"
                // and keeps its stored spelling.
                var existing = items.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
                c = existing ?? new ContextItem { Name = name };
                // A null argument keeps the old value, "-" clears it to null, and anything else is
                // trimmed. Example: claude null, codex "-", gh " octo " keeps Claude, clears Codex
                // and sets Gh to "octo".
                Func<string, string, string> pick = (nv, old) => nv == null ? old : (nv == "-" ? null : nv.Trim());
                // For an isolated context the Claude and Codex accounts are locked, because their
                // data lives in slot folders. Any change to them throws before anything is
                // modified. The GitHub and git fields can still change.
                if (c.Isolated && (pick(claude, c.Claude) != c.Claude || pick(codex, c.Codex) != c.Codex))
                    throw new InvalidOperationException(L.F("Avval alohida oynani o'chiring: aiswitch context isolate {0} off", c.Name));
                c.Claude = pick(claude, c.Claude);
                c.Codex = pick(codex, c.Codex);
                c.Gh = pick(gh, c.Gh);
                c.GitName = pick(gitName, c.GitName);
                c.GitEmail = pick(gitEmail, c.GitEmail);
                // Validation runs on the merged result. If it throws, the in-memory edits are
                // never written.
                Validate(c);
                if (existing == null) items.Add(c);
                Write(items, Load().Str("active"));
                // Bound folders include this context's .gitconfig, so the file is regenerated to
                // carry the new git name and email. A context without folders has no file to
                // refresh.
                if (c.Folders.Count > 0) WriteGitFile(c);
            }
            return c;
        }

        public static void Remove(string name)
        {
            // Alohida oyna yoqilgan bo'lsa, avval o'chiriladi - akkauntlar o'z joyiga qaytadi.
            var c0 = Find(name);
            // This happens before taking Lock, because Isolate takes Lock on its own.
            if (c0 != null && c0.Isolated) Isolate(c0.Name, false);
            using (Lock())
            {
                var items = List();
                var c = items.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
                if (c == null) throw new ArgumentException(L.F("Kontekst topilmadi: {0}", name));
                // Avval papkalardan includeIf olib tashlanadi, keyin .gitconfig fayli o'chiriladi.
                foreach (string f in c.Folders)
                {
                    // Failures are ignored per folder, so one failing git call does not stop the
                    // rest. The context is removed even if some includeIf entries stay in the
                    // global config.
                    try { UnsetInclude(f); }
                    catch { }
                }
                try { File.Delete(GitFile(c.Name)); } catch { }
                items.Remove(c);
                string active = Load().Str("active");
                // If the removed context was the active one (exact, case-sensitive match), the
                // active name is cleared.
                Write(items, active == c.Name ? null : active);
            }
        }

        // ---------- faollashtirish ----------

        public static List<string> Use(string name)
        {
            License.Require("contexts");
            var c = Find(name);
            if (c == null) throw new ArgumentException(L.F("Kontekst topilmadi: {0}", name));
            // Each step adds one status line and none stops the others. Lines starting with "!"
            // mark failures, and the context is recorded as active at the end even if steps
            // failed.
            var lines = new List<string>();
            // An isolated context's accounts already live in their slot folders, so here they are
            // only reported, never switched.
            if (c.Isolated)
            {
                // Alohida oynalar - global holatga TEGILMAYDI, hamma akkaunt o'z joyida turadi.
                if (!string.IsNullOrEmpty(c.Claude)) lines.Add("Claude Code: " + L.F("{0} - alohida oynada (aiswitch context shell {1})", c.Claude, c.Name));
                if (!string.IsNullOrEmpty(c.Codex)) lines.Add("Codex: " + L.F("{0} - alohida oynada (aiswitch context shell {1})", c.Codex, c.Name));
            }
            else
            {
                if (!string.IsNullOrEmpty(c.Claude)) lines.Add(Part("Claude Code", () => Engine.Claude.Use(c.Claude, false)));
                if (!string.IsNullOrEmpty(c.Codex)) lines.Add(Part("Codex", () => Engine.Codex.Use(c.Codex, false)));
            }
            if (!string.IsNullOrEmpty(c.Gh))
            {
                string err;
                lines.Add(GhSwitch(c.Gh, out err) ? "GitHub CLI: " + c.Gh : "!" + L.F("GitHub CLI: {0}", err));
            }
            if (!string.IsNullOrEmpty(c.GitName) || !string.IsNullOrEmpty(c.GitEmail))
            {
                string err = null;
                // user.name is set first. If that fails, && skips the email step and err keeps the
                // name error. With GitName "Ann" and no email, only user.name is set and the line
                // reads "git: Ann".
                bool ok = (string.IsNullOrEmpty(c.GitName) || Git(out err, "config", "--global", "user.name", c.GitName))
                    && (string.IsNullOrEmpty(c.GitEmail) || Git(out err, "config", "--global", "user.email", c.GitEmail));
                lines.Add(ok ? "git: " + string.Join(" ", new[] { c.GitName, c.GitEmail != null ? "<" + c.GitEmail + ">" : null }.Where(x => x != null))
                             : "!" + L.F("git: {0}", err));
            }
            // The lock covers only the final write. The list is re-read under the lock, so edits
            // made by others during the switch are kept.
            using (Lock()) Write(List(), c.Name);
            return lines;
        }

        static string Part(string title, Func<SwitchResult> f)
        {
            // Turns an engine switch into a status line. Any exception becomes a "!" line carrying
            // its message, so nothing propagates to Use.
            try { var r = f(); return title + ": " + r.To + (r.AlreadyActive ? " (" + L.T("allaqachon faol") + ")" : ""); }
            catch (Exception ex) { return "!" + title + ": " + ex.Message; }
        }

        // ---------- alohida oynalar (slot) ----------
        // Bir nechta Claude/Codex akkaunti bir vaqtda ishlashi uchun har kontekstga o'z nusxasi:
        // Claude uchun CLAUDE_CONFIG_DIR, Codex uchun CODEX_HOME.
        public static string SessionsRoot { get { return Path.Combine(Store.Home, "sessions"); } }

        public static string SlotDir(string ctx, string kind)
        {
            // Layout is sessions\<context>\<kind>, where kind is "claude" or "codex". Context
            // "work" gives <home>\sessions\work\claude.
            return Path.Combine(SessionsRoot, ctx, kind);
        }

        public static string SlotOf(string pid, string account)
        {
            // Returns the isolated context that holds the account for provider id "claude" or
            // "codex"; any other id gives null. A failure reading the list also gives null, so an
            // unreadable store counts as nothing slotted.
            if (string.IsNullOrEmpty(account)) return null;
            List<ContextItem> items;
            try { items = List(); }
            catch { return null; }
            var c = items.FirstOrDefault(x => x.Isolated && (pid == "claude" ? x.Claude == account : pid == "codex" && x.Codex == account));
            return c != null ? c.Name : null;
        }

        public static void AssertNotSlotted(string pid, string account)
        {
            // Account switching is refused everywhere inside a slot shell. Elsewhere it is refused
            // only when the account is parked in some isolated context.
            if (InSlotShell)
                throw new InvalidOperationException(L.T("Bu terminal kontekstning alohida oynasi - bu yerda akkaunt almashtirilmaydi. Asosiy terminal yoki AI Switch oynasidan foydalaning."));
            string ctx = SlotOf(pid, account);
            if (ctx != null)
                throw new InvalidOperationException(L.F("{0} akkaunti '{1}' kontekstining alohida oynasida ishlayapti. Avval: aiswitch context isolate {1} off", account, ctx));
        }

        public static bool InSlotShell
        {
            get
            {
                string root;
                // The trailing separator is added to both paths so the prefix test respects folder
                // boundaries. Root "C:\h\sessions\" matches "C:\h\sessions\work\claude" but not
                // "C:\h\sessions2\x". Variables that are unset or hold invalid paths are skipped.
                try { root = Path.GetFullPath(SessionsRoot).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar; }
                catch { return false; }
                foreach (string v in new[] { "CLAUDE_CONFIG_DIR", "CODEX_HOME" })
                {
                    string dir = Environment.GetEnvironmentVariable(v);
                    if (string.IsNullOrEmpty(dir)) continue;
                    try
                    {
                        if ((Path.GetFullPath(dir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar).StartsWith(root, StringComparison.OrdinalIgnoreCase))
                            return true;
                    }
                    catch { }
                }
                return false;
            }
        }

        public static List<string> Isolate(string name, bool on)
        {
            License.Require("contexts");
            // Same refusal as AssertNotSlotted. Moving accounts from inside a slot shell would act
            // on the shell's own config folders.
            if (InSlotShell)
                throw new InvalidOperationException(L.T("Bu terminal kontekstning alohida oynasi - bu yerda akkaunt almashtirilmaydi. Asosiy terminal yoki AI Switch oynasidan foydalaning."));
            var lines = new List<string>();
            using (Lock())
            {
                var items = List();
                var c = items.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
                if (c == null) throw new ArgumentException(L.F("Kontekst topilmadi: {0}", name));
                // Asking for the state the context already has changes nothing and returns an
                // informational line.
                if (on == c.Isolated)
                {
                    lines.Add(on ? L.F("Alohida oyna allaqachon yoqilgan: {0}", c.Name) : L.F("Alohida oyna yoqilmagan: {0}", c.Name));
                    return lines;
                }
                string claudeDir = SlotDir(c.Name, "claude");
                string codexDir = SlotDir(c.Name, "codex");
                if (on)
                {
                    if (string.IsNullOrEmpty(c.Claude) && string.IsNullOrEmpty(c.Codex))
                        throw new ArgumentException(L.T("Alohida oyna uchun kontekstda Claude yoki Codex akkaunti bo'lsin (--claude / --codex)."));
                    // An account can be parked in only one isolated context at a time. Every other
                    // isolated context is checked for the same Claude or Codex account.
                    foreach (var other in items.Where(x => !ReferenceEquals(x, c) && x.Isolated))
                    {
                        if (!string.IsNullOrEmpty(c.Claude) && other.Claude == c.Claude)
                            throw new InvalidOperationException(L.F("{0} akkaunti '{1}' kontekstining alohida oynasida ishlayapti. Avval: aiswitch context isolate {1} off", c.Claude, other.Name));
                        if (!string.IsNullOrEmpty(c.Codex) && other.Codex == c.Codex)
                            throw new InvalidOperationException(L.F("{0} akkaunti '{1}' kontekstining alohida oynasida ishlayapti. Avval: aiswitch context isolate {1} off", c.Codex, other.Name));
                    }
                    // Slots only work when the Codex login is kept in files. If KeyringMode
                    // reports otherwise, isolation is refused before anything moves.
                    if (!string.IsNullOrEmpty(c.Codex) && CodexProvider.KeyringMode())
                        throw new InvalidOperationException(L.T("Codex login'i fayl emas, kalitlar omborida yoki xotirada (cli_auth_credentials_store) - alohida oyna faqat file rejimida ishlaydi."));
                    // claudeIn records whether Claude was moved. If the Codex move then throws,
                    // Claude is moved back, any failure of that undo is ignored, and the original
                    // exception is rethrown. Isolated stays false and nothing is written.
                    bool claudeIn = false;
                    try
                    {
                        if (!string.IsNullOrEmpty(c.Claude))
                        {
                            lines.AddRange(Engine.Claude.SlotIn(c.Claude, claudeDir));
                            claudeIn = true;
                        }
                        if (!string.IsNullOrEmpty(c.Codex)) lines.AddRange(Engine.Codex.SlotIn(c.Codex, codexDir));
                    }
                    catch
                    {
                        if (claudeIn)
                        {
                            try { Engine.Claude.SlotOut(c.Claude, claudeDir); }
                            catch { }
                        }
                        throw;
                    }
                    // The flag is set only after every requested slot move has succeeded; the
                    // Write below persists it.
                    c.Isolated = true;
                    lines.Add(L.F("Terminal: aiswitch context shell {0}", c.Name));
                }
                else
                {
                    // If either SlotOut throws, the exception propagates before Isolated is
                    // cleared or the file is rewritten. Claude may already be back in place when
                    // the Codex step fails.
                    if (!string.IsNullOrEmpty(c.Claude)) lines.AddRange(Engine.Claude.SlotOut(c.Claude, claudeDir));
                    if (!string.IsNullOrEmpty(c.Codex)) lines.AddRange(Engine.Codex.SlotOut(c.Codex, codexDir));
                    c.Isolated = false;
                }
                Write(items, Load().Str("active"));
            }
            return lines;
        }

        public static Dictionary<string, string> ShellEnv(ContextItem c)
        {
            // Keys are compared case-insensitively, matching Windows environment variables.
            // AI_SWITCH_CONTEXT is always set.
            var env = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            env["AI_SWITCH_CONTEXT"] = c.Name;
            if (c.Isolated && !string.IsNullOrEmpty(c.Claude)) env["CLAUDE_CONFIG_DIR"] = SlotDir(c.Name, "claude");
            if (c.Isolated && !string.IsNullOrEmpty(c.Codex)) env["CODEX_HOME"] = SlotDir(c.Name, "codex");
            // Git reads the author and committer environment variables ahead of its config, so
            // commits in this shell use the context identity regardless of folder bindings.
            if (!string.IsNullOrEmpty(c.GitName))
            {
                env["GIT_AUTHOR_NAME"] = c.GitName;
                env["GIT_COMMITTER_NAME"] = c.GitName;
            }
            if (!string.IsNullOrEmpty(c.GitEmail))
            {
                env["GIT_AUTHOR_EMAIL"] = c.GitEmail;
                env["GIT_COMMITTER_EMAIL"] = c.GitEmail;
            }
            return env;
        }

        public static List<string> OpenShell(string name)
        {
            License.Require("contexts");
            var c = Find(name);
            if (c == null) throw new ArgumentException(L.F("Kontekst topilmadi: {0}", name));
            var lines = new List<string>();
            var env = ShellEnv(c);
            if (!string.IsNullOrEmpty(c.Gh))
            {
                string token, err;
                // The token is read for this one user and passed as GH_TOKEN, so gh in the new
                // shell acts as that user without changing the global gh account. If this fails, a
                // warning line is added and the shell still opens.
                if (GhRun(new[] { "auth", "token", "--hostname", "github.com", "--user", c.Gh }, out token, out err) && !string.IsNullOrEmpty(token))
                    env["GH_TOKEN"] = token.Trim();
                else
                    lines.Add("!" + L.F("GitHub CLI: {0}", err ?? L.T("token olinmadi")));
            }
            bool sandboxed = Sys.Sandboxed;
            // In sandboxed mode the executable comes from AI_SWITCH_SHELL_EXE. It starts with no
            // arguments and no window, and this call waits up to 20 s. Otherwise pwsh.exe is
            // preferred over powershell.exe and opens its own window.
            string shell = sandboxed
                ? Environment.GetEnvironmentVariable("AI_SWITCH_SHELL_EXE")
                : (Sys.Which("pwsh.exe") ?? Sys.Which("powershell.exe"));
            if (string.IsNullOrEmpty(shell) || !File.Exists(shell))
                throw new InvalidOperationException(L.T("PowerShell topilmadi"));
            // Starts in the first bound folder that still exists, otherwise in the user profile.
            string dir = c.Folders.FirstOrDefault(Directory.Exists) ?? Store.UserProfile;
            // The name goes inside a single-quoted PowerShell string. ValidName allows no quote
            // characters, so the name cannot end that string.
            var psi = Sys.Psi(shell, sandboxed ? "" : "-NoExit -NoLogo -Command \"$Host.UI.RawUI.WindowTitle='AI Switch: " + c.Name + "'\"");
            psi.UseShellExecute = false;
            psi.CreateNoWindow = sandboxed;
            psi.WorkingDirectory = dir;
            // Order matters. Scrubbing and removing the inherited GH_TOKEN happen first, then the
            // context values are applied last and override anything inherited. The shell gets
            // GH_TOKEN only from this context.
            Sys.ScrubClaudeEnv(psi, true);
            psi.EnvironmentVariables.Remove("GH_TOKEN");
            foreach (var kv in env) psi.EnvironmentVariables[kv.Key] = kv.Value;
            // The Process object is disposed right away. The interactive shell keeps running on
            // its own.
            using (var p = Process.Start(psi))
            {
                if (sandboxed) p.WaitForExit(20000);
            }
            lines.Add(L.F("Terminal ochildi: {0}", c.Name));
            return lines;
        }

        // ---------- papkalar: includeIf ----------

        static string GitFile(string name)
        {
            return Path.Combine(GitDir, name + ".gitconfig");
        }

        static string Slash(string p)
        {
            // git config values and gitdir patterns use forward slashes.
            return p.Replace('\\', '/');
        }

        static string IncludeKey(string folder)
        {
            // Folder "C:\src\work\" gives "includeIf.gitdir/i:C:/src/work/.path". The /i makes the
            // match case-insensitive, and the trailing slash makes git apply the include to every
            // repository below the folder.
            return "includeIf.gitdir/i:" + Slash(folder.TrimEnd('\\', '/')) + "/.path";
        }

        static void WriteGitFile(ContextItem c)
        {
            Directory.CreateDirectory(GitDir);
            // Produces a [user] section holding the name in quotes and the email, and replaces the
            // whole file on each call. With neither field set, the section is empty.
            var sb = new StringBuilder("# AI Switch: \"" + c.Name + "\" konteksti (aiswitch context bind)\n[user]\n");
            if (!string.IsNullOrEmpty(c.GitName)) sb.Append("\tname = \"" + c.GitName + "\"\n");
            if (!string.IsNullOrEmpty(c.GitEmail)) sb.Append("\temail = " + c.GitEmail + "\n");
            Store.WriteAtomic(GitFile(c.Name), sb.ToString());
        }

        public static string Bind(string name, string folder)
        {
            License.Require("contexts");
            using (Lock())
            {
                var items = List();
                var c = items.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
                if (c == null) throw new ArgumentException(L.F("Kontekst topilmadi: {0}", name));
                // Binding only affects the git author, so the context must have a git name or
                // email.
                if (string.IsNullOrEmpty(c.GitName) && string.IsNullOrEmpty(c.GitEmail))
                    throw new ArgumentException(L.T("Papkaga bog'lash git muallifi uchun: avval --git-name va --git-email bering."));
                // The path is normalised to its full form without a trailing separator. Stored
                // folders, duplicate checks and IncludeKey all depend on this form.
                string full = Path.GetFullPath(folder ?? "").TrimEnd('\\', '/');
                if (!Directory.Exists(full))
                    throw new ArgumentException(L.F("Papka topilmadi: {0}", folder));
                // The path becomes part of a git config key, so quotes and line breaks are
                // refused.
                if (full.IndexOfAny(new[] { '"', '\n', '\r' }) >= 0)
                    throw new ArgumentException(L.F("Papka nomida ruxsat etilmagan belgi bor: {0}", folder));
                // Only exact paths are compared (case-insensitive). A subfolder of another
                // context's folder is accepted.
                var owner = items.FirstOrDefault(x => !ReferenceEquals(x, c)
                    && x.Folders.Any(f => string.Equals(f, full, StringComparison.OrdinalIgnoreCase)));
                if (owner != null)
                    throw new ArgumentException(L.F("Bu papka \"{0}\" kontekstiga bog'langan.", owner.Name));
                // The .gitconfig is written before the include is added, so the include never
                // points at a missing file. The folder is recorded only after git succeeds.
                WriteGitFile(c);
                string err;
                if (!Git(out err, "config", "--global", IncludeKey(full), Slash(GitFile(c.Name))))
                    throw new InvalidOperationException(L.F("git: {0}", err));
                // Binding the same folder again is harmless: git sets the key again and the list
                // gets no duplicate.
                if (!c.Folders.Any(f => string.Equals(f, full, StringComparison.OrdinalIgnoreCase)))
                    c.Folders.Add(full);
                Write(items, Load().Str("active"));
                return full;
            }
        }

        public static void Unbind(string name, string folder)
        {
            using (Lock())
            {
                var items = List();
                var c = items.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
                if (c == null) throw new ArgumentException(L.F("Kontekst topilmadi: {0}", name));
                // Uses the same normalisation as Bind. The stored spelling is then used to build
                // the key, so it matches exactly what Bind wrote.
                string full = Path.GetFullPath(folder ?? "").TrimEnd('\\', '/');
                string bound = c.Folders.FirstOrDefault(f => string.Equals(f, full, StringComparison.OrdinalIgnoreCase));
                if (bound == null)
                    throw new ArgumentException(L.F("Bu papka kontekstga bog'lanmagan: {0}", folder));
                UnsetInclude(bound);
                // The context's .gitconfig file is kept even when no folders remain.
                c.Folders.Remove(bound);
                Write(items, Load().Str("active"));
            }
        }

        static void UnsetInclude(string folder)
        {
            string err;
            // The result is ignored: a git failure or an absent key does not stop callers.
            // --unset-all removes every value stored under the key.
            Git(out err, "config", "--global", "--unset-all", IncludeKey(folder));
        }

        // ---------- tashqi buyruqlar ----------

        static bool Git(out string err, params string[] args)
        {
            // In sandboxed mode the global git config is never touched unless GIT_CONFIG_GLOBAL
            // redirects it to another file.
            if (Sys.Sandboxed && string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GIT_CONFIG_GLOBAL")))
            {
                err = L.T("sinov muhitida global git sozlamasiga tegilmaydi (GIT_CONFIG_GLOBAL berilmagan)");
                return false;
            }
            string git = Sys.Which("git.exe");
            if (git == null)
            {
                err = L.T("git topilmadi");
                return false;
            }
            return Exec(git, args, out err);
        }

        static bool GhSwitch(string user, out string err)
        {
            string stdout;
            return GhRun(new[] { "auth", "switch", "--hostname", "github.com", "--user", user }, out stdout, out err);
        }

        static bool GhRun(string[] args, out string stdout, out string err)
        {
            string stderr;
            bool ok = Gh.Run(args, out stdout, out stderr, out err);
            // args[1] is the subcommand after "auth". Gh.Invalidate runs after every "switch",
            // whether or not it succeeded; "auth token" skips it.
            if (args.Length > 1 && args[1] == "switch") Gh.Invalidate();
            return ok;
        }

        static bool Exec(string exe, string[] args, out string err)
        {
            string stdout;
            return Exec(exe, args, out stdout, out err);
        }

        static bool Exec(string exe, string[] args, out string stdout, out string err)
        {
            err = null;
            stdout = null;
            try
            {
                // Each argument passes through Sys.Quote before joining, so values containing
                // spaces stay one argument.
                var psi = new ProcessStartInfo(exe, string.Join(" ", args.Select(Sys.Quote)))
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                    StandardErrorEncoding = Encoding.UTF8,
                    StandardOutputEncoding = Encoding.UTF8,
                };
                using (var p = Process.Start(psi))
                {
                    // stderr is drained asynchronously while stdout is read, so a full pipe cannot
                    // block the child. ReadToEnd returns only once stdout closes, and the 20 s
                    // wait starts after that.
                    var errTask = p.StandardError.ReadToEndAsync();
                    stdout = p.StandardOutput.ReadToEnd();
                    if (!p.WaitForExit(20000))
                    {
                        try { p.Kill(); } catch { }
                        err = L.T("javob bermadi");
                        return false;
                    }
                    if (p.ExitCode == 0) return true;
                    string e = (errTask.Result ?? "").Trim();
                    // Trimmed stderr is cut to 200 characters. If stderr is empty, the message is
                    // built from the exit code, for example exit code 1 with no output.
                    err = e.Length > 200 ? e.Substring(0, 200) : e.Length > 0 ? e : L.F("chiqish kodi {0}", p.ExitCode);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Start failures, such as a missing executable, become err and return false
                // instead of throwing.
                err = ex.Message;
                return false;
            }
        }

        public static string Describe(ContextItem c)
        {
            var parts = new List<string>();
            if (!string.IsNullOrEmpty(c.Claude)) parts.Add("Claude " + c.Claude);
            if (!string.IsNullOrEmpty(c.Codex)) parts.Add("Codex " + c.Codex);
            if (!string.IsNullOrEmpty(c.Gh)) parts.Add("gh " + c.Gh);
            if (!string.IsNullOrEmpty(c.GitName) || !string.IsNullOrEmpty(c.GitEmail))
                parts.Add("git " + string.Join(" ", new[] { c.GitName, c.GitEmail != null ? "<" + c.GitEmail + ">" : null }.Where(x => x != null)));
            if (c.Folders.Count > 0) parts.Add(L.F("papkalar: {0}", string.Join(", ", c.Folders)));
            if (c.Isolated) parts.Add(L.T("alohida oyna"));
            // Parts are joined with " · ". Claude "a", gh "octo" and email "x@y" with no git name
            // give "Claude a · gh octo · git <x@y>".
            return string.Join(" · ", parts);
        }
    }
}
