using kairo.unity.util;

using java.io;

namespace system.coin.ui {

	//========================================
	// 券の増減の記録
	//========================================
	public class CoinLogRecord {
		public SecureLong Time = new SecureLong(0L);
		public SecureInt Type = new SecureInt(0);
		public SecureInt Before = new SecureInt(0);
		public SecureInt After = new SecureInt(0);

		public CoinLogRecord() {}

		public CoinLogRecord(long time, int type, int before, int after) {
			Time = new SecureLong(time);
			Type = new SecureInt(type);
			Before = new SecureInt(before);
			After = new SecureInt(after);
		}

		public void Serialize(OutputStream os) {
			StreamUtil.WriteLong(os, Time.Get());
			StreamUtil.WriteInt(os, Type.Get());
			StreamUtil.WriteInt(os, Before.Get());
			StreamUtil.WriteInt(os, After.Get());
		}

		public void Deserialize(InputStream stream) {
			Time = new SecureLong(StreamUtil.ReadLong(stream));
			Type = new SecureInt(StreamUtil.ReadInt(stream));
			Before = new SecureInt(StreamUtil.ReadInt(stream));
			After = new SecureInt(StreamUtil.ReadInt(stream));
		}
	}
}
