/*
 * Shows a modal dialog that collects a service or custom URL, a browser profile and, for the
 * Claude service, an optional linked Claude account, then passes them to Engine.Web.AddEntry. It
 * returns that call's string on success, or null when cancelled or when no browser profiles exist.
 * Controls are first stacked by two helper lambdas that share a running y. After that, layout
 * restacks only the visible rows and resizes the form. sync decides which rows are visible and may
 * preselect a link; it runs on every service or profile change.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace AISwitch {
   // Dialog for adding a web account (Engine.Web.AddEntry). Rows are shown or hidden depending on the chosen service.
   static class WebAdd {
      /// <summary>
      /// A popup entry. ToString returns Text, so the list shows the label while code reads Key. An
      /// empty Key marks the "other site" and "don't show" choices.
      /// </summary>
      class Item {
         public string Key, Text;
         public override string ToString() { return Text; }
      }

      public static string Show(IWin32Window owner, Theme t, List<Account> claudeAccounts) {
         List<BrowserProfile> profiles = WebProvider.Profiles();
         // Without any profile there is nothing to pick, so the form is never built.
         if (profiles.Count == 0) {
            MessageBox.Show(owner, L.T("Chrome, Edge yoki Brave brauzeri profillari topilmadi."), "AI Switch",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
            return null;
         }
         // The using block disposes the form once ShowDialog returns.
         using (Form f = new Form()) {
            f.AutoScaleMode = AutoScaleMode.None;
            f.Font = UI.F(10f);
            f.Text = L.T("Veb akkaunt qo'shish");
            f.FormBorderStyle = FormBorderStyle.FixedDialog;
            f.MaximizeBox = f.MinimizeBox = false;
            // With no owner, the dialog gets its own taskbar button and centres on the screen.
            f.ShowInTaskbar = owner == null;
            f.StartPosition = owner != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
            f.ClientSize = new Size(UI.D(460), UI.D(400));
            f.BackColor = t.Bg;
            f.HandleCreated += (s, e) => UI.Caption(f.Handle, t);

            // y is a running cursor: each header advances it 22 units and each popup 40. The first
            // positions are replaced by layout anyway.
            int x = UI.D(24), w = UI.D(412), y = UI.D(18);
            Func<string, Label> add = text => {
               Label l = new Label { Text = text, Location = new Point(x + UI.D(2), y), Size = new Size(w, UI.D(20)),
                                     ForeColor = t.Muted, BackColor = t.Bg, Font = UI.Semi(9f) };
               f.Controls.Add(l); y += UI.D(22); return l;
            };
            Func<string, PopupButton> addC = label => {
               PopupButton c = new PopupButton(t) { Location = new Point(x, y), Size = new Size(w, PopupButton.H),
                                                        BackColor = t.Bg, Label = label };
               f.Controls.Add(c); y += UI.D(40); return c;
            };

            add(L.T("Xizmat"));
            PopupButton cbSvc = addC(L.T("Xizmat"));
            foreach (WebService s in WebProvider.Services)
               cbSvc.Items.Add(new Item { Key = s.Id, Text = s.Title + "  —  " + s.Url.Replace("https://", "").TrimEnd('/') });
            cbSvc.Items.Add(new Item { Key = "", Text = L.T("Boshqa sayt (manzilni yozing)") });
            // Selecting index 0 here happens before any SelectedIndexChanged handler is attached,
            // so no sync runs yet.
            cbSvc.SelectedIndex = 0;

            Label urlHdr = add(L.T("Manzil"));
            TextField field = new TextField(t) { Location = new Point(x, y), Size = new Size(w, TextField.H), BackColor = t.Bg };
            TextBox tbUrl = field.Box;
            tbUrl.Text = "https://";
            f.Controls.Add(field);
            y += UI.D(40);

            add(L.T("Brauzer profili (shu profilda saytga kirgan bo'lishingiz kerak)"));
            PopupButton cbProf = addC(L.T("Brauzer profili (shu profilda saytga kirgan bo'lishingiz kerak)"));
            foreach (BrowserProfile pr in profiles) cbProf.Items.Add(new Item { Key = pr.Key, Text = pr.Display });
            cbProf.SelectedIndex = 0;

            Label linkHdr = add(L.T("Limitni ko'rsatish (claude.ai va Claude Code obunasi umumiy)"));
            PopupButton cbLink = addC(L.T("Limitni ko'rsatish (claude.ai va Claude Code obunasi umumiy)"));
            cbLink.Items.Add(new Item { Key = "", Text = L.T("Ko'rsatmaslik") });
            foreach (Account c in claudeAccounts)
               cbLink.Items.Add(new Item { Key = "claude:" + c.Name,
                                           Text = "Claude " + c.Name + (string.IsNullOrEmpty(c.Email) ? "" : "  —  " + c.Email) });
            cbLink.SelectedIndex = 0;

            PillButton ok = new PillButton(t, L.T("Qo'shish"), BtnKind.Accent) { BackColor = t.Bg };
            PillButton cancel = new PillButton(t, L.T("Bekor"), BtnKind.Standard) { BackColor = t.Bg, Raised = true };
            Size ps = ok.Preferred(UI.D(30)), cs = cancel.Preferred(UI.D(30));
            int by = f.ClientSize.Height - UI.D(50);
            ok.SetBounds(x + w - ps.Width, by, ps.Width, ps.Height);
            cancel.SetBounds(ok.Left - UI.D(10) - cs.Width, by, cs.Width, cs.Height);
            f.Controls.Add(ok); f.Controls.Add(cancel);

            // Header and control of each row; shown[i] says whether row i is visible.
            var rows = new List<Control[]> {
               new Control[] { f.Controls[0], cbSvc },
               new Control[] { urlHdr, field },
               new Control[] { f.Controls[f.Controls.IndexOf(cbProf) - 1], cbProf },
               new Control[] { linkHdr, cbLink }
            };
            // The URL and link rows start hidden. sync shows them when the selection needs them.
            bool[] shown = { true, false, true, false };
            // Restacks visible rows from 18 units down: header 22, control 42, hidden rows
            // skipped. Buttons go 8 below, and the client height adds 30 for the buttons plus 20
            // margin. With two rows visible: 18+64+64+8 = 154 for the buttons and 204 in total,
            // before UI.D.
            Action layout = () => {
               int ry = UI.D(18);
               for (int i = 0; i < rows.Count; i++) {
                  Control[] r = rows[i];
                  r[0].Visible = r[1].Visible = shown[i];
                  if (!shown[i]) continue;
                  r[0].Top = ry; ry += UI.D(22);
                  r[1].Top = ry; ry += UI.D(42);
               }
               ry += UI.D(8); ok.Top = cancel.Top = ry;
               f.ClientSize = new Size(f.ClientSize.Width, ry + UI.D(30) + UI.D(20));
            };
            // The URL row appears only for the custom-site entry. The link row appears only for
            // the Claude service when there is at least one Claude account.
            Action sync = () => {
               string svcKey = ((Item)cbSvc.SelectedItem).Key;
               bool isOther = svcKey == "";
               bool offersLink = svcKey == "claude" && claudeAccounts.Count > 0;
               shown[1] = isOther;
               shown[3] = offersLink;
               layout();
               // Auto-linking only happens while "don't show" (index 0) is selected, so a manual
               // choice is never overwritten. It matches the profile's email to an account email
               // ignoring case, and adds 1 to skip the "don't show" item.
               if (offersLink && cbLink.SelectedIndex == 0) {
                  BrowserProfile prof = profiles.FirstOrDefault(p => p.Key == ((Item)cbProf.SelectedItem).Key);
                  Account match = prof == null ? null : claudeAccounts.FirstOrDefault(a =>
                     !string.IsNullOrEmpty(a.Email) && string.Equals(a.Email, prof.Email, StringComparison.OrdinalIgnoreCase));
                  if (match != null) cbLink.SelectedIndex = claudeAccounts.IndexOf(match) + 1;
               }
            };
            cbSvc.SelectedIndexChanged += (s, e) => sync();
            cbProf.SelectedIndexChanged += (s, e) => sync();
            // The first sync sets visibility and the form height before it is shown.
            sync();
            string result = null;
            ok.Click += (s, e) => {
               // For a listed service, the service key itself is passed as the URL argument. Only
               // the custom entry passes the typed text.
               string svcKey = ((Item)cbSvc.SelectedItem).Key, url = svcKey == "" ? tbUrl.Text.Trim() : svcKey;
               // The link is null unless the link row can be shown. It can still be an empty key
               // when "don't show" is selected.
               string link = svcKey == "claude" && claudeAccounts.Count > 0 ? ((Item)cbLink.SelectedItem).Key : null;
               // result is set only when AddEntry succeeds. On an exception, its message is shown
               // and the dialog stays open for correction.
               try { result = Engine.Web.AddEntry(url, ((Item)cbProf.SelectedItem).Key, null, link); f.DialogResult = DialogResult.OK; f.Close(); }
               catch (Exception ex) { MessageBox.Show(f, ex.Message, "AI Switch", MessageBoxButtons.OK, MessageBoxIcon.Warning); }
            };
            cancel.Click += (s, e) => { f.DialogResult = DialogResult.Cancel; f.Close(); };
            // Lets Escape reach the form even while a child control has focus.
            f.KeyPreview = true;
            f.KeyDown += (s, e) => { if (e.KeyCode == Keys.Escape) { f.DialogResult = DialogResult.Cancel; f.Close(); } };
            f.ShowDialog(owner);
            // Stays null when the dialog was cancelled or closed.
            return result;
         }
      }
   }
}
