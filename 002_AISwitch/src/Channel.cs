/*
 * Reads, verifies and caches a signed channel file, then answers the app's questions from it: is
 * there a newer version, is a service paused, what polling interval applies, is a key revoked, and
 * is there a notice to show. Check fetches the file from the environment file or each channel URL.
 * It passes the text through Parse, which checks the signature, format, dates and sequence. Only
 * the payload and signature are then written to the cache file. Current re-parses that cache
 * whenever its timestamp, size or key list changes and keeps the result in memo under gate. Every
 * query reads through Current, so a missing, bad or expired file gives the built-in behaviour.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography; // ECDsaCng windows

namespace AISwitch {
    // ============================ kanal =============================
    // Ilovada ko'rsatiladigan YANGILANISH va XIZMAT XABARI manbai - imzolangan
    // fayl. Ilova kuniga bir marta TEKSHIRADI (sozlamada ochirib qoyish
    // mumkin) yoki foydalanuvchi aniq so'raganda. Fayl o'zgartirilganmi?
    // -> imzo tushmaydi. Orqaga (eski) fayl -> rad. Hammasi fail-safe:
    // biror narsa ishlamasa - ilova ilgari nima qilgan bo'lsa shuni qiladi.
    internal static class Channel {
        /// <summary>
        /// Payloads whose "v" differs from this are rejected, so a format change needs a new app.
        /// </summary>
        public const int Format = 1;
        /// <summary>
        /// Parse compares this against the text's character count before any decoding.
        /// </summary>
        public const int MaxBytes = 65536;
        /// <summary>
        /// 86400 seconds is one day, the ceiling for a server-imposed polling interval.
        /// </summary>
        public const int MaxIntervalSec = 86400;
        /// <summary>
        /// 64 MiB upper bound for an advertised update archive; larger sizes leave the file fields
        /// unset.
        /// </summary>
        public const long MaxZipBytes = 64L * 1024 * 1024;
        /// <summary>
        /// Settings key; a missing setting counts as enabled.
        /// </summary>
        public const string CheckKey = "channel.check";
        /// <summary>
        /// Both overrides are read only in sandbox mode, through Env.
        /// </summary>
        public const string FileEnv = "AI_SWITCH_CHANNEL_FILE";
        public const string KeyEnv = "AI_SWITCH_CHANNEL_KEY";

        /// <summary>
        /// Accepts two to four dot-separated numeric parts of 1–5 digits each, so System.Version
        /// can parse any match.
        /// </summary>
        private static readonly Regex VersionRx = new Regex(@"^\d{1,5}(\.\d{1,5}){1,3}$");
        /// <summary>
        /// A bare file name of up to 100 characters plus ".zip" that starts with a letter or digit;
        /// slashes are excluded, so it cannot leave the target directory.
        /// </summary>
        private static readonly Regex FileRx = new Regex(@"^[A-Za-z0-9][A-Za-z0-9._-]{0,99}\.zip$");
        /// <summary>
        /// Exactly 64 lowercase hex characters, the length of a SHA-256 digest; Parse lowercases
        /// before matching.
        /// </summary>
        private static readonly Regex HexRx = new Regex(@"^[0-9a-f]{64}$");

        /// <summary>
        /// Normal recheck spacing; RetryHours applies instead when the last attempt stored an
        /// error.
        /// </summary>
        private const int CheckHours = 24;
        private const int RetryHours = 3;

        /// <summary>Muhit o'zgaruvchisi (faqat sandbox rejimida o'qiladi).</summary>
        private static string Env(string name) {
            // Outside sandbox mode this is always null, and an empty variable counts as unset.
            var v = Sys.Sandboxed ? Environment.GetEnvironmentVariable(name) : null;
            return string.IsNullOrEmpty(v) ? null : v;
        }
        /// <summary>Rotatsiya (imzo kaliti yoqolsa) uchun bir nechta qabul
        /// qilinadigan kalit. Muhit kaliti - yagona (testlar).</summary>
        private static string[] Keys {
            get {
                var env = Env(KeyEnv);
                // A test key replaces the built-in list entirely rather than being added to it.
                return env == null ? Brand.ChannelKeys : new[] { env };
            }
        }
        public static bool Configured {
            // Needs at least one key and at least one source, either the environment file or a
            // channel URL.
            get { return Keys.Length > 0 && (Env(FileEnv) != null || Brand.ChannelUrls.Length > 0); }
        }
        /// <summary>Tekshiruv sozlamada yoqilganmi.</summary>
        public static bool Allowed {
            get { return Settings.GetBool(Channel.CheckKey, true); }
        }
        /// <summary>Avto-tekshiruv uchun HAM rukhsat.</summary>
        private static bool Active { get { return Allowed && Configured; } }

        // ---- imzoli fayl: tekshirish va tahlil (sof funksiyalar) ----

        internal static bool VerifySig(byte[] data, byte[] sig, string pubKey) {
            try {
                // The key must be an uncompressed SEC1 P-256 point (0x04 followed by 32-byte X and
                // Y). The signature must be 64 bytes of r||s, the form ECDsaCng.VerifyData
                // expects. Anything else, including bad base64, returns false instead of throwing.
                var raw = Convert.FromBase64String(pubKey);
                if (raw.Length != 65 || raw[0] != 4 || sig == null || sig.Length != 64)
                    return false; // P-256, P1363

                // Builds a CNG ECC public blob: the four-byte P-256 ECDSA magic, the key length 32
                // as a little-endian int, then X and Y.
                byte[] blob = new byte[8 + 64];
                blob[0] = (byte)'E'; blob[1] = (byte)'C'; blob[2] = (byte)'S'; blob[3] = (byte)'1';
                blob[4] = 32; blob[5] = blob[6] = blob[7] = 0;
                Buffer.BlockCopy(raw, 1, blob, 8, 64); // x||y
                using (var cngKey = CngKey.Import(blob, CngKeyBlobFormat.EccPublicBlob))
                using (var ec = new ECDsaCng(cngKey)) {
                    ec.HashAlgorithm = CngAlgorithm.Sha256;
                    return ec.VerifyData(data, sig);
                }
            } catch (Exception) {
                return false;
            }
        }

        /// <summary>Imzoni + formatni + vaqtni tekshirib <see cref="ChannelData"/>
        /// qaytaradi, noto'g'ri bo'lsa ChannelError.
        /// pubKeys - hech biridan o'tmasa - rad.</summary>
        internal static ChannelData Parse(string text, string[] pubKeys, DateTime nowUtc, int minSeq) {
            // Checks run cheapest first: size and JSON shape, then the signature over the raw
            // payload bytes, and only then the payload contents. Nothing unsigned is interpreted.
            if (string.IsNullOrEmpty(text)) throw new ChannelError(L.T("kanal fayli bo'sh"));
            if (text.Length > MaxBytes) throw new ChannelError(L.T("kanal fayli juda katta"));
            var doc = Json.TryParseObj(text);
            if (doc == null || string.IsNullOrEmpty(doc.Str("payload")) || string.IsNullOrEmpty(doc.Str("sig")))
                throw new ChannelError(L.T("kanal fayli formati noto'g'ri"));
            byte[] payload, sig;
            try { payload = Convert.FromBase64String(doc.Str("payload")); sig = Convert.FromBase64String(doc.Str("sig")); }
            catch (Exception) { throw new ChannelError(L.T("kanal fayli formati noto'g'ri")); }

            // Any one accepted key is enough, which allows keys to be rotated.
            if (pubKeys == null || !pubKeys.Any(k => VerifySig(payload, sig, k)))
                throw new ChannelError(L.T("kanal fayli imzosi noto'g'ri"));

            JObj pay;
            // The strict UTF-8 decoder throws on invalid bytes, and that is reported as a format
            // error.
            try { pay = Json.TryParseObj(new UTF8Encoding(false, true).GetString(payload)); }
            catch (Exception) { pay = null; }
            if (pay == null) throw new ChannelError(L.T("kanal fayli formati noto'g'ri"));
            var v0 = pay.Num("v");
            if (!v0.HasValue || v0.Value != Format) throw new ChannelError(L.T("kanal fayli boshqa versiyada - ilovani yangilang"));
            var seq = pay.Num("seq");
            // seq must be a whole number from 1 to int.MaxValue, so the cast below cannot
            // overflow; 3.5 or 0 are rejected.
            if (!seq.HasValue || seq.Value < 1 || seq.Value > 2147483647 || seq.Value != Math.Floor(seq.Value))
                throw new ChannelError(L.T("kanal fayli formati noto'g'ri"));
            var iss = Ts.From(pay.Str("issued"));
            var exp = Ts.From(pay.Str("expires"));
            if (!iss.HasValue || !exp.HasValue) throw new ChannelError(L.T("kanal fayli formati noto'g'ri"));
            var d = new ChannelData { Seq = (int)seq.Value, Issued = iss.Value.ToUniversalTime(), Expires = exp.Value.ToUniversalTime() };
            // Expiry is a hard cutoff, while a small future issue date is tolerated for clock
            // skew.
            if (d.Expires <= nowUtc) throw new ChannelError(L.T("kanal fayli muddati o'tgan"));
            // soat farqi: issued hozirgi vaqtdan 2 kundan ortiq oldinda
            // bo'lmasligi kerak.
            if (d.Issued > nowUtc.AddDays(2)) throw new ChannelError(L.T("kanal fayli sanasi kelajakda"));
            // teskari almashtirish himoyasi: seq avval qabul qilingandan
            // orqaga QAYTMAYDI.
            if (d.Seq < minSeq) throw new ChannelError(L.T("kanal fayli avval olingandan eski"));

            var latest = pay.Obj("latest");
            if (latest != null) {
                var v = latest.Str("version");
                // The version is kept even when the archive fields below are invalid. In that case
                // LatestFile, LatestSha256 and LatestSize stay unset and the update can be shown
                // but not located.
                if (v != null && VersionRx.IsMatch(v)) {
                    d.LatestVersion = v;
                    d.LatestDate = latest.Str("date");
                    var file = latest.Str("file");
                    var sha = (latest.Str("sha256") ?? "").ToLowerInvariant();
                    var size = latest.Num("size");
                    if (file != null && FileRx.IsMatch(file) && HexRx.IsMatch(sha) && size.HasValue
                        && size.Value > 0 && size.Value <= MaxZipBytes && size.Value == Math.Floor(size.Value)) {
                        d.LatestFile = file; d.LatestSha256 = sha; d.LatestSize = (long)size.Value;
                    }
                }
            }
            d.Services = pay.Obj("services");
            d.Notice = pay.Obj("notice");
            var rv = pay.Arr("revoked");
            // Non-string entries in the array are silently dropped.
            if (rv != null) d.Revoked.AddRange(rv.OfType<string>());
            return d;
        }

        // ---- kesh va fon tekshiruvi ----

        private static string CachePath { get { return Path.Combine(Store.Home, "channel.json"); } }
        /// <summary>
        /// Parsed result of the cache file, reused while memoStamp still matches the file on disk.
        /// </summary>
        private static ChannelData memo;      // qiymat keshi - fayl o'zgarishi (mtime+hajm) bo'yicha
        private static string memoStamp;
        private static readonly object gate = new object();

        /// <summary>
        /// A missing, unreadable or malformed cache gives null rather than an exception.
        /// </summary>
        private static JObj LoadCache() {
            try { return File.Exists(CachePath) ? Json.TryParseObj(Store.ReadText(CachePath)) : null; }
            catch (Exception) { return null; }
        }
        /// <summary>Oxirgi qabul qilingan fayl; formati yoki imzosi noto'g'ri
        /// yoki muddati o'tgan bo'lsa - null. Fayl diskda o'zgargan bo'lsa
        /// qayta tahlil qilinadi.</summary>
        public static ChannelData Current {
            get {
                if (!Active) return null;
                string stamp;
                lock (gate) {
                    try {
                        var fi = new FileInfo(CachePath);
                        // The key list is part of the stamp, so changing the test key forces a
                        // re-parse even when the file is unchanged.
                        stamp = fi.Exists ? fi.LastWriteTimeUtc.Ticks + "|" + fi.Length + "|" + string.Join(",", Keys) : null;
                    } catch (Exception) { stamp = null; }
                    // The cache file has vanished or cannot be read, so the memo is dropped.
                    if (stamp == null) { memo = null; memoStamp = null; return null; }
                    if (stamp != memoStamp) {
                        memoStamp = stamp;
                        // minSeq 0 skips the rollback check, because this file is the one already
                        // accepted. On failure the stamp is still stored, so a bad file is not
                        // re-parsed until it changes.
                        try { memo = Parse(Store.ReadText(CachePath), Keys, DateTime.UtcNow, 0); }
                        catch (Exception) { memo = null; }
                    }
                    // Expiry is rechecked on each read, because a memo parsed earlier can outlive
                    // its Expires time.
                    return (memo != null && memo.Expires <= DateTime.UtcNow) ? null : memo;
                }
            }
        }
        /// <summary>Oxirgi urinish vaqti - muvaffaqiyatli yoki yo'q (spamni oldini oladi).</summary>
        public static DateTime? LastChecked {
            // Read from disk on every call, with no memo.
            get { var c = LoadCache(); return c == null ? null : Ts.From(c.Str("checked")); }
        }
        public static string LastError {
            get { var c = LoadCache(); return c == null ? null : c.Str("error"); }
        }
        private static void SaveCache(JObj cache, string error) {
            // The attempt time is recorded whether or not the check succeeded, which is what
            // throttles Check.
            cache["checked"] = DateTime.UtcNow.ToString("o");
            if (error == null) cache.Remove("error"); else cache["error"] = error;
            try { Store.WriteAtomic(CachePath, Json.Write(cache, true)); }
            catch (Exception) { /* yozib bo'lmadi - eski kesh qoladi */ }
            // Clearing the stamp makes the next Current re-parse the file just written.
            lock (gate) { memoStamp = null; }
        }

        /// <summary>Yangilik tekshiradi (fon; ulanish yo'q bo'lsa jim).
        /// Xato qaytaradi yoki null.</summary>
        public static string Check(bool force) {
            if (!Active) return null;
            var filePath = Env(FileEnv);
            // An environment file is read even when offline, since it needs no network.
            if (filePath == null && Store.Offline) return null; // offline - tekshirmaymiz
            var ccache = LoadCache() ?? new JObj();
            var last = Ts.From(ccache.Str("checked"));
            if (!force && last.HasValue
                && Math.Abs((DateTime.Now - last.Value).TotalHours) < (ccache.Str("error") != null ? RetryHours : CheckHours))
                return null;

            var cur = Current;
            // A new file must have a seq at least as high as the accepted one, and 0 means any
            // seq.
            int curSeq = cur == null ? 0 : cur.Seq;
            string err = null;
            var sources = filePath != null ? new[] { filePath } : Brand.ChannelUrls;
            // Sources are tried in order and the first that passes Parse wins; err keeps only the
            // last failure.
            foreach (var src in sources) {
                try {
                    string text = filePath != null
                        ? File.ReadAllText(src, Encoding.UTF8)
                        : Http.Get(src, null, 10000);
                    Parse(text, Keys, DateTime.UtcNow, curSeq);
                    // Parse already succeeded, so doc is not null here. Only payload and sig are
                    // kept, and they are re-verified on every load.
                    var doc = Json.TryParseObj(text);
                    var keep = new JObj();
                    keep["payload"] = doc.Str("payload");
                    keep["sig"] = doc.Str("sig");
                    SaveCache(keep, null);
                    return null;
                } catch (Exception ex) { err = ex.Message; }
            }
            // Re-saving the old cache keeps the last accepted file in force and only adds the
            // error and check time. The fallback message covers an empty source list.
            SaveCache(ccache, err ?? L.T("kanal manzili berilmagan"));
            return err;
        }

        // ---- faylning ta'siri (fayl esa) ----

        public static bool ServiceEnabled(string pid) {
            var cur = Current;
            var s = cur == null || cur.Services == null ? null : cur.Services.Obj(pid);
            // An unknown service, or one without "enabled", counts as enabled.
            return s == null || s.Bool("enabled", true);
        }
        /// <summary>So'rov oralig'i: server bu servisga eng past oraliqni
        /// qo'yishi mumkin - natija hech qachon builtin'dan PAST BO'LMAYDI
        /// (server ozodroq qila olmaydi) va <see cref="MaxIntervalSec"/>
        /// dan oshmaydi.</summary>
        public static int MinIntervalSec(string pid, int builtin) {
            var cur = Current;
            var s = cur == null || cur.Services == null ? null : cur.Services.Obj(pid);
            var v = s == null ? null : s.Num("minIntervalSec");
            // The server can only lengthen the interval. For example, with builtin 300: 60 gives
            // 300, 600 gives 600, and 200000 is capped at 86400. A fractional value is truncated
            // by the cast.
            if (!v.HasValue || v.Value <= builtin) return builtin;
            return (int)Math.Min(v.Value, MaxIntervalSec);
        }
        public static string DisabledNote(string title) {
            return L.F("{0}: server so'rovi ishlab chiquvchi xabari bilan vaqtincha to'xtatilgan - limitlar mahalliy ma'lumotdan olinadi.", title);
        }
        /// <summary>Yangi versiya: avto-yangilanish yo'q - bu
        /// SUHBATSIZ yuklash degani, taqdim etilmaydi. Yuklashni xohlagan
        /// foydalanuvchi qilsin.</summary>
        public static string NewVersion {
            get {
                // paketlangan o'rnatmada yangi versiya ko'rsatilmaydi
                if (Sys.Packaged) return null;
                var cur = Current;
                if (cur == null || cur.LatestVersion == null) return null;
                // Returns the advertised version only when it is newer than this program's
                // version; an unparsable string gives null.
                try { return new Version(cur.LatestVersion) > new Version(AppVersion.Number) ? cur.LatestVersion : null; }
                catch (Exception) { return null; }
            }
        }
        /// <summary>Ko'rsatiladigan xabar [id, matn] yoki null (muddati o'tgan bo'lsa jim).</summary>
        public static string[] Notice {
            get {
                var cur = Current;
                var n = cur == null ? null : cur.Notice;
                // A notice needs an id, which is returned alongside the text so the caller can
                // tell notices apart.
                if (n == null || string.IsNullOrEmpty(n.Str("id"))) return null;
                var until = Ts.From(n.Str("until"));
                if (until.HasValue && until.Value <= DateTime.Now) return null;
                var txt = n.Obj("text");
                // Uses the current UI language, falling back to English; with neither present, no
                // notice is shown.
                var msg = txt == null ? null : (txt.Str(L.Lang) ?? txt.Str("en"));
                if (string.IsNullOrEmpty(msg)) return null;
                // Long text is cut to 400 characters.
                if (msg.Length > 400) msg = msg.Substring(0, 400);
                return new[] { n.Str("id"), msg };
            }
        }

        /// <summary>Yangilanish fayli manzillari: har bir kanal manzili
        /// yonida (faqat https). Muhit fayli - yagona.</summary>
        internal static List<string> FileSources(string file) {
            var sources = new List<string>();
            // The name must pass FileRx, so it cannot carry a path or scheme; an invalid name
            // gives an empty list.
            if (file == null || !FileRx.IsMatch(file)) return sources;
            var es = Env(FileEnv);
            if (es != null) {
                // In test mode the archive is expected next to the environment channel file, and
                // that is the only source.
                sources.Add(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(es)), file));
                return sources;
            }
            foreach (var url in Brand.ChannelUrls) {
                try {
                    // Relative resolution replaces the last path segment, so a channel at
                    // .../dir/channel.json gives .../dir/name.zip. Non-https results and malformed
                    // URLs are skipped.
                    var combined = new Uri(new Uri(url), file);
                    if (combined.Scheme == Uri.UriSchemeHttps) sources.Add(combined.AbsoluteUri);
                } catch (Exception) { }
            }
            return sources;
        }
        public static bool Revoked(string keyId) {
            var cur = Current;
            // Needs an exact, case-sensitive match against the accepted file's list; with no file,
            // nothing is revoked.
            return cur != null && keyId != null && cur.Revoked.Contains(keyId);
        }

        // ---- Sozlamalar/Haqida uchun holat matni ----
        public static string Describe() {
            // Checks come in the same order Active applies: configuration first, then the user
            // setting, then the state of the cache.
            if (!Configured) return L.T("Kanal (yangilanish va xizmat xabarlari): sozlanmagan - hech narsa yuklanmaydi.");
            if (!Allowed) return L.T("Kanal (yangilanish va xizmat xabarlari): sozlamada o'chirilgan.");
            var cur = Current;
            var err = LastError;
            var msg = cur == null
                ? L.T("Kanal: qabul qilingan fayl yo'q - ichki standartlar ishlaydi.")
                : L.F("Kanal: fayl #{0}, {1} gacha amal qiladi.", cur.Seq, cur.Expires.ToLocalTime().ToString("yyyy-MM-dd"));
            if (err != null) msg += " " + L.F("Oxirgi tekshiruv xatosi: {0}.", err);
            return msg;
        }
    }
}
