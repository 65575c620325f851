using kairo.unity.util;

using java.io;
using java.lang;

namespace system.lineup {

	//========================================
	// 自社アプリの紹介 (ラインナップ)
	//========================================
	public class MyLineup {
		public const long INTERVAL_MILLIS = 24L * 60 * 60 * 1000;	// 1日に1回まで

		private static MyLineup instance_;

		private bool start_;
		private SecureLong lastShow_ = new SecureLong(0L);

		private MyLineup() {}

		public static MyLineup GetInstance() {
			if(instance_ == null) {
				instance_ = new MyLineup();
			}
			return instance_;
		}

		public void Init() {
			start_ = false;
			lastShow_ = new SecureLong(0L);
		}

		// 紹介を有効にする
		public void Start() {
			start_ = true;
		}

		// 紹介を表示できるか
		public bool CheckShowableLineup() {
			return cfg.MyConfig.LINEUP_FORM && start_ && JSystem.CurrentTimeMillis() - lastShow_.Get() >= INTERVAL_MILLIS;
		}

		// 表示した
		public void Shown() {
			lastShow_ = new SecureLong(JSystem.CurrentTimeMillis());
		}

		//========================================
		// システムデータ: 最後に表示した時刻
		//========================================
		public void Load(byte[] data) {
			ByteArrayInputStream stream = new ByteArrayInputStream(data);
			if(stream.Available() > 0) {
				lastShow_ = new SecureLong(StreamUtil.ReadLong(stream));
			}
		}

		public byte[] Write() {
			ByteArrayOutputStream bos = new ByteArrayOutputStream();
			StreamUtil.WriteLong(bos, lastShow_.Get());
			return bos.ToByteArray();
		}
	}
}
