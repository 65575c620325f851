/*
 * Holds one row of a rank table. Load splits the text on tabs and reads id, rank, exp, cost and
 * stamina in that column order, and the static apdat_ is fetched from main.AppData on the first
 * Load.
 */
using System;
using kairo.unity;
using kairo.unity.util;
using java.lang;

namespace data
{
	/// <summary>
	/// 訓練・本部ランク
	/// </summary>
	public class HonbuRankData : BaseData
	{
		public static main.AppData	apdat_;
	
		//表データ
		public int	rank_;
		public int	exp_;
		public int	cost_;
		public int	stamina_;
		
#region プロパティ
#endregion

#region 通常処理
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public HonbuRankData()
		{
		}
		
		/// <summary>
		/// テキストから作るコンストラクタ
		/// </summary>
		public HonbuRankData(string src)
		{
			Load(src);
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
			
			int	i							= 0;
			// Only five columns are read; no flag column is parsed, so flag_ is not assigned here.
			string[]	splitString			= StringUtil.Split(src, "\t");
			id_								= JInteger.ParseInt(splitString[i++]);
			rank_							= JInteger.ParseInt(splitString[i++]);
			exp_							= JInteger.ParseInt(splitString[i++]);
			cost_							= JInteger.ParseInt(splitString[i++]);
			stamina_						= JInteger.ParseInt(splitString[i++]);
		}
#endregion
	}
}
