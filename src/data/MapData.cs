/*
 * Holds one map's table row and its per-save progress. Load parses 19 tab-separated columns into
 * fixed stats and scripts, NewGame resets progress, and Serialize and Deserialize write and read
 * that progress in one fixed order. The reward and cost getters scale base values by the chosen
 * difficulty; the exp and stamina bases are cached on first use after bonus-day checks on the
 * shared apdat_. GetStageList gathers the map's stages, either from the listed stage ids or by
 * scanning all stage data, and returns them ordered by sort_.
 */
using System;
using System.IO;
using kairo.unity;
using kairo.unity.util;
using java.lang;
using java.util;

namespace data
{
	/// <summary>
	/// マップ
	/// </summary>
	public class MapData : BaseData
	{
		/// <summary>
		/// Static and shared by all maps; set on the first Load while still null.
		/// </summary>
		public static main.AppData apdat_;
		
		//伝表
		public int			sort_;			//項目
		public string		name_;			//名前
		public int			mapgroup_;		//マップグループ
		public int			type_;			//種類
		private int			stamina_;		//すたみな
		public int			level_;			//レベル
		private int			exp_;			//けーけー
		private int			moneyValue_;	//おかね
		public int			moneyNum_;		//初回おかね
		public int			sakusen_;		//さくせん
		public int			skillLevel_;	//すきるレベル
		public int[][]		termsScript_;	//条件スクリプト
		public int[][]		clearScript_;	//クリアスクリプト
		public int			second_;		//そうようびょう
		public int[]		stage_;			//包含ステージ
		public int			bonusDropItem_;	//どろっぷ本数
		public int			bonusDropMoney_;//どろっぷがね
		public int[]		bonusRareItems_;//れあどろっぷ
		
		//セーブ
		public int			state_;										//状態
		public bool			new_;										//初見
		public bool			clear_;										//クリア
		public bool			clearHard_;									//ハードクリア
		public bool			clearVeryHard_;								//超ハードクリア
		public long			waitSecond_;								//再配置強制ウエイト時間
		
		//難易度
		public static readonly string[]	NANIDO_NAME			= {	"普通","困难","超难",	};
		/// <summary>
		/// Indexed by difficulty, from NANIDO_NORMAL at 0 to NANIDO_VERY_HARD at 2; GetStamina adds
		/// the entry, so hard costs 3 more stamina and very hard 5 more.
		/// </summary>
		public static readonly int[]	NANIDO_STAMINA		= {	0,    3,    5,    };
		public static readonly int[]	NANIDO_LEVEL		= {	0,    5,    10,   };
		
		//フラグ
		public const int FLAG_INIT 						= 1;

		/// <summary>
		/// マップの種類
		/// </summary>
		public const int TYPE_NORMAL					= 0;
		public const int TYPE_DANTAISEN					= 1;
		public const int TYPE_INFINITE					= 2;

		//状態
		public const int STATE_UNFINDED					= 0;
		public const int STATE_FINDED					= 1;
		public const int STATE_CLEAR					= 2;
		
		/// <summary>
		/// フラグ
		/// </summary>
		public const int FLAG_DONT_RANDOM_RARE_TAKARABAKO	= 2;
		public const int FLAG_DUMMY							= 4;
		
		/// <summary>
		/// 難易度
		/// </summary>
		public const int NANIDO_NORMAL	= 0;
		public const int NANIDO_HARD		= 1;
		public const int NANIDO_VERY_HARD	= 2;
		
#region プロパティ
		/// <summary>
		/// ドロップアイテムか
		/// </summary>
		/// <returns></returns>
		public bool IsBonus()
		{
			// Any one of the three bonus sources is enough; bonusRareItems_ is dereferenced, so
			// Load must have run first.
			return	bonusDropItem_ > 0 ||
				bonusDropMoney_ > 0 ||
				bonusRareItems_.Length > 0;
		}

		/// <summary>
		/// 条件判定が通ったか
		/// </summary>
		/// <returns></returns>
		public bool CheckTerm()
		{
			// Passes the parsed condition script to apdat_.CheckTermScript; the result comes from
			// there.
			return apdat_.CheckTermScript(termsScript_);
		}

		/// <summary>
		/// 該当マップグループを取得する
		/// </summary>
		/// <returns>
		/// A <see cref="MapGroupData"/>
		/// </returns>
		public MapGroupData GetMapGroupData()
		{
			// mapgroup_ is used directly as an index, so it must be a valid slot of
			// apdat_.mapgroupData_.
			return apdat_.mapgroupData_[mapgroup_];
		}
		
