/*
 * Sends template messages and updates user remarks through an injected HTTP client. Each operation
 * first posts to TokenUrl for an access token, formats that token into the target URL's "{0}"
 * placeholder, posts a payload, and reads "errmsg" from the reply to judge success. The JSON
 * string overload deserializes into WechatModel and forwards to the model overload. When Enable is
 * false, the send overloads return true without any request. Error handling differs: the keyword
 * overload and UpdateMemoAsync let exceptions escape, while the model and string overloads log
 * them and return false.
 */
using Evrerel.Core.Common.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;

namespace Evrerel.Core.Common.Message
{
    public class WechatSender : IWechatSender
    {
        private readonly WechatSetting _wechatSetting;
        private readonly ILogger _logger;
        private readonly IAuthClient _httpClient;
        public WechatSender(IOptions<WechatSetting> wechatSetting, IAuthClient authClient, ILogger<WechatSender> logger)
        {
            this._wechatSetting = wechatSetting.Value;
            _logger = logger;
            _httpClient = authClient;
        }

        /// <summary>
        /// The response text is parsed as a JSON string value, so it must be quoted, e.g. "\"abc\""
        /// yields abc. Unquoted or non-string JSON throws, and a JSON null yields null, which
        /// callers then reject as an empty token.
        /// </summary>
        private async Task<string> GetTokenAsync()
        {
            var tokenUrl = _wechatSetting.TokenUrl;
            var tokenResult = await _httpClient.HttpAuthPostAsync<string>(tokenUrl, "");

            if (string.IsNullOrEmpty(tokenResult))
            {
                throw new Exception($"Wechat token is empty.");
            }
            return JsonSerializer.Deserialize<string>(tokenResult);
        }

        /// <summary>
        /// Builds the data map from the parts, e.g. first, {1: a, 2: b}, remark gives keys first,
        /// keyword1, keyword2, remark. Nothing here is caught, so validation, token, HTTP and JSON
        /// failures all reach the caller.
        /// </summary>
        public async Task<bool> SendAsync(string toUser, string templateId, WechatData first, Dictionary<int, WechatData> keywords, WechatData remark, string url)
        {
            if (_wechatSetting.Enable)
            {
                if (string.IsNullOrEmpty(toUser) || string.IsNullOrEmpty(templateId))
                {
                    throw new Exception($"touser,template_id,data cannot empty.");
                }
                var token = await GetTokenAsync();
                var messages = new Dictionary<string, WechatData>();
                if (first != null)
                {
                    messages.Add("first", first);
                }
                if (keywords?.Count > 0)
                {
                    foreach (var k in keywords)
                    {
                        messages.Add("keyword" + k.Key, k.Value);
                    }
                }
                if (remark != null)
                {
                    messages.Add("remark", remark);
                }

                var sendMsg = new
                {
                    touser = toUser,
                    template_id = templateId,
                    data = messages,
                    url = url
                };

                if (!string.IsNullOrEmpty(token))
                {
                    // SendTemplateUrl needs a "{0}" where the token goes; string.Format drops the
                    // token if that placeholder is absent.
                    var sendMsgUri = string.Format(_wechatSetting.SendTemplateUrl, token);
                    var result = await _httpClient.HttpPostAsync<object>(sendMsgUri, sendMsg);
                    // A reply without an "errmsg" key throws here. A present value counts as
                    // success when it equals "ok" in any letter case.
                    var resultObj = JsonSerializer.Deserialize<Dictionary<string, object>>(result);
                    string errmsg = (resultObj["errmsg"] == null ? "" : resultObj["errmsg"].ToString());
                    return errmsg.ToLower() == "ok";
                }
                else
                {
                    throw new Exception($"Wechat AccessToken is empty!");
                }
            }
            return true;
        }

