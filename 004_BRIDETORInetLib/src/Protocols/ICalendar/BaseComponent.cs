namespace BRIDETOR.InetLib.Protocols.ICalendar
{
	/// <summary>
	/// A calendar component (VEVENT, VALARM, ...) that writes itself as a BEGIN/END block.
	/// </summary>
	public abstract class BaseComponent : ICalBase
	{
		public abstract string GetContent();
	}
}
