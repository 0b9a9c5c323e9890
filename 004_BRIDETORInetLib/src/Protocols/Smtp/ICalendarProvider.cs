/*
 * Wraps the text of an ICalendarStream as a "text/calendar; method=REQUEST" alternate view, so the
 * mail carries a calendar request; the charset is the encoding's web name (for example utf-8), and
 * the body is quoted-printable encoded.
 */
using System.Net.Mail;
using System.Net.Mime;
using System.Text;
using BRIDETOR.InetLib.Protocols.ICalendar;

namespace BRIDETOR.InetLib.Protocols.Smtp
{
	/// <summary>
	/// Create calendar invitation part as an alternative view
	/// </summary>
	public class ICalendarProvider : IAlternateViewProvider
	{
		ICalendarStream calendarStream;

		public ICalendarProvider(ICalendarStream stream)
		{
			calendarStream = stream;
		}

		public AlternateView GetAlternateView(Encoding enc)
		{
			ContentType contentType = new ContentType("text/calendar; method=REQUEST");
			contentType.CharSet = enc.WebName;
			AlternateView alterView = AlternateView.CreateAlternateViewFromString(calendarStream.GetContent(), contentType);
			alterView.TransferEncoding = TransferEncoding.QuotedPrintable;
			return alterView;
		}
	}
}
