/*
 * Shows live values for the active devices at a chosen location. Choosing a location reads every
 * device once, then starts a timer that repeats the read until the page is disposed. Each read
 * asks the device list from SCADAService and reads one value per device through ModbusService,
 * marking each reading GOOD, OUT OF RANGE or COMM_FAIL.
 */
using Microsoft.AspNetCore.Components;
using SCADAWEB.Models.SCADA;

namespace SCADAWEB.Components.Pages
{
    /// <summary>
    /// A location's active devices with their live values, read through ModbusService and read
    /// again on every tick of the polling timer until the page goes away.
    /// </summary>
    public partial class TemperatureMonitoring : IDisposable
    {
        /// <summary>
        /// Each reading pairs the device with its value as text and a quality label for display.
        /// </summary>
        public record Reading(DeviceConfig Device, string Value, string Quality);

        [Inject] protected SCADAService ScadaService { get; set; }
        [Inject] protected ModbusService ModbusService { get; set; }

        protected List<string> Locations { get; set; } = new();
        protected string SelectedLocation { get; set; }
        protected List<Reading> Readings { get; set; } = new();

        private System.Timers.Timer? _pollingTimer;

        protected override async Task OnInitializedAsync()
        {
            Locations = await ScadaService.GetDistinctLocationsAsync();
        }

        protected async Task OnLocationChanged(string location)
        {
            SelectedLocation = location;
            await RefreshAsync();

            // Only the first location choice creates the timer. Later choices just change
            // SelectedLocation, which the next tick then uses.
            if (_pollingTimer == null)
            {
                // Started again only once a refresh is done, so two never read at the same time.
                _pollingTimer = new System.Timers.Timer(5000) { AutoReset = false };
                // InvokeAsync moves the tick onto the component's synchronization context, so
                // RefreshAsync and StateHasChanged run on it rather than on the timer's thread.
                _pollingTimer.Elapsed += async (_, _) => await InvokeAsync(async () =>
                {
                    await RefreshAsync();
                    StateHasChanged();
                    // After Dispose the field is null, so a tick already in flight finishes
                    // without restarting the timer.
                    _pollingTimer?.Start();
                });
                _pollingTimer.Start();
            }
        }

        protected async Task RefreshAsync()
        {
            var readings = new List<Reading>();

            foreach (var device in await ScadaService.GetDeviceConfigsByLocationAsync(SelectedLocation))
            {
                try
                {
                    // Each device reads one value (count 1), and a missing ScaleFactor counts as
                    // 1, so the raw value is used unscaled.
                    var value = (await ModbusService.ReadAsync(device.Ipaddress, device.Port, device.SlaveId, device.RegisterAddress,
                        device.RegisterType, device.DataType, device.ScaleFactor ?? 1, 1)).First();

                    // Values below RangeMin or above RangeMax are flagged. For example, with a
                    // range of 0 to 50, a reading of 52 is OUT OF RANGE and 50 is GOOD.
                    readings.Add(new Reading(device, $"{value}", value < device.RangeMin || value > device.RangeMax ? "OUT OF RANGE" : "GOOD"));
                }
                catch (Exception)
                {
                    // A failed read marks only this device as COMM_FAIL. The loop goes on to the
                    // remaining devices.
                    readings.Add(new Reading(device, "ERROR", "COMM_FAIL"));
                }
            }

            // The list is swapped in whole, so a render never shows a half-built set of readings.
            Readings = readings;
        }

        public void Dispose()
        {
            _pollingTimer?.Stop();
            _pollingTimer?.Dispose();
            _pollingTimer = null;
        }
    }
}
