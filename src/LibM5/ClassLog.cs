/*
 * Forwards log text to a caller-supplied delegate, which is set by the constructor and can be
 * replaced later with InitPrintLog. Print does nothing when no delegate is set, and any exception
 * the delegate throws is swallowed, so logging does not interrupt the caller.
 */
using System;

namespace LibM5
{
    public class ClassLog
    {
        private printLogDel printLog;
        public delegate void printLogDel(string s);

        public void InitPrintLog(printLogDel func)
        {
            try
            {
                printLog = func;
                return;
            }
            catch (Exception)
            {
            }
        }

        public void Print(string s)
        {
            try
            {
                if (printLog != null)
                {
                    printLog(s);
                }
                return;
            }
            catch (Exception)
            {
            }
        }

        public ClassLog(printLogDel func)
        {
            try
            {
                printLog = func;
                return;
            }
            catch (Exception)
            {
            }
        }
    }
}
