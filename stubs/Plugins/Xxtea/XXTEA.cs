// Stand-in for the xxtea library (not its code): the public XXTEA block cipher (corrected block TEA),
// written here from the algorithm. Text is UTF-8; the key's UTF-8 bytes are padded with zeros or cut to
// 16 bytes. The plain length is kept in an extra last word, so decryption gives back the exact bytes;
// input that is not Base64 or does not decrypt to a valid length gives null.
using System;
using System.Text;

namespace Xxtea
{
    public static class XXTEA
    {
        const uint Delta = 0x9E3779B9;

        public static byte[] Encrypt(byte[] data, string key)
        {
            if (data.Length == 0) return data;
            uint[] v = ToWords(data, true);
            Encode(v, KeyWords(key));
            return ToBytes(v, v.Length * 4);
        }

        public static string EncryptToBase64String(string data, string key)
            => Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(data), key));

        public static string DecryptBase64StringToString(string data, string key)
        {
            var bytes = new byte[data.Length];
            if (!Convert.TryFromBase64String(data, bytes, out int count)) return null;
            byte[] plain = Decrypt(bytes.AsSpan(0, count).ToArray(), key);
            return plain == null ? null : Encoding.UTF8.GetString(plain);
        }

        static byte[] Decrypt(byte[] data, string key)
        {
            if (data.Length == 0) return data;
            if (data.Length % 4 != 0 || data.Length < 8) return null;
            uint[] v = ToWords(data, false);
            Decode(v, KeyWords(key));
            uint length = v[v.Length - 1];
            int capacity = (v.Length - 1) * 4;
            if (length > capacity || length <= capacity - 4) return null;
            return ToBytes(v, (int)length);
        }

        static uint[] KeyWords(string key)
        {
            var k = new byte[16];
            byte[] b = Encoding.UTF8.GetBytes(key ?? "");
            Array.Copy(b, k, Math.Min(b.Length, 16));
            return ToWords(k, false);
        }

        /// <summary>Little-endian words; with withLength, one more word holding the byte count.</summary>
        static uint[] ToWords(byte[] data, bool withLength)
        {
            int n = (data.Length + 3) / 4;
            var v = new uint[withLength ? n + 1 : n];
            for (int i = 0; i < data.Length; i++) v[i >> 2] |= (uint)data[i] << ((i & 3) << 3);
            if (withLength) v[n] = (uint)data.Length;
            return v;
        }

        static byte[] ToBytes(uint[] v, int length)
        {
            var b = new byte[length];
            for (int i = 0; i < length; i++) b[i] = (byte)(v[i >> 2] >> ((i & 3) << 3));
            return b;
        }

        static uint Mx(uint sum, uint y, uint z, int p, uint e, uint[] k)
            => ((z >> 5 ^ y << 2) + (y >> 3 ^ z << 4)) ^ ((sum ^ y) + (k[(p & 3) ^ e] ^ z));

        static void Encode(uint[] v, uint[] k)
        {
            int n = v.Length;
            uint sum = 0, z = v[n - 1], y;
            for (int rounds = 6 + 52 / n; rounds > 0; rounds--)
            {
                sum += Delta;
                uint e = (sum >> 2) & 3;
                int p;
                for (p = 0; p < n - 1; p++)
                {
                    y = v[p + 1];
                    z = v[p] += Mx(sum, y, z, p, e, k);
                }
                y = v[0];
                z = v[n - 1] += Mx(sum, y, z, p, e, k);
            }
        }

        static void Decode(uint[] v, uint[] k)
        {
            int n = v.Length, rounds = 6 + 52 / n;
            uint sum = (uint)rounds * Delta, y = v[0], z;
            for (; rounds > 0; rounds--)
            {
                uint e = (sum >> 2) & 3;
                int p;
                for (p = n - 1; p > 0; p--)
                {
                    z = v[p - 1];
                    y = v[p] -= Mx(sum, y, z, p, e, k);
                }
                z = v[n - 1];
                y = v[0] -= Mx(sum, y, z, p, e, k);
                sum -= Delta;
            }
        }
    }
}
