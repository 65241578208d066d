/*
 * Builds and emails a daily SCADA PDF report per plant for the previous calendar day.
 * SendDailyReportsAsync drives the whole run. It collects plant names from the comma-separated
 * Department field of user notification rows. For each plant it picks Engineer and User
 * recipients, finds active device-config locations matching the plant, reads each location's logs
 * through SCADAService, renders a PDF and mails it to the recipients. Failures are contained per
 * recipient, per location and per plant, and an outer catch keeps any remaining exception from
 * reaching the caller; counters gathered along the way are logged as a summary at the end.
 */
using Microsoft.EntityFrameworkCore;
using SCADAWEB.Data;
using SCADAWEB.Models.SCADA;
using SCADAWEB.Models.UserNotifications;

namespace SCADAWEB.Services
{
    /// <summary>
    /// Holds two database contexts and reads both with AsNoTracking; nothing in this class saves
    /// changes to either.
    /// </summary>
    public class DailyEmailReportService : IDailyEmailReportService
    {
        private readonly SCADAContext _context;
        private readonly UserNotificationsContext _userContext;
        private readonly SCADAService _scadaService;
        private readonly IEmailService _emailService;
        private readonly ILogger<DailyEmailReportService> _logger;

        public DailyEmailReportService(
            SCADAContext context,
            UserNotificationsContext userContext,
            SCADAService scadaService,
            IEmailService emailService,
            ILogger<DailyEmailReportService> logger)
        {
            _context = context;
            _userContext = userContext;
            _scadaService = scadaService;
            _emailService = emailService;
            _logger = logger;
        }

