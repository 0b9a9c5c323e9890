/*
 * Runs IncidentProcessor.Process against one service-desk process shared by all tests in the
 * class. The ERep.config that points at it is rewritten at the start of each test. Each test has
 * its own store folder, and the incident files in its New and Reported subfolders show whether
 * reporting succeeded. Tests without dialogs check storing, posting and the cases that keep an
 * incident in New. Tests with dialogs click through the windows via UiDriver, and one follows a
 * failed report to the mail left in the MAPI_OUTBOX directory.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BRIDETOR.ERep.ErrorIncident;
using BRIDETOR.ERep.Process;
using BRIDETOR.ERep.UI;
using BRIDETOR.Tests.Helpers;
using Xunit;

namespace BRIDETOR.Tests.ERep
{
    // E1: an incident made, stored and reported without dialogs; E2: with its dialogs.
    public class ProcessTests : IClassFixture<ServiceDesk>
    {
        private readonly ServiceDesk desk;
        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts with an empty store.
        /// </summary>
        private readonly string store = Path.Combine(Path.GetTempPath(), "erep-" + Guid.NewGuid().ToString("N"));

        public ProcessTests(ServiceDesk desk)
        {
            this.desk = desk;
            // Some tests overwrite the config, so each test first points it back at the working
            // desk.
            ServiceDesk.WriteConfig(desk.Url);
        }

        /// <summary>
        /// Lists the incident files of one store subfolder; a folder that does not exist counts as
        /// empty.
        /// </summary>
        private string[] Files(string sub)
        {
            string dir = Path.Combine(store, "ERepStore", sub);
            return Directory.Exists(dir) ? Directory.GetFiles(dir) : new string[0];
        }

        private static Incident Load(string file)
        {
            var inc = new Incident();
            inc.Load(File.ReadAllBytes(file));
            return inc;
        }

        /// <summary>
        /// Throws and catches a real exception so it has a stack trace. Its first frame is this
        /// method, which a test checks by name.
        /// </summary>
        private static IncidentProcessor DotNetIncident()
        {
            var p = new IncidentProcessor();
            try { throw new InvalidOperationException("Terminál neodpovedá"); }
            catch (Exception ex)
            {
                p.InitDotNetIncident(ex, ApplicationType.atBiometricCom, Assembly.GetExecutingAssembly().GetName(),
                    "jan", 120, -1, "client-7", DatabaseSystem.dsNoDbSystem, "");
            }
            return p;
        }

        [Fact]
        public void Process_WithoutDialogs_StoresPostsAndMovesTheIncidentToReported()
        {
            // false means no dialogs: the incident is stored, posted and moved to Reported in one
            // call.
            DotNetIncident().Process(store, false);

            Assert.Empty(Files("New"));
            string file = Files("Reported").Single();
            Incident inc = Load(file);
            // The service desk stored the posted incident under the id it answered.
            string posted = File.ReadAllText(Path.Combine(desk.StoreDir, inc.GlobalId + ".xml"));
            Assert.Contains("<incident ver=\"1\">", posted);
            Assert.Contains("<localid>" + inc.LocalId + "</localid>", posted);
            // The file is named I_ plus the local id, for example I_7.xml for local id 7.
            Assert.Equal("I_" + inc.LocalId + ".xml", Path.GetFileName(file));
            Assert.Equal(IncidentType.itManagedException, inc.EventInfo.IncType);
            // The module is the test assembly, so its file name and folder come from this test
            // process.
            Assert.Equal("Tests.dll", inc.EventInfo.ModuleFName);
            Assert.Equal(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/'), inc.EventInfo.ModulePath);
            Assert.Equal("InvalidOperationException", inc.EventInfo.FirstError.ErrorCode);
            Assert.Equal("Terminál neodpovedá", inc.EventInfo.FirstError.Description);
            Assert.Equal("DotNetIncident", inc.EventInfo.FirstError.CallStack.FirstFrame.MethodName);
            Assert.Equal("client-7", inc.AppInfo.ClientId);
        }

        [Fact]
        public void Process_LeavesTheIncidentInNew_WhenDisabledNotAcceptedOrUnreachable()
        {
            // Counted first, so the end of the test can show the desk stored nothing new.
            int stored = desk.Stored.Length;
            ServiceDesk.WriteConfig(desk.Url, disabled: true);
            DotNetIncident().Process(store, false);

            // Second case: a server that answers INCIDENT_REJECTED and is asked exactly once. The
            // first case above has reporting disabled.
            using (var other = new LocalHttpServer(r => LocalHttpServer.Text(200, "BRIDETOR ServiceDesk Web Interface|RES=INCIDENT_REJECTED")))
            {
                ServiceDesk.WriteConfig(other.BaseUrl + "/report");
                DotNetIncident().Process(store, false);
                Assert.Single(other.Requests);
            }

            // Third case: a free port with nothing listening, so the post cannot connect.
            ServiceDesk.WriteConfig("http://127.0.0.1:" + SmtpServer.FreePort() + "/report");
            DotNetIncident().Process(store, false);

            // All three incidents stay in New, and none reaches the desk.
            Assert.Equal(3, Files("New").Length);
            Assert.Empty(Files("Reported"));
            Assert.Equal(stored, desk.Stored.Length);
        }

        [Fact]
        public void OtherIncidentKinds_AreStoredWithTheirErrors()
        {
            // With reporting disabled each incident stays in New, where the test reads it back.
            ServiceDesk.WriteConfig(desk.Url, disabled: true);
            var native = new IncidentProcessor();
            native.InitNativeIncident(ApplicationType.atHuman, @"/opt/human/Human.exe", "5.1", "eva", 10, 5, "c", DatabaseSystem.dsOracle, "19c");
            var ed = new ErrorDescriptor();
            ed.InitNativeException(0xC0000005, 0x4CFD11, "Access violation");
            native.SaveErrorDescriptor(ed);
            native.Process(store, false);

            var oledb = new IncidentProcessor();
            oledb.InitOLEDBIncident(ApplicationType.atHuman, "/opt/human/Human.exe", "5.1", "eva", 10, 5, "c", DatabaseSystem.dsMicrosoftSqlServer, "15");
            ed = new ErrorDescriptor();
            ed.InitOLEDBError(0x80040E14, "Invalid column", "SELECT x FROM t");
            oledb.SaveErrorDescriptor(ed);
            oledb.Process(store, false);

            var macro = new IncidentProcessor();
            // The macro init takes no application type, yet the incident is expected to be
            // atHuman.
            macro.InitMacroIncident("/opt/human/Human.exe", "5.1", "eva", 10, 5, "c", DatabaseSystem.dsNoDbSystem, "");
            ed = new ErrorDescriptor();
            ed.InitMacroError("M17", "Unknown variable");
            macro.SaveErrorDescriptor(ed);
            macro.Process(store, false);

            // Sorting by IncidentType gives native, OLE DB, macro, the order the next assertion
            // expects.
            var incs = Files("New").Select(Load).OrderBy(i => i.EventInfo.IncType).ToList();
            Assert.Equal(new[] { IncidentType.itNativeException, IncidentType.itOLEDBError, IncidentType.itHumanMacroError },
                incs.Select(i => i.EventInfo.IncType).ToArray());
            // The error code is kept as hex text. 0x4CFD11 appears in decimal as ip5045521, sl-1
            // means no source line, and dt3 and dv19c come from Oracle and its version.
            Assert.Equal("ap01 it1 ec0xC0000005 ip5045521 sl-1 dt3 dv19c ", incs[0].GetFullIncidentId());
            Assert.Equal("Human.exe", incs[0].EventInfo.ModuleFName);
            Assert.Equal("SELECT x FROM t", incs[1].EventInfo.FirstError.Command);
            // An OLE DB error belongs to the database-interface subsystem, and a macro error
            // further down to the macro subsystem.
            Assert.Equal(SubSystemType.ssDBInterface, incs[1].EventInfo.GetSubSystem());
            Assert.Equal(ApplicationType.atHuman, incs[2].AppInfo.AppType);
            Assert.Equal("M17", incs[2].EventInfo.FirstError.ErrorCode);
            Assert.Equal(SubSystemType.ssMacro, incs[2].EventInfo.GetSubSystem());
        }

        [Fact]
        public void Process_WithDialogs_ClosedStaysNew_ReportedShowsTheOutcome()
        {
            // Set by the handler, which runs on the form's own thread, and checked after Run
            // returns.
            string shownApp = null, shownError = null, outcome = null;
            bool closeShownWhole = false;
            // First run: closing the error dialog leaves its incident in New.
            UiDriver.Run(() => DotNetIncident().Process(store, true), f => UiDriver.Click(f, "btnClose"));
            Assert.Single(Files("New"));

            // Second run: the error dialog is read and then reported. Every later form has its
            // state label read and its Close button checked to fit inside the client area.
            UiDriver.Run(() => DotNetIncident().Process(store, true), f =>
            {
                if (f is FAppError)
                {
                    shownApp = UiDriver.Get<Label>(f, "lApp").Text;
                    shownError = UiDriver.Get<TextBox>(f, "tbError").Text;
                    return UiDriver.Click(f, "btnReport");
                }
                outcome = UiDriver.Get<Label>(f, "lState").Text;
                closeShownWhole = UiDriver.Get<Button>(f, "btnClose").Bottom <= f.ClientSize.Height;
                // Only the search form counts as handled. Returning false for any other form makes
                // UiDriver visit it again on its next pass.
                return f is FSolSearch && UiDriver.Click(f, "btnClose");
            });

            Assert.Equal("V aplikácii BiometricCom nastala chyba.", shownApp);
            Assert.Equal("InvalidOperationException\r\nTerminál neodpovedá", shownError);
            Incident inc = Load(Files("Reported").Single());
            Assert.Equal(string.Format("Hlásenie o probléme bolo prijaté pod číslom {0}.", inc.GlobalId), outcome);
            Assert.True(closeShownWhole);
            // The first run's incident is still the only one in New.
            Assert.Single(Files("New"));
        }

        [Fact]
        public void Process_WithDialogs_WhenTheReportFails_SendsTheIncidentByMapi()
        {
            string outbox = Path.Combine(Path.GetTempPath(), "outbox-" + Guid.NewGuid().ToString("N"));
            // The mail sent through MAPI is expected as a single file in this directory.
            Environment.SetEnvironmentVariable("MAPI_OUTBOX", outbox);
            // Nothing listens on this port, so the automatic report fails.
            ServiceDesk.WriteConfig("http://127.0.0.1:" + SmtpServer.FreePort() + "/report");
            string outcome = null, question = null;

            UiDriver.Run(() => DotNetIncident().Process(store, true), f =>
            {
                if (f is FAppError)
                    return UiDriver.Click(f, "btnReport");
                if (f is FSolSearch)
                {
                    outcome = UiDriver.Get<Label>(f, "lState").Text;
                    return UiDriver.Click(f, "btnClose");
                }
                // Any other form is the question whether to send the incident by mail, and it is
                // answered Yes.
                question = UiDriver.Get<Label>(f, "lMessage").Text;
                return UiDriver.Click(f, "btnYes");
            });

            Assert.Equal("Hlásenie o probléme sa nepodarilo odoslať.", outcome);
            // The failed report keeps the incident in New, and that file is the mail's attachment.
            string file = Files("New").Single();
            Assert.Contains("sa nepodarilo odoslať automaticky", question);
            string mail = File.ReadAllText(Directory.GetFiles(outbox).Single());
            Assert.Contains("To: incidents@servicedesk.example <incidents@servicedesk.example>", mail);
            Assert.Contains("Subject: ERep Incident [LID_" + Load(file).LocalId + "]", mail);
            Assert.Contains("Attachment: " + file + " (" + Path.GetFileName(file) + ")", mail);
        }
    }
}
