namespace LandaTra
{
    using System;
    using System.Net;
    using System.Net.Mail;
    using System.Text;

    /// <summary>
    /// An email sender module, to send emails.
    /// </summary>
    public class EmailSender
    {
        /// <summary>
        /// Send mail message using SMTP.
        /// </summary>
        /// <param name="mailMessage">MailMessage containing the email's info</param>
        /// <param name="senderDisplayName">Sender display name to use</param>
        /// <returns>True if mail successfully delivered.</returns>
        private static bool SendSmtp(MailMessage mailMessage, string senderDisplayName = null)
        {
            try
            {
                // An empty recipient list returns false without logging anything, so a false
                // result does not always leave a log entry.
                if (mailMessage.To == null || mailMessage.To.Count <= 0)
                {
                    return false; // can not send emails to no one...
                }

                var emailConfigSection = BelneVio.Configuration.ConfigurationProvider.Default.Email;

                var client = new SmtpClient(emailConfigSection.SmtpHost);
                client.EnableSsl = emailConfigSection.EnableSsl;
                // A port of zero or less keeps the SmtpClient default port.
                if (emailConfigSection.SmtpPort > 0)
                {
                    client.Port = emailConfigSection.SmtpPort;
                }

                // Explicit credentials are set only when a user name is configured. Otherwise the
                // client keeps its default credential settings.
                if (!string.IsNullOrEmpty(emailConfigSection.CredentialsUserName))
                {
                    client.UseDefaultCredentials = false;                    
                    client.Credentials = new NetworkCredential(emailConfigSection.CredentialsUserName, emailConfigSection.CredentialsPassword);
                }

                // The log lists the user name but not the password.
                BelneVio.Diagnostics.Logger.Write(
                    BelneVio.Diagnostics.LogCategory.General,
                    "SendSmtp",
                    string.Format("Preparing to send mail; SMTP info - ContactEmail: {0}, SupportEmail: {1}, CredentialsUserName: {2}, EnableSsl: {3}, SmtpHost: {4}, SmtpPort: {5}", emailConfigSection.ContactEmail, emailConfigSection.SupportEmail, emailConfigSection.CredentialsUserName, emailConfigSection.EnableSsl, emailConfigSection.SmtpHost, emailConfigSection.SmtpPort),
                    System.Diagnostics.TraceEventType.Verbose);

                // These settings are applied to every message and override whatever the caller
                // set, so callers cannot send plain text through this method.
                mailMessage.BodyEncoding = Encoding.UTF8;
                mailMessage.SubjectEncoding = Encoding.UTF8;    
                mailMessage.IsBodyHtml = true;

                // When no sender address is given, the configured support address is used, with
                // senderDisplayName as its display name (which may be null).
                if (mailMessage.From == null || string.IsNullOrEmpty(mailMessage.From.Address))
                {
                    mailMessage.From = new MailAddress(emailConfigSection.SupportEmail, senderDisplayName);
                }

                if (mailMessage.Sender == null || string.IsNullOrEmpty(mailMessage.Sender.Address))
                {
                    mailMessage.Sender = new MailAddress(emailConfigSection.SupportEmail, senderDisplayName);
                }

                BelneVio.Diagnostics.Logger.Write(
                    BelneVio.Diagnostics.LogCategory.General,
                    "SendSmtp",
                    string.Format("Preparing to send mail; MSG info - From: {0}, Sender: {1}, Subject: {2}", mailMessage.From, mailMessage.Sender, mailMessage.Subject),
                    System.Diagnostics.TraceEventType.Verbose);

                client.Send(mailMessage);
                client = null;

                BelneVio.Diagnostics.Logger.Write(
                    BelneVio.Diagnostics.LogCategory.Activity,
                    "SendSmtp",
                    string.Format("Email sent to : {0}", mailMessage.To.ToString()),
                    System.Diagnostics.TraceEventType.Information);

                return true;
            }
            catch (Exception ex)
            {
                // Every exception from building the client or sending ends here, so callers see
                // only false.
                BelneVio.Diagnostics.Logger.Write(
                    BelneVio.Diagnostics.LogCategory.Error,
                    "SendSmtp",
                    string.Format("Failed sending Email to {0}: {1}", mailMessage.To.ToString(), BelneVio.Diagnostics.Logger.GetErrorsText(ex)),
                    System.Diagnostics.TraceEventType.Warning);
                return false;
            }
        }

