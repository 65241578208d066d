/*
 * Checks the PDF report three ways: from the page download, from SCADAService directly and from
 * the daily mail job. The PDFs are read back as text with the pdftotext tool, which must be on the
 * path. Data goes into SCADAContext through the test's services, the Report page builds a download
 * address, and a signed-in HTTP client fetches it. The mail tests swap IEmailService for a
 * recorder, or point the real sender at a loopback SMTP peer through Smtp:Host and Smtp:Port.
 */
using System.Diagnostics;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.TestHost;
using SCADAWEB.Components.Pages;
using Microsoft.Extensions.DependencyInjection;
using SCADAWEB.Data;
using SCADAWEB.Models.SCADA;
using SCADAWEB.Models.UserNotifications;
using SCADAWEB.Services;

namespace SCADAWEB.Tests;

public class ReportTests : PageTest
{
    private readonly ScadaFactory factory;

    public ReportTests(ScadaFactory factory) : base(factory) => this.factory = factory;

    private static ScadaDeviceLog Log(string device, string location, decimal value, DateTime at) =>
        new() { DeviceName = device, Location = location, Value = value, LoggedAt = at };

    /// <summary>
    /// The PDF's text, page by page, through poppler's pdftotext.
    /// </summary>
    private static string[] PdfPages(byte[] pdf)
    {
        var file = Path.GetTempFileName();
        File.WriteAllBytes(file, pdf);
        // -layout keeps columns aligned, so the regexes can match a row across its cells. "-"
        // sends the text to standard output, which is read in full before WaitForExit so the pipe
        // cannot fill and stall the tool.
        using var process = Process.Start(new ProcessStartInfo("pdftotext", $"-layout {file} -") { RedirectStandardOutput = true })!;
        var text = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        File.Delete(file);
        // pdftotext ends each page with a form feed. Dropping empty pieces removes the one left
        // after the last page.
        return text.Split('\f', StringSplitOptions.RemoveEmptyEntries);
    }

    [Fact]
    public async Task DownloadReportGivesThePdfOfTheLocationWithAColumnPerDeviceAndHalfHourRows()
    {
        var day = DateTime.Today.AddDays(-1);
        var context = Service<SCADAContext>();
        context.DeviceConfigs.Add(new DeviceConfig { DeviceName = "Boiler", Location = "Plant R", Ipaddress = "127.0.0.1", CreatedAt = day });
        // Boiler has readings at 00:05 and 00:20, both in the first slot. Chiller, which has no
        // configuration, has one at 00:35. Plant S's reading must be left out.
        context.ScadaDeviceLogs.AddRange(
            Log("Boiler", "Plant R", 21.5m, day.AddMinutes(5)),
            Log("Boiler", "Plant R", 99m, day.AddMinutes(20)),
            Log("Chiller", "Plant R", 7m, day.AddMinutes(35)),
            Log("Other", "Plant S", 1m, day.AddMinutes(5)));
        context.SaveChanges();

        var page = Context.Render<Report>();
        page.WaitForAssertion(() => page.FindAll(".rz-dropdown-item").First(item => item.TextContent.Trim() == "Plant R").Click());
        Click(page, "Download Report");
        // bUnit's navigation only records the address, so the download is fetched with a real
        // signed-in client.
        var response = await (await factory.SignedIn()).GetAsync(Context.Services.GetRequiredService<NavigationManager>().Uri);

        Assert.Equal("application/pdf", response.Content.Headers.ContentType!.MediaType);
        // The file name carries the location, the from date and the to date: here yesterday and
        // today.
        Assert.Equal($"SCADA_Report_Plant R_{day:dd-MM-yyyy}_{DateTime.Today:dd-MM-yyyy}.pdf", response.Content.Headers.ContentDisposition!.FileName!.Trim('"'));
        var text = Assert.Single(PdfPages(await response.Content.ReadAsByteArrayAsync()));
        Assert.Contains("Location : Plant R", text);
        Assert.Contains($"From Date : {day:dd-MM-yyyy} 00:00", text);
        Assert.Matches(@"Sl\s+Timestamp\s+Boiler\s+Chiller", text);
        // A slot shows the first reading in it, so 21.50 from 00:05 rather than 99 from 00:20.
        // Where a device has no reading the slot shows 0.00.
        Assert.Matches($@"1\s+{day:dd-MM-yy} 00:00\s+21.50\s+0.00", text);
        Assert.Matches($@"2\s+{day:dd-MM-yy} 00:30\s+0.00\s+7.00", text);
        Assert.DoesNotContain("99.00", text);
        Assert.DoesNotContain("Other", text);
    }

