/*
 * Picks the icon shown for an incident from its application type and, for one application type,
 * also its incident type. Any combination not listed falls back to the generic application icon.
 */
using System.Windows.Forms;
using System.Drawing;

using BRIDETOR.ERep.ErrorIncident;
using BRIDETOR.ERep.Properties;

namespace BRIDETOR.ERep.UI
{
  public class UIHelper
  {
    public static Icon GetIcon(Incident incident)
    {
      switch (incident.AppInfo.AppType)
	  {
        case ApplicationType.atHuman:
          switch (incident.EventInfo.IncType)
          {
            case IncidentType.itNativeException: return Resources.Human_exe;
            case IncidentType.itHumanMacroError: return Resources.Human_macro;
            case IncidentType.itOLEDBError: return Resources.Human_DB;
            default: break;
          }
          break;

        case ApplicationType.atEHuman:
          return Resources.eHuman;

        default: break;
      }
      return Resources.Gen_app;
    }
  }
}
