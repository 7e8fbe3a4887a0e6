using System.Collections.Generic;
using System.Net.Mail;
using System.Text;

namespace Valdera.Kernel.Web.Mail
{
    /// <summary>
    /// A mail to send with UbiMailSender. Addresses are given as text; several addresses are
    /// separated by commas. An address that is not one is refused when it is set
    /// (FormatException).
    /// </summary>
    public class UbiMailMessage
    {
        private readonly List<UbiMailAttachment> _attachments = new List<UbiMailAttachment>();
        private readonly List<UbiMailAttachment> _visuals = new List<UbiMailAttachment>();
        private string _from;
        private string _to;
        private string _cc;
        private string _bcc;

        public string From { get { return _from; } set { _from = _checked(value); } }
        public string To { get { return _to; } set { _to = _checked(value); } }
        public string Cc { get { return _cc; } set { _cc = _checked(value); } }
        public string Bcc { get { return _bcc; } set { _bcc = _checked(value); } }
        public string Subject { get; set; }
        public string Body { get; set; }

        /// <summary>True when the body is HTML.</summary>
        public bool HtmlEncoding { get; set; }

        public Encoding BodyEncoding { get; set; }

        public void AddAttachment(UbiMailAttachment attachment)
        {
            _attachments.Add(attachment);
        }

        /// <summary>
        /// Adds a picture that the HTML body shows through "cid:" + its ContentId.
        /// </summary>
        public void AddVisual(UbiMailAttachment visual)
        {
            _visuals.Add(visual);
        }

        internal MailMessage ToMailMessage()
        {
            var message = new MailMessage();
            message.From = new MailAddress(From);
            _addAddresses(message.To, To);
            _addAddresses(message.CC, Cc);
            _addAddresses(message.Bcc, Bcc);
            message.Subject = Subject;
            message.IsBodyHtml = HtmlEncoding;
            message.BodyEncoding = BodyEncoding ?? Encoding.UTF8;
            message.SubjectEncoding = Encoding.UTF8;
            message.Body = Body;
            // the pictures travel as inline parts that the body names by their content ids
            foreach (var visual in _visuals)
                message.Attachments.Add(visual);
            foreach (var attachment in _attachments)
                message.Attachments.Add(attachment);
            return message;
        }

        private static string _checked(string list)
        {
            _addAddresses(new MailAddressCollection(), list);
            return list;
        }

        private static void _addAddresses(MailAddressCollection addresses, string list)
        {
            if (!string.IsNullOrWhiteSpace(list))
                addresses.Add(list);
        }
    }
}
