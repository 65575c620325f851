/*
 * Keeps one character's saved data (ID, character index, friend link, level, experience, health)
 * and its per-frame battle work state, and writes and reads all of it as one fixed-order binary
 * stream. Serialize and Deserialize must stay field-for-field in step. References to other humans
 * travel as indices into AppData's humans_ list and become objects again only in DeserializeFinal,
 * after every human is loaded. The typed constructor runs Init, which takes a fresh ID from the
 * save counter and then applies InitializeValue's defaults. InitBattle resets the work state and
 * turns equipped abilities into stage items, and Script runs queued lines each frame.
 */
namespace game {
using System;
using kairo.unity.m3d4.util3d;
using kairo.unity.util;
using data;
using java.io;
using java.util;
using main;
using system.friend;
using java.lang;
using kairo.unity.android.app;


public partial class Human {
	// タイプ
	public const int TYPE_RESIDENT = 0;
	public const int TYPE_ENEMY = 1;

	// フラグ
	public const int FLAG_TO_NEXT_STAGE = 1;
	/// <summary>
	/// Each flag is a distinct power of two (1, 2, 4 up to 131072), so several can be held at once
	/// in the bits of flag_, which is saved and restored as one int.
	/// </summary>
	public const int FLAG_BUNSHIN = 2;
	public const int FLAG_BUNSHIN_DISPOSE = 4;
	public const int FLAG_DASH = 16;
	public const int FLAG_JUMP = 32;
	public const int FLAG_TO_GATYA = 64;
	public const int FLAG_DASH_HIGH = 128;
	public const int FLAG_FRIEND = 256;
	public const int FLAG_APPEAR_STAGE = 1024;
	public const int FLAG_LAST_ENEMY = 2048;
	public const int FLAG_CHECK_ONHUMAN = 4096;
	public const int FLAG_DAMAGE_BACK = 8192;
	public const int FLAG_COUNTER = 16384;
	public const int FLAG_DONT_COUNTER = 32768;
	public const int FLAG_HP_TERM_ITEM = 65536;
	public const int FLAG_DEATH = 131072;

	// 状態
	public const int STATE_NORMAL = 0;
	/// <summary>
	/// States live in state_ and are saved as a single signed byte, so every value here must stay
	/// within -128 to 127.
	/// </summary>
	public const int STATE_HIDE = 1;
	public const int STATE_WAIT = 2;
	public const int STATE_ATTACK = 3;
	public const int STATE_ATTACK_MOVING = 4;
	public const int STATE_ATTACK_BALLET = 5;
	public const int STATE_GUARD = 7;
	public const int STATE_KNOCK_BACK = 8;
	public const int STATE_DAMAGE = 9;
	public const int STATE_THROWN = 10;
	public const int STATE_PIYOPIYO = 11;
	public const int STATE_KIZETSU = 12;
	public const int STATE_STAND_UP = 13;
	public const int STATE_PRE_DEATH = 14;
	public const int STATE_DEATH = 15;
	public const int STATE_STAGE_WAIT = 16;
	public const int STATE_STAGE_FINISH = 17;
	public const int STATE_ATTACK_BALLET_ELEMENT = 19;
	public const int STATE_ATTACK_ITEM = 20;
	public const int STATE_WAIT_ATTACK = 25;
	public const int STATE_WAIT_SEARCH = 26;
	public const int STATE_ESCAPE = 27;
	public const int STATE_DANTAISEN_ATTACK = 28;

	// 方向
	public const int DIR_UP = 0;
	/// <summary>
	/// Directions run clockwise from 0 and are saved as one byte in dir_; InitializeValue and
	/// InitBattle both start a human facing DIR_DOWN (2).
	/// </summary>
	public const int DIR_RIGHT = 1;
	public const int DIR_DOWN = 2;
	public const int DIR_LEFT = 3;

	// 移動速度
	public const float DEFAULT_SPEED = 1.43f;

	// スクリプトの種類
	public const int SCR_MOVE = 0;
	/// <summary>
	/// A script code is the first int of each script line (scriptLine[0]); Script logs this code
	/// when running a line throws.
	/// </summary>
	public const int SCR_ROTATE = 1;
	public const int SCR_STATE = 2;
	public const int SCR_REMOVE = 3;
	public const int SCR_WAIT = 4;
	public const int SCR_FUKIDASHI = 6;
	public const int SCR_EVENT = 7;
	public const int SCR_FLAG = 8;
	public const int SCR_FLAG_ON = 9;
	public const int SCR_FLAG_OFF = 10;
	public const int SCR_IDLE = 11;
	public const int SCR_SCRIPT_BIND = 12;
	public const int SCR_REWARD = 14;
	public const int SCR_PREPARE_HIT = 16;
	public const int SCR_JUMP = 17;
	public const int SCR_ELEMNT = 18;
	public const int SCR_HEART = 19;
	public const int SCR_MOVE2 = 20;

	// パラメータ
	public const int PARAM_TYPE = 0;
	public const int PARAM_VALUE = 1;
	public const int PARAM_FRAME = 2;

