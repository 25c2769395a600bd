/*
 * Checks LibM5Language's translation table, loaded from its embedded resource, and LibRasBook's
 * reading of phonebook files. The language tests change the static ClassLingua.Language and set it
 * back to English in finally, so later tests see English. The phonebook tests write a .pbk into
 * the per-run folder and read its entries back.
 */
using System.IO;
using System.Windows.Forms;
using LibM5Language;
using LibRasBook;
using Xunit;

namespace Renrorix.Tests
{
    /// <summary>
    /// LibM5Language's table and LibRasBook's phonebook.
    /// </summary>
    public class SmallLibsTests
    {
        public SmallLibsTests()
        {
            TestEnv.Init();
        }

        /// <summary>Every chapter and key the code asks GetTraduction for.</summary>
        private static readonly string[][] Voci =
        {
            new[] { "#StartAggiorna", "fmcp" },
            new[] { "#_scarica", "descActualVersion", "descLastVersion", "descInstallLastVersion", "descAttention", "descUpdateNotNecessary" },
            new[] { "#DialogAbout", "ApplicationData", "OK_Button" },
            new[] { "#thInfo", "lblWin1", "lblWin2", "lblWin3" },
            new[] { "#usrRenrorix.ImpostaLingua", "GroupBoxMenu", "labelRenrorixConsole", "TabPageCongigFiles", "TabPageDatalogger", "lblDownload", "labelStop", "lblUpload", "labelOpenFolder", "btnSetClock", "btnClearText", "btnReloadCflst" },
            new[] { "#ClassConnRas.PrintIpOff", "lblDeviceIp" },
            new[] { "#ClassConnRas.MemorizzaIndirizziIp", "lblDeviceIp" },
            new[] { "#ClassConnRas.StateMachineThread", "Starting", "IDLE", "Connecting", "WaitConnecting", "CONNECTED", "Disconnecting", "WaitDisconnecting", "Disconnected", "Restart", "WaitRestart", "Dispose", "WaitDispose" },
        };

        /// <summary>
        /// Checks the embedded table's line format first and then loads it into ClassLingua; every
        /// test that reads text calls this before anything else.
        /// </summary>
        private static void LoadTable()
        {
            // A table without CRLF lines would stop LoadTable in a message box.
            using (var r = new StreamReader(typeof(ClassLingua).Assembly.GetManifestResourceStream("LibM5Language.Software_reference.txt")))
                Assert.Contains("\r\n#_scarica\r\n", r.ReadToEnd());
            Assert.True(ClassLingua.LoadTable());
        }

        [Fact]
        public void LanguageTable_GivesEachLanguageItsOwnText_ForEveryKeyTheCodeAsks()
        {
            LoadTable();
            try
            {
                // Each of the four languages must return non-blank text for every key in Voci; a
                // failure's message names the language, chapter and key.
                foreach (ClassLingua.enumLingua lingua in new[] { ClassLingua.enumLingua.English, ClassLingua.enumLingua.Chinese, ClassLingua.enumLingua.French, ClassLingua.enumLingua.Italian })
                {
                    ClassLingua.Language = lingua;
                    foreach (string[] capitolo in Voci)
                        for (int i = 1; i < capitolo.Length; i++)
                            Assert.False(string.IsNullOrWhiteSpace(ClassLingua.GetTraduction(capitolo[0], capitolo[i])), lingua + " " + capitolo[0] + " " + capitolo[i]);
                }
                var testi = new[] { "Attention!", "注意！", "Attention !", "Attenzione!" };
                var label = new Label { Name = "lblDownload" };
                var scarica = new[] { "Download", "下载", "Télécharger", "Scarica" };
                for (int l = 0; l < 4; l++)
                {
                    // The indexes 0–3 must be English, Chinese, French and Italian in that order
                    // to match testi and scarica.
                    ClassLingua.Language = (ClassLingua.enumLingua)l;
                    Assert.Equal(testi[l], ClassLingua.GetTraduction("#_scarica", "descAttention"));
                    // The overload that takes a control looks up the control's Name under the
                    // chapter and sets its Text.
                    ClassLingua.GetTraduction("#usrRenrorix.ImpostaLingua", label);
                    Assert.Equal(scarica[l], label.Text);
                }
            }
            finally
            {
                // Restored even on failure, so later tests read English.
                ClassLingua.Language = ClassLingua.enumLingua.English;
            }
        }

        [Fact]
        public void LanguageTable_KeysBelongToTheirChapter_AndNoLineIsTooShort()
        {
            LoadTable();
            // A key is found only under its own chapter, named with its '#'.
            Assert.Null(ClassLingua.GetTraduction("#usrRenrorix.ImpostaLingua", "lblDeviceIp"));
            Assert.Null(ClassLingua.GetTraduction("_scarica", "descAttention"));
            // Key lookup is case-sensitive: descattention finds nothing.
            Assert.Null(ClassLingua.GetTraduction("#_scarica", "descattention"));
            // Quotes keep the space the caller's text runs on into.
            Assert.Equal("Installed version: ", ClassLingua.GetTraduction("#_scarica", "descActualVersion"));
            // Lines with fewer than five fields are dropped: the table must have none.
            int righe = 0, voci = 0;
            // Counts the lines after the first chapter heading that are not headings; each must
            // have become an entry, so a line dropped for too few fields makes the two counts
            // differ.
            bool inCapitolo = false;
            foreach (string riga in ClassLingua.RigheTabella)
            {
                if (riga.Trim().StartsWith("#"))
                    inCapitolo = true;
                else if (inCapitolo)
                    righe++;
            }
            foreach (ClassLingua.classCapitolo c in ClassLingua.Capitoli)
                voci += c.ListaVoci.Count;
            Assert.Equal(righe, voci);
        }

        [Fact]
        public void Phonebook_EntriesComeBackWithTheirComPortAndDevice()
        {
            string pbk = Path.Combine(TestEnv.AppData, "test.pbk");
            // Two entries with different Port and Device values, so each entry's values can be
            // told apart.
            File.WriteAllText(pbk,
                "[M5_2]\r\nEncoding=1\r\nType=1\r\nPreferredPort=COM7\r\nMEDIA=serial\r\nPort=COM7\r\nDevice=M5 USB Modem (COM7)\r\nDEVICE=modem\r\nPhoneNumber=\r\n\r\n" +
                "[M5]\r\nEncoding=1\r\nType=1\r\nMEDIA=serial\r\nPort=COM3\r\nDevice=M5 USB Modem (COM3)\r\nDEVICE=modem\r\nPhoneNumber=\r\n");
            var entries = new ClassRasBook().GetFileEntryList(pbk);
            Assert.Equal(2, entries.Count);
            // Entries come back in file order, each with its own port and device.
            Assert.Equal(new[] { "M5_2", "COM7", "M5 USB Modem (COM7)" }, new[] { entries[0].EntryName, entries[0].ComPort, entries[0].Device });
            Assert.Equal(new[] { "M5", "COM3", "M5 USB Modem (COM3)" }, new[] { entries[1].EntryName, entries[1].ComPort, entries[1].Device });
        }

        [Fact]
        public void Phonebook_Missing_GivesAnEmptyList()
        {
            // A missing file gives an empty list, not null or an exception.
            Assert.Empty(new ClassRasBook().GetFileEntryList(Path.Combine(TestEnv.AppData, "none.pbk")));
        }
    }
}
