/*
 * Forecast predicts from an account's stored history whether a usage window will run out before it
 * resets. Of gathers history points in a recent window and adds the live reading. It drops
 * everything before the last large drop, fits a least-squares line and compares the projected
 * exhaustion time with the reset time. Missing, stale or too-short data leaves Status Unknown.
 * Code and Text turn a result into a key or a sentence.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace AISwitch
{
	/// <summary>Limit tugash bashorati natijasi</summary>
	internal class FcResult
	{
		public string Kind;
		public FcStatus Status;
		public DateTime? ExhaustAt;
		public DateTime? ResetsAt;
		/// <summary>
		/// Percent per hour, rounded to one decimal place.
		/// </summary>
		public double? Rate;
		public double? Current;
		/// <summary>Bashorat qiladigan narsa bormi (o'lchov yetarli va tugash ehtimoli bor)</summary>
		public bool WillExhaust { get { return Status == FcStatus.WillExhaust && ExhaustAt.HasValue; } }
	}

	/// <summary>Limit tugash bashorati. Faqat mahalliy tarixdan, tashqi hech narsa chaqirmaydi.
	/// Tarix yetarli bo'lmaganda yoki shart bajarilmasa - <c>Unknown</c>.</summary>
	internal static class Forecast
	{
		public static FcResult Of(Account a, string kind) { return Of(a, kind, DateTime.Now); }
		public static FcResult Of(Account a, string kind, DateTime now)
		{
			var r = new FcResult { Kind = kind, Status = FcStatus.Unknown };
			// Every early return below leaves Status at Unknown.
			if (a == null || a.Usage == null) return r;
			var w = a.Usage.Find(kind);
			if (w == null || !w.Pct.HasValue) return r;
			r.ResetsAt = w.ResetsAt;
			// reset o'tib ketgan: oldingi davr yakunlangan - yangi boshlanmagan
			if (w.ResetsAt.HasValue && w.ResetsAt.Value <= now) return r;
			double cur = w.Pct.Value;
			r.Current = cur;
			if (cur >= 100) return r;   // limit tugagan
			// Only "session" uses the 5-hour settings; any other kind uses the weekly values.
			bool five = kind == "session";
			TimeSpan fullLen = five ? TimeSpan.FromHours(5) : TimeSpan.FromDays(7);
			TimeSpan window = five ? TimeSpan.FromMinutes(90) : TimeSpan.FromHours(24);
			TimeSpan maxAge = five ? TimeSpan.FromMinutes(45) : TimeSpan.FromHours(6);
			DateTime from = now - window;
			// The start is clamped to the start of the current period. For example, with a session
			// reset at 18:00 the period starts at 13:00; at now=14:00 the start moves from 12:30
			// to 13:00.
			if (w.ResetsAt.HasValue && w.ResetsAt.Value - fullLen > from) from = w.ResetsAt.Value - fullLen;
			DateTime to = now.AddMinutes(1);
			var pts = new List<KeyValuePair<DateTime, double>>();
			if (a.History != null)
			{
				foreach (var p in a.History)
				{
					double? hv = five ? p.S : p.W;
					if (!hv.HasValue) continue;
					if (p.T < from || p.T > to) continue;
					pts.Add(new KeyValuePair<DateTime, double>(p.T, hv.Value));
				}
			}
			// joriy o'lchov davrda bo'lsa va aynan shu nuqta saqlanmagan bo'lsa - oxirgi nuqta sifatida
			DateTime liveAt = a.Usage.T ?? now;
			// The live reading is added only when it falls in range and no stored point lies
			// within 30 seconds of it.
			if (liveAt >= from && liveAt <= to && !pts.Any(p => Math.Abs((p.Key - liveAt).TotalSeconds) < 30))
				pts.Add(new KeyValuePair<DateTime, double>(liveAt, cur));
			pts = pts.OrderBy(p => p.Key).ToList();
			// reset: ko'rsatkich kamayishi 5 dan katta bo'lsa, faqat undan keyingi nuqtalar olinadi
			int cut = 0;
			// Only points after the last drop of more than 5 are kept. For example, 80, 90, 3, 8
			// gives cut=2, keeping 3 and 8.
			for (int i = 1; i < pts.Count; i++)
			{
				var cv = pts[i].Value;
				var pr = pts[i - 1];
				if (cv < pr.Value - 5) cut = i;
			}
			if (cut > 0) pts = pts.Skip(cut).ToList();
			if (pts.Count < 2) return r;   // yetarli nuqta yo'q - Unknown
			var first = pts[0].Key;
			var last = pts[pts.Count - 1].Key;
			// The span must be at least 20 minutes, and the last point no older than maxAge (45
			// minutes for a session, 6 hours otherwise).
			if ((last - first).TotalMinutes < 20 || now - last > maxAge) return r;   // span yetarli emas / oxirgi o'lchov eski
			// least-squares: x - soat, y - foiz
			double n = pts.Count, sx = 0, sy = 0, sxx = 0, sxy = 0;
			foreach (var p in pts)
			{
				double x = (p.Key - first).TotalHours;
				double y = p.Value;
				sx += x; sy += y; sxx += x * x; sxy += x * y;
			}
			double den = n * sxx - sx * sx;
			// The denominator is zero when all x values are equal.
			if (Math.Abs(den) < 1e-9) return r;
			double rate = (n * sxy - sx * sy) / den;   // foiz / soat
			r.Rate = Math.Round(rate, 1);
			// tezlik chegarasidan past - tiklanishgacha yetadi
			if (rate < (five ? 0.5 : 0.05)) { r.Status = FcStatus.LastsUntilReset; return r; }
			// For example, cur=60 at rate 10 %/h gives 4 hours, well under 4×5 hours, so ExhaustAt
			// is now+4h. With the reset 3 hours away, the status is LastsUntilReset.
			double hours = (100 - cur) / rate;
			if (hours > fullLen.TotalHours * 4) { r.Status = FcStatus.LastsUntilReset; return r; }
			var dt = now.AddHours(hours);
			r.ExhaustAt = dt;
			// With no known reset time, one full period from now is assumed.
			var rst = w.ResetsAt ?? now + fullLen;
			r.Status = dt < rst ? FcStatus.WillExhaust : FcStatus.LastsUntilReset;
			return r;
		}

		/// <summary>Karta uchun izoh kaliti</summary>
		public static string Code(FcStatus s)
		{
			switch (s)
			{
				case FcStatus.WillExhaust: return "willExhaust";
				case FcStatus.LastsUntilReset: return "lastsUntilReset";
				default: return "unknown";
			}
		}

		/// <summary>Bashorat matni (gap boshi uchun).</summary>
		public static string Text(FcResult r)
		{
			if (r == null) return null;
			if (r.WillExhaust) return L.F("Shu tezlikda ~{0} da tugaydi", Fmt.Time(r.ExhaustAt));
			if (r.Status == FcStatus.LastsUntilReset) return L.T("Tiklanishgacha yetadi");
			return null;
		}

		/// <summary>Gap o'rtasida ishlatiladigan ko'rinish (pastki harf).</summary>
		public static string TextLower(FcResult r)
		{
			if (r == null) return null;
			if (r.WillExhaust) return L.F("shu tezlikda ~{0} da tugaydi", Fmt.Time(r.ExhaustAt));
			if (r.Status == FcStatus.LastsUntilReset) return L.T("tiklanishgacha yetadi");
			return null;
		}
	}
}
