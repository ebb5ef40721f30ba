/*
 * Builds an HTML mail and sends it over SMTP, using settings taken from options. SendEmailAsync
 * and SendAsync both check Enable and, when it is set, hand off to Execute. Execute splits the
 * recipient lists on semicolons or commas, attaches the files that exist, then opens a fresh
 * SmtpClient for a single send. When Enable is false, nothing is validated or sent and a completed
 * task is returned.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Evrerel.Core.Common.Message
{
    /// <summary>
    /// 邮件发送封装类
    /// </summary>
    public class EmailSender : IEmailSender
    {
        /// <summary>
        /// Taken from IOptions once at construction; Execute reads every sender and SMTP value from
        /// it on each send.
        /// </summary>
        private EmailSettings _emailSettings { get; }

        public EmailSender(IOptions<EmailSettings> emailSettings)
        {
            _emailSettings = emailSettings.Value;
        }



        /// <summary>
        /// Takes the same path as SendAsync, with no attachments, CC or BCC.
        /// </summary>
        public Task SendEmailAsync(string email, string subject, string message)
        {
            if (_emailSettings.Enable)
                return Execute(email, subject, message, null, "", "");
            return Task.FromResult(0);
        }
        public Task SendAsync(string to, string subject, string message, string[] attachmentPaths = null, string cc = "",string bcc = "")
        {
            // Same switch as SendEmailAsync, returning the send's own task; attachments, CC and BCC
            // are passed through unchanged.
            if (_emailSettings.Enable)
                return Execute(to, subject, message, attachmentPaths,cc,bcc);

            return Task.FromResult(0);
        }

        /// <summary>
        /// Public and not gated by Enable, so calling it directly attempts the send whatever that
        /// flag says. An empty or null to throws before any network work.
        /// </summary>
        public async Task Execute(string to, string subject, string message, string[] attachmentPaths = null, string cc = "",string bcc = "")
        {
            // Disposing the message at the end of Execute also disposes the attachments added to
            // it below.
            using var mail = new MailMessage();
            if (!string.IsNullOrEmpty(_emailSettings.DisplayName))
            {
                mail.From = new MailAddress(_emailSettings.Email, _emailSettings.DisplayName); //form address
            }
            else
            {
                mail.From = new MailAddress(_emailSettings.Email);
            }
            
            if(string.IsNullOrEmpty(to))
            {
                throw new Exception("To user cannot empty.");
            }
            var toUsers = to.Split(';', ',');
            foreach(var t in toUsers)
            {
                if(!string.IsNullOrWhiteSpace(t))
                {
                    mail.To.Add(new MailAddress(t));//to address, can be used in multiple
                }
            }
            // CC and BCC follow the same split rules but may be empty, in which case their lists
            // stay untouched.
            if(!string.IsNullOrEmpty(cc))
            {
                var ccUsers = cc.Split(';', ',');
                foreach(var t in ccUsers)
                {
                    if(!string.IsNullOrWhiteSpace(t))
                    {
                        mail.CC.Add(new MailAddress(t));
                    }
                }
            }
            if(!string.IsNullOrEmpty(bcc)){
                var bccUsers = bcc.Split(';', ',');
                foreach (var t in bccUsers)
                {
                    if (!string.IsNullOrWhiteSpace(t))
                    {
                        mail.Bcc.Add(new MailAddress(t));
                    }
                }
            }
            mail.Subject = subject;   //subject
            mail.Body = message;  //contents
            // The body is always marked as HTML, whatever the message contains.
            mail.IsBodyHtml = true;
            mail.Priority = MailPriority.Normal;

            if (attachmentPaths?.Length > 0)
            {
                for (var i = 0; i < attachmentPaths.Length; i++)
                {
                    var file = attachmentPaths[i];
                    // Paths that do not exist are skipped without any error, so the mail still
                    // goes out with fewer attachments.
                    if (File.Exists(file))
                    {
                        // Every file is sent as a generic binary type, regardless of its
                        // extension.
                        var data = new Attachment(file, MediaTypeNames.Application.Octet);
                        // Add time stamp information for the file.
                        ContentDisposition disposition = data.ContentDisposition;
                        disposition.CreationDate = File.GetCreationTime(file);
                        disposition.ModificationDate = File.GetLastWriteTime(file);
                        disposition.ReadDate = File.GetLastAccessTime(file);
                        // Add the file attachment to this e-mail message.
                        mail.Attachments.Add(data);
                    }

                }
            }

            // A new client is created and disposed for each message. Failures from SendMailAsync
            // are not caught here and reach the caller's task.
            using (var smtp = new SmtpClient(_emailSettings.PrimaryDomain, _emailSettings.PrimaryPort))
            {//port
                //明文要先建立一個憑證 user name與password
                smtp.Credentials = new NetworkCredential(_emailSettings.Account ?? _emailSettings.Email, _emailSettings.Password);//credentials
                if (_emailSettings.UseSSL)
                {
                    smtp.EnableSsl = true; //gmail用ssl必備 正常正式的mail也是要有ssl
                }
                else
                {
                    smtp.EnableSsl = false;
                }
                await smtp.SendMailAsync(mail);//send it
            }
        }
    }
}
