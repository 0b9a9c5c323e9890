using System;

namespace BRIDETOR.InetLib.Protocols.ICalendar
{
	/// <summary>
	/// A display reminder that triggers the given duration before the event starts.
	/// </summary>
	public class AlarmComponent : BaseComponent
	{
		public TimeSpan duration;

		public override string GetContent() {
			ICalData objData = new ICalData();

			objData.DefineObjectBegin("VALARM");
			objData.AddProperty("TRIGGER", ICalData.FormatDuration(this.duration, true));
			objData.AddProperty("ACTION", "DISPLAY");
			objData.AddProperty("DESCRIPTION", "Reminder");
			objData.DefineObjectEnd("VALARM");
			return objData.Data;
		}
	}
}
