namespace SCADAWEB.Services
{
    /// <summary>
    /// Sends one mail with one attachment.
    /// </summary>
    public interface IEmailService
    {
        Task SendWithAttachmentAsync(string to, string subject, string body, byte[] attachment, string fileName, string contentType);
    }
}
