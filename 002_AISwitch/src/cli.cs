/*
 * Parses the command line once in Main, strips global flags, and passes the first remaining word
 * to a handler that prints through Say and returns the process exit code. The statusline and hook
 * commands run before any console setup, housekeeping or licence gate, and they always return 0.
 * Every other command passes housekeeping and the licence gate unless LicenseFree exempts it. Run
 * and its handlers throw on bad input, and Main turns any exception into a red message, or a JSON
 * error envelope for the json command, with exit code 1. The static fields rawArgs, pause and
 * fromDir carry global flags from Main to the handlers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace AISwitch
{
    /// <summary>
    /// Holds no instance state: the three static fields below are set once by Main before any
    /// handler runs, and every handler reads them from there.
    /// </summary>
    internal static class Cli
    {
        /// <summary>
        /// Starts empty so argsHas works even before Main assigns argv. It keeps the full argument
        /// list, including --desktop, --data, --yes and --rollback, which Main drops from the
        /// dispatch list, so handlers can still test for them.
        /// </summary>
        static string[] rawArgs = new string[0];

        // argv'da ko'rinishidan qat'i nazar flag (-force, --force ham) bormi
        static bool argsHas(string flag)
        {
            // Matches whole arguments only, ignoring case, so "--YES" counts but "--yes=1" does
            // not. It scans every argument, including the value that follows --from.
            return rawArgs.Any(a => string.Equals(a, flag, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Set by --pause. When true, the finally block in Main waits for Enter before exiting,
        /// whether the command succeeded or threw.
        /// </summary>
        static bool pause = false;
        /// <summary>
        /// Set by "--from &lt;dir&gt;". Only the save command reads it, and only when the chosen
        /// provider is a ClaudeProvider; every other provider and command ignores it.
        /// </summary>
        static string fromDir = null;

        static int Main(string[] argv)
        {
            // The language is applied first so that even the licence refusal and error messages
            // come out localized. SafeLang falls back to "uz" when reading settings throws.
            L.Set(SafeLang());
            rawArgs = argv;
            var rest = new List<string>();
            bool force = false;
            // Flags are compared in lower case, but rest keeps the original spelling so account
            // names keep their case. For example, "USE B --force" gives rest = ["USE", "B"] and
            // force = true, and cmd then becomes "use".
            for (int i = 0; i < argv.Length; i++)
            {
                string a = argv[i].ToLowerInvariant();
                if (a == "-force" || a == "--force" || a == "-f") force = true;
                else if (a == "--pause") pause = true;
                else if (a == "--from" && i + 1 < argv.Length) fromDir = argv[++i];
                else if (a == "--desktop" || a == "--data" || a == "--yes") continue;
                else rest.Add(argv[i]);
            }
            // With no positional words, the tool shows status. Only the command word is lowercased
            // here; handlers lowercase their own sub-words.
            string cmd = rest.Count > 0 ? rest[0].ToLowerInvariant() : "status";

            // Hook'lar va statusline chaqiruvida yordamchi narsalar AVVAL - ular ko'zga ko'rinmasligi kerak.
            if (cmd == "statusline") return Statusline();
            // The hook kind is the second word, or empty when missing, and Hook ignores any kind
            // it does not know.
            if (cmd == "hook") return Hook(rest.Count > 1 ? rest[1] : "");

            // Setting the encoding can throw; the failure is ignored and the console keeps its
            // default encoding.
            try { Console.OutputEncoding = new UTF8Encoding(false); } catch { /* ixtiyoriy */ }

            // Runs for every regular command, licensed or not, before the licence gate.
            Housekeeping.Run();

            // Exit code 3 marks a licence refusal, apart from 1 for errors and 2 for an unknown
            // command. An unknown command is not licence-free, so without a licence it gets this
            // refusal rather than the unknown-command help.
            if (!LicenseFree(cmd, rest) && !License.Ok)
            {
                Say(new LicenseRequired(null).Message, ConsoleColor.Red);
                Say(L.F("Sotib olish: {0}", "https://buy.polar.sh/POLAR_CHECKOUT_LINK_ID"), null);
                return 3;
            }
            try
            {
                // The handler's return value becomes the process exit code. Exceptions from any
                // handler land in the catch below.
                return Run(cmd, rest, force);
            }
            catch (Exception e)
            {
                // json buyrug'ida xato ham JSON - aks holda ilova xesh
                // satri o'rniga "Xato: ..." ni parse qilib tushunarsiz xabar ko'rsatardi.
                if (cmd == "json")
                {
                    // Builds the envelope {"ok":false,"error":...} and writes it with no trailing
                    // newline, the same way the successful json path writes its output.
                    JObj env = new JObj();
                    env["ok"] = false;
                    env["error"] = e.Message;
                    Console.Out.Write(Json.Write(env, false));
                    return 1;
                }
                Say(L.T("Xato: ") + e.Message, ConsoleColor.Red);
                return 1;
            }
            finally
            {
                // This finally belongs to the try around Run, so the licence refusal above returns
                // without the pause prompt, and so do the statusline and hook paths.
                if (pause)
                {
                    Console.WriteLine();
                    Console.Write(L.T("Oynani yopish uchun Enter bosing"));
                    // If reading the answer fails, for example when there is no console input, the
                    // error is ignored and the program exits anyway.
                    try { Console.ReadLine(); } catch { /* ixtiyoriy */ }
                }
            }
        }

        static string SafeLang()
        {
            // Any exception from reading settings yields "uz", so a broken settings file cannot
            // stop Main before it starts.
            try { return Settings.Language; } catch { return "uz"; }
        }

        // Qaysi buyruq litsenziyasiz ishlaydi. Bular - foydalanuvchi o'zini boshqarishi va yordam
        // so'rashi uchun: tashxis, yangilanish va sozlash akkauntni FAOL qilmaydi.
        static bool LicenseFree(string cmd, List<string> args)
        {
            // Returns true for commands allowed without a licence, and for some commands only
            // certain sub-commands. Every command not listed, including misspelled ones, returns
            // false.
            switch (cmd)
            {
                case "help": case "-h": case "--help": case "?": case "/?": case "version": case "--version":
                case "license": case "doctor": case "install": case "uninstall":
                case "install-hooks": case "uninstall-hooks": case "update": case "channel":
                case "get": case "migrate": case "remove":
                    return true;
                // Only "set language X" is free. For example, "set autoSwitch.claude on" needs a
                // licence, and so does "set" with no key.
                case "set":      return args.Count > 1 && args[1].ToLowerInvariant() == "language";
                case "context": case "ctx":
                    // Listing and removing contexts are free; add, use, bind, isolate, shell and
                    // env need a licence.
                    return args.Count > 1 && (args[1].ToLowerInvariant() == "remove" || args[1].ToLowerInvariant() == "list");
                default:         return false;
            }
        }

        // "!" bilan boshlansa - "Ogohlantirish: " va sariq rangda.
        static void Say(string s, ConsoleColor? c = null)
        {
            // A leading "!" is the warning marker used in result lines from providers and
            // contexts. The marker is replaced by the localized warning label and the colour is
            // forced to yellow, overriding whatever the caller passed. For example, "!no data"
            // prints as the label followed by "no data", in yellow. A null string skips this and
            // prints an empty line.
            if (s != null && s.StartsWith("!"))
            {
                s = L.T("Ogohlantirish: ") + s.Substring(1);
                c = ConsoleColor.Yellow;
            }
            // The colour is reset only when one was set, so uncoloured lines keep the console's
            // current colour.
            if (c != null) Console.ForegroundColor = c.Value;
            Console.WriteLine(s);
            if (c != null) Console.ResetColor();
        }

        /// <summary>
        /// The default provider is "claude". When the second word is a provider id, that provider
        /// is used and the name moves to the third word. For example, "use codex B" gives codex and
        /// "B", "use B" gives claude and "B", and "use codex" gives codex and a null name. A name
        /// equal to a provider id is therefore always read as the provider, never as an account
        /// name.
        /// </summary>
        static Provider Pick(List<string> args, out string name)
        {
            name = null;
            Provider p = Engine.Get("claude");
            int i = 1;
            if (args.Count > 1 && Engine.IsProvider(args[1]))
            {
                p = Engine.Get(args[1]);
                i = 2;
            }
            if (args.Count > i) name = args[i];
            return p;
        }

        static int Run(string cmd, List<string> args, bool force)
        {
            string name;
            Provider p;
            // Every branch either returns an exit code or throws. ArgumentException and
            // InvalidOperationException from here become "error" lines with exit code 1 in Main.
            switch (cmd)
            {
                case "status": case "list":
                    ShowStatus();
                    return 0;
                case "save":
                    // Joriy login'dagi akkauntni saqlash.
                    License.Require("accounts");
                    // Name may be null here when only the command was typed; it is passed through
                    // unchanged to Save or SaveProfile.
                    p = Pick(args, out name);
                    // The --from directory path applies only to the claude provider. For other
                    // providers fromDir is silently ignored and the live login is saved.
                    List<string> saved = fromDir != null && p is ClaudeProvider
                        ? ClaudeProvider.SaveProfile(name, fromDir, force)
                        : p.Save(name, force);
                    foreach (string w in saved)
                        Say(w, w.StartsWith("!") ? (ConsoleColor?)null : ConsoleColor.Green);
                    return 0;
                case "add":
                    p = Pick(args, out name);
                    // Add returns its own exit code. Its progress messages reach the console
                    // through the callback, in cyan.
                    return p.Add(name, force, m => Say(m, ConsoleColor.Cyan));
                case "use":
                    p = Pick(args, out name);
                    // Use needs a name, but next does not: Next picks the target itself.
                    if (string.IsNullOrEmpty(name)) throw new ArgumentException(L.T("Akkaunt nomini yozing, masalan: aiswitch use B"));
                    PrintSwitch(p.Use(name, force));
                    return 0;
                case "next":
                    p = Pick(args, out name);
                    // PrintSwitch prints the result and a fresh status line for the new account,
                    // so it has to run after the switch has finished.
                    PrintSwitch(p.Next());
                    return 0;
                case "remove":
                    p = Pick(args, out name);
                    p.Remove(name);
                    // The message echoes the name exactly as typed, so it prints even when the
                    // name is null.
                    Say(L.F("O'chirildi: {0} (hozirgi login'ga tegilmadi)", name), ConsoleColor.Green);
                    return 0;
                case "resume":
                    // Oxirgi limit sessiyasini yangi akkauntda davom ettirish.
                    return Engine.Claude.Resume(s => Say(s, ConsoleColor.Cyan));
                case "usage":
                    // The same --force value is passed as both arguments; each returned line goes
                    // through Say, so "!" lines show as warnings.
                    foreach (string line in Engine.FetchUsage(force, force)) Say(line);
                    return 0;
                case "poll":
                    // Codex limit hodisasini tekshirish.
                    Say(Engine.Codex.Poll() ? L.T("Codex: limit hodisasi yozildi") : L.T("Codex: limit tugamagan"));
                    return 0;
                case "refresh":
                    // Pick is called only to pull out the name. The provider it returns is
                    // discarded, so "refresh codex B" still calls Engine.Claude.Refresh with "B".
                    Pick(args, out name);
                    foreach (string line in Engine.Claude.Refresh(name, force)) Say(line);
                    return 0;
                case "set":
                    return SetCmd(args);
                case "channel":
                    // Only "channel check" forces a fresh check. A bare "channel" just describes
                    // the state already known.
                    if (args.Count > 1 && args[1].ToLowerInvariant() == "check")
                    {
                        // Buzilgan/tahrirlab yuborilgan kanal fayli jimgina rad etiladi - foydalanuvchi bilishi kerak.
                        string err = Channel.Check(true);
                        if (err != null) Say(L.F("Kanal fayli qabul qilinmadi: {0}", err), ConsoleColor.Yellow);
                    }
                    Say(Channel.Describe());
                    if (Channel.NewVersion != null)
                        Say(L.F("Yangi versiya chiqqan: {0}", Channel.NewVersion), ConsoleColor.Cyan);
                    // Notice is indexed, and its element at index 1 is the text shown.
                    if (Channel.Notice != null) Say(L.F("Ishlab chiquvchi xabari: {0}", Channel.Notice[1]), ConsoleColor.Cyan);
                    return 0;
                case "update":
                    return UpdateCmd();
                case "license":
                    return LicenseCmd(args);
                case "context": case "ctx":
                    return ContextCmd(args);
                case "doctor":
                    return DoctorCmd(args);
                case "history":
                    return HistoryCmd(args);
                case "alias":
                    return AliasCmd(args);
                case "web":
                    return WebCmd(args);
                case "install":
                    // --desktop is read from rawArgs because Main removes it from args.
                    foreach (string i in Installer.Install(argsHas("--desktop"))) Say(" - " + i, ConsoleColor.Green);
                    Say(L.T("Ilovani Start menyusidan oching: AI Switch"), ConsoleColor.Cyan);
                    return 0;
                case "uninstall":
                    // Packaged installs throw here, so Main prints Installer.StoreManaged as an
                    // error and exits with 1.
                    if (Sys.Packaged) throw new InvalidOperationException(Installer.StoreManaged);
                    {
                        bool data = argsHas("--data");
                        // --yes skips both prompts, and then --data alone decides whether saved
                        // logins are deleted. Without --yes, the answers y, yes, ha or h count as
                        // consent in any case; anything else, including an empty line or end of
                        // input, means no. A "no" to the first prompt returns 1 before anything is
                        // removed.
                        if (!argsHas("--yes"))
                        {
                            Console.Write(L.T("AI Switch kompyuterdan o'chirilsinmi? (y/N) "));
                            string ans = (Console.ReadLine() ?? "").Trim().ToLowerInvariant();
                            if (ans != "y" && ans != "yes" && ans != "ha" && ans != "h") return 1;
                            Console.Write(L.T("Saqlangan login'lar ham o'chirilsinmi? (y/N) "));
                            string ans2 = (Console.ReadLine() ?? "").Trim().ToLowerInvariant();
                            data = ans2 == "y" || ans2 == "yes" || ans2 == "ha" || ans2 == "h";
                        }
                        foreach (string i in Installer.Uninstall(data)) Say(" - " + i, null);
                    }
                    return 0;
                case "version": case "--version":
                    Console.WriteLine("AI Switch " + Installer.Version);
                    return 0;
                case "notes":
                    // Each note prints as one tab-separated line. Alerts.Send receives the same
                    // list, with true as its second argument.
                    List<Note> nn = Notifier.Check(Engine.Status());
                    foreach (Note n in nn)
                        Say(string.Join("\t", n.Pri, n.Title, n.Text, n.Act, n.Name), null);
                    Alerts.Send(nn, true);
                    return 0;
                case "alerts":
                    return AlertsCmd(args);
                case "stats":
                    return StatsCmd(args);
                case "sub": case "subs":
                    return SubCmd(args);
                case "get":
                    // Prints every boolean setting with its default applied, so keys never written
                    // still show on or off.
                    foreach (string k in Settings.Known)
                        Say(k + " = " + (Settings.GetBool(k, Settings.DefaultOf(k)) ? "on" : "off"), null);
                    Say("hotkey.nextKeys = " + Settings.NextCombo, null);
                    // Each entry is "field:default". For example, "style:bars" reads taskbar.style
                    // with "bars" as the fallback. These defaults are the first entries in the
                    // lists that SetCmd checks, and SetCmd asks for the widget licence only for
                    // non-first values.
                    foreach (string f in new[] { "style:bars", "center:logo", "caption:name", "color:level", "metrics:sw", "value:used" })
                    {
                        string field = f.Split(':')[0];
                        Say("taskbar." + field + " = " + Settings.GetPath("taskbar." + field, f.Split(':')[1]), null);
                    }
                    Say("history.metric = " + Settings.GetPath("history.metric", "both"), null);
                    Say("history.range = " + Settings.GetPath("history.range", "7d"), null);
                    Say("usage.source = " + Settings.UsageSource, null);
                    Say("alerts.thresholds = " + Settings.FormatThresholds(Settings.Thresholds), null);
                    Say("alerts.quiet = " + Settings.GetPath("alerts.quiet", ""), null);
                    // The webhook address is always printed through Alerts.Mask, never in full.
                    Say("alerts.webhook = " + (Settings.Webhook != null ? Alerts.Mask(Settings.Webhook) : ""), null);
                    Say("alerts.webhookKind = " + Settings.WebhookKind, null);
                    Say("language = " + Settings.Language, null);
                    return 0;
                case "json":
                    // Writes the status JSON with no trailing newline and no colour, so the output
                    // can be parsed as is.
                    Console.Out.Write(Json.Write(StatusJson(Engine.Status()), false));
                    return 0;
                case "status-file":
                    // The boolean argument to StatusFile.Write is true, and the path of the
                    // written file is printed afterwards.
                    StatusFile.Write(Engine.Status(), true);
                    Say(StatusFile.PathOf);
                    return 0;
                case "migrate":
                    foreach (string w in Engine.Migrate(force)) Say(w);
                    return 0;
                case "install-hooks":
                    // The same PatchSettings call serves both directions: true installs the hooks
                    // and false removes them, each with the CLI launch path.
                    foreach (string w in ClaudeProvider.PatchSettings(true, Sys.CliLaunchPath)) Say(" - " + w);
                    return 0;
                case "uninstall-hooks":
                    foreach (string w in ClaudeProvider.PatchSettings(false, Sys.CliLaunchPath)) Say(" - " + w);
                    return 0;
                case "help": case "-h": case "--help": case "/?": case "?":
                    Help();
                    return 0;
                default:
                    // Reached only with a valid licence, because LicenseFree rejects unknown words
                    // first. The help follows the error, and the exit code is 2.
                    Say(L.F("Noma'lum buyruq: {0}", cmd), ConsoleColor.Red);
                    Help();
                    return 2;
            }
        }

        // web [list | add <nomi> <manzil> [Chrome:Profile 2] [--link "Sarlavha"] | open <nomi> | remove <nomi>]
        static int WebCmd(List<string> args)
        {
            // Handles the web sub-commands. Any sub-word other than list, profiles, add, open or
            // remove throws a usage message.
            WebProvider web = Engine.Web;
            // With no sub-word, the command lists accounts.
            string sub = args.Count > 1 ? args[1].ToLowerInvariant() : "list";

            switch (sub)
            {
                case "list":
                case "profiles":
                    // "profiles" shares this branch but skips the account block and prints only
                    // the browser profiles and known services. It still calls web.Status() first,
                    // which its output does not use.
                    ProviderStatus s = web.Status();
                    if (sub == "list")
                    {
                        Say(L.T("Veb akkauntlar:"), ConsoleColor.Cyan);
                        if (s.Accounts.Count == 0) Say("  " + L.T("hali yo'q"));
                        foreach (Account a in s.Accounts)
                            Say(string.Format("  {0,-12} {1}  [{2}]  {3}{4}", a.Name, a.Email, a.Where, a.Url,
                                a.LinkTitle != null ? "  (" + a.LinkTitle + ")" : ""));
                        Console.WriteLine();
                    }
                    Say(L.T("Brauzer profillari:"), ConsoleColor.Cyan);
                    foreach (BrowserProfile p in WebProvider.Profiles())
                        Say(string.Format("  {0,-22} {1}", p.Key, p.Display));
                    Console.WriteLine();
                    // Lists the ids of the known services as accepted shortcuts, next to a full
                    // address.
                    Say(L.T("Xizmatlar: ") + string.Join(", ", WebProvider.Services.Select(x => x.Id)) + L.T(" yoki to'liq manzil"), ConsoleColor.DarkGray);
                    return 0;
                case "add":
                    // At least "web add <a> <b>" is required: args[2] and args[3] become the first
                    // two arguments of AddEntry.
                    if (args.Count < 4) throw new ArgumentException(L.T("Masalan: aiswitch web add chatgpt \"chrome:Profile 2\""));
                    string link = null; string br = null;
                    // After the first two, "--link X" sets the link title and any other word sets
                    // the browser value, with the last one winning. For example, "web add a b x y"
                    // keeps "y" as the browser value. A trailing "--link" with nothing after it
                    // becomes the browser value itself.
                    for (int i = 4; i < args.Count; i++)
                    {
                        if (args[i] == "--link" && i + 1 < args.Count) link = args[++i];
                        else br = args[i];
                    }
                    // AddEntry returns the name it stored, and that returned name, not args[2], is
                    // echoed in both places of the message.
                    string nm = web.AddEntry(args[2], args[3], br, link);
                    Say(L.F("Qo'shildi: {0}. Ochish: aiswitch web open {0}", nm), ConsoleColor.Green);
                    return 0;
                case "open":
                    if (args.Count < 3) throw new ArgumentException(L.T("Masalan: aiswitch web open chatgpt"));
                    web.Open(args[2]);
                    return 0;
                case "remove":
                    if (args.Count < 3) throw new ArgumentException(L.T("Masalan: aiswitch web remove chatgpt"));
                    web.Remove(args[2]);
                    Say(L.F("O'chirildi: {0}", args[2]), ConsoleColor.Green);
                    return 0;
                default:
                    throw new ArgumentException("aiswitch web [list|profiles|add|open|remove]");
            }
        }

        // history --csv [--days N] [--out file]
        static int HistoryCmd(List<string> args)
        {
            // By default the command covers 7 days and writes to stdout. Parsing starts at index
            // 1, so every word after "history" must be a known option.
            bool csv = false; int days = 7; string outPath = null;
            for (int i = 1; i < args.Count; i++)
            {
                string a = args[i].ToLowerInvariant();
                if (a == "--csv") csv = true;
                else if (a == "--days" && i + 1 < args.Count)
                {
                    // Days are parsed with the invariant culture and must be 1 or more, so "--days
                    // 0" or "--days x" throws. A trailing "--days" with no value falls through to
                    // the unknown-parameter error.
                    if (!int.TryParse(args[++i], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out days) || days < 1)
                        throw new ArgumentException(L.T("--days musbat butun son bo'lsin, masalan: --days 7"));
                }
                else if (a == "--out" && i + 1 < args.Count) outPath = args[++i];
                else throw new ArgumentException(L.F("Noma'lum parametr: {0}", args[i]));
            }
            // --csv is required, since CSV is the only output format.
            if (!csv) throw new ArgumentException(L.T("Masalan: aiswitch history --csv --days 7 --out tarix.csv"));
            // The licence is checked after parsing, so syntax errors are reported even without the
            // history licence.
            License.Require("history");
            AppStatus st = Engine.Status();
            if (outPath != null)
            {
                // A relative --out path is resolved against the current directory, and that full
                // path is what gets printed.
                string full = Path.GetFullPath(outPath);
                int rows = History.WriteCsv(st, days, full);
                Say(L.F("Saqlandi: {0} ({1} qator)", full, rows), ConsoleColor.Green);
                return 0;
            }
            // The invariant culture on the writer is its format provider, so stdout gets the same
            // text as the file variant, whatever the system locale.
            var sw = new StringWriter(System.Globalization.CultureInfo.InvariantCulture);
            History.WriteCsv(st, days, sw);
            // The CSV goes out with no added message, so stdout can be redirected straight into a
            // file.
            Console.Out.Write(sw.ToString());
            return 0;
        }

        // alias [provayder] <name> [taxallus] [--color blue] | alias [provayder] <name> --clear
        static int AliasCmd(List<string> args)
        {
            string name;
            // Pick resolves the provider and account name, and the remaining words are read as the
            // alias text and options.
            Provider p = Pick(args, out name);
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException(L.T("Masalan: aiswitch alias B \"Ish\" --color green"));
            // Options start right after the name: index 3 when a provider word was given, else 2.
            // For example, "alias codex B Work --color green" starts at 3, giving the text "Work"
            // and the colour "green".
            int i = args.Count > 1 && Engine.IsProvider(args[1]) ? 3 : 2;
            string text = null; string color = null; bool clear = false;
            for (; i < args.Count; i++)
            {
                string a = args[i].ToLowerInvariant();
                // The first free word becomes the alias text, and a second one throws. A trailing
                // "--color" with no value is taken as the text.
                if (a == "--clear") clear = true;
                else if (a == "--color" && i + 1 < args.Count) color = args[++i];
                else if (text == null) text = args[i];
                else throw new ArgumentException(L.F("Noma'lum parametr: {0}", args[i]));
            }
            // Taxallusni faqat mavjud akkauntga berish mumkin.
            var names = p.Status().Accounts.Select(a => a.Name).ToList();
            if (!names.Contains(name))
                throw new InvalidOperationException(L.F("Akkaunt topilmadi: {0}. Mavjud: {1}", name, string.Join(", ", names)));
            // NormColor returns null for a colour it does not accept. The error then lists
            // Labels.Colors.
            if (color != null && Labels.NormColor(color) == null)
                throw new ArgumentException(L.F("Rang noto'g'ri: {0}. Mavjud: {1}", color, string.Join(", ", Labels.Colors)));
            // --clear wins over any text or colour in the same command and stores empty strings
            // for both.
            if (clear)
            {
                Labels.Set(p.Id, name, "", "");
                Say(L.F("{0}: taxallus va rang olib tashlandi", name), ConsoleColor.Green);
                return 0;
            }
            // With neither text nor colour nor --clear, nothing is written and the command only
            // shows the stored values.
            if (text != null || color != null) Labels.Set(p.Id, name, text, color);
            string otext, ocolor;
            Labels.Get(Labels.Load(), p.Id, name, out otext, out ocolor);
            // The line is green only when something was just changed. A missing value shows as a
            // dash.
            Say(L.F("{0}: taxallus - {1}, rang - {2}", name, otext ?? "—", ocolor ?? "—"),
                text == null && color == null ? (ConsoleColor?)null : ConsoleColor.Green);
            return 0;
        }

        // doctor: tashxis va yordam so'rash uchun hisobot
        static int DoctorCmd(List<string> args)
        {
            // --out implies --report, so "doctor --out f.txt" writes the report without a separate
            // --report.
            bool report = false; string outPath = null;
            for (int i = 1; i < args.Count; i++)
            {
                string a = args[i].ToLowerInvariant();
                if (a == "--report") report = true;
                else if (a == "--out" && i + 1 < args.Count) { outPath = args[++i]; report = true; }
                else throw new ArgumentException(L.F("Noma'lum parametr: {0}", args[i]));
            }
            if (report)
            {
                string text = Doctor.Report();
                if (outPath == null) { Console.Out.Write(text); return 0; }
                string full = Path.GetFullPath(outPath);
                // The report is written as UTF-8 with a byte order mark.
                File.WriteAllText(full, text, new UTF8Encoding(true)); // Notepad'da o'qiladi
                Say(L.F("Hisobot saqlandi: {0}", full), ConsoleColor.Green);
                return 0;
            }
            int warn = 0, err = 0;
            // Level 0 prints green, level 2 yellow and counts as a warning, and level 3 red and
            // counts as an error. Any other level prints with no colour and is not counted.
            foreach (Doctor.Item it in Doctor.Check())
            {
                ConsoleColor? c = null;
                if (it.Level == Doctor.Ok) c = ConsoleColor.Green;
                else if (it.Level == Doctor.Warn) { c = ConsoleColor.Yellow; warn++; }
                else if (it.Level == Doctor.Bad) { c = ConsoleColor.Red; err++; }
                Say(Doctor.Mark(it.Level) + " " + it.Text, c);
                if (it.Fix != null) Say("      -> " + it.Fix, ConsoleColor.DarkGray);
            }
            Say("");
            if (warn + err == 0) Say(L.T("Muammo topilmadi."), ConsoleColor.Green);
            else Say(L.F("Topildi: {0} ta xato, {1} ta ogohlantirish.", err, warn), err > 0 ? ConsoleColor.Red : ConsoleColor.Yellow);
            Say(L.T("To'liq hisobot (yordam so'rash uchun, shaxsiy ma'lumot yashirilgan): aiswitch doctor --report --out hisobot.txt"), ConsoleColor.DarkGray);
            // The exit code is 1 when any warning or error was found, so scripts can detect
            // problems without reading the text.
            return warn + err == 0 ? 0 : 1;
        }

        // set autoSwitch.claude on|off
        static int SetCmd(List<string> args)
        {
            // Needs both a key and a value. val is the lowercased value. The hotkey, thresholds,
            // quiet-hours and webhook branches read args[2] directly where the original spelling
            // matters.
            if (args.Count < 3) throw new ArgumentException(L.T("Masalan: aiswitch set autoSwitch.claude on"));
            string key = args[1], val = args[2].ToLowerInvariant();
            // Only uz, en and ru are accepted. The new language takes effect for this process on
            // the next run, since L.Set already ran in Main.
            if (string.Equals(key, "language", StringComparison.OrdinalIgnoreCase))
            {
                if (val != "uz" && val != "en" && val != "ru") throw new ArgumentException("uz | en | ru");
                Settings.Language = val;
                Say("language = " + val, ConsoleColor.Green);
                return 0;
            }
            if (string.Equals(key, "hotkey.nextKeys", StringComparison.OrdinalIgnoreCase))
            {
                // Sintaksis va timsoli tekshiriladi - WinAPI'ga kelib qolgan noto'g'ri qiymat faqat
                // ilova qayta ishga tushganda sezilib qolardi; endi sozlamayotganda aytiladi.
                KeyCombo c = KeyCombo.Parse(args[2]);
                if (c == null)
                    throw new ArgumentException(L.F("Tugmalar birikmasi tanilmadi: {0}. Namuna: Ctrl+Shift+F12 (Ctrl, Alt yoki Win + harf, raqam yoki F1-F24).", args[2]));
                Settings.SetPath("hotkey.nextKeys", c.ToString());
                Say("hotkey.nextKeys = " + c, ConsoleColor.Green);
                // Saved even when AltGrRisk is true; the yellow line only warns.
                if (c.AltGrRisk) Say(L.T("Diqqat: ba'zi klaviaturalarda bu AltGr+harf bilan bir xil - matn yozayotganda tasodifan ishlashi mumkin."), ConsoleColor.Yellow);
                // Setting the keys does not enable the shortcut. The grey line appears only while
                // Settings.HotkeyOn is false.
                if (!Settings.HotkeyOn) Say(L.T("Tezkor tugma hozir o'chiq. Yoqish: aiswitch set hotkey.next on"), ConsoleColor.DarkGray);
                return 0;
            }
            if (string.Equals(key, "alerts.thresholds", StringComparison.OrdinalIgnoreCase))
            {
                // Sintaksisi shu yerda tekshiriladi
                int[] th = Settings.ParseThresholds(args[2]);
                if (th == null) throw new ArgumentException(L.T("Chegaralar: 1-3 ta son, har biri 50 dan 100 gacha, masalan: 80,90"));
                Settings.SetPath("alerts.thresholds", Settings.FormatThresholds(th));
                Say("alerts.thresholds = " + Settings.FormatThresholds(th), ConsoleColor.Green);
                return 0;
            }
            if (string.Equals(key, "alerts.quiet", StringComparison.OrdinalIgnoreCase))
            {
                string v;
                // off, none or - stores an empty string, which get and alerts print as "off".
                // Otherwise ParseQuiet must give the two ends, and the stored text is rebuilt by
                // FormatQuiet. For example, "22:00-08:00" is stored as FormatQuiet returns it.
                if (val == "off" || val == "none" || val == "-") v = "";
                else if (Settings.ParseQuiet(args[2], out int a, out int b)) v = Settings.FormatQuiet(a, b);
                else throw new ArgumentException(L.T("Sokin soatlar: BB:DD-BB:DD, masalan 22:00-08:00 (o'chirish: off)"));
                Settings.SetPath("alerts.quiet", v);
                Say("alerts.quiet = " + (v == "" ? "off" : v), ConsoleColor.Green);
                return 0;
            }
            if (string.Equals(key, "alerts.webhook", StringComparison.OrdinalIgnoreCase))
            {
                if (val == "off" || val == "none" || val == "-")
                {
                    Settings.SetWebhook(null);
                    Say("alerts.webhook = off", ConsoleColor.Green);
                    return 0;
                }
                // The URL comes from args[2] trimmed, not from val, because val is lowercased.
                string u0 = args[2].Trim();
                string bad = Alerts.Validate(u0);            // shifrlashdan AVVAL: noto'g'ri manzil ham sir emas
                if (bad != null) throw new ArgumentException(bad);
                Settings.SetWebhook(u0);                     // sir - shifrlangan holda
                // The confirmation shows only the masked address and the kind that Alerts.Detect
                // reports for it.
                Say("alerts.webhook = " + Alerts.Mask(u0) + " (" + Alerts.Detect(u0, Settings.WebhookKind) + ")", ConsoleColor.Green);
                Say(L.T("Manzil shifrlab saqlandi. Sinash: aiswitch alerts test"), ConsoleColor.DarkGray);
                return 0;
            }
            // Ruxsat berilgan qiymatlar ro'yxatlari
            var vocab = new Dictionary<string, string[]>
            {
                { "taskbar.style",  new[] { "bars", "split", "rings", "numbers", "gauge", "minimal" } },
                { "taskbar.center", new[] { "logo", "account" } },
                { "taskbar.caption",new[] { "name", "reset", "none" } },
                { "taskbar.color",  new[] { "level", "brand" } },
                { "taskbar.metrics",new[] { "sw", "sm", "wm" } },
                { "taskbar.value",  new[] { "used", "left" } },
                { "usage.source",   new[] { "server", "local" } },
                { "history.metric", new[] { "session", "weekly", "both" } },
                { "history.range",  new[] { "24h", "7d", "30d" } },
                { "alerts.webhookKind", new[] { "auto", "slack", "discord", "ntfy" } }
            };
            // The key is matched ignoring case, and the canonical spelling from this table is what
            // gets stored and printed.
            string kk = vocab.Keys.FirstOrDefault(k => string.Equals(k, key, StringComparison.OrdinalIgnoreCase));
            if (kk != null)
            {
                // Values are checked after lowercasing, so "RINGS" is accepted as "rings". A
                // rejected value throws with the allowed list as its message.
                if (!vocab[kk].Contains(val)) throw new ArgumentException(string.Join(" | ", vocab[kk]));
                // For example, "set taskbar.style bars" is free, while "set taskbar.style rings"
                // needs the widget licence.
                if (kk.StartsWith("taskbar.") && val != vocab[kk][0]) License.Require("widget");
                // Only the 30-day range needs the history licence; 24h and 7d are free.
                if (kk == "history.range" && val == "30d") License.Require("history");
                Settings.SetPath(kk, val);
                Say(kk + " = " + val, ConsoleColor.Green);
                // Explains in grey what each source means for the data shown, right after the
                // change is saved.
                if (kk == "usage.source")
                    Say(val == "local"
                        ? L.T("Endi ilova xizmat serverlariga so'rov yubormaydi: limitlar faqat shu kompyuterdagi ma'lumotdan olinadi (faol akkaunt uchun; nofaol akkauntlar limiti yangilanmaydi).")
                        : L.T("Endi limitlar xizmat serveridan ham so'raladi - har akkauntning o'z login kaliti bilan. Kalit boshqa hech qayerga yuborilmaydi."),
                        ConsoleColor.DarkGray);
                return 0;
            }
            // Keys in none of the lists above are matched against the boolean settings, ignoring
            // case. An unknown key throws with every accepted key listed.
            string key2 = Settings.Known.FirstOrDefault(k => string.Equals(k, key, StringComparison.OrdinalIgnoreCase));
            if (key2 == null) throw new ArgumentException(L.F("Noma'lum sozlama: {0}. Mavjud: {1}, language", key, string.Join(", ", Settings.Known) + ", hotkey.nextKeys, usage.source, " + string.Join(", ", new[] { "alerts.thresholds", "alerts.quiet", "alerts.webhook", "alerts.webhookKind" })));
            bool on;
            // Accepts on, true, 1 or yes for on, and off, false, 0 or no for off; any other word
            // throws.
            if (val == "on" || val == "true" || val == "1" || val == "yes") on = true;
            else if (val == "off" || val == "false" || val == "0" || val == "no") on = false;
            else throw new ArgumentException("on | off");
            // Only turning an autoSwitch key on needs a licence, so it can always be turned off.
            if (on && key2.StartsWith("autoSwitch.")) License.Require("autoswitch"); // hook'da o'chmaydi - darhol rad etiladi
            Settings.SetBool(key2, on);
            Say(key2 + " = " + (on ? "on" : "off"), ConsoleColor.Green);
            // The autoSwitch warning follows the saved value, only when the option is turned on.
            if (on && key2.StartsWith("autoSwitch.")) Say(Settings.AutoSwitchWarning, ConsoleColor.Yellow);
            return 0;
        }

        static int StatsCmd(List<string> args)
        {
            // The defaults are 7 days and text output. Every word after "stats" must be a known
            // option.
            int days = 7; bool json = false;
            for (int i = 1; i < args.Count; i++)
            {
                string a = args[i].ToLowerInvariant();
                if (a == "--json") json = true;
                else if (a == "--days" && i + 1 < args.Count)
                {
                    // Faqat 7 yoki 30
                    string d = args[++i];
                    // Only the literal text "7" or "30" passes, so "07" or "14" throws before the
                    // parse.
                    if (d != "7" && d != "30") throw new ArgumentException(L.T("--days: 7 yoki 30"));
                    days = int.Parse(d, System.Globalization.CultureInfo.InvariantCulture);
                }
                else throw new ArgumentException(L.F("Noma'lum parametr: {0}", args[i]));
            }
            AppStatus st = Engine.Status();
            // rows, the heatmap and the subscriptions are loaded once and shared by the JSON and
            // text outputs.
            List<AccountStats> rows = Analytics.All(st, days);
            double[,] hm = Analytics.Heatmap(st, days);
            List<Sub> subs = Subscriptions.Load();
            if (json)
            {
                JObj jo = new JObj();
                // Counts are stored as double here and below, and missing averages or peaks become
                // JSON null, not zero.
                jo["days"] = (double)days;
                List<object> arr = new List<object>();
                foreach (AccountStats r in rows)
                {
                    JObj o = new JObj();
                    o["provider"] = r.Pid;
                    o["account"] = r.Name;
                    o["plan"] = r.Plan;
                    o["samples"] = (double)r.Samples;
                    o["avgSession"] = r.AvgSession.HasValue ? (object)Math.Round(r.AvgSession.Value, 1) : null;
                    o["peakSession"] = r.PeakSession.HasValue ? (object)Math.Round(r.PeakSession.Value, 1) : null;
                    o["peakWeekly"] = r.PeakWeekly.HasValue ? (object)Math.Round(r.PeakWeekly.Value, 1) : null;
                    o["weeklyPeaks"] = r.WeeklyPeaks.Select(v => v.HasValue ? (object)Math.Round(v.Value, 1) : null).ToList();
                    // Time at the limit is given in whole minutes. For example, 95.6 minutes is
                    // written as 96.
                    o["atLimitMinutes"] = Math.Round(r.AtLimit.TotalMinutes);
                    o["limitHits"] = (double)r.LimitHits;
                    // Child adds the nested object under the given key, and the fields are filled
                    // in afterwards.
                    JObj adv = o.Child("advice");
                    adv["kind"] = r.Advice.Kind;
                    adv["text"] = r.Advice.Text;
                    adv["target"] = r.Advice.Target;
                    arr.Add(o);
                }
                jo["accounts"] = arr;
                var map = new List<object>();
                // The heatmap is indexed [day, hour], and JSON gets seven rows of 24 values, each
                // rounded to one decimal.
                for (int d = 0; d < 7; d++)
                {
                    var row = new List<object>();
                    for (int h = 0; h < 24; h++) row.Add(Math.Round(hm[d, h], 1));
                    map.Add(row);
                }
                jo["heatmap"] = map;
                JObj ms = jo.Child("subscriptionsMonthly");
                // One total per currency, rounded to cents, because amounts in different
                // currencies are never added together.
                foreach (KeyValuePair<string, double> kv in Subscriptions.MonthlyTotals(subs))
                    ms[kv.Key] = Math.Round(kv.Value, 2);

                Console.Out.Write(Json.Write(jo, false));
                return 0;
            }
            // With no rows, only the no-history line prints. The busiest hours and the
            // subscription totals below can still appear.
            if (rows.Count == 0)
                Say(L.T("Hali tarix yo'q: limitlar kuzatila boshlagach tahlil shu yerda chiqadi."));
            else
                Say(L.F("Tahlil: oxirgi {0} kun", days), ConsoleColor.Cyan);
            // Rows are grouped by provider id, and the heading uses the provider's title when the
            // current status still lists it, else the raw id.
            foreach (IGrouping<string, AccountStats> grp in rows.GroupBy(x => x.Pid))
            {
                ProviderStatus ps = st.Find(grp.Key);
                Console.WriteLine();
                Say(ps != null ? ps.Title : grp.Key, ConsoleColor.Cyan);
                foreach (AccountStats r in grp)
                {
                    Say("  " + r.Display + (string.IsNullOrEmpty(r.Plan) ? "" : "  [" + r.Plan + "]"));
                    if (r.AvgSession.HasValue)
                        Say("    " + L.F("5 soatlik: o'rtacha {0}%, eng yuqori {1}%", Math.Round(r.AvgSession.Value), Math.Round(r.PeakSession.Value)));
                    // Shows the four weekly peaks in order, with a dash for weeks that have no
                    // data.
                    Say("    " + L.F("Haftalik eng yuqori (4 hafta): {0}", string.Join("  ", r.WeeklyPeaks.Select(v => v.HasValue ? Math.Round(v.Value) + "%" : "—"))));
                    Say("    " + L.F("Limitda: {0} · limitga urilish: {1}", Analytics.Duration(r.AtLimit), r.LimitHits));
                    // Advice of kind "up" or "top" is yellow, "down" is green, and any other kind
                    // has no colour.
                    ConsoleColor? col = r.Advice.Kind == "up" || r.Advice.Kind == "top" ? ConsoleColor.Yellow
                        : r.Advice.Kind == "down" ? ConsoleColor.Green : (ConsoleColor?)null;
                    Say("    " + L.F("Tavsiya: {0}", r.Advice.Text), col);
                }
            }

            // Haftaning eng band vaqtlari (har akkaunt tarixidan birlashtirilgan)
            List<System.Tuple<int, int, double>> tops = Analytics.Top(hm, 3);
            if (tops.Count > 0)
            {
                Console.WriteLine();
                Say(L.F("Eng faol vaqtlar: {0}", string.Join(", ", tops.Select(t => Analytics.DayName(t.Item1) + " " + t.Item2.ToString("00", System.Globalization.CultureInfo.InvariantCulture) + ":00"))));
            }

            // Monthly totals are joined per currency with " + ", in the same form as "sub list".
            if (subs.Count > 0)
                Say(L.F("Obunalar, oyiga: {0}", string.Join(" + ", Subscriptions.MonthlyTotals(subs).Select(kv => Subscriptions.Money(kv.Value, kv.Key)))));
            return 0;
        }

        static int SubCmd(List<string> args)
        {
            // With no sub-word, the command lists the subscriptions.
            string sub = args.Count > 1 ? args[1].ToLowerInvariant() : "list";
            switch (sub)
            {
                case "list":
                {
                    List<Sub> subs = Subscriptions.Load();
                    if (subs.Count == 0) { Say(L.T("Obunalar hali kiritilmagan. Masalan: aiswitch sub add claude 100 USD --renews 2026-12-15")); return 0; }
                    Say(L.T("Obunalar:"), ConsoleColor.Cyan);
                    foreach (Sub s in subs)
                        Say(string.Format("  {0}  {1,-24} {2}", s.Id, Subscriptions.Title(s), Subscriptions.Describe(s, DateTime.Today)));
                    Say(L.F("Oylik jami: {0}", string.Join(" + ", Subscriptions.MonthlyTotals(subs).Select(kv => Subscriptions.Money(kv.Value, kv.Key)))));
                    return 0;
                }
                case "add":
                {
                    // Needs the service, price and currency, that is "sub add <service> <price>
                    // <currency>". Options follow from index 5.
                    if (args.Count < 5) throw new ArgumentException(L.T("Masalan: aiswitch sub add claude 100 USD --plan Pro --renews 2026-12-15 [--yearly]"));
                    double price;
                    // A comma is turned into a dot before the invariant parse, so "19,99" is read
                    // as 19.99.
                    if (!double.TryParse(args[3].Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out price))
                        throw new ArgumentException(L.T("Narx musbat son bo'lsin, masalan: 20, 19.99 yoki 250000"));
                    // The currency is uppercased and the cycle starts as monthly. --yearly and
                    // --monthly can override it, with the last one winning.
                    Sub s = new Sub { Service = args[2], Price = price, Currency = args[4].ToUpperInvariant(), Cycle = "monthly" };
                    string plan = null;
                    for (int i = 5; i < args.Count; i++)
                    {
                        string a = args[i].ToLowerInvariant();
                        if (a == "--yearly") s.Cycle = "yearly";
                        else if (a == "--monthly") s.Cycle = "monthly";
                        else if (a == "--plan" && i + 1 < args.Count) plan = args[++i];
                        else if (a == "--renews" && i + 1 < args.Count)
                        {
                            DateTime rd;
                            // Only the exact yyyy-MM-dd form is accepted. For example, a
                            // single-digit month without a leading zero is rejected.
                            if (!DateTime.TryParseExact(args[++i], "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture,
                                System.Globalization.DateTimeStyles.None, out rd))
                                throw new ArgumentException(L.T("Sana: YYYY-MM-DD, masalan 2026-12-15"));
                            s.Renews = rd;
                        }
                        else throw new ArgumentException(L.F("Noma'lum parametr: {0}", args[i]));
                    }
                    // Agar foydalanuvchi --plan bermasa, aynan hozir ko'rinib turgan tarifni olamiz
                    s.Plan = plan ?? Subscriptions.DetectPlan(Engine.Status(), s.Service);
                    // The id printed in the message is the one "sub remove" takes.
                    Subscriptions.Add(s);
                    Say(L.F("Qo'shildi: {0} - {1} ({2})", Subscriptions.Title(s), Subscriptions.Describe(s, DateTime.Today), s.Id), ConsoleColor.Green);
                    return 0;
                }
                case "remove":
                    if (args.Count < 3) throw new ArgumentException(L.T("Masalan: aiswitch sub remove a1b2c3"));
                    // Remove returns false when no subscription has that id, and the command then
                    // fails with exit code 1.
                    if (!Subscriptions.Remove(args[2])) throw new InvalidOperationException(L.F("Obuna topilmadi: {0}", args[2]));
                    Say(L.F("O'chirildi: {0}", args[2]), ConsoleColor.Green);
                    return 0;
                default:
                    throw new ArgumentException("aiswitch sub [list|add|remove]");
            }
        }

        // alerts [status | test]
        static int AlertsCmd(List<string> args)
        {
            // With no sub-word, the command shows status. "test" sends a real message, and
            // anything else throws.
            string sub = args.Count > 1 ? args[1].ToLowerInvariant() : "status";
            if (sub == "test")
            {
                // Test returns null when the message was sent, else a reason, which gives exit
                // code 1.
                string note = Alerts.Test();
                if (note != null) { Say(L.F("Yuborilmadi: {0}", note), ConsoleColor.Red); return 1; }
                Say(L.T("Sinov xabari yuborildi."), ConsoleColor.Green);
                return 0;
            }
            if (sub != "status") throw new ArgumentException("aiswitch alerts [test]");
            Say("alerts.thresholds = " + Settings.FormatThresholds(Settings.Thresholds), null);
            string q = Settings.GetPath("alerts.quiet", "");
            // Appends a marker when the current time falls inside the quiet hours, so the user can
            // see why alerts are held back.
            Say("alerts.quiet = " + (q == "" ? "off" : q) + (Settings.InQuiet(DateTime.Now) ? "  (" + L.T("hozir sokin") + ")" : ""), null);
            string wh = Settings.Webhook;
            Say("alerts.webhook = " + (wh == null ? "off" : Alerts.Mask(wh) + " (" + Alerts.Detect(wh, Settings.WebhookKind) + ")"), null);
            return 0;
        }

        static int UpdateCmd()
        {
            // Packaged installs only print a notice and return 0, without checking any channel.
            if (Sys.Packaged)
            {
                Say(L.T("Yangilanishlarni Microsoft Store o'zi o'rnatadi."));
                return 0;
            }
            // Rollback runs before any channel check, so it works even when the channel is unset
            // or not allowed.
            if (argsHas("--rollback"))
            {
                foreach (string s in Updater.Rollback()) Say(s, ConsoleColor.Green);
                return 0;
            }
            // Unconfigured and disallowed channels both exit with 1. Only the second also prints
            // how to enable checks.
            if (!Channel.Configured) { Say(Channel.Describe()); return 1; }
            if (!Channel.Allowed)
            {
                Say(Channel.Describe() + " " + L.T("Yoqish: aiswitch set channel.check on"), ConsoleColor.Yellow);
                return 1;
            }
            // Qo'lda buyruq - noto'g'ri kanal fayli haqida foydalanuvchiga aytiladi.
            string err = Channel.Check(true);
            if (err != null) { Say(L.F("Kanal fayli qabul qilinmadi: {0}", err), ConsoleColor.Yellow); return 1; }
            Say(Updater.Describe(), Updater.Offer != null ? (ConsoleColor?)ConsoleColor.Cyan : null);
            UpdateOffer of = Updater.Offer;
            // Without an offer, or with --check, the command stops after the description with exit
            // code 0.
            if (of == null || argsHas("--check")) return 0;
            if (!Updater.CanApply)
            {
                Say(L.T("Ilova o'rnatilmagan - yangi versiya zip'ini saytdan yuklab oling."), ConsoleColor.Yellow);
                return 1;
            }
            // Size is in bytes, and 1048576 bytes make one MB. For example, 5242880 prints as 5.0
            // MB.
            Say(L.F("Yuklanmoqda: {0} ({1:0.0} MB)", of.File, of.Size / 1048576.0));
            // The "checked" line prints only after Prepare returns; if it throws, Main reports the
            // error and nothing is applied.
            string zip = Updater.Prepare(of);
            Say(L.T("Xesh va imzo tekshirildi."), ConsoleColor.Green);
            foreach (string s in Updater.Apply(zip)) Say(s, ConsoleColor.Green);
            // Printed only when Installer.Stopped is true after Apply.
            if (Installer.Stopped) Say(L.T("Ilova yopildi - uni Start menyusidan qayta oching."), ConsoleColor.Cyan);
            return 0;
        }

        // license [set <kalit> | status | activate | devices | release <kod> | deactivate [--local]]
        static int LicenseCmd(List<string> args)
        {
            // With no sub-word, the command shows status. Both "set" and "activate" call Activate:
            // "set" passes the key from args[2], and "activate" passes null.
            string sub = args.Count > 1 ? args[1].ToLowerInvariant() : "status";
            try
            {
                switch (sub)
                {
                    case "set":
                    case "activate":
                    {
                        if (sub == "set" && args.Count < 3) throw new ArgumentException(L.T("Masalan: aiswitch license set AISW-XXXXX-XXXXX-XXXXX-XXXXX"));
                        Permit p = License.Activate(sub == "set" ? args[2] : null);
                        Say(L.F("Faollashtirildi: {0}.", License.PlanTitle(p.Plan)), ConsoleColor.Green);
                        break;
                    }
                    case "devices":
                        // devices and release return straight away, without the licence summary
                        // printed at the end.
                        PrintDevices(License.Devices());
                        return 0;
                    case "release":
                    {
                        if (args.Count < 3) throw new ArgumentException(L.T("Masalan: aiswitch license release 3f2a9c1d (kodni aiswitch license devices ko'rsatadi)"));
                        string want = args[2].ToLowerInvariant();
                        // Device ids are matched by prefix, ignoring case. The prefix must be at
                        // least 6 characters and match exactly one device. The 8-character code
                        // that PrintDevices shows therefore works as long as it matches only one
                        // device.
                        List<JObj> found = License.Devices().Where(d => (d.Str("id") ?? "").StartsWith(want, StringComparison.OrdinalIgnoreCase)).ToList();
                        if (want.Length < 6 || found.Count != 1)
                            throw new ArgumentException(L.F("Qurilma topilmadi yoki kod noaniq: {0}", args[2]));
                        License.Release(found[0].Str("id"));
                        Say(L.F("Bo'shatildi: {0}. Endi: aiswitch license activate", found[0].Str("name")), ConsoleColor.Green);
                        return 0;
                    }
                    case "deactivate":
                        // --local calls License.Forget and the plain form calls Deactivate; either
                        // way the same confirmation prints.
                        if (argsHas("--local")) License.Forget(); else License.Deactivate();
                        Say(L.T("Bu qurilmadagi litsenziya olib tashlandi."), ConsoleColor.Green);
                        break;
                    case "status":
                        // Muddat holati darhol yangilanadi
                        License.RefreshIfDue(true);
                        break;
                    default:
                        throw new ArgumentException("license [set <kalit> | activate | devices | release <kod> | deactivate [--local]]");
                }
            }
            catch (LicenseError e)
            {
                Say(e.Message, ConsoleColor.Red);
                // On "device_limit" the error body carries the device list, shown in the same
                // format as "license devices" so a code can be copied for release.
                if (e.Code == "device_limit" && e.Body != null)
                {
                    PrintDevices(((e.Body.Arr("devices") ?? new List<object>()).OfType<JObj>()).ToList());
                    Say(L.T("Birini bo'shating: aiswitch license release <kod>, keyin: aiswitch license activate"), ConsoleColor.Cyan);
                }
                return 1;
            }
            // Reached after set, activate, deactivate and status; each ends with the current
            // licence summary.
            Say(License.Describe(License.Info));
            return 0;
        }

        // context [list | add <nom> ... | use <nom> | remove <nom>]
        static int ContextCmd(List<string> args)
        {
            // With no sub-word, the command lists contexts. The context name is always the third
            // word when present.
            string sub = args.Count > 1 ? args[1].ToLowerInvariant() : "list";
            string name = args.Count > 2 ? args[2] : null;
            switch (sub)
            {
                case "list":
                {
                    List<ContextItem> all = Contexts.List();
                    if (all.Count == 0)
                    {
                        Say(L.T("Kontekstlar yo'q. Masalan: aiswitch context add work --claude A --codex W --git-email jane@work.example"));
                        return 0;
                    }
                    string active = Contexts.Active;
                    foreach (ContextItem it in all)
                        Say((it.Name == active ? "* " : "  ") + it.Name + "  " + Contexts.Describe(it),
                            it.Name == active ? ConsoleColor.Green : (ConsoleColor?)null);
                    return 0;
                }
                case "add":
                case "set":
                {
                    if (name == null) throw new ArgumentException(L.T("Masalan: aiswitch context add work --claude A --codex W --gh octo-work --git-name \"Jane Roe\" --git-email jane@work.example"));
                    string claude = null, codex = null, gh = null, gn = null, ge = null;
                    // Options come in "--key value" pairs. An option with no value throws, and
                    // option names are matched case-sensitively, so "--Claude" is rejected.
                    for (int i = 3; i < args.Count; i++)
                    {
                        string opt = args[i];
                        if (i + 1 >= args.Count) throw new ArgumentException(L.F("Noma'lum parametr: {0}", opt));
                        string val = args[++i];
                        switch (opt)
                        {
                            case "--claude":    claude = val; break;
                            case "--codex":     codex = val; break;
                            case "--gh":        gh = val; break;
                            case "--git-name":  gn = val; break;
                            case "--git-email": ge = val; break;
                            default: throw new ArgumentException(L.F("Noma'lum parametr: {0}", opt));
                        }
                    }
                    // Options left out are passed as null. The saved context is echoed from the
                    // returned item.
                    ContextItem c = Contexts.Set(name, claude, codex, gh, gn, ge);
                    Say(L.F("Kontekst saqlandi: {0}  {1}", c.Name, Contexts.Describe(c)), ConsoleColor.Green);
                    return 0;
                }
                case "use":
                {
                    if (name == null) throw new ArgumentException(L.T("Masalan: aiswitch context use work"));
                    // Lines starting with "!" are problems: they show as warnings and make the
                    // exit code 1, while the rest print green.
                    List<string> lines = Contexts.Use(name);
                    foreach (string l in lines) Say(l, l.StartsWith("!") ? (ConsoleColor?)null : ConsoleColor.Green);
                    return lines.Any(l => l.StartsWith("!")) ? 1 : 0;
                }
                case "bind":
                {
                    if (name == null || args.Count < 4) throw new ArgumentException(L.T("Masalan: aiswitch context bind work D:\\work"));
                    // Bind returns the folder path, which is what the message shows.
                    string p = Contexts.Bind(name, args[3]);
                    Say(L.F("Bog'landi: {0} -> {1} (shu papkadagi git repolarda muallif - shu kontekstniki)", p, name), ConsoleColor.Green);
                    return 0;
                }
                case "unbind":
                {
                    if (name == null || args.Count < 4) throw new ArgumentException(L.T("Masalan: aiswitch context unbind work D:\\work"));
                    Contexts.Unbind(name, args[3]);
                    Say(L.F("Bog'lanish olib tashlandi: {0}", args[3]), ConsoleColor.Green);
                    return 0;
                }
                case "isolate":
                {
                    if (name == null) throw new ArgumentException(L.T("Masalan: aiswitch context isolate work  (o'chirish: aiswitch context isolate work off)"));
                    // Isolation is turned on unless the fourth word is "off"; any other word
                    // throws.
                    string mode = args.Count > 3 ? args[3].ToLowerInvariant() : "on";
                    if (mode != "on" && mode != "off") throw new ArgumentException(L.F("Noma'lum parametr: {0}", args[3]));
                    foreach (string l in Contexts.Isolate(name, mode == "on"))
                        Say(l, ConsoleColor.Green);
                    return 0;
                }
                case "shell":
                {
                    if (name == null) throw new ArgumentException(L.T("Masalan: aiswitch context shell work"));
                    // Uses the same "!" convention and exit code as "use".
                    List<string> lines = Contexts.OpenShell(name);
                    foreach (string l in lines) Say(l, l.StartsWith("!") ? (ConsoleColor?)null : ConsoleColor.Green);
                    return lines.Any(l => l.StartsWith("!")) ? 1 : 0;
                }
                case "env":
                {
                    // Mavjud qobiqqa qo'llash: Invoke-Expression ((aiswitch context env work) -join "`n")
                    // cmd.exe uchun chiqarilmaydi: uning quoting qoidalari boshqacha.
                    if (name == null) throw new ArgumentException(L.T("Masalan: aiswitch context env work | Invoke-Expression"));
                    ContextItem c = Contexts.Find(name);
                    if (c == null) throw new ArgumentException(L.F("Kontekst topilmadi: {0}", name));
                    foreach (KeyValuePair<string, string> kv in Contexts.ShellEnv(c))
                        Console.WriteLine("$env:" + kv.Key + " = '" + kv.Value.Replace("'", "''") + "'");
                    return 0;
                }
                case "remove":
                {
                    if (name == null) throw new ArgumentException(L.T("Masalan: aiswitch context remove work"));
                    // Remove works on the context record only, as the confirmation line says.
                    Contexts.Remove(name);
                    Say(L.F("O'chirildi: {0} (akkauntlar va login'larga tegilmadi)", name), ConsoleColor.Green);
                    return 0;
                }
                default:
                    throw new ArgumentException("context [list | add <nom> ... | use <nom> | isolate <nom> [off] | shell <nom> | env <nom> | bind <nom> <papka> | unbind <nom> <papka> | remove <nom>]");
            }
        }

        static void PrintDevices(List<JObj> list)
        {
            foreach (JObj d in list)
            {
                // A missing id becomes an empty string, and only the first 8 characters are shown,
                // which is the code that "license release" accepts by prefix.
                string id = d.Str("id") ?? "";
                DateTime? at = Ts.From(d.Str("at"));
                // The date part is added only when Ts.From gave a value, and the current device is
                // marked by comparing with License.DeviceId.
                Say(string.Format("  {0}  {1}{2}{3}",
                    id.Length > 8 ? id.Substring(0, 8) : id, d.Str("name") ?? "?",
                    at.HasValue ? "  " + L.F("oxirgi marta: {0}", at.Value.ToString("yyyy-MM-dd")) : "",
                    id == License.DeviceId ? "  " + L.T("(shu qurilma)") : ""));
            }
        }

        static void Help()
        {
            // Chooses the help text by L.Lang, and any language other than en or ru gets the uz
            // text. The quotes inside the verbatim strings are doubled to print as one.
            if (L.Lang == "en")
            {
                Console.WriteLine(
@"AI Switch - AI usage limit monitor and account manager

  aiswitch                     accounts, which one is active, usage limits
  aiswitch save <name>         save the current login as <name>
  aiswitch add <name>          sign in to another account in the browser and save it (current login untouched)
  aiswitch next                switch to the next account
  aiswitch use <name>          switch to a specific account
  aiswitch resume              resume the last session that hit the limit
  aiswitch remove <name>       delete an account
  aiswitch usage [-Force]      refresh limits from the server
  aiswitch set usage.source local   send no requests to the services, use only data on this computer (server to undo)
  aiswitch web                 web accounts and browser profiles
  aiswitch web add chatgpt ""chrome:Profile 2""   open chatgpt.com in that Chrome profile
  aiswitch web open chatgpt    open it
  aiswitch history --csv [--days N] [--out file]   usage history as CSV (default: 7 days)
  aiswitch stats [--days 30] [--json]   analytics: busiest hours, time at limit, plan advice
  aiswitch sub add claude 100 USD [--plan ""Max 5x""] [--renews 2026-12-15] [--yearly]   track a subscription (sub, sub remove <id>)
  aiswitch alias B ""Work"" [--color green]   nickname and color for an account (blue, green, orange, purple, pink, gray)
  aiswitch alias B --clear     remove the nickname and color
  aiswitch doctor              check the installation and settings (changes nothing)
  aiswitch doctor --report [--out file]   report to send when asking for help (emails and keys are hidden)
  aiswitch get                 settings
  aiswitch set autoSwitch.claude on   switch automatically when the limit is reached (off to disable)
  aiswitch set hotkey.next on  global shortcut: next Claude account from any app (off by default)
  aiswitch set hotkey.nextKeys Ctrl+Shift+F12   the shortcut itself (default: Ctrl+Alt+N)
  aiswitch set alerts.thresholds 70,95   alert thresholds (1-3 values, 50-100; default: 80,90)
  aiswitch set alerts.quiet 22:00-08:00  quiet hours: no alerts (off to disable)
  aiswitch set alerts.webhook <url>      Slack, Discord or ntfy URL (off to disable); aiswitch alerts test - send a test
  aiswitch set language en     language: uz | en | ru

The provider can be given before the name: aiswitch use codex B (default: claude).

First setup:
  1) aiswitch save A     (current account)
  2) aiswitch add B      (sign in with the second account in the browser)

  aiswitch install / uninstall   install on this computer / remove
  aiswitch update [--check]      check for and install a new version (--rollback to go back)
  aiswitch license [set <key>]   license status / activate a key (devices, release, deactivate)
  aiswitch context [use <name>]  contexts: Claude + Codex + gh + git author together (add, bind, remove)
  aiswitch context isolate <name> context accounts in their own window (side by side); terminal: context shell <name>");
            }
            else if (L.Lang == "ru")
            {
                Console.WriteLine(
@"AI Switch - монитор лимитов ИИ и управление аккаунтами

  aiswitch                     аккаунты, какой активен, лимиты
  aiswitch save <имя>          сохранить текущий вход как <имя>
  aiswitch add <имя>           войти в другой аккаунт через браузер и сохранить (текущий вход не меняется)
  aiswitch next                переключиться на следующий аккаунт
  aiswitch use <имя>           переключиться на указанный аккаунт
  aiswitch resume              продолжить последнюю сессию, упёршуюся в лимит
  aiswitch remove <имя>        удалить аккаунт
  aiswitch usage [-Force]      обновить лимиты с сервера
  aiswitch set usage.source local   не отправлять запросы сервисам, только данные на этом компьютере (server - вернуть)
  aiswitch web                 веб-аккаунты и профили браузера
  aiswitch web add chatgpt ""chrome:Profile 2""   открывать chatgpt.com в этом профиле Chrome
  aiswitch web open chatgpt    открыть
  aiswitch history --csv [--days N] [--out файл]   история лимитов в CSV (по умолчанию 7 дней)
  aiswitch stats [--days 30] [--json]   аналитика: самые активные часы, время на лимите, совет по тарифу
  aiswitch sub add claude 100 USD [--plan ""Max 5x""] [--renews 2026-12-15] [--yearly]   учёт подписки (sub, sub remove <id>)
  aiswitch alias B ""Работа"" [--color green]   псевдоним и цвет аккаунта (blue, green, orange, purple, pink, gray)
  aiswitch alias B --clear     убрать псевдоним и цвет
  aiswitch doctor              проверить установку и настройки (ничего не меняет)
  aiswitch doctor --report [--out файл]   отчёт для обращения за помощью (почта и ключи скрыты)
  aiswitch get                 настройки
  aiswitch set autoSwitch.claude on   переключаться автоматически при исчерпании лимита (off - выключить)
  aiswitch set hotkey.next on  горячая клавиша: следующий аккаунт Claude из любой программы (по умолчанию выключена)
  aiswitch set hotkey.nextKeys Ctrl+Shift+F12   само сочетание (по умолчанию Ctrl+Alt+N)
  aiswitch set alerts.thresholds 70,95   пороги предупреждений (1-3 значения, 50-100; по умолчанию 80,90)
  aiswitch set alerts.quiet 22:00-08:00  тихие часы: без уведомлений (off - выключить)
  aiswitch set alerts.webhook <url>      адрес Slack, Discord или ntfy (off - выключить); aiswitch alerts test - проверка
  aiswitch set language ru     язык: uz | en | ru

Провайдер можно указать перед именем: aiswitch use codex B (по умолчанию claude).

Первая настройка:
  1) aiswitch save A     (текущий аккаунт)
  2) aiswitch add B      (войдите во второй аккаунт в браузере)

  aiswitch install / uninstall   установить на компьютер / удалить
  aiswitch update [--check]      проверить и установить новую версию (--rollback - вернуть предыдущую)
  aiswitch license [set <ключ>]  состояние лицензии / активировать ключ (devices, release, deactivate)
  aiswitch context [use <имя>]   контексты: Claude + Codex + gh + автор git вместе (add, bind, remove)
  aiswitch context isolate <имя> аккаунты контекста в отдельном окне (рядом); терминал: context shell <имя>");
            }
            else // uz
            {
            Console.WriteLine(
@"AI Switch - AI limitlari monitori va akkauntlar boshqaruvi

  aiswitch                     akkauntlar, qaysi biri faol, limit foizlari
  aiswitch save <nom>          hozirgi login'ni <nom> sifatida saqlash
  aiswitch add <nom>           yangi akkauntga brauzer orqali kirib saqlash (hozirgi login'ga tegmaydi)
  aiswitch next                keyingi akkauntga o'tish
  aiswitch use <nom>           aniq akkauntga o'tish
  aiswitch resume              limitga tushgan oxirgi sessiyani davom ettirish
  aiswitch remove <nom>        akkauntni o'chirish
  aiswitch usage [-Force]      limitlarni serverdan yangilash
  aiswitch set usage.source local   serverga so'rov yubormaslik, faqat shu kompyuterdagi ma'lumot (server - qaytarish)
  aiswitch web                 veb akkauntlar va brauzer profillari
  aiswitch web add chatgpt ""chrome:Profile 2""   chatgpt.com ni shu Chrome profilida ochadigan yozuv
  aiswitch web open chatgpt    ochish
  aiswitch history --csv [--days N] [--out fayl]   limit tarixi CSV ko'rinishida (sukut: 7 kun)
  aiswitch stats [--days 30] [--json]   tahlil: eng faol vaqtlar, limitda o'tgan vaqt, tarif tavsiyasi
  aiswitch sub add claude 100 USD [--plan ""Max 5x""] [--renews 2026-12-15] [--yearly]   obuna qo'shish (sub, sub remove <id>)
  aiswitch alias B ""Ish"" [--color green]   akkauntga taxallus va rang (blue, green, orange, purple, pink, gray)
  aiswitch alias B --clear     taxallus va rangni olib tashlash
  aiswitch doctor              o'rnatish va sozlamalarni tekshirish (hech narsani o'zgartirmaydi)
  aiswitch doctor --report [--out fayl]   yordam so'rash uchun hisobot (email va kalitlar yashirilgan)
  aiswitch get                 sozlamalar
  aiswitch set autoSwitch.claude on   limit tugaganda avtomatik o'tish (off - o'chirish)
  aiswitch set hotkey.next on  tezkor tugma: istalgan dasturdan keyingi Claude akkauntiga (sukut bo'yicha o'chiq)
  aiswitch set hotkey.nextKeys Ctrl+Shift+F12   tezkor tugma birikmasi (sukut: Ctrl+Alt+N)
  aiswitch set alerts.thresholds 70,95   ogohlantirish chegaralari (1-3 ta, 50-100; sukut: 80,90)
  aiswitch set alerts.quiet 22:00-08:00  sokin soatlar: xabar chiqmaydi (off - o'chirish)
  aiswitch set alerts.webhook <url>      Slack, Discord yoki ntfy manzili (off - o'chirish); aiswitch alerts test - sinov

Provayderni nomdan oldin yozish mumkin: aiswitch use claude B (sukut bo'yicha claude).

Birinchi sozlash:
  1) aiswitch save A     (hozirgi akkaunt)
  2) aiswitch add B      (ikkinchi akkaunt bilan brauzerda kiring)

  aiswitch install / uninstall   kompyuterga o'rnatish / o'chirish
  aiswitch update [--check]      yangi versiyani tekshirish va o'rnatish (--rollback - oldingi versiyaga qaytish)
  aiswitch license [set <kalit>] litsenziya holati / kalitni faollashtirish (devices, release, deactivate)
  aiswitch context [use <nom>]   kontekstlar: Claude + Codex + gh + git muallifi birga (add, bind, remove)
  aiswitch context isolate <nom> kontekst akkauntlari alohida oynada (yonma-yon); terminal: context shell <nom>");
            }
        }

        // Muvaffaqiyat xabarini chiqaradi (yashil) va keyingi qadamlarni ko'rsatadi
        static void PrintSwitch(SwitchResult r)
        {
            // When the account was already active, only one green line prints, with any notes
            // joined by "; ". Warnings and next steps are skipped.
            if (r.AlreadyActive)
            {
                string msg = L.F("{0} allaqachon faol.", r.To);
                if (r.Notes.Count > 0) msg += " " + string.Join("; ", r.Notes) + ".";
                Say(msg, ConsoleColor.Green);
                return;
            }
            // Warnings print before the OK line so they are not missed after it.
            foreach (string w in r.Warnings) Say(w, ConsoleColor.Yellow);
            Console.WriteLine();
            // From is null when no saved account was active before the switch, and it is shown as
            // "?".
            Say("OK: " + (r.From ?? "?") + " -> " + r.To + " (" + r.Email + ")", ConsoleColor.Green);
            // Status is read again after the switch, so the short line shows the target's current
            // state. If the account is not found, that line is skipped.
            Account acc = Engine.Get(r.Provider).Status().Accounts.FirstOrDefault(a => a.Name == r.To);
            if (acc != null) Say("  " + Fmt.Short(acc), null);
            if (r.NextSteps.Count > 0)
            {
                Console.WriteLine();
                Say(L.T("Keyingi qadam:"), ConsoleColor.Cyan);
                foreach (string s in r.NextSteps) Say("  " + s);
            }
            Console.WriteLine();
        }

        static void ShowStatus()
        {
            AppStatus st = Engine.Status();
            Console.WriteLine();
            // With no providers, one yellow line is printed and nothing else.
            if (st.Providers.Count == 0) { Say(L.T("Hech qanday AI vositasi topilmadi."), ConsoleColor.Yellow); return; }
            foreach (ProviderStatus p in st.Providers)
            {
                // A failing provider gets one red line and is skipped, so the others still show.
                if (!p.Ok) { Say(p.Title + ": " + L.T("xato") + " - " + p.Error, ConsoleColor.Red); continue; }
                // The web provider gets a single summary line with no usage or login details.
                if (p.Id == "web")
                {
                    Say(p.Title + ": " + (p.Accounts.Count == 0 ? L.T("hali yo'q")
                        : string.Join(", ", p.Accounts.Select(a => a.Full))) + "  (aiswitch web)", ConsoleColor.Cyan);
                    Console.WriteLine();
                    continue;
                }
                // The provider word is left out for claude because Pick treats claude as the
                // default. For example, codex gives the hints "aiswitch save codex A" and
                // "aiswitch add codex B".
                string pre = p.Id == "claude" ? "" : p.Id + " ";
                if (p.Accounts.Count == 0)
                {
                    Say(p.Title + ": " + L.T("hali akkaunt yo'q."), ConsoleColor.Yellow);
                    Say("  1) aiswitch save " + pre + "A   - " + L.T("hozirgi akkauntni saqlash"));
                    Say("  2) aiswitch add " + pre + "B    - " + L.T("ikkinchi akkauntni qo'shish"));
                    if (!string.IsNullOrEmpty(p.LiveEmail)) Say("  " + L.F("Hozirgi login: {0}", p.LiveEmail));
                    Console.WriteLine();
                    continue;
                }
                // Shows a placeholder when the current login matches none of the saved accounts.
                string act = p.Active ?? L.T("(hech biri - saqlanmagan login)");
                // "block" in ActiveBy adds a note that the active account was only estimated.
                if (p.ActiveBy == "block") act += "  " + L.T("(taxminiy: login faylida akkaunt belgisi yo'q)");
                Say(p.Title + " (" + p.Subtitle + "): " + act, ConsoleColor.Cyan);
                foreach (Account a in p.Accounts)
                {
                    // Star and green mark the active account. The alias is quoted, the email is
                    // hidden when it equals the name, and the plan is shown in brackets.
                    Say(string.Format("  {0} {1,-8} {2}{3}{4}", a.Active ? "*" : " ", a.Name,
                        a.Alias != null ? "\"" + a.Alias + "\"  " : "",
                        a.Email == a.Name ? "" : a.Email,
                        a.Plan != null ? "  [" + a.Plan + "]" : ""), a.Active ? ConsoleColor.Green : ConsoleColor.Gray);
                    if (a.Usage == null) { Say("      " + L.T("limit ma'lumoti hali yo'q")); }
                    else
                    {
                        // Each usage window shows its label and percent, plus the reset text when
                        // Fmt.Reset gives one. The source and age of the data follow in brackets.
                        IEnumerable<string> parts = a.Usage.Windows.Select(w =>
                            Fmt.ShortLabel(w) + " " + Fmt.PctText(w) + (Fmt.Reset(w) != "" ? " (" + Fmt.Reset(w) + ")" : ""));
                        Say("      " + string.Join("  ", parts) + "  [" + Fmt.Source(a.Usage) + ", " + Fmt.Age(a.Usage.T) + "]");
                    }
                    int ld;
                    // Fmt.Login fills ld, and ld decides the colour: below 0 is red with a re-add
                    // hint, below 5 is yellow, else grey. The line prints only when an expiry is
                    // known.
                    string lt = Fmt.Login(a.LoginExp, out ld);
                    if (a.LoginExp.HasValue)
                        Say("      " + lt + (ld < 0 ? " - aiswitch add " + a.Name + " -Force" : ""),
                            ld < 0 ? ConsoleColor.Red : ld < 5 ? ConsoleColor.Yellow : ConsoleColor.DarkGray);
                }
                // The "!" prefix turns these notices into yellow warnings through Say.
                if (p.Mismatch)
                    Say("!" + L.F("Login va ~\\.claude.json dagi akkaunt ma'lumoti mos emas. Tuzatish: aiswitch use {0}", p.Active));
                if (p.EnvOverrides.Count > 0)
                    Say("!" + L.F("Bu o'zgaruvchilar login'dan ustun turadi: {0}", string.Join(", ", p.EnvOverrides)));
                // The last-limit block needs a recorded time. It then shows either where
                // auto-switch went or why it did not.
                if (p.Last != null && p.Last.Time.HasValue)
                {
                    Say(L.F("Oxirgi limit: {0} - {1} ({2}), {3}", Fmt.Time(p.Last.Time), p.Last.Account ?? p.Last.Email, Fmt.Surface(p.Last.Entry), p.Last.Cwd), ConsoleColor.DarkYellow);
                    if (p.Last.AutoTo != null) Say("  " + L.F("Avtomatik o'tildi: {0} -> {1}", p.Last.AutoFrom, p.Last.AutoTo), ConsoleColor.DarkYellow);
                    else if (p.Last.AutoNote != null) Say("  " + p.Last.AutoNote, ConsoleColor.DarkYellow);
                }
                foreach (string w in p.Warnings) Say("!" + w);
                // The auto-switch state is shown only for providers that can switch.
                if (p.CanSwitch) Say(L.T("Limit tugaganda avtomatik o'tish: ") + (Settings.AutoSwitch(p.Id) ? L.T("yoqilgan") : L.F("o'chiq (aiswitch set autoSwitch.{0} on)", p.Id)), ConsoleColor.DarkGray);
                Console.WriteLine();
            }
        }

        internal static JObj StatusJson(AppStatus st)
        {
            // The JSON mirrors ShowStatus. Fields whose value is null are still set, and
            // Json.Write decides how they appear.
            JObj o = new JObj();
            o["ok"] = st.Ok;
            List<object> provs = new List<object>();
            foreach (ProviderStatus p in st.Providers)
            {
                JObj po = new JObj();
                po["id"] = p.Id;
                po["ok"] = p.Ok;
                po["error"] = p.Error;
                po["active"] = p.Active;
                po["activeBy"] = p.ActiveBy;
                po["liveEmail"] = p.LiveEmail;
                // Counts are stored as double for the JSON writer, the same way StatsCmd stores
                // them.
                po["terminal"] = (double)p.Terminal;
                po["vscode"] = (double)p.VsCode;
                po["mismatch"] = p.Mismatch;
                po["envOverrides"] = p.EnvOverrides.Cast<object>().ToList();
                List<object> accs = new List<object>();
                foreach (Account a in p.Accounts)
                {
                    JObj ao = new JObj();
                    ao["name"] = a.Name;
                    ao["email"] = a.Email;
                    ao["active"] = a.Active;
                    ao["loginExpiresAt"] = Ts.Iso(a.LoginExp);
                    ao["plan"] = a.Plan;
                    ao["alias"] = a.Alias;
                    ao["color"] = a.Color;
                    if (a.Usage != null)
                    {
                        JObj u = new JObj();
                        u["source"] = a.Usage.Source;
                        u["t"] = Ts.Iso(a.Usage.T);
                        List<object> wins = new List<object>();
                        foreach (Win w in a.Usage.Windows)
                        {
                            JObj wo = new JObj();
                            wo["kind"] = w.Kind;
                            wo["label"] = w.Label;
                            wo["pct"] = w.Pct;
                            wo["resetsAt"] = Ts.Iso(w.ResetsAt);
                            wo["allowance"] = w.Allowance;
                            // "stale" is written only when true, so a missing key means fresh
                            // data.
                            if (w.Stale) wo["stale"] = true;
                            wins.Add(wo);
                        }
                        u["windows"] = wins;
                        ao["usage"] = u;
                        // Tugash prognozi - sessiya va haftalik oyna uchun alohida.
                        JObj fc = new JObj();
                        // A forecast is computed for the session and weekly windows, only when
                        // usage data exists, and each has a status code, exhaust time and hourly
                        // rate.
                        foreach (string kind in new[] { "session", "weekly" })
                        {
                            FcResult fr = Forecast.Of(a, kind);
                            JObj f = new JObj();
                            f["status"] = Forecast.Code(fr.Status);
                            f["exhaustAt"] = Ts.Iso(fr.ExhaustAt);
                            f["ratePerHour"] = fr.Rate;
                            fc[kind] = f;
                        }
                        ao["forecast"] = fc;
                    }
                    accs.Add(ao);
                }
                po["accounts"] = accs;
                // lastLimit appears only when a last-limit record exists. Its time can still be
                // null.
                if (p.Last != null)
                {
                    JObj l = new JObj();
                    l["time"] = Ts.Iso(p.Last.Time);
                    l["profile"] = p.Last.Account;
                    l["sessionId"] = p.Last.SessionId;
                    l["entrypoint"] = p.Last.Entry;
                    po["lastLimit"] = l;
                }
                provs.Add(po);
            }
            o["providers"] = provs;
            return o;
        }

        // Statusline stdin/stdout to'liq UTF-8 baytlarda o'qiladi - uzbekcha va kirillcha to'g'ri keladi.
        static string ReadStdin()
        {
            // Any read failure yields an empty string, so callers never see an exception from
            // here.
            try
            {
                using (Stream s = Console.OpenStandardInput())
                using (StreamReader sr = new StreamReader(s, new UTF8Encoding(false)))
                    return sr.ReadToEnd();
            }
            catch { return ""; }
        }

        static void WriteStdout(string text)
        {
            // Raw UTF-8 bytes are written to the output stream directly. This path does not depend
            // on Console.OutputEncoding, which Main never sets on the statusline path.
            byte[] data = new UTF8Encoding(false).GetBytes(text);
            using (Stream s = Console.OpenStandardOutput())
                s.Write(data, 0, data.Length);
        }

        // Claude Code statusline: stdin'dagi holat -> bitta qisqa satr
        static int Statusline()
        {
            // Stdin is read in full before the licence check, so the caller's input is consumed
            // either way.
            string stdin = ReadStdin();
            string line;
            bool allowed;
            // If reading the licence throws, the tool counts as unlicensed. It then prints a
            // one-line notice and still returns 0.
            try { allowed = License.Ok; } catch { allowed = false; }
            if (!allowed)
            {
                try { WriteStdout("AI Switch: " + L.T("litsenziya kerak - aiswitch license set <kalit>")); } catch { }
                return 0;
            }
            try
            {
                line = ClaudeProvider.Statusline(stdin);
            }
            catch (Exception ex)
            {
                // A failure becomes the status line text itself, so the status bar shows the error
                // message and the exit code stays 0.
                line = "AI Switch: " + ex.Message;
            }
            // Write errors are ignored, so every path of this method returns 0.
            try { WriteStdout(line); } catch { }
            return 0;
        }

        // Limit hook: har doim 0 qaytaradi
        static int Hook(string kind)
        {
            // Stdin is read first, even when unlicensed or for an unknown kind, so the pipe is
            // always drained.
            string stdin = ReadStdin();
            try
            {
                // Litsenziya yo'q bo'lsa jim chiqiladi
                if (!License.Ok) return 0;
                // Only the "claude-limit" kind does anything; other kinds return 0 without action.
                if (kind == "claude-limit") Engine.Claude.Hook(stdin);
            }
            catch (Exception e)
            {
                // Errors go to limits.log instead of the console, so the exit code stays 0 and
                // nothing is printed.
                Store.Log("limits.log", "HOOK XATO: " + e.Message);
            }
            return 0;
        }
    }
}
