/*
 * Holds one map group row and answers group-level questions by scanning the shared apdat_.mapData_
 * for maps whose mapgroup_ equals this id_. IsClear, IsNew and GetMapList all skip null slots;
 * GetMapList also filters on MapData.IsAvailable and returns maps ordered by sort_. Load reads ten
 * tab-separated columns. apdat_ is only fetched by Load, so the query methods need a Load to have
 * run first.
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
	/// マップグループ
	/// </summary>
	public class MapGroupData : BaseData
	{
		public static main.AppData apdat_;
		
		//表データ
		public int		sort_;
		public string	name_;
		public int		type_;
		public int		syugyouLevel_;		//修行パネルレベル
		public int		syugyouGouseiLevel_;//修行合成レベル
		public int		syugyouHour_;		//修行１プレイ時間（時間単位）
		public int		syugyouMoney_;		//修行お金
		public int		syugyouItemLevel_;	//修行アイテムレベル
		public int		metarudeyasusa_;	//メタルド安さ
		
		//種類
		public const int TYPE_NORMAL	= 0;
		public const int TYPE_SPECIAL	= 1;
		public const int TYPE_END		= 2;
		
		//フラグ
		public const int FLAG_INIT			= 1;	//初期化完了
		public const int FLAG_SYUGYOU		= 2;	//修行が選択できるか
		
#region プロパティ
		/// <summary>
		/// クリアしているかどうかを判定する
		/// </summary>
		/// <returns>
		/// A <see cref="System.Boolean"/>
		/// </returns>
		public bool IsClear() {
			// Returns false at the first map in the group that is not STATE_CLEAR; a group with no
			// maps counts as clear.
			for (int j = 0 ; j < apdat_.mapData_.Length ; j++) {
				if (apdat_.mapData_[j] == null)	{ continue; }
				if (apdat_.mapData_[j].mapgroup_ != id_)		{ continue; }
				if (apdat_.mapData_[j].state_ != MapData.STATE_CLEAR)	{
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// 未見のマップがあるかどうかを判定する
		/// </summary>
		/// <returns>
		/// A <see cref="System.Boolean"/>
		/// </returns>
		public bool IsNew() {
			// Stops at the first map that is available and still unseen; IsAvailable runs first,
			// so its condition script is evaluated for each map until a match.
			for (int j = 0 ; j < apdat_.mapData_.Length ; j++) {
				if (apdat_.mapData_[j] == null)	{ continue; }
				if (apdat_.mapData_[j].mapgroup_ != id_)		{ continue; }
				
				//条件が満たされていて、見ていない
				if (apdat_.mapData_[j].IsAvailable()
					&& apdat_.mapData_[j].new_)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// マップ一覧を取得
		/// </summary>
		/// <returns>
		/// A <see cref="Vector"/>
		/// </returns>
		public Vector<MapData> GetMapList()
		{
			// Same insertion ordering by sort_ as the stage list; equal sorts keep array order,
			// and maps failing IsAvailable are left out.
			Vector<MapData>	ret						= new Vector<MapData>();
			for (int i = 0 ; i < apdat_.mapData_.Length ; i++)
			{
				if (apdat_.mapData_[i] == null)			{	continue;	}
				if (apdat_.mapData_[i].mapgroup_ != id_){	continue;	}
				if (!apdat_.mapData_[i].IsAvailable())	{	continue;	}
				
				//挿入
				bool inserted = false;
				for (int j = 0 ; j < ret.Size() ; j++)
				{
					MapData	listed = ret.ElementAt(j);
					if (apdat_.mapData_[i].sort_ < listed.sort_)
					{
						ret.InsertElementAt(apdat_.mapData_[i], j);
						inserted = true;
						break;
					}
				}
				if (!inserted)
				{
					ret.AddElement(apdat_.mapData_[i]);
				}
			}
			return ret;
		}
		
		/// <summary>
		/// 修行時間の制限を秒単位で取得
		/// </summary>
		/// <returns>
		/// A <see cref="System.Int64"/>
		/// </returns>
		public long GetSyugyouSecondLimit() {
			// Multiplied as int and widened to long only on return, so the product must fit in an
			// int; 2 hours gives 7200.
			return syugyouHour_*60*60;
		}
#endregion

#region 通常処理
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MapGroupData()
		{
		}
		
		/// <summary>
		/// テキストから作るコンストラクタ
		/// </summary>
		public MapGroupData(int no, string src)
		{
			// sort_ is the caller's row number.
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
			// Expects ten columns, ending with the flag.
			string[]	splitString										= StringUtil.Split(src, "\t");
			
			id_															= JInteger.ParseInt(splitString[i++]);
			name_														= splitString[i++];
			type_														= JInteger.ParseInt(splitString[i++]);
			syugyouLevel_												= JInteger.ParseInt(splitString[i++]);
			syugyouGouseiLevel_											= JInteger.ParseInt(splitString[i++]);
			syugyouHour_												= JInteger.ParseInt(splitString[i++]);
			syugyouMoney_												= JInteger.ParseInt(splitString[i++]);
			syugyouItemLevel_											= JInteger.ParseInt(splitString[i++]);
			metarudeyasusa_												= JInteger.ParseInt(splitString[i++]);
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
