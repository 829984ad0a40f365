/*
 * Runs a fixed series of diagnostic checks and turns them into leveled rows, or into a plain-text
 * report with personal data masked. Check runs five sections in order through Section, and each
 * section writes rows into one shared Out collector. That collector loads the account index at
 * most once and hands the same result to Data, Claude and Codex. Report adds system and runtime
 * details and the tails of several log files to those rows, then passes the whole text through
 * Sanitize. Log reading goes through Tail, which copes with files still open by other writers and
 * returns an empty list when reading fails.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Diagnostics;
using System.Globalization;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using AISwitch;

namespace AISwitch
{
    internal static class Doctor
    {
        /// <summary>
        /// Severity levels from harmless to failing. Mark maps each one to a prefix, and any value
        /// other than Bad, Warn or Ok gets the info prefix.
        /// </summary>
        public const int Ok = 0, Info = 1, Warn = 2, Bad = 3;
        /// <summary>
        /// Number of trailing lines Report copies from each log file.
        /// </summary>
        public const int LogLines = 30;

        /// <summary>
        /// One result row. Fix is null when no remedy line should be printed under the text.
        /// </summary>
        public sealed class Item { public int Level; public string Text; public string Fix; }
        public static string Mark(int level)
        {
            if (level == Bad) return "[x] ";
            if (level == Warn) return "[!] ";
            // The Ok prefix has no trailing space because it is already four characters long, so
            // all four prefixes have the same width and the texts line up.
            if (level == Ok) return "[ok]";
            return "[i] ";
        }

        // ================================================================== checks

        public static List<Item> Check()
        {
            // One collector is shared by every section, so rows keep section order and the account
            // index is read once.
            Out o = new Out();
            // The section order here is also the row order on the screen and in the report.
            Section(o, "AI Switch", App);
            Section(o, L.T("Ma'lumotlar"), Data);
            Section(o, "Claude Code", Claude);
            Section(o, "Codex", Codex);
            Section(o, L.T("Sozlamalar"), Prefs);
            return o.Items;
        }

        // A faulty check shows up as a [x] row instead of half a report.
        private static void Section(Out o, string name, Action<Out> check)
        {
            // Rows a section added before it threw stay in the list, followed by one failure row
            // naming that section.
            try { check(o); }
            catch (Exception e) { o.Add(Bad, L.F("{0}: tekshirib bo'lmadi - {1}", name, e.Message)); }
        }

        private static bool SamePath(string a, string b)
        {
            try { return String.Equals(Path.GetFullPath(a), Path.GetFullPath(b), StringComparison.OrdinalIgnoreCase); }
            catch { return false; }
        }

        /// <summary>
        /// A variable counts as given only when it is set to a non-empty value.
        /// </summary>
        private static bool EnvGiven(string name) { return !String.IsNullOrEmpty(Environment.GetEnvironmentVariable(name)); }
        private static string OnOff(bool on) { return on ? L.T("yoqiq") : L.T("o'chiq"); }

        // ------------------------------------------------------------------ app

        private static void App(Out o)
        {
            // The install kind is tested in a fixed order: packaged wins over installed, and the
            // portable text is used only when neither applies.
            string how = Sys.Packaged ? L.T("Microsoft Store'dan o'rnatilgan")
                       : Installer.RunningInstalled ? L.T("o'rnatilgan")
                       : Installer.IsPortable ? L.T("o'rnatilmagan nusxa (manba yoki portable)") : L.T("o'rnatilmagan nusxa");
            o.Add(Ok, L.F("AI Switch {0} - {1}: {2}", Installer.Version, how, Sys.ExeDir));
            if (Sys.Sandboxed) o.Add(Info, L.F("Sinov muhiti: ma'lumot papkasi AI_SWITCH_HOME bilan berilgan ({0}).", Store.Home));

            // Only the names of the set variables are collected, never their values, so the row
            // shows which overrides exist without copying them.
            List<string> live = new[] { "AI_SWITCH_OFFLINE", "AI_SWITCH_NO_GUI", "AI_SWITCH_LANG",
                "AI_SWITCH_CLAUDE_EXE", "AI_SWITCH_CODEX_EXE", "AI_SWITCH_INSTALL_DIR" }
                .Where(EnvGiven).ToList();
            if (live.Count > 0) o.Add(Info, L.F("Ilova ishini o'zgartiradigan muhit o'zgaruvchilari berilgan: {0}", String.Join(", ", live)));

            o.Add(Info, Sys.Running("AI Switch") ? L.T("Ilova (tray) ishlayapti.")
                                               : L.T("Ilova (tray) ishlamayapti - bildirishnoma va soat yonidagi ko'rsatkich yo'q."));

            // When the command is not on PATH, the remaining CLI checks are skipped.
            string cli = Sys.Which("aiswitch");
            if (cli == null) { o.Add(Info, L.T("aiswitch buyrug'i PATH'da yo'q - terminalda to'liq yo'li bilan ishlatiladi.")); return; }

            string cliExe = cli;
            string ext = Path.GetExtension(cli).ToLowerInvariant();
            // A .cmd or .bat shim is followed to the first quoted path ending in aiswitch.exe
            // inside it. If none is found, the shim path itself is checked.
            if (ext == ".cmd" || ext == ".bat")
            {
                Match m = Regex.Match(Store.ReadText(cli) ?? "", @"""([^""]*aiswitch[.]exe)""", RegexOptions.IgnoreCase);
                if (m.Success) cliExe = m.Groups[1].Value;
            }
            // A missing target is a warning and ends the check. An existing target that is not
            // this copy is only informational.
            if (!File.Exists(cliExe)) { o.Add(Warn, L.F("PATH'dagi aiswitch mavjud bo'lmagan faylga qaragan: {0}", cliExe), L.T("Ilovani qayta o'rnating (o'rnatuvchi yo'lni to'g'rilaydi).")); return; }
            if (!Sys.IsOwnCli(cliExe)) o.Add(Info, L.F("PATH'dagi aiswitch boshqa nusxa: {0}", cliExe));
        }

        // Log lines younger than `days` days.
        private static int RecentLines(string path, int days)
        {
            int n = 0;
            // The cutoff uses local time because the timestamp prefix below is parsed without any
            // zone.
            DateTime cut = DateTime.Now.AddDays(-days);
            // Only the last 2000 lines are scanned, so older lines beyond that window are not
            // counted even if they fall within the day range.
            foreach (string l in Tail(path, 2000))
            {
                DateTime dt;
                // A line counts only if its first 19 characters parse exactly as year-month-day, a
                // literal T, then hours:minutes:seconds, and that time is not before the cutoff.
                // Lines without such a prefix are ignored.
                if (l.Length >= 19 && DateTime.TryParseExact(l.Substring(0, 19), "yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt) && dt >= cut) n++;
            }
            return n;
        }

        // ------------------------------------------------------------------ data

        private static void Data(Out o)
        {
            string home = Store.Home;
            // This is the collector's cached index, so a load failure here is the same one Claude
            // and Codex see later.
            Index idx = o.Accounts();
            // IndexError is null if the load returned null without throwing, hence the
            // question-mark fallback.
            if (idx == null) { o.Add(Bad, L.F("Akkauntlar ro'yxati o'qilmadi: {0}", o.IndexError == null ? "?" : o.IndexError.Message)); }
            else
            {
                // Recovered means the index came from a backup copy. That is only a warning, and
                // the per-account read test below still runs.
                if (idx.Recovered) o.Add(Warn, L.T("Akkauntlar ro'yxati (index.json) o'qilmadi - zaxira nusxadan olindi. Keyingi saqlashda o'zi tiklanadi."));
                int total = 0, badRead = 0;
                foreach (Provider p in Engine.All)
                {
                    foreach (string n in idx.Names(p.Id))
                    {
                        total++;
                        // Only Claude and Codex profiles are test-read. Accounts of other
                        // providers are counted in total but never opened, and each unreadable
                        // profile gets its own failing row with a re-add hint.
                        if (p.Id == "claude" || p.Id == "codex") { try { Store.ReadProfile(p.Id, n); } catch (Exception e) { badRead++; o.Add(Bad, L.F("{0} / {1}: saqlangan login o'qilmadi - {2}", p.Title, n, e.Message), L.F("Akkauntni qayta qo'shing: aiswitch add {0}", n)); } }
                    }
                }
                // The summary appears only when no profile failed, and with no accounts it reports
                // 0. After any failure, the per-account rows stand alone.
                if (badRead == 0) o.Add(Ok, L.F("Saqlangan akkauntlar: {0} ta, hammasi o'qiladi ({1}).", total, home));
            }

            // A leftover .bad copy means a corrupt file was set aside earlier. Its last-write time
            // shows when that happened.
            foreach (string f in new[] { "index.json.bad", "settings.json.bad" })
            {
                string p = Path.Combine(home, f);
                if (File.Exists(p)) o.Add(Warn, L.F("Buzilgan fayl nusxasi saqlangan: {0} ({1}). Ilova zaxira nusxadan davom etgan.", f, File.GetLastWriteTime(p).ToString("yyyy-MM-dd HH:mm")), L.T("Akkauntlar va sozlamalar joyida bo'lsa, bu faylni o'chirib tashlash mumkin."));
            }

            string tmp = Path.Combine(home, "tmp");
            // Only subfolders of tmp are counted, not loose files.
            int junk = Directory.Exists(tmp) ? Directory.GetDirectories(tmp).Length : 0;
            if (junk > 0) o.Add(Info, L.F("Vaqtinchalik papkalar: {0} ta (hozir ishlayotgan amal bo'lmasa, keyingi ishga tushishda tozalanadi).", junk));

            // Each dated line in switch.log from the last 7 days counts as one failed switch. In
            // gui-error.log, each such line counts as one error.
            int lost7 = RecentLines(Path.Combine(home, "logs", "switch.log"), 7);
            if (lost7 > 0) o.Add(Warn, L.F("Oxirgi 7 kunda {0} marta akkaunt almashtirish o'tmadi (logs\\switch.log).", lost7), L.T("Tafsiloti hisobotda: aiswitch doctor --report"));
            int crash7 = RecentLines(Path.Combine(home, "logs", "gui-error.log"), 7);
            if (crash7 > 0) o.Add(Info, L.F("Oxirgi 7 kunda ilovada {0} ta kutilmagan xato yozilgan (logs\\gui-error.log).", crash7));
        }

        // Our statusLine command plus the StopFailure hook commands.
        private static List<string> OurCommands(JObj s, out bool foreignStatusLine)
        {
            // Collects the commands that are ours from statusLine and from every StopFailure hook
            // group. foreignStatusLine is set only when a non-empty statusLine command is not
            // ours.
            var r = new List<string>();
            foreignStatusLine = false;
            JObj sl = s.Obj("statusLine");
            if (sl != null && !String.IsNullOrEmpty(sl.Str("command")))
            {
                if (ClaudeProvider.IsOurs(sl.Str("command"))) r.Add(sl.Str("command"));
                else foreignStatusLine = true;
            }
            JObj hooks = s.Obj("hooks");
            // Any level may be missing or of another JSON type. The as-casts and null checks skip
            // such entries instead of failing the section.
            List<object> stopFail = hooks == null ? null : hooks.Arr("StopFailure");
            if (stopFail != null)
                foreach (object group in stopFail)
                {
                    JObj g = group as JObj;
                    List<object> hs = g == null ? null : g.Arr("hooks");
                    if (hs != null) foreach (object x in hs) { JObj h = x as JObj; if (h != null && ClaudeProvider.IsOurs(h.Str("command"))) r.Add(h.Str("command")); }
                }
            return r;
        }

        private static void Hooks(Out o)
        {
            // A missing settings file means nothing is installed, while a present but unparsable
            // file is a warning.
            string raw = Store.ReadText(ClaudeProvider.SettingsPath);
            if (raw == null) { o.Add(Info, L.T("Claude Code status line va limit hook'i o'rnatilmagan (o'rnatish: aiswitch install-hooks).")); return; }
            JObj s = Json.TryParseObj(raw);
            if (s == null) { o.Add(Warn, L.F("Claude Code sozlamalar fayli o'qilmadi (JSON buzilgan): {0}", ClaudeProvider.SettingsPath)); return; }
            bool foreign;
            List<string> cmds = OurCommands(s, out foreign);
            // A foreign status line is reported but does not end the check, because StopFailure
            // hooks of ours may still be present.
            if (foreign) o.Add(Info, L.T("Claude Code'da boshqa status line o'rnatilgan - AI Switch ko'rsatkichi unga tegmaydi."));
            if (cmds.Count == 0) { o.Add(Info, L.T("Claude Code status line va limit hook'i o'rnatilmagan (o'rnatish: aiswitch install-hooks).")); return; }

            int stale = 0, otherCli = 0;
            foreach (string c in cmds)
            {
                // Slashes are normalised first so both separator styles match. A command pointing
                // into a claude-switch folder counts as stale with no further checks.
                if (c.Replace('\\', '/').ToLowerInvariant().Contains("claude-switch/")) { stale++; o.Add(Warn, L.T("Claude Code sozlamasida eski claude-switch hook'i qolgan."), L.T("Yangilash: aiswitch install-hooks")); continue; }
                // Only a command that starts with a quoted path is inspected. For example,
                // "C:/Tools/aiswitch.exe" statusline gives C:\Tools\aiswitch.exe, while an
                // unquoted command is skipped without a row.
                Match m = Regex.Match(c, "^\\s*\"([^\"]+)\"");
                string exe = m.Success ? m.Groups[1].Value.Replace('/', Path.DirectorySeparatorChar) : null;
                if (exe == null) continue;
                if (!File.Exists(exe)) { stale++; o.Add(Warn, L.F("Claude Code sozlamasidagi status line yoki hook mavjud bo'lmagan faylga qaragan: {0}", exe), L.T("Yangilash: aiswitch install-hooks")); }
                else if (!Sys.IsOwnCli(exe)) otherCli++;
            }
            // The installed row appears only when no command was stale. Commands that lead to
            // another existing copy still count as installed, with a note.
            if (stale == 0) o.Add(Ok, otherCli > 0 ? L.T("Claude Code status line va hook'i o'rnatilgan (boshqa nusxadagi aiswitch.exe ga qaragan).") : L.T("Claude Code status line va hook'i o'rnatilgan."));
        }

        private static void Backoffs(Out o, string prefix, string title)
        {
            // A missing or corrupt backoff file makes this section produce no rows.
            JObj state = Json.TryParseObj(Store.ReadText(Path.Combine(Store.Home, "usage", "backoff.json")));
            if (state == null) return;
            // Keys must start with the provider followed by a bar, so a key for a longer provider
            // name sharing the same letters does not match.
            foreach (string k in state.Keys.ToList())
            {
                if (!k.StartsWith(prefix + "|")) continue;
                JObj e = state.Obj(k);
                DateTime? until = e == null ? null : Ts.From(e["until"]);
                // Entries without a readable until time, or whose time has already passed, are
                // skipped. Only active pauses are listed, each with its stored code, or 0 if there
                // is none.
                if (until == null || until.Value <= DateTime.Now) continue;
                o.Add(Info, L.F("{0}: limit so'rovi {1} gacha to'xtatilgan (server javobi: {2}).", title, until.Value.ToString("yyyy-MM-dd HH:mm"), (int)(e.Num("code") ?? 0)));
            }
        }

        // ----------------------------------------------------------- claude/codex

        private static void Claude(Out o)
        {
            Index idx = o.Accounts();
            // With no index the count is 0, which turns a missing claude command from a warning
            // into info.
            int n = idx == null ? 0 : idx.Names("claude").Count;
            string exe = ClaudeProvider.ClaudeExe;
            // The missing-command row is a warning only when at least one Claude account is saved;
            // otherwise it is info.
            if (exe == null) o.Add(n > 0 ? Warn : Info, L.T("Claude Code: claude buyrug'i PATH'da topilmadi - akkaunt qo'shish va kalitni yangilash ishlamaydi."), L.T("Claude Code'ni o'rnating yoki uning papkasini PATH'ga qo'shing."));
            else o.Add(Ok, L.F("Claude Code: {0}", WithVersion(exe, "@anthropic-ai\\claude-code")));

            // Paths(null) gives the default login locations, and its ConfigDir is the folder named
            // in the row below.
            ClaudePaths paths = ClaudeProvider.Paths(null);
            if (EnvGiven("CLAUDE_CONFIG_DIR")) o.Add(Info, L.F("CLAUDE_CONFIG_DIR berilgan - login shu papkadan o'qiladi: {0}", paths.ConfigDir));
            // Any listed variable that is set makes this a warning, because the row states that
            // such variables take precedence over the saved login.
            List<string> envTok = Sys.EnvSet("CLAUDE_CODE_OAUTH_TOKEN", "ANTHROPIC_API_KEY", "ANTHROPIC_AUTH_TOKEN");
            if (envTok.Count > 0) o.Add(Warn, L.F("DIQQAT: bu o'zgaruvchilar login'dan ustun turadi va almashtirishni bekor qiladi: {0}", String.Join(", ", envTok)), L.T("Ularni olib tashlang (Windows: \"Muhit o'zgaruvchilari\") va terminalni qayta oching."));

            if (!File.Exists(paths.Cred)) o.Add(Info, L.T("Claude Code'ga kirilmagan (login fayli yo'q)."));
            else
            {
                // Status is asked only once a login file exists. Its Active, Mismatch and Warnings
                // values each add their own rows.
                ProviderStatus st = Engine.Claude.Status();
                if (st.Active != null) o.Add(Ok, L.F("Claude Code: faol login saqlangan akkauntga mos ({0} ta akkaunt saqlangan).", n));
                else o.Add(Info, L.T("Claude Code: hozirgi login saqlanmagan (saqlash: aiswitch save <nom>)."));
                // The fix line names the active account only when one matched; otherwise the row
                // has no fix.
                if (st.Mismatch) o.Add(Warn, L.T("Login fayli va ~\\.claude.json dagi akkaunt mos emas. Faol akkauntni qayta tanlang."), st.Active != null ? L.F("Tuzatish: aiswitch use {0}", st.Active) : null);
                foreach (string w in st.Warnings) o.Add(Warn, w);
            }

            // Hooks, backoffs and isolated windows are checked whatever the login state turned out
            // to be.
            Hooks(o);
            Backoffs(o, "claude", "Claude Code");
            Slots(o);
        }

        // Isolated windows: each one must still have its own logins.
        private static void Slots(Out o)
        {
            List<ContextItem> seg;
            // A failure while listing ends this check without a row. Only isolated entries are
            // examined.
            try { seg = Contexts.List().Where(c => c.Isolated).ToList(); } catch { return; }
            if (seg.Count == 0) return;

            foreach (ContextItem c in seg)
            {
                // A slot is checked only when the entry names an account for that provider.
                // Claude's credential path comes from Paths on the slot folder, while Codex's is a
                // plain auth.json there.
                if (!String.IsNullOrEmpty(c.Claude) && !File.Exists(ClaudeProvider.Paths(Contexts.SlotDir(c.Name, "claude")).Cred)) o.Add(Warn, L.F("'{0}' oynasida Claude login'i yo'q ({1}).", c.Name, Contexts.SlotDir(c.Name, "claude")),
                    L.F("Qayta yoqish: aiswitch context isolate {0} off, keyin aiswitch context isolate {0}", c.Name));
                if (!String.IsNullOrEmpty(c.Codex) && !File.Exists(Path.Combine(Contexts.SlotDir(c.Name, "codex"), "auth.json"))) o.Add(Warn, L.F("'{0}' oynasida Codex login'i yo'q ({1}).", c.Name, Contexts.SlotDir(c.Name, "codex")),
                    L.F("Qayta yoqish: aiswitch context isolate {0} off, keyin aiswitch context isolate {0}", c.Name));
            }
            // The Ok row lists every isolated window, even those that produced warnings above.
            o.Add(Ok, L.F("Alohida oynalar: {0}", String.Join(", ", seg.Select(c => c.Name).ToArray())));
            // Only the exact value 1 triggers this warning, and it can appear only when at least
            // one isolated window exists.
            if (Environment.GetEnvironmentVariable("CLAUDE_CODE_SUBPROCESS_ENV_SCRUB") == "1") o.Add(Warn, L.T("CLAUDE_CODE_SUBPROCESS_ENV_SCRUB=1: Claude Code status line'ga CLAUDE_CONFIG_DIR ni bermaydi - alohida oynada limit asosiy akkauntniki bo'lib ko'rinishi mumkin."), L.T("Alohida oynadan foydalansangiz, bu o'zgaruvchini olib tashlang."));
        }

        private static void Codex(Out o)
        {
            Index idx = o.Accounts();
            int n = idx == null ? 0 : idx.Names("codex").Count;
            string exe = CodexProvider.CodexExe, home = CodexProvider.Home;
            bool hasDir = Directory.Exists(home);
            // Codex is skipped only when there is no command, no home folder and no saved account;
            // any one of these makes the full check run.
            if (exe == null && !hasDir && n == 0) { o.Add(Info, L.T("Codex: topilmadi (o'rnatilmagan) - tekshirilmadi.")); return; }

            if (exe == null) o.Add(n > 0 ? Warn : Info, L.T("Codex: codex buyrug'i PATH'da topilmadi - akkaunt qo'shish ishlamaydi."));
            else o.Add(Ok, L.F("Codex: {0}", WithVersion(exe, "@openai\\codex")));

            if (EnvGiven("CODEX_HOME")) o.Add(Info, L.F("CODEX_HOME berilgan - login shu papkadan o'qiladi: {0}", home));

            // KeyringMode is read again below, where it also suppresses the file-storage Ok row.
            if (CodexProvider.KeyringMode()) o.Add(Warn, L.T("Codex login'ni Windows kalitlar omborida saqlayapti (cli_auth_credentials_store) - almashtirish ishlamasligi mumkin. Uni \"file\" qiling."), L.T("Codex config.toml faylida: cli_auth_credentials_store = \"file\", keyin qayta kiring (codex login)."));

            CodexLive live = CodexProvider.ReadLive(null);
            // At most one of these three rows is added. A keyring login that has an account id
            // adds none here.
            if (live.Text == null) o.Add(Info, L.T("Codex'ga kirilmagan (auth.json yo'q)."));
            else if (live.HasApiKey && String.IsNullOrEmpty(live.AccountId)) o.Add(Warn, L.T("Codex API kalit bilan ishlayapti - ChatGPT akkauntlari almashtirilmaydi."));
            else if (!CodexProvider.KeyringMode()) o.Add(Ok, L.T("Codex login'ni faylda saqlaydi (auth.json) - almashtirish ishlaydi."));

            List<string> envTok = Sys.EnvSet("OPENAI_API_KEY");
            // This is only informational, since the row says Codex may use the key instead of the
            // subscription.
            if (envTok.Count > 0) o.Add(Info, L.F("OPENAI_API_KEY berilgan ({0}) - Codex obuna o'rniga API kalit bilan ishlashi mumkin.", String.Join(", ", envTok)));
            Backoffs(o, "codex", "Codex");
        }

        // ---------------------------------------------------------------- prefs

        private static void Prefs(Out o)
        {
            // All preference rows are informational except a risky hotkey, which is a warning with
            // a suggested replacement combination.
            o.Add(Info, L.F("Til: {0}; Windows bilan ishga tushish: {1}; soat yonidagi ko'rsatkich: {2}.", L.Lang, OnOff(Autostart.IsOn), OnOff(Settings.TaskbarWidget)));
            o.Add(Info, Settings.UsageLocal ? L.T("Limit manbasi: faqat mahalliy ma'lumot - xizmat serverlariga so'rov yuborilmaydi.") : L.T("Limit manbasi: server va mahalliy ma'lumot."));
            o.Add(Info, Channel.Describe());
            o.Add(Info, Sys.Packaged ? L.T("Imzo: Microsoft Store paketi imzosi (exe'lar alohida imzolanmaydi).") : Signer.Describe(Path.Combine(Sys.ExeDir, "aiswitch.exe")));
            o.Add(Info, License.Describe(License.Info));
            o.Add(Info, L.F("Avtomatik o'tish - Claude: {0}, Codex: {1}.", OnOff(Settings.AutoSwitch("claude")), OnOff(Settings.AutoSwitch("codex"))));
            KeyCombo combo = Settings.NextCombo;
            // A disabled hotkey still shows its combination. AltGrRisk is considered only when the
            // hotkey is on.
            if (!Settings.HotkeyOn) o.Add(Info, L.F("Tezkor tugma o'chiq ({0}).", combo));
            else if (combo.AltGrRisk) o.Add(Warn, L.F("Tezkor tugma yoqiq: {0}. Ba'zi klaviaturalarda bu AltGr+harf bilan bir xil - matn yozayotganda tasodifan ishlashi mumkin.", combo), L.T("Birikmani o'zgartiring: aiswitch set hotkey.nextKeys Ctrl+Shift+F12"));
            else o.Add(Info, L.F("Tezkor tugma yoqiq: {0}.", combo));
        }

        // ---------------------------------------------------------------- utils

        // Last `max` lines; the file may still be open for writing.
        private static List<string> Tail(string path, int max)
        {
            var lines = new List<string>();
            try
            {
                if (File.Exists(path))
                {
                    // Sharing ReadWrite and Delete lets the read go ahead while another process
                    // still writes, renames or deletes the log.
                    using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                    using (var sr = new StreamReader(fs, Encoding.UTF8))
                    { string ln; while ((ln = sr.ReadLine()) != null) lines.Add(ln); }
                }
            }
            catch {}
            // The whole file is read before trimming, and a read error keeps the lines read so
            // far. For example, with max 30 and 100 lines, the first 70 are removed.
            if (lines.Count > max) lines.RemoveRange(0, lines.Count - max);
            return lines;
        }

        private static object Reg(string key, string name)
        {
            // Reads from the local machine hive. A missing key or any error while reading yields
            // null.
            try { using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(key)) return rk == null ? null : rk.GetValue(name); }
            catch { return null; }
        }

        private static string WinVersion()
        {
            int build;
            // Without a parsable build number, the generic OS version string is returned instead
            // of a name.
            if (!Int32.TryParse(Convert.ToString(Reg(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentBuildNumber"), CultureInfo.InvariantCulture), out build))
                return "Windows: " + Environment.OSVersion.VersionString;
            // Build 22000 and above is named Windows 11, and lower builds Windows 10.
            string name = build >= 22000 ? "Windows 11" : "Windows 10";
            object disp = Reg(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "DisplayVersion");
            if (disp is string && !String.IsNullOrEmpty((string)disp)) name += " " + (string)disp;
            object ubr = Reg(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "UBR");
            // For example, build 22631 with DisplayVersion 23H2 and UBR 4317 gives Windows 11 23H2
            // (build 22631.4317). Without UBR, only the build appears.
            return name + " (build " + build + (ubr == null ? "" : "." + Convert.ToString(ubr, CultureInfo.InvariantCulture)) + ")";
        }

        private static string NetVersion()
        {
            object rel = Reg(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Release");
            // Release is used only when stored as an int. Any other type, or no value, falls back
            // to the runtime version.
            int release = rel is int ? (int)rel : 0;
            if (release == 0) return ".NET: " + Environment.Version;
            // Picks the highest threshold the release meets: 528040 up to 533319 gives 4.8, and
            // anything below 460798 gives 4.x.
            string name = release >= 533320 ? "4.8.1" : (release >= 528040 ? "4.8" : (release >= 461808 ? "4.7.2" : (release >= 460798 ? "4.7" : "4.x")));
            return ".NET Framework " + name + " (" + release + ")";
        }

        // Version of an .exe, or of the npm package next to a script shim.
        // Best-effort: unreadable -> null.
        private static string ExeVersion(string exe, string npmPackage)
        {
            try
            {
                if (exe == null || !File.Exists(exe)) return null;
                // An .exe reports its ProductVersion. Any other file, such as a script shim, is
                // looked up through the package.json under node_modules beside it.
                if (Path.GetExtension(exe).ToLowerInvariant() == ".exe")
                {
                    string v = FileVersionInfo.GetVersionInfo(exe).ProductVersion;
                    return String.IsNullOrWhiteSpace(v) ? null : v.Trim();
                }
                JObj pkg = Json.TryParseObj(Store.ReadText(Path.Combine(Path.GetDirectoryName(exe), "node_modules", npmPackage, "package.json")));
                string ver = pkg == null ? null : pkg.Str("version");
                // A blank version, or one longer than 40 characters, is returned as null.
                return String.IsNullOrWhiteSpace(ver) || ver.Length > 40 ? null : ver.Trim();
            }
            catch { return null; }
        }

        // "path" / "path (1.2.3)"
        private static string WithVersion(string exe, string npmPackage)
        {
            string v = ExeVersion(exe, npmPackage);
            return v == null ? exe : exe + " (" + v + ")";
        }

        // ---------------------------------------------------------- doctor --report

        // Plain-text report: system info, the check lines and the log tails,
        // sanitized before it is returned.
        public static string Report()
        {
            var sb = new StringBuilder();
            sb.AppendLine(L.T("AI Switch diagnostika hisoboti"));
            // The time carries its UTC offset and is formatted with the invariant culture, so it
            // reads the same in every locale.
            sb.AppendLine(L.F("Vaqt: {0}", DateTime.Now.ToString("yyyy-MM-dd HH:mm zzz", CultureInfo.InvariantCulture)));
            sb.AppendLine("AI Switch " + Installer.Version + (Environment.Is64BitProcess ? " (64-bit)" : " (32-bit)"));
            sb.AppendLine(WinVersion() + (Environment.Is64BitOperatingSystem ? " x64" : " x86") + "; " + CultureInfo.CurrentUICulture.Name);
            sb.AppendLine(NetVersion());
            sb.AppendLine();
            sb.AppendLine("== " + L.T("Tekshiruvlar"));
            // Each row is its mark plus text, and a fix, when present, follows on its own indented
            // line.
            foreach (Item it in Check()) { sb.AppendLine(Mark(it.Level) + " " + it.Text); if (it.Fix != null) sb.AppendLine("      -> " + it.Fix); }

            string[] logs = { "switch.log", "store.log", "refresh.log", "usage.log", "limits.log", "gui-error.log", "web.log", "widget.log" };
            foreach (string name in logs)
            {
                // Empty or unreadable logs are left out of the report entirely.
                List<string> tail = Tail(Path.Combine(Store.Home, "logs", name), LogLines);
                if (tail.Count == 0) continue;
                sb.AppendLine();
                sb.AppendLine("== logs\\" + name + " (" + L.F("oxirgi {0} qator", tail.Count) + ")");
                foreach (string ln in tail) sb.AppendLine(ln);
            }
            sb.AppendLine();
            sb.AppendLine(L.T("Email, kalit, identifikator va foydalanuvchi papkasi yashirilgan; akkaunt nomlari qoladi. Yuborishdan oldin ko'zdan kechiring."));
            // Sanitize runs over the whole assembled text, so check rows and log lines are masked
            // alike.
            return Sanitize(sb.ToString());
        }

        // No digits and not mixed case: treated as words, not as a token.
        private static bool LooksLikeWords(string s)
        {
            // For example, STATUSLINE_INSTALLED_SUCCESSFULLY_ON_WINDOWS is single-case with no
            // digits and is kept. Any run containing a digit, or mixing upper and lower case, is
            // not kept.
            bool u = false, l = false;
            foreach (char c in s) { if (c >= '0' && c <= '9') return false; if (c >= 'A' && c <= 'Z') u = true; else if (c >= 'a' && c <= 'z') l = true; }
            return u ? !l : true;
        }

        // Removes e-mails, ids, tokens, the user profile path and the user name.
        public static string Sanitize(string s)
        {
            // Null or empty input returns an empty string.
            if (String.IsNullOrEmpty(s)) return "";
            string profile = null;
            try { profile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile); } catch {}
            // The profile path is replaced only when it is longer than 3 characters, so a bare
            // root such as C:\ is never masked.
            if (!String.IsNullOrEmpty(profile) && profile.Length > 3)
            {
                // Both the backslash and the forward-slash spelling of the profile are replaced,
                // ignoring case.
                s = Regex.Replace(s, Regex.Escape(profile), "%USERPROFILE%", RegexOptions.IgnoreCase);
                s = Regex.Replace(s, Regex.Escape(profile.Replace('\\', '/')), "%USERPROFILE%", RegexOptions.IgnoreCase);
            }
            // After that, any drive:\Users\name prefix, including other users' folders, becomes
            // the same placeholder up to the next separator.
            s = Regex.Replace(s, @"[A-Za-z]:[\\/]+Users[\\/]+[^\\/""<>|:*?\r\n]+", "%USERPROFILE%", RegexOptions.IgnoreCase);
            // E-mail addresses need at least one dot after the @ part to match.
            s = Regex.Replace(s, @"[A-Za-z0-9._%+-]+@[A-Za-z0-9-]+([.][A-Za-z0-9-]+)+", "<email>");
            // GUIDs keep their first four characters, so an id starting 1a2b becomes <id:1a2b>.
            s = Regex.Replace(s, @"\b[0-9a-fA-F]{8}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{12}\b", m => "<id:" + m.Value.Substring(0, 4) + ">");
            // Text starting with sk- or eyJ followed by at least 8 token characters, plus any
            // dot-separated parts after an eyJ run, becomes <token>.
            s = Regex.Replace(s, @"\b(sk-[A-Za-z0-9_-]{8,}|eyJ[A-Za-z0-9_-]{8,}([.][A-Za-z0-9_-]+)*)", "<token>");
            // Long Base64/URL-safe token-like runs.
            s = Regex.Replace(s, @"(?<![A-Za-z0-9_-])[A-Za-z0-9_-]{28,}(?![A-Za-z0-9_-])", m => LooksLikeWords(m.Value) ? m.Value : "<redacted>");

            // The process user name and the last folder of the profile path are masked as whole
            // words, each once after case-insensitive duplicates are removed. Names shorter than 3
            // characters are kept.
            var users = new List<string>();
            users.Add(Environment.UserName ?? "");
            // Trailing separators are trimmed first so the last folder name is not empty.
            if (!String.IsNullOrEmpty(profile)) users.Add(Path.GetFileName(profile.TrimEnd('\\', '/')) ?? "");
            foreach (string u in users.Distinct(StringComparer.OrdinalIgnoreCase))
                if (u.Length >= 3) s = Regex.Replace(s, @"(?<![A-Za-z0-9])" + Regex.Escape(u) + @"(?![A-Za-z0-9])", "<user>", RegexOptions.IgnoreCase);
            return s;
        }

        // -------------------------------------------------------------- collect

        private sealed class Out
        {
            /// <summary>
            /// Rows in the order sections added them.
            /// </summary>
            public readonly List<Item> Items = new List<Item>();
            /// <summary>
            /// idx, tried and IndexError cache the outcome of a single load attempt for all
            /// sections.
            /// </summary>
            private Index idx;
            private bool tried;
            public Exception IndexError;
            // Every check section must see the same account list, and a
            // corrupt index must cost one read, not five.
            public Index Accounts()
            {
                // tried is set before loading, so a throwing load is never retried; later callers
                // get null and the stored error.
                if (!tried) { tried = true; try { idx = Index.Load(); } catch (Exception e) { IndexError = e; } }
                return idx;
            }
            /// <summary>
            /// Rows added without a fix get a null Fix.
            /// </summary>
            public void Add(int level, string text) { Add(level, text, null); }
            public void Add(int level, string text, string fix) { Items.Add(new Item { Level = level, Text = text, Fix = fix }); }
        }
    }
}
