/*
 * Starts the service-desk Python script on a free loopback port with a new store folder. It waits
 * until the port accepts connections and kills the process on Dispose. WriteConfig writes the
 * ERep.config that ERep reads, setting the report URL and whether reporting is disabled.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace BRIDETOR.Tests.Helpers
{
    /// <summary>
    /// The service-desk stand-in (stubs/servicedesk) on a free port of 127.0.0.1, and the ERep.config
    /// beside BRIDETOR.ERep.dll that points ERep at it.
    /// </summary>
    public class ServiceDesk : IDisposable
    {
        /// <summary>
        /// Found by walking up from the test assembly's folder to the one that holds the solution
        /// file.
        /// </summary>
        public static readonly string RepoDir = FindRepoDir();
        private readonly Process process;
        /// <summary>
        /// A separate folder for each instance, passed to the script as its store.
        /// </summary>
        public readonly string StoreDir = Path.Combine(Path.GetTempPath(), "desk-" + Guid.NewGuid().ToString("N"));
        public int Port { get; private set; }
        public string Url { get { return "http://127.0.0.1:" + Port + "/Pub/Ifc/ReportIncident.aspx"; } }

        public ServiceDesk()
        {
            Port = SmtpServer.FreePort();
            process = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                string.Format("{0} {1} {2}", Path.Combine(RepoDir, "stubs/servicedesk/servicedesk.py"), Port, StoreDir))
                { UseShellExecute = false });
            SmtpServer.WaitForPort(Port, "servicedesk.py");
        }

        public string[] Stored { get { return Directory.GetFiles(StoreDir); } }

        /// <summary>Writes ERep.config beside the ERep assembly, so that every ERep in this process reads it.</summary>
        public static void WriteConfig(string reportUrl, bool disabled = false, string dir = null)
        {
            // The disabled flag is written as yes or no.
            string config = string.Format("<configuration><setting name=\"ReportUrl\">{0}</setting>" +
                "<setting name=\"ReportingDisabled\">{1}</setting></configuration>", reportUrl, disabled ? "yes" : "no");
            // Written to the test's base directory unless another folder is given.
            File.WriteAllText(Path.Combine(dir ?? AppDomain.CurrentDomain.BaseDirectory, "ERep.config"), config);
        }

        private static string FindRepoDir()
        {
            string dir = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            while (!File.Exists(Path.Combine(dir, "BRIDETOR.sln")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }

        public void Dispose()
        {
            // Errors are ignored, for example when the process has already exited.
            try { process.Kill(); } catch { }
        }
    }
}
