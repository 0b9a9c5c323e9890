/*
 * Writes one SOAP method call into an XmlWriter and reads its result back from a SOAP body.
 * Parameters keep the order in which AddParameter adds them and are written in that order as
 * elements in the method's namespace. ReadSoapResponse looks for NameResponse/NameResult and
 * converts the text according to ResultType.
 */
using System.Collections.Generic;

using System.Xml;

namespace BRIDETOR.InetLib.Protocols.Soap
{
    /// <summary>
    /// Describes one web method: its name and namespace, its parameters and the type of its result.
    /// The request is the method element with one child per parameter; the answer is read from
    /// &lt;Name&gt;Response/&lt;Name&gt;Result.
    /// </summary>
    public class SoapMethod
    {
        private string name;
        private string nameSpace;
        private List<SoapValue> parameters;
        private SoapValueType resultType;

        public SoapMethod()
        {
            parameters = new List<SoapValue>();
            // Clear has to run after the list exists because it empties it; a new method starts
            // with an empty name and namespace and a void result.
            Clear();
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Namespace
        {
            get { return nameSpace; }
            set { nameSpace = value; }
        }

        public SoapValueType ResultType
        {
            get { return resultType; }
            set { resultType = value; }
        }

        //-------------
        public void Clear()
        {
            name = string.Empty;
            nameSpace = string.Empty;
            parameters.Clear();
            resultType = SoapValueType.svtVoid;
        }

        public void AddParameter(string paramName, SoapValueType type, object value)
        {
            SoapValue sv = new SoapValue();
            sv.Name = paramName;
            sv.Type = type;
            sv.Value = value;
            parameters.Add(sv);
        }

        //-------------
        public void WriteSoapRequest(XmlWriter w)
        {
            w.WriteStartElement(name, nameSpace);
            foreach (SoapValue sv in parameters)
            {
                // Each value is turned into text by its own ToSoapString; parameters that share a
                // name are all written.
                w.WriteElementString(sv.Name, nameSpace, sv.ToSoapString());
            }
            w.WriteEndElement();
        }

        public SoapValue ReadSoapResponse(XmlNode soapBodyNode)
        {
            SoapValue result = new SoapValue();
            result.Name = name + "Result";
            result.Type = resultType;

            foreach (XmlNode respNode in soapBodyNode.ChildNodes)
            {
                // Matching uses LocalName, so any prefix is ignored: for Name "Add", both
                // soap:AddResponse and AddResponse match, and their child AddResult is the result.
                if (respNode.NodeType != XmlNodeType.Element || respNode.LocalName != name + "Response")
                {
                    continue;
                }
                foreach (XmlNode resNode in respNode.ChildNodes)
                {
                    if (resNode.NodeType == XmlNodeType.Element && resNode.LocalName == result.Name)
                    {
                        // For a void method the element only confirms the answer, and its text is
                        // not parsed.
                        if (resultType != SoapValueType.svtVoid)
                        {
                            result.FromSoapString(resNode.InnerText);
                        }
                        return result;
                    }
                }
            }

            // Reached when no response element holds a Result child; a void method then returns
            // the empty result, and any other type throws.
            if (resultType != SoapValueType.svtVoid)
            {
                throw new DynamicSoapException(DynamicSoapException.SoapClientError.sceExpectingResultButVoidReturned);
            }

            return result;
        }
    }
}
