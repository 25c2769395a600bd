/*
 * Checks LibM5DriverInstall's adapter discovery against the serial rig that SerialRig.Init sets
 * up. GetFTDIPlugged must report exactly one plugged adapter on SerialRig.Port. SearchMelmemexUSB
 * must read back the one device that the list tool writes. TestEnv.Init runs first, which points
 * XDG_CONFIG_HOME at the per-run folder.
 */
using System.Collections.Generic;
using System.IO;
using LibM5DriverInstall;
using Xunit;

namespace Renrorix.Tests
{
    public class DriverInstallTests
    {
        public DriverInstallTests()
        {
            TestEnv.Init();
            SerialRig.Init();
        }

        [Fact]
        public void GetFTDIPlugged_ListsTheAdaptersWithTheirPorts()
        {
            string last = "";
            // last is passed by ref and comes back holding a friendly name; of the constructor
            // arguments only the app-data folder is given, the rest are null.
            List<ClassMdmInstall.classPortPlugged> list = new ClassMdmInstall(null, TestEnv.AppData, null, null, null, null).GetFTDIPlugged(false, ref last);
            Assert.Single(list);
            Assert.Equal(SerialRig.Port, list[0].Name);
            Assert.True(list[0].Plugged);
            Assert.StartsWith("MELMEMEX-MV255", list[0].FriendlyName);
            // The friendly name starts with the model prefix and ends with the port in
            // parentheses.
            Assert.EndsWith("(" + SerialRig.Port + ")", list[0].FriendlyName);
            Assert.StartsWith("MELMEMEX-MV255", last);
        }

        [Fact]
        public void SearchMelmemexUSB_ReadsTheListM5UsbListWrites()
        {
            var search = new ClassSerachMelmemexUSBraw();
            var usb = new ClassSerachMelmemexUSBraw.classUSB();
            Assert.True(search.SearchMelmemexUSB(search.FullPath_M5UsbListexe(), search.NomeFileToSave(), ref usb));
            Assert.Single(usb.DeviceList);
            Assert.Equal(SerialRig.Port, usb.DeviceList[0].COM);
            Assert.Equal("FTDIBUS - FT000001 - 4097", usb.DeviceList[0].USBraw);
            Assert.StartsWith("MELMEMEX-MV255", usb.DeviceList[0].USBdescriprion);
            Assert.EndsWith(" ms", usb.TimeToRead);

            // A tool path that does not exist makes the search return false; usb is reused because
            // only the result is checked.
            Assert.False(search.SearchMelmemexUSB(Path.Combine(TestEnv.AppData, "none.exe"), search.NomeFileToSave(), ref usb));
        }
    }
}
