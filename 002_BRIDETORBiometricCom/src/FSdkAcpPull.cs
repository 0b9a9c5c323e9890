/*
 * A test window for an AcpPullTerminal works through two tabs. The "Panel API" tab drives one
 * terminal object, created in the constructor, through connect, table count, read, write and
 * delete calls, and every result or exception goes to the log list. The search tab runs
 * AcpPullTerminal.SearchDevices and a CheckState per device on a BackgroundWorker. The worker
 * shares acpList with the UI thread under a lock, and each progress report redraws the device
 * list. Double-clicking a found device only copies its IP into tbIP and switches tabs, so Connect
 * must still be pressed before the data buttons become enabled.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;
using BRIDETOR.BiometricCom.Biometric;

namespace BRIDETOR.BiometricCom
{
    public partial class FSdkAcpPull : Form
    {
        /// <summary>
        /// The single connection used by every Panel API button. Double-clicking a found device
        /// changes only tbIP, never this object.
        /// </summary>
        private AcpPullTerminal terminal;
        /// <summary>
        /// This list is replaced with a new one by each search and is null before the first search.
        /// The worker thread writes it and RefreshDevices reads it on the UI thread, both under
        /// lock on the list itself.
        /// </summary>
        private List<AcpPullTerminal> acpList;
        private BackgroundWorker bw;

        public FSdkAcpPull()
        {
            InitializeComponent();
            // RefreshState reads terminal.IsConnected, so the terminal must exist before that
            // call.
            terminal = new AcpPullTerminal();
            RefreshState();

            InitDataTables();
        }

        /// <summary>
        /// The combo items are DataTableToString texts, and GetActDataTable turns the selected text
        /// back through DataTableFromString. The two conversions must therefore round-trip for
        /// every table listed.
        /// </summary>
        private void InitDataTables()
        {
            cbTables.Items.Clear();
            cbTables.Items.Add(AcpPullTerminal.DataTableToString(AcpPullTerminal.DataTable.dtUser));
            cbTables.Items.Add(AcpPullTerminal.DataTableToString(AcpPullTerminal.DataTable.dtUserAuthorize));
            cbTables.Items.Add(AcpPullTerminal.DataTableToString(AcpPullTerminal.DataTable.dtHoliday));
            cbTables.Items.Add(AcpPullTerminal.DataTableToString(AcpPullTerminal.DataTable.dtTimeZone));
            cbTables.Items.Add(AcpPullTerminal.DataTableToString(AcpPullTerminal.DataTable.dtTransaction));
            cbTables.Items.Add(AcpPullTerminal.DataTableToString(AcpPullTerminal.DataTable.dtFirstCard));
            cbTables.Items.Add(AcpPullTerminal.DataTableToString(AcpPullTerminal.DataTable.dtMultiCard));
            cbTables.Items.Add(AcpPullTerminal.DataTableToString(AcpPullTerminal.DataTable.dtInOutFun));
            cbTables.Items.Add(AcpPullTerminal.DataTableToString(AcpPullTerminal.DataTable.dtTemplateV10));
            // Selecting the first item means GetActTableName never indexes with -1 in the combo's
            // initial state.
            cbTables.SelectedIndex = 0;
        }


        private void btnConnect_Click(object sender, EventArgs e)
        {
            terminal.IPAddress = tbIP.Text;
            // The port is fixed at 4370 for every connection, whatever the device.
            terminal.Port = 4370;

            this.Cursor = Cursors.WaitCursor;
            try
            {
                if (terminal.Connect())
                    AddLog(String.Format("Connected to {0}:{1}", terminal.IPAddress, terminal.Port));
                else
                    AddLog(String.Format("Can't connect to {0}:{1}", terminal.IPAddress, terminal.Port));
            }
            catch (Exception ex)
            {
                AddLog(ex.ToString());
            }
            finally
            {
                // This runs in finally, so even after an exception the buttons and the state label
                // match the terminal's actual IsConnected value.
                RefreshState();
                this.Cursor = Cursors.Default;
            }
        }

        private void btnDisconnect_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            try
            {
                terminal.Disconnect();
                AddLog(String.Format("Disconnected from {0}:{1}", terminal.IPAddress, terminal.Port));
            }
            catch (Exception ex)
            {
                AddLog(ex.ToString());
            }
            finally
            {
                RefreshState();
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Connect and tbIP are enabled only while disconnected, and Disconnect and the data
        /// buttons only while connected. This keeps data calls from being made without a
        /// connection.
        /// </summary>
        private void RefreshState()
        {
            if (terminal.IsConnected)
                lState.Text = "pripojený";
            else
                lState.Text = "odpojený";
            btnConnect.Enabled = !terminal.IsConnected;
            tbIP.Enabled = !terminal.IsConnected;
            btnDisconnect.Enabled = terminal.IsConnected;
            btnGetDeviceDataCount.Enabled = terminal.IsConnected;
            btnGetDeviceData.Enabled = terminal.IsConnected;
            btnInitFields.Enabled = terminal.IsConnected;
            btnSetDeviceData.Enabled = terminal.IsConnected;
            btnDeleteDeviceData.Enabled = terminal.IsConnected;
        }

        private void AddLog(String log)
        {
            lbLog.Items.Add(log);
            // Selecting the last item scrolls the list box to the newest entry.
            lbLog.SelectedIndex = lbLog.Items.Count - 1;
        }

        private void FSdkAcpPull_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Any exception from disconnecting is swallowed, so closing the form is not
            // interrupted.
            try
            {
                if (terminal.IsConnected)
                    terminal.Disconnect();
            }
            catch
            {
            }
        }

        private void btnGetDeviceDataCount_Click(object sender, EventArgs e)
        {
            try
            {
                AcpPullTerminal.DataTable actDataTable = GetActDataTable();
                int cnt = terminal.GetDeviceDataCount(actDataTable);
                AddLog(String.Format("GetDeviceDataCount({0})={1}", GetActTableName(), cnt));
            }
            catch (Exception ex)
            {
                AddLog(ex.ToString());
            }
        }

        private void btnGetDeviceData_Click(object sender, EventArgs e)
        {
            try
            {
                AcpPullTerminal.DataTable actDataTable = GetActDataTable();
                AcpPullTerminal.TableData td = terminal.GetDeviceData(actDataTable);
                AddLog(String.Format("Data for table [{0}]:", GetActTableName()));
                StringBuilder sb = new StringBuilder();
                // The first logged line is the table's field names joined by ", ", and one line
                // per record follows it.
                for (int n = 0; n < td.FieldCount; n++)
                {
                    if (n > 0)
                        sb.Append(", ");
                    sb.Append(td.Fields[n]);
                }
                AddLog(sb.ToString());

                for (int i = 0; i < td.RecordCount; i++)
                {
                    AcpPullTerminal.TableRecord rec = td.Records[i];
                    AddLog(rec.ToString());
                }
            }
            catch (Exception ex)
            {
                AddLog(ex.ToString());
            }
        }

        /// <summary>
        /// Builds a write template from the live field list. For fields [A, B], tbRec becomes "A="
        /// TAB "B=", and the delete field is set to A. If the table reports no fields, Fields[0]
        /// throws and the exception is logged.
        /// </summary>
        private void btnInitFields_Click(object sender, EventArgs e)
        {
            tbRec.Text = String.Empty;
            tbDelField.Text = String.Empty;
            tbDelVal.Text = String.Empty;

            try
            {
                AcpPullTerminal.DataTable actDataTable = GetActDataTable();
                AcpPullTerminal.TableData td = terminal.GetDeviceData(actDataTable);
                StringBuilder sb = new StringBuilder();
                for (int n = 0; n < td.FieldCount; n++)
                {
                    if (n > 0)
                        sb.Append("\t");
                    sb.Append(String.Format("{0}=", td.Fields[n]));
                }
                tbRec.Text = sb.ToString();
                tbDelField.Text = td.Fields[0];
            }
            catch (Exception ex)
            {
                AddLog(ex.ToString());
            }
        }

        private void btnSetDeviceData_Click(object sender, EventArgs e)
        {
            String sRec = tbRec.Text;
            if (String.IsNullOrEmpty(sRec))
            {
                AddLog("Empty record data (format: field1=val1 TAB field2=val2 TAB ..., or val1,val2,val3,...)");
                return;
            }
            try
            {
                AcpPullTerminal.DataTable actDataTable = GetActDataTable();
                // Input without "=" is treated as positional comma-separated values. These are
                // paired with the table's field names: fields [A, B, C] and "1,2" give "A=1" TAB
                // "B=2". Fewer values than fields is accepted, and more throws. Empty entries are
                // dropped, so "1,,2" also gives A=1, B=2.
                if (!sRec.Contains("="))
                {
                    AcpPullTerminal.TableData td = terminal.GetDeviceData(actDataTable);
                    string[] values = sRec.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    if (values.Length > td.FieldCount)
                        throw new ApplicationException(String.Format("Too many values [{0}] for field definition [{1}].", values.Length, td.FieldCount));
                    StringBuilder sb = new StringBuilder();
                    for (int n = 0; n < values.Length; n++)
                    {
                        if (n > 0)
                            sb.Append("\t");
                        sb.Append(td.Fields[n]);
                        sb.Append("=");
                        sb.Append(values[n]);
                    }
                    sRec = sb.ToString();
                }
                terminal.AddDeviceData(actDataTable, sRec);
                AddLog(String.Format("Writing data [{1}] for table {0}", actDataTable, sRec));
            }
            catch (Exception ex)
            {
                AddLog(ex.ToString());
            }
        }

        private void btnDeleteDeviceData_Click(object sender, EventArgs e)
        {
            String field = tbDelField.Text;
            String val = tbDelVal.Text;
            // Both the field name and the value are required before DeleteDeviceData is called.
            if (String.IsNullOrEmpty(field) || String.IsNullOrEmpty(val))
            {
                AddLog("Empty field name or value");
                return;
            }

            try
            {
                AcpPullTerminal.DataTable actDataTable = GetActDataTable();
                terminal.DeleteDeviceData(actDataTable, field, val);
                AddLog(String.Format("Deleting data from {0} where {1}={2}", actDataTable, field, val));
            }
            catch (Exception ex)
            {
                AddLog(ex.ToString());
            }
        }

        private AcpPullTerminal.DataTable GetActDataTable()
        {
            return AcpPullTerminal.DataTableFromString(GetActTableName());
        }

        /// <summary>
        /// Depends on the combo having a selected item, which InitDataTables ensures.
        /// </summary>
        private String GetActTableName()
        {
            return cbTables.Items[cbTables.SelectedIndex].ToString();
        }

        private void btnSearchDevice_Click(object sender, EventArgs e)
        {
            // A fresh list is created for each search. The button stays disabled until
            // RunWorkerCompleted, so a second search cannot start while one is running.
            acpList = new List<AcpPullTerminal>();
            btnSearchDevice.Enabled = false;
            this.Cursor = Cursors.AppStarting;

            bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(bw_DoWork);
            bw.WorkerReportsProgress = true;
            bw.ProgressChanged += new ProgressChangedEventHandler(bw_ProgressChanged);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);

            // Called before the worker starts, so the list view is emptied right away.
            RefreshDevices();

            bw.RunWorkerAsync();
        }

        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            btnSearchDevice.Enabled = true;
            this.Cursor = Cursors.Default;
        }

        private void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Reports handled after the worker is no longer busy are ignored.
            if (!bw.IsBusy) return;

            RefreshDevices();

            // Progress values are codes, not percentages: 0 means searching started, 1 means
            // devices were found and are being checked, 2 means one device's state was updated,
            // and 3 means finished. Code 2 only redraws the list.
            switch (e.ProgressPercentage)
            {
                case 0: //searching devices
                    AddLog("Searching devices...");
                    break;
                case 1: //determining state
                    AddLog("Determinig state...");
                    break;
                case 3: //stoped
                    AddLog("Searching finished.");
                    break;
                case 2:
                default:
                    break;
            }
        }

        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            SearchDevices(e);
        }
        private void SearchDevices(DoWorkEventArgs e)
        {
            // The clear is locked because a progress report may be redrawing from the same list on
            // the UI thread.
            lock (acpList)
            {
                acpList.Clear();
            }

            bw.ReportProgress(0);
            // The search itself runs outside the lock, so a redraw during the search does not wait
            // for it.
            List<AcpPullTerminal> newACPs = AcpPullTerminal.SearchDevices();
            lock (acpList)
            {
                acpList.AddRange(newACPs);
            }

            bw.ReportProgress(1);
            Thread.Sleep(500);

            foreach (AcpPullTerminal acp in acpList)
            {
                // Each CheckState updates one device's state, and reporting 2 after each one lets
                // its icon change as soon as it is known.
                acp.CheckState();
                bw.ReportProgress(2);
            }

            bw.ReportProgress(3);
            e.Result = true;
        }


        private void RefreshDevices()
        {
            lvDevices.Items.Clear();

            String text;
            ListViewItem lvi;
            // The lock keeps the worker from changing the list while it is enumerated here.
            lock (acpList)
            {
                foreach (AcpPullTerminal acp in acpList)
                {
                    text = String.Format("{0} [{1}]", acp.Device, acp.IPAddress);
                    lvi = new ListViewItem(text);
                    lvi.Tag = acp;     //toto je nesmierne dolezite, v tagu je ulozeny objekt terminalu, kvoli jeho prepojeniu so samotnym terminalom:
                    // Maps each state to an icon position in ilIcons: unknown 0, error 1, ok 2, ok
                    // on second connect 3. Any other state leaves ImageIndex at its default.
                    switch (acp.State)
                    {
                        case AcpPullTerminal.ACPState.acpsUnknown:
                            lvi.ImageIndex = 0 /*ico1*/;
                            break;
                        case AcpPullTerminal.ACPState.acpsOk:
                            lvi.ImageIndex = 2; /*ico3*/
                            break;
                        case AcpPullTerminal.ACPState.acpsError:
                            lvi.ImageIndex = 1; /*ico2*/
                            break;
                        case AcpPullTerminal.ACPState.apcsOkOnSecondConnect:
                            lvi.ImageIndex = 3; /*ico4*/
                            break;
                    }

                    lvi.SubItems.Add(acp.MACAddress);
                    lvi.SubItems.Add(acp.SerialNumber);
                    lvi.SubItems.Add(acp.Version);
                    this.lvDevices.Items.Add(lvi);
                }
            }
            // Pumps pending messages so the rebuilt list paints immediately.
            Application.DoEvents();
        }

        private void lvDevices_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (lvDevices.SelectedItems.Count <= 0)
                return;
            ListViewItem item = lvDevices.SelectedItems[0];
            // This local shadows the terminal field, so the open connection is unaffected. Index 1
            // selects tabPanelApi, the second tab added to the control.
            AcpPullTerminal terminal = item.Tag as AcpPullTerminal;
            tbIP.Text = terminal.IPAddress;

            tab.SelectedIndex = 1;
        }
    }
}
