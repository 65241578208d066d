/*
 * Calls ModbusService.ReadAsync against a ModbusPeer to check how register words become scaled
 * decimals, and how connection, device and data-type errors surface.
 */
using System.Net.Sockets;

namespace SCADAWEB.Tests;

public class ModbusServiceTests
{
    private readonly ModbusService service = new();

    [Fact]
    public async Task ReadsEachRegisterKindAndDataTypeWithTheScale()
    {
        // The float's 32 bits are split into a high word, then a low word, so 3.5 scaled by 2
        // reads as 7.
        var pi = BitConverter.SingleToInt32Bits(3.5f);
        using var device = new ModbusPeer(
            holding: new ushort[] { 0xFFF6, 65000, 0x0001, 0x0002, (ushort)(pi >> 16), (ushort)pi, 0x8000, 0x0000 },
            input: new ushort[] { 0, 1234, 1235 });

        // 0xFFF6 read as a signed 16-bit value is -10, and times 0.1 gives -1. Read as uint16,
        // 65000 stays positive.
        Assert.Equal(new[] { -1m }, await service.ReadAsync("127.0.0.1", device.Port, 1, 0, "Holding", "INT16", 0.1m, 1));
        Assert.Equal(new[] { 65000m }, await service.ReadAsync("127.0.0.1", device.Port, 1, 1, "Holding", "uint16", 1m, 1));
        // INT32 takes the first word as the high one: 1 * 65536 + 2 = 65538, then doubled by the
        // scale.
        Assert.Equal(new[] { 65538m * 2 }, await service.ReadAsync("127.0.0.1", device.Port, 1, 2, "Holding", "INT32", 2m, 1));
        Assert.Equal(new[] { 7m }, await service.ReadAsync("127.0.0.1", device.Port, 1, 4, "Holding", "FLOAT", 2m, 1));
        Assert.Equal(new[] { 2147483648m }, await service.ReadAsync("127.0.0.1", device.Port, 1, 6, "Holding", "UINT32", 1m, 1));
        // Two input registers from address 1: 1234 and 1235, each scaled by 0.1.
        Assert.Equal(new[] { 123.4m, 123.5m }, await service.ReadAsync("127.0.0.1", device.Port, 1, 1, "Input Register", "INT16", 0.1m, 2));
    }

    [Fact]
    public async Task FailsCleanlyWhenNothingAnswersOrTheDeviceRefuses()
    {
        using var device = new ModbusPeer(new ushort[] { 1 }, new ushort[0]);
        // Binding a listener and then stopping it leaves a loopback port that refuses connections.
        var deadPort = new TcpListener(System.Net.IPAddress.Loopback, 0);
        deadPort.Start();
        var port = ((System.Net.IPEndPoint)deadPort.LocalEndpoint).Port;
        deadPort.Stop();

        await Assert.ThrowsAnyAsync<SocketException>(() => service.ReadAsync("127.0.0.1", port, 1, 0, "Holding", "INT16", 1m, 1));
        // Address 5 lies past the peer's single register, so the peer answers with exception 2.
        Assert.Equal("Modbus exception 2", (await Assert.ThrowsAsync<IOException>(() => service.ReadAsync("127.0.0.1", device.Port, 1, 5, "Holding", "INT16", 1m, 1))).Message);
        await Assert.ThrowsAsync<ArgumentException>(() => service.ReadAsync("127.0.0.1", device.Port, 1, 0, "Holding", "BCD", 1m, 1));
    }
}
