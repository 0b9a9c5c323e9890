using System;
using System.Globalization;
using System.Threading;
using BRIDETOR.InetLib.Protocols.Http;
using BRIDETOR.InetLib.Protocols.Soap;
using BRIDETOR.Tests.Helpers;
using Xunit;

namespace BRIDETOR.Tests.InetLib
{
    // I5: DynamicSoapCaller against a SOAP 1.2 service on 127.0.0.1.
    public class SoapTests
    {
        private const string Env = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\"><soap:Body>{0}</soap:Body></soap:Envelope>";

        private static byte[] Answer(LocalHttpServer.Request r)
        {
            switch (r.Target)
            {
                case "/ok.asmx":
                    return LocalHttpServer.Text(200, string.Format(Env, "<GetNameResponse xmlns=\"urn:att\"><GetNameResult>Jana Nováková</GetNameResult></GetNameResponse>"), "application/soap+xml; charset=utf-8");
                case "/void.asmx":
                    return LocalHttpServer.Text(200, string.Format(Env, "<GetNameResponse xmlns=\"urn:att\"/>"), "application/soap+xml; charset=utf-8");
                case "/fault.asmx":
                    return LocalHttpServer.Text(500, string.Format(Env, "<soap:Fault><soap:Code><soap:Value>soap:Receiver</soap:Value></soap:Code><soap:Reason><soap:Text xml:lang=\"en\">Database down</soap:Text></soap:Reason></soap:Fault>"), "application/soap+xml; charset=utf-8");
                default:
                    return LocalHttpServer.Text(404, "no such service");
            }
        }

        private static DynamicSoapCaller Caller(LocalHttpServer server, string service)
        {
            var caller = new DynamicSoapCaller();
            caller.Clear();
            caller.Protocol = "http";
            caller.Host = "127.0.0.1:" + server.Port;
            caller.Service = service;
            caller.Method.Name = "GetName";
            caller.Method.Namespace = "urn:att";
            caller.Method.ResultType = SoapValueType.svtString;
            caller.Method.AddParameter("id", SoapValueType.svtInt, 42);
            return caller;
        }

        [Fact]
        public void Invoke_PostsTheMethodAndReadsItsResult()
        {
            using (var server = new LocalHttpServer(Answer))
            {
                var caller = Caller(server, "/ok.asmx");
                caller.Method.AddParameter("from", SoapValueType.svtDateTime, new DateTime(2026, 12, 13, 8, 0, 0));
                CultureInfo culture = Thread.CurrentThread.CurrentCulture;
                // A culture with another calendar writes the date as SOAP reads it all the same.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("th-TH");
                try { caller.Invoke(); }
                finally { Thread.CurrentThread.CurrentCulture = culture; }

                Assert.Equal("Jana Nováková", caller.Result.Value);
                var req = server.Requests[0];
                Assert.Equal("POST", req.Method);
                Assert.Equal("application/soap+xml; charset=utf-8", req.Headers["Content-Type"]);
                Assert.Contains("<soap12:Envelope", req.BodyText);
                Assert.Matches("<soap12:Body>\\s*<GetName xmlns=\"urn:att\">\\s*<id>42</id>\\s*<from>2026-12-13T08:00:00</from>\\s*</GetName>\\s*</soap12:Body>", req.BodyText);
            }
        }

        [Fact]
        public void Invoke_FaultHttpErrorAndMissingResult_GiveTheirExceptions()
        {
            using (var server = new LocalHttpServer(Answer))
            {
                var fault = Assert.Throws<DynamicSoapException>(() => Caller(server, "/fault.asmx").Invoke());
                Assert.Equal(DynamicSoapException.SoapErrorCategory.SoapServerError, fault.ErrorCategory);
                Assert.Equal(SoapFault.SoapFaultCode.sfReceiver, fault.ServerError.Code);
                Assert.Equal("Database down", fault.ServerError.Reason);

                var http = Assert.Throws<DynamicSoapException>(() => Caller(server, "/missing.asmx").Invoke());
                Assert.Equal(DynamicSoapException.SoapErrorCategory.SoapHttpError, http.ErrorCategory);
                Assert.Equal(HttpClientResult.hcrProtocolErrorNotFound, http.HttpResult);

                var none = Assert.Throws<DynamicSoapException>(() => Caller(server, "/void.asmx").Invoke());
                Assert.Equal(DynamicSoapException.SoapErrorCategory.SoapClientError, none.ErrorCategory);
                Assert.Equal(DynamicSoapException.SoapClientError.sceExpectingResultButVoidReturned, none.ClientError);
            }
        }
    }
}
