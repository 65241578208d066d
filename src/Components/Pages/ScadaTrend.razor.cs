using Microsoft.JSInterop;
using SCADAWEB.Models;

namespace SCADAWEB.Components.Pages
{
    /// <summary>
    /// A device's logged values over a range as a line chart with its unit; it takes its location,
    /// device and date choices from Report, and saves the chart as PNG through
    /// window.exportChartToPng, which App defines.
    /// </summary>
    public partial class ScadaTrend
    {
        protected List<ScadaTrendData> TrendData { get; set; } = new();

        protected async Task ShowTrend()
        {
            TrendData = await ScadaService.GetTrendAsync(SelectedLocation, SelectedDevice, FromDate, ToDate);
            DeviceUnit = await ScadaService.GetDeviceUnitAsync(SelectedLocation, SelectedDevice);
        }

        protected async Task SaveChart()
        {
            await JSRuntime.InvokeVoidAsync("exportChartToPng", "trend-chart", $"{SelectedDevice}_Trend.png");
        }
    }
}
