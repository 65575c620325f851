/*
 * Keeps the player's friend state and calls the friend server pages through KairoBase. Persistent
 * data lives in friSave_, a SecureProperty with six int slots, one string slot for the registered
 * name and three binary slots. Write packs friendHistory_, newFriendList_ and friends_ into those
 * binary slots, and Load unpacks them. RefreshFriendList compares each friend's server minute
 * count with friendHistory_ and adds the gain to the diff and total slots. Each UpdatePlayTime
 * call advances the player's own minute count and may push a FriendForm offering a bonus. Most
 * server calls first require a registered name.
 */
using kairo.unity.util;
using kairo.unity.ui;
using kairo.unity.system;
using kairo.common.cfg;

using form;
using main;

using java.lang;
using java.net;
using java.io;
using java.util;

using kairo.unity.form;

namespace system.friend.ui
{

	public abstract class FriendData
	{
		/// <summary>
		/// Sent as the max query value with apply and approve requests.
		/// </summary>
		public int FRIEND_MAX = 5;
		public string INTRODUCTION_APPLY_SUBJECT = BririlinText.LT("フレンド申請 お住まい夢物語");
		public string INTRODUCTION_APPLY_TEXT = BririlinText.LT("住宅梦物语for Android\n发来申请好友!\n通过吧。");
		public string INTRODUCTION_SUBJECT = BririlinText.LT("フレンド申請 お住まい夢物語");
		public string INTRODUCTION_TEXT = BririlinText.LT("安装住宅梦物语for Android\n在好友中查找\nID：「<0>」\n吧。\n\n请在这边下载\n") + 
			"http://friends.example/friend/?gm=" + Config.PID + "&dl=store";
		/// <summary>
		/// GetPlayBonus grants one unit per interval of accumulated friend minutes, capped at
		/// PLAY_BONUS_MAX. For example, 130 minutes gives 130/40 = 3, and 900 minutes gives 20.
		/// </summary>
		public int PLAY_BONUS_INTERVAL_MINUTE = 40;
		public int PLAY_BONUS_MAX = 20;
		public int PLAY_NEW_FRIEND_BONUS = 7;
		/// <summary>
		/// friendList_ and applyList_ are rebuilt on each CgiGetFriendList call; newFriendList_
		/// only grows in RefreshFriendList and is saved in the FRISAVEB_NEW_FRIEND slot.
		/// </summary>
		public Vector friendList_ = new Vector();
		public Vector applyList_ = new Vector();
		public Vector newFriendList_ = new Vector();

		public SecureInt previousUpdateMinute_ = new SecureInt(-1);

		public static readonly SecureProperty[] defFriSaveP_ =  { };
		/// <summary>
		/// Six default ints indexed by the FRISAVEI_ constants; FRISAVEI_END equals this length.
		/// </summary>
		public static readonly int[] defFriSaveI_ = new int[6];
		public const int FRISAVEP_END = 0;
		public const int FRISAVEI_FLAG = 0;
		public const int FRISAVEI_MINUTE_MY = 1;
		public const int FRISAVEI_MINUTE_PREVIOUS = 2;
		public const int FRISAVEI_MINUTE_DIFF = 3;
		public const int FRISAVEI_MINUTE_TOTAL = 4;
		public const int FRISAVEI_SAVE_VERSION = 5;
		public const int FRISAVEI_END = 6;
		public static readonly long[] defFriSaveL_ =  { };
		public const int FRISAVE_FLAG_ABOUT_FRIEND = 1;
		public const int FRISAVEL_END = 0;
		public static readonly string[] defFriSaveS_ = { "" };
		public const int FRISAVES_FRIEND_NAME = 0;
		public const int FRISAVES_END = 1;
		/// <summary>
		/// Three empty binary slots, one for each FRISAVEB_ index below.
		/// </summary>
		public static readonly byte[][] defFriSaveB_ = JTool.MakeArray<byte[][]>(new int[] { 3, 0 });
		public const int FRISAVEB_FRIEND_HISTORY = 0;
		public const int FRISAVEB_NEW_FRIEND = 1;
		public const int FRISAVEB_FRIENDS = 2;
		public const int FRISAVEB_END = 3;
		/// <summary>
		/// GetInstance returns whatever is stored here; the constructor does not assign it.
		/// </summary>
		internal static FriendData instance_;
		public SecureProperty friSave_;
		/// <summary>
		/// One FriendPlayTimeData per friend seen, holding the last minute count and state used to
		/// compute minute gains.
		/// </summary>
		private Vector friendHistory_ = new Vector();
		/// <summary>
		/// Replaced on every UpdateRandomFriend call and left null when that call fails.
		/// </summary>
		private Friend randomFriend_;
		private bool friendDataUpdated_ = false;
		public bool alreadyCheckPlayTimeBonus_ = false;
		public bool alreadyCheckNewFriendBonus_ = false;
		/// <summary>
		/// -1 means play-time counting has not started; the first UpdatePlayTime call sets it to
		/// the current time.
		/// </summary>
		private long playTimeBegin_ = -1L;
		private long playTimeSec_ = 0L;

