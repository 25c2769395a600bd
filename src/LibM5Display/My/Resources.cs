/*
 * Exposes the library's embedded bitmaps by name, through one ResourceManager.
 */
using System.Drawing;
using System.Resources;

namespace LibM5Display.My.Resources
{
    /// <summary>
    /// The images of this library (Resources.resx): the display's base images, 256x128, 24bpp.
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            // Created on first access, from the LibM5Display.Resources resources of this assembly.
            get { return resourceMan ?? (resourceMan = new ResourceManager("LibM5Display.Resources", typeof(Resources).Assembly)); }
        }

        internal static Bitmap Display_256_128
        {
            get { return (Bitmap)ResourceManager.GetObject("Display_256_128"); }
        }

        internal static Bitmap Display_256_128_ch
        {
            get { return (Bitmap)ResourceManager.GetObject("Display_256_128_ch"); }
        }
    }
}