        /// <summary>
        /// Matches SendSmtp's signature so it can be run through BeginInvoke.
        /// </summary>
        private delegate bool AsyncDelgate(MailMessage message, string senderDisplayName = null);

        /// <summary>
        /// Sends mail using SMTP.
        /// </summary>
        /// <param name="to">The mail to.</param>
        /// <param name="subject">The mail subject.</param>
        /// <param name="message">The message to send.</param>
        /// <param name="sender">The sender's email.</param>
        /// <param name="senderDisplayName">Sender's display name to display in the email</param>
        public static void Send(string to, string subject, string message, string sender, string senderDisplayName = null)
        {
            var mailMessage = new MailMessage();
            // MailAddressCollection.Add throws on a null, empty or malformed address, so this
            // fails in the caller before anything is queued. A comma-separated list adds several
            // recipients.
            mailMessage.To.Add(to);
            mailMessage.Subject = subject;
            mailMessage.From = new MailAddress(sender, senderDisplayName);
            mailMessage.Sender = new MailAddress(sender, senderDisplayName);
            // The body goes into an HTML alternate view with no charset given, and Body itself
            // stays empty.
            var view = AlternateView.CreateAlternateViewFromString(message, null, "text/html");
            mailMessage.AlternateViews.Add(view);                     

            // start an asynchronous operation to send mail.
            AsyncDelgate senderdelgate = SendSmtp;
            // BeginInvoke runs SendSmtp on a thread-pool thread and the bool result is never
            // collected, so a failed send shows up only in the log. A null display name is passed
            // because From and Sender are already set above.
            senderdelgate.BeginInvoke(mailMessage, null, null, null);
        }

        /// <summary>
        /// Sends mail using SMTP.
        /// </summary>
        /// <param name="mailMessage">MailMessage containing the email's info</param>
        /// <param name="senderDisplayName">Sender display name to use</param>
        public static void Send(MailMessage mailMessage, string senderDisplayName = null)
        {            
            // start an asynchronous operation to send mail.
            AsyncDelgate senderdelgate = SendSmtp;
            // Returns before the send is tried. The display name is used only if the message
            // arrives without a From or Sender address.
            senderdelgate.BeginInvoke(mailMessage, senderDisplayName, null, null);
        }

        /// <summary>
        /// Synchronized operation of Send mail message using SMTP.
        /// </summary>
        /// <param name="to">The mail to.</param>
        /// <param name="subject">The mail subject.</param>
        /// <param name="message">The message to send.</param>
        /// <param name="sender">The sender's email.</param>
        /// <param name="senderDisplayName">Sender's display name to display in the email</param>
        /// <returns>True if mail successfully delivered.</returns>
        public static bool SendSynchronized(string to, string subject, string message, string sender, string senderDisplayName = null)
        {
            var mailMessage = new MailMessage();
            // Same construction as the asynchronous overload, but the send runs on the calling
            // thread.
            mailMessage.To.Add(to);
            mailMessage.Subject = subject;
            mailMessage.From = new MailAddress(sender, senderDisplayName);
            mailMessage.Sender = new MailAddress(sender, senderDisplayName);
            var view = AlternateView.CreateAlternateViewFromString(message, null, "text/html");
            mailMessage.AlternateViews.Add(view);

            // From and Sender are already set, so the support-address fallback and its display
            // name never apply here.
            return SendSmtp(mailMessage, null);
        }

        /// <summary>
        /// Synchronized operation Send mail message using SMTP.
        /// </summary>
        /// <param name="mailMessage">MailMessage containing the email's info</param>
        /// <param name="senderDisplayName">Sender display name to use</param>
        /// <returns>True if mail successfully delivered.</returns>
        public static bool SendSynchronized(MailMessage mailMessage, string senderDisplayName = null)
        {
            return SendSmtp(mailMessage, senderDisplayName);
        }
    }
}
