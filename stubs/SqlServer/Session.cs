// Stand-in for SQL Server: one client connection. Its pre-login, login, SQL batches and RPC calls
// are answered in TDS, and every statement and procedure call is handed on to MariaDB.
using System.Buffers.Binary;
using System.Data;
using System.Net.Sockets;
using MySqlConnector;

namespace SqlServerStandIn;

sealed class Session
{
    const int PacketSize = 4096;
    const int DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
    const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;

    readonly TcpClient client;
    readonly NetworkStream stream;
    readonly string mariaDb;
    MySqlConnection db;
    byte packetId;

    public Session(TcpClient client, string mariaDb)
    {
        this.client = client;
        this.mariaDb = mariaDb;
        stream = client.GetStream();
    }

    public void Run()
    {
        try
        {
            var header = new byte[8];
            while (true)
            {
                // A message may span several packets; the last one carries the end-of-message bit.
                var message = new MemoryStream();
                do
                {
                    stream.ReadExactly(header);
                    var body = new byte[BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2)) - 8];
                    stream.ReadExactly(body);
                    message.Write(body);
                } while ((header[1] & 0x01) == 0);
                Send(Answer(header[0], message.ToArray()));
            }
        }
        catch (Exception e) when (e is IOException || e is EndOfStreamException || e is SocketException)
        {
        }
        finally
        {
            db?.Dispose();
            client.Dispose();
        }
    }

    byte[] Answer(byte type, byte[] data)
    {
        var w = new TdsWriter();
        try
        {
            switch (type)
            {
                case 0x12: return PreLogin();
                case 0x10: Login(w, data); break;
                case 0x01: Batch(w, data); break;
                case 0x03: Rpc(w, data); break;
                // Nothing is cancelled here: a message is answered in full before the next is
                // read, so an attention only gets its DONE with the attention bit, while SQL
                // Server stops the running batch.
                case 0x06: w.Done(Done, DoneAttention, 0); break;
                default: throw new NotSupportedException("TDS message type 0x" + type.ToString("X2"));
            }
        }
        catch (Exception e) when (e is not IOException)
        {
            w = new TdsWriter();
            w.Error(e.Message, 50000);
            w.Done(Done, DoneError, 0);
        }
        return w.ToArray();
    }

    void Send(byte[] data)
    {
        int offset = 0;
        do
        {
            int n = Math.Min(PacketSize - 8, data.Length - offset);
            var packet = new byte[n + 8];
            packet[0] = 0x04;
            packet[1] = (byte)(offset + n == data.Length ? 1 : 0);
            BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(2), (ushort)(n + 8));
            packet[6] = ++packetId;
            Array.Copy(data, offset, packet, 8, n);
            stream.Write(packet);
            offset += n;
        } while (offset < data.Length);
    }

    static byte[] PreLogin()
    {
        // VERSION, ENCRYPTION (not supported, so the login goes in clear), INSTOPT, MARS.
        byte[] tokens = { 0x00, 0x01, 0x02, 0x04 };
        byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
        var w = new TdsWriter();
        int offset = tokens.Length * 5 + 1;
        for (int i = 0; i < tokens.Length; i++)
        {
            w.Byte(tokens[i]);
            w.Byte(offset >> 8);
            w.Byte(offset);
            w.Byte(0);
            w.Byte(options[i].Length);
            offset += options[i].Length;
        }
        w.Byte(0xFF);
        foreach (var option in options)
            w.Bytes(option);
        return w.ToArray();
    }

    void Login(TdsWriter w, byte[] data)
    {
        // LOGIN7 keeps the offset and length of the database name at byte 68.
        var r = new TdsReader(data, 68);
        // Only the database name is read from LOGIN7; user name and password are ignored and the
        // MariaDB account of the connection string is used, where SQL Server checks the login.
        int offset = r.UShort(), length = r.UShort();
        string database = new TdsReader(data, offset).Unicode(length);
        var builder = new MySqlConnectionStringBuilder(mariaDb) { AllowUserVariables = true, TreatTinyAsBoolean = false };
        if (database != "")
            builder.Database = database;
        db = new MySqlConnection(builder.ConnectionString);
        db.Open();
        w.Token(0xE3, b => { b.Byte(1); b.BVarChar(db.Database); b.BVarChar(""); });
        w.Token(0xE3, b => { b.Byte(7); b.Byte(5); b.Bytes(TdsType.Latin1Collation); b.Byte(0); });
        w.Token(0xE3, b => { b.Byte(4); b.BVarChar(PacketSize.ToString()); b.BVarChar(PacketSize.ToString()); });
        w.Token(0xAD, b =>
        {
            b.Byte(1);
            b.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            b.BVarChar("Microsoft SQL Server");
            b.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
        });
        w.Done(Done, 0, 0);
    }

    static void SkipHeaders(TdsReader r)
    {
        int total = r.Int();
        r.Pos += total - 4;
    }

    void Batch(TdsWriter w, byte[] data)
    {
        var r = new TdsReader(data);
        SkipHeaders(r);
        // The batch text goes to MariaDB unchanged, so it must be SQL that MariaDB accepts; T-SQL
        // is not translated.
        if (Execute(w, new MySqlCommand(r.Rest(), db), Done, out long affected))
            w.Done(Done, DoneCount, affected);
        else
            w.Done(Done, DoneError, 0);
    }

    void Rpc(TdsWriter w, byte[] data)
    {
        var r = new TdsReader(data);
        SkipHeaders(r);
        while (true)
        {
            int nameLength = r.UShort();
            string name = nameLength != 0xFFFF ? r.Unicode(nameLength)
                : r.UShort() == 10 ? "sp_executesql" : throw new NotSupportedException("only sp_executesql is known by number");
            r.UShort();
            var parameters = new List<(string Name, bool Output, TdsType Type, object Value)>();
            while (r.More && r.Peek() != 0x80 && r.Peek() != 0xFF)
            {
                string parameterName = r.Unicode(r.Byte());
                byte status = r.Byte();
                var type = TdsType.Read(r);
                object value = type.ReadValue(r);
                // A parameter sent as "default" takes the procedure's default, here NULL.
                parameters.Add((parameterName, (status & 0x01) != 0, type, (status & 0x02) != 0 ? DBNull.Value : value));
            }
            Call(w, name, parameters);
            if (!r.More)
                break;
            r.Byte();
        }
    }

    void Call(TdsWriter w, string name, List<(string Name, bool Output, TdsType Type, object Value)> parameters)
    {
        MySqlCommand cmd;
        int first = 0;
        if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            // @stmt, then @params (the declarations, which MariaDB does not need), then the values.
            cmd = new MySqlCommand((string)parameters[0].Value, db);
            first = 2;
        }
        else
        {
            cmd = new MySqlCommand(name, db) { CommandType = CommandType.StoredProcedure };
        }
        var sent = new MySqlParameter[parameters.Count];
        for (int i = first; i < parameters.Count; i++)
        {
            var p = parameters[i];
            sent[i] = cmd.Parameters.AddWithValue(p.Name, p.Value);
            if (p.Output)
                sent[i].Direction = p.Value is DBNull ? ParameterDirection.Output : ParameterDirection.InputOutput;
        }
        if (!Execute(w, cmd, DoneInProc, out long affected))
        {
            w.Done(DoneProc, DoneError, 0);
            return;
        }
        w.Done(DoneInProc, DoneMore | DoneCount, affected);
        w.Byte(0x79);
        // The return status is always 0, where SQL Server sends the value the procedure returns.
        w.Int(0);
        for (int i = first; i < parameters.Count; i++)
        {
            var p = parameters[i];
            if (!p.Output)
                continue;
            w.Byte(0xAC);
            w.UShort(i);
            w.BVarChar(p.Name);
            w.Byte(1);
            w.Int(0);
            w.UShort(0);
            p.Type.Write(w);
            p.Type.WriteValue(w, sent[i].Value);
        }
        w.Done(DoneProc, 0, 0);
    }

    /// <summary>
    /// Runs one command on MariaDB and writes its result sets; a failure is written as an ERROR
    /// token, so that the caller raises SqlException with MariaDB's message.
    /// </summary>
    static bool Execute(TdsWriter w, MySqlCommand cmd, byte doneToken, out long affected)
    {
        affected = 0;
        try
        {
            using (cmd)
            using (var reader = cmd.ExecuteReader())
            {
                do
                {
                    if (reader.FieldCount == 0)
                        continue;
                    var types = new TdsType[reader.FieldCount];
                    w.Byte(0x81);
                    w.UShort(types.Length);
                    for (int i = 0; i < types.Length; i++)
                    {
                        types[i] = TdsType.ForColumn(reader.GetFieldType(i));
                        w.Int(0);
                        w.UShort(0x01);
                        types[i].Write(w);
                        w.BVarChar(reader.GetName(i));
                    }
                    long rows = 0;
                    while (reader.Read())
                    {
                        w.Byte(0xD1);
                        for (int i = 0; i < types.Length; i++)
                            types[i].WriteValue(w, reader.GetValue(i));
                        rows++;
                    }
                    w.Done(doneToken, DoneMore | DoneCount, rows, true);
                } while (reader.NextResult());
                affected = Math.Max(reader.RecordsAffected, 0);
            }
            return true;
        }
        catch (Exception e) when (e is not IOException)
        {
            // The error number is MariaDB's own, not the number SQL Server gives for the same
            // fault.
            w.Error(e.Message, e is MySqlException m ? m.Number : 50000);
            return false;
        }
    }
}
