/*
 * A timestamped usage sample; Forecast reads S for session and W for other kinds.
 */
using System;

namespace AISwitch
{
	/// <summary>Limit tarixi nuqtasi</summary>
	internal class HistPoint
	{
		public DateTime T;
		public double? S;
		public double? W;
		public double? M;
		public double? Mo;
	}
}
