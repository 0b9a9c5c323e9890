/*
 * Concatenates several calendars into one text. GetContent asks each calendar for its own
 * VCALENDAR block and appends the blocks in the order AddCalendar received them, so each calendar
 * keeps its own properties and components.
 */
using System.Collections.Generic;

namespace BRIDETOR.InetLib.Protocols.ICalendar
{
    public class ICalendarStream : ICalBase
    //-----------------------------------
    {
        private List<ICalendarObject> calList;
        public ICalendarStream()
        {
            calList = new List<ICalendarObject>();
        }

        //-------------
        public void AddCalendar(ICalendarObject iCalObj)
        {
            calList.Add(iCalObj);
        }

        //-------------
        public string GetContent()
        {
            ICalData iCalData = new ICalData();
            foreach (ICalendarObject calObj in calList)
            {
                iCalData.AppendData(calObj.GetContent());
            }

            return iCalData.Data;
        }
    }
}
