/*
 * Carries a template id, the named field data and a link. WechatSender deserializes it with
 * default JsonSerializer options, so JSON keys must match these property names exactly, including
 * case.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Evrerel.Core.Common.Message
{
    /// <summary>
    /// 微信模板消息格式 https://mp.weixin.qq.com/debug/cgi-bin/readtmpl?t=tmpl/template_msg_tmpl&lang=zh_CN
    /// </summary>
    public class WechatModel
    {
        public string templateId { get; set; }
        public Dictionary<string,WechatData> messages { get; set; }
        public string url { get; set; }
    }
}
