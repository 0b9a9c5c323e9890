/*
 * Holds one calendar event as public fields plus private attendee and alarm lists, and renders it
 * as a VEVENT block through ICalData. GetContent opens the block, writes the properties in a fixed
 * order, appends each alarm's own content, then closes the block. Empty text fields are still
 * written with empty values, while an undefined status or a missing or invalid organizer is left
 * out.
 */
using System;
using System.Collections.Generic;

namespace BRIDETOR.InetLib.Protocols.ICalendar
{
	public class EventComponent: BaseComponent
	{
		public DateTime dtStart;
		public DateTime dtEnd;
		public bool onlyDate;

		public string summary;
		public string description;
		public string location;
		public ICalPerson organizer;

		List<ICalPerson> attendeeList;
		/// <summary>
		/// A single flag that applies to every attendee. Each ATTENDEE line gets RSVP=TRUE or
		/// RSVP=FALSE from it.
		/// </summary>
		public bool rsvp;

		public int sequence;
		public EventStatus status;
		public EventTimeTransparency transparency;

		List<AlarmComponent> alarmList;

		/// <summary>
		/// The defaults give no STATUS line (esUndefined), TRANSP:OPAQUE, SEQUENCE:0 and RSVP
		/// requested. dtStart and dtEnd stay at DateTime's default value unless they are set.
		/// </summary>
		public EventComponent()
		{
			onlyDate = false;
			summary = string.Empty;
			description = string.Empty;
			location = string.Empty;
			rsvp = true;
			sequence = 0;
			status = EventStatus.esUndefined;
			transparency = EventTimeTransparency.ettOpaque;

			attendeeList = new List<ICalPerson>();
			alarmList = new List<AlarmComponent>();
		}

		public void AddAttendee(ICalPerson attendee) {
			attendeeList.Add(attendee);
		}
		public void AddAlarm(AlarmComponent alarm)
		{
			alarmList.Add(alarm);
		}

		/// <summary>
		/// Alarms are written before END:VEVENT, so they are nested inside the event block.
		/// </summary>
		public override string GetContent() {
			ICalData objData = new ICalData();

			objData.DefineObjectBegin("VEVENT");

			SaveBody(objData);

			objData.DefineObjectEnd("VEVENT");
			return objData.Data;
		}
		
		private void SaveBody(ICalData objData) {
			SaveProperties(objData);
			SaveAlarms(objData);
		}

		private void SaveProperties(ICalData objData) {
			// DTSTAMP and CREATED use the current UTC time with a Z suffix. The utc flag only adds
			// the Z and does no conversion, which is why UtcNow is passed.
			objData.AddProperty("DTSTAMP", DateTime.UtcNow, true);
			// The UID has the form yyyyMMddTHHmmss@<new guid> from local time, so every GetContent
			// call gives the event a new UID.
			string uid = string.Format("{0}@{1}", ICalData.FormatDateTime(DateTime.Now, false), Guid.NewGuid());
			objData.AddProperty("UID", uid);

			// The date and time that the calendar component began.
			SaveDateTimeValue(objData, "DTSTART", this.dtStart, this.onlyDate);
			// The date and time that the calendar component ends.
			SaveDateTimeValue(objData, "DTEND", this.dtEnd, this.onlyDate);

			objData.AddProperty("CLASS", "PUBLIC");
			// The date and time that a resource was created.
			objData.AddProperty("CREATED", DateTime.UtcNow, true);
			// Descriptive text for the calendar component.
			objData.AddProperty("DESCRIPTION", ICalData.FormatText(this.description));
			// The intended venue of the calendar component.
			objData.AddProperty("LOCATION", ICalData.FormatText(this.location));
			// The organizer and owner of the calendar component.
			ICalDPList cDPList = new ICalDPList();
			// The organizer gets a fresh, empty parameter list, so only a CN parameter can appear
			// on its line.
			SavePersonValue(objData, "ORGANIZER", this.organizer, cDPList);

			// 5-normal
			objData.AddProperty("PRIORITY", "5");
			objData.AddProperty("SEQUENCE", this.sequence.ToString());

			string strStatus = string.Empty;
			// Only these three values produce a STATUS line, and esUndefined is omitted.
			switch (status) {
				case EventStatus.esTentative:
					strStatus = "TENTATIVE";
					break;
				case EventStatus.esConfirmed:
					strStatus = "CONFIRMED";
					break;
				case EventStatus.esCancelled:
					strStatus = "CANCELLED";
					break;
			}
			if (strStatus != string.Empty) {
				objData.AddProperty("STATUS", strStatus);
			}

			objData.AddProperty("SUMMARY", ICalData.FormatText(this.summary));
			
			string transpStatus = string.Empty;
			// Any value other than ettTransparent, including undefined ones, is written as OPAQUE.
			switch (transparency) {
				case EventTimeTransparency.ettTransparent:
					transpStatus = "TRANSPARENT";
					break;
				case EventTimeTransparency.ettOpaque:
				default:
					transpStatus = "OPAQUE";
					break;
			}
			objData.AddProperty("TRANSP", transpStatus);

			foreach (var att in this.attendeeList) {
				// A new list is made for each attendee because SavePersonValue adds CN to the list
				// it receives. Reusing one list would carry earlier attendees' names into later
				// lines.
				cDPList = new ICalDPList();
				cDPList.Add("RSVP", this.rsvp ? "TRUE" : "FALSE");
				SavePersonValue(objData, "ATTENDEE", att, cDPList);
			}
		}

		/// <summary>
		/// The line has the form name, then the parameter list text, then a colon and mailto: with
		/// the email. Persons that are null or fail IsValid are skipped silently.
		/// </summary>
		private static void SavePersonValue(ICalData objData, string propName, ICalPerson person, ICalDPList dpList) {
			if (person == null || !person.IsValid)
				return;

			if (!string.IsNullOrEmpty(person.commonName)) {
				dpList.Add("CN", person.commonName);
			}

			objData.AddProperty(propName, string.Format("mailto:{0}", person.email), dpList);
		}

		/// <summary>
		/// Without onlyDate, the value is written as yyyyMMddTHHmmss with no Z, taken as it stands.
		/// With onlyDate, it becomes VALUE=DATE with only yyyyMMdd, and the time part is dropped.
		/// </summary>
		private static void SaveDateTimeValue(ICalData objData, string propName, DateTime dtVal, bool onlyDate) {
			if (!onlyDate) {
				objData.AddProperty(propName, dtVal, false);
				return;
			}
			ICalDPList dpList = new ICalDPList();
			dpList.Add("VALUE", "DATE");
			objData.AddProperty(propName, ICalData.FormatDate(dtVal), dpList);
		}

		/// <summary>
		/// Each alarm contributes its own complete text through its GetContent, which is appended
		/// without any folding.
		/// </summary>
		private void SaveAlarms(ICalData objData) {
			foreach (var alarm in alarmList) {
				objData.AddComponent(alarm);
			}
		}

	}
}
