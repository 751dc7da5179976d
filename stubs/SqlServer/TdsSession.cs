// Stand-in for SQL Server: the part of TDS 7.4 that Microsoft.Data.SqlClient 7.1.2 speaks for this project.
using System.Globalization;
using System.Text;
using Microsoft.Data.Sqlite;

namespace Quantum.Platform.Stubs.SqlServer;

/// <summary>
/// One client connection to the SQL Server stand-in: pre-login, login, transactions, SQL batches and
/// sp_executesql calls, answered from the stand-in's database.
/// </summary>
internal sealed class TdsSession(Stream stream, SqlServerStandIn server)
{
    const int PacketSize = 8000;
    static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34];
    byte packetId;
    long transaction;

    internal async Task Run()
    {
        try
        {
            while (true)
            {
                var (type, request) = await Receive();
                var reply = new BinaryWriter(new MemoryStream());
                if (type == 0x12) // PRELOGIN: VERSION 16.0, ENCRYPTION 0x02 (not supported)
                    reply.Write([0x00, 0x00, 0x0B, 0x00, 0x06, 0x01, 0x00, 0x11, 0x00, 0x01, 0xFF, 16, 0, 0, 0, 0, 0, 0x02]);
                else if (type == 0x10)
                    Login(reply);
                else
                {
                    request.BaseStream.Position = request.ReadInt32(); // past ALL_HEADERS
                    if (type == 0x0E)
                        Transaction(reply, request.ReadUInt16());
                    else if (type == 0x01)
                        Execute(reply, Encoding.Unicode.GetString(request.ReadBytes((int)request.BaseStream.Length)), []);
                    else if (type == 0x03)
                        Call(reply, request);
                }
                await Send(((MemoryStream)reply.BaseStream).ToArray());
            }
        }
        catch (EndOfStreamException)
        {
        }
    }

    async Task<(byte Type, BinaryReader Request)> Receive()
    {
        var message = new MemoryStream();
        var header = new byte[8];
        do
        {
            await stream.ReadExactlyAsync(header);
            var body = new byte[(header[2] << 8 | header[3]) - 8];
            await stream.ReadExactlyAsync(body);
            message.Write(body);
        } while ((header[1] & 1) == 0);
        message.Position = 0;
        return (header[0], new BinaryReader(message));
    }

    async Task Send(byte[] reply)
    {
        for (var at = 0; ; at += PacketSize - 8)
        {
            var length = Math.Min(PacketSize - 8, reply.Length - at);
            var last = at + length == reply.Length;
            await stream.WriteAsync(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, ++packetId, 0 });
            await stream.WriteAsync(reply.AsMemory(at, length));
            if (last)
                return;
        }
    }

    /// <summary>
    /// Accepts every login without reading the request's credentials or database, unlike SQL
    /// Server, which checks the login and can refuse it.
    /// </summary>
    static void Login(BinaryWriter reply)
    {
        Token(reply, 0xE3, w => { w.Write((byte)7); w.Write((byte)Collation.Length); w.Write(Collation); w.Write((byte)0); });
        Token(reply, 0xE3, w => { w.Write((byte)4); BVarChar(w, PacketSize.ToString()); w.Write((byte)0); });
        Token(reply, 0xAD, w => { w.Write((byte)1); w.Write([0x74, 0x00, 0x00, 0x04]); BVarChar(w, "SQL Server stand-in"); w.Write([16, 0, 0, 0]); });
        Done(reply, 0, 0);
    }

    /// <summary>Begin (5), commit (7) or rollback (8): the descriptor changes hands; the data is not versioned.</summary>
    void Transaction(BinaryWriter reply, ushort request)
    {
        var change = request == 5 ? 8 : request == 7 ? 9 : 10;
        if (change == 8)
            transaction++;
        Token(reply, 0xE3, w =>
        {
            w.Write((byte)change);
            if (change != 8)
                w.Write((byte)0);
            w.Write((byte)8);
            w.Write(transaction);
            if (change == 8)
                w.Write((byte)0);
        });
        Done(reply, 0, 0);
    }

    /// <summary>sp_executesql (procedure 10): the statement, its declarations, then the named parameters.</summary>
    void Call(BinaryWriter reply, BinaryReader request)
    {
        // Any other procedure throws here, and the exception escapes Run, so the session stops
        // answering, where SQL Server would run the procedure.
        if (request.ReadUInt16() != 0xFFFF || request.ReadUInt16() != 10)
            throw new NotSupportedException("only sp_executesql is served");
        request.ReadUInt16();
        var parameters = new List<(string Name, object? Value)>();
        while (request.BaseStream.Position < request.BaseStream.Length)
        {
            var name = Encoding.Unicode.GetString(request.ReadBytes(request.ReadByte() * 2));
            request.ReadByte();
            parameters.Add((name, Value(request)));
        }
        Execute(reply, (string)parameters[0].Value!, parameters.Skip(2));
    }

    /// <summary>
    /// Decimal parameters reach SQLite as double, and datetime parameters as text without fractions
    /// of a second, unlike SQL Server, which keeps the parameter's type and precision.
    /// </summary>
    static object? Value(BinaryReader r)
    {
        var type = r.ReadByte();
        if (type == 0xE7)
        {
            r.ReadBytes(2 + Collation.Length);
            var length = r.ReadUInt16();
            return length == 0xFFFF ? null : Encoding.Unicode.GetString(r.ReadBytes(length));
        }
        if (type is not (0x26 or 0x6C or 0x6F))
            throw new NotSupportedException($"parameter type 0x{type:X2}");
        r.ReadByte();
        var scale = type == 0x6C ? r.ReadBytes(2)[1] : (byte)0;
        var bytes = r.ReadBytes(r.ReadByte());
        if (bytes.Length == 0)
            return null;
        if (type == 0x6F)
            return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(bytes)).AddSeconds(BitConverter.ToUInt32(bytes, 4) / 300.0)
                .ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        if (type == 0x26)
            return bytes.Length switch { 1 => bytes[0], 2 => BitConverter.ToInt16(bytes), 4 => BitConverter.ToInt32(bytes), _ => BitConverter.ToInt64(bytes) };
        var magnitude = new byte[16];
        bytes.AsSpan(1).CopyTo(magnitude);
        return (double)new decimal(BitConverter.ToInt32(magnitude, 0), BitConverter.ToInt32(magnitude, 4), BitConverter.ToInt32(magnitude, 8), bytes[0] == 0, scale);
    }

    void Execute(BinaryWriter reply, string sql, IEnumerable<(string Name, object? Value)> parameters)
    {
        try
        {
            var (sets, affected) = server.Run(sql, parameters);
            if (sets.Count == 0)
                Done(reply, 0x10, affected);
            for (var s = 0; s < sets.Count; s++)
            {
                var (names, rows) = sets[s];
                // Each column's type is chosen from its values: all whole numbers give bigint,
                // whole and fractional numbers give float, anything else or only nulls give
                // nvarchar, so decimal and date columns don't come back with their declared types
                // as they do from SQL Server.
                var types = names.Select((_, c) => rows.Select(r => r[c]).Where(v => v is not null).ToList())
                    .Select(values => values.Count == 0 ? 0xE7 : values.All(v => v is long) ? 0x26 : values.All(v => v is long or double) ? 0x6D : 0xE7).ToArray();
                reply.Write((byte)0x81);
                reply.Write((ushort)names.Length);
                for (var c = 0; c < names.Length; c++)
                {
                    reply.Write(0);
                    reply.Write((ushort)1);
                    reply.Write((byte)types[c]);
                    if (types[c] == 0xE7)
                    {
                        reply.Write((ushort)8000);
                        reply.Write(Collation);
                    }
                    else
                        reply.Write((byte)8);
                    BVarChar(reply, names[c]);
                }
                foreach (var row in rows)
                {
                    reply.Write((byte)0xD1);
                    for (var c = 0; c < names.Length; c++)
                    {
                        if (types[c] == 0xE7 && row[c] is null)
                            reply.Write((ushort)0xFFFF);
                        else if (types[c] == 0xE7)
                        {
                            var text = Encoding.Unicode.GetBytes(Convert.ToString(row[c], CultureInfo.InvariantCulture)!);
                            reply.Write((ushort)text.Length);
                            reply.Write(text);
                        }
                        else
                        {
                            reply.Write((byte)(row[c] is null ? 0 : 8));
                            if (row[c] is long whole && types[c] == 0x26)
                                reply.Write(whole);
                            else if (row[c] is not null)
                                reply.Write(Convert.ToDouble(row[c]));
                        }
                    }
                }
                Done(reply, (ushort)(s < sets.Count - 1 ? 0x11 : 0x10), rows.Count);
            }
        }
        catch (SqliteException e)
        {
            // Every SQLite error goes out as error number 50000, state 1, class 16, with no server
            // or procedure name, unlike SQL Server, which sends the error's own number.
            Token(reply, 0xAA, w =>
            {
                w.Write(50000);
                w.Write((byte)1);
                w.Write((byte)16);
                w.Write((ushort)e.Message.Length);
                w.Write(Encoding.Unicode.GetBytes(e.Message));
                BVarChar(w, "");
                BVarChar(w, "");
                w.Write(1);
            });
            Done(reply, 0x02, 0);
        }
    }

    static void Done(BinaryWriter reply, ushort status, long count)
    {
        reply.Write((byte)0xFD);
        reply.Write(status);
        reply.Write((ushort)0);
        reply.Write(count);
    }

    static void Token(BinaryWriter reply, byte token, Action<BinaryWriter> body)
    {
        var w = new BinaryWriter(new MemoryStream());
        body(w);
        reply.Write(token);
        reply.Write((ushort)w.BaseStream.Length);
        reply.Write(((MemoryStream)w.BaseStream).ToArray());
    }

    static void BVarChar(BinaryWriter w, string text)
    {
        w.Write((byte)text.Length);
        w.Write(Encoding.Unicode.GetBytes(text));
    }
}
