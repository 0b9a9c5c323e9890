/*
 * Builds one VCALENDAR block. GetContent opens the object, writes VERSION 2.0, PRODID and METHOD,
 * hands each added component to ICalData in the order added, and closes the object. Content is
 * built fresh on each call from the current fields, so components added later appear in the next
 * result.
 */
using System.Collections.Generic;


namespace BRIDETOR.InetLib.Protocols.ICalendar
{
    public class ICalendarObject : ICalBase
    //----------------------------------
    {
        public enum Method
        {
            mRequest
        }

        //-------------
        public string product;
        private Method method;
        private List<BaseComponent> componentList;

        //-------------
        public ICalendarObject()  { 
            product = "BRIDETOR InetLib";
            // The method is set here and no member shown changes it, so METHOD is "REQUEST".
            method = Method.mRequest;

            componentList = new List<BaseComponent>();
        }

        //-------------
        public void AddComponent(BaseComponent comp) { 
            componentList.Add(comp);
        }

        //==================
        // helper functions
        //------------------
        public string GetMethodStr()
        {
            switch (method)
            {
                case Method.mRequest:        return "REQUEST";
            }

            // Any method value not in the switch yields an empty METHOD value.
            return "";
        }

        //-------------
        public string  GetContent() {
            ICalData iCalData = new ICalData();

            iCalData.DefineObjectBegin("VCALENDAR");
            SaveBody(iCalData);
            iCalData.DefineObjectEnd("VCALENDAR");

            return iCalData.Data;
        }

        //====================
        // Saving to iCalData
        //--------------------
        private void SaveBody(ICalData objData)
        {
            SaveProperties(objData);
            SaveComponents(objData);
        }

        //-------------
        private void SaveProperties(ICalData objData)
        {
            objData.AddProperty("VERSION", "2.0");
            objData.AddProperty("PRODID", product);
            objData.AddProperty("METHOD", GetMethodStr());
        }

        //-------------
        private void SaveComponents(ICalData objData)
        {
            foreach (BaseComponent comp in componentList)
            {
                objData.AddComponent(comp);
            }
        }
    }
}
