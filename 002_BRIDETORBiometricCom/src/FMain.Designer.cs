namespace BRIDETOR.BiometricCom
{
    partial class FMain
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
            this.btnAcpPull = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnAcpPull
            // 
            this.btnAcpPull.Location = new System.Drawing.Point(12, 12);
            this.btnAcpPull.Name = "btnAcpPull";
            this.btnAcpPull.Size = new System.Drawing.Size(260, 27);
            this.btnAcpPull.TabIndex = 0;
            this.btnAcpPull.Text = "PULL Access Control Panel API test";
            this.btnAcpPull.UseVisualStyleBackColor = true;
            this.btnAcpPull.Click += new System.EventHandler(this.btnAcpPull_Click);
            // 
            // FMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 51);
            this.Controls.Add(this.btnAcpPull);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "FMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BiometricCom";
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Button btnAcpPull;
    }
}
