/*
 * Holds one room kind's row from a tab-separated table together with its three per-save values,
 * state_, new_ and level_. Load splits the text on tabs and assigns 24 columns in a fixed order,
 * fetching the shared static apdat_ on first use. NewGame resets the save values and marks the
 * room found at once when the loaded flags carry FLAG_INIT. Serialize and Deserialize write and
 * read the save values in one matching order.
 */
using System;
using System.IO;
using kairo.unity;
using kairo.unity.util;

namespace data
{
		/// <summary>
		/// 部屋データ
		/// </summary>
		public class HeyaData : BaseData
		{
			/// <summary>
			/// Static, so every instance shares it; Load only assigns it while it is still null.
			/// </summary>
			public static main.AppData apdat_;
			
			//伝表
			public int		sort_;
			public string	name_;
			public int		type_;
			public int		seb_;
			public int		size_;
			public int		levelInit_;		//初期レベル
			public int		levelMax_;		//最大レベル
			public int		price_;			//増設価格
			public int		jugyouryou_;	//授業料
			public string	explain_;
			public int		bonusResidentNum_;	//ボーナス定員（人）
			public int		bonusFriendNum_;	//ボーナス友達上限（人）
			public int		bonusLevelMax_;		//Lv上限
			public int		bonusKenkou_;		//健康
			public int		bonusStaminaKaihukuSecond_;	//スタミナ回復
			public int		bonusStaminaMax_;			//スタミナ上限
			public int		bonusElement0_;				//属性ボーナス（火）
			public int		bonusElement1_;				//水
			public int		bonusElement2_;				//木
			public int		bonusElement3_;				//金
			public int		bonusDantaisenCost_;		//編成
			public int		bonusDantaisenSpeed_;		//出陣速度
			/// <summary>
			/// Parsed by EventData.ReadScript from column 23, the second-to-last column, just
			/// before the flag column.
			/// </summary>
			public int[][]	execScript_;				//実行スクリプト
			
			//セーブ
			public int		state_ = STATE_UNFINDED;
			public bool		new_;
			public int		level_;		//レベル
			
			//フラグ
			public const int FLAG_INIT			= 1;	//初期化完了
			public const int FLAG_SAIHAICHI_KANOU	= 2;	//再配置可能
			
			//状態
			public const int STATE_UNFINDED		= 0;
			public const int STATE_FINDED		= 1;
			
			// 種類
			public const int TYPE_NONE				= 0;
			public const int TYPE_1MASU				= 1;
			public const int TYPE_2MASU				= 2;
			public const int TYPE_KOUTYOU_SHITSU	= 3;
			public const int TYPE_GENKAN			= 4;
			public const int TYPE_KYOUSHITSU		= 5;
			public const int TYPE_BAITEN			= 6;
			public const int TYPE_HOKEN_SHITSU		= 7;
			public const int TYPE_KUDARI_KAIDAN		= 8;
			public const int TYPE_NOBORI_KAIDAN		= 9;
			public const int TYPE_SONOTA			= 10;
			
			//ID
			public const int ID_NONE				= 0;
			public const int ID_1MASU				= 1;
			public const int ID_2MASU				= 2;
			public const int ID_KOUTYOU_SHITSU		= 3;
			public const int ID_GENKAN				= 4;
			public const int ID_KYOUSHITSU			= 5;
			public const int ID_BAITEN				= 6;
			public const int ID_HOKEN_SHITSU		= 7;
			public const int ID_KUDARI_KAIDAN		= 8;
			public const int ID_NOBORI_KAIDAN_TO_2F	= 9;
			public const int ID_NOBORI_KAIDAN_TO_3F	= 10;
			public const int ID_SYOKUIN_SHITSU		= 11;
			public const int ID_SETITOKAI_SHITSU	= 12;
			//バグ修正で複数稼動する教室
			public const int ID_KYOUSHITSU_2F		= 25;			//2Fの教室
			public const int ID_KYOUSHITSU_3F		= 26;			//3Fの教室
			
			//  １マスのサイズ
			public const int MASU_W = 60;
			public const int MASU_H = 30;
			
#region プロパティ
			/// <summary>
			/// 授業料
			/// </summary>
			/// <returns></returns>
			public int GetJugyouryou()
			{
				return jugyouryou_;
			}
#endregion

#region 通常処理
			/// <summary>
			/// コンストラクタ
			/// </summary>
			public HeyaData()
			{
			}
			
