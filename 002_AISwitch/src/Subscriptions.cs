/*
 * Keeps a list of subscription entries in subscriptions.json under Store.Home, reading it
 * leniently into Sub objects and writing it back atomically. Every change goes through Change,
 * which holds a named guard while it loads the current file, applies one edit and saves, so two
 * writers do not overwrite each other's entries. Add normalises and validates an entry before it
 * reaches the list, and Remove matches by id. Next rolls a stored renewal date forward by whole
 * cycles, MonthlyTotals sums monthly equivalents per currency, and Money, Title and Describe turn
 * entries into display text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace AISwitch
{
    // Obuna monitori: foydalanuvchi AI xizmatlar obunalarini qo'shadi;
    // to'lovdan oldin xabar qilinadi, oylik sarflar (ko'p valyutali)
    // yig'indisi ko'rsatiladi. Fayl: subscriptions.json.
    class Sub
    {
        /// <summary>
        /// Six hex characters assigned by Add, unique within the saved list. Load requires it, so
        /// an entry without one is dropped.
        /// </summary>
        public string Id;
        public string Service;   // claude | codex | copilot | cursor | boshqa erkin-matnli nom
        public string Plan;      // ixtiyoriy: max 20x, pro, team, individual, business...
        public double Price;     // davriy ("plan") narxi - har davrda SHU miqdor
        public string Currency;  // USD | EUR | UZS ...
        public string Cycle;     // monthly | yearly

        // Yillikni oylik ekvivalenti FAQAT jami ko'rinish uchun;
        // davriy to'lov sifatida alohida-alohida ko'rsatiladi.
        public bool Yearly { get { return Cycle == "yearly"; } }
        /// <summary>
        /// A yearly price of 240 counts as 20 per month; a monthly price is used unchanged.
        /// </summary>
        public double Monthly { get { return Yearly ? Price / 12 : Price; } }

        /// <summary>
        /// Set on load only when "renews" parses exactly in that format; otherwise it stays null
        /// and Next returns null.
        /// </summary>
        public DateTime? Renews; // keyingi to'lov sanasi (yyyy-MM-dd; bo'sh=kuzatilmaydi)
    }

    static class Subscriptions
    {
        public const int RemindDays = 3; // shuncha kun oldin xabar qilish

        static string FilePath { get { return Path.Combine(Store.Home, "subscriptions.json"); } }

        public static List<Sub> Load() { return Load(false); }

        static List<Sub> Load(bool strict)
        {
            var list = new List<Sub>();
            JObj o = null;
            // A missing or malformed file, or a failed read, leaves o null, so Load returns an
            // empty list instead of throwing; in strict mode a failed read throws.
            try { o = Json.TryParseObj(Store.ReadText(FilePath)); } catch { if (strict) throw; }
            var items = o == null ? null : o.Arr("items");
            if (items == null) return list;
            foreach (var it in items)
            {
                var j = it as JObj; if (j == null) continue;
                var id = j.Str("id"); var sv = j.Str("service");
                // Entries without an id or a service are skipped silently, and the next Save
                // leaves them out of the file.
                if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(sv)) continue;
                var s = new Sub();
                s.Id = id; s.Service = sv; s.Plan = j.Str("plan") ?? "";
                // A missing price becomes 0, a missing currency becomes USD, and any cycle other
                // than "yearly" becomes monthly; loaded entries are not passed through Validate.
                s.Price = j.Num("price") ?? 0;
                s.Currency = (j.Str("currency") ?? "USD").ToUpperInvariant();
                s.Cycle = j.Str("cycle") == "yearly" ? "yearly" : "monthly";
                DateTime dt;
                if (DateTime.TryParseExact(j.Str("renews") ?? "", "yyyy-MM-dd",
                        CultureInfo.InvariantCulture, DateTimeStyles.None, out dt)) s.Renews = dt;
                list.Add(s);
            }
            return list;
        }

        /// <summary>
        /// Writes a version marker and the items array. Price is rounded to two decimals, and
        /// "renews" is written only when set, so an untracked date stays absent.
        /// </summary>
        static void Save(List<Sub> list)
        {
            var o = new JObj();
            o["v"] = 1.0;
            var arr = new List<object>();
            foreach (var s in list)
            {
                var j = new JObj();
                j["id"] = s.Id; j["service"] = s.Service; j["plan"] = s.Plan ?? "";
                j["price"] = Math.Round(s.Price, 2); j["currency"] = s.Currency; j["cycle"] = s.Cycle;
                if (s.Renews.HasValue) j["renews"] = s.Renews.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                arr.Add(j);
            }
            o["items"] = arr;
            Store.WriteAtomic(FilePath, Json.Write(o, true));
        }

        static void Change(Action<List<Sub>> f)
        {
            // Serialises the load-edit-save sequence for callers sharing the same HomeKey, with
            // 10000 passed as the wait limit. Loading inside the guard rather than before it makes
            // each edit apply to the latest saved list.
            using (Store.Guard("Subs." + Store.HomeKey, 10000))
            {
                var list = Load(true);
                f(list);
                Save(list);
            }
        }

        /// <summary>
        /// Exactly three uppercase Latin letters; Add upper-cases the currency first, so "usd"
        /// passes.
        /// </summary>
        static readonly Regex CurRx = new Regex("^[A-Z]{3}$");

        // Saqlashdan OLDIN tasdiqlash: xato bo'lsa - matn
        public static string Validate(Sub s)
        {
            // Returns only the first problem found, as a localised message, or null when the entry
            // may be saved. The length limit applies to the trimmed service name.
            if (s == null || string.IsNullOrWhiteSpace(s.Service) || s.Service.Trim().Length > 40)
                return L.T("Xizmat nomini yozing (40 belgigacha), masalan: claude");
            if ((s.Plan ?? "").Length > 40) return L.T("Tarif nomi 40 belgigacha bo'lsin");
            if (double.IsNaN(s.Price) || s.Price < 0 || s.Price > 1000000000)
                return L.T("Narx musbat son bo'lsin, masalan: 20, 19.99 yoki 250000");
            if (s.Currency == null || !CurRx.IsMatch(s.Currency))
                return L.T("Valyuta 3 ta lotin harf bo'lsin, masalan: USD, EUR, UZS");
            // Cycle must be one of the two exact lowercase values; this message is not passed
            // through L.T.
            if (s.Cycle != "monthly" && s.Cycle != "yearly") return "monthly | yearly";
            return null;
        }

        public static Sub Add(Sub s)
        {
            // Requires a non-null s and Service, since trimming happens before Validate runs.
            s.Service = s.Service.Trim(); s.Plan = (s.Plan ?? "").Trim();
            s.Currency = (s.Currency ?? "").Trim().ToUpperInvariant();
            var err = Validate(s);
            if (err != null) throw new ArgumentException(err);
            Change(list =>
            {
                // The id is chosen inside the guarded edit, so the collision check sees the
                // current file. The loop takes the first six hex digits of a new Guid until they
                // match no existing id.
                do { s.Id = Guid.NewGuid().ToString("N").Substring(0, 6); } while (list.Any(x => x.Id == s.Id));
                list.Add(s);
            });
            return s;
        }

        public static bool Remove(string id)
        {
            bool found = false;
            // The id match ignores case. Every entry with that id is removed, and found is true if
            // at least one was.
            Change(list => found = list.RemoveAll(x => string.Equals(x.Id, id, StringComparison.OrdinalIgnoreCase)) > 0);
            return found;
        }

        // Keyingi to'lov: Renews'dan boshlab to bugungacha siklda oldinga surish
        public static DateTime? Next(Sub s, DateTime today)
        {
            if (!s.Renews.HasValue) return null;
            // A date on or after today is returned unchanged. A past date moves forward one cycle
            // at a time. AddMonths clamps to a shorter month's last day, so an entry on the 31st
            // stays on the earlier day after it. The guard stops after 1200 steps, and the date
            // reached by then is returned.
            var d = s.Renews.Value.Date; int guard = 0;
            while (d < today.Date && guard++ < 1200) d = s.Yearly ? d.AddYears(1) : d.AddMonths(1);
            return d;
        }

        // Valyuta bo'yicha oylik jamlanma (SortedDictionary: barqaror tartib)
        public static SortedDictionary<string, double> MonthlyTotals(IEnumerable<Sub> list)
        {
            // The ordinal comparer keys totals by exact currency text and keeps them in a stable
            // order. Amounts in different currencies are never converted or combined.
            var d = new SortedDictionary<string, double>(StringComparer.Ordinal);
            double v;
            // For a new currency TryGetValue leaves v at 0. A monthly entry of 20 USD and a yearly
            // entry of 120 USD give USD = 30.
            foreach (var s in list) { d.TryGetValue(s.Currency, out v); d[s.Currency] = v + s.Monthly; }
            return d;
        }

        // Narx ko'rinishi: butun bo'lsa kasrsiz (281042), aks holda 2 xona (19.99)
        public static string Money(double v, string cur)
        {
            // A value within 0.005 of a whole number prints with no decimals: 19.999 prints as 20,
            // while 19.99 keeps two decimals.
            string n = Math.Abs(v - Math.Round(v)) < 0.005
                ? Math.Round(v).ToString("0", CultureInfo.InvariantCulture)
                : v.ToString("0.00", CultureInfo.InvariantCulture);
            return n + " " + cur;
        }

        // Ko'rinadigan xizmat nomi (ID o'zgarmaydi). Tanish xizmatlar rasmiy
        // nomlar bilan; boshqasi o'z holicha.
        public static string ServiceTitle(string service)
        {
            // A null name becomes empty for the switch, falls to default and is returned as the
            // original null.
            switch ((service ?? "").ToLowerInvariant())
            {
                case "claude":  return "Claude";
                case "codex":
                case "chatgpt": return "ChatGPT";
                case "copilot": return "GitHub Copilot";
                case "cursor":  return "Cursor";
                default:        return service;
            }
        }

        // Xizmatning aktiv hisobidagi TARIFni aniqlash (Claude -> "claude",
        // ChatGPT/Codex -> "codex"). Birinchi to'ldirishda Monitor'dan olinadi -
        // foydalanuvchi bir xil narsani qayta yozmaydi; keyin maydon erkin
        // tahrirlanadi. Aniqlanmasa - bo'sh.
        public static string DetectPlan(AppStatus st, string service)
        {
            var low = (service ?? "").ToLowerInvariant();
            // Only claude, codex and chatgpt map to a provider, and chatgpt and codex share
            // "codex"; any other service gives an empty plan.
            string provider = low == "claude" ? "claude" : (low == "codex" || low == "chatgpt") ? "codex" : null;
            if (provider == null || st == null) return "";
            // The result is the plan of the provider's active account in the status. It is empty
            // when the provider, account or plan is missing.
            var ps = st.Find(provider); var a = ps == null ? null : ps.ActiveAccount;
            if (a != null && !string.IsNullOrEmpty(a.Plan)) return a.Plan;
            return "";
        }

        /// <summary>
        /// The plan is added after a middle dot only when it is non-empty.
        /// </summary>
        public static string Title(Sub s) { return ServiceTitle(s.Service) + (string.IsNullOrEmpty(s.Plan) ? "" : " · " + s.Plan); }
        public static string Describe(Sub s, DateTime today)
        {
            // Shows the price per cycle, not the monthly equivalent, followed by the
            // rolled-forward next date when one is tracked.
            var d = Money(s.Price, s.Currency) + " / " + (s.Yearly ? L.T("yil") : L.T("oy"));
            var nx = Next(s, today);
            if (nx.HasValue) d += " · " + L.F("keyingi: {0}", When.Date(nx.Value));
            return d;
        }
    }
}
