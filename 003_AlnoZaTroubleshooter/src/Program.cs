/*
 * Starts the troubleshooter as its own Windows Forms application, running one Troubleshooter form
 * built from stored settings and a named logger.
 */
using System;
using System.Windows.Forms;

using AlnoZa.Utils;
using AlnoZa.DialogForms;
using AlnoZa.AppFx;
using AlnoZa.Resources;
using AlnoZa.AppFxApi;


namespace AlnoZa.Troubleshooter
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Visual styles and the text rendering default must be set before any form is created;
            // Run then blocks until the form closes.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Troubleshooter(BrareniaMain.ReadSettings("FreeAllDownload"), Logger.GetLogger("Troubleshooter")));
        }
    }
}
