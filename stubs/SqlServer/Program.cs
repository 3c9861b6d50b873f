// Stand-in for Microsoft SQL Server, for running and testing melsavio on machines without one.
// It listens on 127.0.0.1, speaks the part of TDS 7.4 that System.Data.SqlClient uses with
// melsavio (PRELOGIN without TLS, LOGIN7, SQL batches, RPC) and runs every command in SQLite
// (Sql.cs maps the project's T-SQL onto it).
// Usage: SqlServer <port> <schema.sql> <database file>; the schema runs when the file is new.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Data.Sqlite;

static class Program
{
    static void Main(string[] args)
    {
        int port = int.Parse(args[0]);
        Sql.ConnectionString = new SqliteConnectionStringBuilder { DataSource = args[2], DefaultTimeout = 30 }.ToString();
        if (!File.Exists(args[2]))
            using (var db = Sql.Open())
                foreach (var batch in Sql.SplitBatches(File.ReadAllText(args[1])))
                    Sql.Execute(db, batch, new Dictionary<string, object>());
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => new TdsSession(client).Run()) { IsBackground = true }.Start();
        }
    }
}

/// <summary>
/// One client connection: reads TDS messages, answers each with a token stream.
/// </summary>
class TdsSession
{
    const byte DONE = 0xFD, DONEPROC = 0xFE, DONEINPROC = 0xFF;
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    readonly TcpClient _client;
    readonly Stream _stream;
    int _packetSize = 4096;
    SqliteConnection _db;

    public TdsSession(TcpClient client)
    {
        _client = client;
        _stream = client.GetStream();
    }

    public void Run()
    {
        try
        {
            using (_db = Sql.Open())
            {
                byte type;
                byte[] data;
                while (ReadMessage(out type, out data))
                {
                    switch (type)
                    {
                        case 0x12: SendPrelogin(); break;
                        case 0x10: Login(data); break;
                        case 0x01: Batch(data); break;
                        case 0x03: Rpc(data); break;
                        case 0x06: Send(w => Done(w, DONE, 0x20, 0)); break;
                        default: Send(w => { Error(w, "Unsupported TDS message type " + type); Done(w, DONE, 0x02, 0); }); break;
                    }
                }
            }
        }
        catch (IOException) { }
        catch (Exception e) { Console.Error.WriteLine(e); }
        finally { _client.Close(); }
    }

    // A message may span several packets; the last has the end-of-message bit in its status.
    bool ReadMessage(out byte type, out byte[] data)
    {
        var body = new MemoryStream();
        var header = new byte[8];
        type = 0;
        data = null;
        while (true)
        {
            if (!ReadExact(header, 8)) return false;
            type = header[0];
            int length = (header[2] << 8) | header[3];
            var payload = new byte[length - 8];
            if (!ReadExact(payload, payload.Length)) return false;
            body.Write(payload, 0, payload.Length);
            if ((header[1] & 0x01) != 0) break;
        }
        data = body.ToArray();
        return true;
    }

    bool ReadExact(byte[] buffer, int count)
    {
        int read = 0;
        while (read < count)
        {
            int n = _stream.Read(buffer, read, count - read);
            if (n == 0) return false;
            read += n;
        }
        return true;
    }

    // Splits the answer into packets no larger than the negotiated packet size.
    void Send(Action<BinaryWriter> write, byte type = 0x04)
    {
        var ms = new MemoryStream();
        using (var w = new BinaryWriter(ms, Encoding.Unicode, true)) write(w);
        var body = ms.ToArray();
        int chunk = _packetSize - 8, offset = 0;
        byte packetId = 1;
        do
        {
            int n = Math.Min(chunk, body.Length - offset);
            var packet = new byte[n + 8];
            packet[0] = type;
            packet[1] = (byte)(offset + n >= body.Length ? 0x01 : 0x00);
            packet[2] = (byte)((n + 8) >> 8);
            packet[3] = (byte)(n + 8);
            packet[5] = 0x33;
            packet[6] = packetId++;
            Array.Copy(body, offset, packet, 8, n);
            _stream.Write(packet, 0, packet.Length);
            offset += n;
        } while (offset < body.Length);
    }

