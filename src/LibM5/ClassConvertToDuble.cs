using System;
using System.Windows.Forms;
using System.Globalization;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace LibM5
{   
    public class ClassConvertToDuble
    {
        // Procedure Used  to not crash for formatting exception
        public static bool Tryparse(string s, ref double result)
        {
            // Failure is reported only through the return value, and on NaN, result keeps whatever
            // the caller passed in. Example: "2,5" under a ',' culture sets result to 2.5 and
            // returns true, while "abc" returns false.
            bool functionReturnValue = false;
            try
            {
                double d;
                d = ClassConvertToDuble.ToDouble(s);
                if (double.IsNaN(d))
                {
                    functionReturnValue = false;
                    return functionReturnValue;
                }
                result = d;
                functionReturnValue = true;
            }
            catch (Exception)
            {
                functionReturnValue = false;
            }
            return functionReturnValue;
        }

        // Procedure Used  to not crash for formatting exception
        public static bool TryparseSingle(string str, ref float result)
        {
            bool functionReturnValue = false;
            try
            {
                float f;
                // The double-to-float cast never throws. Digits beyond float precision are
                // rounded, and magnitudes beyond float range become infinity, so "1e300" sets
                // result to positive infinity and returns true. NaN survives the cast and is
                // rejected below.
                f = (float)ClassConvertToDuble.ToDouble(str);
                if (float.IsNaN(f))
                {
                    functionReturnValue = false;
                    return functionReturnValue;
                }
                result = f;
                functionReturnValue = true;
            }
            catch (Exception)
            {
                functionReturnValue = false;
            }
            return functionReturnValue;
        }

        public static string ToDoubleToString(string str)
        {
            string functionReturnValue = default(string);
            try
            {
                double d;
                d = ToDouble(str);
                functionReturnValue = ToString(d);
            }
            catch (Exception)
            {
            }
            return functionReturnValue;
        }

        public static string ToDoubleToStringOnlyNumbers(string str)
        {
            string functionReturnValue = default(string);
            try
            {
                double d;
                d = ToDouble(str);
                // Here unparseable text is handed back unchanged instead, so "abc" returns "abc"
                // while "1.25" under a ',' culture returns "1,25".
                if (double.IsNaN(d))
                {
                    functionReturnValue = str;
                    return functionReturnValue;
                }
                functionReturnValue = ToString(d);
            }
            catch (Exception)
            {
            }
            return functionReturnValue;
        }

        public static float ToSingle(double d)
        {
            float functionReturnValue = default(float);
            try
            {
                functionReturnValue = (float)d;
            }
            catch (Exception)
            {
            }
            return functionReturnValue;
        }

        public static float ToSingle(string str)
        {
            float functionReturnValue = default(float);
            try
            {
                // Unlike TryparseSingle, failure is not reported: unparseable text comes back as
                // float NaN.
                functionReturnValue = (float)ToDouble(str);
            }
            catch (Exception)
            {
            }
            return functionReturnValue;
        }

        public static double ToDouble(string str)
        {
            double functionReturnValue = 0;
            try
            {
                string s;
                s = "";
                CultureInfo ci;
                ci = LibM5.My.MyProject.Application.Culture;

                // Both '.' and ',' are accepted as decimal marks by mapping each onto the
                // culture's one. With ',' the text "3.5" becomes "3,5", and with '.' the text
                // "3,5" becomes "3.5"; both parse to 3.5. If the separator is neither character, s
                // stays empty, the parse fails and NaN is returned.
                if (Operators.CompareString(ci.NumberFormat.NumberDecimalSeparator, ",", false) == 0)
                {
                    s = str.Replace('.', ',');
                }
                if (Operators.CompareString(ci.NumberFormat.NumberDecimalSeparator, ".", false) == 0)
                {
                    s = str.Replace(',', '.');
                }
                double x;
                // TryParse uses ci, so the separator chosen above is read as the decimal
                // separator.
                if (double.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, ci, out x))
                {
                    functionReturnValue = x;
                    return functionReturnValue;
                }
                functionReturnValue = double.NaN;
            }
            catch (Exception)
            {
                functionReturnValue = double.NaN;
            }
            return functionReturnValue;
        }

        /// <summary>
        /// A pattern with non-blank text is applied through Strings.Format, otherwise
        /// double.ToString is used, and both format under the thread's current culture. A null
        /// formato makes Trim throw, so null is returned.
        /// </summary>
        public static string ToString(double d, string formato)
        {
            string functionReturnValue = default(string);
            try
            {
                CultureInfo ci = LibM5.My.MyProject.Application.Culture;
                string s;
                s = "";
                if (Operators.CompareString(formato.Trim(), "", false) != 0)
                {
                    s = Strings.Format(d, formato);
                }
                else
                {
                    s = d.ToString();
                }
                if (Operators.CompareString(ci.NumberFormat.NumberDecimalSeparator, ",", false) == 0)
                {
                    // String.Replace returns a new string, so the result is assigned back to s.
                    s = s.Replace('.', ',');
                }
                if (Operators.CompareString(ci.NumberFormat.NumberDecimalSeparator, ".", false) == 0)
                {
                    s = s.Replace(',', '.');
                }
                functionReturnValue = s;
            }
            catch (Exception)
            {
            }
            return functionReturnValue;
        }

        public static string ToString(double d)
        {
            string functionReturnValue = default(string);
            try
            {
                CultureInfo ci = LibM5.My.MyProject.Application.Culture;
                string s;
                s = "";
                s = d.ToString();
                if (Operators.CompareString(ci.NumberFormat.NumberDecimalSeparator, ",", false) == 0)
                {
                    s = s.Replace('.', ',');
                }
                if (Operators.CompareString(ci.NumberFormat.NumberDecimalSeparator, ".", false) == 0)
                {
                    s = s.Replace(',', '.');
                }
                functionReturnValue = s;
            }
            catch (Exception)
            {
            }
            return functionReturnValue;
        }
    }
}
