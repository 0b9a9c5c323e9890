/*
 * Chooses a run mode from command-line switches, each written as a flag followed directly by its
 * value: -m0 runs a file-driven transfer and -m1 opens the FMain window. Transfer mode needs -t0,
 * which selects TransferPersonData, and -f followed by the file name, while -v turns on verbose
 * logging. A bad or missing switch shows a warning box and stops. Exceptions go to
 * GlobalExceptionHandler, which files an incident and then exits the application.
 */
using System;
using System.Windows.Forms;
using BRIDETOR.ERep.Process;
using BRIDETOR.ERep.ErrorIncident;
using System.Reflection;
using System.Collections.Generic;

namespace BRIDETOR.BiometricCom
{
    static class Program
    {
        private static bool bInteractiveMode = false;
        /// <summary>
        /// Tick count at startup, used to report running time in seconds with incidents.
        /// </summary>
        private static int appStart = 0;
        private static List<string> cmdArgs;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            appStart = Environment.TickCount;

            // Catches exceptions raised on the Windows Forms UI thread in test mode, which the try
            // block around AnalyzeCmdLine does not see while Application.Run is handling messages.
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);

            try
            {
				cmdArgs = new List<string>(args);
				AnalyzeCmdLine();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler(ex);
            }
        }

        private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            GlobalExceptionHandler(e.Exception);
        }

        private static void GlobalExceptionHandler(Exception exc)
        {
            ApplicationType appType = ApplicationType.atBiometricCom;

            AssemblyName appName = Assembly.GetExecutingAssembly().GetName();
            // Milliseconds since start, divided by 1000 with integer division, e.g. 5400 ms gives
            // 5.
            long runningTime = ((Environment.TickCount - appStart) / 1000);
            DatabaseSystem databaseSystem = DatabaseSystem.dsNoDbSystem;

            IncidentProcessor incidentProcessor = new IncidentProcessor();

            incidentProcessor.InitDotNetIncident(exc, appType, appName, string.Empty, runningTime,
                -1, string.Empty, databaseSystem, string.Empty);

            // bInteractiveMode is still false for failures during argument parsing or in transfer
            // mode.
            incidentProcessor.Process(AppDomain.CurrentDomain.BaseDirectory, bInteractiveMode);

            Application.Exit();
        }

        private static void AnalyzeCmdLine()
        {
            string mode = GetArgVal("-m");
            if (string.IsNullOrEmpty(mode))
            {
                ShowBadCmdLine("-m");
                return;
            }

            switch (mode)
            {
                case "0":
                    RunTransferMode();
                    break;

                case "1":
                    RunTestMode();
                    break;

                default:
                    ShowBadCmdLine("-m" + mode);
                    break;
            }
        }

        private static void RunTestMode()
        {
            // Set before the window opens so that later failures carry the interactive flag.
            bInteractiveMode = true;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FMain());
        }

        private static void RunTransferMode()
        {
            string transferType = GetArgVal("-t");
            if (string.IsNullOrEmpty(transferType))
            {
                ShowBadCmdLine("-t");
                return;
            }

            Transfer transfer;
            switch (transferType)
            {
                case "0":
                    transfer = new TransferPersonData();
                    break;

                default:
                    ShowBadCmdLine("-t" + transferType);
                    return;
            }

            string transferFile = GetArgVal("-f");
            if (string.IsNullOrEmpty(transferFile))
            {
                ShowBadCmdLine("-f");
                return;
            }
            else
            {
                transfer.transferFile = transferFile;
            }

            // Only a presence check: -v with or without text after it returns a non-null value.
            transfer.verboseLogging = (GetArgVal("-v") != null);

            transfer.Run();
        }

        private static void ShowBadCmdLine(string info)
        {
            MessageBox.Show(
                string.Format("Nesprávne parametre príkazového riadku [{0}].", info),
                Application.ProductName,
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
        }

        private static string GetArgVal(string arg)
        {
            foreach (string argsStr in cmdArgs)
            {
                // Case-insensitive prefix match that returns the rest of the argument, e.g. "-M1"
                // for "-m" yields "1"; the first matching argument wins, and a missing flag gives
                // null.
                if (argsStr.ToUpper().StartsWith(arg.ToUpper()))
                {
                    return argsStr.Substring(arg.Length);
                }
            }

            return null;
        }
    }
}