		public Vector<Friend> friends_ = new Vector<Friend>();

		public static FriendData GetInstance()
		{
			return instance_;
		}

		internal FriendData()
		{
			friSave_ = new SecureProperty(defFriSaveP_, defFriSaveI_, defFriSaveL_, defFriSaveS_, defFriSaveB_);
		}

		public void Init()
		{
		}

		/// <summary>
		/// Starts from a fresh default SecureProperty before loading, so slots absent from the data
		/// keep their defaults. PREVIOUS is then set to the loaded TOTAL.
		/// </summary>
		public void Load(byte[] data)
		{
			friSave_ = new SecureProperty(defFriSaveP_, defFriSaveI_, defFriSaveL_, defFriSaveS_, defFriSaveB_);
			friSave_.Load(data);
			// Must come after friSave_.Load, because it reads the binary slots that Load fills.
			UnpackFriendBinalyData();
			friSave_.ints[FRISAVEI_MINUTE_PREVIOUS] = new SecureInt(friSave_.ints[FRISAVEI_MINUTE_TOTAL]);
		}

		public byte[] Write()
		{
			// Packs the lists first so the binary slots match the in-memory lists when serialized.
			PackFriendBinalyData();
			return friSave_.ToByteArray();
		}

		public abstract void PlayBonus(int value);

		public void NewGame(bool take)
		{
			InitializeData();
		}

		public void LoadGame(byte[] data)
		{
			InitializeData();
		}

		public byte[] WriteGame()
		{
			ByteArrayOutputStream bos = null;
			try {
				bos = new ByteArrayOutputStream();
				return bos.ToByteArray();
			} finally {
				if (bos != null) {
					bos.Close();
				}
				bos = null;
			}
		}

		/// <summary>
		/// Each binary slot holds an int count followed by that many serialized records. The
		/// history, new-friend and friends slots use a separate stream each, and
		/// UnpackFriendBinalyData reads them back in the same layout.
		/// </summary>
		private void PackFriendBinalyData()
		{
			ByteArrayOutputStream bos = null;
			try {
				bos = new ByteArrayOutputStream();

				StreamUtil.WriteInt(bos, friendHistory_.Size());
				for (int i = 0; i < friendHistory_.Size(); i++) {
					FriendPlayTimeData data = (FriendPlayTimeData)friendHistory_.ElementAt(i);
					data.Serialize(bos);
				}

				friSave_.bins[FRISAVEB_FRIEND_HISTORY] = bos.ToByteArray();

				bos.Close();
				bos = new ByteArrayOutputStream();

				StreamUtil.WriteInt(bos, newFriendList_.Size());
				for (int i = 0; i < newFriendList_.Size(); i++) {
					Friend data = (Friend)newFriendList_.ElementAt(i);
					data.Serialize(bos);
				}

				friSave_.bins[FRISAVEB_NEW_FRIEND] = bos.ToByteArray();

				bos.Close();
				bos = new ByteArrayOutputStream();

				StreamUtil.WriteInt(bos, friends_.Size());
				for (int i = 0; i < friends_.Size(); i++) {
					Friend data = friends_.ElementAt(i);
					data.Serialize(bos);
				}

				friSave_.bins[FRISAVEB_FRIENDS] = bos.ToByteArray();

				bos.Close();
			} finally {
				if (bos != null) {
					bos.Close();
				}
				bos = null;
			}
		}

