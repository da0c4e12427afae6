/*
 * Runs frmMainForm as the application's main window on an STA thread.
 */
using System;
using System.Windows.Forms;

namespace RS_ST3_CS
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new frmMainForm());
        }
    }
}
