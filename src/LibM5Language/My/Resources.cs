using System.IO;
using System.Reflection;

namespace LibM5Language.My.Resources
{
    /// <summary>
    /// The text resources of this library.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The translation table: chapters "#name", then lines "Key;English;Chinese;French;Italian".
        /// </summary>
        internal static string Software_reference
        {
            get
            {
                using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("LibM5Language.Software_reference.txt"))
                using (var reader = new StreamReader(stream))
                    return reader.ReadToEnd();
            }
        }
    }
}