		private void UnpackFriendBinalyData()
		{
			ByteArrayInputStream stream = null;
			// When the history slot is missing or empty, the method returns at once, and the
			// new-friend and friends slots are not read either. All three lists then keep their
			// current contents.
			if (friSave_.bins[FRISAVEB_FRIEND_HISTORY] == null || friSave_.bins[FRISAVEB_FRIEND_HISTORY].Length == 0) {
				return;
			}

			try {

				friendHistory_.Clear();
				stream = new ByteArrayInputStream(friSave_.bins[FRISAVEB_FRIEND_HISTORY]);
				// An empty stream leaves the cleared list empty instead of attempting to read a
				// count.
				if (stream.Available() > 0) {
					int size = StreamUtil.ReadInt(stream);
					for (int i = 0; i < size; i++) {
						FriendPlayTimeData data = new FriendPlayTimeData();
						data.Deserialize(stream);
						friendHistory_.AddElement(data);
					}
				}
				stream.Close();

				newFriendList_.Clear();
				stream = new ByteArrayInputStream(friSave_.bins[FRISAVEB_NEW_FRIEND]);
				if (stream.Available() > 0) {
					int size = StreamUtil.ReadInt(stream);
					for (int i = 0; i < size; i++) {
						Friend data = new Friend();
						data.Deserialize(stream);
						newFriendList_.AddElement(data);
					}
				}
				stream.Close();

				friends_.Clear();
				stream = new ByteArrayInputStream(friSave_.bins[FRISAVEB_FRIENDS]);
				if (stream.Available() > 0) {
					int size = StreamUtil.ReadInt(stream);
					for (int i = 0; i < size; i++) {
						Log.Info("###### " + i + " " + size);
						Friend data = new Friend();
						data.Deserialize(stream);
						friends_.AddElement(data);
					}
				}
				stream.Close();
			} finally {
			}
		}

		public void CgiRegistFriend(string name, long minute)
		{
			string nameQuery = KairoBase.MakeQuery("name", name);
			// A minute of -1 is sent as an empty m value.
			string minuteQuery = KairoBase.MakeQuery("m", minute == -1 ? string.Empty : JString.ValueOf(minute));
			byte[] data = KairoBase.Connect("friend/regist_friend.php" + nameQuery + minuteQuery);
		}

		/// <summary>
		/// The response is comma-separated pipe records. For example, "A|x|1|0|0,B|y|3|12|0" puts A
		/// in applyList_ and B in friendList_. An empty response returns the emptied list. On any
		/// exception both lists are cleared before rethrowing, so callers never see a partial
		/// result.
		/// </summary>
		public virtual Vector CgiGetFriendList()
		{
			friendList_.RemoveAllElements();
			applyList_.RemoveAllElements();

			try {
				byte[] data = KairoBase.Connect("friend/friend_get.php");
				if (data.Length == 0) {
					return friendList_;
				}

				string[] records = StringUtil.Split(JString.New(data), ",");
				for (int i = 0; i < records.Length; i++) {
					Friend friend = new Friend(records[i]);
					if (friend.state_.Get() == Friend.STATE_APPLY) {
						applyList_.AddElement(friend);
					} else if (friend.state_.Get() == Friend.STATE_FRIEND) {
						friendList_.AddElement(friend);
					}
				}

				return friendList_;
			} catch (System.Exception ex) {
				friendList_.RemoveAllElements();
				applyList_.RemoveAllElements();
				throw ex;
			}

		}

		/// <summary>
		/// Throws when no name is registered. The ID is trimmed before the query is built, and an
		/// empty response returns null.
		/// </summary>
		public Friend CgiSearchFriend(string friendId)
		{
			if (CheckRegistFriend() == false)
				throw new System.Exception();

			string query = KairoBase.MakeQuery("friendid", friendId.Trim());

			byte[] data = KairoBase.Connect("friend/friend_search.php" + query);
			if (data.Length == 0)
				return null;

			return new Friend(data);
		}

		public void CgiApplyFriend(string friendId)
		{
			if (CheckRegistFriend() == false)
				throw new System.Exception();

			string idQuery = KairoBase.MakeQuery("friendid", friendId);
			string maxQuery = KairoBase.MakeQuery("max", JString.ValueOf(FRIEND_MAX));
			byte[] data = KairoBase.Connect("friend/friend_apply.php" + idQuery + maxQuery);
		}

