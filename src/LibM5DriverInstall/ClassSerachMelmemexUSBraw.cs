using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using LibPaths;

namespace LibM5DriverInstall
{
    /// <summary>
    /// The M5 devices on USB, as the program M5UsbList.exe lists them: it writes one line per
    /// device, "COM;raw USB name;description", to the file named by its argument.
    /// </summary>
    public class ClassSerachMelmemexUSBraw
    {
        public class dev
        {
            public string USBraw = "";
            public string USBdescriprion = "";
            public string COM = "";
        }

        public class classUSB
        {
            public List<dev> DeviceList = new List<dev>();
            /// <summary>How long the listing took, e.g. "120 ms".</summary>
            public string TimeToRead = "";
        }

        /// <summary>M5UsbList.exe, next to the program.</summary>
        public string FullPath_M5UsbListexe()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "M5UsbList.exe");
        }

        /// <summary>The list file, in the M5USBList folder of the app data.</summary>
        public string NomeFileToSave()
        {
            return Path.Combine(ClassPATH.GetPathM5USBList(), "M5UsbList.txt");
        }

        /// <summary>
        /// Runs the listing program (at most 10 s) and reads the list it writes; true when it lists
        /// at least one device.
        /// </summary>
        public bool SearchMelmemexUSB(string exe, string fileToSave, ref classUSB usb)
        {
            var sw = Stopwatch.StartNew();
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(fileToSave));
                if (File.Exists(fileToSave))
                    File.Delete(fileToSave);
                using (Process p = Process.Start(new ProcessStartInfo(exe, "\"" + fileToSave + "\"") { UseShellExecute = false, CreateNoWindow = true }))
                {
                    if (!p.WaitForExit(10000))
                    {
                        p.Kill();
                        return false;
                    }
                }
                if (!File.Exists(fileToSave))
                    return false;
                usb = new classUSB();
                foreach (string line in File.ReadAllLines(fileToSave))
                {
                    string[] f = line.Split(';');
                    if (f.Length >= 3)
                        usb.DeviceList.Add(new dev { COM = f[0], USBraw = f[1], USBdescriprion = f[2] });
                }
                usb.TimeToRead = sw.ElapsedMilliseconds + " ms";
                return usb.DeviceList.Count > 0;
            }
            catch (Exception ex)
            {
                ClassMsgErr.LogErr("ClassSerachMelmemexUSBraw", "SearchMelmemexUSB", ex, false);
                return false;
            }
        }
    }
}
