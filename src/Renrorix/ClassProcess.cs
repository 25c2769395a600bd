/*
 * Holds two process-wide static flags, IsOk and SplitterOn, both initially false.
 */
namespace Renrorix
{
    public class ClassProcess
    {
        public static bool IsOk = false;
        public static bool SplitterOn = false;

        public ClassProcess()
        {

        }
    }
}
