/*
 * Reads a SOAP 1.2 fault from a response Body into a code and a reason text. ReadSoapFault finds
 * Fault elements directly under the Body and passes their Code and Reason children to the two
 * setters. Elements are matched by local name only, so any prefix works.
 */
using System;

using System.Xml;

namespace BRIDETOR.InetLib.Protocols.Soap
{
    public class SoapFault
    {
        public enum SoapFaultCode
        {
            sfSender,
            sfReceiver
        }

        /// <summary>
        /// Starts as sfSender, the first enum value, and keeps that value when no Value element
        /// says otherwise.
        /// </summary>
        private SoapFaultCode code;
        /// <summary>
        /// Stays null when the fault has no Reason Text element.
        /// </summary>
        private string reason;

        public SoapFaultCode Code   { get { return code; } }
        public string        Reason { get { return reason; } }

        //-------------
        public void ReadSoapFault(XmlNode soapBodyNode)
        {
            foreach (XmlNode faultNode in soapBodyNode.ChildNodes)
            {
                if (faultNode.NodeType == XmlNodeType.Element && (faultNode as XmlElement).LocalName == "Fault")
                {
                    foreach (XmlNode fe in faultNode.ChildNodes)
                    {
                        // Other children of Fault, such as Detail, are ignored.
                        if (fe.NodeType == XmlNodeType.Element)
                        {
                            switch ((fe as XmlElement).LocalName)
                            {
                                case "Code":    SetCodeFromSoap(fe);    break;
                                case "Reason":  SetReasonFromSoap(fe);  break;
                            }
                        }
                    }
                }
            }
        }

        //-------------
        private void SetCodeFromSoap(XmlNode codeNode)
        {
            // Enumerating an XmlNode walks only its direct children, so a Value nested inside a
            // Subcode is not read.
            foreach (XmlNode x in codeNode)
            {
                if (x.NodeType == XmlNodeType.Element && (x as XmlElement).LocalName == "Value")
                {
                    // This is a substring test on the raw markup, so "soap12:Receiver" and plain
                    // "Receiver" both match. The Receiver test runs second and wins if both words
                    // appear.
                    if (x.InnerXml.Contains("Sender"))
                    {
                        code = SoapFaultCode.sfSender;
                    }
                    if (x.InnerXml.Contains("Receiver"))
                    {
                        code = SoapFaultCode.sfReceiver;
                    }
                }
            }
        }

        //-------------
        private void SetReasonFromSoap(XmlNode reasonNode)
        {
            foreach (XmlNode x in reasonNode)
            {
                if (x.NodeType == XmlNodeType.Element && (x as XmlElement).LocalName == "Text")
                {
                    // When there are several Text elements, the last one wins; InnerText gives the
                    // text with its entities decoded.
                    reason = x.InnerText;
                }
            }
        }

        //-------------
        public override string ToString()
        {
            // Example output: "Code: sfReceiver Reason: Server was unable to process request".
            return string.Format("Code: {0} Reason: {1}", code.ToString(), reason);
        }
    }
}
