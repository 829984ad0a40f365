/*
 * Manages "web" accounts, which are index entries pairing a site URL with a browser profile key.
 * Profiles scans each known browser's Local State JSON for info_cache entries and finds the
 * executable through the App Paths registry or the default Application folder. AddEntry validates
 * the service or URL and the profile, then writes a uniquely named entry while holding both locks.
 * Open re-reads the entry, looks up its profile again, and starts the browser with
 * --profile-directory. Status lists entries and borrows usage from a linked "claude:" account;
 * Save and Add always refuse.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace AISwitch {
    /// <summary>
    /// Veb akkaunt — brauzer profiliga biriktirilgan xizmat.
    /// Ochish: exe --profile-directory="Profile 3" &lt;manzil&gt;
    /// </summary>
    internal class WebProvider : Provider {
        /// <summary>
        /// The key used for index entries, journal records and the license check.
        /// </summary>
        public const string PID = "web";

        public override string Id { get { return PID; } }
        public override string Title { get { return L.T("Veb akkauntlar"); } }
        public override string Subtitle { get { return L.T("brauzer profillarida"); } }

        /// <summary>Tayyor xizmatlar ro'yxati.</summary>
        public static readonly List<WebService> Services = new List<WebService> {
            new WebService { Id = "chatgpt",    Title = "ChatGPT",            Url = "https://chatgpt.com/",          Color = 0x32ADE6 },
            new WebService { Id = "gemini",     Title = "Gemini",             Url = "https://gemini.google.com/app", Color = 0x34C759 },
            new WebService { Id = "claude",     Title = "Claude",             Url = "https://claude.ai/",            Color = 0xAF52DE },
            new WebService { Id = "perplexity", Title = "Perplexity",         Url = "https://www.perplexity.ai/",    Color = 0xFF9500 },
            new WebService { Id = "copilot",    Title = "Microsoft Copilot",  Url = "https://copilot.microsoft.com/", Color = 0xFF2D55 },
            new WebService { Id = "deepseek",   Title = "DeepSeek",           Url = "https://chat.deepseek.com/",    Color = 0xA2845E },
            new WebService { Id = "grok",       Title = "Grok",               Url = "https://grok.com/",             Color = 0x5856D6 },
            new WebService { Id = "mistral",    Title = "Le Chat (Mistral)",  Url = "https://chat.mistral.ai/",      Color = 0x30B0C7 },
            new WebService { Id = "aistudio",   Title = "Google AI Studio",   Url = "https://aistudio.google.com/",  Color = 0x8E8E93 },
        };

        /// <summary>Ma'lum brauzerlar: id, nom, exe, User Data yo'li.</summary>
        private static readonly string[][] Known = {
            new[] { "chrome", "Chrome", "chrome.exe", @"Google\Chrome\User Data" },
            new[] { "edge", "Edge", "msedge.exe", @"Microsoft\Edge\User Data" },
            new[] { "brave", "Brave", "brave.exe", @"BraveSoftware\Brave-Browser\User Data" },
            new[] { "vivaldi", "Vivaldi", "vivaldi.exe", @"Vivaldi\User Data" },
            new[] { "yandex", "Yandex", "browser.exe", @"Yandex\YandexBrowser\User Data" },
        };

        /// <summary>Tayyor xizmat id bo'yicha.</summary>
        public static WebService Service(string id) {
            // The match is exact and case-sensitive; AddEntry lowercases its input before calling.
            return Services.FirstOrDefault(s => s.Id == id);
        }

        /// <summary>Brauzer exe yo'li App Paths reyestridan (HKCU, so'ng HKLM).</summary>
        private static string AppPath(string exe) {
            // HKCU is checked before HKLM, so a per-user registration wins.
            foreach (Microsoft.Win32.RegistryKey hive in new[] { Microsoft.Win32.Registry.CurrentUser, Microsoft.Win32.Registry.LocalMachine }) {
                try {
                    using (Microsoft.Win32.RegistryKey k = hive.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\" + exe)) {
                        string p = k == null ? null : k.GetValue(null) as string;
                        // Surrounding quotes are trimmed, and the path is returned only if the
                        // file exists; otherwise the next hive is tried, and the result is null
                        // after both.
                        if (!string.IsNullOrEmpty(p) && File.Exists(p.Trim('"'))) return p.Trim('"');
                    }
                } catch { }
            }
            return null;
        }

        private static string BrowsersRoot {
            get {
                string fake = Environment.GetEnvironmentVariable("AI_SWITCH_BROWSERS_ROOT");
                // When AI_SWITCH_BROWSERS_ROOT is set, it replaces the local application data
                // folder as the base for every browser's User Data path.
                return string.IsNullOrEmpty(fake) ? Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) : fake;
            }
        }

        /// <summary>Tizimdagi brauzer profillari (Local State'dan).</summary>
        public static List<BrowserProfile> Profiles() {
            List<BrowserProfile> list = new List<BrowserProfile>();
            bool fake = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("AI_SWITCH_BROWSERS_ROOT"));
            foreach (string[] b in Known) {
                // The User Data paths are written with '\'; under mono on Linux that is no separator.
                string root = Path.Combine(BrowsersRoot, b[3].Replace('\\', Path.DirectorySeparatorChar));
                // A browser whose Local State is missing or unparsable contributes no profiles.
                JObj local = Json.TryParseObj(Store.ReadText(Path.Combine(root, "Local State")));
                if (local == null) continue;
                // With the override set, the executable is taken as root\<exe> without checking
                // the registry or whether the file exists.
                string exe = fake ? Path.Combine(root, b[2]) : AppPath(b[2]);
                if (exe == null) {
                    // Reyestrda bo'lmasa — odatiy yo'l: ...\Application\<exe>
                    string def = Path.Combine(Path.GetDirectoryName(root), "Application", b[2]);
                    if (File.Exists(def)) exe = def;
                }
                // info_cache is keyed by profile folder name, such as "Default" or "Profile 3".
                JObj info = local.Obj("profile") == null ? null : local.Obj("profile").Obj("info_cache");
                if (info == null) continue;
                foreach (string dir in info.Keys) {
                    JObj p = info.Obj(dir);
                    if (p == null) continue;
                    string name = p.Str("gaia_name");
                    // The name falls back from gaia_name to name, then to the folder name, so it
                    // is never null.
                    if (string.IsNullOrEmpty(name)) name = p.Str("name") ?? dir;
                    list.Add(new BrowserProfile {
                        Browser = b[0], BrowserTitle = b[1], Exe = exe, Dir = dir,
                        Name = name, Email = p.Str("user_name")
                    });
                }
            }
            return list;
        }

        public static BrowserProfile FindProfile(string key) {
            // The key comparison ignores case, and every call rescans all browsers.
            return Profiles().FirstOrDefault(p => string.Equals(p.Key, key, StringComparison.OrdinalIgnoreCase));
        }

        public override bool Relevant() { return Index.Load().Names(PID).Count > 0 || Profiles().Count > 0; }

        // ─── Boshqaruv ───────────────────────────────────────────

        public string AddEntry(string serviceOrUrl, string profileKey, string label, string link) {
            // The license is checked before any input is validated.
            License.Require(PID);
            // Only a lowercased built-in id selects a service; any other text is treated as a URL.
            WebService svc = Service((serviceOrUrl ?? "").ToLowerInvariant());
            string url;
            if (svc != null) url = svc.Url;
            else {
                url = (serviceOrUrl ?? "").Trim();
                if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) &&
                    !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) url = "https://" + url;
                Uri u;
                // The host must contain a dot, so input such as "localhost" is rejected along with
                // unparsable URLs.
                if (!Uri.TryCreate(url, UriKind.Absolute, out u) || string.IsNullOrEmpty(u.Host) || u.Host.IndexOf('.') < 0)
                    throw new ArgumentException(L.F("Xizmat yoki manzil noto'g'ri: {0}. Mavjud: {1}", serviceOrUrl,
                        string.Join(", ", Services.Select(s => s.Id))));
            }
            // The profile is resolved before locking, so an unknown key fails without taking the
            // locks.
            BrowserProfile bp = FindProfile(profileKey);
            if (bp == null)
                throw new ArgumentException(L.F("Brauzer profili topilmadi: {0}. Mavjud: {1}", profileKey,
                    string.Join(", ", Profiles().Select(p => p.Key))));

            // The provider lock is taken before the index lock, and the index is loaded inside
            // both, so name numbering sees the latest saved entries.
            using (Lock())
            using (Index.Lock()) {
                Index idx = Index.Load();
                // Bir xizmatdan bir nechta bo'lsa — raqam qo'shiladi (chatgpt, chatgpt-2 ...)
                string baseName = svc != null ? svc.Id : PID;
                string name = baseName;
                // If "chatgpt" and "chatgpt-2" already exist, the new entry becomes "chatgpt-3".
                // Free URLs use "web" as the base name.
                int n = 2; while (idx.Has(PID, name)) { name = baseName + "-" + n; n++; }

                JObj e = new JObj();
                e["service"] = svc != null ? svc.Id : null;   // null — erkin manzil
                e["url"] = url;
                e["profile"] = bp.Key;
                // The default label is the service title, or the URL host for a free URL, followed
                // by the profile's Name.
                e["label"] = string.IsNullOrEmpty(label) ? ((svc != null ? svc.Title : new Uri(url).Host) + " · " + bp.Name) : label;
                // Status treats a link of the form "claude:<name>" as a shared-limit reference.
                e["link"] = string.IsNullOrEmpty(link) ? null : link;
                e["savedAt"] = DateTime.Now.ToString("o");
                idx.Set(PID, name, e);
                idx.Save();
                // The journal record is written only after the index is saved.
                Journal.Write(PID, "add", null, null, name, null);
                return name;
            }
        }

        /// <summary>Xizmatni o'z brauzer profilida ochish (--profile-directory).</summary>
        public void Open(string name) {
            License.Require(PID);
            // The profile is looked up again on every open, so a profile deleted since the entry
            // was added produces the error below.
            JObj e = Index.Load().Get(PID, name);
            if (e == null) throw new InvalidOperationException(L.F("Akkaunt topilmadi: {0}", name));
            BrowserProfile bp = FindProfile(e.Str("profile"));
            if (bp == null) throw new InvalidOperationException(L.F("Brauzer profili topilmadi: {0}. U o'chirilgan bo'lishi mumkin.", e.Str("profile")));
            if (string.IsNullOrEmpty(bp.Exe) || !File.Exists(bp.Exe)) throw new InvalidOperationException(L.F("{0} brauzeri topilmadi.", bp.BrowserTitle));

            string url = e.Str("url");
            // Both the profile folder and the URL pass through Sys.Quote, and UseShellExecute
            // false starts the executable directly.
            ProcessStartInfo psi = new ProcessStartInfo(bp.Exe, "--profile-directory=" + Sys.Quote(bp.Dir) + " " + Sys.Quote(url)) { UseShellExecute = false };
            // When AI_SWITCH_WEB_DRYRUN is set, the command line is logged to web.log and no
            // process starts.
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("AI_SWITCH_WEB_DRYRUN"))) {
                Store.Log("web.log", "open " + psi.FileName + " " + psi.Arguments);
                return;
            }
            Process.Start(psi);
        }

        // ─── Provayder amallari ───────────────────────────────────

        public override SwitchResult Use(string name, bool force) {
            Store.AssertName(name);
            Open(name);
            // Any error from Open propagates before a result is built; on success the result
            // always reports AlreadyActive.
            return new SwitchResult { Provider = PID, To = name, AlreadyActive = true, Notes = { L.T("brauzerda ochildi") } };
        }

        public override List<string> Save(string name, bool force) {
            // Web entries are created only through AddEntry; this always throws.
            throw new InvalidOperationException(L.T("Veb akkaunt qo'shish: aiswitch web add <xizmat> <brauzer:profil>"));
        }
        public override int Add(string name, bool force, Action<string> say) {
            throw new InvalidOperationException(L.T("Veb akkaunt qo'shish: aiswitch web add <xizmat> <brauzer:profil>"));
        }
        /// <summary>
        /// Web accounts have no usage to fetch, so the list is always empty.
        /// </summary>
        public override List<string> FetchUsage(bool force) { return new List<string>(); }

        public override ProviderStatus Status() {
            ProviderStatus st = new ProviderStatus { Id = PID, Title = Title, Subtitle = Subtitle };
            Index idx = Index.Load();
            List<BrowserProfile> profiles = Profiles();
            // It is loaded at most once per call. If loading throws, it stays null and is tried
            // again at the next linked entry.
            ProviderStatus eng = null;   // Claude hisoblari — "umumiy limit" havolasi uchun

            foreach (string name in idx.Names(PID)) {
                // A missing entry becomes an empty object, so its fields read as null instead of
                // throwing.
                JObj e = idx.Get(PID, name) ?? new JObj();
                BrowserProfile bp = profiles.FirstOrDefault(p => string.Equals(p.Key, e.Str("profile"), StringComparison.OrdinalIgnoreCase));
                Account a = new Account {
                    Provider = PID, Name = name,
                    Email = e.Str("label") ?? name,
                    Service = e.Str("service"), Url = e.Str("url"),
                    Where = bp != null ? bp.Display : L.F("{0} (profil topilmadi)", e.Str("profile")),
                    Link = e.Str("link"),
                };
                // Umumiy limit — havola mavjud Claude hisobiga ishora qiladimi?
                if (a.Link != null && a.Link.StartsWith("claude:")) {
                    if (eng == null) { try { eng = Engine.Claude.Status(); } catch { } }
                    // Substring(7) strips the "claude:" prefix; for example, "claude:work" looks
                    // for the account named "work".
                    Account other = eng == null ? null : eng.Accounts.FirstOrDefault(x => x.Name == a.Link.Substring(7));
                    // The linked account's usage is copied onto this entry only when that account
                    // exists.
                    if (other != null) { a.Usage = other.Usage; a.LinkTitle = L.F("Claude {0} bilan umumiy limit", other.Name); }
                }
                st.Accounts.Add(a);
            }
            // Opening needs at least one browser profile, whether or not any entries exist.
            st.CanSwitch = profiles.Count > 0;     // profil bo'lmasa, ochib bo'lmaydi
            return st;
        }
    }
}
