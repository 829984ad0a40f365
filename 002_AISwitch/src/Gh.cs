/*
 * Gh wraps the gh executable to list logged-in GitHub accounts, read a token and switch the active
 * account. Every call goes through Run, which starts one process with no window and a 20-second
 * limit. Accounts caches the parsed auth status output for 60 seconds under a lock, and Switch
 * clears that cache. Logins are checked against LoginRx before they are passed as arguments.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;

namespace AISwitch
{
	internal class GhAccount
	{
		public string Login;
		public bool Active;
	}

	/// <summary>Copilot shaxslarini gh CLI orqali o'qish va almashtirish. Auth oqimini boshqarmaymiz -
	/// gh o'zining keshida saqlaydi, biz faqat ro'yxat va almashtirish.
	/// Sandbox: AI_SWITCH_GH_EXE.</summary>
	internal static class Gh
	{
		/// <summary>gh buyruqlari uchun GitHub hosti.</summary>
		public const string Host = "github.com";

		/// <summary>
		/// LoginRx needs a letter or digit first, then up to 38 letters, digits or hyphens, so 39
		/// characters at most.
		/// </summary>
		public static bool ValidLogin(string s) { return s != null && LoginRx.IsMatch(s); }

		public static string Exe
		{
			get
			{
				// When sandboxed, only the path from the environment variable is used, with no
				// PATH search. A missing file gives null.
				if (Sys.Sandboxed)
				{
					var p = Environment.GetEnvironmentVariable("AI_SWITCH_GH_EXE");
					return !string.IsNullOrEmpty(p) && System.IO.File.Exists(p) ? p : null;
				}
				return Sys.Which("gh.exe");
			}
		}

		/// <summary>gh'ni ishga tushirish. Muvaffaqiyatli, agar <c>err</c> <c>null</c> bo'lsa
		/// (shu jumladan bo'sh stdout).</summary>
		public static bool Run(string[] args, out string stdout, out string stderr, out string err)
		{
			stdout = null; stderr = null; err = null;
			var exe = Exe;
			if (exe == null) { err = L.T("gh topilmadi (GitHub CLI o'rnatilmagan)"); return false; }
			try
			{
				var psi = new ProcessStartInfo(exe, string.Join(" ", args.Select(Sys.Quote)))
				{
					UseShellExecute = false, CreateNoWindow = true, RedirectStandardError = true, RedirectStandardOutput = true,
					StandardErrorEncoding = Encoding.UTF8, StandardOutputEncoding = Encoding.UTF8
				};
				// These are removed so gh answers from its own stored logins, not from a token
				// inherited from this process's environment.
				psi.EnvironmentVariables.Remove("GH_TOKEN");
				psi.EnvironmentVariables.Remove("GITHUB_TOKEN");
				// prompt hech qachon osilib qolmasligi uchun
				psi.EnvironmentVariables["GH_PROMPT_DISABLED"] = "1";
				using (var p = Process.Start(psi))
				{
					// Stderr and stdout are both read asynchronously while the process is awaited,
					// so neither pipe fills up and blocks the child process.
					var et = p.StandardError.ReadToEndAsync();
					var ot = p.StandardOutput.ReadToEndAsync();
					if (!p.WaitForExit(20000))
					{
						try { p.Kill(); } catch { }
						err = L.T("javob bermadi");
						return false;
					}
					stdout = ot.Result ?? "";
					stderr = et.Result ?? "";
					if (p.ExitCode == 0) return true;
					var es = stderr.Trim();
					// The error is the trimmed stderr cut to 200 characters, or the exit code when
					// stderr is empty.
					err = es.Length > 200 ? es.Substring(0, 200) : es.Length > 0 ? es : L.F("chiqish kodi {0}", p.ExitCode);
					return false;
				}
			}
			catch (Exception ex) { err = ex.Message; return false; }
		}

		/// <summary>Ro'yxat keshini o'chiradi - keyingi o'qish yangi holatni ko'rsin.</summary>
		public static void Invalidate() { lock (gate) { cached = null; } }

		/// <summary>Shaxslar ro'yxati qisqa vaqt keshlanadi - har bir tekshiruv tashqi jarayonga murojaat qilmasligi uchun</summary>
		public static List<GhAccount> Accounts()
		{
			// A new list is returned each time, but it holds the same GhAccount objects as the
			// cache.
			lock (gate) { if (cached != null && (DateTime.UtcNow - cachedAt).TotalSeconds < 60) return cached.ToList(); }
			var list = new List<GhAccount>();
			if (Exe != null)
			{
				string o, e, er;
				// Run's result is ignored, and both streams are parsed. If the run fails, whatever
				// text came back is parsed, possibly giving an empty list, and that list is cached
				// too.
				Run(new[] { "auth", "status", "--hostname", Host }, out o, out e, out er);
				list = ParseStatus((o ?? "") + "\n" + (e ?? ""));
			}
			lock (gate) { cached = list; cachedAt = DateTime.UtcNow; }
			return list.ToList();
		}

		/// <summary><c>gh auth status</c> stdout + stderr matnini o'qish. "Active account" qatori
		/// umuman bo'lmasa va profil bitta bo'lsa, u aktiv deb olinadi.</summary>
		public static List<GhAccount> ParseStatus(string text)
		{
			var list = new List<GhAccount>();
			GhAccount cur = null;
			bool sawActive = false;
			foreach (var line in (text ?? "").Replace("\r", "").Split('\n'))
			{
				var m = Regex.Match(line, @"Logged in to github\.com (?:account|as) ([A-Za-z0-9-]+)");
				if (m.Success)
				{
					var login = m.Groups[1].Value;
					// An invalid or duplicate login sets cur to null, so the Active line that
					// follows it is ignored.
					cur = ValidLogin(login) && !list.Any(x => string.Equals(x.Login, login, StringComparison.OrdinalIgnoreCase)) ? new GhAccount { Login = login } : null;
					if (cur != null) list.Add(cur);
					continue;
				}
				var m2 = Regex.Match(line, @"Active account:\s*(true|false)", RegexOptions.IgnoreCase);
				if (m2.Success && cur != null) { sawActive = true; cur.Active = m2.Groups[1].Value.ToLowerInvariant() == "true"; }
			}
			// A lone account with no Active line is treated as active.
			if (!sawActive && list.Count == 1) list[0].Active = true;
			return list;
		}

		/// <summary>Token faqat talab bo'yicha olinadi. Chaqiruvchi uni saqlamaydi va yozmaydi.</summary>
		public static string Token(string login, out string err)
		{
			if (!ValidLogin(login)) { err = L.F("GitHub foydalanuvchi nomi noto'g'ri: {0}", login); return null; }
			string o, e;
			if (!Run(new[] { "auth", "token", "--hostname", Host, "--user", login }, out o, out e, out err)) return null;
			var t = (o ?? "").Trim();
			// Empty output, or output containing a space, newline or tab, is rejected.
			if (t.Length == 0 || t.IndexOfAny(new[] { ' ', '\n', '\t' }) >= 0) { err = L.T("token olinmadi"); return null; }
			return t;
		}

		public static bool Switch(string login, out string err)
		{
			if (!ValidLogin(login)) { err = L.F("GitHub foydalanuvchi nomi noto'g'ri: {0}", login); return false; }
			string o, e;
			var ok = Run(new[] { "auth", "switch", "--hostname", Host, "--user", login }, out o, out e, out err);
			// The cache is cleared even when the switch failed.
			Invalidate();
			return ok;
		}

		static readonly Regex LoginRx = new Regex("^[A-Za-z0-9](?:[A-Za-z0-9-]{0,38})$");
		static List<GhAccount> cached;
		static DateTime cachedAt;
		static readonly object gate = new object();
	}
}
