/*
 * Settings page for the gauge beside the taskbar clock, with a live preview above two toggles, a
 * style gallery and five choice rows. Each control change is forwarded straight to the app through
 * SetWidget, SetSetting or SetWidgetOption, while Sync reads stored settings and widget options
 * back into every control and the preview. Bind keeps the status snapshot used by the gallery and
 * preview and shows the Codex toggle only when that snapshot holds a codex provider.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace AISwitch {
    internal class WidgetPage : PageView {
        readonly WidgetPreview preview;
        readonly TextBlock capShow, capStyle, capLook;
        readonly SettingRow rowWidget, rowWidgetCodex;
        readonly WidgetGallery gallery;
        readonly ChoiceRow chValue, chCenter, chCaption, chColor, chMetrics;
        /// <summary>
        /// Collected so BeforeStack can stack all five rows together when any one of them doesn't
        /// fit.
        /// </summary>
        readonly ChoiceRow[] choices;
        AppStatus status;

        public WidgetPage(TrayApp app, Theme t) : base(t) {
            PadX = 28; PadTop = 2; PadBottom = 24; MaxWidth = 860;

            preview    = new WidgetPreview(t);
            capShow    = TextBlock.Header(t, L.T("Soat yonidagi ko'rsatkich"));
            rowWidget  = new SettingRow(t, "\uE823", L.T("Soat yonida limitni ko'rsatish"),
                             L.T("Vazifalar panelida faol akkaunt va limitlar"));
            rowWidgetCodex = new SettingRow(t, "\uE756", L.T("Soat yonida Codex limiti ham"),
                             L.T("Codex akkaunti saqlangan bo'lsa"));
            capStyle   = TextBlock.Header(t, L.T("Ko'rsatkich uslubi"));
            gallery    = new WidgetGallery(t);
            capLook    = TextBlock.Header(t, L.T("Ko'rinish"));
            chValue    = new ChoiceRow(t, L.T("Foiz"), "used", L.T("Ishlatilgan"), "left", L.T("Qolgan"));
            chCenter   = new ChoiceRow(t, L.T("Markazda"), "logo", L.T("Xizmat belgisi"), "account", L.T("Akkaunt harfi"));
            chCaption  = new ChoiceRow(t, L.T("Raqam ostida"), "name", L.T("Nomi"), "reset", L.T("Tiklanish vaqti"), "none", L.T("Hech narsa"));
            chColor    = new ChoiceRow(t, L.T("Rang"), "level", L.T("Limit darajasi"), "brand", L.T("Xizmat rangi"));
            chMetrics  = new ChoiceRow(t, L.T("Ko'rsatkichlar"), "sw", L.T("sessiya + hafta"), "sm", L.T("sessiya + model"), "wm", L.T("hafta + model"));
            choices    = new[] { chValue, chCenter, chCaption, chColor, chMetrics };
            foreach (Control c in new Control[] { preview, capShow, rowWidget, rowWidgetCodex, capStyle, gallery, capLook,
                                                  chValue, chCenter, chCaption, chColor, chMetrics }) {
                c.BackColor = t.Bg; Add(c, true);
            }
            // Hidden until Bind finds a codex provider in the status.
            Want(rowWidgetCodex, false);

            // These handlers only forward the change to the app; they do not refresh the preview
            // or gallery themselves.
            rowWidget.CheckedChanged += delegate { app.SetWidget(rowWidget.Checked); };
            rowWidgetCodex.CheckedChanged += delegate { app.SetSetting("taskbar.codex", rowWidgetCodex.Checked); };
            gallery.Picked   += v => app.SetWidgetOption("style", v);
            chValue.Picked   += v => app.SetWidgetOption("value", v);
            chCenter.Picked  += v => app.SetWidgetOption("center", v);
            chCaption.Picked += v => app.SetWidgetOption("caption", v);
            chColor.Picked   += v => app.SetWidgetOption("color", v);
            chMetrics.Picked += v => app.SetWidgetOption("metrics", v);
            // One block in fixed order; the Codex row stays in the list even when hidden, since
            // visibility is set through Want.
            Blocks = () => new List<PageBlock> {
                new PageBlock(false).Add(preview, capShow, rowWidget, rowWidgetCodex,
                                         capStyle, gallery, capLook, chValue, chCenter, chCaption, chColor, chMetrics)
            };
            // A single row that doesn't fit width w stacks all five, keeping them aligned.
            BeforeStack = w => { bool stack = choices.Any(c => !c.Fits(w)); foreach (ChoiceRow c in choices) c.Stacked = stack; };
        }

        public void Bind(AppStatus st) {
            status = st;
            // A null status, or one without a codex provider, hides the row.
            Want(rowWidgetCodex, st != null && st.Find("codex") != null);
            Sync();
            Relayout();
        }

        /// <summary>
        /// Options are loaded fresh on each call; status comes from the last Bind and is null
        /// before the first one. The preview also receives the enabled flag.
        /// </summary>
        public void Sync() {
            WidgetOpts o = WidgetOpts.Load();
            bool on = Settings.TaskbarWidget;
            rowWidget.Checked = on;
            rowWidgetCodex.Checked = Settings.WidgetCodex;
            gallery.Bind(status, o);
            preview.Bind(status, o, on);
            chValue.Value = o.Value;
            chCenter.Value = o.Center;
            chCaption.Value = o.Caption;
            chColor.Value = o.Color;
            chMetrics.Value = o.Metrics;
        }
    }
}
