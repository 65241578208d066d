/*
 * Answers export links with the rows of one table as a CSV or .xlsx download. The service and
 * table segments pick the data source, and an unknown pair or format returns 404. The optional
 * $filter, $orderBy and $select query values are then applied in that order as dynamic LINQ. The
 * element type's properties set both the column headers and the values read from each row. ToCSV
 * and ToExcel turn those rows into the file's bytes.
 */
using System.Globalization;
using System.Linq.Dynamic.Core;
using System.Text;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Mvc;

namespace SCADAWEB.Controllers
{
    /// <summary>
    /// Serves the export URLs that the services' Export...ToCSV and Export...ToExcel navigate to:
    /// the table's rows after the $filter, $orderBy and $select that Query.ToUrl put in the URL,
    /// as a CSV or an .xlsx file named after fileName.
    /// </summary>
    public class ExportController : Controller
    {
        private readonly SCADAService scadaService;
        private readonly SCADASettingsService settingsService;
        private readonly UserNotificationsService notificationsService;

        public ExportController(SCADAService scadaService, SCADASettingsService settingsService, UserNotificationsService notificationsService)
        {
            this.scadaService = scadaService;
            this.settingsService = settingsService;
            this.notificationsService = notificationsService;
        }

        /// <summary>
        /// A fileName of DeviceAlarmLogs, for example, is served as DeviceAlarmLogs.csv or
        /// DeviceAlarmLogs.xlsx.
        /// </summary>
        [HttpGet("/export/{service}/{table}/{format}(fileName='{fileName}')")]
        public async Task<IActionResult> Export(string service, string table, string format, string fileName)
        {
            // The key joins the two route segments exactly as typed, for example
            // scada/devicealarmlogs. A pair that is not listed falls to null.
            IQueryable items = $"{service}/{table}" switch
            {
                "scada/deviceconfigs" => await scadaService.GetDeviceConfigs(),
                "scada/scadadeviceconfigs" => await scadaService.GetScadaDeviceConfigs(),
                "scada/scadadevicelogs" => await scadaService.GetScadaDeviceLogs(),
                "scada/devicealarmlogs" => await scadaService.GetDeviceAlarmLogs(),
                "scadasettings/portsettings" => await settingsService.GetPortSettings(),
                "usernotifications/usernotifications" => await notificationsService.GetUserNotifications(),
                _ => null
            };

            if (items == null || (format != "csv" && format != "excel"))
            {
                return NotFound();
            }

            // The filter must run before the select, because after projection only the selected
            // columns remain to filter on.
            if (!string.IsNullOrEmpty(Request.Query["$filter"]))
                items = items.Where(Request.Query["$filter"].ToString());

            if (!string.IsNullOrEmpty(Request.Query["$orderBy"]))
                items = items.OrderBy(Request.Query["$orderBy"].ToString());

            // The select projects into a new dynamic type holding just the listed properties.
            // Without it, every property of the entity is exported.
            if (!string.IsNullOrEmpty(Request.Query["$select"]))
                items = items.Select($"new ({Request.Query["$select"]})");

            var columns = items.ElementType.GetProperties();
            // ToDynamicList runs the query. Each row is then flattened into an array of values in
            // the same order as the header columns.
            var rows = items.ToDynamicList().Select(row => columns.Select(c => c.GetValue(row)).ToArray()).ToList();

            return format == "csv"
                ? File(ToCSV(columns.Select(c => c.Name), rows), "text/csv", $"{fileName}.csv")
                : File(ToExcel(columns.Select(c => c.Name), rows), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", $"{fileName}.xlsx");
        }

        private static byte[] ToCSV(IEnumerable<string> header, List<object[]> rows)
        {
            // A field is quoted only if it contains a comma, quote or line break, with inner
            // quotes doubled. For example, a,"b" becomes "a,""b""". Null becomes empty, and
            // invariant culture keeps decimal points as dots.
            static string Field(object value)
            {
                var text = Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
                return text.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0 ? $"\"{text.Replace("\"", "\"\"")}\"" : text;
            }

            var csv = new StringBuilder();
            csv.AppendLine(string.Join(",", header.Select(Field)));
            foreach (var row in rows)
            {
                csv.AppendLine(string.Join(",", row.Select(Field)));
            }

            return Encoding.UTF8.GetBytes(csv.ToString());
        }

        private static byte[] ToExcel(IEnumerable<string> header, List<object[]> rows)
        {
            using var workbook = new XLWorkbook();
            var sheet = workbook.AddWorksheet("Sheet1");
            // The header fills row 1, with the array wrapped so it lays out across as one row.
            sheet.Cell(1, 1).InsertData(new[] { header.ToArray() });
            // Data starts at row 2. An empty export skips the insert, leaving a sheet with just
            // the header.
            if (rows.Count > 0)
            {
                sheet.Cell(2, 1).InsertData(rows);
            }

            using var stream = new MemoryStream();
            workbook.SaveAs(stream);
            // Saving to a memory stream lets the workbook be returned as a byte array once both
            // are disposed.
            return stream.ToArray();
        }
    }
}
