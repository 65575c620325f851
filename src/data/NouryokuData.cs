/*
 * Holds one ability row. Load reads 13 tab-separated columns. GetAttackMotionData resolves
 * attackId_ through the shared apdat_.attackMotionData_, with -1 meaning no attack. GetExcplain
 * builds the display text once by calling StringUtil.Replace on explain_ with value_ as text, then
 * keeps returning that cached string.
 */
using System;
using System.IO;
using kairo.unity;
using kairo.unity.util;
using java.lang;

namespace data
{
	/// <summary>
	/// 能力データ
	/// </summary>
	public class NouryokuData : BaseData
	{
		//種類
		public const int TYPE_HP_UP						= 0;
		public const int TYPE_MP_UP						= 1;
		public const int TYPE_KOUGEKI_UP				= 2;
		public const int TYPE_BOUGYO_UP					= 3;
		public const int TYPE_SPEED_UP					= 4;
		public const int TYPE_CHIRYOKU_UP				= 5;
		public const int TYPE_COUNTER					= 6;
		public const int TYPE_HUNBARU					= 7;
		public const int TYPE_TOBU_PUNCH				= 8;
		public const int TYPE_DOKU_BOUGYO				= 9;
		public const int TYPE_PIYOPIYO_BOUGYO			= 10;
		public const int TYPE_HP_ZIDOU_KAIHUKU			= 11;
		public const int TYPE_MP_ZIDOU_KAIHUKU			= 12;
		public const int TYPE_TAOSUTO_HP_KAIHUKU		= 13;
		public const int TYPE_TAOSUTO_MP_KAIHUKU		= 14;
		public const int TYPE_STAGE_SENI_HP_KAIHUKU		= 15;
		public const int TYPE_STAGE_SENI_MP_KAIHUKU		= 16;
		public const int TYPE_OTAKARA_GET				= 17;
		public const int TYPE_OKANE_UP					= 18;
		public const int TYPE_CRITICAL_UP				= 19;
		public const int TYPE_COMBO_UP					= 20;
		public const int TYPE_MEITYUU_UP				= 21;
		public const int TYPE_KAIHI_UP					= 22;
		
		//フラグ
		public const int FLAG_INIT						= 1;	//初期化完了
		/// <summary>
		/// Bit flags: 1, 2 and 4 can combine in flag_.
		/// </summary>
		public const int FLAG_INIT_BATTLE				= 2;	//戦闘開始前に初期化する
		public const int FLAG_TAKARABAKO				= 4;	//戦闘終了後もこの情報を維持する

		public static main.AppData	apdat_;

		//表データ
		public int				sort_;
		public string			name_;
		public int				type_;
		public int				star_;
		public int				cost_;
		public int				value_;
		public int				frame_;
		public int				count_;
		public int				attackId_;
		public int				item_;
		public string			explain_;
		public int				money_;

		//表データキャッシュ
		private string		_explain;

#region プロパティ
		/// <summary>
		/// 必殺技データを取得
		/// </summary>
		/// <returns>
		/// A <see cref="AttackMotionData"/>
		/// </returns>
		public AttackMotionData GetAttackMotionData()
		{
			// Only -1 means none; any other value is used directly as an index, so it must be a
			// valid slot.
			if (attackId_ == -1)	{	return null;	}
			return apdat_.attackMotionData_[attackId_];
		}
		
		/// <summary>
		/// レアか
		/// </summary>
		/// <returns></returns>
		public bool IsRare()
		{
			// Rarity is the FLAG_TAKARABAKO bit and nothing else.
			return Check(FLAG_TAKARABAKO);
		}

		/// <summary>
		/// 取得します。
		/// </summary>
		/// <returns>
		/// The excplain.
		/// </returns>
		public string GetExcplain()
		{
			//キャッシュ
			if (_explain != null)			{	return _explain;			}
			
			// Built on the first call and never rebuilt, so later changes to explain_ or value_ on
			// the same instance do not show.
			_explain					= StringUtil.Replace(explain_, JString.ValueOf(value_));
			return _explain;
		}
#endregion

#region 通常処理
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NouryokuData()
		{
		}
		
		/// <summary>
		/// テキストから作るコンストラクタ
		/// </summary>
		public NouryokuData(int no, string src)
		{
			// sort_ is the caller's row number.
			sort_												= no;
			Load(src);
		}
		
		/// <summary>
		/// ニューゲーム処理
		/// </summary>
		public void NewGame()
		{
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
			
			int	i												= 0;
			// Expects 13 columns; explain_ is kept raw and only substituted in GetExcplain.
			string[]	splitString								= StringUtil.Split(src, "\t");

			id_													= JInteger.ParseInt(splitString[i++]);
			name_												= splitString[i++];
			type_												= JInteger.ParseInt(splitString[i++]);
			star_												= JInteger.ParseInt(splitString[i++]);
			cost_												= JInteger.ParseInt(splitString[i++]);
			value_												= JInteger.ParseInt(splitString[i++]);
			frame_												= JInteger.ParseInt(splitString[i++]);
			count_												= JInteger.ParseInt(splitString[i++]);
			attackId_											= JInteger.ParseInt(splitString[i++]);
			item_												= JInteger.ParseInt(splitString[i++]);
			explain_											= splitString[i++];
			money_												= JInteger.ParseInt(splitString[i++]);
			flag_												= JInteger.ParseInt(splitString[i++]);
		}

		/// <summary>
		/// データ保存
		/// </summary>
		/// <param name='os'>
		/// Os.
		/// </param>
		public void Serialize(java.io.OutputStream os)
		{
		}
		
		/// <summary>
		/// データ復帰
		/// </summary>
		/// <param name='stream'>
		/// Stream.
		/// </param>
		public void Deserialize(java.io.InputStream stream)
		{
		}
#endregion
	}
}
