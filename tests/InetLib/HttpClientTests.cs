/*
 * Drives HttpClient against local servers that record each request, so each test checks both what
 * goes on the wire and what the client reports. A GET sends the form as the query string, while a
 * POST writes the form and then RequestData as its body. Cookies from one answer go back with the
 * next request of the same client. Status codes map to HttpClientResult values, certificate trust
 * is set per client, and an explicit proxy receives the whole URL.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using BRIDETOR.InetLib.Protocols.Http;
using BRIDETOR.Tests.Helpers;
using Xunit;

namespace BRIDETOR.Tests.InetLib
{
    // I1: HttpClient GET and POST with Url, UrlQuery and HttpForm.
    public class HttpClientTests
    {
        [Fact]
        public void Get_SendsFormAsQuery_ReadsText_AndSendsCookiesBack()
        {
            using (var server = new LocalHttpServer(r => LocalHttpServer.Text(200, "Dobrý deň", "text/plain; charset=utf-8", "Set-Cookie: sid=42; Path=/\r\n")))
            {
                var cli = new HttpClient();
                // The URL's own query old=1 is dropped: once form fields exist, the GET target is
                // the path followed by the form, giving /page?a=1&b=x=y.
                cli.Url.FromString(server.BaseUrl + "/page?old=1");
                cli.Form.AddField("a", "1");
                // The expected target shows that the value x=y goes out with its equals sign
                // unencoded.
                cli.Form.AddField("b", "x=y");

                Assert.Equal(HttpClientResult.hcrOK, cli.Read());
                Assert.Equal("Dobrý deň", cli.ResponseData);
                Assert.Equal("GET", server.Requests[0].Method);
                Assert.Equal("/page?a=1&b=x=y", server.Requests[0].Target);

                // The next request goes to the answered address, with the form cleared and the cookie kept.
                Assert.False(cli.Form.HasData);
                Assert.Equal(HttpClientResult.hcrOK, cli.Read());
                Assert.Equal("/page?a=1&b=x=y", server.Requests[1].Target);
                // Only name=value returns; the Path attribute of Set-Cookie is not echoed in the
                // Cookie header.
                Assert.Equal("sid=42", server.Requests[1].Headers["Cookie"]);
            }
        }

        [Fact]
        public void Post_WritesFormThenRequestData_AndReadsBinaryAnswer()
        {
            // /chunked gets a hand-written chunked answer: one chunk of length 3 holding bytes 4,
            // 5, 6, then the zero-length chunk that ends the body. Any other target gets the three
            // bytes 1, 2, 3 with a known length.
            using (var server = new LocalHttpServer(r => r.Target == "/chunked"
                ? Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/octet-stream\r\nTransfer-Encoding: chunked\r\nConnection: close\r\n\r\n3\r\n\u0004\u0005\u0006\r\n0\r\n\r\n")
                : LocalHttpServer.Response(200, "application/octet-stream", new byte[] { 1, 2, 3 })))
            {
                var cli = new HttpClient();
                cli.Url.FromString(server.BaseUrl + "/upload");
                cli.Method = HttpClientMethod.hrmPost;
                cli.Form.AddField("f", "1");
                cli.RequestData = Encoding.ASCII.GetBytes("RAW");
                cli.ResponseDataType = HttpResponseDataType.BinaryData;

                Assert.Equal(HttpClientResult.hcrOK, cli.Read());
                Assert.Equal("POST", server.Requests[0].Method);
                // The form and RequestData are joined with no separator: f=1 followed by RAW.
                Assert.Equal("f=1RAW", server.Requests[0].BodyText);
                // The form's content type is kept even though raw bytes follow the form.
                Assert.Equal("application/x-www-form-urlencoded", server.Requests[0].Headers["Content-Type"]);
                Assert.Equal(new byte[] { 1, 2, 3 }, cli.ResponseBinaryData);

                // An answer of unknown length is read to its end.
                cli.Url.FromString(server.BaseUrl + "/chunked");
                Assert.Equal(HttpClientResult.hcrOK, cli.Read());
                Assert.Equal(new byte[] { 4, 5, 6 }, cli.ResponseBinaryData);
            }
        }

        [Fact]
        public void AcceptAllCertificates_HoldsForItsOwnClientAlone()
        {
            string dir = Path.Combine(Path.GetTempPath(), "tls-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // A one-day self-signed certificate for localhost in a fresh temp folder; the test
            // needs openssl on the PATH.
            var cert = new ProcessStartInfo("openssl", "req -x509 -newkey rsa:2048 -nodes -keyout key.pem -out cert.pem -subj /CN=localhost -days 1")
                { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardError = true };
            // Standard error is read to its end before WaitForExit, so a full pipe cannot block
            // openssl.
            using (var p = Process.Start(cert)) { p.StandardError.ReadToEnd(); p.WaitForExit(); }
            int port = SmtpServer.FreePort();
            // openssl's test server answers every GET with a page, over TLS with a self-signed certificate.
            using (var server = Process.Start(new ProcessStartInfo("openssl", "s_server -quiet -www -cert cert.pem -key key.pem -accept 127.0.0.1:" + port)
                { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true }))
            {
                try
                {
                    SmtpServer.WaitForPort(port, "openssl s_server");
                    var trusting = new HttpClient { AcceptAllCertificates = true };
                    var careful = new HttpClient();
                    string url = "https://127.0.0.1:" + port + "/";
                    trusting.Url.FromString(url);
                    careful.Url.FromString(url);

                    Assert.Equal(HttpClientResult.hcrOK, trusting.Read());
                    // The same certificate fails here, so the flag set on the first client did not
                    // change any process-wide validation.
                    Assert.Equal(HttpClientResult.hcrSSLFailure, careful.Read());
                }
                finally
                {
                    // Killing the server in finally stops it from outliving a failed assertion.
                    server.Kill();
                }
            }
        }

        [Fact]
        public void ErrorStatuses_AreMapped_WithTheirBodyDecodedAs1250()
        {
            // The 404 answer's content type names no charset, so ResponseData matching this text
            // shows the body was decoded as code page 1250.
            byte[] body = Encoding.GetEncoding(1250).GetBytes("Čaj nenájdený");
            using (var server = new LocalHttpServer(r => r.Target == "/teapot"
                ? LocalHttpServer.Text(418, "teapot")
                : LocalHttpServer.Response(404, "text/plain", body)))
            {
                var cli = new HttpClient();
                cli.Url.FromString(server.BaseUrl + "/missing");
                Assert.Equal(HttpClientResult.hcrProtocolErrorNotFound, cli.Read());
                Assert.Equal("Čaj nenájdený", cli.ResponseData);

                cli.Url.FromString(server.BaseUrl + "/teapot");
                // 418 has no mapped result, so Read throws instead of returning a value.
                Assert.Throws<ApplicationException>(() => cli.Read());

                cli.Url.FromString("http://127.0.0.1:" + SmtpServer.FreePort() + "/");
                // Nothing listens on a freshly chosen free port, so the connection is refused.
                Assert.Equal(HttpClientResult.hcrConnectFailure, cli.Read());
            }
        }

        [Fact]
        public void ExplicitProxy_GetsTheRequestForTheWholeUrl()
        {
            using (var proxy = new LocalHttpServer(r => LocalHttpServer.Text(200, "via proxy")))
            {
                var cli = new HttpClient();
                cli.ProxyServer = "127.0.0.1";
                cli.ProxyPort = proxy.Port;
                cli.ProxyCredentials = HttpProxyCredentials.hpcNone;
                // A host under .invalid never resolves, so a successful read proves the request
                // reached only the proxy.
                cli.Url.FromString("http://terminal.invalid/status");

                // ProxyType becomes explicit from ProxyServer alone; it is never assigned.
                Assert.Equal(HttpProxyType.hptExplicitProxyServer, cli.ProxyType);
                Assert.Equal(HttpClientResult.hcrOK, cli.Read());
                Assert.Equal("via proxy", cli.ResponseData);
                // The request line carries the absolute URL, as requests through an HTTP proxy do.
                Assert.Equal("http://terminal.invalid/status", proxy.Requests[0].Target);
            }
        }
    }
}
