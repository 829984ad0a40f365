/*
 * Runs the first-start dialogs and draws the sidebar navigation button. Setup.Show chains up to
 * three modal forms: consent, then licence activation, then tool detection with startup options.
 * Each form is built by a Build method through the private Flow helper, which stacks controls
 * downward from a shared Y cursor. Buttons must be called last, because it sizes the form from the
 * final cursor. Answers come back on SetupForm properties (Accepted, NewLang, Server, Key, Errors)
 * and are acted on only after the dialog closes. Persistent state lives in Settings keys such as
 * "consent.v1", "setupDone" and "usage.source". NavItem is a separate owner-drawn control with
 * selected, badge and spinning states.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace AISwitch {
    /// Birinchi ishga tushirish: ilova rozi bo'lishi kerak nimalarga (ma'lumot qo'shilishi,
    /// o'qilishi, qayerga yuborilishi) va nimalarni sozlash kerakligi - shulardan iborat.
    internal static class Setup {
        /// <summary>
        /// When set, Needed and Show run the tools page even after "setupDone" is stored; Show
        /// clears it once that page has been shown.
        /// </summary>
        public static bool Forced;

        const string BuyUrl = "https://buy.polar.sh/CHECKOUT_LINK_ID";

        /// <summary>
        /// True only when licensing is enforced and the current licence is not valid; when
        /// enforcement is off, a bad licence never blocks setup.
        /// </summary>
        public static bool NeedLicense { get { return License.Enforced && !License.Ok; } }

        public static bool Consented {
            get { return Settings.GetBool("consent.v1", false); }
            set { Settings.SetBool("consent.v1", value); }
        }

        /// <summary>
        /// Any one condition is enough to require the flow: forced, not yet consented, licence
        /// needed, or the tools page never completed.
        /// </summary>
        public static bool Needed {
            get {
                return Forced || !Consented || NeedLicense
                    || !Settings.GetBool("setupDone", false);
            }
        }

        /// <summary>
        /// Builds a boxed text row with a leading glyph, so the consent and licence pages share one
        /// look for their info lines.
        /// </summary>
        static TextBlock Info(Theme t, string glyph, Color glyphColor, string text) {
            return new TextBlock(t, text, UI.F(9.5f)) {
                Boxed = true, Glyph = glyph, GlyphColor = glyphColor
            };
        }

        public static string NotAffiliated {
            get {
                return L.T("AI Switch mustaqil dastur: Anthropic, OpenAI, GitHub, Microsoft "
                    + "yoki Google bilan bog'liq emas va ular tomonidan tasdiqlanmagan. Xizmat "
                    + "nomlari o'z egalarining tovar belgilaridir.");
            }
        }

        /// <summary>
        /// Picking a language closes the form at once with NewLang set and Accepted left false;
        /// Show then returns so the caller can rebuild the text in the new language.
        /// </summary>
        internal static SetupForm BuildConsent(Theme t, bool offscreen) {
            var flow = new Flow(t, offscreen, 520);
            var form = flow.F;
            flow.Logo();
            flow.Label(L.T("AI Switch'ga xush kelibsiz"), UI.Title(17), t.Text);
            flow.Y += UI.D(4);
            flow.Label(L.T("AI limitlarini kuzatish va ish/shaxsiy akkauntlarni boshqarish. "
                + "Boshlashdan oldin ilova nima qilishini ko'rib chiqing."),
                UI.F(10), t.Muted);
            flow.Y += UI.D(16);

            var lang = new LangRow(t) { Title = "Til · Language · Язык" };
            lang.Picked += code => { form.NewLang = code; form.Close(); };
            flow.Group(new List<GroupRow> { lang });
            flow.Y += UI.D(18);

            flow.Header(L.T("Ilova nima qiladi"));
            flow.Group(new List<GroupRow> {
                Info(t, "\uE7B3", t.Muted, L.T("O'qiydi: Claude Code, Codex va Cursor login "
                    + "fayllari, GitHub CLI akkauntlari ro'yxati, limit yozuvlari (Codex sessiya "
                    + "jurnallari, Claude Desktop limit tarixi, VS Code'dagi Copilot keshi) va "
                    + "brauzer profillari nomlari.")),
                Info(t, "\uE72E", t.Muted, L.T("Yozadi: saqlangan login'lar shu kompyuterda, "
                    + "Windows himoyasi (DPAPI) bilan shifrlangan holda turadi. Akkaunt almashtirilganda "
                    + "login fayli almashtiriladi.")),
                Info(t, "\uEA18", t.GreenText, L.T("Yubormaydi: login va foydalanish ma'lumotlari "
                    + "ishlab chiquvchiga ham, uchinchi tomonga ham yuborilmaydi; telemetriya yo'q. "
                    + "Login kaliti faqat o'zini bergan xizmatga boradi - pastdagi tanlov yoqilgan bo'lsa.")),
            });
            flow.Y += UI.D(18);
            flow.Header(L.T("Limit ma'lumoti"));
            // If the user has already chosen a usage source, the switch reflects it; otherwise it
            // defaults to on only when setup was completed before, and off on a truly fresh start.
            bool defLive = Settings.UsageChosen ? !Settings.UsageLocal : Settings.GetBool("setupDone", false);
            var rowServer = new SettingRow(t, L.T("Limitlarni serverdan ham tekshirish"),
                L.T("Yoqiq: har akkaunt limiti o'z login kaliti bilan xizmat serveridan so'raladi "
                    + "- aniqroq, nofaol akkauntlar ham ko'rinadi; xizmat shartlari bunday so'rovni "
                    + "cheklashi mumkin. O'chiq: faqat shu kompyuterdagi ma'lumot. Keyin Sozlamalarda o'zgartiriladi.")) { Checked = defLive };
            flow.Group(new List<GroupRow> { rowServer });
            flow.Y += UI.D(14);
            flow.Label(NotAffiliated + " " + L.T("Davom etish bilan foydalanish shartlari va "
                + "maxfiylik siyosatini qabul qilasiz."), UI.F(9), t.Faint);

            var ok = new PillButton(t, L.T("Roziman, davom etish"), BtnKind.Accent);
            var cancel = new PillButton(t, L.T("Chiqish"), BtnKind.Standard) { Raised = true };
            // The server choice is copied onto the form here and written to settings only by Show,
            // after the dialog closes.
            ok.Click += (s, e) => { form.Server = rowServer.Checked; form.Accepted = true; form.Close(); };
            cancel.Click += (s, e) => { form.Close(); };
            var left = new List<PillButton>();
            // The terms and privacy buttons appear only when Docs.Find locates the matching
            // document, so a missing file simply hides its button.
            if (Docs.Find("EULA.md") != null) {
                var eula = new PillButton(t, L.T("Shartlar"), BtnKind.Subtle) { Font = UI.F(9.5f) };
                eula.Click += (s, e) => Docs.Open("EULA.md");
                left.Add(eula);
            }
            if (Docs.Find("PRIVACY.md") != null) {
                var priv = new PillButton(t, L.T("Maxfiylik"), BtnKind.Subtle) { Font = UI.F(9.5f) };
                priv.Click += (s, e) => Docs.Open("PRIVACY.md");
                left.Add(priv);
            }
            flow.Buttons(ok, cancel, left.ToArray());
            return form;
        }

        /// Litsenziya kiritish oynasi.
        internal static SetupForm BuildActivate(Theme t, bool offscreen) {
            var flow = new Flow(t, offscreen, 480);
            var form = flow.F;
            form.Text = L.T("AI Switch - litsenziya");
            flow.Logo();
            flow.Label(L.T("Litsenziyani faollashtirish"), UI.Title(17), t.Text);
            flow.Y += UI.D(4);
            // If the licence reports a problem, that text is prefixed to the intro; otherwise, if
            // it was released, a released notice is prefixed instead. Only one prefix is ever
            // added.
            var info = License.Info;
            string intro = L.T("AI Switch litsenziya kaliti bilan ishlaydi. Xariddan keyin "
                + "emailga kelgan kalitni kiriting (AISW-XXXXX-...).");
            if (info.Problem != null)
                intro = L.F("Ruxsatnoma ishlamayapti: {0}.", info.Problem) + " " + intro;
            else if (info.Released)
                intro = L.T("Bu kompyuter boshqa qurilmadan bo'shatilgan.") + " " + intro;
            flow.Label(intro, UI.F(10), t.Muted);
            flow.Y += UI.D(16);

            var field = new TextField(t) {
                Location = new Point(flow.X, flow.Y), Size = new Size(flow.W, TextField.H),
                BackColor = t.Bg,
            };
            field.Box.AccessibleName = L.T("Litsenziya kaliti");
            // Offscreen forms get the key prefix pre-filled so the field is not rendered empty.
            if (offscreen) field.Box.Text = "AISW-";
            form.Controls.Add(field);
            flow.Y += field.Height + UI.D(8);
            // Starts as a single space so the label is measured with one line of height, leaving
            // room for an error message without moving the controls below it.
            var err = flow.Label(" ", UI.F(9.5f), t.RedText);
            flow.Y += UI.D(8);

            flow.Group(new List<GroupRow> {
                Info(t, "\uE719", t.Muted, L.T("Bir martalik to'lov, umrbod litsenziya, 3 ta "
                    + "kompyuter. Xariddan keyin 14 kun ichida pul sababsiz qaytariladi.")),
                Info(t, "\uE774", t.Muted, L.T("Faollashtirishda kalit, shu kompyuterning kodi (xesh) "
                    + "va nomi aktivatsiya serveriga yuboriladi. Keyin internet shart emas.")),
            });

            var ok = new PillButton(t, L.T("Faollashtirish"), BtnKind.Accent);
            var cancel = new PillButton(t, L.T("Chiqish"), BtnKind.Standard) { Raised = true };
            ok.Click += (s, e) => {
                // NormalizeKey returns null for a badly formed key; in that case the form stays
                // open, shows the example format and refocuses the field.
                string key = License.NormalizeKey(field.Box.Text);
                if (key == null) {
                    err.Text = L.T("Kalit formati noto'g'ri. Masalan: AISW-XXXXX-XXXXX-XXXXX-XXXXX");
                    field.Box.Focus();
                    return;
                }
                form.Key = key;
                form.Accepted = true;
                form.Close();
            };
            field.Box.KeyDown += (s, e) => {
                // Enter acts as the activate button; SuppressKeyPress stops the key press from
                // also reaching the text box.
                if (e.KeyCode == Keys.Return) { e.SuppressKeyPress = true; ok.PerformClick(); }
            };
            cancel.Click += (s, e) => { form.Close(); };
            var left = new List<PillButton>();
            if (BuyUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase) || offscreen) {
                var buy = new PillButton(t, L.T("Sotib olish"), BtnKind.Subtle) { Font = UI.F(9.5f) };
                buy.Click += (s, e) => {
                    // Any failure to open the browser is swallowed, so clicking buy can never
                    // throw out of the dialog.
                    try { Process.Start(new ProcessStartInfo(BuyUrl) { UseShellExecute = true }); } catch { }
                };
                left.Add(buy);
            }
            flow.Buttons(ok, cancel, left.ToArray());
            // Focus is only moved on a visible form; offscreen forms are never focused.
            form.Shown += (s, e) => { if (!form.Offscreen) field.Box.Focus(); };
            return form;
        }

        /// Topilgan vositalar + sozlamalar: PC'ga qarab o'zi tavsiya etadi.
        internal static SetupForm BuildTools(Theme t, bool offscreen) {
            // The status snapshot is taken once, when the form is built, so tools that appear
            // while the page is open are not listed.
            var status = Engine.Status();
            var flow = new Flow(t, offscreen, 480);
            var form = flow.F;
            flow.Logo();
            flow.Label(L.T("Sozlash"), UI.Title(17), t.Text);
            flow.Y += UI.D(4);
            flow.Label(L.T("Quyida kompyuteringizda topilganlar. Hammasini keyin Sozlamalarda "
                + "o'zgartirsa bo'ladi."), UI.F(10), t.Muted);
            flow.Y += UI.D(20);

            flow.Header(L.T("Topilgan vositalar"));
            var rows = new List<GroupRow>();
            // Pairs each checkbox row with the action to run on Done; the two app rows carry a
            // null action and are recognised by their Tag instead.
            var checks = new List<KeyValuePair<SettingRow, Action>>();
            // Creates a checkable row and registers it in checks as a side effect; rows made any
            // other way are never applied.
            Func<string, bool, Action, SettingRow> add = (text, on, apply) => {
                var row = new SettingRow(t, text, null) { Checked = on };
                checks.Add(new KeyValuePair<SettingRow, Action>(row, apply));
                return row;
            };
            Func<string, TextBlock> note = text => new TextBlock(t, text, UI.F(10)) {
                Boxed = true, Glyph = "\uE73E", GlyphColor = t.GreenText
            };
            // Providers that are not Ok are skipped entirely. The web provider only reports its
            // browser profile count, and nothing at all when there are none. Providers that cannot
            // switch get a note that limits will be shown.
            foreach (var p in status.Providers) {
                if (!p.Ok) continue;
                if (p.Id == "web") {
                    int n = WebProvider.Profiles().Count;
                    if (n > 0) rows.Add(note(L.F(
                        "Brauzer profillari: {0} ta. Veb akkauntlarni (chatgpt.com, "
                        + "gemini.google.com, ...) keyin \"Veb akkaunt qo'shish\" bilan "
                        + "qo'shasiz.", n)));
                    continue;
                }
                if (!p.CanSwitch) {
                    rows.Add(note(L.F("{0}: limitlar ko'rsatiladi.", p.Title)));
                    continue;
                }
                // A live login that is not yet saved is offered under the first letter A–Z not
                // used by an existing account name. For example, with accounts A and B saved it
                // proposes C. If all 26 letters are taken, nm stays A.
                if (p.ActiveAccount == null && !string.IsNullOrEmpty(p.LiveEmail)) {
                    string nm = "A";
                    for (char c = 'A'; c <= 'Z'; c++) if (!p.Accounts.Any(a => a.Name == c.ToString())) { nm = c.ToString(); break; }
                    // The save lambda runs later, on Done, so it keeps the provider id and chosen
                    // name rather than the loop's provider object.
                    string pid = p.Id;
                    rows.Add(add(L.F("{0}: joriy login'ni ({1}) \"{2}\" nomi bilan saqlash",
                        p.Title, p.LiveEmail, nm), true, () => Engine.Get(pid).Save(nm, false)));
                } else if (p.Accounts.Count > 0)
                    rows.Add(note(L.F("{0}: {1} ta akkaunt saqlangan.", p.Title, p.Accounts.Count)));
                else {
                    var none = note(L.F("{0}: o'rnatilgan, lekin login yo'q.", p.Title));
                    none.Glyph = "\uE946";
                    none.GlyphColor = t.Faint;
                    rows.Add(none);
                }
                // For this provider id, an extra checked row is added to patch its settings with
                // the app's CLI launch path. It is applied on Done only if the row is still
                // checked.
                if (p.Id == "claude") {
                    rows.Add(add(L.T("Claude Code: terminal pastida limit foizlari va limit tugaganda "
                        + "bildirishnoma (status line va hook; ~\\.claude\\settings.json dan zaxira "
                        + "olinadi)"), true, () => ClaudeProvider.PatchSettings(true, Sys.CliLaunchPath)));
                }
            }
            // If no row was produced, either because no provider is Ok or because none yielded a
            // row, a single explanatory box is shown so the group is never empty.
            if (rows.Count == 0)
                rows.Add(new TextBlock(t, L.T("Hech qanday AI vositasi topilmadi. Claude Code yoki "
                    + "Codex o'rnatilgach, ilova ularni o'zi topadi."), UI.F(10), true) { Boxed = true });
            flow.Group(rows);
            flow.Y += UI.D(22);

            flow.Header(L.T("Ilova"));
            // Autostart defaults to on when running from an installed copy, as a packaged app, or
            // when it is already enabled.
            var auto = add(L.T("Windows bilan ishga tushsin (tray'da jim ochiladi)"),
                Installer.RunningInstalled || Sys.Packaged || Autostart.IsOn, null);
            auto.Tag = "auto";
            var widget = add(L.T("Soat yonida limitni ko'rsatish"), Settings.TaskbarWidget, null);
            widget.Tag = "widget";
            flow.Group(new List<GroupRow> { auto, widget });

            var ok = new PillButton(t, L.T("Tayyor"), BtnKind.Accent);
            ok.Click += (s, e) => {
                // The autostart and widget rows are always written, on or off, so unchecking one
                // turns the feature off. Other rows run their action only when checked.
                foreach (var kv in checks) {
                    var row = kv.Key;
                    try {
                        if (row.Tag as string == "auto")
                            Autostart.Set(row.Checked, Application.ExecutablePath);
                        else if (row.Tag as string == "widget")
                            Settings.TaskbarWidget = row.Checked;
                        else if (row.Checked && kv.Value != null)
                            kv.Value();
                    } catch (Exception ex) { form.Errors.Add(row.Title + ": " + ex.Message); }
                }
                form.Accepted = true;
                form.Close();
            };
            // No secondary button is placed, so the only way out other than Done is closing the
            // window; Show still marks setup done either way.
            flow.Buttons(ok, null);
            return form;
        }

        /// Accepted - davom etadi; aks holda foydalanuvchi rozi bo'lmadi (ilova ochilmaydi).
        public static SetupResult Show(Theme t) {
            var result = new SetupResult();
            if (!Consented) {
                using (var form = BuildConsent(t, false)) {
                    form.ShowDialog();
                    if (form.NewLang != null) { result.Lang = form.NewLang; return result; }
                    if (!form.Accepted) return result;
                    // Stores the usage source only after consent is accepted; it is written as
                    // "server" or "local", matching the switch on the consent page.
                    Settings.SetPath("usage.source", form.Server ? "server" : "local");
                    Consented = true;
                }
            }
            if (NeedLicense) {
                using (var form = BuildActivate(t, false)) {
                    form.ShowDialog();
                    // After a successful key entry, Show returns right away with the key and skips
                    // the tools page. Since "setupDone" stays unset, the tools page is shown on a
                    // later run.
                    if (!form.Accepted) return result;
                    result.Accepted = true;
                    result.Key = form.Key;
                    return result;
                }
            }
            result.Accepted = true;
            // Accepted is already true here, so closing the tools form without pressing Done does
            // not undo acceptance.
            if (Forced || !Settings.GetBool("setupDone", false)) {
                using (var form = BuildTools(t, false)) {
                    form.ShowDialog();
                    // Setup is marked done and Forced is cleared however the tools form was
                    // closed, so this page is not shown again unless forced.
                    Settings.SetBool("setupDone", true);
                    Forced = false;
                    if (form.Errors.Count > 0)
                        MessageBox.Show(string.Join("\n\n", form.Errors), "AI Switch",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            return result;
        }

        /// <summary>
        /// A vertical layout cursor for one SetupForm. Every method places its controls at X, Y
        /// with width W, then advances Y. Buttons finishes the form and sizes it from the final Y.
        /// </summary>
        sealed class Flow {
            public readonly SetupForm F;
            public readonly Theme T;
            public readonly int X, W;
            public int Y;
            /// <summary>
            /// The width is given in unscaled units and passed through UI.D, like the 24 margin and
            /// 20 top offset, so all layout scales together.
            /// </summary>
            public Flow(Theme t, bool offscreen, int width) {
                T = t;
                X = UI.D(24);
                W = UI.D(width);
                Y = UI.D(20);
                F = new SetupForm(offscreen) {
                    AutoScaleMode = AutoScaleMode.None, Font = UI.F(10),
                    Text = L.T("AI Switch - birinchi sozlash"),
                    FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false,
                    MinimizeBox = false, ShowInTaskbar = !offscreen,
                    StartPosition = offscreen ? FormStartPosition.Manual : FormStartPosition.CenterScreen,
                    BackColor = t.Bg, ShowIcon = true,
                };
                // Offscreen forms are placed at -32000,-32000 and kept out of the taskbar, so they
                // never appear on screen.
                if (offscreen) F.Location = new Point(-32000, -32000);
                // If the icon cannot be extracted from the executable, the form keeps its default
                // icon.
                try { F.Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath); } catch { }
                var self = F;
                // Caption styling needs a window handle, so it is applied when the handle is
                // created rather than in the constructor.
                F.HandleCreated += (s, e) => UI.Caption(self.Handle, t);
            }
            public void Logo() {
                // Reserves a 40-unit square and then advances Y by 52, leaving 12 units of space
                // below the logo.
                var pb = new PictureBox {
                    Location = new Point(X, Y), Size = new Size(UI.D(40), UI.D(40)), BackColor = T.Bg
                };
                var t = T;
                pb.Paint += (s, e) => UI.Logo(e.Graphics,
                    new RectangleF(0, UI.D(2), UI.D(40), UI.D(36)), t.Bg);
                F.Controls.Add(pb);
                Y += UI.D(52);
            }
            public Label Label(string text, Font font, Color color) {
                // UseMnemonic is off so an ampersand in translated text is shown literally instead
                // of becoming an access key.
                var l = new Label {
                    Text = text, Font = font, ForeColor = color, BackColor = T.Bg,
                    Location = new Point(X, Y), AutoSize = false, UseMnemonic = false
                };
                // Height is measured with word wrap at width W, plus 2 units, so multi-line text
                // gets a label tall enough for every line.
                l.Size = new Size(W, TextRenderer.MeasureText(text, font, new Size(W, 0), TextFormatFlags.WordBreak).Height + UI.D(2));
                F.Controls.Add(l);
                Y += l.Height;
                return l;
            }
            public void Header(string text) {
                var h = TextBlock.Header(T, text);
                h.BackColor = T.Bg;
                int hh = h.HeightFor(W);
                h.SetBounds(X, Y, W, hh);
                F.Controls.Add(h);
                Y += hh + UI.D(6);
            }
            public void Group(IList<GroupRow> rows) {
                for (int i = 0; i < rows.Count; i++) {
                    var row = rows[i];
                    var sized = row as ISized;
                    // Rows that implement ISized report a height for the current width, such as
                    // wrapped text; other rows keep their own Height.
                    int h = sized != null ? sized.HeightFor(W) : row.Height;
                    row.BackColor = T.Bg;
                    // Tells each row whether it is first and/or last in the group; a single row is
                    // both.
                    row.SetPlace(i == 0, i == rows.Count - 1);
                    row.SetBounds(X, Y, W, h);
                    F.Controls.Add(row);
                    Y += h;
                }
            }
            public void Buttons(PillButton primary, PillButton secondary, params PillButton[] left) {
                // Primary is right-aligned with a width of at least 96 units; secondary sits 10
                // units to its left; extra buttons run rightward from X with 6-unit gaps.
                Y += UI.D(22);
                int h = UI.D(30);
                var size = primary.Preferred(h);
                int w = Math.Max(size.Width, UI.D(96));
                primary.BackColor = T.Bg;
                primary.SetBounds(X + W - w, Y, w, h);
                F.Controls.Add(primary);
                if (secondary != null) {
                    var s2 = secondary.Preferred(h);
                    secondary.BackColor = T.Bg;
                    secondary.SetBounds(primary.Left - UI.D(10) - s2.Width, Y, s2.Width, h);
                    F.Controls.Add(secondary);
                }
                int lx = X;
                foreach (var b in left) {
                    var s = b.Preferred(h);
                    b.BackColor = T.Bg;
                    b.SetBounds(lx, Y, s.Width, h);
                    F.Controls.Add(b);
                    lx += s.Width + UI.D(6);
                }
                // For example, if Y is 600 here at 100% scale, contentH is 600 + 30 + 22 = 652.
                // Only if that exceeds the working-area height minus 60 does the form scroll.
                int contentH = Y + h + UI.D(22);
                int screenH = Screen.PrimaryScreen.WorkingArea.Height - UI.D(60);
                if (!F.Offscreen && contentH > screenH) {
                    // Kichik ekran: oyna o'rniga mazmun aylanadi, tugmalar doimo ko'rinadi.
                    F.AutoScroll = true;
                    F.AutoScrollMargin = new Size(0, UI.D(22));
                    // A scrollbar width is added so the vertical scrollbar does not cover the
                    // content width.
                    F.ClientSize = new Size(W + 2 * X + SystemInformation.VerticalScrollBarWidth, screenH);
                } else
                    F.ClientSize = new Size(W + 2 * X, contentH);
                var self = F;
                // Focus goes to the primary button, so pressing Enter or Space on a freshly shown
                // form triggers its main action.
                F.Shown += (s, e) => { if (!self.Offscreen) primary.Focus(); };
            }
        }
    }

    /// Sidebar'dagi bahsiz tugma. Hover, tanlangan va fokus holatlari bilan.
    internal class NavItem : Owned {
        public string Glyph;
        /// <summary>
        /// spinning and angle drive the rotating glyph; spinStart is the moment spinning last
        /// changed, and angle is derived from the time since then.
        /// </summary>
        bool selected, spinning;
        string badgeText;
        float angle;
        DateTime spinStart;
        readonly Func<bool> spinStep;
        Action<int> arrow;
        /// <summary>
        /// Raised with -1 for Up and +1 for Down. While it has no subscribers, arrow keys are left
        /// to the base control.
        /// </summary>
        public event Action<int> Arrow { add { arrow += value; } remove { arrow -= value; } }
        Color badge = Color.Empty;

        public NavItem(Theme t, string glyph, string text)
            : base(t) {
            Glyph = glyph;
            Text = text;
            AccessibleName = text;
            MakeClickable(AccessibleRole.PushButton);
            spinStep = SpinStep;
        }

        public bool Selected {
            get { return selected; }
            set {
                // Setting the same value is a no-op, so repeated assignments do not cause extra
                // repaints or description updates.
                if (selected == value) return;
                selected = value;
                UpdateDesc();
                Invalidate();
            }
        }

        public void SetBadge(Color c, string reason) {
            // Both colour and reason must match for the call to be skipped; a changed reason alone
            // still refreshes the description.
            if (c == badge && reason == badgeText) return;
            badge = c;
            badgeText = reason;
            UpdateDesc();
            Invalidate();
        }

        /// Holat o'zgarganda ekran o'qiguvchi aytadigan izoh.
        void UpdateDesc() {
            var parts = new List<string>();
            if (selected) parts.Add(L.T("tanlangan"));
            if (!string.IsNullOrEmpty(badgeText)) parts.Add(badgeText);
            // Joins the selected state and badge reason with "; ", and clears the description when
            // neither applies.
            AccessibleDescription = parts.Count > 0 ? string.Join("; ", parts.ToArray()) : null;
        }

        public bool Spinning {
            get { return spinning; }
            set {
                if (spinning == value) return;
                spinning = value;
                angle = 0;
                // Resetting the start time means each new spin starts from angle zero.
                spinStart = DateTime.Now;            // soat burchakni o'zi chiqaradi
                // The animation loop starts only when animations are enabled and the control has a
                // visible handle; otherwise the flag is set but the glyph stays still.
                if (spinning && Anim.Enabled && IsHandleCreated && Visible)
                    Anim.Run(spinStep);
                Invalidate();
            }
        }

        /// <summary>
        /// Called by the animation loop on each tick; returning false stops it. It resets the angle
        /// and repaints once when spinning ends, the control hides, or it is disposed.
        /// </summary>
        bool SpinStep() {
            if (!spinning || IsDisposed || !Visible) {
                angle = 0;
                if (!IsDisposed) Invalidate();
                return false;
            }
            // Turns at 0.4 degrees per millisecond, one full turn every 900 ms. For example, after
            // 1000 ms the angle is 400 % 360 = 40.
            angle = (float)((DateTime.Now - spinStart).TotalMilliseconds * 0.4 % 360);
            Invalidate();
            return true;
        }

        protected override bool IsInputKey(Keys k) {
            // Up and Down count as input keys only while an Arrow handler exists, so the form's
            // own focus navigation still works otherwise.
            if (arrow != null && (k == Keys.Up || k == Keys.Down)) return true;
            return base.IsInputKey(k);
        }

        protected override void OnKeyDown(KeyEventArgs e) {
            if (arrow != null && (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)) {
                e.Handled = true;
                arrow(e.KeyCode == Keys.Up ? -1 : 1);
                return;
            }
            base.OnKeyDown(e);
        }

        protected override void OnPaint(PaintEventArgs e) {
            var g = e.Graphics;
            var bg = BackColor;
            g.Clear(bg);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            float r = UI.D(8);
            // When not selected, the fill blends from the background toward the hover colour,
            // weighted by hoverT.
            var fill = selected ? th.SidebarSel : UI.Mix(bg, th.SidebarHover, hoverT);
            // While pressed, a selected item is shifted 5% toward white on dark themes or black on
            // light themes; an unselected item takes the selected colour.
            if (down)
                fill = selected ? UI.Mix(th.SidebarSel, th.Dark ? Color.White : Color.Black, 0.05f) : th.SidebarSel;
            // Nothing is filled when the item is neither selected, hovered nor pressed, so it just
            // shows the cleared background.
            if (selected || hoverT > 0 || down)
                UI.Fill(g, new RectangleF(0, 0, Width, Height), r, fill);
            var ink = !Enabled ? th.Faint : selected ? th.SidebarText
                : UI.Mix(th.Muted, th.SidebarText, hoverT * 0.6f);
            const float size = 11.5f;
            int bx = UI.D(10), box = UI.D(18);
            UI.Glyph(g, Glyph, size, new RectangleF(bx, (Height - box) / 2f, box, box),
                spinning && !Anim.Enabled ? th.Faint : ink, angle);
            int textR = Width - UI.D(4);
            // A badge dot takes space on the right, so the text area shrinks from Width - 4 to
            // Width - 24 units.
            if (!badge.IsEmpty) {
                int d = UI.D(8);
                UI.Dot(g, Width - UI.D(14), Height / 2f, d, badge);
                textR = Width - UI.D(24);
            }
            // The text starts at 38 units, after the 10-unit offset and 18-unit glyph box, and is
            // clipped at textR.
            UI.Text(g, Text, UI.F(10), new Rectangle(UI.D(38), 0, textR - UI.D(38), Height),
                Enabled ? th.SidebarText : th.Faint, TextFormatFlags.Default);
            DrawFocus(g, r);
        }
    }
}
