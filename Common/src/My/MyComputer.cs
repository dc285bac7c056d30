/*
 * Thin subclass of the VB Computer class that MyProject.Computer creates per thread, exposing file
 * system, clock, registry and similar helpers.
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
    internal class MyComputer : Computer
    {
        [DebuggerStepThrough]
        public MyComputer() : base()
        {
        }
    }
}
