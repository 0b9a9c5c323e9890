/*
 * Calls a SOAP 1.2 operation over HTTP without generated proxies. The caller sets the protocol,
 * host and service path and fills in Method. Invoke then wraps the method's request in a SOAP
 * envelope, POSTs it with an HttpClient, and either parses the response Body into Result through
 * the method or turns the outcome into a DynamicSoapException. A SOAP fault arrives as HTTP 500
 * and is read into a SoapFault, and any other non-OK outcome is thrown with its HTTP client
 * result.
 */
using System;
using System.Text;

using System.Xml;

using System.IO;

using BRIDETOR.InetLib.Protocols.Http;

namespace BRIDETOR.InetLib.Protocols.Soap
{
    public class DynamicSoapCaller
    {
        private HttpClient client;

        /// <summary>
        /// Used as the URL scheme, for example "https".
        /// </summary>
        private string protocol;
        private string host;
        private string service;
        private SoapMethod method;
        /// <summary>
        /// Passed to the HttpClient on each Invoke.
        /// </summary>
        private bool acceptAllCertificates;
        
        private SoapValue result;

        public string Protocol
        {
            get { return protocol; }
            set { protocol = value; }
        }

        public string Host
        {
            get { return host; }
            set { host = value; }
        }

        public string Service
        {
            get { return service; }
            set { service = value; }
        }

        /// <summary>
        /// A read-only reference: callers configure this one SoapMethod instance in place, and
        /// Clear resets it rather than replacing it.
        /// </summary>
        public SoapMethod Method
        {
            get { return method; }
        }

        public bool AcceptAllCertificates
        {
            get { return acceptAllCertificates; }
            set { acceptAllCertificates = value; }
        }

        public SoapValue Result
        {
            get { return result; }
        }

        public DynamicSoapCaller()
        {
            method = new SoapMethod();
        }

        /// <summary>
        /// Protocol and AcceptAllCertificates are left as they were set.
        /// </summary>
        public void Clear()
        {
            host = string.Empty;
            service = string.Empty;
            Method.Clear();
            result = null;
        }

        public void Invoke()
        {
            // A new client is made per call, so no client state carries over between invocations.
            client = new HttpClient();
            client.Url.Scheme = protocol;
            client.Url.Host = host;
            client.Url.Path = service;
            client.AcceptAllCertificates = acceptAllCertificates;

            client.Method = HttpClientMethod.hrmPost;
            client.ContentType = new System.Net.Mime.ContentType("application/soap+xml; charset=utf-8");
            client.RequestData = CreateSoapRequest();

            // Result is not reset here, so if this call throws, Result still holds the previous
            // call's value.
            HttpClientResult hcr = client.Read();
            switch (hcr)
            {
                // Processing response
                case HttpClientResult.hcrOK:
                    ProcessSoapResponse(client.ResponseData);
                    break;

                // Processing fault
                case HttpClientResult.hcrProtocolErrorInternalServerError:
                    ProcessSoapFault(client.ResponseData);
                    break;

                default:
                    // Any other outcome, including other HTTP errors, is raised with its
                    // HttpClientResult.
                    throw new DynamicSoapException(hcr);
            }


        }

        //-------------
        private void ProcessSoapResponse(string response)
        {
            XmlNode soapBodyNode = GetSoapBody(response);
            if (soapBodyNode == null)
            {
                throw new ApplicationException("Missing SOAP body in HTTP response.");
            }

            result = method.ReadSoapResponse(soapBodyNode);
        }

        private void ProcessSoapFault(string response)
        {
            XmlNode soapBodyNode = GetSoapBody(response);
            if (soapBodyNode == null)
            {
                // A 500 response without a readable Body is reported as an HTTP error rather than
                // as a SOAP fault.
                throw new DynamicSoapException(HttpClientResult.hcrProtocolErrorInternalServerError);
            }

            SoapFault sf = new SoapFault();
            sf.ReadSoapFault(soapBodyNode);

            // A fault always ends in an exception and leaves Result untouched.
            throw new DynamicSoapException(sf);
        }

        //-------------
        private byte[] CreateSoapRequest()
        {
            MemoryStream m = new MemoryStream();

            XmlWriterSettings xws = new XmlWriterSettings();
            xws.Encoding = Encoding.UTF8;
            xws.Indent = true;

            // Writes indented UTF-8 output into the memory stream.
            XmlWriter w = XmlWriter.Create(m, xws);

            // Envelope
            w.WriteStartDocument();
            // The envelope is bound to the SOAP 1.2 namespace under the soap12 prefix, matching
            // the application/soap+xml content type. The xsi and xsd prefixes are declared here
            // for use in the method's parameters.
            w.WriteStartElement("soap12", "Envelope", "http://www.w3.org/2003/05/soap-envelope");
            w.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
            w.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");

            // A null namespace makes the writer look up the soap12 prefix already in scope, so
            // Body lands in the envelope namespace.
            w.WriteStartElement("soap12", "Body", null);
            method.WriteSoapRequest(w);
            w.WriteEndElement();

            w.WriteEndElement();
            w.WriteEndDocument();

            // The writer buffers its output, so it must be flushed and closed before the stream
            // holds the whole document. Closing it leaves the MemoryStream open by default.
            w.Flush();
            w.Close();

            // Rewinds so that everything written, from byte 0 up to Length, is read back.
            m.Seek(0, SeekOrigin.Begin);
            BinaryReader b = new BinaryReader(m);

            return b.ReadBytes((int)m.Length);
        }

        private XmlNode GetSoapBody(string response)
        {
            XmlDocument soapResponseDoc = new XmlDocument();
            // With no resolver, external DTDs or entities in the response are not fetched.
            soapResponseDoc.XmlResolver = null;

            try
            {
                soapResponseDoc.LoadXml(response);

                // Elements match by local name only, so any prefix or namespace works; the first
                // Body under the first Envelope is returned.
                foreach (XmlNode soapDocNode in soapResponseDoc.ChildNodes)
                {
                    if (soapDocNode.NodeType == XmlNodeType.Element && (soapDocNode as XmlElement).LocalName == "Envelope")
                    {
                        foreach (XmlNode soapBodyNode in soapDocNode.ChildNodes)
                        {
                            if (soapBodyNode.NodeType == XmlNodeType.Element && (soapBodyNode as XmlElement).LocalName == "Body")
                            {
                                return soapBodyNode;
                            }
                        }
                    }
                }
            }
            catch 
            {
                // Malformed XML is treated the same as a missing Body.
                return null;
            }

            return null;
        }
    }
}
