/*
 * Tests the PUSH service in two ways: by starting it as a separate mono-service process and
 * reading its log, and by sending requests through the shared LanleDexService fixture and then
 * reading back the machines row for the test's serial. xUnit builds a new instance of this class
 * for each test, so every test gets its own serial from NewSN and four empty lists. The
 * constructor fills those lists from the fixture listener's events. Tests that start the process
 * first call SetRegistry to get a port, then call RunService.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Microsoft.Win32;
using LanleDex;
using Xunit;

namespace BRIDETOR.Tests.LanleDex
{
    // L1: start and stop under mono-service; L2-L6: the terminals' PUSH requests through Service1.
    public class PushTests : IClassFixture<LanleDexService>
    {
        private readonly LanleDexService svc;
        /// <summary>
        /// Hold, in arrival order, the strings passed to the listener's real-time, door-state,
        /// remote-verification and device-info events.
        /// </summary>
        private readonly List<string> realTime = new List<string>(), doors = new List<string>(), remote = new List<string>(), info = new List<string>();
        private readonly string sn = LanleDexService.NewSN();

        public PushTests(LanleDexService svc)
        {
            this.svc = svc;
            svc.Listener.OnRealT += t => realTime.Add(t);
            svc.Listener.OnDoorS += t => doors.Add(t);
            svc.Listener.OnRemoteV += t => remote.Add(t);
            svc.Listener.OnUpdateDeviceInfo += t => info.Add(t);
        }

        /// <summary>
        /// The fixture's service and the started process both log to this file, so tests cut it or
        /// search it instead of expecting it to be empty.
        /// </summary>
        private static string LogFile { get { return Path.Combine(Service1.StartPath, "PUSHservice.log"); } }

        /// <summary>Runs LanleDex.exe under mono-service as the README starts it; gives what it logged.</summary>
        private static string RunService(Action<Process> whileRunning)
        {
            // Length before the run, so that the text returned at the end leaves out earlier runs'
            // lines.
            long logStart = File.Exists(LogFile) ? new FileInfo(LogFile).Length : 0;
            // A new lock file on every run, so that a lock left by an earlier run cannot stop this
            // one.
            string lockFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".lock");
            // --no-daemon keeps mono-service in the foreground, so p is the service process
            // itself; -d: sets the directory that holds LanleDex.exe and the log.
            var psi = new ProcessStartInfo("mono-service", string.Format("--no-daemon -l:{0} -d:{1} LanleDex.exe", lockFile, Service1.StartPath))
                { UseShellExecute = false, RedirectStandardError = true };
            // Makes Mono ignore differences in path case and separators.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var p = Process.Start(psi))
            {
                // Standard error is read and thrown away asynchronously, so the child cannot block
                // on a full pipe.
                p.ErrorDataReceived += (s, e) => { };
                p.BeginErrorReadLine();
                // The callback must make the process end within 20 seconds, or the wait below
                // fails.
                whileRunning(p);
                Assert.True(p.WaitForExit(20000));
            }
            return File.ReadAllText(LogFile).Substring((int)logStart);
        }

        [Fact]
        public void Service_StartsUnderMonoService_AnswersAndLogsItsStartAndStop()
        {
            int port = LanleDexService.SetRegistry();
            string log = RunService(p =>
            {
                // Shows the process is up and answering: the options reply begins with a header
                // line that carries the serial.
                Assert.StartsWith("GET OPTION FROM: " + sn + "\n", new PushClient(port).Request("/iclock/cdata?SN=" + sn + "&options=all"));
                // The test expects a TERM signal to stop the service normally, with exit code 0
                // and a stop line in the log.
                Process.Start("kill", "-TERM " + p.Id).WaitForExit();
                // The service stops as a service does: mono-service ends normally.
                Assert.True(p.WaitForExit(20000));
                Assert.Equal(0, p.ExitCode);
            });
            // Expects a timestamped start line, a blank line, the started line, and later the
            // stopped line, each ending in \n.
            Assert.Matches(@"\d\d\.\d\d\.\d{4} \d\d:\d\d:\d\d: Startujem PUSH\n\n.*Sluzba PUSH spustena\n\n(.|\n)*Sluzba PUSH zastavena\n", log);
        }

        [Fact]
        public void Service_LogsAnUnhandledException_WhenItsPortIsTaken()
        {
            int port = LanleDexService.SetRegistry();
            // Holds the port on all addresses first, so the service's own bind fails; with an
            // empty callback, the service must then exit on its own and log the error.
            var taken = new TcpListener(IPAddress.Any, port);
            taken.Start();
            try
            {
                Assert.Contains("Chyba: Address already in use", RunService(p => { }));
            }
            finally
            {
                // Releases the port even when the assertion fails.
                taken.Stop();
            }
        }

        [Fact]
        public void Service_StartsNoListener_WithoutAPushPort()
        {
            LanleDexService.SetRegistry();
            // Covers two cases, a missing value and "0"; in both, constructing Service1 must leave
            // its listener field null.
            foreach (string port in new[] { null, "0" })
            {
                using (var rk = Registry.LocalMachine.CreateSubKey(@"Software\OBRETRA\AttendanceProW\Service"))
                {
                    if (port == null) rk.DeleteValue("PUSH_PORT"); else rk.SetValue("PUSH_PORT", port);
                }
                Assert.Null(typeof(Service1).GetField("g_myListen", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(new Service1()));
                // The connection string is still loaded when no listener is started.
                Assert.Contains("password=tajne; database=lanledex;", Service1.connStr);
            }
        }

        [Fact]
        public void TerminalStartup_MakesItsRow_AndGetsItsOptionsFromIt()
        {
            // The first options request creates the row; numeric options come back as 0 and the
            // others as empty.
            string answer = svc.Request("/iclock/cdata?SN=" + sn + "&options=all&pushver=2.4.1");
            Assert.Equal("GET OPTION FROM: " + sn + "\nStamp=\nOpStamp=\nPhotoStamp=\nErrorDelay=0\nDelay=0\nTransTimes=\nTransInterval=\nTransFlag=\nRealtime=\nEncrypt=0\n", answer);
            // The address is taken from the request's sender, which is local here.
            Assert.Equal("127.0.0.1", LanleDexService.Row(sn)["IPAddress"]);
            Assert.Equal("2.4.1", LanleDexService.Row(sn)["PushVer"]);

            // Changes the row directly, so the next reply must reflect these values.
            LanleDexService.Query("UPDATE machines SET Stamp='77', ErrorDelay=30, TransTimes='00:00;14:05', Realtime='1' WHERE SN=@sn", sn);
            answer = svc.Request("/iclock/cdata?SN=" + sn + "&options=all");
            Assert.Contains("\nStamp=77\n", answer);
            Assert.Contains("\nErrorDelay=30\n", answer);
            Assert.Contains("\nTransTimes=00:00;14:05\n", answer);
            Assert.Contains("\nRealtime=1\n", answer);
            // A repeated startup reuses the row instead of adding another.
            Assert.Single(LanleDexService.Query("SELECT * FROM machines WHERE SN=@sn", sn).Rows);
        }

        [Fact]
        public void Upload_StoresTheTablesStamp_AndHandsEachRecordOn()
        {
            // Each upload answers with its record count, and its Stamp goes to the column for its
            // table: ATTLOG to Stamp, OPERLOG to OpStamp, ATTPHOTO to PhotoStamp.
            Assert.Equal("OK: 2", svc.Request("/iclock/cdata?SN=" + sn + "&table=ATTLOG&Stamp=9999", "1\t2026-12-13 08:00:00\t0\t1\r\n2\t2026-12-13 08:01:00\t0\t1\r\n"));
            Assert.Equal("OK: 1", svc.Request("/iclock/cdata?SN=" + sn + "&table=OPERLOG&Stamp=555", "OPLOG 4\t0\t2026-12-13 08:02:00\t0\t0\t0\t0\n"));
            Assert.Equal("OK: 1", svc.Request("/iclock/cdata?SN=" + sn + "&table=ATTPHOTO&Stamp=333", "PIN=1\n"));

            var row = LanleDexService.Row(sn);
            Assert.Equal(new object[] { "9999", "555", "333" }, new[] { row["Stamp"], row["OpStamp"], row["PhotoStamp"] });
            // Only ATTLOG records reach the real-time event, one per line, with the \r\n removed.
            Assert.Equal(new[] { "1\t2026-12-13 08:00:00\t0\t1", "2\t2026-12-13 08:01:00\t0\t1" }, realTime);
        }

        [Fact]
        public void Poll_StoresFirmwareCountsAndAddress()
        {
            // INFO holds version, users, fingerprints, logs and address in that order; the
            // trailing 9 and 1 are not checked, but the whole decoded string goes to the
            // device-info event.
            Assert.Equal("OK", svc.Request("/iclock/getrequest?SN=" + sn + "&INFO=Ver%206.60,12,30,400,127.0.0.7,9,1"));

            var row = LanleDexService.Row(sn);
            Assert.Equal(new object[] { "Ver 6.60", 12, 30, 400, "127.0.0.7" },
                new[] { row["FirmVer"], row["UserCount"], row["FpCount"], row["LogCount"], row["IPAddress"] });
            Assert.Equal(new[] { "Ver 6.60,12,30,400,127.0.0.7,9,1" }, info);
        }

        [Fact]
        public void Panel_Registers_AndFetchesItsConfiguration()
        {
            // The ~DeviceName key, with its tilde, ends up in DevName.
            string body = "DeviceType=acc,~DeviceName=C3-400,FirmVer=AC 4.3,PushVersion=3.1,MaxPackageSize=2048,IPAddress=127.0.0.9";
            string answer = svc.Request("/iclock/registry?SN=" + sn, body);

            var row = LanleDexService.Row(sn);
            // The reply echoes the 10-character code stored in the row.
            Assert.Equal("RegistryCode=" + row["RegisterCode"], answer);
            Assert.Equal(10, ((string)row["RegisterCode"]).Length);
            Assert.Equal(new object[] { "acc", "C3-400", "AC 4.3", "3.1", 2048, "127.0.0.9" },
                new[] { row["DevType"], row["DevName"], row["FirmVer"], row["PushVer"], row["MaxPackageSize"], row["IPAddress"] });
            Assert.Equal(new[] { body }, info);

            LanleDexService.Query("UPDATE machines SET Delay=15, TransInterval='2' WHERE SN=@sn", sn);
            // The push reply takes its SessionID from the row, returns Delay as RequestDelay and
            // copies TransInterval.
            answer = svc.Request("/iclock/push?SN=" + sn, "");
            Assert.Equal("SessionID=" + LanleDexService.Row(sn)["SessionID"] + "\nErrorDelay=0\nRequestDelay=15\nTransTimes=\nTransInterval=2\nRealtime=\n", answer);
            Assert.Equal(32, ((string)LanleDexService.Row(sn)["SessionID"]).Length);
        }

        [Fact]
        public void RealTimeEventsDoorStatesAndRemoteVerification_AreHandedOn_AndAFailedRequestIsLogged()
        {
            // rtlog records go to the real-time list, rtstate records to doors, and an
            // AuthType=device body to remote.
            Assert.Equal("OK: 2", svc.Request("/iclock/cdata?SN=" + sn + "&table=rtlog", "time=2026-12-13 08:00:00\tpin=1\tevent=0\r\ntime=2026-12-13 08:00:05\tpin=2\tevent=0\r\n"));
            Assert.Equal("OK: 1", svc.Request("/iclock/cdata?SN=" + sn + "&table=rtstate", "time=2026-12-13 08:00:06\tsensor=01\trelay=00\r\n"));
            Assert.Equal("OK", svc.Request("/iclock/cdata?SN=" + sn + "&AuthType=device", "pin=1\tcardno=12345"));
            Assert.Equal(2, realTime.Count);
            Assert.Equal(new[] { "time=2026-12-13 08:00:06\tsensor=01\trelay=00" }, doors);
            Assert.Equal(new[] { "pin=1\tcardno=12345" }, remote);

            // An unknown path answers HTTP 500 and logs the request path.
            Assert.Equal("HTTP 500", svc.Request("/iclock/nothing?SN=" + sn));
            Assert.Contains("Chyba PUSH poziadavky /iclock/nothing?SN=" + sn, File.ReadAllText(LogFile));
            // The service keeps answering after a failed request.
            Assert.Equal("OK", svc.Request("/iclock/getrequest?SN=" + sn));
        }
    }
}
