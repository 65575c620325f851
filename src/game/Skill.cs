/*
 * Wraps an attack id that indexes the shared attackMotionData_ table. Name, value, frame, count
 * and MP cost are each read from that entry on every call, so attackId_ must stay a valid index.
 * Only the id is serialized, as a single int.
 */
using UnityEngine;
using data;
using kairo.unity.util;
using main;

namespace game
{
	public class Skill
	{
		static AppData apdat_ = null; //シングルトン
		public int attackId_; //アタックモーション「AttackMotionData」を参照

		//デフォルトコンストラクタ
		public Skill(){
			// The static AppData reference is set by the first Skill built, so lookups need at
			// least one construction first.
			if(apdat_ == null)apdat_ = AppData.GetInstance();
		}

		//攻撃モーションデータからのコンストラクタ
		public Skill( AttackMotionData atk ){
			if(apdat_ == null)apdat_ = AppData.GetInstance();
			attackId_ = atk.id_;
		}

		//スキルの情報をシリアル化する
		public void Serialize( java.io.OutputStream os ){
			StreamUtil.WriteInt( os, attackId_ );
		}

		//スキルの情報を復元する
		public void Deserialize( java.io.InputStream stream ){
			attackId_ = StreamUtil.ReadInt( stream );
		}
		
		//攻撃モーションデータの取得
		public AttackMotionData GetAttackMotionData(){
			return apdat_.attackMotionData_[attackId_];
		}

		//攻撃モーションの名前を取得
		public string GetName(){
			return apdat_.attackMotionData_[attackId_].name_;
		}

		//攻撃モーションの値を取得
		public int GetValue(){
			return apdat_.attackMotionData_[attackId_].GetValue();
		}

		//攻撃モーションのフレームを取得
		public int GetFrame(){
			return apdat_.attackMotionData_[attackId_].GetFrame();
		}

		//こうげきの回数を取得
		public int GetCount(){
			return apdat_.attackMotionData_[attackId_].GetCount();
		}

		//攻撃モーションのコストを取得
		public int GetMp(){
			return apdat_.attackMotionData_[attackId_].mp_;
		}
	}
}
