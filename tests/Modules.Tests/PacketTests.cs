using System.Linq;
using Modules_Lobby;
using Xunit;

namespace Modules.Tests
{
    /// <summary>The lobby's wire format that the games' packets travel in: Packet encodes and decodes, PacketReader cuts the stream.</summary>
    public class PacketTests
    {
        static byte[] Sample(ushort command, byte gameApp, string text)
        {
            var packet = new Packet();
            packet.SetCommand(command);
            packet.SetLink(7);
            packet.SetGameApp(gameApp);
            packet.WriteUByte(0xAB);
            packet.WriteShort(-2);
            packet.WriteUInt(0x01020304);
            packet.WriteULong(500000);
            packet.WriteString(text);
            return packet.ToBytes();
        }

        [Fact]
        public void A_packet_is_the_16_byte_header_and_a_big_endian_body_and_reads_back()
        {
            var bytes = Sample(0x8400, 3, "Bé");
            Assert.Equal(new byte[] { (byte)'Y', (byte)'H', 0x84, 0x00, 1, 7, 0, 21, 3, 0, 0, 0, 0, 0, 0, 0 }, bytes.Take(16));
            Assert.Equal(new byte[] { 0xAB, 0xFF, 0xFE, 1, 2, 3, 4, 0, 0, 0, 0, 0, 0x07, 0xA1, 0x20, 0, 4, (byte)'B', 0xC3, 0xA9, 0 }, bytes.Skip(16));

            var read = new Packet(bytes);
            Assert.Equal((0x8400, 7, 3), (read.GetCommand(), read.GetLink(), read.GetGameApp()));
            Assert.Equal(0xAB, read.ReadUByte());
            Assert.Equal(-2, read.ReadShort());
            Assert.Equal(0x01020304u, read.ReadUInt());
            Assert.Equal(500000ul, read.ReadULong());
            Assert.Equal("Bé", read.ReadString());
            Assert.Equal(0u, read.ReadUInt()); // past the end: 0, not an exception
        }

        /// <summary>Two packets arrive in two reads, cut inside the first header (also right after its "Y" and its "YH"),
        /// inside its body, between them and inside the second header; both come out whole, in order, once.</summary>
        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(9)]
        [InlineData(30)]
        [InlineData(41)]
        [InlineData(50)]
        public void The_reader_joins_packets_cut_across_reads(int cut)
        {
            var stream = Sample(0x9400, 3, "Somchai").Concat(Sample(0x9401, 3, "")).ToArray();
            var reader = new PacketReader();
            var packets = reader.Read(stream.Take(cut).ToArray(), cut);
            packets.AddRange(reader.Read(stream.Skip(cut).ToArray(), stream.Length - cut));
            Assert.Equal(new ushort[] { 0x9400, 0x9401 }, packets.Select(p => p.GetCommand()));
            packets[0].ReadUByte(); packets[0].ReadShort(); packets[0].ReadUInt(); packets[0].ReadULong();
            Assert.Equal("Somchai", packets[0].ReadString());
        }
    }
}
