/*
 * Lets a caller on any thread make single changes to WinForms controls. Each method builds a small
 * lambda over the control and the values passed, and hands both to LibClassSafe.classSafe.Esegui;
 * Text alone goes through classSafe.ControlText. The nested classes only group the methods by
 * control type and hold no state, so every call stands alone, and any pairing, such as BeginUpdate
 * before EndUpdate, is up to the caller.
 */
using System.Drawing;
using LibClassSafe;
using WF = System.Windows.Forms;

namespace LibM5
{
    /// <summary>
    /// Thread-safe setters for controls, called from worker threads; each one hands on to
    /// LibClassSafe.classSafe.
    /// </summary>
    public static class Safe
    {
        public static class Control
        {
            public static void Text(string value, WF.Control ctrl)
            {
                classSafe.ControlText(value, ctrl);
            }

            /// <summary>
            /// The += runs inside the lambda, so the text being appended to is whatever the control
            /// holds when the lambda runs, not what it held when TextAdd was called.
            /// </summary>
            public static void TextAdd(string value, WF.Control ctrl)
            {
                classSafe.Esegui(ctrl, () => ctrl.Text += value);
            }

            public static void Enabled(bool value, WF.Control ctrl)
            {
                classSafe.Esegui(ctrl, () => ctrl.Enabled = value);
            }

            public static void Visible(bool value, WF.Control ctrl)
            {
                classSafe.Esegui(ctrl, () => ctrl.Visible = value);
            }

            public static void Color(WF.Control ctrl, Color back, Color fore)
            {
                // Both colours are set in one lambda, so they change together.
                classSafe.Esegui(ctrl, () => { ctrl.BackColor = back; ctrl.ForeColor = fore; });
            }
        }

        public static class Textbox
        {
            public static void AppendText(string value, WF.TextBox ctrl)
            {
                classSafe.Esegui(ctrl, () => ctrl.AppendText(value));
            }

            /// <summary>Caret at the end, nothing selected.</summary>
            public static void SelectionLength0(WF.TextBox ctrl)
            {
                // SelectionStart is set first, to the text length, and SelectionLength to 0 after
                // it, which leaves the caret after the last character with nothing selected.
                classSafe.Esegui(ctrl, () => { ctrl.SelectionStart = ctrl.TextLength; ctrl.SelectionLength = 0; });
            }
        }

        public static class RichTexbox
        {
            public static void TextClear(WF.RichTextBox ctrl)
            {
                classSafe.Esegui(ctrl, () => ctrl.Clear());
            }
        }

        public static class ListBox
        {
            public static void AddListboxsafe(string value, WF.ListBox ctrl)
            {
                classSafe.Esegui(ctrl, () => ctrl.Items.Add(value));
            }

            public static void Clear(WF.ListBox ctrl)
            {
                classSafe.Esegui(ctrl, () => ctrl.Items.Clear());
            }
        }

        public static class ListView
        {
            public static void Clear(WF.ListView ctrl)
            {
                classSafe.Esegui(ctrl, () => ctrl.Items.Clear());
            }

            public static void AddListViewsafe(string value, WF.ListView ctrl)
            {
                classSafe.Esegui(ctrl, () => ctrl.Items.Add(value));
            }

            public static void AddListViewsafeColor(string value, WF.ListView ctrl, Color fore, Color back)
            {
                classSafe.Esegui(ctrl, () => ctrl.Items.Add(new WF.ListViewItem(value) { ForeColor = fore, BackColor = back }));
            }

            /// <summary>
            /// BeginUpdate and EndUpdate are handed on as separate calls, and the caller must pair
            /// them, or the list stays with its drawing suspended.
            /// </summary>
            public static void BeginUpdate(WF.ListView ctrl)
            {
                classSafe.Esegui(ctrl, () => ctrl.BeginUpdate());
            }

            public static void EndUpdate(WF.ListView ctrl)
            {
                classSafe.Esegui(ctrl, () => ctrl.EndUpdate());
            }
        }

        public static class Form
        {
            public static void Close(WF.Form form)
            {
                classSafe.Esegui(form, () => form.Close());
            }

            public static void Hide(WF.Form form)
            {
                classSafe.Esegui(form, () => form.Hide());
            }
        }

        public static class Tabpage
        {
            /// <summary>Inserts the page at index, unless the control already holds it.</summary>
            public static void InsertTab(WF.TabControl ctrl, WF.TabPage page, int index)
            {
                // The Contains test and the insert run in the same lambda, so a page that is
                // already present is not added a second time.
                classSafe.Esegui(ctrl, () =>
                {
                    // The index is clamped to the page count: with 3 pages, index 5 inserts at 3,
                    // the end.
                    if (!ctrl.TabPages.Contains(page))
                        ctrl.TabPages.Insert(System.Math.Min(index, ctrl.TabPages.Count), page);
                });
            }

            public static void RemoveTab(WF.TabControl ctrl, WF.TabPage page)
            {
                classSafe.Esegui(ctrl, () => ctrl.TabPages.Remove(page));
            }
        }

        public static class ToolStripMenuItem
        {
            /// <summary>
            /// A menu item is not a Control, so its owning ToolStrip is the control handed to
            /// Esegui. With no owner, the item is set directly on the calling thread, and a null
            /// item is ignored.
            /// </summary>
            public static void Enable(bool value, WF.ToolStripMenuItem item)
            {
                if (item != null && item.Owner != null)
                    classSafe.Esegui(item.Owner, () => item.Enabled = value);
                else if (item != null)
                    item.Enabled = value;
            }
        }
    }
}
