/*
 * Defines string keys naming each premium feature, plus a two-value licence state; the keys are
 * plain constants, so callers compare them as ordinary strings.
 */
namespace AISwitch {
    // Every premium feature, in one place.
    internal static class Feature {
        public const string Accounts        = "accounts";
        public const string InactiveLimits  = "inactive";
        public const string Web             = "web";
        public const string Labels          = "labels";
        public const string Contexts        = "contexts";
        public const string AutoSwitch      = "autoswitch";
        public const string HistoryFull     = "history";
        public const string WidgetStyles    = "widget";
        public const string Monitor         = "monitor";
    }

    // Whether this install is unlocked.
    internal enum LicenseState {
        /// <summary>
        /// Licensed is the first member, so it is the enum's default value.
        /// </summary>
        Licensed,
        Unlicensed
    }

}
