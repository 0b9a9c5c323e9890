/*
 * Collects the parts of one e-mail message and sends it through an SmtpClient made by the
 * connection parameters. Setters and Add methods store the sender, recipients, subject, text and
 * HTML bodies, extra views and attachments, and SendMail turns them into a new MailMessage on each
 * call. NewMessage empties all message parts but keeps the connection parameters, so several
 * messages can go out with the same settings; without NewMessage, the same parts are sent again on
 * the next SendMail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.Net.Mime;
using System.IO;

namespace BRIDETOR.InetLib.Protocols.Smtp
{
  public class MailSender
  {
    private SmtpConnectionParams connParams;
    // encoding
    private Encoding subjectEncoding;
    private Encoding bodyEncoding;
    // from
    private string sender;
    private string replyTo;
    // recipients
    private List<String> recipientTo;
    private List<String> recipientCc;
    private List<String> recipientBcc;
    // message common properties
    private string subject;
    private MailPriority priority;
    // message body
    private string body;
    private HtmlBodyProvider htmlBody;
    private List<AlternateView> alternateViews;
    // attachements
    private List<Attachment> attachments;

    #region constructor & destructor
    public MailSender()
    {
      this.connParams = new SmtpConnectionParams();
      // NewMessage also creates the recipient, view and attachment lists, so the Add methods work
      // straight after construction.
      this.NewMessage();
    }
    #endregion
    #region public properties
    public SmtpConnectionParams ConnectionParams
    {
      get { return connParams; }
    }

    public string Sender
    {
      get { return sender; }
      set { sender = value; }
    }

    public string ReplyTo
    {
      get { return replyTo; }
      set { replyTo = value; }
    }

    public String Subject
    {
      get { return subject; }
      set { subject = value; }
    }

    public MailPriority Priority
    {
      get { return priority; }
      set { priority = value; }
    }

    public string Body
    {
      get { return body; }
      set { body = value; }
    }

    public HtmlBodyProvider HtmlBody
    {
      get { return htmlBody; }
    }
    #endregion
    #region public methods
    public void NewMessage()
    {
      subjectEncoding = Encoding.UTF8;
      // The encodings have no setters, so NewMessage alone chooses them: subjects go out in UTF-8
      // and bodies in ISO-8859-2.
      bodyEncoding = Encoding.GetEncoding("iso-8859-2");

      sender   = String.Empty;
      replyTo  = String.Empty;

      this.ClearRecipients();

      subject  = String.Empty;
      priority = MailPriority.Normal;

      body     = String.Empty;
      htmlBody = new HtmlBodyProvider();
      alternateViews = new List<AlternateView>();

      attachments = new List<Attachment>();
    }
    #region recipients
    public void ClearRecipients()
    {
      recipientTo  = new List<string>();
      recipientCc  = new List<string>();
      recipientBcc = new List<string>();
    }

    public void AddRecipient(RecipientType recType, String address)
    {
      switch (recType)
      {
        case RecipientType.rtTo:
          // Addresses are kept as plain strings and parsed only when CreateMessage wraps them in
          // MailAddress, so a malformed address fails at send time, not here.
          recipientTo.Add(address);
          break;
        case RecipientType.rtCc:
          recipientCc.Add(address);
          break;
        case RecipientType.rtBcc:
          recipientBcc.Add(address);
          break;
      }
    }
    #endregion
    #region attachments
    public void AddAttachment(string fileName, byte[] data)
    {
      // The MIME type comes from MimeSolver.FindDataContentType for the name and bytes, and the
      // name is put into the content type so the receiver sees the file name.
      MemoryStream mem = new MemoryStream(data);
      ContentType ct = new ContentType(MimeSolver.FindDataContentType(fileName, data));
      ct.Name = fileName;
      Attachment attForMail = new Attachment(mem, ct);
      attachments.Add(attForMail);
    }
    #endregion
    #region alternate views
    public void AddAlternateView(IAlternateViewProvider avGenerator)
    {
      // The view is built now with the current body encoding, unlike the HTML body, whose view
      // CreateMessage builds anew for every send.
      AlternateView av = avGenerator.GetAlternateView(this.bodyEncoding);
      alternateViews.Add(av);
    }
    #endregion
    #region send mail
    public bool SendMail()
    { // exceptions are thrown
      // CreateSmtpClient sets the process-wide certificate callback for SSL; the one it replaces is
      // put back after the send, so the setting holds for this mail alone.
      RemoteCertificateValidationCallback prevValidation = ServicePointManager.ServerCertificateValidationCallback;
      // The client is disposed after the send, which ends its SMTP session; the message is not,
      // because its views and attachments belong to this sender and go out again on the next send.
      using (SmtpClient client = connParams.CreateSmtpClient())
      {
        // When CreateSmtpClient gives no client, no message is built and SendMail returns false;
        // failures of the send itself arrive as exceptions instead.
        if (client == null)
          return false;

        MailMessage message = CreateMessage();
        try
        {
          client.Send(message);
        }
        finally
        {
          ServicePointManager.ServerCertificateValidationCallback = prevValidation;
        }
      }

      return true;
    }
    #endregion
    #endregion

    #region private methods
    /// <summary>
    /// Builds a fresh MailMessage from the stored parts on every call. Sender must hold an address
    /// before this runs, since MailAddress rejects the empty string that NewMessage leaves; each
    /// recipient string is parsed the same way.
    /// </summary>
    private MailMessage CreateMessage()
    {
      MailMessage msg = new MailMessage();
      msg.SubjectEncoding = subjectEncoding;
      msg.BodyEncoding = bodyEncoding;
      // // sender
      msg.From = new MailAddress(sender);
      if (!String.IsNullOrEmpty(replyTo))
        msg.ReplyTo = new MailAddress(replyTo);
      // // recipients
      foreach (string strTo in recipientTo)
      {
        msg.To.Add(new MailAddress(strTo));
      }
      foreach (string strCc in recipientCc)
      {
        msg.CC.Add(new MailAddress(strCc));
      }
      foreach (string strBcc in recipientBcc)
      {
        msg.Bcc.Add(new MailAddress(strBcc));
      }
      // // message's common properties
      msg.Subject = subject;
      msg.Priority = priority;
      // // text + html body
      msg.Body = body;
      if (!htmlBody.IsEmpty)
      {
        // The HTML view is added before the views from AddAlternateView, so it comes first among
        // the alternatives.
        msg.AlternateViews.Add(htmlBody.GetAlternateView(msg.BodyEncoding));
      }
      foreach (AlternateView altView in alternateViews)
      {
        msg.AlternateViews.Add(altView);
      }
      // // attachments
      foreach (Attachment msgAtt in attachments)
      {
        // The same Attachment objects go into every message built from this sender, which is why
        // their streams are rewound below.
        msg.Attachments.Add(msgAtt);
      }
      // Mono's SmtpClient does not rewind the content streams before it writes them, so each
      // send of the same parts starts them at their beginning here.
      foreach (AlternateView altView in msg.AlternateViews)
      {
        altView.ContentStream.Position = 0;
        foreach (LinkedResource linkedResource in altView.LinkedResources)
          linkedResource.ContentStream.Position = 0;
      }
      foreach (Attachment msgAtt in msg.Attachments)
        msgAtt.ContentStream.Position = 0;

      return msg;
    }
    #endregion

  }

  public class EMail
  {
    public static bool IsValidEMail(string eMail)
    {
      Regex emailRegex = new Regex(@"^\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$");
      return emailRegex.IsMatch(eMail);
    }
  }
}
