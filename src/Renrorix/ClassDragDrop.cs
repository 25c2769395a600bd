/*
 * Static WinForms drag-and-drop helpers for dropped files. They look only at the first file in a
 * FileDrop payload. Its extension, upper-cased, is checked against .M5F, .M5T and .txt.
 * DragEnterFileM5F sets the allowed effect, DragDropFileM5F returns the path, and
 * DragGetTipoFileM5F classifies it into enumTipo.
 */
using System;

using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Windows.Forms;

namespace Renrorix
{
   public class ClassDragDrop
    {
       public ClassDragDrop()
        {

        }

        /// <summary>
        /// When a file drop is present, reads the string form of the data and splits it on single
        /// spaces. With at least four parts whose second and third are empty, it takes the fourth
        /// part, trimmed.
        /// </summary>
        public static void ddstr(System.Windows.Forms.DragEventArgs e)
        {
            // If the DataObject contains string data, extract it.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] s = (Conversions.ToString(e.Data.GetData(typeof(string)))).Split(' ');
                if (s != null)
                {
                    if (s.Length >= 4 && s[1] == "" && s[2] == "")
                    {
                        string tipo = s[3].Trim();
                    }

                }

            }
        }


        //drag & drop di un file
        public static bool DragDropFileM5F(object sender, DragEventArgs e, ref string pathM5F)
        {
            bool fileDrop = false;
            try
            {
                // Cleared first, so the caller sees an empty path whenever no file is returned.
                pathM5F = "";
                // If the DataObject contains string data, extract it.

                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    //elenco file
                    string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);


                    // Only the first file counts. An empty list throws here, the exception is
                    // swallowed, and the method returns false with an empty path.
                    pathM5F = files[0].Trim();
                    fileDrop = true;
                }
                else
                {
                    fileDrop = false;
                }
            }
            catch (Exception ex)
            {
            }

            return fileDrop;
        }



        //drag & drop di un file
        public static void DragEnterFileM5F(object sender, DragEventArgs e)
        {
            try
            {
                string ext = "";

                // If the DataObject contains string data, extract it.

                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                    ext = new System.IO.FileInfo(files[0]).Extension.ToUpper();
                    // Extension includes the dot and is upper-cased, so "part.m5f" gives ".M5F"
                    // and matches. ".txt" matches via ".txt".ToUpper().
                    if (((string.Compare(ext, fileExtM5F.ToUpper()) == 0)) || ((string.Compare(ext, fileExtM5T.ToUpper()) == 0)) || ((string.Compare(ext, fileExtCflst.ToUpper()) == 0)))
                    {
                        // Allows both copy and move, leaving the choice to the drop target's
                        // modifier keys.
                        e.Effect = System.Windows.Forms.DragDropEffects.Copy | System.Windows.Forms.DragDropEffects.Move;
                    }
                    else
                    {
                        e.Effect = System.Windows.Forms.DragDropEffects.None;
                    }

                }
                else
                {
                    e.Effect = DragDropEffects.None;
                }

            }
            catch (Exception ex)
            {
            }
        }


        /// <summary>
        /// Classification result: M5f covers both .M5F and .M5T, txt covers .txt, and unknown
        /// covers everything else or a failed read.
        /// </summary>
        public enum enumTipo
        {
            M5f,
            txt,
            unknown
        }

       //drag & drop di un file e restituisce il tipo
        public static enumTipo DragGetTipoFileM5F(object sender, DragEventArgs e, ref string filePath)
        {
            enumTipo tipo = enumTipo.unknown;

            try
            {
                string ext = "";

                // If the DataObject contains string data, extract it.

                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                    // The path is set before classification, so callers get it even for unknown
                    // types.
                    filePath = files[0];

                    ext = new System.IO.FileInfo(files[0]).Extension.ToUpper();
                    if (((string.Compare(ext, fileExtM5F.ToUpper()) == 0)) || ((string.Compare(ext, fileExtM5T.ToUpper()) == 0)))
                    {
                        tipo = enumTipo.M5f;
                        
                    }
                    else if (((string.Compare(ext, fileExtCflst.ToUpper()) == 0)))
                    {
                        tipo = enumTipo.txt;
                    }
                    else
                    {
                        tipo = enumTipo.unknown;
                    }
                }
                else
                {
                    // With no file drop, the drop effect is cleared and unknown is returned.
                    e.Effect = DragDropEffects.None;
                }
                return tipo;
            }
            catch (Exception ex)
            {
            }
            return tipo;
        }


        //tipi file
        const string fileExtM5F = ".M5F";
        /// <summary>
        /// Compared after ToUpper on both sides, so the case written in these constants does not
        /// affect matching.
        /// </summary>
        const string fileExtM5T = ".M5T";
        const string fileExtCflst = ".txt";


    }
}
