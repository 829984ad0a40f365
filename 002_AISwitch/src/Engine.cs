/*
 * Engine holds the fixed list of providers and runs each top-level operation across all of them.
 * Status and FetchUsage skip providers whose Relevant() is false. They turn a provider's exception
 * into an error entry, so one failing provider never stops the others. Migrate imports profiles
 * from an older folder inside one index lock, then copies limit files. It seeds settings only when
 * no settings file exists yet.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.IO;
using Microsoft.Win32;

namespace AISwitch
{
	internal static class Engine
	{
		/// <summary>
		/// The order of this list is the order in which status entries and usage lines come out.
		/// </summary>
		public static readonly List<Provider> All = new List<Provider> { new ClaudeProvider(), new CodexProvider(), new CopilotProvider(), new CursorProvider(), new WebProvider() };

		/// <summary>
		/// Ids match case-insensitively. An unknown id throws ArgumentException instead of
		/// returning null, so the typed getters below either get an instance or throw.
		/// </summary>
		public static Provider Get(string id)
		{
			var p = All.FirstOrDefault(x => string.Equals(x.Id, id, StringComparison.OrdinalIgnoreCase));
			if (p == null) throw new ArgumentException(L.F("Noma'lum provayder: {0}", id));
			return p;
		}

		public static bool IsProvider(string id)
		{
			return All.Any(x => string.Equals(x.Id, id, StringComparison.OrdinalIgnoreCase));
		}

		public static ClaudeProvider Claude { get { return (ClaudeProvider)Get("claude"); } }
		public static CodexProvider Codex { get { return (CodexProvider)Get("codex"); } }
		public static WebProvider Web { get { return (WebProvider)Get("web"); } }

		public static AppStatus Status()
		{
			var s = new AppStatus();
			foreach (var p in All)
			{
				try { if (!p.Relevant()) continue; s.Providers.Add(p.Status()); }
				catch (Exception ex) { s.Providers.Add(new ProviderStatus { Id = p.Id, Title = p.Title, Subtitle = p.Subtitle, Ok = false, Error = ex.Message, CanSwitch = p.CanSwitch }); }
			}
			// Events from the last 31 days are attached even when some providers reported errors.
			s.Events = Journal.Read(DateTime.Now.AddDays(-31));
			// A failure while applying labels is swallowed, so a status is still returned.
			try { Labels.Apply(s); } catch { }
			return s;
		}

		/// <summary>Barcha profillar uchun limitlarni olish. Natija: kutilgan "&lt;id&gt; &lt;javob&gt;" qatorlari.</summary>
		public static List<string> FetchUsage(bool force) { return FetchUsage(force, false); }
		/// <summary>
		/// Housekeeping runs before any provider is asked. Each line gets the provider id and a
		/// space in front, so an exception "timeout" from provider x becomes the line "x timeout".
		/// </summary>
		public static List<string> FetchUsage(bool force, bool refreshKeys)
		{
			var result = new List<string>();
			Housekeeping.RunThrottled();
			foreach (var p in All)
			{
				try
				{
					if (!p.Relevant()) continue;
					foreach (var line in p.FetchUsage(force, refreshKeys)) result.Add(p.Id + " " + line);
				}
				catch (Exception ex) { result.Add(p.Id + " " + ex.Message); }
			}
			return result;
		}

		public static List<string> Migrate(bool force)
		{
			var msgs = new List<string>();
			// The environment variable overrides the default folder under the user profile.
			var old = Environment.GetEnvironmentVariable("CLAUDE_SWITCH_HOME");
			if (string.IsNullOrEmpty(old)) old = Path.Combine(Store.UserProfile, ".claude-switch");
			var idx = Json.TryParseObj(Store.ReadText(Path.Combine(old, "index.json")));
			if (idx == null) { msgs.Add(L.F("Eski ma'lumot topilmadi: {0}", old)); return msgs; }
			// These bytes are passed to Store.Unprotect as entropy for every profile blob.
			byte[] entropy = System.Text.Encoding.UTF8.GetBytes("claude-switch/v1");
			string id = "claude";
			var profiles = idx.Obj("profiles") ?? new JObj();
			int moved = 0;
			// The index is loaded, changed and saved inside one Index.Lock() scope.
			using (Index.Lock())
			{
				var ix = Index.Load();
				foreach (var name in profiles.Keys)
				{
					// Names rejected by Store.ValidName are skipped with no message.
					if (!Store.ValidName(name)) continue;
					// A profile that already exists is kept unless force is set.
					if (ix.Has(id, name) && !force) { msgs.Add(L.F("{0}: allaqachon bor - o'tkazib yuborildi", name)); continue; }
					var blob = Store.ReadText(Path.Combine(old, "profiles", name + ".dat"));
					if (blob == null) { msgs.Add(L.F("{0}: profil fayli yo'q", name)); continue; }
					string json;
					try { json = Store.Unprotect(blob, entropy); }
					catch (Exception ex) { msgs.Add(L.F("{0}: ochib bo'lmadi - {1}", name, ex.Message)); continue; }
					var p = Json.ParseObj(json);
					if (p == null) { msgs.Add(L.F("{0}: profil buzilgan", name)); continue; }
					Store.WriteProfile(id, name, p);
					var meta = profiles.Obj(name) ?? new JObj();
					ix.Set(id, name, meta);
					moved++;
					msgs.Add(L.F("{0}: ko'chirildi ({1})", name, meta.Str("email")));
				}
				var active = idx.Str("active");
				// The old active profile is adopted only if it was imported and nothing is active
				// yet.
				if (active != null && ix.Has(id, active) && ix.Active(id) == null) ix.SetActive(id, active);
				ix.Save();
			}
			// limit fayllari
			try
			{
				var oldUsage = Path.Combine(old, "usage");
				if (Directory.Exists(oldUsage))
				{
					foreach (var f in Directory.GetFiles(oldUsage, "*.json"))
					{
						var dst = Path.Combine(Store.Dir("usage", id), Path.GetFileName(f));
						// An existing target file is overwritten only when force is set.
						if (!File.Exists(dst) || force) File.Copy(f, dst, true);
					}
				}
				var oldLast = Path.Combine(old, "last-limit.json");
				var newLast = Claude.LastLimitPath;
				if (File.Exists(oldLast)) { if (!File.Exists(newLast) || force) File.Copy(oldLast, newLast, true); }
			}
			catch (Exception ex) { msgs.Add(L.F("Limit fayllari ko'chmadi: {0}", ex.Message)); }
			// Settings are seeded only on first run. TaskbarWidget ends up false only when the
			// registry value is the int 0; a missing key or a non-int value gives true.
			if (!Settings.Exists)
			{
				try
				{
					using (var k = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\ClaudeSwitch"))
					{
						object w = k == null ? null : k.GetValue("TaskbarWidget");
						Settings.TaskbarWidget = !(w is int) || (int)w != 0;
					}
				}
				catch { }
				Settings.Language = "uz";
			}
			// The old folder is only read and copied from, never changed.
			msgs.Add(L.F("Jami ko'chirildi: {0}. Eski papkaga tegilmadi: {1}", moved, old));
			return msgs;
		}
	}
}