		/// <summary>
		/// 出現条件が満たされているかどうかを判定する
		/// </summary>
		/// <returns>
		/// A <see cref="System.Boolean"/>
		/// </returns>
		public bool IsAvailable() {
			//出現条件判定
			if (!CheckTerm()) { return false; }
			return true;
		}
		
		/// <summary>
		/// マップが持っているステージを取得する
		/// </summary>
		/// <returns>
		/// A <see cref="Vector"/>
		/// </returns>
		public Vector<MapStageData> GetStageList()
		{
			// Insertion sort: each stage goes before the first listed stage with a larger sort_,
			// or to the end; sorts 3, 1, 2 build [3], then [1,3], then [1,2,3], and equal sorts
			// keep arrival order.
			Vector<MapStageData> ret		= new Vector<MapStageData>();

			//事前設定されていたらそれを利用する
			if (stage_.Length > 0)
			{
				for (int j = 0 ; j < stage_.Length ; j++)
				{
					//挿入
					MapStageData	stageData = apdat_.mapStageData_[stage_[j]];
					bool inserted = false;
					for (int i = 0 ; i < ret.Size() ; i++)
					{
						MapStageData	listed = ret.ElementAt(i);
						if (stageData.sort_ < listed.sort_)
						{
							ret.InsertElementAt(stageData, i);
							inserted = true;
							break;
						}
					}
					if (!inserted)
					{
						ret.AddElement(apdat_.mapStageData_[stage_[j]]);
					}
				}
			} 
			//無い場合はマップ検索
			else
			{
				for (int i = 0 ; i < apdat_.mapStageData_.Length ; i++)
				{
					if (apdat_.mapStageData_[i] == null)	{ continue; }
					if (apdat_.mapStageData_[i].map_	!= id_)		{ continue; }
					
					//挿入
					bool inserted = false;
					for (int j = 0 ; j < ret.Size() ; j++)
					{
						MapStageData	listed = ret.ElementAt(j);
						if (apdat_.mapStageData_[i].sort_ < listed.sort_)
						{
							ret.InsertElementAt(apdat_.mapStageData_[i], j);
							inserted = true;
							break;
						}
					}
					if (!inserted)
					{
						ret.AddElement(apdat_.mapStageData_[i]);
					}
				}
			}
			return ret;			
		}
		
		/// <summary>
		/// 難易度によるおかね設定
		/// </summary>
		/// <param name='nannido'>
		/// Nannido.
		/// </param>
		public int GetMoneyValue(int nannido)
		{
			int ret						= moneyValue_;
			// Integer math truncates; moneyValue_ 10 gives 12 on hard (10 + 250/100) and 15 on
			// very hard (10 + 500/100). Any other difficulty value returns the base.
			if (nannido == NANIDO_HARD)			{	ret							+= moneyValue_*25/100;	}
			if (nannido == NANIDO_VERY_HARD)	{	ret							+= moneyValue_*50/100;	}
			return ret;
		}
		
		/// <summary>
		/// 経験値キャッシュ作成
		/// </summary>
		int				_cache_exp									= -1;
		/// <summary>
		/// A _cache_exp of -1 means the cache is not built yet; once built, bonus-day changes only
		/// show after UpdateExpCache runs again. Difficulty scaling is applied fresh on each call,
		/// so a cache of 100 returns 150 on very hard.
		/// </summary>
		public int GetExp(int nannido)
		{
			//キャッシュ作成
			if (_cache_exp == -1)			{	UpdateExpCache();	}
			int ret						= _cache_exp;
			if (nannido == NANIDO_HARD)			{	ret							+= _cache_exp*25/100;		}
			if (nannido == NANIDO_VERY_HARD)	{	ret							+= _cache_exp*50/100;		}
			return ret;
		}
		/// <summary>
		/// 経験値キャシュ作成
		/// </summary>
		public void UpdateExpCache()
		{
			_cache_exp					= exp_;
			// Bonus day adds 25% with truncation; exp_ 30 becomes 30 + 7 = 37.
			if (apdat_.IsBonusDayRankExp())						{	_cache_exp					+= exp_*25/100;			}
		}
		
