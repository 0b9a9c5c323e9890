/*
 * Database kind stored with each incident; the implicit values run from 0 to 4.
 */
namespace BRIDETOR.ERep.ErrorIncident
{
	// typ pouzite databaze
	public enum DatabaseSystem
	{
		dsNoDbSystem,
		dsMicrosoftSqlServer,
		dsMicrosoftAccess,
		dsOracle,
		dsInformix,
	}
}
