/*
 * Decides which notifications to raise from one status snapshot, keeping a JSON state file of what
 * already fired so repeated calls or restarts do not repeat them. Check loads that state and walks
 * each usable account's windows, recording windows at 90% or more and emitting threshold warnings
 * for the active account. It then adds login-expiry and subscription-renewal reminders. Recorded
 * windows whose reset time has passed become journal entries and reset notices. Quiet hours
 * suppress notes but not this bookkeeping. Old marks are pruned and the state is written back
 * before the notes are returned, highest priority first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AISwitch
{
    // Eslatma darajalari: 0 = eslatma, 1 = muvaffaqiyat, 2 = ogohlantirish, 3 = yo'qolish xavfi.
    class Note
    {
        /// <summary>
        /// Check sorts by this value in descending order. WarnNote gives 3 for the highest
        /// threshold and 2 for the others.
        /// </summary>
        public int Pri;
        public string Title;
        public string Text;   // bosish mumkin bo'lganda ko'rsatiladigan matn
        public string Info;   // tugma kerak bo'lmagan eslatma uchun o'rniga
        public string Svc;
        /// <summary>
        /// Act is "relogin", "window", "switch" or null. Pid and Name name the provider and account
        /// the click acts on.
        /// </summary>
        public string Act;
        public string Pid;
        public string Name;
    }

    // Login shu muddatdan oshib qolsa, ertaga limitni hisoblab bo'lmasa, tiklanish o'tkazib
    // yuborilsa — siz buni payqamaysiz. Kuzatish dasturining ma'nosi ham shu.
    // Eslatmalar shu holatga qarab yoriti — alohida timer yoki dvigatel shart emas, kesh
    // aylangan har gal bir marta qaraladi. Qayta ishga tushsa ham takrorlanmaydi (holat diskda).
    static class Notifier
    {
        // Testlarda vaqtni ko'chirish uchun.
        public static DateTime? NowOverride;

        static string StatePath { get { return Path.Combine(Store.Home, "notify-state.json"); } }

        /// <summary>
        /// Every time comparison in Check goes through this method, so NowOverride shifts all of
        /// them together.
        /// </summary>
        static DateTime Now() { return NowOverride ?? DateTime.Now; }

        public static List<Note> Check(AppStatus st)
        {
            var notes = new List<Note>();
            // A null or failed status produces no notes and leaves the stored state untouched.
            if (st == null || !st.Ok) return notes;

            // A missing or unparseable state file starts empty, so earlier fired marks are
            // forgotten.
            var state = Json.TryParseObj(Store.ReadText(StatePath)) ?? new JObj();
            // fired maps a dedup key to when it fired. high maps a window key to the reset time of
            // a window seen at 90% or more.
            var fired = state.Child("fired");
            var high = state.Child("high");

            bool warn = Settings.Notify("warn"), reset = Settings.Notify("reset"),
                login = Settings.Notify("login");

            var now = Now();
            var stamp = now.ToString("o");

            // Jimlik paytida eslatma chiqmaydi, tarix esa yozilaveradi.
            bool quiet = Settings.InQuiet(now);
            var th = Settings.Thresholds;

            // Failed providers and the "web" provider are skipped.
            foreach (var p in st.Providers.Where(p => p.Ok && p.Id != "web"))
                foreach (var a in p.Accounts)
                {
                    if (a.Usage != null) foreach (var w in a.Usage.Windows)
                    {
                        var pct = Fmt.Pct(w); if (pct == null) continue;
                        // The parts are joined with '|' and split again by the reset pass:
                        // provider, account, kind, then label.
                        string key = p.Id + "|" + a.Name + "|" + w.Kind + "|" + (w.Label ?? "");

                        // This is recorded whatever the warning settings or quiet hours are, so
                        // the reset can be journaled later. Only windows whose reset is still
                        // ahead are recorded.
                        if (pct.Value >= 90 && w.ResetsAt != null && w.ResetsAt.Value > now)
                            high[key] = w.ResetsAt.Value.ToString("o");

                        if (warn && !quiet && a.Active)
                        {
                            // The reset hour is part of the key, so each new window period can
                            // warn again. All windows without a reset time share "x".
                            string oyna = w.ResetsAt == null ? "x" : w.ResetsAt.Value.ToString("yyyyMMddHH");
                            // Eng yuqori chegaraga yetgan bo'lsa-yu oldingi qadamda o'tkazib
                            // yuborilgan bo'lsa — past qiymatini ham atayin belgilaymiz.
                            for (int i = 0; i < th.Length; i++)
                            {
                                // Thresholds are descending, so the first one reached is the
                                // highest crossed. With th = {90, 80} and pct = 85, 80 is marked
                                // and a priority-2 note is made. A later 92 marks 90 and 80 with
                                // priority 3. A later 85 finds 80 already marked and stops.
                                int pc = th[i];
                                if (pct.Value < pc) continue;
                                string ky = "warn|" + key + "|" + oyna + "|" + pc;
                                // Once the highest crossed threshold has fired, lower ones are not
                                // checked.
                                if (fired.Has(ky)) break;
                                for (int j = i; j < th.Length; j++)
                                    fired["warn|" + key + "|" + oyna + "|" + th[j]] = stamp;
                                notes.Add(WarnNote(p, a, w, pct.Value, i == 0 ? 3 : 2));
                                break;
                            }
                        }
                    }

                    if (login && !quiet && a.LoginExp != null)
                    {
                        var left = a.LoginExp.Value - now;
                        // Kuniga bir marta eslatiladi.
                        if (left.TotalDays < 3)
                        {
                            string ky = "login|" + p.Id + "|" + a.Name + "|" + now.ToString("yyyyMMdd");
                            if (!fired.Has(ky))
                            {
                                fired[ky] = stamp;
                                notes.Add(new Note { Pri = 0,
                                    Title = left.TotalSeconds < 0 ? L.F("{0}: login muddati tugagan", a.Display) : L.F("{0}: login muddati tugayapti", a.Display),
                                    Text = (left.TotalSeconds < 0 ? "" : L.F("{0} gacha.", When.Full(a.LoginExp.Value)) + " ") + L.T("Qayta kirish uchun shu yerni bosing."),
                                    Info = left.TotalSeconds < 0 ? "" : L.F("{0} gacha.", When.Full(a.LoginExp.Value)),
                                    Act = "relogin", Pid = p.Id, Name = a.Name, Svc = p.Title });
                            }
                        }
                    }
                }

            // Obuna yangilanishi — uch kun qolganda.
            if (Settings.Notify("renewal") && !quiet)
                foreach (var s in Subscriptions.Load())
                {
                    var next = Subscriptions.Next(s, now); if (next == null) continue;
                    // Days are counted from midnight today rather than from the current time.
                    var left = next.Value - now.Date;
                    if (left.TotalDays > Subscriptions.RemindDays) continue;
                    // The renewal date in the key makes each renewal cycle fire once.
                    string key = "renew|" + s.Id + "|" + next.Value.ToString("yyyyMMdd");
                    if (fired.Has(key)) continue;
                    fired[key] = stamp;
                    string money = Subscriptions.Money(s.Price, s.Currency);
                    notes.Add(new Note { Pri = 0,
                        Title = L.F("{0}: obuna {1} yangilanadi", Subscriptions.Title(s), When.Date(next.Value)),
                        Text = money, Info = money, Act = "window" });
                }

            foreach (var id in high.Keys.ToList())
            {
                var until = Ts.From(high[id]);
                // Entries whose reset is still ahead, or whose time cannot be read, are kept for a
                // later call.
                if (until == null || until.Value > now) continue;                // hali cheklangan

                // Tiklangan oyna tarixga yoziladi.
                high.Remove(id);
                var k = id.Split('|');
                if (k.Length < 3) continue;
                var ps = st.Find(k[0]);
                var ac = ps == null ? null : ps.Accounts.FirstOrDefault(x => x.Name == k[1]);
                if (ac == null) continue;
                // The journal time is the reset time, not the check time. Note holds the kind, or
                // kind:label when there is a label.
                Journal.Add(new JournalEntry { T = until.Value, Pid = ps.Id, Kind = "reset", Account = ac.Name,
                    Note = k[2] + (k.Length > 3 && k[3] != "" ? ":" + k[3] : "") });

                // The journal entry is written even in quiet hours or with reset notices turned
                // off.
                if (!reset || quiet) continue;
                // Yarim soatdan eski tiklanish haqida aytilmaydi.
                if ((now - until.Value).TotalMinutes > 30) continue;
                // A throwaway Win is built from the key parts so the naming rules in Label can be
                // reused.
                var kind = Fmt.Label(new Win { Kind = k[2], Label = k.Length > 3 && k[3] != "" ? k[3] : null }).ToLowerInvariant();
                notes.Add(new Note { Pri = 1, Title = L.F("{0}: {1} limit tiklandi", ac.Display, kind),
                    Text = ac.Active ? L.T("Yana to'liq ishlatish mumkin.") : L.F("{0} akkauntiga qaytish uchun shu yerni bosing.", ac.Display),
                    Pid = ps.Id, Name = ac.Name, Svc = ps.Title,
                    Info = L.T("Yana to'liq ishlatish mumkin."),
                    Act = ac.Active ? null : "switch" });
            }

            // 8 kundan eski belgilar o'chiriladi.
            foreach (var km in fired.Keys.ToList())
            {
                var d = Ts.From(fired[km]);
                // Marks older than 8 days, or with unreadable times, are removed, which keeps the
                // state file bounded.
                if (d != null && (now - d.Value).TotalDays <= 8) continue;
                fired.Remove(km);
            }

            // Write failures are ignored. The notes are still returned, so they may repeat on the
            // next call.
            try { Store.WriteAtomic(StatePath, Json.Write(state, true)); } catch { }
            // Bir paytda ko'plab bo'lsa, eng muhimi birinchi o'ringa chiqadi.
            return notes.OrderByDescending(n => n.Pri).ToList();
        }

        // Muqobili bor akkauntdan o'tish taklif qilinadi — faqat muqobili bo'lsa.
        static Note WarnNote(ProviderStatus ps, Account a, Win w, double pct, int pri)
        {
            var n = new Note { Pri = pri,
                Title = L.F("{0}: {1} limit {2}%", a.Display, Fmt.Label(w).ToLowerInvariant(), Math.Round(pct)),
                Text = w.ResetsAt != null ? L.F("{0} da tiklanadi.", Fmt.Time(w.ResetsAt)) : "",
                Pid = ps.Id, Name = a.Name, Svc = ps.Title };
            // Info keeps the reset sentence alone, before any switch suggestion is added to Text.
            n.Info = n.Text;

            // This looks for another account of the same provider with the lowest worst
            // percentage. An account with usage but no known percentages counts as 100.
            Account best = null; double min = double.MaxValue;
            foreach (var b in ps.Accounts)
            {
                if (b.Name == a.Name || b.Usage == null) continue;
                double v = Fmt.Worst(b) ?? 100;
                if (v < min) { min = v; best = b; }
            }
            // A switch is suggested only when the other account is more than 20 points lower. At
            // pct 95, an account at 70 qualifies and one at 80 does not.
            if (best != null && min < pct - 20)
            {
                n.Text = (n.Text + " " + L.F("{0} da {1}% — o'tish uchun shu yerni bosing.", best.Display, Math.Round(min))).Trim();
                // Name is retargeted to the alternative account, so the click switches there
                // rather than to the warned account.
                n.Act = "switch"; n.Name = best.Name;
            }
            return n;
        }
    }
}
