/*
 * Runs the incident report while the dialog is open: SearchIncidentSolution stores the incident
 * and shows the dialog modally. The Shown handler then calls IncidentReporting.Report on the UI
 * thread, stores its result and writes the outcome. The caller gets the stored result once the
 * person closes the dialog.
 */
using System;
using System.Windows.Forms;
using BRIDETOR.ERep.ErrorIncident;
using BRIDETOR.ERep.Process;

namespace BRIDETOR.ERep.UI
{
  /// <summary>
  /// Reports the incident while it shows that it does so, then shows the outcome.
  /// </summary>
  public partial class FSolSearch : Form
  {
    private Incident incident;
    private ReportResult result;

    public FSolSearch()
    {
      InitializeComponent();
    }

    public ReportResult SearchIncidentSolution(IWin32Window owner, Incident inc)
    {
      incident = inc;
      // This is the value the caller gets unless Shown stores Report's result.
      result = ReportResult.rrErrorPosting;
      ShowDialog(owner);
      return result;
    }

    private void FSolSearch_Shown(object sender, EventArgs e)
    {
      lState.Text = "Odosielam hlásenie o probléme...";
      // The label is repainted now because Report blocks the UI thread, and the new text would
      // otherwise not show until it returns.
      Refresh();

      IncidentReporting ir = new IncidentReporting();
      result = ir.Report(incident);

      switch (result)
      {
        case ReportResult.rrOk:
          lState.Text = String.Format("Hlásenie o probléme bolo prijaté pod číslom {0}.", incident.GlobalId);
          break;
        case ReportResult.rrReportingDisabled:
          lState.Text = "Odosielanie hlásení o problémoch je vypnuté.";
          break;
        case ReportResult.rrErrorPosting:
          lState.Text = "Hlásenie o probléme sa nepodarilo odoslať.";
          break;
        default:
          lState.Text = "Služba hlásenie o probléme neprijala.";
          break;
      }
      pbProgress.Visible = false;
      // The designer hides the control box, so this button, enabled only after Report returns, is
      // the only way to close the dialog.
      btnClose.Enabled = true;
    }
  }
}
