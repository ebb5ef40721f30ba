using System.Collections.Generic;

namespace Evrerel.Core.Common.Message
{
    /// <summary>
    /// Email Settings
    /// </summary>
    public class EmailSettings
    {
        /// <summary>
        /// enable
        /// </summary>
        public bool Enable { get; set; }
        /// <summary>
        /// 是否用消息队列发送邮件
        /// </summary>
        public bool Queue { get; set; }
        /// <summary>
        /// 对外显示的名称
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// SMTP host and port passed to SmtpClient.
        /// </summary>
        public string PrimaryDomain { get; set; }
        public int PrimaryPort { get; set; }
        public bool UseSSL { get; set; }
        /// <summary>
        /// Sender address; it is also the login name when Account is null.
        /// </summary>
        public string Email { get; set; }
        /// <summary>
        /// Login name; null falls back to Email, but an empty string is used as is.
        /// </summary>
        public string Account { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// 邮件标题中的发送名称
        /// </summary>
        public string FromEmail { get; set; }
    }
}
