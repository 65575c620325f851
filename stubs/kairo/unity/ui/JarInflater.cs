// Stand-in for the kairo framework's JarInflater: the entries of a zip held in memory (System.IO.Compression).
using System.IO;
using System.IO.Compression;

namespace kairo.unity.ui
{
	public class JarInflater
	{
		private ZipArchive zip_;

		public JarInflater(byte[] data)
		{
			zip_ = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read);
		}

		// The entry's bytes, or null if it is absent.
		public byte[] GetData(string name)
		{
			ZipArchiveEntry e = zip_.GetEntry(name);
			if (e == null) return null;
			MemoryStream ms = new MemoryStream();
			using (Stream s = e.Open()) s.CopyTo(ms);
			return ms.ToArray();
		}

		// The entry's size, or -1 if it is absent.
		public int GetSize(string name)
		{
			ZipArchiveEntry e = zip_.GetEntry(name);
			return e == null ? -1 : (int)e.Length;
		}

		// A stream of the entry, or null if it is absent.
		public java.io.InputStream GetInputStream(string name)
		{
			byte[] data = GetData(name);
			return data == null ? null : new java.io.ByteArrayInputStream(data);
		}

		public void Close()
		{
			zip_.Dispose();
		}
	}
}
