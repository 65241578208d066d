/*
 * Serves the SCADA web pages from one database context: list data, trend charts, location and
 * device pickers, and a PDF environmental report. Four tables (device alarm logs, device configs,
 * SCADA device configs and SCADA device logs) each get the same set of members: Excel and CSV
 * export by browser navigation, a queryable list shaped by a Radzen Query through ApplyQuery, a
 * lookup by key, and create, cancel, update and delete. The report takes two calls.
 * GetReportDataAsync thins a location's logs to one per device per half hour.
 * GenerateScadaReportPdf then lays those logs out as a paged A3 table with Min, Avg and Max rows.
 * Every method shares one change tracker, so failed creates and deletes reset their entry state,
 * and Reset can detach everything.
 */
using Radzen;
using SCADAWEB.Models;
using SCADAWEB.Models.SCADA;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using SCADAWEB;
using SCADAWEB.Data;

namespace SCADAWEB
{
    /// <summary>
    /// The pages reach SCADA data through an instance of this class; the static ExportFilter and
    /// ApplyQuery need no instance.
    /// </summary>
    public class SCADAService
    {
        /// <summary>
        /// The single context behind every query and save here. Its change tracker is shared, so an
        /// entity left Added, Modified or Deleted by one method would be written by the next
        /// SaveChanges from any other method. That is why the catch blocks below reset entry
        /// states.
        /// </summary>
        private readonly SCADAWEB.Data.SCADAContext context;
        /// <summary>
        /// Used only by the export methods, to send the browser to server-side export URLs.
        /// </summary>
        private readonly NavigationManager navigationManager;

        private SCADAWEB.Data.SCADAContext Context
        {
            get
            {
                return context;
            }
        }

        /// <summary>
        /// Both dependencies are kept exactly as given; the service opens no context of its own.
        /// </summary>
        public SCADAService(SCADAWEB.Data.SCADAContext context, NavigationManager navigationManager)
        {
            this.context = context;
            this.navigationManager = navigationManager;
        }

        /// <summary>
        /// Detaches every tracked entity, so pending changes are dropped and later queries read
        /// rows fresh instead of returning instances already tracked. Objects held by callers keep
        /// their values but are no longer tracked.
        /// </summary>
        public void Reset() => Context.ChangeTracker.Entries().Where(e => e.Entity != null).ToList().ForEach(e => e.State = EntityState.Detached);