        public async Task SendDailyReportsAsync()
        {
            try
            {
                _logger.LogInformation("============================================");
                _logger.LogInformation("Daily SCADA Report Started");
                _logger.LogInformation("============================================");

                // Department = Plant Name
                var departments = await GetDepartmentsAsync();

                // With no plant names there is nothing to route, so the run ends before the date
                // range or summary is logged.
                if (departments.Count == 0)
                {
                    _logger.LogWarning("No departments/plants found in UserNotifications.");
                    return;
                }

                _logger.LogInformation(
                    "Total Departments/Plants Found: {Count}",
                    departments.Count);

                // DateTime.Today is local midnight, so the report window follows the server's
                // local clock.
                var today = DateTime.Today;

                // Example: If time is 9 AM, report will be yesterday 00:00 - yesterday 23:59
                var fromDate = today.AddDays(-1);
                // Subtracting one tick from midnight gives the last instant of yesterday,
                // 23:59:59.9999999. A run at 09:00 therefore covers yesterday 00:00:00 through
                // that instant and nothing from today.
                var toDate = today.AddTicks(-1);

                _logger.LogInformation(
                    "Report Date Range: {FromDate} to {ToDate}",
                    fromDate,
                    toDate);

                // departmentReportCount grows once per location whose mail reached at least one
                // recipient, so one plant can add more than one. noDataDepartmentCount counts
                // plants with no locations or no logs, and errorDepartmentCount counts plants
                // whose own try block threw. Plants skipped for lacking recipients add to none of
                // these.
                int departmentReportCount = 0;
                int noDataDepartmentCount = 0;
                int errorDepartmentCount = 0;

                foreach (var department in departments)
                {
                    // This try only sees exceptions from the recipient and location queries,
                    // because the location loops below catch their own errors.
                    try
                    {
                        _logger.LogInformation("--------------------------------------------");
                        _logger.LogInformation(
                            "Processing Department/Plant: {Department}",
                            department);

                        var recipients =
                            await GetReportRecipientsForDepartmentAsync(department);

                        // Recipients are checked before locations, so no SCADA data is read for a
                        // plant nobody would receive.
                        if (recipients.Count == 0)
                        {
                            _logger.LogWarning(
                                "No recipients found for Department={Department}",
                                department);

                            continue;
                        }

                        _logger.LogInformation(
                            "Recipients for {Department}: {Count}",
                            department,
                            recipients.Count);

                        var locations =
                            await GetLocationsForDepartmentAsync(department);

                        if (locations.Count == 0)
                        {
                            _logger.LogWarning(
                                "No SCADA locations found for Department={Department}",
                                department);

                            noDataDepartmentCount++;
                            continue;
                        }

                        _logger.LogInformation(
                            "Department={Department}, Locations={Count}",
                            department,
                            locations.Count);
                        // The first pass gathers every location's logs only to decide whether the
                        // plant has any data at all; the gathered list is not used to build the
                        // PDFs.
                        var allDepartmentLogs = new List<ScadaDeviceLog>();
                        foreach (var location in locations)
                        {
                            // A failing read is logged and treated like a location without data,
                            // and the remaining locations are still read.
                            try
                            {
                                _logger.LogInformation(
                                    "Reading SCADA data. Department={Department}, Location={Location}",
                                    department,
                                    location);
                                var logs =
                           await _scadaService
                           .GetReportDataAsync(location, fromDate, toDate);
                                if (logs == null || logs.Count == 0)
                                {
                                    _logger.LogWarning(
                                        "No data found. Department={Department}, Location={Location}",
                                        department,
                                        location);
                                    continue;
                                }
                                _logger.LogInformation(
                                    "Data found. Department={Department}, Location={Location}, Records={Count}",
                                    department,
                                    location,
                                    logs.Count);
                                foreach (var log in logs)
                                {
                                    allDepartmentLogs.Add(log);
                                }
                            }
                            catch (Exception ex)
                            {
                                _logger.LogError(
                                    ex,
                                    "Error reading SCADA data. Department={Department}, Location={Location}",
                                    department,
                                    location);
                            }
                        }
                        // If every location returned nothing or threw, the plant counts as having
                        // no data.
                        if (allDepartmentLogs.Count == 0)
                        {
                            _logger.LogWarning(
                                "NO SCADA DATA for Department={Department}",
                                department);
                            noDataDepartmentCount++;
                            continue;
                        }
                        // The second pass reads each location again for the same range and builds
                        // and sends one PDF per location. A location that now returns nothing is
                        // skipped without a log entry.
                        foreach (var location in locations)
                        {
                            try
                            {
                                var scadaData = await _scadaService
                       .GetReportDataAsync(location, fromDate, toDate);
                                if (scadaData == null ||
                                    scadaData.Count == 0)
                                {
                                    continue;
                                }
                                var pdf =
                                    _scadaService.GenerateScadaReportPdf(
                                        location,
                                        fromDate,
                                        toDate,
                                        scadaData);

                                // An empty PDF is logged and skipped rather than mailed.
                                if (pdf == null || pdf.Length == 0)
                                {
                                    _logger.LogWarning(
                                        "Empty PDF generated. Department={Department}, Location={Location}",
                                        department,
                                        location);

                                    continue;
                                }
                                var safeDepartment =
                                    MakeSafeFileName(department);

                                var safeLocation =
                                    MakeSafeFileName(location);

                                // Plant and location are sanitized, and the report day is appended
                                // as dd-MM-yyyy; for example, plant and location "North/1" both
                                // become "North_1" in the name.
                                var fileName =
                                    $"SCADA_Report_{safeDepartment}_{safeLocation}_{fromDate:dd-MM-yyyy}.pdf";

                                // SendEmailAsync logs per-recipient failures and throws only when
                                // every email failed, so the report then counts as failed.
                                await SendEmailAsync(
                                    location,
                                    department,
                                    fromDate,
                                    toDate,
                                    pdf,
                                    fileName,
                                    recipients);

                                // Reached only when SendEmailAsync returned, meaning at least one
                                // recipient was sent the PDF.
                                departmentReportCount++;

                                _logger.LogInformation(
                                    "Report sent successfully. Department={Department}, Location={Location}",
                                    department,
                                    location);
                            }
                            catch (Exception ex)
                            {
                                // Covers the read, the PDF build and the all-recipients-failed
                                // exception; the location is then not counted as sent.
                                _logger.LogError(
                                    ex,
                                    "Report generation failed. Department={Department}, Location={Location}",
                                    department,
                                    location);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Counted once per plant, even if the exception came before any location
                        // was looked at.
                        errorDepartmentCount++;

                        _logger.LogError(
                            ex,
                            "Error processing Department={Department}",
                            department);
                    }
                }

                _logger.LogInformation("============================================");
                _logger.LogInformation("DAILY SCADA REPORT SUMMARY");
                _logger.LogInformation(
                    "Total Departments : {Count}",
                    departments.Count);
                _logger.LogInformation(
                    "Reports Sent      : {Count}",
                    departmentReportCount);
                _logger.LogInformation(
                    "No Data Departments: {Count}",
                    noDataDepartmentCount);
                _logger.LogInformation(
                    "Department Errors : {Count}",
                    errorDepartmentCount);
                _logger.LogInformation("============================================");
                _logger.LogInformation("Daily SCADA Report Completed.");
            }
            catch (Exception ex)
            {
                // Any exception escaping the plant loop is logged and swallowed, so the caller
                // sees normal completion and no summary is logged.
                _logger.LogError(
                    ex,
                    "Daily SCADA Report Failed.");
            }
        }


        /// <summary>
        /// Department = Plant Name
        /// </summary>
        private async Task<List<string>> GetDepartmentsAsync()
        {
            // Null and empty Department values are dropped in the query; whitespace-only values
            // come back and are dropped by the loop.
            var rawDepartments = await _userContext.UserNotifications
                         .AsNoTracking()
                         .Where(x =>
                             x.Department != null &&
                             x.Department != "")
                         .Select(x => x.Department!)
                         .ToListAsync();

            var departments = new List<string>();

            foreach (var item in rawDepartments)
            {
                if (string.IsNullOrWhiteSpace(item))
                    continue;

                // One Department value may list several plants: "A, ,B " splits into "A" and "B"
                // because of TrimEntries and RemoveEmptyEntries.
                var splitDepartments =
                    item.Split(
                        ',',
                        StringSplitOptions.RemoveEmptyEntries |
                        StringSplitOptions.TrimEntries);

                foreach (var dept in splitDepartments)
                {
                    if (!string.IsNullOrWhiteSpace(dept))
                    {
                        departments.Add(dept.Trim());
                    }
                }
            }

            // Duplicates are removed ignoring case, keeping the spelling seen first, so "Plant1"
            // and "PLANT1" become one entry; the result is then sorted with the default string
            // comparer.
            return departments
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(x => x)
                .ToList();
        }

        private async Task<List<string>> GetLocationsForDepartmentAsync(
    string department)
        {
            // Only active configs whose Location equals the plant name are returned, so the plant
            // name itself is the location key. The equality test runs in the database query.
            var locations = await _context.DeviceConfigs
                .AsNoTracking()
                .Where(x =>
                    x.IsActive &&
                    x.Location != null &&
                    x.Location == department &&
                    x.Location != "")
                .Select(x => x.Location!)
                .Distinct()
                .OrderBy(x => x)
                .ToListAsync();

            return locations;
        }

        private async Task<List<UserNotification>>
            GetReportRecipientsForDepartmentAsync(
                string department)
        {
            // Loads every user with a non-empty Email, then splits and matches role and
            // comma-separated Department in memory.
            var allUsers = await _userContext.UserNotifications
                .AsNoTracking()
                .Where(x =>
                    x.Email != null &&
                    x.Email != "")
                .ToListAsync();

            var filteredUsers = new List<UserNotification>();

            foreach (var user in allUsers)
            {
                // Role is trimmed and compared ignoring case, so " engineer " qualifies; a null
                // role becomes empty and is rejected by the check below.
                var role =
                    user.UserRole?.Trim() ?? "";

                // Manager should not receive SCADA Plant Reports
                if (role.Equals(
                        "Manager",
                        StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // Only Engineer and User receive reports
                var isReportUser =
                    role.Equals(
                        "Engineer",
                        StringComparison.OrdinalIgnoreCase) ||
                    role.Equals(
                        "User",
                        StringComparison.OrdinalIgnoreCase);

                if (!isReportUser)
                {
                    continue;
                }

                var departmentText =
                    user.Department?.Trim() ?? "";

                var departmentList =
                    departmentText.Split(
                        ',',
                        StringSplitOptions.RemoveEmptyEntries |
                        StringSplitOptions.TrimEntries);

                // Matches one whole list entry ignoring case. A user with "Plant1, Plant2"
                // receives Plant2's report, but "Plant" never matches "Plant1".
                var matched =
                    departmentList.Any(x =>
                        x.Equals(
                            department,
                            StringComparison.OrdinalIgnoreCase));

                if (matched)
                {
                    filteredUsers.Add(user);
                }
            }

            // Users whose trimmed emails are equal ignoring case collapse to the first in query
            // order, so each address gets one copy. The result is ordered by EmpName.
            return filteredUsers
                .Where(x =>
                    !string.IsNullOrWhiteSpace(x.Email))
                .GroupBy(x =>
                    x.Email.Trim(),
                    StringComparer.OrdinalIgnoreCase)
                .Select(x => x.First())
                .OrderBy(x => x.EmpName)
                .ToList();
        }
        /// <summary>
        /// Sends the same PDF to each recipient one at a time; one failed send does not stop the
        /// rest, but throws when none was sent.
        /// </summary>
        private async Task SendEmailAsync(
            string location,
            string plant,
            DateTime fromDate,
            DateTime toDate,
            byte[] pdf,
            string fileName,
            List<UserNotification> recipients)
        {
            // An empty list returns without throwing, unlike the all-failed case.
            // SendDailyReportsAsync already skips plants without recipients before calling here.
            if (recipients == null || recipients.Count == 0)
            {
                _logger.LogWarning(
                    "No recipients available for Location={Location}",
                    location);

                return;
            }

            // Body and subject are built for the whole send and shared by every recipient; only
            // the report day appears, formatted dd-MM-yyyy.
            var body =
    $@"Dear Team,

Please find attached the Daily SCADA Report.

Plant / Department : {plant}
Location           : {location}
Report Date        : {fromDate:dd-MM-yyyy}

This report was automatically generated by the SCADA System.

Regards,
SCADA System";

            int sentCount = 0;
            // Sends are awaited one after another, and each failure is logged before moving to the
            // next address.
            foreach (var user in recipients)
            {
                try
                {
                    await _emailService.SendWithAttachmentAsync(
                user.Email,
                $"Daily SCADA Report - {plant} - {location} - {fromDate:dd-MM-yyyy}",
                body,
                pdf,
                fileName,
                "application/pdf");

                    _logger.LogInformation(
                        "Daily report SENT successfully. Location={Location}, Name={Name}, Email={Email}",
                        location,
                        user.EmpName,
                        user.Email);
                    sentCount++;
                }
                catch (Exception ex)
                {
                    _logger.LogError(
                        ex,
                        "Failed to send daily report. Location={Location}, Email={Email}",
                        location,
                        user.Email);
                }
            }

            // Partial delivery returns normally and counts as sent in the caller. Total failure
            // throws into the caller's per-location catch.
            if (sentCount == 0)
            {
                throw new InvalidOperationException($"No daily report mail could be sent for Location={location}");
            }
        }

        /// <summary>
        /// Replaces each character the platform rejects in file names with '_'; that character set
        /// differs between Windows and Unix. Blank input becomes "Report" so the file name never
        /// has an empty segment.
        /// </summary>
        private string MakeSafeFileName(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return "Report";

            foreach (var c in Path.GetInvalidFileNameChars())
            {
                value = value.Replace(c, '_');
            }

            return value;
        }
    }
}
