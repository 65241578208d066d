/*
 * Answers a GET on api/report/download by loading a location's logged readings for the date range
 * through SCADAService and returning them as a PDF attachment.
 */
using Microsoft.AspNetCore.Mvc;

namespace SCADAWEB.Controllers
{
    /// <summary>
    /// Serves the Report page's download: the PDF of a location's readings between two dates.
    /// </summary>
    [Route("api/report")]
    public class ReportController : Controller
    {
        private readonly SCADAService scadaService;

        public ReportController(SCADAService scadaService)
        {
            this.scadaService = scadaService;
        }

        [HttpGet("download")]
        public async Task<IActionResult> Download(string location, DateTime fromDate, DateTime toDate)
        {
            var logs = await scadaService.GetReportDataAsync(location, fromDate, toDate);
            var pdf = scadaService.GenerateScadaReportPdf(location, fromDate, toDate, logs);

            // Both dates go into the download name as day-month-year, so one location and range
            // always gets the same file name.
            return File(pdf, "application/pdf", $"SCADA_Report_{location}_{fromDate:dd-MM-yyyy}_{toDate:dd-MM-yyyy}.pdf");
        }
    }
}
