/*
 * Represents one friend entry, with every field held in SecureString, SecureInt or SecureLong
 * holders, and builds it from a pipe-separated server record, from a binary stream, or from
 * explicit values through Set. Serialize and Deserialize use one fixed field order, so the two
 * must change together. Set also works out bonus flags by comparing incoming dates with the stored
 * ones, then rebuilds the linked Human through GetHuman. GetHuman finds or creates a Human in
 * AppData.humans_ for this friendId_ and loads its character, level, skill and nouryoku entries
 * from this record.
 */
using kairo.unity.util;

using java.io;
using java.lang;

using java.net;

using game;

namespace system.friend.ui
{
	public class Friend
	{
		/// <summary>
		/// Bit values combined into flag_ through BitUtil.On; Set turns on the two bonus bits when
		/// it detects a new date.
		/// </summary>
		public const int FLAG_SEND_JOIN = 1;
		public const int FLAG_SEND_BATTLE = 2;
		public const int FLAG_BONUS_JOIN = 4;
		public const int FLAG_BONUS_BATTLE = 8;
		/// <summary>
		/// Starts null in the parameterless constructor; the string constructor fills it from the
		/// first field, and GetHuman reads it through Get when matching Humans.
		/// </summary>
		public kairo.unity.util.SecureString friendId_ = null;
		public kairo.unity.util.SecureString name_ = null;
		public kairo.unity.util.SecureInt state_ = new kairo.unity.util.SecureInt();
		public kairo.unity.util.SecureInt minute_ = new kairo.unity.util.SecureInt();
		public kairo.unity.util.SecureInt updated_ = new kairo.unity.util.SecureInt();
		/// <summary>
		/// CgiGetFriendList puts STATE_APPLY records into applyList_ and STATE_FRIEND records into
		/// friendList_. A record with any other state, including STATE_APPLY_WAIT, goes into
		/// neither list.
		/// </summary>
		public const int STATE_APPLY = 1;
		public const int STATE_APPLY_WAIT = 2;
		public const int STATE_FRIEND = 3;
		public kairo.unity.util.SecureInt rank_ = new kairo.unity.util.SecureInt();
		public kairo.unity.util.SecureInt chara_ = new kairo.unity.util.SecureInt();
		public kairo.unity.util.SecureInt level_ = new kairo.unity.util.SecureInt();
		public kairo.unity.util.SecureInt skill_ = new kairo.unity.util.SecureInt();
		public kairo.unity.util.SecureString nouryoku_ = new kairo.unity.util.SecureString();
		public kairo.unity.util.SecureLong be_join_date_ = new kairo.unity.util.SecureLong();
		public kairo.unity.util.SecureLong be_battle_date_ = new kairo.unity.util.SecureLong();
		/// <summary>
		/// Set sets a bonus bit only when the matching one of these values is passed as 0, so the
		/// default of -1 never triggers a bonus.
		/// </summary>
		public kairo.unity.util.SecureInt get_be_join_date_ = new kairo.unity.util.SecureInt();
		public kairo.unity.util.SecureInt get_be_battle_date_ = new kairo.unity.util.SecureInt();
		public kairo.unity.util.SecureLong login_ = new kairo.unity.util.SecureLong();
		public kairo.unity.util.SecureInt flag_ = new kairo.unity.util.SecureInt();
		public bool ban_ = false;
		/// <summary>
		/// Cache returned directly by GetHuman; Set clears it so the next lookup rebuilds the Human
		/// from fresh values.
		/// </summary>
		private Human _human;

		public Friend()
		{
			friendId_ = null;

			name_ = SecureString.ValueOf(string.Empty);

			state_ = new kairo.unity.util.SecureInt(STATE_APPLY);
			minute_ = new kairo.unity.util.SecureInt(0);
			updated_ = new kairo.unity.util.SecureInt(0);

			rank_ = new kairo.unity.util.SecureInt(-1);
			chara_ = new kairo.unity.util.SecureInt(-1);
			level_ = new kairo.unity.util.SecureInt(-1);
			skill_ = new kairo.unity.util.SecureInt(-1);
			nouryoku_ = new kairo.unity.util.SecureString(string.Empty);
			be_join_date_ = new kairo.unity.util.SecureLong(0L);
			be_battle_date_ = new kairo.unity.util.SecureLong(0L);
			get_be_join_date_ = new kairo.unity.util.SecureInt(-1);
			get_be_battle_date_ = new kairo.unity.util.SecureInt(-1);
			login_ = new kairo.unity.util.SecureLong(0L);
			flag_ = new kairo.unity.util.SecureInt(0);
		}

		public Friend(string friendId, string name, int state, int minute, int updated)
		{
			friendId_ = SecureString.ValueOf(friendId);
			name_ = kairo.unity.util.SecureString.ValueOf(name);
			state_ = new kairo.unity.util.SecureInt(state);
			minute_ = new kairo.unity.util.SecureInt(minute);
			updated_ = new kairo.unity.util.SecureInt(updated);

			if (name_.EndsWith("\u0008") == false) {
				name_ = kairo.unity.util.SecureString.ValueOf(name_.ToString() + "\u0008");
			}

		}

