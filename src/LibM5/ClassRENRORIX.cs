/*
 * Turns a raw multi-line device reply into a list of non-empty lines and looks up "KEY=value"
 * entries in such a list.
 */
using System;
using System.Collections.Generic;
using LibM5;
using Strings = Microsoft.VisualBasic.Strings;

namespace LibM5 {
     public class ClassRENRORIX {
          /// <summary>
          /// Removes literal "[0D][0A]" markers, then splits on CRLF, dropping empty entries; null
          /// or empty input gives an empty list. For example, "A=1\r\n\r\nB=2" gives "A=1" and
          /// "B=2".
          /// </summary>
          public static List<string> CFLST(string rx) {

               string[] splitter = new string[1] { "\r\n" };
               List<String> ret = new List<String>();

               String[] c = null;
               try {

                    if (rx != null) {
                         rx = rx.Replace("[0D][0A]", "");
                    }
                    if (rx != null && rx != "") {
                         c = rx.Split(splitter, StringSplitOptions.RemoveEmptyEntries);
                    }

                    if (c != null) {
                         ret.AddRange((IEnumerable<String>)c);
                    }
               }
               catch (Exception ex) {
                    Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);

                    Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
               }

               return ret;

          }


          /// <summary>
          /// Returns the text after the first '=' of the first line that starts with cmd, ignoring
          /// case, up to any second '='. For "SN" and the line "SN=12=3" it gives "12". It returns
          /// "" when nothing matches or on an exception such as a null list.
          /// </summary>
          public static String SearchCmd(String cmd, System.Collections.Generic.List<String> l) {

               String[] t;

               try {
                    String ret;
                    int n = l.Count;
                    int i;
                    int loopTo = n - 1;

                    for (i = 0; i <= loopTo; i++) {

                         // Check starts with
                         if (l[i].ToUpper().StartsWith(cmd.ToUpper()) && l[i].IndexOf('=') >= 0) {

                              // Because the match is by prefix, cmd "SN" also matches a line such
                              // as "SNX=5" if it comes first.
                              t = l[i].Split('=');
                              if (t.Length >= 2) {
                                   ret = t[1];
                                   return ret;

                              }
                         }
                    }
                    ret = "";

                    return ret;
               }
               catch (Exception ex) {
                    Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
                    string ret = "";
                    Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
                    return ret;
               }

          }

     }
}
