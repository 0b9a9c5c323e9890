namespace BRIDETOR.InetLib.Protocols.ICalendar
{
	/// <summary>
	/// An organizer or attendee, written as "mailto:" with an optional CN parameter.
	/// </summary>
	public class ICalPerson
	{
		public string email;
		public string commonName;

		public ICalPerson()
		{
			email = string.Empty;
			commonName = string.Empty;
		}

		public bool IsValid {
			get { return !string.IsNullOrEmpty(email); }
		}
	}
}
