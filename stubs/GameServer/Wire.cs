// Stand-in for the game's servers (not their code): the client's TCP wire format, as Modules_Lobby's
// Packet.cs and PacketReader.cs write and read it, and the JSON packet scripts of the data folder.
// Header (16 bytes): "YH", u16 command, u8 version 1, u8 link, i16 body length, u8 gameApp, 7 zero bytes.
// Body: big-endian numbers; str = i16 (UTF-8 length + 1), the bytes, 0x00.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace GameServer
{
    /// <summary>One packet of the wire format.</summary>
    public sealed class WirePacket
    {
        public const int HeadLen = 16;
        public ushort Cmd;
        public byte Link;
        public byte GameApp;
        public byte[] Body = new byte[0];

        public byte[] ToBytes()
        {
            if (Body.Length > short.MaxValue)
                throw new InvalidDataException("body of 0x" + Cmd.ToString("x4") + " is longer than 32767 bytes");
            var bytes = new byte[HeadLen + Body.Length];
            bytes[0] = (byte)'Y';
            bytes[1] = (byte)'H';
            BinaryPrimitives.WriteUInt16BigEndian(bytes.AsSpan(2), Cmd);
            bytes[4] = 1;
            bytes[5] = Link;
            BinaryPrimitives.WriteInt16BigEndian(bytes.AsSpan(6), (short)Body.Length);
            bytes[8] = GameApp;
            Body.CopyTo(bytes, HeadLen);
            return bytes;
        }
    }

    /// <summary>Cuts packets out of a TCP stream. Like the client's reader it resyncs on "YH" and drops a negative length.</summary>
    sealed class PacketSplitter
    {
        byte[] _buf = new byte[16384];
        int _len;

        public List<WirePacket> Feed(byte[] data, int count)
        {
            if (_len + count > _buf.Length)
                Array.Resize(ref _buf, Math.Max(_buf.Length * 2, _len + count));
            Array.Copy(data, 0, _buf, _len, count);
            _len += count;

            var packets = new List<WirePacket>();
            int pos = 0;
            while (true)
            {
                while (pos + 1 < _len && !(_buf[pos] == 'Y' && _buf[pos + 1] == 'H'))
                    pos++;
                if (_len - pos < WirePacket.HeadLen)
                    break;
                short bodyLen = BinaryPrimitives.ReadInt16BigEndian(_buf.AsSpan(pos + 6));
                if (bodyLen < 0)
                {
                    pos += 2;
                    continue;
                }
                if (_len - pos < WirePacket.HeadLen + bodyLen)
                    break;
                var packet = new WirePacket
                {
                    Cmd = BinaryPrimitives.ReadUInt16BigEndian(_buf.AsSpan(pos + 2)),
                    Link = _buf[pos + 5],
                    GameApp = _buf[pos + 8],
                    Body = new byte[bodyLen],
                };
                Array.Copy(_buf, pos + WirePacket.HeadLen, packet.Body, 0, bodyLen);
                packets.Add(packet);
                pos += WirePacket.HeadLen + bodyLen;
            }
            if (pos == _len - 1 && _buf[pos] != 'Y')
                pos = _len; // keep only an unfinished packet, or a last 'Y' that may start one
            Array.Copy(_buf, pos, _buf, 0, _len - pos);
            _len -= pos;
            return packets;
        }
    }

    /// <summary>Reads the big-endian body fields of the proxy commands.</summary>
    sealed class BodyReader
    {
        readonly byte[] _body;
        int _pos;

        public BodyReader(byte[] body) { _body = body; }

        ReadOnlySpan<byte> Take(int n)
        {
            if (_pos + n > _body.Length)
                throw new InvalidDataException("body too short");
            var span = new ReadOnlySpan<byte>(_body, _pos, n);
            _pos += n;
            return span;
        }

        public ushort U16() { return BinaryPrimitives.ReadUInt16BigEndian(Take(2)); }
        public int I32() { return BinaryPrimitives.ReadInt32BigEndian(Take(4)); }
        public string Str()
        {
            short n = BinaryPrimitives.ReadInt16BigEndian(Take(2));
            return Encoding.UTF8.GetString(Take(Math.Max((int)n, 0))).Replace("\0", "");
        }
    }

    /// <summary>Packet scripts: a JSON list of {"cmd": "0x9400", "fields": [["u32", 1], ["str", "x"], ...]}.
    /// In the answer to a request, ["req", [offset, count]] copies count bytes of the request's body from offset (without
    /// count, to its end), so that a reply carries what the client chose.</summary>
    static class Script
    {
        public static List<WirePacket> Parse(string json, byte[] request = null)
        {
            var packets = new List<WirePacket>();
            using (var doc = JsonDocument.Parse(json))
            {
                foreach (var item in doc.RootElement.EnumerateArray())
                {
                    try
                    {
                        var packet = new WirePacket { Cmd = ParseCmd(item.GetProperty("cmd")) };
                        var body = new MemoryStream();
                        JsonElement fields;
                        if (item.TryGetProperty("fields", out fields))
                            foreach (var field in fields.EnumerateArray())
                                try
                                {
                                    if (field[0].GetString() == "req") Copy(body, request, field[1]);
                                    else WriteField(body, field[0].GetString(), field[1]);
                                }
                                catch (Exception e) { throw new InvalidDataException("field " + field.GetRawText() + ": " + e.Message, e); }
                        if (body.Length > short.MaxValue)
                            throw new InvalidDataException("body longer than 32767 bytes");
                        packet.Body = body.ToArray();
                        packets.Add(packet);
                    }
                    catch (Exception e)
                    {
                        throw new InvalidDataException("packet " + packets.Count + ": " + e.Message, e);
                    }
                }
            }
            return packets;
        }

        static ushort ParseCmd(JsonElement v)
        {
            if (v.ValueKind == JsonValueKind.Number)
                return v.GetUInt16();
            var s = v.GetString();
            return s.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? Convert.ToUInt16(s.Substring(2), 16)
                : ushort.Parse(s);
        }

        static long Int(JsonElement v)
        {
            if (v.ValueKind == JsonValueKind.True) return 1;
            if (v.ValueKind == JsonValueKind.False) return 0;
            return v.GetInt64();
        }

        static void Copy(Stream body, byte[] request, JsonElement range)
        {
            if (request == null) throw new InvalidDataException("\"req\" is only for an answer to a request");
            int offset = range[0].GetInt32();
            int count = range.GetArrayLength() > 1 ? range[1].GetInt32() : request.Length - offset;
            if (offset < 0 || count < 0 || offset + count > request.Length)
                throw new InvalidDataException("the request has " + request.Length + " bytes");
            body.Write(request, offset, count);
        }

        static void WriteField(Stream body, string type, JsonElement v)
        {
            var b = new byte[8];
            int n;
            switch (type)
            {
                case "u8":
                case "bool": b[0] = checked((byte)Int(v)); n = 1; break;
                case "i8": b[0] = unchecked((byte)checked((sbyte)Int(v))); n = 1; break;
                case "u16": BinaryPrimitives.WriteUInt16BigEndian(b, checked((ushort)Int(v))); n = 2; break;
                case "i16": BinaryPrimitives.WriteInt16BigEndian(b, checked((short)Int(v))); n = 2; break;
                case "u32": BinaryPrimitives.WriteUInt32BigEndian(b, checked((uint)Int(v))); n = 4; break;
                case "i32": BinaryPrimitives.WriteInt32BigEndian(b, checked((int)Int(v))); n = 4; break;
                case "u64": BinaryPrimitives.WriteUInt64BigEndian(b, v.GetUInt64()); n = 8; break;
                case "i64": BinaryPrimitives.WriteInt64BigEndian(b, Int(v)); n = 8; break;
                case "float": BinaryPrimitives.WriteSingleBigEndian(b, (float)v.GetDouble()); n = 4; break;
                case "double": BinaryPrimitives.WriteDoubleBigEndian(b, v.GetDouble()); n = 8; break;
                case "str":
                    var text = Encoding.UTF8.GetBytes(v.GetString());
                    BinaryPrimitives.WriteInt16BigEndian(b, checked((short)(text.Length + 1)));
                    body.Write(b, 0, 2);
                    body.Write(text, 0, text.Length);
                    body.WriteByte(0);
                    return;
                default: throw new InvalidDataException("unknown field type \"" + type + "\"");
            }
            body.Write(b, 0, n);
        }
    }
}
