using kairo.unity.util;
using main;

namespace game
{
	//学校（階の集まり）
	public class Gakkou
	{
		//階たち（resGakkou_ の seb[0] のフレームが階）
		public GakkouFloor[] floor_;
		static AppData apdat_;

		//新規ゲーム用：リソースから全部の階を作ります
		public Gakkou()
		{
			apdat_ = AppData.GetInstance();
			floor_ = new GakkouFloor[apdat_.resGakkou_.seb[0].GetMaxFrame()];
			for (int i = 0; i < floor_.Length; i++)
			{
				floor_[i] = new GakkouFloor(i);
				//絵の番号が 1 以上の部屋は、その番号の部屋 (小卖部など) が閉じて置かれます
				int[][] sprites = apdat_.resGakkou_.seb[0].GetSprites(i);
				for (int j = 1; j < sprites.Length; j++)
				{
					if (sprites[j][1] > 0) floor_[i].heya_[j].data_ = apdat_.heyaData_[sprites[j][1]];
				}
			}
		}

		//セーブデータからのデシリアライズ用（階は呼び出し側が読みます）
		public Gakkou(int floorNum)
		{
			apdat_ = AppData.GetInstance();
			floor_ = new GakkouFloor[floorNum];
		}

		//部屋の増設価格：同じ部屋が増えるほど高くなります
		public int GetHeyaPrice(int heyaId)
		{
			int num = 0;
			foreach (GakkouFloor floor in floor_)
			{
				foreach (GakkouFloor.Heya heya in floor.heya_)
				{
					if (heya != null && heya.enable_ && heya.data_.id_ == heyaId) num++;
				}
			}
			return apdat_.heyaData_[heyaId].price_ * (num + 1);
		}

		//授業料（1時間あたり）
		public int GetJugyouryou()
		{
			int total = 0;
			foreach (GakkouFloor floor in floor_)
			{
				foreach (GakkouFloor.Heya heya in floor.heya_)
				{
					if (heya != null && heya.enable_) total += heya.data_.jugyouryou_ * heya.data_.level_;
				}
			}
			return total;
		}

		//表示範囲（階の絵の外枠）
		public int GetViewX() { return apdat_.resGakkou_.seb[0].GetBoundingRect(0)[0]; }
		public int GetViewY() { return apdat_.resGakkou_.seb[0].GetBoundingRect(0)[1]; }
		public int GetViewWidth() { return apdat_.resGakkou_.seb[0].GetBoundingRect(0)[2]; }
		public int GetViewHeight() { return apdat_.resGakkou_.seb[0].GetBoundingRect(0)[3]; }
		public int GetHeight() { return GetViewHeight(); }
	}
}
