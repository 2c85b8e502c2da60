/*
 * Runs only in a 64-bit process, then passes the arguments to another Main and returns its exit
 * code.
 */
using System;
using System.Windows.Forms;

namespace QUARONEX.IxneFen
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static int Main(params string[] args)
        {
            try
            {
                // A 32-bit process shows an error and exits with -2 before that Main runs.
                if (!Environment.Is64BitProcess)
                {
                    MessageBox.Show("This Version of CyraVel Express only works on 64bit Windows.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return -2;
                } //if (!Environment.Is64BitProcess)
                return QUARONEX.CyraVel.Program.Main(true, args);
            }
            catch (Exception e)
            {
                // Any exception that escapes is shown with its stack trace, and the exit code is
                // -3.
                MessageBox.Show(e.Message + "\n\n" + e.StackTrace, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return -3;
            }
        }
    }
}
