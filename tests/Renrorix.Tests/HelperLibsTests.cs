/*
 * Exercises two helpers against files in the per-run app-data folder: IniFile reads and writes
 * values by section and key, and ClassConnection persists LtermOnClose. Each IniFile or
 * ClassConnection is created a second time, so the assertions read back through a fresh instance
 * what was written to disk.
 */
using System.IO;
using LibConnectionType;
using LibM5Display.Ini;
using LibPaths;
using Xunit;

namespace Renrorix.Tests
{
    public class HelperLibsTests
    {
        public HelperLibsTests()
        {
            TestEnv.Init();
        }

        [Fact]
        public void IniFile_ReadsBackWhatItWrites_PerSection()
        {
            string path = Path.Combine(TestEnv.AppData, "test.ini");
            // The file is seeded with two sections that share the key From, so writing to one
            // section must leave the other's value alone.
            File.WriteAllText(path, "[Date]\r\nFrom=01/01/2020\r\n[Date2]\r\nFrom=x\r\n");
            var ini = new IniFile(path);
            ini.IniWriteValue("Date", "To", "02/01/2020");
            ini.IniWriteValue("Date2", "From", "y");
            // This write creates a new Paths section, and its value, which contains '=', must come
            // back whole.
            ini.IniWriteValue("Paths", "SavePath", "/tmp/a=b");

            var again = new IniFile(path);
            // Section and key lookups ignore case: "date"/"from" finds the seeded Date/From.
            Assert.Equal("01/01/2020", again.IniReadValue("date", "from"));
            Assert.Equal("02/01/2020", again.IniReadValue("Date", "To"));
            Assert.Equal("y", again.IniReadValue("Date2", "From"));
            Assert.Equal("/tmp/a=b", again.IniReadValue("Paths", "SavePath"));
            // A key that is only a prefix of a stored key, a missing section and a missing file
            // all give an empty string, not null.
            Assert.Equal("", again.IniReadValue("Date", "Fro"));
            Assert.Equal("", again.IniReadValue("Missing", "From"));
            Assert.Equal("", new IniFile(Path.Combine(TestEnv.AppData, "none.ini")).IniReadValue("Date", "From"));
        }

        [Fact]
        public void ClassConnection_SavedLtermIsThereWhenCreatedAgain()
        {
            // The app-data folder lands under the per-run folder, so the setting saved below stays
            // out of the user's configuration.
            Assert.StartsWith(TestEnv.AppData, ClassPATH.CreaDirAppdataRenrorix());
            var conn = new ClassConnection();
            Assert.Equal(ClassConnection.enumTipoConn.USB, conn.TipoCon);
            // The flag is flipped from whatever was stored, so the test proves a change was saved
            // whatever the starting state.
            conn.LtermOnClose = !conn.LtermOnClose;
            conn.SaveLterm();
            Assert.Equal(conn.LtermOnClose, new ClassConnection().LtermOnClose);
        }
    }
}
