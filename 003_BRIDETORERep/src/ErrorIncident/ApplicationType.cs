/*
 * Application kinds, written to incident XML as their integer value and named by
 * IncAppInfo.GetAppName.
 */
namespace BRIDETOR.ERep.ErrorIncident
{
	// typ aplikace
	public enum ApplicationType
	{
		atHuman = 1,
		atEHuman = 2,
		atServiceDesk = 3,
		atBiometricCom = 4,
	}
}
