/*
 * The form every first-start page is built on (setup.cs, Flow) and the answer Setup.Show gives
 * back. The pages' buttons only store what was chosen on the form and close it; Setup.Show reads
 * the stored values after the dialog has closed.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace AISwitch {
    internal sealed class SetupForm : Form {
        /// <summary>
        /// Set by the primary button of each page; closing the form any other way leaves it false.
        /// </summary>
        public bool Accepted;
        // The consent page's server switch.
        public bool Server;
        // A language picked on the consent page; the form closes at once with it.
        public string NewLang;
        // The normalised licence key from the activation page.
        public string Key;
        // What the tools page could not apply, as "row: message" lines.
        public readonly List<string> Errors = new List<string>();

        public SetupForm(bool offscreen) { Offscreen = offscreen; }

        /// <summary>
        /// An offscreen form (for screenshots) sits at -32000,-32000 and never takes focus.
        /// </summary>
        public bool Offscreen { get; private set; }

        protected override bool ShowWithoutActivation { get { return Offscreen; } }
    }

    /// Setup.Show javobi: Lang - til tanlandi (qayta ko'rsatiladi), Key - faollashtirish kerak.
    internal sealed class SetupResult {
        public bool Accepted;
        public string Lang;
        public string Key;
    }
}