		public void CgiApproveFriend(string friendId)
		{
			if (CheckRegistFriend() == false)
				throw new System.Exception();

			string idQuery = KairoBase.MakeQuery("friendid", friendId);
			string maxQuery = KairoBase.MakeQuery("max", JString.ValueOf(FRIEND_MAX));
			byte[] data = KairoBase.Connect("friend/friend_approve.php" + idQuery + maxQuery);
		}

		public void CgiRefuseFriend(string friendId)
		{
			if (CheckRegistFriend() == false)
				throw new System.Exception();

			string idQuery = KairoBase.MakeQuery("friendid", friendId);
			byte[] data = KairoBase.Connect("friend/friend_refuse.php" + idQuery);
		}

		/// <summary>
		/// Unlike search, an unregistered player gets null here instead of an exception.
		/// </summary>
		public Friend CgiRandomFriend()
		{
			if (CheckRegistFriend() == false) {
				return null;
			}

			byte[] data = KairoBase.Connect("friend/friend_random.php");
			if (data.Length == 0)
				return null;

			return new Friend(data);
		}

		public string GetFriendName()
		{
			return SecureString.ToString(friSave_.strs[FRISAVES_FRIEND_NAME]);
		}

		public string GetFriendID()
		{
			KairoBase kairoBase = KairoBase.GetInstance();
			if (kairoBase == null) {
				return string.Empty;
			}
			return kairoBase.GetFriendId();
		}

		public void SetFriendName(string name)
		{
			friSave_.strs[FRISAVES_FRIEND_NAME] = SecureString.ValueOf(name);
		}

		/// <summary>
		/// A friend counts as registered when the stored name slot is non-null and non-empty.
		/// </summary>
		public bool CheckRegistFriend()
		{
			return friSave_.strs[FRISAVES_FRIEND_NAME] != null
				&& friSave_.strs[FRISAVES_FRIEND_NAME].Length() > 0;
		}

		public int GetPlayBonus()
		{
			// A zero max or zero interval returns 0, which also avoids dividing by zero below.
			if (PLAY_BONUS_MAX == 0 || PLAY_BONUS_INTERVAL_MINUTE == 0) {
				return 0;
			}

			int value = friSave_.ints[FRISAVEI_MINUTE_DIFF].Get() / (PLAY_BONUS_INTERVAL_MINUTE);
			if (value > PLAY_BONUS_MAX) {
				value = PLAY_BONUS_MAX;
			}

			return value;
		}

