// Stand-in for the kairo framework's Java layer (java.io): byte streams as in Java.
using System;
using System.Collections.Generic;

namespace java.io
{
	public abstract class InputStream
	{
		// Next byte 0..255, or -1 at the end.
		public abstract int Read();

		public virtual int Read(byte[] b, int off, int len)
		{
			int n = 0;
			for (; n < len; n++) {
				int c = Read();
				if (c < 0) return n == 0 && len > 0 ? -1 : n;
				b[off + n] = (byte)c;
			}
			return n;
		}

		public virtual int Available() { return 0; }
		public virtual void Close() { }
	}

	public abstract class OutputStream
	{
		public abstract void Write(int b);

		public virtual void Write(byte[] b, int off, int len)
		{
			for (int i = 0; i < len; i++) Write(b[off + i]);
		}

		public virtual void Close() { }
	}

	public class ByteArrayInputStream : InputStream
	{
		private readonly byte[] buf_;
		private int pos_;

		public ByteArrayInputStream(byte[] buf) { buf_ = buf; }

		public override int Read() { return pos_ < buf_.Length ? buf_[pos_++] : -1; }

		public override int Read(byte[] b, int off, int len)
		{
			if (len == 0) return 0;
			if (pos_ >= buf_.Length) return -1;
			int n = Math.Min(len, buf_.Length - pos_);
			Array.Copy(buf_, pos_, b, off, n);
			pos_ += n;
			return n;
		}

		public override int Available() { return buf_.Length - pos_; }
		public void Skip(long n) { pos_ += (int)Math.Max(0, Math.Min(n, buf_.Length - pos_)); }
	}

	public class ByteArrayOutputStream : OutputStream
	{
		protected readonly List<byte> buf_ = new List<byte>();

		public override void Write(int b) { buf_.Add((byte)b); }
		public override void Write(byte[] b, int off, int len) { buf_.AddRange(new ArraySegment<byte>(b, off, len)); }
		public byte[] ToByteArray() { return buf_.ToArray(); }
	}

	// An output stream whose written bytes can be read back in parts.
	public class ByteListOutputStream : ByteArrayOutputStream
	{
		public int Size() { return buf_.Count; }
		public byte[] ToByteArray(int off, int len) { return buf_.GetRange(off, len).ToArray(); }
	}
}
