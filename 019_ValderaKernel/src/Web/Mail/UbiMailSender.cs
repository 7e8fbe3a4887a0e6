using System;
using System.Net.Mail;
using System.Threading;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Web.Mail
{
    /// <summary>
    /// Sends mails through SMTP (System.Net.Mail). The server is SmtpServer (host or host:port)
    /// when set, else the application's system.net/mailSettings.
    /// </summary>
    public class UbiMailSender
    {
        public static UbiMailSender Instance { get; } = new UbiMailSender();

        public string SmtpServer { get; set; }

        /// <summary>
        /// Sends the mail; in the background when asynchronous, where a failure is logged.
        /// </summary>
        public void Send(UbiMailMessage mail, bool asynchronous)
        {
            if (!asynchronous)
            {
                _send(mail);
                return;
            }
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    _send(mail);
                }
                catch (Exception ex)
                {
                    UbiLog.Exception(new UbiException(ex, "can't send the mail '" + mail.Subject + "' to " + mail.To));
                }
            });
        }

        /// <summary>Sends through the shared instance.</summary>
        public static void SendS(UbiMailMessage mail, bool asynchronous)
        {
            Instance.Send(mail, asynchronous);
        }

        private void _send(UbiMailMessage mail)
        {
            using (MailMessage message = mail.ToMailMessage())
            using (SmtpClient client = _createClient())
            {
                client.Send(message);
            }
        }

        private SmtpClient _createClient()
        {
            if (string.IsNullOrEmpty(SmtpServer))
                return new SmtpClient();
            string[] parts = SmtpServer.Split(':');
            return parts.Length > 1 ? new SmtpClient(parts[0], int.Parse(parts[1])) : new SmtpClient(parts[0]);
        }
    }
}
