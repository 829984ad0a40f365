/*
 * Sends limit alerts to the single webhook held in Settings.Webhook. Post handles one message:
 * Validate checks the address, Detect picks slack, discord or ntfy, Build shapes the target URL
 * and JSON body for that kind, and Http.PostJson sends it with a ten-second timeout. Send runs
 * Post for a batch of notes, on a background thread unless the caller waits, and logs failures
 * instead of returning them. Test sends one fixed message the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace AISwitch
{
    // Limit urilganda guruh kanaliga xabar: Slack, Discord yoki ntfy.
    // Yuborish fonda (wait = true bo'lsa - shu oqimda).
    internal static class Alerts
    {
        public const int TimeoutMs = 10000;

        /// <summary>
        /// Checks only that an address is stored; Post checks whether it is usable, through
        /// Validate.
        /// </summary>
        public static bool Configured { get { return Settings.Webhook != null; } }

        // Manzilni tekshirish: https:// majburiy. Istisno - http:// faqat shu kompyuterga
        // (loopback) - kanal sinovi uchun.
        public static string Validate(string url)
        {
            Uri u;
            // Returns null when the address is usable, otherwise a localized message; surrounding
            // whitespace is ignored here.
            if (string.IsNullOrWhiteSpace(url) || !Uri.TryCreate(url.Trim(), UriKind.Absolute, out u))
                return L.T("Manzil noto'g'ri.");
            if (u.Scheme == Uri.UriSchemeHttps) return null;
            if (u.Scheme == Uri.UriSchemeHttp && u.IsLoopback)
                return null;
            return L.T("Faqat https:// manzil (sinov uchun - shu kompyuterdagi http://127.0.0.1).");
        }


        // Tur: avval kalit bo'yicha, keyin host bo'yicha. Noma'lum host - ntfy.
        public static string Detect(string url, string kind)
        {
            // An explicit kind always wins. Otherwise, e.g., a discord.com host with an
            // /api/webhooks path gives discord, while the same host with any other path falls back
            // to ntfy.
            if (kind == "slack" || kind == "discord" || kind == "ntfy") return kind;
            Uri u;
            if (!Uri.TryCreate(url ?? "", UriKind.Absolute, out u)) return "ntfy";
            string h = u.Host.ToLowerInvariant();
            if (h == "hooks.slack.com") return "slack";
            if ((h == "discord.com" || h == "discordapp.com" || h.EndsWith(".discord.com"))
                && u.AbsolutePath.StartsWith("/api/webhooks", StringComparison.OrdinalIgnoreCase))
                return "discord";
            return "ntfy";
        }

        // Ko'rsatish uchun: faqat manzilning BOSHLANISHI (token URLda - sir).
        public static string Mask(string url)
        {
            Uri u;
            if (url == null || !Uri.TryCreate(url, UriKind.Absolute, out u)) return "";
            // Keeps only the scheme and host (with any port) and replaces path and query with an
            // ellipsis; null or unparsable input gives an empty string.
            return u.Scheme + "://" + u.Authority + "/\u2026";
        }

        // Xabar tanasi:
        //   Slack:   {"text":"..."}
        //   Discord: {"content":"...","allowed_mentions":{"parse":[]}}
        //   ntfy.sh: {"topic":"...","title":"...","message":"...","priority":N}  (POST URL
        //            SERVERGA, topic tanadagi "topic" maydoni)
        public static void Build(string url, string kind, string title, string text, int pri,
            out string target, out string body)
        {
            JObj o = new JObj();
            text = text ?? "";
            if (kind == "slack")
            {
                // The title is bolded with Slack asterisks, and both parts are escaped because
                // Slack reads &, < and > as control characters.
                o["text"] = "*" + SlackEsc(title) + "*" + (text == "" ? "" : "\n" + SlackEsc(text));
                target = url;
                body = Json.Write(o, false);
                return;
            }
            if (kind == "discord")
            {
                o["content"] = "**" + title + "**" + (text == "" ? "" : "\n" + text);
                JObj am = o.Child("allowed_mentions");
                // An empty parse list stops Discord from turning mentions in the text into pings.
                am["parse"] = new List<object>();
                target = url;
                body = Json.Write(o, false);
                return;
            }
            // ntfy.sh: manzil https://ntfy.sh/<topic> - POST URL serverga, topic tanaga.
            Uri u = new Uri(url);
            string path = u.AbsolutePath.TrimEnd('/');
            int cut = path.LastIndexOf('/');
            o["topic"] = Uri.UnescapeDataString(path.Substring(cut + 1));
            o["title"] = title;
            // When there is no text the title is reused as the message, so the ntfy message is
            // never empty.
            o["message"] = text != "" ? text : title;
            o["priority"] = (double)pri;
            target = u.Scheme + "://" + u.Authority + path.Substring(0, cut) + "/";
            body = Json.Write(o, false);
        }

        static string SlackEsc(string s)
        {
            return s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
        }

        static int NtfyPri(int pri)
        {
            // Clamps to the range 2..5: 0 gives 2, 1 gives 3, 3 or more gives 5, and negatives
            // give 2.
            return Math.Max(2, Math.Min(5, pri + 2));
        }

        static string TitleOf(Note n)
        {
            return "AI Switch \u00b7 " + (string.IsNullOrEmpty(n.Svc) ? "" : n.Svc + " \u00b7 ") + n.Title;
        }

        // Bitta xabar. null = yuborildi, aks holda aniq matn.
        public static string Post(string url, string title, string text, int pri)
        {
            string v = Validate(url);
            if (v != null) return v;
            // Offline mode blocks every send except one to a loopback address while Sys.Sandboxed
            // is set.
            if (Store.Offline && !(Sys.Sandboxed && new Uri(url).IsLoopback))
                return L.T("AI_SWITCH_OFFLINE: yuborilmadi");
            string target, body;
            Build(url, Detect(url, Settings.WebhookKind), title, text, NtfyPri(pri),
                out target, out body);
            try
            {
                // Any send failure becomes its message, so callers get a string and never an
                // exception.
                Http.PostJson(target, body, TimeoutMs);
                return null;
            }
            catch (Exception e) { return e.Message; }
        }

        // Xabarlar ro'yxati: xato bo'lsa jurnalga yoziladi.
        public static void Send(IList<Note> notes, bool wait)
        {
            if (notes == null || notes.Count == 0) return;
            string url = Settings.Webhook;
            if (url == null) return;
            // The notes are copied, so the background pass does not see later changes to the
            // caller's list; the URL is read once before the thread starts.
            List<Note> list = notes.ToList();
            ThreadStart work = delegate
            {
                foreach (Note n in list)
                {
                    string err = Post(url, TitleOf(n), n.Info ?? "", n.Pri);
                    // A failed note is logged and the loop goes on to the next one.
                    if (err != null) Store.Log("alerts.log", "webhook: " + err);
                }
            };
            if (wait) { work(); return; }
            // A background thread does not keep the process alive at exit, so unsent alerts can be
            // lost then.
            new Thread(work) { IsBackground = true, Name = "alerts" }.Start();
        }

        public static string Test()
        {
            string url = Settings.Webhook;
            if (url == null) return L.T("Webhook manzili kiritilmagan.");
            return Post(url, "AI Switch \u00b7 " + L.T("Sinov xabari"),
                L.T("Ogohlantirishlar shu kanalga keladi."), 1);
        }
    }
}
