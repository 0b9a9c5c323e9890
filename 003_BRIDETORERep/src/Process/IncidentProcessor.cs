using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using BRIDETOR.ERep.ErrorIncident;
using BRIDETOR.ERep.UI;

namespace BRIDETOR.ERep.Process
{
	// zpracovatel incidentu
	public class IncidentProcessor
	{
		/// <summary>
		/// Set by one of the Init methods; every other member reads it, so an Init call must come
		/// before SaveErrorDescriptor or Process.
		/// </summary>
		private Incident incRecord;

		/// <summary>
		/// Assigned only in Store, so MoveToReported in Process relies on Store having run first in
		/// the same call.
		/// </summary>
		private LocalIncidentStorage lis;

		// inicializuje incident reprezentujici vyjimku .Net aplikace
		public void InitDotNetIncident(Exception exc, ApplicationType appType, AssemblyName assembly, 
			string user, long appUptime, long userUptime, string clientId, DatabaseSystem dbSys, string dbVer)
		{
			incRecord = new Incident();
			incRecord.EventInfo.IncType = IncidentType.itManagedException;

			string module = new Uri(assembly.CodeBase).LocalPath;
			incRecord.EventInfo.SetModule(module);
			incRecord.EventInfo.SaveError(exc);

			incRecord.AppInfo.AppType = appType;
			incRecord.AppInfo.Version = assembly.Version.ToString();
			incRecord.AppInfo.UserName = user;
			incRecord.AppInfo.AppUptime = appUptime;
			incRecord.AppInfo.UserUptime = userUptime;
			incRecord.AppInfo.ClientId = clientId;

			incRecord.SysInfo.DbSystem = dbSys;
			incRecord.SysInfo.DbVersion = dbVer;
		}

		// inicializuje incident reprezentujici nativni vyjimku aplikace (v C++ nebo v PowerScriptu)
		public void InitNativeIncident(ApplicationType appType, string module, string version, string user,
			long appUptime, long userUptime, string clientId, DatabaseSystem dbSys, string dbVer)
		{
			incRecord = new Incident();
			incRecord.EventInfo.IncType = IncidentType.itNativeException;

			incRecord.EventInfo.SetModule(module);

			incRecord.AppInfo.AppType = appType;
			incRecord.AppInfo.Version = version;
			incRecord.AppInfo.UserName = user;
			incRecord.AppInfo.AppUptime = appUptime;
			incRecord.AppInfo.UserUptime = userUptime;
			incRecord.AppInfo.ClientId = clientId;

			incRecord.SysInfo.DbSystem = dbSys;
			incRecord.SysInfo.DbVersion = dbVer;
		}

		// inicializuje incident reprezentujici databazovou chybu (OLEDB)
		public void InitOLEDBIncident(ApplicationType appType, string module, string version, string user,
			long appUptime, long userUptime, string clientId, DatabaseSystem dbSys, string dbVer)
		{
			incRecord = new Incident();
			incRecord.EventInfo.IncType = IncidentType.itOLEDBError;

			incRecord.EventInfo.SetModule(module);

			incRecord.AppInfo.AppType = appType;
			incRecord.AppInfo.Version = version;
			incRecord.AppInfo.UserName = user;
			incRecord.AppInfo.AppUptime = appUptime;
			incRecord.AppInfo.UserUptime = userUptime;
			incRecord.AppInfo.ClientId = clientId;

			incRecord.SysInfo.DbSystem = dbSys;
			incRecord.SysInfo.DbVersion = dbVer;
		}

