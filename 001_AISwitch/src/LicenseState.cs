/*
 * Lists the two licence states the app tells apart.
 */
using System; using System.Collections.Generic; using System.Diagnostics; using System.Drawing; using System.Drawing.Drawing2D; using System.IO; using System.Linq; using System.Reflection; using System.Runtime.InteropServices; using System.Security.Cryptography; using System.Text; using System.Threading; using System.Threading.Tasks; using System.Windows.Forms; using System.Xml; using System.Xml.Serialization; using System.IO.Compression; using Win = System.Windows; using WF = System.Windows.Forms; using MarkdownViewer;
namespace AISwitch {
	/// <summary>
	/// Licensed is the first member, so it is the enum's default value, zero, for any field that is
	/// never set.
	/// </summary>
	internal enum LicenseState { Licensed, Unlicensed }
}
