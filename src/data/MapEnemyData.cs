/*
 * Holds one enemy placement row for a map stage. Load reads 13 tab-separated columns, including
 * the owning stage id, the character, level and HP additions, the position codes and a drop script
 * parsed by EventData.ReadScript. MapStageData.GetEnemyList picks the rows whose mapstage_ matches
 * a stage's id_ and orders them by sort_.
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
	/// マップの敵
	/// </summary>
	public class MapEnemyData : BaseData
	{
		/// <summary>
		/// Static and shared; set on the first Load.
		/// </summary>
		public static main.AppData apdat_;
	
		//表データ
		public int		sort_;			//項目
		/// <summary>
		/// Compared against MapStageData.id_ to decide which stage lists this enemy.
		/// </summary>
		public int		mapstage_;		//マップステージ
		public int		chara_;			//キャラ
		public int		addLevel_;		//追加レベル
		public int		addHpPercent_;	//追加HP%
		public int		posX_;			//X指定
		public int		posY_;			//Y指定
		public int		hpTerm_;		//が出てくるHP割合
		public int		hpItem_;		//アイテムが出てくるHP割合
		public int		dropPercent_;	//ドロップ率
		public int[][]	dropScript_;	//ドロップアイテム
		public int		escapeSecond_;	//逃げるまでの猶予時間（秒）
		
		//フラグ
		public const int FLAG_INIT			= 1;	//初期化完了
		/// <summary>
		/// The flag values 1, 2 and 4 are distinct bits, so they can combine in flag_.
		/// </summary>
		public const int FLAG_BOSS			= 2;	//ボス
		public const int FLAG_TYUU_BOSS		= 4;	//中ボス
		
		//X指定
		public const int X_MIGI_GAWA		= 0;
		public const int X_HIDARI_GAWA		= 1;
		public const int X_YORI_MIGI_GAWA	= 2;
		public const int X_YORI_HIDARI_GAWA	= 3;
		public const int X_SOTO_MIGI_GAWA	= 4;
		public const int X_SOTO_HIDARI_GAWA	= 5;
		
		//Y指定
		public const int Y_SHITEI_NASHI		= 0;
		public const int Y_UE_GAWA			= 1;
		public const int Y_SHITA_GAWA		= 2;
		public const int Y_1				= 3;
		public const int Y_2				= 4;
		public const int Y_3				= 5;
		public const int Y_4				= 6;
		
#region 通常処理
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MapEnemyData()
		{
		}
		
		/// <summary>
		/// テキストから作るコンストラクタ
		/// </summary>
		public MapEnemyData(int no, string src)
		{
			// sort_ is the caller's row number; GetEnemyList orders enemies within a stage by it.
			sort_																= no;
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
			
			int	i																= 0;
			// Expects 13 columns; the drop script is the 11th and the flag is last.
			string[]	splitString												= StringUtil.Split(src, "\t");
			
			id_																	= JInteger.ParseInt(splitString[i++]);
			mapstage_															= JInteger.ParseInt(splitString[i++]);
			chara_																= JInteger.ParseInt(splitString[i++]);
			addLevel_															= JInteger.ParseInt(splitString[i++]);
			addHpPercent_														= JInteger.ParseInt(splitString[i++]);
			posX_																= JInteger.ParseInt(splitString[i++]);
			posY_																= JInteger.ParseInt(splitString[i++]);
			hpTerm_																= JInteger.ParseInt(splitString[i++]);
			hpItem_																= JInteger.ParseInt(splitString[i++]);
			dropPercent_														= JInteger.ParseInt(splitString[i++]);
			dropScript_															= EventData.ReadScript(splitString[i++]);
			escapeSecond_														= JInteger.ParseInt(splitString[i++]);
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
