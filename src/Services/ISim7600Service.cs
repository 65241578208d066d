namespace SCADAWEB.Services
{
    /// <summary>
    /// Sends test SMS and voice calls through the SIM7600 modem named in the port settings.
    /// </summary>
    public interface ISim7600Service
    {
        Task SendSmsAsync(string mobileNo, string message);

        Task MakeCallAsync(string mobileNo);
    }
}
