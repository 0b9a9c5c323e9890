/*
 * Serves HTTP/1.1 on a loopback port chosen by the OS. One background thread handles the
 * connections one after another. Each request is parsed into a Request, added to Requests and
 * passed to the handler. The handler's bytes are written back as the whole response before the
 * connection closes. Dispose stops the listener, which ends the accept loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace BRIDETOR.Tests.Helpers
{
    /// <summary>
    /// A one-connection-at-a-time HTTP server on 127.0.0.1 that records each request and answers
    /// with what the test's handler returns; it also stands for an explicit proxy.
    /// </summary>
    public class LocalHttpServer : IDisposable
    {
        public class Request
        {
            public string Method;
            public string Target;
            public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            /// <summary>
            /// Stays empty when a request has no Content-Length header.
            /// </summary>
            public byte[] Body = new byte[0];
            public string BodyText { get { return Encoding.UTF8.GetString(Body); } }
        }

        private readonly TcpListener listener;
        private readonly Func<Request, byte[]> handler;
        /// <summary>
        /// Added to by the server thread under a lock on the list.
        /// </summary>
        public readonly List<Request> Requests = new List<Request>();
        public int Port { get; private set; }

        public LocalHttpServer(Func<Request, byte[]> handler)
        {
            this.handler = handler;
            // Port 0 lets the OS pick a free port, and the chosen one is read back after Start.
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }

        /// <summary>
        /// extraHeaders goes in just before the blank line, so each header in it must end with
        /// CRLF. A 5-byte body gives "Content-Length: 5".
        /// </summary>
        public static byte[] Response(int status, string contentType, byte[] body, string extraHeaders = "")
        {
            string head = string.Format("HTTP/1.1 {0} X\r\nContent-Type: {1}\r\nContent-Length: {2}\r\nConnection: close\r\n{3}\r\n",
                status, contentType, body.Length, extraHeaders);
            byte[] h = Encoding.ASCII.GetBytes(head);
            byte[] all = new byte[h.Length + body.Length];
            h.CopyTo(all, 0);
            body.CopyTo(all, h.Length);
            return all;
        }

        public static byte[] Text(int status, string body, string contentType = "text/plain; charset=utf-8", string extraHeaders = "")
        {
            return Response(status, contentType, Encoding.UTF8.GetBytes(body), extraHeaders);
        }

        private void Serve()
        {
            while (true)
            {
                TcpClient client;
                // AcceptTcpClient throws once Dispose stops the listener, and that ends the loop.
                try { client = listener.AcceptTcpClient(); }
                catch { return; }
                using (client)
                {
                    // A failing request or handler only drops that connection, and serving goes
                    // on.
                    try { Handle(client.GetStream()); }
                    catch { }
                }
            }
        }

        private void Handle(NetworkStream stream)
        {
            MemoryStream head = new MemoryStream();
            // Reads the head one byte at a time, so no body bytes are taken before Content-Length
            // is known. If the client closes first, nothing is recorded.
            while (!EndsWithBlankLine(head))
            {
                int b = stream.ReadByte();
                if (b < 0) return;
                head.WriteByte((byte)b);
            }
            // RemoveEmptyEntries drops the empty lines that end the head.
            string[] lines = Encoding.ASCII.GetString(head.ToArray()).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            // "POST /report HTTP/1.1" gives Method POST and Target /report.
            string[] first = lines[0].Split(' ');
            Request req = new Request { Method = first[0], Target = first[1] };
            for (int i = 1; i < lines.Length; i++)
            {
                int colon = lines[i].IndexOf(':');
                req.Headers[lines[i].Substring(0, colon)] = lines[i].Substring(colon + 1).Trim();
            }
            string len;
            if (req.Headers.TryGetValue("Content-Length", out len))
            {
                req.Body = new byte[int.Parse(len)];
                int read = 0;
                while (read < req.Body.Length)
                    read += stream.Read(req.Body, read, req.Body.Length - read);
            }
            // The request is recorded before the handler runs.
            lock (Requests) Requests.Add(req);
            byte[] resp = handler(req);
            stream.Write(resp, 0, resp.Length);
            stream.Flush();
        }

        private static bool EndsWithBlankLine(MemoryStream ms)
        {
            // GetBuffer can be longer than the data written, so only the first Length bytes are
            // checked.
            byte[] b = ms.GetBuffer();
            long n = ms.Length;
            return n >= 4 && b[n - 4] == '\r' && b[n - 3] == '\n' && b[n - 2] == '\r' && b[n - 1] == '\n';
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
