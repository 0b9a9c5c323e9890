/*
 * A named, typed value passed to or from a SOAP call. ToSoapString turns the value into element
 * text for requests, and FromSoapString parses response text back. The two methods cover different
 * sets of types, and a type either one doesn't list throws ApplicationException. ToString gives a
 * short form for messages.
 */
using System;
using System.Globalization;


namespace BRIDETOR.InetLib.Protocols.Soap
{
    public class SoapValue
    {
        private string name;
        private SoapValueType type;
        /// <summary>
        /// The runtime type must match Type because the conversions cast directly, for example
        /// DateTime for svtDateTime and byte[] for svtBase64Binary.
        /// </summary>
        private object val;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public SoapValueType Type
        {
            get { return type; }
            set { type = value; }
        }

        public object Value
        {
            get { return val; }
            set { val = value; }
        }

        public string ToSoapString()
        {
            switch (type)
            {
                case SoapValueType.svtByte:
                case SoapValueType.svtInt:
                case SoapValueType.svtString:
                    // These types rely on the value's own ToString.
                    return val.ToString();

                case SoapValueType.svtDateTime:
                    // Always writes local time with no offset or fraction, e.g.
                    // 2020-03-05T14:07:09, in the Gregorian calendar whatever the current culture.
                    return ((DateTime)val).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);

                case SoapValueType.svtBase64Binary:
                    // Example: bytes 1, 2, 3 give "AQID".
                    return Convert.ToBase64String((byte[])val);
            }

            throw new ApplicationException(string.Format("Not supported type={0} with value of type={1}", type.ToString(), val.GetType().ToString()));
        }

        public void FromSoapString(string sVal)
        {
            // The value is cleared first, so it is null after a throw for an unsupported type.
            val = null;

            switch (type)
            {
                case SoapValueType.svtBoolean:
                    // Only the exact lower-case "true" gives true; "True", "1" or null give false.
                    if (sVal == "true")
                    {
                        val = true;
                    }
                    else
                    {
                        val = false;
                    }
                    break;

                case SoapValueType.svtString:
                    val = sVal;
                    break;

                default:
                    throw new ApplicationException(string.Format("Not supported result type={0} value={1}", type.ToString(), sVal));
            }
        }

        public override string ToString()
        {
            string sVal;
            if (val == null)
            {
                sVal = "NULL";
            }
            else
            {
                const int MAX_LEN = 20;
                sVal = val.ToString();
                // Longer texts are cut to their first 20 characters, and a null value prints as
                // "NULL", as in "Id=NULL".
                if (sVal.Length > MAX_LEN)
                {
                    sVal = sVal.Substring(0, MAX_LEN);
                }
            }

            return string.Format("{0}={1}", name, sVal);
        }
    }
}
