/*
 * Internal contract for calendar parts that render themselves as iCalendar text.
 */
namespace BRIDETOR.InetLib.Protocols.ICalendar
{
	internal interface ICalBase
	{
		string GetContent();
	}
}
