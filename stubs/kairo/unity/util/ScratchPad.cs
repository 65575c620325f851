// Stand-in for the kairo framework's ScratchPad (the old phone's data area): pad N is <SaveFolder>/sp<N>.bin.
namespace kairo.unity.util
{
	public class ScratchPad
	{
		private static string PathOf(int pad)
		{
			return System.IO.Path.Combine(kairo.unity.io.RecordStore.SaveFolder, "sp" + pad + ".bin");
		}

		public static int GetSPSize(int pad)
		{
			System.IO.FileInfo f = new System.IO.FileInfo(PathOf(pad));
			return f.Exists ? (int)f.Length : 0;
		}

		public static byte[] ReadByteArray(int pad, int offset, int length)
		{
			byte[] data = new byte[length];
			if (length == 0) return data;
			System.Array.Copy(System.IO.File.ReadAllBytes(PathOf(pad)), offset, data, 0, length);
			return data;
		}
	}
}
