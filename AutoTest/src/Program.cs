using System;
using System.Windows.Forms;

namespace AutoTest
{
    static class Program
    {
        /// <summary>
        /// The AutoTest window; the command line (script files, -r, -rc, -re, -lf, -sf, -folder)
        /// is read by Form1_Load.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