	// ボーナス
	public const int HIGH_TENSION_BONUS_PERCENT = 50;
	public const int ZEKKOUTYOU_BONUS_PERCENT = 50;

	// 健康度の範囲
	public const int KENKOU_ZEKKOUTYOU_VALUE_MAX = 30;
	/// <summary>
	/// The health bands for kenkou_ tile the whole range -10 to 30 without gaps: -10 to -1, 0 to 19
	/// and 20 to 30. New characters start at KENKOU_NORMAL_VALUE, 10, inside the middle band.
	/// </summary>
	public const int KENKOU_ZEKKOUTYOU_VALUE_MIN = 20;
	public const int KENKOU_ZEHHUTYOU_VALUE_MAX = -1;
	public const int KENKOU_ZEHHUTYOU_VALUE_MIN = -10;
	public const int KENKOU_NORMAL_VALUE = 10;
	public const int KENKOU_NORMAL_VALUE_MAX = 19;
	public const int KENKOU_NORMAL_VALUE_MIN = 0;
	public const int KENKOU_LENGE_MAX = 30;
	public const int KENKOU_LENGE_MIN = -10;

	// データ用

	// 固有ＩＤ
	public int id_;

	// 個々のIndex
	public int characterIndex_;

	// フレンドの場合のフレンド（他はＮＵＬＬ）
	public system.friend.ui.Friend friend_;

	// タイプ
	public int type_;

	// 新規キャラクターの印の表示
	public bool new_;

	// 知り合いの場合のお気に入り
	public bool favorite_;

	// レベル
	public SecureInt level_;

	// 経験値
	public SecureInt exp_;

	// 健康度
	public SecureInt kenkou_;


	// ワークワーク用

	// 座標
	public float x_, y_, z_;

	// 加速度
	public float vx_, vy_;

	// 方向
	public int dir_;

	// アニメーションフレーム
	public int frame_;

	// フラグ
	public int flag_;

	// 状態（ぼやけるとか走るとか攻撃してるとか）
	public int state_;

	// 吹き出しの表示時間
	public int fukidashiTime_;

	// 吹き出しの最大表示時間
	public int fukidashiTimeMax_;

	// 吹き出しインデックス
	public int fukidashiNo_;


	// 位置の平均を算出する位置記録リスト
	private float[][] positionList_ = JTool.MakeArray<float[][]>(new int[]{2,2});
	/// <summary>
	/// positionList_ is a ring buffer of recent (x, y) pairs: positionIndex_ is the slot the next
	/// RecordPosition overwrites, and positionListNum_ counts filled slots, capped at
	/// positionList_.Length.
	/// </summary>
	private int positionIndex_;
	private int positionListNum_;

	// actor

	// 描画用
	public int paintNum_;
	public int[][] paintInfo_ = JTool.MakeArray<int[][]>(new int[]{3,10});
	public int headCenterX_; // 移動後の頭の中心座標
	public int headTopY_;

	// 描画をＯＮ／ＯＦＦする
	public bool draw_;


	// スクリプト
	public Vector<int[]> script_;

	// スクリプトを上書きでＳＥを鳴らすやつのフレーム
	private int overwriteSeb_;

	// スクリプトを途中で挿入しているか
	private int insertScriptIndex_;


	// アイテムとか本物の人間かわかるやつとか
	public Vector<Skill> skill_;

	// 今使ってるやつのインデックス
	public int skillIndex_;

	// アイテムかアイテム以外の能力
	public Vector<Nouryoku> nouryoku_;

	// 状態の中で使えるパラメータ
	// ex) 選んだ攻撃の種類とか
	public Vector<int[]> params_;


	// 攻撃さんとか
	public Vector<int[]> effects_;


	// 状態の中で使えるアイテムリスト
	public Vector<int[]> items_;
	/// <summary>
	/// Column indices into each int[] of items_. When InitBattle stacks abilities onto an existing
	/// item, VALUE is always added, while a FRAME or COUNT of -1 is left as -1.
	/// </summary>
	public const int ITEM_ID     = 0;		// 番号
	public const int ITEM_VALUE	 = 1;		// 値１
	public const int ITEM_FRAME	 = 2;		// フレーム
	public const int ITEM_COUNT	 = 3;		// 個数

	// 攻撃対象
	public Human target_;
	private int[] _boundingrect = new int[4];

	private int _cache_price = -1;

	private int _cache_gousei_exp = -1;
	


	// 攻撃している対象
	public Human lock_;


	// このやられる瞬間のダメージのフレーム
	public const int EFFECT_DAMAGE_FRAME = 40;

	// スペシャル技使われ時の瞬間のダメージのフレーム
	public const int EFFECT_DAMAGE_FRAME_SP = 20;

	// ダメージを受けた際の左右に揺れる動きに使うやつ
	public static readonly int[][] DAMAGE_POS = new int[][ ] { new int[]{0,0}, new int[]{-4,4}, new int[]{4,-3}, new int[]{-4,-2} };

	// ダメージを受けてすてぎゃーっとなるやつの処理で使用する変数
	int _damagePosIndex = 0;

