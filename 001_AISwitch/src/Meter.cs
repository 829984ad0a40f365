/*
 * Turns an account's usage windows into meters with labels and allowance text, and formats the
 * short reset caption shown under each meter.
 */
using System;
using System.Collections.Generic;

namespace AISwitch
{
    // Bitta akkauntning bitta limit oynasi (mas. 5 soatlik, haftalik)
    internal class Meter
    {
        public string Label, Extra;
        public Win W;

        // Ma'lum oynalar; ular yo'q bo'lsa 5 soatlik va haftalik bo'sh o'rinlar
        // (oylik va faqat o'qish uchun akkauntlarda bo'sh o'rin yo'q).
        public static List<Meter> Of(Account a)
        {
            List<Meter> ms = new List<Meter>();
            if (a != null && a.Usage != null && a.Usage.Windows.Count > 0)
            {
                foreach (Win w in a.Usage.Windows)
                    ms.Add(new Meter { Label = Fmt.Label(w), W = w, Extra = Fmt.Allowance(w) });
                return ms;
            }
            if (a != null && (a.ReadOnly || Monthly(a.Provider))) return ms;
            ms.Add(new Meter { Label = L.T("5 soatlik"), W = null });
            ms.Add(new Meter { Label = L.T("Haftalik"), W = null });
            return ms;
        }

        public static bool Monthly(string pid) { return pid == "copilot" || pid == "cursor"; }

        // Batareyalar ostidagi matn. full: "↻ 6 Aug" o'rniga to'liq tiklanish vaqti
        public static string ResetShort(Win w, bool full)
        {
            if (w != null && w.Stale) return L.T("ma'lumot eskirgan");
            if (w == null || !w.Pct.HasValue) return L.T("ma'lumot yo'q");
            if (!w.ResetsAt.HasValue) return w.Pct.Value <= 0 ? L.T("hali boshlanmagan") : "";
            if (w.ResetsAt.Value < DateTime.Now) return L.T("tiklandi");
            // 30 seconds are added before the day check, so a reset at 23:59:45 today counts as
            // tomorrow and shows only day and month.
            DateTime r = w.ResetsAt.Value.AddSeconds(30);
            if (r.Date == DateTime.Today || full) return Fmt.Reset(w);
            return "↻ " + When.DayMonth(r);
        }
    }
}
