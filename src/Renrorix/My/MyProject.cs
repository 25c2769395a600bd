using System;
using Microsoft.VisualBasic.ApplicationServices;
using Microsoft.VisualBasic.Devices;

namespace Renrorix.My
{
    /// <summary>
    /// The parts of VB's My namespace that Renrorix calls: the application, the computer, the user
    /// and the forms' default instances.
    /// </summary>
    internal static class MyProject
    {
        private static MyApplication _application;

        internal static MyApplication Application
        {
            get { return _application ?? (_application = new MyApplication()); }
        }

        internal static Computer Computer { get; } = new Computer();

        internal static User User { get; } = new User();

        internal static MyForms Forms { get; } = new MyForms();

        /// <summary>
        /// One default instance of each form per thread, made again once it is disposed.
        /// </summary>
        internal sealed class MyForms
        {
            [ThreadStatic]
            private static FormRenrorix _formRenrorix;
            [ThreadStatic]
            private static SplashScreen1 _splashScreen1;

            private static T Get<T>(ref T instance) where T : System.Windows.Forms.Form, new()
            {
                if (instance == null || instance.IsDisposed)
                    instance = new T();
                return instance;
            }

            public FormRenrorix FormRenrorix
            {
                get { return Get(ref _formRenrorix); }
                set { _formRenrorix = value; }
            }

            public SplashScreen1 SplashScreen1
            {
                get { return Get(ref _splashScreen1); }
                set { _splashScreen1 = value; }
            }
        }
    }
}