	// 最後にダメージを与えてきた奴（トドメを刺したわけではない）
	private Human lastDamageFrom_;
	private int lastDamageFromAttackId_;

	// 攻撃の種類
	public const int EFF_COM_ANIM = 0;       // 攻撃のアニメーション
	public const int EFF_HIT = 1;            // くらいひるみ
	public const int EFF_DAMAGE_SHORT = 2;   // やられ短
	public const int EFF_DAMAGE = 3;         // やられ
	public const int EFF_GAME = 5;           // ゲーム
	public const int EFF_HIGH_TENSION = 6;   // ハイテンション
	public const int EFF_TSUCHIKEMURI = 7;   // 土煙
	public const int EFF_HIT_CRITICAL = 8;   // ヒット（クリティカル）
	public const int EFF_GUARD = 9;   // ガード

	// 攻撃のHITエフェクトのフレーム
	public int attackId_ = 0;
	/// <summary>
	/// These attack counters, like the HP and jump fields below, are part of the saved stream, so a
	/// new field here also needs a write in Serialize and a read at the same position in
	/// Deserialize.
	/// </summary>
	public int attackWait_ = 0;
	public int attackCnt_ = 0;
	public int attackUniqueIdOld_;
	public int attackUniqueId_ = 0;
	public static int attackUniqueIdSeed_;

	// 攻撃をしない時間のフレーム数
	private int notMoveAttackCount_ = 0;
	// 移動し続けたフレーム数
	private int moveCount_ = 0;

	// 直前に向きを変えたフレーム数（反対方向に移動しようとしたとき用）
	// 最後にひっかかるのを防ぐ
	private int tyokuzen_muki_henkou_frame_ = 0;

	// 体力
	public int hp_;
	public int oldHp_;
	public int hpEffFrame_;
	public int damage_;
	public int damageSp_;
	public float spX_, spY_, spZ_;
	public int hpSpEffFrame_;
	public int damageSpWait_;
	public bool critical_ = false; // クリティカルフラグ

	// ジャンプ用
	public float jumpTopZ_ = 40f;
	public int jumpTime_ = 40;
	public int jumpFrame_;
	public float jumpVx_, jumpVy_;
	public float jumpStopZ_;

	// システムキープチェック用
	public int correctWait_;

	// ステージのインデックス
	public int stageIndex_ = -1;
	/// <summary>
	/// Both start at -1 until assigned and are saved as full ints.
	/// </summary>
	public int stageEnemyIndex_ = -1;
	// 1歩の移動にかかるフレーム数
	public static readonly float ONESTEP_MOVE_FRAMES = FastMath.Sqrt(369f) / DEFAULT_SPEED;


	// 攻撃位置のずれ
	public int attackXi_;
	public int attackYi_;
	

	// 攻撃を除外する相手
	public Vector<Human> excludeAttack_;

	private static int _debugCharacterIndex = -1;

	// アプリデータ
	private static AppData apdat_;


	// メソッド