		/// <summary>
		/// Does nothing until a name is registered. It fetches the lists, folds minute gains into
		/// the saved slots, marks vanished friends and saves through KairoBase.
		/// </summary>
		public void RefreshFriendList()
		{
			if (CheckRegistFriend() == false) {
				return;
			}

			try {
				friendDataUpdated_ = false;

				CgiGetFriendList();

				int totalMinute = 0;

				// Combines friends and applicants so that both are matched against the history.
				Vector virtualList = new Vector();
				for (int i = 0; i < friendList_.Size(); i++) {
					virtualList.AddElement(friendList_.ElementAt(i));
				}
				for (int i = 0; i < applyList_.Size(); i++) {
					virtualList.AddElement(applyList_.ElementAt(i));
				}

				for (int i = 0; i < virtualList.Size(); i++) {
					Friend data = (Friend)virtualList.ElementAt(i);
					bool update = false;

					// For a known friend, only a positive gain is added, but the stored minutes
					// always take the server value. For example, history 30 and server 45 adds 15
					// and stores 45; server 20 adds nothing and stores 20.
					for (int j = 0; j < friendHistory_.Size(); j++) {
						FriendPlayTimeData cmp = (FriendPlayTimeData)friendHistory_.ElementAt(j);
						if (data.friendId_.Equals(cmp.friendId_)) {
							update = true;

							if (data.state_.Get() == Friend.STATE_FRIEND) {
								int diff = data.minute_.Get() - cmp.minute_.Get();
								if (diff > 0) {
									totalMinute += diff;
								}
								cmp.minute_ = new SecureInt(data.minute_);
							}

							cmp.state_ = new SecureInt(data.state_);
							break;
						}
					}
					// An unknown friend is added to the history with its full minute count and
					// queued in newFriendList_. An unknown applicant is not added to the history,
					// so it sets friendDataUpdated_ again on every refresh.
					if (update == false) {
						if (data.state_.Get() == Friend.STATE_FRIEND) {
							FriendPlayTimeData tmp = new FriendPlayTimeData(SecureString.ToString(data.friendId_), data.minute_.Get(), data.state_.Get());
							friendHistory_.AddElement(tmp);
							totalMinute += data.minute_.Get();

							newFriendList_.AddElement(data);
						}
						friendDataUpdated_ = true;
					}
				}

				// Diff and total grow by the same gain. GetPlayBonus reads the diff, and Load
				// copies the total into PREVIOUS.
				friSave_.ints[FRISAVEI_MINUTE_DIFF] = new SecureInt(friSave_.ints[FRISAVEI_MINUTE_DIFF].Get() + totalMinute);
				friSave_.ints[FRISAVEI_MINUTE_TOTAL] = new SecureInt(friSave_.ints[FRISAVEI_MINUTE_TOTAL].Get() + totalMinute);

				// History entries still marked as friends but missing from friendList_ get state
				// -1, so this pass skips them next time and they add no minutes while absent.
				for (int i = 0; i < friendHistory_.Size(); i++) {
					FriendPlayTimeData cmp = (FriendPlayTimeData)friendHistory_.ElementAt(i);
					if (cmp.state_.Get() != Friend.STATE_FRIEND) {
						continue;
					}

					bool exist = false;
					for (int j = 0; j < friendList_.Size(); j++) {
						Friend data = (Friend)friendList_.ElementAt(j);
						if (cmp.friendId_.Equals(data.friendId_)) {
							exist = true;
							break;
						}
					}
					if (exist == false) {
						cmp.state_ = new SecureInt(-1);
					}
				}

				KairoBase kairoBase = KairoBase.GetInstance();
				kairoBase.Save();
			} catch (System.Exception exception) {
				if (Config.PRINT) {
					kairo.unity.util.Log.Info(exception);
				}
				friendDataUpdated_ = false;
				throw exception;
			}
		}

		/// <summary>
		/// Server errors are swallowed here; the result is false and randomFriend_ is null whenever
		/// no friend came back.
		/// </summary>
		public bool UpdateRandomFriend()
		{
			Friend tmp = null;

			try {
				tmp = CgiRandomFriend();
			} catch (System.Exception exception) {
				if (Config.PRINT) {
					kairo.unity.util.Log.Info(exception);
				}
			}

			randomFriend_ = tmp;

			return randomFriend_ != null;
		}

		public bool ExistRandomFriend()
		{
			return (randomFriend_ != null);
		}

		public Friend GetRandomFriend()
		{
			return randomFriend_;
		}

		/// <summary>
		/// Fills the rectangle in horizontal bands 4 pixels high, stepping each channel once per
		/// band and clamping it to 0..255. sy offsets the starting colour and shortens the first
		/// band to sy%4 rows. For example, with h=20, sr=0, dr=60 and sy=6, each step is 60/6=10,
		/// red starts at 10, and the first band is 2 rows high.
		/// </summary>
		private static void DrawGradation(Graphics g, int dx, int dy, int sx, int sy, int w, int h, int sr, int sg, int sb, int dr, int dg, int db)
		{
			if (w <= 0 || h <= 0) {
				return;
			}

			int tx = dx;
			int ty = dy;
			int ttx = dx + w;
			int tty = dy + h;

			double rt = (double)(dr - sr) / ((h / 4) + 1);
			double gt = (double)(dg - sg) / ((h / 4) + 1);
			double bt = (double)(db - sb) / ((h / 4) + 1);

			double red = sr + (sy / 4) * rt;
			double green = sg + (sy / 4) * gt;
			double blue = sb + (sy / 4) * bt;
			while (ty < tty) {
				red = (red > 255)? 255 : red;
				red = (red < 0)? 0 : red;
				green = (green > 255)? 255 : green;
				green = (green < 0)? 0 : green;
				blue = (blue > 255)? 255 : blue;
				blue = (blue < 0)? 0 : blue;

				g.SetColor(Graphics.GetColorOfRGB((int)red, (int)green, (int)blue));

				int hh = 0;

				if (ty == dy && (sy % 4) != 0) {
					hh = (sy % 4);
				}
				else if (ty + 4 > tty) {
					hh = tty - ty;
				}
				else {
					hh = 4;
				}

				g.FillRect(tx, ty, w, hh);
				ty += hh;

				red += rt;
				green += gt;
				blue += bt;
			}
		}

