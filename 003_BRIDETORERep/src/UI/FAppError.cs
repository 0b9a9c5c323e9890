using System;
using System.Windows.Forms;
using BRIDETOR.ERep.ErrorIncident;

namespace BRIDETOR.ERep.UI
{
  /// <summary>
  /// Shows an incident to the person and asks whether to report it.
  /// </summary>
  public partial class FAppError : Form
  {
    /// <summary>
    /// farReport, the first member, is what IncidentProcessor takes as "go on and report".
    /// </summary>
    public enum FAppErrorResult { farReport, farClose }

    public FAppError()
    {
      InitializeComponent();
    }

    public FAppErrorResult ShowIncident(IWin32Window owner, Incident inc)
    {
      pbIcon.Image = UIHelper.GetIcon(inc).ToBitmap();
      lApp.Text = String.Format("V aplikácii {0} nastala chyba.", inc.AppInfo.GetAppName());
      tbError.Text = String.Format("{0}\r\n{1}", inc.EventInfo.FirstError.ErrorCode, inc.EventInfo.FirstError.Description);
      lIncidentId.Text = String.Format("Identifikátor incidentu: {0}", inc.GetIncidentId());

      if (ShowDialog(owner) == DialogResult.OK)
        return FAppErrorResult.farReport;

      return FAppErrorResult.farClose;
    }
  }
}