		/// <summary>
		/// スタミナを取得する
		/// </summary>
		/// <returns>
		/// A <see cref="int"/>
		/// </returns>
		int				_cache_stamina								= -1;
		/// <summary>
		/// Built once like the exp cache; the difficulty term indexes NANIDO_STAMINA with a saved
		/// value, which must be 0 to 2 or the lookup throws.
		/// </summary>
		public int GetStamina()
		{
			//キャッシュ作成
			if (_cache_stamina == -1)	{	UpdateStaminaCache();	}
			return _cache_stamina + NANIDO_STAMINA[apdat_.save_.ints[67]];
		}
		/// <summary>
		/// スタミナキャッシュ作成
		/// </summary>
		public void UpdateStaminaCache()
		{
			_cache_stamina				= stamina_;
			// Halving uses integer division and then a floor of 1; stamina_ 3 becomes 1, and
			// stamina_ 1 becomes 0 and is raised to 1. A base of 0 is also raised to 1 before the
			// difficulty is added.
			if (apdat_.IsBonusDayStaminaHanbun()) {		_cache_stamina				/= 2;			}
			if (_cache_stamina < 1)				{		_cache_stamina				= 1;			}
		}
#endregion

#region 通常処理
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MapData()
		{
		}
		
		/// <summary>
		/// テキストから作るコンストラクタ
		/// </summary>
		public MapData(int no, string src)
		{
			// sort_ is the caller's row number; GetStageList and other lists order by it.
			sort_																= no;
			Load(src);
		}
		
		/// <summary>
		/// ニューゲーム処理
		/// </summary>
		public void NewGame()
		{
			// Same found-at-start rule as the rooms; waitSecond_ is reset to -1 along with all
			// clear flags.
			ChangeState(STATE_UNFINDED);
			
			if (Check(FLAG_INIT))
			{
				ChangeState(STATE_FINDED);
			}
			new_																= true;
			clear_																= false;
			clearHard_															= false;
			clearVeryHard_														= false;
			waitSecond_															= -1;
		}
		
		/// <summary>
		/// ステート変更
		/// </summary>
		/// <returns></returns>
		public void ChangeState(int state)
		{
			state_																= state;
		}
		
		/// <summary>
		/// Load処理
		/// </summary>
		public void Load(string src)
		{
			//テーブル初期化
			if (apdat_ == null)
			{
				apdat_ = main.AppData.GetInstance();
			}
			
			int	i																= 0;
			// Expects 19 columns in the order read below; stage_ and bonusRareItems_ come from
			// GetIntArray and are never assigned elsewhere here.
			string[]	splitString												= StringUtil.Split(src, "\t");
			
			id_																	= JInteger.ParseInt(splitString[i++]);
			name_																= splitString[i++];
			mapgroup_															= JInteger.ParseInt(splitString[i++]);
			type_																= JInteger.ParseInt(splitString[i++]);
			stamina_															= JInteger.ParseInt(splitString[i++]);
			level_																= JInteger.ParseInt(splitString[i++]);
			exp_																= JInteger.ParseInt(splitString[i++]);
			moneyValue_															= JInteger.ParseInt(splitString[i++]);
			moneyNum_															= JInteger.ParseInt(splitString[i++]);
			sakusen_															= JInteger.ParseInt(splitString[i++]);
			skillLevel_															= JInteger.ParseInt(splitString[i++]);
			termsScript_														= EventData.ReadScript(splitString[i++]);
			clearScript_														= EventData.ReadScript(splitString[i++]);
			second_																= JInteger.ParseInt(splitString[i++]);
			stage_																= main.AppData.GetIntArray(splitString[i++]);
			bonusDropItem_														= JInteger.ParseInt(splitString[i++]);
			bonusDropMoney_														= JInteger.ParseInt(splitString[i++]);
			bonusRareItems_														= main.AppData.GetIntArray(splitString[i++]);
			flag_																= JInteger.ParseInt(splitString[i++]);
		}
		
		/// <summary>
		/// データ保存
		/// </summary>
		/// <param name='os'>
		/// Os.
		/// </param>
		public void Serialize(java.io.OutputStream os)
		{
			// Save layout is new_, state_ as an int, the three clear booleans, then waitSecond_ as
			// a long; Deserialize must read them in this same order.
			StreamUtil.WriteBoolean(os, new_);
			StreamUtil.WriteInt(os, state_);
			StreamUtil.WriteBoolean(os, clear_);
			StreamUtil.WriteBoolean(os, clearHard_);
			StreamUtil.WriteBoolean(os, clearVeryHard_);
			StreamUtil.WriteLong(os, waitSecond_);
		}
		
		/// <summary>
		/// データ復帰
		/// </summary>
		/// <param name='stream'>
		/// Stream.
		/// </param>
		public void Deserialize(java.io.InputStream stream)
		{
			// Mirrors Serialize field for field.
			new_																= StreamUtil.ReadBoolean(stream);
			state_																= StreamUtil.ReadInt(stream);
			clear_																= StreamUtil.ReadBoolean(stream);
			clearHard_															= StreamUtil.ReadBoolean(stream);
			clearVeryHard_														= StreamUtil.ReadBoolean(stream);
			waitSecond_															= StreamUtil.ReadLong(stream);
		}
#endregion
	}
}
