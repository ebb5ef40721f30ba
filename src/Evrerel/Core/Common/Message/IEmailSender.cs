using System.Threading.Tasks;

namespace Evrerel.Core.Common.Message
{
    /// <summary>
    /// Email Sender
    /// </summary>
    public interface IEmailSender
    {
        /// <summary>
        /// email
        /// </summary>
        /// <param name="email"></param>
        /// <param name="subject"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        Task SendEmailAsync(string email, string subject, string message);

        /// <summary>
        /// 发送
        /// </summary>
        /// <param name="to"></param>
        /// <param name="subject"></param>
        /// <param name="message"></param>
        /// <param name="cc"></param>
        /// <param name="bcc"></param>
        /// <returns></returns>
        Task SendAsync(string to, string subject, string message, string[] attachmentPaths = null, string cc = "", string bcc = "");
    }
}