        /// <summary>
        /// A list page's export filter: the grid's column filter and the search box's text over the
        /// given columns. An export URL carries no filter parameters, so the text goes in as a quoted
        /// literal, with its backslashes and quotes escaped.
        /// </summary>
        public static string ExportFilter(string gridFilter, string search, params string[] columns)
        {
            // Backslashes are doubled before quotes are escaped; in the other order, the backslash
            // added before each quote would be doubled as well. Example: the search ab"c\ becomes
            // the literal "ab\"c\\". The search must not be null, since Replace is called on it.
            var text = $"\"{search.Replace("\\", "\\\\").Replace("\"", "\\\"")}\"";
            // An empty grid filter becomes true so the and still parses. Example: an empty
            // gridFilter, search x and columns Name and Location give (true) and
            // (Name.Contains("x") || Location.Contains("x")).
            return $"({(string.IsNullOrEmpty(gridFilter) ? "true" : gridFilter)}) and ({string.Join(" || ", columns.Select(c => $"{c}.Contains({text})"))})";
        }

        /// <summary>
        /// Applies a Radzen query in the order filter, sort, skip, take. Skip must come before take
        /// for paging, so Skip 20 and Top 10 yield rows 21 to 30 of the filtered, sorted set. The
        /// ref parameter replaces the caller's variable with the composed query, and nothing runs
        /// against the database here. A null query leaves items unchanged.
        /// </summary>
        public static void ApplyQuery<T>(ref IQueryable<T> items, Radzen.Query query = null)
        {
            if (query != null)
            {
                // A null or empty filter adds no Where clause at all.
                if (!string.IsNullOrEmpty(query.Filter))
                {
                    // The filter is a System.Linq.Dynamic.Core expression string. When parameters
                    // are given, they fill its @0, @1 placeholders rather than being spliced into
                    // the text.
                    if (query.FilterParameters != null)
                        items = items.Where(query.Filter, query.FilterParameters);
                    else
                        items = items.Where(query.Filter);
                }

                // Uses the dynamic string overload, so the sort comes in as text such as a
                // property name followed by desc.
                if (!string.IsNullOrEmpty(query.OrderBy))
                    items = items.OrderBy(query.OrderBy);

                if (query.Skip.HasValue)
                    items = items.Skip(query.Skip.Value);

                if (query.Top.HasValue)
                    items = items.Take(query.Top.Value);
            }
        }

        /// <summary>
        /// Lists configured locations for pickers. Values are trimmed before Distinct, so " Plant
        /// A" and "Plant A" collapse to one entry. Values that are blank after trimming are
        /// dropped, and nulls are removed first because Trim is applied to every remaining value.
        /// </summary>
        public async Task<List<string>> GetLocationsAsync()
        {
            var locations = await context.DeviceConfigs
                .AsNoTracking()
                .Where(x => x.Location != null)
                .Select(x => x.Location.Trim())
                .Where(x => x != "")
                .Distinct()
                .OrderBy(x => x)
                .ToListAsync();

            return locations;
        }


        /// <summary>
        /// Returns one device's readings at a location as time and value pairs, oldest first, for a
        /// trend chart. Both date bounds are inclusive. Location and device name are compared as
        /// stored, without trimming.
        /// </summary>
        public async Task<List<ScadaTrendData>> GetTrendAsync(
            string location,
            string deviceName,
            DateTime fromDate,
            DateTime toDate)
        {
            var data = await context.ScadaDeviceLogs
                .AsNoTracking()
                .Where(x => x.Location == location
                         && x.DeviceName == deviceName
                         && x.LoggedAt >= fromDate
                         && x.LoggedAt <= toDate)
                .OrderBy(x => x.LoggedAt)
                .Select(x => new ScadaTrendData
                {
                    LogDateTime = x.LoggedAt,
                    TagValue = x.Value
                })
                .ToListAsync();

            return data;
        }

        /// <summary>
        /// Device names come from the log table, not the configs. A device therefore appears only
        /// if it has logged at this location, whether or not it is configured there. Null and empty
        /// names are excluded, and the result is distinct and sorted.
        /// </summary>
        public async Task<List<string>> GetDevicesByLocationAsync(string location)
        {
            var devices = await context.ScadaDeviceLogs
                .AsNoTracking()
                .Where(x => x.Location == location
                         && x.DeviceName != null
                         && x.DeviceName != "")
                .Select(x => x.DeviceName)
                .Distinct()
                .OrderBy(x => x)
                .ToListAsync();

            return devices;
        }


        /// <summary>
        /// Reads the unit from a config matching both location and device name; if several match,
        /// the first row the database yields is used. A missing config and a null unit both return
        /// an empty string, so callers can append it without a null check.
        /// </summary>
        public async Task<string> GetDeviceUnitAsync(string location, string device)
        {
            var unit = await context.DeviceConfigs
                .AsNoTracking()
                .Where(x => x.Location == location && x.DeviceName == device)
                .Select(x => x.Unit)
                .FirstOrDefaultAsync();

            return unit ?? "";
        }
        /// <summary>
        /// Builds the report PDF in memory and returns its bytes. The first A3 landscape page
        /// carries the title, the location and date range, a header row, then Min, Avg and Max rows
        /// per device. One row per half-hour bucket follows, spilling onto new pages that repeat
        /// the title and header. The last page gets the signature lines. Coordinates are in points
        /// from the top-left corner, and device columns share whatever width remains after the
        /// fixed label area and margins.
        /// </summary>
        public byte[] GenerateScadaReportPdf(
        string location,
        DateTime fromDate,
        DateTime toDate,
        List<ScadaDeviceLog> logs)
        {
            using var stream = new MemoryStream();

            var document = new PdfSharpCore.Pdf.PdfDocument();

            var page = document.AddPage();
            page.Size = PdfSharpCore.PageSize.A3;
            page.Orientation = PdfSharpCore.PageOrientation.Landscape;

            var gfx =
                PdfSharpCore.Drawing.XGraphics.FromPdfPage(page);

            var titleFont =
                new PdfSharpCore.Drawing.XFont(
                    "Arial",
                    14,
                    PdfSharpCore.Drawing.XFontStyle.Bold);

            var headerFont =
                new PdfSharpCore.Drawing.XFont(
                    "Arial",
                    9,
                    PdfSharpCore.Drawing.XFontStyle.Bold);

            var bodyFont =
                new PdfSharpCore.Drawing.XFont(
                    "Arial",
                    8);

            // startY is the running vertical position. Each drawn row advances it, and it is reset
            // on every new page.
            double startY = 20;

            // ---------------- LOGO ----------------

            string logoPath = Path.Combine(
            Directory.GetCurrentDirectory(),
            "wwwroot",
            "images",
            "lanravex.png");

            // The logo is optional: if the file is absent, the page is drawn without it. The path
            // is resolved from the process's current working directory.
            if (File.Exists(logoPath))
            {
                using var logo =
                    PdfSharpCore.Drawing.XImage.FromFile(logoPath);

                // The 140 by 40 box at 10,10 keeps the logo left of the centered title and above
                // the location line at y 70.
                gfx.DrawImage(logo,
                    10,
                    10,
                    140,
                    40);
            }

            // ---------------- Title ----------------
            gfx.DrawString(
                "LANRAVEX SCADA SYSTEM",
                titleFont,
                PdfSharpCore.Drawing.XBrushes.Black,
                new PdfSharpCore.Drawing.XRect(
                    0,
                    10,
                    page.Width.Point,
                    20),
                PdfSharpCore.Drawing.XStringFormats.TopCenter);

            // The subtitle sits at y 30, under the title at y 10. Both are centered by spanning
            // the full page width with TopCenter alignment.
            gfx.DrawString(
                "Environmental Monitoring Report",
                headerFont,
                PdfSharpCore.Drawing.XBrushes.Black,
                new PdfSharpCore.Drawing.XRect(
                    0,
                    30,
                    page.Width.Point,
                    20),
                PdfSharpCore.Drawing.XStringFormats.TopCenter);

            // Skips past the logo box, which ends at y 50, before the location line.
            startY = 70;

            gfx.DrawString(
                $"Location : {location}",
                headerFont,
                PdfSharpCore.Drawing.XBrushes.Black,
                20,
                startY);

            startY += 15;

            // Dates print as day-month-four-digit-year with 24-hour time; the To date shares this
            // line at x 250.
            gfx.DrawString(
                $"From Date : {fromDate:dd-MM-yyyy HH:mm}",
                bodyFont,
                PdfSharpCore.Drawing.XBrushes.Black,
                20,
                startY);

            gfx.DrawString(
                $"To Date : {toDate:dd-MM-yyyy HH:mm}",
                bodyFont,
                PdfSharpCore.Drawing.XBrushes.Black,
                250,
                startY);

            // Leaves a 40-point gap between the date line and the table header.
            startY += 40;

            // ---------------- Device Columns ----------------

            var devices =
                logs
                .Select(x => x.DeviceName)
                .Distinct()
                .OrderBy(x => x)
                .ToList();



            // Statistics cover every log passed in, keyed by device name, so a device's Avg
            // reflects all of its rows in logs. The device list above, sorted by name, sets the
            // column order everywhere in the table.
            var statistics =
            logs
            .GroupBy(x => x.DeviceName)
            .ToDictionary(
                g => g.Key,
                g => new
                {
                    Min = g.Min(x => x.Value),
                    Avg = g.Average(x => x.Value),
                    Max = g.Max(x => x.Value)
                });

                // 180 points are reserved: a 10-point left margin, 40 for Sl, 120 for Timestamp
                // and 10 on the right. Example: a 1,000-point-wide page with 4 devices gives (1000
                // - 180) / 4 = 205 points per column.
                double totalWidth = page.Width.Point - 180;

                // With no devices, no device column is ever drawn; the fallback only avoids
                // dividing by zero.
                double colWidth =
                    devices.Count > 0
                    ? totalWidth / devices.Count
                    : totalWidth;

                // colWidth is computed once from the first page and reused on later pages. This
                // holds because every page is created as A3 landscape.
                DrawTableHeader(
                    gfx,
                    bodyFont,
                    devices,
                    startY,
                    colWidth);

            // Header cells are 20 points tall, while statistic and data cells are 18.
            startY += 20;

            // ---------------- Statistics Rows ----------------

            string[] statisticRows =
            {
                "Min",
                "Avg",
                "Max"
            };

            // Each statistic row starts with one 160-point label cell spanning the Sl and
            // Timestamp columns. Device cells therefore start at x 170 and line up with the
            // header.
            foreach (var row in statisticRows)
            {
                double x =10;

                gfx.DrawRectangle(
                    PdfSharpCore.Drawing.XPens.Black,
                    x,
                    startY,
                    160,
                    18);

                gfx.DrawString(
                    row,
                    headerFont,
                    PdfSharpCore.Drawing.XBrushes.Black,
                    new PdfSharpCore.Drawing.XRect(
                        x + 5,
                        startY,
                        160,
                        18),
                    PdfSharpCore.Drawing.XStringFormats.CenterLeft);

                x = 170;

                foreach (var device in devices)
                {
                    decimal value = 0;

                    // Devices and statistics are built from the same device names in logs, so a
                    // match is expected and 0 is only a fallback.
                    if (statistics.TryGetValue(device, out var stats))
                    {
                        // Chooses the field by the row's label. A label in statisticRows that is
                        // neither Min nor Avg falls through to Max.
                        value =
                            row == "Min"
                            ? stats.Min
                            : row == "Avg"
                            ? stats.Avg
                            : stats.Max;
                    }

                    gfx.DrawRectangle(
                        PdfSharpCore.Drawing.XPens.Black,
                        x,
                        startY,
                        colWidth,
                        18);

                    // Values print with two decimals in the current culture, so 23.456 shows as
                    // 23.46.
                    gfx.DrawString(
                        value.ToString("0.00"),
                        bodyFont,
                        PdfSharpCore.Drawing.XBrushes.Black,
                        new PdfSharpCore.Drawing.XRect(
                            x,
                            startY,
                            colWidth,
                            18),
                        PdfSharpCore.Drawing.XStringFormats.Center);

                    x += colWidth;
                }

                startY += 18;
            }

            // ---------------- Data Rows ----------------

            var rows =
                logs
                .GroupBy(x =>
                    new DateTime(
                        x.LoggedAt.Year,
                        x.LoggedAt.Month,
                        x.LoggedAt.Day,
                        x.LoggedAt.Hour,
                        (x.LoggedAt.Minute / 30) * 30,
                        0))
                .OrderBy(x => x.Key)
                .ToList();

            // Rows are half-hour buckets. Each log's time is cut down to its hour plus 0 or 30
            // minutes, with seconds dropped, so 10:47 lands in 10:30 and 10:12 in 10:00. Buckets
            // are sorted by time and numbered from 1 in slNo.
            int slNo = 1;

            foreach (var row in rows)
            {
                // Checked before each row is drawn. A row goes on the current page only while its
                // top is no more than 80 points above the bottom; otherwise a new page is started
                // first.
                if (startY > page.Height.Point - 80)
                {
                    page =
                        document.AddPage();

                    page.Size =
                        PdfSharpCore.PageSize.A3;

                    page.Orientation =
                        PdfSharpCore.PageOrientation.Landscape;

                    gfx =
                        PdfSharpCore.Drawing.XGraphics.FromPdfPage(page);

                    startY = 20;
                      // Continuation pages repeat the title and subtitle, but not the logo,
                      // location or dates, so the header moves up to y 55.
                      gfx.DrawString(
                      "LANRAVEX SCADA SYSTEM",
                      titleFont,
                      PdfSharpCore.Drawing.XBrushes.Black,
                      new PdfSharpCore.Drawing.XRect(
                        0,
                        10,
                        page.Width.Point,
                        20),
                      PdfSharpCore.Drawing.XStringFormats.TopCenter);

                    gfx.DrawString(
                        "Environmental Monitoring Report",
                        headerFont,
                        PdfSharpCore.Drawing.XBrushes.Black,
                        new PdfSharpCore.Drawing.XRect(
                            0,
                            30,
                            page.Width.Point,
                            20),
                        PdfSharpCore.Drawing.XStringFormats.TopCenter);

                    startY = 55;

                    // The header is redrawn with the same devices and colWidth, keeping columns
                    // aligned across pages.
                    DrawTableHeader(
                        gfx,
                        bodyFont,
                        devices,
                        startY,
                        colWidth);

                    startY += 20;
                }

                // Each data row mirrors the header widths: 40 for the serial number, 120 for the
                // bucket time, then one colWidth cell per device.
                double xPos = 10;

                gfx.DrawRectangle(
                    PdfSharpCore.Drawing.XPens.Black,
                    xPos,
                    startY,
                    40,
                    18);

                gfx.DrawString(
                    slNo.ToString(),
                    bodyFont,
                    PdfSharpCore.Drawing.XBrushes.Black,
                    new PdfSharpCore.Drawing.XRect(
                        xPos,
                        startY,
                        40,
                        18),
                    PdfSharpCore.Drawing.XStringFormats.Center);

                xPos += 40;

                gfx.DrawRectangle(
                    PdfSharpCore.Drawing.XPens.Black,
                    xPos,
                    startY,
                    120,
                    18);

                // Shows the bucket start as day-month-two-digit-year with 24-hour time.
                gfx.DrawString(
                    row.Key.ToString("dd-MM-yy HH:mm"),
                    bodyFont,
                    PdfSharpCore.Drawing.XBrushes.Black,
                    new PdfSharpCore.Drawing.XRect(
                        xPos,
                        startY,
                        120,
                        18),
                    PdfSharpCore.Drawing.XStringFormats.Center);

                xPos += 120;

                foreach (var device in devices)
                {
                    // Takes the first log for this device within the bucket, in list order. With
                    // GetReportDataAsync's output there is at most one such log. A device with no
                    // log in the bucket shows 0.00, not a blank.
                    var data =
                        row.FirstOrDefault(d =>
                            d.DeviceName == device);

                    decimal value =
                        data != null
                        ? data.Value
                        : 0;

                    gfx.DrawRectangle(
                        PdfSharpCore.Drawing.XPens.Black,
                        xPos,
                        startY,
                        colWidth,
                        18);

                    gfx.DrawString(
                        value.ToString("0.00"),
                        bodyFont,
                        PdfSharpCore.Drawing.XBrushes.Black,
                        new PdfSharpCore.Drawing.XRect(
                            xPos,
                            startY,
                            colWidth,
                            18),
                        PdfSharpCore.Drawing.XStringFormats.Center);

                    xPos += colWidth;
                }

                startY += 18;
                slNo++;
            }
            // Signatures near bottom of page
            startY = Math.Max(
            startY + 20,
            page.Height.Point - 70);

            // The signature line is placed 70 points above the bottom, or 20 below the last row if
            // that is lower. Example: on a 1,000-point-tall page whose last row ends at 300,
            // max(320, 930) puts the signatures at 930. They appear on the last page only.
            gfx.DrawString(
            "Checked By : __________________",
            headerFont,
            PdfSharpCore.Drawing.XBrushes.Black,
            50,
            startY);

            // The second signature starts 250 points left of the right edge.
            gfx.DrawString(
            "Verified By : __________________",
            headerFont,
            PdfSharpCore.Drawing.XBrushes.Black,
            page.Width.Point - 250,
            startY);



            // Save writes the whole document into the memory stream, and ToArray copies the bytes
            // out before the using block disposes the stream.
            document.Save(stream);

            return stream.ToArray();
        }


        /// <summary>
        /// Draws one header row at height y: Sl (40), Timestamp (120), then one 20-point-tall cell
        /// per device at colWidth. Its widths must stay in step with the statistic and data rows in
        /// GenerateScadaReportPdf, which place their cells at the same x positions.
        /// </summary>
        private void DrawTableHeader(
        PdfSharpCore.Drawing.XGraphics gfx,
        PdfSharpCore.Drawing.XFont bodyFont,
        List<string> devices,
        double y,
        double colWidth)
        {
            double x = 10;

            gfx.DrawRectangle(
                PdfSharpCore.Drawing.XPens.Black,
                x,
                y,
                40,
                20);

            gfx.DrawString(
                "Sl",
                bodyFont,
                PdfSharpCore.Drawing.XBrushes.Black,
                new PdfSharpCore.Drawing.XRect(
                    x,
                    y,
                    40,
                    20),
                PdfSharpCore.Drawing.XStringFormats.Center);

            x += 40;

            gfx.DrawRectangle(
                PdfSharpCore.Drawing.XPens.Black,
                x,
                y,
                120,
                20);

            gfx.DrawString(
                "Timestamp",
                bodyFont,
                PdfSharpCore.Drawing.XBrushes.Black,
                new PdfSharpCore.Drawing.XRect(
                    x,
                    y,
                    120,
                    20),
                PdfSharpCore.Drawing.XStringFormats.Center);

            x += 120;

            // Columns follow the order of devices, which is also the order the data rows use.
            foreach (var device in devices)
            {
                gfx.DrawRectangle(
                    PdfSharpCore.Drawing.XPens.Black,
                    x,
                    y,
                    colWidth,
                    20);

                gfx.DrawString(
                    device,
                    bodyFont,
                    PdfSharpCore.Drawing.XBrushes.Black,
                    new PdfSharpCore.Drawing.XRect(
                        x,
                        y,
                        colWidth,
                        20),
                    PdfSharpCore.Drawing.XStringFormats.Center);

                x += colWidth;
            }
        }


        /// <summary>
        /// Fetches a location's logs within the date range, both ends inclusive, then thins them in
        /// memory to one per device per half-hour bucket. The minute rounding matches the report's
        /// row buckets. So when this output goes to GenerateScadaReportPdf, each row holds at most
        /// one value per device, and Min, Avg and Max cover these samples rather than every raw
        /// log.
        /// </summary>
        public async Task<List<ScadaDeviceLog>> GetReportDataAsync(
        string location,
        DateTime fromDate,
        DateTime toDate)
        {
            var logs =
                await context.ScadaDeviceLogs
                    .AsNoTracking()
                    .Where(x =>
                        x.Location == location &&
                        x.LoggedAt >= fromDate &&
                        x.LoggedAt <= toDate)
                    .OrderBy(x => x.LoggedAt)
                    .ToListAsync();

            // Runs in memory after ToListAsync. The list is already ordered by LoggedAt and
            // GroupBy keeps that order within each group, so First keeps the earliest log in a
            // bucket: readings at 10:05 and 10:20 for one device keep 10:05. The final OrderBy
            // restores time order after grouping.
            return logs
                .GroupBy(x => new
                {
                    x.DeviceName,
                    x.LoggedAt.Year,
                    x.LoggedAt.Month,
                    x.LoggedAt.Day,
                    x.LoggedAt.Hour,
                    Minute = (x.LoggedAt.Minute / 30) * 30
                })
                .Select(g => g.First())
                .OrderBy(x => x.LoggedAt)
                .ToList();
        }


        /// <summary>
        /// Exports use a full browser load (forceLoad true) of a server export URL, bypassing
        /// Blazor's client-side router. With a query, ToUrl appends its options to the URL. A file
        /// name is URL-encoded, and a missing one becomes Export.
        /// </summary>
        public async Task ExportDeviceAlarmLogsToExcel(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/scada/devicealarmlogs/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/scada/devicealarmlogs/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        /// <summary>
        /// Identical to the Excel export except for the csv segment in the route.
        /// </summary>
        public async Task ExportDeviceAlarmLogsToCSV(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/scada/devicealarmlogs/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/scada/devicealarmlogs/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }


        /// <summary>
        /// Builds a tracked query but does not run it. Expand is a comma-separated list of
        /// navigation paths; each is trimmed and passed to the string overload of Include.
        /// ApplyQuery then adds filter, sort and paging. Task.FromResult only wraps the queryable.
        /// </summary>
        public async Task<IQueryable<SCADAWEB.Models.SCADA.DeviceAlarmLog>> GetDeviceAlarmLogs(Query query = null)
        {
            var items = Context.DeviceAlarmLogs.AsQueryable();

            if (query != null)
            {
                if (!string.IsNullOrEmpty(query.Expand))
                {
                    var propertiesToExpand = query.Expand.Split(',');
                    foreach (var p in propertiesToExpand)
                    {
                        items = items.Include(p.Trim());
                    }
                }

                ApplyQuery(ref items, query);
            }

            return await Task.FromResult(items);
        }

        /// <summary>
        /// Reads without tracking, so the returned instance is detached, and a missing id gives
        /// null. Edits to it are saved through UpdateDeviceAlarmLog, which copies its values onto a
        /// tracked row.
        /// </summary>
        public async Task<SCADAWEB.Models.SCADA.DeviceAlarmLog> GetDeviceAlarmLogByLogId(long logid)
        {
            var items = Context.DeviceAlarmLogs
                              .AsNoTracking()
                              .Where(i => i.LogId == logid);


            var itemToReturn = items.FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        /// <summary>
        /// Unlike GetLocationsAsync, this lists locations of active configs only, as stored: values
        /// are not trimmed, and null or blank locations are not filtered out.
        /// </summary>
        public async Task<List<string>> GetDistinctLocationsAsync()
        {
            var data = await context.DeviceConfigs
                                    .Where(x => x.IsActive)
                                    .Select(x => x.Location)
                                    .Distinct()
                                    .OrderBy(x => x)
                                    .ToListAsync();
            return data;
        }

        /// <summary>
        /// Rejects an entity whose LogId already exists, throwing "Item already available". If
        /// SaveChanges fails, the entity is detached rather than left Added, where the next save on
        /// this shared context would try to insert it again. The exception is then rethrown.
        /// </summary>
        public async Task<SCADAWEB.Models.SCADA.DeviceAlarmLog> CreateDeviceAlarmLog(SCADAWEB.Models.SCADA.DeviceAlarmLog devicealarmlog)
        {
            var itemToInsert = Context.DeviceAlarmLogs.Where(i => i.LogId == devicealarmlog.LogId).FirstOrDefault();

            if (itemToInsert != null)
            {
                throw new Exception("Item already available");
            }

            try
            {
                Context.DeviceAlarmLogs.Add(devicealarmlog);
                Context.SaveChanges();
            }
            catch
            {
                Context.Entry(devicealarmlog).State = EntityState.Detached;
                throw;
            }

            return devicealarmlog;
        }
        /// <summary>
        /// Reverts an edited, tracked entity: its current values are reset to the originals loaded
        /// from the database, and the entry is marked Unchanged. Entities in any other state,
        /// including ones this context does not track, come back untouched.
        /// </summary>
        public async Task<SCADAWEB.Models.SCADA.DeviceAlarmLog> CancelDeviceAlarmLogChanges(SCADAWEB.Models.SCADA.DeviceAlarmLog item)
        {
            var entityToCancel = Context.Entry(item);
            if (entityToCancel.State == EntityState.Modified)
            {
                entityToCancel.CurrentValues.SetValues(entityToCancel.OriginalValues);
                entityToCancel.State = EntityState.Unchanged;
            }

            return item;
        }

        /// <summary>
        /// Finds the tracked row by the passed entity's own LogId. SetValues copies the entity's
        /// property values onto that row, and marking the entry Modified makes the save write every
        /// column, not only those that changed. The passed object is returned, not the tracked one.
        /// </summary>
        public async Task<SCADAWEB.Models.SCADA.DeviceAlarmLog> UpdateDeviceAlarmLog(long logid, SCADAWEB.Models.SCADA.DeviceAlarmLog devicealarmlog)
        {
            var itemToUpdate = Context.DeviceAlarmLogs.Where(i => i.LogId == devicealarmlog.LogId).FirstOrDefault();

            if (itemToUpdate == null)
            {
               throw new Exception("Item no longer available");
            }

            var entryToUpdate = Context.Entry(itemToUpdate);
            entryToUpdate.CurrentValues.SetValues(devicealarmlog);
            entryToUpdate.State = EntityState.Modified;

            Context.SaveChanges();

            return devicealarmlog;
        }

        /// <summary>
        /// Throws "Item no longer available" when the id is missing. Remove only marks the row
        /// Deleted. If SaveChanges then fails, the entry goes back to Unchanged so a later save on
        /// this context does not repeat the delete, and the exception is rethrown.
        /// </summary>
        public async Task<SCADAWEB.Models.SCADA.DeviceAlarmLog> DeleteDeviceAlarmLog(long logid)
        {
            var itemToDelete = Context.DeviceAlarmLogs.Where(i => i.LogId == logid).FirstOrDefault();

            if (itemToDelete == null)
            {
               throw new Exception("Item no longer available");
            }

            Context.DeviceAlarmLogs.Remove(itemToDelete);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                Context.Entry(itemToDelete).State = EntityState.Unchanged;
                throw;
            }

            return itemToDelete;
        }
        /// <summary>
        /// Device-config exports use the same full-load navigation as the alarm-log exports, on the
        /// deviceconfigs route.
        /// </summary>
        public async Task ExportDeviceConfigsToExcel(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/scada/deviceconfigs/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/scada/deviceconfigs/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task ExportDeviceConfigsToCSV(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/scada/deviceconfigs/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/scada/deviceconfigs/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }


        /// <summary>
        /// Builds a query the same way as GetDeviceAlarmLogs, over device configs. Results are
        /// tracked, so changes made to them are picked up by the next SaveChanges.
        /// </summary>
        public async Task<IQueryable<SCADAWEB.Models.SCADA.DeviceConfig>> GetDeviceConfigs(Query query = null)
        {
            var items = Context.DeviceConfigs.AsQueryable();

            if (query != null)
            {
                if (!string.IsNullOrEmpty(query.Expand))
                {
                    var propertiesToExpand = query.Expand.Split(',');
                    foreach (var p in propertiesToExpand)
                    {
                        items = items.Include(p.Trim());
                    }
                }

                ApplyQuery(ref items, query);
            }

            return await Task.FromResult(items);
        }

        /// <summary>
        /// Returns tracked entities for the active configs at one location, sorted by device name.
        /// The location must match the stored value exactly.
        /// </summary>
        public async Task<List<DeviceConfig>> GetDeviceConfigsByLocationAsync(string location)
        {
            var data =
                await Context.DeviceConfigs
                    .Where(x => x.IsActive && x.Location == location)
                    .OrderBy(x => x.DeviceName)
                    .ToListAsync();

            return data;
        }

        /// <summary>
        /// Untracked read by ConfigId; returns null when no row matches.
        /// </summary>
        public async Task<SCADAWEB.Models.SCADA.DeviceConfig> GetDeviceConfigByConfigId(int configid)
        {
            var items = Context.DeviceConfigs
                              .AsNoTracking()
                              .Where(i => i.ConfigId == configid);


            var itemToReturn = items.FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        /// <summary>
        /// Same duplicate check and failure rollback as CreateDeviceAlarmLog, keyed on ConfigId.
        /// </summary>
        public async Task<SCADAWEB.Models.SCADA.DeviceConfig> CreateDeviceConfig(SCADAWEB.Models.SCADA.DeviceConfig deviceconfig)
        {
            var itemToInsert = Context.DeviceConfigs.Where(i => i.ConfigId == deviceconfig.ConfigId).FirstOrDefault();

            if (itemToInsert != null)
            {
                throw new Exception("Item already available");
            }

            try
            {
                Context.DeviceConfigs.Add(deviceconfig);
                Context.SaveChanges();
            }
            catch
            {
                Context.Entry(deviceconfig).State = EntityState.Detached;
                throw;
            }

            return deviceconfig;
        }
        /// <summary>
        /// Only Modified entries are reverted to their original values; all others are returned as
        /// they are.
        /// </summary>
        public async Task<SCADAWEB.Models.SCADA.DeviceConfig> CancelDeviceConfigChanges(SCADAWEB.Models.SCADA.DeviceConfig item)
        {
            var entityToCancel = Context.Entry(item);
            if (entityToCancel.State == EntityState.Modified)
            {
                entityToCancel.CurrentValues.SetValues(entityToCancel.OriginalValues);
                entityToCancel.State = EntityState.Unchanged;
            }

            return item;
        }

        /// <summary>
        /// Finds the tracked row by the entity's own ConfigId, copies the values over and writes
        /// every column on save.
        /// </summary>
        public async Task<SCADAWEB.Models.SCADA.DeviceConfig> UpdateDeviceConfig(int configid, SCADAWEB.Models.SCADA.DeviceConfig deviceconfig)
        {
            var itemToUpdate = Context.DeviceConfigs.Where(i => i.ConfigId == deviceconfig.ConfigId).FirstOrDefault();

            if (itemToUpdate == null)
            {
               throw new Exception("Item no longer available");
            }

            var entryToUpdate = Context.Entry(itemToUpdate);
            entryToUpdate.CurrentValues.SetValues(deviceconfig);
            entryToUpdate.State = EntityState.Modified;

            Context.SaveChanges();

            return deviceconfig;
        }

        /// <summary>
        /// A failed save puts the entry back to Unchanged, so the pending delete is not retried by
        /// a later save.
        /// </summary>
        public async Task<SCADAWEB.Models.SCADA.DeviceConfig> DeleteDeviceConfig(int configid)
        {
            var itemToDelete = Context.DeviceConfigs.Where(i => i.ConfigId == configid).FirstOrDefault();

            if (itemToDelete == null)
            {
               throw new Exception("Item no longer available");
            }

            Context.DeviceConfigs.Remove(itemToDelete);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                Context.Entry(itemToDelete).State = EntityState.Unchanged;
                throw;
            }

            return itemToDelete;
        }
        /// <summary>
        /// Same navigation export as the other tables, on the scadadeviceconfigs route.
        /// </summary>
        public async Task ExportScadaDeviceConfigsToExcel(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/scada/scadadeviceconfigs/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/scada/scadadeviceconfigs/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task ExportScadaDeviceConfigsToCSV(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/scada/scadadeviceconfigs/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/scada/scadadeviceconfigs/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }


        /// <summary>
        /// Tracked query with comma-separated includes and ApplyQuery, built the same way as the
        /// other list methods.
        /// </summary>
        public async Task<IQueryable<SCADAWEB.Models.SCADA.ScadaDeviceConfig>> GetScadaDeviceConfigs(Query query = null)
        {
            var items = Context.ScadaDeviceConfigs.AsQueryable();

            if (query != null)
            {
                if (!string.IsNullOrEmpty(query.Expand))
                {
                    var propertiesToExpand = query.Expand.Split(',');
                    foreach (var p in propertiesToExpand)
                    {
                        items = items.Include(p.Trim());
                    }
                }

                ApplyQuery(ref items, query);
            }

            return await Task.FromResult(items);
        }

        /// <summary>
        /// Untracked read by ConfigId, null when absent; edits go back through
        /// UpdateScadaDeviceConfig.
        /// </summary>
        public async Task<SCADAWEB.Models.SCADA.ScadaDeviceConfig> GetScadaDeviceConfigByConfigId(int configid)
        {
            var items = Context.ScadaDeviceConfigs
                              .AsNoTracking()
                              .Where(i => i.ConfigId == configid);


            var itemToReturn = items.FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        /// <summary>
        /// Throws if the ConfigId already exists; on a failed save, detaches the entity so it is
        /// not inserted by a later save.
        /// </summary>
        public async Task<SCADAWEB.Models.SCADA.ScadaDeviceConfig> CreateScadaDeviceConfig(SCADAWEB.Models.SCADA.ScadaDeviceConfig scadadeviceconfig)
        {
            var itemToInsert = Context.ScadaDeviceConfigs.Where(i => i.ConfigId == scadadeviceconfig.ConfigId).FirstOrDefault();

            if (itemToInsert != null)
            {
                throw new Exception("Item already available");
            }

            try
            {
                Context.ScadaDeviceConfigs.Add(scadadeviceconfig);
                Context.SaveChanges();
            }
            catch
            {
                Context.Entry(scadadeviceconfig).State = EntityState.Detached;
                throw;
            }

            return scadadeviceconfig;
        }
        /// <summary>
        /// Restores original values only for entries in the Modified state.
        /// </summary>
        public async Task<SCADAWEB.Models.SCADA.ScadaDeviceConfig> CancelScadaDeviceConfigChanges(SCADAWEB.Models.SCADA.ScadaDeviceConfig item)
        {
            var entityToCancel = Context.Entry(item);
            if (entityToCancel.State == EntityState.Modified)
            {
                entityToCancel.CurrentValues.SetValues(entityToCancel.OriginalValues);
                entityToCancel.State = EntityState.Unchanged;
            }

            return item;
        }

        /// <summary>
        /// Finds the row by the passed entity's ConfigId and marks every column modified before
        /// saving.
        /// </summary>
        public async Task<SCADAWEB.Models.SCADA.ScadaDeviceConfig> UpdateScadaDeviceConfig(int configid, SCADAWEB.Models.SCADA.ScadaDeviceConfig scadadeviceconfig)
        {
            var itemToUpdate = Context.ScadaDeviceConfigs.Where(i => i.ConfigId == scadadeviceconfig.ConfigId).FirstOrDefault();

            if (itemToUpdate == null)
            {
               throw new Exception("Item no longer available");
            }

            var entryToUpdate = Context.Entry(itemToUpdate);
            entryToUpdate.CurrentValues.SetValues(scadadeviceconfig);
            entryToUpdate.State = EntityState.Modified;

            Context.SaveChanges();

            return scadadeviceconfig;
        }

        /// <summary>
        /// Removes by ConfigId; a failed save resets the entry to Unchanged and rethrows.
        /// </summary>
        public async Task<SCADAWEB.Models.SCADA.ScadaDeviceConfig> DeleteScadaDeviceConfig(int configid)
        {
            var itemToDelete = Context.ScadaDeviceConfigs.Where(i => i.ConfigId == configid).FirstOrDefault();

            if (itemToDelete == null)
            {
               throw new Exception("Item no longer available");
            }

            Context.ScadaDeviceConfigs.Remove(itemToDelete);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                Context.Entry(itemToDelete).State = EntityState.Unchanged;
                throw;
            }

            return itemToDelete;
        }
        /// <summary>
        /// Same navigation export as the other tables, on the scadadevicelogs route.
        /// </summary>
        public async Task ExportScadaDeviceLogsToExcel(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/scada/scadadevicelogs/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/scada/scadadevicelogs/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async Task ExportScadaDeviceLogsToCSV(Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/scada/scadadevicelogs/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/scada/scadadevicelogs/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }


        /// <summary>
        /// Tracked query over the log table, shaped by Expand and ApplyQuery exactly as in the
        /// other list methods.
        /// </summary>
        public async Task<IQueryable<SCADAWEB.Models.SCADA.ScadaDeviceLog>> GetScadaDeviceLogs(Query query = null)
        {
            var items = Context.ScadaDeviceLogs.AsQueryable();

            if (query != null)
            {
                if (!string.IsNullOrEmpty(query.Expand))
                {
                    var propertiesToExpand = query.Expand.Split(',');
                    foreach (var p in propertiesToExpand)
                    {
                        items = items.Include(p.Trim());
                    }
                }

                ApplyQuery(ref items, query);
            }

            return await Task.FromResult(items);
        }

        /// <summary>
        /// Untracked read by LogId; returns null when no log has that id.
        /// </summary>
        public async Task<SCADAWEB.Models.SCADA.ScadaDeviceLog> GetScadaDeviceLogByLogId(long logid)
        {
            var items = Context.ScadaDeviceLogs
                              .AsNoTracking()
                              .Where(i => i.LogId == logid);


            var itemToReturn = items.FirstOrDefault();

            return await Task.FromResult(itemToReturn);
        }

        /// <summary>
        /// Throws if the LogId already exists. A failed insert is detached so it cannot resurface
        /// in another method's save.
        /// </summary>
        public async Task<SCADAWEB.Models.SCADA.ScadaDeviceLog> CreateScadaDeviceLog(SCADAWEB.Models.SCADA.ScadaDeviceLog scadadevicelog)
        {
            var itemToInsert = Context.ScadaDeviceLogs.Where(i => i.LogId == scadadevicelog.LogId).FirstOrDefault();

            if (itemToInsert != null)
            {
                throw new Exception("Item already available");
            }

            try
            {
                Context.ScadaDeviceLogs.Add(scadadevicelog);
                Context.SaveChanges();
            }
            catch
            {
                Context.Entry(scadadevicelog).State = EntityState.Detached;
                throw;
            }

            return scadadevicelog;
        }
        /// <summary>
        /// Returns the log with its original values restored if it was Modified, or untouched
        /// otherwise.
        /// </summary>
        public async Task<SCADAWEB.Models.SCADA.ScadaDeviceLog> CancelScadaDeviceLogChanges(SCADAWEB.Models.SCADA.ScadaDeviceLog item)
        {
            var entityToCancel = Context.Entry(item);
            if (entityToCancel.State == EntityState.Modified)
            {
                entityToCancel.CurrentValues.SetValues(entityToCancel.OriginalValues);
                entityToCancel.State = EntityState.Unchanged;
            }

            return item;
        }

        /// <summary>
        /// Finds the tracked log by the passed entity's LogId, copies all values onto it and saves
        /// every column.
        /// </summary>
        public async Task<SCADAWEB.Models.SCADA.ScadaDeviceLog> UpdateScadaDeviceLog(long logid, SCADAWEB.Models.SCADA.ScadaDeviceLog scadadevicelog)
        {
            var itemToUpdate = Context.ScadaDeviceLogs.Where(i => i.LogId == scadadevicelog.LogId).FirstOrDefault();

            if (itemToUpdate == null)
            {
               throw new Exception("Item no longer available");
            }

            var entryToUpdate = Context.Entry(itemToUpdate);
            entryToUpdate.CurrentValues.SetValues(scadadevicelog);
            entryToUpdate.State = EntityState.Modified;

            Context.SaveChanges();

            return scadadevicelog;
        }

        /// <summary>
        /// Removes by LogId. On a failed save the entry is reset to Unchanged, so the shared
        /// tracker holds no pending delete, and the exception is rethrown.
        /// </summary>
        public async Task<SCADAWEB.Models.SCADA.ScadaDeviceLog> DeleteScadaDeviceLog(long logid)
        {
            var itemToDelete = Context.ScadaDeviceLogs.Where(i => i.LogId == logid).FirstOrDefault();

            if (itemToDelete == null)
            {
               throw new Exception("Item no longer available");
            }

            Context.ScadaDeviceLogs.Remove(itemToDelete);

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                Context.Entry(itemToDelete).State = EntityState.Unchanged;
                throw;
            }

            return itemToDelete;
        }
    }
}
