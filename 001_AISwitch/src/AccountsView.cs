/*
 * Builds and refreshes the accounts page: the banner, bars, skeletons, empty view and footnote are
 * created once in the constructor, and each provider gets a section of cards (or web rows) that
 * grows, shrinks and is dropped as scans arrive. ShowStatus is the single refresh path. It
 * reconciles sections with the scanned providers, sorts them into scan order, decides which bars
 * apply, fills their text and relayouts the PageView. Blocks is handed to the PageView as a
 * callback, so the page order follows the sections list. SetBusy records one in-flight action,
 * which both it and BindSection push onto cards, and UpdateEnabled disables the other buttons
 * meanwhile. Clicks and menu items call back into TrayApp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace AISwitch {
	// The main menu of the app.
	//
	// It is one scrolling page (PageView) made of one group per provider plus the
	// desktop footnote. The page hosts it only while it is the current page.
	internal class AccountsView {
		// Segoe MDL2 glyphs.
		private const string GWindow = "\uE8A7";    // OpenInNewWindow
		private const string GSwitch = "\uE8AB";    // SwitchUser
		private const string GRelogin = "\uE77B";   // Permissions
		private const string GDelete = "\uE74D";    // Delete
		private const string GInfo = "\uE946";      // Info
		private const string GRename = "\uE70F";    // Rename

		private readonly TrayApp app;
		private readonly PageView pv;
		/// <summary>
		/// Affects the hero's Compact mode, the gap after the hero and whether the footnote is
		/// shown.
		/// </summary>
		private readonly bool compact;
		private readonly ToolTip tip;
		/// <summary>
		/// Replaced by ApplyTheme; cards, rows, headers and menus created afterwards use the new
		/// value.
		/// </summary>
		private Theme th;

		// Static, always-present blocks. Each is shown only while it applies.
		public readonly HeroBanner Hero;
		private readonly InfoBar ibError;
		private readonly InfoBar ibNotice;
		private readonly InfoBar ibWarn;
		private readonly InfoBar ibUnsaved;
		private readonly InfoBar ibLimit;
		private readonly InfoBar ibSessions;
		private readonly EmptyView empty;
		/// <summary>
		/// Two loading placeholders, wanted only while no status has arrived (status null).
		/// </summary>
		private readonly Skeleton[] skel;
		private readonly TextBlock note;
		// Header of the first group of non-Claude services.
		private readonly TextBlock otherHead;

		/// <summary>
		/// One provider's header plus reusable pools: Cards for ordinary providers, Rows for the
		/// "web" provider. Id matches ProviderStatus.Id.
		/// </summary>
		private class Section {
			public string Id;
			public TextBlock Head;
			public readonly List<CompactCard> Cards = new List<CompactCard>();
			public readonly List<WebRow> Rows = new List<WebRow>();
		}
		/// <summary>
		/// Kept in scan order by ShowStatus; Blocks walks it to build the page.
		/// </summary>
		private readonly List<Section> sections = new List<Section>();

		private AppStatus status;
		private bool busy;
		/// <summary>
		/// A BusyKey such as "claude/work", compared with each card's key to pick the one card that
		/// shows busyText.
		/// </summary>
		private string busyTarget;
		private string busyText;
		// The client the "Joriy login saqlanmagan" bar refers to (for its button).
		private string unsavedPid;

		public static string DesktopNote {
			get { return L.T("Desktop ilova va brauzer: ularning o'zida Sign out / Sign in"); }
		}
		// Long-form footnote. DesktopNote stays a one-liner for the compact page,
		// so the detail goes here.
		public static string DesktopText(AppStatus st) {
			string s = L.T("Ular o'z login'idan foydalanadi, AI Switch ularni almashtirmaydi. Almashtirish uchun ilovaning o'zida Sign out qiling va boshqa akkaunt bilan kiring.");
			// Only the "claude" provider's DesktopAccount is appended; a null status yields just
			// the base text.
			ProviderStatus desk = st == null ? null : st.Find("claude");
			if (desk != null && !string.IsNullOrEmpty(desk.DesktopAccount))
				s += "\n" + L.F("Desktop'da oxirgi ishlatilgan akkaunt: {0}.", desk.DesktopAccount);
			return s;
		}

		// Services grouped under the shared "other services" header.
		private static bool IsOther(string pid) { return pid == "copilot" || pid == "cursor" || pid == "web"; }

		public AccountsView(TrayApp app, PageView pv, Theme theme, bool compact, ToolTip tip) {
			this.app = app;
			this.pv = pv;
			this.compact = compact;
			this.tip = tip;
			th = theme;

			Hero = new HeroBanner(th) { Compact = compact };
			ibError = new InfoBar(th);
			ibNotice = new InfoBar(th);
			ibWarn = new InfoBar(th);
			ibUnsaved = new InfoBar(th);
			ibLimit = new InfoBar(th);
			ibSessions = new InfoBar(th);
			skel = new Skeleton[] { new Skeleton(th), new Skeleton(th) };
			empty = new EmptyView(th);

			note = new TextBlock(th, DesktopNote, UI.F(8.5f), true) { Glyph = GInfo, Inset = 14 };
			otherHead = TextBlock.Header(th, L.T("Boshqa xizmatlar"));

			Control[] all = { Hero, ibError, ibNotice, ibWarn, ibUnsaved, ibLimit, ibSessions,
				skel[0], skel[1], empty, note, otherHead };
			// Every fixed control starts with false in the PageView; the skeletons are then turned
			// on so a placeholder shows before the first ShowStatus.
			foreach (Control c in all) { c.BackColor = th.Bg; pv.Add(c, false); }
			pv.Want(skel[0], true); pv.Want(skel[1], true);

			// A delegate rather than a fixed list, so sections added or dropped later are picked
			// up on every layout.
			pv.Blocks = Blocks;
			// Only the hero gets a custom gap below it (12 or 18, scaled by UI.D); -1 is returned
			// for every other control.
			pv.Gap = (c, next) => c == Hero ? UI.D(compact ? 12 : 18) : -1;
			ibError.ActionClick += delegate { app.RefreshStatus(); };
			// unsavedPid is set by ShowStatus; "claude" is used if it is still null.
			ibUnsaved.ActionClick += delegate { app.SaveCurrent(unsavedPid ?? "claude"); };
			ibLimit.ActionClick += delegate { app.ResumeLast(); };
			ibLimit.CloseClick += delegate { app.DismissLimit(); };
			ibSessions.CloseClick += delegate { app.DismissSessions(); };
			ibNotice.CloseClick += delegate { app.ClearNotice(); };
			Hero.SwitchRequested += delegate(string pid, string name) {
				// Switch requests from the hero are ignored while an action runs.
				if (!busy) app.SwitchTo(pid, name);
			};
			empty.AddBtn.Click += delegate {
				if (!busy) Menus.ShowBelow(app.AddMenu(th), empty.AddBtn);
			};
		}

		// The page as blocks. The fixed UI (hero banner, bars, skeleton, empty
		// view) is its own block at the top; the other-services group is its own
		// block near the bottom; each remaining provider is a block of its own,
		// and the footnote comes last.
		private List<PageBlock> Blocks() {
			// Example: providers claude, copilot, cursor give four blocks: fixed UI, claude, one
			// shared block with otherHead plus the copilot and cursor items, then the footnote.
			List<PageBlock> bs = new List<PageBlock>();
			bs.Add(new PageBlock(false).Add(new Control[] {
				Hero, ibError, ibNotice, ibWarn, ibUnsaved, ibLimit, ibSessions,
				skel[0], skel[1], empty }));

			PageBlock other = new PageBlock(true).Add(new Control[] { otherHead });
			foreach (Section s in sections) {
				if (IsOther(s.Id)) {
					other.Items.AddRange(s.Cards);
					other.Items.AddRange(s.Rows);
				} else {
					PageBlock b = new PageBlock(true).Add(new Control[] { s.Head });
					b.Items.AddRange(s.Cards); b.Items.AddRange(s.Rows);
					bs.Add(b);
				}
			}
			// The other-services block is always added, even when empty; ShowStatus decides
			// whether its header is wanted.
			bs.Add(other);
			bs.Add(new PageBlock(false).Add(new Control[] { note }));
			return bs;
		}

		public void ApplyTheme(Theme t) { th = t; }

		// Everything back to one-line while another menu covers the page.
		public void CollapseAll() {
			// Only cards expand, so web rows need nothing here.
			foreach (Section s in sections)
				foreach (CompactCard card in s.Cards)
					card.SetExpanded(false, false);
		}

		// --- sections ---

		private Section GetSection(ProviderStatus ps) {
			// Reuses an existing section by Id; a new one gets an empty header (SetHead fills it)
			// and goes to the end until ShowStatus sorts.
			Section s = sections.FirstOrDefault(x => x.Id == ps.Id);
			if (s != null) return s;
			s = new Section { Id = ps.Id };
			s.Head = TextBlock.Header(th, "");
			s.Head.BackColor = th.Bg;
			pv.Add(s.Head, false);
			sections.Add(s);
			return s;
		}

		// A provider the scan no longer reports.
		private void DropSection(Section s) {
			// Tooltips are cleared before each card is dropped so the shared ToolTip keeps no
			// entry for it.
			foreach (CompactCard c in s.Cards) {
				tip.SetToolTip(c.More, null); tip.SetToolTip(c, null);
				pv.Drop(c);
			}
			foreach (WebRow r in s.Rows) pv.Drop(r);
			pv.Drop(s.Head);
			sections.Remove(s);
		}

		private void SetHead(Section s, ProviderStatus ps) {
			// The title is only reassigned when it changed; an empty subtitle is stored as null.
			if (s.Head.Text != ps.Title) s.Head.Text = ps.Title;
			s.Head.Sub = string.IsNullOrEmpty(ps.Subtitle) ? null : ps.Subtitle;
		}

		// Web sessions: one row per account. Double-clicking the row opens it,
		// the More button shows its menu.
		private void BindWeb(Section s, ProviderStatus ps, bool show) {
			SetHead(s, ps);
			// A hidden or failed provider gets an empty list, so every row is dropped. Example: 3
			// rows and 1 account drop the last two rows and rebind the first.
			List<Account> list = show && ps.Ok ? ps.Accounts : new List<Account>();
			while (s.Rows.Count < list.Count) {
				WebRow r = new WebRow(th) { BackColor = th.Bg };
				// Handlers read r.P at click time, so a reused row acts on whatever account it was
				// last bound to.
				r.Open.Click += delegate { if (r.P != null) app.OpenWeb(r.P.Name); };
				r.More.Click += delegate { ShowWebMenu(r); };
				r.DoubleClick += delegate { if (r.P != null) app.OpenWeb(r.P.Name); };
				s.Rows.Add(r);
				pv.Add(r, false);
			}
			while (s.Rows.Count > list.Count) {
				WebRow r = s.Rows[s.Rows.Count - 1];
				s.Rows.RemoveAt(s.Rows.Count - 1);
				pv.Drop(r);
			}
			for (int i = 0; i < list.Count; i++) {
				s.Rows[i].Bind(list[i]);
				pv.Want(s.Rows[i], true);
			}
			// Never true for "web", since IsOther covers it; those rows sit under the shared
			// otherHead.
			pv.Want(s.Head, show && !IsOther(ps.Id));
		}

		private void ShowWebMenu(WebRow r) {
			// name and acc are captured now, so menu items act on this account even if the row is
			// rebound before a click.
			if (r.P == null) return;
			string name = r.P.Name;
			ContextMenuStrip m = Menus.Make(th);
			Account acc = r.P;
			m.Items.Add(Menus.Item(L.T("Ochish"), GWindow, th, delegate { app.OpenWeb(name); }));
			m.Items.Add(Menus.Item(L.T("Nom va rang..."), GRename, th, delegate { app.EditLabel("web", acc); }));
			m.Items.Add(new ToolStripSeparator());
			m.Items.Add(Menus.Danger(L.T("O'chirish..."), GDelete, th, delegate { app.Remove("web", name); }));
			ShowMenu(m, r.More);
		}

		// Shown just below the button that opened it.
		private void ShowMenu(ContextMenuStrip m, Control at) {
			Menus.ShowBelow(m, at);
		}

		private void BindSection(Section s, ProviderStatus ps, bool show) {
			// The "web" provider gets rows; every other provider gets cards.
			if (ps.Id == "web") { BindWeb(s, ps, show); return; }

			SetHead(s, ps);
			List<Account> list = show && ps.Ok ? ps.Accounts : new List<Account>();

			while (s.Cards.Count < list.Count) {
				CompactCard c = NewCard(ps.Id);
				s.Cards.Add(c);
				pv.Add(c, false);
			}
			while (s.Cards.Count > list.Count) {
				CompactCard c = s.Cards[s.Cards.Count - 1];
				s.Cards.RemoveAt(s.Cards.Count - 1);
				tip.SetToolTip(c.More, null); tip.SetToolTip(c, null);
				pv.Drop(c);
			}
			for (int i = 0; i < list.Count; i++) {
				CompactCard c = s.Cards[i];
				// Only other-service cards carry a service line, because they share one header;
				// e.g. Title "X" and Subtitle "Y" give "X · Y".
				c.ServiceLine = IsOther(ps.Id) ? ps.Title + " · " + ps.Subtitle : null;
				c.Bind(list[i], ps.Subtitle);
				// Every card gets the busy flag, but only the one whose key equals busyTarget gets
				// the text.
				c.SetBusy(busy, busy && BusyKey(ps.Id, list[i].Name) == busyTarget ? busyText : null);
				pv.Want(c, true);
			}
			pv.Want(s.Head, show && !IsOther(ps.Id));
		}

		private static string BusyKey(string pid, string name) { return pid + "/" + name; }

		private CompactCard NewCard(string pid) {
			CompactCard c = new CompactCard(th) { BackColor = th.Bg, Tip = tip };
			// c.P is read at click time, so the handler follows the card's current binding.
			c.Action.Click += delegate { if (c.P != null) app.SwitchTo(pid, c.P.Name); };
			c.More.Click += delegate { ShowCardMenu(pid, c); };
			// Double-clicking a non-active row switches to it.
			c.DoubleClick += delegate {
				// Ignored for the active account, read-only accounts and while busy.
				if (c.P != null && !c.P.Active && !c.P.ReadOnly && !busy) app.SwitchTo(pid, c.P.Name);
			};
			// Relayouts on every animation step, and scrolls an expanding card into view.
			c.HeightAnimating += delegate {
				pv.Relayout();
				if (c.Expanded) pv.Reveal(c);
			};
			tip.SetToolTip(c.More, L.T("Boshqa amallar"));
			return c;
		}

		private void ShowCardMenu(string pid, CompactCard c) {
			// No menu is shown while busy.
			if (c.P == null || busy) return;
			string name = c.P.Name;
			Account acc = c.P;
			ContextMenuStrip m = Menus.Make(th);
			if (!acc.ReadOnly) {
				if (!acc.Active) {
					m.Items.Add(Menus.Item(L.T("Shu akkauntga o'tish"), GSwitch, th, delegate { app.SwitchTo(pid, name); }));
				}
				// Re-login only makes sense for services that actually sign in.
				if (!Meter.Monthly(pid))
					m.Items.Add(Menus.Item(L.T("Qayta kirish..."), GRelogin, th, delegate { app.AddAccount(pid, name); }));
			}
			// Offered for every account, read-only included.
			m.Items.Add(Menus.Item(L.T("Nom va rang..."), GRename, th, delegate { app.EditLabel(pid, acc); }));
			// Removal is hidden for read-only accounts and for providers where Meter.Monthly is
			// true.
			if (!acc.ReadOnly && !Meter.Monthly(pid)) {
				m.Items.Add(new ToolStripSeparator());
				m.Items.Add(Menus.Danger(L.T("O'chirish..."), GDelete, th, delegate { app.Remove(pid, name); }));
			}
			ShowMenu(m, c.More);
		}

		// --- bind ---

		public void ShowStatus(AppStatus st) {
			// ok is false for a null or failed status; providers is then empty, so every section
			// is dropped below.
			status = st;
			bool ok = st != null && st.Ok;
			List<ProviderStatus> providers = ok ? st.Providers : new List<ProviderStatus>();
			// When no provider has accounts, no section is shown and the empty view appears
			// instead.
			bool any = providers.Any(p => p.Accounts.Count > 0);

			// Sections the scan no longer knows, then one per reported provider.
			foreach (Section s in sections.Where(x => !providers.Any(p => p.Id == x.Id)).ToList())
				DropSection(s);
			foreach (ProviderStatus ps in providers)
				BindSection(GetSection(ps), ps, any && ps.Ok && ps.Accounts.Count > 0);
			// In the order the scan gave.
			sections.Sort((a, b) => providers.FindIndex(p => p.Id == a.Id).CompareTo(providers.FindIndex(p => p.Id == b.Id)));

			// The shared header shows only when at least one other-service card or row is wanted.
			pv.Want(otherHead, sections.Any(x => IsOther(x.Id) &&
				(x.Cards.Any(c => pv.Wants(c)) || x.Rows.Any(r => pv.Wants(r)))));

			Hero.Bind(st);
			pv.Want(Hero, ok && Hero.HasContent);

			List<string> errs = new List<string>();
			// The top-level error comes first, then one "Title: error" line per failing provider;
			// the bar's button calls RefreshStatus.
			if (st != null && !st.Ok) errs.Add(st.Error ?? L.T("Noma'lum xato."));
			foreach (ProviderStatus ps in providers)
				if (!ps.Ok) errs.Add(ps.Title + ": " + (ps.Error ?? L.T("Noma'lum xato.")));
			pv.Want(ibError, errs.Count > 0);
			if (errs.Count > 0)
				ibError.Set(Sev.Error, L.T("Holatni o'qib bo'lmadi"), string.Join("\n", errs), L.T("Qayta urinish"));

			// Short-lived notice from an action (e.g. cancelled Desktop login).
			{
				// Driven entirely by TrayApp's NoticeTitle; closing the bar calls ClearNotice.
				bool show = app.NoticeTitle != null;
				pv.Want(ibNotice, show);
				if (show) ibNotice.Set(app.NoticeSev, app.NoticeTitle, app.NoticeText, null, true);
			}

			List<string> warns = new List<string>();
			// The title prefix is added only when more than one provider has accounts, so a lone
			// provider's warnings read unprefixed.
			bool many = providers.Count(p => p.Accounts.Count > 0) > 1;
			foreach (ProviderStatus ps in providers.Where(p => p.Ok)) {
				string pre = many ? ps.Title + ": " : "";
				foreach (string w in ps.Warnings) warns.Add(pre + w);
				if (ps.EnvOverrides.Count > 0)
					warns.Add(pre + L.F("Bu o'zgaruvchilar login'dan ustun turadi va almashtirishni bekor qiladi: {0}.", string.Join(", ", ps.EnvOverrides)));
				if (ps.Mismatch)
					warns.Add(pre + L.T("Login fayli va ~\\.claude.json dagi akkaunt mos emas. Faol akkauntni qayta tanlang."));
			}
			pv.Want(ibWarn, warns.Count > 0);
			if (warns.Count > 0)
				ibWarn.Set(Sev.Error, L.T("Almashtirish to'liq ishlamasligi mumkin"), string.Join("\n", warns), null);

			// The client's login matches nothing we saved — offer to save it.
			ProviderStatus unsaved = providers.FirstOrDefault(p => p.Ok && p.CanSwitch && p.ActiveAccount == null && !string.IsNullOrEmpty(p.LiveEmail));
			unsavedPid = unsaved == null ? null : unsaved.Id;
			pv.Want(ibUnsaved, unsaved != null);
			if (unsaved != null)
				ibUnsaved.Set(unsaved.Accounts.Count > 0 ? Sev.Warning : Sev.Info,
					L.F("{0}: joriy login saqlanmagan", unsaved.Title),
					unsaved.Accounts.Count > 0
						? L.F("{0} ro'yxatda yo'q akkauntda ({1}). Uni saqlang yoki quyidagi akkauntlardan biriga o'ting.", unsaved.Subtitle, unsaved.LiveEmail)
						: L.F("{0} da {1} bilan kirilgan. Saqlasangiz, boshqa akkauntlar bilan almashtirish mumkin bo'ladi.", unsaved.Subtitle, unsaved.LiveEmail),
					L.T("Saqlash"));

			// The most recent usage-limit event, if any, while its suggestion still applies.
			ProviderStatus lastPs = providers.Where(p => p.Ok && p.Last != null && p.Last.Time.HasValue)
				.OrderByDescending(p => p.Last.Time.Value).FirstOrDefault();
			LimitEvent last = lastPs == null ? null : lastPs.Last;
			// Shown for 12 hours after the event, unless dismissed after it. Example: an event at
			// 10:00 with a dismissal at 09:00 still shows until 22:00.
			bool showLimit = last != null && (DateTime.Now - last.Time.Value).TotalHours < 12 &&
				(!app.LimitDismissed.HasValue || last.Time.Value > app.LimitDismissed.Value);
			pv.Want(ibLimit, showLimit);
			if (showLimit) {
				string hit = last.Account ?? last.Email ?? "?";
				Account cur = lastPs.ActiveAccount;
				string rec;
				// Checked in order: auto-switched, Desktop entry, the hit account still active,
				// else resume on the current one.
				if (last.AutoTo != null)
					rec = L.F("{0} ga avtomatik o'tildi. To'xtagan {1} sessiyasida 'davom et' deb yozing — u yangi akkauntda davom etadi.", last.AutoTo, Fmt.Surface(last.Entry));
				else if ((last.Entry ?? "").StartsWith("claude-desktop"))
					rec = L.T("Desktop ilovada: Sign out qiling va boshqa akkaunt bilan kiring. Sessiyani terminalda ham ochish mumkin.");
				else if (cur != null && cur.Name == last.Account)
					rec = L.F("Boshqa akkauntga o'ting, so'ng to'xtagan {0} sessiyasini davom ettiring.", Fmt.Surface(last.Entry));
				else
					rec = L.F("To'xtagan {0} sessiyasini endi faol akkauntda davom ettirish mumkin.", Fmt.Surface(last.Entry));
				// AutoNote is only appended when no auto-switch happened and auto-switch is
				// enabled for this provider.
				if (last.AutoTo == null && last.AutoNote != null && Settings.AutoSwitch(lastPs.Id))
					rec += "\n" + last.AutoNote;
				// The action button appears only when a session id exists; clicking it calls
				// ResumeLast.
				ibLimit.Set(Sev.Warning, L.F("Limit tugadi: {0}, {1}", hit, Fmt.Time(last.Time)), rec,
					string.IsNullOrEmpty(last.SessionId) ? null : L.T("Ochish"), true);
			}

			// Sessions still open after a recent switch.
			List<ProviderStatus> stale = providers.Where(p => p.Ok && p.Accounts.Count > 0 && p.Terminal + p.VsCode > 0 &&
				p.SwitchedAt.HasValue && (DateTime.Now - p.SwitchedAt.Value).TotalMinutes < 30 &&
				(!app.SessionsDismissedAt.HasValue || app.SessionsDismissedAt.Value < p.SwitchedAt.Value)).ToList();
			// Stale means a provider has accounts, open terminal or VS Code sessions, a switch
			// under 30 minutes old, and no dismissal since that switch. Example: a switch at 10:00
			// and a dismissal at 09:50 show the bar until 10:30.
			bool showStale = stale.Count > 0;
			pv.Want(ibSessions, showStale);
			if (showStale)
				ibSessions.Set(Sev.Info, L.T("Ochiq sessiyalarni qayta oching"),
					string.Join("\n", stale.Select(p => p.SessionHint ?? Fmt.Sessions(p))) + "\n" + L.T("Shunda ular faol akkauntda ishlaydi."), null, true);

			pv.Want(skel[0], st == null);
			pv.Want(skel[1], st == null);

			// No client signed in: an empty state instead of the accounts.
			pv.Want(empty, ok && !any);
			// The footnote is compact-only and needs accounts, but its tooltip is refreshed
			// regardless.
			pv.Want(note, ok && any && compact);
			tip.SetToolTip(note, DesktopText(st));
			UpdateEnabled();
			pv.Relayout();
		}

		/// <summary>
		/// Cards are handled separately, by SetBusy and BindSection.
		/// </summary>
		private void UpdateEnabled() {
			empty.AddBtn.Enabled = !busy;
			Hero.SetBusy(busy);
			ibUnsaved.ActionBtn.Enabled = !busy;
			ibLimit.ActionBtn.Enabled = !busy;
		}

		public void SetBusy(bool on, string target, string text) {
			// Hand keyboard focus away from the button that triggered this — a
			// focused control is drawn with a dashed focus frame in Windows.
			if (on && pv.Page.ContainsFocus) {
				Form fm = pv.FindForm();
				// Any failure from clearing the active control is swallowed, so the busy state is
				// still applied.
				if (fm != null) { try { fm.ActiveControl = null; } catch {} }
			}
			// Target and text are cleared when busy ends, so no card keeps an old label.
			busy = on; busyTarget = on ? target : null; busyText = on ? text : null;
			foreach (Section s in sections)
				foreach (CompactCard c in s.Cards)
					c.SetBusy(busy, busy && c.P != null && BusyKey(s.Id, c.P.Name) == busyTarget ? busyText : null);
			UpdateEnabled();
		}
	}
}
