/*
 * Event status and time-transparency choices, written by EventComponent as its STATUS and TRANSP
 * lines.
 */
namespace BRIDETOR.InetLib.Protocols.ICalendar
{
	public enum EventStatus {
		esUndefined,
		esTentative,
		esConfirmed,
		esCancelled
	}

	public enum EventTimeTransparency {
		ettOpaque,
		ettTransparent
	}
}