    [Fact]
    public void LongRangeContinuesOnPagesWithTheSameTitle()
    {
        var start = new DateTime(2026, 3, 1);
        // One reading every 30 minutes, each valued by its index. Row 100 is therefore 49.5 hours
        // after the start, 01:30 on the third day, with the value 99.00.
        var logs = Enumerable.Range(0, 100).Select(i => Log("Boiler", "Plant R", i, start.AddMinutes(30 * i))).ToList();
        var service = factory.Services.CreateScope().ServiceProvider.GetRequiredService<SCADAService>();

        var pages = PdfPages(service.GenerateScadaReportPdf("Plant R", start, start.AddDays(3), logs));

        // The rows overflow one page, and every page repeats the report title.
        Assert.True(pages.Length > 1);
        Assert.All(pages, page => Assert.Contains("LANRAVEX SCADA SYSTEM", page));
        Assert.Matches(@"100\s+03-03-26 01:30\s+99.00", pages[^1]);
    }

    /// <summary>
    /// Records each send instead of mailing it; the body and the content type are not kept.
    /// </summary>
    private class RecordingEmailService : IEmailService
    {
        public readonly List<(string To, string Subject, byte[] Attachment, string FileName)> Sent = new();

        public Task SendWithAttachmentAsync(string to, string subject, string body, byte[] attachment, string fileName, string contentType)
        {
            Sent.Add((to, subject, attachment, fileName));
            return Task.CompletedTask;
        }
    }

    [Fact]
    public async Task DailyReportMailsEachPlantsPdfToItsEngineersAndUsersOnce()
    {
        var mail = new RecordingEmailService();
        // WithWebHostBuilder makes a separate host with the recorder registered as the mail
        // sender. ScadaFactory's settings still apply, so this host uses the same database file.
        using var app = factory.WithWebHostBuilder(b => b.ConfigureTestServices(s => s.AddSingleton<IEmailService>(mail)));
        using var scope = app.Services.CreateScope();
        var scada = scope.ServiceProvider.GetRequiredService<SCADAContext>();
        var yesterday = DateTime.Today.AddDays(-1);
        foreach (var plant in new[] { "Plant D", "Plant E" })
        {
            scada.DeviceConfigs.Add(new DeviceConfig { DeviceName = "Boiler", Location = plant, Ipaddress = "127.0.0.1", IsActive = true, CreatedAt = DateTime.Now });
            scada.ScadaDeviceLogs.Add(Log("Boiler", plant, 20m, yesterday.AddHours(9)));
        }
        // A reading from today in Plant E, which the daily report for yesterday must leave out.
        scada.ScadaDeviceLogs.Add(Log("Boiler", "Plant E", 30m, DateTime.Today.AddHours(1)));
        scada.SaveChanges();
        // The second engineer differs from the first only by case and spaces in email, role and
        // department, so no second mail must go out. The user names both plants and gets one mail
        // per plant. The manager gets none, and neither does the engineer of Plant F, which has no
        // devices.
        scope.ServiceProvider.GetRequiredService<UserNotificationsContext>().AddRange(
            new UserNotification { EmpName = "Eng", Email = "eng@plant.local", UserRole = "Engineer", Department = "Plant D" },
            new UserNotification { EmpName = "Eng again", Email = " ENG@plant.local ", UserRole = "engineer", Department = "plant d" },
            new UserNotification { EmpName = "Usr", Email = "usr@plant.local", UserRole = "User", Department = "Plant D, Plant E" },
            new UserNotification { EmpName = "Mgr", Email = "mgr@plant.local", UserRole = "Manager", Department = "Plant D" },
            new UserNotification { EmpName = "Far", Email = "far@plant.local", UserRole = "Engineer", Department = "Plant F" });
        scope.ServiceProvider.GetRequiredService<UserNotificationsContext>().SaveChanges();

        await scope.ServiceProvider.GetRequiredService<IDailyEmailReportService>().SendDailyReportsAsync();

        Assert.Equal(new[] { "Plant D eng@plant.local", "Plant D usr@plant.local", "Plant E usr@plant.local" },
            mail.Sent.Select(m => $"{m.Subject.Split(" - ")[1]} {m.To.Trim().ToLower()}").OrderBy(s => s));
        var plantE = mail.Sent.Single(m => m.Subject.Contains("Plant E"));
        // The attachment name repeats the location and carries yesterday's date.
        Assert.Equal($"SCADA_Report_Plant E_Plant E_{yesterday:dd-MM-yyyy}.pdf", plantE.FileName);
        var text = Assert.Single(PdfPages(plantE.Attachment));
        Assert.Contains("20.00", text);
        Assert.DoesNotContain("30.00", text);
    }