	// シリアライズ
	public void Serialize (OutputStream os) {

		// apdat_ is static and shared by every instance; it is fetched here so that Serialize does
		// not depend on a constructor having run first.
		if (apdat_ == null)
			apdat_  = AppData.GetInstance();

		// データ

		// ID
		StreamUtil.WriteInt(os, id_);

		// キャラのID
		StreamUtil.WriteShort(os, (short)characterIndex_);

		// フレンド
		if (friend_ == null)
			StreamUtil.WriteString(os, string.Empty);
		else
			StreamUtil.WriteString(os, friend_.friendId_.Get());

		// タイプ
		StreamUtil.WriteByte(os, (sbyte)type_);


		// 新規キャラクターの印の表示
		StreamUtil.WriteBoolean(os, new_);


		// 知り合いの場合のお気に入り
		StreamUtil.WriteBoolean(os, favorite_);

		// レベル
		StreamUtil.WriteInt(os, (int)level_);

		// 経験値
		StreamUtil.WriteInt(os, (int)exp_);

		// 健康
		StreamUtil.WriteInt(os, (int)kenkou_);

		// ワーク

		// X座標
		StreamUtil.WriteFloat(os, x_);

		// Y座標
		StreamUtil.WriteFloat(os, y_);

		// Z座標
		StreamUtil.WriteFloat(os, z_);


		// X加速度
		StreamUtil.WriteFloat(os, vx_);

		// Y加速度
		StreamUtil.WriteFloat(os, vy_);


		// 向き
		StreamUtil.WriteByte(os, (sbyte)dir_);

		// フレーム数
		StreamUtil.WriteInt(os, frame_);


		// フラグ
		StreamUtil.WriteInt(os, flag_);

		// 状態
		StreamUtil.WriteByte(os, (sbyte)state_);



		// 技

		// 技インデックス
		StreamUtil.WriteShort(os, (short)skillIndex_);


		// 技
		StreamUtil.WriteShort(os, (short)skill_.Size());
		// The skill count goes out as a short before the entries, so Deserialize knows how many
		// Skill.Deserialize calls to make; each Skill writes its own bytes.
		for (int i = 0; i < skill_.Size(); i++) {
			Skill skill = skill_.ElementAt(i);
			skill.Serialize(os);
		}


		// 能力

		// 能力
		StreamUtil.WriteShort(os, (short)nouryoku_.Size());
		for (int i = 0; i < nouryoku_.Size(); i++) {
			Nouryoku skill = nouryoku_.ElementAt(i);
			skill.Serialize(os);
		}

		// 情報

		// スクリプトをセーブ
		apdat_.SerializeScripts(os, script_);

		// パラメータをセーブ
		StreamUtil.WriteByte(os, (byte)params_.Size());
		// params_, effects_ and items_ share one layout: a byte entry count, then for each entry a
		// byte length followed by that many ints. For example, entries {7} and {1,2} are written
		// as 2, 1, 7, 2, 1, 2. Each count and length must therefore fit in one byte.
		for (int i = 0; i < params_.Size(); i++) {
			int[] param = params_.ElementAt(i);
			StreamUtil.WriteByte(os, (byte)param.Length);

			for (int j = 0; j < param.Length; j++)
				StreamUtil.WriteInt(os, param[j]);
		}


		// エフェクトをセーブ
		StreamUtil.WriteByte(os, (byte)effects_.Size());
		for (int i = 0; i < effects_.Size(); i++) {
			int[] param = effects_.ElementAt(i);
			StreamUtil.WriteByte(os, (byte)param.Length);

			for (int j = 0; j < param.Length; j++)
				StreamUtil.WriteInt(os, param[j]);
		}


		// アイテムの使用状況をセーブ
		StreamUtil.WriteByte(os, (byte)items_.Size());
		for (int i = 0; i < items_.Size(); i++) {
			int[] param = items_.ElementAt(i);
			StreamUtil.WriteByte(os, (byte)param.Length);

			for (int j = 0; j < param.Length; j++)
				StreamUtil.WriteInt(os, param[j]);
		}


		// 技

		// 攻撃他の相手

		// 攻撃をかける人間のターゲットを、ターゲットのＩＤで保存
		StreamUtil.WriteShort(os, (short)apdat_.humans_.IndexOf(target_));

		// ロック中の人間を、ロック中のＩＤで保存
		StreamUtil.WriteShort(os, (short)apdat_.humans_.IndexOf(lock_));


		// 攻撃のid
		StreamUtil.WriteInt(os, attackId_);

		// 次の攻撃までの時間
		StreamUtil.WriteInt(os, attackWait_);

		// 攻撃エフェクトのフレーム
		StreamUtil.WriteInt(os, attackCnt_);

		// 前回のユニークな値
		StreamUtil.WriteInt(os, attackUniqueIdOld_);

		// ユニークな値
		StreamUtil.WriteInt(os, attackUniqueId_);


		// 体力
		StreamUtil.WriteInt(os, hp_);

		// 体力
		StreamUtil.WriteInt(os, oldHp_);

		// 表示フレーム
		StreamUtil.WriteInt(os, hpEffFrame_);

		// ダメージ
		StreamUtil.WriteInt(os, damageSp_);

		// ダメージＸＹＺ
		StreamUtil.WriteFloat(os, spX_);
		StreamUtil.WriteFloat(os, spY_);
		StreamUtil.WriteFloat(os, spZ_);

		// 表示フレーム
		StreamUtil.WriteInt(os, hpSpEffFrame_);

		// ダメージ表示待ち
		StreamUtil.WriteInt(os, damageSpWait_);

		// クリティカル時はここから呼び出すことで「！」が追加表示される
		StreamUtil.WriteBoolean(os, critical_);


		// ジャンプＺ座標
		StreamUtil.WriteFloat(os, jumpTopZ_);

		// ジャンプかかってから着地までの時間
		StreamUtil.WriteInt(os, jumpTime_);

		// ジャンプさせているフレーム
		StreamUtil.WriteInt(os, jumpFrame_);

		// Ｘ速度
		StreamUtil.WriteFloat(os, jumpVx_);
		StreamUtil.WriteFloat(os, jumpVy_);

		// ジャンプ先端Ｚ座標（合ってればok）
		StreamUtil.WriteFloat(os, jumpStopZ_);


		// 不正プログラム判定用のウエイト
		StreamUtil.WriteInt(os, correctWait_);


		// ステージのインデックス
		StreamUtil.WriteInt(os, stageIndex_);


		// ステージのエネミー番号
		StreamUtil.WriteInt(os, stageEnemyIndex_);

		// 攻撃位置
		StreamUtil.WriteInt(os, attackXi_);
		StreamUtil.WriteInt(os, attackYi_);


		// 除去するやつ
		if (excludeAttack_ != null) {
			// A null list is written as a zero count, the same as an empty one, so both read back
			// as an empty list after DeserializeFinal.
			StreamUtil.WriteByte(os, (byte)excludeAttack_.Size());
			for (int i = 0; i < excludeAttack_.Size(); i++) {
				Human human = excludeAttack_.ElementAt(i);
				StreamUtil.WriteShort(os, (short)apdat_.humans_.IndexOf(human));
			}
		}
		else
			StreamUtil.WriteByte(os, (sbyte)0);

		// damagePos
		StreamUtil.WriteInt(os, _damagePosIndex);
		// IndexOf yields -1 for null or for a human not in humans_, and that is written as short
		// -1, which DeserializeFinal treats as no reference. Because references are positions,
		// humans_ must be in the same order when the stream is read back.
		StreamUtil.WriteShort(os, (short)apdat_.humans_.IndexOf(lastDamageFrom_));
	}

