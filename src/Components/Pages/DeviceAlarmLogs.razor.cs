/*
 * Lists device alarm logs with a text search, edit and delete dialogs, and CSV or Excel export.
 * Load builds the query from the current search text, and Search, edit and delete each reload the
 * grid afterwards. Export reuses the grid's own filter, order and visible columns, so the file
 * matches what the user sees.
 */
using Microsoft.AspNetCore.Components;
using Radzen;
using Radzen.Blazor;
using SCADAWEB.Models.SCADA;

namespace SCADAWEB.Components.Pages
{
    /// <summary>
    /// The alarm logs: search, export, edit and delete. Nothing in the program makes alarm logs, so
    /// there is no Add.
    /// </summary>
    public partial class DeviceAlarmLogs
    {
        [Inject] protected DialogService DialogService { get; set; }
        [Inject] protected NotificationService NotificationService { get; set; }
        [Inject] protected SCADAService SCADAService { get; set; }

        protected IEnumerable<DeviceAlarmLog> deviceAlarmLogs;
        protected RadzenDataGrid<DeviceAlarmLog> grid0;
        /// <summary>
        /// The search starts as an empty string rather than null, so Load's Contains checks match
        /// every row until the user types.
        /// </summary>
        protected string search = "";

        private Task<IQueryable<DeviceAlarmLog>> Load() => SCADAService.GetDeviceAlarmLogs(new Query
        {
            Filter = @"i => i.DeviceName.Contains(@0) || i.Location.Contains(@0) || i.AlarmType.Contains(@0)",
            FilterParameters = new object[] { search }
        });

        protected override async Task OnInitializedAsync()
        {
            deviceAlarmLogs = await Load();
        }

        protected async Task Search(ChangeEventArgs args)
        {
            // Formatting the value as text turns a null value into an empty search, which lists
            // everything again.
            search = $"{args.Value}";
            // The grid returns to the first page before reloading, so a shorter result is not
            // shown from a page past its end.
            await grid0.GoToPage(0);
            deviceAlarmLogs = await Load();
        }

        protected async Task EditRow(DataGridRowMouseEventArgs<DeviceAlarmLog> args)
        {
            // The LogId parameter tells the edit dialog which log to load. The grid reloads once
            // the dialog closes.
            await DialogService.OpenAsync<EditDeviceAlarmLog>("Edit DeviceAlarmLog", new Dictionary<string, object> { { "LogId", args.Data.LogId } });
            await grid0.Reload();
        }

        protected async Task GridDeleteButtonClick(DeviceAlarmLog deviceAlarmLog)
        {
            try
            {
                // The delete runs only when the user confirms. A dismissed dialog counts as a no.
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    await SCADAService.DeleteDeviceAlarmLog(deviceAlarmLog.LogId);
                    await grid0.Reload();
                }
            }
            catch (Exception)
            {
                // Any failure shows a fixed message without the exception text.
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "Error", Detail = "Unable to delete DeviceAlarmLog" });
            }
        }

        protected async Task ExportClick(RadzenSplitButtonItem args)
        {
            var query = new Query
            {
                Filter = SCADAService.ExportFilter(grid0.Query.Filter, search, "DeviceName", "Location", "AlarmType"),
                OrderBy = $"{grid0.Query.OrderBy}",
                Expand = "",
                Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property))
            };

            // Only the value "csv" chooses CSV. Any other value, or a null args, exports to Excel.
            if (args?.Value == "csv")
            {
                await SCADAService.ExportDeviceAlarmLogsToCSV(query, "DeviceAlarmLogs");
            }
            else
            {
                await SCADAService.ExportDeviceAlarmLogsToExcel(query, "DeviceAlarmLogs");
            }
        }
    }
}
