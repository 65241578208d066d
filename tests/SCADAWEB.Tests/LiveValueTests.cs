/*
 * Drives two pages against a loopback Modbus device whose holding registers 0 and 1 hold 215 and
 * 900. Each configuration scales by 0.1 and allows 0 to 50, so register 0 reads as 21.5 (GOOD) and
 * register 1 as 90.0 (OUT OF RANGE). A configuration on port 1, where no peer is expected to
 * listen, reads as ERROR with COMM_FAIL.
 */
using Bunit;
using SCADAWEB.Components.Pages;
using SCADAWEB.Data;
using SCADAWEB.Models.SCADA;

namespace SCADAWEB.Tests;

/// <summary>
/// Live values read from a Modbus device through the program's pages: Device Manager's Live
/// dialog and the Live Monitoring page.
/// </summary>
public class LiveValueTests : PageTest
{
    /// <summary>
    /// A fresh peer for each test instance, on its own free port; its input registers are empty.
    /// </summary>
    private readonly ModbusPeer device = new(new ushort[] { 215, 900 }, new ushort[0]);

    public LiveValueTests(ScadaFactory factory) : base(factory) { }

    private DeviceConfig Config(string name, string location, int port, int register, bool active = true) => new()
    {
        DeviceName = name, Location = location, Ipaddress = "127.0.0.1", Port = port, SlaveId = 1, RegisterAddress = register,
        RegisterType = "Holding", DataType = "INT16", ScaleFactor = 0.1m, ParameterName = "Temperature", Unit = "C",
        RangeMin = 0, RangeMax = 50, IsActive = active, CreatedAt = DateTime.Now
    };

    [Fact]
    public void LiveMonitoringShowsTheActiveDevicesOfALocationWithTheirValues()
    {
        var context = Service<SCADAContext>();
        // Of the five configurations only Boiler, Oven and Dead should show: Spare is inactive and
        // Elsewhere belongs to another location.
        context.DeviceConfigs.AddRange(
            Config("Boiler", "Plant L", device.Port, 0), Config("Oven", "Plant L", device.Port, 1),
            Config("Dead", "Plant L", 1, 0), Config("Spare", "Plant L", device.Port, 0, active: false),
            Config("Elsewhere", "Plant M", device.Port, 0));
        context.SaveChanges();

        var page = Context.Render<TemperatureMonitoring>();
        page.WaitForAssertion(() => page.FindAll(".rz-dropdown-item").First(item => item.TextContent.Trim() == "Plant L").Click());

        // Each card's child texts are joined with spaces. The expected order, Boiler, Dead, Oven,
        // differs from the order in which the rows were added.
        page.WaitForAssertion(() => Assert.Equal(
            new[] { "Boiler Temperature 21.5 C GOOD", "Dead Temperature ERROR C COMM_FAIL", "Oven Temperature 90.0 C OUT OF RANGE" },
            page.FindAll(".live-device").Select(card => string.Join(" ", card.Children.Select(c => c.TextContent.Trim())))));
        page.Instance.Dispose();
    }

    /// <summary>
    /// The Live dialog's card shows only the value and its status, without name or unit.
    /// </summary>
    private string Card() => string.Join(" ", Dialogs.Find(".rz-card").Children.Select(c => c.TextContent.Trim()));

    [Fact]
    public void DeviceManagersLiveButtonShowsTheDevicesValue()
    {
        var context = Service<SCADAContext>();
        context.DeviceConfigs.AddRange(Config("Boiler", "Plant N", device.Port, 0), Config("Dead", "Plant N", 1, 0));
        context.SaveChanges();
        var page = Context.Render<DeviceConfigs>();
        Search(page, "Plant N", 2);

        page.FindAll(".rz-data-row")[0].QuerySelector("button")!.Click();
        Dialogs.WaitForAssertion(() => Assert.Equal("21.5 GOOD", Card()));
        CloseDialog();
        page.FindAll(".rz-data-row")[1].QuerySelector("button")!.Click();
        Dialogs.WaitForAssertion(() => Assert.Equal("ERROR COMM_FAIL", Card()));
    }
}