	// デシリアライズ
	int deserializeTarget_;
	int deserializeLock_;
	int[] deserializeExcludeHumans_;
	int deserializeLastDamageFrom_;

	/// <summary>
	/// Reads fields in exactly the order Serialize writes them. References to other humans are only
	/// kept as indices in the deserialize fields, so DeserializeFinal must be called afterwards,
	/// once apdat_.humans_ holds every loaded human.
	/// </summary>
	public void Deserialize(InputStream stream) {

		if (apdat_ == null)
			apdat_  = AppData.GetInstance();

		// ID
		id_ = StreamUtil.ReadInt(stream);

		// キャラのID
		characterIndex_ = (int)StreamUtil.ReadShort(stream);


		// フレンド
		string friendId = StreamUtil.ReadString(stream);
		// An empty friend ID, which is what Serialize writes when there is no friend, skips the
		// lookup and leaves friend_ as it was.
		if (StringEx.Length(friendId) > 0) {
			friend_ = system.friend.MyFriend.GetInstance().GetFriend(friendId);
		}


		// タイプ
		type_ = StreamUtil.ReadByte(stream);


		// 新規キャラクターの印の表示
		new_ = StreamUtil.ReadBoolean(stream);

		// 知り合いの場合のお気に入り
		favorite_ = StreamUtil.ReadBoolean(stream);

		// レベル
		level_ = (SecureInt)StreamUtil.ReadInt(stream);

		// 経験値
		exp_ = (SecureInt)StreamUtil.ReadInt(stream);

		// 健康
		kenkou_ = (SecureInt)StreamUtil.ReadInt(stream);

		// ワーク

		// X座標
		x_ = StreamUtil.ReadFloat(stream);

		// Y座標
		y_ = StreamUtil.ReadFloat(stream);

		// Z座標
		z_ = StreamUtil.ReadFloat(stream);


		// X加速度
		vx_ = StreamUtil.ReadFloat(stream);

		// Y加速度
		vy_ = StreamUtil.ReadFloat(stream);


		// 向き
		dir_ = StreamUtil.ReadByte(stream);

		// フレーム数
		frame_ = StreamUtil.ReadInt(stream);


		// フラグ
		flag_ = StreamUtil.ReadInt(stream);

		// 状態
		state_ = StreamUtil.ReadByte(stream);



		// 技

		// 技インデックス
		skillIndex_ = (int)StreamUtil.ReadShort(stream);


		// 技
		int count = (int)StreamUtil.ReadShort(stream);
		// The lists are rebuilt from scratch rather than appended to, so anything set by the
		// constructor is discarded.
		skill_ = new Vector<Skill>();
		for (int i = 0; i < count; i++) {
			Skill skill = new Skill();
			skill.Deserialize(stream);
			skill_.AddElement(skill);
		}


		// 能力

		// 能力
		count = (int)StreamUtil.ReadShort(stream);
		nouryoku_ = new Vector<Nouryoku>();
		for (int i = 0; i < count; i++) {
			Nouryoku skill = new Nouryoku();
			skill.Deserialize(stream);
			nouryoku_.AddElement(skill);
		}


		// 情報

		// スクリプトをロード
		script_ = apdat_.DeserializeScripts(stream);

		// パラメータをロード
		count = StreamUtil.ReadByte(stream);
		params_ = new Vector<int[]>();

		for (int i = 0; i < count; i++) {
			int length = StreamUtil.ReadByte(stream);
			int[] param = new int[length];

			for (int j = 0; j < length; j++)
				param[j] = StreamUtil.ReadInt(stream);

			params_.AddElement(param);
		}


		// エフェクトをロード
		count = StreamUtil.ReadByte(stream);
		effects_ = new Vector<int[]>();

		for (int i = 0; i < count; i++) {
			int length = StreamUtil.ReadByte(stream);
			int[] param = new int[length];

			for (int j = 0; j < length; j++)
				param[j] = StreamUtil.ReadInt(stream);

			effects_.AddElement(param);
		}


		// アイテムの使用状況をロード
		count = StreamUtil.ReadByte(stream);
		items_ = new Vector<int[]>();

		for (int i = 0; i < count; i++) {
			int length = StreamUtil.ReadByte(stream);
			int[] param = new int[length];

			for (int j = 0; j < length; j++)
				param[j] = StreamUtil.ReadInt(stream);

			items_.AddElement(param);
		}


		// 技

		// 攻撃他の相手

		// 攻撃をかける人間のターゲットを、ターゲットのＩＤで保存
		deserializeTarget_ = (int)StreamUtil.ReadShort(stream);

		// ロック中の人間を、ロック中のＩＤで保存
		deserializeLock_ = (int)StreamUtil.ReadShort(stream);

		// 攻撃のid
		attackId_ = StreamUtil.ReadInt(stream);

		// 次の攻撃までの時間
		attackWait_ = StreamUtil.ReadInt(stream);

		// 攻撃のエフェクトのフレーム
		attackCnt_ = StreamUtil.ReadInt(stream);

		// 前回のユニークな値
		attackUniqueIdOld_ = StreamUtil.ReadInt(stream);

		// ユニークな値
		attackUniqueId_ = StreamUtil.ReadInt(stream);


		// ＨＰ
		hp_ = StreamUtil.ReadInt(stream);

		// ＨＰ
		oldHp_ = StreamUtil.ReadInt(stream);

		// 表示フレーム
		hpEffFrame_ = StreamUtil.ReadInt(stream);

		// ダメージ
		damageSp_ = StreamUtil.ReadInt(stream);

		// ダメージＸＹＺ
		spX_ = StreamUtil.ReadFloat(stream);
		spY_ = StreamUtil.ReadFloat(stream);
		spZ_ = StreamUtil.ReadFloat(stream);

		// 表示フレーム
		hpSpEffFrame_ = StreamUtil.ReadInt(stream);

		// ダメージ表示待ち
		damageSpWait_ = StreamUtil.ReadInt(stream);

		// クリティカル時はここから呼び出すことで「！」が追加表示される
		critical_ = StreamUtil.ReadBoolean(stream);


		// ジャンプＺ座標
		jumpTopZ_ = StreamUtil.ReadFloat(stream);

		// ジャンプの前フレーム
		jumpTime_ = StreamUtil.ReadInt(stream);

		// ジャンプさせているフレーム
		jumpFrame_ = StreamUtil.ReadInt(stream);

		// Ｘ速度
		jumpVx_ = StreamUtil.ReadFloat(stream);
		jumpVy_ = StreamUtil.ReadFloat(stream);

		// ジャンプ先端Ｚ座標（合ってればok）
		jumpStopZ_ = StreamUtil.ReadFloat(stream);


		// 不正プログラム判定用のウエイト
		correctWait_ = StreamUtil.ReadInt(stream);


		// ステージのインデックス
		stageIndex_ = StreamUtil.ReadInt(stream);


		// ステージのエネミー番号
		stageEnemyIndex_ = StreamUtil.ReadInt(stream);

		// 攻撃位置
		attackXi_ = StreamUtil.ReadInt(stream);
		attackYi_ = StreamUtil.ReadInt(stream);


		// 除去するやつ
		count = StreamUtil.ReadByte(stream);
		// The array is created even for a zero count, so DeserializeFinal always sees a non-null
		// array and replaces excludeAttack_ with a new list, which is empty when the count was 0.
		deserializeExcludeHumans_ = new int[count];
		if (count > 0) {
			excludeAttack_ = new Vector<Human>();
			for (int i = 0; i < count; i++) {
				deserializeExcludeHumans_[i] = StreamUtil.ReadShort(stream);
			}
		}

		// These two are the last fields in the stream, matching the final writes in Serialize.
		_damagePosIndex = StreamUtil.ReadInt(stream);
		deserializeLastDamageFrom_ = StreamUtil.ReadShort(stream);
	}

