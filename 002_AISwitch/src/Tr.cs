/*
 * Builds the English lookup table for the tool's interface text. En creates a new string-to-string
 * dictionary, fills it with one assignment per built-in Uzbek message, and returns it. Each key is
 * the exact Uzbek text, including punctuation, spacing, escapes and composite-format items such as
 * {0}. Each value is the English text and uses the same item indices as its key. Every call starts
 * from an empty local dictionary, so no state is shared between calls. The order of the
 * assignments would matter only for a repeated key: the later value would replace the earlier one.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO.Compression;
using System.Runtime.ExceptionServices;

namespace AISwitch
{
    internal static partial class Tr
    {
        /// <summary>
        /// Takes no input, and every assignment is a constant pair of literals, so each run
        /// produces the same table. Because each call allocates a new Dictionary, a caller that
        /// keeps and edits the result does not change what later calls return. A caller that calls
        /// En repeatedly rebuilds all 951 assignments every time.
        /// </summary>
        public static Dictionary<string, string> En()
        {
            // The default constructor gives no initial capacity and the default string comparer.
            // Keys are therefore matched ordinally and case-sensitively: "Faol" and "faol" are
            // separate entries. A text that differs from a key by one space, one apostrophe form
            // or one dot has no entry. The table also resizes several times while the assignments
            // below run.
            var d = new Dictionary<string, string>();
            // Entries are written through the indexer, not Add. Assigning a key that already
            // exists replaces its value instead of throwing ArgumentException, so a repeated key
            // would keep only the later English text. The trailing space after the colon belongs
            // to both key and value. "Xato: " and "Xato:" are therefore different keys, and the
            // English keeps the same gap before any text that follows it.
            d["Xato: "] = "Error: ";
            // Neither side contains braces, so this pair has no format items. The English wording
            // is bound only by meaning, not by any argument list.
            d["Oynani yopish uchun Enter bosing"] = "Press Enter to close this window";
            d["Ogohlantirish: "] = "Warning: ";
            // The example command is character-for-character the same in key and value. Only the
            // surrounding words are translated, so the user sees the same command to type in
            // either language.
            d["Akkaunt nomini yozing, masalan: aiswitch use B"] = "Specify an account name, e.g.: aiswitch use B";
            // The key and the value each use index {0} once, so one argument list fills both
            // texts. With "B" as the argument, the English reads "Removed: B (current login
            // untouched)". The same rule holds for the whole table: a value never needs an index
            // its key lacks.
            d["O'chirildi: {0} (hozirgi login'ga tegilmadi)"] = "Removed: {0} (current login untouched)";
            d["Codex: limit hodisasi yozildi"] = "Codex: limit event recorded";
            d["Codex: limit tugamagan"] = "Codex: limit not reached";
            d["Noma'lum buyruq: {0}"] = "Unknown command: {0}";
            // Compare the "Veb akkauntlar" key further down, which has no colon. The two differ by
            // one character and are separate keys, so each needs its own English value.
            d["Veb akkauntlar:"] = "Web accounts:";
            d["hali yo'q"] = "none yet";
            d["Brauzer profillari:"] = "Browser profiles:";
            d["Xizmatlar: "] = "Services: ";
            // This key starts with a space, and the value " or a full URL" keeps it. The fragment
            // therefore stays separated from whatever text is placed before it, in both languages.
            d[" yoki to'liq manzil"] = " or a full URL";
            // In C# source, \" is a literal double-quote character. At runtime the key contains
            // real quote marks around the profile text, and a matching text must contain them too.
            // The quoted profile argument is identical in both languages.
            d["Masalan: aiswitch web add chatgpt \"chrome:Profile 2\""] = "Example: aiswitch web add chatgpt \"chrome:Profile 2\"";
            d["Qo'shildi: {0}. Ochish: aiswitch web open {0}"] = "Added: {0}. Open: aiswitch web open {0}";
            d["Masalan: aiswitch web open chatgpt"] = "Example: aiswitch web open chatgpt";
            d["Masalan: aiswitch web remove chatgpt"] = "Example: aiswitch web remove chatgpt";
            d["O'chirildi: {0}"] = "Removed: {0}";
            d["Masalan: aiswitch set autoSwitch.claude on"] = "Example: aiswitch set autoSwitch.claude on";
            // Two indices are followed by a fixed word that is the same in key and value. With {0}
            // = "foo" and {1} = "a, b", the English reads "Unknown setting: foo. Available: a, b,
            // language".
            d["Noma'lum sozlama: {0}. Mavjud: {1}, language"] = "Unknown setting: {0}. Available: {1}, language";
            d["{0} allaqachon faol."] = "{0} is already active.";
            d["Keyingi qadam:"] = "Next step:";
            // This sentence is also the start of a longer key further down, which adds a second
            // sentence. Matching is on the whole string, so the short form and the long form each
            // need their own entry.
            d["Hech qanday AI vositasi topilmadi."] = "No AI tools found.";
            // This lowercase single word is a different key from the capitalised "Xato: " and from
            // "Noma'lum xato". Case-sensitive comparison keeps all three apart.
            d["xato"] = "error";
            d["hali akkaunt yo'q."] = "no accounts yet.";
            d["hozirgi akkauntni saqlash"] = "save the current account";
            d["ikkinchi akkauntni qo'shish"] = "add a second account";
            d["Hozirgi login: {0}"] = "Current login: {0}";
            // The parentheses and the spaced hyphen are part of the key. The value keeps the same
            // punctuation, so the layout of the text does not change between languages.
            d["(hech biri - saqlanmagan login)"] = "(none - unsaved login)";
            d["(taxminiy: login faylida akkaunt belgisi yo'q)"] = "(approximate: the login file has no account marker)";
            d["limit ma'lumoti hali yo'q"] = "no usage data yet";
            // In C# source, "~\\.claude.json" holds one backslash at runtime, between the tilde
            // and the dot. A matching text must contain that single backslash. {0} sits right
            // after the command word in both key and value.
            d["Login va ~\\.claude.json dagi akkaunt ma'lumoti mos emas. Tuzatish: aiswitch use {0}"] = "The login and the account info in ~\\.claude.json do not match. Fix: aiswitch use {0}";
            d["Bu o'zgaruvchilar login'dan ustun turadi: {0}"] = "These variables override the login: {0}";
            // Four indices appear in the same order on both sides. With the arguments "a", "b",
            // "c", "d", the English reads "Last limit: a - b (c), d".
            d["Oxirgi limit: {0} - {1} ({2}), {3}"] = "Last limit: {0} - {1} ({2}), {3}";
            // This arrow is typed as ASCII "->". Other keys further down use the single character
            // "→" instead. Because the characters differ, text written with one arrow never
            // matches a key written with the other.
            d["Avtomatik o'tildi: {0} -> {1}"] = "Switched automatically: {0} -> {1}";
            d["Limit tugaganda avtomatik o'tish: "] = "Auto-switch when the limit is reached: ";
            // "yoqilgan" here and "yoqiq" further down both map to "on". Values need not be
            // unique; only keys must be distinct.
            d["yoqilgan"] = "on";
            // The format item sits inside the command text. With {0} = "x", the English reads "off
            // (aiswitch set autoSwitch.x on)", so the substituted name lands at the same spot
            // inside the command in both languages.
            d["o'chiq (aiswitch set autoSwitch.{0} on)"] = "off (aiswitch set autoSwitch.{0} on)";
            d["Ilovani Start menyusidan oching: AI Switch"] = "Open the app from the Start menu: AI Switch";
            // The prompt ends with a space, and the value keeps it. The answer letters in "(y/N)"
            // are the same in both texts, and case-sensitive matching means "(Y/n)" would be a
            // different key.
            d["AI Switch kompyuterdan o'chirilsinmi? (y/N) "] = "Remove AI Switch from this computer? (y/N) ";
            d["Saqlangan login'lar ham o'chirilsinmi? (y/N) "] = "Also delete the saved logins? (y/N) ";
            d["Noma'lum provayder: {0}"] = "Unknown provider: {0}";
            d["Eski ma'lumot topilmadi: {0}"] = "No old data found: {0}";
            d["{0}: allaqachon bor - o'tkazib yuborildi"] = "{0}: already exists - skipped";
            d["{0}: profil fayli yo'q"] = "{0}: profile file missing";
            d["{0}: ochib bo'lmadi - {1}"] = "{0}: could not open - {1}";
            d["{0}: profil buzilgan"] = "{0}: profile is corrupted";
            d["{0}: ko'chirildi ({1})"] = "{0}: migrated ({1})";
            d["Limit fayllari ko'chmadi: {0}"] = "Usage files were not migrated: {0}";
            d["Jami ko'chirildi: {0}. Eski papkaga tegilmadi: {1}"] = "Migrated: {0}. The old folder was not touched: {1}";
            // The single quotes around {0} are ordinary characters inside a double-quoted C#
            // string, not char delimiters. Uzbek word-internal apostrophes, as in "o'", use the
            // same ASCII character. Text using a typographic apostrophe in their place matches no
            // key.
            d["Konfiguratsiyada '{0}' bir necha marta uchradi - xavfsizlik uchun to'xtatildi."] = "'{0}' appears more than once in the config - stopped for safety.";
            d["{0} qiymati kutilmagan ko'rinishda."] = "Unexpected value format for {0}.";
            d["{0} bloki yopilmagan - fayl buzilgan bo'lishi mumkin."] = "The {0} block is not closed - the file may be corrupted.";
            d["Konfiguratsiya fayli JSON emas."] = "The config file is not JSON.";
            // "hozirgina" and the keys below form a relative-time set. Each unit is its own key
            // with its own {0}.
            d["hozirgina"] = "just now";
            // Example: with 5 as the argument, "{0} daq oldin" becomes "5 min ago". The value has
            // no singular or plural forms, so 1 becomes "1 min ago".
            d["{0} daq oldin"] = "{0} min ago";
            d["{0} soat oldin"] = "{0} h ago";
            d["{0} kun oldin"] = "{0} d ago";
            d["ma'lumot yo'q"] = "no data";
            d["ma'lumot eskirgan"] = "data is outdated";
            d["hali boshlanmagan"] = "not started yet";
            d["tiklanish vaqti noma'lum"] = "reset time unknown";
            d["tiklandi"] = "reset";
            // {0} moves from the start of the Uzbek key to the end of the English value. A format
            // item is bound by its index, not its position, so "14:00" gives "resets at 14:00".
            d["{0} da tiklanadi"] = "resets at {0}";
            // The percent sign is literal text after the format item. With 40 as the argument, the
            // English reads "up to 40% of weekly".
            d["haftalikning {0}% igacha"] = "up to {0}% of weekly";
            // This key is the literal text "5 soatlik". The formatted key "{0} soatlik" further
            // down yields the same English, "5-hour", when its argument is 5. Both forms exist
            // because they are different strings.
            d["5 soatlik"] = "5-hour";
            d["Haftalik"] = "Weekly";
            d["Oylik"] = "Monthly";
            d["Kunlik"] = "Daily";
            d["Model"] = "Model";
            // "5 soat" maps to "5h" with no space. The formatted "{0} soat" key further down maps
            // to "{0} h" with a space. Each key fixes its own spacing.
            d["5 soat"] = "5h";
            d["hafta"] = "week";
            d["oy"] = "month";
            d["kun"] = "day";
            // Key and value are identical, including the em dash, so an English lookup returns the
            // same text unchanged. The same holds for the other identical pairs in this table.
            d["limit: —"] = "limit: —";
            d["server"] = "server";
            d["terminal"] = "terminal";
            d["Codex sessiyasi"] = "Codex session";
            d["noma'lum"] = "unknown";
            d["Login muddati noma'lum"] = "Login expiry unknown";
            // The dash here is the em-dash character U+2014. Similar keys further down, such as
            // "{0}: login muddati tugagan - qayta kiring", use a spaced hyphen-minus and are
            // separate entries. Each dash form matches only itself.
            d["Login muddati tugagan — qayta kiring"] = "Login expired — sign in again";
            // Example: with {0} = "Mar 3" and {1} = 12, the English reads "Login valid until Mar 3
            // (12 days)". No plural handling applies, so 1 gives "(1 days)".
            d["Login {0} gacha ({1} kun)"] = "Login valid until {0} ({1} days)";
            // Key and value are the same string, including the shortcut text and the "→"
            // character. The lookup returns it unchanged, apart from the value of {0}.
            d["VS Code ({0}): Ctrl+Shift+P → Reload Window."] = "VS Code ({0}): Ctrl+Shift+P → Reload Window.";
            d["Terminal ({0}): /exit, so'ng claude --continue."] = "Terminal ({0}): /exit, then claude --continue.";
            d["{0}: login muddati tugagan"] = "{0}: login expired";
            d["{0}: login muddati tugayapti"] = "{0}: login is expiring";
            d["{0} gacha."] = "Until {0}.";
            d["Qayta kirish uchun shu yerni bosing."] = "Click here to sign in again.";
            d["{0}: {1} limit tiklandi"] = "{0}: {1} limit has reset";
            d["Yana to'liq ishlatish mumkin."] = "Fully available again.";
            d["{0} akkauntiga qaytish uchun shu yerni bosing."] = "Click here to switch back to {0}.";
            // Three indices are used. With {0} = "A", {1} = "Weekly" and {2} = 95, the English
            // reads "A: Weekly limit at 95%".
            d["{0}: {1} limit {2}%"] = "{0}: {1} limit at {2}%";
            d["{0} da tiklanadi."] = "Resets at {0}.";
            // Example: with {0} = "B" and {1} = 95, the English reads "B is at 95% — click here to
            // switch." Both sides contain the em dash.
            d["{0} da {1}% — o'tish uchun shu yerni bosing."] = "{0} is at {1}% — click here to switch.";
            d["Faylni o'qib bo'lmadi: {0}"] = "Could not read file: {0}";
            d["Faylga yozib bo'lmadi (band bo'lishi mumkin): {0}"] = "Could not write file (it may be in use): {0}";
            d["Akkaunt nomini yozing, masalan: A"] = "Specify an account name, e.g.: A";
            // The limit of 32 characters is only words in the message. Nothing in this table
            // checks or enforces a name length.
            d["Nom faqat lotin harf, raqam, _ . - dan iborat bo'lsin (32 belgigacha): {0}"] = "The name may contain only Latin letters, digits, _ . - (up to 32 characters): {0}";
            d["Profil fayli yo'q: {0}"] = "Profile file missing: {0}";
            d["Profilni ochib bo'lmadi ({0}): {1}"] = "Could not open the profile ({0}): {1}";
            // "Faol" and the lowercase "faol" that follows are two entries. The comparer is
            // case-sensitive, so each gets its own English casing.
            d["Faol"] = "Active";
            d["faol"] = "active";
            d["O'tish"] = "Switch";
            d["Boshqa amallar"] = "More actions";
            // {0} moves from before the word in the key to after it in the value. With "A", the
            // English reads "Account A". The same shift happens in the two keys that follow.
            d["{0} akkaunti"] = "Account {0}";
            d["{0} akkauntiga o'tish"] = "Switch to {0}";
            d["{0}: boshqa amallar"] = "{0}: more actions";
            // These two keys differ only in their first letter's case. Under ordinal comparison
            // both are needed, and each carries matching casing in English.
            d["limit ma'lumoti yo'q"] = "no usage data";
            d["Limit ma'lumoti yo'q"] = "No usage data";
            // These seven two-letter abbreviations run Sunday first, the same order as .NET's
            // DayOfWeek numbering (Sunday = 0 through Saturday = 6). A key this short matches only
            // the exact two letters, with the same case.
            d["Ya"] = "Sun";
            d["Du"] = "Mon";
            d["Se"] = "Tue";
            d["Ch"] = "Wed";
            d["Pa"] = "Thu";
            d["Ju"] = "Fri";
            d["Sh"] = "Sat";
            d["VS Code'dagi oxirgi ma'lumot"] = "Latest data from VS Code";
            d["Faol akkaunt"] = "Active account";
            d["{0} shu akkauntda"] = "{0} use this account";
            d["Haftalik limit tugagan"] = "Weekly limit reached";
            d["5 soatlik limit tugagan"] = "5-hour limit reached";
            d["Limit tugashiga yaqin"] = "Close to the limit";
            d["O'tishga tayyor"] = "Ready to switch";
            d["Yopish"] = "Close";
            d["Hali akkaunt yo'q"] = "No accounts yet";
            // The whole sentence is the key. If the Uzbek wording changes anywhere by even one
            // character, this entry must change to match, or the table holds no pair for the new
            // text.
            d["AI akkauntlaringizni qo'shing, keyin ular orasida bir bosishda almashasiz. Kirish brauzer orqali bo'ladi."] = "Add your AI accounts, then switch between them with one click. You sign in through the browser.";
            d["Akkaunt qo'shish"] = "Add account";
            d["Yuklanmoqda"] = "Loading";
            d["Desktop ilova va brauzer: ularning o'zida Sign out / Sign in"] = "Desktop app and browser: Sign out / Sign in inside them";
            d["Yangilash"] = "Refresh";
            d["Sozlamalar"] = "Settings";
            d["Oyna sifatida ochish"] = "Open as a window";
            // "Umumiy" and the labels and subtitles that follow are separate keys. A label such as
            // "Windows bilan ishga tushsin" and the fuller "Windows bilan ishga tushsin (tray'da
            // jim ochiladi)" further down are distinct strings.
            d["Umumiy"] = "General";
            d["Windows bilan ishga tushsin"] = "Start with Windows";
            d["Kompyuter yoqilganda tray'da jim ochiladi"] = "Opens quietly in the tray at sign-in";
            d["Soat yonida limitni ko'rsatish"] = "Show limits next to the clock";
            d["Vazifalar panelida faol akkaunt va limitlar"] = "Active account and limits on the taskbar";
            d["Soat yonida Codex limiti ham"] = "Codex limits next to the clock too";
            d["Codex akkaunti saqlangan bo'lsa"] = "When a Codex account is saved";
            d["Bildirishnomalar"] = "Notifications";
            d["Limit tugashidan oldin ogohlantiradi"] = "Warns before the limit runs out";
            d["Limit tiklanganda"] = "When a limit resets";
            d["To'lgan limit qayta ochilganda"] = "When a full limit opens again";
            d["Login muddati tugashidan oldin"] = "Before a login expires";
            // The number 3 here is fixed text in both languages. This table computes nothing and
            // does not tie the number to any setting.
            d["3 kun qolganda qayta kirishni eslatadi"] = "Reminds you 3 days before";
            d["Desktop ilova va brauzer kengaytmasi"] = "Desktop app and browser extension";
            d["Veb akkaunt qo'shish"] = "Add web account";
            d["Ochish"] = "Open";
            d["Noma'lum xato."] = "Unknown error.";
            d["Holatni o'qib bo'lmadi"] = "Could not read the status";
            d["Qayta urinish"] = "Retry";
            // This is one of three variants of the override-variable message; the others are the
            // shorter "Bu o'zgaruvchilar login'dan ustun turadi: {0}" and the upper-case "DIQQAT:"
            // form. Each variant is a separate key with its own {0}.
            d["Bu o'zgaruvchilar login'dan ustun turadi va almashtirishni bekor qiladi: {0}."] = "These variables override the login and cancel the switch: {0}.";
            d["Login fayli va ~\\.claude.json dagi akkaunt mos emas. Faol akkauntni qayta tanlang."] = "The login file and the account in ~\\.claude.json do not match. Select the active account again.";
            d["Almashtirish to'liq ishlamasligi mumkin"] = "Switching may not fully work";
            d["{0}: joriy login saqlanmagan"] = "{0}: current login is not saved";
            // Two indices appear in the same order on both sides. With {0} = "X" and {1} = "m",
            // the English reads "X use an account that is not in the list (m). ..."
            d["{0} ro'yxatda yo'q akkauntda ({1}). Uni saqlang yoki quyidagi akkauntlardan biriga o'ting."] = "{0} use an account that is not in the list ({1}). Save it or switch to one of the accounts below.";
            d["{0} da {1} bilan kirilgan. Saqlasangiz, boshqa akkauntlar bilan almashtirish mumkin bo'ladi."] = "{0}: signed in as {1}. Save it to be able to switch to other accounts.";
            d["Saqlash"] = "Save";
            // The single quotes around the typed word are literal characters. The word inside them
            // is translated, so the instruction names a different word in each language.
            d["{0} ga avtomatik o'tildi. To'xtagan {1} sessiyasida 'davom et' deb yozing — u yangi akkauntda davom etadi."] = "Switched to {0} automatically. Type 'continue' in the stopped {1} session — it continues on the new account.";
            d["Desktop ilovada: Sign out qiling va boshqa akkaunt bilan kiring. Sessiyani terminalda ham ochish mumkin."] = "In the desktop app: Sign out and sign in with another account. You can also open the session in a terminal.";
            d["Boshqa akkauntga o'ting, so'ng to'xtagan {0} sessiyasini davom ettiring."] = "Switch to another account, then resume the stopped {0} session.";
            d["To'xtagan {0} sessiyasini endi faol akkauntda davom ettirish mumkin."] = "The stopped {0} session can now continue on the active account.";
            d["Limit tugadi: {0}, {1}"] = "Limit reached: {0}, {1}";
            d["Ochiq sessiyalarni qayta oching"] = "Reopen running sessions";
            d["Shunda ular faol akkauntda ishlaydi."] = "Then they will use the active account.";
            d["Ular o'z login'idan foydalanadi, AI Switch ularni almashtirmaydi. Almashtirish uchun ilovaning o'zida Sign out qiling va boshqa akkaunt bilan kiring."] = "They use their own login; AI Switch does not switch them. To switch, sign out in the app itself and sign in with another account.";
            d["Desktop'da oxirgi ishlatilgan akkaunt: {0}."] = "Last account used in the desktop app: {0}.";
            d["Shu akkauntga o'tish"] = "Switch to this account";
            d["Akkauntlar"] = "Accounts";
            d["AI Switch ishlashda davom etadi"] = "AI Switch keeps running";
            // "→" is a single character, not "->". The right-click instruction keeps the arrow in
            // the value as well.
            d["Soat yonidagi ko'rsatkich yoki tray ikonkasidan boshqaring. To'liq chiqish: o'ng tugma → Chiqish."] = "Use the indicator next to the clock or the tray icon. To quit: right-click → Quit.";
            d["Sozlamani saqlab bo'lmadi"] = "Could not save the setting";
            d["Noma'lum xato"] = "Unknown error";
            d["AI Switch: xato"] = "AI Switch: error";
            d["AI Switch: faol akkaunt yo'q"] = "AI Switch: no active account";
            d["{0} limiti tugadi"] = "{0} limit reached";
            d["{0} limitda → {1} ga o'tildi"] = "{0} at limit → switched to {1}";
            d["Desktop ilovada: Sign out qiling va boshqa akkaunt bilan kiring."] = "In the desktop app: Sign out and sign in with another account.";
            d["Ikkinchi akkaunt qo'shilmagan. Oynani ochish uchun bosing."] = "No second account added. Click to open the window.";
            d["Shu yerni bosing — {0} akkauntiga o'tiladi."] = "Click here to switch to {0}.";
            d["Faol akkaunt aniqlanmadi"] = "Active account not detected";
            d["faol akkaunt aniqlanmadi"] = "active account not detected";
            d["Ochish: {0}"] = "Open: {0}";
            d["Keyingi akkauntga o'tish"] = "Switch to the next account";
            d["To'xtagan sessiyani ochish"] = "Open the stopped session";
            d["Oynani ochish"] = "Open window";
            d["Chiqish"] = "Quit";
            // This key ends in the single ellipsis character "…". Keys such as "Sozlamalar..." and
            // "Kompyuterdan o'chirish..." use three ASCII dots. These forms never match each
            // other.
            d["O'tilmoqda…"] = "Switching…";
            d["Almashtirildi, lekin e'tibor bering"] = "Switched, but note";
            d["Ochiq sessiyalarni qayta oching: VS Code — Reload Window, terminal — /exit, so'ng claude --continue."] = "Reopen running sessions: VS Code — Reload Window, terminal — /exit, then claude --continue.";
            d["To'xtagan sessiya: menyu → To'xtagan sessiyani ochish."] = "Stopped session: menu → Open the stopped session.";
            d["Akkaunt almashtirildi"] = "Account switched";
            d["Almashtirib bo'lmadi"] = "Could not switch";
            d["Terminal buyrug'i topilmadi: {0}"] = "Command-line tool not found: {0}";
            // Each "\n" is a line feed in the runtime string, so "\n\n" leaves a blank line
            // between the two paragraphs. The value keeps the same paragraph break.
            d["Yangi akkaunt uchun qisqa nom yozing (masalan B).\n\nKeyin oyna ochiladi va brauzer orqali o'sha akkaunt bilan kirasiz. Brauzer o'zi boshqa akkaunt bilan kirib ketsa, havolani inkognito oynada oching. Hozirgi login'ga tegilmaydi."] = "Enter a short name for the new account (e.g. B).\n\nA window opens and you sign in with that account in the browser. If the browser signs in with another account by itself, open the link in a private window. The current login is not touched.";
            d["Nom faqat lotin harf, raqam, _ . - dan iborat bo'lsin (32 belgigacha)."] = "The name may contain only Latin letters, digits, _ . - (up to 32 characters).";
            d["{0} allaqachon bor. Qayta kirib, uning login'ini yangilaysizmi?"] = "{0} already exists. Sign in again to renew its login?";
            d["{0} akkauntiga brauzer orqali qayta kirasizmi? (Login muddati yangilanadi.)"] = "Sign in to {0} again in the browser? (This renews the login.)";
            d["Oynani ochib bo'lmadi"] = "Could not open the window";
            d["Ochib bo'lmadi"] = "Could not open";
            d["Joriy login'ni saqlash"] = "Save the current login";
            // The three indices are spread across a blank line. With {0} = "T", {1} = "me" and {2}
            // = "A", the first English paragraph reads "T: enter a short name for the current
            // login (me), e.g. A."
            d["{0}: hozirgi login ({1}) uchun qisqa nom yozing (masalan {2}).\n\nLogin shifrlangan holda saqlanadi, keyin boshqa akkauntlar bilan bir bosishda almashasiz."] = "{0}: enter a short name for the current login ({1}), e.g. {2}.\n\nThe login is stored encrypted; then you can switch to other accounts in one click.";
            d["Saqlab bo'lmadi"] = "Could not save";
            d["Saqlandi"] = "Saved";
            d["Sessiyani ochib bo'lmadi"] = "Could not open the session";
            d["{0} yozuvini o'chirasizmi?\n\nFaqat AI Switch'dagi yozuv o'chadi, brauzer profiliga tegilmaydi."] = "Remove {0}?\n\nOnly the AI Switch entry is removed; the browser profile is not touched.";
            // The key names a "profil" while the value says "account". The key text fixes the
            // match, and the English may word the same thing differently.
            d["{0} profilini o'chirasizmi?\n\nSaqlangan login o'chadi. Hozirgi terminal login'iga tegilmaydi. Keyin qayta qo'shish uchun brauzer orqali kirish kerak bo'ladi."] = "Remove account {0}?\n\nThe saved login is deleted. The current login is not touched. To add it again you will need to sign in through the browser.";
            d["O'chirilmoqda…"] = "Removing…";
            d["O'chirib bo'lmadi"] = "Could not remove";
            d["Davom etish"] = "Continue";
            d["Bekor"] = "Cancel";
            d["Almashtirish"] = "Toggle";
            d["Bosish"] = "Press";
            d["xabar"] = "message";
            d["{0} ni ochish"] = "Open {0}";
            d["Chrome, Edge yoki Brave brauzeri profillari topilmadi."] = "No Chrome, Edge or Brave browser profiles found.";
            d["Xizmat"] = "Service";
            d["Boshqa sayt (manzilni yozing)"] = "Other site (enter the URL)";
            d["Manzil"] = "URL";
            d["Brauzer profili (shu profilda saytga kirgan bo'lishingiz kerak)"] = "Browser profile (you must be signed in to the site in this profile)";
            d["Limitni ko'rsatish (claude.ai va Claude Code obunasi umumiy)"] = "Show limits (claude.ai and Claude Code share the subscription)";
            d["Ko'rsatmaslik"] = "Don't show";
            d["Qo'shish"] = "Add";
            d["Veb akkauntlar"] = "Web accounts";
            d["brauzer profillarida"] = "in browser profiles";
            d["Xizmat yoki manzil noto'g'ri: {0}. Mavjud: {1}"] = "Invalid service or URL: {0}. Available: {1}";
            d["Brauzer profili topilmadi: {0}. Mavjud: {1}"] = "Browser profile not found: {0}. Available: {1}";
            d["Brauzer profili topilmadi: {0}. U o'chirilgan bo'lishi mumkin."] = "Browser profile not found: {0}. It may have been deleted.";
            d["{0} brauzeri topilmadi."] = "{0} browser not found.";
            d["brauzerda ochildi"] = "opened in the browser";
            // The angle-bracket words are plain text, not format items. Only braces are special in
            // composite formatting, so "<xizmat>" can be rendered as "<service>" freely.
            d["Veb akkaunt qo'shish: aiswitch web add <xizmat> <brauzer:profil>"] = "Add a web account: aiswitch web add <service> <browser:profile>";
            d["{0} (profil topilmadi)"] = "{0} (profile not found)";
            d["Claude {0} bilan umumiy limit"] = "limit shared with Claude {0}";
            d["Terminal va VS Code"] = "Terminal and VS Code";
            d["Obuna login'i topilmadi ({0}). Avval: claude auth login"] = "Subscription login not found ({0}). First run: claude auth login";
            d["Login qaysi akkauntga tegishli ekanini aniqlab bo'lmadi (organizationUuid yo'q)."] = "Could not determine which account the login belongs to (no organizationUuid).";
            d["Bu login allaqachon '{0}' nomi bilan saqlangan."] = "This login is already saved as '{0}'.";
            d["Login faylida akkaunt belgisi yo'q - akkaunt ~\\.claude.json bo'yicha aniqlandi ({0})."] = "The login file has no account marker - the account was determined from ~\\.claude.json ({0}).";
            d["Bu akkaunt ({0}) allaqachon '{1}' nomi bilan saqlangan."] = "This account ({0}) is already saved as '{1}'.";
            // The "-Force" flag is the same in both texts. {0} and {1} appear in the same order,
            // so with "B" and "id" the English reads "The name 'B' is used by another account
            // (id). Add -Force to overwrite."
            d["'{0}' nomi boshqa akkauntga band ({1}). Ustidan yozish uchun -Force qo'shing."] = "The name '{0}' is used by another account ({1}). Add -Force to overwrite.";
            d["Saqlandi: {0} ({1})"] = "Saved: {0} ({1})";
            d["Akkaunt ma'lumoti (oauthAccount) topilmadi - faqat login saqlandi."] = "Account info (oauthAccount) not found - only the login was saved.";
            d["Akkaunt topilmadi: {0}. Mavjud: {1}"] = "Account not found: {0}. Available: {1}";
            d["login fayliga akkaunt belgisi qo'shildi"] = "account marker added to the login file";
            d["hozirgi login bo'sh edi (Claude Code'dan chiqilgan) - saqlanmadi"] = "the current login was empty (signed out of Claude Code) and was not saved";
            d["akkaunt ma'lumoti tuzatildi"] = "account info fixed";
            // "<nom>" becomes "<name>". The two spaces before the parenthesis are part of both key
            // and value, so a text with a single space would not match.
            d["Hozirgi login ({0}) hech bir profilga tegishli emas. Avval saqlang: aiswitch save <nom>  (yoki -Force bilan ustidan yozing)"] = "The current login ({0}) does not belong to any saved account. Save it first: aiswitch save <name>  (or overwrite with -Force)";
            d["Hozirgi login aniq tasdiqlanmadi - hech bir profil ustidan yozilmadi, zaxiraga olindi: {0}"] = "The current login could not be confirmed - no account was overwritten; it was backed up: {0}";
            d["{0} profilida akkaunt ma'lumoti yo'q - /status eski email ko'rsatishi mumkin."] = "Account {0} has no account info - /status may show the old email.";
            d["Yozishdan keyin tekshiruv o'tmadi - login fayli kutilganidek emas."] = "Verification failed after writing - the login file is not as expected.";
            d["DIQQAT: bu o'zgaruvchilar login'dan ustun turadi va almashtirishni bekor qiladi: {0}"] = "ATTENTION: these variables override the login and cancel the switch: {0}";
            d["Ochiq sessiyalar bor ({0}). Ular eski akkauntda qolishi mumkin:"] = "There are running sessions ({0}). They may stay on the old account:";
            // This key begins with a space and has two spaces before the second command. The value
            // keeps the same leading space and the double space, so indented list lines stay
            // aligned.
            d[" - terminal: /exit, keyin  claude --continue"] = " - terminal: /exit, then  claude --continue";
            // The two spaces after the label colon and the ASCII "->" arrow are kept unchanged in
            // the value.
            d[" - VS Code:  Ctrl+Shift+P -> 'Developer: Reload Window'"] = " - VS Code:  Ctrl+Shift+P -> 'Developer: Reload Window'";
            d["Limitga tushgan sessiyani davom ettirish:  aiswitch resume"] = "Resume the session that hit the limit:  aiswitch resume";
            d["Desktop ilova / brauzer kengaytmasi: ilovaning o'zida Sign out -> boshqa akkaunt bilan kiring."] = "Desktop app / browser extension: Sign out in the app -> sign in with another account.";
            d["Ikkinchi akkaunt hali qo'shilmagan: aiswitch add B"] = "No second account yet: aiswitch add B";
            d["'{0}' allaqachon bor. Qayta kirish (login yangilash) uchun: aiswitch add {0} -Force"] = "'{0}' already exists. To sign in again (renew the login): aiswitch add {0} -Force";
            d["claude buyrug'i topilmadi (PATH)."] = "The claude command was not found (PATH).";
            d["Brauzer ochiladi. '{0}' uchun KERAKLI akkaunt bilan kiring."] = "A browser will open. Sign in with the RIGHT account for '{0}'.";
            d["Agar brauzer o'zi boshqa akkaunt bilan kirib ketsa: chiqing (Log out) yoki havolani inkognito oynada oching."] = "If the browser signs in with another account by itself: log out, or open the link in a private window.";
            d["Hozirgi terminal login'iga tegilmaydi."] = "The current terminal login is not touched.";
            // With 1 as the argument, the English reads "Sign-in did not complete (code 1)." The
            // parentheses and the placeholder are unchanged.
            d["Login yakunlanmadi (kod {0})."] = "Sign-in did not complete (code {0}).";
            d["Endi o'tish uchun: aiswitch use {0}"] = "To switch now: aiswitch use {0}";
            d["Boshqa"] = "Other";
            // "kalit" is rendered as "token" in this group but as "key" in other entries. Each
            // pair is chosen on its own; the table enforces no shared wording.
            d["kalitni yangilash: {0}"] = "token refresh: {0}";
            d["faol login kaliti: {0}"] = "active login token: {0}";
            d["faol login muddati tugagan - qayta kiring"] = "active login has expired - sign in again";
            d["claude buyrug'i topilmadi - faol login kaliti yangilanmaydi"] = "claude command not found - active login token is not refreshed";
            d["faol login kaliti yangilandi"] = "active login token refreshed";
            d["faol login kaliti yangilanmadi"] = "active login token not refreshed";
            d["faol login kaliti: Claude Code hozir o'zi yangilayapti"] = "active login token: Claude Code is refreshing it right now";
            // The upper-case environment-variable name at the start is kept exactly in the value.
            // Only the text after the colon is translated.
            d["AI_SWITCH_OFFLINE: serverga so'rov yuborilmadi"] = "AI_SWITCH_OFFLINE: no request sent to the server";
            d["{0}: yaqinda yangilangan"] = "{0}: refreshed recently";
            d["{0}: token muddati o'tgan - akkaunt faol bo'lganda yangilanadi"] = "{0}: token expired - it will be renewed when the account is active";
            // With {0} = "A" and {1} = "timeout", the English reads "A: error timeout".
            d["{0}: xato {1}"] = "{0}: error {1}";
            d["claude buyrug'i topilmadi - kalitlar yangilanmaydi"] = "claude command not found - tokens are not refreshed";
            d["{0}: login muddati tugagan - qayta kiring"] = "{0}: login expired - sign in again";
            d["{0}: kalit yangilanmadi"] = "{0}: token not refreshed";
            d["{0}: kalit yangilandi"] = "{0}: token refreshed";
            d["{0}: kalitni yangilab bo'lmadi - {1}"] = "{0}: could not refresh the token - {1}";
            d["Ikkinchi akkaunt yo'q."] = "No second account.";
            d["Boshqa akkauntlar ham limitda. Eng yaqin tiklanish: {0}, {1}."] = "The other accounts are also at the limit. Earliest reset: {0}, {1}.";
            d["Boshqa akkauntlar ham limitda."] = "The other accounts are also at the limit.";
            d["Terminalda (yoki VS Code'da) 'davom et' deb yozing — sessiya yangi akkauntda davom etadi."] = "Type 'continue' in the terminal (or VS Code) — the session continues on the new account.";
            d["Limit yozuvi yo'q - shu papkadagi oxirgi suhbat ochiladi."] = "No limit record - the last conversation in this folder will open.";
            d["Bu sessiya Desktop ilovasida edi - terminalda ochiladi."] = "This session was in the desktop app - it will open in the terminal.";
            // The two spaces between {0} and the parenthesis are part of the key. With "p" and "q"
            // the English reads "Opening: p  (q)".
            d["Ochilmoqda: {0}  ({1})"] = "Opening: {0}  ({1})";
            d["Ochilgach 'davom et' deb yozing."] = "When it opens, type 'continue'.";
            // The ten-minute figure is only text in the message. This table does not set or check
            // any interval.
            d["Avtomatik o'tish 10 daqiqa ichida takrorlanmaydi (akkauntlar orasida aylanib qolmaslik uchun)."] = "Auto-switch does not repeat within 10 minutes (to avoid bouncing between accounts).";
            d["Avtomatik o'tib bo'lmadi: {0}"] = "Auto-switch failed: {0}";
            d["akkaunt?"] = "account?";
            // "5s" maps to "5h", and the next key, the single letter "h", maps to "w". A
            // one-character key matches only that exact character in that case.
            d["5s"] = "5h";
            d["h"] = "w";
            d["{0} JSON obyekt emas."] = "{0} is not a JSON object.";
            d["zaxira: {0}"] = "backup: {0}";
            d["statusLine: qo'shildi"] = "statusLine: added";
            // The upper-case word "BOSHQA" is part of the key, and the value keeps emphasis with
            // "ANOTHER". The lowercase spelling would be a different key.
            d["statusLine: SIZDA BOSHQA status line bor - tegilmadi ({0})"] = "statusLine: YOU HAVE ANOTHER status line - left untouched ({0})";
            d["statusLine: olib tashlandi"] = "statusLine: removed";
            // The dotted setting name and the parenthesised word are identical on both sides. Only
            // the trailing status word changes.
            d["hooks.StopFailure (rate_limit): qo'shildi"] = "hooks.StopFailure (rate_limit): added";
            d["hooks.StopFailure: AI Switch yozuvi olib tashlandi"] = "hooks.StopFailure: AI Switch entry removed";
            d["Codex ilovasi, VS Code va terminal"] = "Codex app, VS Code and terminal";
            d["Codex login'i topilmadi ({0}). Avval: codex login"] = "Codex login not found ({0}). First run: codex login";
            d["Codex API kalit bilan ishlayapti - faqat ChatGPT login'i almashtiriladi."] = "Codex is using an API key - only a ChatGPT login can be switched.";
            d["Codex login'i qaysi akkauntga tegishli ekanini aniqlab bo'lmadi (account_id yo'q)."] = "Could not determine which account the Codex login belongs to (no account_id).";
            // Three indices appear in order. With "A", "x", "Plus" the English reads "Saved: A (x,
            // Plus)". A separate two-index key, "Saqlandi: {0} ({1})", also exists.
            d["Saqlandi: {0} ({1}, {2})"] = "Saved: {0} ({1}, {2})";
            d["Hozirgi Codex login'i ({0}) saqlanmagan. Avval saqlang: aiswitch save codex <nom>  (yoki -Force)"] = "The current Codex login ({0}) is not saved. Save it first: aiswitch save codex <name>  (or -Force)";
            d["Hozirgi login hech bir profilga tegishli emas - zaxiraga olindi: {0}"] = "The current login does not belong to any account - backed up: {0}";
            d["Ochiq Codex: {0}. Ishlab turgan Codex eski akkauntda qoladi - qayta ishga tushiring."] = "Codex running: {0}. Running Codex stays on the old account - restart it.";
            d["chatgpt.com (brauzer) o'z login'i bilan ishlaydi - u yerda alohida chiqib-kiriladi."] = "chatgpt.com (browser) has its own login - sign out/in there separately.";
            d["Codex ilovasi"] = "Codex app";
            d["'{0}' allaqachon bor. Qayta kirish (login yangilash) uchun: aiswitch add codex {0} -Force"] = "'{0}' already exists. To sign in again (renew the login): aiswitch add codex {0} -Force";
            d["codex buyrug'i topilmadi (PATH)."] = "The codex command was not found (PATH).";
            d["Brauzer ochiladi. '{0}' uchun KERAKLI ChatGPT akkaunti bilan kiring."] = "A browser will open. Sign in with the RIGHT ChatGPT account for '{0}'.";
            d["Hozirgi Codex login'iga tegilmaydi."] = "The current Codex login is not touched.";
            d["Endi o'tish uchun: aiswitch use codex {0}"] = "To switch now: aiswitch use codex {0}";
            // With 5 as the argument, the English reads "5-hour". That is the same output as the
            // literal "5 soatlik" key, though the two keys are different strings.
            d["{0} soatlik"] = "{0}-hour";
            d["{0}: token muddati o'tgan - akkaunt faol bo'lganda Codex o'zi yangilaydi"] = "{0}: token expired - Codex renews it when the account is active";
            d["Codex ({0}): qayta ishga tushiring - ishlab turgan Codex eski akkauntda qoladi."] = "Codex ({0}): restart - running Codex stays on the old account.";
            d["Codex ilovasini va ochiq codex sessiyalarini qayta ishga tushiring."] = "Restart the Codex app and running codex sessions.";
            d["Codex API kalit bilan ishlayapti - ChatGPT akkauntlari almashtirilmaydi."] = "Codex is using an API key - ChatGPT accounts are not switched.";
            // The escaped quotes produce literal quote marks around "file". The setting name in
            // parentheses is identical in key and value.
            d["Codex login'ni Windows kalitlar omborida saqlayapti (cli_auth_credentials_store) - almashtirish ishlamasligi mumkin. Uni \"file\" qiling."] = "Codex stores the login in the Windows credential store (cli_auth_credentials_store) - switching may not work. Set it to \"file\".";
            d["limit tugadi"] = "limit reached";
            d["faqat ko'rish"] = "view only";
            d["Premium so'rovlar"] = "Premium requests";
            d["Chat"] = "Chat";
            d["Kod to'ldirish"] = "Code completions";
            // "({0} s)" keeps "s" in the English, while the standalone key "{0} s" further down
            // maps to "{0} h". Only whole-string matching keeps these two uses of "s" apart.
            d["Boshqa amal tugashini kutib bo'lmadi ({0} s)."] = "Timed out waiting for another operation ({0} s).";
            d["fayl buzilgan"] = "the file is damaged";
            // Three indices in the same order. With "A", 401 and "10:00" the English reads "A: the
            // server refused (401) - not asking again until 10:00".
            d["{0}: server rad etgan ({1}) - {2} gacha qayta so'ralmaydi"] = "{0}: the server refused ({1}) - not asking again until {2}";
            d["server javobi tanilmadi (format o'zgargan bo'lishi mumkin)"] = "the server response was not recognized (the format may have changed)";
            d["(keyingi urinish: {0})"] = "(next attempt: {0})";
            d["Papkani o'chirib bo'lmadi: {0}"] = "Could not delete the folder: {0}";
            d["'{0}' profili AI Switch'ning yangiroq versiyasida saqlangan. Ilovani yangilang."] = "The '{0}' profile was saved by a newer version of AI Switch. Update the app.";
            d["Akkauntlar ro'yxati buzilgan va zaxira nusxasi yo'q: {0}. Saqlangan login'lar joyida turibdi (providers papkasi)."] = "The account list is damaged and there is no backup copy: {0}. The saved logins are still in place (providers folder).";
            d["Akkauntlar ro'yxati AI Switch'ning yangiroq versiyasida yaratilgan. Ilovani yangilang."] = "The account list was created by a newer version of AI Switch. Update the app.";
            d["Ikkinchi akkaunt hali qo'shilmagan: aiswitch add {0} B"] = "No second account yet: aiswitch add {0} B";
            d["Akkaunt topilmadi: {0}"] = "Account not found: {0}";
            // "Yangilandi: {0}" here and "Yangilandi: {0} {1}" further down differ by one format
            // item. The number of items in the text decides which key it equals.
            d["Fayllar nusxalandi: {0}"] = "Files copied: {0}";
            d["Papka foydalanuvchi PATH'iga qo'shildi (yangi terminal oynalarida aiswitch buyrug'i ishlaydi)."] = "The folder was added to the user PATH (the aiswitch command works in new terminal windows).";
            d["Yorliq yaratilmadi: {0}"] = "Shortcut not created: {0}";
            d["Start menyusiga yorliq qo'shildi."] = "Start menu shortcut added.";
            d["Claude Code status line va limit hook'i yangi joyga ko'chirildi."] = "The Claude Code status line and limit hook were pointed to the new location.";
            d["O'rnatildi: {0} {1}"] = "Installed: {0} {1}";
            d["Yangilandi: {0}"] = "Updated: {0}";
            d["AI limitlari monitori va ish/shaxsiy akkauntlar boshqaruvi"] = "AI usage limit monitor and manager for work and personal accounts";
            d["Claude Code sozlamalaridan status line va hook olib tashlandi (zaxira olingan)."] = "Status line and hook removed from the Claude Code settings (a backup was made).";
            d["Claude sozlamalari o'zgarmadi: {0}"] = "Claude settings were not changed: {0}";
            // The escaped quotes around "Ilovalar" become quotes around the English "Installed
            // apps". Both sides contain literal double-quote characters.
            d["Yorliqlar, PATH yozuvi va \"Ilovalar\" ro'yxatidagi yozuv olib tashlandi."] = "Shortcuts, the PATH entry and the \"Installed apps\" entry were removed.";
            d["Saqlangan login'lar va sozlamalar o'chirildi: {0}"] = "Saved logins and settings deleted: {0}";
            d["Ma'lumot papkasi o'chmadi: {0}"] = "The data folder was not deleted: {0}";
            d["Saqlangan login'lar joyida qoldi: {0} (qayta o'rnatsangiz tiklanadi)."] = "Saved logins were kept: {0} (they come back if you reinstall).";
            d["Dastur papkasi o'chiriladi: {0}"] = "The program folder will be deleted: {0}";
            d["Kompyuterdan o'chirish..."] = "Uninstall...";
            // Two "\n\n" breaks give three paragraphs. The quoted answer word "Yo'q" becomes "No"
            // inside escaped quotes in the value.
            d["AI Switch kompyuterga o'rnatilsinmi?\n\nO'rnatilsa: Start menyusida yorliq, terminalda aiswitch buyrug'i va Windows \"Ilovalar\" ro'yxatidan o'chirish imkoni bo'ladi. Administrator huquqi kerak emas.\n\n\"Yo'q\" - o'rnatmasdan shu papkadan ishga tushirish."] = "Install AI Switch on this computer?\n\nInstalling adds a Start menu shortcut, the aiswitch command for terminals, and an entry in Windows \"Installed apps\" to uninstall it. No administrator rights are needed.\n\n\"No\" - run from this folder without installing.";
            d["O'rnatib bo'lmadi: {0}"] = "Installation failed: {0}";
            d["AI Switch kompyuterdan o'chirilsinmi?"] = "Remove AI Switch from this computer?";
            d["Saqlangan login'lar va sozlamalar ham o'chirilsinmi?\n\n\"Yo'q\" desangiz, ular qoladi va qayta o'rnatganda tiklanadi."] = "Also delete the saved logins and settings?\n\nIf you choose \"No\", they stay and come back when you reinstall.";
            d["O'chirib bo'lmadi: {0}"] = "Uninstall failed: {0}";
            d["AI Switch - birinchi sozlash"] = "AI Switch - first-time setup";
            d["AI Switch'ga xush kelibsiz"] = "Welcome to AI Switch";
            d["Topilgan vositalar"] = "Found tools";
            d["Brauzer profillari: {0} ta. Veb akkauntlarni (chatgpt.com, gemini.google.com, ...) keyin \"Veb akkaunt qo'shish\" bilan qo'shasiz."] = "Browser profiles: {0}. Add web accounts (chatgpt.com, gemini.google.com, ...) later with \"Add web account\".";
            d["{0}: limitlar ko'rsatiladi."] = "{0}: limits will be shown.";
            // Three indices, with {2} inside escaped quotes. With "T", "me", "A" the English
            // reads: T: save the current login (me) as "A".
            d["{0}: joriy login'ni ({1}) \"{2}\" nomi bilan saqlash"] = "{0}: save the current login ({1}) as \"{2}\"";
            d["{0}: {1} ta akkaunt saqlangan."] = "{0}: {1} account(s) saved.";
            d["{0}: o'rnatilgan, lekin login yo'q."] = "{0}: installed, but not signed in.";
            // Each "\\" is one backslash at runtime, so the settings path inside the parentheses
            // has two single backslashes.
            d["Claude Code: terminal pastida limit foizlari va limit tugaganda bildirishnoma (status line va hook; ~\\.claude\\settings.json dan zaxira olinadi)"] = "Claude Code: limit percentages at the bottom of the terminal and a notification when the limit is reached (status line and hook; ~\\.claude\\settings.json is backed up)";
            d["Hech qanday AI vositasi topilmadi. Claude Code yoki Codex o'rnatilgach, ilova ularni o'zi topadi."] = "No AI tools found. Once Claude Code or Codex is installed, the app finds them by itself.";
            d["Ilova"] = "App";
            d["Windows bilan ishga tushsin (tray'da jim ochiladi)"] = "Start with Windows (opens quietly in the tray)";
            d["Tayyor"] = "Done";
            d["Soat yonidagi ko'rsatkich"] = "Indicator next to the clock";
            d["Ko'rsatkich uslubi"] = "Indicator style";
            d["Chiziqlar"] = "Bars";
            d["Donut (ikki yarim)"] = "Split donut";
            d["Ikki halqa"] = "Two rings";
            d["Katta raqamlar"] = "Big numbers";
            d["Spidometr"] = "Gauge";
            d["Minimal"] = "Minimal";
            d["Markazda"] = "In the center";
            d["Xizmat belgisi"] = "Service icon";
            d["Akkaunt harfi"] = "Account letter";
            d["Raqam ostida"] = "Under the number";
            d["Nomi"] = "Name";
            d["Tiklanish vaqti"] = "Reset time";
            d["Hech narsa"] = "Nothing";
            d["Rang"] = "Color";
            d["Limit darajasi"] = "Limit level";
            d["Xizmat rangi"] = "Service color";
            d["Ko'rsatkichlar"] = "Values";
            // The plus signs are literal text. These mode labels are separate short keys, so
            // "sessiya" on its own, further down, is another entry.
            d["sessiya + hafta"] = "session + weekly";
            d["sessiya + model"] = "session + model";
            d["hafta + model"] = "weekly + model";
            d["sessiya"] = "session";
            d["model"] = "model";
            // The percent sign follows the item directly. With 30 as the argument, the English
            // reads "30% left".
            d["{0}% qoldi"] = "{0}% left";
            d["Foiz"] = "Percent";
            d["Ishlatilgan"] = "Used";
            d["Qolgan"] = "Remaining";
            d["Tarix"] = "History";
            d["Ko'rsatkich"] = "Indicator";
            d["Haqida"] = "About";
            d["Dasturdan chiqish"] = "Quit AI Switch";
            d["Sozlamalar..."] = "Settings...";
            d["tanlangan"] = "selected";
            d["Yangilanmoqda…"] = "Refreshing…";
            // "·" is the middle-dot character U+00B7. With "12:05" the English reads "Limits
            // updated · 12:05".
            d["Limitlar yangilangan · {0}"] = "Limits updated · {0}";
            d["{0} {1} faol"] = "{0} {1} active";
            d["{0} limit {1} da tiklanadi"] = "{0} limit resets at {1}";
            d["yoyilgan"] = "expanded";
            d["Holat"] = "Status";
            d["Login"] = "Login";
            // This key is the same as the earlier "Login {0} gacha ({1} kun)" without its first
            // word. The two are distinct entries, and both take a date-like {0} and a count {1}.
            d["{0} gacha ({1} kun)"] = "until {0} ({1} days)";
            d["muddati tugagan — qayta kiring"] = "expired — sign in again";
            d["Tarif"] = "Plan";
            d["Ma'lumot"] = "Source";
            d["Hali tarix yo'q. Limitlar kuzatila boshlagach, har bir akkauntning grafigi shu yerda ko'rinadi."] = "No history yet. Once usage is being tracked, each account's chart appears here.";
            d["Ko'rinish"] = "Appearance";
            d["Vazifalar panelida shunday ko'rinadi"] = "This is how it looks on the taskbar";
            d["Hozir o'chirilgan — quyida yoqing"] = "Currently off — turn it on below";
            d["Versiya {0}"] = "Version {0}";
            d["Ma'lumotlar"] = "Data";
            d["Ma'lumotlar papkasi"] = "Data folder";
            d["Ma'lumotlar papkasini ochish"] = "Open the data folder";
            d["Dastur, yorliqlar va terminal buyrug'i o'chiriladi"] = "Removes the app, its shortcuts and the terminal command";
            d["Tray va soat yonidagi ko'rsatkich ham yopiladi"] = "The tray icon and the indicator next to the clock close too";
            d["Limit"] = "Limit";
            d["Davr"] = "Period";
            d["Ikkalasi"] = "Both";
            d["24 soat"] = "24 hours";
            d["7 kun"] = "7 days";
            d["30 kun"] = "30 days";
            d["o'rtacha {0}%"] = "average {0}%";
            d["eng yuqori {0}%"] = "peak {0}%";
            // "×" is the multiplication-sign character, not the letter x. With 3 the English reads
            // "hit the limit 3×".
            d["limitga {0} marta tushgan"] = "hit the limit {0}×";
            d["limitga tushmagan"] = "never hit the limit";
            d["hozir {0}%"] = "now {0}%";
            d["hafta hozir {0}%"] = "week now {0}%";
            d["Bu davrda ma'lumot yo'q"] = "No data for this period";
            d["Hodisalar"] = "Events";
            d["Bu davrda hodisa yo'q"] = "No events in this period";
            d["Veb"] = "Web";
            d["limit"] = "limit";
            // Key and value are identical. With "A", "x", "y" the text reads "A: x → y" in either
            // language.
            d["{0}: {1} → {2}"] = "{0}: {1} → {2}";
            // Four indices appear in order. With "A", "x", "y", "z" the English reads "A: x → y
            // (automatic, z hit the limit)".
            d["{0}: {1} → {2} (avtomatik, {3} limitda)"] = "{0}: {1} → {2} (automatic, {3} hit the limit)";
            // Pairs such as "{0} {1} limitga tushdi" and "{0}: {1} limitga tushdi" differ only by
            // a colon. Each is its own key with matching punctuation in English.
            d["{0} {1} limitga tushdi"] = "{0} {1} hit the limit";
            d["{0}: {1} limitga tushdi"] = "{0}: {1} hit the limit";
            d["{0} {1}: {2} limit tiklandi"] = "{0} {1}: {2} limit reset";
            d["{0} {1} qo'shildi"] = "{0} {1} added";
            d["{0}: {1} qo'shildi"] = "{0}: {1} added";
            d["{0} {1} o'chirildi"] = "{0} {1} removed";
            d["{0}: {1} o'chirildi"] = "{0}: {1} removed";
            d["Eksport"] = "Export";
            d["Tarixni CSV ga eksport qilish"] = "Export history to CSV";
            d["CSV fayl"] = "CSV file";
            d["Barcha fayllar"] = "All files";
            d["Tarix CSV ga saqlandi"] = "History saved as CSV";
            d["{0} qator · {1}"] = "{0} rows · {1}";
            d["Papkani ochish"] = "Show in folder";
            d["Eksport qilib bo'lmadi"] = "Couldn't export";
            d["Saqlandi: {0} ({1} qator)"] = "Saved: {0} ({1} rows)";
            // The "--days" flag and the example value 7 are unchanged. Only the explanation is
            // translated.
            d["--days musbat butun son bo'lsin, masalan: --days 7"] = "--days must be a positive whole number, e.g. --days 7";
            d["Noma'lum parametr: {0}"] = "Unknown option: {0}";
            // The example output file name is translated along with the text, but the flags stay
            // the same.
            d["Masalan: aiswitch history --csv --days 7 --out tarix.csv"] = "Example: aiswitch history --csv --days 7 --out history.csv";
            d["Claude Code akkaunti..."] = "Claude Code account...";
            d["ChatGPT Codex akkaunti..."] = "ChatGPT Codex account...";
            d["Veb akkaunt (brauzer profili)..."] = "Web account (browser profile)...";
            d["Joriy login'ni saqlash: {0}"] = "Save the current login: {0}";
            d["Klaviatura yorliqlari"] = "Keyboard shortcuts";
            d["Bo'limlar orasida o'tish"] = "Switch between sections";
            d["Keyingi bo'lim"] = "Next section";
            d["Oldingi bo'lim"] = "Previous section";
            d["Qo'shish menyusi"] = "Add menu";
            d["Tarixni CSV ga eksport qilish (Tarix bo'limida)"] = "Export history to CSV (in History)";
            d["Limitlarni yangilash"] = "Refresh limits";
            d["Shu ro'yxat"] = "This list";
            d["Tray oynachasini yopish"] = "Close the tray popup";
            // These are compact durations. With 2 and 15, "{0} s {1} daq" gives "2 h 15 min". With
            // 3 and 4, "{0} k {1} s" gives "3 d 4 h".
            d["{0} daq"] = "{0} min";
            d["{0} s"] = "{0} h";
            d["{0} s {1} daq"] = "{0} h {1} min";
            d["{0} k"] = "{0} d";
            d["{0} k {1} s"] = "{0} d {1} h";
            // The capitalised and lowercase versions of this forecast text are separate keys. So
            // are the two "tiklanishgacha yetadi" forms that follow.
            d["Shu tezlikda ~{0} da tugaydi"] = "At this rate it runs out at ~{0}";
            d["shu tezlikda ~{0} da tugaydi"] = "at this rate it runs out at ~{0}";
            d["Tiklanishgacha yetadi"] = "Lasts until the reset";
            d["tiklanishgacha yetadi"] = "lasts until the reset";
            d["{0} ~{1} da tugaydi"] = "{0} limit runs out at ~{1}";
            // "↻" is a single symbol character. With "Weekly", "18:00", "Mon" the English reads
            // "Weekly limit runs out at ~18:00 (↻ Mon)".
            d["{0} ~{1} da tugaydi (↻ {2})"] = "{0} limit runs out at ~{1} (↻ {2})";
            d["~{0} da tugaydi"] = "runs out at ~{0}";
            d["~{0} da tugaydi (↻ {1})"] = "runs out at ~{0} (↻ {1})";
            d["Prognoz"] = "Forecast";
            d["{0} ga o'tsangiz:"] = "Switch to {0}:";
            d["Limitda"] = "At limit";
            d["Limitda · ↻ {0}"] = "At limit · ↻ {0}";
            d["{0} limitda"] = "{0} is at the limit";
            d["{0}: limit {1}%"] = "{0}: limit {1}%";
            d["Boshqa xizmatlar"] = "Other services";
            d["VS Code'da Copilot ishlatilganda yangilanadi"] = "Updates when you use Copilot in VS Code";
            d["Nom va rang..."] = "Name and color...";
            d["Nom va rang"] = "Name and color";
            d["Qayta kirish..."] = "Sign in again...";
            d["O'chirish..."] = "Remove...";
            d["ChatGPT, Gemini, claude.ai va boshqalar"] = "ChatGPT, Gemini, claude.ai and more";
            d["{0} — keyingi akkauntga o'tish"] = "{0} — switch to the next account";
            d["Istalgan dasturdan, oyna ochmasdan; natija bildirishnomada ko'rinadi"] = "From any app, without opening the window; the result shows as a notification";
            d["Band: {0} ni boshqa dastur egallagan. Birikmani o'zgartiring yoki o'sha dasturda bo'shating."] = "Taken: another app already uses {0}. Change the shortcut or free it in that app.";
            d["Buyruq qatorida ruxsat etilmagan belgi bor - ishga tushirilmadi."] = "The command line contains a character that is not allowed - nothing was started.";
            // "F1-F24" here uses an ASCII hyphen, while the later prompts write "F1–F24" with an
            // en dash. The dash forms are different characters, so the keys stay distinct.
            d["Tugmalar birikmasi tanilmadi: {0}. Namuna: Ctrl+Shift+F12 (Ctrl, Alt yoki Win + harf, raqam yoki F1-F24)."] = "Shortcut not recognized: {0}. Example: Ctrl+Shift+F12 (Ctrl, Alt or Win + a letter, a digit or F1-F24).";
            d["Diqqat: ba'zi klaviaturalarda bu AltGr+harf bilan bir xil - matn yozayotganda tasodifan ishlashi mumkin."] = "Note: on some keyboards this is the same as AltGr+letter - it can fire by accident while you type.";
            d["Tezkor tugma hozir o'chiq. Yoqish: aiswitch set hotkey.next on"] = "The shortcut is currently off. Turn it on: aiswitch set hotkey.next on";
            d["Tugmalar birikmasi"] = "Shortcut keys";
            d["O'zgartirish"] = "Change";
            d["Tugmalar birikmasini o'zgartirish"] = "Change the shortcut keys";
            d["{0}: ba'zi klaviaturalarda AltGr+harf bilan bir xil — matn yozayotganda tasodifan ishlashi mumkin. F-tugmali birikma xavfsizroq."] = "{0}: on some keyboards this is the same as AltGr+letter — it can fire by accident while you type. A shortcut with an F key is safer.";
            d["Claude: keyingi akkaunt (o'chiq — Sozlamalarda yoqiladi)"] = "Claude: next account (off — turn it on in Settings)";
            d["Yangi birikmani klaviaturada bosing: Ctrl, Alt yoki Win bilan birga harf, raqam yoki F1–F24. Masalan: Ctrl+Shift+F12."] = "Press the new shortcut on your keyboard: Ctrl, Alt or Win together with a letter, a digit or F1–F24. For example: Ctrl+Shift+F12.";
            d["Bu tugma qo'llanmaydi — harf, raqam yoki F1–F24 ni tanlang."] = "This key is not supported — pick a letter, a digit or F1–F24.";
            d["Ctrl, Alt yoki Win bilan birga bosing."] = "Press it together with Ctrl, Alt or Win.";
            d["Claude: keyingi akkauntga o'tish (istalgan dasturdan)"] = "Claude: switch to the next account (from any app)";
            d["Hozir boshqa amal bajarilmoqda — birozdan keyin qayta bosing."] = "Another action is in progress — press again in a moment.";
            d["Holat hali o'qilmadi — birozdan keyin qayta bosing."] = "Status hasn't loaded yet — press again in a moment.";
            d["Nom"] = "Name";
            d["Bo'sh qoldirsangiz - akkaunt nomi ({0}) ko'rinadi."] = "Leave it empty to show the account name ({0}).";
            d["Ko'k"] = "Blue";
            d["Yashil"] = "Green";
            d["To'q sariq"] = "Orange";
            d["Binafsha"] = "Purple";
            d["Pushti"] = "Pink";
            d["Kulrang"] = "Gray";
            d["Rang noto'g'ri: {0}. Mavjud: {1}"] = "Invalid color: {0}. Available: {1}";
            // The escaped quotes wrap the example alias, which is translated ("Ish" becomes
            // "Work"). The flag and the colour word stay the same.
            d["Masalan: aiswitch alias B \"Ish\" --color green"] = "Example: aiswitch alias B \"Work\" --color green";
            d["{0}: taxallus - {1}, rang - {2}"] = "{0}: nickname - {1}, color - {2}";
            d["{0}: taxallus va rang olib tashlandi"] = "{0}: nickname and color removed";
            d["Claude Code hozir login kalitini yangilayapti. Bir necha soniyadan keyin qayta urinib ko'ring."] = "Claude Code is refreshing its login token right now. Try again in a few seconds.";
            d["Akkauntlar ro'yxatini yangilab bo'lmadi: {0}"] = "Could not update the account list: {0}";
            d["Almashtirib bo'lmadi, hozirgi login o'zgarmadi. Sabab: {0}"] = "Could not switch; the current login is unchanged. Reason: {0}";
            d["Almashtirish paytida login faylini boshqa dastur o'zgartirdi - fayl o'sha holatda qoldirildi. Holatni tekshirib, qayta urinib ko'ring."] = "Another program changed the login file during the switch - the file was left as it is. Check the status and try again.";
            d["Almashtirish yarim yo'lda to'xtadi va login faylini asl holiga qaytarib bo'lmadi. Sabab: {0}"] = "The switch stopped halfway and the login file could not be restored. Reason: {0}";
            d["Oldingi login '{0}' profilida saqlangan."] = "The previous login is saved in the '{0}' profile.";
            d["Oldingi login zaxiraga olingan (backups papkasi)."] = "The previous login was backed up (backups folder).";
            d["'{0}' profili buzilgan (ichida login topilmadi). Bu akkauntga qayta kiring."] = "The '{0}' profile is damaged (no login inside). Sign in to this account again.";
            d["Hisobot saqlandi: {0}"] = "Report saved: {0}";
            d["Muammo topilmadi."] = "No problems found.";
            // The Uzbek "ta" counter word is dropped in English. With 2 and 1 the English reads
            // "Found: 2 error(s), 1 warning(s)."
            d["Topildi: {0} ta xato, {1} ta ogohlantirish."] = "Found: {0} error(s), {1} warning(s).";
            // The flags are identical on both sides. The example output file name is translated.
            d["To'liq hisobot (yordam so'rash uchun, shaxsiy ma'lumot yashirilgan): aiswitch doctor --report --out hisobot.txt"] = "Full report (for asking for help; personal data is hidden): aiswitch doctor --report --out report.txt";
            d["Diagnostika hisoboti"] = "Diagnostic report";
            d["Nusxalash"] = "Copy";
            d["Diagnostika hisobotini nusxalash"] = "Copy the diagnostic report";
            d["Nusxalandi. Endi uni xabarga qo'ying (Ctrl+V) va yuborishdan oldin ko'zdan kechiring."] = "Copied. Paste it into your message (Ctrl+V) and look it over before sending.";
            d["Nusxalab bo'lmadi: {0}"] = "Could not copy: {0}";
            d["Versiyalar, tekshiruvlar va loglarning oxirgi qatorlari — email, kalit va shaxsiy yo'llarsiz. Hech qayerga yuborilmaydi."] = "Versions, checks and the last log lines — without emails, keys or personal paths. Nothing is sent anywhere.";
            d["{0}: tekshirib bo'lmadi - {1}"] = "{0}: could not be checked - {1}";
            d["yoqiq"] = "on";
            d["o'chiq"] = "off";
            d["o'rnatilgan"] = "installed";
            d["o'rnatilmagan nusxa (manba yoki portable)"] = "not installed (source build or portable copy)";
            d["o'rnatilmagan nusxa"] = "not installed";
            d["AI Switch {0} - {1}: {2}"] = "AI Switch {0} - {1}: {2}";
            // With "C:\x" the English reads "Test environment: the data folder is set by
            // AI_SWITCH_HOME (C:\x)." The variable name is unchanged.
            d["Sinov muhiti: ma'lumot papkasi AI_SWITCH_HOME bilan berilgan ({0})."] = "Test environment: the data folder is set by AI_SWITCH_HOME ({0}).";
            d["Ilova ishini o'zgartiradigan muhit o'zgaruvchilari berilgan: {0}"] = "Environment variables that change how the app works are set: {0}";
            d["Ilova (tray) ishlayapti."] = "The app (tray) is running.";
            d["Ilova (tray) ishlamayapti - bildirishnoma va soat yonidagi ko'rsatkich yo'q."] = "The app (tray) is not running - no notifications and no taskbar indicator.";
            d["aiswitch buyrug'i PATH'da yo'q - terminalda to'liq yo'li bilan ishlatiladi."] = "The aiswitch command is not on PATH - use its full path in the terminal.";
            d["PATH'dagi aiswitch mavjud bo'lmagan faylga qaragan: {0}"] = "aiswitch on PATH points to a file that does not exist: {0}";
            d["Ilovani qayta o'rnating (o'rnatuvchi yo'lni to'g'rilaydi)."] = "Reinstall the app (the installer fixes the path).";
            d["PATH'dagi aiswitch boshqa nusxa: {0}"] = "aiswitch on PATH is a different copy: {0}";
            d["Akkauntlar ro'yxati o'qilmadi: {0}"] = "The account list could not be read: {0}";
            d["{0} / {1}: saqlangan login o'qilmadi - {2}"] = "{0} / {1}: the saved login could not be read - {2}";
            d["Akkauntni qayta qo'shing: aiswitch add {0}"] = "Add the account again: aiswitch add {0}";
            d["Saqlangan akkauntlar: {0} ta, hammasi o'qiladi ({1})."] = "Saved accounts: {0}, all readable ({1}).";
            d["Buzilgan fayl nusxasi saqlangan: {0} ({1}). Ilova zaxira nusxadan davom etgan."] = "A copy of a damaged file was kept: {0} ({1}). The app continued from the backup.";
            d["Akkauntlar va sozlamalar joyida bo'lsa, bu faylni o'chirib tashlash mumkin."] = "If your accounts and settings are in place, this file can be deleted.";
            d["Vaqtinchalik papkalar: {0} ta (hozir ishlayotgan amal bo'lmasa, keyingi ishga tushishda tozalanadi)."] = "Temporary folders: {0} (cleaned on the next start unless an operation is running now).";
            // "logs\\switch.log" is "logs\switch.log" at runtime. With 2 the English reads
            // "Account switching failed 2 time(s) in the last 7 days (logs\switch.log)."
            d["Oxirgi 7 kunda {0} marta akkaunt almashtirish o'tmadi (logs\\switch.log)."] = "Account switching failed {0} time(s) in the last 7 days (logs\\switch.log).";
            d["Tafsiloti hisobotda: aiswitch doctor --report"] = "Details are in the report: aiswitch doctor --report";
            d["Oxirgi 7 kunda ilovada {0} ta kutilmagan xato yozilgan (logs\\gui-error.log)."] = "{0} unexpected error(s) were logged by the app in the last 7 days (logs\\gui-error.log).";
            d["Claude Code status line va limit hook'i o'rnatilmagan (o'rnatish: aiswitch install-hooks)."] = "The Claude Code status line and limit hook are not installed (install: aiswitch install-hooks).";
            d["Claude Code sozlamalar fayli o'qilmadi (JSON buzilgan): {0}"] = "The Claude Code settings file could not be read (invalid JSON): {0}";
            d["Claude Code'da boshqa status line o'rnatilgan - AI Switch ko'rsatkichi unga tegmaydi."] = "Claude Code has a different status line installed - AI Switch leaves it alone.";
            d["Claude Code sozlamasida eski claude-switch hook'i qolgan."] = "An old claude-switch hook is still in the Claude Code settings.";
            d["Yangilash: aiswitch install-hooks"] = "Update: aiswitch install-hooks";
            d["Claude Code sozlamasidagi status line yoki hook mavjud bo'lmagan faylga qaragan: {0}"] = "The status line or hook in the Claude Code settings points to a file that does not exist: {0}";
            d["Claude Code status line va hook'i o'rnatilgan (boshqa nusxadagi aiswitch.exe ga qaragan)."] = "The Claude Code status line and hook are installed (pointing to another copy of aiswitch.exe).";
            d["Claude Code status line va hook'i o'rnatilgan."] = "The Claude Code status line and hook are installed.";
            // Three indices in order. With "A", "10:00", "429" the English reads "A: usage
            // requests are paused until 10:00 (server response: 429)."
            d["{0}: limit so'rovi {1} gacha to'xtatilgan (server javobi: {2})."] = "{0}: usage requests are paused until {1} (server response: {2}).";
            d["Claude Code: claude buyrug'i PATH'da topilmadi - akkaunt qo'shish va kalitni yangilash ishlamaydi."] = "Claude Code: the claude command was not found on PATH - adding accounts and refreshing keys will not work.";
            d["Claude Code'ni o'rnating yoki uning papkasini PATH'ga qo'shing."] = "Install Claude Code or add its folder to PATH.";
            d["Claude Code: {0}"] = "Claude Code: {0}";
            d["CLAUDE_CONFIG_DIR berilgan - login shu papkadan o'qiladi: {0}"] = "CLAUDE_CONFIG_DIR is set - the login is read from this folder: {0}";
            d["Ularni olib tashlang (Windows: \"Muhit o'zgaruvchilari\") va terminalni qayta oching."] = "Remove them (Windows: \"Environment Variables\") and reopen the terminal.";
            d["Claude Code'ga kirilmagan (login fayli yo'q)."] = "Not signed in to Claude Code (no login file).";
            d["Claude Code: faol login saqlangan akkauntga mos ({0} ta akkaunt saqlangan)."] = "Claude Code: the active login matches a saved account ({0} saved).";
            d["Claude Code: hozirgi login saqlanmagan (saqlash: aiswitch save <nom>)."] = "Claude Code: the current login is not saved (save it: aiswitch save <name>).";
            d["Tuzatish: aiswitch use {0}"] = "Fix: aiswitch use {0}";
            d["Codex: topilmadi (o'rnatilmagan) - tekshirilmadi."] = "Codex: not found (not installed) - skipped.";
            d["Codex: codex buyrug'i PATH'da topilmadi - akkaunt qo'shish ishlamaydi."] = "Codex: the codex command was not found on PATH - adding accounts will not work.";
            d["Codex: {0}"] = "Codex: {0}";
            d["CODEX_HOME berilgan - login shu papkadan o'qiladi: {0}"] = "CODEX_HOME is set - the login is read from this folder: {0}";
            // The escaped quotes around "file" and the follow-up command are identical on both
            // sides. Only the joining words change.
            d["Codex config.toml faylida: cli_auth_credentials_store = \"file\", keyin qayta kiring (codex login)."] = "In Codex config.toml: cli_auth_credentials_store = \"file\", then sign in again (codex login).";
            d["Codex'ga kirilmagan (auth.json yo'q)."] = "Not signed in to Codex (no auth.json).";
            d["Codex login'ni faylda saqlaydi (auth.json) - almashtirish ishlaydi."] = "Codex keeps the login in a file (auth.json) - switching works.";
            d["OPENAI_API_KEY berilgan ({0}) - Codex obuna o'rniga API kalit bilan ishlashi mumkin."] = "OPENAI_API_KEY is set ({0}) - Codex may use the API key instead of the subscription.";
            // Three indices separated by semicolons. With "en", "on", "off" the English reads
            // "Language: en; start with Windows: on; taskbar indicator: off."
            d["Til: {0}; Windows bilan ishga tushish: {1}; soat yonidagi ko'rsatkich: {2}."] = "Language: {0}; start with Windows: {1}; taskbar indicator: {2}.";
            d["Avtomatik o'tish - Claude: {0}, Codex: {1}."] = "Automatic switching - Claude: {0}, Codex: {1}.";
            d["Tezkor tugma o'chiq ({0})."] = "The global shortcut is off ({0}).";
            d["Tezkor tugma yoqiq: {0}. Ba'zi klaviaturalarda bu AltGr+harf bilan bir xil - matn yozayotganda tasodifan ishlashi mumkin."] = "The global shortcut is on: {0}. On some keyboards this is the same as AltGr+letter - it can fire by accident while you type.";
            d["Birikmani o'zgartiring: aiswitch set hotkey.nextKeys Ctrl+Shift+F12"] = "Change the shortcut: aiswitch set hotkey.nextKeys Ctrl+Shift+F12";
            d["Tezkor tugma yoqiq: {0}."] = "The global shortcut is on: {0}.";
            d["AI Switch diagnostika hisoboti"] = "AI Switch diagnostic report";
            d["Vaqt: {0}"] = "Time: {0}";
            d["Tekshiruvlar"] = "Checks";
            d["oxirgi {0} qator"] = "last {0} lines";
            d["Email, kalit, identifikator va foydalanuvchi papkasi yashirilgan; akkaunt nomlari qoladi. Yuborishdan oldin ko'zdan kechiring."] = "Emails, keys, identifiers and the user folder are hidden; account names remain. Look it over before sending.";
            d["Akkauntlar ro'yxati (index.json) o'qilmadi - zaxira nusxadan olindi. Keyingi saqlashda o'zi tiklanadi."] = "The account list (index.json) could not be read - it was taken from the backup copy. It will be restored on the next save.";
            // The setting command at the end is the same in both texts, so the user reads the same
            // instruction to type.
            d["Limit manbasi - faqat mahalliy ma'lumot: serverga so'rov yuborilmadi. O'zgartirish: aiswitch set usage.source server"] = "Usage source is local data only: no request was sent to the server. To change: aiswitch set usage.source server";
            d["Endi ilova xizmat serverlariga so'rov yubormaydi: limitlar faqat shu kompyuterdagi ma'lumotdan olinadi (faol akkaunt uchun; nofaol akkauntlar limiti yangilanmaydi)."] = "The app no longer sends requests to the services: limits come only from data on this computer (for the active account; limits of inactive accounts are not updated).";
            d["Endi limitlar xizmat serveridan ham so'raladi - har akkauntning o'z login kaliti bilan. Kalit boshqa hech qayerga yuborilmaydi."] = "Limits are now also requested from the service's server - with each account's own login key. The key is not sent anywhere else.";
            d["Limit manbasi: faqat mahalliy ma'lumot - xizmat serverlariga so'rov yuborilmaydi."] = "Usage source: local data only - no requests are sent to the services.";
            d["Limit manbasi: server va mahalliy ma'lumot."] = "Usage source: server and local data.";
            d["Limitlarni serverdan ham tekshirish"] = "Also check limits on the server";
            d["Yoqiq: har akkaunt limiti o'z login kaliti bilan xizmat serveridan so'raladi (nofaol akkauntlar ham). O'chiq: faqat shu kompyuterdagi ma'lumot, serverga hech narsa yuborilmaydi."] = "On: each account's limit is requested from the service's server with its own login key (inactive accounts too). Off: only data on this computer, nothing is sent to a server.";
            // A paragraph this long is one key. Matching needs the exact sentence boundaries,
            // punctuation and apostrophes, so any change in the Uzbek text requires the same
            // change here.
            d["Avtomatik o'tish limit tugaganda akkauntni sizdan so'ramasdan almashtiradi. Ba'zi xizmatlarning foydalanish shartlari limitni chetlab o'tish uchun bir nechta akkaunt ishlatishni taqiqlaydi; oqibati (jumladan akkaunt cheklanishi) uchun javobgarlik sizda. Faqat o'zingizga tegishli va shunday ishlatishga ruxsat etilgan akkauntlar bilan yoqing."] = "Auto-switch changes the account without asking you when a limit is reached. Some services' terms of use prohibit using several accounts to get around usage limits; you are responsible for the consequences (including account restrictions). Turn it on only with accounts that are yours and that you are allowed to use this way.";
            d["AI Switch mustaqil dastur: Anthropic, OpenAI, GitHub, Microsoft yoki Google bilan bog'liq emas va ular tomonidan tasdiqlanmagan. Xizmat nomlari o'z egalarining tovar belgilaridir."] = "AI Switch is an independent program: it is not affiliated with or endorsed by Anthropic, OpenAI, GitHub, Microsoft or Google. Service names are trademarks of their respective owners.";
            d["AI limitlarini kuzatish va ish/shaxsiy akkauntlarni boshqarish. Boshlashdan oldin ilova nima qilishini ko'rib chiqing."] = "Usage limit monitor and manager for your work and personal AI accounts. Before you start, review what the app does.";
            d["Ilova nima qiladi"] = "What the app does";
            d["O'qiydi: Claude Code, Codex va Cursor login fayllari, GitHub CLI akkauntlari ro'yxati, limit yozuvlari (Codex sessiya jurnallari, Claude Desktop limit tarixi, VS Code'dagi Copilot keshi) va brauzer profillari nomlari."] = "Reads: Claude Code, Codex and Cursor sign-in files, the list of GitHub CLI accounts, usage records (Codex session logs, Claude Desktop limit history, the Copilot cache in VS Code) and the names of your browser profiles.";
            d["Yozadi: saqlangan login'lar shu kompyuterda, Windows himoyasi (DPAPI) bilan shifrlangan holda turadi. Akkaunt almashtirilganda login fayli almashtiriladi."] = "Writes: saved logins stay on this computer, encrypted with Windows protection (DPAPI). When you switch accounts, the login file is replaced.";
            d["Yubormaydi: login va foydalanish ma'lumotlari ishlab chiquvchiga ham, uchinchi tomonga ham yuborilmaydi; telemetriya yo'q. Login kaliti faqat o'zini bergan xizmatga boradi - pastdagi tanlov yoqilgan bo'lsa."] = "Does not send: logins and usage data are not sent to the developer or to any third party; there is no telemetry. A login key goes only to the service that issued it - and only if the option below is on.";
            d["Limit ma'lumoti"] = "Usage data";
            d["Yoqiq: har akkaunt limiti o'z login kaliti bilan xizmat serveridan so'raladi - aniqroq, nofaol akkauntlar ham ko'rinadi; xizmat shartlari bunday so'rovni cheklashi mumkin. O'chiq: faqat shu kompyuterdagi ma'lumot. Keyin Sozlamalarda o'zgartiriladi."] = "On: each account's limit is requested from the service's server with its own login key - more accurate, and inactive accounts are shown too; the service's terms may restrict such requests. Off: only data on this computer. You can change this later in Settings.";
            d["Davom etish bilan foydalanish shartlari va maxfiylik siyosatini qabul qilasiz."] = "By continuing you accept the terms of use and the privacy policy.";
            d["Roziman, davom etish"] = "Agree and continue";
            d["Shartlar"] = "Terms";
            d["Maxfiylik"] = "Privacy";
            d["Sozlash"] = "Setup";
            d["Quyida kompyuteringizda topilganlar. Hammasini keyin Sozlamalarda o'zgartirsa bo'ladi."] = "Here is what was found on your computer. You can change everything later in Settings.";
            d["Qo'shimcha"] = "Advanced";
            d["Claude Code: limit tugaganda avtomatik o'tish"] = "Claude Code: switch automatically when a limit is reached";
            d["Sukut bo'yicha o'chiq. Eng ko'p limiti qolgan akkauntga o'tadi"] = "Off by default. Switches to the account with the most limit left";
            d["Codex: limit tugaganda avtomatik o'tish"] = "Codex: switch automatically when a limit is reached";
            d["Sukut bo'yicha o'chiq. Keyin Codex'ni qayta ishga tushirasiz"] = "Off by default. Restart Codex afterwards";
            d["Ishni boshlash uchun bir martalik sozlash kerak. Ochish uchun shu yerni bosing."] = "A one-time setup is needed to get started. Click here to open it.";
            d["Yoqilsinmi?"] = "Turn it on?";
            d["Sozlashni boshlash"] = "Start setup";
            // The status fragments that follow start lowercase and mostly end without a full stop,
            // unlike the sentence keys. A fragment and a sentence with the same words would still
            // be separate keys.
            d["Kanal fayli qabul qilinmadi: {0}"] = "The channel file was not accepted: {0}";
            d["Yangi versiya chiqqan: {0}"] = "A new version is available: {0}";
            d["Ishlab chiquvchi xabari: {0}"] = "Message from the developer: {0}";
            d["kanal fayli bo'sh"] = "the channel file is empty";
            d["kanal fayli juda katta"] = "the channel file is too large";
            d["kanal fayli formati noto'g'ri"] = "the channel file has an invalid format";
            d["kanal fayli imzosi noto'g'ri"] = "the channel file signature is invalid";
            d["kanal fayli boshqa versiyada - ilovani yangilang"] = "the channel file uses a newer format - update the app";
            d["kanal fayli muddati o'tgan"] = "the channel file has expired";
            d["kanal fayli sanasi kelajakda"] = "the channel file is dated in the future";
            d["kanal fayli avval olingandan eski"] = "the channel file is older than the one already received";
            d["kanal manzili berilmagan"] = "no channel address is set";
            d["{0}: server so'rovi ishlab chiquvchi xabari bilan vaqtincha to'xtatilgan - limitlar mahalliy ma'lumotdan olinadi."] = "{0}: server requests are temporarily paused by a notice from the developer - limits come from local data.";
            d["Kanal (yangilanish va xizmat xabarlari): sozlanmagan - hech narsa yuklanmaydi."] = "Channel (update and service notices): not configured - nothing is downloaded.";
            d["Kanal (yangilanish va xizmat xabarlari): sozlamada o'chirilgan."] = "Channel (update and service notices): turned off in settings.";
            d["Kanal: qabul qilingan fayl yo'q - ichki standartlar ishlaydi."] = "Channel: no accepted file - built-in defaults are used.";
            // "#" is literal text before {0}. With 12 and "Jun 1" the English reads "Channel: file
            // #12, valid until Jun 1."
            d["Kanal: fayl #{0}, {1} gacha amal qiladi."] = "Channel: file #{0}, valid until {1}.";
            d["Oxirgi tekshiruv xatosi: {0}."] = "Last check error: {0}.";
            d["Yangilanish va xizmat xabarlarini tekshirish"] = "Check for update and service notices";
            d["Kuniga bir marta imzolangan kichik fayl yuklanadi: yangi versiya va xizmat o'zgarishlari haqida. So'rovda sizni tanitadigan hech narsa yo'q."] = "Once a day a small signed file is downloaded: about new versions and service changes. The request contains nothing that identifies you.";
            d["Huquqiy"] = "Legal";
            d["Foydalanish shartlari"] = "Terms of use";
            d["Foydalanish shartlarini ochish"] = "Open the terms of use";
            d["Maxfiylik siyosati"] = "Privacy policy";
            d["Maxfiylik siyosatini ochish"] = "Open the privacy policy";
            d["Ishlab chiquvchi xabari"] = "Message from the developer";
            d["Yoqish: aiswitch set channel.check on"] = "Turn it on: aiswitch set channel.check on";
            d["Ilova o'rnatilmagan - yangi versiya zip'ini saytdan yuklab oling."] = "The app is not installed - download the new version's zip from the website.";
            // "{1:0.0}" is a composite format item with a custom numeric format. In .NET, 12.34
            // renders as "12.3" and 3 renders as "3.0". The value keeps the same specifier, so
            // both languages show one decimal place.
            d["Yuklanmoqda: {0} ({1:0.0} MB)"] = "Downloading: {0} ({1:0.0} MB)";
            d["Xesh va imzo tekshirildi."] = "Hash and signature verified.";
            d["Ilova yopildi - uni Start menyusidan qayta oching."] = "The app was closed - open it again from the Start menu.";
            d["yangi versiya yo'q"] = "no new version";
            d["yangilanish faylini yuklab bo'lmadi: {0}"] = "could not download the update file: {0}";
            d["faqat https manzildan yuklanadi"] = "downloads are allowed only over https";
            d["yangilanish fayli kutilganidan katta"] = "the update file is larger than expected";
            d["yangilanish fayli buzilgan: hajmi mos emas"] = "the update file is damaged: size mismatch";
            d["yangilanish fayli buzilgan: xeshi mos emas"] = "the update file is damaged: hash mismatch";
            d["yangilanish fayli zip emas: {0}"] = "the update file is not a zip: {0}";
            // {0} takes the offending name in both languages. The next two keys follow the same
            // one-argument pattern.
            d["yangilanish faylida ruxsat etilmagan yo'l: {0}"] = "the update file contains a path that is not allowed: {0}";
            d["yangilanish faylida takrorlangan nom: {0}"] = "the update file contains a duplicate name: {0}";
            d["yangilanish fayli ochilganda juda katta"] = "the update file is too large when unpacked";
            d["yangilanish faylida {0} yo'q"] = "the update file does not contain {0}";
            d["{0}: ilova fayli emas"] = "{0}: not an application file";
            // Three indices: with "a.exe", "1", "2" the English reads "a.exe: version 1, the
            // channel says 2".
            d["{0}: versiyasi {1}, kanalda {2}"] = "{0}: version {1}, the channel says {2}";
            d["ilova o'rnatilmagan - yangi versiya zip'ini o'zingiz oching"] = "the app is not installed - unzip the new version yourself";
            d["Yangilandi: {0} {1}"] = "Updated: {0} {1}";
            d["oldingi versiya saqlanmagan"] = "no previous version is saved";
            d["Oldingi versiyaga qaytarildi: {0} {1}"] = "Rolled back to the previous version: {0} {1}";
            d["(kanalda yuklash fayli ko'rsatilmagan - saytdan yuklab oling)"] = "(the channel gives no download file - get it from the website)";
            d["Eng yangi versiya o'rnatilgan: {0}"] = "You have the latest version: {0}";
            d["yangi versiya nashriyot imzosisiz yoki imzosi ishonchsiz"] = "the new version has no publisher signature or the signature is not trusted";
            d["yangi versiyani boshqa nashriyot imzolagan: {0}"] = "the new version is signed by a different publisher: {0}";
            d["Nashriyot imzosi: ishonchli ({0})."] = "Publisher signature: trusted ({0}).";
            d["Nashriyot imzosi: yo'q (manbadan yig'ilgan yoki imzolanmagan nusxa)."] = "Publisher signature: none (built from source or an unsigned copy).";
            // "{1:X8}" prints an integer in upper-case hexadecimal, padded to eight digits. 255
            // renders as "000000FF", so the text reads "0x000000FF". The "0x" is literal.
            d["Nashriyot imzosi: bor, lekin ishonchsiz ({0}; kod 0x{1:X8})."] = "Publisher signature: present but not trusted ({0}; code 0x{1:X8}).";
            d["Yangi versiyani o'rnatish"] = "Install the new version";
            d["O'rnatish"] = "Install";
            d["Yuklab olinadi, xeshi va imzosi tekshiriladi, keyin ilova qayta ochiladi. Login'lar va sozlamalar o'zgarmaydi."] = "It is downloaded, its hash and signature are checked, then the app restarts. Sign-ins and settings stay as they are.";
            d["Yuklanmoqda va tekshirilmoqda..."] = "Downloading and verifying...";
            // Two indices come before the paragraph break. With "App" and "2" the first line reads
            // "Update App to version 2?".
            d["{0} {1} versiyasiga yangilansinmi?\n\nFayl yuklab olinadi, xeshi va imzosi tekshiriladi, keyin ilova qayta ochiladi. Saqlangan login'lar va sozlamalar o'zgarmaydi."] = "Update {0} to version {1}?\n\nThe file is downloaded, its hash and signature are checked, then the app restarts. Saved sign-ins and settings stay as they are.";
            d["Yangilab bo'lmadi"] = "Update failed";
            d["Bir martalik to'lov, umrbod litsenziya, 3 ta kompyuter"] = "Pay once, lifetime license, 3 computers";
            // The X groups are literal letters, not format items. The example key text is the same
            // in both languages.
            d["Masalan: aiswitch license set AISW-XXXXX-XXXXX-XXXXX-XXXXX"] = "Example: aiswitch license set AISW-XXXXX-XXXXX-XXXXX-XXXXX";
            d["Faollashtirildi: {0}."] = "Activated: {0}.";
            d["Masalan: aiswitch license release 3f2a9c1d (kodni aiswitch license devices ko'rsatadi)"] = "Example: aiswitch license release 3f2a9c1d (aiswitch license devices shows the code)";
            d["Qurilma topilmadi yoki kod noaniq: {0}"] = "Device not found or the code is ambiguous: {0}";
            d["Bo'shatildi: {0}. Endi: aiswitch license activate"] = "Released: {0}. Now run: aiswitch license activate";
            d["Bu qurilmadagi litsenziya olib tashlandi."] = "The license was removed from this device.";
            d["Birini bo'shating: aiswitch license release <kod>, keyin: aiswitch license activate"] = "Release one: aiswitch license release <code>, then: aiswitch license activate";
            d["oxirgi marta: {0}"] = "last used: {0}";
            d["(shu qurilma)"] = "(this device)";
            d["ruxsatnoma formati noto'g'ri"] = "the permit format is invalid";
            d["ruxsatnoma imzosi noto'g'ri"] = "the permit signature is invalid";
            d["ruxsatnoma boshqa versiyada - ilovani yangilang"] = "the permit is from another version - update the app";
            d["ruxsatnoma boshqa qurilma uchun berilgan"] = "the permit was issued for another device";
            d["ruxsatnoma sanasi kelajakda"] = "the permit date is in the future";
            d["kalit bekor qilingan"] = "the key has been revoked";
            d["Umrbod"] = "Lifetime";
            d["Litsenziya: bu yig'ishda tekshirilmaydi - hamma funksiya ochiq."] = "License: not checked in this build - all features are available.";
            d["Litsenziya: {0}"] = "License: {0}";
            d["Ruxsatnoma ishlamayapti: {0}."] = "The permit is not valid: {0}.";
            d["Kalit topilmadi yoki noto'g'ri."] = "The key was not found or is invalid.";
            d["Kalit allaqachon barcha ruxsat etilgan qurilmalarda faol."] = "The key is already active on all allowed devices.";
            d["Kalit bekor qilingan (pul qaytarilgan yoki bloklangan)."] = "The key has been revoked (refunded or blocked).";
            // The counts in this message, 3 times in 30 days, are only words. This table checks
            // nothing.
            d["Boshqa qurilmani bo'shatish chegarasiga yetildi (30 kunda 3 marta). Yordam uchun sotuvchiga yozing."] = "Device release limit reached (3 times per 30 days). Contact the seller for help.";
            d["Bu qurilma kalitda topilmadi."] = "This device is not registered for the key.";
            d["Juda ko'p urinish - birozdan keyin qayta urinib ko'ring."] = "Too many attempts - try again later.";
            d["Aktivatsiya serveri so'rovni rad etdi."] = "The activation server rejected the request.";
            d["Aktivatsiya serveri manzili berilmagan."] = "No activation server is configured.";
            d["server javobi tanilmadi"] = "the server response was not recognized";
            d["Aktivatsiya serveriga ulanib bo'lmadi: {0}"] = "Could not reach the activation server: {0}";
            d["manzil yaroqsiz"] = "invalid address";
            d["Kalit kiritilmagan: aiswitch license set <kalit>"] = "No key entered: aiswitch license set <key>";
            d["Kalit formati noto'g'ri (AISW-XXXXX-XXXXX-XXXXX-XXXXX)."] = "The key format is wrong (AISW-XXXXX-XXXXX-XXXXX-XXXXX).";
            d["Litsenziya"] = "License";
            d["Kalit kiritish"] = "Enter key";
            d["Litsenziya kalitini kiritish"] = "Enter the license key";
            d["Bu kompyuterni bo'shatish"] = "Release this computer";
            d["Kalit 3 ta kompyuterda ishlaydi. Bo'shatilgan o'rinni boshqa kompyuter egallashi mumkin."] = "A key works on 3 computers. A released seat can be used by another computer.";
            d["Bo'shatish"] = "Release";
            d["Litsenziya sotib olish"] = "Buy a license";
            d["Aktivatsiya serveri bilan bog'lanilmoqda..."] = "Contacting the activation server...";
            d["Kalitni almashtirish"] = "Change key";
            d["Litsenziya kaliti"] = "License key";
            d["Xariddan keyin emailga kelgan kalitni kiriting (AISW-XXXXX-...). Kalit, shu kompyuterning kodi (xesh) va nomi aktivatsiya serveriga yuboriladi."] = "Enter the key from your purchase email (AISW-XXXXX-...). The key, this computer's code (a hash) and its name are sent to the activation server.";
            d["Kalit formati noto'g'ri. Masalan: AISW-XXXXX-XXXXX-XXXXX-XXXXX"] = "The key format is wrong. Example: AISW-XXXXX-XXXXX-XXXXX-XXXXX";
            d["Litsenziya faollashtirildi"] = "License activated";
            d["Faollashtirib bo'lmadi"] = "Could not activate";
            // Four indices and two blank lines. {2} sits inside escaped quotes. With "E", "F",
            // "PC", "Mon" the last paragraph reads: Release "PC" (last used: Mon) and activate
            // this computer instead?
            d["{0}\n\n{1}\n\n\"{2}\" qurilmasini (oxirgi marta: {3}) bo'shatib, shu kompyuterni faollashtirilsinmi? Bo'shatish 30 kunda 3 martagacha."] = "{0}\n\n{1}\n\nRelease \"{2}\" (last used: {3}) and activate this computer instead? Up to 3 releases per 30 days.";
            d["Litsenziya shu kompyuterdan olib tashlansinmi? Qurilma o'rni bo'shaydi va kalitni boshqa kompyuterda ishlatish mumkin. Saqlangan login'lar o'chirilmaydi."] = "Remove the license from this computer? Its seat is freed and the key can be used on another computer. Saved logins are not deleted.";
            d["Litsenziya olib tashlandi"] = "License removed";
            // The server error fills {0} on the first line. The question after the blank line is
            // fixed text.
            d["Server bilan bog'lanib bo'lmadi: {0}\n\nLitsenziya faqat shu kompyuterdan o'chirilsinmi? Qurilma o'rni serverda band qoladi (boshqa qurilmadan bo'shatish mumkin)."] = "Could not reach the server: {0}\n\nRemove the license from this computer only? The seat stays taken on the server (it can be released from another device).";
            d["Bu kompyuter boshqa qurilmadan bo'shatilgan - qayta faollashtirish: aiswitch license activate."] = "This computer was released from another device - to activate it again: aiswitch license activate.";
            d["Bu kompyuter boshqa qurilmadan bo'shatilgan."] = "This computer was released from another device.";
            d["Kontekstlar yo'q. Masalan: aiswitch context add work --claude A --codex W --git-email jane@work.example"] = "No contexts yet. Example: aiswitch context add work --claude A --codex W --git-email jane@work.example";
            d["Masalan: aiswitch context add work --claude A --codex W --gh octo-work --git-name \"Jane Roe\" --git-email jane@work.example"] = "Example: aiswitch context add work --claude A --codex W --gh octo-work --git-name \"Jane Roe\" --git-email jane@work.example";
            // The two spaces between the items are kept in the value.
            d["Kontekst saqlandi: {0}  {1}"] = "Context saved: {0}  {1}";
            d["Masalan: aiswitch context use work"] = "Example: aiswitch context use work";
            d["Masalan: aiswitch context bind work D:\\work"] = "Example: aiswitch context bind work D:\\work";
            // The arrow is ASCII "->". With "work" and "D:\w" the English reads "Bound: work ->
            // D:\w (git repositories in this folder use this context's author)".
            d["Bog'landi: {0} -> {1} (shu papkadagi git repolarda muallif - shu kontekstniki)"] = "Bound: {0} -> {1} (git repositories in this folder use this context's author)";
            d["Masalan: aiswitch context unbind work D:\\work"] = "Example: aiswitch context unbind work D:\\work";
            d["Bog'lanish olib tashlandi: {0}"] = "Binding removed: {0}";
            d["Masalan: aiswitch context remove work"] = "Example: aiswitch context remove work";
            d["O'chirildi: {0} (akkauntlar va login'larga tegilmadi)"] = "Removed: {0} (accounts and logins were not touched)";
            d["contexts.json ilovaning yangiroq versiyasida yozilgan - ilovani yangilang."] = "contexts.json was written by a newer version of the app - update the app.";
            d["Kontekst nomi: lotin harf, raqam, _ . - (32 belgigacha), masalan: work"] = "Context name: Latin letters, digits, _ . - (up to 32 characters), for example: work";
            d["GitHub foydalanuvchi nomi noto'g'ri: {0}"] = "Invalid GitHub user name: {0}";
            d["Email noto'g'ri: {0}"] = "Invalid email: {0}";
            // The 100-character limit is only words in the message.
            d["Git ismida qo'shtirnoq, teskari chiziq va boshqaruv belgilari bo'lmasin (100 belgigacha)."] = "The git name must not contain quotes, backslashes or control characters (up to 100 characters).";
            d["Claude akkaunti saqlanmagan: {0}"] = "Claude account is not saved: {0}";
            d["Codex akkaunti saqlanmagan: {0}"] = "Codex account is not saved: {0}";
            d["Kontekstda kamida bitta narsa bo'lsin: --claude, --codex, --gh, --git-name yoki --git-email."] = "A context needs at least one of: --claude, --codex, --gh, --git-name or --git-email.";
            d["Kontekst topilmadi: {0}"] = "Context not found: {0}";
            d["GitHub CLI: {0}"] = "GitHub CLI: {0}";
            d["git: {0}"] = "git: {0}";
            d["allaqachon faol"] = "already active";
            d["Papkaga bog'lash git muallifi uchun: avval --git-name va --git-email bering."] = "Folder binding is for the git author: set --git-name and --git-email first.";
            d["Papka topilmadi: {0}"] = "Folder not found: {0}";
            d["Papka nomida ruxsat etilmagan belgi bor: {0}"] = "The folder name contains a character that is not allowed: {0}";
            d["Bu papka \"{0}\" kontekstiga bog'langan."] = "This folder is already bound to the \"{0}\" context.";
            d["Bu papka kontekstga bog'lanmagan: {0}"] = "This folder is not bound to the context: {0}";
            d["sinov muhitida global git sozlamasiga tegilmaydi (GIT_CONFIG_GLOBAL berilmagan)"] = "the global git config is not touched in the test environment (GIT_CONFIG_GLOBAL is not set)";
            d["git topilmadi"] = "git not found";
            d["gh topilmadi (GitHub CLI o'rnatilmagan)"] = "gh not found (GitHub CLI is not installed)";
            d["javob bermadi"] = "did not respond";
            // With 1 as the argument, the English reads "exit code 1".
            d["chiqish kodi {0}"] = "exit code {0}";
            d["papkalar: {0}"] = "folders: {0}";
            d["Kontekst: {0}"] = "Context: {0}";
            d["Kontekstni almashtirib bo'lmadi"] = "Could not switch the context";
            d["Sotib olish: {0}"] = "Buy: {0}";
            d["litsenziya kerak - aiswitch license set <kalit>"] = "license required - aiswitch license set <key>";
            d["Litsenziya kerak: Sozlamalar → Litsenziya yoki aiswitch license set <kalit>."] = "A license is required: Settings → License or aiswitch license set <key>.";
            d["Litsenziya yo'q: ilova litsenziya kaliti bilan ishlaydi - aiswitch license set <kalit>."] = "No license: the app works with a license key - aiswitch license set <key>.";
            d["AI Switch - litsenziya"] = "AI Switch - license";
            d["Litsenziyani faollashtirish"] = "Activate your license";
            d["AI Switch litsenziya kaliti bilan ishlaydi. Xariddan keyin emailga kelgan kalitni kiriting (AISW-XXXXX-...)."] = "AI Switch works with a license key. Enter the key you received by email after purchase (AISW-XXXXX-...).";
            d["Bir martalik to'lov, umrbod litsenziya, 3 ta kompyuter. Xariddan keyin 14 kun ichida pul sababsiz qaytariladi."] = "One-time payment, lifetime license, 3 computers. Full refund within 14 days of purchase, no questions asked.";
            d["Faollashtirishda kalit, shu kompyuterning kodi (xesh) va nomi aktivatsiya serveriga yuboriladi. Keyin internet shart emas."] = "Activation sends the key, this computer's code (a hash) and its name to the activation server. After that no internet is needed.";
            d["Faollashtirish"] = "Activate";
            d["Sotib olish"] = "Buy";
            d["Litsenziya yo'q"] = "No license";
            d["Litsenziya kaliti kerak. Kiritish uchun shu yerni bosing."] = "A license key is required. Click here to enter it.";
            d["Litsenziya ishlamayapti"] = "The license is not valid";
            d["Kalit kiritish uchun shu yerni bosing."] = "Click here to enter a key.";
            // "1-3" here uses an ASCII hyphen. The later threshold texts "1–3" use an en dash, so
            // those keys are different strings even where the meaning overlaps.
            d["Chegaralar: 1-3 ta son, har biri 50 dan 100 gacha, masalan: 80,90"] = "Thresholds: 1-3 numbers, each from 50 to 100, for example: 80,90";
            // The time pattern letters change from "BB:DD" to "HH:MM". These are plain text, not
            // format items. The word "off" is the same in both.
            d["Sokin soatlar: BB:DD-BB:DD, masalan 22:00-08:00 (o'chirish: off)"] = "Quiet hours: HH:MM-HH:MM, for example 22:00-08:00 (off to disable)";
            d["Manzil shifrlab saqlandi. Sinash: aiswitch alerts test"] = "The URL is stored encrypted. Test it: aiswitch alerts test";
            d["Yuborilmadi: {0}"] = "Not sent: {0}";
            d["Sinov xabari yuborildi."] = "Test message sent.";
            d["hozir sokin"] = "quiet now";
            d["Manzil noto'g'ri."] = "Invalid URL.";
            d["Faqat https:// manzil (sinov uchun - shu kompyuterdagi http://127.0.0.1)."] = "Only https:// URLs (for testing - http://127.0.0.1 on this computer).";
            d["AI_SWITCH_OFFLINE: yuborilmadi"] = "AI_SWITCH_OFFLINE: not sent";
            d["Webhook manzili kiritilmagan."] = "No webhook URL is set.";
            d["Sinov xabari"] = "Test message";
            d["Ogohlantirishlar shu kanalga keladi."] = "Alerts will arrive in this channel.";
            // No percent sign appears in either text. With 90 as the argument, the English reads
            // "When the limit reaches 90".
            d["Limit {0} ga yetganda"] = "When the limit reaches {0}";
            d["Ogohlantirish chegaralari"] = "Alert thresholds";
            d["Ogohlantirish chegaralarini o'zgartirish"] = "Change alert thresholds";
            d["Sokin soatlar"] = "Quiet hours";
            d["Sokin soatlarni o'zgartirish"] = "Change quiet hours";
            d["Webhook: Slack, Discord yoki ntfy"] = "Webhook: Slack, Discord or ntfy";
            d["Webhook manzilini o'zgartirish"] = "Change the webhook URL";
            d["Webhook manziliga sinov xabarini yuboradi"] = "Sends a test message to the webhook URL";
            d["Yuborish"] = "Send";
            d["Webhook manziliga sinov xabarini yuborish"] = "Send a test message to the webhook URL";
            d["O'chiq. Masalan 22:00-08:00: bu vaqtda bildirishnoma ham, webhook ham yuborilmaydi"] = "Off. For example 22:00-08:00: no notifications and no webhook messages during that time";
            d["{0}: bu vaqtda bildirishnoma ham, webhook ham yuborilmaydi"] = "{0}: no notifications and no webhook messages during that time";
            d["Ogohlantirishlar telefon yoki jamoa kanaliga ham keladi. Faqat xizmat, akkaunt nomi, foiz va vaqt yuboriladi"] = "Alerts also go to your phone or team channel. Only the service, account name, percentage and time are sent";
            // Two indices separated by an em dash. With "x" and "y" the English reads "x (y) — the
            // URL is stored encrypted".
            d["{0} ({1}) — manzil shifrlab saqlangan"] = "{0} ({1}) — the URL is stored encrypted";
            d["1–3 ta chegara, 50% dan 100% gacha"] = "1–3 thresholds, from 50% to 100%";
            d["1–3 ta son, har biri 50 dan 100 gacha, vergul bilan. Masalan: 80,90 yoki 70,90,95."] = "1–3 numbers, each from 50 to 100, separated by commas. For example: 80,90 or 70,90,95.";
            d["Bu vaqtda bildirishnoma ham, webhook ham yuborilmaydi. Masalan: 22:00-08:00. Bo'sh qoldirsangiz - o'chiq."] = "No notifications and no webhook messages during this time. For example: 22:00-08:00. Leave empty to turn off.";
            d["Webhook manzili"] = "Webhook URL";
            d["Slack yoki Discord webhook manzili, yoki ntfy mavzusi (https://ntfy.sh/mavzu). Manzil shifrlab saqlanadi; unga faqat xizmat, akkaunt nomi, foiz va vaqt yuboriladi. Bo'sh qoldirsangiz - o'chiriladi."] = "A Slack or Discord webhook URL, or an ntfy topic (https://ntfy.sh/topic). The URL is stored encrypted; only the service, account name, percentage and time are sent to it. Leave empty to remove it.";
            d["--days: 7 yoki 30"] = "--days: 7 or 30";
            d["Hali tarix yo'q: limitlar kuzatila boshlagach tahlil shu yerda chiqadi."] = "No history yet: analytics will appear here once limits are being tracked.";
            d["Tahlil: oxirgi {0} kun"] = "Analytics: last {0} days";
            // With 40 and 85 the English reads "5-hour: average 40%, peak 85%".
            d["5 soatlik: o'rtacha {0}%, eng yuqori {1}%"] = "5-hour: average {0}%, peak {1}%";
            d["Haftalik eng yuqori (4 hafta): {0}"] = "Weekly peak (4 weeks): {0}";
            d["Limitda: {0} · limitga urilish: {1}"] = "At limit: {0} · limit hits: {1}";
            d["Tavsiya: {0}"] = "Advice: {0}";
            d["Eng faol vaqtlar: {0}"] = "Busiest times: {0}";
            d["Obunalar, oyiga: {0}"] = "Subscriptions, per month: {0}";
            d["Obunalar hali kiritilmagan. Masalan: aiswitch sub add claude 100 USD --renews 2026-12-15"] = "No subscriptions yet. For example: aiswitch sub add claude 100 USD --renews 2026-12-15";
            d["Obunalar:"] = "Subscriptions:";
            d["Oylik jami: {0}"] = "Monthly total: {0}";
            d["Masalan: aiswitch sub add claude 100 USD --plan Pro --renews 2026-12-15 [--yearly]"] = "For example: aiswitch sub add claude 100 USD --plan Pro --renews 2026-12-15 [--yearly]";
            d["Narx musbat son bo'lsin, masalan: 20, 19.99 yoki 250000"] = "The price must be a positive number, for example: 20, 19.99 or 250000";
            d["Sana: YYYY-MM-DD, masalan 2026-12-15"] = "Date: YYYY-MM-DD, for example 2026-12-15";
            d["Qo'shildi: {0} - {1} ({2})"] = "Added: {0} - {1} ({2})";
            d["Masalan: aiswitch sub remove a1b2c3"] = "For example: aiswitch sub remove a1b2c3";
            d["Obuna topilmadi: {0}"] = "Subscription not found: {0}";
            d["Bu xizmat uchun tarif tavsiyasi yo'q"] = "No plan advice for this service";
            d["Tavsiya uchun kamida 1 haftalik tarix kerak"] = "Advice needs at least 1 week of history";
            d["Jamoa tarifi: limitlarni tashkilot boshqaradi"] = "Team plan: limits are managed by your organization";
            d["Tarif aniqlanmadi - tavsiya yo'q"] = "Plan not detected - no advice";
            d["Bepul tarif: muntazam ishlatsangiz {0} tarifi kerak bo'ladi (taxminiy)"] = "Free plan: for regular use you will need {0} (estimate)";
            d["Eng yuqori tarif va limit yetmayapti: ikkinchi akkaunt yordam beradi"] = "Top plan and still not enough: a second account will help";
            // With 3 as the argument, the English reads "you hit the limit 3 times in 4 weeks".
            // The count of weeks is fixed text.
            d["4 haftada limitga {0} marta urildingiz"] = "you hit the limit {0} times in 4 weeks";
            d["limitda {0} o'tdi"] = "{0} spent at the limit";
            d["haftalik limit o'rtacha {0}% gacha to'ladi"] = "the weekly limit filled up to {0}% on average";
            d["{0}: {1} tarifi yetishi mumkin (taxminiy)"] = "{0}: {1} should be enough (estimate)";
            d["Haftalik eng yuqori sarf {0}%: {1} tarifi ham yetishi mumkin (taxminiy)"] = "Weekly peak usage {0}%: {1} may be enough too (estimate)";
            d["Hozirgi tarif sarfingizga mos"] = "Your current plan fits your usage";
            // "{0} soat" and the earlier "{0} s" both map to "{0} h". "{0} soat {1} daq" and "{0}
            // s {1} daq" both map to "{0} h {1} min". The values repeat while the keys differ.
            d["{0} soat"] = "{0} h";
            d["{0} soat {1} daq"] = "{0} h {1} min";
            d["{0}: obuna {1} yangilanadi"] = "{0}: subscription renews on {1}";
            d["Xizmat nomini yozing (40 belgigacha), masalan: claude"] = "Enter the service name (up to 40 characters), for example: claude";
            d["Tarif nomi 40 belgigacha bo'lsin"] = "The plan name must be up to 40 characters";
            d["Valyuta 3 ta lotin harf bo'lsin, masalan: USD, EUR, UZS"] = "The currency must be 3 Latin letters, for example: USD, EUR, UZS";
            d["yil"] = "year";
            d["keyingi: {0}"] = "next: {0}";
            d["Faollik: soat va hafta kuni bo'yicha"] = "Activity by hour and day of week";
            d["Rang - 5 soatlik limit sarfi (shu soatda qancha foiz ishlatilgan)"] = "Color - 5-hour limit usage (how many percent were used in that hour)";
            d["Bu davrda sarf yo'q"] = "No usage in this period";
            d["Faollik"] = "Activity";
            d["soat va hafta kuni bo'yicha"] = "by hour and day of week";
            d["Hali tarix yo'q. Limitlar kuzatila boshlagach, tahlil shu yerda ko'rinadi."] = "No history yet. Once limits are being tracked, analytics will appear here.";
            d["Obunalar"] = "Subscriptions";
            d["Obuna qo'shish"] = "Add subscription";
            // With 3 the English reads "... you get a reminder 3 days before".
            d["Narx va keyingi to'lov sanasi: oylik jami hisoblanadi, {0} kun oldin eslatiladi"] = "Price and next payment date: the monthly total is calculated and you get a reminder {0} days before";
            d["O'chirish"] = "Remove";
            d["{0} obunasini o'chirish"] = "Remove the {0} subscription";
            d["Oyiga jami: {0}"] = "Total per month: {0}";
            d["Keyingi to'lov: {0} - {1}"] = "Next payment: {0} - {1}";
            d["Xizmat (claude, codex, copilot, cursor yoki boshqa nom)"] = "Service (claude, codex, copilot, cursor or another name)";
            d["Tarif (ixtiyoriy)"] = "Plan (optional)";
            d["Narx, masalan 20 yoki 19.99"] = "Price, for example 20 or 19.99";
            d["Valyuta: USD, EUR, UZS ..."] = "Currency: USD, EUR, UZS ...";
            d["Keyingi to'lov sanasi (YYYY-MM-DD, ixtiyoriy)"] = "Next payment date (YYYY-MM-DD, optional)";
            d["Yillik"] = "Yearly";
            d["Tahlil"] = "Analytics";
            // The parenthesised second sentence is part of the key and is translated as part of
            // the same value.
            d["{0} obunasi ro'yxatdan o'chirilsinmi? (Obunaning o'ziga tegilmaydi.)"] = "Remove the {0} subscription from the list? (The subscription itself is not affected.)";
            d["Obuna yangilanishidan oldin"] = "Before a subscription renews";
            d["Tahlil bo'limidagi obunalar: {0} kun oldin eslatadi"] = "Subscriptions from the Analytics section: a reminder {0} days before";
            d["Masalan: aiswitch context isolate work  (o'chirish: aiswitch context isolate work off)"] = "Example: aiswitch context isolate work  (to turn off: aiswitch context isolate work off)";
            d["Masalan: aiswitch context shell work"] = "Example: aiswitch context shell work";
            // The pipe character and the command after it are literal and unchanged.
            d["Masalan: aiswitch context env work | Invoke-Expression"] = "Example: aiswitch context env work | Invoke-Expression";
            d["Avval alohida oynani o'chiring: aiswitch context isolate {0} off"] = "Turn off the separate window first: aiswitch context isolate {0} off";
            d["{0} - alohida oynada (aiswitch context shell {1})"] = "{0} - in its own window (aiswitch context shell {1})";
            d["Bu terminal kontekstning alohida oynasi - bu yerda akkaunt almashtirilmaydi. Asosiy terminal yoki AI Switch oynasidan foydalaning."] = "This terminal is a context's separate window - accounts are not switched here. Use your main terminal or the AI Switch window.";
            // {1} appears twice in key and value. An index may repeat, and both uses take the same
            // argument. With "A" and "work" the English reads "Account A is running in the
            // separate window of context 'work'. First: aiswitch context isolate work off".
            d["{0} akkaunti '{1}' kontekstining alohida oynasida ishlayapti. Avval: aiswitch context isolate {1} off"] = "Account {0} is running in the separate window of context '{1}'. First: aiswitch context isolate {1} off";
            d["Alohida oyna allaqachon yoqilgan: {0}"] = "Separate window is already on: {0}";
            d["Alohida oyna yoqilmagan: {0}"] = "Separate window is not on: {0}";
            d["Alohida oyna uchun kontekstda Claude yoki Codex akkaunti bo'lsin (--claude / --codex)."] = "A separate window needs a Claude or Codex account in the context (--claude / --codex).";
            d["Codex login'i fayl emas, kalitlar omborida yoki xotirada (cli_auth_credentials_store) - alohida oyna faqat file rejimida ishlaydi."] = "The Codex sign-in is kept in the keyring or in memory, not in a file (cli_auth_credentials_store) - a separate window works only in file mode.";
            d["Terminal: aiswitch context shell {0}"] = "Terminal: aiswitch context shell {0}";
            d["token olinmadi"] = "could not get a token";
            d["PowerShell topilmadi"] = "PowerShell not found";
            d["Terminal ochildi: {0}"] = "Terminal opened: {0}";
            d["alohida oyna"] = "separate window";
            d["{0} oynasida"] = "in {0} window";
            d["Terminal: {0}"] = "Terminal: {0}";
            d["Terminalni ochib bo'lmadi"] = "Could not open the terminal";
            d["O'tish uchun boshqa akkaunt yo'q (qolganlari alohida oynada)."] = "No other account to switch to (the rest are in separate windows).";
            // "<nom>" becomes "<name>" inside the example command. {0} is used once on both sides.
            d["{0} hozir asosiy login'da faol. Avval boshqa akkauntga o'ting (aiswitch use <nom>), keyin alohida oynaga o'tkazing."] = "{0} is active in the main sign-in. Switch to another account first (aiswitch use <name>), then move it to a separate window.";
            d["Claude Code: {0} login'i alohida papkaga yozildi"] = "Claude Code: {0} sign-in written to its own folder";
            d["Claude Code: {0} login'i profilga qaytarildi"] = "Claude Code: {0} sign-in returned to its profile";
            d["{0} hozir asosiy login'da faol. Avval boshqa akkauntga o'ting (aiswitch use codex <nom>), keyin alohida oynaga o'tkazing."] = "{0} is active in the main sign-in. Switch to another account first (aiswitch use codex <name>), then move it to a separate window.";
            d["Codex: {0} login'i alohida papkaga yozildi"] = "Codex: {0} sign-in written to its own folder";
            d["Codex: {0} login'i profilga qaytarildi"] = "Codex: {0} sign-in returned to its profile";
            d["'{0}' oynasida Claude login'i yo'q ({1})."] = "The '{0}' window has no Claude sign-in ({1}).";
            // {0} appears twice, so one argument fills both commands. With "work" the English
            // reads "Turn it on again: aiswitch context isolate work off, then aiswitch context
            // isolate work".
            d["Qayta yoqish: aiswitch context isolate {0} off, keyin aiswitch context isolate {0}"] = "Turn it on again: aiswitch context isolate {0} off, then aiswitch context isolate {0}";
            d["'{0}' oynasida Codex login'i yo'q ({1})."] = "The '{0}' window has no Codex sign-in ({1}).";
            d["Alohida oynalar: {0}"] = "Separate windows: {0}";
            // The variable name with "=1" and the second variable name are kept exactly as
            // written. Only the explanation is translated.
            d["CLAUDE_CODE_SUBPROCESS_ENV_SCRUB=1: Claude Code status line'ga CLAUDE_CONFIG_DIR ni bermaydi - alohida oynada limit asosiy akkauntniki bo'lib ko'rinishi mumkin."] = "CLAUDE_CODE_SUBPROCESS_ENV_SCRUB=1: Claude Code does not pass CLAUDE_CONFIG_DIR to the status line - in a separate window the limit may show the main account's.";
            d["Alohida oynadan foydalansangiz, bu o'zgaruvchini olib tashlang."] = "If you use separate windows, remove this variable.";
            d["gh va Copilot CLI"] = "gh and Copilot CLI";
            d["Almashtirish gh va Copilot CLI uchun. VS Code ichidagi Copilot o'z GitHub login'idan foydalanadi."] = "The switch applies to gh and Copilot CLI. Copilot inside VS Code uses its own GitHub sign-in.";
            d["Copilot akkauntini almashtirish uchun GitHub CLI (gh) kerak: gh auth login bilan akkauntlarni qo'shing."] = "Switching Copilot accounts requires GitHub CLI (gh): add accounts with gh auth login.";
            d["Ikkinchi GitHub akkaunti yo'q: gh auth login bilan qo'shing."] = "No second GitHub account: add one with gh auth login.";
            d["Copilot akkauntlari GitHub CLI'dan olinadi: gh auth login"] = "Copilot accounts come from GitHub CLI: gh auth login";
            d["Copilot akkauntini GitHub CLI'da olib tashlang: gh auth logout --user <nom>"] = "Remove the Copilot account in GitHub CLI: gh auth logout --user <name>";
            d["Cursor: login o'qilmadi - {0}"] = "Cursor: could not read sign-in - {0}";
            d["Cursor: login topilmadi (Cursor'ga kiring)"] = "Cursor: no sign-in found (sign in to Cursor)";
            d["Cursor akkaunti faqat ko'rish uchun - uni Cursor'ning o'zida almashtiring."] = "The Cursor account is view-only - switch it in Cursor itself.";
            d["Cursor akkaunti faqat ko'rish uchun."] = "The Cursor account is view-only.";
            d["Cursor akkaunti Cursor'ning o'zida qo'shiladi."] = "Cursor accounts are added in Cursor itself.";
            d["Microsoft Store'dan o'rnatilgan"] = "installed from Microsoft Store";
            d["AI Switch Microsoft Store orqali o'rnatilgan: uni Windows o'zi yangilaydi va o'chiradi (Sozlamalar -> Ilovalar)."] = "AI Switch was installed from Microsoft Store: Windows updates and uninstalls it (Settings -> Apps).";
            d["Yangilanishlarni Microsoft Store o'zi o'rnatadi."] = "Microsoft Store installs updates automatically.";
            d["Windows bilan ishga tushish Windows sozlamalarida o'chirilgan. Yoqish: Sozlamalar -> Ilovalar -> Ishga tushirish -> AI Switch."] = "Start with Windows is turned off in Windows settings. To turn it on: Settings -> Apps -> Startup -> AI Switch.";
            d["Windows bilan ishga tushishni administrator yoki tizim siyosati taqiqlagan."] = "Start with Windows is blocked by your administrator or a system policy.";
            d["Windows javob bermadi."] = "Windows did not respond.";
            // This is the last of the 951 pairs. An entry added after it still lands in the same
            // table, because every pair goes into the same local dictionary before it is returned.
            d["Imzo: Microsoft Store paketi imzosi (exe'lar alohida imzolanmaydi)."] = "Signature: Microsoft Store package signature (the exe files are not signed separately).";
            // The filled instance goes straight to the caller with no copy kept, and its type is
            // the mutable Dictionary. The caller owns it from here.
            return d;
        }
    }
}
