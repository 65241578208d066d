/*
 * Reads one Modbus value for the bound device configuration when the component initializes, then
 * shows it as text with a quality label. Both display fields start as placeholders and are set
 * once by that read.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using SCADAWEB.Data;
using SCADAWEB.Models.SCADA;
using SCADAWEB.Services;


namespace SCADAWEB.Components.Pages
{
    [Layout(typeof(Layout.MainLayout))]
    public partial class ScadaLiveValueDialog : ComponentBase
    {
        [Inject]
        protected IJSRuntime JSRuntime { get; set; }

        [Inject]
        protected NavigationManager NavigationManager { get; set; }

        [Inject]
        protected TooltipService TooltipService { get; set; }

        [Inject]
        protected ContextMenuService ContextMenuService { get; set; }

        [Inject]
        protected NotificationService NotificationService { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }
        [Parameter]
        public DeviceConfig deviceConfig { get; set; }

        /// <summary>
        /// Placeholder text shown until the read finishes.
        /// </summary>
        private string DisplayValue = "--";
        private string Quality = "WAITING";

        protected override async Task OnInitializedAsync()
        {
            // The value is read once here, and no later refresh is triggered.
            await ReadLiveValue();
        }

        private async Task ReadLiveValue()
        {
            try
            {
                // Requests a single value, and a null scale factor is treated as 1.
                var values = await ModbusService.ReadAsync(
                    deviceConfig.Ipaddress,
                    deviceConfig.Port,
                    deviceConfig.SlaveId,
                    deviceConfig.RegisterAddress,
                    deviceConfig.RegisterType,
                    deviceConfig.DataType,
                    deviceConfig.ScaleFactor ?? 1,
                    1);

                // First throws on an empty result, which lands in the catch below.
                var val = values.First();
                DisplayValue = $"{val}";

                // Bounds are inclusive: with RangeMin 0 and RangeMax 100, a value of 100 is GOOD
                // and 120 is OUT OF RANGE.
                Quality =
                    val < deviceConfig.RangeMin ||
                    val > deviceConfig.RangeMax
                    ? "OUT OF RANGE"
                    : "GOOD";
            }
            catch (Exception)
            {
                // Any failure, including a null deviceConfig, ends up showing these error labels.
                DisplayValue = "ERROR";
                Quality = "COMM_FAIL";
            }
        }

        [Inject] private DialogService DialogService { get; set; }
        [Inject] private ModbusService ModbusService { get; set; }
    }
}