	/// <summary>
	/// Resolves the saved indices with apdat_.humans_.ElementAt, so a list in a different order
	/// would yield the wrong humans. Exclusion entries of -1 are dropped rather than stored as
	/// null.
	/// </summary>
	public void DeserializeFinal() {
		// データロード後にやりたかった事

		// 攻撃をかける人間のターゲットを、ターゲットのＩＤで保存
		if (deserializeTarget_ != -1)
			target_ = apdat_.humans_.ElementAt(deserializeTarget_);

		// ロック中の人間を、ロック中のＩＤで保存
		if (deserializeLock_ != -1)
			lock_ = apdat_.humans_.ElementAt(deserializeLock_);


		// 最後にダメージを受けた敵
		if (deserializeLastDamageFrom_ != -1)
			lastDamageFrom_ = apdat_.humans_.ElementAt(deserializeLastDamageFrom_);


		// 除去するやつ
		if (deserializeExcludeHumans_ != null) {
			excludeAttack_ = new Vector<Human>();
			for (int i = 0; i < deserializeExcludeHumans_.Length; i++) {
				if (deserializeExcludeHumans_[i] != -1) {
				Human human = apdat_.humans_.ElementAt(deserializeExcludeHumans_[i]);
				excludeAttack_.AddElement(human);
				}
			}
		}
	}

	// 位置を記録（揺れのいらないやつの計算で使用）
	public void RecordPosition() {
		// Example with positionList_.Length 2: after three calls, positionIndex_ is 1,
		// positionListNum_ stays at 2, and slot 0 holds the newest position.
		positionList_[positionIndex_][0] = x_;
		positionList_[positionIndex_][1] = y_;
		positionListNum_++;
		if (positionListNum_ > positionList_.Length)
			positionListNum_ = positionList_.Length;
		positionIndex_ = (positionIndex_+1) % positionList_.Length;
	}

