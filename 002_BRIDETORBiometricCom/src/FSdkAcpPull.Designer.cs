namespace BRIDETOR.BiometricCom
{
    partial class FSdkAcpPull
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FSdkAcpPull));
            this.lbLog = new System.Windows.Forms.ListBox();
            this.tbIP = new System.Windows.Forms.TextBox();
            this.lState = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.btnDisconnect = new System.Windows.Forms.Button();
            this.btnConnect = new System.Windows.Forms.Button();
            this.btnGetDeviceDataCount = new System.Windows.Forms.Button();
            this.cbTables = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.lvDevices = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.ilIcons = new System.Windows.Forms.ImageList(this.components);
            this.btnSearchDevice = new System.Windows.Forms.Button();
            this.tab = new System.Windows.Forms.TabControl();
            this.tabSearching = new System.Windows.Forms.TabPage();
            this.tabPanelApi = new System.Windows.Forms.TabPage();
            this.btnInitFields = new System.Windows.Forms.Button();
            this.tbRec = new System.Windows.Forms.TextBox();
            this.tbDelVal = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.tbDelField = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.btnModifyIpAddress = new System.Windows.Forms.Button();
            this.btnDeleteDeviceData = new System.Windows.Forms.Button();
            this.btnSetDeviceData = new System.Windows.Forms.Button();
            this.btnGetDeviceData = new System.Windows.Forms.Button();
            this.tab.SuspendLayout();
            this.tabSearching.SuspendLayout();
            this.tabPanelApi.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbLog
            // 
            this.lbLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbLog.FormattingEnabled = true;
            this.lbLog.Location = new System.Drawing.Point(12, 390);
            this.lbLog.Name = "lbLog";
            this.lbLog.Size = new System.Drawing.Size(572, 277);
            this.lbLog.TabIndex = 1;
            // 
            // tbIP
            // 
            this.tbIP.Location = new System.Drawing.Point(187, 8);
            this.tbIP.Name = "tbIP";
            this.tbIP.Size = new System.Drawing.Size(100, 20);
            this.tbIP.TabIndex = 0;
            this.tbIP.Text = "192.168.30.77";
            // 
            // lState
            // 
            this.lState.AutoSize = true;
            this.lState.Location = new System.Drawing.Point(184, 42);
            this.lState.Name = "lState";
            this.lState.Size = new System.Drawing.Size(25, 13);
            this.lState.TabIndex = 5;
            this.lState.Text = "???";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(136, 11);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(20, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "IP:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(136, 42);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(32, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Stav:";
            // 
            // btnDisconnect
            // 
            this.btnDisconnect.Location = new System.Drawing.Point(6, 35);
            this.btnDisconnect.Name = "btnDisconnect";
            this.btnDisconnect.Size = new System.Drawing.Size(101, 23);
            this.btnDisconnect.TabIndex = 2;
            this.btnDisconnect.Text = "Disconnect";
            this.btnDisconnect.UseVisualStyleBackColor = true;
            this.btnDisconnect.Click += new System.EventHandler(this.btnDisconnect_Click);
            // 
            // btnConnect
            // 
            this.btnConnect.Location = new System.Drawing.Point(6, 6);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new System.Drawing.Size(101, 23);
            this.btnConnect.TabIndex = 1;
            this.btnConnect.Text = "Connect";
            this.btnConnect.UseVisualStyleBackColor = true;
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // btnGetDeviceDataCount
            // 
            this.btnGetDeviceDataCount.Location = new System.Drawing.Point(6, 80);
            this.btnGetDeviceDataCount.Name = "btnGetDeviceDataCount";
            this.btnGetDeviceDataCount.Size = new System.Drawing.Size(124, 23);
            this.btnGetDeviceDataCount.TabIndex = 5;
            this.btnGetDeviceDataCount.Text = "GetDeviceDataCount";
            this.btnGetDeviceDataCount.UseVisualStyleBackColor = true;
            this.btnGetDeviceDataCount.Click += new System.EventHandler(this.btnGetDeviceDataCount_Click);
            // 
            // cbTables
            // 
            this.cbTables.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTables.FormattingEnabled = true;
            this.cbTables.Location = new System.Drawing.Point(187, 82);
            this.cbTables.Name = "cbTables";
            this.cbTables.Size = new System.Drawing.Size(100, 21);
            this.cbTables.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(136, 85);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(37, 13);
            this.label3.TabIndex = 26;
            this.label3.Text = "Table:";
            // 
            // lvDevices
            // 
            this.lvDevices.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvDevices.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4});
            this.lvDevices.FullRowSelect = true;
            this.lvDevices.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvDevices.LargeImageList = this.ilIcons;
            this.lvDevices.Location = new System.Drawing.Point(6, 38);
            this.lvDevices.Name = "lvDevices";
            this.lvDevices.Size = new System.Drawing.Size(553, 294);
            this.lvDevices.SmallImageList = this.ilIcons;
            this.lvDevices.TabIndex = 27;
            this.lvDevices.TileSize = new System.Drawing.Size(16, 16);
            this.lvDevices.UseCompatibleStateImageBehavior = false;
            this.lvDevices.View = System.Windows.Forms.View.Details;
            this.lvDevices.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lvDevices_MouseDoubleClick);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Device";
            this.columnHeader1.Width = 150;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "MAC address";
            this.columnHeader2.Width = 114;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Serial Number";
            this.columnHeader3.Width = 100;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Version";
            this.columnHeader4.Width = 150;
            // 
            // ilIcons
            // 
            this.ilIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilIcons.ImageStream")));
            this.ilIcons.TransparentColor = System.Drawing.Color.Transparent;
            this.ilIcons.Images.SetKeyName(0, "1.ico");
            this.ilIcons.Images.SetKeyName(1, "2.ico");
            this.ilIcons.Images.SetKeyName(2, "3.ico");
            this.ilIcons.Images.SetKeyName(3, "4.ico");
            // 
            // btnSearchDevice
            // 
            this.btnSearchDevice.Location = new System.Drawing.Point(6, 9);
            this.btnSearchDevice.Name = "btnSearchDevice";
            this.btnSearchDevice.Size = new System.Drawing.Size(101, 23);
            this.btnSearchDevice.TabIndex = 28;
            this.btnSearchDevice.Text = "SearchDevice";
            this.btnSearchDevice.UseVisualStyleBackColor = true;
            this.btnSearchDevice.Click += new System.EventHandler(this.btnSearchDevice_Click);
            // 
            // tab
            // 
            this.tab.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tab.Controls.Add(this.tabSearching);
            this.tab.Controls.Add(this.tabPanelApi);
            this.tab.Location = new System.Drawing.Point(12, 12);
            this.tab.Name = "tab";
            this.tab.SelectedIndex = 0;
            this.tab.Size = new System.Drawing.Size(573, 364);
            this.tab.TabIndex = 0;
            // 
            // tabSearching
            // 
            this.tabSearching.Controls.Add(this.btnSearchDevice);
            this.tabSearching.Controls.Add(this.lvDevices);
            this.tabSearching.Location = new System.Drawing.Point(4, 22);
            this.tabSearching.Name = "tabSearching";
            this.tabSearching.Padding = new System.Windows.Forms.Padding(3);
            this.tabSearching.Size = new System.Drawing.Size(565, 338);
            this.tabSearching.TabIndex = 1;
            this.tabSearching.Text = "Vyhľadávanie";
            this.tabSearching.UseVisualStyleBackColor = true;
            // 
            // tabPanelApi
            // 
            this.tabPanelApi.Controls.Add(this.btnInitFields);
            this.tabPanelApi.Controls.Add(this.tbRec);
            this.tabPanelApi.Controls.Add(this.tbDelVal);
            this.tabPanelApi.Controls.Add(this.label5);
            this.tabPanelApi.Controls.Add(this.tbDelField);
            this.tabPanelApi.Controls.Add(this.label6);
            this.tabPanelApi.Controls.Add(this.label4);
            this.tabPanelApi.Controls.Add(this.btnModifyIpAddress);
            this.tabPanelApi.Controls.Add(this.btnDeleteDeviceData);
            this.tabPanelApi.Controls.Add(this.btnSetDeviceData);
            this.tabPanelApi.Controls.Add(this.btnGetDeviceData);
            this.tabPanelApi.Controls.Add(this.btnConnect);
            this.tabPanelApi.Controls.Add(this.btnDisconnect);
            this.tabPanelApi.Controls.Add(this.label3);
            this.tabPanelApi.Controls.Add(this.label1);
            this.tabPanelApi.Controls.Add(this.cbTables);
            this.tabPanelApi.Controls.Add(this.label2);
            this.tabPanelApi.Controls.Add(this.btnGetDeviceDataCount);
            this.tabPanelApi.Controls.Add(this.lState);
            this.tabPanelApi.Controls.Add(this.tbIP);
            this.tabPanelApi.Location = new System.Drawing.Point(4, 22);
            this.tabPanelApi.Name = "tabPanelApi";
            this.tabPanelApi.Padding = new System.Windows.Forms.Padding(3);
            this.tabPanelApi.Size = new System.Drawing.Size(565, 338);
            this.tabPanelApi.TabIndex = 0;
            this.tabPanelApi.Text = "Panel API";
            this.tabPanelApi.UseVisualStyleBackColor = true;
            // 
            // btnInitFields
            // 
            this.btnInitFields.Location = new System.Drawing.Point(293, 80);
            this.btnInitFields.Name = "btnInitFields";
            this.btnInitFields.Size = new System.Drawing.Size(75, 23);
            this.btnInitFields.TabIndex = 4;
            this.btnInitFields.Text = "InitFields";
            this.btnInitFields.UseVisualStyleBackColor = true;
            this.btnInitFields.Click += new System.EventHandler(this.btnInitFields_Click);
            // 
            // tbRec
            // 
            this.tbRec.AcceptsTab = true;
            this.tbRec.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbRec.Location = new System.Drawing.Point(187, 140);
            this.tbRec.Multiline = true;
            this.tbRec.Name = "tbRec";
            this.tbRec.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbRec.Size = new System.Drawing.Size(372, 94);
            this.tbRec.TabIndex = 7;
            // 
            // tbDelVal
            // 
            this.tbDelVal.Location = new System.Drawing.Point(366, 240);
            this.tbDelVal.Name = "tbDelVal";
            this.tbDelVal.Size = new System.Drawing.Size(116, 20);
            this.tbDelVal.TabIndex = 10;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(323, 243);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(37, 13);
            this.label5.TabIndex = 33;
            this.label5.Text = "Value:";
            // 
            // tbDelField
            // 
            this.tbDelField.Location = new System.Drawing.Point(187, 240);
            this.tbDelField.Name = "tbDelField";
            this.tbDelField.Size = new System.Drawing.Size(130, 20);
            this.tbDelField.TabIndex = 9;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(136, 143);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(45, 13);
            this.label6.TabIndex = 31;
            this.label6.Text = "Record:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(136, 243);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(32, 13);
            this.label4.TabIndex = 31;
            this.label4.Text = "Field:";
            // 
            // btnModifyIpAddress
            // 
            this.btnModifyIpAddress.Enabled = false;
            this.btnModifyIpAddress.Location = new System.Drawing.Point(293, 6);
            this.btnModifyIpAddress.Name = "btnModifyIpAddress";
            this.btnModifyIpAddress.Size = new System.Drawing.Size(101, 23);
            this.btnModifyIpAddress.TabIndex = 30;
            this.btnModifyIpAddress.Text = "ModifyIPAddress";
            this.btnModifyIpAddress.UseVisualStyleBackColor = true;
            // 
            // btnDeleteDeviceData
            // 
            this.btnDeleteDeviceData.Location = new System.Drawing.Point(6, 238);
            this.btnDeleteDeviceData.Name = "btnDeleteDeviceData";
            this.btnDeleteDeviceData.Size = new System.Drawing.Size(124, 23);
            this.btnDeleteDeviceData.TabIndex = 11;
            this.btnDeleteDeviceData.Text = "DeleteDeviceData";
            this.btnDeleteDeviceData.UseVisualStyleBackColor = true;
            this.btnDeleteDeviceData.Click += new System.EventHandler(this.btnDeleteDeviceData_Click);
            // 
            // btnSetDeviceData
            // 
            this.btnSetDeviceData.Location = new System.Drawing.Point(6, 138);
            this.btnSetDeviceData.Name = "btnSetDeviceData";
            this.btnSetDeviceData.Size = new System.Drawing.Size(124, 23);
            this.btnSetDeviceData.TabIndex = 8;
            this.btnSetDeviceData.Text = "SetDeviceData";
            this.btnSetDeviceData.UseVisualStyleBackColor = true;
            this.btnSetDeviceData.Click += new System.EventHandler(this.btnSetDeviceData_Click);
            // 
            // btnGetDeviceData
            // 
            this.btnGetDeviceData.Location = new System.Drawing.Point(6, 109);
            this.btnGetDeviceData.Name = "btnGetDeviceData";
            this.btnGetDeviceData.Size = new System.Drawing.Size(124, 23);
            this.btnGetDeviceData.TabIndex = 6;
            this.btnGetDeviceData.Text = "GetDeviceData";
            this.btnGetDeviceData.UseVisualStyleBackColor = true;
            this.btnGetDeviceData.Click += new System.EventHandler(this.btnGetDeviceData_Click);
            // 
            // FSdkAcpPull
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(596, 684);
            this.Controls.Add(this.tab);
            this.Controls.Add(this.lbLog);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.Name = "FSdkAcpPull";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "PULL Access Control Panel API test";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FSdkAcpPull_FormClosing);
            this.tab.ResumeLayout(false);
            this.tabSearching.ResumeLayout(false);
            this.tabPanelApi.ResumeLayout(false);
            this.tabPanelApi.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListBox lbLog;
        private System.Windows.Forms.TextBox tbIP;
        private System.Windows.Forms.Label lState;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnDisconnect;
        private System.Windows.Forms.Button btnConnect;
        private System.Windows.Forms.Button btnGetDeviceDataCount;
        private System.Windows.Forms.ComboBox cbTables;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ListView lvDevices;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ImageList ilIcons;
        private System.Windows.Forms.Button btnSearchDevice;
        private System.Windows.Forms.TabControl tab;
        private System.Windows.Forms.TabPage tabSearching;
        private System.Windows.Forms.TabPage tabPanelApi;
        private System.Windows.Forms.Button btnDeleteDeviceData;
        private System.Windows.Forms.Button btnSetDeviceData;
        private System.Windows.Forms.Button btnGetDeviceData;
        private System.Windows.Forms.Button btnModifyIpAddress;
        private System.Windows.Forms.TextBox tbDelVal;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox tbDelField;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox tbRec;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button btnInitFields;
    }
}
