/*
 * Code-behind for a report page: it loads the location list once on start, refills the device list
 * each time a location is picked, and on download checks that a location is chosen before sending
 * the browser to a report endpoint. The query string carries the location and date range; the
 * selected device is reset on each location change and is not sent with the download.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Radzen;

namespace SCADAWEB.Components.Pages
{
    public partial class Report
    {
        /// <summary>
        /// The default range runs from midnight yesterday to when the page instance is created, so
        /// opening it at 14:30 covers yesterday 00:00 to today 14:30.
        /// </summary>
        protected DateTime FromDate { get; set; } = DateTime.Today.AddDays(-1);
        protected DateTime ToDate { get; set; } = DateTime.Now;

        protected List<string> Locations { get; set; } = new();
        protected List<string> Devices { get; set; } = new();

        protected string DeviceUnit { get; set; } = "";

        [Inject] protected IJSRuntime JSRuntime { get; set; }
        [Inject] protected NavigationManager NavigationManager { get; set; }
        [Inject] protected DialogService DialogService { get; set; }
        [Inject] protected TooltipService TooltipService { get; set; }
        [Inject] protected ContextMenuService ContextMenuService { get; set; }
        [Inject] protected NotificationService NotificationService { get; set; }
        [Inject] protected SCADAService ScadaService { get; set; }

        protected string SelectedLocation { get; set; }
        protected string SelectedDevice { get; set; }
        
        [Inject] protected SecurityService Security { get; set; }

        protected override async Task OnInitializedAsync()
        {
            Locations = await ScadaService.GetLocationsAsync();
        }

        protected async Task OnLocationChanged(object value)
        {
            SelectedLocation = value?.ToString();
            // The device selection and list are cleared before the await, so devices of the
            // previous location don't stay shown; a null or blank value leaves the list empty.
            SelectedDevice = null;
            Devices.Clear();

            if (!string.IsNullOrWhiteSpace(SelectedLocation))
            {
                // The list is replaced with the service's result, not appended to.
                Devices = await ScadaService.GetDevicesByLocationAsync(SelectedLocation);
            }
        }
        protected async Task DownloadReport()
        {
            // A whitespace-only location counts as no selection: the warning shows for 3000 ms and
            // no navigation happens.
            if (string.IsNullOrWhiteSpace(SelectedLocation))
            {
                NotificationService.Notify(
                    NotificationSeverity.Warning,
                    "Validation",
                    "Please select Location",
                    3000
                );

                return;
            }

            // The location is escaped because it is free text from the service; the dates use the
            // round-trip "O" format, so the server can parse them exactly, with no dependence on
            // culture, and are escaped too, since the "+" of their offset would read as a space.
            string url = $"api/report/download" +
                         $"?location={Uri.EscapeDataString(SelectedLocation)}" +
                         $"&fromDate={Uri.EscapeDataString(FromDate.ToString("O"))}" +
                         $"&toDate={Uri.EscapeDataString(ToDate.ToString("O"))}";

            // With forceLoad, the browser makes a real request to the server instead of matching
            // the URL against the app's own routes.
            NavigationManager.NavigateTo(url, forceLoad: true);
        }
    }
}
