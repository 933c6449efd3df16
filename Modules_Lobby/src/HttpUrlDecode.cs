/*
 * Decodes URL-encoded text: '+' becomes a space, %XX becomes one raw byte, %uXXXX becomes a UTF-16
 * unit, and a %uXXXX%uXXXX surrogate pair is joined into one character. Every other character is
 * re-encoded. All bytes collect in one list and are turned back into a string with the chosen
 * encoding, which is UTF-8 for the public overload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Modules_Lobby
{
	public class HttpUrlDecode:Singleton<HttpUrlDecode> {
		

		public static string UrlDecode(string str)
		{
			return UrlDecode (str, Encoding.UTF8);
		}
		
		/// <summary>
		/// Characters up to 127 are written as a single byte; higher ones are encoded with the
		/// given encoding.
		/// </summary>
		static void WriteCharBytes (IList buf, char ch, Encoding e)
		{
			if (ch > 127) {
				foreach (byte b in e.GetBytes (new char[] { ch }))
					buf.Add (b);
			} else {
				buf.Add ((byte)ch);
			}
		}
		
		
		
		static int GetInt (byte b)
		{
			char c = (char) b;
			if (c >= '0' && c <= '9')
				return c - '0';

			if (c >= 'a' && c <= 'f')
				return c - 'a' + 10;

			if (c >= 'A' && c <= 'F')
				return c - 'A' + 10;

			return -1;
		}
		
		/// <summary>
		/// Reads length hex digits from offset as one number, most significant digit first; e.g.
		/// "4a" gives 4*16+10 = 74. Any non-hex or non-ASCII digit yields -1.
		/// </summary>
		static int GetChar (string str, int offset, int length)
		{
			int val = 0;
			int end = length + offset;
			for (int i = offset; i < end; i++) {
				char c = str [i];
				if (c > 127)
					return -1;

				int current = GetInt ((byte) c);
				if (current == -1)
					return -1;
				val = (val << 4) + current;
			}

			return val;
		}

		static string UrlDecode (string s, Encoding e)
		{
			if (s == null)
				return null;

			// Input without '%' or '+' is returned unchanged, so the byte pass is skipped.
			if (s.IndexOf ('%') == -1 && s.IndexOf ('+') == -1)
				return s;

			if (e == null)
				e = Encoding.UTF8;

			long len = s.Length;
			List<byte> bytes = new List<byte> ();
			int xchar;
			char ch;

			for (int i = 0; i < len; i++) {
				ch = s [i];
				// A '%' needs two more characters and must not be followed by another '%'.
				// Otherwise it falls through and is written as a literal character below.
				if (ch == '%' && i + 2 < len && s [i + 1] != '%') {
					if (s [i + 1] == 'u' && i + 5 < len) {
						xchar = GetChar (s, i + 2, 4);
						if (xchar != -1) {
							if (char.IsHighSurrogate ((char)xchar) && i + 11 < len && s [i + 6] == '%' && s [i + 7] == 'u') {
								int low = GetChar (s, i + 8, 4);
								if (low != -1 && char.IsLowSurrogate ((char)low)) {
									foreach (byte b in e.GetBytes (new char[] { (char)xchar, (char)low }))
										bytes.Add (b);
									i += 11;
									continue;
								}
							}
							WriteCharBytes (bytes, (char)xchar, e);
							// Skips the 'u' and the four digits; the loop's own increment steps
							// past the '%'.
							i += 5;
						} else
							WriteCharBytes (bytes, '%', e);
						continue;
					}
					if ((xchar = GetChar (s, i + 1, 2)) != -1) {
						// A %XX sequence adds its byte as it is, so multibyte sequences such as
						// %C3%A9 rejoin into one character at GetString.
						bytes.Add ((byte)xchar);
						i += 2;
						continue;
					}

					WriteCharBytes (bytes, '%', e);
					continue;
				}

				if (ch == '+') {
					WriteCharBytes (bytes, ' ', e);
					continue;
				}

				WriteCharBytes (bytes, ch, e);
			}

			byte [] buf = bytes.ToArray ();
			bytes = null;
			return e.GetString (buf);
		}
	}

}
