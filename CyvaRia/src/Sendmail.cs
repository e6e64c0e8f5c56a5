using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;

namespace CyvaRia
{
    /// <summary>
    /// Class for easy sending an email via code. It encapuslates the Operating
    /// System dependent send mail funcionality.
    /// </summary>
    public sealed class Sendmail : IDisposable
    {
        /// <summary>
        /// Which is tha last error message sendt from the email server.
        /// </summary>
        public string LastSendError { get; private set; }

        /// <summary>
        /// The sender address for every message this instance sends.
        /// </summary>
        private readonly string from; //< email address to be username from
        private readonly SmtpClient smtpClient;

        /// <summary>
        /// The default value for the email port.
        /// </summary>
        public const int DefaultPort = 25;

        /// <summary>
        /// Class constructor, for email clients that does not need authentification.
        /// </summary>
        /// <param name="from">The email address to send the email from.</param>
        /// <param name="server">The server (SMTP) that will relay the email to target.</param>
        /// <param name="port">The port to which is connected, mostly for firewalls on test servers.</param>
        /// <param name="ssl">Do we need SSL authentication?</param>
        public Sendmail(string from, string server, int port = DefaultPort, bool ssl = false)
        {
            // The timeout is in milliseconds: 120000 is two minutes. With default credentials
            // switched off, nothing is authenticated until credentials are set.
            smtpClient = new SmtpClient
            {
                Host = server,
                Port = port,
                EnableSsl = ssl,
                DeliveryMethod = SmtpDeliveryMethod.Network,
                UseDefaultCredentials = false,
                Timeout = 120000
            };

            this.from = from;
        }

        /// <summary>
        /// Class constructor, for email clients that have an authentification process.
        /// </summary>
        /// <param name="from">The email address to send the email from.</param>
        /// <param name="server">The server (SMTP) that will relay the email to target.</param>
        /// <param name="port">The port to which is connected, mostly for firewalls on test servers.</param>
        /// <param name="user">The username in for client authentication.</param>
        /// <param name="pass">The password for client authentication.</param>
        /// <param name="ssl">Do we need SSL authentication?</param>
        public Sendmail(string from, string server, int port, string user, string pass, bool ssl = false)
            : this(from, server, port, ssl)
        {
            // Runs after the chained constructor has built the client, so the credentials are
            // attached to that client.
            smtpClient.Credentials = new NetworkCredential(user, pass);
        }

        /// <summary>
        /// Setter for the client credentials.
        /// </summary>
        /// <param name="user">The username in for client authentication.</param>
        /// <param name="pass">The password for client authentication.</param>
        public void SetCredentials(string user, string pass)
        {
            // Replaces the credentials for all later sends from this instance.
            smtpClient.Credentials = new NetworkCredential(user, pass);
        }

        /// <summary>
        /// Sends an e-mail.
        /// </summary>
        /// <param name="to">Target e-mail.</param>
        /// <param name="subject">Subject of the message.</param>
        /// <param name="body">Body of the message.</param>
        /// <returns>True if all goes ok, false if an error ocurs on the process.</returns>
        public bool Send(string to, string subject, string body)
        {
            // An empty list means no attachments.
            return Send(to, subject, body, new List<string>());
        }

        /// <summary>
        /// Sends an e-mail with an attachment.
        /// </summary>
        /// <param name="to">Target e-mail.</param>
        /// <param name="subject">Subject of the message.</param>
        /// <param name="body">Body of the message.</param>
        /// <param name="attachPath">Path for the atatchement; do NOT use any parameter
        /// to call the correct method on multiple file attachments.</param>
        /// <returns>True if all goes ok, false if an error ocurs on the process.</returns>
        public bool Send(string to, string subject, string body, string attachPath)
        {
            // A null path becomes a null list, which means no attachments.
            string[] arr = null;
            if (attachPath != null)
            {
                arr = new string[1] { attachPath };
            }
            return Send(to, subject, body, arr);
        }

        /// <summary>
        /// Sends an e-mail with multiple attachments.
        /// </summary>
        /// <param name="to">Target e-mail.</param>
        /// <param name="subject">Subject of the message.</param>
        /// <param name="body">Body of the message.</param>
        /// <param name="attachPathList">A string list of file attachments to be sent along.</param>
        /// <returns>True if all goes ok, false if an error ocurs on the process.</returns>
        public bool Send(string to, string subject, string body, IEnumerable<string> attachPathList)
        {
            try
            {
                // Disposing the message also disposes its attachments, which releases the
                // attachment files.
                using (MailMessage mail = new MailMessage(from, to, subject, body))
                {
                    if (attachPathList != null)
                    {
                        foreach (var a in attachPathList)
                        {
                            // A missing or unreadable file throws here, so nothing is sent and the
                            // method returns false.
                            mail.Attachments.Add(new Attachment(a));
                        }
                    }

                    smtpClient.Send(mail);
                }
            }
            catch (Exception ex)
            {
                // Set only on failure and never cleared by a later success, so read it only after
                // a false return.
                LastSendError = ex.Message;
                if (ex.InnerException != null)
                {
                    // Only one level of inner exception is included.
                    LastSendError += Environment.NewLine + ex.InnerException.Message;
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Disposing of the object when closing the context.
        /// </summary>
        public void Dispose()
        {
            // Sends made after this point fail and return false.
            smtpClient.Dispose();
        }
    }
}
