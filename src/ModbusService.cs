/*
 * Performs one Modbus TCP read per call. It builds a single read request from the register address
 * and a register count derived from the data type, then reads the response header and body. Each
 * group of registers becomes a scaled decimal. One three-second deadline covers the connect, the
 * write and both reads, and the transaction counter is the only state kept between calls.
 */
using System.Buffers.Binary;
using System.Net.Sockets;

namespace SCADAWEB
{
    /// <summary>
    /// Reads holding or input registers from a Modbus TCP device. Each value is decoded by its data
    /// type (INT16, UINT16, INT32 or FLOAT over two registers, high word first) and multiplied by
    /// the scale.
    /// </summary>
    public class ModbusService
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(3);
        /// <summary>
        /// Incremented before each request and written into the request's first two bytes; as a
        /// ushort it wraps back to zero after 65535.
        /// </summary>
        private ushort transactionId;

        public async Task<List<decimal>> ReadAsync(string ip, int port, byte slaveId, int register, string registerType, string dataType, decimal scale, int count)
        {
            var type = (dataType ?? "INT16").Trim().ToUpperInvariant();
            var registersPerValue = type switch
            {
                "INT16" or "UINT16" => 1,
                "INT32" or "UINT32" or "FLOAT" or "FLOAT32" => 2,
                _ => throw new ArgumentException($"Unknown data type '{dataType}'")
            };
            // Function 4 reads input registers, function 3 holding registers.
            byte function = (registerType ?? "").Contains("input", StringComparison.OrdinalIgnoreCase) ? (byte)4 : (byte)3;
            // For example, count 3 with FLOAT asks for 6 registers.
            var quantity = (ushort)(count * registersPerValue);

            using var timeout = new CancellationTokenSource(Timeout);
            using var client = new TcpClient();
            await client.ConnectAsync(ip, port, timeout.Token);
            var stream = client.GetStream();

            var request = new byte[12];
            BinaryPrimitives.WriteUInt16BigEndian(request.AsSpan(0), ++transactionId);
            // The length field counts the unit id plus the five-byte request body, hence 6; bytes
            // 2 and 3, the protocol id, stay zero.
            BinaryPrimitives.WriteUInt16BigEndian(request.AsSpan(4), 6);
            request[6] = slaveId;
            request[7] = function;
            BinaryPrimitives.WriteUInt16BigEndian(request.AsSpan(8), (ushort)register);
            BinaryPrimitives.WriteUInt16BigEndian(request.AsSpan(10), quantity);
            await stream.WriteAsync(request, timeout.Token);

            var header = new byte[7];
            await stream.ReadExactlyAsync(header, timeout.Token);
            // The header's length field includes the unit id already read, so one is subtracted to
            // get the body size; ReadExactlyAsync throws if the connection closes first.
            var pdu = new byte[BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(4)) - 1];
            await stream.ReadExactlyAsync(pdu, timeout.Token);

            // A device error comes back with the function code's high bit set and the exception
            // code in the next byte.
            if (pdu[0] == (function | 0x80))
            {
                throw new IOException($"Modbus exception {pdu[1]}");
            }

            var data = pdu.AsSpan(2, pdu[1]);
            var values = new List<decimal>();
            for (var i = 0; i < count; i++)
            {
                // Each value takes registersPerValue times two bytes, so with FLOAT the value at
                // i=1 is read from bytes 4 to 7.
                var raw = data.Slice(i * registersPerValue * 2, registersPerValue * 2);
                decimal value = type switch
                {
                    "INT16" => BinaryPrimitives.ReadInt16BigEndian(raw),
                    "UINT16" => BinaryPrimitives.ReadUInt16BigEndian(raw),
                    "INT32" => BinaryPrimitives.ReadInt32BigEndian(raw),
                    "UINT32" => BinaryPrimitives.ReadUInt32BigEndian(raw),
                    _ => (decimal)BinaryPrimitives.ReadSingleBigEndian(raw)
                };
                // Scale is applied after decoding, e.g. an INT16 raw 215 with scale 0.1 becomes
                // 21.5.
                values.Add(value * scale);
            }

            return values;
        }
    }
}
