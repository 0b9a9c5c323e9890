namespace BRIDETOR.ERep.UI
{
  partial class FAppError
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

    private void InitializeComponent()
    {
      this.pbIcon = new System.Windows.Forms.PictureBox();
      this.lApp = new System.Windows.Forms.Label();
      this.tbError = new System.Windows.Forms.TextBox();
      this.lIncidentId = new System.Windows.Forms.Label();
      this.btnReport = new System.Windows.Forms.Button();
      this.btnClose = new System.Windows.Forms.Button();
      ((System.ComponentModel.ISupportInitialize)(this.pbIcon)).BeginInit();
      this.SuspendLayout();
      // 
      // pbIcon
      // 
      this.pbIcon.Location = new System.Drawing.Point(12, 12);
      this.pbIcon.Name = "pbIcon";
      this.pbIcon.Size = new System.Drawing.Size(32, 32);
      this.pbIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      this.pbIcon.TabIndex = 0;
      this.pbIcon.TabStop = false;
      // 
      // lApp
      // 
      this.lApp.Location = new System.Drawing.Point(56, 12);
      this.lApp.Name = "lApp";
      this.lApp.Size = new System.Drawing.Size(356, 32);
      this.lApp.TabIndex = 1;
      // 
      // tbError
      // 
      this.tbError.Location = new System.Drawing.Point(12, 52);
      this.tbError.Multiline = true;
      this.tbError.Name = "tbError";
      this.tbError.ReadOnly = true;
      this.tbError.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
      this.tbError.Size = new System.Drawing.Size(400, 90);
      this.tbError.TabIndex = 2;
      this.tbError.TabStop = false;
      // 
      // lIncidentId
      // 
      this.lIncidentId.Location = new System.Drawing.Point(12, 150);
      this.lIncidentId.Name = "lIncidentId";
      this.lIncidentId.Size = new System.Drawing.Size(400, 20);
      this.lIncidentId.TabIndex = 3;
      // 
      // btnReport
      // 
      this.btnReport.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btnReport.Location = new System.Drawing.Point(176, 180);
      this.btnReport.Name = "btnReport";
      this.btnReport.Size = new System.Drawing.Size(130, 27);
      this.btnReport.TabIndex = 4;
      this.btnReport.Text = "Nahlásiť problém";
      // 
      // btnClose
      // 
      this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnClose.Location = new System.Drawing.Point(312, 180);
      this.btnClose.Name = "btnClose";
      this.btnClose.Size = new System.Drawing.Size(100, 27);
      this.btnClose.TabIndex = 5;
      this.btnClose.Text = "Zavrieť";
      // 
      // FAppError
      // 
      this.AcceptButton = this.btnReport;
      this.CancelButton = this.btnClose;
      this.ClientSize = new System.Drawing.Size(424, 219);
      this.Controls.Add(this.pbIcon);
      this.Controls.Add(this.lApp);
      this.Controls.Add(this.tbError);
      this.Controls.Add(this.lIncidentId);
      this.Controls.Add(this.btnReport);
      this.Controls.Add(this.btnClose);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "FAppError";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Chyba aplikácie";
      ((System.ComponentModel.ISupportInitialize)(this.pbIcon)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    private System.Windows.Forms.PictureBox pbIcon;
    private System.Windows.Forms.Label lApp;
    private System.Windows.Forms.TextBox tbError;
    private System.Windows.Forms.Label lIncidentId;
    private System.Windows.Forms.Button btnReport;
    private System.Windows.Forms.Button btnClose;
  }
}
