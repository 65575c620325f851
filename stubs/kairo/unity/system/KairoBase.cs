// Stand-in for the kairo framework's KairoBase (base of the game's system.BririlinService): the service's
// system/game data, its flags and the calls to the game's server (stubs/server/GameServer.cs, through Http).
// The game's AppData keeps Write() in sysSave_.bins[0] (given back to Init) and the game blob from
// WriteGame()/LoadGame(byte[]); flags set with On() are kept in that blob.
using System.Text;
using java.io;
using kairo.unity.io;
using kairo.unity.util;

namespace kairo.unity.system
{
	public class KairoBase
	{
		protected static KairoBase instance_;

		protected int appliVersion_;
		protected int startCount_;
		protected bool login_;
		protected bool start_;

		private string host_;
		private string userId_ = "";
		private string friendId_ = "";
		private int flags_;
		private int latestVersion_;
		private bool init_;
		private static bool connecting_;

		public static KairoBase GetInstance()
		{
			return instance_;
		}

		// data: the blob Write() gave (null on a new install); platform and debug are not used here
		public void Init(int appliVersion, string host, string subHost, byte[] data, int platform, bool debug)
		{
			appliVersion_ = appliVersion;
			host_ = host;
			userId_ = "";
			friendId_ = "";
			flags_ = 0;
			startCount_ = 0;
			OnInit();
			if (data != null && data.Length > 0) {
				ByteArrayInputStream s = new ByteArrayInputStream(data);
				userId_ = StreamUtil.ReadString(s);
				friendId_ = StreamUtil.ReadString(s);
				flags_ = StreamUtil.ReadInt(s);
				startCount_ = StreamUtil.ReadInt(s);
				OnLoad(s);
			}
			init_ = true;
		}

		// login: the server gives the user id, the latest version and the friend id
		public void Start()
		{
			string[] v = Encoding.UTF8.GetString(Connect("start.php")).Split('\n');
			userId_ = v[0];
			latestVersion_ = int.Parse(v[1]);
			friendId_ = v[2];
			startCount_++;
			login_ = true;
			start_ = true;
			Save();
			OnStart();
		}

		// after a save transfer: the next Init loads the received data
		public void Reboot()
		{
			init_ = false;
			start_ = false;
			login_ = false;
		}

		public byte[] Write()
		{
			ByteArrayOutputStream data = new ByteArrayOutputStream();
			OnWrite(data);
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			StreamUtil.WriteString(os, userId_);
			StreamUtil.WriteString(os, friendId_);
			StreamUtil.WriteInt(os, flags_);
			StreamUtil.WriteInt(os, startCount_);
			byte[] b = data.ToByteArray();
			os.Write(b, 0, b.Length);
			return os.ToByteArray();
		}

		public void NewGame(bool take)
		{
			OnNewGame(take);
		}

		public void LoadGame(byte[] data)
		{
			OnLoadGame(new ByteArrayInputStream(data));
		}

		public byte[] WriteGame()
		{
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			OnWriteGame(os);
			return os.ToByteArray();
		}

		public bool IsInit() { return init_; }
		public bool IsStart() { return start_; }
		// an unmodified install: the package is the game's own
		public bool IsIllegalPackage() { return false; }
		public bool CheckRoot() { return false; }
		public long GetCheatCount() { return 0L; }
		public int GetStartCount() { return startCount_; }
		public int GetLatestVersion() { return latestVersion_; }
		public string GetUserId() { return userId_; }
		public string GetFriendId() { return friendId_; }
		public bool Check(int flag) { return (flags_ & flag) != 0; }
		public void On(int flag) { flags_ |= flag; }

		public string[] ConnectGift(string code)
		{
			string s = Encoding.UTF8.GetString(Connect("gift.php" + MakeQuery("code", code)));
			return s.Length == 0 ? new string[0] : s.Split('\n');
		}

		public string ConnectMigrationStart(byte[] data)
		{
			return Encoding.UTF8.GetString(Connect("migration/start.php", data, false));
		}

		public byte[] ConnectMigrationRead(string code)
		{
			return Connect("migration/read.php" + MakeQuery("code", code));
		}

		public void ConnectMigrationComplete(string code)
		{
			Connect("migration/complete.php" + MakeQuery("code", code));
		}

		// the transfer's state: 0 waiting, 1 received, -1 none
		public int ConnectMigrationCancel(string code)
		{
			return int.Parse(Encoding.UTF8.GetString(Connect("migration/cancel.php" + MakeQuery("code", code))));
		}

		public int ConnectMigrationState(string code)
		{
			return int.Parse(Encoding.UTF8.GetString(Connect("migration/state.php" + MakeQuery("code", code))));
		}

		public static string MakeQuery(string key, string value)
		{
			return "&" + key + "=" + System.Net.WebUtility.UrlEncode(value);
		}

		public static byte[] Connect(string cgi)
		{
			return Connect(cgi, null, false);
		}

		// cgi is relative to the service host; the user id and version go with it. A reply "NG\n<code>\n<text>"
		// is the server's refusal: it becomes Http's error and an exception.
		public static byte[] Connect(string cgi, byte[] send, bool split)
		{
			KairoBase b = instance_;
			string url = (cgi.StartsWith("http") ? cgi : "http://" + b.host_ + "/" + cgi) + MakeQuery("uid", b.userId_) + MakeQuery("ver", "" + b.appliVersion_);
			if (url.IndexOf('?') == -1) {
				int a = url.IndexOf('&');
				url = url.Substring(0, a) + "?" + url.Substring(a + 1);
			}
			byte[] r = Http.Connect(url, send, split);
			if (r.Length >= 2 && r[0] == 'N' && r[1] == 'G') {
				string[] ng = Encoding.UTF8.GetString(r).Split('\n');
				int code = int.Parse(ng[1]);
				Http.SetError(code, ng[2], url);
				throw new ConnectionException(code);
			}
			if (!connecting_) {
				connecting_ = true;
				try {
					b.Connected(cgi, send, split);
				} finally {
					connecting_ = false;
				}
			}
			return r;
		}

		protected virtual void Connected(string cgi, byte[] send, bool split) { }
		protected virtual void OnInit() { }
		public virtual void OnStart() { }
		public virtual void Update() { }
		public virtual void Finish() { }
		protected virtual void OnLoad(InputStream stream) { }
		protected virtual void OnWrite(OutputStream os) { }
		protected virtual void OnNewGame(bool take) { }
		protected virtual void OnLoadGame(InputStream stream) { }
		protected virtual void OnWriteGame(OutputStream os) { }
		public virtual void Save() { }
		public virtual void SaveAll() { }
	}
}
