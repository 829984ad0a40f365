/*
 * Builds the two tray pages for settings and for the about screen. Each constructor creates its
 * rows, wires each toggle or button straight to a TrayApp method, adds every control once, hides
 * optional rows through Want, and sets Blocks to a lambda that lists the layout order. The Sync
 * methods read current values from Settings, License, Channel and the app's busy flags. They
 * rewrite a row's visible and accessible texts only when a freshly built string differs, then call
 * Relayout because visibility or wrapping may have changed. Bind passes app status to the settings
 * page, and RevealShortcuts scrolls the about page to its shortcut list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace AISwitch {
	// Settings tab. Everything the tray menu had, arranged by group.
	class SettingsPage : PageView {
		/// <summary>
		/// Every row handler calls into this app, and the Sync methods read its busy flags
		/// (HotkeyBusy, AlertTesting, Licensing).
		/// </summary>
		readonly TrayApp app;
		readonly TextBlock capGeneral, capClaude, capAdvanced, capNotify, capDesktop, capLicense, txtDesktop;
		readonly LangRow langRow;
		readonly SettingRow rowAuto, rowServer, rowChannel, rowAutoClaude, rowHotkey, rowAutoCodex, rowWarn, rowReset, rowLogin, rowRenew;
		readonly ActionRow rowHotkeyKeys, rowLicense, rowLicenseOff, rowBuy, rowThresholds, rowQuiet, rowHook, rowHookTest;

		/// <summary>
		/// The constructor sets no Checked values, so toggles show their stored state only after
		/// Sync runs.
		/// </summary>
		public SettingsPage(TrayApp app, Theme t) : base(t) {
			this.app = app;
			// Same padding and width as AboutPage, so both tabs line up.
			PadX = 28; PadTop = 2; PadBottom = 24; MaxWidth = 760;

			// License rows come first; they are shown only where licensing is enforced.
			capLicense = TextBlock.Header(t, L.T("Litsenziya"));
			rowLicense = new ActionRow(t, "\uE8D7", "", "", L.T("Kalit kiritish"));
			rowLicense.Btn.AccessibleName = L.T("Litsenziya kalitini kiritish");
			rowLicense.Btn.Click += (s, e) => app.EnterLicenseKey();
			rowLicenseOff = new ActionRow(t, "\uE7E8", L.T("Bu kompyuterni bo'shatish"),
				L.T("Kalit 3 ta kompyuterda ishlaydi. Bo'shatilgan o'rinni boshqa kompyuter egallashi mumkin."), L.T("Bo'shatish"));
			rowLicenseOff.Btn.Click += (s, e) => app.DeactivateLicense();
			rowBuy = new ActionRow(t, "\uE719", L.T("Litsenziya sotib olish"),
				L.T("Bir martalik to'lov, umrbod litsenziya, 3 ta kompyuter"), L.T("Ochish"));
			rowBuy.Btn.Click += (s, e) => app.OpenBuy();

			capGeneral = TextBlock.Header(t, L.T("Umumiy"));
			langRow = new LangRow(t) { Title = "Til · Language · Язык", Glyph = "\uE774" };
			langRow.Picked += code => app.SetLanguage(code, false);
			rowAuto = new SettingRow(t, "\uE7E8", L.T("Windows bilan ishga tushsin"), L.T("Kompyuter yoqilganda tray'da jim ochiladi"));
			rowAuto.CheckedChanged += (s, e) => app.SetAutostart(rowAuto.Checked);
			rowServer = new SettingRow(t, "\uE774", L.T("Limitlarni serverdan ham tekshirish"), ServerDesc);
			// Checked means the server is also asked; Sync sets it as the inverse of
			// Settings.UsageLocal.
			rowServer.CheckedChanged += (s, e) => app.SetUsageSource(rowServer.Checked);
			rowChannel = new SettingRow(t, "\uE896", L.T("Yangilanish va xizmat xabarlarini tekshirish"),
				L.T("Kuniga bir marta imzolangan kichik fayl yuklanadi: yangi versiya va xizmat o'zgarishlari haqida. So'rovda sizni tanitadigan hech narsa yo'q."));
			// The toggle writes the "channel.check" key, while Sync reads the state back through
			// Channel.Allowed.
			rowChannel.CheckedChanged += (s, e) => app.SetSetting("channel.check", rowChannel.Checked);

			capClaude = TextBlock.Header(t, "Claude Code");
			// The combo is read once here for the first texts; busy is passed as false because the
			// app's busy flag is checked only in Sync.
			KeyCombo hkCombo = Settings.NextCombo;
			rowHotkey = new SettingRow(t, "\uE765", HotkeyTitle(hkCombo), HotkeyDesc(hkCombo, false));
			rowAutoClaude = new SettingRow(t, "\uE8AB", L.T("Claude Code: limit tugaganda avtomatik o'tish"),
				L.T("Sukut bo'yicha o'chiq. Eng ko'p limiti qolgan akkauntga o'tadi"));
			rowAutoClaude.CheckedChanged += (s, e) => app.SetAutoSwitch("claude", rowAutoClaude.Checked);
			// Writes "hotkey.next"; Sync reads it back through Settings.HotkeyOn.
			rowHotkey.CheckedChanged += (s, e) => app.SetSetting("hotkey.next", rowHotkey.Checked);
			rowHotkeyKeys = new ActionRow(t, "\uE70F", L.T("Tugmalar birikmasi"), KeysDesc(hkCombo), L.T("O'zgartirish"));
			rowHotkeyKeys.Btn.AccessibleName = L.T("Tugmalar birikmasini o'zgartirish");
			rowHotkeyKeys.Btn.Click += (s, e) => app.ChangeHotkey();

			// Shown only once Codex has reported a status (see Bind).
			rowAutoCodex = new SettingRow(t, "\uE8AB", L.T("Codex: limit tugaganda avtomatik o'tish"),
				L.T("Sukut bo'yicha o'chiq. Keyin Codex'ni qayta ishga tushirasiz"));
			rowAutoCodex.CheckedChanged += (s, e) => app.SetAutoSwitch("codex", rowAutoCodex.Checked);

			capNotify = TextBlock.Header(t, L.T("Bildirishnomalar"));
			// Uses the same format as SyncAlerts, so its compare sees an equal title until the
			// thresholds change.
			rowWarn = new SettingRow(t, "\uE7BA", L.F("Limit {0} ga yetganda", ThresholdsText(Settings.Thresholds)),
				L.T("Limit tugashidan oldin ogohlantiradi"));
			rowWarn.CheckedChanged += (s, e) => app.SetSetting("notify.warn", rowWarn.Checked);
			rowReset = new SettingRow(t, "\uE895", L.T("Limit tiklanganda"), L.T("To'lgan limit qayta ochilganda"));
			rowReset.CheckedChanged += (s, e) => app.SetSetting("notify.reset", rowReset.Checked);
			rowLogin = new SettingRow(t, "\uE8D7", L.T("Login muddati tugashidan oldin"), L.T("3 kun qolganda qayta kirishni eslatadi"));
			rowLogin.CheckedChanged += (s, e) => app.SetSetting("notify.login", rowLogin.Checked);
			rowRenew = new SettingRow(t, "\uE787", L.T("Obuna yangilanishidan oldin"), L.F("Tahlil bo'limidagi obunalar: {0} kun oldin eslatadi", 3));
			rowRenew.CheckedChanged += (s, e) => app.SetSetting("notify.renewal", rowRenew.Checked);
			// Thresholds, quiet-hours and webhook rows start with empty descriptions; SyncAlerts
			// fills them.
			rowThresholds = new ActionRow(t, "\uE9D9", L.T("Ogohlantirish chegaralari"), "", L.T("O'zgartirish"));
			rowThresholds.Btn.AccessibleName = L.T("Ogohlantirish chegaralarini o'zgartirish");
			rowThresholds.Btn.Click += (s, e) => app.ChangeThresholds();
			rowQuiet = new ActionRow(t, "\uE708", L.T("Sokin soatlar"), "", L.T("O'zgartirish"));
			rowQuiet.Btn.AccessibleName = L.T("Sokin soatlarni o'zgartirish");
			rowQuiet.Btn.Click += (s, e) => app.ChangeQuiet();
			rowHook = new ActionRow(t, "\uE71B", L.T("Webhook: Slack, Discord yoki ntfy"), "", L.T("O'zgartirish"));
			rowHook.Btn.AccessibleName = L.T("Webhook manzilini o'zgartirish");
			rowHook.Btn.Click += (s, e) => app.ChangeWebhook();
			rowHookTest = new ActionRow(t, "\uE724", L.T("Sinov xabari"), L.T("Webhook manziliga sinov xabarini yuboradi"), L.T("Yuborish"));
			rowHookTest.Btn.AccessibleName = L.T("Webhook manziliga sinov xabarini yuborish");
			rowHookTest.Btn.Click += (s, e) => app.TestWebhook();
			capDesktop = TextBlock.Header(t, L.T("Desktop ilova va brauzer kengaytmasi"));
			// With a null status the desktop text is the one shown before any status arrives; Bind
			// replaces it.
			txtDesktop = new TextBlock(t, AccountsView.DesktopText(null), UI.F(9.5f), true) { Boxed = true, Glyph = "\uE7F4" };

			capAdvanced = TextBlock.Header(t, L.T("Qo'shimcha"));

			// Each control is added exactly once; the order here matches the order Blocks returns.
			foreach (Control ctl in new Control[] { capLicense, rowLicense, rowLicenseOff, rowBuy,
				capGeneral, langRow, rowAuto, rowServer, rowChannel,
				capClaude, rowHotkey, rowHotkeyKeys,
				capNotify, rowWarn, rowReset, rowLogin, rowRenew, rowThresholds, rowQuiet, rowHook, rowHookTest,
				capDesktop, txtDesktop,
				capAdvanced, rowAutoClaude, rowAutoCodex }) {
				ctl.BackColor = t.Bg;
				Add(ctl, true);
			}
			// Starting visibility: the license header and key row appear only when licensing is
			// enforced, and the release and buy rows stay hidden until SyncLicense decides.
			Want(capLicense, License.Enforced);
			Want(rowLicense, License.Enforced);
			Want(rowLicenseOff, false);
			Want(rowBuy, false);
			Want(rowAutoCodex, false);
			// Nothing else on this page changes this row's visibility, so it keeps the
			// Channel.Configured value read here.
			Want(rowChannel, Channel.Configured);
			Want(rowHookTest, false); // Needs a URL; SyncAlerts shows it then.

			// Every call builds a fresh single-block list holding all controls, hidden ones
			// included; visibility is set separately through Want.
			Blocks = () => new List<PageBlock> { new PageBlock(false).Add(capLicense,
				rowLicense, rowLicenseOff, rowBuy,
				capGeneral, langRow, rowAuto, rowServer, rowChannel,
				capClaude, rowHotkey, rowHotkeyKeys,
				capNotify, rowWarn, rowReset, rowLogin, rowRenew, rowThresholds, rowQuiet, rowHook, rowHookTest,
				capDesktop, txtDesktop,
				capAdvanced, rowAutoClaude, rowAutoCodex) };
		}

		// The Codex auto switch is shown only while Codex has reported a status.
		public void Bind(AppStatus st) {
			// A null status, meaning none received yet, counts as not seen, so the row stays
			// hidden.
			bool codexSeen = st != null && st.Find("codex") != null;
			Want(rowAutoCodex, codexSeen);
			string d = AccountsView.DesktopText(st);
			// The text is assigned only when it differs, so repeated Bind calls with the same
			// status do not rewrite it.
			if (txtDesktop.Text != d) txtDesktop.Text = d;
			// Always relaid out, since the codex row may have just appeared or disappeared.
			Relayout();
		}

		// The setting that decides whether limits are also asked from the server.
		// Local mode sends nothing to the server.
		public static string ServerDesc {
			get {
				// Static, so this text can be read without a page instance.
				return L.T("Yoqiq: har akkaunt limiti o'z login kaliti bilan xizmat serveridan so'raladi (nofaol akkauntlar ham). O'chiq: faqat shu kompyuterdagi ma'lumot, serverga hech narsa yuborilmaydi.");
			}
		}

		// The row's title and description both spell out the exact combination. When
		// the hotkey is busy its description says another app owns it.
		static string HotkeyTitle(KeyCombo combo) {
			// The combo goes through the {0} placeholder, so the title shows its ToString form
			// followed by the action.
			return L.F("{0} — keyingi akkauntga o'tish", combo);
		}
		static string HotkeyDesc(KeyCombo combo, bool busy) {
			if (!busy) return L.T("Istalgan dasturdan, oyna ochmasdan; natija bildirishnomada ko'rinadi");
			return L.F("Band: {0} ni boshqa dastur egallagan. Birikmani o'zgartiring yoki o'sha dasturda bo'shating.", combo);
		}
		// Spelled out like `HotkeyDesc`; `AltGrRisk` flags combinations that clash
		// with AltGr+letter on some layouts.
		static string KeysDesc(KeyCombo combo) {
			// A risky combo gets a warning that names it; any other combo is described by its
			// ToString form alone.
			return combo.AltGrRisk ? L.F("{0}: ba'zi klaviaturalarda AltGr+harf bilan bir xil — matn yozayotganda tasodifan ishlashi mumkin. F-tugmali birikma xavfsizroq.", combo) : combo.ToString();
		}

		/// <summary>
		/// Safe to call repeatedly: toggles are reassigned every time, but texts and layout change
		/// only when something differs.
		/// </summary>
		public void Sync() {
			rowAuto.Checked = Autostart.IsOn;
			rowServer.Checked = !Settings.UsageLocal;
			rowChannel.Checked = Channel.Allowed;
			rowAutoClaude.Checked = Settings.AutoSwitch("claude");
			rowAutoCodex.Checked = Settings.AutoSwitch("codex");
			KeyCombo hkCombo = Settings.NextCombo;
			rowHotkey.Checked = Settings.HotkeyOn;
			// Title, description and accessible texts move together with the hotkey
			// setting; `Relayout` because a changed text may wrap differently.
			string hkTitle = HotkeyTitle(hkCombo);
			// Busy is reported only while the hotkey is enabled, so a disabled hotkey never shows
			// the other-app message even if HotkeyBusy is true.
			string hkDesc = HotkeyDesc(hkCombo, rowHotkey.Checked && app.HotkeyBusy);
			string keysDesc = KeysDesc(hkCombo);
			// If any one of the three strings differs, all of them are rewritten, together with
			// Text and the accessible name and description, so screen readers match the screen.
			if (rowHotkey.Title != hkTitle || rowHotkey.Desc != hkDesc || rowHotkeyKeys.Desc != keysDesc) {
				rowHotkey.Title = hkTitle; rowHotkey.Text = hkTitle; rowHotkey.AccessibleName = hkTitle;
				rowHotkey.Desc = hkDesc; rowHotkey.AccessibleDescription = hkDesc;
				rowHotkeyKeys.Desc = keysDesc; rowHotkeyKeys.AccessibleDescription = keysDesc;
				rowHotkey.Invalidate(); rowHotkeyKeys.Invalidate(); Relayout();
			}
			rowWarn.Checked = Settings.Notify("warn");
			rowReset.Checked = Settings.Notify("reset");
			rowLogin.Checked = Settings.Notify("login");
			rowRenew.Checked = Settings.Notify("renewal");
			// Both helpers run their own compare and may return early without relaying out.
			SyncAlerts();
			SyncLicense();
		}

		// The warning thresholds as a sorted, comma-separated list of percentages.
		public static string ThresholdsText(int[] th) {
			// Sorting a clone leaves the Settings.Thresholds array in its stored order. Example:
			// {90, 75} gives "75%, 90%".
			int[] s = (int[])th.Clone();
			Array.Sort(s);
			return string.Join(", ", s.Select(x => x + "%"));
		}

		void SyncAlerts() {
			int[] th = Settings.Thresholds;
			string warnTitle = L.F("Limit {0} ga yetganda", ThresholdsText(th));
			// An empty path value means quiet hours are off; any other value is shown as stored.
			string quiet = Settings.GetPath("alerts.quiet", "");
			string quietDesc = quiet == "" ? L.T("O'chiq. Masalan 22:00-08:00: bu vaqtda bildirishnoma ham, webhook ham yuborilmaydi")
				: L.F("{0}: bu vaqtda bildirishnoma ham, webhook ham yuborilmaydi", quiet);
			string hook = Settings.Webhook;
			// A null Webhook means none is set; otherwise the description shows the masked address
			// and the detected kind.
			string hookDesc = hook == null ? L.T("Ogohlantirishlar telefon yoki jamoa kanaliga ham keladi. Faqat xizmat, akkaunt nomi, foiz va vaqt yuboriladi")
				: L.F("{0} ({1}) — manzil shifrlab saqlangan", Alerts.Mask(hook), Alerts.Detect(hook, Settings.WebhookKind));
			string thDesc = ThresholdsText(th) + " · " + L.T("1–3 ta chegara, 50% dan 100% gacha");
			bool hasHook = hook != null;
			// Set before the early return, so the test button re-enables on the first Sync after a
			// test ends even when no text has changed.
			rowHookTest.Btn.Enabled = !app.AlertTesting;
			// Returns early only when all four texts and the test row's visibility already match.
			if (rowWarn.Title == warnTitle && rowQuiet.Desc == quietDesc && rowHook.Desc == hookDesc
				&& rowThresholds.Desc == thDesc && Wants(rowHookTest) == hasHook) return; // no per-second jank.
			rowWarn.Title = warnTitle; rowWarn.Text = warnTitle; rowWarn.AccessibleName = warnTitle;
			rowThresholds.Desc = thDesc; rowThresholds.AccessibleDescription = thDesc;
			rowQuiet.Desc = quietDesc; rowQuiet.AccessibleDescription = quietDesc;
			rowHook.Desc = hookDesc; rowHook.AccessibleDescription = hookDesc;
			// The test row is visible exactly when a webhook is stored.
			Want(rowHookTest, hasHook);
			rowWarn.Invalidate(); rowThresholds.Invalidate(); rowQuiet.Invalidate(); rowHook.Invalidate(); Relayout();
		}

		// Only touched where licensing is enforced.
		void SyncLicense() {
			// When licensing is not enforced these rows stay as the constructor left them (key row
			// hidden, release and buy rows hidden).
			if (!License.Enforced) return;
			LicenseInfo li = License.Info;
			bool licensed = li.State == LicenseState.Licensed;
			bool busy = app.Licensing;
			string title;
			string desc;
			if (licensed) {
				title = License.PlanTitle(li.Permit.Plan);
				desc = License.Describe(li);
			} else {
				title = L.T("Litsenziya yo'q");
				desc = L.T("AI Switch litsenziya kaliti bilan ishlaydi. Xariddan keyin emailga kelgan kalitni kiriting (AISW-XXXXX-...).");
			}
			// A stored key that is not licensing shows why, in plain words.
			if (!licensed && li.Problem != null)
				desc = L.F("Ruxsatnoma ishlamayapti: {0}.", li.Problem) + " " + desc;
			if (!licensed && li.Released)
				desc = L.T("Bu kompyuter boshqa qurilmadan bo'shatilgan.") + " " + desc;
			// While licensing is busy, the progress text replaces every other description.
			if (busy) desc = L.T("Aktivatsiya serveri bilan bog'lanilmoqda...");
			// Licensed gives the replace-key label. Unlicensed with a stored key and no problem
			// gives retry. Anything else gives the enter-key label; for example, a key whose
			// Problem is set still asks for a key.
			string button = licensed ? L.T("Kalitni almashtirish")
				: li.HasKey && li.Problem == null ? L.T("Qayta urinish")
				: L.T("Kalit kiritish");
			bool showBuy = !licensed;
			// Btn.Enabled != busy is true exactly when the button is enabled as !busy would set
			// it, so the early return also requires the enabled state to be current.
			if (rowLicense.Title == title && rowLicense.Desc == desc
				&& rowLicense.Btn.Enabled != busy && Wants(rowLicenseOff) == licensed
				&& Wants(rowBuy) == showBuy && rowLicense.Btn.Text == button) return;
			rowLicense.Title = title; rowLicense.AccessibleName = title;
			rowLicense.Desc = desc; rowLicense.AccessibleDescription = desc;
			rowLicense.SetButton(button); rowLicense.Btn.Enabled = !busy;
			rowLicenseOff.Btn.Enabled = !busy; rowLicense.Invalidate();
			// The release row shows only when licensed, and the buy row only when not.
			Want(rowLicenseOff, licensed); Want(rowBuy, showBuy);
			Relayout();
		}
	}

	// About tab. Identity, data, shortcuts and links.
	class AboutPage : PageView {
		readonly TrayApp app;
		readonly AboutHeader head;
		readonly TextBlock capData, capApp, capKeys, capLegal, txtUpdate, txtLegal;
		readonly ActionRow rowFolder, rowReport, rowUninstall, rowExit, rowTerms, rowPrivacy, rowUpdate;
		readonly KeyRow[] keys;
		/// <summary>
		/// Kept as its own field as well as in keys, so Sync can update this one row.
		/// </summary>
		readonly KeyRow rowNextKey; // label comes from the live shortcut setting

		public AboutPage(TrayApp app, Theme t) : base(t) {
			this.app = app;
			PadX = 28; PadTop = 2; PadBottom = 24; MaxWidth = 760;

			head = new AboutHeader(t);

			// Update offer. Shown only when one is advertised and can be applied.
			txtUpdate = new TextBlock(t, "", UI.F(9.5f), false) { Boxed = true, Glyph = "\uE896", GlyphColor = t.Accent };
			// The title stays empty until Sync finds an update that can be applied.
			rowUpdate = new ActionRow(t, "\uE896", "", UpdateDesc, L.T("O'rnatish"));
			rowUpdate.Btn.AccessibleName = L.T("Yangi versiyani o'rnatish");
			rowUpdate.Btn.Click += (s, e) => app.StartUpdate();

			// The legal rows show only when a local copy of the document exists.
			capLegal = TextBlock.Header(t, L.T("Huquqiy"));
			rowTerms = new ActionRow(t, "\uE8A5", L.T("Foydalanish shartlari"), "EULA.md", L.T("Ochish"));
			rowTerms.Btn.AccessibleName = L.T("Foydalanish shartlarini ochish");
			rowPrivacy = new ActionRow(t, "\uE72E", L.T("Maxfiylik siyosati"), "PRIVACY.md", L.T("Ochish"));
			rowPrivacy.Btn.AccessibleName = L.T("Maxfiylik siyosatini ochish");
			// Both buttons open by file name; the rows exist only if Docs.Find located that file
			// at construction.
			rowTerms.Btn.Click += (s, e) => Docs.Open("EULA.md");
			rowPrivacy.Btn.Click += (s, e) => Docs.Open("PRIVACY.md");
			// Not-affiliated notice.
			txtLegal = new TextBlock(t, Setup.NotAffiliated, UI.F(9f), true);

			capData = TextBlock.Header(t, L.T("Ma'lumotlar"));
			rowFolder = new ActionRow(t, "\uE838", L.T("Ma'lumotlar papkasi"), Store.Home, L.T("Ochish")) { PathDesc = true };
			rowFolder.Btn.AccessibleName = L.T("Ma'lumotlar papkasini ochish");
			// The path is quoted so a folder with spaces reaches explorer as one argument; any
			// failure is swallowed and the click does nothing.
			rowFolder.Btn.Click += (s, e) => { try { System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("explorer.exe", "\"" + Store.Home + "\"") { UseShellExecute = true }); } catch { } };
			rowReport = new ActionRow(t, "\uE9F9", L.T("Diagnostika hisoboti"), ReportDesc, L.T("Nusxalash"));
			rowReport.Btn.AccessibleName = L.T("Diagnostika hisobotini nusxalash");
			// The button stays disabled until CopyReport calls back. The callback re-enables it
			// and shows either the copied note or the error text.
			rowReport.Btn.Click += (s, e) => { rowReport.Btn.Enabled = false; app.CopyReport(err => {
				rowReport.Btn.Enabled = true;
				SetReportDesc(err == null ? L.T("Nusxalandi. Endi uni xabarga qo'ying (Ctrl+V) va yuborishdan oldin ko'zdan kechiring.")
					: L.F("Nusxalab bo'lmadi: {0}", err));
			}); };

			capKeys = TextBlock.Header(t, L.T("Klaviatura yorliqlari"));
			// All entries except rowNextKey are fixed; assigning it inside the initializer keeps a
			// reference for Sync.
			keys = new[] {
				new KeyRow(t, "Ctrl+1…5", L.T("Bo'limlar orasida o'tish")),
				new KeyRow(t, "Ctrl+Tab", L.T("Keyingi bo'lim")),
				new KeyRow(t, "Ctrl+Shift+Tab", L.T("Oldingi bo'lim")),
				new KeyRow(t, "Ctrl+N", L.T("Qo'shish menyusi")),
				new KeyRow(t, "Ctrl+E", L.T("Tarixni CSV ga eksport qilish (Tarix bo'limida)")),
				rowNextKey = new KeyRow(t, Settings.NextCombo.ToString(), NextKeyText(Settings.HotkeyOn)),
				new KeyRow(t, "F5", L.T("Limitlarni yangilash")),
				new KeyRow(t, "F1", L.T("Shu ro'yxat")),
				new KeyRow(t, "Esc", L.T("Tray oynachasini yopish")),
			};

			capApp = TextBlock.Header(t, L.T("Ilova"));
			// With a null button text the whole row is the click target; Danger marks it as
			// destructive.
			rowUninstall = new ActionRow(t, "\uE74D", L.T("Kompyuterdan o'chirish..."), L.T("Dastur, yorliqlar va terminal buyrug'i o'chiriladi"), null) { Danger = true };
			rowUninstall.Click += (s, e) => app.Uninstall();
			rowExit = new ActionRow(t, "\uF3B1", L.T("Dasturdan chiqish"), L.T("Tray va soat yonidagi ko'rsatkich ham yopiladi"), null);
			rowExit.Click += (s, e) => app.ExitApp();

			// The key rows are concatenated at the end for Add; their place in the layout comes
			// from Blocks.
			foreach (Control ctl in new Control[] { head, rowUpdate, txtUpdate, capData, rowFolder, rowReport, capKeys,
				capApp, rowUninstall, rowExit, capLegal, rowTerms, rowPrivacy, txtLegal }.Concat(keys)) {
				ctl.BackColor = t.Bg;
				Add(ctl, true);
			}
			// Uninstall is offered only when an installed copy is running.
			Want(rowUninstall, Installer.RunningInstalled);
			Want(txtUpdate, false);
			Want(rowUpdate, false);
			Want(rowTerms, Docs.Find("EULA.md") != null);
			Want(rowPrivacy, Docs.Find("PRIVACY.md") != null);
			// The legal header is shown if at least one of the two documents was found.
			Want(capLegal, Docs.Find("EULA.md") != null || Docs.Find("PRIVACY.md") != null);

			// Add takes the listed controls, so the keys array is spliced in through
			// Items.AddRange between capKeys and capApp.
			Blocks = () => { var d = new PageBlock(false).Add(head, rowUpdate, txtUpdate, capData, rowFolder, rowReport, capKeys);
				d.Items.AddRange(keys); d.Add(capApp, rowUninstall, rowExit, capLegal, rowTerms, rowPrivacy, txtLegal); return new List<PageBlock> { d }; };
		}

		static string UpdateDesc {
			get { return L.T("Yuklab olinadi, xeshi va imzosi tekshiriladi, keyin ilova qayta ochiladi. Login'lar va sozlamalar o'zgarmaydi."); }
		}
		static string ReportDesc {
			get { return L.T("Versiyalar, tekshiruvlar va loglarning oxirgi qatorlari — email, kalit va shaxsiy yo'llarsiz. Hech qayerga yuborilmaydi."); }
		}
		/// <summary>
		/// Visible and accessible text change together; Relayout follows because the new text may
		/// wrap to a different height.
		/// </summary>
		void SetReportDesc(string text) {
			rowReport.Desc = text; rowReport.AccessibleDescription = text; rowReport.Invalidate(); Relayout();
		}
		static string NextKeyText(bool on) { return on ? L.T("Claude: keyingi akkauntga o'tish (istalgan dasturdan)") : L.T("Claude: keyingi akkaunt (o'chiq — Sozlamalarda yoqiladi)"); }

		public void Sync() {
			// The label follows the live hotkey setting.
			rowNextKey.Set(Settings.NextCombo.ToString(), NextKeyText(Settings.HotkeyOn));
			// The install row is shown only when the update can actually be applied;
			// otherwise only the banner names the new version.
			string newVer = Channel.NewVersion;
			// All three must hold for an offer. A version with CanApply false gives the banner and
			// a hidden row; an applicable offer gives an empty banner and a titled row; no version
			// leaves both empty.
			bool offer = newVer != null && Updater.Offer != null && Updater.CanApply;
			string banner = newVer == null || offer
				? "" : L.F("Yangi versiya chiqqan: {0}", newVer);
			string title = offer ? L.F("Yangi versiya chiqqan: {0}", newVer) : "";
			bool busy = app.Updating;
			// Skips all updates when banner, title, both visibilities and the button state already
			// match.
			if (txtUpdate.Text == banner && Wants(txtUpdate) == (banner != "")
				&& rowUpdate.Title == title && Wants(rowUpdate) == offer && rowUpdate.Btn.Enabled != busy) return; // no per-second jank.
			txtUpdate.Text = banner; Want(txtUpdate, banner != "");
			rowUpdate.Title = title; rowUpdate.AccessibleName = title;
			// While updating, the progress text replaces the normal description.
			rowUpdate.Desc = busy ? L.T("Yuklanmoqda va tekshirilmoqda...") : UpdateDesc;
			rowUpdate.Btn.Enabled = !busy;
			rowUpdate.Invalidate(); Want(rowUpdate, offer); Relayout();
		}

		// The header's shortcut chip: land on the shortcut list itself.
		public void RevealShortcuts() {
			// Relayout first so capKeys.Top is current. AutoScrollPosition.Y is zero or negative
			// when scrolled, so subtracting it turns an on-screen Top into a content offset.
			// Example: Top 120 at scroll -300 gives 420.
			Relayout(); int want = capKeys.Top - Page.AutoScrollPosition.Y;
			Page.ScrollTo(want - UI.D(8)); // a little below the top
		}
	}
}
