/*
 * Holds one stage row of a map. Load reads eight tab-separated columns. GetEnemyList collects
 * every non-null enemy in the shared apdat_.mapEnemyData_ whose mapstage_ equals this id_, ordered
 * by sort_. MapData.GetStageList reaches these stages either through its stage_ id list or by
 * matching map_.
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
	/// マップステージ
	/// </summary>
	public class MapStageData : BaseData
	{
		public const int FLAG_INIT					= 1;
		
		public static main.AppData apdat_;
		
		//表データ
		public int		sort_;
		public int		map_;			//属するもの
		public int		stageNo_;		//マップタイルが通算何番目にあるか
		public int		bgSeb_;			//背景セーブ
		public int		bgm_;			//ＢＧＭタイプ
		public int		enemySPNum_;	//SP敵出現回数（臨時）
		public int		enemySPRatio_;	//SP敵出現確率（臨時）

#region プロパティ
		/// <summary>
		/// 敵一覧を取得です
		/// </summary>
		/// <returns>
		/// A <see cref="Vector`1"/>
		/// </returns>
		public Vector<MapEnemyData> GetEnemyList() {
			// Insertion ordering by sort_; sorts 5, 2, 5 give [2, first 5, second 5], because a
			// tie is appended after existing equal entries.
			Vector<MapEnemyData>	ret							= new Vector<MapEnemyData>();
			for (int i = 0 ; i < apdat_.mapEnemyData_.Length ; i++) {
				if (apdat_.mapEnemyData_[i] == null)			{	continue;	}
				if (apdat_.mapEnemyData_[i].mapstage_ != id_)	{	continue;	}
				
				//挿入
				bool inserted = false;
				for (int j = 0 ; j < ret.Size() ; j++)
				{
					MapEnemyData	data = ret.ElementAt(j);
					if (apdat_.mapEnemyData_[i].sort_ < data.sort_)
					{
						ret.InsertElementAt(apdat_.mapEnemyData_[i], j);
						inserted = true;
						break;
					}
				}
				if (!inserted)
				{
					ret.AddElement(apdat_.mapEnemyData_[i]);
				}
			}
			return ret;
		}
#endregion

#region 通常処理
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MapStageData()
		{
		}
		
		/// <summary>
		/// テキストから作るコンストラクタ
		/// </summary>
		public MapStageData(int no, string src)
		{
			// sort_ is the caller's row number and drives the ordering in MapData.GetStageList.
			sort_													= no;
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
			
			int	i														= 0;
			// Expects eight columns, ending with the flag.
			string[]	splitString											= StringUtil.Split(src, "\t");
			
			id_															= JInteger.ParseInt(splitString[i++]);
			map_														= JInteger.ParseInt(splitString[i++]);
			stageNo_													= JInteger.ParseInt(splitString[i++]);
			bgSeb_														= JInteger.ParseInt(splitString[i++]);
			bgm_														= JInteger.ParseInt(splitString[i++]);
			enemySPNum_													= JInteger.ParseInt(splitString[i++]);
			enemySPRatio_												= JInteger.ParseInt(splitString[i++]);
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
