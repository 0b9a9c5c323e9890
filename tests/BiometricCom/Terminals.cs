/*
 * Gives each test its own terminal folder: every instance creates a uniquely named folder under
 * the temp path and points BIOMETRIC_TERMINALS of the current process at it, so code running in
 * process looks terminals up there, and Run passes the same folder to the child process. Add
 * creates terminals, TransferFile writes the program's input, and Rows and Log read what the
 * program left behind.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace BRIDETOR.Tests.BiometricCom
{
    /// <summary>
    /// A fresh folder of terminals for the zkemkeeper and plcommpro stand-ins, named by BIOMETRIC_TERMINALS.
    /// </summary>
    public class Terminals
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "terminals-" + Guid.NewGuid().ToString("N"));
        public static readonly string ProgramDir = AppDomain.CurrentDomain.BaseDirectory;

        public Terminals()
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("BIOMETRIC_TERMINALS", Root);
        }

        /// <summary>Makes a terminal; a PULL panel also gets the record that SearchDevice lists.</summary>
        public string Add(string ip, bool pull, params string[] rows)
        {
            string dir = Path.Combine(Root, ip);
            Directory.CreateDirectory(dir);
            // PULL panels keep comma rows in user.txt and ZKEM terminals keep tab rows in
            // users.txt; the device record is what makes a panel show up in a search.
            if (pull)
                File.WriteAllText(Path.Combine(dir, "device"), "MAC=00:17:61:00:00:01,IP=" + ip + ",SN=SN" + ip + ",Device=C3-200,Ver=AC Ver 4.3");
            File.WriteAllLines(Path.Combine(dir, pull ? "user.txt" : "users.txt"), rows);
            return dir;
        }

        public string[] Rows(string ip, string table)
        {
            string file = Path.Combine(Root, ip, table + ".txt");
            // Rows come back sorted so tests do not depend on the order the program writes them; a
            // table that was never written gives an empty array.
            return File.Exists(file) ? File.ReadAllLines(file).OrderBy(l => l).ToArray() : new string[0];
        }

        public string TransferFile(params string[] lines)
        {
            string file = Path.Combine(Root, "transfer.txt");
            // Lines are joined with CRLF and written in code page 1250, the same encoding Log
            // reads the program's log with.
            File.WriteAllText(file, string.Join("\r\n", lines), Encoding.GetEncoding(1250));
            return file;
        }

        public static string Log(string dir = null)
        {
            return File.ReadAllText(Path.Combine(dir ?? ProgramDir, "BiometricCom.log"), Encoding.GetEncoding(1250));
        }

        /// <summary>Runs BiometricCom.exe from the given folder under Mono, as a user starts it.</summary>
        public int Run(string args, string dir = null)
        {
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(dir ?? ProgramDir, "BiometricCom.exe") + "\" " + args) { UseShellExecute = false };
            psi.EnvironmentVariables["BIOMETRIC_TERMINALS"] = Root;
            using (var p = Process.Start(psi))
            {
                // A run longer than 60 seconds fails the test with a TimeoutException instead of
                // hanging it.
                if (!p.WaitForExit(60000))
                    throw new TimeoutException("BiometricCom.exe " + args);
                return p.ExitCode;
            }
        }
    }
}
