/*
 * Starts the application by logging a startup marker, setting Windows Forms rendering options, and
 * then running the FirmwareUpgrade form as the main window until it closes.
 */
using System;
using System.Windows.Forms;

namespace FirmwareUpdateBELMENIA100 
{
    static class Program
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Point d'entrée principal de l'application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Log.Info("********************Startup App********************");

            Application.EnableVisualStyles();
            // This must run before any window is created, or Windows Forms throws
            // InvalidOperationException, so keep it ahead of Application.Run.
            Application.SetCompatibleTextRenderingDefault(false);

            Application.Run(new FirmwareUpgrade());
        }
    }
}
