/*
 * Maps numeric codes in device error text to display colours and decides from a reply code whether
 * a run has ended.
 */
using System;

namespace LibM5 {
    public class ClassRenrorixError {


          /// <summary>
          /// Scans ';'-separated items for the first "node,code:..." item whose code parses as an
          /// integer and colours it through ColorError. If no item qualifies the result is Blue; on
          /// an exception, such as null text, it is Black.
          /// </summary>
          public static System.Drawing.Color TextColorError(string testo) {

               string[] t;

               try {

                    t = testo.Split(';');
                    if (t != null) {
                         int nSplit = t.Length - 1;
                         for (int i = 0; i <= nSplit; i++) {
                              // Cerco il primo nodo

                              int pts = t[i].IndexOf(':');

                              // Only the part before the first ':' is treated as the node, so text
                              // after it cannot supply the code.
                              if (pts >= 0) {
                                   string nodo = t[i].Substring(0, pts);
                                   if (t[i].IndexOf(',') >= 0) {
                                        // c'è una ",", è nodo con code e quantità error

                                        var q = nodo.Split(',');

                                        // A comma found only after the ':' leaves the node with
                                        // one field, so that item is skipped; for "N1,105:x" the
                                        // code is 105.
                                        if (q != null && q.Length >= 2) {
                                             int ncodeError = -1;
                                             if (Int32.TryParse(q[1], out ncodeError)) {

                                                  var ret = ColorError(ncodeError);
                                                  return ret;

                                             }

                                        }


                                   }

                              }
                         }
                    }
                    return System.Drawing.Color.Blue;

               }
               catch (Exception ex) {
                    Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
                    System.Drawing.Color ret = System.Drawing.Color.Black;
                    Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
                    return ret;
               }

          }

          /// <summary>
          /// Ranges: 0–99 Green, 100–199 Red, 200–219 DarkRed, 220–240 Green; anything else,
          /// negatives included, is Black.
          /// </summary>
          public static System.Drawing.Color ColorError(int Code) {

               System.Drawing.Color ret;

               try {
                    int loopTo = Code;

                    if (loopTo >= 0 && loopTo <= 99) {
                         ret = System.Drawing.Color.Green;
                         return ret;

                    }

                    if (loopTo >= 100 && loopTo <= 199) {
                         ret = System.Drawing.Color.Red;
                         return ret;

                    }

                    if (loopTo >= 200 && loopTo <= 219) {
                         ret = System.Drawing.Color.DarkRed;
                         return ret;

                    }

                    if (loopTo >= 220 && loopTo <= 240) {
                         ret = System.Drawing.Color.Green;
                         return ret;

                    }

                    ret = System.Drawing.Color.Black;

                    return ret;

               }
               catch (Exception ex) {
                    Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
                    ret = System.Drawing.Color.Empty;
                    Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
                    return ret;
               }

          }



          /// <summary>
          /// Reads the code between the first ',' and the first ':'. It returns true for 201, 203,
          /// 204, 205, 206 and 226, and only 226 also sets IsCompleted. For example, "X,226:..."
          /// gives true with IsCompleted true.
          /// </summary>
          public static bool IsFT_finish(string rx, ref bool IsCompleted) {

               try {

                    int ap = -1;
                    int pts = -1;

                    string Code = "";

                    IsCompleted = false;
                    // Text that is null or lacks either separator skips the check, and the method
                    // returns false with IsCompleted false.
                    if ((rx != null) && ((rx.IndexOf(',') >= 0) && (rx.IndexOf(':') >= 0))) {
                         ap = rx.IndexOf(',');
                         pts = rx.IndexOf(':');
                         // If ':' comes before the first ',', the length is negative and Substring
                         // throws, which lands in the catch below.
                         Code = rx.Substring(ap + 1, pts - ap - 1);

                         if (Code != "201" && Code != "203" && Code != "204") {
                              if (Code == "205"
                              || Code == "206") {
                                   return true;
                              } else if (Code == "226") {
                                   IsCompleted = true;
                                   return true;
                              } else {
                                   return false;
                              }
                         } else {
                              return true;

                         }
                    }


               }
               catch (Exception ex) {
                    Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
                    Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
                    // Any exception counts as finished, with IsCompleted left false.
                    return true;

               }

               return false;


          }
     }
}
