/*
 * Manages a paid licence: it normalizes licence keys, talks to an activation server, verifies the
 * signed permit that server returns, and stores the key and permit in license.json under
 * Store.Home. Activate, Deactivate, Devices, Release and RefreshIfDue all send the saved or given
 * key through Call. Only activation and a successful refresh write a new permit, and only after
 * Parse has accepted it. Info and Ok read the file and check the permit again, with the result
 * cached for ten seconds. Save clears that cache, so every write shows up on the next read. A
 * build with no verification keys is never enforced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace AISwitch
{
    /// <summary>
    /// License key and machine binding for the paid build.
    ///
    /// A key (AISW-XXXXX-XXXXX-XXXXX-XXXXX) is activated on the license
    /// server, which signs a permit bound to this PC's device id. The
    /// permit is kept in license.json and verified locally; the server is
    /// asked again at most once a week.
    /// </summary>
    internal static class License
    {
        public const int Format = 1;

        /// <summary>
        /// Parse rejects any permit whose plan is not in this list, so adding a plan here also
        /// needs a PlanTitle case.
        /// </summary>
        public static readonly string[] Plans = { "lifetime" };

        /// <summary>Crockford base32: no I, L, O or U.</summary>
        private const string Alphabet = "0123456789ABCDEFGHJKMNPQRSTVWXYZ";

        /// <summary>
        /// The same bytes go to Store.Protect when the key is saved and to Store.Unprotect when it
        /// is read back, so the two must stay the same.
        /// </summary>
        private static readonly byte[] KeyEntropy = Encoding.UTF8.GetBytes("ai-switch/license-key/v1");

        /// <summary>
        /// Sixteen lowercase hex characters, the same shape KeyId produces from eight hash bytes.
        /// </summary>
        private static readonly Regex KidRx = new Regex("^[0-9a-f]{16}$");
        /// <summary>
        /// DeviceId always gives 32 lowercase hex characters, which fits this 8 to 64 range.
        /// </summary>
        private static readonly Regex DeviceRx = new Regex("^[0-9a-zA-Z_-]{8,64}$");

        /// <summary>
        /// Test hooks. While any of these three is set, Info skips its cache so that pinned results
        /// neither read nor overwrite it.
        /// </summary>
        internal static string[] KeysOverride;
        internal static string DeviceOverride;
        internal static DateTime? NowOverride;

        private static string[] Keys { get { return KeysOverride ?? Brand.LicenseKeys; } }
        private static DateTime Now { get { return NowOverride ?? DateTime.Now; } }

        private static string FilePath { get { return Path.Combine(Store.Home, "license.json"); } }

        /// <summary>A build without verification keys always unlocks.</summary>
        public static bool Enforced { get { return Keys.Length > 0; } }

        // ---------- device fingerprint ----------

        private static string device;

        /// <summary>
        /// The result is worked out once per process and kept in the device field. DeviceOverride
        /// is checked first, so it takes effect even after the id has been cached.
        /// </summary>
        public static string DeviceId
        {
            get
            {
                if (DeviceOverride != null) return DeviceOverride;
                if (device != null) return device;
                string machine = "", user = "";
                try
                {
                    // The 64-bit registry view is opened so that a 32-bit process reads the same
                    // MachineGuid as a 64-bit one.
                    using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                    using (var sub = key.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
                        machine = (sub == null ? null : sub.GetValue("MachineGuid")) as string ?? "";
                }
                catch { }
                // A part that cannot be read stays an empty string, and the id is still built from
                // what remains.
                try { user = WindowsIdentity.GetCurrent().User.Value; } catch { }
                // The result is the SHA-256 of the tagged string, cut to its first 16 bytes, which
                // gives 32 hex characters. The machine GUID is lowercased, so a change in its
                // letter case keeps the same id.
                device = Hex(Sha("ai-switch/device/v1|" + machine.ToLowerInvariant() + "|" + user), 16);
                return device;
            }
        }

        public static string DeviceName
        {
            get
            {
                string n = Environment.MachineName ?? "PC";
                // A name longer than 40 characters is cut to its first 40. A null MachineName
                // becomes "PC".
                return n.Length <= 40 ? n : n.Substring(0, 40);
            }
        }

        private static byte[] Sha(string s)
        {
            using (SHA256 h = SHA256.Create()) return h.ComputeHash(Encoding.UTF8.GetBytes(s));
        }

        private static string Hex(byte[] b, int bytes)
        {
            // Reads only the first `bytes` bytes, two lowercase hex digits each. For example, 16
            // bytes give 32 characters.
            return BitConverter.ToString(b, 0, bytes).Replace("-", "").ToLowerInvariant();
        }

        // ---------- keys ----------

        /// <summary>Normal form: 20 Crockford characters, lower ambiguity folded.</summary>
        public static string NormalizeKey(string s)
        {
            if (s == null) return null;
            // Example: " aisw-12345 abcde-fghjk-mnpqr " becomes "AISW12345ABCDEFGHJKMNPQR".
            // Dropping the prefix leaves 20 characters, and the method returns
            // "AISW-12345-ABCDE-FGHJK-MNPQR".
            string t = new string(s.ToUpperInvariant().Where(c => !char.IsWhiteSpace(c) && c != '-').ToArray());
            if (t.StartsWith("AISW")) t = t.Substring(4);
            t = t.Replace('O', '0').Replace('I', '1').Replace('L', '1');
            if (t.Length != 20 || t.Any(c => Alphabet.IndexOf(c) < 0)) return null;
            return "AISW-" + t.Substring(0, 5) + "-" + t.Substring(5, 5) + "-" + t.Substring(10, 5) + "-" + t.Substring(15, 5);
        }

        public static string KeyId(string normalized)
        {
            // The first 8 bytes of the hash of the normalized key, which gives 16 hex characters
            // in the shape KidRx expects.
            return Hex(Sha(normalized), 8);
        }

        // ---------- permit verification ----------

        /// <summary>
        /// Verifies and decodes a permit. Throws LicenseError with a
        /// user-facing message on any problem.
        /// </summary>
        internal static Permit Parse(string text, string[] keys, string dev, DateTime nowUtc)
        {
            // Checks run from cheapest to most specific: size and JSON shape first, then the
            // signature, then the payload fields, then the device binding, then the issue time.
            // Every failure becomes a LicenseError.
            if (string.IsNullOrEmpty(text) || text.Length > 16384) throw new LicenseError(L.T("ruxsatnoma formati noto'g'ri"));
            var outer = Json.TryParseObj(text);
            if (outer == null || string.IsNullOrEmpty(outer.Str("payload")) || string.IsNullOrEmpty(outer.Str("sig")))
                throw new LicenseError(L.T("ruxsatnoma formati noto'g'ri"));
            byte[] payload, sig;
            try
            {
                payload = Convert.FromBase64String(outer.Str("payload"));
                sig = Convert.FromBase64String(outer.Str("sig"));
            }
            catch { throw new LicenseError(L.T("ruxsatnoma formati noto'g'ri")); }
            // The signature is checked against every configured key before the payload is decoded,
            // so unsigned content is never read. A null key list counts as a bad signature.
            if (keys == null || !keys.Any(k => Channel.VerifySig(payload, sig, k)))
                throw new LicenseError(L.T("ruxsatnoma imzosi noto'g'ri"));

            JObj p;
            // This decoder throws on invalid UTF-8 instead of substituting characters, and the
            // catch turns that into a format error.
            try { p = Json.TryParseObj(new UTF8Encoding(false, true).GetString(payload)); }
            catch { p = null; }
            if (p == null) throw new LicenseError(L.T("ruxsatnoma formati noto'g'ri"));
            var ver = p.Num("v");
            if (ver == null || ver.Value != 1) throw new LicenseError(L.T("ruxsatnoma boshqa versiyada - ilovani yangilang"));

            var perm = new Permit
            {
                KeyId = p.Str("kid"),
                Plan = p.Str("plan"),
                Device = p.Str("device"),
                Email = p.Str("email"),
            };
            if (perm.KeyId == null || !KidRx.IsMatch(perm.KeyId) ||
                Array.IndexOf(Plans, perm.Plan) < 0 || perm.Device == null || !DeviceRx.IsMatch(perm.Device))
                throw new LicenseError(L.T("ruxsatnoma formati noto'g'ri"));
            // The device id is compared exactly and case-sensitively, so a permit copied from
            // another PC fails here even though it carries a valid signature.
            if (!string.Equals(perm.Device, dev, StringComparison.Ordinal))
                throw new LicenseError(L.T("ruxsatnoma boshqa qurilma uchun berilgan"));
            DateTime? issued = Ts.From(p.Str("issued"));
            if (issued == null) throw new LicenseError(L.T("ruxsatnoma formati noto'g'ri"));
            // A time with no zone comes back from Ts.From as Unspecified, and ToUniversalTime
            // treats it as local time.
            perm.Issued = issued.Value.ToUniversalTime();
            var seats = p.Num("seats");
            // A permit without a seats field counts as 3 seats.
            perm.Seats = seats == null ? 3 : (int)seats.Value;
            // A permit is accepted when it was issued up to two days ahead of nowUtc, which allows
            // for clock drift. One dated further ahead is rejected.
            if (perm.Issued > nowUtc.AddDays(2))
                throw new LicenseError(L.T("ruxsatnoma sanasi kelajakda"));
            return perm;
        }

        // ---------- credentials on disk ----------

        private static JObj Load()
        {
            // A missing, unreadable or non-object file gives an empty object, so callers never
            // have to handle null.
            try { return Json.TryParseObj(Store.ReadText(FilePath)) ?? new JObj(); }
            catch { return new JObj(); }
        }

        private static void Save(Action<JObj> change)
        {
            // Reading, changing and writing all happen under one named guard. Without it, two
            // processes saving at the same time could each drop the other's change.
            using (Store.Guard("License." + Store.HomeKey, 10000))
            {
                JObj j = Load();
                change(j);
                Store.WriteAtomic(FilePath, Json.Write(j, true));
            }
            // The cache is cleared so the next Info call sees the new file instead of a result
            // that is up to ten seconds old.
            lock (cacheLock) { cache = null; }
        }

        /// <summary>
        /// Removes the trial marks older builds may have left behind, in the
        /// license file and in the registry.
        /// </summary>
        public static void CleanupTrial()
        {
            // The file is rewritten only when the mark is actually present. Any error is ignored.
            try { if (Load().Str("trialStart") != null) Save(o => o.Remove("trialStart")); } catch { }
            // Sandboxed runs leave the registry alone.
            if (Sys.Sandboxed) return;
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\AISwitch", true))
                {
                    if (key == null) return;
                    if (key.GetValue("TrialStart") != null) key.DeleteValue("TrialStart", false);
                    bool empty = key.ValueCount == 0 && key.SubKeyCount == 0;
                    // The handle is closed before DeleteSubKey, because the subkey itself is still
                    // open at this point. The key is deleted only when nothing else is left in it.
                    key.Close();
                    if (empty) Registry.CurrentUser.DeleteSubKey(@"Software\AISwitch", false);
                }
            }
            catch { }
        }

        // ---------- status ----------

        private static readonly object cacheLock = new object();
        private static LicenseInfo cache;            // one disk read and permit check per ten seconds
        private static DateTime cacheAt;

        public static LicenseInfo Info
        {
            get
            {
                // The check below uses the absolute difference, so a clock set back by more than
                // ten seconds also forces a recompute.
                bool pinned = KeysOverride != null || NowOverride != null || DeviceOverride != null;
                if (!pinned)
                    lock (cacheLock)
                        if (cache != null && Math.Abs((DateTime.UtcNow - cacheAt).TotalSeconds) < 10) return cache;
                LicenseInfo i = Compute();
                if (!pinned) lock (cacheLock) { cache = i; cacheAt = DateTime.UtcNow; }
                return i;
            }
        }

        private static LicenseInfo Compute()
        {
            // Starts as Unlicensed and returns Licensed only after the stored permit passes Parse
            // and its key id is not revoked. HasKey only says that a key blob is stored; it does
            // not check whether the blob can be read.
            JObj d = Load();
            var info = new LicenseInfo
            {
                State = LicenseState.Unlicensed,
                HasKey = d.Str("key") != null,
            };
            string blob = d.Str("permit");
            // With no permit, the "dropped" marker that RefreshIfDue writes explains why:
            // "revoked" sets a problem message, and "unknown_device" sets Released so Describe can
            // suggest reactivating.
            if (blob != null)
            {
                try
                {
                    Permit p = Parse(blob, Keys, DeviceId, Now.ToUniversalTime());
                    if (Channel.Revoked(p.KeyId)) info.Problem = L.T("kalit bekor qilingan");
                    else { info.State = LicenseState.Licensed; info.Permit = p; return info; }
                }
                catch (LicenseError e) { info.Problem = e.Message; }
            }
            else if (d.Str("dropped") == "revoked") info.Problem = L.T("kalit bekor qilingan");
            else if (d.Str("dropped") == "unknown_device") info.Released = true;
            return info;
        }

        /// <summary>False once a build that enforces keys finds no licence. Never throws.</summary>
        public static bool Ok
        {
            get { return !Enforced || Info.State == LicenseState.Licensed; }
        }

        /// <summary>Whether a feature is usable. Every key here unlocks everything.</summary>
        public static bool Has(string feature)
        {
            // The feature argument is not examined, so every feature follows the overall licence
            // state.
            return Ok;
        }

        public static void Require(string feature)
        {
            // Throws only when Ok is false, so builds that are not enforced never throw here.
            if (!Ok) throw new LicenseRequired(feature);
        }

        // ---------- user-facing text ----------

        public static string PlanTitle(string plan)
        {
            switch (plan)
            {
                case "lifetime": return L.T("Umrbod");
                // An unknown plan name is shown as it is.
                default: return plan;
            }
        }

        /// <summary>One-line human description of the licence state.</summary>
        public static string Describe(LicenseInfo i)
        {
            if (!Enforced) return L.T("Litsenziya: bu yig'ishda tekshirilmaydi - hamma funksiya ochiq.");
            string s;
            switch (i.State)
            {
                case LicenseState.Licensed:
                    {
                        Permit p = i.Permit;
                        s = L.F("Litsenziya: {0}", PlanTitle(p.Plan)) + ".";
                        break;
                    }
                default:
                    s = L.T("Litsenziya yo'q: ilova litsenziya kaliti bilan ishlaydi - aiswitch license set <kalit>.");
                    break;
            }
            // The problem and release notes are added after the main sentence, so they appear
            // whatever the state is.
            if (i.Problem != null) s += " " + L.F("Ruxsatnoma ishlamayapti: {0}.", i.Problem);
            if (i.Released) s += " " + L.T("Bu kompyuter boshqa qurilmadan bo'shatilgan - qayta faollashtirish: aiswitch license activate.");
            return s;
        }

        // ---------- server conversation ----------

        private static bool UrlAllowed(string url)
        {
            // HTTPS only. The permit is signed, but the request itself still
            // carries the licence key.
            return url.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
        }

        private static string ServerMessage(string code, string fallback)
        {
            switch (code)
            {
                case "invalid_key": return L.T("Kalit topilmadi yoki noto'g'ri.");
                case "device_limit": return L.T("Kalit allaqachon barcha ruxsat etilgan qurilmalarda faol.");
                case "revoked": return L.T("Kalit bekor qilingan (pul qaytarilgan yoki bloklangan).");
                case "release_limit": return L.T("Boshqa qurilmani bo'shatish chegarasiga yetildi (30 kunda 3 marta). Yordam uchun sotuvchiga yozing.");
                case "unknown_device": return L.T("Bu qurilma kalitda topilmadi.");
                case "rate_limited": return L.T("Juda ko'p urinish - birozdan keyin qayta urinib ko'ring.");
                default: return fallback ?? L.T("Aktivatsiya serveri so'rovni rad etdi.");
            }
        }

        private static JObj Call(string path, JObj body)
        {
            // Roots are tried in configured order. Roots that are not HTTPS are skipped without a
            // request.
            if (Brand.LicenseUrls.Length == 0) throw new LicenseError(L.T("Aktivatsiya serveri manzili berilmagan."));
            string last = null;
            foreach (string root in Brand.LicenseUrls)
            {
                string url = root.TrimEnd('/') + "/" + path;
                if (!UrlAllowed(url)) continue;
                try
                {
                    JObj j = Json.TryParseObj(Http.PostJson(url, Json.Write(body, false), 15000));
                    if (j == null) throw new HttpError(0, L.T("server javobi tanilmadi"));
                    return j;
                }
                catch (HttpError e)
                {
                    // A 4xx reply is a real answer from the server, so it stops the loop at once.
                    // The server's error code is kept on the LicenseError for callers such as
                    // Activate and RefreshIfDue.
                    if (e.Code >= 400 && e.Code < 500)
                    {
                        JObj err = Json.TryParseObj(e.Body);
                        string code = err == null ? null : err.Str("error");
                        throw new LicenseError(ServerMessage(code, err == null ? null : err.Str("message")), code, err);
                    }
                    // Network failures, 5xx replies and unreadable bodies (raised as code 0 just
                    // above) move on to the next root. Only the last message is kept.
                    last = e.Message;
                }
            }
            // If no root was even tried, for example because none uses HTTPS, last is null and the
            // message falls back to the invalid-address text.
            throw new LicenseError(L.F("Aktivatsiya serveriga ulanib bo'lmadi: {0}", last ?? L.T("manzil yaroqsiz")));
        }

        private static JObj Body(string key)
        {
            var o = new JObj();
            o["key"] = key;
            o["device"] = DeviceId;
            o["name"] = DeviceName;
            o["version"] = "1.1.1";
            return o;
        }

        private static string StoredKey(JObj d)
        {
            string blob = d.Str("key");
            if (blob == null) return null;
            // A blob that Store.Unprotect cannot read is treated as no saved key.
            try { return Store.Unprotect(blob, KeyEntropy); } catch { return null; }
        }

        /// <summary>The saved key, if any.</summary>
        public static string SavedKey { get { return StoredKey(Load()); } }

        private static string Need(string key)
        {
            // A null key falls back to the saved key. A key that is given but malformed never
            // falls back and gets a format error.
            string k = NormalizeKey(key) ?? (key == null ? SavedKey : null);
            if (k == null)
                throw new LicenseError(key == null
                    ? L.T("Kalit kiritilmagan: aiswitch license set <kalit>")
                    : L.T("Kalit formati noto'g'ri (AISW-XXXXX-XXXXX-XXXXX-XXXXX)."));
            return k;
        }

        public static Permit Activate(string key)
        {
            if (!Enforced) throw new LicenseError(L.T("Litsenziya: bu yig'ishda tekshirilmaydi - hamma funksiya ochiq."));
            string k = Need(key);
            JObj j;
            try { j = Call("activate", Body(k)); }
            catch (LicenseError e)
            {
                // On device_limit the key is still saved, because Devices and Release get it
                // through Need(null). This lets the user free a slot and then retry.
                if (e.Code == "device_limit")
                    Save(o => { o["key"] = Store.Protect(k, KeyEntropy); });
                throw;
            }
            string blob = j.Str("permit");
            // The permit is verified before anything is saved, so a bad reply leaves the file
            // unchanged and the error reaches the caller.
            Permit p = Parse(blob, Keys, DeviceId, DateTime.UtcNow);
            Save(o => { o["key"] = Store.Protect(k, KeyEntropy); o["permit"] = blob; o["refreshed"] = DateTime.UtcNow.ToString("o"); o.Remove("dropped"); });
            return p;
        }

        /// <summary>Gives this machine's activation back to the server, then forgets it locally.</summary>
        public static void Deactivate()
        {
            // The server call comes first. If it throws, Forget is never reached and the local
            // credentials stay.
            string k = Need(null);
            Call("deactivate", Body(k));
            Forget();
        }

        /// <summary>Removes the credentials after the user has already given the slot back on the server.</summary>
        public static void Forget()
        {
            // Only the licence fields are removed. Any other fields in the file are kept.
            Save(o => { o.Remove("key"); o.Remove("permit"); o.Remove("refreshed"); o.Remove("dropped"); });
        }

        public static List<JObj> Devices()
        {
            JObj j = Call("devices", Body(Need(null)));
            // A missing array gives an empty list, and entries that are not objects are dropped.
            var list = j.Arr("devices") ?? new List<object>();
            return list.OfType<JObj>().ToList();
        }

        public static void Release(string target)
        {
            JObj b = Body(Need(null));
            b["target"] = target;
            Call("release", b);
        }

        /// <summary>
        /// Kept only in memory, so each new process can try once straight away.
        /// </summary>
        private static DateTime lastTry = DateTime.MinValue;

        /// <summary>
        /// Quiet revalidation. Runs at most hourly, only while a weekly
        /// check is due and a key and permit are stored. Only a server that
        /// revokes the key or no longer knows this device drops the permit.
        /// </summary>
        public static bool RefreshIfDue(bool force)
        {
            // The result is true only when the stored permit was replaced or dropped.
            if (!Enforced || Brand.LicenseUrls.Length == 0) return false;
            JObj d = Load();
            string key = StoredKey(d);
            if (key == null || d.Str("permit") == null) return false;
            Permit held = null;
            try { held = Parse(d.Str("permit"), Keys, DeviceId, DateTime.UtcNow); }
            catch { }
            DateTime? refreshed = Ts.From(d.Str("refreshed"));
            // A refresh is due when forced, when the stored permit no longer verifies, when no
            // refresh time is stored, or when more than seven days have passed.
            bool weeklyDue = force || held == null || refreshed == null ||
                (DateTime.Now - refreshed.Value).TotalDays > 7;
            if (!weeklyDue) return false;
            // Throttles attempts to one an hour unless forced. lastTry is set before the call, so
            // failed attempts count toward the throttle as well.
            if (!force && (DateTime.UtcNow - lastTry).TotalHours < 1) return false;
            lastTry = DateTime.UtcNow;
            try
            {
                JObj j = Call("refresh", Body(key));
                string blob = j.Str("permit");
                // A new permit that fails Parse throws a LicenseError, which is logged below, and
                // the old permit stays.
                Parse(blob, Keys, DeviceId, DateTime.UtcNow);
                Save(o => { o["permit"] = blob; o["refreshed"] = DateTime.UtcNow.ToString("o"); });
                return true;
            }
            catch (LicenseError e)
            {
                Store.Log("license.log", "refresh: " + (e.Code ?? "") + " " + e.Message);
                if (e.Code == "unknown_device" || e.Code == "revoked")
                {
                    // The server no longer vouches for this key. Other
                    // failures leave the stored permit as it is.
                    Save(o => { o.Remove("permit"); o.Remove("refreshed"); o["dropped"] = e.Code; });
                    return true;
                }
                // Only LicenseError is caught here. Any other exception reaches the caller.
                return false;
            }
        }

    }
}
