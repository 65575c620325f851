/*
 * Holds one strategy row. Load reads id, name, aiming style, fighting style and flag from
 * tab-separated text. The static text and bonus arrays are indexed by those style codes; for
 * example, the attack style at index 0 gets +20 attack and -20 defence, and the defence style at
 * index 2 gets the reverse.
 */
using System;
using System.IO;
using kairo.unity;
using kairo.unity.util;
using java.lang;

namespace data
{
	/// <summary>
	/// 作戦
	/// </summary>
	public class SakusenData : BaseData
	{
		//狙い方
		public const int NERAIKATA_MENOMAENO_TEKI				= 0;
		public const int NERAIKATA_JAKUTEN						= 1;
		public const int NERAIKATA_BUNSAN						= 2;
		/// <summary>
		/// Each _END value equals the number of entries in its text and bonus arrays, 3.
		/// </summary>
		public const int NERAIKATA_END							= 3;
		
		//戦い方
		public const int TATAKAIKATA_KOUGEKI					= 0;
		public const int TATAKAIKATA_NORMAL						= 1;
		public const int TATAKAIKATA_BOUGYO						= 2;
		public const int TATAKAIKATA_END						= 3;
		
		//定数
		public const int ID_KOBETSU								= 3;
		
		/// <summary>
		/// Static and shared; set on the first Load.
		/// </summary>
		public static main.AppData apdat_;

		//表
		public string	name_;				//なまえ
		public int		neraikata_;			//ねらいかた
		public int		tatakaikata_;		//たたかいかた
		
		public static readonly string[]	NERAIKATA_TEXT = {"打倒眼前的敌人", "攻击弱点", "分散战斗"};
		public static readonly string[]	TATAKAIKATA_TEXT = {"重视攻击", "重视平衡", "重视防御"};
		/// <summary>
		/// Indexed by tatakaikata_ from 0 to 2; TATAKAIKATA_BOUGYO picks -20 attack, +20 defence,
		/// -10 hit and +10 evasion from these four arrays.
		/// </summary>
		public static readonly int[]	TATAKAIKATA_BONUS_KOUGEKI	= {	20,	0,	-20   };
		public static readonly int[]	TATAKAIKATA_BONUS_BOUGYO	= { -20,	0,	20    };
		public static readonly int[]	TATAKAIKATA_BONUS_MEITYUU	= {	10,	0,	-10   };
		public static readonly int[]	TATAKAIKATA_BONUS_KAIHI		= { -10,	0,	10    };
		
		public const int FLAG_INIT						= 1;	//初期化完了
		
#region プロパティ
#endregion
		
#region 通常処理
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SakusenData()
		{
		}
		
		/// <summary>
		/// テキストから作るコンストラクタ
		/// </summary>
		public SakusenData(int no, string src)
		{
			// The row number is not stored; this class has no sort_.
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
			
			int	i													= 0;
			// Expects five columns, ending with the flag.
			string[]	splitString										= StringUtil.Split(src, "\t");
			
			id_															= JInteger.ParseInt(splitString[i++]);
			name_														= splitString[i++];
			neraikata_													= JInteger.ParseInt(splitString[i++]);
			tatakaikata_												= JInteger.ParseInt(splitString[i++]);
			flag_														= JInteger.ParseInt(splitString[i++]);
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
