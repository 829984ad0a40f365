/*
 * Names the gated features by short string id, so other code can check or store a feature through
 * these constants instead of repeating the literals.
 */
using System; using System.Collections.Generic; using System.Diagnostics; using System.Drawing; using System.Drawing.Drawing2D; using System.IO; using System.Linq; using System.Reflection; using System.Runtime.InteropServices; using System.Security.Cryptography; using System.Text; using System.Threading; using System.Threading.Tasks; using System.Windows.Forms; using System.Xml; using System.Xml.Serialization; using System.IO.Compression; using Win = System.Windows; using WF = System.Windows.Forms; using MarkdownViewer;
namespace AISwitch {
	// MARK: - Feature flags: the ids of the gated features.
	internal static class Feature {
		/// <summary>
		/// Ids are compared as plain strings, so each new id must differ from every existing one or
		/// the two features become indistinguishable.
		/// </summary>
		public const string Accounts = "accounts", InactiveLimits = "inactive", Web = "web", Labels = "labels", Contexts = "contexts",
			AutoSwitch = "autoswitch", HistoryFull = "history", WidgetStyles = "widget", Monitor = "monitor";
	}
}
