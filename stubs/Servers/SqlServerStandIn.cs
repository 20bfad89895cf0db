// Stand-in for the ERP's SQL Server: a TDS 7.4 listener on 127.0.0.1 that speaks the part of the
// protocol SqlClient uses (PRELOGIN without encryption, LOGIN7, SQL batches, RPC sp_executesql and
// stored procedures by name) and hands every statement to an in-memory SQLite database, rewriting
// only the T-SQL that the library's SQL uses and SQLite lacks. CREATE PROCEDURE keeps its body,
// which an RPC of that name runs with its parameters.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

sealed class SqlServerStandIn
{
    private const int PacketSize = 4096;
    private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    private readonly SqliteConnection db = new SqliteConnection("Data Source=:memory:");
    private readonly Dictionary<string, string> procedures = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    sealed class ResultSet
    {
        public string[] Names;
        public byte[] Types;
        public List<object[]> Rows = new List<object[]>();
    }

    public SqlServerStandIn(string seed)
    {
        db.Open();
        // Netsis's TRK turns its stored text into Turkish characters; here the text is stored as is.
        db.CreateFunction("TRK", (string text) => text);
        foreach (string batch in Regex.Split(seed, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            if (batch.Trim().Length > 0)
                Execute(batch, new List<KeyValuePair<string, object>>());
    }

    public void Start(int port)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                var client = await listener.AcceptTcpClientAsync();
                _ = Task.Run(() => Serve(client));
            }
        });
    }

    private void Serve(TcpClient client)
    {
        using (client)
        using (var stream = client.GetStream())
        {
            try
            {
                byte type;
                byte[] message;
                while ((message = ReadMessage(stream, out type)) != null)
                {
                    var reply = new BinaryWriter(new MemoryStream());
                    switch (type)
                    {
                        case 0x12: Prelogin(reply); break;
                        case 0x10: Login(reply); break;
                        case 0x01: Batch(message, reply); break;
                        case 0x03: Rpc(message, reply); break;
                        case 0x06: Done(reply, 0xFD, 0x0020, 0); break;
                        // Other message types, such as the transaction manager request (0x0E) that
                        // SqlClient sends for BeginTransaction, get an error here, whereas SQL
                        // Server handles them.
                        default:
                            Error(reply, "Unsupported TDS message type 0x" + type.ToString("X2"));
                            Done(reply, 0xFD, 0x0002, 0);
                            break;
                    }
                    Send(stream, ((MemoryStream)reply.BaseStream).ToArray());
                }
            }
            catch (IOException)
            {
            }
        }
    }

    private static byte[] ReadMessage(Stream stream, out byte type)
    {
        var message = new MemoryStream();
        var header = new byte[8];
        type = 0;
        while (true)
        {
            if (!ReadExactly(stream, header, 8))
                return null;
            type = header[0];
            var payload = new byte[((header[2] << 8) | header[3]) - 8];
            if (!ReadExactly(stream, payload, payload.Length))
                return null;
            message.Write(payload);
            if ((header[1] & 0x01) != 0)
                return message.ToArray();
        }
    }

    private static bool ReadExactly(Stream stream, byte[] buffer, int count)
    {
        int read = 0;
        while (read < count)
        {
            int n = stream.Read(buffer, read, count - read);
            if (n == 0)
                return false;
            read += n;
        }
        return true;
    }

    private static void Send(Stream stream, byte[] data)
    {
        int offset = 0;
        byte packetId = 1;
        do
        {
            int length = Math.Min(PacketSize - 8, data.Length - offset);
            bool last = offset + length >= data.Length;
            var packet = new byte[length + 8];
            packet[0] = 0x04;
            packet[1] = (byte)(last ? 0x01 : 0x00);
            packet[2] = (byte)((length + 8) >> 8);
            packet[3] = (byte)(length + 8);
            packet[6] = packetId++;
            Array.Copy(data, offset, packet, 8, length);
            stream.Write(packet);
            offset += length;
        } while (offset < data.Length);
        stream.Flush();
    }

    // PRELOGIN: version 16.0, encryption not supported, no MARS.
    private static void Prelogin(BinaryWriter w)
    {
        var options = new List<KeyValuePair<byte, byte[]>>
        {
            new KeyValuePair<byte, byte[]>(0x00, new byte[] { 16, 0, 0x07, 0xD0, 0, 0 }),
            new KeyValuePair<byte, byte[]>(0x01, new byte[] { 0x02 }),
            new KeyValuePair<byte, byte[]>(0x02, new byte[] { 0x00 }),
            new KeyValuePair<byte, byte[]>(0x03, new byte[4]),
            new KeyValuePair<byte, byte[]>(0x04, new byte[] { 0x00 }),
        };
        int offset = options.Count * 5 + 1;
        foreach (var option in options)
        {
            w.Write(option.Key);
            w.Write(new[] { (byte)(offset >> 8), (byte)offset, (byte)(option.Value.Length >> 8), (byte)option.Value.Length });
            offset += option.Value.Length;
        }
        w.Write((byte)0xFF);
        foreach (var option in options)
            w.Write(option.Value);
    }

    /// <summary>
    /// The LOGIN7 payload is never read: any user name and password are accepted, and the database
    /// is always reported as ERP. SQL Server, by contrast, checks the credentials and switches to
    /// the requested database.
    /// </summary>
    private static void Login(BinaryWriter w)
    {
        EnvChange(w, 1, Ucs2Byte("ERP"), Ucs2Byte("master"));
        EnvChange(w, 7, Prefixed(Collation), new byte[] { 0 });
        EnvChange(w, 4, Ucs2Byte(PacketSize.ToString()), Ucs2Byte(PacketSize.ToString()));
        var ack = new BinaryWriter(new MemoryStream());
        ack.Write((byte)0x01);
        ack.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        ack.Write(Ucs2Byte("SQL Server stand-in"));
        ack.Write(new byte[] { 16, 0, 0x07, 0xD0 });
        Token(w, 0xAD, ack);
        Done(w, 0xFD, 0, 0);
    }

    private void Batch(byte[] message, BinaryWriter w)
    {
        int pos = BitConverter.ToInt32(message, 0);
        string sql = Encoding.Unicode.GetString(message, pos, message.Length - pos);
        Run(w, sql, new List<KeyValuePair<string, object>>(), false);
    }

    private void Rpc(byte[] message, BinaryWriter w)
    {
        int pos = BitConverter.ToInt32(message, 0);
        int nameLength = BitConverter.ToUInt16(message, pos);
        pos += 2;
        string procedure;
        if (nameLength == 0xFFFF)
        {
            procedure = BitConverter.ToUInt16(message, pos) == 10 ? "sp_executesql" : "#" + BitConverter.ToUInt16(message, pos);
            pos += 2;
        }
        else
        {
            procedure = Encoding.Unicode.GetString(message, pos, nameLength * 2);
            pos += nameLength * 2;
        }
        pos += 2;
        var values = new List<KeyValuePair<string, object>>();
        try
        {
            while (pos < message.Length && message[pos] != 0xFF && message[pos] != 0x80)
            {
                int length = message[pos++];
                string name = Encoding.Unicode.GetString(message, pos, length * 2);
                pos += length * 2 + 1;
                values.Add(new KeyValuePair<string, object>(name, ReadValue(message, ref pos)));
            }
        }
        catch (NotSupportedException ex)
        {
            Error(w, ex.Message);
            Done(w, 0xFE, 0x0002, 0);
            return;
        }

        procedure = procedure.Replace("[", "").Replace("]", "");
        procedure = procedure.Substring(procedure.LastIndexOf('.') + 1);
        if (procedure == "sp_executesql")
            Run(w, (string)values[0].Value, values.Skip(2).ToList(), true);
        else if (procedures.ContainsKey(procedure))
            Run(w, procedures[procedure], values, true);
        else
        {
            Error(w, "Could not find stored procedure '" + procedure + "'.");
            Done(w, 0xFE, 0x0002, 0);
        }
    }

    private void Run(BinaryWriter w, string sql, List<KeyValuePair<string, object>> parameters, bool rpc)
    {
        ushort status = 0;
        try
        {
            foreach (ResultSet set in Execute(sql, parameters))
            {
                Columns(w, set);
                foreach (object[] row in set.Rows)
                    Row(w, set, row);
                Done(w, (byte)(rpc ? 0xFF : 0xFD), 0x0011, set.Rows.Count);
            }
        }
        catch (SqliteException ex)
        {
            Error(w, ex.Message);
            status = 0x0002;
        }
        if (rpc)
        {
            // The return status is always 0. SQL Server returns the value of the procedure's
            // RETURN statement.
            w.Write((byte)0x79);
            w.Write(0);
            Done(w, 0xFE, status, 0);
        }
        else
        {
            Done(w, 0xFD, status, 0);
        }
    }

    private List<ResultSet> Execute(string sql, List<KeyValuePair<string, object>> parameters)
    {
        var sets = new List<ResultSet>();
        Match procedure = Regex.Match(sql, @"^\s*CREATE\s+PROC(?:EDURE)?\s+([\w.\[\]]+)(.*?)\bAS\b(.*)$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        lock (db)
        {
            if (procedure.Success)
            {
                string name = procedure.Groups[1].Value.Replace("[", "").Replace("]", "");
                // The parameter declarations between the name and AS are dropped, so declared
                // defaults never apply. A parameter the caller leaves out stays unbound, unlike in
                // SQL Server.
                procedures[name.Substring(name.LastIndexOf('.') + 1)] = procedure.Groups[3].Value;
                return sets;
            }
            using var command = db.CreateCommand();
            command.CommandText = Translate(sql);
            foreach (var parameter in parameters)
                command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
            using var reader = command.ExecuteReader();
            do
            {
                if (reader.FieldCount == 0)
                    continue;
                var set = new ResultSet { Names = new string[reader.FieldCount], Types = new byte[reader.FieldCount] };
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    set.Rows.Add(row);
                }
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    set.Names[i] = reader.GetName(i);
                    set.Types[i] = ColumnType(set.Rows.Select(row => row[i]), reader.GetDataTypeName(i));
                }
                sets.Add(set);
            } while (reader.NextResult());
        }
        return sets;
    }

    /// <summary>
    /// The T-SQL in the library's statements that SQLite lacks: table hints, database and schema
    /// prefixes, ISNULL, NEWID() and + joining text.
    /// </summary>
    private static string Translate(string sql)
    {
        sql = Regex.Replace(sql, @"\s*\bWITH\s*\(\s*NOLOCK\s*\)", " ", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"\b\w+\.\.", "");
        sql = Regex.Replace(sql, @"\bdbo\.", "", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"\bISNULL\s*\(", "IFNULL(", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"\bNEWID\s*\(\s*\)", "lower(hex(randomblob(16)))", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"\+\s*(?=')", "|| ");
        return Regex.Replace(sql, @"('(?:[^']|'')*')\s*\+", "$1 ||");
    }

    // A column is bigint when every value is an integer, float when every value is a number, else nvarchar.
    private static byte ColumnType(IEnumerable<object> values, string declaredType)
    {
        int kind = 0;
        foreach (object value in values)
            kind = Math.Max(kind, value is long ? 1 : value is double ? 2 : value is DBNull ? 0 : 3);
        if (kind == 0)
        {
            declaredType = declaredType.ToUpperInvariant();
            kind = declaredType.Contains("INT") ? 1 : Regex.IsMatch(declaredType, "REAL|FLOA|DOUB|DEC|NUM") ? 2 : 3;
        }
        // Only bigint, float and nvarchar are reported, chosen from the values SQLite returns. SQL
        // Server reports each column's declared type, so int, decimal, bit and datetime columns
        // reach SqlClient here as long, double or string.
        return kind == 1 ? (byte)0x26 : kind == 2 ? (byte)0x6D : (byte)0xE7;
    }

    private static void Columns(BinaryWriter w, ResultSet set)
    {
        w.Write((byte)0x81);
        w.Write((ushort)set.Names.Length);
        for (int i = 0; i < set.Names.Length; i++)
        {
            w.Write(0u);
            w.Write((ushort)0x0001);
            w.Write(set.Types[i]);
            if (set.Types[i] == 0xE7)
            {
                w.Write((ushort)8000);
                w.Write(Collation);
            }
            else
            {
                w.Write((byte)8);
            }
            w.Write(Ucs2Byte(set.Names[i]));
        }
    }

    private static void Row(BinaryWriter w, ResultSet set, object[] row)
    {
        w.Write((byte)0xD1);
        for (int i = 0; i < row.Length; i++)
        {
            object value = row[i];
            if (set.Types[i] == 0xE7)
            {
                if (value is DBNull)
                {
                    w.Write((ushort)0xFFFF);
                    continue;
                }
                byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                w.Write((ushort)text.Length);
                w.Write(text);
            }
            else if (value is DBNull)
            {
                w.Write((byte)0);
            }
            else
            {
                w.Write((byte)8);
                if (set.Types[i] == 0x26)
                    w.Write(Convert.ToInt64(value));
                else
                    w.Write(Convert.ToDouble(value));
            }
        }
    }

    /// <summary>
    /// One RPC parameter value: its TYPE_INFO, then the value, as SqlClient sends them.
    /// </summary>
    private static object ReadValue(byte[] m, ref int pos)
    {
        byte type = m[pos++];
        int length;
        switch (type)
        {
            case 0x26: // INTN
            case 0x68: // BITN
            case 0x6D: // FLTN
            case 0x6F: // DATETIMN
                pos++;
                length = m[pos++];
                pos += length;
                if (length == 0)
                    return null;
                int at = pos - length;
                if (type == 0x26)
                    return length == 1 ? m[at] : length == 2 ? BitConverter.ToInt16(m, at) : length == 4 ? BitConverter.ToInt32(m, at) : BitConverter.ToInt64(m, at);
                if (type == 0x68)
                    return m[at] != 0 ? 1L : 0L;
                if (type == 0x6D)
                    return length == 4 ? BitConverter.ToSingle(m, at) : BitConverter.ToDouble(m, at);
                var date = length == 4
                    ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(m, at)).AddMinutes(BitConverter.ToUInt16(m, at + 2))
                    : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(m, at)).AddMilliseconds(BitConverter.ToUInt32(m, at + 4) * 10 / 3.0);
                // A datetime parameter is bound as text, so the SQL compares and stores it as a
                // string. SQL Server keeps it as a datetime.
                return date.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            case 0x6A: // DECIMALN
            case 0x6C: // NUMERICN
                int scale = m[pos + 2];
                pos += 3;
                length = m[pos++];
                pos += length;
                if (length == 0)
                    return null;
                var magnitude = new BigInteger(m.AsSpan(pos - length + 1, length - 1), isUnsigned: true);
                return (m[pos - length] == 1 ? 1 : -1) * (double)magnitude / Math.Pow(10, scale);
            case 0xE7: // NVARCHAR
            case 0xEF: // NCHAR
            case 0xA7: // VARCHAR
            case 0xAF: // CHAR
                int maxLength = BitConverter.ToUInt16(m, pos);
                pos += 7;
                var bytes = new MemoryStream();
                if (maxLength == 0xFFFF)
                {
                    if (BitConverter.ToUInt64(m, pos) == ulong.MaxValue)
                    {
                        pos += 8;
                        return null;
                    }
                    pos += 8;
                    while ((length = BitConverter.ToInt32(m, pos)) != 0)
                    {
                        bytes.Write(m, pos + 4, length);
                        pos += 4 + length;
                    }
                    pos += 4;
                }
                else
                {
                    length = BitConverter.ToUInt16(m, pos);
                    pos += 2;
                    if (length == 0xFFFF)
                        return null;
                    bytes.Write(m, pos, length);
                    pos += length;
                }
                return (type == 0xE7 || type == 0xEF ? Encoding.Unicode : Encoding.Latin1).GetString(bytes.ToArray());
            default:
                // Types such as datetime2, money, uniqueidentifier and varbinary are refused. SQL
                // Server accepts all of them.
                throw new NotSupportedException("Unsupported parameter type 0x" + type.ToString("X2"));
        }
    }

    private static void EnvChange(BinaryWriter w, byte type, byte[] newValue, byte[] oldValue)
    {
        var change = new BinaryWriter(new MemoryStream());
        change.Write(type);
        change.Write(newValue);
        change.Write(oldValue);
        Token(w, 0xE3, change);
    }

    private static void Error(BinaryWriter w, string text)
    {
        var error = new BinaryWriter(new MemoryStream());
        // Every error carries number 50000 and severity 16. SQL Server uses its own numbers, for
        // example 2812 for a stored procedure it cannot find.
        error.Write(50000);
        error.Write((byte)1);
        error.Write((byte)16);
        error.Write((ushort)text.Length);
        error.Write(Encoding.Unicode.GetBytes(text));
        error.Write(Ucs2Byte("stand-in"));
        error.Write(Ucs2Byte(""));
        error.Write(1);
        Token(w, 0xAA, error);
    }

    private static void Done(BinaryWriter w, byte token, ushort status, long rows)
    {
        w.Write(token);
        w.Write(status);
        w.Write((ushort)0xC1);
        w.Write(rows);
    }

    private static void Token(BinaryWriter w, byte token, BinaryWriter body)
    {
        byte[] bytes = ((MemoryStream)body.BaseStream).ToArray();
        w.Write(token);
        w.Write((ushort)bytes.Length);
        w.Write(bytes);
    }

    private static byte[] Ucs2Byte(string text)
    {
        return Prefixed(Encoding.Unicode.GetBytes(text), text.Length);
    }

    private static byte[] Prefixed(byte[] bytes, int? count = null)
    {
        return new[] { (byte)(count ?? bytes.Length) }.Concat(bytes).ToArray();
    }
}
