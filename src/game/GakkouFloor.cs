/*
 * Builds a school floor's rooms from resource tile rows and saves or loads them as a stream. The
 * id constructor reads the rows for its floor id and makes a room for each row whose second value
 * is not -1. Serialize writes the id, the room count and then each room; Deserialize reads them
 * back in the same order, resolving room data through AppData.
 */
using kairo;
using kairo.unity;
using kairo.unity.util;
using main;

namespace game
{
	//学校の階
	public class GakkouFloor
	{
		//id
		public int id_;
		//部屋たち
		public Heya[] heya_;
		/// <summary>
		/// Shared AppData instance, fetched by whichever constructor runs first and then reused.
		/// </summary>
		static AppData apdat_;

		//セーブデータからのデシリアライズ用
		public GakkouFloor()
		{
			if (apdat_ == null)
			{
				apdat_ = AppData.GetInstance();
			}
		}

		//コンストラクタ
		public GakkouFloor(int id)
		{
			if (apdat_ == null)
			{
				apdat_ = AppData.GetInstance();
			}
			id_ = id;

			//リソースデータから元となるタイルデータをゲットします
			int[][] srcdata = apdat_.resGakkou_.seb[0].GetSprites(id_);
			//有効な部屋の数を数えます
			int cnt = 0;
			for (int i = 0; i < srcdata.Length; i++)
			{
				int[] rr = srcdata[i];
				// Rows whose second value is -1 make no room.
				if (rr[1] != -1)
				{
					cnt++;
				}
			}

			//部屋を作ります
			heya_ = new Heya[cnt];
			for (int i = 0; i < srcdata.Length; i++)
			{
				int[] rr = srcdata[i];
				if (rr[1] == -1)
				{
					continue;
				}
				// The codes -2 and -3 pick heyaData_ entries 1 and 2 with direction 3, and -4 and
				// -5 pick the same entries with direction 1; for example, -5 gives heyaData_[2]
				// with direction 1.
				if (rr[1] == -2)
				{
					heya_[i] = new Heya(apdat_.heyaData_[1], 3);
				}
				if (rr[1] == -3)
				{
					heya_[i] = new Heya(apdat_.heyaData_[2], 3);
				}
				if (rr[1] == -4)
				{
					heya_[i] = new Heya(apdat_.heyaData_[1], 1);
				}
				if (rr[1] == -5)
				{
					heya_[i] = new Heya(apdat_.heyaData_[2], 1);
				}
				// Any other code gets a heyaData_[1] room with enable_ false.
				if (heya_[i] == null)
				{
					heya_[i] = new Heya(apdat_.heyaData_[1], 3);
					heya_[i].enable_ = false;
				}
			}
		}

		//セーブイベント
		public void Serialize(java.io.OutputStream os)
		{
			StreamUtil.WriteInt(os, id_);//id
			StreamUtil.WriteInt(os, heya_.Length);//部屋の数
			for (int i = 0; i < heya_.Length; i++)
			{
				heya_[i].Serialize(os);//部屋たち
			}
		}

		//ロードイベント
		//データのidから、ゲーム中で隠し持ってるいる実体クラスへの解決はこのタイミングじゃないとダメ
		public void Deserialize(java.io.InputStream stream)
		{
			id_ = StreamUtil.ReadInt(stream);//id
			int len = StreamUtil.ReadInt(stream);//部屋の数
			// Reads must follow Serialize's order: id, count, then rooms.
			heya_ = new Heya[len];
			for (int i = 0; i < len; i++)
			{
				Heya hy = new Heya();
				hy.Deserialize(stream);//部屋たち
				heya_[i] = hy;
			}
		}

		
		//学校の階の中の部屋
		public class Heya
		{
			//部屋の元データ
			public data.HeyaData data_;
			//部屋の中での向き
			public int dir_;
			//消えてるかどうか
			public bool enable_;

			//セーブイベントからのデシリアライズ用
			public Heya() { }

			//コンストラクタ
			public Heya(data.HeyaData data, int dir)
			{
				data_ = data;
				dir_ = dir;
				enable_ = true;
			}

			//セーブイベント
			public void Serialize(java.io.OutputStream os)
			{
				// Only the data id is stored, so it must index heyaData_ when loaded.
				StreamUtil.WriteInt(os, data_.id_);//元部屋
				StreamUtil.WriteInt(os, dir_);//向き
				StreamUtil.WriteBoolean(os, enable_);
			}

			//ロードイベント
			public void Deserialize(java.io.InputStream stream)
			{
				AppData apdat = AppData.GetInstance();
				int hid = StreamUtil.ReadInt(stream);//元部屋
				data_ = apdat.heyaData_[hid];
				dir_ = StreamUtil.ReadInt(stream);
				enable_ = StreamUtil.ReadBoolean(stream);
			}
		}
	}
}
