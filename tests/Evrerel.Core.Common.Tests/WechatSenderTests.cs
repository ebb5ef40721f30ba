using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Evrerel.Core.Common.Http;
using Evrerel.Core.Common.Message;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Evrerel.Core.Common.Tests
{
    /// <summary>
    /// WechatSender resolved as a host does, talking to the WeChat stand-in hosted in-process.
    /// </summary>
    public class WechatSenderTests : IDisposable
    {
        private readonly WebApplicationFactory<Program> _factory = new WebApplicationFactory<Program>();

        private List<TemplateMessage> Messages => _factory.Services.GetRequiredService<List<TemplateMessage>>();

        private List<Remark> Remarks => _factory.Services.GetRequiredService<List<Remark>>();

        private IWechatSender CreateSender(bool enable = true, string token = null)
        {
            var services = new ServiceCollection();
            services.Configure<WechatSetting>(s =>
            {
                s.Enable = enable;
                s.TokenUrl = "http://localhost/token";
                s.SendTemplateUrl = "http://localhost/cgi-bin/message/template/send?access_token={0}";
                s.UpdateRemarkUrl = "http://localhost/cgi-bin/user/info/updateremark?access_token={0}";
            });
            services.Configure<AuthSetting>(s =>
                s.Token = token ?? _factory.Services.GetRequiredService<IConfiguration>()["AuthSetting:Token"]);
            services.AddLogging();
            services.AddEvrerelWechatSender();
            services.AddHttpClient<IAuthClient, AuthClient>()
                .ConfigurePrimaryHttpMessageHandler(() => _factory.Server.CreateHandler());
            return services.BuildServiceProvider().GetRequiredService<IWechatSender>();
        }

        private static WechatModel Model(string templateId)
        {
            return new WechatModel
            {
                templateId = templateId,
                messages = new Dictionary<string, WechatData> { { "first", new WechatData("Hello") } },
                url = "http://localhost/page"
            };
        }

        [Fact]
        public async Task TemplateSendAsync_SendsFirstKeywordsAndRemark()
        {
            var keywords = new Dictionary<int, WechatData>
            {
                { 1, new WechatData("one") },
                { 2, new WechatData("two", "#FF0000") }
            };

            var sent = await CreateSender().SendAsync("user1", "template1", new WechatData("first"), keywords,
                new WechatData("remark"), "http://localhost/page");

            Assert.True(sent);
            var message = Assert.Single(Messages);
            Assert.Equal(("user1", "template1", "http://localhost/page"), (message.touser, message.template_id, message.url));
            Assert.Equal(new Dictionary<string, TemplateData>
            {
                { "first", new TemplateData("first", "#173177") },
                { "keyword1", new TemplateData("one", "#173177") },
                { "keyword2", new TemplateData("two", "#FF0000") },
                { "remark", new TemplateData("remark", "#173177") }
            }, message.data);
        }

        [Fact]
        public async Task ModelAndJsonSendAsync_SendTheModel()
        {
            var sender = CreateSender();

            Assert.True(await sender.SendAsync("user1", Model("template1")));
            Assert.True(await sender.SendAsync("user2",
                "{\"templateId\":\"template2\",\"messages\":{\"first\":{\"value\":\"Hi\",\"color\":\"#000000\"}},\"url\":\"\"}"));

            Assert.Collection(Messages,
                m => Assert.Equal(("user1", "template1", "Hello"), (m.touser, m.template_id, m.data["first"].value)),
                m => Assert.Equal(("user2", "template2", "#000000"), (m.touser, m.template_id, m.data["first"].color)));
        }

        [Fact]
        public async Task ModelAndJsonSendAsync_ReturnFalseWhenRejectedOrUnreadable()
        {
            var sender = CreateSender();

            Assert.False(await sender.SendAsync("user1", Model(null)));
            Assert.False(await sender.SendAsync("user1", "not a model"));

            Assert.Empty(Messages);
        }

        [Fact]
        public async Task WrongAuthToken_TemplateThrowsAndModelReturnsFalse()
        {
            var sender = CreateSender(token: "wrong");

            await Assert.ThrowsAsync<HttpRequestException>(() =>
                sender.SendAsync("user1", "template1", new WechatData("first"), null, null, ""));
            Assert.False(await sender.SendAsync("user1", Model("template1")));
        }

        [Fact]
        public async Task EmptyToUser_TemplateThrowsAndModelAndJsonReturnFalse()
        {
            var sender = CreateSender();

            var ex = await Assert.ThrowsAsync<Exception>(() =>
                sender.SendAsync("", "template1", new WechatData("first"), null, null, ""));
            Assert.Equal("touser,template_id,data cannot empty.", ex.Message);
            Assert.False(await sender.SendAsync("", Model("template1")));
            Assert.False(await sender.SendAsync("", "{\"templateId\":\"template1\"}"));
            Assert.Empty(Messages);
        }

        [Fact]
        public async Task Disabled_ReturnsTrueWithoutSending()
        {
            var sender = CreateSender(enable: false);

            Assert.True(await sender.SendAsync("user1", "template1", new WechatData("first"), null, null, ""));
            Assert.True(await sender.SendAsync("user1", Model("template1")));
            Assert.True(await sender.SendAsync("user1", "{\"templateId\":\"template1\"}"));

            Assert.Empty(Messages);
        }

        [Fact]
        public async Task UpdateMemoAsync_CountsAcceptedRemarks()
        {
            var updated = await CreateSender().UpdateMemoAsync(new Dictionary<string, string>
            {
                { "user1", "first remark" },
                { "user2", new string('x', 31) },
                { "user3", "third remark" }
            });

            Assert.Equal(2, updated);
            Assert.Equal(new[] { new Remark("user1", "first remark"), new Remark("user3", "third remark") }, Remarks);
        }

        public void Dispose()
        {
            _factory.Dispose();
        }
    }
}