		public static void ActionSendMail(string subject, string text)
		{
			native.AppPlugin.LaunchMailer(subject, text);
		}

		public bool IsFriendDataUpdated()
		{
			return friendDataUpdated_;
		}

		public void InitializeData()
		{
			alreadyCheckPlayTimeBonus_ = false;
			alreadyCheckNewFriendBonus_ = false;
		}

		public static bool IsEffectiveRegistName(string name)
		{
			return IsEffectiveRegistName(name, -1);
		}

		/// <summary>
		/// A name is valid when it is non-null, not empty or blank, no longer than max (unless max
		/// is -1), and encodes as UTF-8 to a non-blank string. An encoding exception counts as
		/// invalid.
		/// </summary>
		public static bool IsEffectiveRegistName(string name, int max)
		{
			if (name == null) {
				return false;
			}
			if ((name).Length == 0) {
				return false;
			}
			if ((name.Trim()).Length == 0) {
				return false;
			}
			if (max != -1 && (name).Length > max) {
				return false;
			}

			try {
				string tmp = URLEncoder.Encode(name, "UTF-8");
				if (tmp == null) {
					return false;
				}
				if ((tmp).Length == 0) {
					return false;
				}
				if ((tmp.Trim()).Length == 0) {
					return false;
				}
			} catch (System.Exception) {
				return false;
			}

			return true;
		}

		public system.form.FriendForm GetCurrentForm()
		{
			return GetCurrentForm(null);
		}

		/// <summary>
		/// Returns the registration form while no name is registered (passing any given friend
		/// along), the menu when no friend is given, and the info form for the given friend
		/// otherwise.
		/// </summary>
		public system.form.FriendForm GetCurrentForm(Friend friend)
		{
			if (CheckRegistFriend() == false) {
				return new system.form.FriendForm(system.form.FriendForm.TYPE_REGIST) {
					friend_ = friend
				};
			}

			if (friend == null)
				return new system.form.FriendForm(system.form.FriendForm.TYPE_MENU);

			return new system.form.FriendForm(system.form.FriendForm.TYPE_INFO) {
				friend_ = friend
			};
		}

		/// <summary>
		/// A call adds one second when more than 1000 ms have passed since the last counted second;
		/// a longer gap still adds only one. Every 60 counted seconds add one minute to MINUTE_MY.
		/// </summary>
		public void UpdatePlayTime()
		{
			long currentMs = JSystem.CurrentTimeMillis();
			if (playTimeBegin_ == -1L) {
				playTimeSec_ = 0L;
				playTimeBegin_ = currentMs;
			}
			long diff = currentMs - playTimeBegin_;
			if (diff > 1000L) {
				playTimeSec_ += 1L;
				playTimeBegin_ = currentMs;
			}

			if (playTimeSec_ >= 60L) {
				friSave_.ints[FRISAVEI_MINUTE_MY] = new SecureInt(friSave_.ints[FRISAVEI_MINUTE_MY].Get() + 1);
				playTimeSec_ = 0L;
			}

			global::form.FormManager formManager = global::form.FormManager.GetInstance();

			// The new-friend bonus takes precedence over the play-time bonus. A form is pushed on
			// every call for as long as its already-checked flag stays false and the condition
			// holds.
			if (alreadyCheckNewFriendBonus_ == false && newFriendList_.Size() > 0 && PLAY_NEW_FRIEND_BONUS > 0) {
				formManager.Push(new system.form.FriendForm(system.form.FriendForm.TYPE_NEW_FRIEND_BONUS));
			} else if (alreadyCheckPlayTimeBonus_ == false && friSave_.ints[FRISAVEI_MINUTE_DIFF].Get() >= PLAY_BONUS_INTERVAL_MINUTE && PLAY_BONUS_INTERVAL_MINUTE > 0) {
				formManager.Push(new system.form.FriendForm(system.form.FriendForm.TYPE_PLAY_BONUS));
			}
		}

	}

}
