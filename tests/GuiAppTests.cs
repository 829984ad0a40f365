// The window program through TrayApp and its real pages, under Xvfb, in a sandbox home. A timer
// answers each modal dialog (setup pages, prompts, message boxes, the save dialog) as it opens and
// records its text. HTTP goes to a closed local port (Sandbox), so the licence server refuses as
// it does everywhere here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace AISwitch.Tests
{
    /// <summary>
    /// The tests join the "Sandbox" collection, whose definition turns off parallel runs. They
    /// change process-wide environment variables and static state such as License.KeysOverride,
    /// Setup.Consented and L.Lang, so two tests in the collection must not overlap.
    /// </summary>
    [Collection("Sandbox")]
    public class GuiAppTests
    {
        /// <summary>
        /// Each test builds one Gui. Dialogs are answered in the order their handlers were queued.
        /// A handler must be queued before the call that opens its dialog, because ShowDialog
        /// blocks that call; the timer still ticks inside the dialog's own message loop.
        /// </summary>
        sealed class Gui : IDisposable
        {
            /// <summary>
            /// This is created as a field initializer, so the sandbox environment is in place
            /// before the constructor body sets anything else.
            /// </summary>
            public readonly Sandbox Sb = new Sandbox();
            public TrayApp App;
            /// <summary>
            /// Each answered dialog adds "title: text" here in the order the dialogs opened, and
            /// tests index into it. An unexpected dialog adds two entries: its own, then
            /// "(unexpected)".
            /// </summary>
            public readonly List<string> Seen = new List<string>();
            readonly Queue<Action<Form>> answers = new Queue<Action<Form>>();
            /// <summary>
            /// Forms are added when they are answered and never removed. A dialog that is still
            /// visible while it closes is therefore not answered a second time.
            /// </summary>
            readonly HashSet<Form> done = new HashSet<Form>();
            /// <summary>
            /// This is a Windows Forms timer, so it ticks on the UI thread whenever messages are
            /// pumped, whether by a modal loop or by Until's Application.DoEvents.
            /// </summary>
            readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            /// <summary>
            /// These track the one unexpected dialog and when it was first noticed, for the
            /// 10-second grace period.
            /// </summary>
            Form unanswered;
            DateTime since;

            public Gui(bool licensed = true, bool setupDone = true)
            {
                Sb.Env("AI_SWITCH_OFFLINE", "1");
                // licensed installs an empty KeysOverride, and Sandbox.Dispose resets it to null.
                // Tests that need the unlicensed path pass licensed: false or set it to null
                // themselves.
                if (licensed) License.KeysOverride = new string[0];
                // Marking setup done keeps the first-run pages out of the dialog sequence of every
                // test except the licence-page one.
                if (setupDone) { Setup.Consented = true; Settings.SetBool("setupDone", true); }
                timer.Tick += delegate
                {
                    // LastOrDefault picks the most recently listed modal form, so a message box
                    // raised over a prompt is answered before the prompt under it.
                    Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && x.Visible && !done.Contains(x));
                    // When no modal form is open, the unexpected-dialog clock is reset.
                    if (f == null) { unanswered = null; return; }
                    if (answers.Count == 0)
                    {
                        // A dialog nobody expected is closed after a while, so the test fails on
                        // its assertions instead of hanging in the dialog's loop.
                        if (unanswered != f) { unanswered = f; since = DateTime.Now; }
                        // Example: an unexpected dialog first seen at 12:00:00 is left alone until
                        // 12:00:10. Then a closing handler is queued, and the same tick dequeues
                        // it.
                        if ((DateTime.Now - since).TotalSeconds < 10) return;
                        answers.Enqueue(x => { Seen.Add("(unexpected)"); x.Close(); });
                    }
                    // The form is marked done before its handler runs, so a handler that leaves
                    // the form open is not handed the form again on a later tick.
                    done.Add(f);
                    // The text is recorded before the handler edits the form, so Seen holds the
                    // dialog as it opened.
                    Seen.Add(f.Text + ": " + TextOf(f));
                    // Setting DialogResult on a modal form ends its ShowDialog, which returns
                    // control to the code that opened it.
                    answers.Dequeue()(f);
                };
                timer.Start();
            }

            /// <summary>
            /// The app is stored so that Dispose can exit it.
            /// </summary>
            public TrayApp Start(bool hidden = false) { return App = new TrayApp(hidden, null); }
            public void Then(Action<Form> a) { answers.Enqueue(a); }
            public void Then(DialogResult r) { answers.Enqueue(f => f.DialogResult = r); }
            /// <summary>
            /// For prompts: the first TextBox found anywhere inside the form gets the text, then
            /// the form closes with OK. First throws if the form has no TextBox.
            /// </summary>
            public void Reply(string text) { Then(f => { All<TextBox>(f).First().Text = text; f.DialogResult = DialogResult.OK; }); }

            /// <summary>
            /// The loop pumps messages so the answering timer and the app's queued work keep
            /// running. After ms (20 s by default) the assertion fails and lists every dialog seen
            /// so far.
            /// </summary>
            public void Until(Func<bool> ok, int ms = 20000)
            {
                var end = DateTime.Now.AddMilliseconds(ms);
                while (!ok())
                {
                    Assert.True(DateTime.Now < end, "timed out; dialogs: " + string.Join(" | ", Seen));
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
            }

            /// <summary>
            /// This is null when no AppWindow is open, for example after the app has exited.
            /// </summary>
            public AppWindow Win { get { return Application.OpenForms.OfType<AppWindow>().FirstOrDefault(); } }
            /// <summary>
            /// Only visible cards with a bound P count. With no window the list is empty, so Until
            /// predicates can call this before the window exists.
            /// </summary>
            public List<CompactCard> Cards() { return Win == null ? new List<CompactCard>() : All<CompactCard>(Win).Where(c => c.Visible && c.P != null).ToList(); }
            /// <summary>
            /// This returns null when no visible card has that profile name.
            /// </summary>
            public CompactCard Card(string name) { return Cards().FirstOrDefault(c => c.P.Name == name); }

            // The visible owner-drawn control a screen reader knows by this name.
            public T Named<T>(string name) where T : Owned { return All<T>(Win).First(c => c.AccessibleName == name && c.Visible); }
            /// <summary>
            /// Named uses First, so this throws when no visible control has that accessible name.
            /// </summary>
            public void Press(string name) { Named<Owned>(name).PerformClick(); }

            /// <summary>
            /// Writes auth.json under Root/codex, the folder Sandbox gives as CODEX_HOME. The
            /// id_token's middle segment is the base64 of a JSON object holding the email, with '='
            /// padding trimmed; the save prompt later shows that email.
            /// </summary>
            public void Codex(string id, string email, string save)
            {
                string jwt = "e30." + Convert.ToBase64String(Encoding.UTF8.GetBytes(Json.Write(new JObj { { "email", email } }, false))).TrimEnd('=') + ".s";
                var tokens = new JObj { { "account_id", id }, { "refresh_token", "r-" + id }, { "access_token", "a-" + id }, { "id_token", jwt } };
                Directory.CreateDirectory(Path.Combine(Sb.Root, "codex"));
                File.WriteAllText(Path.Combine(Sb.Root, "codex", "auth.json"), Json.Write(new JObj { { "tokens", tokens } }, true));
                // With a name, the login is saved as a profile. With null, it stays an unsaved
                // current login, which is what the save-current test relies on.
                if (save != null) Engine.Codex.Save(save, false);
            }

            /// <summary>
            /// The timer is stopped first so no handler runs against closing forms. DoEvents lets
            /// the exit's pending messages run before the sandbox restores the environment and
            /// deletes its folder.
            /// </summary>
            public void Dispose()
            {
                timer.Dispose();
                if (App != null) App.ExitApp();
                Application.DoEvents();
                Sb.Dispose();
            }
        }

        /// <summary>
        /// This walks the tree depth-first and yields each control before its descendants, in
        /// Controls order. c itself is not included.
        /// </summary>
        static IEnumerable<T> All<T>(Control c) where T : Control
        {
            foreach (Control x in c.Controls)
            {
                if (x is T) yield return (T)x;
                foreach (T y in All<T>(x)) yield return y;
            }
        }

        // A message box's text, or a form's labels.
        static string TextOf(Form f)
        {
            // A form with a non-public instance field msgbox_text reports that field. Any other
            // form reports all its labels joined by spaces.
            FieldInfo fi = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return fi != null ? (string)fi.GetValue(f) : string.Join(" ", All<Label>(f).Select(l => l.Text));
        }

        /// <summary>
        /// This clicks the first PillButton whose text matches exactly, and throws if there is
        /// none.
        /// </summary>
        static void Click(Form f, string text) { All<PillButton>(f).First(b => b.Text == text).PerformClick(); }

        /// <summary>
        /// Four dialogs are queued: consent on the first setup page, a key typed and activated on
        /// the licence page, OK on the refused-activation message, and closing the licence page
        /// when it reappears, which makes the app exit.
        /// </summary>
        [Fact]
        public void StartWithoutLicenceStopsAtTheLicencePage()
        {
            using (var g = new Gui(licensed: false, setupDone: false))
            {
                g.Then(f => Click(f, L.T("Roziman, davom etish")));
                g.Then(f => { All<TextBox>(f).First().Text = "AISW-12345-ABCDE-FGHJK-MNPQR"; Click(f, L.T("Faollashtirish")); });
                g.Then(DialogResult.OK);
                g.Then(f => f.Close());
                var app = g.Start();
                g.Until(() => app.Exiting);
                Assert.Equal(4, g.Seen.Count);
                Assert.StartsWith(L.T("AI Switch - birinchi sozlash"), g.Seen[0]);
                Assert.StartsWith(L.T("AI Switch - litsenziya"), g.Seen[1]);
                // The reason is formatted as "", so StartsWith accepts the message whatever reason
                // the refused connection gives.
                Assert.StartsWith(L.T("Faollashtirib bo'lmadi") + ": " + L.F("Aktivatsiya serveriga ulanib bo'lmadi: {0}", ""), g.Seen[2]);
                Assert.StartsWith(L.T("AI Switch - litsenziya"), g.Seen[3]);
                Assert.True(Setup.Consented);
                Assert.Null(g.Win);
            }
        }

        [Fact]
        public void AccountsPageShowsTheStatusAndSwitches()
        {
            using (var g = new Gui())
            {
                // B is saved last, so its login is the one left in auth.json, which is why B
                // starts active.
                g.Codex("acct-a", "a@x.example", "A");
                g.Codex("acct-b", "b@x.example", "B");
                var app = g.Start();
                g.Until(() => g.Cards().Count == 2);
                Assert.True(g.Card("B").P.Active);
                g.Card("A").Action.PerformClick();
                g.Until(() => g.Card("A").P.Active);
                // Switching to A rewrites auth.json with A's tokens.
                Assert.Contains("acct-a", File.ReadAllText(Path.Combine(g.Sb.Root, "codex", "auth.json")));
                Assert.Null(app.NoticeTitle);

                // The tray menu, filled as it opens: the active account's limits, then the accounts.
                ContextMenuStrip menu = ((NotifyIcon)typeof(TrayApp).GetField("tray", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(app)).ContextMenuStrip;
                // The test reads the private tray field by reflection to reach the menu, then
                // fills the menu through ShowMenu.
                app.ShowMenu(System.Drawing.Point.Empty);
                Assert.IsType<MenuItemX>(menu.Items[0]);
                Assert.NotNull(((MenuItemX)menu.Items[0]).Meter);
                // The active account's item is disabled; the other account's item switches when
                // clicked.
                Assert.False(menu.Items.Cast<ToolStripItem>().First(i => i.Text == "A").Enabled);
                menu.Items.Cast<ToolStripItem>().First(i => i.Text == "B").PerformClick();
                menu.Close();
                g.Until(() => g.Card("B").P.Active);
                // It opens again with fresh content.
                app.ShowMenu(System.Drawing.Point.Empty);
                // After the switch to B, reopening the menu rebuilds the items, so enabled and
                // disabled swap.
                Assert.True(menu.Items.Cast<ToolStripItem>().First(i => i.Text == "A").Enabled);
                Assert.False(menu.Items.Cast<ToolStripItem>().First(i => i.Text == "B").Enabled);
                menu.Close();
            }
        }

        [Fact]
        public void SavesTheCurrentLoginStartsTheCliToAddAndRemoves()
        {
            using (var g = new Gui())
            {
                g.Codex("acct-a", "a@x.example", "A");
                // acct-c is written but not saved, so it is the current login that SaveCurrent
                // offers to name.
                g.Codex("acct-c", "c@x.example", null);
                var app = g.Start();
                g.Until(() => g.Cards().Count == 1);
                g.Reply("no way");                                   // refused name, then asked again
                g.Then(DialogResult.OK);
                g.Reply("C");
                app.SaveCurrent("codex");
                g.Until(() => g.Card("C") != null && g.Card("C").P.Active);
                // Seen[0] is the first name prompt, showing the login's email. Seen[1] is the
                // refusal message that the OK answers.
                Assert.Contains("c@x.example", g.Seen[0]);
                Assert.Contains(L.T("Nom faqat lotin harf, raqam, _ . - dan iborat bo'lsin (32 belgigacha)."), g.Seen[1]);

                // The CLI signs in, in its own console: `add codex A -Force --pause` (found beside
                // the exe, or the notice says it is missing).
                g.Reply("A");
                g.Then(DialogResult.Yes);
                app.AddAccount("codex", null);
                // Index trace: Seen[2] is the second name prompt, Seen[3] the add prompt answered
                // "A", and Seen[4] the question about the existing name, answered Yes.
                Assert.Contains(L.F("{0} allaqachon bor. Qayta kirib, uning login'ini yangilaysizmi?", "A"), g.Seen[4]);
                // NoticeText is the failure message if a notice was set.
                Assert.True(app.NoticeTitle == null, app.NoticeText);

                // Yes confirms the removal.
                g.Then(DialogResult.Yes);
                app.Remove("codex", "C");
                g.Until(() => g.Cards().Count == 1);
                Assert.False(Index.Load().Has("codex", "C"));
            }
        }

        [Fact]
        public void AliasColourAndWebAccountOpen()
        {
            using (var g = new Gui())
            {
                // This is a fake Chrome data folder with one profile, Default, in Local State and
                // an empty chrome.exe. AI_SWITCH_BROWSERS_ROOT points the app at it.
                string data = Path.Combine(g.Sb.Root, "browsers", "Google", "Chrome", "User Data");
                Directory.CreateDirectory(data);
                File.WriteAllText(Path.Combine(data, "Local State"), "{\"profile\":{\"info_cache\":{\"Default\":{\"name\":\"P1\",\"user_name\":\"p@x.example\"}}}}");
                File.WriteAllText(Path.Combine(data, "chrome.exe"), "");
                g.Sb.Env("AI_SWITCH_BROWSERS_ROOT", Path.Combine(g.Sb.Root, "browsers"));
                // With the dry-run variable set, the test expects the launch line in logs/web.log
                // rather than a running browser.
                g.Sb.Env("AI_SWITCH_WEB_DRYRUN", "1");
                string web = Engine.Web.AddEntry("chatgpt", "chrome:Default", null, null);
                g.Codex("acct-a", "a@x.example", "A");
                var app = g.Start();
                g.Until(() => g.Cards().Count == 1 && All<WebRow>(g.Win).Any(r => r.Visible && r.P != null));
                // Label dialog: alias "Work", the green swatch, then the save button.
                g.Then(f => { All<TextBox>(f).First().Text = "Work"; All<Swatch>(f).First(s => s.Key == "green").PerformClick(); Click(f, L.T("Saqlash")); });
                app.EditLabel("codex", g.Card("A").P);
                g.Until(() => g.Card("A").P.Alias == "Work");
                Assert.Equal("green", g.Card("A").P.Color);

                All<WebRow>(g.Win).First(r => r.P != null && r.P.Name == web).Open.PerformClick();
                string log = Path.Combine(g.Sb.Home, "logs", "web.log");
                // The launch must name the profile directory from Local State.
                g.Until(() => File.Exists(log) && File.ReadAllText(log).Contains("--profile-directory=Default"));
            }
        }

        [Fact]
        public void LimitBarDismissesAndResumeFailureIsANotice()
        {
            using (var g = new Gui())
            {
                g.Codex("acct-a", "a@x.example", "A");
                // A last-limit record for profile A, stamped now, makes the window show a limit
                // bar for A.
                File.WriteAllText(Engine.Codex.LastLimitPath, Json.Write(new JObj { { "time", DateTime.Now.ToString("o") }, { "profile", "A" }, { "sessionId", "s1" } }, true));
                var app = g.Start();
                // As with the licence message, the second argument is "", so the title is matched
                // as a prefix.
                Func<InfoBar> bar = () => All<InfoBar>(g.Win).FirstOrDefault(b => b.Visible && b.Title != null && b.Title.StartsWith(L.F("Limit tugadi: {0}, {1}", "A", "")));
                g.Until(() => bar() != null);
                bar().CloseBtn.PerformClick();
                g.Until(() => bar() == null);
                // Closing the bar records the dismissal in LimitDismissed.
                Assert.NotNull(app.LimitDismissed);

                // No Claude Code here: the session cannot be reopened, which the notice bar reports.
                app.ResumeLast();
                g.Until(() => app.NoticeTitle == L.T("Sessiyani ochib bo'lmadi"));
                Func<InfoBar> notice = () => All<InfoBar>(g.Win).FirstOrDefault(b => b.Visible && b.Title == L.T("Sessiyani ochib bo'lmadi"));
                g.Until(() => notice() != null);
                notice().CloseBtn.PerformClick();
                // Closing the notice bar clears NoticeTitle straight away, without pumping
                // messages.
                Assert.Null(app.NoticeTitle);
                Assert.Null(notice());
                app.DismissSessions();
                Assert.NotNull(app.SessionsDismissedAt);
            }
        }

        [Fact]
        public void HistoryExportsCsvAndAnalyticsTracksSubscriptions()
        {
            using (var g = new Gui())
            {
                g.Codex("acct-a", "a@x.example", "A");
                // One record, an hour ago (3600e3 ms), with usage figures 40 and 20.
                History.Append("codex", "A", Ts.NowMs - 3600e3, 40, 20);
                var app = g.Start();
                g.Until(() => g.Cards().Count == 1);
                string csv = Path.Combine(g.Sb.Root, "out.csv");
                // This answers the save dialog. The file-name combo is the one holding the default
                // "ai-switch-tarix-" name, and '&' is stripped because the button text may carry a
                // mnemonic.
                g.Then(f =>
                {
                    All<ComboBox>(f).First(c => c.Text.StartsWith("ai-switch-tarix-")).Text = csv;
                    All<Button>(f).First(b => b.Text.Replace("&", "") == "Save").PerformClick();
                });
                // Ctrl+2 opens the history page and Ctrl+E starts the export that opens the save
                // dialog.
                g.Win.Shell.HandleKey(Keys.Control | Keys.D2);
                g.Win.Shell.HandleKey(Keys.Control | Keys.E);
                g.Until(() => File.Exists(csv));
                // Two lines: a header and the one record.
                Assert.Equal(2, File.ReadAllLines(csv).Length);
                Assert.Contains(",codex,A,a@x.example,40,20", File.ReadAllText(csv));

                g.Win.Shell.Select("analytics", false);
                g.Until(() => All<StatsRow>(g.Win).Any(r => r.Visible && r.AccessibleName == "A") && All<HeatmapView>(g.Win).Single().Visible);
                // This answers the add-subscription dialog: the third TextField gets the price 20,
                // then the add button is clicked.
                g.Then(f => { All<TextField>(f).ElementAt(2).Box.Text = "20"; Click(f, L.T("Qo'shish")); });
                g.Named<PillButton>(L.T("Obuna qo'shish")).PerformClick();
                Sub s = Subscriptions.Load().Single();
                Assert.Equal(20, s.Price);
                g.Until(() => g.Named<ActionRow>(Subscriptions.Title(s)) != null);
                g.Then(DialogResult.Yes);
                // Deleting asks for confirmation, answered Yes by the handler queued above.
                g.Press(L.F("{0} obunasini o'chirish", Subscriptions.Title(s)));
                Assert.Empty(Subscriptions.Load());
            }
        }

        [Fact]
        public void WidgetTogglesAndItsOptionsNeedTheLicence()
        {
            using (var g = new Gui())
            {
                var app = g.Start();
                g.Win.Shell.Select("widget", false);
                // On by default, but with no taskbar to dock to under mono the gauge is not shown, and says why.
                Assert.True(Settings.TaskbarWidget);
                // The toggle is on by default, and logs/widget.log records why the gauge is not
                // shown.
                Assert.Contains("not shown", File.ReadAllText(Path.Combine(g.Sb.Home, "logs", "widget.log")));
                g.Press(L.T("Soat yonida limitni ko'rsatish"));
                Assert.False(Settings.TaskbarWidget);
                // Picking a style stores it under taskbar.style and marks that tile selected.
                All<StyleTile>(g.Win).First(t => t.Style == "rings").PerformClick();
                Assert.Equal("rings", Settings.GetPath("taskbar.style", null));
                Assert.True(All<StyleTile>(g.Win).First(t => t.Style == "rings").Selected);

                // Without the licence, the widget option is refused with the LicenseRequired
                // message, which the OK answers. taskbar.center stays unset, so the "logo"
                // fallback comes back.
                License.KeysOverride = null;
                g.Then(DialogResult.OK);
                app.SetWidgetOption("center", "account");
                Assert.Contains(new LicenseRequired("widget").Message, g.Seen.Last());
                Assert.Equal("logo", Settings.GetPath("taskbar.center", "logo"));
                // Turning the widget itself back on still works without the licence.
                g.Press(L.T("Soat yonida limitni ko'rsatish"));
                Assert.True(Settings.TaskbarWidget);
            }
        }

        [Fact]
        public void GeneralSettingsRows()
        {
            using (var g = new Gui())
            {
                g.Codex("acct-a", "a@x.example", "A");
                var app = g.Start();
                g.Until(() => g.Cards().Count == 1);
                g.Win.Shell.Select("settings", false);
                g.Press(L.T("Windows bilan ishga tushsin"));
                Assert.True(Autostart.IsOn);
                g.Press(L.T("Limitlarni serverdan ham tekshirish"));
                Assert.True(Settings.UsageLocal);
                // The auto-switch toggle asks first. No leaves it off; Yes turns it on.
                g.Then(DialogResult.No);
                g.Press(L.T("Codex: limit tugaganda avtomatik o'tish"));
                Assert.False(Settings.AutoSwitch("codex"));
                g.Then(DialogResult.Yes);
                g.Press(L.T("Codex: limit tugaganda avtomatik o'tish"));
                Assert.True(Settings.AutoSwitch("codex"));

                // Under mono there is no RegisterHotKey: the hotkey shows as taken.
                g.Press(L.F("{0} — keyingi akkauntga o'tish", Settings.NextCombo));
                Assert.True(Settings.HotkeyOn);
                Assert.True(app.HotkeyBusy);
                var errors = new List<string>();
                g.Then(f =>
                {
                    // OnKeyDown is protected, so it is invoked by reflection on the hotkey dialog.
                    // After each combination, the dialog's last label holds its verdict.
                    MethodInfo down = typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance);
                    foreach (Keys k in new[] { Keys.Control | Keys.OemPeriod, Keys.Shift | Keys.F12, Keys.Control | Keys.Shift | Keys.F12 })
                    {
                        down.Invoke(f, new object[] { new KeyEventArgs(k) });
                        errors.Add(All<Label>(f).Last().Text);
                    }
                });
                g.Press(L.T("Tugmalar birikmasini o'zgartirish"));
                // Ctrl+. is refused as an unusable key, and Shift+F12 as lacking Ctrl, Alt or Win.
                // Ctrl+Shift+F12 is accepted and becomes NextCombo.
                Assert.Equal(L.T("Bu tugma qo'llanmaydi — harf, raqam yoki F1–F24 ni tanlang."), errors[0]);
                Assert.Equal(L.T("Ctrl, Alt yoki Win bilan birga bosing."), errors[1]);
                Assert.Equal("Ctrl+Shift+F12", Settings.NextCombo.ToString());
                Assert.True(app.IsNextCombo(Keys.Control | Keys.Shift | Keys.F12));

                // The language: the window is built again in it, on the same page.
                WindowShell before = g.Win.Shell;
                // Choosing Russian rebuilds the window shell, so the new shell is a different
                // object that stays on the settings page.
                g.Named<Segment>("Русский").PerformClick();
                Assert.Equal("ru", L.Lang);
                Assert.NotSame(before, g.Win.Shell);
                Assert.Equal("settings", g.Win.Shell.Current);
                // The language goes back to English before the sandbox is disposed.
                app.SetLanguage("en", false);
            }
        }

        [Fact]
        public void NotificationRowsAndWebhook()
        {
            // The listener serves one request only and keeps its body. Random.Next(20000, 40000)
            // gives a port from 20000 to 39999. Loopback bypasses the sandbox proxy, so the
            // webhook reaches this listener.
            var http = new HttpListener();
            int port = new Random().Next(20000, 40000);
            http.Prefixes.Add("http://127.0.0.1:" + port + "/");
            http.Start();
            string got = null;
            http.BeginGetContext(r => { var c = http.EndGetContext(r); got = new StreamReader(c.Request.InputStream).ReadToEnd(); c.Response.StatusCode = 200; c.Response.Close(); }, null);
            using (var g = new Gui())
            {
                var app = g.Start();
                g.Win.Shell.Select("settings", false);
                g.Press(L.T("Limit tiklanganda"));
                Assert.False(Settings.Notify("reset"));
                // Seen trace: [0] the "40" prompt, [1] its refusal, [2] the "95, 70" prompt, [3]
                // and [4] the quiet-hours prompts, [5] the webhook prompt, and [6] the test
                // result, hence the wait for seven entries.
                g.Reply("40");                                        // out of range, asked again
                g.Then(DialogResult.OK);
                g.Reply("95, 70");
                g.Press(L.T("Ogohlantirish chegaralarini o'zgartirish"));
                // The thresholds are compared after sorting, so the order they were typed in does
                // not matter.
                Assert.Equal(new[] { 70, 95 }, Settings.Thresholds.OrderBy(x => x).ToArray());
                g.Reply("22:00-07:00");
                g.Press(L.T("Sokin soatlarni o'zgartirish"));
                Assert.NotEqual("", Settings.GetPath("alerts.quiet", ""));
                g.Reply("off");                                       // as the quiet-hours refusal names it
                g.Press(L.T("Sokin soatlarni o'zgartirish"));
                Assert.Equal("", Settings.GetPath("alerts.quiet", ""));

                g.Reply("http://127.0.0.1:" + port + "/t");
                g.Press(L.T("Webhook manzilini o'zgartirish"));
                Assert.Equal("http://127.0.0.1:" + port + "/t", Settings.Webhook);
                g.Then(DialogResult.OK);
                g.Press(L.T("Webhook manziliga sinov xabarini yuborish"));
                g.Until(() => g.Seen.Count == 7 && !app.AlertTesting);
                Assert.Contains(L.T("Sinov xabari yuborildi."), g.Seen[6]);
                Assert.Contains(L.T("Sinov xabari"), got);
            }
            // The listener is closed after the Gui, once the request has been handled.
            http.Close();
        }

        [Fact]
        public void LicenceRowsReportTheServersRefusal()
        {
            using (var g = new Gui())
            {
                // Starting hidden, then opening the settings page, happens after the licence
                // override is removed.
                var app = g.Start(hidden: true);
                License.KeysOverride = null;
                app.ShowWindow("settings");
                g.Reply("AISW-12345-ABCDE-FGHJK-MNPQR");
                g.Then(DialogResult.OK);
                g.Press(L.T("Litsenziya kalitini kiritish"));
                // Seen[0] is the key prompt and Seen[1] the refusal; the wait also covers the
                // background licensing call finishing.
                g.Until(() => g.Seen.Count == 2 && !app.Licensing);
                Assert.Contains(L.F("Aktivatsiya serveriga ulanib bo'lmadi: {0}", ""), g.Seen[1]);
                Assert.Null(License.SavedKey);

                // A saved key that the server cannot be asked to release is forgotten here only.
                var lic = new JObj { { "key", Store.Protect("AISW-12345-ABCDE-FGHJK-MNPQR", Encoding.UTF8.GetBytes("ai-switch/license-key/v1")) } };
                File.WriteAllText(Path.Combine(g.Sb.Home, "license.json"), Json.Write(lic, true));
                g.Then(DialogResult.Yes);
                g.Then(DialogResult.Yes);
                g.Then(DialogResult.OK);
                app.DeactivateLicense();
                // Seen[2] is the first question, answered Yes. Seen[3] names the server failure
                // and is answered by the second Yes. Seen[4] reports the key removed.
                g.Until(() => g.Seen.Count == 5);
                Assert.Contains(L.F("Aktivatsiya serveriga ulanib bo'lmadi: {0}", ""), g.Seen[3]);
                Assert.Contains(L.T("Litsenziya olib tashlandi"), g.Seen[4]);
                Assert.Null(License.SavedKey);
            }
        }

        [Fact]
        public void AboutCopiesTheReportAndExits()
        {
            using (var g = new Gui())
            {
                var app = g.Start();
                g.Win.Shell.Select("about", false);
                // The legal rows: both documents stand beside the exes.
                Assert.Equal("EULA.md", g.Named<ActionRow>(L.T("Foydalanish shartlari")).Desc);
                Assert.Equal("PRIVACY.md", g.Named<ActionRow>(L.T("Maxfiylik siyosati")).Desc);
                g.Press(L.T("Diagnostika hisobotini nusxalash"));
                ActionRow report = g.Named<ActionRow>(L.T("Diagnostika hisoboti"));
                // The row's description changes once the report is on the clipboard.
                g.Until(() => report.Desc.StartsWith(L.T("Nusxalandi. Endi uni xabarga qo'ying (Ctrl+V) va yuborishdan oldin ko'zdan kechiring.")));
                Assert.Contains("AI Switch", Clipboard.GetText());
                // Pressing exit shuts the app down synchronously, so no wait is needed before the
                // asserts.
                g.Press(L.T("Dasturdan chiqish"));
                Assert.True(app.Exiting);
                Assert.Null(g.Win);
            }
        }
    }
}