		// inicializuje incident reprezentujici chybu udelanou uzivatelem ve vyvojarskem prostredi
		public void InitMacroIncident(string module, string version, string user,
			long appUptime, long userUptime, string clientId, DatabaseSystem dbSys, string dbVer)
		{
			incRecord = new Incident();
			incRecord.EventInfo.IncType = IncidentType.itHumanMacroError;

			incRecord.EventInfo.SetModule(module);

			incRecord.AppInfo.AppType = ApplicationType.atHuman;
			incRecord.AppInfo.Version = version;
			incRecord.AppInfo.UserName = user;
			incRecord.AppInfo.AppUptime = appUptime;
			incRecord.AppInfo.UserUptime = userUptime;
			incRecord.AppInfo.ClientId = clientId;
			incRecord.SysInfo.DbSystem = dbSys;
			incRecord.SysInfo.DbVersion = dbVer;
		}

		// ulozi popis chyby do incidentu
		public void SaveErrorDescriptor(ErrorDescriptor ed)
		{
			incRecord.EventInfo.SaveError(ed);
		}

		// zpracuje reprezentovany incident (ulozeni do historie, zobrazeni uzivateli, reportovani)
		// pokud withUI, zpracuje incident v "GUI modu":
		// 1. zapise incident do historie
		// 2. zobrazi na obrazovce informace o incidentu
		// 3. pokud uzivatel pokracuje, hleda reseni a pokusi se incident reportovat
		// 4. pokud report neprobehne ani neni zakazan, zepta se uzivatele, zda chce poslat email
		// pokud !withUI, zpracuje incident bez dialogu:
		// 1. zapise incident do historie
		// 2. pokusi se jej reportovat
		public void Process(string storePath, bool withUI)
		{
			Store(storePath);

			ReportResult res;

			if (withUI)
			{
				// Must run before the first form is created, or the dialogs keep the classic look.
				Application.EnableVisualStyles();
				FAppError f = new FAppError();
				// zobrazi dialog vyjimky, volajici okno vsak nezname
				FAppError.FAppErrorResult dr = f.ShowIncident(null, incRecord);
				// Any result other than the default one ends processing; the incident then stays
				// in history unreported.
				if (dr != default(FAppError.FAppErrorResult))
					return;     // uzivatel se rozhodl incident nereportovat

				// hledani reseni zaroven provede report incidentu
				FSolSearch f2 = new FSolSearch();
				// The search also reports the incident, so its result decides both the e-mail
				// prompt and the move to reported.
				res = f2.SearchIncidentSolution(null, incRecord);
				if (res == ReportResult.rrOk || res == ReportResult.rrReportingDisabled)
					; // ok, all is done
				else
				{
					// Nepodarilo se poslat automaticky, zeptej se na posilani mailem
					ProcessReportError(null);
				}
			}
			else
			{
				IncidentReporting ir = new IncidentReporting();
				res = ir.Report(incRecord);
			}

			// Only a confirmed report moves the incident; disabled reporting or a failed post
			// leaves it with the new incidents.
			if (res == ReportResult.rrOk)
				lis.MoveToReported(incRecord);
		}

		// informuje uzivatele, ze se nepodarilo report poslat a zepta se, zda chce poslat email
		private void ProcessReportError(IWin32Window owner)
		{
			FRepError f = new FRepError();
			// The owner may be null, as it is from Process.
			bool sendEmail = f.ShowReportError(owner, incRecord);
			if (!sendEmail)
				return;
			
			IncidentReporting ir = new IncidentReporting();
			ir.CreateEMail(owner, incRecord);
			// incident nepresouvame do Reported, protoze uzivatel mohl u posilani mailu hodit "Ne"
		}

		// ulozi incident do lokalni historie, chyby propadaji volajicimu
		private void Store(string storePath)
		{
			// CreateDirectory also builds missing parent folders; an invalid path throws to the
			// caller.
			if (!Directory.Exists(storePath))
				Directory.CreateDirectory(storePath);

			lis = new LocalIncidentStorage(storePath);
			// Stored before any dialog or report, so the incident is kept even if reporting or the
			// UI throws later.
			lis.StoreNew(incRecord);
		}

		// verejna metoda volajici ProcessReportError
		public void Temp_ShowReportError(IWin32Window owner)
		{
			ProcessReportError(owner);
		}

	}

}
