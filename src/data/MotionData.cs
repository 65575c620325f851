using System;
using System.IO;
using kairo.unity;
using kairo.unity.util;
using java.lang;

namespace data
{
	/// <summary>
	/// モーションデータ
	/// </summary>
	public class MotionData : BaseData
	{
		/// <summary>
		/// Shared by every motion row and filled by the first Load.
		/// </summary>
		public static main.AppData	apdat_;
		
		//表データ
		public int		sort_;
		public int		walkSpeed_;
		public int		motionSpeed_;
		public int[][]	attackMotion_;		//近距離攻撃
		public int[][]	attackMotionFar_;	//遠距離攻撃
		
		//フラグ
		public const int FLAG_INIT			= 1;	//初期化完了
		
#region プロパティ
#endregion

#region 通常処理
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MotionData()
		{
		}
		
		/// <summary>
		/// テキストから作るコンストラクタ
		/// </summary>
		public MotionData(int no, string src)
		{
			// The caller's row number, kept apart from the id column.
			sort_											= no;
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
			
			int	i															= 0;
			// Six columns: id, walk speed, motion speed, near attack, far attack, flag.
			string[]	splitString											= StringUtil.Split(src, "\t");
			
			id_																= JInteger.ParseInt(splitString[i++]);
			walkSpeed_														= JInteger.ParseInt(splitString[i++]);
			motionSpeed_													= JInteger.ParseInt(splitString[i++]);
			// Both attack columns are parsed by AppData.GetInt2Array into int[][]. This is a
			// different reader from the EventData.ReadScript used for script columns.
			attackMotion_													= main.AppData.GetInt2Array(splitString[i++]);
			attackMotionFar_												= main.AppData.GetInt2Array(splitString[i++]);
			flag_															= JInteger.ParseInt(splitString[i++]);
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
