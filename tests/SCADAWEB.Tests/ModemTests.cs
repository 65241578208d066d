/*
 * Stands in for the SIM7600 modem with a Linux pseudo-terminal. The program opens the slave device
 * named in its port setting, while tests read the AT commands from the master side and write the
 * modem's replies back. Each test class has its own ScadaFactory fixture, and so its own database,
 * holding only the one port setting that ModemTest adds. Tests start ReceiveUntil before calling
 * the service and await it afterwards.
 */
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32.SafeHandles;
using SCADAWEB.Data;
using SCADAWEB.Models.SCADASettings;
using SCADAWEB.Services;

namespace SCADAWEB.Tests;

/// <summary>
/// A pseudo-terminal whose slave side is the modem's serial port and whose master side records
/// what the program writes to it, until a given command.
/// </summary>
public sealed class ModemPort : IDisposable
{
    [DllImport("libc.so.6", SetLastError = true)]
    private static extern int openpty(out int master, out int slave, IntPtr name, IntPtr termios, IntPtr winsize);

    [DllImport("libc.so.6")]
    private static extern IntPtr ttyname(int fd);

    [DllImport("libc.so.6")]
    private static extern int close(int fd);

    private readonly int slave;
    private readonly FileStream master;

    public ModemPort()
    {
        Assert.Equal(0, openpty(out var masterFd, out slave, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero));
        // A buffer size of 1 sends Reply's bytes to the terminal as soon as they are written.
        master = new FileStream(new SafeFileHandle(masterFd, true), FileAccess.ReadWrite, 1);
        // ttyname gives the slave's device path, and the program is told to open that path.
        Path = Marshal.PtrToStringAnsi(ttyname(slave))!;
    }

    public string Path { get; }

    public Task<string> ReceiveUntil(string last) => Task.Run(() =>
    {
        var received = new StringBuilder();
        var buffer = new byte[256];
        // Reads block until the text gathered so far ends with the marker, so a marker that never
        // arrives leaves the task waiting.
        while (!received.ToString().EndsWith(last, StringComparison.Ordinal))
        {
            received.Append(Encoding.ASCII.GetString(buffer, 0, master.Read(buffer)));
        }
        return received.ToString();
    });

    public void Reply(string text) => master.Write(Encoding.ASCII.GetBytes(text));

    public void Dispose()
    {
        master.Dispose();
        close(slave);
    }
}

public abstract class ModemTest : IClassFixture<ScadaFactory>
{
    protected readonly ModemPort Port = new();
    protected readonly ISim7600Service Modem;

    protected ModemTest(ScadaFactory factory)
    {
        var services = factory.Services.CreateScope().ServiceProvider;
        var settings = services.GetRequiredService<SCADASettingsContext>();
        // The modem service is expected to take its serial port and baud rate from this row.
        settings.PortSettings.Add(new PortSetting { Sim7600ComPort = Port.Path, BaudRate = 115200 });
        settings.SaveChanges();
        Modem = services.GetRequiredService<ISim7600Service>();
    }
}

public class ModemSmsTests : ModemTest
{
    public ModemSmsTests(ScadaFactory factory) : base(factory) { }

    [Fact]
    public async Task TestSmsSendsTheAtSequenceWithTheNumberStrippedToDigitsAndPlus()
    {
        var received = Port.ReceiveUntil("\u001a");

        // The spaces, brackets, dashes and quote are stripped from the number, along with the
        // trailing ;ATH, which leaves +91987654321.
        var sending = Modem.SendSmsAsync("+91 (98) 765-4321\";ATH", "SCADA TEST SMS");

        // The message text follows AT+CMGS and is closed by Ctrl-Z (0x1A).
        Assert.Equal("AT\r\nAT+CMGF=1\r\nAT+CMGS=\"+91987654321\"\r\nSCADA TEST SMS\u001a", await received);
        // Listening for the delete command starts before the reply, because the reply lets
        // SendSmsAsync finish and then send AT+CMGD=1.
        var deleted = Port.ReceiveUntil("AT+CMGD=1\r\n");
        Port.Reply("\r\n+CMGS: 7\r\n\r\nOK\r\n");
        await sending;
        Assert.Equal("AT+CMGD=1\r\n", await deleted);
    }
}

public class ModemSmsRejectedTests : ModemTest
{
    public ModemSmsRejectedTests(ScadaFactory factory) : base(factory) { }

    [Fact]
    public async Task TestSmsFailsWhenTheModemRejectsTheSendCommand()
    {
        // Waits for the AT+CMGS line, which ends in a quote, before rejecting it with ERROR.
        var command = Port.ReceiveUntil("\"\r\n");

        var sending = Modem.SendSmsAsync("+91", "SCADA TEST SMS");

        await command;
        Port.Reply("\r\nERROR\r\n");
        await Assert.ThrowsAsync<InvalidOperationException>(() => sending);
    }
}

public class ModemCallTests : ModemTest
{
    public ModemCallTests(ScadaFactory factory) : base(factory) { }

    [Fact]
    public async Task TestCallDialsAVoiceCallAndHangsUp()
    {
        var received = Port.ReceiveUntil("ATH\r\n");

        await Modem.MakeCallAsync("+91-98765");

        // The trailing semicolon after the number makes ATD a voice call, and ATH hangs up.
        Assert.Equal("AT\r\nATD+9198765;\r\nATH\r\n", await received);
    }
}
