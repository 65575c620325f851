using System;
using System.IO;
using kairo.unity;
using kairo.unity.util;
using java.lang;
using java.util;

namespace data
{
	/// <summary>
	/// 個性
	/// </summary>
	public class KoseiData : BaseData
	{
		//定数
		public const int NOURYOKU_LEVEL = 0;
		public const int NOURYOKU_DATA	= 1;
		
		public static main.AppData apdat_;
		
		//表
		public int		sort_;
		public string	name_;
		public int		star_;
		public string	explain_;
		public int[][]	nouryoku_;
		
		//フラグ
		public const int FLAG_INIT			= 1;	//初期化完了
		
#region プロパティ
		/// <summary>
		/// 習得される能力データを取得する
		/// Lvは気にしない
		/// </summary>
		/// <param name="index">
		/// A <see cref="System.Int32"/>
		/// </param>
		/// <returns>
		/// A <see cref="NouryokuData"/>
		/// </returns>
		public NouryokuData GetNouryokuData(int index) {
			if (index < 0 || index >= nouryoku_.Length) {
				return null;
			}
			return apdat_.nouryokuData_[nouryoku_[index][NOURYOKU_DATA]];
		}
		
		/// <summary>
		/// 習得レベルを取得する
		/// Lvは気にしない
		/// </summary>
		/// <param name="index">
		/// A <see cref="System.Int32"/>
		/// </param>
		/// <returns>
		/// A <see cref="System.Int32"/>
		/// </returns>
		public int GetSyuutokuLevel(int index) {
			if (index < 0 || index >= nouryoku_.Length) {
				return System.Int32.MaxValue;
			}
			return nouryoku_[index][NOURYOKU_LEVEL];
		}
		/// <summary>
		/// 能力から取得レベルを取得する
		/// </summary>
		/// <param name="data">
		/// A <see cref="NouryokuData"/>
		/// </param>
		/// <returns>
		/// A <see cref="System.Int32"/>
		/// </returns>
		public int GetSyuutokuLevel(NouryokuData data) {
			for (int i = 0 ; i < nouryoku_.Length ; i++) {
				NouryokuData nouryoku = GetNouryokuData(i);
				if (nouryoku != data) {
					continue;
				}
				return GetSyuutokuLevel(i);
			}
			return System.Int32.MaxValue;
		}
#endregion

#region 通常処理
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public KoseiData()
		{
		}
		
		/// <summary>
		/// テキストから作るコンストラクタ
		/// </summary>
		public KoseiData(int no, string src)
		{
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
			
			int	i													= 0;
			string[]	splitString										= StringUtil.Split(src, "\t");
			
			id_															= JInteger.ParseInt(splitString[i++]);
			name_														= splitString[i++];
			star_														= JInteger.ParseInt(splitString[i++]);
			explain_													= splitString[i++];
			nouryoku_													= main.AppData.GetInt2Array(splitString[i++]);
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