    [Fact]
    public async Task SmtpSenderDeliversTheMailWithItsAttachmentToTheConfiguredServer()
    {
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        // Configuration points the app's email sender at the loopback listener.
        using var app = factory.WithWebHostBuilder(b => b.UseSetting("Smtp:Host", "127.0.0.1").UseSetting("Smtp:Port", ((System.Net.IPEndPoint)listener.LocalEndpoint).Port.ToString()));
        var received = ReceiveOneMail(listener);

        await app.Services.CreateScope().ServiceProvider.GetRequiredService<IEmailService>()
            .SendWithAttachmentAsync("eng@plant.local", "Daily SCADA Report", "Dear Team", new byte[] { 37, 80, 68, 70 }, "report.pdf", "application/pdf");

        var message = await received;
        listener.Stop();
        Assert.Contains("RCPT TO:<eng@plant.local>", message);
        Assert.Contains("Subject: Daily SCADA Report", message);
        Assert.Contains("name=report.pdf", message);
        Assert.Contains(Convert.ToBase64String(new byte[] { 37, 80, 68, 70 }), message);
    }

    /// <summary>
    /// A minimal SMTP peer: accepts one session and returns what the client sent.
    /// </summary>
    private static async Task<string> ReceiveOneMail(System.Net.Sockets.TcpListener listener)
    {
        using var client = await listener.AcceptTcpClientAsync();
        // One reader and one writer share the socket stream. AutoFlush pushes out each reply at
        // once, and SMTP wants CRLF line ends.
        var reader = new StreamReader(client.GetStream());
        var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
        var session = new System.Text.StringBuilder();
        var inData = false;
        await writer.WriteLineAsync("220 test");
        for (var line = await reader.ReadLineAsync(); line != null; line = await reader.ReadLineAsync())
        {
            session.AppendLine(line);
            // Inside DATA every line is message content until a lone dot, which ends the message
            // and is answered with 250.
            if (inData)
            {
                inData = line != ".";
                if (!inData) await writer.WriteLineAsync("250 queued");
            }
            else if (line.StartsWith("DATA"))
            {
                inData = true;
                await writer.WriteLineAsync("354 go on");
            }
            else
            {
                // Any other command gets 250. QUIT gets 221 and ends the session, and the returned
                // transcript includes the client's commands.
                await writer.WriteLineAsync(line.StartsWith("QUIT") ? "221 bye" : "250 ok");
                if (line.StartsWith("QUIT")) break;
            }
        }
        return session.ToString();
    }
}
