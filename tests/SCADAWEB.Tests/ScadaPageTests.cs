/*
 * Renders the Alarm Logs and Trend pages with bUnit against rows written straight into
 * SCADAContext. The pages are driven through the PageTest helpers Search, EditFirstRow,
 * FilterAndExport and DeleteFirstRow. Afterwards the test checks the database or the rendered SVG.
 */
using Bunit;
using Microsoft.EntityFrameworkCore;
using SCADAWEB.Components.Pages;
using SCADAWEB.Data;
using SCADAWEB.Models.SCADA;

namespace SCADAWEB.Tests;

/// <summary>
/// The sidebar's Alarm Logs and Trend pages.
/// </summary>
public class ScadaPageTests : PageTest
{
    public ScadaPageTests(ScadaFactory factory) : base(factory) { }

    [Fact]
    public async Task AlarmLogsAreListedSearchedEditedExportedAndDeleted()
    {
        var context = Service<SCADAContext>();
        context.DeviceAlarmLogs.AddRange(
            new DeviceAlarmLog { DeviceName = "Boiler", Location = "Plant A", Value = 95m, AlarmType = "HIGH", LoggedAt = new DateTime(2026, 3, 1, 10, 0, 0) },
            new DeviceAlarmLog { DeviceName = "Chiller", Location = "Plant B", Value = -2m, AlarmType = "LOW", LoggedAt = new DateTime(2026, 3, 1, 11, 0, 0) });
        context.SaveChanges();
        var page = Context.Render<DeviceAlarmLogs>();
        // WaitForAssertion retries until the grid has loaded both alarms.
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(".rz-data-row").Count));

        Search(page, "LOW", 1);
        EditFirstRow(page, ("AlarmType", "LOW LOW"));
        // AsNoTracking makes the query read the row from the database instead of an entity this
        // context already tracks.
        page.WaitForAssertion(() => Assert.Equal("LOW LOW", context.DeviceAlarmLogs.AsNoTracking().Single(a => a.DeviceName == "Chiller").AlarmType));

        Search(page, "", 2);
        // The exported CSV holds the header and only Chiller's row, with LogId 2.
        var rows = await FilterAndExport(page, "2", "CSV");
        Assert.Equal(new[] { "LogId", "DeviceName", "Location", "Value", "AlarmType", "LoggedAt" }, rows[0]);
        Assert.Equal(new[] { "2", "Chiller", "Plant B", "-2.0", "LOW LOW" }, rows[1][..5]);
        Assert.Equal(2, rows.Count);

        // At this point the first row is Chiller's, since only Boiler remains afterwards.
        DeleteFirstRow(page);
        page.WaitForAssertion(() => Assert.Equal(new[] { "Boiler" }, context.DeviceAlarmLogs.AsNoTracking().Select(a => a.DeviceName)));
    }

    [Fact]
    public void TrendDrawsADevicesPointsInTimeOrderWithItsUnitAndSavesThePng()
    {
        var yesterday = DateTime.Today.AddDays(-1);
        var context = Service<SCADAContext>();
        context.DeviceConfigs.Add(new DeviceConfig { DeviceName = "Boiler", Location = "Plant T", Ipaddress = "127.0.0.1", Unit = "degC", CreatedAt = yesterday });
        // Boiler's readings are added out of time order. The 99 is logged before yesterday and
        // Chiller's reading belongs to another device, so neither should be drawn.
        context.ScadaDeviceLogs.AddRange(
            new ScadaDeviceLog { DeviceName = "Boiler", Location = "Plant T", Value = 30m, LoggedAt = yesterday.AddHours(2) },
            new ScadaDeviceLog { DeviceName = "Boiler", Location = "Plant T", Value = 10m, LoggedAt = yesterday.AddHours(1) },
            new ScadaDeviceLog { DeviceName = "Boiler", Location = "Plant T", Value = 99m, LoggedAt = yesterday.AddHours(-1) },
            new ScadaDeviceLog { DeviceName = "Chiller", Location = "Plant T", Value = 5m, LoggedAt = yesterday.AddHours(1) });
        context.SaveChanges();
        // The chart measures its element in the browser; here it is given a size.
        Context.JSInterop.Setup<Radzen.Blazor.Rendering.Rect>("Radzen.createChart", _ => true).SetResult(new() { Width = 800, Height = 400 });
        var page = Context.Render<ScadaTrend>();

        page.WaitForAssertion(() => page.FindAll(".rz-dropdown-item").First(item => item.TextContent.Trim() == "Plant T").Click());
        page.WaitForAssertion(() => page.FindAll(".rz-dropdown-item").First(item => item.TextContent.Trim() == "Boiler").Click());
        Click(page, "Show");

        // The line has two points, left then right. SVG's y grows downward, so the first point (y
        // 336) is the lower value, 10, and the second (y 0) is 30, which matches time order.
        page.WaitForAssertion(() => Assert.Equal("M 0 336 L 696.25 0", page.Find("path[style*='#1e6091']").GetAttribute("d")!.Trim()));
        // The right-aligned tick labels belong to the value axis, whose first and last ticks are
        // 10 and 30.
        var valueTicks = page.FindAll("text.rz-tick-text[style*='text-anchor: end']").Select(t => t.TextContent).ToList();
        Assert.Equal(("10", "30"), (valueTicks[0], valueTicks[^1]));
        Assert.Equal("degC", page.Find(".rz-axis-title").TextContent.Trim());

        Click(page, "PNG");
        // The PNG button calls exportChartToPng with the chart element's id and a file name built
        // from the device name.
        Assert.Equal(new object[] { "trend-chart", "Boiler_Trend.png" }, Context.JSInterop.VerifyInvoke("exportChartToPng").Arguments);
    }
}
