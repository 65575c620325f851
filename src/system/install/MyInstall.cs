using kairo.unity.util;
using kairo.unity.system;

using java.io;

namespace system.install {

	//========================================
	// インストールボーナス
	//========================================
	public class MyInstall {
		private static MyInstall instance_;

		private SecureInt received_ = new SecureInt(0);	// システム: 受け取ったボーナスのビット
		private SecureInt gameReceived_ = new SecureInt(0);	// ゲーム: 受け取ったボーナスのビット

		private MyInstall() {}

		public static MyInstall GetInstance() {
			if(instance_ == null) {
				instance_ = new MyInstall();
			}
			return instance_;
		}

		// このバージョンはインストールボーナスのデータを書く
		public void Init() {
			received_ = new SecureInt(0);
			gameReceived_ = new SecureInt(0);
			KairoBase service = KairoBase.GetInstance();
			service.On(BririlinService.FLAG_INSTALL_BONUS_SYSTEM_SAVE_DATA);
			service.On(BririlinService.FLAG_INSTALL_BONUS_GAME_SAVE_DATA);
		}

		public void Load(byte[] data) {
			received_ = new SecureInt(Read(data));
		}

		public byte[] Write() {
			return Write(received_.Get());
		}

		public void NewGame(bool take) {
			if(!take) {
				gameReceived_ = new SecureInt(0);
			}
		}

		public void LoadGame(byte[] data) {
			gameReceived_ = new SecureInt(Read(data));
		}

		public byte[] WriteGame() {
			return Write(gameReceived_.Get());
		}

		private static int Read(byte[] data) {
			ByteArrayInputStream stream = new ByteArrayInputStream(data);
			return stream.Available() > 0 ? StreamUtil.ReadInt(stream) : 0;
		}

		private static byte[] Write(int value) {
			ByteArrayOutputStream bos = new ByteArrayOutputStream();
			StreamUtil.WriteInt(bos, value);
			return bos.ToByteArray();
		}
	}
}
