/*
 * Builds and parses one protocol message: a 16-byte header followed by a body of big-endian
 * fields. A writable packet reserves the header with zeros, body writes append after it, and
 * ToBytes, called last, fills in the header fields and the body length. A packet made from
 * received bytes decodes the header into fields and positions its reader at the body, so the Read
 * methods must follow the order in which the sender wrote the fields. Each guarded Read checks the
 * bytes left and, when they are short, logs and returns 0 or null without advancing.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using UnityEngine;

namespace Modules_Lobby
{
	public class Packet
	{
		/// <summary>
		/// Header layout as written by ToBytes: offsets 0-1 the signature, 2-3 command, 4 version,
		/// 5 link, 6-7 body length, 8 gameApp, and 9-15 left as zeros.
		/// </summary>
		public static readonly int HEAD_LEN = 16;
		private MemoryStream stream = null;
		private BinaryWriter writer = null;
		private BinaryReader reader = null;
		private string signature = "YH";
		private ushort command = 0;
		private byte version = 1;
		private byte link = 0;
		private short bodyLen = 0;
		private byte gameApp = 0;
		/// <summary>
		/// Four zero ints reserve exactly HEAD_LEN bytes, so body writes begin at offset 16.
		/// </summary>
		public Packet()
		{
			this.stream = new MemoryStream();
			this.writer = new BinaryWriter(this.stream);
			this.WriteInt(0);
			this.WriteInt(0);
			this.WriteInt(0);
			this.WriteInt(0);
		}
		/// <summary>
		/// A packet built from bytes has a reader but no writer, so it can only be read; a null
		/// array instead gives an empty writable packet, like the default constructor.
		/// </summary>
		public Packet(byte[] data)
		{
			if (data != null)
			{
				this.stream = new MemoryStream(data);
				this.reader = new BinaryReader(this.stream);
				byte[] array = new byte[2];
				array = this.reader.ReadBytes(2);
				string @string = Encoding.UTF8.GetString(array);
				this.command = this.ReadUShort();
				this.version = this.ReadUByte();
				this.link = this.ReadUByte();
				this.bodyLen = this.ReadShort();
				this.gameApp = this.ReadUByte();
				// Skips the unparsed header bytes 9-15 so that the first Read returns body data.
				this.stream.Position = Packet.HEAD_LEN;
			}
			else
			{
				this.stream = new MemoryStream();
				this.writer = new BinaryWriter(this.stream);
				this.writer.Write(new byte[Packet.HEAD_LEN]);
			}
		}
		public void SetCommand(ushort _commcand)
		{
			this.command = _commcand;
		}
		public ushort GetCommand()
		{
			return this.command;
		}
		public void SetLink(byte _link)
		{
			this.link = _link;
		}
		public byte GetLink()
		{
			return this.link;
		}
		public void SetGameApp(byte _gameApp)
		{
			this.gameApp = _gameApp;
		}
		public byte GetGameApp()
		{
			return this.gameApp;
		}
		public void WriteByte(sbyte v)
		{
			this.writer.Write(v);
		}
		public void WriteUByte(byte v)
		{
			this.writer.Write(v);
		}
		/// <summary>
		/// The bytes are reversed on a little-endian host, and BinaryWriter's little-endian write
		/// then puts them out most significant first.
		/// </summary>
		public void WriteUInt(uint v)
		{
			byte[] bytes = BitConverter.GetBytes(v);
			if (BitConverter.IsLittleEndian) Array.Reverse(bytes);
            this.writer.Write(BitConverter.ToUInt32(bytes, 0));
		}
		/// <summary>
		/// HostToNetworkOrder swaps the value to big-endian before the little-endian write, so 1
		/// goes out as 00 00 00 01.
		/// </summary>
		public void WriteInt(int v)
		{
			this.writer.Write(IPAddress.HostToNetworkOrder(v));
		}
		/// <summary>
		/// Example on a little-endian host: 0x1234 gives bytes 34 12, which are reversed to 12 34
		/// and reread as 0x3412, and the writer emits 12 34.
		/// </summary>
		public void WriteUShort(ushort v)
		{
			byte[] bytes = BitConverter.GetBytes(v);
			if (BitConverter.IsLittleEndian) Array.Reverse(bytes);
            this.writer.Write(BitConverter.ToUInt16(bytes, 0));
		}
		public void WriteShort(short v)
		{
			this.writer.Write(IPAddress.HostToNetworkOrder(v));
		}
		public void WriteULong(ulong v)
		{
			byte[] bytes = BitConverter.GetBytes(v);
			if (BitConverter.IsLittleEndian) Array.Reverse(bytes);
            this.writer.Write(BitConverter.ToUInt64(bytes, 0));
		}
		public void WriteLong(long v)
		{
			this.writer.Write(IPAddress.HostToNetworkOrder(v));
		}
		/// <summary>
		/// The IEEE bytes are reversed so the value goes out most significant byte first on a
		/// little-endian host.
		/// </summary>
		public void WriteFloat(float v)
		{
			byte[] bytes = BitConverter.GetBytes(v);
            Array.Reverse(bytes);
            this.writer.Write(BitConverter.ToSingle(bytes, 0));
		}
		public void WriteDouble(double v)
		{
			byte[] bytes = BitConverter.GetBytes(v);
            Array.Reverse(bytes);
            this.writer.Write(BitConverter.ToDouble(bytes, 0));
		}

		/// <summary>
		/// The prefix is a big-endian short counting the UTF-8 bytes plus the trailing zero, so
		/// "ab" writes 00 03 61 62 00; a string of 32767 bytes or more overflows that prefix.
		/// </summary>
		public void WriteString(string v)
		{	
			byte[] bytes = Encoding.UTF8.GetBytes(v);
			this.WriteShort((short)(bytes.Length + 1));
            this.writer.Write(bytes);
            WriteByte(0); // always write end of string
		}
		/// <summary>
		/// The prefix is a big-endian int holding the byte count, and no terminator follows.
		/// </summary>
		public void WriteBytes(byte[] v)
		{
			this.WriteInt(v.Length);
			this.writer.Write(v);
		}
		/// <summary>
		/// Guarded reads never throw on short data; they log, return 0 and leave the position
		/// unchanged, so a missing field looks the same as a real zero.
		/// </summary>
		public sbyte ReadByte()
		{
			if (this.reader.BaseStream.Position >= this.reader.BaseStream.Length)
			{
				CDebug.Log(DebugType.APP, "[Packet] ReadByte Error", new object[0]);
				return 0;
			}
			return this.reader.ReadSByte();
		}
		public byte ReadUByte()
		{
			if (this.reader.BaseStream.Position >= this.reader.BaseStream.Length)
			{
				CDebug.Log(DebugType.APP, "[Packet] ReadUByte Error", new object[0]);
				return 0;
			}
			return this.reader.ReadByte();
		}
		public uint ReadUInt()
		{
			// Needs four bytes left: with Length 20, Position 16 passes and Position 17 fails
			// because 17 > 16.
			if (this.reader.BaseStream.Position > this.reader.BaseStream.Length - 4L)
			{
				CDebug.Log(DebugType.APP, "[Packet] ReadUInt Error", new object[0]);
				return 0u;
			}
			// BinaryReader reads little-endian, so reversing the bytes recovers the big-endian
			// value the sender wrote.
			byte[] bytes = BitConverter.GetBytes(this.reader.ReadUInt32());
			if (BitConverter.IsLittleEndian) Array.Reverse(bytes);
            return BitConverter.ToUInt32(bytes, 0);
		}
		public int ReadInt()
		{
			if (this.reader.BaseStream.Position > this.reader.BaseStream.Length - 4L)
			{
				CDebug.Log(DebugType.APP, "[Packet] ReadInt Error", new object[0]);
				return 0;
			}
			int num = this.reader.ReadInt32();
			// HostToNetworkOrder is its own inverse, so it also turns the big-endian wire value
			// into host order.
			return IPAddress.HostToNetworkOrder(num);
		}
		public ushort ReadUShort()
		{
			if (this.reader.BaseStream.Position > this.reader.BaseStream.Length - 2L)
			{
				CDebug.Log(DebugType.APP, "[Packet] ReadUShort Error", new object[0]);
				return 0;
			}
			byte[] bytes = BitConverter.GetBytes(this.reader.ReadUInt16());
			if (BitConverter.IsLittleEndian) Array.Reverse(bytes);
            return BitConverter.ToUInt16(bytes, 0);
		}
		public short ReadShort()
		{
			if (this.reader.BaseStream.Position > this.reader.BaseStream.Length - 2L)
			{
				CDebug.Log(DebugType.APP, "[Packet] ReadShort Error", new object[0]);
				return 0;
			}
			short num = this.reader.ReadInt16();
			return IPAddress.HostToNetworkOrder(num);
		}
		public ulong ReadULong()
		{
			if (this.reader.BaseStream.Position > this.reader.BaseStream.Length - 8L)
			{
				CDebug.Log(DebugType.APP, "[Packet] ReadULong Error", new object[0]);
				return 0uL;
			}
			byte[] bytes = BitConverter.GetBytes(this.reader.ReadUInt64());
			if (BitConverter.IsLittleEndian) Array.Reverse(bytes);
            return BitConverter.ToUInt64(bytes, 0);
		}
		public long ReadLong()
		{
			if (this.reader.BaseStream.Position > this.reader.BaseStream.Length - 8L)
			{
				CDebug.Log(DebugType.APP, "[Packet] ReadLong Error", new object[0]);
				return 0L;
			}
			long num = this.reader.ReadInt64();
			return IPAddress.HostToNetworkOrder(num);
		}
		public float ReadFloat()
		{
			if (this.reader.BaseStream.Position > this.reader.BaseStream.Length - 4L)
			{
				CDebug.Log(DebugType.APP, "[Packet] ReadFloat Error", new object[0]);
				return 0f;
			}

			byte[] bytes = BitConverter.GetBytes(reader.ReadSingle());

			if (BitConverter.IsLittleEndian)
				System.Array.Reverse(bytes);
			return BitConverter.ToSingle(bytes, 0);
        }
		public double ReadDouble()
		{
			if (this.reader.BaseStream.Position > this.reader.BaseStream.Length - 8L)
			{
				CDebug.Log(DebugType.APP, "[Packet] ReadDouble Error", new object[0]);
				return 0.0;
			}

            byte[] bytes = BitConverter.GetBytes(reader.ReadDouble());
            
            if(BitConverter.IsLittleEndian) 
            System.Array.Reverse(bytes);
            return BitConverter.ToDouble(bytes, 0);
        }

		/// <summary>
		/// Reads the short prefix, then that many bytes including the terminator, and strips every
		/// NUL character from the decoded text; returns null when the prefix or the counted bytes
		/// are missing.
		/// </summary>
		public string ReadString()
		{
			if (this.reader.BaseStream.Position > this.reader.BaseStream.Length - 2L)
			{
				CDebug.Log(DebugType.APP, "[Packet] ReadString ReadShort Error", new object[0]);
				return null;
			}
			short num = this.ReadShort();
			if (this.reader.BaseStream.Position > this.reader.BaseStream.Length - num)
			{
				CDebug.Log(DebugType.APP, "[Packet] ReadString Error", new object[0]);
				return null;
			}
			byte[] array = new byte[num];
			array = this.reader.ReadBytes(num);
			return Encoding.UTF8.GetString(array).Replace("\0", "");
		}
		/// <summary>
		/// BinaryReader.ReadBytes returns fewer bytes than the int prefix asks for when the stream
		/// ends early, so the result can be short.
		/// </summary>
		public byte[] ReadBytes()
		{
			if (this.reader.BaseStream.Position > this.reader.BaseStream.Length - 4L)
			{
				CDebug.Log(DebugType.APP, "[Packet] ReadBytes Error", new object[0]);
				return null;
			}
			int num = this.ReadInt();
			return this.reader.ReadBytes(num);
		}
		/// <summary>
		/// Call this after the last body write: it rewrites the header in place, takes the body
		/// length from the stream length and leaves the writer at offset 9, so a later write would
		/// overwrite body bytes. A body over 32767 bytes wraps the short length negative.
		/// </summary>
		public byte[] ToBytes()
		{
			this.writer.Seek(0, SeekOrigin.Begin);
			byte[] bytes = Encoding.UTF8.GetBytes(this.signature);
			this.writer.Write(bytes);
			this.WriteUShort(this.command);
			this.WriteUByte(this.version);
			this.WriteUByte(this.link);
			this.WriteShort((short)(this.stream.Length - 16L));
			this.WriteUByte(this.gameApp);
			this.writer.Flush();
			return this.stream.ToArray();
		}
		public void Flush()
		{
			this.writer.Flush();
		}
		/// <summary>
		/// Closes the stream and both wrappers and drops them; no read or write works afterwards.
		/// </summary>
		public void Close()
		{
			if (this.writer != null) this.writer.Close();
			if (this.reader != null) this.reader.Close();
			
			this.stream.Close();
			this.writer = null;
			this.reader = null;
			this.stream = null;
		}
	}
}
