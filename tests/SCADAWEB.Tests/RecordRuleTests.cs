/*
 * Checks the create, update and delete guards of three services on one ScadaFactory database. Each
 * test creates a record, then repeats the create with the same key. It then deletes the record and
 * tries to update and delete it again, expecting Exception with the messages shown. The last test
 * checks over HTTP that the export endpoint needs a signed-in user and a known table.
 */
using System.Net;
using Microsoft.Extensions.DependencyInjection;
using SCADAWEB.Models.SCADA;
using SCADAWEB.Models.SCADASettings;
using SCADAWEB.Models.UserNotifications;

namespace SCADAWEB.Tests;

/// <summary>
/// The checks the services make before they write: a record already there is not created again,
/// and one no longer there is neither updated nor deleted.
/// </summary>
public class RecordRuleTests : IClassFixture<ScadaFactory>
{
    private readonly IServiceProvider services;
    private readonly ScadaFactory factory;

    public RecordRuleTests(ScadaFactory factory)
    {
        this.factory = factory;
        // xUnit builds a new instance per test, so each test resolves its services from its own
        // scope over the one database of this class.
        services = factory.Services.CreateScope().ServiceProvider;
    }

    [Fact]
    public async Task DeviceConfigs()
    {
        var service = services.GetRequiredService<SCADAService>();
        var config = await service.CreateDeviceConfig(new DeviceConfig { DeviceName = "Boiler", Location = "Plant A", Ipaddress = "127.0.0.1", CreatedAt = DateTime.Now });

        // Assert.ThrowsAsync wants exactly Exception, not a subclass. The second record reuses
        // only the first one's ConfigId while its other fields differ, and that alone makes it a
        // duplicate.
        Assert.Equal("Item already available", (await Assert.ThrowsAsync<Exception>(() => service.CreateDeviceConfig(new DeviceConfig { ConfigId = config.ConfigId, DeviceName = "Again", Location = "Plant A", Ipaddress = "127.0.0.1" }))).Message);
        await service.DeleteDeviceConfig(config.ConfigId);
        // The update is refused even when given the unchanged entity, because its id is gone.
        Assert.Equal("Item no longer available", (await Assert.ThrowsAsync<Exception>(() => service.UpdateDeviceConfig(config.ConfigId, config))).Message);
        Assert.Equal("Item no longer available", (await Assert.ThrowsAsync<Exception>(() => service.DeleteDeviceConfig(config.ConfigId))).Message);
    }

    [Fact]
    public async Task PortSettings()
    {
        var service = services.GetRequiredService<SCADASettingsService>();
        var setting = await service.CreatePortSetting(new PortSetting { Sim7600ComPort = "COM1" });

        Assert.Equal("Item already available", (await Assert.ThrowsAsync<Exception>(() => service.CreatePortSetting(new PortSetting { Id = setting.Id, Sim7600ComPort = "COM2" }))).Message);
        await service.DeletePortSetting(setting.Id);
        Assert.Equal("Item no longer available", (await Assert.ThrowsAsync<Exception>(() => service.UpdatePortSetting(setting.Id, setting))).Message);
        Assert.Equal("Item no longer available", (await Assert.ThrowsAsync<Exception>(() => service.DeletePortSetting(setting.Id))).Message);
    }

    [Fact]
    public async Task UserNotifications()
    {
        var service = services.GetRequiredService<UserNotificationsService>();
        var contact = await service.CreateUserNotification(new UserNotification { EmpName = "Eve" });

        Assert.Equal("Item already available", (await Assert.ThrowsAsync<Exception>(() => service.CreateUserNotification(new UserNotification { Id = contact.Id, EmpName = "Mark" }))).Message);
        await service.DeleteUserNotification(contact.Id);
        Assert.Equal("Item no longer available", (await Assert.ThrowsAsync<Exception>(() => service.UpdateUserNotification(contact.Id, contact))).Message);
        Assert.Equal("Item no longer available", (await Assert.ThrowsAsync<Exception>(() => service.DeleteUserNotification(contact.Id))).Message);
    }

    [Fact]
    public async Task ExportsNeedASignedInUserAndAKnownTable()
    {
        // The anonymous client does not follow redirects, so the redirect to the login page is
        // seen as it is.
        var anonymous = await factory.Anonymous().GetAsync("export/scada/deviceconfigs/csv(fileName='Export')");
        // The table name "nothing" is unknown to the export route, which answers 404 even to a
        // signed-in client.
        var unknown = await (await factory.SignedIn()).GetAsync("export/scada/nothing/csv(fileName='Export')");

        Assert.Equal(HttpStatusCode.Redirect, anonymous.StatusCode);
        Assert.Contains("/login?redirectUrl=", anonymous.Headers.Location!.OriginalString);
        Assert.Equal(HttpStatusCode.NotFound, unknown.StatusCode);
    }
}
