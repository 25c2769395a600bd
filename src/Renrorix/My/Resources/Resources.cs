using System.Drawing;
using System.ComponentModel;
using System.CodeDom.Compiler;
using System.Diagnostics;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Resources;
using System.Reflection;
using System.Windows;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Principal;
using System.Globalization;
using System.Reflection.Emit;

namespace Renrorix.My.Resources {
    [StandardModule]
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [DebuggerNonUserCode]
    [HideModuleName]
    internal sealed class Resources {

        static ResourceManager resourceMan;

        static CultureInfo resourceCulture;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    ResourceManager temp = new ResourceManager("Renrorix.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        internal static Bitmap chart {
            get {
                object value = ResourceManager.GetObject("chart", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap clock {
            get {
                object value = ResourceManager.GetObject("clock", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap database {
            get {
                object value = ResourceManager.GetObject("database", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap delete {
            get {
                object value = ResourceManager.GetObject("delete", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap delete_page1 {
            get {
                object value = ResourceManager.GetObject("delete_page1", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap delete1 {
            get {
                object value = ResourceManager.GetObject("delete1", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap delete2 {
            get {
                object value = ResourceManager.GetObject("delete2", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap download {
            get {
                object value = ResourceManager.GetObject("download", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap download_page {
            get {
                object value = ResourceManager.GetObject("download_page", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap edit {
            get {
                object value = ResourceManager.GetObject("edit", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap edit_clear {
            get {
                object value = ResourceManager.GetObject("edit_clear", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap edit_clear32 {
            get {
                object value = ResourceManager.GetObject("edit_clear32", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap edit_page {
            get {
                object value = ResourceManager.GetObject("edit_page", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap edit_page1 {
            get {
                object value = ResourceManager.GetObject("edit_page1", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap english_flag {
            get {
                object value = ResourceManager.GetObject("english_flag", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap equalizer {
            get {
                object value = ResourceManager.GetObject("equalizer", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap folder {
            get {
                object value = ResourceManager.GetObject("folder", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap folder_open_icon {
            get {
                object value = ResourceManager.GetObject("folder_open_icon", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap folder1 {
            get {
                object value = ResourceManager.GetObject("folder1", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap folder2 {
            get {
                object value = ResourceManager.GetObject("folder2", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap globe {
            get {
                object value = ResourceManager.GetObject("globe", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap icons8_china_16 {
            get {
                object value = ResourceManager.GetObject("icons8-china-16", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap icons8_cina_48 {
            get {
                object value = ResourceManager.GetObject("icons8-cina-48", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap icons8_france_16 {
            get {
                object value = ResourceManager.GetObject("icons8-france-16", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap icons8_france_48 {
            get {
                object value = ResourceManager.GetObject("icons8-france-48", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap icons8_globe_16 {
            get {
                object value = ResourceManager.GetObject("icons8-globe-16", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap icons8_gran_bretagna_48 {
            get {
                object value = ResourceManager.GetObject("icons8-gran-bretagna-48", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap icons8_great_britain_16 {
            get {
                object value = ResourceManager.GetObject("icons8-great-britain-16", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap icons8_italy_16 {
            get {
                object value = ResourceManager.GetObject("icons8-italy-16", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap icons8_italy_48 {
            get {
                object value = ResourceManager.GetObject("icons8-italy-48", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap info {
            get {
                object value = ResourceManager.GetObject("info", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap ipod {
            get {
                object value = ResourceManager.GetObject("ipod", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap @lock {
            get {
                object value = ResourceManager.GetObject("lock", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap M5 {
            get {
                object value = ResourceManager.GetObject("M5", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap M51 {
            get {
                object value = ResourceManager.GetObject("M51", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap monitor {
            get {
                object value = ResourceManager.GetObject("monitor", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap refresh {
            get {
                object value = ResourceManager.GetObject("refresh", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap refresh1 {
            get {
                object value = ResourceManager.GetObject("refresh1", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap refresh2 {
            get {
                object value = ResourceManager.GetObject("refresh2", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap tool {
            get {
                object value = ResourceManager.GetObject("tool", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap tool1 {
            get {
                object value = ResourceManager.GetObject("tool1", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap trash {
            get {
                object value = ResourceManager.GetObject("trash", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap trash1 {
            get {
                object value = ResourceManager.GetObject("trash1", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap up {
            get {
                object value = ResourceManager.GetObject("up", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap zoom_in {
            get {
                object value = ResourceManager.GetObject("zoom_in", resourceCulture);
                return ((Bitmap)(value));
            }
        }

        internal static Bitmap zoom_out {
            get {
                object value = ResourceManager.GetObject("zoom_out", resourceCulture);
                return ((Bitmap)(value));
            }
        }
    }
}
