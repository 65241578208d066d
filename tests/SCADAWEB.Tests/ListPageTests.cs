/*
 * Works the four list pages through shared PageTest helpers that fill the add and edit dialogs,
 * type into the search box, apply a grid filter before exporting and confirm a delete. Each result
 * is checked in the database through the page's own context, read without tracking. Each test adds
 * two rows, narrows to one, edits it, exports and deletes, and the later steps rely on the grid
 * state the earlier ones leave.
 */
using Bunit;
using Microsoft.EntityFrameworkCore;
using SCADAWEB.Components.Pages;
using SCADAWEB.Data;

namespace SCADAWEB.Tests;

/// <summary>
/// Each list page as a user works it: add through its dialog, search, edit by double click,
/// export what the grid's filter leaves, delete with confirmation.
/// </summary>
public class ListPageTests : PageTest
{
    public ListPageTests(ScadaFactory factory) : base(factory) { }

    [Fact]
    public async Task DeviceManager()
    {
        var page = Context.Render<DeviceConfigs>();
        Add(page, this, ("DeviceName", "Boiler"), ("Location", "Plant A"), ("Ipaddress", "127.0.0.1"), ("Port", "502"), ("Unit", "C"));
        Add(page, this, ("DeviceName", "Chiller"), ("Location", "Plant B"), ("Ipaddress", "127.0.0.2"), ("Port", "503"), ("Unit", "C"));
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(".rz-data-row").Count));

        // The number after the text is the row count the search must leave.
        Search(page, "Chill", 1);
        EditFirstRow(page, ("Unit", "F"));
        var context = Service<SCADAContext>();
        // AsNoTracking reads the saved row fresh instead of an entity the context may already
        // hold.
        page.WaitForAssertion(() => Assert.Equal("F", context.DeviceConfigs.AsNoTracking().Single(d => d.DeviceName == "Chiller").Unit));

        // An empty search brings both rows back, so the export filter alone does the narrowing.
        Search(page, "", 2);
        var rows = await FilterAndExport(page, "Chill", "CSV");
        Assert.Equal(new[] { "DeviceName", "Location", "Ipaddress", "Port" }, rows[0][..4]);
        Assert.Equal(new[] { "Chiller", "Plant B", "127.0.0.2", "503" }, rows[1][..4]);
        // A header row and the one matching device.
        Assert.Equal(2, rows.Count);

        // The grid still shows only the filtered device, so the first row is the one exported
        // above, and the other device remains.
        DeleteFirstRow(page);
        page.WaitForAssertion(() => Assert.Equal(new[] { "Boiler" }, context.DeviceConfigs.AsNoTracking().Select(d => d.DeviceName)));
    }

    [Fact]
    public async Task DataLogs()
    {
        var page = Context.Render<ScadaDeviceLogs>();
        Add(page, this, ("DeviceName", "Boiler"), ("Location", "Plant A"), ("Value", "21.5"));
        Add(page, this, ("DeviceName", "Chiller"), ("Location", "Plant B"), ("Value", "7.25"));
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(".rz-data-row").Count));

        Search(page, "Plant B", 1);
        EditFirstRow(page, ("Value", "8"));
        var context = Service<SCADAContext>();
        // The edited value comes back as the decimal 8.
        page.WaitForAssertion(() => Assert.Equal(8m, context.ScadaDeviceLogs.AsNoTracking().Single(d => d.DeviceName == "Chiller").Value));
        // The export holds what the search leaves, too.
        var rows = await FilterAndExport(page, "", "Excel");
        // The header comes first, so row 1 holds the second log with its LogId.
        Assert.Equal(new[] { "2", "Chiller", "Plant B", "8" }, rows[1][..4]);
        Assert.Equal(2, rows.Count);

        Search(page, "", 2);
        // The filter text 2 must leave a single data row, the second log.
        rows = await FilterAndExport(page, "2", "Excel");
        // The full header shows every exported column, including LoggedAt, which the dialog never
        // set.
        Assert.Equal(new[] { "LogId", "DeviceName", "Location", "Value", "LoggedAt" }, rows[0]);
        Assert.Equal(new[] { "2", "Chiller", "Plant B", "8" }, rows[1][..4]);
        Assert.Equal(2, rows.Count);

        DeleteFirstRow(page);
        page.WaitForAssertion(() => Assert.Equal(new[] { "Boiler" }, context.ScadaDeviceLogs.AsNoTracking().Select(d => d.DeviceName)));
    }

    [Fact]
    public async Task Notifications()
    {
        var page = Context.Render<UserNotifications>();
        Add(page, this, ("EmpName", "Eve"), ("MobilePhone", "+91 98"), ("Email", "eve@plant.local"));
        Add(page, this, ("EmpName", "Mark"), ("MobilePhone", "123"), ("Email", "mark@plant.local"));
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(".rz-data-row").Count));

        Search(page, "mark@", 1);
        EditFirstRow(page, ("MobilePhone", "456"));
        var context = Service<UserNotificationsContext>();
        page.WaitForAssertion(() => Assert.Equal("456", context.UserNotifications.AsNoTracking().Single(d => d.EmpName == "Mark").MobilePhone));

        Search(page, "", 2);
        var rows = await FilterAndExport(page, "Mark", "Excel");
        Assert.Equal(new[] { "EmpName", "MobilePhone", "Email" }, rows[0][..3]);
        Assert.Equal(new[] { "Mark", "456", "mark@plant.local" }, rows[1][..3]);
        Assert.Equal(2, rows.Count);

        DeleteFirstRow(page);
        page.WaitForAssertion(() => Assert.Equal(new[] { "Eve" }, context.UserNotifications.AsNoTracking().Select(d => d.EmpName)));
    }

    [Fact]
    public async Task Settings()
    {
        var page = Context.Render<PortSettings>();
        Add(page, this, ("Sim7600ComPort", "/dev/ttyUSB2"), ("TestMobileNumber", "+911"));
        Add(page, this, ("Sim7600ComPort", "COM9"), ("TestMobileNumber", "+912"));
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(".rz-data-row").Count));

        Search(page, "COM", 1);
        EditFirstRow(page, ("Sim7600ComPort", "COM10"));
        var context = Service<SCADASettingsContext>();
        page.WaitForAssertion(() => Assert.Equal("COM10", context.PortSettings.AsNoTracking().Single(d => d.TestMobileNumber == "+912").Sim7600ComPort));

        Search(page, "", 2);
        var rows = await FilterAndExport(page, "COM", "CSV");
        // Only two columns are exported, and BaudRate reads 115200 although the dialog never set
        // it.
        Assert.Equal(new[] { new[] { "Sim7600ComPort", "BaudRate" }, new[] { "COM10", "115200" } }, rows);

        DeleteFirstRow(page);
        // Deleting the filtered row leaves only the first setting.
        page.WaitForAssertion(() => Assert.Equal(new[] { "/dev/ttyUSB2" }, context.PortSettings.AsNoTracking().Select(d => d.Sim7600ComPort)));
    }
}
