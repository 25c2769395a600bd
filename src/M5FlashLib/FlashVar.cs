namespace M5FlashLib
{
    /// <summary>
    /// Library-wide options (named <c>var</c> in the first commit, a name C# cannot give a type).
    /// </summary>
    public static class FlashVar
    {
        /// <summary>Detailed log: state changes and FTDI timings go to the log as well.</summary>
        public static bool LogDettagliato;
    }
}
