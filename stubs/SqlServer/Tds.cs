// Stand-in for SQL Server: the TDS 7.4 data types, values and tokens that Mono's SqlClient sends
// and reads, as far as the library's calls need them.
using System.Buffers.Binary;
using System.Globalization;
using System.Text;

namespace SqlServerStandIn;

/// <summary>The TYPE_INFO of a parameter or a column.</summary>
sealed class TdsType
{
    public const byte IntN = 0x26, BitN = 0x68, FloatN = 0x6D, DateTimeN = 0x6F;
    public const byte VarChar = 0xA7, Char = 0xAF, NVarChar = 0xE7, NChar = 0xEF;
    // SQL_Latin1_General_CP1_CI_AS: VarChar values travel in code page 1252.
    public static readonly byte[] Latin1Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    static readonly Encoding CodePage1252 = Encoding.GetEncoding(1252);
    static readonly DateTime Epoch = new DateTime(1900, 1, 1);

    public byte Type;
    public int MaxLength;
    public byte[] Collation;

    bool HasShortLength => Type is VarChar or Char or NVarChar or NChar;

    /// <summary>The type a result column of this .NET type is sent as.</summary>
    public static TdsType ForColumn(Type type)
    {
        // Decimal columns go out as FLOATN, and any type other than bool, the integers, the
        // floating-point types and DateTime as NVARCHAR with a fixed Latin1 collation; SQL Server
        // has decimal, binary and other types of its own.
        switch (System.Type.GetTypeCode(type))
        {
            case TypeCode.Boolean: return new TdsType { Type = BitN, MaxLength = 1 };
            case TypeCode.SByte: case TypeCode.Byte: case TypeCode.Int16: case TypeCode.UInt16:
            case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64:
                return new TdsType { Type = IntN, MaxLength = 8 };
            case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal:
                return new TdsType { Type = FloatN, MaxLength = 8 };
            case TypeCode.DateTime: return new TdsType { Type = DateTimeN, MaxLength = 8 };
        }
        return new TdsType { Type = NVarChar, MaxLength = 8000, Collation = Latin1Collation };
    }

    public static TdsType Read(TdsReader r)
    {
        var t = new TdsType { Type = r.Byte() };
        switch (t.Type)
        {
            case IntN: case BitN: case FloatN: case DateTimeN:
                t.MaxLength = r.Byte();
                break;
            case VarChar: case Char: case NVarChar: case NChar:
                t.MaxLength = r.UShort();
                t.Collation = r.Bytes(5);
                break;
            default:
                // Parameter types other than these eight throw here, where SQL Server accepts
                // every TDS type.
                throw new NotSupportedException("TDS type 0x" + t.Type.ToString("X2") + " is not handled by the SQL Server stand-in");
        }
        return t;
    }

    public void Write(TdsWriter w)
    {
        w.Byte(Type);
        if (HasShortLength)
            w.UShort(MaxLength);
        else
            w.Byte(MaxLength);
        if (Collation != null)
            w.Bytes(Collation);
    }

    public object ReadValue(TdsReader r)
    {
        int n = HasShortLength ? r.UShort() : r.Byte();
        byte[] data = (HasShortLength ? n == 0xFFFF : n == 0) ? null : r.Bytes(n);
        if (data == null)
            return DBNull.Value;
        switch (Type)
        {
            case IntN:
                return data.Length switch
                {
                    1 => (object)data[0],
                    2 => BitConverter.ToInt16(data),
                    4 => BitConverter.ToInt32(data),
                    _ => BitConverter.ToInt64(data)
                };
            case BitN: return data[0] != 0;
            case FloatN: return BitConverter.ToDouble(data);
            // Days since 1900-01-01, then three-hundredths of a second since midnight.
            case DateTimeN: return Epoch.AddDays(BitConverter.ToInt32(data)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(data, 4) / 0.3));
            case VarChar: case Char: return CodePage1252.GetString(data);
        }
        return Encoding.Unicode.GetString(data);
    }

    public void WriteValue(TdsWriter w, object value)
    {
        byte[] data = null;
        if (value != null && value is not DBNull)
        {
            switch (Type)
            {
                case IntN:
                    long v = Convert.ToInt64(value);
                    data = BitConverter.GetBytes(v).AsSpan(0, MaxLength).ToArray();
                    break;
                case BitN: data = new[] { (byte)(Convert.ToBoolean(value) ? 1 : 0) }; break;
                case FloatN: data = BitConverter.GetBytes(Convert.ToDouble(value)); break;
                case DateTimeN:
                    DateTime d = Convert.ToDateTime(value);
                    data = BitConverter.GetBytes((d.Date - Epoch).Days).Concat(BitConverter.GetBytes((uint)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3))).ToArray();
                    break;
                case VarChar: case Char: data = CodePage1252.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture)); break;
                default: data = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture)); break;
            }
        }
        if (HasShortLength)
            w.UShort(data == null ? 0xFFFF : data.Length);
        else
            w.Byte(data == null ? 0 : data.Length);
        if (data != null)
            w.Bytes(data);
    }
}

sealed class TdsReader
{
    readonly byte[] data;
    public int Pos;

    public TdsReader(byte[] data, int pos = 0)
    {
        this.data = data;
        Pos = pos;
    }

    public bool More => Pos < data.Length;
    public byte Peek() => data[Pos];
    public byte Byte() => data[Pos++];
    public ushort UShort() { var v = BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(Pos)); Pos += 2; return v; }
    public int Int() { var v = BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(Pos)); Pos += 4; return v; }
    public byte[] Bytes(int n) { var v = data.AsSpan(Pos, n).ToArray(); Pos += n; return v; }
    public string Unicode(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
    public string Rest() => Encoding.Unicode.GetString(Bytes(data.Length - Pos));
}

sealed class TdsWriter
{
    readonly MemoryStream m = new MemoryStream();

    public void Byte(int v) => m.WriteByte((byte)v);
    public void UShort(int v) { Span<byte> s = stackalloc byte[2]; BinaryPrimitives.WriteUInt16LittleEndian(s, (ushort)v); m.Write(s); }
    public void Int(int v) { Span<byte> s = stackalloc byte[4]; BinaryPrimitives.WriteInt32LittleEndian(s, v); m.Write(s); }
    public void Long(long v) { Span<byte> s = stackalloc byte[8]; BinaryPrimitives.WriteInt64LittleEndian(s, v); m.Write(s); }
    public void Bytes(byte[] v) => m.Write(v);
    public void BVarChar(string s) { Byte(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void USVarChar(string s) { UShort(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public byte[] ToArray() => m.ToArray();

    /// <summary>A token whose body is preceded by its length.</summary>
    public void Token(byte token, Action<TdsWriter> body)
    {
        var b = new TdsWriter();
        body(b);
        var bytes = b.ToArray();
        Byte(token);
        UShort(bytes.Length);
        Bytes(bytes);
    }

    public void Done(byte token, int status, long count, bool select = false)
    {
        Byte(token);
        UShort(status);
        UShort(select ? 0xC1 : 0);
        Long(count);
    }

    public void Error(string message, int number)
    {
        Token(0xAA, b =>
        {
            b.Int(number);
            b.Byte(1);
            b.Byte(16);
            b.USVarChar(message);
            b.BVarChar("SqlServerStandIn");
            b.BVarChar("");
            b.Int(1);
        });
    }
}
