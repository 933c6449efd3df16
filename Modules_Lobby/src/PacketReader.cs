/*
 * Reassembles packets from a TCP byte stream whose reads can split or join messages. Each Read
 * appends the new bytes to any kept from the previous call in one 32768-byte buffer. A state
 * machine then scans for the "YH" signature, gathers the 16-byte header, takes the big-endian body
 * length at header offset 6 and gathers that many body bytes into a new Packet. The bytes of a
 * packet that is not yet complete, counted from its 'Y', move to the front of the buffer and wait
 * for the next call, so one reader must be fed one stream in order.
 */
using Modules_Lobby;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using UnityEngine;

namespace Modules_Lobby
{
    public class PacketReader
    {
        private MemoryStream readerStream = null;
        private MemoryStream writerStream = null;
        private BinaryReader reader = null;

        /// <summary>
        /// Unconsumed bytes in the combined buffer. The signature steps subtract as they read; the
        /// header and body steps subtract only when a packet completes, or give the count back when
        /// data runs short.
        /// </summary>
        private long available = 0;

        /// <summary>
        /// Bytes 0 to cacheIndex-1 hold the kept tail of the previous call; the overflow check
        /// keeps cacheIndex within 32768, so ushort is wide enough.
        /// </summary>
        byte[] cacheByte = new byte[32768];
        ushort cacheIndex = 0;


        public PacketReader()
        {

        }

        public long GetAvailable()
        {
            return available;
        }