			/// <summary>
			/// テキストから作るコンストラクタ
			/// </summary>
			public HeyaData(int no, string src)
			{
				// sort_ comes from the caller's row number rather than from the text, and Load
				// never touches it.
				sort_											= no;
				Load(src);
			}
			
			/// <summary>
			/// ニューゲーム処理
			/// </summary>
			public void NewGame()
			{
				// Resets to unfound first, so a room starts found only when Check reports
				// FLAG_INIT in the flags set by Load; level_ is set to 1 here, not to levelInit_.
				ChangeState(STATE_UNFINDED);
				
				if (Check(FLAG_INIT))
				{
					ChangeState(STATE_FINDED);
				}
				level_											= 1;
				new_											= true;
			}
			
			/// <summary>
			/// ステート変更
			/// </summary>
			/// <returns></returns>
			public void ChangeState(int state)
			{
				state_											= state;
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
				
				int i												= 0;
				// Columns are consumed strictly in order through the post-incremented index, so a
				// row with fewer than 24 columns throws once the index passes the end, and the
				// fields assigned before that keep their new values.
				string[] splitString								= StringUtil.Split(src, "\t");
				
				// id_ and flag_ are fields inherited from BaseData.
				id_													= java.lang.JInteger.ParseInt(splitString[i++]);
				name_												= splitString[i++];
				type_												= java.lang.JInteger.ParseInt(splitString[i++]);
				seb_												= java.lang.JInteger.ParseInt(splitString[i++]);
				size_												= java.lang.JInteger.ParseInt(splitString[i++]);
				levelInit_											= java.lang.JInteger.ParseInt(splitString[i++]);
				levelMax_											= java.lang.JInteger.ParseInt(splitString[i++]);
				price_												= java.lang.JInteger.ParseInt(splitString[i++]);
				jugyouryou_											= java.lang.JInteger.ParseInt(splitString[i++]);
				explain_											= splitString[i++];
				bonusResidentNum_									= java.lang.JInteger.ParseInt(splitString[i++]);
				bonusFriendNum_										= java.lang.JInteger.ParseInt(splitString[i++]);
				bonusLevelMax_										= java.lang.JInteger.ParseInt(splitString[i++]);
				bonusKenkou_										= java.lang.JInteger.ParseInt(splitString[i++]);
				bonusStaminaKaihukuSecond_							= java.lang.JInteger.ParseInt(splitString[i++]);
				bonusStaminaMax_									= java.lang.JInteger.ParseInt(splitString[i++]);
				bonusElement0_										= java.lang.JInteger.ParseInt(splitString[i++]);
				bonusElement1_										= java.lang.JInteger.ParseInt(splitString[i++]);
				bonusElement2_										= java.lang.JInteger.ParseInt(splitString[i++]);
				bonusElement3_										= java.lang.JInteger.ParseInt(splitString[i++]);
				bonusDantaisenCost_									= java.lang.JInteger.ParseInt(splitString[i++]);
				bonusDantaisenSpeed_								= java.lang.JInteger.ParseInt(splitString[i++]);
				execScript_											= EventData.ReadScript(splitString[i++]);
				flag_												= java.lang.JInteger.ParseInt(splitString[i++]);
			}
			
			/// <summary>
			/// データ保存
			/// </summary>
			/// <param name='os'>
			/// Os.
			/// </param>
			public void Serialize(java.io.OutputStream os)
			{
				// Save layout is state_ as one signed byte, then new_, then level_ as an int;
				// state values must fit in a signed byte, which the two defined states 0 and 1 do.
				StreamUtil.WriteByte(os, (sbyte)state_);
				StreamUtil.WriteBoolean(os, new_);
				StreamUtil.WriteInt(os, level_);
			}
			
			/// <summary>
			/// データ復帰
			/// </summary>
			/// <param name='stream'>
			/// Stream.
			/// </param>
			public void Deserialize(java.io.InputStream stream)
			{
				// Reads in exactly the order Serialize writes; changing one side alone shifts
				// every later read from the stream.
				state_												= StreamUtil.ReadByte(stream);
				new_												= StreamUtil.ReadBoolean(stream);
				level_												= StreamUtil.ReadInt(stream);
			}
#endregion
		}
}
