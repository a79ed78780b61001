// Stand-in for Microsoft SQL Server (SQLEXPRESS), not the real server.
// It answers the SQL Browser on UDP 127.0.0.1:1434 and speaks TDS 7.4 on TCP 127.0.0.1:1433,
// only as far as System.Data.SqlClient needs, and hands every batch and procedure call to PostgreSQL.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn
{
    public static class Program
    {
        private static string pgBase;
        private static readonly List<string> databases = new List<string>();

        public static void Main(string[] args)
        {
            string root = args.Length > 0 ? args[0] : Directory.GetCurrentDirectory();
            string here = Path.Combine(root, "stubs", "SqlServer");
            var csb = new NpgsqlConnectionStringBuilder
            {
                Host = Environment.GetEnvironmentVariable("PGHOST") ?? "/var/run/postgresql",
                Port = int.Parse(Environment.GetEnvironmentVariable("PGPORT") ?? "5432"),
                Username = Environment.GetEnvironmentVariable("PGUSER") ?? Environment.UserName,
                Password = Environment.GetEnvironmentVariable("PGPASSWORD"),
                Database = "postgres"
            };
            pgBase = csb.ConnectionString;
            string shim = File.ReadAllText(Path.Combine(here, "tsql.sql"));
            // Every start drops each database and builds it again from the .sql files in db, so no
            // data survives a restart, whereas SQL Server keeps its databases across restarts.
            foreach (string file in Directory.GetFiles(Path.Combine(root, "db"), "*.sql").OrderBy(f => f))
            {
                string name = Path.GetFileNameWithoutExtension(file);
                using (var admin = new NpgsqlConnection(pgBase))
                {
                    admin.Open();
                    Run(admin, "DROP DATABASE IF EXISTS \"" + name + "\" WITH (FORCE)");
                    Run(admin, "CREATE DATABASE \"" + name + "\"");
                }
                using (var db = new NpgsqlConnection(ConnectionFor(name)))
                {
                    db.Open();
                    Run(db, shim);
                    Run(db, File.ReadAllText(file));
                }
                databases.Add(name);
                Console.WriteLine("loaded database " + name);
            }
            NpgsqlConnection.ClearAllPools();
            new Thread(Browser) { IsBackground = true }.Start();
            var listener = new TcpListener(IPAddress.Loopback, 1433);
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:1433");
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private static void Run(NpgsqlConnection conn, string sql)
        {
            using (var cmd = new NpgsqlCommand(sql, conn))
            {
                cmd.ExecuteNonQuery();
            }
        }

        private static string ConnectionFor(string database)
        {
            return new NpgsqlConnectionStringBuilder(pgBase) { Database = database }.ConnectionString;
        }

        // SQL Browser: answers an instance query with the TCP port; a query for one instance only when it names SQLEXPRESS.
        private static void Browser()
        {
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 1434)))
            {
                while (true)
                {
                    IPEndPoint from = null;
                    byte[] req = udp.Receive(ref from);
                    if (req.Length == 0 || req[0] < 2 || req[0] > 4)
                    {
                        continue;
                    }
                    if (req[0] == 4 && !string.Equals(Encoding.ASCII.GetString(req, 1, req.Length - 1).TrimEnd('\0'), "SQLEXPRESS", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    // The reply is fixed: it always names instance SQLEXPRESS, version 15.0.2000.5
                    // and port 1433, whereas the real SQL Server Browser reports the instances
                    // actually installed, with their own versions and ports.
                    byte[] text = Encoding.ASCII.GetBytes("ServerName;" + Dns.GetHostName() + ";InstanceName;SQLEXPRESS;IsClustered;No;Version;15.0.2000.5;tcp;1433;;");
                    byte[] resp = new byte[3 + text.Length];
                    resp[0] = 0x05;
                    resp[1] = (byte)text.Length;
                    resp[2] = (byte)(text.Length >> 8);
                    text.CopyTo(resp, 3);
                    udp.Send(resp, resp.Length, from);
                }
            }
        }

        private static void Serve(TcpClient client)
        {
            try
            {
                using (client)
                using (NetworkStream stream = client.GetStream())
                {
                    var session = new Session(stream);
                    session.Loop();
                }
            }
            catch (Exception ex)
            {
                if (!(ex is IOException || ex is SocketException))
                {
                    Console.Error.WriteLine("connection closed: " + ex.Message);
                }
            }
        }

        private enum Kind { Int2, Int4, Int8, Float, Bit, Text, Binary, DateTime }

        private sealed class Param
        {
            public string Name;
            public bool Output;
            public object Value;
            public NpgsqlDbType DbType;
        }

        private sealed class Session
        {
            private readonly NetworkStream stream;
            private int packetSize = 4096;
            private NpgsqlConnection pg;

            public Session(NetworkStream stream)
            {
                this.stream = stream;
            }

            public void Loop()
            {
                try
                {
                    while (true)
                    {
                        byte type;
                        byte[] msg = ReadMessage(out type);
                        var w = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
                        switch (type)
                        {
                            case 18:
                                PreLogin(w);
                                break;
                            case 16:
                                Login(msg, w);
                                break;
                            case 1:
                                Batch(msg, w);
                                break;
                            case 3:
                                Rpc(msg, w);
                                break;
                            case 6:
                                Done(w, 0xFD, 0x0020, 0);
                                break;
                            default:
                                Error(w, "unsupported TDS message type " + type);
                                Done(w, 0xFD, 0x0002, 0);
                                break;
                        }
                        Send(((MemoryStream)w.BaseStream).ToArray());
                    }
                }
                finally
                {
                    pg?.Dispose();
                }
            }

            private byte[] ReadMessage(out byte type)
            {
                var body = new MemoryStream();
                type = 0;
                byte status;
                do
                {
                    byte[] header = ReadExactly(8);
                    type = header[0];
                    status = header[1];
                    int length = (header[2] << 8) | header[3];
                    body.Write(ReadExactly(length - 8));
                }
                while ((status & 0x01) == 0);
                return body.ToArray();
            }

            private byte[] ReadExactly(int count)
            {
                byte[] buffer = new byte[count];
                stream.ReadExactly(buffer, 0, count);
                return buffer;
            }

            private void Send(byte[] data)
            {
                int chunk = packetSize - 8;
                int offset = 0;
                byte packetId = 1;
                do
                {
                    int n = Math.Min(chunk, data.Length - offset);
                    bool last = offset + n >= data.Length;
                    byte[] packet = new byte[n + 8];
                    packet[0] = 4;
                    packet[1] = (byte)(last ? 1 : 0);
                    packet[2] = (byte)((n + 8) >> 8);
                    packet[3] = (byte)(n + 8);
                    packet[6] = packetId++;
                    Array.Copy(data, offset, packet, 8, n);
                    stream.Write(packet, 0, packet.Length);
                    offset += n;
                }
                while (offset < data.Length);
            }

            private static void PreLogin(BinaryWriter w)
            {
                byte[][] options =
                {
                    new byte[] { 15, 0, 0x07, 0xD0, 0, 0 },
                    new byte[] { 0x02 },
                    new byte[] { 0 },
                    new byte[] { 0, 0, 0, 0 },
                    new byte[] { 0 }
                };
                int offset = options.Length * 5 + 1;
                for (int i = 0; i < options.Length; i++)
                {
                    w.Write((byte)i);
                    w.Write((byte)(offset >> 8));
                    w.Write((byte)offset);
                    w.Write((byte)0);
                    w.Write((byte)options[i].Length);
                    offset += options[i].Length;
                }
                w.Write((byte)0xFF);
                foreach (byte[] option in options)
                {
                    w.Write(option);
                }
            }

            private void Login(byte[] msg, BinaryWriter w)
            {
                // Only the packet size and database name are read from the login. User name and
                // password are never checked, so any credentials are accepted, whereas SQL Server
                // rejects an unknown login or a wrong password.
                packetSize = BitConverter.ToInt32(msg, 8);
                int dbOffset = BitConverter.ToUInt16(msg, 68);
                int dbLength = BitConverter.ToUInt16(msg, 70);
                string requested = Encoding.Unicode.GetString(msg, dbOffset, dbLength * 2);
                string database = databases.FirstOrDefault(d => string.Equals(d, requested, StringComparison.OrdinalIgnoreCase));
                if (database == null)
                {
                    Error(w, "Cannot open database \"" + requested + "\" requested by the login. The login failed.", 4060);
                    Done(w, 0xFD, 0x0002, 0);
                    return;
                }
                pg = new NpgsqlConnection(ConnectionFor(database));
                pg.Open();

                EnvChange(w, 1, Chars(database), Chars("master"));
                EnvChange(w, 7, new byte[] { 5, 0x09, 0x04, 0xD0, 0x00, 0x34 }, new byte[] { 0 });
                EnvChange(w, 4, Chars(packetSize.ToString()), Chars("4096"));
                byte[] prog = Chars("Microsoft SQL Server");
                w.Write((byte)0xAD);
                w.Write((ushort)(1 + 4 + prog.Length + 4));
                w.Write((byte)1);
                w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                w.Write(prog);
                w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
                Done(w, 0xFD, 0, 0);
            }

            private static byte[] Chars(string s)
            {
                byte[] text = Encoding.Unicode.GetBytes(s);
                byte[] result = new byte[text.Length + 1];
                result[0] = (byte)s.Length;
                text.CopyTo(result, 1);
                return result;
            }

            private static void EnvChange(BinaryWriter w, byte type, byte[] newValue, byte[] oldValue)
            {
                w.Write((byte)0xE3);
                w.Write((ushort)(1 + newValue.Length + oldValue.Length));
                w.Write(type);
                w.Write(newValue);
                w.Write(oldValue);
            }

            private static int SkipHeaders(byte[] msg)
            {
                return BitConverter.ToInt32(msg, 0);
            }

            private void Batch(byte[] msg, BinaryWriter w)
            {
                int start = SkipHeaders(msg);
                string sql = Encoding.Unicode.GetString(msg, start, msg.Length - start);
                using (var cmd = new NpgsqlCommand(Rewrite(sql), pg))
                {
                    Execute(cmd, w, false, null);
                }
            }

            private void Rpc(byte[] msg, BinaryWriter w)
            {
                var r = new BinaryReader(new MemoryStream(msg), Encoding.Unicode);
                r.BaseStream.Position = SkipHeaders(msg);
                int nameLength = r.ReadUInt16();
                // Of the numbered procedure ids, only 10 is recognised, as sp_executesql. Any
                // other id gives an empty name, whereas SQL Server also serves its other numbered
                // procedures, such as sp_prepare and sp_execute.
                string name = nameLength == 0xFFFF
                    ? (r.ReadUInt16() == 10 ? "sp_executesql" : "")
                    : Encoding.Unicode.GetString(r.ReadBytes(nameLength * 2));
                r.ReadUInt16();
                var parameters = new List<Param>();
                while (r.BaseStream.Position < r.BaseStream.Length)
                {
                    parameters.Add(ReadParam(r));
                }

                var cmd = new NpgsqlCommand { Connection = pg };
                if (string.Equals(name, "sp_executesql", StringComparison.OrdinalIgnoreCase))
                {
                    cmd.CommandText = Rewrite((string)parameters[0].Value);
                    foreach (Param p in parameters.Skip(2))
                    {
                        cmd.Parameters.Add(new NpgsqlParameter(p.Name, p.DbType) { Value = p.Value ?? DBNull.Value });
                    }
                }
                else
                {
                    var args = new List<string>();
                    foreach (Param p in parameters.Where(p => !p.Output))
                    {
                        string bare = p.Name.TrimStart('@').ToLowerInvariant();
                        args.Add("\"" + bare + "\" => @p" + args.Count);
                        cmd.Parameters.Add(new NpgsqlParameter("p" + (args.Count - 1), p.DbType) { Value = p.Value ?? DBNull.Value });
                    }
                    cmd.CommandText = "SELECT * FROM " + Rewrite(name) + "(" + string.Join(", ", args) + ")";
                }
                using (cmd)
                {
                    Execute(cmd, w, true, parameters.Where(p => p.Output).ToList());
                }
            }

            private static Param ReadParam(BinaryReader r)
            {
                var p = new Param();
                p.Name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
                p.Output = (r.ReadByte() & 0x01) != 0;
                byte type = r.ReadByte();
                switch (type)
                {
                    case 0x26:
                    {
                        int max = r.ReadByte();
                        int len = r.ReadByte();
                        p.DbType = max == 8 ? NpgsqlDbType.Bigint : max == 4 ? NpgsqlDbType.Integer : NpgsqlDbType.Smallint;
                        if (len == 1)
                        {
                            p.Value = (short)r.ReadByte();
                        }
                        else if (len == 2)
                        {
                            p.Value = r.ReadInt16();
                        }
                        else if (len == 4)
                        {
                            p.Value = r.ReadInt32();
                        }
                        else if (len == 8)
                        {
                            p.Value = r.ReadInt64();
                        }
                        break;
                    }
                    case 0x6D:
                    {
                        r.ReadByte();
                        int len = r.ReadByte();
                        p.DbType = NpgsqlDbType.Double;
                        p.Value = len == 8 ? r.ReadDouble() : len == 4 ? (object)(double)r.ReadSingle() : null;
                        break;
                    }
                    case 0x68:
                    {
                        r.ReadByte();
                        int len = r.ReadByte();
                        p.DbType = NpgsqlDbType.Boolean;
                        p.Value = len == 0 ? null : (object)(r.ReadByte() != 0);
                        break;
                    }
                    case 0xE7:
                    case 0xA7:
                    case 0xEF:
                    case 0xAF:
                    {
                        int max = r.ReadUInt16();
                        r.ReadBytes(5);
                        byte[] data = ReadVariable(r, max);
                        p.DbType = NpgsqlDbType.Text;
                        Encoding encoding = type == 0xE7 || type == 0xEF ? Encoding.Unicode : Encoding.Latin1;
                        p.Value = data == null ? null : encoding.GetString(data);
                        break;
                    }
                    case 0xA5:
                    case 0xAD:
                    {
                        int max = r.ReadUInt16();
                        p.DbType = NpgsqlDbType.Bytea;
                        p.Value = ReadVariable(r, max);
                        break;
                    }
                    // Parameters of other types, such as decimal, date and time or
                    // uniqueidentifier, throw here and end the connection, whereas SQL Server
                    // accepts them.
                    default:
                        throw new InvalidDataException("unsupported parameter type 0x" + type.ToString("X2"));
                }
                return p;
            }

            // A USHORTLEN value, or a PLP value where the declared length is MAX.
            private static byte[] ReadVariable(BinaryReader r, int max)
            {
                if (max != 0xFFFF)
                {
                    int len = r.ReadUInt16();
                    return len == 0xFFFF ? null : r.ReadBytes(len);
                }
                if (r.ReadUInt64() == ulong.MaxValue)
                {
                    return null;
                }
                var data = new MemoryStream();
                for (int chunk = r.ReadInt32(); chunk != 0; chunk = r.ReadInt32())
                {
                    data.Write(r.ReadBytes(chunk));
                }
                return data.ToArray();
            }

            private void Execute(NpgsqlCommand cmd, BinaryWriter w, bool rpc, List<Param> outputs)
            {
                byte done = rpc ? (byte)0xFF : (byte)0xFD;
                bool failed = false;
                try
                {
                    using (NpgsqlDataReader reader = cmd.ExecuteReader())
                    {
                        do
                        {
                            if (reader.FieldCount == 0 || reader.GetDataTypeName(0) == "void")
                            {
                                continue;
                            }
                            if (outputs != null && outputs.Count > 0)
                            {
                                if (reader.Read())
                                {
                                    ReturnValues(w, reader, outputs);
                                }
                                continue;
                            }
                            Rows(w, reader, done);
                        }
                        while (reader.NextResult());
                        if (!rpc)
                        {
                            Done(w, 0xFD, 0x0010, Math.Max(reader.RecordsAffected, 0));
                        }
                    }
                }
                catch (PostgresException ex)
                {
                    Error(w, ex.MessageText);
                    failed = true;
                    if (!rpc)
                    {
                        Done(w, 0xFD, 0x0002, 0);
                    }
                }
                if (rpc)
                {
                    w.Write((byte)0x79);
                    w.Write(failed ? -6 : 0);
                    Done(w, 0xFE, (ushort)(failed ? 0x0002 : 0), 0);
                }
            }

            private static void Rows(BinaryWriter w, NpgsqlDataReader reader, byte done)
            {
                var kinds = new Kind[reader.FieldCount];
                w.Write((byte)0x81);
                w.Write((ushort)kinds.Length);
                for (int i = 0; i < kinds.Length; i++)
                {
                    kinds[i] = KindOf(reader.GetFieldType(i));
                    w.Write(0);
                    w.Write((ushort)0x0001);
                    TypeInfo(w, kinds[i]);
                    w.Write(Chars(reader.GetName(i)));
                }
                long count = 0;
                while (reader.Read())
                {
                    w.Write((byte)0xD1);
                    for (int i = 0; i < kinds.Length; i++)
                    {
                        Value(w, kinds[i], reader.IsDBNull(i) ? null : reader.GetValue(i));
                    }
                    count++;
                }
                Done(w, done, 0x0011, count);
            }

            private static void ReturnValues(BinaryWriter w, NpgsqlDataReader reader, List<Param> outputs)
            {
                for (int n = 0; n < outputs.Count; n++)
                {
                    // Output values come from the same-named column of the first result row, and a
                    // missing column gives a null int, whereas SQL Server returns what the
                    // procedure assigned to each output parameter.
                    string bare = outputs[n].Name.TrimStart('@');
                    int i = Enumerable.Range(0, reader.FieldCount).FirstOrDefault(c => string.Equals(reader.GetName(c), bare, StringComparison.OrdinalIgnoreCase), -1);
                    object value = i < 0 || reader.IsDBNull(i) ? null : reader.GetValue(i);
                    Kind kind = i < 0 ? Kind.Int4 : KindOf(reader.GetFieldType(i));
                    w.Write((byte)0xAC);
                    w.Write((ushort)n);
                    w.Write(Chars(outputs[n].Name));
                    w.Write((byte)0x01);
                    w.Write(0);
                    w.Write((ushort)0x0001);
                    TypeInfo(w, kind);
                    Value(w, kind, value);
                }
            }

            private static Kind KindOf(Type type)
            {
                if (type == typeof(short)) return Kind.Int2;
                if (type == typeof(int)) return Kind.Int4;
                if (type == typeof(long) || type == typeof(uint)) return Kind.Int8;
                // Decimal results go back as 8-byte floats and may lose precision, whereas SQL
                // Server returns decimal columns as decimal.
                if (type == typeof(float) || type == typeof(double) || type == typeof(decimal)) return Kind.Float;
                if (type == typeof(bool)) return Kind.Bit;
                if (type == typeof(byte[])) return Kind.Binary;
                if (type == typeof(DateTime)) return Kind.DateTime;
                return Kind.Text;
            }

            private static void TypeInfo(BinaryWriter w, Kind kind)
            {
                switch (kind)
                {
                    case Kind.Int2: w.Write(new byte[] { 0x26, 2 }); break;
                    case Kind.Int4: w.Write(new byte[] { 0x26, 4 }); break;
                    case Kind.Int8: w.Write(new byte[] { 0x26, 8 }); break;
                    case Kind.Float: w.Write(new byte[] { 0x6D, 8 }); break;
                    case Kind.Bit: w.Write(new byte[] { 0x68, 1 }); break;
                    case Kind.DateTime: w.Write(new byte[] { 0x6F, 8 }); break;
                    case Kind.Binary: w.Write((byte)0xA5); w.Write((ushort)8000); break;
                    default: w.Write((byte)0xE7); w.Write((ushort)8000); w.Write(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 }); break;
                }
            }

            private static void Value(BinaryWriter w, Kind kind, object value)
            {
                if (value == null)
                {
                    if (kind == Kind.Text || kind == Kind.Binary)
                    {
                        w.Write((ushort)0xFFFF);
                    }
                    else
                    {
                        w.Write((byte)0);
                    }
                    return;
                }
                switch (kind)
                {
                    case Kind.Int2: w.Write((byte)2); w.Write(Convert.ToInt16(value)); break;
                    case Kind.Int4: w.Write((byte)4); w.Write(Convert.ToInt32(value)); break;
                    case Kind.Int8: w.Write((byte)8); w.Write(Convert.ToInt64(value)); break;
                    case Kind.Float: w.Write((byte)8); w.Write(Convert.ToDouble(value)); break;
                    case Kind.Bit: w.Write((byte)1); w.Write((byte)((bool)value ? 1 : 0)); break;
                    case Kind.DateTime:
                    {
                        DateTime t = (DateTime)value;
                        w.Write((byte)8);
                        w.Write((int)(t.Date - new DateTime(1900, 1, 1)).TotalDays);
                        w.Write((uint)Math.Round(t.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond));
                        break;
                    }
                    case Kind.Binary:
                    {
                        byte[] data = (byte[])value;
                        w.Write((ushort)data.Length);
                        w.Write(data);
                        break;
                    }
                    default:
                    {
                        byte[] data = Encoding.Unicode.GetBytes(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
                        w.Write((ushort)data.Length);
                        w.Write(data);
                        break;
                    }
                }
            }

            private static void Error(BinaryWriter w, string message, int number = 50000)
            {
                byte[] text = Encoding.Unicode.GetBytes(message);
                byte[] server = Chars("SQLEXPRESS");
                byte[] proc = Chars("");
                w.Write((byte)0xAA);
                w.Write((ushort)(4 + 1 + 1 + 2 + text.Length + server.Length + proc.Length + 4));
                // Every error uses number 50000 unless a number is passed (only the
                // unknown-database login passes 4060), with state 1 and severity 16, whereas SQL
                // Server reports the number, state and severity of the actual error.
                w.Write(number);
                w.Write((byte)1);
                w.Write((byte)16);
                w.Write((ushort)message.Length);
                w.Write(text);
                w.Write(server);
                w.Write(proc);
                w.Write(0);
            }

            private static void Done(BinaryWriter w, byte token, ushort status, long count)
            {
                w.Write(token);
                w.Write(status);
                w.Write((ushort)0xC1);
                w.Write(count);
            }
        }

        // T-SQL that the given SQL uses and PostgreSQL lacks; string literals are left as they are.
        public static string Rewrite(string sql)
        {
            var result = new StringBuilder();
            string limit = null;
            foreach (Match m in Regex.Matches(sql, "'(?:[^']|'')*'|\"[^\"]*\"|[^'\"]+|['\"]"))
            {
                string s = m.Value;
                if (s[0] != '\'' && s[0] != '"')
                {
                    s = Regex.Replace(s, @"\[([^\]]*)\]", "$1");
                    s = Regex.Replace(s, @"\bTOP\s*\(\s*100\s*\)\s*PERCENT\b", "", RegexOptions.IgnoreCase);
                    s = Regex.Replace(s, @"\bTOP\s*(?:\(\s*(\d+)\s*\)|(\d+))", t =>
                    {
                        limit = t.Groups[1].Value + t.Groups[2].Value;
                        return "";
                    }, RegexOptions.IgnoreCase);
                    // LIKE becomes ILIKE, so pattern matching is always case-insensitive, whereas
                    // in SQL Server it follows the collation of the values compared.
                    s = Regex.Replace(s, @"\bLIKE\b", "ILIKE", RegexOptions.IgnoreCase);
                    s = Regex.Replace(s, @"(?<![\w.@$])(\d+)(?=[A-Za-z_])(?![eE][+-]?\d)", "$1 ");
                    s = Regex.Replace(s, @"\bcount\(\*\)", "count(*)::int", RegexOptions.IgnoreCase);
                }
                result.Append(s);
            }
            if (limit != null)
            {
                result.Append(" LIMIT " + limit);
            }
            return result.ToString();
        }
    }
}
