/*
 * Sends one prepared e-mail message to a list of recipients, one message per address. The
 * constructor creates a MailSender and hands its connection settings to the InitConnectionParams
 * hook. PrepareForSending runs once, before the first actual send, and later sends reuse the same
 * message with only the recipient swapped. Turning NotifyEnabled off makes all sending a no-op
 * that reports success.
 */
using System;
using System.Collections.Generic;

using BRIDETOR.InetLib.Protocols.Smtp;

namespace BRIDETOR.InetLib.Notifications
{
    public class SenderBase
    {
        protected MailSender mailSender;
        private bool notifyEnabled;
        private bool isPreparedForSending;

        public SenderBase()
        {
            mailSender = new MailSender();
            notifyEnabled = true;
            isPreparedForSending = false;

            // This virtual call runs from the constructor, so an override runs before a derived
            // class's constructor body and can't rely on fields that body sets.
            InitConnectionParams(mailSender.ConnectionParams);
        }

        protected bool NotifyEnabled
        {
            get { return notifyEnabled; }
            set { notifyEnabled = value; }
        }

        protected string Sender
        {
            get { return mailSender.Sender; }
            set { mailSender.Sender = value; }
        }

        protected string ReplyTo
        {
            get { return mailSender.ReplyTo; }
            set { mailSender.ReplyTo = value; }
        }

        protected string Subject
        {
            get { return mailSender.Subject; }
            set { mailSender.Subject = value; }
        }

        protected virtual void InitConnectionParams(SmtpConnectionParams connParams)      { }

        //-------------
        public bool Send(List<string> recipients)
        {
            // When sending is disabled, the method reports success without preparing or sending
            // anything.
            if (!notifyEnabled)
            {
                return true;
            }

            List<string> rs = new List<string>();
            Exception ex = null;

            // Null or empty addresses are skipped and duplicates are dropped by exact-case match.
            // For example, ["a", "", "a", "b"] sends to "a" and then "b".
            foreach (string r in recipients)
            {
                if (!string.IsNullOrEmpty(r) && !rs.Contains(r))
                {
                    rs.Add(r);
                }
            }

            bool result = true;
            foreach(string r in rs)
            {
                // A failure on one address doesn't stop the rest: a false return marks the result,
                // and only the first exception is kept.
                try
                {
                    if (!Send(r))
                    {
                        result = false;
                    }
                }
                catch(Exception e)
                {
                    if (ex == null)
                    {
                        ex = e;
                    }
                }
            }

            if (ex != null)
            {
                // When any send threw, this exception replaces the bool result, even if other
                // sends returned false.
                throw new ApplicationException("Error while sending notification to e-mail list.", ex);
            }

            return result;
        }

        public bool Send(string recipient)
        {
            if (!notifyEnabled)
            {
                return true;
            }

            if (string.IsNullOrEmpty(recipient))
            {
                return false;
            }

            // The flag is set only after PrepareForSending returns, so if preparation throws, the
            // next call prepares again.
            if (!isPreparedForSending)
            {
                PrepareForSending();
                isPreparedForSending = true;
            }

            // Clearing first keeps each message addressed to exactly one To recipient.
            mailSender.ClearRecipients();
            mailSender.AddRecipient(RecipientType.rtTo, recipient);

            try
            {
                if (!mailSender.SendMail())
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                // Exceptions from SendMail are wrapped with the recipient's address, while a plain
                // false return passes through as false.
                throw new ApplicationException(string.Format("Error sending notification message for [{0}].", recipient), e);
            }

            return true;
        }

        protected virtual void PrepareForSending()                                                      { }
    }
}
