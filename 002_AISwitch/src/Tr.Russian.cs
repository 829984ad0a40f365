/*
 * Builds the Russian half of the interface's translation table. Each key is the exact Uzbek source
 * text of a label, tooltip, notification, dialog or console message, and each value is its Russian
 * rendering. Ru allocates a fresh Dictionary on every call, fills it with one indexer assignment
 * per string and returns it, so no state is kept or shared between calls. Keys use the default
 * comparer, which is ordinal and case-sensitive, so an entry is found only when the source text
 * matches character for character, including spaces, punctuation, escape sequences and
 * placeholders. Composite-format slots such as {0}, and format specifiers inside braces, are
 * carried into the values so the same arguments can be formatted into either language.
 */
using System.Collections.Generic;

namespace AISwitch
{
    internal static partial class Tr
    {
        /// <summary>
        /// Takes no input, reads no shared state and touches nothing outside the dictionary it
        /// creates. Every call repeats all 951 assignments below, plus the internal resizes of a
        /// dictionary built without a capacity. Two calls therefore return two independent tables
        /// with equal contents.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, string> Ru()
        {
            // Under the default string comparer 'Faol' and 'faol' are separate keys, and so are
            // 'Model' and 'model'. Every entry uses the indexer rather than Add. A key written a
            // second time therefore silently replaces the earlier value, with the later assignment
            // winning, instead of throwing ArgumentException. Search for an existing key before
            // inserting a new one.
            var d = new System.Collections.Generic.Dictionary<string, string>();
            // The trailing space after the colon belongs to both key and value. The prefix is
            // followed directly by other text, so the Russian 'Ошибка: ' keeps the gap. A key
            // without the space would not match the source string, and a value without it would
            // run the two parts together.
            d["Xato: "] = "Ошибка: ";
            d["Oynani yopish uchun Enter bosing"] = "Нажмите Enter, чтобы закрыть окно";
            // Same prefix pattern as the error prefix: both texts end in colon plus space, and the
            // space must stay on both sides.
            d["Ogohlantirish: "] = "Внимание: ";
            // The command 'aiswitch use B' is copied unchanged into the value because it is text
            // the user types back into a terminal. A translated command word would no longer be a
            // command, so only the surrounding prose is translated.
            d["Akkaunt nomini yozing, masalan: aiswitch use B"] = "Укажите имя аккаунта, например: aiswitch use B";
            // {0} is a composite-format slot. If this text is passed to string.Format with one
            // argument, the Russian value may use only index 0. A value citing {1} would throw
            // FormatException, and a value omitting {0} would silently drop the name. With {0} =
            // 'B' the value formats to 'Удалено: B (текущий вход не затронут)'.
            d["O'chirildi: {0} (hozirgi login'ga tegilmadi)"] = "Удалено: {0} (текущий вход не затронут)";
            d["Codex: limit hodisasi yozildi"] = "Codex: событие лимита записано";
            d["Codex: limit tugamagan"] = "Codex: лимит не исчерпан";
            // The unrecognised word arrives in {0}, which follows a colon in both languages. Any
            // argument therefore reads correctly without grammatical agreement.
            d["Noma'lum buyruq: {0}"] = "Неизвестная команда: {0}";
            // These headings end in a colon because a listing follows them. The services label
            // also keeps a trailing space after its colon in both texts.
            d["Veb akkauntlar:"] = "Веб-аккаунты:";
            d["hali yo'q"] = "пока нет";
            d["Brauzer profillari:"] = "Профили браузера:";
            d["Xizmatlar: "] = "Сервисы: ";
            // This key starts with a space because it is a fragment joined after other text. The
            // value ' или полный адрес' keeps the same leading space, so the joined sentence stays
            // spaced in both languages.
            d[" yoki to'liq manzil"] = " или полный адрес";
            // Each backslash-quote pair in the literal is a plain double quote at run time. The
            // quoted browser-and-profile argument contains a space ('Profile 2'), and it only
            // stays one command-line argument while the quotes are kept, so the value preserves
            // them exactly.
            d["Masalan: aiswitch web add chatgpt \"chrome:Profile 2\""] = "Например: aiswitch web add chatgpt \"chrome:Profile 2\"";
            // {0} occurs twice in both texts, and composite formatting puts the same argument into
            // every occurrence. With {0} = 'chatgpt' the value becomes 'Добавлено: chatgpt.
            // Открыть: aiswitch web open chatgpt'.
            d["Qo'shildi: {0}. Ochish: aiswitch web open {0}"] = "Добавлено: {0}. Открыть: aiswitch web open {0}";
            d["Masalan: aiswitch web open chatgpt"] = "Например: aiswitch web open chatgpt";
            d["Masalan: aiswitch web remove chatgpt"] = "Например: aiswitch web remove chatgpt";
            d["O'chirildi: {0}"] = "Удалено: {0}";
            // 'autoSwitch.claude' and 'on' are literal tokens of the command and stay in Latin
            // letters. Only 'Masalan' becomes 'Например'.
            d["Masalan: aiswitch set autoSwitch.claude on"] = "Например: aiswitch set autoSwitch.claude on";
            // Two slots: {0} is the rejected setting and {1} the list of valid ones. The word
            // 'language' after {1} is a setting name appended to that list, not prose, so it is
            // left untranslated in the value.
            d["Noma'lum sozlama: {0}. Mavjud: {1}, language"] = "Неизвестная настройка: {0}. Доступны: {1}, language";
            // Russian needs no particle after the slot, so the value places the adjective straight
            // after {0}. The index stays 0.
            d["{0} allaqachon faol."] = "{0} уже активен.";
            d["Keyingi qadam:"] = "Дальше:";
            d["Hech qanday AI vositasi topilmadi."] = "AI-инструменты не найдены.";
            d["xato"] = "ошибка";
            // Lower-case key ending in a period. It is distinct from the capitalised 'Hali akkaunt
            // yo'q' further down, and ordinal comparison treats the two as unrelated keys, so each
            // needs its own entry.
            d["hali akkaunt yo'q."] = "аккаунтов пока нет.";
            d["hozirgi akkauntni saqlash"] = "сохранить текущий аккаунт";
            d["ikkinchi akkauntni qo'shish"] = "добавить второй аккаунт";
            // {0} comes after a colon in both texts, so any login text can be substituted without
            // changing the grammar.
            d["Hozirgi login: {0}"] = "Текущий вход: {0}";
            // The bracketed notes are separate keys from the line they qualify. The parentheses
            // are part of both key and value.
            d["(hech biri - saqlanmagan login)"] = "(ни один - вход не сохранён)";
            d["(taxminiy: login faylida akkaunt belgisi yo'q)"] = "(приблизительно: в файле входа нет метки аккаунта)";
            d["limit ma'lumoti hali yo'q"] = "данных о лимитах пока нет";
            // A doubled backslash in the C# literal is one backslash at run time, so the runtime
            // key contains '~\.claude.json' with a single separator. Key and value must be written
            // with the same escape. {0} is pasted into the suggested 'aiswitch use' command at the
            // end.
            d["Login va ~\\.claude.json dagi akkaunt ma'lumoti mos emas. Tuzatish: aiswitch use {0}"] = "Вход и данные аккаунта в ~\\.claude.json не совпадают. Исправить: aiswitch use {0}";
            // {0} receives the variable names after a colon, so a list of any length fits in both
            // languages.
            d["Bu o'zgaruvchilar login'dan ustun turadi: {0}"] = "Эти переменные важнее входа: {0}";
            // Four slots appear in the same order in both texts. Formatting is index-based, so a
            // translation could reorder them, but each of the indices 0 to 3 must stay present or
            // that value disappears from the message.
            d["Oxirgi limit: {0} - {1} ({2}), {3}"] = "Последний лимит: {0} - {1} ({2}), {3}";
            // The two-character ASCII arrow '->' is used here. Other keys use the single '→'
            // character, and the two spellings never match each other under ordinal comparison.
            d["Avtomatik o'tildi: {0} -> {1}"] = "Автопереключение: {0} -> {1}";
            // Ends in colon plus space because a state word is joined after it. The 'yoqilgan'
            // entry and the 'o'chiq (...)' entry below are each separate keys.
            d["Limit tugaganda avtomatik o'tish: "] = "Автопереключение при исчерпании лимита: ";
            d["yoqilgan"] = "включено";
            // The slot sits inside a command. With {0} = 'claude' the value becomes 'выключено
            // (aiswitch set autoSwitch.claude on)', which matches the setting-key format of the
            // earlier example entry.
            d["o'chiq (aiswitch set autoSwitch.{0} on)"] = "выключено (aiswitch set autoSwitch.{0} on)";
            // The «» quotes around the Start menu name appear only in the value. That is allowed
            // because only the key has to equal the source text.
            d["Ilovani Start menyusidan oching: AI Switch"] = "Откройте приложение из меню «Пуск»: AI Switch";
            // The '(y/N) ' suffix and its trailing space are kept verbatim. The Russian prompt
            // therefore offers the same y and N letters as the Uzbek one.
            d["AI Switch kompyuterdan o'chirilsinmi? (y/N) "] = "Удалить AI Switch с компьютера? (y/N) ";
            d["Saqlangan login'lar ham o'chirilsinmi? (y/N) "] = "Удалить и сохранённые входы? (y/N) ";
            d["Noma'lum provayder: {0}"] = "Неизвестный провайдер: {0}";
            d["Eski ma'lumot topilmadi: {0}"] = "Старые данные не найдены: {0}";
            // These status lines share a '{0}: ' prefix holding the item's name. The Russian keeps
            // that prefix unchanged, so every line still starts with the name.
            d["{0}: allaqachon bor - o'tkazib yuborildi"] = "{0}: уже есть - пропущено";
            d["{0}: profil fayli yo'q"] = "{0}: нет файла профиля";
            d["{0}: ochib bo'lmadi - {1}"] = "{0}: не удалось открыть - {1}";
            d["{0}: profil buzilgan"] = "{0}: профиль повреждён";
            // {1} is a detail in brackets after the fixed word. Both slots keep their places in
            // the value.
            d["{0}: ko'chirildi ({1})"] = "{0}: перенесено ({1})";
            d["Limit fayllari ko'chmadi: {0}"] = "Файлы лимитов не перенесены: {0}";
            // {0} follows 'Перенесено:' and {1} follows 'Старая папка не тронута:'. Putting each
            // slot after a colon means the Russian does not have to inflect a noun for a number.
            d["Jami ko'chirildi: {0}. Eski papkaga tegilmadi: {1}"] = "Перенесено: {0}. Старая папка не тронута: {1}";
            // The quoted slot moves to the front in Russian. Substitution is by index, not by
            // position, so with {0} = 'x' the value begins "'x' встречается в конфигурации...".
            d["Konfiguratsiyada '{0}' bir necha marta uchradi - xavfsizlik uchun to'xtatildi."] = "'{0}' встречается в конфигурации несколько раз - остановлено ради безопасности.";
            d["{0} qiymati kutilmagan ko'rinishda."] = "Неожиданный формат значения {0}.";
            // Uzbek puts the slot first and Russian after the noun ('Блок {0}'). Index-based
            // formatting makes the move harmless.
            d["{0} bloki yopilmagan - fayl buzilgan bo'lishi mumkin."] = "Блок {0} не закрыт - файл может быть повреждён.";
            d["Konfiguratsiya fayli JSON emas."] = "Файл конфигурации не JSON.";
            // Relative-age words run from 'just now' through minutes, hours and days. The Russian
            // units 'мин', 'ч' and 'дн' are abbreviations that do not inflect, so the text is
            // correct for any count: {0} = 1 gives '1 мин назад' and {0} = 25 gives '25 мин
            // назад'.
            d["hozirgina"] = "только что";
            d["{0} daq oldin"] = "{0} мин назад";
            d["{0} soat oldin"] = "{0} ч назад";
            d["{0} kun oldin"] = "{0} дн назад";
            // These lower-case status words are separate keys from capitalised variants such as
            // 'Limit ma'lumoti yo'q', so the case of the source text decides which entry is found.
            d["ma'lumot yo'q"] = "нет данных";
            d["ma'lumot eskirgan"] = "данные устарели";
            d["hali boshlanmagan"] = "ещё не начат";
            d["tiklanish vaqti noma'lum"] = "время сброса неизвестно";
            d["tiklandi"] = "сброшен";
            // Uzbek puts the time before the particle ('{0} da') and Russian puts it after a
            // preposition. With {0} = '14:30' the value gives 'сброс в 14:30'.
            d["{0} da tiklanadi"] = "сброс в {0}";
            // The percent sign is literal text after the slot, and composite formatting copies it
            // as is. With {0} = 40 the value yields 'до 40% недельного'.
            d["haftalikning {0}% igacha"] = "до {0}% недельного";
            // Long names of the limit windows: 5-hour, weekly, monthly, daily and per-model.
            // Shorter forms follow, and an even shorter '5s' entry appears much later. Each length
            // is its own key and has to be kept in step separately.
            d["5 soatlik"] = "5-часовой";
            d["Haftalik"] = "Недельный";
            d["Oylik"] = "Месячный";
            d["Kunlik"] = "Дневной";
            d["Model"] = "Модель";
            // Short window names for compact places. 'kun' becomes the full word 'день', while
            // 'hafta' and 'oy' become the abbreviations 'нед' and 'мес'.
            d["5 soat"] = "5 ч";
            d["hafta"] = "нед";
            d["oy"] = "мес";
            d["kun"] = "день";
            // The dash here is the em dash character, not a hyphen. A key typed with '-' would not
            // match this entry.
            d["limit: —"] = "лимит: —";
            // Lower-case one-word labels. 'terminal' here and the capitalised 'Terminal va VS
            // Code' later are unrelated keys under ordinal comparison.
            d["server"] = "сервер";
            d["terminal"] = "терминал";
            d["Codex sessiyasi"] = "сессия Codex";
            d["noma'lum"] = "неизвестно";
            // Three login-expiry states follow: unknown, expired, and valid until a date. The
            // expired text uses an em dash in both languages.
            d["Login muddati noma'lum"] = "Срок входа неизвестен";
            d["Login muddati tugagan — qayta kiring"] = "Срок входа истёк — войдите снова";
            // {0} is the date text and {1} a day count. The count stays inside brackets with the
            // non-inflecting abbreviation 'дн', so {1} = 3 gives '(3 дн)' and {1} = 21 gives '(21
            // дн)'.
            d["Login {0} gacha ({1} kun)"] = "Вход до {0} ({1} дн)";
            // The value equals the key. The editor command name and key combination are left in
            // English in both languages, and only {0} varies.
            d["VS Code ({0}): Ctrl+Shift+P → Reload Window."] = "VS Code ({0}): Ctrl+Shift+P → Reload Window.";
            // '/exit' and 'claude --continue' are commands and stay unchanged. Only 'so'ng'
            // becomes 'затем'.
            d["Terminal ({0}): /exit, so'ng claude --continue."] = "Терминал ({0}): /exit, затем claude --continue.";
            // This key and the next differ only in the verb ending ('tugagan' for expired,
            // 'tugayapti' for expiring). Check which one you are editing.
            d["{0}: login muddati tugagan"] = "{0}: срок входа истёк";
            d["{0}: login muddati tugayapti"] = "{0}: срок входа истекает";
            // The Uzbek ends with a particle and a period. The Russian moves the slot after 'До'
            // and keeps the final period.
            d["{0} gacha."] = "До {0}.";
            d["Qayta kirish uchun shu yerni bosing."] = "Нажмите здесь, чтобы войти снова.";
            // Two slots on either side of a colon in both texts. With {0} = 'A' and {1} =
            // '5-часовой' the value reads 'A: 5-часовой лимит сброшен'.
            d["{0}: {1} limit tiklandi"] = "{0}: {1} лимит сброшен";
            d["Yana to'liq ishlatish mumkin."] = "Снова доступен полностью.";
            d["{0} akkauntiga qaytish uchun shu yerni bosing."] = "Нажмите здесь, чтобы вернуться на {0}.";
            // Three slots, and {2} is followed by a literal '%'. With {2} = 90 the message ends in
            // 'лимит 90%'.
            d["{0}: {1} limit {2}%"] = "{0}: {1} лимит {2}%";
            d["{0} da tiklanadi."] = "Сброс в {0}.";
            // The Russian opens with 'У {0}', turning the Uzbek particle into a preposition. Both
            // slots keep their indices, and the em dash before the instruction is preserved.
            d["{0} da {1}% — o'tish uchun shu yerni bosing."] = "У {0} {1}% — нажмите, чтобы переключиться.";
            d["Faylni o'qib bo'lmadi: {0}"] = "Не удалось прочитать файл: {0}";
            // The bracketed hint about a busy file is part of the key. The same message without
            // the hint would need an entry of its own.
            d["Faylga yozib bo'lmadi (band bo'lishi mumkin): {0}"] = "Не удалось записать файл (возможно, он занят): {0}";
            d["Akkaunt nomini yozing, masalan: A"] = "Укажите имя аккаунта, например: A";
            // The character set '_ . -' and the 32-character limit are written out as text in both
            // languages. They only describe the naming rule, so if the rule changes, key and value
            // both need hand editing.
            d["Nom faqat lotin harf, raqam, _ . - dan iborat bo'lsin (32 belgigacha): {0}"] = "Имя может содержать только латинские буквы, цифры, _ . - (до 32 символов): {0}";
            d["Profil fayli yo'q: {0}"] = "Нет файла профиля: {0}";
            d["Profilni ochib bo'lmadi ({0}): {1}"] = "Не удалось открыть профиль ({0}): {1}";
            // 'Faol' and 'faol' both exist because keys are case-sensitive. Each casing used in
            // the source needs its own entry.
            d["Faol"] = "Активен";
            d["faol"] = "активен";
            d["O'tish"] = "Перейти";
            d["Boshqa amallar"] = "Другие действия";
            d["{0} akkaunti"] = "Аккаунт {0}";
            d["{0} akkauntiga o'tish"] = "Перейти на {0}";
            d["{0}: boshqa amallar"] = "{0}: другие действия";
            // These two keys differ only in their first letter. Each maps to a value with matching
            // capitalisation.
            d["limit ma'lumoti yo'q"] = "нет данных о лимитах";
            d["Limit ma'lumoti yo'q"] = "Нет данных о лимитах";
            // Two-letter weekday abbreviations, listed from 'Вс' to 'Сб'. The Sunday-first order
            // matches the numbering of .NET's DayOfWeek, but the order of assignment has no effect
            // on lookups: each abbreviation is found by its own key.
            d["Ya"] = "Вс";
            d["Du"] = "Пн";
            d["Se"] = "Вт";
            d["Ch"] = "Ср";
            d["Pa"] = "Чт";
            d["Ju"] = "Пт";
            d["Sh"] = "Сб";
            d["VS Code'dagi oxirgi ma'lumot"] = "Последние данные из VS Code";
            d["Faol akkaunt"] = "Активный аккаунт";
            d["{0} shu akkauntda"] = "{0} на этом аккаунте";
            // The exhausted-limit and near-limit labels are whole strings, not assembled from the
            // window names above. Renaming a window there leaves these texts unchanged.
            d["Haftalik limit tugagan"] = "Недельный лимит исчерпан";
            d["5 soatlik limit tugagan"] = "5-часовой лимит исчерпан";
            d["Limit tugashiga yaqin"] = "Лимит почти исчерпан";
            d["O'tishga tayyor"] = "Готов к переключению";
            d["Yopish"] = "Закрыть";
            d["Hali akkaunt yo'q"] = "Аккаунтов пока нет";
            // Long prose keys match only when the source sentence is identical, including every
            // apostrophe and the final period. A wording change made on one side only leaves the
            // entry unreachable.
            d["AI akkauntlaringizni qo'shing, keyin ular orasida bir bosishda almashasiz. Kirish brauzer orqali bo'ladi."] = "Добавьте свои AI-аккаунты и переключайтесь между ними одним нажатием. Вход выполняется через браузер.";
            d["Akkaunt qo'shish"] = "Добавить аккаунт";
            d["Yuklanmoqda"] = "Загрузка";
            // The quoted button names 'Sign out / Sign in' stay in English inside the Russian
            // value.
            d["Desktop ilova va brauzer: ularning o'zida Sign out / Sign in"] = "Десктоп-приложение и браузер: Sign out / Sign in в них самих";
            d["Yangilash"] = "Обновить";
            d["Sozlamalar"] = "Настройки";
            d["Oyna sifatida ochish"] = "Открыть в окне";
            d["Umumiy"] = "Общие";
            d["Windows bilan ishga tushsin"] = "Запускать вместе с Windows";
            // The Uzbek suffix is joined to the loanword with the ASCII apostrophe ('tray'da').
            // The key must use that exact character, not a typographic apostrophe.
            d["Kompyuter yoqilganda tray'da jim ochiladi"] = "Тихо открывается в трее при входе";
            d["Soat yonida limitni ko'rsatish"] = "Показывать лимиты у часов";
            d["Vazifalar panelida faol akkaunt va limitlar"] = "Активный аккаунт и лимиты на панели задач";
            d["Soat yonida Codex limiti ham"] = "Лимиты Codex тоже у часов";
            d["Codex akkaunti saqlangan bo'lsa"] = "Если сохранён аккаунт Codex";
            d["Bildirishnomalar"] = "Уведомления";
            d["Limit tugashidan oldin ogohlantiradi"] = "Предупреждает до исчерпания";
            d["Limit tiklanganda"] = "Когда лимит сбрасывается";
            d["To'lgan limit qayta ochilganda"] = "Когда исчерпанный лимит снова доступен";
            d["Login muddati tugashidan oldin"] = "Перед истечением входа";
            // The three-day lead time is plain text, not a slot. If the reminder period changes,
            // both the key and the value must be edited.
            d["3 kun qolganda qayta kirishni eslatadi"] = "Напоминает за 3 дня";
            d["Desktop ilova va brauzer kengaytmasi"] = "Десктоп-приложение и расширение браузера";
            d["Veb akkaunt qo'shish"] = "Добавить веб-аккаунт";
            d["Ochish"] = "Открыть";
            d["Noma'lum xato."] = "Неизвестная ошибка.";
            d["Holatni o'qib bo'lmadi"] = "Не удалось прочитать состояние";
            d["Qayta urinish"] = "Повторить";
            // This is a longer variant of the override warning shown earlier in a shorter form.
            // Each variant is a distinct key and must follow its own source text.
            d["Bu o'zgaruvchilar login'dan ustun turadi va almashtirishni bekor qiladi: {0}."] = "Эти переменные важнее входа и отменяют переключение: {0}.";
            d["Login fayli va ~\\.claude.json dagi akkaunt mos emas. Faol akkauntni qayta tanlang."] = "Файл входа и аккаунт в ~\\.claude.json не совпадают. Выберите активный аккаунт заново.";
            d["Almashtirish to'liq ishlamasligi mumkin"] = "Переключение может работать не полностью";
            d["{0}: joriy login saqlanmagan"] = "{0}: текущий вход не сохранён";
            // {0} leads and {1} sits in brackets. The Russian keeps both positions and adds the
            // second sentence unchanged in meaning.
            d["{0} ro'yxatda yo'q akkauntda ({1}). Uni saqlang yoki quyidagi akkauntlardan biriga o'ting."] = "{0} на аккаунте, которого нет в списке ({1}). Сохраните его или перейдите на один из аккаунтов ниже.";
            // The Russian restructures the sentence around a colon: {0} comes first, then 'вход
            // выполнен как {1}'.
            d["{0} da {1} bilan kirilgan. Saqlasangiz, boshqa akkauntlar bilan almashtirish mumkin bo'ladi."] = "{0}: вход выполнен как {1}. Сохраните его, чтобы переключаться на другие аккаунты.";
            d["Saqlash"] = "Сохранить";
            // The key quotes the phrase to type with ASCII single quotes ('davom et'). The value
            // uses «» and the Russian word 'продолжай', so the Russian user is told to type that
            // word into the stopped session.
            d["{0} ga avtomatik o'tildi. To'xtagan {1} sessiyasida 'davom et' deb yozing — u yangi akkauntda davom etadi."] = "Автоматически переключено на {0}. Напишите «продолжай» в остановленной сессии ({1}) — она продолжится на новом аккаунте.";
            d["Desktop ilovada: Sign out qiling va boshqa akkaunt bilan kiring. Sessiyani terminalda ham ochish mumkin."] = "В десктоп-приложении: Sign out и войдите в другой аккаунт. Сессию можно открыть и в терминале.";
            // The Russian puts {0} in brackets after 'сессию', so the inserted name needs no case
            // ending.
            d["Boshqa akkauntga o'ting, so'ng to'xtagan {0} sessiyasini davom ettiring."] = "Перейдите на другой аккаунт, затем продолжите остановленную сессию ({0}).";
            d["To'xtagan {0} sessiyasini endi faol akkauntda davom ettirish mumkin."] = "Остановленную сессию ({0}) теперь можно продолжить на активном аккаунте.";
            // Two slots separated by a comma in both texts, after a colon.
            d["Limit tugadi: {0}, {1}"] = "Лимит исчерпан: {0}, {1}";
            d["Ochiq sessiyalarni qayta oching"] = "Перезапустите открытые сессии";
            d["Shunda ular faol akkauntda ishlaydi."] = "Тогда они будут работать на активном аккаунте.";
            // 'Sign out' stays in English, matching the other entries that quote button names.
            d["Ular o'z login'idan foydalanadi, AI Switch ularni almashtirmaydi. Almashtirish uchun ilovaning o'zida Sign out qiling va boshqa akkaunt bilan kiring."] = "Они используют свой вход, AI Switch их не переключает. Чтобы сменить аккаунт, выполните Sign out в самом приложении и войдите в другой.";
            d["Desktop'da oxirgi ishlatilgan akkaunt: {0}."] = "Последний аккаунт в десктоп-приложении: {0}.";
            d["Shu akkauntga o'tish"] = "Перейти на этот аккаунт";
            d["Akkauntlar"] = "Аккаунты";
            d["AI Switch ishlashda davom etadi"] = "AI Switch продолжает работать";
            // '→' is a single arrow character. A key typed with '->' would be a different string.
            d["Soat yonidagi ko'rsatkich yoki tray ikonkasidan boshqaring. To'liq chiqish: o'ng tugma → Chiqish."] = "Управляйте через индикатор у часов или значок в трее. Выход: правая кнопка → Выход.";
            d["Sozlamani saqlab bo'lmadi"] = "Не удалось сохранить настройку";
            d["Noma'lum xato"] = "Неизвестная ошибка";
            d["AI Switch: xato"] = "AI Switch: ошибка";
            d["AI Switch: faol akkaunt yo'q"] = "AI Switch: нет активного аккаунта";
            // In Russian {0} moves after 'Лимит'. The next entry keeps {0} and {1} on either side
            // of the '→' arrow.
            d["{0} limiti tugadi"] = "Лимит {0} исчерпан";
            d["{0} limitda → {1} ga o'tildi"] = "{0} упёрся в лимит → переключено на {1}";
            d["Desktop ilovada: Sign out qiling va boshqa akkaunt bilan kiring."] = "В десктоп-приложении: Sign out и войдите в другой аккаунт.";
            d["Ikkinchi akkaunt qo'shilmagan. Oynani ochish uchun bosing."] = "Второй аккаунт не добавлен. Нажмите, чтобы открыть окно.";
            // The em dash is kept. {0} moves after the preposition 'на' in the value.
            d["Shu yerni bosing — {0} akkauntiga o'tiladi."] = "Нажмите здесь — переключиться на {0}.";
            d["Faol akkaunt aniqlanmadi"] = "Активный аккаунт не определён";
            d["faol akkaunt aniqlanmadi"] = "активный аккаунт не определён";
            d["Ochish: {0}"] = "Открыть: {0}";
            d["Keyingi akkauntga o'tish"] = "Перейти на следующий аккаунт";
            d["To'xtagan sessiyani ochish"] = "Открыть остановленную сессию";
            d["Oynani ochish"] = "Открыть окно";
            d["Chiqish"] = "Выход";
            // The final character is the single ellipsis '…', not three periods. Keys such as
            // 'Sozlamalar...' use three periods, and the two forms never match each other, so copy
            // the exact character from the source.
            d["O'tilmoqda…"] = "Переключение…";
            d["Almashtirildi, lekin e'tibor bering"] = "Переключено, но обратите внимание";
            // One long combined hint with em dashes between items. The shorter hint about
            // reopening sessions is a different key and does not share this value.
            d["Ochiq sessiyalarni qayta oching: VS Code — Reload Window, terminal — /exit, so'ng claude --continue."] = "Перезапустите открытые сессии: VS Code — Reload Window, терминал — /exit, затем claude --continue.";
            d["To'xtagan sessiya: menyu → To'xtagan sessiyani ochish."] = "Остановленная сессия: меню → Открыть остановленную сессию.";
            d["Akkaunt almashtirildi"] = "Аккаунт переключён";
            d["Almashtirib bo'lmadi"] = "Не удалось переключить";
            d["Terminal buyrug'i topilmadi: {0}"] = "Консольная утилита не найдена: {0}";
            // Each \n in the literal is a newline at run time, so \n\n leaves a blank line between
            // paragraphs. The value reproduces the break, and the example name 'B' is kept as it
            // is.
            d["Yangi akkaunt uchun qisqa nom yozing (masalan B).\n\nKeyin oyna ochiladi va brauzer orqali o'sha akkaunt bilan kirasiz. Brauzer o'zi boshqa akkaunt bilan kirib ketsa, havolani inkognito oynada oching. Hozirgi login'ga tegilmaydi."] = "Введите короткое имя для нового аккаунта (например B).\n\nОткроется окно, и вы войдёте в этот аккаунт через браузер. Если браузер сам войдёт в другой аккаунт, откройте ссылку в режиме инкогнито. Текущий вход не затрагивается.";
            d["Nom faqat lotin harf, raqam, _ . - dan iborat bo'lsin (32 belgigacha)."] = "Имя может содержать только латинские буквы, цифры, _ . - (до 32 символов).";
            // Both questions keep their slot at the start. The bracketed note in the next entry is
            // part of its key.
            d["{0} allaqachon bor. Qayta kirib, uning login'ini yangilaysizmi?"] = "{0} уже есть. Войти снова и обновить его вход?";
            d["{0} akkauntiga brauzer orqali qayta kirasizmi? (Login muddati yangilanadi.)"] = "Войти в {0} снова через браузер? (Срок входа обновится.)";
            d["Oynani ochib bo'lmadi"] = "Не удалось открыть окно";
            d["Ochib bo'lmadi"] = "Не удалось открыть";
            d["Joriy login'ni saqlash"] = "Сохранить текущий вход";
            // Three slots: {0} as the heading, {1} the current login in brackets and {2} the
            // example name. The Russian moves {2} after 'например', keeps all three indices and
            // preserves the blank line before the second paragraph.
            d["{0}: hozirgi login ({1}) uchun qisqa nom yozing (masalan {2}).\n\nLogin shifrlangan holda saqlanadi, keyin boshqa akkauntlar bilan bir bosishda almashasiz."] = "{0}: введите короткое имя для текущего входа ({1}), например {2}.\n\nВход хранится в зашифрованном виде; затем вы сможете переключаться на другие аккаунты одним нажатием.";
            d["Saqlab bo'lmadi"] = "Не удалось сохранить";
            d["Saqlandi"] = "Сохранено";
            d["Sessiyani ochib bo'lmadi"] = "Не удалось открыть сессию";
            // Delete confirmations put the question first, then a blank line and a note. The \n\n
            // must remain in both key and value for the layout to match.
            d["{0} yozuvini o'chirasizmi?\n\nFaqat AI Switch'dagi yozuv o'chadi, brauzer profiliga tegilmaydi."] = "Удалить {0}?\n\nУдаляется только запись в AI Switch, профиль браузера не затрагивается.";
            d["{0} profilini o'chirasizmi?\n\nSaqlangan login o'chadi. Hozirgi terminal login'iga tegilmaydi. Keyin qayta qo'shish uchun brauzer orqali kirish kerak bo'ladi."] = "Удалить аккаунт {0}?\n\nСохранённый вход будет удалён. Текущий вход не затрагивается. Чтобы добавить его снова, нужно будет войти через браузер.";
            d["O'chirilmoqda…"] = "Удаление…";
            d["O'chirib bo'lmadi"] = "Не удалось удалить";
            // Short dialog button captions. Each is a whole key, so a caption with different case
            // or punctuation needs its own entry.
            d["Davom etish"] = "Продолжить";
            d["Bekor"] = "Отмена";
            d["Almashtirish"] = "Переключить";
            d["Bosish"] = "Нажать";
            d["xabar"] = "сообщение";
            // The Uzbek object particle ' ni' follows the slot. The Russian puts 'Открыть' first
            // and {0} last.
            d["{0} ni ochish"] = "Открыть {0}";
            d["Chrome, Edge yoki Brave brauzeri profillari topilmadi."] = "Профили браузеров Chrome, Edge или Brave не найдены.";
            d["Xizmat"] = "Сервис";
            d["Boshqa sayt (manzilni yozing)"] = "Другой сайт (введите адрес)";
            d["Manzil"] = "Адрес";
            // The bracketed requirement is part of the key and is translated inside brackets.
            d["Brauzer profili (shu profilda saytga kirgan bo'lishingiz kerak)"] = "Профиль браузера (в нём вы должны быть авторизованы на сайте)";
            d["Limitni ko'rsatish (claude.ai va Claude Code obunasi umumiy)"] = "Показывать лимиты (у claude.ai и Claude Code общая подписка)";
            d["Ko'rsatmaslik"] = "Не показывать";
            d["Qo'shish"] = "Добавить";
            d["Veb akkauntlar"] = "Веб-аккаунты";
            d["brauzer profillarida"] = "в профилях браузера";
            // {0} is the rejected input and {1} the list of accepted ones. 'Доступны:' mirrors the
            // other 'Mavjud: {1}' entries.
            d["Xizmat yoki manzil noto'g'ri: {0}. Mavjud: {1}"] = "Неверный сервис или адрес: {0}. Доступны: {1}";
            d["Brauzer profili topilmadi: {0}. Mavjud: {1}"] = "Профиль браузера не найден: {0}. Доступны: {1}";
            d["Brauzer profili topilmadi: {0}. U o'chirilgan bo'lishi mumkin."] = "Профиль браузера не найден: {0}. Возможно, он удалён.";
            d["{0} brauzeri topilmadi."] = "Браузер {0} не найден.";
            d["brauzerda ochildi"] = "открыто в браузере";
            // The angle-bracket parts are fill-in words for the user to replace, so they are
            // translated ('<сервис> <браузер:профиль>'). The literal command words before them
            // stay as typed.
            d["Veb akkaunt qo'shish: aiswitch web add <xizmat> <brauzer:profil>"] = "Добавить веб-аккаунт: aiswitch web add <сервис> <браузер:профиль>";
            d["{0} (profil topilmadi)"] = "{0} (профиль не найден)";
            d["Claude {0} bilan umumiy limit"] = "общий лимит с Claude {0}";
            d["Terminal va VS Code"] = "Терминал и VS Code";
            // {0} sits in brackets, and the command the user must run first, 'claude auth login',
            // is kept literally.
            d["Obuna login'i topilmadi ({0}). Avval: claude auth login"] = "Вход по подписке не найден ({0}). Сначала: claude auth login";
            // 'organizationUuid' is a field name quoted in brackets and is kept character for
            // character.
            d["Login qaysi akkauntga tegishli ekanini aniqlab bo'lmadi (organizationUuid yo'q)."] = "Не удалось определить, какому аккаунту принадлежит вход (нет organizationUuid).";
            d["Bu login allaqachon '{0}' nomi bilan saqlangan."] = "Этот вход уже сохранён как '{0}'.";
            // The path again carries an escaped backslash in the source. {0} is the bracketed
            // account text at the end.
            d["Login faylida akkaunt belgisi yo'q - akkaunt ~\\.claude.json bo'yicha aniqlandi ({0})."] = "В файле входа нет метки аккаунта - аккаунт определён по ~\\.claude.json ({0}).";
            d["Bu akkaunt ({0}) allaqachon '{1}' nomi bilan saqlangan."] = "Этот аккаунт ({0}) уже сохранён как '{1}'.";
            // '-Force' is a command switch and stays literal. {0} is in ASCII single quotes in
            // both texts and {1} sits in brackets.
            d["'{0}' nomi boshqa akkauntga band ({1}). Ustidan yozish uchun -Force qo'shing."] = "Имя '{0}' занято другим аккаунтом ({1}). Добавьте -Force, чтобы перезаписать.";
            d["Saqlandi: {0} ({1})"] = "Сохранено: {0} ({1})";
            // 'oauthAccount' is a field name and stays untranslated inside the brackets.
            d["Akkaunt ma'lumoti (oauthAccount) topilmadi - faqat login saqlandi."] = "Данные аккаунта (oauthAccount) не найдены - сохранён только вход.";
            d["Akkaunt topilmadi: {0}. Mavjud: {1}"] = "Аккаунт не найден: {0}. Доступны: {1}";
            d["login fayliga akkaunt belgisi qo'shildi"] = "в файл входа добавлена метка аккаунта";
            d["hozirgi login bo'sh edi (Claude Code'dan chiqilgan) - saqlanmadi"] = "текущий вход был пустым (выход из Claude Code) и не сохранён";
            d["akkaunt ma'lumoti tuzatildi"] = "данные аккаунта исправлены";
            // The two spaces before the opening bracket are part of the key. '<nom>' becomes
            // '<имя>' because it is a fill-in word, while '-Force' and 'aiswitch save' stay
            // literal.
            d["Hozirgi login ({0}) hech bir profilga tegishli emas. Avval saqlang: aiswitch save <nom>  (yoki -Force bilan ustidan yozing)"] = "Текущий вход ({0}) не принадлежит ни одному сохранённому аккаунту. Сначала сохраните: aiswitch save <имя>  (или перезапишите с -Force)";
            d["Hozirgi login aniq tasdiqlanmadi - hech bir profil ustidan yozilmadi, zaxiraga olindi: {0}"] = "Текущий вход не подтверждён - ни один аккаунт не перезаписан, сделана резервная копия: {0}";
            // '/status' is a slash command and stays literal in the value.
            d["{0} profilida akkaunt ma'lumoti yo'q - /status eski email ko'rsatishi mumkin."] = "У аккаунта {0} нет данных аккаунта - /status может показать старый email.";
            d["Yozishdan keyin tekshiruv o'tmadi - login fayli kutilganidek emas."] = "Проверка после записи не прошла - файл входа не такой, как ожидалось.";
            // The uppercase warning word stays uppercase in Russian ('ВНИМАНИЕ'), so the emphasis
            // carries over.
            d["DIQQAT: bu o'zgaruvchilar login'dan ustun turadi va almashtirishni bekor qiladi: {0}"] = "ВНИМАНИЕ: эти переменные важнее входа и отменяют переключение: {0}";
            // The count {0} sits in brackets, and the colon at the end introduces the indented
            // lines that follow.
            d["Ochiq sessiyalar bor ({0}). Ular eski akkauntda qolishi mumkin:"] = "Есть открытые сессии ({0}). Они могут остаться на старом аккаунте:";
            // These keys begin with a space and a hyphen and contain doubled spaces, for example
            // before 'claude --continue' and after 'VS Code:'. The spacing is part of each key,
            // and the values copy it so the printed list keeps the same indentation.
            d[" - terminal: /exit, keyin  claude --continue"] = " - терминал: /exit, затем  claude --continue";
            d[" - VS Code:  Ctrl+Shift+P -> 'Developer: Reload Window'"] = " - VS Code:  Ctrl+Shift+P -> 'Developer: Reload Window'";
            // Two spaces separate the sentence from 'aiswitch resume' in both texts.
            d["Limitga tushgan sessiyani davom ettirish:  aiswitch resume"] = "Продолжить сессию, упёршуюся в лимит:  aiswitch resume";
            d["Desktop ilova / brauzer kengaytmasi: ilovaning o'zida Sign out -> boshqa akkaunt bilan kiring."] = "Десктоп-приложение / расширение браузера: Sign out в самом приложении -> войдите в другой аккаунт.";
            d["Ikkinchi akkaunt hali qo'shilmagan: aiswitch add B"] = "Второй аккаунт ещё не добавлен: aiswitch add B";
            // {0} occurs twice, once quoted and once inside the command. One argument fills both,
            // e.g. {0} = 'B' gives "'B' уже есть ... aiswitch add B -Force".
            d["'{0}' allaqachon bor. Qayta kirish (login yangilash) uchun: aiswitch add {0} -Force"] = "'{0}' уже есть. Чтобы войти снова (обновить вход): aiswitch add {0} -Force";
            d["claude buyrug'i topilmadi (PATH)."] = "Команда claude не найдена (PATH).";
            d["Brauzer ochiladi. '{0}' uchun KERAKLI akkaunt bilan kiring."] = "Откроется браузер. Войдите в НУЖНЫЙ аккаунт для '{0}'.";
            d["Agar brauzer o'zi boshqa akkaunt bilan kirib ketsa: chiqing (Log out) yoki havolani inkognito oynada oching."] = "Если браузер сам войдёт в другой аккаунт: выйдите (Log out) или откройте ссылку в режиме инкогнито.";
            d["Hozirgi terminal login'iga tegilmaydi."] = "Текущий вход терминала не затрагивается.";
            // {0} is the code in brackets. The value keeps the slot in the same place.
            d["Login yakunlanmadi (kod {0})."] = "Вход не завершён (код {0}).";
            d["Endi o'tish uchun: aiswitch use {0}"] = "Чтобы переключиться: aiswitch use {0}";
            d["Boshqa"] = "Другое";
            // In these entries 'kalit' is rendered as 'токен', while entries further down use
            // 'ключ'. Each value is written independently, so a terminology change means editing
            // every affected value by hand.
            d["kalitni yangilash: {0}"] = "обновление токена: {0}";
            d["faol login kaliti: {0}"] = "токен активного входа: {0}";
            d["faol login muddati tugagan - qayta kiring"] = "срок активного входа истёк - войдите заново";
            d["claude buyrug'i topilmadi - faol login kaliti yangilanmaydi"] = "команда claude не найдена - токен активного входа не обновляется";
            d["faol login kaliti yangilandi"] = "токен активного входа обновлён";
            d["faol login kaliti yangilanmadi"] = "токен активного входа не обновлён";
            d["faol login kaliti: Claude Code hozir o'zi yangilayapti"] = "токен активного входа: Claude Code сейчас обновляет его сам";
            // The environment-variable name before the colon stays literal.
            d["AI_SWITCH_OFFLINE: serverga so'rov yuborilmadi"] = "AI_SWITCH_OFFLINE: запрос на сервер не отправлен";
            d["{0}: yaqinda yangilangan"] = "{0}: недавно обновлено";
            // These entries start with a '{0}: ' prefix followed by a fixed reason, so the name
            // comes first in both languages.
            d["{0}: token muddati o'tgan - akkaunt faol bo'lganda yangilanadi"] = "{0}: токен истёк - обновится, когда аккаунт станет активным";
            // Both slots keep their order. With {0} = 'A' and {1} = '401' the value reads 'A:
            // ошибка 401'.
            d["{0}: xato {1}"] = "{0}: ошибка {1}";
            d["claude buyrug'i topilmadi - kalitlar yangilanmaydi"] = "команда claude не найдена - токены не обновляются";
            d["{0}: login muddati tugagan - qayta kiring"] = "{0}: срок входа истёк - войдите снова";
            d["{0}: kalit yangilanmadi"] = "{0}: токен не обновлён";
            d["{0}: kalit yangilandi"] = "{0}: токен обновлён";
            d["{0}: kalitni yangilab bo'lmadi - {1}"] = "{0}: не удалось обновить токен - {1}";
            d["Ikkinchi akkaunt yo'q."] = "Второго аккаунта нет.";
            // Two slots after 'Ближайший сброс:', separated by a comma. The sentence without them
            // is the next key, so both forms must exist.
            d["Boshqa akkauntlar ham limitda. Eng yaqin tiklanish: {0}, {1}."] = "Остальные аккаунты тоже упёрлись в лимит. Ближайший сброс: {0}, {1}.";
            d["Boshqa akkauntlar ham limitda."] = "Остальные аккаунты тоже упёрлись в лимит.";
            // The phrase to type uses the same «продолжай» as the auto-switch message, so the user
            // is told to type the same word everywhere.
            d["Terminalda (yoki VS Code'da) 'davom et' deb yozing — sessiya yangi akkauntda davom etadi."] = "Напишите «продолжай» в терминале (или VS Code) — сессия продолжится на новом аккаунте.";
            d["Limit yozuvi yo'q - shu papkadagi oxirgi suhbat ochiladi."] = "Записи о лимите нет - откроется последний диалог в этой папке.";
            d["Bu sessiya Desktop ilovasida edi - terminalda ochiladi."] = "Эта сессия была в десктоп-приложении - она откроется в терминале.";
            // The two spaces between {0} and the bracketed {1} are part of the key.
            d["Ochilmoqda: {0}  ({1})"] = "Открывается: {0}  ({1})";
            d["Ochilgach 'davom et' deb yozing."] = "После открытия напишите «продолжай».";
            // The ten-minute period is text, not a slot. If the pause changes, both key and value
            // have to be edited.
            d["Avtomatik o'tish 10 daqiqa ichida takrorlanmaydi (akkauntlar orasida aylanib qolmaslik uchun)."] = "Автопереключение не повторяется в течение 10 минут (чтобы не прыгать между аккаунтами).";
            d["Avtomatik o'tib bo'lmadi: {0}"] = "Автопереключение не удалось: {0}";
            d["akkaunt?"] = "аккаунт?";
            // Very short keys: '5s' maps to '5ч', and 'h' maps to 'н'. One- and two-character keys
            // are exact and case-sensitive, so 'H' or '5S' would not find these entries.
            d["5s"] = "5ч";
            d["h"] = "н";
            // {0} opens the sentence in both texts, so any name can be substituted.
            d["{0} JSON obyekt emas."] = "{0} не является JSON-объектом.";
            d["zaxira: {0}"] = "резервная копия: {0}";
            // 'statusLine', 'hooks.StopFailure' and 'rate_limit' are settings keys and stay
            // literal. Only the state words after the colon are translated.
            d["statusLine: qo'shildi"] = "statusLine: добавлен";
            // The uppercase words in the key become uppercase in the value. {0} in brackets
            // carries the other configured command.
            d["statusLine: SIZDA BOSHQA status line bor - tegilmadi ({0})"] = "statusLine: У ВАС ДРУГОЙ status line - не тронут ({0})";
            d["statusLine: olib tashlandi"] = "statusLine: удалён";
            d["hooks.StopFailure (rate_limit): qo'shildi"] = "hooks.StopFailure (rate_limit): добавлен";
            d["hooks.StopFailure: AI Switch yozuvi olib tashlandi"] = "hooks.StopFailure: запись AI Switch удалена";
            d["Codex ilovasi, VS Code va terminal"] = "Приложение Codex, VS Code и терминал";
            // {0} sits in brackets before the literal command 'codex login'.
            d["Codex login'i topilmadi ({0}). Avval: codex login"] = "Вход Codex не найден ({0}). Сначала: codex login";
            d["Codex API kalit bilan ishlayapti - faqat ChatGPT login'i almashtiriladi."] = "Codex работает с API-ключом - переключается только вход ChatGPT.";
            d["Codex login'i qaysi akkauntga tegishli ekanini aniqlab bo'lmadi (account_id yo'q)."] = "Не удалось определить, какому аккаунту принадлежит вход Codex (нет account_id).";
            // Three slots: the name, then two details in brackets separated by a comma.
            d["Saqlandi: {0} ({1}, {2})"] = "Сохранено: {0} ({1}, {2})";
            // '<nom>' becomes '<имя>', while 'aiswitch save codex' and '-Force' stay literal.
            d["Hozirgi Codex login'i ({0}) saqlanmagan. Avval saqlang: aiswitch save codex <nom>  (yoki -Force)"] = "Текущий вход Codex ({0}) не сохранён. Сначала сохраните: aiswitch save codex <имя>  (или -Force)";
            d["Hozirgi login hech bir profilga tegishli emas - zaxiraga olindi: {0}"] = "Текущий вход не принадлежит ни одному аккаунту - сделана резервная копия: {0}";
            d["Ochiq Codex: {0}. Ishlab turgan Codex eski akkauntda qoladi - qayta ishga tushiring."] = "Открыт Codex: {0}. Запущенный Codex остаётся на старом аккаунте - перезапустите его.";
            d["chatgpt.com (brauzer) o'z login'i bilan ishlaydi - u yerda alohida chiqib-kiriladi."] = "chatgpt.com (браузер) использует свой вход - выход/вход там отдельно.";
            d["Codex ilovasi"] = "приложение Codex";
            // Same double use of {0} as the earlier re-login hint, with the extra literal word
            // 'codex' in the command.
            d["'{0}' allaqachon bor. Qayta kirish (login yangilash) uchun: aiswitch add codex {0} -Force"] = "'{0}' уже есть. Чтобы войти снова (обновить вход): aiswitch add codex {0} -Force";
            d["codex buyrug'i topilmadi (PATH)."] = "Команда codex не найдена (PATH).";
            // 'KERAKLI' is uppercase in the key and is mirrored as 'НУЖНЫЙ'.
            d["Brauzer ochiladi. '{0}' uchun KERAKLI ChatGPT akkaunti bilan kiring."] = "Откроется браузер. Войдите в НУЖНЫЙ аккаунт ChatGPT для '{0}'.";
            d["Hozirgi Codex login'iga tegilmaydi."] = "Текущий вход Codex не затрагивается.";
            d["Endi o'tish uchun: aiswitch use codex {0}"] = "Чтобы переключиться: aiswitch use codex {0}";
            // {0} becomes a hyphenated adjective: {0} = 5 gives '5-часовой', the same text as the
            // value of the fixed '5 soatlik' entry.
            d["{0} soatlik"] = "{0}-часовой";
            d["{0}: token muddati o'tgan - akkaunt faol bo'lganda Codex o'zi yangilaydi"] = "{0}: токен истёк - Codex обновит его, когда аккаунт станет активным";
            d["Codex ({0}): qayta ishga tushiring - ishlab turgan Codex eski akkauntda qoladi."] = "Codex ({0}): перезапустите - запущенный Codex остаётся на старом аккаунте.";
            d["Codex ilovasini va ochiq codex sessiyalarini qayta ishga tushiring."] = "Перезапустите приложение Codex и открытые сессии codex.";
            d["Codex API kalit bilan ishlayapti - ChatGPT akkauntlari almashtirilmaydi."] = "Codex работает с API-ключом - аккаунты ChatGPT не переключаются.";
            // 'cli_auth_credentials_store' and the escaped "file" are a setting name and value and
            // stay literal, so the user can copy them.
            d["Codex login'ni Windows kalitlar omborida saqlayapti (cli_auth_credentials_store) - almashtirish ishlamasligi mumkin. Uni \"file\" qiling."] = "Codex хранит вход в хранилище учётных данных Windows (cli_auth_credentials_store) - переключение может не работать. Установите \"file\".";
            // Short lower-case state and category labels. Each maps by itself, independent of
            // longer keys that contain the same words.
            d["limit tugadi"] = "лимит исчерпан";
            d["faqat ko'rish"] = "только просмотр";
            d["Premium so'rovlar"] = "Премиум-запросы";
            d["Chat"] = "Чат";
            d["Kod to'ldirish"] = "Автодополнение";
            // Here the 's' in brackets becomes 'с' (seconds), while the standalone '{0} s' key
            // further down maps to 'ч'. They never clash, because this whole sentence is one key.
            d["Boshqa amal tugashini kutib bo'lmadi ({0} s)."] = "Не дождались завершения другой операции ({0} с).";
            d["fayl buzilgan"] = "файл повреждён";
            // Three slots: {0} the name, {1} the server's answer in brackets and {2} a time after
            // 'до'.
            d["{0}: server rad etgan ({1}) - {2} gacha qayta so'ralmaydi"] = "{0}: сервер отказал ({1}) - до {2} повторных запросов не будет";
            d["server javobi tanilmadi (format o'zgargan bo'lishi mumkin)"] = "ответ сервера не распознан (возможно, изменился формат)";
            // The slot is inside brackets, and the value keeps them.
            d["(keyingi urinish: {0})"] = "(следующая попытка: {0})";
            d["Papkani o'chirib bo'lmadi: {0}"] = "Не удалось удалить папку: {0}";
            d["'{0}' profili AI Switch'ning yangiroq versiyasida saqlangan. Ilovani yangilang."] = "Профиль '{0}' сохранён более новой версией AI Switch. Обновите приложение.";
            // {0} follows a colon, and 'providers' is a folder name that stays literal in the
            // bracketed note.
            d["Akkauntlar ro'yxati buzilgan va zaxira nusxasi yo'q: {0}. Saqlangan login'lar joyida turibdi (providers papkasi)."] = "Список аккаунтов повреждён, резервной копии нет: {0}. Сохранённые входы на месте (папка providers).";
            d["Akkauntlar ro'yxati AI Switch'ning yangiroq versiyasida yaratilgan. Ilovani yangilang."] = "Список аккаунтов создан более новой версией AI Switch. Обновите приложение.";
            // {0} sits inside the command before 'B': with {0} = 'codex' the value gives 'aiswitch
            // add codex B'.
            d["Ikkinchi akkaunt hali qo'shilmagan: aiswitch add {0} B"] = "Второй аккаунт ещё не добавлен: aiswitch add {0} B";
            d["Akkaunt topilmadi: {0}"] = "Аккаунт не найден: {0}";
            d["Fayllar nusxalandi: {0}"] = "Файлы скопированы: {0}";
            // 'PATH' is the environment-variable name and stays literal.
            d["Papka foydalanuvchi PATH'iga qo'shildi (yangi terminal oynalarida aiswitch buyrug'i ishlaydi)."] = "Папка добавлена в PATH пользователя (команда aiswitch работает в новых окнах терминала).";
            d["Yorliq yaratilmadi: {0}"] = "Ярлык не создан: {0}";
            d["Start menyusiga yorliq qo'shildi."] = "Ярлык добавлен в меню «Пуск».";
            d["Claude Code status line va limit hook'i yangi joyga ko'chirildi."] = "Status line и hook лимита Claude Code перенаправлены на новое расположение.";
            // Two slots separated by a space after the colon.
            d["O'rnatildi: {0} {1}"] = "Установлено: {0} {1}";
            d["Yangilandi: {0}"] = "Обновлено: {0}";
            d["AI limitlari monitori va ish/shaxsiy akkauntlar boshqaruvi"] = "Монитор лимитов ИИ и управление рабочими и личными аккаунтами";
            d["Claude Code sozlamalaridan status line va hook olib tashlandi (zaxira olingan)."] = "Status line и hook удалены из настроек Claude Code (сделана резервная копия).";
            d["Claude sozlamalari o'zgarmadi: {0}"] = "Настройки Claude не изменены: {0}";
            // The escaped quotes around the Uzbek name of the Windows list are replaced in the
            // value by «» around the Russian title.
            d["Yorliqlar, PATH yozuvi va \"Ilovalar\" ro'yxatidagi yozuv olib tashlandi."] = "Ярлыки, запись в PATH и запись в списке «Установленные приложения» удалены.";
            d["Saqlangan login'lar va sozlamalar o'chirildi: {0}"] = "Сохранённые входы и настройки удалены: {0}";
            d["Ma'lumot papkasi o'chmadi: {0}"] = "Папка данных не удалена: {0}";
            d["Saqlangan login'lar joyida qoldi: {0} (qayta o'rnatsangiz tiklanadi)."] = "Сохранённые входы оставлены: {0} (вернутся при повторной установке).";
            d["Dastur papkasi o'chiriladi: {0}"] = "Папка программы будет удалена: {0}";
            d["Kompyuterdan o'chirish..."] = "Удалить с компьютера...";
            // Three paragraphs separated by \n\n, with escaped double quotes in the source. The
            // value keeps the same breaks and switches to «» quotes.
            d["AI Switch kompyuterga o'rnatilsinmi?\n\nO'rnatilsa: Start menyusida yorliq, terminalda aiswitch buyrug'i va Windows \"Ilovalar\" ro'yxatidan o'chirish imkoni bo'ladi. Administrator huquqi kerak emas.\n\n\"Yo'q\" - o'rnatmasdan shu papkadan ishga tushirish."] = "Установить AI Switch на компьютер?\n\nПосле установки появятся ярлык в меню «Пуск», команда aiswitch в терминале и запись в «Установленных приложениях» Windows для удаления. Права администратора не нужны.\n\n«Нет» - запустить из этой папки без установки.";
            d["O'rnatib bo'lmadi: {0}"] = "Установка не удалась: {0}";
            d["AI Switch kompyuterdan o'chirilsinmi?"] = "Удалить AI Switch с компьютера?";
            // Two paragraphs. The quoted answer 'Yo'q' becomes «Нет» in the value.
            d["Saqlangan login'lar va sozlamalar ham o'chirilsinmi?\n\n\"Yo'q\" desangiz, ular qoladi va qayta o'rnatganda tiklanadi."] = "Удалить и сохранённые входы и настройки?\n\nЕсли выбрать «Нет», они останутся и вернутся при повторной установке.";
            d["O'chirib bo'lmadi: {0}"] = "Удаление не удалось: {0}";
            d["AI Switch - birinchi sozlash"] = "AI Switch - первая настройка";
            d["AI Switch'ga xush kelibsiz"] = "Добро пожаловать в AI Switch";
            d["Topilgan vositalar"] = "Найденные инструменты";
            // '{0} ta' is a count. The Russian moves the number after a colon, while the domain
            // names in the example list stay unchanged.
            d["Brauzer profillari: {0} ta. Veb akkauntlarni (chatgpt.com, gemini.google.com, ...) keyin \"Veb akkaunt qo'shish\" bilan qo'shasiz."] = "Профилей браузера: {0}. Веб-аккаунты (chatgpt.com, gemini.google.com, ...) добавите позже кнопкой «Добавить веб-аккаунт».";
            d["{0}: limitlar ko'rsatiladi."] = "{0}: лимиты будут показаны.";
            // Three slots: a heading, the login in brackets and a proposed name in escaped double
            // quotes.
            d["{0}: joriy login'ni ({1}) \"{2}\" nomi bilan saqlash"] = "{0}: сохранить текущий вход ({1}) как \"{2}\"";
            // The count {1} goes after a colon in Russian ('сохранено аккаунтов: {1}'), so 1 and 5
            // both read correctly.
            d["{0}: {1} ta akkaunt saqlangan."] = "{0}: сохранено аккаунтов: {1}.";
            d["{0}: o'rnatilgan, lekin login yo'q."] = "{0}: установлен, но вход не выполнен.";
            // The settings path contains two escaped backslashes in the source. 'status line' and
            // 'hook' stay as the names of the two mechanisms.
            d["Claude Code: terminal pastida limit foizlari va limit tugaganda bildirishnoma (status line va hook; ~\\.claude\\settings.json dan zaxira olinadi)"] = "Claude Code: проценты лимитов внизу терминала и уведомление при исчерпании лимита (status line и hook; делается резервная копия ~\\.claude\\settings.json)";
            d["Hech qanday AI vositasi topilmadi. Claude Code yoki Codex o'rnatilgach, ilova ularni o'zi topadi."] = "AI-инструменты не найдены. Когда Claude Code или Codex будут установлены, приложение найдёт их само.";
            d["Ilova"] = "Приложение";
            // The bracketed note is part of this key. The same label without it is a separate key
            // earlier on.
            d["Windows bilan ishga tushsin (tray'da jim ochiladi)"] = "Запускать вместе с Windows (тихо в трее)";
            d["Tayyor"] = "Готово";
            d["Soat yonidagi ko'rsatkich"] = "Индикатор у часов";
            // Indicator style names. The values describe each style rather than copying the word
            // structure ('Donut (ikki yarim)' becomes 'Разделённый пончик'), which is fine because
            // only the key has to match.
            d["Ko'rsatkich uslubi"] = "Стиль индикатора";
            d["Chiziqlar"] = "Полосы";
            d["Donut (ikki yarim)"] = "Разделённый пончик";
            d["Ikki halqa"] = "Два кольца";
            d["Katta raqamlar"] = "Крупные цифры";
            d["Spidometr"] = "Спидометр";
            d["Minimal"] = "Минимальный";
            // Option labels for what is shown in the centre and under the number, and how the
            // colour is chosen. Each option is a separate key.
            d["Markazda"] = "В центре";
            d["Xizmat belgisi"] = "Значок сервиса";
            d["Akkaunt harfi"] = "Буква аккаунта";
            d["Raqam ostida"] = "Под числом";
            d["Nomi"] = "Название";
            d["Tiklanish vaqti"] = "Время сброса";
            d["Hech narsa"] = "Ничего";
            d["Rang"] = "Цвет";
            d["Limit darajasi"] = "По уровню лимита";
            d["Xizmat rangi"] = "Цвет сервиса";
            d["Ko'rsatkichlar"] = "Показатели";
            // Combinations are written with ' + ' and spaces, and each combination is its own key.
            d["sessiya + hafta"] = "сессия + неделя";
            d["sessiya + model"] = "сессия + модель";
            d["hafta + model"] = "неделя + модель";
            d["sessiya"] = "сессия";
            d["model"] = "модель";
            // Uzbek puts the percent first and Russian last. With {0} = 35 the value gives
            // 'осталось 35%'.
            d["{0}% qoldi"] = "осталось {0}%";
            d["Foiz"] = "Процент";
            d["Ishlatilgan"] = "Использовано";
            d["Qolgan"] = "Осталось";
            d["Tarix"] = "История";
            d["Ko'rsatkich"] = "Индикатор";
            d["Haqida"] = "О программе";
            d["Dasturdan chiqish"] = "Выйти из программы";
            d["Sozlamalar..."] = "Настройки...";
            d["tanlangan"] = "выбрано";
            d["Yangilanmoqda…"] = "Обновление…";
            // The middle dot '·' with spaces around it is a literal separator before the time
            // slot.
            d["Limitlar yangilangan · {0}"] = "Лимиты обновлены · {0}";
            d["{0} {1} faol"] = "{0} {1} активен";
            // The Russian inserts a colon. {0} = 'A' and {1} = '18:00' give 'A лимит: сброс в
            // 18:00'.
            d["{0} limit {1} da tiklanadi"] = "{0} лимит: сброс в {1}";
            d["yoyilgan"] = "развёрнуто";
            d["Holat"] = "Статус";
            d["Login"] = "Вход";
            // Same pattern as the earlier 'Login {0} gacha ({1} kun)' key but without the leading
            // word. The two are independent entries.
            d["{0} gacha ({1} kun)"] = "до {0} ({1} дн)";
            d["muddati tugagan — qayta kiring"] = "истёк — войдите снова";
            d["Tarif"] = "Тариф";
            // 'Ma'lumot' is rendered as 'Источник'. A value need not be a word-for-word match,
            // since only the key is compared.
            d["Ma'lumot"] = "Источник";
            d["Hali tarix yo'q. Limitlar kuzatila boshlagach, har bir akkauntning grafigi shu yerda ko'rinadi."] = "Истории пока нет. Когда лимиты начнут отслеживаться, здесь появится график каждого аккаунта.";
            d["Ko'rinish"] = "Вид";
            d["Vazifalar panelida shunday ko'rinadi"] = "Так это выглядит на панели задач";
            d["Hozir o'chirilgan — quyida yoqing"] = "Сейчас выключен — включите ниже";
            d["Versiya {0}"] = "Версия {0}";
            d["Ma'lumotlar"] = "Данные";
            d["Ma'lumotlar papkasi"] = "Папка данных";
            d["Ma'lumotlar papkasini ochish"] = "Открыть папку данных";
            d["Dastur, yorliqlar va terminal buyrug'i o'chiriladi"] = "Удаляются приложение, ярлыки и команда терминала";
            d["Tray va soat yonidagi ko'rsatkich ham yopiladi"] = "Значок в трее и индикатор у часов тоже закроются";
            d["Limit"] = "Лимит";
            d["Davr"] = "Период";
            d["Ikkalasi"] = "Оба";
            // The numbers in these period labels are plain text in both key and value.
            d["24 soat"] = "24 часа";
            d["7 kun"] = "7 дней";
            d["30 kun"] = "30 дней";
            // Summary fragments with one slot followed by '%'. With {0} = 62, 'o'rtacha {0}%'
            // becomes 'в среднем 62%'.
            d["o'rtacha {0}%"] = "в среднем {0}%";
            d["eng yuqori {0}%"] = "максимум {0}%";
            // The Russian puts the count after a colon ('лимит исчерпан: {0}'), so the text stays
            // grammatical for any number.
            d["limitga {0} marta tushgan"] = "лимит исчерпан: {0}";
            d["limitga tushmagan"] = "лимит не исчерпывался";
            d["hozir {0}%"] = "сейчас {0}%";
            d["hafta hozir {0}%"] = "неделя сейчас {0}%";
            d["Bu davrda ma'lumot yo'q"] = "Нет данных за этот период";
            d["Hodisalar"] = "События";
            d["Bu davrda hodisa yo'q"] = "За этот период событий нет";
            d["Veb"] = "Веб";
            d["limit"] = "лимит";
            // The value equals the key: only slots, a colon and the single '→' character, so there
            // is nothing to translate.
            d["{0}: {1} → {2}"] = "{0}: {1} → {2}";
            // Four slots, with {3} inside the bracketed note before 'в лимите'.
            d["{0}: {1} → {2} (avtomatik, {3} limitda)"] = "{0}: {1} → {2} (автоматически, {3} в лимите)";
            // Event lines come in pairs that differ only by the colon after {0} ('{0} {1} ...'
            // versus '{0}: {1} ...'). Each spelling is a separate key, so both must be kept.
            d["{0} {1} limitga tushdi"] = "{0} {1}: лимит исчерпан";
            d["{0}: {1} limitga tushdi"] = "{0}: {1} — лимит исчерпан";
            d["{0} {1}: {2} limit tiklandi"] = "{0} {1}: {2} лимит сброшен";
            d["{0} {1} qo'shildi"] = "{0} {1} добавлен";
            d["{0}: {1} qo'shildi"] = "{0}: {1} добавлен";
            d["{0} {1} o'chirildi"] = "{0} {1} удалён";
            d["{0}: {1} o'chirildi"] = "{0}: {1} удалён";
            // The export labels keep 'CSV' as a literal format name.
            d["Eksport"] = "Экспорт";
            d["Tarixni CSV ga eksport qilish"] = "Экспорт истории в CSV";
            d["CSV fayl"] = "Файл CSV";
            d["Barcha fayllar"] = "Все файлы";
            d["Tarix CSV ga saqlandi"] = "История сохранена в CSV";
            // 'Строк: {0}' places the row count after a colon. With {0} = 120 and {1} = 'x' the
            // value gives 'Строк: 120 · x'.
            d["{0} qator · {1}"] = "Строк: {0} · {1}";
            d["Papkani ochish"] = "Показать в папке";
            d["Eksport qilib bo'lmadi"] = "Не удалось экспортировать";
            d["Saqlandi: {0} ({1} qator)"] = "Сохранено: {0} (строк: {1})";
            // '--days' and the example '--days 7' are literal options and stay in Latin letters.
            d["--days musbat butun son bo'lsin, masalan: --days 7"] = "--days должно быть положительным целым числом, например: --days 7";
            d["Noma'lum parametr: {0}"] = "Неизвестный параметр: {0}";
            // Only the example output file name changes, from 'tarix.csv' to 'history.csv'. The
            // options '--csv', '--days 7' and '--out' stay literal.
            d["Masalan: aiswitch history --csv --days 7 --out tarix.csv"] = "Например: aiswitch history --csv --days 7 --out history.csv";
            // These menu captions end in three periods, which is a different string from the
            // single '…' character used in other keys.
            d["Claude Code akkaunti..."] = "Аккаунт Claude Code...";
            d["ChatGPT Codex akkaunti..."] = "Аккаунт ChatGPT Codex...";
            d["Veb akkaunt (brauzer profili)..."] = "Веб-аккаунт (профиль браузера)...";
            d["Joriy login'ni saqlash: {0}"] = "Сохранить текущий вход: {0}";
            // Shortcut-help labels. The key combinations themselves are not part of these texts,
            // so only words are translated.
            d["Klaviatura yorliqlari"] = "Сочетания клавиш";
            d["Bo'limlar orasida o'tish"] = "Переход между разделами";
            d["Keyingi bo'lim"] = "Следующий раздел";
            d["Oldingi bo'lim"] = "Предыдущий раздел";
            d["Qo'shish menyusi"] = "Меню «Добавить»";
            d["Tarixni CSV ga eksport qilish (Tarix bo'limida)"] = "Экспорт истории в CSV (в разделе «История»)";
            d["Limitlarni yangilash"] = "Обновить лимиты";
            d["Shu ro'yxat"] = "Этот список";
            d["Tray oynachasini yopish"] = "Закрыть окно из трея";
            // Compact durations: the keys use 'daq', 's' and 'k', and the values use 'мин', 'ч'
            // and 'д'. Two-slot forms pair a larger and a smaller unit: '{0} s {1} daq' with 2 and
            // 30 gives '2 ч 30 мин', and '{0} k {1} s' with 1 and 4 gives '1 д 4 ч'.
            d["{0} daq"] = "{0} мин";
            d["{0} s"] = "{0} ч";
            d["{0} s {1} daq"] = "{0} ч {1} мин";
            d["{0} k"] = "{0} д";
            d["{0} k {1} s"] = "{0} д {1} ч";
            // The capitalised and lower-case forecast sentences are both present because keys are
            // case-sensitive. The tilde in the Russian value marks the time as approximate.
            d["Shu tezlikda ~{0} da tugaydi"] = "При таком темпе закончится ~в {0}";
            d["shu tezlikda ~{0} da tugaydi"] = "при таком темпе закончится ~в {0}";
            d["Tiklanishgacha yetadi"] = "Хватит до сброса";
            d["tiklanishgacha yetadi"] = "хватит до сброса";
            // The tilde stays in front of the time slot. With {1} = '16:40' the value ends in
            // 'закончится ~в 16:40'.
            d["{0} ~{1} da tugaydi"] = "{0} лимит закончится ~в {1}";
            // '↻' is a literal symbol followed by a reset time in {2}. The keys with and without
            // the bracketed part are separate entries.
            d["{0} ~{1} da tugaydi (↻ {2})"] = "{0} лимит закончится ~в {1} (↻ {2})";
            d["~{0} da tugaydi"] = "закончится ~в {0}";
            d["~{0} da tugaydi (↻ {1})"] = "закончится ~в {0} (↻ {1})";
            d["Prognoz"] = "Прогноз";
            // Ends with a colon because a value follows. The Russian turns the Uzbek conditional
            // into 'Если перейти на {0}:'.
            d["{0} ga o'tsangiz:"] = "Если перейти на {0}:";
            d["Limitda"] = "Лимит исчерпан";
            // The middle dot, the '↻' symbol and the slot are all literal in both key and value.
            d["Limitda · ↻ {0}"] = "Лимит исчерпан · ↻ {0}";
            d["{0} limitda"] = "{0}: лимит исчерпан";
            // The percent sign directly follows {1} in both texts.
            d["{0}: limit {1}%"] = "{0}: лимит {1}%";
            d["Boshqa xizmatlar"] = "Другие сервисы";
            d["VS Code'da Copilot ishlatilganda yangilanadi"] = "Обновляется, когда Copilot используется в VS Code";
            // These menu captions end in three periods and must keep them to match.
            d["Nom va rang..."] = "Имя и цвет...";
            d["Qayta kirish..."] = "Войти снова...";
            d["O'chirish..."] = "Удалить...";
            d["ChatGPT, Gemini, claude.ai va boshqalar"] = "ChatGPT, Gemini, claude.ai и другие";
            // An em dash separates the slot from the action text.
            d["{0} — keyingi akkauntga o'tish"] = "{0} — перейти на следующий аккаунт";
            d["Istalgan dasturdan, oyna ochmasdan; natija bildirishnomada ko'rinadi"] = "Из любой программы, не открывая окно; результат — в уведомлении";
            // {0} carries the key combination text, and the Russian keeps it right after
            // 'Занято:'.
            d["Band: {0} ni boshqa dastur egallagan. Birikmani o'zgartiring yoki o'sha dasturda bo'shating."] = "Занято: {0} уже использует другая программа. Измените сочетание или освободите его в той программе.";
            d["Buyruq qatorida ruxsat etilmagan belgi bor - ishga tushirilmadi."] = "В командной строке есть недопустимый символ - запуск отменён.";
            // This key writes 'F1-F24' with a hyphen, while the later prompts write 'F1–F24' with
            // an en dash. These are different characters, so each key must be copied exactly from
            // its own source. 'Ctrl+Shift+F12' stays literal.
            d["Tugmalar birikmasi tanilmadi: {0}. Namuna: Ctrl+Shift+F12 (Ctrl, Alt yoki Win + harf, raqam yoki F1-F24)."] = "Сочетание не распознано: {0}. Пример: Ctrl+Shift+F12 (Ctrl, Alt или Win + буква, цифра или F1-F24).";
            // 'AltGr' is a key name and stays in Latin letters.
            d["Diqqat: ba'zi klaviaturalarda bu AltGr+harf bilan bir xil - matn yozayotganda tasodifan ishlashi mumkin."] = "Внимание: на некоторых клавиатурах это то же, что AltGr+буква - может сработать случайно при наборе текста.";
            // 'aiswitch set hotkey.next on' is a literal command and is copied unchanged.
            d["Tezkor tugma hozir o'chiq. Yoqish: aiswitch set hotkey.next on"] = "Горячая клавиша сейчас выключена. Включить: aiswitch set hotkey.next on";
            d["Tugmalar birikmasi"] = "Сочетание клавиш";
            d["O'zgartirish"] = "Изменить";
            d["Tugmalar birikmasini o'zgartirish"] = "Изменить сочетание клавиш";
            // This key uses em dashes, while the similar console warning above uses hyphens. They
            // are separate entries.
            d["{0}: ba'zi klaviaturalarda AltGr+harf bilan bir xil — matn yozayotganda tasodifan ishlashi mumkin. F-tugmali birikma xavfsizroq."] = "{0}: на некоторых клавиатурах это то же, что AltGr+буква — может сработать случайно при наборе текста. Сочетание с F-клавишей безопаснее.";
            // Brackets with an em dash, and 'o'chiq' becomes the abbreviation 'выкл.'.
            d["Claude: keyingi akkaunt (o'chiq — Sozlamalarda yoqiladi)"] = "Claude: следующий аккаунт (выкл. — включается в Настройках)";
            d["Yangi birikmani klaviaturada bosing: Ctrl, Alt yoki Win bilan birga harf, raqam yoki F1–F24. Masalan: Ctrl+Shift+F12."] = "Нажмите новое сочетание на клавиатуре: Ctrl, Alt или Win вместе с буквой, цифрой или F1–F24. Например: Ctrl+Shift+F12.";
            d["Bu tugma qo'llanmaydi — harf, raqam yoki F1–F24 ni tanlang."] = "Эта клавиша не поддерживается — выберите букву, цифру или F1–F24.";
            d["Ctrl, Alt yoki Win bilan birga bosing."] = "Нажмите вместе с Ctrl, Alt или Win.";
            d["Claude: keyingi akkauntga o'tish (istalgan dasturdan)"] = "Claude: следующий аккаунт (из любой программы)";
            // The em dash separates the two halves of each sentence in both texts.
            d["Hozir boshqa amal bajarilmoqda — birozdan keyin qayta bosing."] = "Сейчас выполняется другое действие — нажмите ещё раз чуть позже.";
            d["Holat hali o'qilmadi — birozdan keyin qayta bosing."] = "Состояние ещё не загружено — нажмите ещё раз чуть позже.";
            d["Nom va rang"] = "Имя и цвет";
            d["Nom"] = "Имя";
            // {0} shows the fallback name in brackets in both texts.
            d["Bo'sh qoldirsangiz - akkaunt nomi ({0}) ko'rinadi."] = "Если оставить пустым, будет показано имя аккаунта ({0}).";
            // Display names of the colour choices. Each is a single capitalised word matched
            // exactly.
            d["Ko'k"] = "Синий";
            d["Yashil"] = "Зелёный";
            d["To'q sariq"] = "Оранжевый";
            d["Binafsha"] = "Фиолетовый";
            d["Pushti"] = "Розовый";
            d["Kulrang"] = "Серый";
            // {0} is the rejected colour and {1} the list of accepted ones.
            d["Rang noto'g'ri: {0}. Mavjud: {1}"] = "Неверный цвет: {0}. Доступны: {1}";
            // The alias text in the example is translated ('Ish' becomes 'Работа'), while '--color
            // green' stays literal because it is an option and its value.
            d["Masalan: aiswitch alias B \"Ish\" --color green"] = "Пример: aiswitch alias B \"Работа\" --color green";
            // Three slots: the name, the alias and the colour, with hyphens between label and
            // value.
            d["{0}: taxallus - {1}, rang - {2}"] = "{0}: псевдоним - {1}, цвет - {2}";
            d["{0}: taxallus va rang olib tashlandi"] = "{0}: псевдоним и цвет удалены";
            d["Claude Code hozir login kalitini yangilayapti. Bir necha soniyadan keyin qayta urinib ko'ring."] = "Claude Code сейчас обновляет ключ входа. Повторите через несколько секунд.";
            d["Akkauntlar ro'yxatini yangilab bo'lmadi: {0}"] = "Не удалось обновить список аккаунтов: {0}";
            // Each failure message ends with the reason slot after a colon or after 'Sabab:'. The
            // value keeps that slot at the end.
            d["Almashtirib bo'lmadi, hozirgi login o'zgarmadi. Sabab: {0}"] = "Переключить не удалось, текущий вход не изменён. Причина: {0}";
            d["Almashtirish paytida login faylini boshqa dastur o'zgartirdi - fayl o'sha holatda qoldirildi. Holatni tekshirib, qayta urinib ko'ring."] = "Во время переключения файл входа изменила другая программа - файл оставлен как есть. Проверьте состояние и повторите.";
            d["Almashtirish yarim yo'lda to'xtadi va login faylini asl holiga qaytarib bo'lmadi. Sabab: {0}"] = "Переключение остановилось на полпути, и файл входа не удалось вернуть в исходное состояние. Причина: {0}";
            // {0} stays in ASCII single quotes in both texts.
            d["Oldingi login '{0}' profilida saqlangan."] = "Прежний вход сохранён в профиле '{0}'.";
            // 'backups' is a folder name and stays literal inside the brackets.
            d["Oldingi login zaxiraga olingan (backups papkasi)."] = "Прежний вход сохранён в резервной копии (папка backups).";
            d["'{0}' profili buzilgan (ichida login topilmadi). Bu akkauntga qayta kiring."] = "Профиль '{0}' повреждён (внутри нет входа). Войдите в этот аккаунт заново.";
            d["Hisobot saqlandi: {0}"] = "Отчёт сохранён: {0}";
            d["Muammo topilmadi."] = "Проблем не найдено.";
            // Each count goes after a dash ('ошибок - {0}, предупреждений - {1}'), so the nouns
            // need no plural agreement with the numbers.
            d["Topildi: {0} ta xato, {1} ta ogohlantirish."] = "Найдено: ошибок - {0}, предупреждений - {1}.";
            // Only the example file name changes, from 'hisobot.txt' to 'report.txt'. 'doctor
            // --report --out' stays literal.
            d["To'liq hisobot (yordam so'rash uchun, shaxsiy ma'lumot yashirilgan): aiswitch doctor --report --out hisobot.txt"] = "Полный отчёт (для обращения за помощью; личные данные скрыты): aiswitch doctor --report --out report.txt";
            d["Diagnostika hisoboti"] = "Диагностический отчёт";
            d["Nusxalash"] = "Копировать";
            d["Diagnostika hisobotini nusxalash"] = "Скопировать диагностический отчёт";
            // 'Ctrl+V' is a key combination and stays literal.
            d["Nusxalandi. Endi uni xabarga qo'ying (Ctrl+V) va yuborishdan oldin ko'zdan kechiring."] = "Скопировано. Вставьте в сообщение (Ctrl+V) и просмотрите перед отправкой.";
            d["Nusxalab bo'lmadi: {0}"] = "Не удалось скопировать: {0}";
            d["Versiyalar, tekshiruvlar va loglarning oxirgi qatorlari — email, kalit va shaxsiy yo'llarsiz. Hech qayerga yuborilmaydi."] = "Версии, проверки и последние строки журналов — без почты, ключей и личных путей. Никуда не отправляется.";
            d["{0}: tekshirib bo'lmadi - {1}"] = "{0}: не удалось проверить - {1}";
            // The on/off words become the abbreviations 'вкл.' and 'выкл.', each ending in a
            // period.
            d["yoqiq"] = "вкл.";
            d["o'chiq"] = "выкл.";
            d["o'rnatilgan"] = "установлена";
            d["o'rnatilmagan nusxa (manba yoki portable)"] = "не установлена (сборка из исходников или portable)";
            d["o'rnatilmagan nusxa"] = "не установлена";
            // Three slots: two separated by ' - ', then the third after a colon.
            d["AI Switch {0} - {1}: {2}"] = "AI Switch {0} - {1}: {2}";
            // 'AI_SWITCH_HOME' is an environment variable and stays literal. {0} sits in brackets.
            d["Sinov muhiti: ma'lumot papkasi AI_SWITCH_HOME bilan berilgan ({0})."] = "Тестовая среда: папка данных задана через AI_SWITCH_HOME ({0}).";
            d["Ilova ishini o'zgartiradigan muhit o'zgaruvchilari berilgan: {0}"] = "Заданы переменные среды, меняющие работу приложения: {0}";
            d["Ilova (tray) ishlayapti."] = "Приложение (трей) запущено.";
            d["Ilova (tray) ishlamayapti - bildirishnoma va soat yonidagi ko'rsatkich yo'q."] = "Приложение (трей) не запущено - нет уведомлений и индикатора у часов.";
            d["aiswitch buyrug'i PATH'da yo'q - terminalda to'liq yo'li bilan ishlatiladi."] = "Команды aiswitch нет в PATH - в терминале используйте полный путь.";
            // {0} is a path after a colon in both texts.
            d["PATH'dagi aiswitch mavjud bo'lmagan faylga qaragan: {0}"] = "aiswitch в PATH указывает на несуществующий файл: {0}";
            d["Ilovani qayta o'rnating (o'rnatuvchi yo'lni to'g'rilaydi)."] = "Переустановите приложение (установщик исправит путь).";
            d["PATH'dagi aiswitch boshqa nusxa: {0}"] = "aiswitch в PATH - другая копия: {0}";
            d["Akkauntlar ro'yxati o'qilmadi: {0}"] = "Не удалось прочитать список аккаунтов: {0}";
            // '{0} / {1}' uses space, slash, space between the two names, and {2} carries the
            // reason.
            d["{0} / {1}: saqlangan login o'qilmadi - {2}"] = "{0} / {1}: не удалось прочитать сохранённый вход - {2}";
            d["Akkauntni qayta qo'shing: aiswitch add {0}"] = "Добавьте аккаунт заново: aiswitch add {0}";
            // {0} is a count after a colon in Russian, and {1} is a detail in brackets.
            d["Saqlangan akkauntlar: {0} ta, hammasi o'qiladi ({1})."] = "Сохранённых аккаунтов: {0}, все читаются ({1}).";
            d["Buzilgan fayl nusxasi saqlangan: {0} ({1}). Ilova zaxira nusxadan davom etgan."] = "Сохранена копия повреждённого файла: {0} ({1}). Приложение продолжило работу с резервной копии.";
            d["Akkauntlar va sozlamalar joyida bo'lsa, bu faylni o'chirib tashlash mumkin."] = "Если аккаунты и настройки на месте, этот файл можно удалить.";
            // The count follows 'Временных папок:', so no plural form is needed.
            d["Vaqtinchalik papkalar: {0} ta (hozir ishlayotgan amal bo'lmasa, keyingi ishga tushishda tozalanadi)."] = "Временных папок: {0} (будут очищены при следующем запуске, если сейчас не идёт операция).";
            // 'logs\switch.log' is written with an escaped backslash in the source and stays
            // literal.
            d["Oxirgi 7 kunda {0} marta akkaunt almashtirish o'tmadi (logs\\switch.log)."] = "За последние 7 дней переключение аккаунта не удалось {0} раз (logs\\switch.log).";
            d["Tafsiloti hisobotda: aiswitch doctor --report"] = "Подробности в отчёте: aiswitch doctor --report";
            // The log path stays literal, and the Russian moves the count after a colon.
            d["Oxirgi 7 kunda ilovada {0} ta kutilmagan xato yozilgan (logs\\gui-error.log)."] = "За последние 7 дней в приложении записано непредвиденных ошибок: {0} (logs\\gui-error.log).";
            // 'aiswitch install-hooks' is a literal subcommand in brackets.
            d["Claude Code status line va limit hook'i o'rnatilmagan (o'rnatish: aiswitch install-hooks)."] = "Строка состояния и хук лимита Claude Code не установлены (установить: aiswitch install-hooks).";
            d["Claude Code sozlamalar fayli o'qilmadi (JSON buzilgan): {0}"] = "Не удалось прочитать файл настроек Claude Code (повреждён JSON): {0}";
            d["Claude Code'da boshqa status line o'rnatilgan - AI Switch ko'rsatkichi unga tegmaydi."] = "В Claude Code установлена другая строка состояния - AI Switch её не трогает.";
            d["Claude Code sozlamasida eski claude-switch hook'i qolgan."] = "В настройках Claude Code остался старый хук claude-switch.";
            d["Yangilash: aiswitch install-hooks"] = "Обновить: aiswitch install-hooks";
            d["Claude Code sozlamasidagi status line yoki hook mavjud bo'lmagan faylga qaragan: {0}"] = "Строка состояния или хук в настройках Claude Code указывает на несуществующий файл: {0}";
            // 'aiswitch.exe' stays literal inside the brackets.
            d["Claude Code status line va hook'i o'rnatilgan (boshqa nusxadagi aiswitch.exe ga qaragan)."] = "Строка состояния и хук Claude Code установлены (указывают на другую копию aiswitch.exe).";
            d["Claude Code status line va hook'i o'rnatilgan."] = "Строка состояния и хук Claude Code установлены.";
            // Three slots: the name, a time after 'до' and the server answer in brackets.
            d["{0}: limit so'rovi {1} gacha to'xtatilgan (server javobi: {2})."] = "{0}: запросы лимита приостановлены до {1} (ответ сервера: {2}).";
            d["Claude Code: claude buyrug'i PATH'da topilmadi - akkaunt qo'shish va kalitni yangilash ishlamaydi."] = "Claude Code: команда claude не найдена в PATH - добавление аккаунтов и обновление ключей не работают.";
            d["Claude Code'ni o'rnating yoki uning papkasini PATH'ga qo'shing."] = "Установите Claude Code или добавьте его папку в PATH.";
            d["Claude Code: {0}"] = "Claude Code: {0}";
            // 'CLAUDE_CONFIG_DIR' is an environment variable and stays literal before the path
            // slot.
            d["CLAUDE_CONFIG_DIR berilgan - login shu papkadan o'qiladi: {0}"] = "Задана CLAUDE_CONFIG_DIR - вход читается из этой папки: {0}";
            // The escaped quotes around the Windows dialog name become ordinary quotes around its
            // Russian name.
            d["Ularni olib tashlang (Windows: \"Muhit o'zgaruvchilari\") va terminalni qayta oching."] = "Удалите их (Windows: \"Переменные среды\") и откройте терминал заново.";
            d["Claude Code'ga kirilmagan (login fayli yo'q)."] = "Вход в Claude Code не выполнен (нет файла входа).";
            d["Claude Code: faol login saqlangan akkauntga mos ({0} ta akkaunt saqlangan)."] = "Claude Code: активный вход соответствует сохранённому аккаунту (сохранено: {0}).";
            d["Claude Code: hozirgi login saqlanmagan (saqlash: aiswitch save <nom>)."] = "Claude Code: текущий вход не сохранён (сохранить: aiswitch save <имя>).";
            d["Tuzatish: aiswitch use {0}"] = "Исправить: aiswitch use {0}";
            d["Codex: topilmadi (o'rnatilmagan) - tekshirilmadi."] = "Codex: не найден (не установлен) - проверка пропущена.";
            d["Codex: codex buyrug'i PATH'da topilmadi - akkaunt qo'shish ishlamaydi."] = "Codex: команда codex не найдена в PATH - добавление аккаунтов не работает.";
            d["Codex: {0}"] = "Codex: {0}";
            d["CODEX_HOME berilgan - login shu papkadan o'qiladi: {0}"] = "Задана CODEX_HOME - вход читается из этой папки: {0}";
            // The configuration line is given verbatim with escaped quotes around file, so it can
            // be copied. 'codex login' stays literal.
            d["Codex config.toml faylida: cli_auth_credentials_store = \"file\", keyin qayta kiring (codex login)."] = "В config.toml Codex: cli_auth_credentials_store = \"file\", затем войдите заново (codex login).";
            // 'auth.json' is a file name and stays literal in both texts.
            d["Codex'ga kirilmagan (auth.json yo'q)."] = "Вход в Codex не выполнен (нет auth.json).";
            d["Codex login'ni faylda saqlaydi (auth.json) - almashtirish ishlaydi."] = "Codex хранит вход в файле (auth.json) - переключение работает.";
            // 'OPENAI_API_KEY' is an environment variable, and {0} sits in brackets after it.
            d["OPENAI_API_KEY berilgan ({0}) - Codex obuna o'rniga API kalit bilan ishlashi mumkin."] = "Задан OPENAI_API_KEY ({0}) - Codex может работать по API-ключу вместо подписки.";
            // Three slots separated by semicolons, each following a label and a colon.
            d["Til: {0}; Windows bilan ishga tushish: {1}; soat yonidagi ko'rsatkich: {2}."] = "Язык: {0}; запуск с Windows: {1}; индикатор у часов: {2}.";
            // Two slots, one per tool, each receiving an on/off word.
            d["Avtomatik o'tish - Claude: {0}, Codex: {1}."] = "Автопереключение - Claude: {0}, Codex: {1}.";
            d["Tezkor tugma o'chiq ({0})."] = "Горячая клавиша выключена ({0}).";
            d["Tezkor tugma yoqiq: {0}. Ba'zi klaviaturalarda bu AltGr+harf bilan bir xil - matn yozayotganda tasodifan ishlashi mumkin."] = "Горячая клавиша включена: {0}. На некоторых клавиатурах это то же, что AltGr+буква - может сработать случайно при наборе текста.";
            // 'hotkey.nextKeys Ctrl+Shift+F12' is a literal setting and value.
            d["Birikmani o'zgartiring: aiswitch set hotkey.nextKeys Ctrl+Shift+F12"] = "Измените сочетание: aiswitch set hotkey.nextKeys Ctrl+Shift+F12";
            d["Tezkor tugma yoqiq: {0}."] = "Горячая клавиша включена: {0}.";
            d["AI Switch diagnostika hisoboti"] = "Диагностический отчёт AI Switch";
            d["Vaqt: {0}"] = "Время: {0}";
            d["Tekshiruvlar"] = "Проверки";
            // The count moves after a colon ('последние строки: {0}').
            d["oxirgi {0} qator"] = "последние строки: {0}";
            d["Email, kalit, identifikator va foydalanuvchi papkasi yashirilgan; akkaunt nomlari qoladi. Yuborishdan oldin ko'zdan kechiring."] = "Почта, ключи, идентификаторы и папка пользователя скрыты; имена аккаунтов остаются. Просмотрите перед отправкой.";
            // 'index.json' is a file name and stays literal in brackets.
            d["Akkauntlar ro'yxati (index.json) o'qilmadi - zaxira nusxadan olindi. Keyingi saqlashda o'zi tiklanadi."] = "Список аккаунтов (index.json) не прочитан - взят из резервной копии. При следующем сохранении восстановится сам.";
            // 'usage.source server' is a literal setting and value at the end of the text.
            d["Limit manbasi - faqat mahalliy ma'lumot: serverga so'rov yuborilmadi. O'zgartirish: aiswitch set usage.source server"] = "Источник лимитов - только локальные данные: запрос на сервер не отправлен. Изменить: aiswitch set usage.source server";
            d["Endi ilova xizmat serverlariga so'rov yubormaydi: limitlar faqat shu kompyuterdagi ma'lumotdan olinadi (faol akkaunt uchun; nofaol akkauntlar limiti yangilanmaydi)."] = "Приложение больше не отправляет запросы сервисам: лимиты берутся только из данных на этом компьютере (для активного аккаунта; лимиты неактивных не обновляются).";
            d["Endi limitlar xizmat serveridan ham so'raladi - har akkauntning o'z login kaliti bilan. Kalit boshqa hech qayerga yuborilmaydi."] = "Теперь лимиты запрашиваются и с сервера сервиса - ключом входа самого аккаунта. Ключ больше никуда не отправляется.";
            d["Limit manbasi: faqat mahalliy ma'lumot - xizmat serverlariga so'rov yuborilmaydi."] = "Источник лимитов: только локальные данные - запросы сервисам не отправляются.";
            d["Limit manbasi: server va mahalliy ma'lumot."] = "Источник лимитов: сервер и локальные данные.";
            d["Limitlarni serverdan ham tekshirish"] = "Проверять лимиты и на сервере";
            d["Yoqiq: har akkaunt limiti o'z login kaliti bilan xizmat serveridan so'raladi (nofaol akkauntlar ham). O'chiq: faqat shu kompyuterdagi ma'lumot, serverga hech narsa yuborilmaydi."] = "Вкл.: лимит каждого аккаунта запрашивается с сервера сервиса его же ключом входа (и для неактивных). Выкл.: только данные на этом компьютере, на сервер ничего не отправляется.";
            // A long consent text. Any change to the source wording must be copied here exactly,
            // including the semicolon and the bracketed note, or the entry no longer matches.
            d["Avtomatik o'tish limit tugaganda akkauntni sizdan so'ramasdan almashtiradi. Ba'zi xizmatlarning foydalanish shartlari limitni chetlab o'tish uchun bir nechta akkaunt ishlatishni taqiqlaydi; oqibati (jumladan akkaunt cheklanishi) uchun javobgarlik sizda. Faqat o'zingizga tegishli va shunday ishlatishga ruxsat etilgan akkauntlar bilan yoqing."] = "Автопереключение меняет аккаунт без вопроса, когда лимит исчерпан. Условия некоторых сервисов запрещают использовать несколько аккаунтов для обхода лимитов; ответственность за последствия (включая ограничение аккаунта) лежит на вас. Включайте только с аккаунтами, которые принадлежат вам и которые разрешено так использовать.";
            d["AI Switch mustaqil dastur: Anthropic, OpenAI, GitHub, Microsoft yoki Google bilan bog'liq emas va ular tomonidan tasdiqlanmagan. Xizmat nomlari o'z egalarining tovar belgilaridir."] = "AI Switch - независимая программа: она не связана с Anthropic, OpenAI, GitHub, Microsoft или Google и не одобрена ими. Названия сервисов - товарные знаки их владельцев.";
            d["AI limitlarini kuzatish va ish/shaxsiy akkauntlarni boshqarish. Boshlashdan oldin ilova nima qilishini ko'rib chiqing."] = "Монитор лимитов ИИ и управление рабочими и личными аккаунтами. Перед началом посмотрите, что делает приложение.";
            d["Ilova nima qiladi"] = "Что делает приложение";
            d["O'qiydi: Claude Code, Codex va Cursor login fayllari, GitHub CLI akkauntlari ro'yxati, limit yozuvlari (Codex sessiya jurnallari, Claude Desktop limit tarixi, VS Code'dagi Copilot keshi) va brauzer profillari nomlari."] = "Читает: файлы входа Claude Code, Codex и Cursor, список аккаунтов GitHub CLI, записи о лимитах (журналы сессий Codex, история лимитов Claude Desktop, кэш Copilot в VS Code) и названия профилей браузера.";
            // 'DPAPI' stays literal in brackets in the value.
            d["Yozadi: saqlangan login'lar shu kompyuterda, Windows himoyasi (DPAPI) bilan shifrlangan holda turadi. Akkaunt almashtirilganda login fayli almashtiriladi."] = "Записывает: сохранённые входы хранятся на этом компьютере, зашифрованные защитой Windows (DPAPI). При смене аккаунта файл входа заменяется.";
            d["Yubormaydi: login va foydalanish ma'lumotlari ishlab chiquvchiga ham, uchinchi tomonga ham yuborilmaydi; telemetriya yo'q. Login kaliti faqat o'zini bergan xizmatga boradi - pastdagi tanlov yoqilgan bo'lsa."] = "Не отправляет: входы и данные об использовании не передаются ни разработчику, ни третьим лицам; телеметрии нет. Ключ входа уходит только сервису, который его выдал, - и только если включён параметр ниже.";
            d["Limit ma'lumoti"] = "Данные о лимитах";
            d["Yoqiq: har akkaunt limiti o'z login kaliti bilan xizmat serveridan so'raladi - aniqroq, nofaol akkauntlar ham ko'rinadi; xizmat shartlari bunday so'rovni cheklashi mumkin. O'chiq: faqat shu kompyuterdagi ma'lumot. Keyin Sozlamalarda o'zgartiriladi."] = "Вкл.: лимит каждого аккаунта запрашивается с сервера сервиса его же ключом входа - точнее, видны и неактивные аккаунты; условия сервиса могут ограничивать такие запросы. Выкл.: только данные на этом компьютере. Позже меняется в Настройках.";
            d["Davom etish bilan foydalanish shartlari va maxfiylik siyosatini qabul qilasiz."] = "Продолжая, вы принимаете условия использования и политику конфиденциальности.";
            d["Roziman, davom etish"] = "Согласен, продолжить";
            d["Shartlar"] = "Условия";
            d["Maxfiylik"] = "Конфиденциальность";
            d["Sozlash"] = "Настройка";
            d["Quyida kompyuteringizda topilganlar. Hammasini keyin Sozlamalarda o'zgartirsa bo'ladi."] = "Вот что найдено на вашем компьютере. Всё можно изменить позже в Настройках.";
            d["Qo'shimcha"] = "Дополнительно";
            d["Claude Code: limit tugaganda avtomatik o'tish"] = "Claude Code: переключаться автоматически при исчерпании лимита";
            // The default-off note is a separate key from the toggle label above it.
            d["Sukut bo'yicha o'chiq. Eng ko'p limiti qolgan akkauntga o'tadi"] = "По умолчанию выключено. Переключает на аккаунт с наибольшим остатком лимита";
            d["Codex: limit tugaganda avtomatik o'tish"] = "Codex: переключаться автоматически при исчерпании лимита";
            d["Sukut bo'yicha o'chiq. Keyin Codex'ni qayta ishga tushirasiz"] = "По умолчанию выключено. После этого перезапустите Codex";
            d["Ishni boshlash uchun bir martalik sozlash kerak. Ochish uchun shu yerni bosing."] = "Для начала работы нужна разовая настройка. Нажмите здесь, чтобы открыть.";
            d["Yoqilsinmi?"] = "Включить?";
            d["Sozlashni boshlash"] = "Начать настройку";
            // The reason slot follows a colon. The reason entries below start in lower case, like
            // other fragment texts.
            d["Kanal fayli qabul qilinmadi: {0}"] = "Файл канала не принят: {0}";
            d["Yangi versiya chiqqan: {0}"] = "Вышла новая версия: {0}";
            d["Ishlab chiquvchi xabari: {0}"] = "Сообщение разработчика: {0}";
            d["kanal fayli bo'sh"] = "файл канала пуст";
            d["kanal fayli juda katta"] = "файл канала слишком большой";
            d["kanal fayli formati noto'g'ri"] = "неверный формат файла канала";
            d["kanal fayli imzosi noto'g'ri"] = "неверная подпись файла канала";
            d["kanal fayli boshqa versiyada - ilovani yangilang"] = "файл канала в другом формате - обновите приложение";
            d["kanal fayli muddati o'tgan"] = "срок действия файла канала истёк";
            d["kanal fayli sanasi kelajakda"] = "дата файла канала в будущем";
            d["kanal fayli avval olingandan eski"] = "файл канала старее уже полученного";
            d["kanal manzili berilmagan"] = "адрес канала не задан";
            d["{0}: server so'rovi ishlab chiquvchi xabari bilan vaqtincha to'xtatilgan - limitlar mahalliy ma'lumotdan olinadi."] = "{0}: запросы к серверу временно приостановлены сообщением разработчика - лимиты берутся из локальных данных.";
            d["Kanal (yangilanish va xizmat xabarlari): sozlanmagan - hech narsa yuklanmaydi."] = "Канал (обновления и сообщения о сервисах): не настроен - ничего не загружается.";
            d["Kanal (yangilanish va xizmat xabarlari): sozlamada o'chirilgan."] = "Канал (обновления и сообщения о сервисах): отключён в настройках.";
            d["Kanal: qabul qilingan fayl yo'q - ichki standartlar ishlaydi."] = "Канал: принятого файла нет - действуют встроенные значения.";
            // '#{0}' prefixes the number with a literal '#'. With {0} = 12 the value begins
            // 'Канал: файл #12, действует до'.
            d["Kanal: fayl #{0}, {1} gacha amal qiladi."] = "Канал: файл #{0}, действует до {1}.";
            // The reason slot is followed by a period in both texts.
            d["Oxirgi tekshiruv xatosi: {0}."] = "Ошибка последней проверки: {0}.";
            d["Yangilanish va xizmat xabarlarini tekshirish"] = "Проверять обновления и сообщения о сервисах";
            d["Kuniga bir marta imzolangan kichik fayl yuklanadi: yangi versiya va xizmat o'zgarishlari haqida. So'rovda sizni tanitadigan hech narsa yo'q."] = "Раз в день загружается небольшой подписанный файл: о новых версиях и изменениях сервисов. В запросе нет ничего, что вас идентифицирует.";
            d["Huquqiy"] = "Правовая информация";
            d["Foydalanish shartlari"] = "Условия использования";
            d["Foydalanish shartlarini ochish"] = "Открыть условия использования";
            d["Maxfiylik siyosati"] = "Политика конфиденциальности";
            d["Maxfiylik siyosatini ochish"] = "Открыть политику конфиденциальности";
            d["Ishlab chiquvchi xabari"] = "Сообщение разработчика";
            d["Yoqish: aiswitch set channel.check on"] = "Включить: aiswitch set channel.check on";
            d["Ilova o'rnatilmagan - yangi versiya zip'ini saytdan yuklab oling."] = "Приложение не установлено - скачайте zip новой версии с сайта.";
            // '{1:0.0}' is a slot with a custom numeric format that shows one digit after the
            // decimal separator, so 12.34 is shown as '12.3'. The separator follows the formatting
            // culture. The specifier must be copied into the value unchanged; only 'MB' becomes
            // 'МБ'.
            d["Yuklanmoqda: {0} ({1:0.0} MB)"] = "Загрузка: {0} ({1:0.0} МБ)";
            d["Xesh va imzo tekshirildi."] = "Хеш и подпись проверены.";
            d["Ilova yopildi - uni Start menyusidan qayta oching."] = "Приложение закрыто - откройте его снова из меню «Пуск».";
            d["yangi versiya yo'q"] = "новой версии нет";
            d["yangilanish faylini yuklab bo'lmadi: {0}"] = "не удалось скачать файл обновления: {0}";
            // 'https' is a scheme name and stays literal.
            d["faqat https manzildan yuklanadi"] = "загрузка разрешена только по https";
            d["yangilanish fayli kutilganidan katta"] = "файл обновления больше ожидаемого";
            d["yangilanish fayli buzilgan: hajmi mos emas"] = "файл обновления повреждён: размер не совпадает";
            d["yangilanish fayli buzilgan: xeshi mos emas"] = "файл обновления повреждён: хеш не совпадает";
            // Rejection reasons for the update archive. Where there is a slot, it carries a file
            // name or path after a colon.
            d["yangilanish fayli zip emas: {0}"] = "файл обновления не является zip: {0}";
            d["yangilanish faylida ruxsat etilmagan yo'l: {0}"] = "в файле обновления недопустимый путь: {0}";
            d["yangilanish faylida takrorlangan nom: {0}"] = "в файле обновления повторяется имя: {0}";
            d["yangilanish fayli ochilganda juda katta"] = "файл обновления слишком большой после распаковки";
            d["yangilanish faylida {0} yo'q"] = "в файле обновления нет {0}";
            d["{0}: ilova fayli emas"] = "{0}: не файл приложения";
            // Three slots: a file name and two version texts.
            d["{0}: versiyasi {1}, kanalda {2}"] = "{0}: версия {1}, в канале указана {2}";
            d["ilova o'rnatilmagan - yangi versiya zip'ini o'zingiz oching"] = "приложение не установлено - распакуйте новую версию сами";
            d["Yangilandi: {0} {1}"] = "Обновлено: {0} {1}";
            d["oldingi versiya saqlanmagan"] = "предыдущая версия не сохранена";
            d["Oldingi versiyaga qaytarildi: {0} {1}"] = "Возвращена предыдущая версия: {0} {1}";
            d["(kanalda yuklash fayli ko'rsatilmagan - saytdan yuklab oling)"] = "(в канале не указан файл для загрузки - скачайте с сайта)";
            d["Eng yangi versiya o'rnatilgan: {0}"] = "Установлена последняя версия: {0}";
            d["yangi versiya nashriyot imzosisiz yoki imzosi ishonchsiz"] = "новая версия без подписи издателя или подпись не доверенная";
            d["yangi versiyani boshqa nashriyot imzolagan: {0}"] = "новая версия подписана другим издателем: {0}";
            // The publisher name sits in brackets in {0}.
            d["Nashriyot imzosi: ishonchli ({0})."] = "Подпись издателя: доверенная ({0}).";
            d["Nashriyot imzosi: yo'q (manbadan yig'ilgan yoki imzolanmagan nusxa)."] = "Подпись издателя: нет (сборка из исходников или неподписанная копия).";
            // '0x{1:X8}' prints {1} as eight upper-case hexadecimal digits after a literal '0x',
            // so 255 appears as '0x000000FF'. The specifier must stay intact in the value.
            d["Nashriyot imzosi: bor, lekin ishonchsiz ({0}; kod 0x{1:X8})."] = "Подпись издателя: есть, но не доверенная ({0}; код 0x{1:X8}).";
            d["Yangi versiyani o'rnatish"] = "Установить новую версию";
            d["O'rnatish"] = "Установить";
            d["Yuklab olinadi, xeshi va imzosi tekshiriladi, keyin ilova qayta ochiladi. Login'lar va sozlamalar o'zgarmaydi."] = "Файл скачивается, проверяются хеш и подпись, затем приложение перезапускается. Входы и настройки не меняются.";
            d["Yuklanmoqda va tekshirilmoqda..."] = "Загрузка и проверка...";
            // Two paragraphs separated by \n\n. {0} and {1} sit next to each other in the
            // question.
            d["{0} {1} versiyasiga yangilansinmi?\n\nFayl yuklab olinadi, xeshi va imzosi tekshiriladi, keyin ilova qayta ochiladi. Saqlangan login'lar va sozlamalar o'zgarmaydi."] = "Обновить {0} до версии {1}?\n\nФайл будет скачан, проверены хеш и подпись, затем приложение перезапустится. Сохранённые входы и настройки не меняются.";
            d["Yangilab bo'lmadi"] = "Не удалось обновить";
            // The device count is plain text, not a slot.
            d["Bir martalik to'lov, umrbod litsenziya, 3 ta kompyuter"] = "Разовая оплата, бессрочная лицензия, 3 компьютера";
            // The key pattern 'AISW-XXXXX-...' is kept literally in the example command.
            d["Masalan: aiswitch license set AISW-XXXXX-XXXXX-XXXXX-XXXXX"] = "Пример: aiswitch license set AISW-XXXXX-XXXXX-XXXXX-XXXXX";
            d["Faollashtirildi: {0}."] = "Активировано: {0}.";
            // The example device code and the subcommand 'license devices' stay literal.
            d["Masalan: aiswitch license release 3f2a9c1d (kodni aiswitch license devices ko'rsatadi)"] = "Пример: aiswitch license release 3f2a9c1d (код показывает aiswitch license devices)";
            d["Qurilma topilmadi yoki kod noaniq: {0}"] = "Устройство не найдено или код неоднозначен: {0}";
            // 'license activate' is a literal command after the slot.
            d["Bo'shatildi: {0}. Endi: aiswitch license activate"] = "Освобождено: {0}. Теперь: aiswitch license activate";
            d["Bu qurilmadagi litsenziya olib tashlandi."] = "Лицензия удалена с этого устройства.";
            // '<kod>' becomes '<код>', while the commands around it stay literal.
            d["Birini bo'shating: aiswitch license release <kod>, keyin: aiswitch license activate"] = "Освободите одно: aiswitch license release <код>, затем: aiswitch license activate";
            d["oxirgi marta: {0}"] = "последний раз: {0}";
            d["(shu qurilma)"] = "(это устройство)";
            // Lower-case reason fragments, matched exactly like every other key.
            d["ruxsatnoma formati noto'g'ri"] = "неверный формат разрешения";
            d["ruxsatnoma imzosi noto'g'ri"] = "неверная подпись разрешения";
            d["ruxsatnoma boshqa versiyada - ilovani yangilang"] = "разрешение другой версии - обновите приложение";
            d["ruxsatnoma boshqa qurilma uchun berilgan"] = "разрешение выдано для другого устройства";
            d["ruxsatnoma sanasi kelajakda"] = "дата разрешения в будущем";
            d["kalit bekor qilingan"] = "ключ отозван";
            d["Umrbod"] = "Бессрочная";
            d["Litsenziya: bu yig'ishda tekshirilmaydi - hamma funksiya ochiq."] = "Лицензия: в этой сборке не проверяется - все функции доступны.";
            d["Litsenziya: {0}"] = "Лицензия: {0}";
            // The reason slot is followed by a period in both texts.
            d["Ruxsatnoma ishlamayapti: {0}."] = "Разрешение недействительно: {0}.";
            d["Kalit topilmadi yoki noto'g'ri."] = "Ключ не найден или неверен.";
            d["Kalit allaqachon barcha ruxsat etilgan qurilmalarda faol."] = "Ключ уже активен на всех разрешённых устройствах.";
            d["Kalit bekor qilingan (pul qaytarilgan yoki bloklangan)."] = "Ключ отозван (возврат средств или блокировка).";
            // The limits '30 kunda 3 marta' are plain text and appear as numbers in the value.
            d["Boshqa qurilmani bo'shatish chegarasiga yetildi (30 kunda 3 marta). Yordam uchun sotuvchiga yozing."] = "Достигнут лимит освобождения устройств (3 раза за 30 дней). Обратитесь к продавцу.";
            d["Bu qurilma kalitda topilmadi."] = "Это устройство не зарегистрировано для ключа.";
            d["Juda ko'p urinish - birozdan keyin qayta urinib ko'ring."] = "Слишком много попыток - попробуйте позже.";
            d["Aktivatsiya serveri so'rovni rad etdi."] = "Сервер активации отклонил запрос.";
            d["Aktivatsiya serveri manzili berilmagan."] = "Сервер активации не настроен.";
            d["server javobi tanilmadi"] = "ответ сервера не распознан";
            d["Aktivatsiya serveriga ulanib bo'lmadi: {0}"] = "Не удалось подключиться к серверу активации: {0}";
            d["manzil yaroqsiz"] = "недопустимый адрес";
            d["Kalit kiritilmagan: aiswitch license set <kalit>"] = "Ключ не введён: aiswitch license set <ключ>";
            // The format pattern in brackets stays literal.
            d["Kalit formati noto'g'ri (AISW-XXXXX-XXXXX-XXXXX-XXXXX)."] = "Неверный формат ключа (AISW-XXXXX-XXXXX-XXXXX-XXXXX).";
            d["Litsenziya"] = "Лицензия";
            d["Kalit kiritish"] = "Ввести ключ";
            d["Litsenziya kalitini kiritish"] = "Ввести лицензионный ключ";
            d["Bu kompyuterni bo'shatish"] = "Освободить этот компьютер";
            d["Kalit 3 ta kompyuterda ishlaydi. Bo'shatilgan o'rinni boshqa kompyuter egallashi mumkin."] = "Ключ работает на 3 компьютерах. Освобождённое место может занять другой компьютер.";
            d["Bo'shatish"] = "Освободить";
            d["Litsenziya sotib olish"] = "Купить лицензию";
            d["Aktivatsiya serveri bilan bog'lanilmoqda..."] = "Связь с сервером активации...";
            d["Kalitni almashtirish"] = "Сменить ключ";
            d["Litsenziya kaliti"] = "Лицензионный ключ";
            // The brackets contain the start of the key pattern followed by three periods, which
            // the value keeps.
            d["Xariddan keyin emailga kelgan kalitni kiriting (AISW-XXXXX-...). Kalit, shu kompyuterning kodi (xesh) va nomi aktivatsiya serveriga yuboriladi."] = "Введите ключ из письма о покупке (AISW-XXXXX-...). Ключ, код этого компьютера (хеш) и его имя отправляются на сервер активации.";
            d["Kalit formati noto'g'ri. Masalan: AISW-XXXXX-XXXXX-XXXXX-XXXXX"] = "Неверный формат ключа. Пример: AISW-XXXXX-XXXXX-XXXXX-XXXXX";
            d["Litsenziya faollashtirildi"] = "Лицензия активирована";
            d["Faollashtirib bo'lmadi"] = "Не удалось активировать";
            // Four slots across three paragraphs. {0} and {1} each form a paragraph, {2} is a
            // quoted device name and {3} a time. The value keeps the blank lines and places
            // '(последний раз: {3})' after the name.
            d["{0}\n\n{1}\n\n\"{2}\" qurilmasini (oxirgi marta: {3}) bo'shatib, shu kompyuterni faollashtirilsinmi? Bo'shatish 30 kunda 3 martagacha."] = "{0}\n\n{1}\n\nОсвободить \"{2}\" (последний раз: {3}) и активировать этот компьютер? До 3 освобождений за 30 дней.";
            d["Litsenziya shu kompyuterdan olib tashlansinmi? Qurilma o'rni bo'shaydi va kalitni boshqa kompyuterda ishlatish mumkin. Saqlangan login'lar o'chirilmaydi."] = "Удалить лицензию с этого компьютера? Место освободится, и ключ можно будет использовать на другом компьютере. Сохранённые входы не удаляются.";
            d["Litsenziya olib tashlandi"] = "Лицензия удалена";
            // The reason slot is followed by a blank line and a question. Both \n\n breaks must
            // stay.
            d["Server bilan bog'lanib bo'lmadi: {0}\n\nLitsenziya faqat shu kompyuterdan o'chirilsinmi? Qurilma o'rni serverda band qoladi (boshqa qurilmadan bo'shatish mumkin)."] = "Не удалось связаться с сервером: {0}\n\nУдалить лицензию только с этого компьютера? Место на сервере останется занятым (его можно освободить с другого устройства).";
            d["Bu kompyuter boshqa qurilmadan bo'shatilgan - qayta faollashtirish: aiswitch license activate."] = "Этот компьютер освобождён с другого устройства - повторная активация: aiswitch license activate.";
            d["Bu kompyuter boshqa qurilmadan bo'shatilgan."] = "Этот компьютер освобождён с другого устройства.";
            // Every option name and example value in the sample command stays unchanged. Only the
            // lead-in sentence is translated.
            d["Kontekstlar yo'q. Masalan: aiswitch context add work --claude A --codex W --git-email jane@work.example"] = "Контекстов нет. Пример: aiswitch context add work --claude A --codex W --git-email jane@work.example";
            d["Masalan: aiswitch context add work --claude A --codex W --gh octo-work --git-name \"Jane Roe\" --git-email jane@work.example"] = "Пример: aiswitch context add work --claude A --codex W --gh octo-work --git-name \"Jane Roe\" --git-email jane@work.example";
            d["Kontekst saqlandi: {0}  {1}"] = "Контекст сохранён: {0}  {1}";
            d["Masalan: aiswitch context use work"] = "Пример: aiswitch context use work";
            // The example path is written with an escaped backslash and stays literal.
            d["Masalan: aiswitch context bind work D:\\work"] = "Пример: aiswitch context bind work D:\\work";
            // Two slots joined by '->', followed by a bracketed explanation.
            d["Bog'landi: {0} -> {1} (shu papkadagi git repolarda muallif - shu kontekstniki)"] = "Привязано: {0} -> {1} (в git-репозиториях этой папки автор - из этого контекста)";
            d["Masalan: aiswitch context unbind work D:\\work"] = "Пример: aiswitch context unbind work D:\\work";
            d["Bog'lanish olib tashlandi: {0}"] = "Привязка удалена: {0}";
            d["Masalan: aiswitch context remove work"] = "Пример: aiswitch context remove work";
            d["O'chirildi: {0} (akkauntlar va login'larga tegilmadi)"] = "Удалено: {0} (аккаунты и входы не затронуты)";
            d["contexts.json ilovaning yangiroq versiyasida yozilgan - ilovani yangilang."] = "contexts.json записан более новой версией приложения - обновите приложение.";
            d["Kontekst nomi: lotin harf, raqam, _ . - (32 belgigacha), masalan: work"] = "Имя контекста: латинские буквы, цифры, _ . - (до 32 символов), например: work";
            d["GitHub foydalanuvchi nomi noto'g'ri: {0}"] = "Неверное имя пользователя GitHub: {0}";
            d["Email noto'g'ri: {0}"] = "Неверный email: {0}";
            // The 100-character limit is plain text in both key and value.
            d["Git ismida qo'shtirnoq, teskari chiziq va boshqaruv belgilari bo'lmasin (100 belgigacha)."] = "Имя для git не должно содержать кавычек, обратной косой черты и управляющих символов (до 100 символов).";
            d["Claude akkaunti saqlanmagan: {0}"] = "Аккаунт Claude не сохранён: {0}";
            d["Codex akkaunti saqlanmagan: {0}"] = "Аккаунт Codex не сохранён: {0}";
            // The option names in the list stay literal.
            d["Kontekstda kamida bitta narsa bo'lsin: --claude, --codex, --gh, --git-name yoki --git-email."] = "В контексте должно быть хотя бы одно из: --claude, --codex, --gh, --git-name или --git-email.";
            d["Kontekst topilmadi: {0}"] = "Контекст не найден: {0}";
            d["GitHub CLI: {0}"] = "GitHub CLI: {0}";
            d["git: {0}"] = "git: {0}";
            d["allaqachon faol"] = "уже активен";
            // '--git-name' and '--git-email' are literal options.
            d["Papkaga bog'lash git muallifi uchun: avval --git-name va --git-email bering."] = "Привязка к папке - для автора git: сначала задайте --git-name и --git-email.";
            d["Papka topilmadi: {0}"] = "Папка не найдена: {0}";
            d["Papka nomida ruxsat etilmagan belgi bor: {0}"] = "В имени папки недопустимый символ: {0}";
            d["Bu papka \"{0}\" kontekstiga bog'langan."] = "Эта папка уже привязана к контексту \"{0}\".";
            d["Bu papka kontekstga bog'lanmagan: {0}"] = "Эта папка не привязана к контексту: {0}";
            // 'GIT_CONFIG_GLOBAL' is an environment variable and stays literal in brackets.
            d["sinov muhitida global git sozlamasiga tegilmaydi (GIT_CONFIG_GLOBAL berilmagan)"] = "в тестовой среде глобальные настройки git не изменяются (GIT_CONFIG_GLOBAL не задан)";
            d["git topilmadi"] = "git не найден";
            d["gh topilmadi (GitHub CLI o'rnatilmagan)"] = "gh не найден (GitHub CLI не установлен)";
            d["javob bermadi"] = "не ответил";
            // {0} carries the exit code after the fixed words.
            d["chiqish kodi {0}"] = "код выхода {0}";
            d["papkalar: {0}"] = "папки: {0}";
            d["Kontekst: {0}"] = "Контекст: {0}";
            d["Kontekstni almashtirib bo'lmadi"] = "Не удалось переключить контекст";
            d["Sotib olish: {0}"] = "Купить: {0}";
            // '<kalit>' becomes '<ключ>', while 'aiswitch license set' stays literal.
            d["litsenziya kerak - aiswitch license set <kalit>"] = "нужна лицензия - aiswitch license set <ключ>";
            d["Litsenziya kerak: Sozlamalar → Litsenziya yoki aiswitch license set <kalit>."] = "Нужна лицензия: Настройки → Лицензия или aiswitch license set <ключ>.";
            d["Litsenziya yo'q: ilova litsenziya kaliti bilan ishlaydi - aiswitch license set <kalit>."] = "Лицензии нет: приложение работает с лицензионным ключом - aiswitch license set <ключ>.";
            d["AI Switch - litsenziya"] = "AI Switch - лицензия";
            d["Litsenziyani faollashtirish"] = "Активация лицензии";
            d["AI Switch litsenziya kaliti bilan ishlaydi. Xariddan keyin emailga kelgan kalitni kiriting (AISW-XXXXX-...)."] = "AI Switch работает с лицензионным ключом. Введите ключ из письма после покупки (AISW-XXXXX-...).";
            // The numbers 3 and 14 are plain text, not slots.
            d["Bir martalik to'lov, umrbod litsenziya, 3 ta kompyuter. Xariddan keyin 14 kun ichida pul sababsiz qaytariladi."] = "Разовая оплата, бессрочная лицензия, 3 компьютера. В течение 14 дней после покупки деньги возвращаются без объяснения причин.";
            d["Faollashtirishda kalit, shu kompyuterning kodi (xesh) va nomi aktivatsiya serveriga yuboriladi. Keyin internet shart emas."] = "При активации на сервер отправляются ключ, код этого компьютера (хеш) и его имя. После этого интернет не нужен.";
            d["Faollashtirish"] = "Активировать";
            d["Sotib olish"] = "Купить";
            d["Litsenziya yo'q"] = "Лицензии нет";
            d["Litsenziya kaliti kerak. Kiritish uchun shu yerni bosing."] = "Нужен лицензионный ключ. Нажмите здесь, чтобы ввести его.";
            d["Litsenziya ishlamayapti"] = "Лицензия недействительна";
            d["Kalit kiritish uchun shu yerni bosing."] = "Нажмите здесь, чтобы ввести ключ.";
            // The example thresholds use a comma without spaces, the input format, so they stay
            // the same in Russian.
            d["Chegaralar: 1-3 ta son, har biri 50 dan 100 gacha, masalan: 80,90"] = "Пороги: 1-3 числа, каждое от 50 до 100, например: 80,90";
            // The pattern letters 'BB:DD-BB:DD' are translated to 'ЧЧ:ММ-ЧЧ:ММ' for the reader.
            // The example times and the word 'off' stay literal because they are input.
            d["Sokin soatlar: BB:DD-BB:DD, masalan 22:00-08:00 (o'chirish: off)"] = "Тихие часы: ЧЧ:ММ-ЧЧ:ММ, например 22:00-08:00 (выключить: off)";
            // 'aiswitch alerts test' is a literal command.
            d["Manzil shifrlab saqlandi. Sinash: aiswitch alerts test"] = "Адрес сохранён в зашифрованном виде. Проверка: aiswitch alerts test";
            d["Yuborilmadi: {0}"] = "Не отправлено: {0}";
            d["Sinov xabari yuborildi."] = "Тестовое сообщение отправлено.";
            d["hozir sokin"] = "сейчас тихо";
            d["Manzil noto'g'ri."] = "Неверный адрес.";
            d["Faqat https:// manzil (sinov uchun - shu kompyuterdagi http://127.0.0.1)."] = "Только адреса https:// (для проверки - http://127.0.0.1 на этом компьютере).";
            d["AI_SWITCH_OFFLINE: yuborilmadi"] = "AI_SWITCH_OFFLINE: не отправлено";
            d["Webhook manzili kiritilmagan."] = "Адрес вебхука не задан.";
            d["Sinov xabari"] = "Тестовое сообщение";
            d["Ogohlantirishlar shu kanalga keladi."] = "Предупреждения будут приходить в этот канал.";
            // Uzbek puts the particle ' ga' after the slot, and Russian puts the slot after
            // 'достигает'.
            d["Limit {0} ga yetganda"] = "Когда лимит достигает {0}";
            d["Ogohlantirish chegaralari"] = "Пороги предупреждений";
            d["Ogohlantirish chegaralarini o'zgartirish"] = "Изменить пороги предупреждений";
            d["Sokin soatlar"] = "Тихие часы";
            d["Sokin soatlarni o'zgartirish"] = "Изменить тихие часы";
            d["Webhook: Slack, Discord yoki ntfy"] = "Вебхук: Slack, Discord или ntfy";
            d["Webhook manzilini o'zgartirish"] = "Изменить адрес вебхука";
            d["Webhook manziliga sinov xabarini yuboradi"] = "Отправляет тестовое сообщение на адрес вебхука";
            d["Yuborish"] = "Отправить";
            d["Webhook manziliga sinov xabarini yuborish"] = "Отправить тестовое сообщение на адрес вебхука";
            d["O'chiq. Masalan 22:00-08:00: bu vaqtda bildirishnoma ham, webhook ham yuborilmaydi"] = "Выключено. Например 22:00-08:00: в это время нет ни уведомлений, ни сообщений вебхука";
            d["{0}: bu vaqtda bildirishnoma ham, webhook ham yuborilmaydi"] = "{0}: в это время нет ни уведомлений, ни сообщений вебхука";
            d["Ogohlantirishlar telefon yoki jamoa kanaliga ham keladi. Faqat xizmat, akkaunt nomi, foiz va vaqt yuboriladi"] = "Предупреждения приходят и на телефон или в канал команды. Отправляются только сервис, имя аккаунта, процент и время";
            d["{0} ({1}) — manzil shifrlab saqlangan"] = "{0} ({1}) — адрес хранится в зашифрованном виде";
            // The range '1–3' uses an en dash, and the percent signs are literal.
            d["1–3 ta chegara, 50% dan 100% gacha"] = "1–3 порога, от 50% до 100%";
            // Examples list thresholds separated by commas without spaces.
            d["1–3 ta son, har biri 50 dan 100 gacha, vergul bilan. Masalan: 80,90 yoki 70,90,95."] = "1–3 числа от 50 до 100 через запятую. Например: 80,90 или 70,90,95.";
            d["Bu vaqtda bildirishnoma ham, webhook ham yuborilmaydi. Masalan: 22:00-08:00. Bo'sh qoldirsangiz - o'chiq."] = "В это время нет ни уведомлений, ни сообщений вебхука. Например: 22:00-08:00. Оставьте пустым, чтобы выключить.";
            d["Webhook manzili"] = "Адрес вебхука";
            // The example address is kept except for its fill-in last word, which is translated.
            d["Slack yoki Discord webhook manzili, yoki ntfy mavzusi (https://ntfy.sh/mavzu). Manzil shifrlab saqlanadi; unga faqat xizmat, akkaunt nomi, foiz va vaqt yuboriladi. Bo'sh qoldirsangiz - o'chiriladi."] = "Адрес вебхука Slack или Discord либо тема ntfy (https://ntfy.sh/тема). Адрес хранится в зашифрованном виде; на него отправляются только сервис, имя аккаунта, процент и время. Оставьте пустым, чтобы удалить.";
            // '--days' and its allowed values stay literal.
            d["--days: 7 yoki 30"] = "--days: 7 или 30";
            d["Hali tarix yo'q: limitlar kuzatila boshlagach tahlil shu yerda chiqadi."] = "Истории пока нет: аналитика появится здесь, когда начнётся отслеживание лимитов.";
            // '{0} kun' becomes '{0} дн.', an abbreviation that reads correctly for any number of
            // days.
            d["Tahlil: oxirgi {0} kun"] = "Аналитика: последние {0} дн.";
            // Two slots, each followed by a literal '%'.
            d["5 soatlik: o'rtacha {0}%, eng yuqori {1}%"] = "5 часов: в среднем {0}%, максимум {1}%";
            d["Haftalik eng yuqori (4 hafta): {0}"] = "Недельный максимум (4 недели): {0}";
            // Two slots separated by the middle dot '·'.
            d["Limitda: {0} · limitga urilish: {1}"] = "На лимите: {0} · упираний в лимит: {1}";
            d["Tavsiya: {0}"] = "Совет: {0}";
            d["Eng faol vaqtlar: {0}"] = "Самое активное время: {0}";
            d["Obunalar, oyiga: {0}"] = "Подписки в месяц: {0}";
            // The example command keeps its option names and values exactly as typed.
            d["Obunalar hali kiritilmagan. Masalan: aiswitch sub add claude 100 USD --renews 2026-12-15"] = "Подписок пока нет. Например: aiswitch sub add claude 100 USD --renews 2026-12-15";
            d["Obunalar:"] = "Подписки:";
            d["Oylik jami: {0}"] = "Итого в месяц: {0}";
            // '[--yearly]' stays in square brackets, and '--plan' and '--renews' are literal
            // options.
            d["Masalan: aiswitch sub add claude 100 USD --plan Pro --renews 2026-12-15 [--yearly]"] = "Например: aiswitch sub add claude 100 USD --plan Pro --renews 2026-12-15 [--yearly]";
            // The example prices use a period as decimal separator, matching the input they
            // describe.
            d["Narx musbat son bo'lsin, masalan: 20, 19.99 yoki 250000"] = "Цена должна быть положительным числом, например: 20, 19.99 или 250000";
            // 'YYYY-MM-DD' becomes 'ГГГГ-ММ-ДД' as a pattern for the reader, while the example
            // value after it stays as typed.
            d["Sana: YYYY-MM-DD, masalan 2026-12-15"] = "Дата: ГГГГ-ММ-ДД, например 2026-12-15";
            // Three slots: name, amount and a detail in brackets.
            d["Qo'shildi: {0} - {1} ({2})"] = "Добавлено: {0} - {1} ({2})";
            // The example identifier stays literal.
            d["Masalan: aiswitch sub remove a1b2c3"] = "Например: aiswitch sub remove a1b2c3";
            d["Obuna topilmadi: {0}"] = "Подписка не найдена: {0}";
            d["Bu xizmat uchun tarif tavsiyasi yo'q"] = "Для этого сервиса совета по тарифу нет";
            d["Tavsiya uchun kamida 1 haftalik tarix kerak"] = "Для совета нужна история хотя бы за 1 неделю";
            d["Jamoa tarifi: limitlarni tashkilot boshqaradi"] = "Командный тариф: лимитами управляет организация";
            d["Tarif aniqlanmadi - tavsiya yo'q"] = "Тариф не определён - совета нет";
            // {0} is a plan name, and '(taxminiy)' becomes '(оценка)'.
            d["Bepul tarif: muntazam ishlatsangiz {0} tarifi kerak bo'ladi (taxminiy)"] = "Бесплатный тариф: для регулярной работы понадобится {0} (оценка)";
            d["Eng yuqori tarif va limit yetmayapti: ikkinchi akkaunt yordam beradi"] = "Максимальный тариф, и лимита не хватает: поможет второй аккаунт";
            // The count slot is followed by 'раз' in the value.
            d["4 haftada limitga {0} marta urildingiz"] = "за 4 недели вы {0} раз упирались в лимит";
            d["limitda {0} o'tdi"] = "на лимите прошло {0}";
            // The percent sign follows the slot directly.
            d["haftalik limit o'rtacha {0}% gacha to'ladi"] = "недельный лимит в среднем заполнялся до {0}%";
            d["{0}: {1} tarifi yetishi mumkin (taxminiy)"] = "{0}: должно хватить тарифа {1} (оценка)";
            d["Haftalik eng yuqori sarf {0}%: {1} tarifi ham yetishi mumkin (taxminiy)"] = "Недельный максимум {0}%: может хватить и тарифа {1} (оценка)";
            d["Hozirgi tarif sarfingizga mos"] = "Текущий тариф подходит под ваш расход";
            // '{0} soat' maps to '{0} ч', the same value as the compact '{0} s' key, so two source
            // spellings give the same Russian.
            d["{0} soat"] = "{0} ч";
            d["{0} soat {1} daq"] = "{0} ч {1} мин";
            d["{0}: obuna {1} yangilanadi"] = "{0}: подписка продлится {1}";
            // The limit 40 and the currency codes in the next entries stay literal.
            d["Xizmat nomini yozing (40 belgigacha), masalan: claude"] = "Укажите сервис (до 40 символов), например: claude";
            d["Tarif nomi 40 belgigacha bo'lsin"] = "Название тарифа - до 40 символов";
            d["Valyuta 3 ta lotin harf bo'lsin, masalan: USD, EUR, UZS"] = "Валюта - 3 латинские буквы, например: USD, EUR, UZS";
            d["yil"] = "год";
            d["keyingi: {0}"] = "следующий: {0}";
            d["Faollik: soat va hafta kuni bo'yicha"] = "Активность по часам и дням недели";
            d["Rang - 5 soatlik limit sarfi (shu soatda qancha foiz ishlatilgan)"] = "Цвет - расход 5-часового лимита (сколько процентов израсходовано за этот час)";
            d["Bu davrda sarf yo'q"] = "За этот период расхода нет";
            d["Faollik"] = "Активность";
            d["soat va hafta kuni bo'yicha"] = "по часам и дням недели";
            d["Hali tarix yo'q. Limitlar kuzatila boshlagach, tahlil shu yerda ko'rinadi."] = "Истории пока нет. Когда начнётся отслеживание лимитов, здесь появится аналитика.";
            d["Obunalar"] = "Подписки";
            d["Obuna qo'shish"] = "Добавить подписку";
            // {0} is a number of days and is placed after 'за' in the value.
            d["Narx va keyingi to'lov sanasi: oylik jami hisoblanadi, {0} kun oldin eslatiladi"] = "Цена и дата следующего платежа: считается сумма в месяц, напоминание за {0} дня";
            d["O'chirish"] = "Удалить";
            d["{0} obunasini o'chirish"] = "Удалить подписку {0}";
            d["Oyiga jami: {0}"] = "Итого в месяц: {0}";
            d["Keyingi to'lov: {0} - {1}"] = "Следующий платёж: {0} - {1}";
            // The service names in brackets stay literal.
            d["Xizmat (claude, codex, copilot, cursor yoki boshqa nom)"] = "Сервис (claude, codex, copilot, cursor или другое название)";
            d["Tarif (ixtiyoriy)"] = "Тариф (необязательно)";
            d["Narx, masalan 20 yoki 19.99"] = "Цена, например 20 или 19.99";
            d["Valyuta: USD, EUR, UZS ..."] = "Валюта: USD, EUR, UZS ...";
            // 'YYYY-MM-DD' is translated as a pattern, the same as in the console message.
            d["Keyingi to'lov sanasi (YYYY-MM-DD, ixtiyoriy)"] = "Дата следующего платежа (ГГГГ-ММ-ДД, необязательно)";
            d["Yillik"] = "Ежегодно";
            d["Tahlil"] = "Аналитика";
            // The bracketed note is part of the key.
            d["{0} obunasi ro'yxatdan o'chirilsinmi? (Obunaning o'ziga tegilmaydi.)"] = "Удалить подписку {0} из списка? (Сама подписка не затрагивается.)";
            d["Obuna yangilanishidan oldin"] = "Перед продлением подписки";
            d["Tahlil bo'limidagi obunalar: {0} kun oldin eslatadi"] = "Подписки из раздела «Аналитика»: напоминание за {0} дня";
            // The commands and the trailing 'off' stay literal.
            d["Masalan: aiswitch context isolate work  (o'chirish: aiswitch context isolate work off)"] = "Пример: aiswitch context isolate work  (выключить: aiswitch context isolate work off)";
            d["Masalan: aiswitch context shell work"] = "Пример: aiswitch context shell work";
            // '| Invoke-Expression' is a PowerShell pipeline that runs the printed output in the
            // current session. It stays literal so the line can be pasted as is.
            d["Masalan: aiswitch context env work | Invoke-Expression"] = "Пример: aiswitch context env work | Invoke-Expression";
            // {0} is inside the command, so the value keeps 'aiswitch context isolate {0} off'
            // unchanged.
            d["Avval alohida oynani o'chiring: aiswitch context isolate {0} off"] = "Сначала выключите отдельное окно: aiswitch context isolate {0} off";
            d["{0} - alohida oynada (aiswitch context shell {1})"] = "{0} - в отдельном окне (aiswitch context shell {1})";
            d["Bu terminal kontekstning alohida oynasi - bu yerda akkaunt almashtirilmaydi. Asosiy terminal yoki AI Switch oynasidan foydalaning."] = "Этот терминал - отдельное окно контекста, здесь аккаунты не переключаются. Используйте основной терминал или окно AI Switch.";
            // {1} occurs twice, once quoted and once inside the command, and one argument fills
            // both.
            d["{0} akkaunti '{1}' kontekstining alohida oynasida ishlayapti. Avval: aiswitch context isolate {1} off"] = "Аккаунт {0} работает в отдельном окне контекста '{1}'. Сначала: aiswitch context isolate {1} off";
            d["Alohida oyna allaqachon yoqilgan: {0}"] = "Отдельное окно уже включено: {0}";
            d["Alohida oyna yoqilmagan: {0}"] = "Отдельное окно не включено: {0}";
            d["Alohida oyna uchun kontekstda Claude yoki Codex akkaunti bo'lsin (--claude / --codex)."] = "Для отдельного окна в контексте нужен аккаунт Claude или Codex (--claude / --codex).";
            // 'cli_auth_credentials_store' and 'file' are a setting name and value and stay
            // literal.
            d["Codex login'i fayl emas, kalitlar omborida yoki xotirada (cli_auth_credentials_store) - alohida oyna faqat file rejimida ishlaydi."] = "Вход Codex хранится не в файле, а в хранилище ключей или в памяти (cli_auth_credentials_store) - отдельное окно работает только в режиме file.";
            d["Terminal: aiswitch context shell {0}"] = "Терминал: aiswitch context shell {0}";
            d["token olinmadi"] = "токен не получен";
            d["PowerShell topilmadi"] = "PowerShell не найден";
            d["Terminal ochildi: {0}"] = "Терминал открыт: {0}";
            d["alohida oyna"] = "отдельное окно";
            d["{0} oynasida"] = "в окне {0}";
            d["Terminal: {0}"] = "Терминал: {0}";
            d["Terminalni ochib bo'lmadi"] = "Не удалось открыть терминал";
            d["O'tish uchun boshqa akkaunt yo'q (qolganlari alohida oynada)."] = "Нет другого аккаунта для переключения (остальные в отдельных окнах).";
            // '<nom>' becomes '<имя>', while 'aiswitch use' stays literal.
            d["{0} hozir asosiy login'da faol. Avval boshqa akkauntga o'ting (aiswitch use <nom>), keyin alohida oynaga o'tkazing."] = "{0} сейчас активен в основном входе. Сначала переключитесь на другой аккаунт (aiswitch use <имя>), затем перенесите его в отдельное окно.";
            d["Claude Code: {0} login'i alohida papkaga yozildi"] = "Claude Code: вход {0} записан в отдельную папку";
            d["Claude Code: {0} login'i profilga qaytarildi"] = "Claude Code: вход {0} возвращён в профиль";
            d["{0} hozir asosiy login'da faol. Avval boshqa akkauntga o'ting (aiswitch use codex <nom>), keyin alohida oynaga o'tkazing."] = "{0} сейчас активен в основном входе. Сначала переключитесь на другой аккаунт (aiswitch use codex <имя>), затем перенесите его в отдельное окно.";
            d["Codex: {0} login'i alohida papkaga yozildi"] = "Codex: вход {0} записан в отдельную папку";
            d["Codex: {0} login'i profilga qaytarildi"] = "Codex: вход {0} возвращён в профиль";
            // {0} is quoted and {1} sits in brackets.
            d["'{0}' oynasida Claude login'i yo'q ({1})."] = "В окне '{0}' нет входа Claude ({1}).";
            // {0} occurs twice inside two literal commands.
            d["Qayta yoqish: aiswitch context isolate {0} off, keyin aiswitch context isolate {0}"] = "Включить заново: aiswitch context isolate {0} off, затем aiswitch context isolate {0}";
            d["'{0}' oynasida Codex login'i yo'q ({1})."] = "В окне '{0}' нет входа Codex ({1}).";
            d["Alohida oynalar: {0}"] = "Отдельные окна: {0}";
            // Both environment-variable names, including '=1', stay literal.
            d["CLAUDE_CODE_SUBPROCESS_ENV_SCRUB=1: Claude Code status line'ga CLAUDE_CONFIG_DIR ni bermaydi - alohida oynada limit asosiy akkauntniki bo'lib ko'rinishi mumkin."] = "CLAUDE_CODE_SUBPROCESS_ENV_SCRUB=1: Claude Code не передаёт CLAUDE_CONFIG_DIR в строку статуса - в отдельном окне может показываться лимит основного аккаунта.";
            d["Alohida oynadan foydalansangiz, bu o'zgaruvchini olib tashlang."] = "Если пользуетесь отдельными окнами, уберите эту переменную.";
            d["gh va Copilot CLI"] = "gh и Copilot CLI";
            // 'gh' stays a literal command name.
            d["Almashtirish gh va Copilot CLI uchun. VS Code ichidagi Copilot o'z GitHub login'idan foydalanadi."] = "Переключение действует для gh и Copilot CLI. Copilot в VS Code использует собственный вход в GitHub.";
            d["Copilot akkauntini almashtirish uchun GitHub CLI (gh) kerak: gh auth login bilan akkauntlarni qo'shing."] = "Для переключения аккаунтов Copilot нужен GitHub CLI (gh): добавьте аккаунты через gh auth login.";
            d["Ikkinchi GitHub akkaunti yo'q: gh auth login bilan qo'shing."] = "Второго аккаунта GitHub нет: добавьте его через gh auth login.";
            d["Copilot akkauntlari GitHub CLI'dan olinadi: gh auth login"] = "Аккаунты Copilot берутся из GitHub CLI: gh auth login";
            // 'gh auth logout --user' stays literal, and '<nom>' becomes '<имя>'.
            d["Copilot akkauntini GitHub CLI'da olib tashlang: gh auth logout --user <nom>"] = "Удалите аккаунт Copilot в GitHub CLI: gh auth logout --user <имя>";
            d["Cursor: login o'qilmadi - {0}"] = "Cursor: не удалось прочитать вход - {0}";
            d["Cursor: login topilmadi (Cursor'ga kiring)"] = "Cursor: вход не найден (войдите в Cursor)";
            d["Cursor akkaunti faqat ko'rish uchun - uni Cursor'ning o'zida almashtiring."] = "Аккаунт Cursor только для просмотра - переключайте его в самом Cursor.";
            d["Cursor akkaunti faqat ko'rish uchun."] = "Аккаунт Cursor только для просмотра.";
            d["Cursor akkaunti Cursor'ning o'zida qo'shiladi."] = "Аккаунты Cursor добавляются в самом Cursor.";
            d["Microsoft Store'dan o'rnatilgan"] = "установлено из Microsoft Store";
            // The settings path uses the ASCII arrow '->' and names the Windows pages in Russian.
            d["AI Switch Microsoft Store orqali o'rnatilgan: uni Windows o'zi yangilaydi va o'chiradi (Sozlamalar -> Ilovalar)."] = "AI Switch установлен из Microsoft Store: Windows сама обновляет и удаляет его (Параметры -> Приложения).";
            d["Yangilanishlarni Microsoft Store o'zi o'rnatadi."] = "Обновления устанавливает Microsoft Store.";
            d["Windows bilan ishga tushish Windows sozlamalarida o'chirilgan. Yoqish: Sozlamalar -> Ilovalar -> Ishga tushirish -> AI Switch."] = "Запуск вместе с Windows выключен в параметрах Windows. Включить: Параметры -> Приложения -> Автозагрузка -> AI Switch.";
            d["Windows bilan ishga tushishni administrator yoki tizim siyosati taqiqlagan."] = "Запуск вместе с Windows запрещён администратором или политикой системы.";
            d["Windows javob bermadi."] = "Windows не ответила.";
            // 'exe' stays a literal file-type name.
            d["Imzo: Microsoft Store paketi imzosi (exe'lar alohida imzolanmaydi)."] = "Подпись: подпись пакета Microsoft Store (exe-файлы отдельно не подписываются).";
            // Returns the instance built in this call. Each call builds a new dictionary, so
            // changes one caller makes to the returned table do not appear in the result of a
            // later call.
            return d;
        }
    }
}
