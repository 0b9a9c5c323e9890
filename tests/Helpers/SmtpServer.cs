/*
 * Runs aiosmtpd with its Mailbox handler as a separate Python process on a free loopback port.
 * Each received message becomes a file in a new Maildir. Messages reads the files under its new
 * folder, and Clear deletes them. The static FreePort and WaitForPort are also used by the
 * service-desk helper and by tests that need a port where nothing listens.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace BRIDETOR.Tests.Helpers
{
    /// <summary>
    /// Debian's aiosmtpd on 127.0.0.1, storing every message it receives in a Maildir.
    /// </summary>
    public class SmtpServer : IDisposable
    {
        private readonly Process process;
        private readonly string maildir;
        public int Port { get; private set; }

        public SmtpServer()
        {
            Port = FreePort();
            // A new folder for each instance keeps the messages of different servers apart.
            maildir = Path.Combine(Path.GetTempPath(), "smtp-" + Guid.NewGuid().ToString("N"));
            process = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                string.Format("-m aiosmtpd -n -l 127.0.0.1:{0} -c aiosmtpd.handlers.Mailbox {1}", Port, maildir))
                { UseShellExecute = false });
            WaitForPort(Port, "aiosmtpd");
        }

        /// <summary>Waits until a server that was just started listens on the port.</summary>
        public static void WaitForPort(int port, string server)
        {
            // 100 tries 100 ms apart give a started server about ten seconds.
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) return; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            throw new InvalidOperationException(server + " did not start");
        }

        /// <summary>
        /// Binds port 0, reads the port the OS chose and releases it again for the caller.
        /// </summary>
        public static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>The raw messages received so far, oldest first.</summary>
        public List<string> Messages
        {
            get
            {
                string dir = Path.Combine(maildir, "new");
                if (!Directory.Exists(dir)) return new List<string>();
                // Oldest first by creation time, with the file name breaking ties.
                return Directory.GetFiles(dir).Select(f => new FileInfo(f)).OrderBy(f => f.CreationTimeUtc).ThenBy(f => f.Name)
                    .Select(f => File.ReadAllText(f.FullName)).ToList();
            }
        }

        public void Clear()
        {
            string dir = Path.Combine(maildir, "new");
            if (Directory.Exists(dir))
                foreach (string f in Directory.GetFiles(dir)) File.Delete(f);
        }

        public void Dispose()
        {
            try { process.Kill(); } catch { }
        }
    }
}
