using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using System.Text;
using BRIDETOR.InetLib.Notifications;
using BRIDETOR.InetLib.Protocols.Smtp;
using BRIDETOR.Tests.Helpers;
using Xunit;

namespace BRIDETOR.Tests.InetLib
{
    // I2: MailSender; I3: SenderBase and NotifySender; I4: ICalEventSender. Mail goes to aiosmtpd on 127.0.0.1.
    public class MailTests : IClassFixture<SmtpServer>
    {
        private static readonly byte[] Png = { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13 };
        private readonly SmtpServer smtp;

        public MailTests(SmtpServer smtp)
        {
            this.smtp = smtp;
            smtp.Clear();
            TestNotifySender.Port = smtp.Port;
            TestICalSender.Port = smtp.Port;
        }

        private MailSender NewSender()
        {
            var m = new MailSender();
            m.ConnectionParams.SmtpServer = "127.0.0.1";
            m.ConnectionParams.SmtpPort = smtp.Port;
            m.Sender = "robot@bridetor.test";
            return m;
        }

        [Fact]
        public void MailSender_SendsHtmlWithLinkedImage_Attachment_AndAllRecipients()
        {
            var m = NewSender();
            m.ReplyTo = "help@bridetor.test";
            m.AddRecipient(RecipientType.rtTo, "to@bridetor.test");
            m.AddRecipient(RecipientType.rtCc, "cc@bridetor.test");
            m.AddRecipient(RecipientType.rtBcc, "bcc@bridetor.test");
            m.Subject = "Dochádzka";
            m.Priority = MailPriority.High;
            m.Body = "plain text";
            string cid = m.HtmlBody.AddLinkedResource("logo.bin", Png);
            m.HtmlBody.Document.WriteText("<Ahoj>");
            m.HtmlBody.WriteImageRes(cid);
            m.AddAttachment("report.dat", Encoding.ASCII.GetBytes("%PDF-1.4 ..."));

            Assert.True(m.SendMail());

            string msg = smtp.Messages[0];
            Assert.Contains("To: to@bridetor.test", msg);
            Assert.Contains("Cc: cc@bridetor.test", msg);
            Assert.Contains("bcc@bridetor.test", msg.Substring(msg.IndexOf("X-RcptTo:")));
            Assert.DoesNotContain("Bcc:", msg);
            Assert.Contains("Reply-To: help@bridetor.test", msg);
            Assert.Contains("X-Priority: 1", msg);
            Assert.Contains("Subject: =?utf-8?", msg.Replace("UTF-8", "utf-8"));
            Assert.Contains("plain text", msg);
            Assert.Contains("text/html", msg);
            Assert.Contains("&lt;Ahoj&gt;", msg);
            Assert.Contains("<img src=\"cid:" + cid + "\">", QuotedPrintable.Decode(msg, Encoding.ASCII));
            Assert.Contains("content-id: <" + cid + ">", msg.ToLowerInvariant());
            Assert.Contains("content-type: image/png; name=logo.bin", msg.ToLowerInvariant());
            Assert.Contains("content-type: application/pdf; name=report.dat", msg.ToLowerInvariant());
        }

        [Fact]
        public void SmtpSettings_IncompleteAuthSendsNothing_AndSslFailsOnAPlainServer()
        {
            var m = NewSender();
            m.AddRecipient(RecipientType.rtTo, "to@bridetor.test");
            m.ConnectionParams.AuthType = SmtpAuthenticationType.atUserPassword;
            Assert.False(m.SendMail());

            m.ConnectionParams.AuthUser = "user";
            m.ConnectionParams.AuthPass = "secret";
            m.ConnectionParams.EnableSSL = true;
            var validation = ServicePointManager.ServerCertificateValidationCallback;
            Assert.ThrowsAny<Exception>(() => m.SendMail());
            Assert.Empty(smtp.Messages);
            // The send leaves the process-wide certificate callback as it found it.
            Assert.Same(validation, ServicePointManager.ServerCertificateValidationCallback);
        }

        private class TestNotifySender : NotifySender
        {
            public static int Port;

            public TestNotifySender(bool enabled)
            {
                Sender = "robot@bridetor.test";
                Subject = "Oznam";
                NotifyEnabled = enabled;
            }

            protected override void InitConnectionParams(SmtpConnectionParams connParams)
            {
                connParams.SmtpServer = "127.0.0.1";
                connParams.SmtpPort = Port;
            }