        /// <summary>
        /// Everything is wrapped in the try, so even the argument check below ends as a logged
        /// false rather than an exception.
        /// </summary>
        public async Task<bool> SendAsync(string toUser, WechatModel model)
        {
            try
            {
                if (_wechatSetting.Enable)
                {
                    if (string.IsNullOrEmpty(toUser) || model == null)
                    {
                        throw new Exception($"touser,WechatModel cannot empty.");
                    }
                    var token = await GetTokenAsync();

                    var sendMsg = new
                    {
                        touser = toUser,
                        template_id = model.templateId,
                        data = model.messages,
                        url = model.url
                    };

                    if (!string.IsNullOrEmpty(token))
                    {
                        var sendMsgUri = string.Format(_wechatSetting.SendTemplateUrl, token);
                        var result = await _httpClient.HttpPostAsync<object>(sendMsgUri, sendMsg);
                        var resultObj = JsonSerializer.Deserialize<Dictionary<string, object>>(result);

                        // A JSON null errmsg raises here, and the catch below turns that into
                        // false.
                        var errmsg = resultObj["errmsg"].ToString();
                        var success = errmsg.ToLower() == "ok";
                        if (!success)
                        {
                            _logger.LogError("Wechat send message error:" + result);
                        }
                        return success;
                    }
                    else
                    {
                        throw new Exception($"Wechat AccessToken is empty!");
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError("Wechat SendAsync error:{0}", ex);
                return false;
            }
        }

        /// <summary>
        /// With default options, a JSON body of "null" gives a null model, which the model overload
        /// rejects and returns false. That overload catches its own failures, so only bad JSON
        /// reaches this method's catch.
        /// </summary>
        public async Task<bool> SendAsync(string toUser, string modelJson)
        {
            try
            {
                if (_wechatSetting.Enable)
                {
                    if (string.IsNullOrEmpty(toUser) || string.IsNullOrEmpty(modelJson))
                    {
                        throw new Exception($"touser,modelJson cannot empty.");
                    }
                    var model = JsonSerializer.Deserialize<WechatModel>(modelJson);
                    return await SendAsync(toUser, model);
                }
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError("Wechat SendAsync error:{0}", ex);
                return false;
            }
        }

        /// <summary>
        /// Posts one request per entry, in order, and counts the replies whose errmsg is exactly
        /// "ok". For example, three entries with two ok replies return 2. A null or empty map still
        /// fetches a token and returns 0. Nothing is caught, so one failed request or a reply
        /// without errmsg stops the loop and the partial count is lost.
        /// </summary>
        public async Task<int> UpdateMemoAsync(Dictionary<string, string> openIdAndMemo)
        {
            var token = await GetTokenAsync();
            var success = 0;
            if (!string.IsNullOrEmpty(token))
            {
                // UpdateRemarkUrl must hold a "{0}" placeholder for the access token; this runs
                // even when Enable is false.
                var memoUrl = string.Format(_wechatSetting.UpdateRemarkUrl, token);
                if (openIdAndMemo?.Count > 0)
                {
                    foreach (var u in openIdAndMemo)
                    {
                        var mParam = new
                        {
                            openid = u.Key,
                            remark = u.Value
                        };
                        var r = await _httpClient.HttpPostAsync<object>(memoUrl, mParam);
                        var objR = JsonSerializer.Deserialize<Dictionary<string, object>>(r);
                        // Unlike the send overloads, this comparison is case-sensitive.
                        if (string.Compare(objR["errmsg"].ToString(), "ok") == 0)
                        {
                            success++;
                        }
                    }
                }
            }
            return success;
        }
    }

    /// <summary>
    /// TokenUrl is posted to with an empty body, and SendTemplateUrl must hold a "{0}" placeholder
    /// for the access token.
    /// </summary>
    public class WechatSetting
    {
        public bool Enable { get; set; }
        /// <summary>
        /// 是否用消息队列发送
        /// </summary>
        public bool Queue { get; set; }
        public string TokenUrl { get; set; }
        public string SendTemplateUrl { get; set; }
        /// <summary>
        /// Remark update endpoint with a "{0}" placeholder for the access token.
        /// </summary>
        public string UpdateRemarkUrl { get; set; } = "https://api.weixin.qq.com/cgi-bin/user/info/updateremark?access_token={0}";
    }
}
