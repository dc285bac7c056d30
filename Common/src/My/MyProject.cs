/*
 * Provides lazily created VB application, computer and user objects. Each is kept in a
 * ThreadStatic field, so every thread builds and keeps its own set on first access.
 */
using System;
using System.Diagnostics;
using System.Resources;
using System.Windows.Forms;
using Microsoft.VisualBasic.ApplicationServices;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic.Devices;
using Microsoft.VisualBasic;

namespace Common.My
{
    internal sealed class MyProject
    {
        /// <summary>
        /// ThreadStatic fields start null on each thread. That is why every getter tests for null
        /// instead of using an initializer, which would run on only one thread.
        /// </summary>
        [ThreadStatic]
        private static MyApplication application;
        [ThreadStatic]
        private static MyComputer computer;
        [ThreadStatic]
        private static User user;

        [DebuggerStepThrough]
        public MyProject() : base()
        {
        }
        /// <summary>
        /// The first read on a thread creates the instance, and later reads on that thread return
        /// the same one.
        /// </summary>
        public static MyApplication Application
        {
            [DebuggerStepThrough]
            get
            {
                if (application == null)
                {
                   application = new MyApplication();
                }
                return application;
            }
        }
        public static MyComputer Computer
        {
            [DebuggerStepThrough]
            get
            {
                if (computer == null)
                {
                    computer = new MyComputer();
                }
                return computer;
            }
        }
        public static User User
        {
            [DebuggerStepThrough]
            get
            {
                if (user == null)
                {
                    user = new User();
                }
                return user;
            }
        }
    }
}
