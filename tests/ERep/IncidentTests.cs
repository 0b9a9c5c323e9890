/*
 * Checks incidents in memory. One is filled with application, system and event data, then saved as
 * windows-1250 XML. It is loaded into a fresh instance and compared field by field, ids included.
 * Other tests parse Mono and Windows trace text into frames, format an exception chain with and
 * without readable source files, and load an icon for each application and incident type.
 * TracedException supplies fixed trace text, so the expected output does not depend on where the
 * tests run.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using BRIDETOR.ERep.Debugger;
using BRIDETOR.ERep.ErrorIncident;
using BRIDETOR.ERep.ExceptionHandling;
using BRIDETOR.ERep.UI;
using Xunit;

namespace BRIDETOR.Tests.ERep
{
    // E3: incident XML, ids, names and subsystems; E4: ExceptionFormatter and stack traces; E5: icons.
    public class IncidentTests
    {
        /// <summary>
        /// Returns the trace passed to it instead of the runtime's, so each test can state exact
        /// frames, files and line numbers.
        /// </summary>
        private class TracedException : Exception
        {
            private readonly string trace;
            public TracedException(string message, string trace, Exception inner = null) : base(message, inner) { this.trace = trace; }
            public override string StackTrace { get { return trace; } }
        }

        [Fact]
        public void Incident_SavesAndLoadsBack_WithItsIds()
        {
            var inc = new Incident { GlobalId = 42, LocalId = 7 };
            inc.AppInfo.AppType = ApplicationType.atEHuman;
            inc.AppInfo.Version = "2.3";
            inc.AppInfo.UserUptime = 60;
            inc.SysInfo.DbSystem = DatabaseSystem.dsInformix;
            inc.EventInfo.IncType = IncidentType.itManagedException;
            inc.EventInfo.SetModule("/opt/app/Dochádzka.exe");
            inc.EventInfo.SaveError(new TracedException("vonkajšia <a & b>", "  at A.B.Outer () [0x00001] in /src/b.cs:9 ",
                new TracedException("vnútorná", "  at A.B.Inner (int x) [0x00002] in /src/b.cs:3 ")));
            var ms = new MemoryStream();
            inc.Save(ms);
            // The bytes are decoded with code page 1250, the same one the declaration names, so
            // the header text compares as written.
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"windows-1250\"?>", Encoding.GetEncoding(1250).GetString(ms.ToArray()));

            var back = new Incident();
            back.Load(ms.ToArray());
            Assert.Equal("GID_42 LID_7", back.GetIncidentId());
            // An incident whose ids were never set reports a question mark instead of GID/LID
            // text.
            Assert.Equal("?", new Incident().GetIncidentId());
            // Expected parts: ap02 for atEHuman, it2 for itManagedException, ec plus the
            // exception's type name, ip-1 where no address was given, sl3 from the inner frame,
            // and dt4 for Informix. The empty database version leaves "dv " with its trailing
            // space.
            Assert.Equal("ap02 it2 ecTracedException ip-1 sl3 dt4 dv ", back.GetFullIncidentId());
            Assert.Equal("eHuman", back.AppInfo.GetAppName());
            Assert.Equal(60, back.AppInfo.UserUptime);
            Assert.Equal(-1, back.AppInfo.AppUptime);
            Assert.Equal("Dochádzka.exe", back.EventInfo.ModuleFName);
            // Times are compared as strings, so the round trip only has to keep what ToString
            // shows.
            Assert.Equal(inc.EventInfo.Time.ToString(), back.EventInfo.Time.ToString());
            Assert.Equal(new[] { "vnútorná", "vonkajšia <a & b>" }, back.EventInfo.ErrorList.Select(e => e.Description).ToArray());
            Assert.Equal(SubSystemType.ssApplication, back.EventInfo.GetSubSystem());

            // A document with another root element and text that is not XML both fail with
            // ApplicationException.
            Assert.Throws<ApplicationException>(() => back.Load(Encoding.ASCII.GetBytes("<other/>")));
            Assert.Throws<ApplicationException>(() => back.Load(Encoding.ASCII.GetBytes("not xml")));
        }

        [Fact]
        public void CallStack_ParsesMonoAndWindowsTraces()
        {
            var mono = new CallStack();
            // A rethrown exception's trace has a line between its parts that names no method.
            mono.InitFromStackTrace("  at Firma.Modul.Trieda.Metoda (int a, string b) [0x00002] in /src/Trieda.cs:42 \n" +
                "--- End of stack trace from previous location where exception was thrown ---\n" +
                "  at Firma.Trieda.Druha () [0x00001] in <0123456789abcdef0123456789abcdef>:0 ");
            var frames = mono.Cast<StackFrame>().ToList();
            // The separator line of a rethrown exception becomes a frame of its own, so three
            // lines give three frames.
            Assert.Equal(3, frames.Count);
            Assert.Equal(new object[] { "Firma.Modul", "Trieda", "Metoda", "int a, string b", "/src/Trieda.cs", 42 },
                new object[] { frames[0].NSpace, frames[0].ClassName, frames[0].MethodName, frames[0].MethodParams, frames[0].SrcFile, frames[0].SrcLine });
            Assert.Equal("", frames[1].MethodName);
            Assert.Equal("Druha", frames[2].MethodName);
            Assert.False(frames[2].HasSourceLocation);

            var windows = new CallStack();
            windows.InitFromStackTrace("   at Firma.Trieda.Metoda(Int32 a) in C:\\src\\Trieda.cs:line 7\r\n   at Firma.Trieda.Druha()");
            frames = windows.Cast<StackFrame>().ToList();
            Assert.Equal(2, frames.Count);
            Assert.Equal("C:\\src\\Trieda.cs", frames[0].SrcFile);
            Assert.Equal(7, frames[0].SrcLine);
            Assert.Equal("Int32 a", frames[0].MethodParams);
            // A Windows frame without an "in" part has no source location.
            Assert.False(frames[1].HasSourceLocation);
        }

        [Fact]
        public void ExceptionFormatter_ReportsTheChain_QuotingTheSourceLineWhenTheFileExists()
        {
            string src = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cs");
            File.WriteAllLines(src, new[] { "class A {", "  void M() {", "    int x = 1 / zero;", "  }", "}" });
            var inner = new TracedException("Delenie nulou", string.Format("  at N.A.M () [0x00001] in {0}:3 \n  at N.A.Caller (int y) [0x00002] in <abc>:0 ", src));
            var outer = new TracedException("", "  at N.B.Run () [0x00003] in /missing/B.cs:10 ", inner);

            var f = new ExceptionFormatter(outer);

            // BaseSignature names the innermost exception's type and message.
            Assert.Equal("TracedException [Delenie nulou]", f.BaseSignature);
            Assert.Equal(
                "2: TracedException [Delenie nulou]\r\n\r\nint x = 1 / zero;\r\n\r\n" +
                "• A.M() -> " + src + " [3]\r\n× A.Caller(int y) -> N\r\n\r\n" +
                "1: TracedException [— empty exception message —]\r\n• B.Run() -> /missing/B.cs [10]\r\n",
                f.FullExceptionInfo);
        }

        [Fact]
        public void UIHelper_GetIcon_LoadsTheIconOfEachApplicationAndType()
        {
            foreach (var app in new[] { ApplicationType.atHuman, ApplicationType.atEHuman, ApplicationType.atBiometricCom })
                foreach (IncidentType type in Enum.GetValues(typeof(IncidentType)))
                {
                    var inc = new Incident();
                    inc.AppInfo.AppType = app;
                    inc.EventInfo.IncType = type;
                    // Each of the three applications, paired with every IncidentType value, must
                    // give an icon 16 pixels wide.
                    Assert.Equal(16, UIHelper.GetIcon(inc).Width);
                }
        }
    }
}
