using System;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Threading;

namespace GardeMex
{
    /// <summary>
    /// Sends the instrument's mails (the end-of-run notification and the settings' test mail)
    /// through an SMTP server. With a user name set, the server is logged in to over STARTTLS.
    /// </summary>
    public class MailSender
    {
        private AppContext context;
        private string serverName;
        private int serverPort = 25;
        private string username;
        private string password;
        private string from;
        private string lastError;

        public MailSender(AppContext context)
        {
            this.context = context;
        }

        public string ServerName
        {
            get { return serverName; }
            set { serverName = value; }
        }

        public int ServerPort
        {
            get { return serverPort; }
            set { serverPort = value; }
        }

        public string Username
        {
            get { return username; }
            set { username = value; }
        }

        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        public string From
        {
            get { return from; }
            set { from = value; }
        }

        /// <summary>
        /// Why the last send failed; null after a send that succeeded.
        /// </summary>
        public string LastError
        {
            get { return lastError; }
        }

        /// <summary>
        /// Sends a plain-text mail. In the background the call returns true at once and a failure
        /// only sets LastError; otherwise it returns whether the server took the mail.
        /// </summary>
        public bool SendMail(string to, string subject, string body, bool inBackground)
        {
            MailMessage message;
            SmtpClient client;
            try
            {
                message = new MailMessage(from, to, subject, body);
                client = new SmtpClient(serverName, serverPort);
                if (!string.IsNullOrEmpty(username))
                {
                    client.Credentials = new NetworkCredential(username, password);
                    client.EnableSsl = true;
                }
            }
            catch (Exception e)
            {
                lastError = Describe(e);
                return false;
            }
            if (inBackground)
            {
                ThreadPool.QueueUserWorkItem(delegate { Send(client, message); });
                return true;
            }
            return Send(client, message);
        }

        private bool Send(SmtpClient client, MailMessage message)
        {
            try
            {
                client.Send(message);
                lastError = null;
                return true;
            }
            catch (Exception e)
            {
                lastError = Describe(e);
                Logger.Log.AppendError("Unable to send mail to " + message.To + ": " + lastError);
                return false;
            }
            finally
            {
                message.Dispose();
                client.Dispose();
            }
        }

        private static string Describe(Exception e)
        {
            StringBuilder text = new StringBuilder(e.Message);
            for (Exception inner = e.InnerException; inner != null; inner = inner.InnerException)
            {
                text.Append(" ").Append(inner.Message);
            }
            return text.ToString();
        }

        /// <summary>
        /// The carrier's e-mail-to-SMS address for a phone number, e.g. "(555) 123-4567" with
        /// Verizon gives "5551234567@vtext.com".
        /// </summary>
        public string FormatSMSAddress(string phoneNumber, CellularProviders provider)
        {
            StringBuilder digits = new StringBuilder();
            foreach (char c in phoneNumber)
            {
                if (char.IsDigit(c))
                {
                    digits.Append(c);
                }
            }
            switch (provider)
            {
                case CellularProviders.ATT:
                    return digits + "@txt.att.net";
                case CellularProviders.Verizon:
                    return digits + "@vtext.com";
                case CellularProviders.TMobile:
                    return digits + "@tmomail.net";
                case CellularProviders.Sprint:
                    return digits + "@messaging.sprintpcs.com";
                default:
                    return digits + "@email.uscc.net";
            }
        }
    }
}
