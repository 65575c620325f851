// Stand-in for the kairo framework's RecordStore: store N record R is the file <SaveFolder>/rs<N>/<R>.dat, read-only fallback <ResourceFolder>/rs<N>/<R>.dat.
using System.IO;

namespace kairo.unity.io
{
	public class RecordStore
	{
		public static string SaveFolder { get; set; } = System.Environment.GetEnvironmentVariable("TATAKAU_SAVE") ?? "save";
		public static string ResourceFolder { get; set; } = System.AppContext.BaseDirectory + "res";

		private readonly int no_;

		private RecordStore(int no)
		{
			no_ = no;
		}

		private static string SavePath(int rs, int rec)
		{
			return Path.Combine(SaveFolder, "rs" + rs, rec + ".dat");
		}

		private static string ResourcePath(int rs, int rec)
		{
			return Path.Combine(ResourceFolder, "rs" + rs, rec + ".dat");
		}

		// Makes sure the save store 0 exists.
		public static void CreateRecordStore()
		{
			Directory.CreateDirectory(Path.Combine(SaveFolder, "rs0"));
		}

		public static RecordStore OpenRecordStore(int rs)
		{
			return new RecordStore(rs);
		}

		// The record's bytes (empty for an added, never written record); null if there is no such record.
		public static byte[] ReadRecord(int rs, int rec)
		{
			if (File.Exists(SavePath(rs, rec))) return File.ReadAllBytes(SavePath(rs, rec));
			if (File.Exists(ResourcePath(rs, rec))) return File.ReadAllBytes(ResourcePath(rs, rec));
			return null;
		}

		// Writes the record to the save folder (through a temporary file, so a broken write leaves the old one).
		public static void WriteRecord(int rs, int rec, byte[] data)
		{
			string path = SavePath(rs, rec);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path + ".tmp", data ?? new byte[0]);
			File.Move(path + ".tmp", path, true);
		}

		public byte[] ReadRecord(int rec)
		{
			return ReadRecord(no_, rec);
		}

		public void WriteRecord(int rec, byte[] data)
		{
			WriteRecord(no_, rec, data);
		}

		public int GetRecordSize(int rec)
		{
			byte[] data = ReadRecord(no_, rec);
			return data == null ? 0 : data.Length;
		}

		// Records are numbered from 0 without gaps; the count is the first number with no record.
		public int GetNumRecords()
		{
			int n = 0;
			while (File.Exists(SavePath(no_, n)) || File.Exists(ResourcePath(no_, n))) n++;
			return n;
		}

		// Adds an empty record after the last one (the size is the phone's reservation; files need none).
		public void AddRecord(int size)
		{
			WriteRecord(no_, GetNumRecords(), new byte[0]);
		}

		// Removes the store's records from the save folder (the resources stay).
		public void RemoveAllRecord()
		{
			string dir = Path.Combine(SaveFolder, "rs" + no_);
			if (Directory.Exists(dir)) Directory.Delete(dir, true);
		}

		public void CloseRecordStore()
		{
		}
	}
}
