/*
 * Sends SMS messages and places voice calls through an AT-command modem on a serial port. Each
 * operation reads the port name and baud rate, opens the port, sends commands with fixed waits
 * instead of waiting for replies, and then closes the port. Sending an SMS checks the final reply
 * and throws if no send confirmation arrived. A call is dialed, held for a set time and then hung
 * up, with no check of the reply.
 */
using System.IO.Ports;
using SCADAWEB.Data;
using Microsoft.EntityFrameworkCore;

namespace SCADAWEB.Services
{
    public class Sim7600Service : ISim7600Service
    {
        private readonly IServiceScopeFactory _scopeFactory;

        public Sim7600Service(IServiceScopeFactory scopeFactory)
        {
            _scopeFactory = scopeFactory;
        }

        /// <summary>
        /// Each call creates its own scope, so the settings context is disposed when this method
        /// returns rather than living as long as the service.
        /// </summary>
        private async Task<(string port, int baud)> GetSettings()
        {
            using var scope = _scopeFactory.CreateScope();
            var ctx = scope.ServiceProvider.GetRequiredService<SCADASettingsContext>();

            var s = await ctx.PortSettings
                .AsNoTracking()
                .FirstOrDefaultAsync();

            // With no row or with null fields, the settings fall back to COM12 at 115200. The
            // query has no ordering, so with several rows any one of them may be used.
            return (s?.Sim7600ComPort ?? "COM12", s?.BaudRate ?? 115200);
        }

        /// <summary>
        /// Keeps only digits and '+', and null becomes empty. For example, "+44 (20) 123" becomes
        /// "+4420123". This also removes any quote that would break the quoted AT+CMGS argument.
        /// </summary>
        private static string SanitizeNumber(string mobileNo)
            => new string((mobileNo ?? string.Empty).Where(ch => char.IsDigit(ch) || ch == '+').ToArray());

        public async Task SendSmsAsync(string mobileNo, string message)
        {
            mobileNo = SanitizeNumber(mobileNo);
            var (comPort, baud) = await GetSettings();

            // The using declaration disposes the port even when a write times out or the send
            // check throws. Close below is reached only on success.
            using var port = new SerialPort(comPort, baud);
            port.NewLine = "\r\n";
            port.ReadTimeout = 5000;
            port.WriteTimeout = 5000;

            port.Open();
            // Discards bytes left from earlier sessions, so that the later reads see only this
            // exchange.
            port.DiscardInBuffer();
            port.DiscardOutBuffer();

            port.WriteLine("AT");
            await Task.Delay(1000);

            port.WriteLine("AT+CMGF=1"); // Text mode
            await Task.Delay(1000);

            // AT+CMGS starts message entry. The 3 s wait is for the modem's prompt, which is not
            // checked.
            port.WriteLine($"AT+CMGS=\"{mobileNo}\"");
            await Task.Delay(3000);

            // Throws away the replies to AT, AT+CMGF and the prompt, so the final read holds only
            // the send result.
            port.ReadExisting();

            port.Write(message);
            // Character 26 (Ctrl+Z) ends the body and sends the message. A message that contains
            // this character would be cut short at it.
            port.Write(((char)26).ToString());

            // This is a fixed 10 s wait for the send confirmation. A reply that arrives later is
            // missed and treated as a failure below.
            await Task.Delay(10000);

            var response = port.ReadExisting();

            // The modem answers a sent message with "+CMGS: <reference>"; ERROR, or no reply when
            // it gave no prompt for the body, means that nothing was sent.
            if (!response.Contains("+CMGS:"))
            {
                throw new InvalidOperationException($"The modem did not send the SMS: {response.Trim()}");
            }

            // Deletes stored message index 1. The reply is not read.
            port.WriteLine("AT+CMGD=1");
            await Task.Delay(1000);

            port.Close();
        }

        public async Task MakeCallAsync(string mobileNo)
        {
            mobileNo = SanitizeNumber(mobileNo);
            var (comPort, baud) = await GetSettings();

            using var port = new SerialPort(comPort, baud);
            port.NewLine = "\r\n";
            port.ReadTimeout = 5000;
            port.WriteTimeout = 5000;

            port.Open();
            port.DiscardInBuffer();
            port.DiscardOutBuffer();

            port.WriteLine("AT");
            await Task.Delay(1000);
            port.ReadExisting();

            // The trailing semicolon makes ATD place a voice call rather than a data call.
            port.WriteLine($"ATD{mobileNo};");
            await Task.Delay(5000);

            var response = port.ReadExisting();
            Console.WriteLine(response);

            // The call stays up for about 20 s after dialing (5 s plus 15 s), and ATH then hangs
            // up whether or not anyone answered.
            await Task.Delay(15000);
            port.WriteLine("ATH");
            await Task.Delay(1000);

            port.Close();
        }
    }
}