	// 座標を記録してるやつを加味して描画
	public int GetDrawX() {
		// Sums the last positionListNum_ recorded x values, walking backwards from the newest
		// slot, and averages them; with nothing recorded the sum stays 0.
		float avx = 0;
		for (int i = 0; i < positionListNum_; i++)
			avx += positionList_[(positionIndex_+positionList_.Length-i-1) % positionList_.Length][0];

		if (positionListNum_ > 0)
			avx = avx / positionListNum_;
		// If the average lies more than 5 from the current x_, x_ is used instead, so large jumps
		// are drawn at once rather than smeared. With nothing recorded, x_ is used only when it is
		// more than 5 from zero.
		float dx = avx - x_;
		if (dx < -5 || 5 < dx)
			avx = x_;

		// Rounds half away from zero before truncating: 10.5 gives 11, 3.4 gives 3, and -2.7
		// becomes -3.7, which truncates to -3.
		dx = avx - ((int)avx);
		if (0.5f <= dx)
			avx++;
		if (dx <= -0.5f)
			avx--;
		return (int)avx;
	}
	// 座標を記録してるやつを加味して描画
	public int GetDrawY() {
		// The same averaging, outlier check and rounding as GetDrawX, applied to the y column of
		// positionList_.
		float avy = 0;
		for (int i = 0; i < positionListNum_; i++)
			avy += positionList_[(positionIndex_+positionList_.Length-i-1) % positionList_.Length][1];

		if (positionListNum_ > 0)
			avy = avy / positionListNum_;
		float dy = avy - y_;
		if (dy < -5 || 5 < dy)
			avy = y_;

		dy = avy - ((int)avy);
		if (0.5f <= dy)
			avy++;
		if (dy <= -0.5f)
			avy--;
		return (int)avy;
	}
	
	/// <summary>
	/// Leaves skill_ and nouryoku_ null for Deserialize to fill. overwriteSeb_, fukidashiNo_ and
	/// insertScriptIndex_ start at -1, the same values InitializeValue resets them to.
	/// </summary>
	public Human() {
		apdat_  = AppData.GetInstance();

		overwriteSeb_ = -1;
		fukidashiNo_ = -1;
		insertScriptIndex_ = -1;

		new_ = true;

		script_ = new Vector<int[]>();
		effects_ = new Vector<int[]>();
		params_ = new Vector<int[]>();
		items_ = new Vector<int[]>();
	}



	/// <summary>
	/// Sets up the same empty lists as the parameterless constructor, then calls Init, which needs
	/// apdat_.characters_ and the attack motion data for charaIndex.
	/// </summary>
	public Human(int type, int charaIndex) {
		apdat_  = AppData.GetInstance();
		overwriteSeb_ = -1;
		fukidashiNo_ = -1;
		insertScriptIndex_ = -1;

		new_ = true;

		script_ = new Vector<int[]>();
		effects_ = new Vector<int[]>();
		params_ = new Vector<int[]>();
		items_ = new Vector<int[]>();

		Init(type, charaIndex);
	}

	// 人間を初期化
	internal void Init(int type, int charaIndex) {

		// 一意なIDをセット
		if (apdat_.save_ != null) {
			// The new human takes the counter's current value, and the counter is then advanced
			// until it matches no ID in humans_. For example, a counter of 5 with IDs 6 and 7 in
			// use gives id_ 5 and leaves the counter at 8. The modulo wraps the counter to 0 after
			// int.MaxValue - 1. With no save loaded, id_ keeps its current value.
			id_ = (int) apdat_.save_.ints[10];

			while (true) {
				apdat_.save_.ints[10] = (kairo.unity.util.SecureInt)(((int)apdat_.save_.ints[10] + 1) % int.MaxValue);

				bool chk = true;
				// 同じものが無いかチェック
				for (int i = 0; i < apdat_.humans_.Size() && chk; i++) {
					Human human = apdat_.humans_.ElementAt(i);
					if (human.id_ == (int)apdat_.save_.ints[10]) {
						chk = false;
						break;
					}
				}
				if (chk)
					break;
			}
		}

		// characterIndex_ must be set before InitializeValue, which indexes apdat_.characters_
		// with it.
		characterIndex_ = charaIndex;
		type_ = type;
		InitializeValue();
	}

	
	/// <summary>
	/// Resets the long-lived data to the character's defaults. Enemies start at level 1; others
	/// start at the character's levelInit_, passed through AppData.ClampMax with GetLevelMax().
	/// Experience becomes 0 and health becomes KENKOU_NORMAL_VALUE.
	/// </summary>
	public void InitializeValue() {

		Character character = apdat_.characters_[characterIndex_];


		// 各種データの初期化
		fukidashiNo_ = -1;
		overwriteSeb_ = -1;
		dir_ = 2;
		insertScriptIndex_ = -1;

		// 通常状態に遷移
		ChangeState(STATE_HIDE);

		// 各種データの初期化
		script_ = new Vector<int[]>();
		effects_ = new Vector<int[]>();
		params_ = new Vector<int[]>();
		items_ = new Vector<int[]>();

		if (type_ == TYPE_ENEMY)
			level_ = (SecureInt)1;
		else
			level_ = (SecureInt)AppData.ClampMax(character.levelInit_, character.GetLevelMax());
		exp_ = (SecureInt)0;
		kenkou_ = (SecureInt)KENKOU_NORMAL_VALUE;


		// 技
		skill_ = new Vector<Skill>();
		// Builds one Skill per entry of the character's specialMotion_, in the same order, each
		// from the attackMotionData_ entry that the element indexes.
		for (int i = 0; i < character.specialMotion_.Length; i++) {
			Skill skill = new Skill(apdat_.attackMotionData_[character.specialMotion_[i]]);
			skill_.AddElement(skill);
		}

		// Runs after skill_ has been rebuilt, as the last step of the reset.
		InitializeKosei2Nouryoku();
	}

