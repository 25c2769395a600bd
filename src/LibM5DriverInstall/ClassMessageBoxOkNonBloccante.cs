/*
 * Shows an OK message box without blocking the caller by handing the work to a thread-pool thread.
 * Show packs the message, title and icon into a private holder object, which the pool passes to
 * _msgboxErr to unpack and display through TopMostMessageBox with an OK button. Exceptions in both
 * steps are caught and discarded.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;

namespace LibM5DriverInstall
{
    public class ClassMessageBoxOkNonBloccante
    {
        private class classData
        {
            public string message;
            public string Title;
            public MessageBoxIcon icon;
            public classData()
            {
                message = "";
                Title = "";
                icon = MessageBoxIcon.None;
            }
        }
        public ClassMessageBoxOkNonBloccante()
        {
        }
        public static void Show(string message, string Title, MessageBoxIcon icon)
        {
            try
            {
                var classData = new classData();
                classData.message = message;
                classData.Title = Title;
                classData.icon = icon;
                // Show returns as soon as the item is queued, so the caller gets no result and
                // cannot tell when the box is closed.
                ThreadPool.QueueUserWorkItem(_msgboxErr, classData);
            }
            catch (Exception ex)
            {
                // The error is recorded and cleared at once, so a failure is silently dropped.
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }
        private static void _msgboxErr(object p)
        {
            try
            {
                // The cast holds because Show is the only code here that queues this method, and
                // it always passes a classData.
                var cd = (classData)p;
                TopMostMessageBox.Show(cd.message, cd.Title, MessageBoxButtons.OK, cd.icon);
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }
    }
}
