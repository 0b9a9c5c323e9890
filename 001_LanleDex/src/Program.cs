/*
 * Entry point that registers a process-wide handler, which writes unhandled exceptions to a log
 * file, and then runs Service1 under the Windows service host. Exceptions that escape
 * ServiceBase.Run are logged the same way. CustomExHa's AddLog appends timestamped lines to
 * PUSHservice.log in the service's own directory and swallows any failure, so logging never
 * throws. The file also declares the iAccessDB contract that Machine implements and an MD5_CTX
 * struct laid out for marshaling.
 */
using System.ServiceProcess;
using System.IO;
using System;
using System.Runtime.InteropServices;

namespace LanleDex
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            // Registered before the service starts, so exceptions on any thread, including the
            // listener thread, reach the log file.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(new CustomExHa().UnhandledException);

            try
            {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
			{ 
				new Service1() 
			};
            // Blocks until the service host stops all the services in the array.
            ServiceBase.Run(ServicesToRun);
            }
            catch (Exception ex)
            {
                CustomExHa.AddLog(ex.Message + " " + ex.StackTrace);
            }

		}
	}

    public class CustomExHa
    {
        public void UnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            Exception e = (Exception)args.ExceptionObject;

            AddLog("Chyba: " + e.Message + " " + e.InnerException + " " + e.Source + " " + e.StackTrace);
        }

        /// <summary>
        /// Empty lines are skipped. Each entry is prefixed with the current time, and the extra
        /// "\n" after WriteLine leaves a blank line between entries. Any IO error is swallowed, so
        /// callers never see a failure from logging.
        /// </summary>
        public static void AddLog(string riadok)
        {
            try
            {
                if (riadok != "")
                {
                    StreamWriter log = File.AppendText(Service1.StartPath + @"\PUSHservice.log");
                    log.WriteLine(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + ": " + riadok + "\n");
                    log.Close();
                }
            }
            catch
            {
                // nebudem robit nic
            }
        }
    }

    /// <summary>
    /// Persistence contract implemented by Machine: insert, update-or-insert, and delete, each
    /// returning false when it refuses to run.
    /// </summary>
    interface iAccessDB
    {
        bool addDB();
        bool updateDB();
        bool deleteDB();
    }

    /// <summary>
    /// When marshaled, the arrays are laid out inline as 4 uints, 2 uints and 64 bytes, so callers
    /// must allocate arrays of exactly these lengths.
    /// </summary>
    public struct MD5_CTX
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public uint[] state;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public uint[] count;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] buffer;
    }
}