	/// <summary>
	/// Prepares for a fight without touching level, experience, health, skills or abilities.
	/// Height, jump, HP, targets, attack counters and work lists are reset, and then equipped
	/// abilities are turned into stage items.
	/// </summary>
	public void InitBattle() {

		Character character = apdat_.characters_[characterIndex_];


		// 各種データの初期化
		fukidashiNo_ = -1;
		overwriteSeb_ = -1;
		dir_ = 2;
		insertScriptIndex_ = -1;

		// 通常状態に遷移
		ChangeState(STATE_HIDE);

		// 各種データの初期化
		ClearScript();

		// 世界の高さ
		z_ = GetSky();

		// すこし浮く
		jumpTopZ_ = 40;
		jumpTime_ = 40;

		jumpFrame_ = 0;
		jumpVx_ = 0;
		jumpVy_ = 0;


		// 体力の初期化
		hp_ = GetHpMax();
		oldHp_ = GetHp();

		// ロック中の人間の初期化
		lock_ = null;

		// 攻撃対象も初期化
		SetTarget(null);

		// 攻撃の毎シーンクリアのやつ
		attackUniqueIdOld_ = int.MaxValue;
		attackWait_ = 0;
		attackCnt_ = 0;
		UpdateAttackMotion(false, false, false, -1);


		// 各種データの初期化

		// ＨＰ表示初期化
		oldHp_ = 0;
		hpEffFrame_ = 0;
		damage_ = 0;


		// 数値データの初期化
		script_ = new Vector<int[]>();
		effects_ = new Vector<int[]>();
		params_ = new Vector<int[]>();
		items_ = new Vector<int[]>();



		// 啓示の仕込み
		for (int i = 0; i < nouryoku_.Size(); i++) {
			Nouryoku nouryoku = nouryoku_.ElementAt(i);

			// 装備されてないやつはだめ
			if (!nouryoku.IsEquip()) {
				continue;
			}


			// 啓示でないやつはだめ
			if (!nouryoku.GetData().Check(2)) {
				continue;
			}


			StageItemData stageItemData = apdat_.stageItemData_[nouryoku.GetData().item_];

			for (int j = 0; j < stageItemData.itemKouka_.Length; j++) {
				int[] item = GetStageItem(stageItemData.itemKouka_[j]);
				if (item == null) {
					AddStageItem(stageItemData, nouryoku.GetData().value_, nouryoku.GetData().frame_, nouryoku.GetData().count_, false);
				}
				else {
					// When stacking, VALUE always adds, while FRAME and COUNT add only when they
					// are not -1. For example, an item at value 3, frame -1 and count 2 meeting an
					// ability with value 2, frame 100 and count 1 becomes value 5, frame -1, count
					// 3.
					item[ITEM_VALUE] += nouryoku.GetData().value_;
					if (item[ITEM_FRAME] != -1)
						item[ITEM_FRAME] += nouryoku.GetData().frame_;
					if (item[ITEM_COUNT] != -1)
						item[ITEM_COUNT] += nouryoku.GetData().count_;
				}
			}
		}



		// フレンドのフラグ以外を落とす
		flag_= BitUtil.Off(flag_, ~FLAG_FRIEND);

		// Always a fresh list, so exclusions from an earlier fight do not carry over.
		excludeAttack_ = new Vector<Human>();
	}



	private static Vector _way = new Vector();
	private static Vector _lines = new Vector();

	// スクリプトを実行（毎フレーム呼ばれる）
	public void Script() {

		// Runs queued script lines until the queue is empty or a line reports that execution
		// should stop for this frame.
		while (script_.Size() > 0) {

			
			// insertScriptIndex_ is 1 only while a line executes; the finally block puts it back
			// to -1 whether the line returns or throws.
			insertScriptIndex_ = 1;
			int[] scriptLine = GetFirstScript();

			// The code is read before execution only so that the log can name the script code that
			// threw; the exception is logged and the loop keeps going.
			int code = scriptLine[0];
			try {
				// スクリプト実行
				bool endFlag = _script();
				if (endFlag)
					break;
			}
			catch(System.Exception e) {
				Log.Info("scrId:" + code);
				Log.Info(e);
			}
			finally {
				insertScriptIndex_ = -1;
			}
		}
	}

}

}
