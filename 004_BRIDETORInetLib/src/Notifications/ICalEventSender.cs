/*
 * Sends an event invitation by mail. The class owns one calendar object that holds one event, and
 * its public properties read and write that event's fields. When preparing to send, it wraps the
 * calendar in a stream and provider and attaches them to the base class's mail sender as an
 * alternate view. Summary is the one property that writes to both the mail subject and the event.
 */
using System;
using BRIDETOR.InetLib.Protocols.ICalendar;
using BRIDETOR.InetLib.Protocols.Smtp;

namespace BRIDETOR.InetLib.Notifications
{
	public class ICalEventSender : SenderBase
	{
		ICalendarObject ico;
		EventComponent iEvent;

		public ICalEventSender()
			:base()
		{
			ico = new ICalendarObject();
			iEvent = new EventComponent();
			// The event is added to the calendar only here. Later property calls change this same
			// instance, so the new values show up in any content built from it afterwards.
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
			// The getter reads the mail subject, not the event summary, so a subject changed
			// directly on mailSender makes the two differ.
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
		public EventStatus Status {
			get { return iEvent.status; }
			set { iEvent.status = value; }
		}
		public EventTimeTransparency Transparency {
			get { return iEvent.transparency; }
			set { iEvent.transparency = value; }
		}

		/// <summary>
		/// This replaces any earlier organizer. The organizer starts out null, so no ORGANIZER line
		/// is written unless this is called with a person that passes IsValid.
		/// </summary>
		protected void SetOrganizer(string email, string commonName) {
			iEvent.organizer = new ICalPerson();
			iEvent.organizer.email = email;
			iEvent.organizer.commonName = commonName;
		}

		/// <summary>
		/// Attendees build up in the event's list with no check for duplicates. Each one is written
		/// with the single shared Rsvp flag.
		/// </summary>
		public void AddAtendee(string email, string commonName) {
			ICalPerson calPerson = new ICalPerson();
			calPerson.email = email;
			calPerson.commonName = commonName;
			iEvent.AddAttendee(calPerson);
		}

		/// <summary>
		/// Only the duration is set here. The alarm's content is appended inside the VEVENT after
		/// the event's properties.
		/// </summary>
		public void AddAlarm(TimeSpan duration) {
			AlarmComponent alarmComp = new AlarmComponent();
			alarmComp.duration = duration;
			iEvent.AddAlarm(alarmComp);
		}

		/// <summary>
		/// Builds a new stream around the shared calendar object and adds it to the mail sender as
		/// an alternate view.
		/// </summary>
		protected override void PrepareForSending() {
			ICalendarStream stream = new ICalendarStream();
			stream.AddCalendar(ico);

			ICalendarProvider icalProvider = new ICalendarProvider(stream);
			mailSender.AddAlternateView(icalProvider);
		}
	}
}
