/*
 * Downloads the page at args[0] with HttpClient and sends it by SMTP to args[3] through the server
 * and port in args[1] and args[2], with a short gray HTML note as the body and the page as an
 * attachment. Exit code 2 means too few arguments, 1 a failed read and 0 a sent mail.
 */
using System;
using System.Text;
using BRIDETOR.InetLib.Protocols.Http;
using BRIDETOR.InetLib.Protocols.Smtp;

namespace BRIDETOR.InetLibExample
{
    /// <summary>
    /// Example of BRIDETOR.InetLib: reads a page with HttpClient and mails it on with MailSender,
    /// as an HTML body with the page attached.
    /// Usage: InetLibExample.exe url smtpServer smtpPort recipient
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.WriteLine("Usage: InetLibExample.exe url smtpServer smtpPort recipient");
                return 2;
            }

            HttpClient http = new HttpClient();
            http.Url.FromString(args[0]);
            HttpClientResult res = http.Read();
            Console.WriteLine("GET {0}: {1}, {2} characters", args[0], res, http.ResponseData.Length);
            if (res != HttpClientResult.hcrOK)
                return 1;

            MailSender mail = new MailSender();
            mail.ConnectionParams.SmtpServer = args[1];
            // int.Parse throws on a non-numeric port, and this example does not catch it.
            mail.ConnectionParams.SmtpPort = int.Parse(args[2]);
            mail.Sender = "inetlib-example@localhost";
            mail.AddRecipient(RecipientType.rtTo, args[3]);
            mail.Subject = "Stránka " + args[0];
            mail.HtmlBody.Document.DefineStyle("p.info", System.Web.UI.HtmlTextWriterStyle.Color, "gray");
            mail.HtmlBody.Document.WriteHtml("<p class=\"info\">");
            mail.HtmlBody.Document.WriteText(string.Format("Stránka {0} má {1} znakov.", args[0], http.ResponseData.Length));
            mail.HtmlBody.Document.WriteHtml("</p>");
            // The page text is attached as UTF-8 bytes under a fixed name, whatever the page's own
            // encoding was.
            byte[] page = Encoding.UTF8.GetBytes(http.ResponseData);
            mail.AddAttachment("page.html", page);
            mail.SendMail();
            // The type printed is the one MimeSolver finds for the same name and bytes.
            Console.WriteLine("Sent to {0} through {1}:{2}, attachment type {3}", args[3], args[1], args[2],
                MimeSolver.FindDataContentType("page.html", page));
            return 0;
        }
    }
}
