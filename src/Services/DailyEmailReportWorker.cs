/*
 * Runs the daily report once a day at 09:00 local time as a hosted background loop. Each iteration
 * computes the next 09:00, sleeps until then, and calls SendDailyReportsAsync on a service
 * resolved from a new scope. Cancellation ends the loop; any other error is logged and followed by
 * a one-minute pause.
 */
namespace SCADAWEB.Services
{
    public class DailyEmailReportWorker : BackgroundService
    {
        private readonly IServiceScopeFactory _scopeFactory;
        private readonly ILogger<DailyEmailReportWorker> _logger;

        public DailyEmailReportWorker(
            IServiceScopeFactory scopeFactory,
            ILogger<DailyEmailReportWorker> logger)
        {
            _scopeFactory = scopeFactory;
            _logger = logger;
        }

        protected override async Task ExecuteAsync(
            CancellationToken stoppingToken)
        {
            _logger.LogInformation(
                "Daily SCADA Email Worker Started. Report time: 09:00 AM");

            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    var now = DateTime.Now;

                    // At 08:00 the wait is one hour. At exactly 09:00 or later, for example 10:30,
                    // the target moves to tomorrow's 09:00, giving a 22 h 30 min wait, so a
                    // finished run never repeats the same day.
                    var scheduledTime =
                        DateTime.Today.AddHours(9);

                    if (now >= scheduledTime)
                    {
                        scheduledTime =
                            scheduledTime.AddDays(1);
                    }

                    var waitTime =
                        scheduledTime - now;

                    _logger.LogInformation(
                        "Current Time: {Now}",
                        now);

                    _logger.LogInformation(
                        "Next SCADA Report: {NextRun}",
                        scheduledTime);

                    _logger.LogInformation(
                        "Waiting: {WaitTime}",
                        waitTime);

                    // With the stopping token, shutdown makes the delay throw
                    // OperationCanceledException, which the catch below turns into a break.
                    await Task.Delay(
                        waitTime,
                        stoppingToken);

                    if (stoppingToken.IsCancellationRequested)
                        break;

                    _logger.LogInformation(
                        "==============================================");

                    _logger.LogInformation(
                        "09:00 AM - STARTING DAILY SCADA REPORT");

                    _logger.LogInformation(
                        "==============================================");

                    // Scoped services resolved here are disposed when the iteration ends, so each
                    // run gets fresh ones.
                    using var scope = _scopeFactory.CreateScope();

                    var reportService =
                        scope.ServiceProvider
                        .GetRequiredService<IDailyEmailReportService>();

                    await reportService.SendDailyReportsAsync();

                    _logger.LogInformation(
                        "==============================================");

                    _logger.LogInformation(
                        "DAILY SCADA REPORT SENT");

                    _logger.LogInformation(
                        "Report Time: {Time}",
                        DateTime.Now);

                    _logger.LogInformation(
                        "==============================================");
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    _logger.LogError(
                        ex,
                        "Error while sending Daily SCADA Report");

                    // The pause keeps a repeating error from spinning the loop; the next iteration
                    // still waits for the following 09:00.
                    await Task.Delay(
                        TimeSpan.FromMinutes(1),
                        stoppingToken);
                }
            }

            _logger.LogInformation(
                "Daily SCADA Email Worker Stopped.");
        }
    }
}
