// Stand-in for the kairo framework's Storage: named resource files, read from <ResourceFolder>/storage/<name>.
namespace kairo.unity.io
{
	public class Storage
	{
		// The file's bytes, or null if it is absent. The type and flag of the phone's storage areas are not needed.
		public static byte[] Read(int type, bool flag, string name)
		{
			string path = System.IO.Path.Combine(RecordStore.ResourceFolder, "storage", name);
			return System.IO.File.Exists(path) ? System.IO.File.ReadAllBytes(path) : null;
		}
	}
}
