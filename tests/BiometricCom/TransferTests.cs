/*
 * Checks the transfer mode of BiometricCom end to end on folder terminals. A transfer file has one
 * header line type|IP|count per terminal, with type 0 for a ZKEM terminal and 1 for a PULL panel,
 * followed by count lines of person_id|name|card_id|privilege. The tests compare the users each
 * terminal is left with, the log, and whether the file was removed, both through BiometricCom.exe
 * and through TransferPersonData run in process.
 */
using System;
using System.IO;
using System.Linq;
using BRIDETOR.BiometricCom;
using BRIDETOR.Tests.Helpers;
using Xunit;

namespace BRIDETOR.Tests.BiometricCom
{
    // B1: transfer mode; B2: faulty and missing files, unreachable terminals; B5: an unhandled failure.
    public class TransferTests
    {
        private readonly Terminals t = new Terminals();

        [Fact]
        public void TransferMode_BringsAZkemAndAPullTerminalToTheFile_AndRemovesIt()
        {
            t.Add("127.0.0.11", false, "99\tOdchod\t\t0\t1\t555", "5\tPeter\t\t0\t1\t777", "1\tJan\t\t0\t1\t12345");
            t.Add("127.0.0.21", true, "8,800,10,0,0,0", "1,111,10,0,0,0");
            // User 5 on the ZKEM terminal holds card 777, which the file gives to user 2, so user
            // 5 is removed and written again with card 888; users 99 and 8 are not in the file and
            // are removed.
            string file = t.TransferFile("0|127.0.0.11|3", "1|Ján Novák|12345|0", "2|Žofia Šťastná, vedúca dochádzky|777|1", "5|Peter|888|0",
                "1|127.0.0.21|2", "1|Ján Novák|12345|0", "2|Žofia Šťastná|777|1");

            Assert.Equal(0, t.Run("-m0 -t0 -f" + file + " -v"));

            Assert.False(File.Exists(file));
            // The 31-character name is cut to its first 23 characters, and privilege 1 from the
            // file is stored as 3 on the ZKEM terminal.
            Assert.Equal(new[] { "1\tJán Novák\t\t0\t1\t12345", "2\tŽofia Šťastná, vedúca d\t\t3\t1\t777", "5\tPeter\t\t0\t1\t888" },
                t.Rows("127.0.0.11", "users"));
            // PULL rows are pin,card followed by 10,0,0,0, and only the users from the file
            // remain.
            Assert.Equal(new[] { "1,12345,10,0,0,0", "2,777,10,0,0,0" }, t.Rows("127.0.0.21", "user"));
            Assert.Contains("2,5,15", t.Rows("127.0.0.21", "userauthorize"));
            Assert.Equal(new[] { "1", "5" }, t.Rows("127.0.0.21", "timezone").Select(r => r.Split(',')[0]).ToArray());

            string log = Terminals.Log();
            Assert.Contains("Removing user [5] – user has conflicting card number with user [2]", log);
            Assert.Contains("Removing user [99]", log);
            Assert.Contains("Removing user [8]", log);
            Assert.Contains("Updating user [1]", log);
            Assert.Contains("Disabling ZKEM Keeper terminal...", log);
            Assert.Contains("Refreshing data on ZKEM Keeper terminal...", log);
            Assert.Contains("Removing transfer file", log);

            // A second run of the same file changes nothing: the name is compared as the terminal keeps it.
            file = t.TransferFile("0|127.0.0.11|1", "2|Žofia Šťastná, vedúca dochádzky|777|1");
            Assert.Equal(0, t.Run("-m0 -t0 -f" + file));
            // The second file lists only the ZKEM terminal, with the long name again; nothing
            // about user 2 is logged because the stored, truncated name matches.
            Assert.DoesNotContain("user [2]", Terminals.Log());
        }

