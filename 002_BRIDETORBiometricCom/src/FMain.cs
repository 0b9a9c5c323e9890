using System;
using System.Windows.Forms;

namespace BRIDETOR.BiometricCom
{
    /// <summary>
    /// Main window of the test mode; it opens the PULL access panel test dialog.
    /// </summary>
    public partial class FMain : Form
    {
        public FMain()
        {
            InitializeComponent();
        }

        private void btnAcpPull_Click(object sender, EventArgs e)
        {
            using (FSdkAcpPull f = new FSdkAcpPull())
            {
                f.ShowDialog(this);
            }
        }
    }
}
