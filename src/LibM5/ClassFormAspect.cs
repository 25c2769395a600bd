namespace LibM5
{
    /// <summary>
    /// Which parts the main window shows: everything, display and console, or the display alone.
    /// The choice is saved in AspectRenrorix.ini and held in tipo while the program runs.
    /// </summary>
    public class ClassFormAspect
    {
        public enum enumType
        {
            All,
            DisplayEConsolRenrorix,
            SoloDisplay
        }

        public static enumType tipo = enumType.All;
    }
}
