using Microsoft.VisualBasic.Devices;

namespace LibM5Display.My
{
    /// <summary>
    /// The parts of VB's My namespace that this library calls.
    /// </summary>
    internal static class MyProject
    {
        internal static Computer Computer { get; } = new Computer();
    }
}
