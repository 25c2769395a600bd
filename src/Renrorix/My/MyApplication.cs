using System;
using System.Diagnostics;
using Microsoft.VisualBasic.ApplicationServices;
using System.ComponentModel;
using System.CodeDom.Compiler;
using System.Resources;
using System.Windows;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;

namespace Renrorix.My {
    [GeneratedCode("MyTemplate", "11.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class MyApplication : WindowsFormsApplicationBase {
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        [STAThread]
        [DebuggerHidden]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        static internal void Main(string[] Args) {
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(WindowsFormsApplicationBase.UseCompatibleTextRendering);
            MyProject.Application.Run(Args);
        }

        [DebuggerStepThrough]
        public MyApplication() : base(AuthenticationMode.Windows) {
            IsSingleInstance = true;
            EnableVisualStyles = true;
            SaveMySettingsOnExit = true;
            ShutdownStyle = ShutdownMode.AfterMainFormCloses;
        }

        [DebuggerStepThrough]
        protected override void OnCreateMainForm() {
            MainForm = (System.Windows.Forms.Form)MyProject.Forms.FormRenrorix;
        }
        [DebuggerStepThrough]
        protected override void OnCreateSplashScreen() {
            SplashScreen = (System.Windows.Forms.Form)MyProject.Forms.SplashScreen1;
        }
    }
}
