/*
 * Keeps a per-key wait after failed account requests in a shared usage/backoff.json file. Fail
 * records each failure under a named Store.Guard lock and makes the wait longer while the same
 * status code repeats. Until tells callers whether a key is still waiting, and Ok removes the
 * entry after a success. Load starts from an empty object when the file is missing or unreadable.
 */
using System;
using System.IO;

namespace AISwitch
{
    // Akkaunt so'rovi xato bersa - keyingi urinishgacha kutish:
    //   429 -> 5 daq boshlang'ich, har keyingi 2 baravar, yuqori chegarasi 6 soat
    //   4xx -> 30 daq, 24 soat; 5xx/tarmoq -> 2 daq, 1 soat
    internal static class Backoff
    {
        static string FilePath
        {
            get { return Path.Combine(Store.Dir("usage"), "backoff.json"); }
        }

        public static TimeSpan Delay(int code, int fails)
        {
            double start, cap;
            if (code == 429) { start = 5; cap = 360; }
            else if (code >= 400 && code < 500) { start = 30; cap = 1440; }
            else { start = 2; cap = 60; }
            // The wait doubles from the second failure, the exponent stops at 15, and the cap
            // applies last. Example for 429: 1 failure gives 5 min, 2 give 10, 7 give 320, and 8
            // would give 640 but is capped at 360. Zero failures give the start value.
            double min = start * Math.Pow(2, Math.Max(0, Math.Min(fails, 16) - 1));
            return TimeSpan.FromMinutes(Math.Min(min, cap));
        }

        public static string TokenId(string token)
        {
            if (string.IsNullOrEmpty(token)) return null;
            using (System.Security.Cryptography.SHA256 s = System.Security.Cryptography.SHA256.Create())
            {
                byte[] h = s.ComputeHash(System.Text.Encoding.UTF8.GetBytes(token));
                // Keeps the first 4 hash bytes as 8 hex characters, enough to tell tokens apart
                // without storing the token.
                return h[0].ToString("x2") + h[1].ToString("x2") + h[2].ToString("x2") + h[3].ToString("x2");
            }
        }

        static JObj Load()
        {
            try { return Json.TryParseObj(Store.ReadText(FilePath)) ?? new JObj(); }
            catch { return new JObj(); }
        }

        public static int Code(string key)
        {
            JObj o = Load().Obj(key);
            return o != null ? (int)(o.Num("code") ?? 0) : 0;
        }

        public static DateTime? Until(string key, string tokenId, bool force)
        {
            JObj o = Load().Obj(key);
            if (o == null) return null;
            DateTime? until = Ts.From(o["until"]);
            if (until == null || until.Value <= DateTime.Now) return null;
            int code = (int)(o.Num("code") ?? 0);
            // A live 429 wait holds even when force is set or the token has changed.
            if (code == 429) return until;                   // har doim
            if (force) return null;
            // For other 4xx codes a different token means the stored failure belonged to the old
            // token, so the wait is dropped; a null tokenId keeps the wait.
            if (code >= 400 && code < 500 && tokenId != null && o.Str("tok") != tokenId)
                return null;                                 // token almashgan
            return until;
        }

        // So'rov muvaffaqiyatsiz tugadi: qadamni oshiradi. Yangi muddatni qaytaradi.
        public static DateTime Fail(string key, int code, string tokenId)
        {
            // Returned if taking the lock or writing fails, so the caller still gets a first-step
            // wait.
            DateTime until = DateTime.Now.Add(Delay(code, 1));
            try
            {
                using (Store.Guard("Backoff." + Store.HomeKey, 5000))
                {
                    JObj all = Load();
                    JObj old = all.Obj(key);
                    int fails = old != null ? (int)(old.Num("fails") ?? 0) : 0;
                    // A different code restarts the count, so a 5xx after a run of 429s starts
                    // again at 2 minutes.
                    if (old == null || (int)(old.Num("code") ?? 0) != code) fails = 0;
                    fails++;
                    until = DateTime.Now.Add(Delay(code, fails));
                    JObj o = new JObj();
                    o["fails"] = (double)fails;
                    o["code"] = (double)code;
                    o["until"] = until.ToString("o");
                    o["tok"] = tokenId;
                    all[key] = o;
                    // The file is read, updated and written inside the lock, so parallel failures
                    // do not overwrite each other.
                    Store.WriteAtomic(FilePath, Json.Write(all, true));
                }
            }
            catch { }
            return until;
        }

        public static void Ok(string key)
        {
            try
            {
                // This check runs without the lock and skips the lock and the write when there is
                // no entry; the file is read again under the lock.
                if (Load().Obj(key) == null) return;
                using (Store.Guard("Backoff." + Store.HomeKey, 5000))
                {
                    JObj all = Load();
                    all.Remove(key);
                    Store.WriteAtomic(FilePath, Json.Write(all, true));
                }
            }
            catch { }
        }

        // HttpError bo'lsa - kod; aks holda 0
        public static int CodeOf(Exception ex)
        {
            HttpError h = ex as HttpError;
            // Anything other than HttpError, including null, gives 0, which Delay treats as a
            // server or network failure.
            return h != null ? h.Code : 0;
        }
    }
}
