/*
 * Declares what a status view must handle: showing an AppStatus snapshot, busy and refreshing
 * indicators, syncing its toggles and taking a new theme.
 */
using System; using System.Collections.Generic; using System.Diagnostics; using System.Drawing; using System.Drawing.Drawing2D; using System.IO; using System.Linq; using System.Reflection; using System.Runtime.InteropServices; using System.Security.Cryptography; using System.Text; using System.Threading; using System.Threading.Tasks; using System.Windows.Forms; using System.Xml; using System.Xml.Serialization; using System.IO.Compression; using Win = System.Windows; using WF = System.Windows.Forms;
namespace AISwitch {
	// MARK: - IStatusView: the contract for a view that shows app state.
	internal interface IStatusView {
		/// <summary>
		/// Receives the whole status snapshot each time, not single changes.
		/// </summary>
		void ShowStatus(AppStatus st);
		/// <summary>
		/// Besides the on/off flag, takes a target and a text to show with it.
		/// </summary>
		void SetBusy(bool on, string target, string text);
		void SetRefreshing(bool on);
		void SyncToggles();
		void ApplyTheme(Theme t);
	}
}
