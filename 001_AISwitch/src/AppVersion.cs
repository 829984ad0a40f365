/*
 * Holds the app's version number and release date as compile-time constants.
 */
using System; using System.IO; using System.Collections.Generic; using System.Diagnostics; using System.Drawing; using System.Drawing.Drawing2D; using System.Linq; using System.Runtime.InteropServices; using System.Threading; using System.Threading.Tasks; using System.Windows.Forms;
namespace AISwitch {
	// MARK: - Version
	static class AppVersion {
		/// <summary>
		/// Being const, the value is copied into each place that uses it at compile time.
		/// </summary>
		public const string Number = "1.1.1";
		public const string Date = "2026-12-09";
	}
}