        public List<Packet> Read(byte[] data, int readCnt)
        {
            // If the kept bytes plus the new read would not fit, the kept bytes are dropped; their
            // incomplete packet is lost, and scanning restarts at the next signature in the new
            // data.
            if (cacheIndex + readCnt > cacheByte.Length)
            {
                CDebug.Log(DebugType.APP, "[PacketReader] cache overflow, dropping cached bytes", new object[0]);
                cacheIndex = 0;
            }

            int totalDataLen = readCnt + cacheIndex;
            available = readCnt + cacheIndex;

            ContactDataWithCache(data, readCnt);
            // The reader spans the whole 32768-byte array; only the available count keeps it from
            // reading past totalDataLen.
            readerStream = new MemoryStream(cacheByte);
            reader = new BinaryReader(readerStream);

            int packLen = 0;
            List<Packet> listPackets = new List<Packet>();

            int step = 0;
            while (available > 0)
            {
                long needLen;
                switch (step)
                {
                    case 0:
                        {
                            byte c = reader.ReadByte();
                            if (c == 'Y')
                            {
                                step = 1;
                            }
                            available--;
                        }
                        break;
                    case 1:
                        {
                            byte c = reader.ReadByte();
                            if (c == 'H')
                            {
                                step = 2;
                                writerStream = new MemoryStream();
                                byte[] signature = Encoding.UTF8.GetBytes("YH");
                                writerStream.Write(signature, 0, signature.Length);

                            }
                            else if (c == 'Y')
                            {
                                step = 1;
                            }
                            else
                            {
                                step = 0;
                            }
                            available--;
                        }
                        break;
                    case 2:
                        // Example, one 20-byte read holding a packet with a 4-byte body: available
                        // goes from 20 to 18 after "YH", needLen is 14, packLen is 4, and 4 > 18 -
                        // 16 + 2 is false, so step 3 reads 4 bytes and sets available to 18 - 20 +
                        // 2 = 0.
                        needLen = Packet.HEAD_LEN - writerStream.Length;
                        if (needLen > available)
                        {
                            // Adding 2 back covers the consumed "YH", so the kept tail starts at
                            // the 'Y': a 10-byte read that starts with the signature keeps bytes
                            // 0-9, and cacheIndex becomes 10.
                            available += 2;
                            CacheUnreadByte(cacheByte, (ushort)(totalDataLen - available), (ushort)totalDataLen);
                            available = 0;
                            break;
                        }
                        if (needLen > 0)
                        {

                            byte[] buf2 = reader.ReadBytes((int)needLen);
                            writerStream.Write(buf2, 0, buf2.Length);

                        }
                        if (writerStream.Length == Packet.HEAD_LEN)
                        {

                            // Reading the length leaves the position at 8, which is why step 3
                            // seeks to the end before appending.
                            writerStream.Seek(6, SeekOrigin.Begin);
                            byte[] buf3 = new byte[2];
                            writerStream.Read(buf3, 0, 2);

                            // ToInt16 reads little-endian and HostToNetworkOrder swaps the result,
                            // so header bytes 00 05 give 5.
                            packLen = IPAddress.HostToNetworkOrder(BitConverter.ToInt16(buf3, 0));

                            // A negative length drops the header: available loses the 14 header
                            // bytes, and scanning resumes right after them.
                            if (packLen < 0)
                            {
                                CDebug.Log(DebugType.APP, "[PacketReader] invalid packet length", new object[0]);
                                available -= writerStream.Length - 2;
                                writerStream.Dispose();
                                step = 0;
                                packLen = 0;
                                break;
                            }

                            // available still includes the 14 header bytes just read, so available
                            // - 14 is the number of body bytes present.
                            if (packLen > available - Packet.HEAD_LEN + 2)
                            {
                                available += 2;
                                CacheUnreadByte(cacheByte, (ushort)(totalDataLen - available), (ushort)totalDataLen);
                                available = 0;
                                break;
                            }

                            // Holds only for a zero-length body, which completes here without step
                            // 3.
                            if (writerStream.Length == Packet.HEAD_LEN + packLen)
                            {

                                Packet packet = new Packet(writerStream.ToArray());

                                listPackets.Add(packet);

                                available -= writerStream.Length - 2;

                                writerStream.Dispose();

                                step = 0;
                                packLen = 0;

                            }
                            else
                            {
                                step = 3;
                            }
                        }
                        break;
                    case 3:
                        needLen = Packet.HEAD_LEN + packLen - writerStream.Length;
                        if (needLen > 0)
                        {
                            writerStream.Seek(writerStream.Length, SeekOrigin.Begin);

                            byte[] buf6 = reader.ReadBytes((int)needLen);
                            writerStream.Write(buf6, 0, buf6.Length);


                        }
                        // Subtracts the header and body together, less the 2 signature bytes
                        // already counted in steps 0 and 1.
                        available = available - (packLen + Packet.HEAD_LEN) + 2;
                        if (writerStream.Length == Packet.HEAD_LEN + packLen)
                        {



                            Packet packet = new Packet(writerStream.ToArray());
                            listPackets.Add(packet);

                            writerStream.Dispose();

                            step = 0;
                            packLen = 0;

                        }
                        break;
                }
            }
            // A read that ends right after a packet's "Y" or "YH" keeps those bytes for the next read.
            if (cacheIndex == 0 && (step == 1 || (step == 2 && writerStream.Length == 2)))
            {
                // step equals the number of trailing bytes to keep: 1 for "Y", 2 for "YH".
                CacheUnreadByte(cacheByte, (ushort)(totalDataLen - step), (ushort)totalDataLen);
            }

            return listPackets;
        }

        /// <summary>
        /// Moves bytes inside cacheByte, which is the data argument at every call, to cacheIndex;
        /// ContactDataWithCache has already reset cacheIndex to 0, so the unconsumed tail lands at
        /// the front, and Array.Copy handles the overlap.
        /// </summary>
        private void CacheUnreadByte(byte[] data, ushort startIndex, ushort endIndex)
        {
            Array.Copy(data, startIndex, cacheByte, cacheIndex, endIndex - startIndex);
            cacheIndex += (ushort)(endIndex - startIndex);
        }

        /// <summary>
        /// Appends the new read after the kept bytes, then resets cacheIndex so that the next kept
        /// tail is written from the front.
        /// </summary>
        private void ContactDataWithCache(byte[] data, int readCnt)
        {
            Array.Copy(data, 0, cacheByte, cacheIndex, readCnt);
            cacheIndex = 0;
        }
    }
}
