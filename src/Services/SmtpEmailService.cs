using System.Net;
using System.Net.Mail;

namespace SCADAWEB.Services
{
    /// <summary>
    /// Sends mail over SMTP with the host, port, sender and credentials of the "Smtp" settings
    /// section; credentials are used only when a user name is set.
    /// </summary>
    public class SmtpEmailService : IEmailService
    {
        private readonly IConfiguration _configuration;

        public SmtpEmailService(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public async Task SendWithAttachmentAsync(string to, string subject, string body, byte[] attachment, string fileName, string contentType)
        {
            var settings = _configuration.GetSection("Smtp");

            using var message = new MailMessage(settings["From"], to, subject, body);
            message.Attachments.Add(new Attachment(new MemoryStream(attachment), fileName, contentType));

            using var client = new SmtpClient(settings["Host"], settings.GetValue("Port", 25))
            {
                EnableSsl = settings.GetValue("EnableSsl", false)
            };

            if (!string.IsNullOrEmpty(settings["UserName"]))
            {
                client.Credentials = new NetworkCredential(settings["UserName"], settings["Password"]);
            }

            await client.SendMailAsync(message);
        }
    }
}
