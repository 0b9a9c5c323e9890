namespace BRIDETOR.ERep.UI
{
  partial class FSolSearch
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
      this.lState = new System.Windows.Forms.Label();
      this.pbProgress = new System.Windows.Forms.ProgressBar();
      this.btnClose = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // lState
      // 
      this.lState.Location = new System.Drawing.Point(12, 12);
      this.lState.Name = "lState";
      this.lState.Size = new System.Drawing.Size(360, 36);
      this.lState.TabIndex = 0;
      // 
      // pbProgress
      // 
      this.pbProgress.Location = new System.Drawing.Point(12, 52);
      this.pbProgress.Name = "pbProgress";
      this.pbProgress.Size = new System.Drawing.Size(360, 16);
      this.pbProgress.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
      this.pbProgress.TabIndex = 1;
      // 
      // btnClose
      // 
      this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btnClose.Enabled = false;
      this.btnClose.Location = new System.Drawing.Point(272, 78);
      this.btnClose.Name = "btnClose";
      this.btnClose.Size = new System.Drawing.Size(100, 27);
      this.btnClose.TabIndex = 2;
      this.btnClose.Text = "Zavrieť";
      // 
      // FSolSearch
      // 
      this.AcceptButton = this.btnClose;
      this.ControlBox = false;
      this.Controls.Add(this.lState);
      this.Controls.Add(this.pbProgress);
      this.Controls.Add(this.btnClose);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Name = "FSolSearch";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Hlásenie o probléme";
      // Set after Text: without a control box Mono adds the title bar only with the text and
      // takes its height from a client size set before.
      this.ClientSize = new System.Drawing.Size(384, 117);
      this.Shown += new System.EventHandler(this.FSolSearch_Shown);
      this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.Label lState;
    private System.Windows.Forms.ProgressBar pbProgress;
    private System.Windows.Forms.Button btnClose;
  }
}
