namespace SCADAWEB.Services
{
    /// <summary>
    /// Mails the previous day's PDF report of each plant; run by DailyEmailReportWorker.
    /// </summary>
    public interface IDailyEmailReportService
    {
        Task SendDailyReportsAsync();
    }
}