            protected override void InitNotifyHeader(HtmlBodyProvider htmlBody) { htmlBody.Document.WriteText("HEADER"); }
            protected override void InitNotifyFooter(HtmlBodyProvider htmlBody) { htmlBody.Document.WriteText("FOOTER"); }
        }

        [Fact]
        public void NotifySender_SendsOneMessagePerDistinctRecipient_WithHeaderBodyAndFooter()
        {
            var n = new TestNotifySender(true);
            n.Body.Document.WriteText("BODY");
            n.Body.WriteImageRes(n.Body.AddLinkedResource("logo.png", Png));

            Assert.True(n.Send(new List<string> { "a@bridetor.test", "", "a@bridetor.test", "b@bridetor.test" }));

            var msgs = smtp.Messages;
            Assert.Equal(2, msgs.Count);
            Assert.Contains("To: a@bridetor.test", msgs[0] + msgs[1]);
            Assert.Contains("To: b@bridetor.test", msgs[0] + msgs[1]);
            foreach (string msg in msgs)
            {
                Assert.Contains("Subject: Oznam", msg);
                Assert.Matches("HEADER.*BODY.*FOOTER", QuotedPrintable.Decode(msg, Encoding.ASCII).Replace("\n", ""));
                // Each message carries the whole image, not only the first one sent.
                Assert.Contains(Convert.ToBase64String(Png), msg);
            }
        }

        [Fact]
        public void NotifySender_DisabledSendsNothing_AndTheFirstFailureComesAfterAllRecipients()
        {
            Assert.True(new TestNotifySender(false).Send(new List<string> { "a@bridetor.test" }));
            Assert.Empty(smtp.Messages);

            var ex = Assert.Throws<ApplicationException>(() =>
                new TestNotifySender(true).Send(new List<string> { "not an address", "b@bridetor.test" }));
            Assert.Contains("[not an address]", ex.InnerException.Message);
            Assert.Single(smtp.Messages);
            Assert.Contains("To: b@bridetor.test", smtp.Messages[0]);
        }

        private class TestICalSender : ICalEventSender
        {
            public static int Port;

            public TestICalSender()
            {
                Sender = "robot@bridetor.test";
                SetOrganizer("org@bridetor.test", "Organizátor");
            }

            protected override void InitConnectionParams(SmtpConnectionParams connParams)
            {
                connParams.SmtpServer = "127.0.0.1";
                connParams.SmtpPort = Port;
            }
        }

        [Fact]
        public void ICalEventSender_SendsAnInvitationWithOrganizerAttendeeAndAlarm()
        {
            var s = new TestICalSender();
            s.Summary = "Porada";
            s.Description = "Body; a, b";
            s.Location = "Zasadačka";
            s.EventStart = new DateTime(2026, 12, 14, 9, 0, 0);
            s.EventEnd = new DateTime(2026, 12, 14, 10, 30, 0);
            s.Status = BRIDETOR.InetLib.Protocols.ICalendar.EventStatus.esConfirmed;
            s.AddAtendee("jan@bridetor.test", "Jan");
            s.AddAlarm(TimeSpan.FromMinutes(15));

            Assert.True(s.Send(new List<string> { "jan@bridetor.test", "eva@bridetor.test" }));

            Assert.Equal(2, smtp.Messages.Count);
            foreach (string msg in smtp.Messages)
            {
                Assert.Contains("content-type: text/calendar; method=request; charset=iso-8859-2", msg.ToLowerInvariant());
                // The Maildir keeps the message with LF line ends.
                string cal = QuotedPrintable.Decode(msg.Substring(msg.IndexOf("BEGIN:VCALENDAR")), Encoding.GetEncoding("iso-8859-2"))
                    .Replace("\n\t", "");
                Assert.Contains("METHOD:REQUEST\nBEGIN:VEVENT", cal);
                Assert.Contains("DTSTART:20261214T090000\nDTEND:20261214T103000", cal);
                Assert.Contains("ORGANIZER;CN=Organizátor:mailto:org@bridetor.test", cal);
                Assert.Contains("ATTENDEE;RSVP=TRUE;CN=Jan:mailto:jan@bridetor.test", cal);
                Assert.Contains("DESCRIPTION:Body\\; a\\, b", cal);
                Assert.Contains("STATUS:CONFIRMED", cal);
                Assert.Contains("SUMMARY:Porada", cal);
                Assert.Contains("BEGIN:VALARM\nTRIGGER:-PT15M\nACTION:DISPLAY\nDESCRIPTION:Reminder\nEND:VALARM\nEND:VEVENT\nEND:VCALENDAR", cal);
            }
        }
    }
}
