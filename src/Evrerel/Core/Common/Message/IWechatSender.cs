using System.Threading.Tasks;

namespace Evrerel.Core.Common.Message
{
    /// <summary>
    /// 微信消息发送 接口
    /// </summary>
    public interface IWechatSender
    {
        /// <summary>
        /// 微信消息发送 参考：https://mp.weixin.qq.com/debug/cgi-bin/readtmpl?t=tmpl/template_msg_tmpl&lang=zh_CN
        /// </summary>
        /// <param name="toUser"></param>
        /// <param name="templateId"></param>
        /// <param name="first"></param>
        /// <param name="keywords"></param>
        /// <param name="remark"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        Task<bool> SendAsync(string toUser, string templateId, WechatData first, System.Collections.Generic.Dictionary<int, WechatData> keywords, WechatData remark, string url = "");

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="toUser"></param>
        /// <param name="wechatModel"></param>
        /// <returns></returns>
        Task<bool> SendAsync(string toUser, WechatModel wechatModel);

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="toUser"></param>
        /// <param name="wechatModelJson"></param>
        /// <returns></returns>
        Task<bool> SendAsync(string toUser, string wechatModelJson);

        /// <summary>
        /// 批量更新备注
        /// </summary>
        /// <param name="openIdAndMemo"></param>
        /// <returns></returns>
        Task<int> UpdateMemoAsync(System.Collections.Generic.Dictionary<string,string> openIdAndMemo);
    }
}
