/*
 * Thin subclass of ApplicationBase that MyProject.Application creates per thread, giving access to
 * VB application services such as Info and Log.
 */
using System.Diagnostics;
using System.Resources;
using System.Windows.Forms;
using Microsoft.VisualBasic.ApplicationServices;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic.Devices;
using Microsoft.VisualBasic;

namespace Common.My
{
    internal class MyApplication : ApplicationBase
    {
        [DebuggerStepThrough]
        public MyApplication() : base()
        {
        }
    }
}
