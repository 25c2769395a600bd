/*
 * Every Renrorix folder is built under ApplicationData\Renrorix. The Crea... methods also create
 * the folder and return null when that fails; the Get... methods only build the path.
 * GetLastPathRenrorix passes Renrorix's program folder to other executables through a text file in
 * that folder.
 */
using System;
using System.IO;
using System.Reflection;

namespace LibPaths
{
    /// <summary>
    /// The folders Renrorix keeps its files in, under the user's application data.
    /// </summary>
    public class ClassPATH
    {
        /// <summary>
        /// Returns the path when the folder exists or could be created, and null on any error (e.g.
        /// access denied), so callers of the Crea... methods must handle null.
        /// </summary>
        private static string Crea(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
                return path;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string GetPathAppdataRenrorix()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Renrorix");
        }

        public static string CreaDirAppdataRenrorix()
        {
            return Crea(GetPathAppdataRenrorix());
        }

        public static string GetPathDownload()
        {
            return Path.Combine(GetPathAppdataRenrorix(), "Download");
        }

        public static string CreaDirAppdataDownload()
        {
            return Crea(GetPathDownload());
        }

        public static string GetPathM5USBList()
        {
            return Path.Combine(GetPathAppdataRenrorix(), "M5USBList");
        }

        /// <summary>
        /// The folder Renrorix.exe last ran from: Renrorix saves it, the updater (which runs from the
        /// download folder) reads it back.
        /// </summary>
        public static string GetLastPathRenrorix()
        {
            // If the app-data folder cannot be created, the uncreated path is still used; writing
            // there then throws, and the catch falls back to BaseDirectory.
            string file = Path.Combine(CreaDirAppdataRenrorix() ?? GetPathAppdataRenrorix(), "LastPathRenrorix.txt");
            try
            {
                Assembly entry = Assembly.GetEntryAssembly();
                // Only the Renrorix executable writes the file. Any other entry assembly, or a
                // null one, only reads it back.
                if (entry != null && string.Equals(entry.GetName().Name, "Renrorix", StringComparison.OrdinalIgnoreCase))
                {
                    string dir = Path.GetDirectoryName(entry.Location);
                    File.WriteAllText(file, dir);
                    return dir;
                }
                // An existing but empty file yields an empty string, not the BaseDirectory
                // fallback.
                if (File.Exists(file))
                    return File.ReadAllText(file).Trim();
            }
            catch (Exception)
            {
            }
            return AppDomain.CurrentDomain.BaseDirectory;
        }
    }
}
