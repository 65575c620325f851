// Stand-in for the kairo framework's SaveRecorder (base of main.AppData): keeps SecureProperty save blocks in record stores.
using kairo.unity.io;
using kairo.unity.util;

namespace kairo.unity.ui
{
	public class SaveRecorder
	{
		// Loads prop from data; false if data is null or empty. Data that is not a save block throws.
		public bool Load(SecureProperty prop, byte[] data)
		{
			if (data == null || data.Length == 0) return false;
			prop.Load(data);
			return true;
		}

		// Loads prop from record (rs, rec); false if the record is absent or empty.
		public bool Load(SecureProperty prop, int rs, int rec)
		{
			return Load(prop, RecordStore.ReadRecord(rs, rec));
		}

		// Writes prop to record (rs, rec).
		public void Save(SecureProperty prop, int rs, int rec)
		{
			RecordStore.WriteRecord(rs, rec, prop.ToByteArray());
		}
	}
}
