/*
 * Adds registration helpers for the email and WeChat senders to IServiceCollection. They sit in
 * the DI namespace, so callers see them without an extra using. Both register transient services,
 * so each resolution builds a new sender. WechatSender also needs an IAuthClient and an ILogger
 * from the same container.
 */
using Evrerel.Core.Common.Message;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Microsoft.Extensions.DependencyInjection
{
    /// <summary>
    /// EmailSender 注入
    /// </summary>
    public static class EmailExtensions
    {
        /// <summary>
        /// 邮件注入
        /// </summary>
        /// <param name="services"></param>
        /// <returns></returns>
        public static IServiceCollection AddEvrerelEmailSender(this IServiceCollection services)
        {
            // AddTransient appends a registration, so calling this twice registers EmailSender
            // twice.
            return services.AddTransient<IEmailSender, EmailSender>();
        }

        /// <summary>
        /// 微信信息注入
        /// </summary>
        /// <param name="services"></param>
        /// <returns></returns>
        public static IServiceCollection AddEvrerelWechatSender(this IServiceCollection services)
        {
            return services.AddTransient<IWechatSender, WechatSender>();
        }
    }
}
