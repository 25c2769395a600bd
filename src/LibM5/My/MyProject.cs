using Microsoft.VisualBasic.ApplicationServices;
using Microsoft.VisualBasic.Devices;

namespace LibM5.My
{
    /// <summary>
    /// The parts of VB's My namespace that LibM5 calls: the computer (file system, name) and the
    /// application (culture, folder of the program).
    /// </summary>
    internal static class MyProject
    {
        internal static Computer Computer { get; } = new Computer();

        internal static ApplicationBase Application { get; } = new ApplicationBase();
    }
}