		/// <summary>
		/// Turns the bytes into a string with JString.New and parses them as a pipe record;
		/// CgiSearchFriend and CgiRandomFriend build friends this way.
		/// </summary>
		public Friend(byte[] src)
			: this(JString.New(src))
		{
		}

		public Friend(string src)
			: this()
		{
			string[] split = StringUtil.Split(src, "|");
			if (0 < split.Length) {
				friendId_ = new kairo.unity.util.SecureString(split[0]);
			}
			if (1 < split.Length) {
				name_ = new kairo.unity.util.SecureString(URLDecoder.Decode(split[1]));
			}
			if (2 < split.Length) {
				state_ = new kairo.unity.util.SecureInt(JInteger.ParseInt(split[2]));
			}
			if (3 < split.Length) {
				minute_ = new kairo.unity.util.SecureInt(JInteger.ParseInt(split[3]));
			}
			if (4 < split.Length) {
				updated_ = new kairo.unity.util.SecureInt(JInteger.ParseInt(split[4]));
			}
			if (name_.EndsWith("\u0008") == false) {
				name_ = new kairo.unity.util.SecureString(name_.ToString() + "\u0008");
			}

		}

		/// <summary>
		/// Delegates to Set with flag left at 0, so this constructor also builds the Human at once.
		/// </summary>
		public Friend(string friendId, string name, int rank, int chara, int level, int skill, string nouryoku, long be_join_date = 0L, long be_battle_date = 0L, int get_be_join_date = -1, int get_be_battle_date = -1, long login = 0L)
		{
			Set(friendId, name, rank, chara, level, skill, nouryoku, be_join_date, be_battle_date, get_be_join_date, get_be_battle_date, login);
		}

		/// <summary>
		/// Writes the four list fields first, then the name and profile fields, then flag_.
		/// Deserialize reads them back in exactly this order, and PackFriendBinalyData relies on
		/// each record being self-delimiting in the stream.
		/// </summary>
		public void Serialize(OutputStream os)
		{
			StreamUtil.WriteString(os, kairo.unity.util.SecureString.ToString(friendId_));
			StreamUtil.WriteInt(os, state_.Get());
			StreamUtil.WriteInt(os, minute_.Get());
			StreamUtil.WriteInt(os, updated_.Get());

			StreamUtil.WriteString(os, kairo.unity.util.SecureString.ToString(name_));
			StreamUtil.WriteInt(os, rank_.Get());
			StreamUtil.WriteInt(os, chara_.Get());
			StreamUtil.WriteInt(os, level_.Get());
			StreamUtil.WriteInt(os, skill_.Get());
			StreamUtil.WriteString(os, kairo.unity.util.SecureString.ToString(nouryoku_));
			StreamUtil.WriteLong(os, be_join_date_.Get());
			StreamUtil.WriteLong(os, be_battle_date_.Get());
			StreamUtil.WriteInt(os, get_be_join_date_.Get());
			StreamUtil.WriteInt(os, get_be_battle_date_.Get());
			StreamUtil.WriteLong(os, login_.Get());
			StreamUtil.WriteInt(os, flag_.Get());

		}

		public void Deserialize(InputStream stream)
		{
			friendId_ = new kairo.unity.util.SecureString(StreamUtil.ReadString(stream));
			state_ = new kairo.unity.util.SecureInt(StreamUtil.ReadInt(stream));
			minute_ = new kairo.unity.util.SecureInt(StreamUtil.ReadInt(stream));
			updated_ = new kairo.unity.util.SecureInt(StreamUtil.ReadInt(stream));

			name_ = new kairo.unity.util.SecureString(StreamUtil.ReadString(stream));
			rank_ = new kairo.unity.util.SecureInt(StreamUtil.ReadInt(stream));
			chara_ = new kairo.unity.util.SecureInt(StreamUtil.ReadInt(stream));
			level_ = new kairo.unity.util.SecureInt(StreamUtil.ReadInt(stream));
			skill_ = new kairo.unity.util.SecureInt(StreamUtil.ReadInt(stream));
			nouryoku_ = new kairo.unity.util.SecureString(StreamUtil.ReadString(stream));
			be_join_date_ = new kairo.unity.util.SecureLong(StreamUtil.ReadLong(stream));
			be_battle_date_ = new kairo.unity.util.SecureLong(StreamUtil.ReadLong(stream));
			get_be_join_date_ = new kairo.unity.util.SecureInt(StreamUtil.ReadInt(stream));
			get_be_battle_date_ = new kairo.unity.util.SecureInt(StreamUtil.ReadInt(stream));
			login_ = new kairo.unity.util.SecureLong(StreamUtil.ReadLong(stream));

			flag_ = new kairo.unity.util.SecureInt(StreamUtil.ReadInt(stream));

		}

