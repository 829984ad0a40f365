/*
 * Updates the installed tool from a release channel, checks who signed it, and declares the shared
 * base for assistant providers. Prepare tries each channel source in turn and downloads into a
 * .part file. It then checks size and SHA-256, unpacks only the known payload names into a version
 * folder, and checks each executable's version and signature. Applying the result is a separate
 * later call to Apply. Apply first copies the current payload into the previous folder and then
 * lets Place swap the files in, which is what lets Rollback restore them. Signer wraps
 * WinVerifyTrust and certificate subjects, and Provider holds the locking, undo and
 * error-reporting steps that concrete providers share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Threading;

namespace AISwitch {
// ==================== obnova.cs ====================
internal static class Updater
{
	/// <summary>
	///     Размер распакованного ограничен: явный отказ вместо полного диска.
	/// </summary>
	public const long MaxUnpacked = 160L << 20;

	/// <summary>
	/// The two executables every package must contain: Unpack fails if either is missing, and
	/// CheckFiles checks the version and signature of each.
	/// </summary>
	static readonly string[] Exes = { "AI Switch.exe", "aiswitch.exe" };
	static string Root { get { return Path.Combine(Store.Home, "update"); } }
	static string PreviousDir { get { return Path.Combine(Root, "previous"); } }
	/// <summary>
	/// The full set of names taken from a package and backed up by Apply: the executables plus the
	/// installer's documentation files. Any other archive entry is skipped.
	/// </summary>
	static string[] Payload { get { return Exes.Concat(Installer.DocFiles).ToArray(); } }

	/// <summary>
	///     Yangilanish kerakmi. Bo'lsa - o'sha takliflangan manba, bo'lmasa
	///     null: faqat kanaldagi haqiqiy yuklash fayli yuklab olinadi.
	/// </summary>
	public static UpdateOffer Offer
	{
		get
		{
			// Returns an offer only when the channel entry names a download file and Channel
			// reports a newer version. Otherwise it returns null.
			var e = Channel.Current;
			if(e == null || e.LatestFile == null || Channel.NewVersion == null) return null;
			return new UpdateOffer
			{
				Version = e.LatestVersion, Date = e.LatestDate,
				File = e.LatestFile, Size = e.LatestSize, Sha256 = e.LatestSha256,
			};
		}
	}

	/// <summary>
	///     Tayyor yuklash manbasining o'zini qo'llash mumkinmi. Portable va
	///     o'rnatilmagan nusxa buni qilolmaydi.
	/// </summary>
	public static bool CanApply { get { return !Sys.Packaged && Installer.IsInstalled; } }

	/// <summary>
	///     Yuklaydi, xeshini va manba versiyasini tekshiradi, arxiv tarkibini
	///     ochadi. Muvaffaqiyatda ochilgan papkaning yo'lini qaytaradi;
	///     bundan keyingi qo'llash alohida qadam - qaysi nusxa yasalayotgani
	///     ma'lum bo'lgandan so'ng.
	/// </summary>
	public static string Prepare(UpdateOffer o)
	{
		if(o == null) throw new UpdateError(L.T("yangi versiya yo'q"));
		Directory.CreateDirectory(Root);
		var zip = Path.Combine(Root, o.File);
		var part = zip + ".part";
		string why = null;
		var ok = false;
		// Sources are tried in order and the first complete download wins. A failed source has its
		// partial file deleted, and only the last error message is kept for the final report.
		foreach(var f in Channel.FileSources(o.File))
			try { Fetch(f, part, o.Size); ok = true; break; }
			catch(Exception ex)
			{
				why = ex.Message;
				TryDelete(part);
			}
		// When no source was listed at all, why stays null and the message says that no channel
		// address was given.
		if(!ok) throw new UpdateError(L.F("yangilanish faylini yuklab bo'lmadi: {0}", why ?? L.T("kanal manzili berilmagan")));
		var dir = Path.Combine(Root, o.Version);
		try
		{
			// Size and hash are checked before the archive is opened, so unpacking never reads
			// unverified bytes. On any failure the half-filled version folder is removed, and the
			// .part file is deleted in both outcomes.
			CheckHash(part, o.Size, o.Sha256);
			Unpack(part, dir);
			CheckFiles(dir, o.Version);
			return dir;
		}
		catch
		{
			TryDeleteDir(dir);
			throw;
		}
		finally { TryDelete(part); }
	}

	static void Fetch(string src, string dst, long size)
	{
		Stream net = null;
		WebResponse resp = null;
		try
		{
			// Only https addresses go to the network. A local path is accepted only when
			// Sys.Sandboxed is true and the file exists, and anything else is refused.
			if(src.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
			{
				var req = (HttpWebRequest)WebRequest.Create(src);
				req.UserAgent = Http.Agent;
				req.Timeout = 30000;
				req.ReadWriteTimeout = 30000;
				try { resp = req.GetResponse(); }
				catch(WebException ex)
				{
					var info = ex.Response as HttpWebResponse;
					// An HTTP error reply is reported as its status code and description, e.g.
					// "404 Not Found"; other failures keep the exception message.
					throw new UpdateError(info != null ? (int)info.StatusCode + " " + info.StatusDescription : ex.Message);
				}
				net = resp.GetResponseStream();
			}
			else if(Sys.Sandboxed && File.Exists(src))
			net = File.OpenRead(src);
			else throw new UpdateError(L.T("faqat https manzildan yuklanadi"));
			using(var fs = new FileStream(dst, FileMode.Create, FileAccess.Write, FileShare.None))
			{
				var buf = new byte[81920];
				long n = 0;
				int r;
				while((r = net.Read(buf, 0, buf.Length)) > 0)
				{
					n += r;
					// Stops as soon as the running count passes the expected size, so an oversized
					// reply is never fully written. A reply that is too short passes here and is
					// caught by the length check in CheckHash.
					if(n > size) throw new UpdateError(L.T("yangilanish fayli kutilganidan katta"));
					fs.Write(buf, 0, r);
				}
			}
		}
		finally
		{
			if(net != null) net.Dispose();
			if(resp != null) resp.Close();
		}
	}

	internal static string Sha256Hex(string path)
	{
		using(var fs = File.OpenRead(path)) using(var sha = SHA256.Create())
		return BitConverter.ToString(sha.ComputeHash(fs)).Replace("-", "").ToLowerInvariant();
	}

	internal static void CheckHash(string path, long size, string sha)
	{
		if(new FileInfo(path).Length != size) throw new UpdateError(L.T("yangilanish fayli buzilgan: hajmi mos emas"));
		// The comparison is ordinal against lowercase hex with no separators, so the channel's
		// hash must be written the same way to match.
		if(Sha256Hex(path) != sha) throw new UpdateError(L.T("yangilanish fayli buzilgan: xeshi mos emas"));
	}

	internal static void Unpack(string zip, string dir)
	{
		// The folder is emptied first because each file is opened with CreateNew, which fails if
		// the file already exists.
		TryDeleteDir(dir);
		Directory.CreateDirectory(dir);
		var root = Path.GetFullPath(dir).TrimEnd('\\') + "\\";
		var wanted = new HashSet<string>(Payload, StringComparer.OrdinalIgnoreCase);
		var had = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		long total = 0;
		ZipArchive z;
		try { z = ZipFile.OpenRead(zip); }
		catch(Exception ex) { throw new UpdateError(L.F("yangilanish fayli zip emas: {0}", ex.Message)); }
		using(z)
		{
			foreach(var e in z.Entries)
			{
				var nm = e.FullName;
				// Entry names must be plain file names: not empty, with no slash, backslash, colon
				// or "..", and no surrounding spaces. A folder-style name such as "docs/a.txt"
				// rejects the whole package rather than being skipped.
				if(nm.Length == 0 || nm.IndexOfAny(new[] { '/', '\\', ':' }) >= 0 || nm.Contains("..") || (nm.Trim() != nm))
					throw new UpdateError(L.F("yangilanish faylida ruxsat etilmagan yo'l: {0}", nm));
				// Names outside Payload are ignored. A payload name that appears twice fails, so
				// one entry cannot silently replace another.
				if(!wanted.Contains(nm)) continue;
				if(!had.Add(nm)) throw new UpdateError(L.F("yangilanish faylida takrorlangan nom: {0}", nm));
				// As a second guard, the resolved path must still start with root, which is the
				// folder path with a trailing backslash.
				var target = Path.GetFullPath(Path.Combine(dir, nm));
				if(!target.StartsWith(root, StringComparison.OrdinalIgnoreCase))
					throw new UpdateError(L.F("yangilanish faylida ruxsat etilmagan yo'l: {0}", nm));
				using(var src = e.Open()) using(var dst =
					new FileStream(target, FileMode.CreateNew, FileAccess.Write, FileShare.None))
				{
					var buf = new byte[81920];
					int r;
					while((r = src.Read(buf, 0, buf.Length)) > 0)
					{
						// The limit counts decompressed bytes across all entries together, not per
						// file. It is checked while copying, so an archive that expands hugely
						// stops at MaxUnpacked.
						total += r;
						if(total > MaxUnpacked)
							throw new UpdateError(L.T("yangilanish fayli ochilganda juda katta"));
						dst.Write(buf, 0, r);
					}
				}
			}
		}
		// Documentation files are optional; only the executables are required.
		foreach(var n in Exes)
			if(!had.Contains(n)) throw new UpdateError(L.F("yangilanish faylida {0} yo'q", n));
	}

	internal static void CheckFiles(string dir, string version)
	{
		// new Version throws on a malformed channel version string. That exception is not an
		// UpdateError and still passes through Prepare's cleanup.
		var want = new Version(version);
		foreach(var n in Exes)
		{
			var p = Path.Combine(dir, n);
			Version v;
			try { v = AssemblyName.GetAssemblyName(p).Version; }
			catch { throw new UpdateError(L.F("{0}: ilova fayli emas", n)); }
			// Only major, minor and build are compared, and revision is ignored. A two-part
			// channel version has Build -1, so "1.2" expects build 0, that is 1.2.0.
			if(v.Major != want.Major || v.Minor != want.Minor || v.Build != Math.Max(0, want.Build))
				throw new UpdateError(L.F("{0}: versiyasi {1}, kanalda {2}", n, v.ToString(3), version));
			// Compares the candidate with the same-named file in the install folder, so the
			// outcome depends on how the current copy is signed.
			var badSig = Signer.Accept(Path.Combine(Installer.InstallDir, n), p);
			if(badSig != null) throw new UpdateError(n + ": " + badSig);
		}
	}

	public static List<string> Apply(string staged)
	{
		if(!CanApply) throw new UpdateError(L.T("ilova o'rnatilmagan - yangi versiya zip'ini o'zingiz oching"));
		var dir = Installer.InstallDir;
		// The version is read before any file moves, for the result message.
		var ver = ExeVersion(Path.Combine(staged, "AI Switch.exe"));
		var prev = PreviousDir;
		// There is only one backup level: the previous folder is wiped and refilled from the
		// current install, so a second Apply replaces the earlier backup.
		TryDeleteDir(prev);
		Directory.CreateDirectory(prev);
		foreach(var n in Payload)
		{
			var p = Path.Combine(dir, n);
			// A payload file missing from the install is not backed up.
			if(File.Exists(p)) File.Copy(p, Path.Combine(prev, n), true);
		}
		Place(staged, dir);
		TryDeleteDir(staged);
		return new List<string> { L.F("Yangilandi: {0} {1}", "AI Switch", ver) };
	}

	/// <summary>
	///     Oldingi nusxa mavjudligi va versiyasi.
	/// </summary>
	public static string PreviousVersion
	{
		get
		{
			var p = Path.Combine(PreviousDir, "AI Switch.exe");
			// Both executables must be present in the backup; otherwise no rollback is offered.
			if(!File.Exists(p) || !File.Exists(Path.Combine(PreviousDir, "aiswitch.exe"))) return null;
			return ExeVersion(p);
		}
	}

	public static List<string> Rollback()
	{
		var v = PreviousVersion;
		if(v == null) throw new UpdateError(L.T("oldingi versiya saqlanmagan"));
		if(!CanApply) throw new UpdateError(L.T("ilova o'rnatilmagan - yangi versiya zip'ini o'zingiz oching"));
		Place(PreviousDir, Installer.InstallDir);
		// After restoring, the backup is removed, so Rollback works once per Apply.
		TryDeleteDir(PreviousDir);
		return new List<string> { L.F("Oldingi versiyaga qaytarildi: {0} {1}", "AI Switch", v) };
	}

	static void Place(string src, string dst)
	{
		// Running instances are stopped before the executables are swapped. Documentation copies
		// ignore failures, so a locked document never stops an update.
		Installer.StopRunning();
		Installer.SwapFiles(src, dst, Exes);
		foreach(var d in Installer.DocFiles)
			try
			{
				var s = Path.Combine(src, d);
				if(File.Exists(s)) File.Copy(s, Path.Combine(dst, d), true);
			}
			catch { }
		// The displayed version is read back from the installed executable, so it reflects the
		// file that actually landed.
		Installer.SetDisplayVersion(ExeVersion(Path.Combine(dst, "AI Switch.exe")));
	}

	static string ExeVersion(string path)
	{
		// Gives a three-part string such as "1.2.0", or "?" when the file is missing or is not an
		// assembly.
		try { return AssemblyName.GetAssemblyName(path).Version.ToString(3); }
		catch { return "?"; }
	}

	static void TryDelete(string p) { try { if(File.Exists(p)) File.Delete(p); } catch { } }
	static void TryDeleteDir(string p) { try { if(Directory.Exists(p)) Directory.Delete(p, true); } catch { } }

	public static string Describe()
	{
		// Offer is checked first. A newer version without a download file gets a note asking the
		// user to download it by hand.
		var o = Offer;
		if(o != null) return L.F("Yangi versiya chiqqan: {0}", o.Version);
		var nv = Channel.NewVersion;
		if(nv != null) return L.F("Yangi versiya chiqqan: {0}", nv) + " " + L.T("(kanalda yuklash fayli ko'rsatilmagan - saytdan yuklab oling)");
		return L.F("Eng yangi versiya o'rnatilgan: {0}", AppVersion.Number);
	}
}
// ==================== imzo.cs ====================
internal static class Signer
{
	/// <summary>
	/// Returns zero when the file's signature verifies under GenericVerifyV2; any other value is
	/// the Windows result code.
	/// </summary>
	[DllImport("wintrust.dll", EntryPoint = "WinVerifyTrust", CharSet = CharSet.Unicode)]
	static extern int WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid action,
		[In] TrustData data);

	static readonly Guid GenericVerifyV2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	class WtFile
	{
		/// <summary>
		/// The size is computed from the managed layout and passed in the structure's first field.
		/// </summary>
		public int cbStruct = Marshal.SizeOf(typeof(WtFile));
		public string pcwszFilePath;
		public IntPtr hFile = IntPtr.Zero;
		public IntPtr pgKnownSubject = IntPtr.Zero;
	}

	[StructLayout(LayoutKind.Sequential)]
	class TrustData
	{
		public int cbStruct = Marshal.SizeOf(typeof(TrustData));
		public IntPtr pPolicyCallbackData = IntPtr.Zero;
		public IntPtr pSIPClientData = IntPtr.Zero;
		public int dwUIChoice = 2;                    // WTD_UI_NONE
		public int fdwRevocationChecks;
		public int dwUnionChoice = 1;                 // WTD_CHOICE_FILE
		public IntPtr pFile;
		/// <summary>
		/// Left at zero, so no state handle is kept and there is nothing to close after the call.
		/// </summary>
		public int dwStateAction;
		public IntPtr hWVTStateData = IntPtr.Zero;
		public IntPtr pwszURLReference = IntPtr.Zero;
		public int dwProvFlags = 0x1000;              // WTD_CACHE_ONLY_URL_RETRIEVAL
		public int dwUIContext;
		public IntPtr pSignatureSettings = IntPtr.Zero;
	}

	/// <returns>0 - ishonchli imzo; aks holda Windows verify kodi.</returns>
	public static int Verify(string path)
	{
		// A missing file and a marshalling failure both return -1, which Trusted treats as
		// untrusted.
		if(!File.Exists(path)) return -1;
		var w = new WtFile { pcwszFilePath = path };
		// WtFile is copied into unmanaged memory because TrustData carries only its pointer.
		// DestroyStructure frees the marshalled path string before the block itself is freed.
		var p = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WtFile)));
		try
		{
			Marshal.StructureToPtr(w, p, false);
			var d = new TrustData { pFile = p };
			return WinVerifyTrust(IntPtr.Zero, GenericVerifyV2, d);
		}
		catch { return -1; }
		finally
		{
			Marshal.DestroyStructure(p, typeof(WtFile));
			Marshal.FreeHGlobal(p);
		}
	}

	public static bool Trusted(string path) { return Verify(path) == 0; }

	public static string Subject(string path)
	{
		try { return File.Exists(path) ? X509Certificate.CreateFromSignedFile(path).Subject : null; }
		catch { return null; }
	}

	/// <summary>
	///     Nashriyot o'zgarishidan himoya.
	/// </summary>
	internal static string Decide(bool curTrusted, string curSubject, bool newTrusted, string newSubject)
	{
		// When the current install is not trusted, any candidate passes. When it is trusted, the
		// candidate must also be trusted and carry exactly the same subject string, compared
		// ordinally.
		if(!curTrusted) return null;
		if(!newTrusted) return L.T("yangi versiya nashriyot imzosisiz yoki imzosi ishonchsiz");
		if(!string.Equals(curSubject, newSubject, StringComparison.Ordinal))
			return L.F("yangi versiyani boshqa nashriyot imzolagan: {0}", newSubject ?? "?");
		return null;
	}

	public static string Accept(string current, string candidate)
	{
		var curT = Trusted(current);
		// The current subject is read only when the current file is trusted, since Decide ignores
		// it otherwise.
		return Decide(curT, curT ? Subject(current) : null, Trusted(candidate), Subject(candidate));
	}

	public static string Describe(string path)
	{
		var code = Verify(path);
		var subj = Subject(path);
		if(code == 0) return L.F("Nashriyot imzosi: ishonchli ({0}).", subj);
		// An unsigned file has no subject. A subject with a nonzero code means the file is signed
		// but fails verification, and the code is shown as eight hex digits.
		if(subj == null) return L.T("Nashriyot imzosi: yo'q (manbadan yig'ilgan yoki imzolanmagan nusxa).");
		return L.F("Nashriyot imzosi: bor, lekin ishonchsiz ({0}; kod 0x{1:X8}).", subj, code);
	}
}
// ==================== providers/claude.cs ====================
internal class ClaudePaths
{
	public string ConfigDir, Cred;
	public string Global;
}

internal class ClaudeLive
{
	public ClaudePaths Paths;
	public string CredText, CredOrg;
	public string Org;
	public string OrgSource;
	public bool HasRefresh;
	public DateTime? RefreshExp;
	public string RefreshToken, AccessToken;
	public DateTime? AccessExp;
	public string Block;
	public string BlockOrg;
	public string AccountUuid, Email;
}

// ==================== провайдер ====================
internal abstract class Provider
{
	/// <summary>
	/// These are the results of UndoFile, which SwitchFailed logs as undo=N.
	/// </summary>
	public const int UndoOk = 0;
	public const int UndoForeign = 1;
	public const int UndoFailed = 2;

	public abstract string Id { get; }
	public abstract string Title { get; }
	public abstract string Subtitle { get; }
	public abstract bool Relevant();
	public abstract ProviderStatus Status();
	public abstract SwitchResult Use(string name, bool force);
	public abstract List<string> Save(string name, bool force);
	public abstract int Add(string name, bool force, Action<string> say);
	public abstract List<string> FetchUsage(bool force);

	public virtual bool CanSwitch { get { return true; } }

	public static string LocalOnlyNote
	{
		get { return L.T("Limit manbasi - faqat mahalliy ma'lumot: serverga so'rov yuborilmadi. O'zgartirish: aiswitch set usage.source server"); }
	}

	public virtual List<string> FetchUsage(bool force, bool refreshKeys) { return FetchUsage(force); }

	/// <summary>
	/// A per-provider named lock created through Store.Guard with 60000 as the timeout. Remove
	/// takes it before the index lock.
	/// </summary>
	public IDisposable Lock() { return Store.Guard("Provider." + Id, 60000); }

	/// <returns><see cref="UndoOk"/>/<see cref="UndoForeign"/>/<see cref="UndoFailed"/>.</returns>
	public static int UndoFile(string path, string written, string before)
	{
		try
		{
			var cur = Store.ReadText(path);
			// If the file already equals before, there is nothing to undo. If it differs from what
			// this run wrote, another program changed it and it is left alone. Otherwise before is
			// written back, or the file is deleted when before is null. Example: before "A",
			// written "B", file now "C" gives UndoForeign.
			if(cur == before) return UndoOk;
			if(cur != written) return UndoForeign;
			if(before != null) Store.WriteAtomic(path, before); else File.Delete(path);
			return UndoOk;
		}
		catch { return UndoFailed; }
	}

	protected Exception SwitchFailed(string target, Exception ex, int undo, string savedAs, bool hadLogin)
	{
		// Every failure is logged to switch.log as tab-separated provider, target, undo code and
		// exception before the message is chosen.
		Store.Log("switch.log", Id + "\t" + target + "\tundo=" + undo + "\t" + ex.GetType().Name + ": " + ex.Message);
		if(undo == UndoOk)
			return new InvalidOperationException(L.F("Almashtirib bo'lmadi, hozirgi login o'zgarmadi. Sabab: {0}", ex.Message), ex);
		if(undo == UndoForeign)
			return new InvalidOperationException(L.T("Almashtirish paytida login faylini boshqa dastur o'zgartirdi - fayl o'sha holatda qoldirildi. Holatni tekshirib, qayta urinib ko'ring."), ex);
		var how = L.F("Almashtirish yarim yo'lda to'xtadi va login faylini asl holiga qaytarib bo'lmadi. Sabab: {0}", ex.Message);
		// When the undo failed, the message says where the old login survives: in the named
		// profile if it was saved, otherwise in the backups folder if there was a login.
		if(savedAs != null) how += " " + L.F("Oldingi login '{0}' profilida saqlangan.", savedAs);
		else if(hadLogin) how += " " + L.T("Oldingi login zaxiraga olingan (backups papkasi).");
		return new InvalidOperationException(how, ex);
	}

	protected static Exception BadProfile(string target)
	{
		return new InvalidOperationException(L.F("'{0}' profili buzilgan (ichida login topilmadi). Bu akkauntga qayta kiring.", target));
	}


	/// <summary>Следующий в кругу.</summary>
	public virtual SwitchResult Next()
	{
		var s = Status();
		// With fewer than two accounts there is nothing to rotate to. Otherwise it switches,
		// without force, to the name that Status gives as next.
		if(s.Accounts.Count < 2)
			throw new InvalidOperationException(L.F("Ikkinchi akkaunt hali qo'shilmagan: aiswitch add {0} B", Id));
		return Use(s.NextName(), false);
	}

	public virtual void Remove(string name)
	{
		Store.AssertName(name);
		Index idx;
		using(Lock())
		{
			// The index entry is removed and saved before the profile files are deleted, under
			// both locks. Labels and the journal are updated after the locks are released.
			using(Index.Lock())
			{
				idx = Index.Load();
				if(!idx.Has(Id, name)) throw new InvalidOperationException(L.F("Akkaunt topilmadi: {0}", name));
				idx.Remove(Id, name);
				idx.Save();
			}
			Store.DeleteProfile(Id, name);
		}
		Labels.Remove(Id, name);
		Journal.Write(Id, "remove", null, null, name, null);
	}
	// Путь - просто вычисляемое значение; сделано свойством, чтобы звать как поле.
	public string LastLimitPath { get { return Path.Combine(Store.Dir("events"), Id + "-last-limit.json"); } }
	public LimitEvent ReadLastLimit()
	{
		// A missing or unparsable file gives null.
		var o = Json.TryParseObj(Store.ReadText(LastLimitPath));
		if(o == null) return null;
		var sid = o.Str("sessionId");
		// A session id that fails Sys.SafeId is dropped to null, and the rest of the event is
		// kept.
		if(!Sys.SafeId(sid)) sid = null;
		return new LimitEvent
		{
			Provider = Id, Time = Ts.From(o["time"]), Account = o.Str("profile"),
			Email = o.Str("email"), Entry = o.Str("entrypoint"), Cwd = o.Str("cwd"),
			SessionId = sid, Message = o.Str("message"),
			AutoFrom = o.Str("autoFrom"), AutoTo = o.Str("autoTo"),
			AutoNote = o.Str("autoNote"), Quiet = o.Bool("quiet"),
		};
	}
}
}
