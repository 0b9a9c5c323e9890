using System;
using System.Web.UI;

namespace BRIDETOR.InetLib.Notifications
{
	public class ICalEventSender : SenderBase
	{
		Protocols.ICalendar.ICalendarObject ico;
		Protocols.ICalendar.EventComponent iEvent;

		public ICalEventSender()
			:base()
		{
			ico = new Protocols.ICalendar.ICalendarObject();
			iEvent = new Protocols.ICalendar.EventComponent();
			ico.AddComponent(iEvent);
		}

		protected string Product {
			get { return ico.product; }
			set { ico.product = value; }
		}
		/// <summary>
		/// The date and time that the calendar component begins.
		/// </summary>
		public DateTime EventStart {
			get { return iEvent.dtStart; }
			set { iEvent.dtStart = value; }
		}
		/// <summary>
		/// The date and time that the calendar component ends.
		/// </summary>
		public DateTime EventEnd {
			get { return iEvent.dtEnd; }
			set { iEvent.dtEnd = value; }
		}
		public bool OnlyDate {
			get { return iEvent.onlyDate; }
			set { iEvent.onlyDate = value; }
		}

		public string Summary {
			get { return mailSender.Subject; }
			set {
				mailSender.Subject = value;
                iEvent.summary = value;
			}
		}
		/// <summary>
		/// Descriptive text for the calendar component.
		/// </summary>
		public string Description {
			get { return iEvent.description; }
			set { iEvent.description = value; }
		}
		/// <summary>
		/// The intended event venue.
		/// </summary>
		public string Location {
			get { return iEvent.location; }
			set { iEvent.location = value; }
		}

		public bool Rsvp {
			get { return iEvent.rsvp; }
			set { iEvent.rsvp = value; }
		}
		public int Sequence {
			get { return iEvent.sequence; }
			set { iEvent.sequence = value; }
		}
		public Protocols.ICalendar.EventStatus Status {
			get { return iEvent.status; }
			set { iEvent.status = value; }
		}
		public Protocols.ICalendar.EventTimeTransparency Transparency {
			get { return iEvent.transparency; }
			set { iEvent.transparency = value; }
		}

		protected void SetOrganizer(string email, string commonName) {
			iEvent.organizer = new Protocols.ICalendar.ICalPerson();
			iEvent.organizer.email = email;
			iEvent.organizer.commonName = commonName;
		}

		public void AddAtendee(string email, string commonName) {
			Protocols.ICalendar.ICalPerson calPerson = new Protocols.ICalendar.ICalPerson();
			calPerson.email = email;
			calPerson.commonName = commonName;
			iEvent.AddAttendee(calPerson);
		}

		public void AddAlarm(TimeSpan duration) {
			Protocols.ICalendar.AlarmComponent alarmComp = new Protocols.ICalendar.AlarmComponent();
			alarmComp.duration = duration;
			iEvent.AddAlarm(alarmComp);
		}

		protected override void PrepareForSending() {
			Protocols.ICalendar.ICalendarStream stream = new Protocols.ICalendar.ICalendarStream();
			stream.AddCalendar(ico);

			BRIDETOR.InetLib.Protocols.Smtp.ICalendarProvider icalProvider = new Protocols.Smtp.ICalendarProvider(stream);
			mailSender.AddAlternateView(icalProvider);
		}
	}
}
