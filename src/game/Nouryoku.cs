/*
 * Holds one owned ability as an id into the shared nouryokuData_ table, plus equipped and enabled
 * flags. Serialize and Deserialize handle those three fields in the same order. Data, name and
 * cost are looked up in the table on each call, so nouryokuId_ must stay a valid index.
 */
using java.io;
using data;
using main;
using kairo.unity.util;

namespace game
{
	//武将の能力値
	public class Nouryoku
	{
		static AppData apdat_ = null; //シングルトン
		public int nouryokuId_; //能力データ「NouryokuData」を参照
		public bool equip_;
		public bool enable_;

		//のデフォルトコンストラクタ
		public Nouryoku(){
			// The static AppData reference is filled by whichever constructor runs first; every
			// lookup depends on it.
			if(apdat_ == null)apdat_ = AppData.GetInstance();
		}

		//能力値のコンストラクタ
		public Nouryoku( NouryokuData data, bool enable = false ){
			if(apdat_ == null)apdat_ = AppData.GetInstance();
			nouryokuId_ = data.id_;
			equip_ = false;
			enable_ = enable;
		}

		//能力値の情報をシリアル化する
		public void Serialize( OutputStream os ){
			StreamUtil.WriteInt( os, nouryokuId_ );
			StreamUtil.WriteBoolean( os, equip_ );
			StreamUtil.WriteBoolean( os, enable_ );
		}

		//能力値の情報を復元する
		public void Deserialize( InputStream stream ){
			// Must match the Serialize order: one int, then two booleans.
			nouryokuId_ = StreamUtil.ReadInt( stream );
			equip_ = StreamUtil.ReadBoolean( stream );
			enable_ = StreamUtil.ReadBoolean( stream );
		}

		//能力値を装備
		public void Equip(){
			equip_ = true;
		}

		//能力値を外す
		public void UnEquip(){
			equip_ = false;
		}

		//能力値を装備しているか？
		public bool IsEquip(){
			return equip_;
		}

		//能力値のデータを取得
		public NouryokuData GetData(){
			return apdat_.nouryokuData_[nouryokuId_];
		}

		//能力値の名前を取得
		public string GetName(){
			return apdat_.nouryokuData_[nouryokuId_].name_;
		}

		//能力値のコストを取得
		public int GetCost(){
			return apdat_.nouryokuData_[nouryokuId_].cost_;
		}
	}
}
