/*
 * Adds a notification body to the base sender. On the first send, the mail's HTML body is
 * assembled from the header hook, the caller's Body content and the footer hook, in that order.
 */
using BRIDETOR.InetLib.Protocols.Smtp;

namespace BRIDETOR.InetLib.Notifications
{
    public class NotifySender : SenderBase
    //------------------------------------
    {
        private HtmlBodyProvider notifyBody;

        public NotifySender() : base()
        {
            notifyBody = new HtmlBodyProvider();
        }

        public HtmlBodyProvider Body
        {
            get { return notifyBody; }
        }

        protected override void PrepareForSending()
        {
            // SenderBase runs this only once, so changes made to Body after the first Send are not
            // merged into later messages.
            InitNotifyHeader(mailSender.HtmlBody);
            mailSender.HtmlBody.MergeHtmlDocument(notifyBody);
            InitNotifyFooter(mailSender.HtmlBody);
        }

        //-------------
        protected virtual void InitNotifyHeader(HtmlBodyProvider htmlBody)                              { }
        protected virtual void InitNotifyFooter(HtmlBodyProvider htmlBody)                              { }
    }
}
