using Microsoft.VisualBasic.Devices;

namespace LibDownloadRenrorix.My
{
    /// <summary>
    /// The parts of VB's My namespace that this library calls.
    /// </summary>
    internal static class MyProject
    {
        internal static Computer Computer { get; } = new Computer();
    }
}
