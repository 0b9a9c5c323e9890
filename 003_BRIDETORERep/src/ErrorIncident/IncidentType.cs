namespace BRIDETOR.ERep.ErrorIncident
{
	// typ incidentu
	public enum IncidentType
	{
		/// <summary>
		/// Starts at 1; inserting or renumbering changes the integer each type is known by.
		/// </summary>
		itNativeException = 1,	// nativni, windows only aplikace
		itManagedException = 2,	// .NET aplikace
		itOLEDBError = 3,	// chyba databaze
		itHumanMacroError = 4,	// chyba udelana uzivatelem systemu Human ve vyvojarskem nastroji
	}
}
