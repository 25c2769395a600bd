/*
 * Holds the library's version string as a public constant that callers can read.
 */
namespace M5FlashLib
{
  public class Info
  {
    public const string Version = "1.0.1.5_a";
  }
}
