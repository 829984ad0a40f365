/*
 * Covers the core helpers: the order-keeping JSON writer and parser with its Span locator, index
 * loading with backup recovery, atomic writes with Protect and Unprotect, translation lookup, the
 * cross-thread Guard lock and KeyCombo parsing. Tests that switch language leave it at "en",
 * because later tests match English messages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Xunit;

namespace AISwitch.Tests
{
    [Collection("Sandbox")]
    public class CoreTests
    {
        [Fact]
        public void JsonRoundTripKeepsTypesAndOrder()
        {
            var o = new JObj { { "b", 1.7e12 }, { "a", "x\"\n\u00e9" }, { "n", null }, { "t", true },
                { "l", new List<object> { 1.5, new JObj { { "k", -3d } } } } };
            // Parsing output from both the compact and the indented writer must give back the same
            // compact text.
            foreach (var indent in new[] { false, true })
            {
                var back = Json.ParseObj(Json.Write(o, indent));
                Assert.Equal(Json.Write(o, false), Json.Write(back, false));
            }
            // 1.7e12 is written as the integer 1700000000000 and -3d as -3; é stays unescaped,
            // while the quote and newline are escaped.
            Assert.Equal("{\"b\":1700000000000,\"a\":\"x\\\"\\n\u00e9\",\"n\":null,\"t\":true,\"l\":[1.5,{\"k\":-3}]}", Json.Write(o, false));
            // An unclosed object and a top-level array both give null rather than throwing.
            Assert.Null(Json.TryParseObj("{\"a\":1"));
            Assert.Null(Json.TryParseObj("[1]"));
        }

        [Fact]
        public void SpanFindsOneBlockAndRefusesDamage()
        {
            // The first oauthAccount sits inside an array and must be skipped. The top-level match
            // holds a '}' inside a string, which must not end the span.
            var text = "{\n  \"x\": [1, {\"oauthAccount\": 0}],\n  \"oauthAccount\": { \"e\": \"a}\" },\n  \"z\":1 }";
            var s = Json.Span(text, "oauthAccount", true);
            Assert.Equal("{ \"e\": \"a}\" }", s.Value);
            // Start and Length let a caller splice in new text and leave every other character as
            // it was.
            var edited = text.Substring(0, s.Start) + "{}" + text.Substring(s.Start + s.Length);
            Assert.Equal(text.Replace("{ \"e\": \"a}\" }", "{}"), edited);
            Assert.Null(Json.Span("{\"a\":1}", "oauthAccount", false));
            L.Set("en");
            Assert.Contains("more than once", Assert.Throws<FormatException>(() => Json.Span("{\"k\":{},\"k\":{}}", "k", true)).Message);
            Assert.Contains("not closed", Assert.Throws<FormatException>(() => Json.Span("{\"k\":{\"a\":1", "k", true)).Message);
            Assert.Contains("Unexpected", Assert.Throws<FormatException>(() => Json.Span("{\"k\":5}", "k", true)).Message);
            Assert.Contains("not JSON", Assert.Throws<FormatException>(() => Json.Span("[]", "k", true)).Message);
        }

        [Fact]
        public void DamagedIndexFallsBackToBackupAndKeepsBadCopy()
        {
            using (var sb = new Sandbox())
            {
                // Saving writes a backup; after the main file is damaged, Load restores from it,
                // sets Recovered and keeps the damaged text as .bad.
                var ix = Index.Load();
                ix.Set("codex", "A", new JObj { { "email", "a@x" } });
                ix.SetActive("codex", "A");
                ix.Save();
                var path = Path.Combine(sb.Home, "index.json");
                File.WriteAllText(path, "{ damaged");
                var back = Index.Load();
                Assert.True(back.Recovered);
                Assert.Equal("A", back.Active("codex"));
                Assert.Equal("{ damaged", File.ReadAllText(path + ".bad"));
                // Without the backup there is nothing to fall back on, so Load throws.
                File.Delete(path + ".bak");
                Assert.Throws<InvalidDataException>(() => Index.Load());
            }
        }

        [Fact]
        public void WriteAtomicLeavesNoTempFileAndProtectRoundTrips()
        {
            using (var sb = new Sandbox())
            {
                var path = Path.Combine(sb.Root, "d", "f.json");
                Store.WriteAtomic(path, "one");
                Store.WriteAtomic(path, "two");
                Assert.Equal("two", Store.ReadText(path));
                // Only the target file is left, so no temporary file from the atomic write
                // remains.
                Assert.Equal(new[] { path }, Directory.GetFiles(Path.GetDirectoryName(path)));
                Assert.Null(Store.ReadText(path + ".none"));
                var e = new byte[] { 1, 2 };
                var blob = Store.Protect("secret", e);
                Assert.NotEqual("secret", blob);
                Assert.Equal("secret", Store.Unprotect(blob, e));
                // Unprotecting with different extra bytes must fail.
                Assert.ThrowsAny<Exception>(() => Store.Unprotect(blob, new byte[] { 3 }));
            }
        }

        [Fact]
        public void TranslatesFromUzbekKey()
        {
            try
            {
                L.Set("ru");
                Assert.Equal("Нет файла профиля: A", L.F("Profil fayli yo'q: {0}", "A"));
                L.Set("en");
                Assert.Equal("Profile file missing: A", L.F("Profil fayli yo'q: {0}", "A"));
                Assert.Equal("no such key {0}", L.T("no such key {0}"));
                // An unknown code falls back to "uz", where the Uzbek key is its own text.
                L.Set("xx");
                Assert.Equal("uz", L.Lang);
                Assert.Equal("Profil fayli yo'q: A", L.F("Profil fayli yo'q: {0}", "A"));
            }
            finally { L.Set("en"); }
        }

        [Fact]
        public void GuardGivesUpWhileHeldElsewhere()
        {
            using (var sb = new Sandbox())
            {
                var held = new ManualResetEventSlim();
                var release = new ManualResetEventSlim();
                // The worker holds "T" until told to release it, so the main thread's 1000 ms wait
                // must time out with a message given in whole seconds.
                var t = new Thread(() => { using (Store.Guard("T", 0)) { held.Set(); release.Wait(); } });
                t.Start();
                held.Wait();
                var e = Assert.Throws<TimeoutException>(() => Store.Guard("T", 1000));
                Assert.Equal("Timed out waiting for another operation (1 s).", e.Message);
                release.Set();
                t.Join();
                // Once the worker has released it, the lock can be taken again.
                Store.Guard("T", 0).Dispose();
            }
        }

        [Fact]
        public void KeyComboParsesPrintsAndFlagsAltGr()
        {
            // Spaces and case are ignored, and printing puts Ctrl before Shift whatever the input
            // order.
            var c = KeyCombo.Parse(" shift + ctrl + f12 ");
            Assert.Equal("Ctrl+Shift+F12", c.ToString());
            Assert.False(c.AltGrRisk);
            // Ctrl+Alt without Win is flagged as an AltGr risk.
            Assert.True(KeyCombo.Parse("Ctrl+Alt+N").AltGrRisk);
            Assert.False(KeyCombo.Parse("Ctrl+Alt+Win+N").AltGrRisk);
            // A Shift-only modifier, two main keys and F25 all make Parse return null.
            Assert.Null(KeyCombo.Parse("Shift+N"));
            Assert.Null(KeyCombo.Parse("Ctrl+N+M"));
            Assert.Null(KeyCombo.Parse("Ctrl+F25"));
        }
    }
}
