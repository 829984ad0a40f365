/*
 * The program itself: it owns the tray icon and its menu, the main window (created on first use
 * and then only hidden), the taskbar gauge, the global hotkey, the poll and the theme, and it is
 * what every page calls back into. Core calls that read files, wait on processes or reach a server
 * run on a background thread (Bg); their results come back on the UI thread, where every view
 * call happens. State-changing members end by syncing the pages (SyncToggles). Until the
 * first-start setup is done the program is "pending": the tray offers only the setup, and nothing
 * is read or polled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace AISwitch
{
    /// <summary>
    /// An ApplicationContext with no main form, so hiding or closing the window does not end the
    /// message loop; only ExitThread, called at the end of ExitApp, does. One instance is built per
    /// run, after FirstInstance has returned true.
    /// </summary>
    internal sealed class TrayApp : ApplicationContext
    {
        /// <summary>
        /// Private-use characters handed as the glyph argument to Menus.Item, Menus.Rich and
        /// Menus.Sub; GCheck marks the active account and the active context in the tray menu.
        /// </summary>
        const string GCheck = "\uE73E", GWindow = "\uE8A7", GSettings = "\uE713", GNext = "\uE8AB", GResume = "\uE768", GSave = "\uE74E";

        /// <summary>
        /// The current theme, passed to every dialog, page and menu built from here; OnPreferences
        /// replaces it when the apps' dark or light mode changes, so anything holding the old
        /// object keeps the old colours until rebuilt.
        /// </summary>
        Theme th;
        /// <summary>
        /// Created first and with its handle at once, so BeginInvoke (Ui) works from background
        /// threads before any window exists; it is also the window the global hotkey is registered
        /// to.
        /// </summary>
        readonly Sink ui;
        readonly NotifyIcon tray;
        /// <summary>
        /// Ticks every second, but only starts in Start, so nothing polls or syncs while the setup
        /// is pending.
        /// </summary>
        readonly System.Windows.Forms.Timer timer;
        /// <summary>
        /// Null until the first ShowWindow; after that the window is only hidden, and is closed
        /// just once, in ExitApp.
        /// </summary>
        AppWindow win;
        /// <summary>
        /// Null while the gauge setting is off or when TaskbarWidget.Open found no taskbar to dock
        /// to.
        /// </summary>
        TaskbarWidget widget;
        /// <summary>
        /// The last status Bind received; null until the first read completes, which is why most
        /// members check it before use.
        /// </summary>
        AppStatus status;
        /// <summary>
        /// True until the first-start setup (consent, licence, tools page) is done.
        /// </summary>
        bool pending;
        /// <summary>
        /// busy: an account action (Work) is running; refreshing: a UserRefresh is in flight;
        /// polling: Poll's background part is running; hinted: the keeps-running balloon was shown;
        /// versionShown: the new-version balloon was shown. The last two last only for this run.
        /// </summary>
        bool busy, refreshing, polling, hinted, versionShown;
        /// <summary>
        /// Counts open modal dialogs; Modal raises it around every dialog call, so nested dialogs
        /// count up and InModal stays true until the outer one closes.
        /// </summary>
        int modal;
        /// <summary>
        /// When Tick next calls Poll; Poll sets it 60 seconds ahead before its work starts.
        /// </summary>
        DateTime nextPoll;
        /// <summary>
        /// Limit events at or before this moment are never announced, so a limit hit before the
        /// program started does not raise a balloon on the first read.
        /// </summary>
        readonly DateTime started = DateTime.Now;
        // Last limit event already announced, per provider.
        readonly Dictionary<string, DateTime?> limitSeen = new Dictionary<string, DateTime?>();
        /// <summary>
        /// The first element of the last Channel.Notice shown; a notice whose first element differs
        /// is shown once more.
        /// </summary>
        string noticeSeen;
        // What a click on the current balloon does; one at a time.
        Action balloonAct;
        /// <summary>
        /// Kept so ExitApp can set it and wake the listener thread, which then sees Exiting and
        /// returns.
        /// </summary>
        EventWaitHandle exitEvent;
        // Our own Installer.Uninstall signals this process's Exit event too.
        static bool uninstalling;
        /// <summary>
        /// Held from FirstInstance for the life of the process; ReleaseSingle lets go of it before
        /// an update starts the new copy and on exit.
        /// </summary>
        static Mutex single;

        /// <summary>
        /// Order matters: the sink exists before anything may marshal, the tray menu and handlers
        /// exist before the icon becomes visible, and the exit listener starts before the setup
        /// decision, so even a pending program answers the installer and the Show event.
        /// </summary>
        public TrayApp(bool startHidden, string page)
        {
            // The theme follows the system's apps mode at start; OnPreferences keeps it in step
            // afterwards.
            th = Theme.Make(Theme.AppsDark());
            ui = new Sink(this);
            tray = new NotifyIcon { Text = "AI Switch" };
            // Any failure extracting the executable's own icon falls back to the stock application
            // icon, so the tray always has one.
            try { tray.Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath); } catch { tray.Icon = SystemIcons.Application; }
            tray.ContextMenuStrip = NewMenu();
            // A left click toggles the window, but not while a modal dialog is open, where a
            // second window would sit behind the dialog.
            tray.MouseClick += delegate(object s, MouseEventArgs e) { if (e.Button == MouseButtons.Left && !InModal) ToggleWindow(); };
            // The action is taken and cleared before it runs, so a balloon the action itself shows
            // keeps its own click action.
            tray.BalloonTipClicked += delegate { Action a = balloonAct; balloonAct = null; if (a != null) a(); };
            // A closed or timed-out balloon drops its action, so a later click on a balloon
            // without one does nothing.
            tray.BalloonTipClosed += delegate { balloonAct = null; };
            tray.Visible = true;
            timer = new System.Windows.Forms.Timer { Interval = 1000 };
            timer.Tick += delegate { Tick(); };
            // SystemEvents holds static handlers; ExitApp removes this one again.
            SystemEvents.UserPreferenceChanged += OnPreferences;
            ListenExit();
            // Setup.Needed is read once here; from then on pending is cleared only by Start.
            pending = Setup.Needed;
            // A start from autostart never opens the wizard by itself: a balloon asks for it.
            if (!pending) Start(startHidden, page);
            else if (startHidden) NeedBalloon(StartSetup);
            else ui.BeginInvoke(new Action(StartSetup));
        }

        // ---- state the pages read ---------------------------------------------
        public bool InModal { get { return modal > 0; } }
        /// <summary>
        /// Set by RegisterHotkey when another program already owns the combination, or when
        /// registration threw while the hotkey is on.
        /// </summary>
        public bool HotkeyBusy { get; private set; }
        /// <summary>
        /// AlertTesting, Licensing and Updating are true while the matching background job runs;
        /// the pages read them in SyncToggles to disable their buttons.
        /// </summary>
        public bool AlertTesting { get; private set; }
        public bool Licensing { get; private set; }
        public bool Updating { get; private set; }
        /// <summary>
        /// The notice bar's contents, set by Notice and cleared by ClearNotice; NoticeSev picks its
        /// colour.
        /// </summary>
        public string NoticeTitle { get; private set; }
        public string NoticeText { get; private set; }
        public Sev NoticeSev { get; private set; }
        /// <summary>
        /// Set to the current time by DismissLimit and DismissSessions; the pages compare these
        /// times with the status they show.
        /// </summary>
        public DateTime? LimitDismissed { get; private set; }
        public DateTime? SessionsDismissedAt { get; private set; }
        /// <summary>
        /// Set once by ExitApp; Bind, Poll, Balloon, the theme handler and the exit listener all
        /// stop acting once it is true.
        /// </summary>
        internal bool Exiting { get; private set; }

        /// <summary>
        /// The window's shell, or null before the window's first showing; every view call here
        /// checks it first.
        /// </summary>
        IStatusView View { get { return win == null ? null : win.Shell; } }
        /// <summary>
        /// Dialogs are owned by the window only while it is visible; otherwise they get no owner
        /// and stand alone, as from the tray.
        /// </summary>
        IWin32Window Owner { get { return win != null && win.Visible ? win : null; } }

        // ---- start -------------------------------------------------------------

        /// <summary>
        /// One program per data home; false when another one runs. Without --tray the other one is
        /// asked to show its window. Where named kernel objects are per process (mono) this finds
        /// no other instance.
        /// </summary>
        internal static bool FirstInstance(bool quiet)
        {
            // Starts true, so a failure creating the mutex is logged and this process carries on
            // as the first instance.
            bool created = true;
            // The mutex is requested with initial ownership; created is false when the name
            // already existed, meaning another program with the same data home is running.
            try { single = new Mutex(true, Sys.InstanceName("Mutex"), out created); }
            catch (Exception ex) { LogError(ex); }
            // A first instance keeps the mutex in the static field, so it stays owned until
            // ReleaseSingle.
            if (created) return true;
            // quiet is the --tray start: a second tray start just ends, while any other start asks
            // the running copy to show itself through its Show event.
            if (!quiet)
                try { using (EventWaitHandle show = EventWaitHandle.OpenExisting(Sys.InstanceName("Show"))) show.Set(); }
                catch (Exception ex) { LogError(ex); }
            // Any failure to open or set the Show event is logged; the answer stays false so this
            // copy still ends.
            return false;
        }

        /// <summary>
        /// A null exception is logged as "?" so the log line is never empty.
        /// </summary>
        internal static void LogError(Exception ex) { Store.Log("gui-error.log", ex == null ? "?" : ex.ToString()); }

        // The setup is done: from here the window, hotkey, gauge and poll run.
        void Start(bool hidden, string page)
        {
            // Cleared first, so the ShowWindow below opens the window instead of going back to the
            // setup.
            pending = false;
            // The hotkey, gauge and timer start here and not in the constructor, so a pending
            // program holds no hotkey and shows no gauge.
            RegisterHotkey();
            ShowWidget();
            timer.Start();
            // One poll right away rather than waiting for the first Tick; it also sets nextPoll a
            // minute ahead.
            Poll();
            // An autostart (hidden) start stays in the tray; page names the window page to open
            // first.
            if (!hidden) ShowWindow(page);
        }

        /// <summary>
        /// The first-start pages. A language pick shows them again in that language; declining
        /// ends the program; a key is activated and the pages come back until the licence is in.
        /// </summary>
        void StartSetup()
        {
            // StartSetup can be reached from the tray menu, a balloon, ShowWindow and itself; this
            // guard stops a second wizard while one is open or after the setup is done.
            if (InModal || !pending) return;
            // Modal counts the wizard as an open dialog, so the tray click and account actions
            // wait for it.
            SetupResult r = Modal(() => Setup.Show(th));
            // Order of the outcomes: a language pick wins (SetLanguage with fromSetup true calls
            // StartSetup again), then a decline exits, then a key is activated with StartSetup as
            // what runs after the result, which brings the pages back while the licence is still
            // missing; otherwise the pages return while Setup.Needed holds, or the program starts
            // with its window shown.
            if (r.Lang != null) SetLanguage(r.Lang, true);
            else if (!r.Accepted) ExitApp();
            else if (r.Key != null) Activate(r.Key, null, StartSetup);
            else if (Setup.Needed) StartSetup();
            else Start(false, null);
        }

        // Setup or licence pending: a balloon (and the tray's first item) leads to it.
        void NeedBalloon(Action act)
        {
            // keyOnly: consent is given and the setup was finished before, so only the licence is
            // missing and the balloon talks about the key.
            bool keyOnly = Setup.Consented && Settings.GetBool("setupDone", false);
            // problem selects the "licence not working" title and its shorter body; without
            // keyOnly it is never checked.
            bool problem = keyOnly && License.Info.Problem != null;
            // act runs when the balloon is clicked: StartSetup at start, EnterLicenseKey when a
            // poll or deactivation finds the licence gone.
            Balloon(problem ? L.T("Litsenziya ishlamayapti") : "AI Switch",
                !keyOnly ? L.T("Ishni boshlash uchun bir martalik sozlash kerak. Ochish uchun shu yerni bosing.")
                : problem ? L.T("Kalit kiritish uchun shu yerni bosing.") : L.T("Litsenziya kaliti kerak. Kiritish uchun shu yerni bosing."),
                ToolTipIcon.Warning, act);
        }

        // Installer.StopRunning (install, update, uninstall) sets the named Exit event.
        void ListenExit()
        {
            // Creating the events or the thread may fail; the failure is logged and the program
            // runs without the listener.
            try
            {
                // Auto-reset: each Set wakes one wait and resets itself, so the loop does not spin
                // on an event it has already handled.
                exitEvent = new EventWaitHandle(false, EventResetMode.AutoReset, Sys.InstanceName("Exit"));
                // The same name FirstInstance opens from a second start.
                EventWaitHandle show = new EventWaitHandle(false, EventResetMode.AutoReset, Sys.InstanceName("Show"));
                var handles = new WaitHandle[] { exitEvent, show };
                // A background thread, so it never keeps the process alive after ExitThread.
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            // WaitAny gives the index of the handle that was set: 0 for Exit, 1
                            // for Show, in the order of the handles array.
                            int i = WaitHandle.WaitAny(handles);
                            // ExitApp sets Exiting before it sets exitEvent, so its own wake-up
                            // ends the thread here.
                            if (Exiting) return;
                            // Our own update or uninstall stops "running copies", this one included.
                            if (i == 0 && !Updating && !uninstalling) Ui(ExitApp);
                            else if (i == 1) Ui(() => ShowWindow(null));
                        }
                    }
                    catch (Exception ex) { LogError(ex); }
                }) { IsBackground = true, Name = "exit-event" }.Start();
            }
            catch (Exception ex) { LogError(ex); }
        }

        // ---- window ------------------------------------------------------------

        internal void ShowWindow(string page)
        {
            // While pending, any request for the window becomes the setup instead.
            if (pending) { StartSetup(); return; }
            // The first showing builds the window on the asked page and fills it at once from the
            // last status, if one was read.
            if (win == null)
            {
                win = new AppWindow(this, th, page);
                if (status != null) win.Shell.ShowStatus(status);
            }
            else if (page != null) win.Shell.Select(page, false);
            // Show, restore from minimised, then Activate, so the window comes to the front from
            // either hidden or minimised.
            win.Show();
            if (win.WindowState == FormWindowState.Minimized) win.WindowState = FormWindowState.Normal;
            win.Activate();
            // Toggles are synced right away instead of waiting for the next Tick.
            win.Shell.SyncToggles();
        }

        internal void ToggleWindow()
        {
            // A window that exists but is hidden or minimised counts as not visible only when
            // hidden; minimised still reports Visible and is hidden here.
            if (win != null && win.Visible) HideWindow(false);
            else ShowWindow(null);
        }

        /// <summary>
        /// byUser: the close box; the first time a balloon tells that the program keeps running.
        /// </summary>
        internal void HideWindow(bool byUser)
        {
            // Nothing to hide before the first showing.
            if (win == null) return;
            win.Hide();
            // Only the close box shows the hint, and only once per run; a toggle from the tray or
            // gauge hides silently.
            if (!byUser || hinted) return;
            hinted = true;
            Balloon(L.T("AI Switch ishlashda davom etadi"),
                L.T("Soat yonidagi ko'rsatkich yoki tray ikonkasidan boshqaring. To'liq chiqish: o'ng tugma → Chiqish."), ToolTipIcon.Info, null);
        }

        // ---- status ------------------------------------------------------------

        public void RefreshStatus()
        {
            // While pending nothing is read; Start's Poll is the first read.
            if (pending) return;
            // A failed read becomes a status with Ok false and the exception's message, so the
            // pages and tooltip show the error.
            Bg(() => Engine.Status(), (st, ex) => Bind(st ?? new AppStatus { Ok = false, Error = ex.Message }));
        }

        public void UserRefresh()
        {
            // One user refresh at a time; the flag and the view's spinner are cleared in the
            // completion, whatever the outcome.
            if (refreshing || pending) return;
            refreshing = true;
            if (View != null) View.SetRefreshing(true);
            // As `aiswitch usage --force`: usage is fetched again and keys refreshed.
            Bg(() => { Engine.FetchUsage(true, true); return Engine.Status(); }, (st, ex) =>
            {
                refreshing = false;
                if (View != null) View.SetRefreshing(false);
                Bind(st ?? new AppStatus { Ok = false, Error = ex.Message });
            });
        }

        // Every status read ends here: pages, tooltip, gauge and the limit balloon.
        void Bind(AppStatus st)
        {
            // Results that arrive after ExitApp are dropped, since the tray icon has been disposed
            // by then.
            if (Exiting) return;
            // Stored first, so Rebind, the tray menu and the hotkey see the same status the pages
            // show.
            status = st;
            if (View != null) View.ShowStatus(st);
            tray.Text = Tip(st);
            if (widget != null) widget.Bind(st);
            // Every provider is checked on every read; CheckLimit's own per-provider memory keeps
            // a balloon from repeating.
            foreach (ProviderStatus p in st.Providers) CheckLimit(p);
        }

        // Tooltip: error, no active account, or the active account with its usage (≤ 63 chars).
        static string Tip(AppStatus st)
        {
            // One failing provider is enough to make the whole tooltip an error.
            if (!st.Ok || st.Providers.Any(p => !p.Ok)) return L.T("AI Switch: xato");
            // The first provider in status order, web excluded, that has an active account.
            Account a = st.Providers.Where(p => p.Id != "web").Select(p => p.ActiveAccount).FirstOrDefault(x => x != null);
            if (a == null) return L.T("AI Switch: faol akkaunt yo'q");
            // For example "AI Switch: " plus an account shown as B and its Fmt.Short usage;
            // anything past 63 characters is cut off, with no ellipsis.
            string s = "AI Switch: " + a.Display + " · " + Fmt.Short(a);
            return s.Length > 63 ? s.Substring(0, 63) : s;
        }

        // A limit event newer than the last one seen (and than the program's start) gets a balloon.
        void CheckLimit(ProviderStatus p)
        {
            // Skipped: failed providers, events without a time, events from before this start, and
            // events flagged Quiet.
            LimitEvent e = p.Last;
            if (!p.Ok || e == null || !e.Time.HasValue || e.Time.Value <= started || e.Quiet) return;
            DateTime? seen;
            // A second read of the same event (time equal to or older than the one seen) is
            // ignored; a provider with no entry yet always passes.
            if (limitSeen.TryGetValue(p.Id, out seen) && seen.HasValue && e.Time.Value <= seen.Value) return;
            // Recorded before the balloon, so an event is announced once even if the balloon is
            // never seen.
            limitSeen[p.Id] = e.Time;
            // The account name wins over the email; neither gives "?".
            string who = e.Account ?? e.Email ?? "?";
            // pid is copied so the click action captures this provider's id and not a field that
            // changes.
            string next = NextFree(p), pid = p.Id, body;
            Action act = null;
            // Body by case: an automatic switch already happened; the desktop app, which needs a
            // manual sign-out; no free account, where a click opens the window; otherwise a click
            // switches to the next free account.
            if (e.AutoTo != null)
                body = L.F("{0} ga avtomatik o'tildi. To'xtagan {1} sessiyasida 'davom et' deb yozing — u yangi akkauntda davom etadi.", e.AutoTo, Fmt.Surface(e.Entry));
            else if ((e.Entry ?? "").StartsWith("claude-desktop")) body = L.T("Desktop ilovada: Sign out qiling va boshqa akkaunt bilan kiring.");
            else if (next == null) { body = L.T("Ikkinchi akkaunt qo'shilmagan. Oynani ochish uchun bosing."); act = () => ShowWindow(null); }
            else { body = L.F("Shu yerni bosing — {0} akkauntiga o'tiladi.", next); act = () => SwitchTo(pid, next); }
            // AutoNote is added only when no automatic switch happened.
            if (e.AutoTo == null && e.AutoNote != null) body += "\n" + e.AutoNote;
            Balloon(e.AutoTo != null ? L.F("{0} limitda → {1} ga o'tildi", e.AutoFrom ?? who, e.AutoTo) : L.F("{0} limiti tugadi", who),
                body, ToolTipIcon.Warning, act);
        }

        // The account after the active one, skipping those held in a context's own folder.
        static string NextFree(ProviderStatus p)
        {
            // i is -1 when no account is active. Then k runs 1..n and visits every account;
            // otherwise k runs 1..n-1 and visits every other account once, starting after the
            // active one. Example: n = 3, active at 1: checks 2, then 0. No accounts: the loop
            // never runs, so the modulo by zero is never reached.
            int i = p.Accounts.FindIndex(a => a.Active), n = p.Accounts.Count;
            for (int k = 1; k < n + (i < 0 ? 1 : 0); k++)
            {
                Account a = p.Accounts[(i + k) % n];
                // Read-only accounts and those with a Slot (held in a context's own folder) are
                // skipped, as is the active one.
                if (!a.Active && !a.ReadOnly && string.IsNullOrEmpty(a.Slot)) return a.Name;
            }
            return null;
        }

        // ---- poll --------------------------------------------------------------

        void Tick()
        {
            // While the window is visible its toggles follow state once a second.
            if (win != null && win.Visible) win.Shell.SyncToggles();
            // nextPoll starts at DateTime's minimum, so a Tick before any Poll polls at once.
            if (DateTime.Now >= nextPoll) Poll();
        }

        /// <summary>
        /// Carries the background poll's results to the UI thread; Notes starts empty so a failed
        /// Notifier step still leaves a list to read.
        /// </summary>
        sealed class PollResult { public AppStatus St; public List<Note> Notes = new List<Note>(); public bool Dropped; }

        // Every minute: Codex limit poll, usage (self-throttled), status, notes, channel, licence.
        void Poll()
        {
            // One poll at a time, and none while pending or exiting.
            if (polling || pending || Exiting) return;
            polling = true;
            // Set before the work, so Tick does not start a second poll while a slow one runs.
            nextPoll = DateTime.Now.AddSeconds(60);
            Bg(() =>
            {
                var r = new PollResult();
                // Each side step runs in Quiet, so one failing step is logged and the rest still
                // run; the Codex poll and usage fetch come before Status so the status reads their
                // fresh data.
                Quiet(() => Engine.Codex.Poll());
                Quiet(() => Engine.FetchUsage(false));
                // Status is not wrapped: if it throws, Bg hands a null result and the exception to
                // the completion.
                r.St = Engine.Status();
                // Notes are worked out from the fresh status and sent to the alert channels; the
                // first one also becomes a balloon below.
                Quiet(() => { r.Notes = Notifier.Check(r.St); Alerts.Send(r.Notes, false); });
                Quiet(() => { if (Channel.Allowed) Channel.Check(false); });
                // Dropped is true only when a licence refresh actually ran and the licence is no
                // longer valid afterwards.
                Quiet(() => r.Dropped = License.RefreshIfDue(false) && !License.Ok);
                return r;
            }, (r, ex) =>
            {
                // Cleared first, so a failed poll does not stop the next one.
                polling = false;
                // A null result means Status threw; it is only logged, and the pages keep the last
                // status.
                if (r == null) { LogError(ex); return; }
                Bind(r.St);
                // Only the first note gets a balloon, since one balloon is shown at a time.
                if (r.Notes.Count > 0)
                {
                    Note n = r.Notes[0];
                    // Notes with an action show Text, others Info; priority 2 or higher gets the
                    // warning icon. The action name picks the click: switch, sign in again, open
                    // the analytics page, or nothing.
                    Balloon(n.Title, n.Act != null ? n.Text : n.Info, n.Pri >= 2 ? ToolTipIcon.Warning : ToolTipIcon.Info,
                        n.Act == "switch" ? () => SwitchTo(n.Pid, n.Name) : n.Act == "relogin" ? () => AddAccount(n.Pid, n.Name)
                        : n.Act == "window" ? () => ShowWindow("analytics") : (Action)null);
                }
                // Element 0 is compared with the last one shown and element 1 is the text, so each
                // new notice is shown once.
                string[] notice = Channel.Notice;
                if (notice != null && notice[0] != noticeSeen)
                {
                    noticeSeen = notice[0];
                    Balloon(L.T("Ishlab chiquvchi xabari"), notice[1], ToolTipIcon.Info, null);
                }
                // The new-version balloon appears once per run; clicking it opens the about page.
                if (Channel.NewVersion != null && !versionShown)
                {
                    versionShown = true;
                    Balloon("AI Switch", L.F("Yangi versiya chiqqan: {0}", Channel.NewVersion), ToolTipIcon.Info, () => ShowWindow("about"));
                }
                // A lost licence leads to the key prompt through a warning balloon.
                if (r.Dropped) NeedBalloon(EnterLicenseKey);
            });
        }

        /// <summary>
        /// Swallows and logs any exception, for steps whose failure must not stop what follows.
        /// </summary>
        static void Quiet(Action a) { try { a(); } catch (Exception ex) { LogError(ex); } }

        // ---- accounts ----------------------------------------------------------

        public void SwitchTo(string pid, string name) { Switch(pid, name, false); }

        // hot: from the hotkey, whose balloon carries the provider's own session hint.
        void Switch(string pid, string name, bool hot)
        {
            // A switch is refused while another account action runs, a dialog is open, or the
            // setup is pending.
            if (busy || InModal || pending) return;
            // The balloon is built only on success; a failure goes to the notice bar through Work.
            Work(pid, name, L.T("O'tilmoqda…"), () => Engine.Get(pid).Use(name, false), L.T("Almashtirib bo'lmadi"), r => SwitchBalloon(r, hot));
        }

        void SwitchBalloon(SwitchResult r, bool hot)
        {
            // A web account "switch" only opens the browser.
            if (r.AlreadyActive) return;
            // status may be older than the switch; it is only used for the provider's hints.
            ProviderStatus ps = status == null ? null : status.Find(r.Provider);
            var lines = new List<string> { (r.From ?? "?") + " → " + r.To + (string.IsNullOrEmpty(r.Email) ? "" : " (" + r.Email + ")") };
            lines.AddRange(r.Warnings);
            lines.AddRange(r.NextSteps);
            if (ps != null && ps.AfterSwitchHint != null) lines.Add(ps.AfterSwitchHint);
            // From the hotkey the provider's session hint replaces the generic reopen hint, which
            // is only added when some terminal or VS Code sessions were counted.
            if (hot && ps != null && ps.SessionHint != null) lines.Add(ps.SessionHint);
            else if (r.Terminal + r.VsCode > 0) lines.Add(L.T("Ochiq sessiyalarni qayta oching: VS Code — Reload Window, terminal — /exit, so'ng claude --continue."));
            if (r.CanResume) lines.Add(L.T("To'xtagan sessiya: menyu → To'xtagan sessiyani ochish."));
            // Any warning changes both the title and the icon.
            Balloon(r.Warnings.Count > 0 ? L.T("Almashtirildi, lekin e'tibor bering") : L.T("Akkaunt almashtirildi"),
                string.Join("\n", lines), r.Warnings.Count > 0 ? ToolTipIcon.Warning : ToolTipIcon.Info, null);
        }

        public bool IsNextCombo(Keys keyData)
        {
            // Only used for key presses the window receives itself, where the global hotkey may
            // not fire.
            KeyCombo c = Settings.NextCombo;
            // Win combos have no Keys form; the global hotkey covers them.
            return Settings.HotkeyOn && (c.Mods & KeyCombo.ModWin) == 0 && keyData == ComboKeys(c);
        }

        /// <summary>
        /// Example: Ctrl+Shift+F12 gives Keys.F12 | Keys.Control | Keys.Shift, which is what
        /// keyData holds for that press.
        /// </summary>
        static Keys ComboKeys(KeyCombo c)
        {
            // KeyCombo's virtual-key codes are the Keys values of the same keys.
            return (Keys)c.Vk | ((c.Mods & KeyCombo.ModCtrl) != 0 ? Keys.Control : 0)
                | ((c.Mods & KeyCombo.ModAlt) != 0 ? Keys.Alt : 0) | ((c.Mods & KeyCombo.ModShift) != 0 ? Keys.Shift : 0);
        }

        /// <summary>
        /// The order of the checks decides the balloon: busy or modal first, then no status yet,
        /// then fewer than two Claude accounts, then no free account; only then the switch. next is
        /// worked out up front but used only in the last two cases.
        /// </summary>
        public void SwitchNextClaude()
        {
            ProviderStatus ps = status == null ? null : status.Find("claude");
            string next = ps == null ? null : NextFree(ps);
            if (busy || InModal) Balloon("AI Switch", L.T("Hozir boshqa amal bajarilmoqda — birozdan keyin qayta bosing."), ToolTipIcon.Info, null);
            else if (status == null) Balloon("AI Switch", L.T("Holat hali o'qilmadi — birozdan keyin qayta bosing."), ToolTipIcon.Info, null);
            else if (ps == null || ps.Accounts.Count < 2) Balloon("AI Switch", L.T("Ikkinchi akkaunt qo'shilmagan. Oynani ochish uchun bosing."), ToolTipIcon.Info, () => ShowWindow(null));
            else if (next == null) Balloon("AI Switch", L.T("O'tish uchun boshqa akkaunt yo'q (qolganlari alohida oynada)."), ToolTipIcon.Info, null);
            else Switch("claude", next, true);
        }

        public void SaveCurrent(string pid)
        {
            // Ignored while another action runs or a dialog is open.
            if (busy || InModal) return;
            ProviderStatus ps = status == null ? null : status.Find(pid);
            // The suggested name is the first free letter, also used as the example in the prompt
            // text.
            string def = FreeLetter(ps);
            string name = Ask(L.T("Joriy login'ni saqlash"),
                L.F("{0}: hozirgi login ({1}) uchun qisqa nom yozing (masalan {2}).\n\nLogin shifrlangan holda saqlanadi, keyin boshqa akkauntlar bilan bir bosishda almashasiz.",
                    ps == null ? pid : ps.Title, ps == null ? "?" : ps.LiveEmail, def), def, NameError);
            // Null means the prompt was cancelled.
            if (name == null) return;
            // "!" lines are warnings, shown as the notice; the rest go to a balloon.
            Work(pid, name, null, () => Engine.Get(pid).Save(name, false), L.T("Saqlab bo'lmadi"), lines =>
            {
                // Example: lines "!token expires soon" and "saved" give the notice "token expires
                // soon"; with no "!" lines all of them go to a balloon, or the name alone when
                // there are none.
                List<string> warn = lines.Where(l => l.StartsWith("!")).Select(l => l.Substring(1)).ToList();
                if (warn.Count > 0) Notice(Sev.Warning, L.T("Saqlandi"), string.Join("\n", warn));
                else Balloon(L.T("Saqlandi"), string.Join("\n", lines.DefaultIfEmpty(name)), ToolTipIcon.Info, null);
            });
        }

        // The first letter A-Z no saved account uses, as setup's tools page suggests.
        static string FreeLetter(ProviderStatus ps)
        {
            // Example: accounts A and B give "C"; with no status every name is free, so "A".
            for (char c = 'A'; c <= 'Z'; c++)
                if (ps == null || !ps.Accounts.Any(a => a.Name == c.ToString())) return c.ToString();
            // All 26 letters taken: "A" is suggested anyway and NameError or the overwrite
            // question handles it.
            return "A";
        }

        static string NameError(string v)
        {
            // The check Ask runs on each answer: null accepts, a message sends the user back.
            return Store.ValidName(v) ? null : L.T("Nom faqat lotin harf, raqam, _ . - dan iborat bo'lsin (32 belgigacha).");
        }

        /// <summary>
        /// Sign-in runs in the CLI, in its own console window (`aiswitch add … --pause` waits for
        /// Enter there); the status is read again when it ends. name null: ask for a new name.
        /// </summary>
        public void AddAccount(string pid, string name)
        {
            // Also refused while the setup is pending.
            if (busy || InModal || pending) return;
            ProviderStatus ps = status == null ? null : status.Find(pid);
            // A named account is a sign-in again, which needs -Force to replace the stored login.
            bool force = name != null;
            if (name == null)
            {
                name = Ask(Engine.Get(pid).Title, L.T("Yangi akkaunt uchun qisqa nom yozing (masalan B).\n\nKeyin oyna ochiladi va brauzer orqali o'sha akkaunt bilan kirasiz. Brauzer o'zi boshqa akkaunt bilan kirib ketsa, havolani inkognito oynada oching. Hozirgi login'ga tegilmaydi."),
                    FreeLetter(ps), NameError);
                if (name == null) return;
                string n = name;
                // A typed name that already exists also means a sign-in again, and it is confirmed
                // first.
                force = ps != null && ps.Accounts.Any(a => a.Name == n);
                if (force && !YesNo(L.F("{0} allaqachon bor. Qayta kirib, uning login'ini yangilaysizmi?", name), MessageBoxIcon.Question)) return;
            }
            else if (!YesNo(L.F("{0} akkauntiga brauzer orqali qayta kirasizmi? (Login muddati yangilanadi.)", name), MessageBoxIcon.Question)) return;
            string cli = Sys.CliLaunchPath;
            // Checked here so a missing CLI gets a clear notice instead of a failed process start.
            if (!File.Exists(cli)) { Notice(Sev.Error, L.T("Oynani ochib bo'lmadi"), L.F("Terminal buyrug'i topilmadi: {0}", cli)); return; }
            // For example "add claude B -Force --pause"; --pause keeps the console open until
            // Enter is pressed.
            ProcessStartInfo psi = Sys.Psi(cli, "add " + pid + " " + name + (force ? " -Force" : "") + " --pause");
            // Shell execute gives the CLI its own console window.
            psi.UseShellExecute = true;
            // The wait happens on a background thread, so the UI stays live while the user signs
            // in; the status is read again however the window ended.
            Bg(() => { using (Process p = Process.Start(psi)) if (p != null) p.WaitForExit(); return true; }, (ok, ex) =>
            {
                if (ex != null) Notice(Sev.Error, L.T("Oynani ochib bo'lmadi"), Message(ex));
                RefreshStatus();
            });
        }

        public ContextMenuStrip AddMenu(Theme t)
        {
            // A new strip each time: Menus.ShowBelow disposes it after it closes.
            ContextMenuStrip m = Menus.Make(t);
            // The first three entries are always there; the unsaved-login entries follow, each
            // after a separator.
            m.Items.Add(Menus.Rich(L.T("Claude Code akkaunti..."), null, null, "C", Marks.Brand("claude"), delegate { AddAccount("claude", null); }));
            m.Items.Add(Menus.Rich(L.T("ChatGPT Codex akkaunti..."), null, null, "X", Marks.Brand("codex"), delegate { AddAccount("codex", null); }));
            m.Items.Add(Menus.Rich(L.T("Veb akkaunt (brauzer profili)..."), L.T("ChatGPT, Gemini, claude.ai va boshqalar"), "\uE774", null, t.Accent, delegate { AddWeb(); }));
            // A live login that matches no saved account (as AccountsView's unsaved bar finds it).
            IEnumerable<ProviderStatus> unsaved = status == null ? Enumerable.Empty<ProviderStatus>()
                : status.Providers.Where(p => p.Ok && p.CanSwitch && p.ActiveAccount == null && !string.IsNullOrEmpty(p.LiveEmail));
            foreach (ProviderStatus p in unsaved)
            {
                Sep(m);
                string pid = p.Id;
                m.Items.Add(Menus.Item(L.F("Joriy login'ni saqlash: {0}", p.LiveEmail), GSave, t, delegate { SaveCurrent(pid); }));
            }
            return m;
        }

        void AddWeb()
        {
            ProviderStatus c = status == null ? null : status.Find("claude");
            // The web dialog gets the Claude account list, or an empty one when there is no
            // status; any non-null result reads the status again.
            if (Modal(() => WebAdd.Show(Owner, th, c == null ? new List<Account>() : c.Accounts)) != null) RefreshStatus();
        }

        public void OpenWeb(string name)
        {
            // Opening runs in the background; only a failure is reported.
            Bg(() => { Engine.Web.Open(name); return true; }, (ok, ex) => { if (ex != null) Notice(Sev.Error, L.T("Ochib bo'lmadi"), Message(ex)); });
        }

        public void EditLabel(string pid, Account a)
        {
            if (InModal) return;
            // The status is read again only when the dialog reports a change.
            if (Modal(() => LabelDialog.Show(Owner, th, pid, a))) RefreshStatus();
        }

        public void Remove(string pid, string name)
        {
            if (busy || InModal) return;
            // The question differs for web entries, which only remove the record.
            if (!YesNo(pid == "web"
                ? L.F("{0} yozuvini o'chirasizmi?\n\nFaqat AI Switch'dagi yozuv o'chadi, brauzer profiliga tegilmaydi.", name)
                : L.F("{0} profilini o'chirasizmi?\n\nSaqlangan login o'chadi. Hozirgi terminal login'iga tegilmaydi. Keyin qayta qo'shish uchun brauzer orqali kirish kerak bo'ladi.", name),
                MessageBoxIcon.Warning)) return;
            // Work shows the card as busy, reports failures and reads the status again.
            Work(pid, name, L.T("O'chirilmoqda…"), () => { Engine.Get(pid).Remove(name); return true; }, L.T("O'chirib bo'lmadi"), null);
        }

        // As `aiswitch resume`: the session that hit the limit reopens in a terminal.
        public void ResumeLast()
        {
            // Collects what Resume reports through its callback on the background thread; it is
            // read in the completion, after the work has returned.
            var said = new List<string>();
            Bg(() => Engine.Claude.Resume(said.Add), (rc, ex) =>
            {
                // A non-zero result without an exception shows the collected lines as the error
                // text.
                if (ex != null || rc != 0) Notice(Sev.Error, L.T("Sessiyani ochib bo'lmadi"), ex != null ? Message(ex) : string.Join("\n", said));
            });
        }

        public void DismissLimit() { LimitDismissed = DateTime.Now; Rebind(); }
        public void DismissSessions() { SessionsDismissedAt = DateTime.Now; Rebind(); }
        public void ClearNotice() { NoticeTitle = null; NoticeText = null; Rebind(); }

        /// <summary>
        /// Shows the stored status again so the pages redraw dismissals and notices without a new
        /// read.
        /// </summary>
        void Rebind() { if (View != null && status != null) View.ShowStatus(status); }

        // An action's failure: the accounts page's notice bar, and a balloon while the window is hidden.
        void Notice(Sev sev, string title, string text)
        {
            // Stored first, so the Rebind below shows the new notice.
            NoticeSev = sev; NoticeTitle = title; NoticeText = text;
            Rebind();
            // When the window is hidden or never opened, the notice also becomes a balloon whose
            // click opens the window.
            if (win == null || !win.Visible) Balloon(title, text, sev == Sev.Error ? ToolTipIcon.Error : ToolTipIcon.Warning, () => ShowWindow(null));
        }

        void UseContext(string name)
        {
            Bg(() => Contexts.Use(name), (lines, ex) =>
            {
                // Only "!" lines are shown, with the mark removed; the status is read again in
                // every case.
                if (ex != null) Notice(Sev.Error, L.T("Kontekstni almashtirib bo'lmadi"), Message(ex));
                else if (lines.Any(l => l.StartsWith("!"))) Notice(Sev.Warning, L.F("Kontekst: {0}", name), string.Join("\n", lines.Where(l => l.StartsWith("!")).Select(l => l.Substring(1))));
                RefreshStatus();
            });
        }

        // ---- analytics ---------------------------------------------------------

        public void AddSubscription()
        {
            if (InModal) return;
            // The dialog starts from the plan detected for Claude.
            Sub s = Modal(() => SubDialog.Ask(Owner, th, Subscriptions.DetectPlan(status, "claude")));
            if (s == null) return;
            // An empty plan is filled from the chosen service's detected plan.
            if (string.IsNullOrEmpty(s.Plan)) s.Plan = Subscriptions.DetectPlan(status, s.Service);
            try { Subscriptions.Add(s); }
            catch (Exception ex) { Msg(L.T("Obuna qo'shish"), Message(ex), MessageBoxIcon.Warning); }
            // Synced even after a failure, so the pages show what was actually stored.
            Sync();
        }

        public void RemoveSubscription(string id)
        {
            // Unknown ids, an open dialog or a "no" leave the list unchanged.
            Sub s = Subscriptions.Load().FirstOrDefault(x => x.Id == id);
            if (s == null || InModal || !YesNo(L.F("{0} obunasi ro'yxatdan o'chirilsinmi? (Obunaning o'ziga tegilmaydi.)", Subscriptions.Title(s)), MessageBoxIcon.Question)) return;
            Subscriptions.Remove(id);
            Sync();
        }

        // ---- settings ----------------------------------------------------------

        public void SetLanguage(string code, bool fromSetup)
        {
            // A failed save is reported, but the language still changes for this run.
            Save(() => Settings.Language = code);
            L.Set(code);
            // Pages build their texts once, so the shell is built again on the same page.
            if (win != null)
            {
                // The new shell opens on the page the old one showed and is filled from the last
                // status.
                win.SetShell(new WindowShell(this, th, win.Shell.Current));
                if (status != null) win.Shell.ShowStatus(status);
            }
            // The tooltip and the gauge use the language too.
            if (status != null) tray.Text = Tip(status);
            if (widget != null) widget.Redraw();
            // A pick on the consent page: the first-start pages again, in the new language.
            if (fromSetup) StartSetup();
        }

        public void SetAutostart(bool on)
        {
            // A failure to change autostart is reported; Sync then shows the real state.
            Save(() => Autostart.Set(on, Application.ExecutablePath));
            Sync();
        }

        public void SetUsageSource(bool server)
        {
            Save(() => Settings.SetPath(Settings.UsageSourceKey, server ? "server" : "local"));
            Sync();
            // The source change takes effect with a forced fetch.
            UserRefresh();
        }

        public void SetSetting(string key, bool on)
        {
            Save(() => Settings.SetBool(key, on));
            // Some keys need more than saving: the hotkey is registered again, a newly allowed
            // channel check runs now, and the Codex setting redraws the gauge, since Shown reads
            // it.
            if (key == Settings.HotkeyNext) RegisterHotkey();
            if (key == "channel.check" && on) Bg(() => Channel.Check(false), (err, ex) => Sync());
            if (key == "taskbar.codex" && widget != null) widget.Redraw();
            Sync();
        }

        public void SetAutoSwitch(string pid, bool on)
        {
            // Turning off is always saved; turning on needs the licence feature and a
            // confirmation. Sync runs either way, so a refused toggle springs back.
            if (!on || (Licensed("autoswitch") && YesNo(Settings.AutoSwitchWarning + "\n\n" + L.T("Yoqilsinmi?"), MessageBoxIcon.Question)))
                Save(() => Settings.SetAutoSwitch(pid, on));
            Sync();
        }

        public void ChangeHotkey()
        {
            if (InModal) return;
            // Null means Esc or the dialog's close box.
            KeyCombo c = Modal(() => CaptureCombo());
            if (c == null) return;
            // Stored as the combo's text form, then registered at once.
            Save(() => Settings.SetPath(Settings.HotkeyNextKeys, c.ToString()));
            RegisterHotkey();
            Sync();
        }

        // A small dialog that takes the next key press with Ctrl, Alt or Win; Esc cancels.
        KeyCombo CaptureCombo()
        {
            using (Form f = new Form())
            {
                KeyCombo result = null;
                // Tracked by hand from the KeyDown and KeyUp events, since KeyEventArgs carries no
                // Win modifier.
                bool winDown = false;
                f.Text = L.T("Tugmalar birikmasi");
                f.AutoScaleMode = AutoScaleMode.None;
                f.FormBorderStyle = FormBorderStyle.FixedDialog;
                f.MaximizeBox = false; f.MinimizeBox = false; f.KeyPreview = true;
                // Without a visible owner the dialog gets its own taskbar button and centres on
                // the screen.
                f.ShowInTaskbar = Owner == null;
                f.StartPosition = Owner != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
                f.BackColor = th.Bg;
                f.ClientSize = new Size(UI.D(420), UI.D(130));
                // The caption is styled once the window handle exists.
                f.HandleCreated += delegate { UI.Caption(f.Handle, th); };
                Label text = new Label { Text = L.T("Yangi birikmani klaviaturada bosing: Ctrl, Alt yoki Win bilan birga harf, raqam yoki F1–F24. Masalan: Ctrl+Shift+F12."),
                    Location = new Point(UI.D(20), UI.D(18)), Size = new Size(UI.D(380), UI.D(56)), ForeColor = th.Text, BackColor = th.Bg, Font = UI.F(10f) };
                Label err = new Label { Location = new Point(UI.D(20), UI.D(82)), Size = new Size(UI.D(380), UI.D(36)), ForeColor = th.RedText, BackColor = th.Bg, Font = UI.F(9f) };
                f.Controls.AddRange(new Control[] { text, err });
                f.KeyUp += delegate(object s, KeyEventArgs e) { if (e.KeyCode == Keys.LWin || e.KeyCode == Keys.RWin) winDown = false; };
                f.KeyDown += delegate(object s, KeyEventArgs e)
                {
                    Keys k = e.KeyCode;
                    // Suppressed so the key press reaches no control on the form.
                    e.SuppressKeyPress = true;
                    if (k == Keys.LWin || k == Keys.RWin) { winDown = true; return; }
                    // A lone Ctrl, Shift or Alt waits for the main key.
                    if (k == Keys.ControlKey || k == Keys.ShiftKey || k == Keys.Menu) return;
                    // Esc alone cancels; Esc with a modifier goes on to the key check, which
                    // rejects it.
                    if (k == Keys.Escape && e.Modifiers == Keys.None) { f.Close(); return; }
                    // Only letters, digits and F1 to F24 are accepted as the main key.
                    if (!(k >= Keys.A && k <= Keys.Z || k >= Keys.D0 && k <= Keys.D9 || k >= Keys.F1 && k <= Keys.F24))
                    { err.Text = L.T("Bu tugma qo'llanmaydi — harf, raqam yoki F1–F24 ni tanlang."); return; }
                    var c = new KeyCombo { Vk = (int)k, Mods = (e.Control ? KeyCombo.ModCtrl : 0) | (e.Alt ? KeyCombo.ModAlt : 0)
                        | (e.Shift ? KeyCombo.ModShift : 0) | (winDown ? KeyCombo.ModWin : 0) };
                    // The combo goes through its text form and Parse, so Parse's rules decide what
                    // counts; a combo without Ctrl, Alt or Win comes back null.
                    result = KeyCombo.Parse(c.ToString());
                    if (result == null) { err.Text = L.T("Ctrl, Alt yoki Win bilan birga bosing."); return; }
                    f.Close();
                };
                f.ShowDialog(Owner);
                return result;
            }
        }

        public void ChangeThresholds()
        {
            if (InModal) return;
            // The current thresholds are the default answer; the check rejects anything
            // ParseThresholds cannot read.
            string v = Ask(L.T("Ogohlantirish chegaralari"), L.T("1–3 ta son, har biri 50 dan 100 gacha, vergul bilan. Masalan: 80,90 yoki 70,90,95."),
                Settings.FormatThresholds(Settings.Thresholds),
                s => Settings.ParseThresholds(s) == null ? L.T("Chegaralar: 1-3 ta son, har biri 50 dan 100 gacha, masalan: 80,90") : null);
            // What is stored is the parsed value formatted again, not the typed text.
            if (v != null) Save(() => Settings.SetPath(Settings.AlertThresholds, Settings.FormatThresholds(Settings.ParseThresholds(v))));
            Sync();
        }

        public void ChangeQuiet()
        {
            if (InModal) return;
            // Only out targets for ParseQuiet; the check's values are thrown away and parsed again
            // on save.
            int a = 0, b = 0;
            // Empty or "off" pass the check; anything else must parse as a time range.
            string v = Ask(L.T("Sokin soatlar"), L.T("Bu vaqtda bildirishnoma ham, webhook ham yuborilmaydi. Masalan: 22:00-08:00. Bo'sh qoldirsangiz - o'chiq."),
                Settings.GetPath(Settings.AlertQuiet, ""),
                s => s == "" || s.ToLowerInvariant() == "off" || Settings.ParseQuiet(s, out a, out b) ? null : L.T("Sokin soatlar: BB:DD-BB:DD, masalan 22:00-08:00 (o'chirish: off)"));
            // Empty or "off" (as the message says) turns them off.
            if (v != null) Save(() => Settings.SetPath(Settings.AlertQuiet, Settings.ParseQuiet(v, out a, out b) ? Settings.FormatQuiet(a, b) : ""));
            Sync();
        }

        /// <summary>
        /// Empty clears the webhook; any other answer must pass Alerts.Validate.
        /// </summary>
        public void ChangeWebhook()
        {
            if (InModal) return;
            string v = Ask(L.T("Webhook manzili"), L.T("Slack yoki Discord webhook manzili, yoki ntfy mavzusi (https://ntfy.sh/mavzu). Manzil shifrlab saqlanadi; unga faqat xizmat, akkaunt nomi, foiz va vaqt yuboriladi. Bo'sh qoldirsangiz - o'chiriladi."),
                Settings.Webhook ?? "", s => s == "" ? null : Alerts.Validate(s));
            if (v != null) Save(() => Settings.SetWebhook(v == "" ? null : v));
            Sync();
        }

        public void TestWebhook()
        {
            // One test at a time; the flag disables the button through Sync while it runs.
            if (AlertTesting) return;
            AlertTesting = true;
            Sync();
            Bg(() => Alerts.Test(), (err, ex) =>
            {
                AlertTesting = false;
                Sync();
                // An exception's message replaces the returned error text.
                if (ex != null) err = Message(ex);
                Msg(L.T("Sinov xabari"), err == null ? L.T("Sinov xabari yuborildi.") : L.F("Yuborilmadi: {0}", err),
                    err == null ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
            });
        }

        // A setting that cannot be written is reported in a message box.
        void Save(Action a)
        {
            // The action's exception is caught here, so callers go on to Sync.
            try { a(); }
            catch (Exception ex) { Msg(L.T("Sozlamani saqlab bo'lmadi"), Message(ex), MessageBoxIcon.Warning); }
        }

        // A feature behind the licence: without it the licence message, and the toggles revert.
        bool Licensed(string feature)
        {
            // Without the feature the licence message is shown and false comes back, so the caller
            // leaves the setting as it was.
            if (License.Has(feature)) return true;
            Msg("AI Switch", new LicenseRequired(feature).Message, MessageBoxIcon.Information);
            return false;
        }

        void Sync() { if (View != null) View.SyncToggles(); }

        // ---- licence -----------------------------------------------------------

        public void EnterLicenseKey()
        {
            // Ignored while an activation runs or a dialog is open.
            if (Licensing || InModal) return;
            LicenseInfo li = License.Info;
            // A saved key without a problem is only tried again ("Qayta urinish").
            if (li.State != LicenseState.Licensed && li.HasKey && li.Problem == null) { Activate(null, null, null); return; }
            // A saved key is the default answer, otherwise the prefix alone.
            string key = Ask(L.T("Litsenziya"), L.T("Xariddan keyin emailga kelgan kalitni kiriting (AISW-XXXXX-...). Kalit, shu kompyuterning kodi (xesh) va nomi aktivatsiya serveriga yuboriladi."),
                License.SavedKey ?? "AISW-", s => License.NormalizeKey(s) == null ? L.T("Kalit formati noto'g'ri. Masalan: AISW-XXXXX-XXXXX-XXXXX-XXXXX") : null);
            // The answer is normalised again, since Ask returns the text as typed.
            if (key != null) Activate(License.NormalizeKey(key), null, null);
        }

        /// <summary>
        /// Activates key (null: the saved one), after releasing the device named by release, if
        /// any. When all seats are taken it offers to release the least recently used other
        /// computer and tries again. then runs once the outcome has been shown.
        /// </summary>
        void Activate(string key, string release, Action then)
        {
            // Licensing is true for the whole job, so the licence buttons stay disabled until the
            // result is shown.
            Licensing = true;
            Sync();
            // A named device is released first, then the key (null: the saved one) is activated.
            Bg(() => { if (release != null) License.Release(release); return License.Activate(key); }, (p, ex) =>
            {
                Licensing = false;
                Sync();
                LicenseError le = ex as LicenseError;
                // Only a device_limit error with a body leads to the offer: among the listed
                // devices other than this one, the one with the oldest "at" time, where a missing
                // time sorts first. Example: times 3 May and 1 June give the 3 May device.
                JObj old = le == null || le.Code != "device_limit" || le.Body == null ? null
                    : (le.Body.Arr("devices") ?? new List<object>()).OfType<JObj>().Where(d => d.Str("id") != License.DeviceId)
                        .OrderBy(d => Ts.From(d["at"]) ?? DateTime.MinValue).FirstOrDefault();
                // On yes, the whole activation runs again with that device released and the same
                // follow-up action; this run then ends without showing anything.
                if (old != null && YesNo(L.F("{0}\n\n{1}\n\n\"{2}\" qurilmasini (oxirgi marta: {3}) bo'shatib, shu kompyuterni faollashtirilsinmi? Bo'shatish 30 kunda 3 martagacha.",
                    L.T("Faollashtirib bo'lmadi"), le.Message, old.Str("name"), Fmt.Time(Ts.From(old["at"]))), MessageBoxIcon.Warning))
                { Activate(key, old.Str("id"), then); return; }
                // An error or the new licence description is shown, then the status is read again.
                if (ex != null) Msg(L.T("Faollashtirib bo'lmadi"), Message(ex), MessageBoxIcon.Error);
                else Msg(L.T("Litsenziya faollashtirildi"), License.Describe(License.Info), MessageBoxIcon.Information);
                RefreshStatus();
                // The follow-up (StartSetup during the setup) runs only after the message has been
                // closed.
                if (then != null) then();
            });
        }

        public void DeactivateLicense()
        {
            // Asked first; nothing happens during another licence job or a dialog.
            if (Licensing || InModal || !YesNo(L.T("Litsenziya shu kompyuterdan olib tashlansinmi? Qurilma o'rni bo'shaydi va kalitni boshqa kompyuterda ishlatish mumkin. Saqlangan login'lar o'chirilmaydi."), MessageBoxIcon.Question)) return;
            Licensing = true;
            Sync();
            Bg(() => { License.Deactivate(); return true; }, (ok, ex) =>
            {
                Licensing = false;
                // A licence error without a code means the server could not be reached.
                LicenseError le = ex as LicenseError;
                // No answer from the server: the licence can still be forgotten on this computer only.
                if (le != null && le.Code == null)
                {
                    // Declining the local-only removal ends here with the toggles synced.
                    if (!YesNo(L.F("Server bilan bog'lanib bo'lmadi: {0}\n\nLitsenziya faqat shu kompyuterdan o'chirilsinmi? Qurilma o'rni serverda band qoladi (boshqa qurilmadan bo'shatish mumkin).", le.Message), MessageBoxIcon.Warning)) { Sync(); return; }
                    // A successful Forget clears the error, so the success message is shown.
                    try { License.Forget(); ex = null; } catch (Exception e2) { ex = e2; }
                }
                Msg(ex == null ? "AI Switch" : L.T("Bu kompyuterni bo'shatish"), ex == null ? L.T("Litsenziya olib tashlandi") : Message(ex),
                    ex == null ? MessageBoxIcon.Information : MessageBoxIcon.Error);
                Sync();
                // When a licence is now needed, a balloon leads to the key prompt.
                if (Setup.NeedLicense) NeedBalloon(EnterLicenseKey);
            });
        }

        public void OpenBuy()
        {
            // Failures to open the browser are ignored.
            try { Process.Start(new ProcessStartInfo(Brand.BuyUrl) { UseShellExecute = true }); } catch { }
        }

        // ---- about -------------------------------------------------------------

        public void StartUpdate()
        {
            UpdateOffer o = Updater.Offer;
            // Only with an offer, no update running and no dialog open, after a yes.
            if (o == null || Updating || InModal || !YesNo(L.F("{0} {1} versiyasiga yangilansinmi?\n\nFayl yuklab olinadi, xeshi va imzosi tekshiriladi, keyin ilova qayta ochiladi. Saqlangan login'lar va sozlamalar o'zgarmaydi.", "AI Switch", o.Version), MessageBoxIcon.Question)) return;
            Updating = true;
            Sync();
            Bg(() => Updater.Apply(Updater.Prepare(o)), (lines, ex) =>
            {
                // A failure clears Updating so the button works again.
                if (ex != null) { Updating = false; Sync(); Msg(L.T("Yangilab bo'lmadi"), Message(ex), MessageBoxIcon.Error); return; }
                // The new copy must not find this one's instance lock.
                ReleaseSingle();
                // The new copy is started from the install folder before this one exits; a start
                // failure is logged and this copy exits anyway.
                try { Process.Start(Path.Combine(Installer.InstallDir, Sys.GuiExe)); } catch (Exception e2) { LogError(e2); }
                ExitApp();
            });
        }

        public void CopyReport(Action<string> done)
        {
            // The clipboard needs the UI (STA) thread, so only the report is built in the background.
            Bg(() => Doctor.Report(), (text, ex) =>
            {
                // A clipboard failure is reported through done like a report failure.
                if (ex == null) try { Clipboard.SetText(text); } catch (Exception e2) { ex = e2; }
                // done gets null on success and an error text otherwise.
                done(ex == null ? null : Message(ex));
            });
        }

        /// <summary>
        /// This copy exits only when the uninstall actually ran.
        /// </summary>
        public void Uninstall() { if (UninstallPrompt(Owner)) ExitApp(); }

        /// <summary>
        /// The two questions, then Installer.Uninstall; true when it ran. Also `AI Switch.exe
        /// --uninstall` (the Apps list), without the tray.
        /// </summary>
        internal static bool UninstallPrompt(IWin32Window owner)
        {
            // A packaged install is removed by the store, so only the message is shown.
            if (Sys.Packaged) { MessageBox.Show(owner, Installer.StoreManaged, "AI Switch", MessageBoxButtons.OK, MessageBoxIcon.Information); return false; }
            if (MessageBox.Show(owner, L.T("AI Switch kompyuterdan o'chirilsinmi?"), "AI Switch", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes) return false;
            // The second answer decides whether saved logins and settings are removed too.
            bool data = MessageBox.Show(owner, L.T("Saqlangan login'lar va sozlamalar ham o'chirilsinmi?\n\n\"Yo'q\" desangiz, ular qoladi va qayta o'rnatganda tiklanadi."),
                "AI Switch", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
            // Set around Installer.Uninstall so the exit listener ignores the Exit event the
            // uninstall sets for this process; finally clears it whatever happens.
            uninstalling = true;
            try { Installer.Uninstall(data); return true; }
            catch (Exception ex) { MessageBox.Show(owner, L.F("O'chirib bo'lmadi: {0}", ex.Message), "AI Switch", MessageBoxButtons.OK, MessageBoxIcon.Error); return false; }
            finally { uninstalling = false; }
        }

        public void ExitApp()
        {
            // A second call does nothing, so exits from the listener and the menu cannot run
            // twice.
            if (Exiting) return;
            // Set first, so Bind, Poll results and balloons that arrive during the shutdown are
            // dropped.
            Exiting = true;
            timer.Stop();
            SystemEvents.UserPreferenceChanged -= OnPreferences;
            // A hotkey that was never registered makes this fail, which is ignored.
            try { UnregisterHotKey(ui.Handle, 1); } catch { }
            if (widget != null) { widget.Close(); widget = null; }
            // Hidden before disposing, so the icon leaves the tray at once.
            tray.Visible = false;
            tray.Dispose();
            if (win != null) win.Close();
            // Wakes the Exit listener, which then ends.
            if (exitEvent != null) exitEvent.Set();
            ReleaseSingle();
            // Ends the context's message loop, which ends the program.
            ExitThread();
        }

        static void ReleaseSingle()
        {
            // Releasing throws when this thread does not own the mutex; that is ignored and the
            // field is cleared anyway.
            try { if (single != null) single.ReleaseMutex(); } catch { }
            single = null;
        }

        // ---- widget ------------------------------------------------------------

        public void SetWidget(bool on)
        {
            // Saved, then the gauge is opened or closed to match the stored setting.
            Save(() => Settings.TaskbarWidget = on);
            ShowWidget();
            Sync();
        }

        void ShowWidget()
        {
            // Opened only when wanted and not already open; Open may give null when there is no
            // taskbar, leaving it closed.
            if (Settings.TaskbarWidget && widget == null) widget = TaskbarWidget.Open(this, status);
            else if (!Settings.TaskbarWidget && widget != null) { widget.Close(); widget = null; }
        }

        // The first value of each option, which needs no licence (as `aiswitch set taskbar.*`).
        static readonly Dictionary<string, string> WidgetDefaults = new Dictionary<string, string>
            { { "style", "bars" }, { "center", "logo" }, { "caption", "name" }, { "color", "level" }, { "metrics", "sw" }, { "value", "used" } };

        public void SetWidgetOption(string field, string value)
        {
            // The default value of each option is always saved; any other needs the widget
            // licence. The gauge redraws either way, so a refused change shows the old look.
            if (value == WidgetDefaults[field] || Licensed("widget"))
                Save(() => Settings.SetPath("taskbar." + field, value));
            if (widget != null) widget.Redraw();
            Sync();
        }

        // ---- history export ----------------------------------------------------

        public string AskSavePath(string fileName)
        {
            // Null when the user cancels; the dialog counts as modal while it is open.
            using (SaveFileDialog d = new SaveFileDialog { FileName = fileName, DefaultExt = "csv", OverwritePrompt = true,
                Filter = L.T("CSV fayl") + " (*.csv)|*.csv|" + L.T("Barcha fayllar") + " (*.*)|*.*" })
                return Modal(() => d.ShowDialog(Owner)) == DialogResult.OK ? d.FileName : null;
        }

        // ---- tray menu ---------------------------------------------------------

        // The tray's strip, filled again each time it opens.
        ContextMenuStrip NewMenu()
        {
            // The strip stays the same object; its items are rebuilt each time it opens.
            ContextMenuStrip m = Menus.Make(th);
            m.Opening += delegate { FillMenu(m); };
            return m;
        }

        /// <summary>
        /// Used by the gauge's right click, which shows the tray's own strip.
        /// </summary>
        internal void ShowMenu(Point at) { tray.ContextMenuStrip.Show(at); }

        void FillMenu(ContextMenuStrip m)
        {
            // The old images are freed only once their items have left the strip, which lays
            // itself out again as each one goes.
            var old = new ToolStripItemCollection(m, m.Items.Cast<ToolStripItem>().ToArray());
            // The items leave the strip first; only then are their images freed.
            m.Items.Clear();
            Menus.FreeImages(old);
            // While pending the menu offers only the setup and Exit.
            if (pending)
            {
                m.Items.Add(Menus.Item(L.T("Sozlashni boshlash"), GSettings, th, delegate { StartSetup(); }));
                m.Items.Add(new ToolStripSeparator());
                m.Items.Add(Menus.Item(L.T("Chiqish"), "\uF3B1", th, delegate { ExitApp(); }));
                return;
            }
            // Only providers that read fine, are not web and have saved accounts.
            List<ProviderStatus> ps = status == null ? new List<ProviderStatus>()
                : status.Providers.Where(p => p.Ok && p.Id != "web" && p.Accounts.Count > 0).ToList();
            // The active account's limits per provider, then every account to switch to.
            foreach (ProviderStatus p in ps)
            {
                Account a = p.ActiveAccount;
                if (a == null)
                {
                    // With more than one provider the title is added so the line says which one.
                    m.Items.Add(new ToolStripMenuItem(ps.Count > 1 ? p.Title + ": " + L.T("faol akkaunt aniqlanmadi") : L.T("Faol akkaunt aniqlanmadi")) { Enabled = false });
                    continue;
                }
                // One meter line per meter of the active account, with its percentage and short
                // reset time.
                foreach (Meter mt in Meter.Of(a))
                    m.Items.Add(Menus.Meter((ps.Count > 1 ? p.Title + " · " : "") + mt.Label, Fmt.Pct(mt.W), Fmt.PctText(mt.W), Meter.ResetShort(mt.W, false)));
            }
            foreach (ProviderStatus p in ps)
            {
                Sep(m);
                var items = new List<ToolStripItem>();
                foreach (Account a in p.Accounts)
                {
                    string pid = p.Id, name = a.Name;
                    // Cast to MenuItemX so the small meters can be set; the email stands under the
                    // name, or the provider's subtitle when there is none.
                    var it = (MenuItemX)Menus.Rich(a.Display, a.Email ?? p.Subtitle, a.Active ? GCheck : null, a.Initial, th.AvatarColor(a),
                        delegate { SwitchTo(pid, name); });
                    // The active account, read-only accounts and any account during a running
                    // action cannot be clicked.
                    it.Enabled = !a.Active && !a.ReadOnly && !busy;
                    // At most two meters per account row.
                    it.Mini = Meter.Of(a).Take(2).Select(mt => new MenuMeter { Label = mt.Label, Pct = Fmt.Pct(mt.W), Value = Fmt.PctText(mt.W) }).ToArray();
                    items.Add(it);
                }
                // More than six accounts go into a submenu under the provider's title.
                if (items.Count > 6) m.Items.Add(Menus.Sub(p.Title, GNext, th, items));
                else m.Items.AddRange(items.ToArray());
            }
            Sep(m);
            ProviderStatus claude = ps.FirstOrDefault(p => p.Id == "claude");
            // "Next account" only when Claude has more than one account.
            if (claude != null && claude.Accounts.Count > 1) m.Items.Add(Menus.Item(L.T("Keyingi akkauntga o'tish"), GNext, th, delegate { SwitchNextClaude(); }));
            // Resume is offered only when the last limit event names a session.
            if (claude != null && claude.Last != null && !string.IsNullOrEmpty(claude.Last.SessionId))
                m.Items.Add(Menus.Item(L.T("To'xtagan sessiyani ochish"), GResume, th, delegate { ResumeLast(); }));
            ProviderStatus web = status == null ? null : status.Find("web");
            // Each web account gets an open item, as long as the web provider read fine.
            if (web != null && web.Ok)
                foreach (Account a in web.Accounts) { string n = a.Name; m.Items.Add(Menus.Item(L.F("Ochish: {0}", a.Display), GWindow, th, delegate { OpenWeb(n); })); }
            List<ContextItem> ctx = new List<ContextItem>();
            // A failure listing contexts leaves the list empty and is logged.
            Quiet(() => ctx = Contexts.List());
            foreach (ContextItem c in ctx)
            {
                string n = c.Name;
                // The active context carries the check glyph; isolated contexts also get a
                // terminal item.
                m.Items.Add(Menus.Item(L.F("Kontekst: {0}", n), n == Contexts.Active ? GCheck : null, th, delegate { UseContext(n); }));
                if (c.Isolated) m.Items.Add(Menus.Item(L.F("Terminal: {0}", n), null, th, delegate { OpenShell(n); }));
            }
            Sep(m);
            m.Items.Add(Menus.Item(L.T("Oynani ochish"), GWindow, th, delegate { ShowWindow(null); }));
            m.Items.Add(Menus.Item(L.T("Sozlamalar..."), GSettings, th, delegate { ShowWindow("settings"); }));
            m.Items.Add(new ToolStripSeparator());
            m.Items.Add(Menus.Item(L.T("Chiqish"), "\uF3B1", th, delegate { ExitApp(); }));
        }

        // A separator, unless the strip is empty or already ends with one.
        static void Sep(ToolStrip m)
        {
            // Keeps separators from doubling or leading when a section adds nothing.
            if (m.Items.Count > 0 && !(m.Items[m.Items.Count - 1] is ToolStripSeparator)) m.Items.Add(new ToolStripSeparator());
        }

        void OpenShell(string name)
        {
            // Only a failure is reported.
            Bg(() => Contexts.OpenShell(name), (lines, ex) => { if (ex != null) Notice(Sev.Error, L.T("Terminalni ochib bo'lmadi"), Message(ex)); });
        }

        // ---- hotkey and theme --------------------------------------------------

        [DllImport("user32.dll", SetLastError = true)] static extern bool RegisterHotKey(IntPtr h, int id, int mods, int vk);
        /// <summary>
        /// Also called in ExitApp inside a try, with the same id 1.
        /// </summary>
        [DllImport("user32.dll")] static extern bool UnregisterHotKey(IntPtr h, int id);

        // Registers the switch combo while it is on; failure (another program owns it) is HotkeyBusy.
        void RegisterHotkey()
        {
            // Cleared first, so turning the hotkey off also clears a previous busy state.
            HotkeyBusy = false;
            try
            {
                // The old combo goes first, so a changed combo replaces it under the same id.
                UnregisterHotKey(ui.Handle, 1);
                KeyCombo c = Settings.NextCombo;
                // MOD_NOREPEAT: holding the keys does not switch again and again.
                if (Settings.HotkeyOn) HotkeyBusy = !RegisterHotKey(ui.Handle, 1, c.Mods | 0x4000, c.Vk);
            }
            catch (Exception) { HotkeyBusy = Settings.HotkeyOn; }
        }

        /// <summary>
        /// May be raised on another thread, so the work is marshalled to the UI thread.
        /// </summary>
        void OnPreferences(object sender, UserPreferenceChangedEventArgs e)
        {
            Ui(() =>
            {
                // Only a real change of the apps' dark mode rebuilds anything.
                if (Exiting || Theme.AppsDark() == th.Dark) return;
                th = Theme.Make(Theme.AppsDark());
                if (win != null) win.ApplyTheme(th);
                // The tray menu is built with the theme, so a new strip replaces it and the old
                // one is disposed.
                ContextMenuStrip old = tray.ContextMenuStrip;
                tray.ContextMenuStrip = NewMenu();
                old.Dispose();
            });
        }

        // The hidden window that marshals results to the UI thread and receives WM_HOTKEY.
        sealed class Sink : Control
        {
            /// <summary>
            /// The sink only forwards; the handle is created in the constructor so BeginInvoke and
            /// the hotkey have a window.
            /// </summary>
            readonly TrayApp app;
            public Sink(TrayApp app) { this.app = app; CreateHandle(); }
            protected override void WndProc(ref Message m)
            {
                // The hotkey message does what the tray's "next account" does, with the hotkey's
                // own checks.
                if (m.Msg == 0x0312) app.SwitchNextClaude();
                base.WndProc(ref m);
            }
        }

        // ---- helpers -----------------------------------------------------------

        void Ui(Action a) { if (!ui.IsDisposed) ui.BeginInvoke(a); }

        /// <summary>Runs work on a background thread; done gets its result or exception on the UI thread.</summary>
        void Bg<T>(Func<T> work, Action<T, Exception> done)
        {
            // A new background thread per job; a thread that outlives ExitThread does not keep the
            // process alive.
            new Thread(() =>
            {
                T r = default(T);
                Exception err = null;
                // On an exception the result stays default (null for reference types) and the
                // exception is passed on.
                try { r = work(); } catch (Exception ex) { err = ex; }
                // done always runs on the UI thread, unless the sink is gone by then.
                Ui(() => done(r, err));
            }) { IsBackground = true }.Start();
        }

        // One account action at a time: the card shows text while job runs, then the status is read again.
        void Work<T>(string pid, string name, string text, Func<T> job, string failTitle, Action<T> ok)
        {
            // busy blocks other account actions until the completion clears it; the card is named
            // as "pid/name".
            busy = true;
            if (View != null) View.SetBusy(true, pid + "/" + name, text);
            Bg(job, (r, ex) =>
            {
                busy = false;
                if (View != null) View.SetBusy(false, null, null);
                // On failure the notice is shown and ok is skipped; the status is read again in
                // both cases.
                if (ex != null) Notice(Sev.Error, failTitle, Message(ex));
                else if (ok != null) ok(r);
                RefreshStatus();
            });
        }

        /// <summary>
        /// The count drops in finally, so a dialog that throws does not leave InModal stuck.
        /// </summary>
        T Modal<T>(Func<T> f) { modal++; try { return f(); } finally { modal--; } }

        // Asks until check (null = fine) accepts the answer; null when cancelled.
        string Ask(string title, string text, string def, Func<string, string> check)
        {
            while (true)
            {
                // The dialog starts with def, which after a rejected answer is that answer, so the
                // user can correct it.
                string v = Modal(() => Prompt.Ask(Owner, th, title, text, def));
                // Cancel gives null at once, without the check.
                if (v == null) return null;
                string err = check(v);
                if (err == null) return v;
                Msg(title, err, MessageBoxIcon.Warning);
                def = v;
            }
        }

        bool YesNo(string text, MessageBoxIcon icon)
        {
            // Only Yes counts; closing the box counts as no.
            return Modal(() => MessageBox.Show(Owner, text, "AI Switch", MessageBoxButtons.YesNo, icon)) == DialogResult.Yes;
        }

        void Msg(string title, string text, MessageBoxIcon icon)
        {
            // Counts as modal, so the tray click waits while the box is open.
            Modal(() => MessageBox.Show(Owner, text, title, MessageBoxButtons.OK, icon));
        }

        /// <summary>
        /// An empty message becomes a generic "unknown error" text.
        /// </summary>
        static string Message(Exception ex) { return string.IsNullOrEmpty(ex.Message) ? L.T("Noma'lum xato") : ex.Message; }

        void Balloon(string title, string text, ToolTipIcon icon, Action act)
        {
            // No balloons once exiting, since the tray is being disposed.
            if (Exiting) return;
            // A new balloon replaces any earlier click action, whether or not that one was
            // clicked.
            balloonAct = act;
            // Shown for ten seconds; empty text is replaced by the title, since ShowBalloonTip
            // does not accept empty text.
            tray.ShowBalloonTip(10000, title, string.IsNullOrEmpty(text) ? title : text, icon);
        }
    }
}
