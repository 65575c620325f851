/*
 * Holds one row of a level-up table. Load splits the text on tabs and reads id, group, level, exp
 * and flag in that order, and the shared static apdat_ is fetched on the first Load.
 */
using System;
using kairo.unity;
using kairo.unity.util;
using java.lang;

namespace data
{
	/// <summary>
	/// レベルアップテーブルデータ
	/// </summary>
	public class LevelUpTableData : BaseData
	{
		public static main.AppData	apdat_;
		
		//表データ
		public int	group_;
		public int	level_;
		public int	exp_;
		
#region プロパティ
#endregion

#region 通常処理
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LevelUpTableData()
		{
		}
		
		/// <summary>
		/// テキストから作るコンストラクタ
		/// </summary>
		public LevelUpTableData(string src)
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
			// A row with fewer than five columns throws when the index runs past the end of the
			// array.
			string[]	splitString			= StringUtil.Split(src, "\t");
			id_								= JInteger.ParseInt(splitString[i++]);
			group_							= JInteger.ParseInt(splitString[i++]);
			level_							= JInteger.ParseInt(splitString[i++]);
			exp_							= JInteger.ParseInt(splitString[i++]);
			flag_							= JInteger.ParseInt(splitString[i++]);
		}
#endregion
	}
}
