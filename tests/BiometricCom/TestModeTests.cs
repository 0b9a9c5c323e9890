/*
 * Runs BiometricCom's own entry point in process and checks its windows through UiDriver. The
 * first test feeds it bad command lines and reads each warning box. The second starts test mode,
 * opens the PULL panel dialog from the main form and works through it step by step. It then
 * compares the collected device list, the field template and the log with the files the panels
 * were left with.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BRIDETOR.BiometricCom;
using BRIDETOR.Tests.Helpers;
using Xunit;

namespace BRIDETOR.Tests.BiometricCom
{
    // B3: bad command lines; B4: test mode and its PULL panel dialog.
    public class TestModeTests
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so each test gets its own terminal folder.
        /// </summary>
        private readonly Terminals t = new Terminals();

        /// <summary>
        /// Program.Main is not public, so it is looked up by name in the assembly that holds FMain
        /// and invoked with the arguments as a single string array.
        /// </summary>
        private static void Main(params string[] args)
        {
            typeof(FMain).Assembly.GetType("BRIDETOR.BiometricCom.Program")
                .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { args });
        }

        [Fact]
        public void BadCommandLine_ShowsTheWarning()
        {
            // Each case leads to one warning naming the first argument at fault: no -m at all
            // shows -m, an unknown mode shows -m7, mode 0 without -t shows -t, a bad -t value
            // shows -t3, and mode 0 with -t0 but no file shows -f.
            var cases = new[] { new[] { "-x" }, new[] { "-m7" }, new[] { "-m0" }, new[] { "-m0", "-t3" }, new[] { "-m0", "-t0" } };
            var shown = cases.Select(args =>
            {
                string text = null;
                UiDriver.Run(() => Main(args), f =>
                {
                    text = UiDriver.Get<string>(f, "msgbox_text");
                    f.Close();
                    return true;
                });
                return text;
            }).ToArray();

            Assert.Equal(new[] { "-m", "-m7", "-t", "-t3", "-f" }.Select(i => "Nesprávne parametre príkazového riadku [" + i + "].").ToArray(), shown);
        }

        [Fact]
        public void TestMode_PanelDialog_FindsConnectsReadsWritesAndDeletes()
        {
            t.Add("127.0.0.21", true, "1,111,10,0,0,0");
            t.Add("127.0.0.22", true);
            // A panel that answers the search under an address where no terminal connects.
            File.WriteAllText(Path.Combine(t.Add("127.0.0.23", true), "device"), "MAC=00:17:61:00:00:29,IP=127.0.0.29,SN=SN29,Device=C3-200,Ver=AC Ver 4.3");
            int step = 0;
            bool opened = false;
            string[] found = null, log = null;
            string fields = null;

            UiDriver.Run(() => Main("-m1"), f =>
            {
                if (f is FMain)
                {
                    // The click is posted with BeginInvoke so the callback returns before the
                    // dialog opens, and opened limits it to a single click.
                    if (!opened)
                        f.BeginInvoke(new Action(() => UiDriver.Get<Button>(f, "btnAcpPull").PerformClick()));
                    opened = true;
                    // The main form stays open until step 2 has collected the log and the panel
                    // dialog is closed.
                    if (log == null || Application.OpenForms.OfType<FSdkAcpPull>().Any())
                        return false;
                    f.Close();
                    return true;
                }
                var lv = UiDriver.Get<ListView>(f, "lvDevices");
                var tables = UiDriver.Get<ComboBox>(f, "cbTables");
                Func<string, TextBox> tb = name => UiDriver.Get<TextBox>(f, name);
                // The dialog is driven as a small state machine, one step per callback.
                switch (step++)
                {
                    case 0:
                        return !UiDriver.Click(f, "btnSearchDevice");
                    case 1:
                        // The button may come back while the last report still pumps messages (RefreshDevices) before
                        // it logs its line: the window is read on the next round.
                        if (!UiDriver.Get<Button>(f, "btnSearchDevice").Enabled || lv.Items.Count < 3) step--;
                        return false;
                    case 2:
                        // Items are reduced to their text plus icon index and sorted, so the
                        // comparison does not depend on the order in which panels answered.
                        found = lv.Items.Cast<ListViewItem>().Select(i => i.Text + " " + i.ImageIndex).OrderBy(s => s).ToArray();
                        lv.Items.Cast<ListViewItem>().First(i => i.Text.Contains("127.0.0.21")).Selected = true;
                        // The double-click handler is called directly, with the list view as
                        // sender and no event arguments.
                        typeof(FSdkAcpPull).GetMethod("lvDevices_MouseDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic)
                            .Invoke(f, new object[] { lv, null });
                        UiDriver.Click(f, "btnConnect");
                        UiDriver.Click(f, "btnInitFields");
                        fields = tb("tbRec").Text;
                        // Two record forms are written: plain values by position (Pin 7, CardNo
                        // 4242) and named fields separated by tabs (Pin 8, CardNo 808); the empty
                        // record only produces a log message.
                        tb("tbRec").Text = "7,4242";
                        UiDriver.Click(f, "btnSetDeviceData");
                        tb("tbRec").Text = "Pin=8\tCardNo=808";
                        UiDriver.Click(f, "btnSetDeviceData");
                        tb("tbRec").Text = "";
                        UiDriver.Click(f, "btnSetDeviceData");
                        // Deleting Pin=1 removes the panel's original row, so the user table ends
                        // with rows 7 and 8 and a count of 2; the empty value that follows is only
                        // logged.
                        tb("tbDelVal").Text = "1";
                        UiDriver.Click(f, "btnDeleteDeviceData");
                        tb("tbDelVal").Text = "";
                        UiDriver.Click(f, "btnDeleteDeviceData");
                        UiDriver.Click(f, "btnGetDeviceData");
                        // Selecting each table in turn logs one GetDeviceDataCount line per table.
                        for (int i = 0; i < tables.Items.Count; i++)
                        {
                            tables.SelectedIndex = i;
                            UiDriver.Click(f, "btnGetDeviceDataCount");
                        }
                        UiDriver.Click(f, "btnDisconnect");
                        log = UiDriver.Get<ListBox>(f, "lbLog").Items.Cast<string>().ToArray();
                        f.Close();
                        return true;
                }
                return false;
            });

            // Connected panels get icon 2, the one that cannot be connected icon 1.
            Assert.Equal(new[] { "C3-200 [127.0.0.21] 2", "C3-200 [127.0.0.22] 2", "C3-200 [127.0.0.29] 1" }, found);
            Assert.Contains("Searching finished.", log);
            Assert.Equal("Pin=\tCardNo=\tPassword=\tGroup=\tStartTime=\tEndTime=", fields);
            Assert.Equal(new[] { "7,4242,,,,", "8,808,,,," }, t.Rows("127.0.0.21", "user"));
            Assert.Contains("Connected to 127.0.0.21:4370", log);
            Assert.Contains("Writing data [Pin=7\tCardNo=4242] for table dtUser", log);
            Assert.Contains("Empty record data (format: field1=val1 TAB field2=val2 TAB ..., or val1,val2,val3,...)", log);
            Assert.Contains("Empty field name or value", log);
            Assert.Contains("Deleting data from dtUser where Pin=1", log);
            Assert.Contains("Pin, CardNo, Password, Group, StartTime, EndTime", log);
            Assert.Contains("7, 4242, , , , ", log);
            foreach (string table in new[] { "user", "userauthorize", "holiday", "timezone", "transaction", "firstcard", "multicard", "inoutfun", "templatev10" })
                Assert.Contains(string.Format("GetDeviceDataCount({0})={1}", table, table == "user" ? 2 : 0), log);
            Assert.Contains("Disconnected from 127.0.0.21:4370", log);
        }
    }
}
