/*
 * Holds one context: its name, the folders it covers, the account chosen for each service and the
 * git author name and email. It is a plain data holder with no behaviour of its own.
 */
using System.Collections.Generic;

namespace AISwitch {
    /// <summary>Kontekst: nom, papkalar, har bir xizmat uchun hisob
    /// (Claude/Codex/GitHub) va git identiteti (nom + email).</summary>
    internal class ContextItem {
        public string Name;
        /// <summary>
        /// Starts empty, so it is never null unless replaced.
        /// </summary>
        public List<string> Folders = new List<string>();
        public string Claude;      // Claude hisobi
        public string Codex;       // Codex hisobi
        public string Gh;          // GitHub hisobi
        public string GitName;     // git muallifi
        public string GitEmail;
        public bool Isolated;
    }
}
