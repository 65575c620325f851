// Stand-in for the kairo framework's StreamUtil: big-endian Java-style (DataInput/DataOutput) reads and writes on java.io streams.
using java.io;

namespace kairo.unity.util
{
	public class StreamUtil
	{
		private static int ReadU8(InputStream s)
		{
			int b = s.Read();
			if (b < 0) throw new System.IO.EndOfStreamException();
			return b;
		}

		public static int ReadByte(InputStream s)
		{
			return (sbyte)ReadU8(s);
		}

		public static bool ReadBoolean(InputStream s)
		{
			return ReadU8(s) != 0;
		}

		public static int ReadShort(InputStream s)
		{
			return (short)((ReadU8(s) << 8) | ReadU8(s));
		}

		public static int ReadInt(InputStream s)
		{
			return (ReadU8(s) << 24) | (ReadU8(s) << 16) | (ReadU8(s) << 8) | ReadU8(s);
		}

		public static long ReadLong(InputStream s)
		{
			return ((long)ReadInt(s) << 32) | (uint)ReadInt(s);
		}

		public static float ReadFloat(InputStream s)
		{
			return System.BitConverter.Int32BitsToSingle(ReadInt(s));
		}

		// Java readUTF: an unsigned 2-byte length, then modified UTF-8.
		public static string ReadString(InputStream s)
		{
			int len = (ReadU8(s) << 8) | ReadU8(s);
			System.Text.StringBuilder sb = new System.Text.StringBuilder(len);
			for (int i = 0; i < len; i++)
			{
				int a = ReadU8(s);
				if (a < 0x80)
				{
					sb.Append((char)a);
				}
				else if ((a & 0xE0) == 0xC0)
				{
					sb.Append((char)(((a & 0x1F) << 6) | (ReadU8(s) & 0x3F)));
					i++;
				}
				else
				{
					int b = ReadU8(s);
					sb.Append((char)(((a & 0x0F) << 12) | ((b & 0x3F) << 6) | (ReadU8(s) & 0x3F)));
					i += 2;
				}
			}
			return sb.ToString();
		}

		// With a length: an int length (-1 for null), then the bytes. Without: every byte left in the stream.
		public static byte[] Read(InputStream s, bool withLength)
		{
			if (!withLength) return Read(s);
			int len = ReadInt(s);
			if (len < 0) return null;
			byte[] data = new byte[len];
			for (int off = 0, n; off < len; off += n)
			{
				n = s.Read(data, off, len - off);
				if (n <= 0) throw new System.IO.EndOfStreamException();
			}
			return data;
		}

		public static byte[] Read(InputStream s)
		{
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			byte[] buf = new byte[8192];
			int n;
			while ((n = s.Read(buf, 0, buf.Length)) > 0) ms.Write(buf, 0, n);
			return ms.ToArray();
		}

		public static void WriteByte(OutputStream s, int v)
		{
			s.Write(v & 0xFF);
		}

		public static void WriteBoolean(OutputStream s, bool v)
		{
			s.Write(v ? 1 : 0);
		}

		public static void WriteShort(OutputStream s, int v)
		{
			s.Write((v >> 8) & 0xFF);
			s.Write(v & 0xFF);
		}

		public static void WriteInt(OutputStream s, int v)
		{
			s.Write((v >> 24) & 0xFF);
			s.Write((v >> 16) & 0xFF);
			s.Write((v >> 8) & 0xFF);
			s.Write(v & 0xFF);
		}

		public static void WriteLong(OutputStream s, long v)
		{
			WriteInt(s, (int)(v >> 32));
			WriteInt(s, (int)v);
		}

		public static void WriteFloat(OutputStream s, float v)
		{
			WriteInt(s, System.BitConverter.SingleToInt32Bits(v));
		}

		// Java writeUTF: an unsigned 2-byte length, then modified UTF-8.
		public static void WriteString(OutputStream s, string v)
		{
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			foreach (char c in v)
			{
				if (c >= 1 && c < 0x80)
				{
					ms.WriteByte((byte)c);
				}
				else if (c < 0x800)
				{
					ms.WriteByte((byte)(0xC0 | (c >> 6)));
					ms.WriteByte((byte)(0x80 | (c & 0x3F)));
				}
				else
				{
					ms.WriteByte((byte)(0xE0 | (c >> 12)));
					ms.WriteByte((byte)(0x80 | ((c >> 6) & 0x3F)));
					ms.WriteByte((byte)(0x80 | (c & 0x3F)));
				}
			}
			if (ms.Length > 65535) throw new System.FormatException("string too long");
			WriteShort(s, (int)ms.Length);
			s.Write(ms.ToArray(), 0, (int)ms.Length);
		}

		public static void Write(OutputStream s, byte[] data, bool withLength)
		{
			if (withLength) WriteInt(s, data == null ? -1 : data.Length);
			if (data != null) s.Write(data, 0, data.Length);
		}
	}
}
