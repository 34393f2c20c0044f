/*
 * Tests the text layer (a string tokenizer, an INI reader and a translator), each built from a
 * small file that Ini writes into the shared temp folder.
 */
using System;
using System.IO;
using Xunit;

namespace KinViewer.Tests
{
    public class TextTests
    {
        /// <summary>
        /// Overwrites any earlier file of that name in Ui.Dir and returns its full path for the
        /// constructors.
        /// </summary>
        static string Ini(string strName, string strText)
        {
            string strPath = Path.Combine(Ui.Dir, strName);
            File.WriteAllText(strPath, strText);
            return strPath;
        }

        [Fact]
        public void ParseString_HonoursQuotesAndKeywordDelimiters()
        {
            CMyParseString p = new CMyParseString("\"a b,c\" x: - y");

            Assert.True(p.NextToken());
            Assert.Equal("a b,c", p.Token);
            Assert.Equal("x", (p.NextToken(), p.Token).Item2);
            // A failed VoluntaryKeyword leaves the colon unread, so the MandatoryKeyword after it
            // still finds it.
            Assert.False(p.VoluntaryKeyword("-"));
            p.MandatoryKeyword(":");
            Assert.Equal("-", (p.NextToken(), p.Token).Item2);
            Assert.Equal("= expected", Assert.ThrowsAny<Exception>(() => p.MandatoryKeyword("=")).Message);
            Assert.Equal("Unexpected end of string", Assert.ThrowsAny<Exception>(() => p.NextToken(true)).Message);
        }

        [Fact]
        public void IniFileRead_FindsSectionsListedInOneHeaderAndFallsBackToDefaults()
        {
            // The header names two sections, and the lookups below use other letter case, so both
            // section and key matching ignore case.
            using (CIniFileRead ini = new CIniFileRead(Ini("read.ini", "[one, Two]\nKey = a value\nNumber=x\n[three]\nOther=3\n")))
            {
                bool bFound;
                Assert.Equal("a value", ini.MyPrivateProfileString("two", "key", "d", out bFound));
                Assert.True(bFound);
                // [three] has no Key, so the default comes back and bFound is false.
                Assert.Equal("d", ini.MyPrivateProfileString("three", "Key", "d", out bFound));
                Assert.False(bFound);
                Assert.Equal(3, ini.Read("three", "Other", 0));
                // "x" is not a number, so ReadLong returns the default 5.
                Assert.Equal(5L, ini.ReadLong("one", "Number", 5));
            }
            // A missing file still constructs and yields defaults.
            Assert.Equal("d", new CIniFileRead(Path.Combine(Ui.Dir, "missing.ini")).MyPrivateProfileString("one", "Key", "d"));
        }

        [Fact]
        public void Translator_UsesLanguageSectionThenTextsThenTheTextItself()
        {
            // "deu (Deutsch)" selects section deu; Stop falls back to [Texts], and Pause, found
            // nowhere, returns itself.
            CTranslator t = new CTranslator(Ini("tr.ini", "[Settings]\nLanguage=deu (Deutsch)\n[deu]\nPlay=Abspielen\n[Texts]\nPlay=Spiel\nStop=Halt\n"));
            Assert.Equal("deu", t.Section);
            Assert.Equal("Abspielen", t.T("Play"));
            Assert.Equal("Halt", t.T("Stop"));
            Assert.Equal("Pause", t.T("Pause"));

            // A language with no section in the file gives English.
            Assert.Equal("English", new CTranslator(Ini("tr2.ini", "[Settings]\nLanguage=xyz (X)\n")).Section);
        }
    }
}
