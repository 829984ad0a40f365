/*
 * Defines the data shapes passed between the usage readers, the switcher and the window.
 * Rate-limit windows make up a Usage, accounts and limit events make up a ProviderStatus, and
 * providers and journal events make up an AppStatus. SwitchResult carries the outcome and messages
 * of one switch. Ts turns the mixed date formats found in that data, epoch seconds, epoch
 * milliseconds or ISO 8601, into DateTime values and back into ISO strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AISwitch
{
    /// <summary>One reading of one rate-limit window.</summary>
    internal class Win
    {
        public string Kind;            // "session" | "week" | "weekOpus" | ...
        public string Label;
        public double? Pct;            // 0...100
        public DateTime? ResetsAt;
        public double? Allowance;
        /// <summary>
        /// Set when this reading is not fresh. Nothing in these shapes sets it.
        /// </summary>
        public bool Stale;
    }

    /// <summary>A usage snapshot for one account, newest information only.</summary>
    internal class Usage
    {
        public string Source;
        public DateTime? T;
        public List<Win> Windows = new List<Win>();
        /// <summary>
        /// Returns the first window of the given kind, or null when there is none.
        /// </summary>
        public Win Find(string kind) { return Windows.FirstOrDefault(w => w.Kind == kind); }
    }

    /// <summary>One account as the UI sees it.</summary>
    internal class Account
    {
        public string Provider;
        public string Name;
        public string Email;
        public bool Active;
        public DateTime? LoginExp;     // access-token expiry, as claimed
        public Usage Usage;
        public string Plan;            // plan key for the progress curve
        public bool ReadOnly;          // credentials kept in the provider's own store
        public string Slot;            // where the saved credentials live (shown in the UI)
        public string Service;         // Windows Credential Manager service (Holat row)
        public string Url;
        public string Where;           // where the provider keeps its own credentials
        public string Link;            // where the account page lives
        public string LinkTitle;       // its caption
        public string Alias;           // user label, if any
        public string Color;

        /// <summary>For display: the alias, else the name.</summary>
        public string Display { get { return string.IsNullOrEmpty(Alias) ? Name : Alias; } }

        /// <summary>Full label for the menu.</summary>
        public string Full { get { return string.IsNullOrEmpty(Alias) ? Name : Alias + " (" + Name + ")"; } }

        /// <summary>
        /// A short label standing in for an account: the alias's first letter
        /// or digit, else a name of up to three characters as it is, else the
        /// name's first letter in capitals.
        /// </summary>
        public string Initial
        {
            get
            {
                // Examples: alias "#team" gives "T". Alias "--" has no letter or digit, so its
                // first character "-" is returned. Name "ab" stays "ab", name "alice" gives "A",
                // and a null name gives "?".
                if (!string.IsNullOrEmpty(Alias))
                {
                    foreach (char ch in Alias)
                        if (char.IsLetterOrDigit(ch)) return char.ToUpperInvariant(ch).ToString();
                    return Alias.Substring(0, 1);
                }
                string n = Name ?? "?";
                return n.Length <= 3 ? n : n.Substring(0, 1).ToUpperInvariant();
            }
        }

        /// <summary>Samples for the consumption graph, oldest first.</summary>
        public List<HistPoint> History = new List<HistPoint>();
    }

    /// <summary>The last recorded limit hit for a provider.</summary>
    internal class LimitEvent
    {
        public string Provider;
        public DateTime? Time;
        public string Account;
        public string Email;
        public string Entry;
        public string Cwd;
        public string SessionId;
        public string Message;
        /// <summary>
        /// Empty unless this event led to an automatic switch.
        /// </summary>
        public string AutoFrom;        // filled in when this event triggered a switch
        public string AutoTo;
        public string AutoNote;
        public bool Quiet;
    }

    /// <summary>Everything the window needs to draw one provider group.</summary>
    internal class ProviderStatus
    {
        public string Id;
        public string Title;
        public string Subtitle;
        public string Error;           // set if this provider could not be read at all
        public string Active;          // account name of the identity in use, if any
        public string ActiveBy;        // "config" | "credentials"
        public string LiveEmail;
        public int Terminal;
        public int VsCode;
        public bool Mismatch;          // the desktop app runs a different account
        public string DesktopAccount;
        public DateTime? DesktopT;
        public LimitEvent Last;
        public int Desktop;
        public string SessionHint;     // shown by the hot switch, if any
        public string AfterSwitchHint; // shown after every switch, if any
        public DateTime? SwitchedAt;

        /// <summary>
        /// The order of this list sets the rotation order that NextName follows.
        /// </summary>
        public List<Account> Accounts = new List<Account>();
        public List<string> EnvOverrides = new List<string>();
        public bool CanSwitch = true;
        public List<string> Warnings = new List<string>();
        public bool Ok = true;

        /// <summary>
        /// The first account marked active, or null when none is.
        /// </summary>
        public Account ActiveAccount { get { return Accounts.FirstOrDefault(a => a.Active); } }

        /// <summary>The account that comes after the active one, for one-click switching.</summary>
        public string NextName()
        {
            // A provider with fewer than two accounts has nothing to switch to.
            if (Accounts.Count < 2) return null;
            int idx = Accounts.FindIndex(a => a.Active);
            // Example: with three accounts and the active one at index 2, (2+1) % 3 = 0 wraps to
            // the first account. When none is active, FindIndex returns -1, so the first account
            // is picked.
            return Accounts[(idx + 1) % Accounts.Count].Name;
        }
    }

    /// <summary>All providers, plus the recent events.</summary>
    internal class AppStatus
    {
        public string Error;
        public List<ProviderStatus> Providers = new List<ProviderStatus>();
        public List<JournalEntry> Events = new List<JournalEntry>();
        public bool Ok = true;

        /// <summary>
        /// Returns the first provider with a matching id, or null.
        /// </summary>
        public ProviderStatus Find(string id) { return Providers.FirstOrDefault(p => p.Id == id); }
    }

    /// <summary>Result of a switch, in the same prose the UI shows.</summary>
    internal class SwitchResult
    {
        public string Provider;
        public string From;
        public string To;
        public string Email;
        /// <summary>
        /// Set when the requested account was already in use.
        /// </summary>
        public bool AlreadyActive;
        public int Terminal;
        public int VsCode;
        public bool CanResume;
        public List<string> Notes = new List<string>();
        public List<string> Warnings = new List<string>();
        public List<string> NextSteps = new List<string>();
    }

    /// <summary>
    /// Dates are sometimes epoch seconds, sometimes epoch milliseconds and
    /// sometimes ISO 8601. Accept all of them.
    /// </summary>
    internal static class Ts
    {
        public static DateTime? From(object v)
        {
            if (v == null) return null;
            string s = v as string;
            if (s != null)
            {
                if (s.Length == 0) return null;
                // Round-trip parse: a string with a zone comes back as local
                // time, like the epoch parses below; one without a zone is
                // kept as written.
                DateTime parsed;
                // InvariantCulture is used so the parse does not depend on the user's regional
                // settings.
                if (DateTime.TryParse(s, System.Globalization.CultureInfo.InvariantCulture,
                        System.Globalization.DateTimeStyles.RoundtripKind, out parsed))
                    return parsed.Kind == DateTimeKind.Unspecified ? parsed : parsed.ToLocalTime();
                double sn;
                if (double.TryParse(s, System.Globalization.NumberStyles.Float,
                        System.Globalization.CultureInfo.InvariantCulture, out sn))
                    return FromNum(sn);
                return null;
            }
            try { return FromNum(Convert.ToDouble(v, System.Globalization.CultureInfo.InvariantCulture)); }
            catch { return null; }
        }

        public static DateTime? FromNum(double n)
        {
            // Zero and negative values count as missing.
            if (n <= 0) return null;
            try
            {
                // Values above 1e11 are read as milliseconds. For example, 1.5e9 is read as
                // seconds and 1.5e12 as milliseconds. Any fraction is cut off by the long cast,
                // and values outside the range DateTimeOffset can hold are caught and give null.
                if (n > 1e11) return DateTimeOffset.FromUnixTimeMilliseconds((long)n).LocalDateTime;
                return DateTimeOffset.FromUnixTimeSeconds((long)n).LocalDateTime;
            }
            catch { return null; }
        }

        public static double NowMs { get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); } }

        /// <summary>
        /// ISO 8601 with an explicit zone, so a journal read on another day (or in a
        /// browser) does not silently guess which zone the time was in.
        /// </summary>
        public static string Iso(DateTime? d) { return d == null ? null : d.Value.ToString("o"); }
    }
}
