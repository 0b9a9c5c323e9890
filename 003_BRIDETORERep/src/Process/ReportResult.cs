/*
 * Outcome of reporting; only rrOk moves the incident to reported storage.
 */
namespace BRIDETOR.ERep.Process
{
	// vysledek reportovani udalosti
	public enum ReportResult
	{
		rrOk,
		rrReportingDisabled,
		rrErrorPosting,
		rrInvalidResponse,
	}
}