    void SendPrelogin()
    {
        // VERSION, ENCRYPTION (ENCRYPT_NOT_SUP: no TLS), INSTOPT, MARS, then the terminator.
        Send(w =>
        {
            byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                w.Write((byte)i);
                WriteUInt16BE(w, offset);
                WriteUInt16BE(w, options[i].Length);
                offset += options[i].Length;
            }
            w.Write((byte)0xFF);
            foreach (var o in options) w.Write(o);
        });
    }

    // Any login is accepted; the packet size the client asks for is kept.
    void Login(byte[] data)
    {
        int requested = BitConverter.ToInt32(data, 8);
        int old = _packetSize;
        if (requested >= 512) _packetSize = requested;
        Send(w =>
        {
            w.Write((byte)0xE3);
            w.Write((ushort)(3 + Collation.Length));
            w.Write((byte)7);
            w.Write((byte)Collation.Length);
            w.Write(Collation);
            w.Write((byte)0);

            var name = "melsavio SQL Server stand-in";
            w.Write((byte)0xAD);
            w.Write((ushort)(1 + 4 + 1 + name.Length * 2 + 4));
            w.Write((byte)1);
            w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            WriteBVarChar(w, name);
            w.Write(new byte[] { 15, 0, 0x07, 0xD0 });

            var newSize = _packetSize.ToString();
            var oldSize = old.ToString();
            w.Write((byte)0xE3);
            w.Write((ushort)(3 + 2 * (newSize.Length + oldSize.Length)));
            w.Write((byte)4);
            WriteBVarChar(w, newSize);
            WriteBVarChar(w, oldSize);

            Done(w, DONE, 0, 0);
        });
    }

    void Batch(byte[] data)
    {
        int headers = BitConverter.ToInt32(data, 0);
        var sql = Encoding.Unicode.GetString(data, headers, data.Length - headers);
        Send(w => Answer(w, sql, new Dictionary<string, object>(), false));
    }

    void Rpc(byte[] data)
    {
        int p = BitConverter.ToInt32(data, 0);
        int nameLength = BitConverter.ToUInt16(data, p);
        p += 2;
        string proc;
        if (nameLength == 0xFFFF)
        {
            // Only procedure ID 10, sp_executesql, is known here; any other ID becomes a name of
            // "#" and the ID that the lookup cannot find, so calls such as sp_prepare fail with
            // "Could not find stored procedure", while SQL Server runs them.
            proc = BitConverter.ToUInt16(data, p) == 10 ? "sp_executesql" : "#" + BitConverter.ToUInt16(data, p);
            p += 2;
        }
        else
        {
            proc = Encoding.Unicode.GetString(data, p, nameLength * 2);
            p += nameLength * 2;
        }
        p += 2; // option flags

        var parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        var positional = new List<object>();
        while (p < data.Length && data[p] != 0x80 && data[p] != 0xFF)
        {
            int len = data[p++];
            var name = Encoding.Unicode.GetString(data, p, len * 2);
            p += len * 2 + 1; // name, status flags
            var value = ReadValue(data, ref p);
            if (name.Length > 0) parameters[name] = value;
            positional.Add(value);
        }

        string sql;
        proc = proc.Replace("[", "").Replace("]", "");
        if (proc.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase)) proc = proc.Substring(4);
        if (proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            sql = (string)positional[0];
            parameters.Remove("@stmt");
            parameters.Remove("@params");
        }
        else
            sql = Sql.Procedure(_db, proc);
        Send(w =>
        {
            if (sql == null)
            {
                Error(w, "Could not find stored procedure '" + proc + "'.");
                Done(w, DONEPROC, 0x02, 0);
                return;
            }
            Answer(w, sql, parameters, true);
        });
    }

    // Runs the SQL and writes its result sets, or an ERROR token when SQLite refuses it.
    void Answer(BinaryWriter w, string sql, Dictionary<string, object> parameters, bool isRpc)
    {
        Sql.Result result;
        try
        {
            result = Sql.Execute(_db, sql, parameters);
        }
        catch (Exception e) when (e is SqliteException || e is InvalidOperationException || e is FormatException || e is OverflowException)
        {
            Error(w, e.Message);
            Done(w, isRpc ? DONEPROC : DONE, 0x02, 0);
            return;
        }
        foreach (var set in result.Sets)
        {
            WriteResultSet(w, set);
            Done(w, isRpc ? DONEINPROC : DONE, 0x11, set.Rows.Count);
        }
        if (isRpc)
        {
            // The return status is always 0, whatever the procedure text does; SQL Server sends
            // the value the procedure returns.
            w.Write((byte)0x79);
            w.Write(0);
        }
        Done(w, isRpc ? DONEPROC : DONE, 0x10, result.RowsAffected);
    }

    static void WriteResultSet(BinaryWriter w, Sql.ResultSet set)
    {
        w.Write((byte)0x81);
        w.Write((ushort)set.Names.Length);
        for (int i = 0; i < set.Names.Length; i++)
        {
            w.Write(0u);
            w.Write((ushort)0x0001); // nullable
            // Every column outside the listed kinds is announced as nvarchar(max), and every
            // decimal with precision 38; SQL Server announces each column's declared type, length
            // and precision.
            switch (set.Kinds[i])
            {
                case 'i': w.Write((byte)0x26); w.Write((byte)4); break;
                case 'l': w.Write((byte)0x26); w.Write((byte)8); break;
                case 'b': w.Write((byte)0x68); w.Write((byte)1); break;
                case 'd': w.Write((byte)0x6F); w.Write((byte)8); break;
                case 'g': w.Write((byte)0x24); w.Write((byte)16); break;
                case 'f': w.Write((byte)0x6D); w.Write((byte)8); break;
                case 'm': w.Write((byte)0x6A); w.Write((byte)17); w.Write((byte)38); w.Write(set.Scales[i]); break;
                default: w.Write((byte)0xE7); w.Write((ushort)0xFFFF); w.Write(Collation); break;
            }
            WriteBVarChar(w, set.Names[i]);
        }
        foreach (var row in set.Rows)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < row.Length; i++)
                WriteValue(w, set.Kinds[i], set.Scales[i], row[i]);
        }
    }

    static void WriteValue(BinaryWriter w, char kind, byte scale, object value)
    {
        var inv = System.Globalization.CultureInfo.InvariantCulture;
        if (value == null || value is DBNull)
        {
            if (kind == 's') w.Write(ulong.MaxValue);
            else w.Write((byte)0);
            return;
        }
        switch (kind)
        {
            case 'i': w.Write((byte)4); w.Write(Convert.ToInt32(value, inv)); break;
            case 'l': w.Write((byte)8); w.Write(Convert.ToInt64(value, inv)); break;
            case 'b': w.Write((byte)1); w.Write((byte)(Convert.ToInt64(value, inv) != 0 ? 1 : 0)); break;
            case 'f': w.Write((byte)8); w.Write(Convert.ToDouble(value, inv)); break;
            case 'd':
                {
                    var date = Sql.ToDateTime(value);
                    var since = date - new DateTime(1900, 1, 1);
                    w.Write((byte)8);
                    w.Write((int)Math.Floor(since.TotalDays));
                    w.Write((uint)Math.Round(date.TimeOfDay.TotalMilliseconds * 0.3));
                    break;
                }
            case 'g':
                w.Write((byte)16);
                w.Write(value is byte[] bytes ? bytes : Guid.Parse(Convert.ToString(value, inv)).ToByteArray());
                break;
            case 'm':
                {
                    var number = Math.Round(Convert.ToDecimal(value, inv), scale);
                    var bits = decimal.GetBits(decimal.Truncate(Math.Abs(number) * (decimal)Math.Pow(10, scale)));
                    w.Write((byte)17);
                    w.Write((byte)(number < 0 ? 0 : 1));
                    w.Write(bits[0]); w.Write(bits[1]); w.Write(bits[2]); w.Write(0);
                    break;
                }
            default:
                {
                    var text = Encoding.Unicode.GetBytes(Convert.ToString(value, inv));
                    w.Write((ulong)text.Length);
                    if (text.Length > 0)
                    {
                        w.Write((uint)text.Length);
                        w.Write(text);
                    }
                    w.Write(0u);
                    break;
                }
        }
    }

    // One parameter value of an RPC request, as the value SQLite binds.
    static object ReadValue(byte[] d, ref int p)
    {
        byte type = d[p++];
        switch (type)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x24:
                {
                    p++; // maximum length
                    int len = d[p++];
                    int at = p;
                    p += len;
                    if (len == 0) return DBNull.Value;
                    if (type == 0x24) return new Guid(new ReadOnlySpan<byte>(d, at, 16)).ToString();
                    if (type == 0x6D) return len == 4 ? BitConverter.ToSingle(d, at) : BitConverter.ToDouble(d, at);
                    if (type == 0x6F)
                    {
                        var day = new DateTime(1900, 1, 1);
                        var date = len == 4
                            ? day.AddDays(BitConverter.ToUInt16(d, at)).AddMinutes(BitConverter.ToUInt16(d, at + 2))
                            : day.AddDays(BitConverter.ToInt32(d, at)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(d, at + 4) / 0.3));
                        return Sql.FormatDate(date);
                    }
                    if (type == 0x68) return d[at] != 0 ? 1L : 0L;
                    return len == 1 ? d[at] : len == 2 ? BitConverter.ToInt16(d, at) : len == 4 ? BitConverter.ToInt32(d, at) : BitConverter.ToInt64(d, at);
                }
            case 0x6A: case 0x6C:
                {
                    p++; // maximum length
                    p++; // precision
                    byte scale = d[p++];
                    int len = d[p++];
                    int at = p;
                    p += len;
                    if (len == 0) return DBNull.Value;
                    var magnitude = new decimal(BitConverter.ToInt32(d, at + 1), len > 5 ? BitConverter.ToInt32(d, at + 5) : 0, len > 9 ? BitConverter.ToInt32(d, at + 9) : 0, d[at] == 0, scale);
                    return (double)magnitude;
                }
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                {
                    int max = BitConverter.ToUInt16(d, p);
                    p += 2;
                    bool isText = type != 0xA5 && type != 0xAD;
                    if (isText) p += 5; // collation
                    byte[] bytes;
                    if (max == 0xFFFF)
                        bytes = ReadPlp(d, ref p);
                    else
                    {
                        int len = BitConverter.ToUInt16(d, p);
                        p += 2;
                        bytes = len == 0xFFFF ? null : new ReadOnlySpan<byte>(d, p, len).ToArray();
                        if (bytes != null) p += len;
                    }
                    if (bytes == null) return DBNull.Value;
                    if (!isText) return bytes;
                    return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(bytes) : Encoding.Latin1.GetString(bytes);
                }
            default:
                // This exception leaves Rpc before any answer is sent, so Run logs it and closes
                // the connection, where SQL Server would accept such a parameter.
                throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not supported by the stand-in.");
        }
    }

    static byte[] ReadPlp(byte[] d, ref int p)
    {
        ulong total = BitConverter.ToUInt64(d, p);
        p += 8;
        if (total == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        while (true)
        {
            int chunk = BitConverter.ToInt32(d, p);
            p += 4;
            if (chunk == 0) break;
            ms.Write(d, p, chunk);
            p += chunk;
        }
        return ms.ToArray();
    }

    static void Done(BinaryWriter w, byte token, ushort status, long count)
    {
        w.Write(token);
        w.Write(status);
        w.Write((ushort)0);
        w.Write(count);
    }

    static void Error(BinaryWriter w, string message)
    {
        var server = "stand-in";
        w.Write((byte)0xAA);
        w.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4));
        w.Write(50000);
        w.Write((byte)1);
        w.Write((byte)16);
        w.Write((ushort)message.Length);
        w.Write(Encoding.Unicode.GetBytes(message));
        WriteBVarChar(w, server);
        w.Write((byte)0);
        w.Write(1);
    }

    static void WriteBVarChar(BinaryWriter w, string text)
    {
        w.Write((byte)text.Length);
        w.Write(Encoding.Unicode.GetBytes(text));
    }

    static void WriteUInt16BE(BinaryWriter w, int value)
    {
        w.Write((byte)(value >> 8));
        w.Write((byte)value);
    }
}
