/*
 * Holds the application's version constants and the three-way result that the forecast check
 * reports for an account's usage window.
 */
namespace AISwitch {
    // Defined once here so the rest of the codebase never carries a literal
    // version number.
    internal static class AppVersion {
        /// <summary>
        /// As a const, this value is copied into every assembly that references it when that
        /// assembly is built.
        /// </summary>
        public const string Number = "1.1.1";
        public const string Date = "2026-12-09";
        /// <summary>The four-part version stamped on this build, e.g. 1.1.1.0.</summary>
        public static readonly string Current = typeof(AppVersion).Assembly.GetName().Version.ToString();
    }

    // Outcome of the forecast check.
    internal enum FcStatus {
        Unknown,        // usage data missing or too old to judge.
        WillExhaust,    // projected to run out before the window resets.
        LastsUntilReset // fits the remaining time with margin to spare.
    }
}
