using System; using System.Collections.Generic; using System.Diagnostics; using System.Drawing; using System.Drawing.Drawing2D; using System.IO; using System.Linq; using System.Reflection; using System.Runtime.InteropServices; using System.Security.Cryptography; using System.Text; using System.Threading; using System.Threading.Tasks; using System.Windows.Forms; using System.Xml; using System.Xml.Serialization; using System.IO.Compression; using Win = System.Windows; using WF = System.Windows.Forms; using MarkdownViewer;
namespace AISwitch {
	// MARK: - Forecast status
	internal enum FcStatus { Unknown, WillExhaust, LastsUntilReset }
}