		public void Set(string friendId, string name, int rank, int chara, int level, int skill, string nouryoku, long be_join_date = 0L, long be_battle_date = 0L, int get_be_join_date = -1, int get_be_battle_date = -1, long login = 0L, int flag = 0)
		{
			friendId_ = kairo.unity.util.SecureString.ValueOf(friendId);
			name_ = new kairo.unity.util.SecureString(URLDecoder.Decode(name));

			if (name_.EndsWith("\u0008") == false) {
				name_ = kairo.unity.util.SecureString.ValueOf(name_.ToString() + "\u0008");
			}

			rank_ = new kairo.unity.util.SecureInt(rank);
			chara_ = new kairo.unity.util.SecureInt(chara);
			level_ = new kairo.unity.util.SecureInt(level);
			skill_ = new kairo.unity.util.SecureInt(skill);
			nouryoku_ = kairo.unity.util.SecureString.ValueOf(nouryoku);

			get_be_join_date_ = new kairo.unity.util.SecureInt(get_be_join_date);
			get_be_battle_date_ = new kairo.unity.util.SecureInt(get_be_battle_date);

			// A bonus bit is set only when a nonzero date arrives, its get value is 0, and the
			// date differs from the stored one. For example, stored 100 and incoming 200 with get
			// 0 turns on FLAG_BONUS_JOIN. A repeat call with 200 does not, and because flag
			// defaults to 0 that call also clears the bit. A zero date resets the stored date to
			// 0, so the next nonzero date counts as new.
			if (be_join_date != 0L) {
				if (get_be_join_date == 0 && be_join_date != be_join_date_.Get()) {
					flag = kairo.unity.util.BitUtil.On(flag, FLAG_BONUS_JOIN);
				}
				be_join_date_ = new kairo.unity.util.SecureLong(be_join_date);
			} else {
				be_join_date_ = new kairo.unity.util.SecureLong(0L);
			}
			if (be_battle_date != 0L) {
				if (get_be_battle_date == 0 && be_battle_date != be_battle_date_.Get()) {
					flag = kairo.unity.util.BitUtil.On(flag, FLAG_BONUS_BATTLE);
				}
				be_battle_date_ = new kairo.unity.util.SecureLong(be_battle_date);
			} else {
				be_battle_date_ = new kairo.unity.util.SecureLong(0L);
			}

			login_ = new kairo.unity.util.SecureLong(login);
			flag_ = new kairo.unity.util.SecureInt(flag);

			// Drops the cached Human so GetHuman below runs its full lookup and reloads the Human
			// from the values just set.
			if (_human != null) {
				_human = null;
			}
			_human = GetHuman();
		}

		/// <summary>
		/// Returns the cached Human when there is one. Otherwise it uses the Human in
		/// AppData.humans_ whose friend_ has the same ID, or creates Human(0, chara). It then
		/// overwrites that Human's character and level, sets its skills to the single
		/// attackMotionData_ entry at skill_, and rebuilds its nouryoku list.
		/// </summary>
		public Human GetHuman()
		{
			if (_human != null) {
				return _human;
			}

			main.AppData appData = main.AppData.GetInstance();
			Human human = null;

			for (int i = 0; i < appData.humans_.Size(); i++) {
				Human tmp = appData.humans_.ElementAt(i);
				if (tmp.friend_ == null) {
					continue;
				}
				// CompareTo returning 0 means the ID strings are identical, so only an exact ID
				// match reuses an existing Human.
				if (tmp.friend_.friendId_.Get().CompareTo(friendId_.Get()) == 0) {
					human = tmp;
					break;
				}
			}

			// A newly created Human is kept only in _human; it is not added to humans_ here.
			if (human == null) {
				human = new Human(0, chara_.Get());
			}

			// Links the Human back to this Friend, so a later lookup by any Friend with this ID
			// finds it in humans_.
			human.friend_ = this;

			human.characterIndex_ = chara_.Get();
			human.level_ = new kairo.unity.util.SecureInt(level_.Get());
			human.skill_.RemoveAllElements();
			Skill skill = new Skill(appData.attackMotionData_[skill_.Get()]);
			human.skill_.AddElement(skill);
			human.skillIndex_ = 0;
			human.nouryoku_.RemoveAllElements();

			// nouryoku_ holds '&'-separated indices into nouryokuData_. Out-of-range or null
			// entries are skipped, and each kept entry is equipped. For example, "3&7&99" with 50
			// data entries adds entries 3 and 7.
			string[] nourokidx = kairo.unity.util.StringUtil.Split(kairo.unity.util.SecureString.ToString(nouryoku_), "&");
			for (int i = 0; i < nourokidx.Length; i++) {
				int index = JInteger.ParseInt(nourokidx[i]);
				if (index < 0 || index >= appData.nouryokuData_.Length) {
					continue;
				}
				if (appData.nouryokuData_[index] == null) {
					continue;
				}

				Nouryoku nouryoku = new Nouryoku(appData.nouryokuData_[index], true);
				nouryoku.Equip();
				human.nouryoku_.AddElement(nouryoku);
			}

			_human = human;

			return human;
		}

		/// <summary>
		/// Looks the ID up through the MyFriend singleton; this instance's own fields are not
		/// consulted.
		/// </summary>
		public Friend GetFriend(string friendid)
		{
			return MyFriend.GetInstance().GetFriend(friendid);
		}

	}

}