        [Theory]
        [InlineData("0|127.0.0.11", "terminal definition: terminalType|IP|ItemCount")]
        [InlineData("x|127.0.0.11|1", "Terminal type")]
        [InlineData("0|127.0.0.11|x", "ItemCount in terminal definition")]
        [InlineData("0|127.0.0.11|1\r\n1|A|1", "person definition: person_id|name|card_id|privilege")]
        [InlineData("0|127.0.0.11|1\r\nx|A|1|0", "invalid person id [x]")]
        [InlineData("0|127.0.0.11|1\r\n1||1|0", "empty person name [1||1|0]")]
        [InlineData("0|127.0.0.11|1\r\n1|A||0", "empty card id [1|A||0]")]
        [InlineData("0|127.0.0.11|1\r\n1|A|1|x", "invalid privilege [x]")]
        [InlineData("0|127.0.0.11|1\r\n1|A|1|2", "invalid privilege level [2]")]
        [InlineData("0|127.0.0.11|1\r\n1|A|1x|0", "invalid card number [1x]")]
        [InlineData("0|127.0.0.11|2\r\n1|A|1|0\r\n1|B|2|0", "duplicate user id [1]")]
        [InlineData("0|127.0.0.11|2\r\n1|A|007|0\r\n2|B|7|0", "duplicate card number [7]")]
        [InlineData("0|127.0.0.11|3\r\n1|A|1|0", "declared item count=3 actual item count=1")]
        public void FaultyTransferFile_IsLogged_AndNothingIsTransferred(string content, string check)
        {
            t.Add("127.0.0.11", false, "9\tStály\t\t0\t1\t900");
            // Each case breaks one rule of the format, for example cards 007 and 7 counting as the
            // same number; the error fragment is logged, and the terminal keeps its only user 9
            // unchanged.
            new TransferPersonData { transferFile = t.TransferFile(content) }.Run();

            Assert.Contains("Invalid file format (" + check + ").", Terminals.Log());
            Assert.Equal(new[] { "9\tStály\t\t0\t1\t900" }, t.Rows("127.0.0.11", "users"));
        }

        [Fact]
        public void MissingFile_AndUnreachableTerminals_AreLogged_AndTheNextTerminalIsServed()
        {
            new TransferPersonData { transferFile = Path.Combine(t.Root, "none.txt") }.Run();
            Assert.Contains("Transfer file [" + Path.Combine(t.Root, "none.txt") + "] not found", Terminals.Log());

            t.Add("127.0.0.11", false);
            // The first two headers name addresses with no terminal folder, one ZKEM and one PULL;
            // their errors are logged, and the third terminal is still served.
            string file = t.TransferFile("0|127.0.0.99|1", "1|A|1|0", "1|127.0.0.98|1", "1|A|1|0", "0|127.0.0.11|1", "1|A|1|0");
            new TransferPersonData { transferFile = file }.Run();

            string log = Terminals.Log();
            Assert.Contains("Cannot connect to terminal [127.0.0.99].", log);
            Assert.Contains("PLCommPro communication error [pecConnectionAttemptFailed].", log);
            Assert.Equal(new[] { "1\tA\t\t0\t1\t1" }, t.Rows("127.0.0.11", "users"));
            // The terminals that were not served keep their data in the file for another run.
            Assert.True(File.Exists(file));
        }

        [Fact]
        public void UnhandledFailure_BecomesAnIncident_StoredBesideTheProgramAndReported()
        {
            string dir = Path.Combine(t.Root, "program");
            Directory.CreateDirectory(dir);
            // The program is copied into its own folder so that the blocked log and the incident
            // store stay out of the shared build folder.
            foreach (string f in Directory.GetFiles(Terminals.ProgramDir).Where(f => f.EndsWith(".dll") || f.EndsWith(".exe") || f.EndsWith(".so")))
                File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
            // The log cannot be written when a folder stands in its place.
            Directory.CreateDirectory(Path.Combine(dir, "BiometricCom.log"));

            using (var desk = new ServiceDesk())
            {
                ServiceDesk.WriteConfig(desk.Url, dir: dir);
                // The exit code is not checked; the run has to end in a failure that ERep turns
                // into an incident.
                t.Run("-m0 -t0 -f" + t.TransferFile("0|127.0.0.11|0"), dir);

                // Exactly one incident is expected under ERepStore/Reported, and the service desk
                // has to have stored exactly one report.
                string incident = File.ReadAllText(Directory.GetFiles(Path.Combine(dir, "ERepStore", "Reported")).Single());
                Assert.Contains("<apptype>4</apptype>", incident);
                Assert.Contains("<errorcode>UnauthorizedAccessException</errorcode>", incident);
                Assert.Contains("<modulename>BiometricCom.exe</modulename>", incident);
                Assert.Single(desk.Stored);
            }
        }
    }
}
