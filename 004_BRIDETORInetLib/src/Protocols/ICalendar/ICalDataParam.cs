/*
 * Holds a single name=value parameter. Both parts start empty, so a new instance renders as "=",
 * while name "ROLE" and value "CHAIR" render as "ROLE=CHAIR".
 */
namespace BRIDETOR.InetLib.Protocols.ICalendar
{
    internal class ICalDataParam
    //---------------------------
    {
        public string name;
        public string value;

        //-------------
        public ICalDataParam()
        {
            name = string.Empty;
            value = string.Empty;
        }

        //-------------
        public override string ToString()
        {
            return string.Format("{0}={1}", name, value);
        }
    }
}
