/*
 * Serves a Modbus TCP peer on a free loopback port. For each accepted connection it reads one
 * 12-byte request, writes one response and closes the connection. Function code 4 picks the input
 * registers and any other code picks the holding registers. A range past the end of the array gets
 * exception 2.
 */
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;

namespace SCADAWEB.Tests;

/// <summary>
/// A Modbus TCP device on loopback that answers reads of its holding (function 3) and input
/// (function 4) registers, and exception 2 for addresses it does not have.
/// </summary>
public sealed class ModbusPeer : IDisposable
{
    private readonly TcpListener listener = new(IPAddress.Loopback, 0);
    private readonly ushort[] holding;
    private readonly ushort[] input;

    public ModbusPeer(ushort[] holding, ushort[] input)
    {
        this.holding = holding;
        this.input = input;
        listener.Start();
        _ = Serve();
    }

    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

    private async Task Serve()
    {
        while (true)
        {
            using var client = await listener.AcceptTcpClientAsync();
            var stream = client.GetStream();
            var request = new byte[12];
            await stream.ReadExactlyAsync(request);
            var registers = request[7] == 4 ? input : holding;
            // Bytes 0 to 6 are the MBAP header and byte 7 is the function code. Bytes 8 to 11 are
            // the big-endian start address and count.
            int start = BinaryPrimitives.ReadUInt16BigEndian(request.AsSpan(8)), count = BinaryPrimitives.ReadUInt16BigEndian(request.AsSpan(10));

            var pdu = start + count > registers.Length
                ? new byte[] { (byte)(request[7] | 0x80), 2 }
                : new[] { request[7], (byte)(count * 2) }.Concat(registers.Skip(start).Take(count).SelectMany(r => new[] { (byte)(r >> 8), (byte)r })).ToArray();
            var response = request[..7].Concat(pdu).ToArray();
            // The header's length field counts the unit id plus the PDU. Reading 2 registers gives
            // a 6-byte PDU (code, byte count, 4 data bytes), so the field is 7.
            BinaryPrimitives.WriteUInt16BigEndian(response.AsSpan(4), (ushort)(pdu.Length + 1));
            await stream.WriteAsync(response);
        }
    }

    public void Dispose() => listener.Stop();
}
