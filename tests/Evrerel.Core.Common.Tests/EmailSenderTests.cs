using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Evrerel.Core.Common.Message;
using Microsoft.Extensions.DependencyInjection;
using netDumbster.smtp;
using Xunit;

namespace Evrerel.Core.Common.Tests
{
    /// <summary>
    /// EmailSender resolved as a host does, sending to netDumbster in-process.
    /// </summary>
    public class EmailSenderTests : IDisposable
    {
        private readonly SimpleSmtpServer _server = SimpleSmtpServer.Start();

        private IEmailSender CreateSender(bool enable = true)
        {
            var services = new ServiceCollection();
            services.Configure<EmailSettings>(s =>
            {
                s.Enable = enable;
                s.DisplayName = "Sender";
                s.Email = "sender@example.com";
                s.PrimaryDomain = "localhost";
                s.PrimaryPort = _server.Configuration.Port;
            });
            services.AddEvrerelEmailSender();
            return services.BuildServiceProvider().GetRequiredService<IEmailSender>();
        }

        [Fact]
        public async Task SendEmailAsync_DeliversOneHtmlMail()
        {
            await CreateSender().SendEmailAsync("to@example.com", "Subject", "<b>Body</b>");

            var mail = Assert.Single(_server.ReceivedEmail);
            Assert.Equal("Subject", mail.Subject);
            Assert.Equal("\"Sender\" <sender@example.com>", mail.Headers["From"]);
            Assert.Equal("to@example.com", Assert.Single(mail.ToAddresses).Address);
            Assert.Contains("Content-Type: text/html", mail.Data);
            Assert.Equal("<b>Body</b>", mail.MessageParts[0].BodyData);
        }

        [Fact]
        public async Task SendAsync_DeliversToEveryAddressWithExistingAttachments()
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "attached");
            try
            {
                await CreateSender().SendAsync("a@example.com; ,b@example.com,", "Subject", "Body",
                    new[] { file, file + ".missing" }, "c@example.com", "d@example.com");
                // The attachment's file is released once the send completes.
                File.Open(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            }
            finally
            {
                File.Delete(file);
            }

            var mail = Assert.Single(_server.ReceivedEmail);
            Assert.Equal(new[] { "a@example.com", "b@example.com" }, mail.ToAddresses.Select(a => a.Address));
            Assert.Equal("c@example.com", Assert.Single(mail.CcAddresses).Address);
            Assert.Equal("d@example.com", Assert.Single(mail.BccAddresses).Address);
            Assert.DoesNotContain("d@example.com", mail.Data);
            Assert.Equal(2, mail.MessageParts.Length);
            Assert.Contains("name=" + Path.GetFileName(file), mail.MessageParts[1].HeaderData);
            Assert.Equal("attached", mail.MessageParts[1].BodyData);
        }

        [Fact]
        public async Task Disabled_CompletesWithoutSending()
        {
            var sender = CreateSender(enable: false);

            await sender.SendEmailAsync("to@example.com", "Subject", "Body");
            await sender.SendAsync("to@example.com", "Subject", "Body");

            Assert.Equal(0, _server.ReceivedEmailCount);
        }

        [Fact]
        public async Task EmptyTo_ThrowsAndSendsNothing()
        {
            var sender = CreateSender();

            var task = sender.SendEmailAsync("", "Subject", "Body");
            var ex = await Assert.ThrowsAsync<Exception>(() => task);

            Assert.Equal("To user cannot empty.", ex.Message);
            Assert.Equal(0, _server.ReceivedEmailCount);
        }

        public void Dispose()
        {
            _server.Stop();
        }
    }
}
