namespace BRIDETOR.ERep.UI
{
  partial class FRepError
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
      this.lMessage = new System.Windows.Forms.Label();
      this.btnYes = new System.Windows.Forms.Button();
      this.btnNo = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // lMessage
      // 
      this.lMessage.Location = new System.Drawing.Point(12, 12);
      this.lMessage.Name = "lMessage";
      this.lMessage.Size = new System.Drawing.Size(360, 70);
      this.lMessage.TabIndex = 0;
      // 
      // btnYes
      // 
      this.btnYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
      this.btnYes.Location = new System.Drawing.Point(166, 90);
      this.btnYes.Name = "btnYes";
      this.btnYes.Size = new System.Drawing.Size(100, 27);
      this.btnYes.TabIndex = 1;
      this.btnYes.Text = "Áno";
      // 
      // btnNo
      // 
      this.btnNo.DialogResult = System.Windows.Forms.DialogResult.No;
      this.btnNo.Location = new System.Drawing.Point(272, 90);
      this.btnNo.Name = "btnNo";
      this.btnNo.Size = new System.Drawing.Size(100, 27);
      this.btnNo.TabIndex = 2;
      this.btnNo.Text = "Nie";
      // 
      // FRepError
      // 
      this.AcceptButton = this.btnYes;
      this.CancelButton = this.btnNo;
      this.ClientSize = new System.Drawing.Size(384, 129);
      this.Controls.Add(this.lMessage);
      this.Controls.Add(this.btnYes);
      this.Controls.Add(this.btnNo);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "FRepError";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Hlásenie o probléme";
      this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.Label lMessage;
    private System.Windows.Forms.Button btnYes;
    private System.Windows.Forms.Button btnNo;
  }
}
