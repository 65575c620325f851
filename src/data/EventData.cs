using java.lang;
using kairo.unity.util;

namespace data
{
	// スクリプト (テーブルの SCR 欄。ReadScript が int[][] にし、AppData.ExecuteScript / CheckTermScript が実行する。
	// 番号は AppData の SCR_* (main/AppData.cs))
	//   "" か "-"            : 命令なし (int[0][])
	//   命令1;命令2;...      : 命令は ";" 区切り。命令は "名前,引数,引数..." (名前の代わりに番号も可)。引数は整数
	//   例 "IF_EVENT,3;MONEY,500;CHARA,2" -> {{1,3},{10,500},{18,2}}
	// 条件 (CheckTermScript は全部の行が成り立てば true。ExecuteScript は成り立たない行で止まる)
	//   1 IF_EVENT id            イベント実行済み      2 IF_NOT_EVENT id        未実行
	//   3 IF_MAP_CLEAR mapId     マップクリア済み      4 IF_RANK rank           本部ランク以上
	//   5 IF_SAVE index value    save_.ints[index] >= value
	//   6 IF_MAP_STATE mapId st  マップ状態 >= st
	// 実行
	//   7 EVENT id               イベント実行          8 TALK talkId            会話 (talk.txt)
	//   9 SCENE msgId            イベント画面 (evtmsgs.txt)
	//   10 MONEY n / 11 RESEARCH_POINT n / 12 MEDAL n / 13 STAMINA n   足す
	//   14 SAVE_SET index value  save_.ints[index] = value
	//   15 SAVE_ADD index n      save_.ints[index] += n
	//   16 MAP_STATE mapId st    マップ状態 (開放など)
	//   17 ITEM_RARE itemId [num] 18 CHARA charaId     19 ITEM itemId [num]    20 NEWS newsId
	//   21 ITEM_DROP itemId      宝箱 (map_enemy のドロップ)
	//   22 WAIT frames           残りを frames 後に実行 (game.DelayEvent)
	//   23 RANDOM_CHARA [star] / 24 RANDOM_SKILL [star] / 25 RANDOM_NOURYOKU [star] / 26 RANDOM_RARE [star]
	//   27 RANDOM_ITEM [level]
	//   28 DIALOG strId          文字列テーブルの strId を表示
	//   29 YUUDOU id state       誘導テキストの状態
	// クリア・ドロップのスクリプトは Human も番号で見る (17,18,19,21,23-27: Human.Damage.cs)
	// 文字列テーブル (strtbl.txt): 1 行 1 文字列、行番号 (0 から) が strId。"\n" は改行
	// events.txt: id, name, termsScript(SCR), script(SCR), flag (タブ区切り)
	public class EventData : BaseData
	{
		// 命令名。添字が番号で、AppData の SCR_* 定数 (main/AppData.cs: SCR_TERM_EVENT = 1 ..
		// SCR_YUUDOU = 29) と同じ並び。命令を足すときは両方に同じ番号で足す
		static readonly string[] COMMAND_NAME = {
			"", "IF_EVENT", "IF_NOT_EVENT", "IF_MAP_CLEAR", "IF_RANK", "IF_SAVE", "IF_MAP_STATE",
			"EVENT", "TALK", "SCENE", "MONEY", "RESEARCH_POINT", "MEDAL", "STAMINA", "SAVE_SET", "SAVE_ADD",
			"MAP_STATE", "ITEM_RARE", "CHARA", "ITEM", "NEWS", "ITEM_DROP", "WAIT",
			"RANDOM_CHARA", "RANDOM_SKILL", "RANDOM_NOURYOKU", "RANDOM_RARE", "RANDOM_ITEM", "DIALOG", "YUUDOU" };

		// 文字列テーブル
		public static string[] strTbl_;

		public string name_;
		public int[][] termsScript_;
		public int[][] script_;

		public EventData()
		{
		}

		public EventData(string src)
		{
			int i = 0;
			string[] s = StringUtil.Split(src, "\t");

			id_ = JInteger.ParseInt(s[i++]);
			name_ = s[i++];
			termsScript_ = ReadScript(s[i++]);
			script_ = ReadScript(s[i++]);
			flag_ = JInteger.ParseInt(s[i++]);
		}

		public static int[][] ReadScript(string src)
		{
			src = src.Trim();
			if (src.Length == 0 || src == "-") {
				return new int[0][];
			}
			string[] lines = StringUtil.Split(src, ";");
			int[][] script = new int[lines.Length][];
			for (int i = 0; i < lines.Length; i++) {
				string[] t = StringUtil.Split(lines[i].Trim(), ",");
				script[i] = new int[t.Length];
				script[i][0] = GetCommandCode(t[0].Trim());
				for (int j = 1; j < t.Length; j++) {
					script[i][j] = JInteger.ParseInt(t[j].Trim());
				}
			}
			return script;
		}

		static int GetCommandCode(string name)
		{
			for (int i = 1; i < COMMAND_NAME.Length; i++) {
				if (COMMAND_NAME[i] == name) {
					return i;
				}
			}
			return JInteger.ParseInt(name);
		}

		public static void LoadStringTable(string src)
		{
			string[] lines = StringUtil.Split(StringUtil.Replace(src, "\r", ""), "\n");
			strTbl_ = new string[lines.Length];
			for (int i = 0; i < lines.Length; i++) {
				strTbl_[i] = StringUtil.Replace(lines[i], "\\n", "\n");
			}
		}

		public static string GetString(int id)
		{
			return strTbl_[id];
		}
	}
}
