using kairo.unity.util;
using kairo.unity.system;

using java.lang;
using java.util;

using game;
using main;
using system.coin;
using system.friend.ui;

namespace system.friend {

	//========================================
	// フレンド (このゲーム用)
	//========================================
	public class MyFriend : FriendData {

		private MyFriend() {}

		public static new MyFriend GetInstance() {
			if(instance_ == null) {
				instance_ = new MyFriend();
			}
			return (MyFriend)instance_;
		}

		//========================================
		// フレンドボーナス: 券
		//========================================
		public override void PlayBonus(int value) {
			AppData.GetInstance().AddMedal(value, MyCoin.LOGTYPE_FRIEND);
		}

		//========================================
		// 名前と自分の斗士(リーダー)をフレンド用に登録
		//========================================
		public void CgiRegistFriendData() {
			AppData apdat = AppData.GetInstance();
			Human leader = apdat.GetLeader();
			int minute = friSave_.ints[FRISAVEI_MINUTE_MY].Get();
			if(leader == null) {
				CgiRegistFriend(GetFriendName(), minute);
				return;
			}
			string nouryoku = "";
			for(int i=0; i<leader.nouryoku_.Size(); i++) {
				nouryoku += (i > 0 ? "&" : "") + leader.nouryoku_.ElementAt(i).nouryokuId_;
			}
			int skill = leader.skillIndex_ < leader.skill_.Size() ? leader.skill_.ElementAt(leader.skillIndex_).attackId_ : -1;
			KairoBase.Connect("friend/regist_friend.php" + KairoBase.MakeQuery("name", GetFriendName()) + KairoBase.MakeQuery("m", JString.ValueOf(minute))
				+ KairoBase.MakeQuery("rank", JString.ValueOf(apdat.GetRank())) + KairoBase.MakeQuery("chara", JString.ValueOf(leader.characterIndex_))
				+ KairoBase.MakeQuery("level", JString.ValueOf(leader.level_.Get())) + KairoBase.MakeQuery("skill", JString.ValueOf(skill))
				+ KairoBase.MakeQuery("nouryoku", nouryoku));
		}

		//========================================
		// 保存しているフレンドの取得
		//========================================
		public Friend GetFriend(string friendId) {
			for(int i=0; i<friends_.Size(); i++) {
				Friend friend = friends_.ElementAt(i);
				if(SecureString.ToString(friend.friendId_).Equals(friendId)) {
					return friend;
				}
			}
			return null;
		}

		//========================================
		// 保存しているフレンドのデータを取り直す
		//========================================
		public Vector<Friend> CgiGetFriendDataList() {
			Vector<string> ids = new Vector<string>();
			for(int i=0; i<friends_.Size(); i++) {
				ids.AddElement(SecureString.ToString(friends_.ElementAt(i).friendId_));
			}
			return CgiGetFriendDataList(ids, false);
		}

		//========================================
		// フレンドのデータ(斗士)を取得 add: 保存しているフレンドに加える
		// 応答: 1行1人 id|name|rank|chara|level|skill|nouryoku|be_join|be_battle|get_be_join|get_be_battle|login
		//========================================
		public Vector<Friend> CgiGetFriendDataList(Vector<string> friendIds, bool add) {
			Vector<Friend> list = new Vector<Friend>();
			if(friendIds.Size() == 0) {
				return list;
			}
			string ids = "";
			for(int i=0; i<friendIds.Size(); i++) {
				ids += (i > 0 ? "," : "") + friendIds.ElementAt(i).Trim();
			}
			byte[] data = KairoBase.Connect("friend/friend_data.php" + KairoBase.MakeQuery("friendid", ids));
			string[] lines = StringUtil.Split(JString.New(data), "\n");
			for(int i=0; i<lines.Length; i++) {
				string[] d = StringUtil.Split(lines[i], "|");
				if(d.Length < 12 || JInteger.ParseInt(d[3]) < 0 || JInteger.ParseInt(d[5]) < 0) {
					//斗士を登録していない
					continue;
				}
				Friend friend = GetFriend(d[0]);
				bool stored = friend != null;
				if(!stored) {
					friend = new Friend();
				}
				friend.Set(d[0], d[1], JInteger.ParseInt(d[2]), JInteger.ParseInt(d[3]), JInteger.ParseInt(d[4]), JInteger.ParseInt(d[5]), d[6],
					JLong.ParseLong(d[7]), JLong.ParseLong(d[8]), JInteger.ParseInt(d[9]), JInteger.ParseInt(d[10]), JLong.ParseLong(d[11]), friend.flag_.Get());
				if(add && !stored) {
					friends_.AddElement(friend);
				}
				list.AddElement(friend);
			}
			return list;
		}
	}
}
