using System;
using System.Windows.Forms;
using BRIDETOR.ERep.ErrorIncident;

namespace BRIDETOR.ERep.UI
{
  /// <summary>
  /// Says that the report could not be sent and asks whether to send it by e-mail.
  /// </summary>
  public partial class FRepError : Form
  {
    public FRepError()
    {
      InitializeComponent();
    }

    public bool ShowReportError(IWin32Window owner, Incident inc)
    {
      lMessage.Text = String.Format("Hlásenie o probléme [{0}] sa nepodarilo odoslať automaticky.\r\n\r\nChcete ho odoslať e-mailom?",
        inc.GetIncidentId());

      return ShowDialog(owner) == DialogResult.Yes;
    }
  }
}
