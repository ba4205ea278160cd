/*
 * Enables visual styles and runs the card scan form on an STA thread until it closes.
 */
using System;
using System.Windows.Forms;

namespace QUAVENOR
{
    static class Program
    {
        /// <summary>
        /// main entry of the QUAVENOR-TachoStationMini
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FrmGKCardScan());
        }
    }
}
