/*
 * Holds one treasure box: a character or stage item id chosen by type_, plus a countdown in
 * seconds. The getters resolve the id through AppData only for the matching type, and GetTicket
 * gives the ticket price. Serialize and Deserialize keep type, id, seconds and the new flag in the
 * same order.
 */
using java.io;
using data;
using main;

namespace game
{
	/// <summary>
	/// 宝箱情報をクラスです。
	/// </summary>
	public class Takarabako
	{
		/**
		 * 宝箱種類定数
		 */
		public const int TYPE_CHARA    = 0;
		public const int TYPE_ITEM     = 1;
		public const int TYPE_DOUGA    = 2;
		
		/**
		 * アイコン用定数
		 */
		public const int ICON_TAKARABAKO_CHARA  = 18;
		public const int ICON_TAKARABAKO_SKILL  = 19;
		public const int ICON_TAKARABAKO_NOURYOKU = 20;

		/// <summary>
		/// Shared by all instances, and set by whichever constructor runs first.
		/// </summary>
		private static AppData apdat_;

		/**
		 * 宝箱の情報
		 */
		public int type_;
		/// <summary>
		/// A character id or a stage item id, depending on type_.
		/// </summary>
		public int id_;
		/// <summary>
		/// Seconds left. AddSecond subtracts from it without a floor, so it can go below zero.
		/// </summary>
		public long second_;
		public bool new_;
		
		/**
		 * コンストラクタ
		 */
		public Takarabako()
		{
			if(apdat_ == null){
				//データクラスをキャッシュ
				apdat_ = AppData.GetInstance();
			}
		}

		/**
		 * コンストラクタ
		 */
		public Takarabako(data.Character chara, long second=7200)
		{
			// The new box defaults to 7200 seconds and is flagged as new.
			if(apdat_ == null){
				//データクラスをキャッシュ
				apdat_ = AppData.GetInstance();
			}

			type_ = TYPE_CHARA;
			id_ = chara.id_;
			second_ = second;
			new_ = true;
		}

		/**
		 * コンストラクタ
		 */
		public Takarabako(StageItemData item, long second=7200)
		{
			if(apdat_ == null){
				//データクラスをキャッシュ
				apdat_ = AppData.GetInstance();
			}

			type_ = TYPE_ITEM;
			id_ = item.id_;
			second_ = second;
			new_ = true;
		}

		/**
		 * オブジェクトをファイルに保存
		 */
		public void Serialize(OutputStream os)
		{
			kairo.unity.util.StreamUtil.WriteInt(os, type_);
			kairo.unity.util.StreamUtil.WriteInt(os, id_);
			kairo.unity.util.StreamUtil.WriteLong(os, second_);
			kairo.unity.util.StreamUtil.WriteBoolean(os, new_);
		}

		/**
		 * オブジェクトをファイルから読込
		 */
		public void Deserialize(InputStream stream)
		{
			type_ = kairo.unity.util.StreamUtil.ReadInt(stream);
			id_ = kairo.unity.util.StreamUtil.ReadInt(stream);
			second_ = kairo.unity.util.StreamUtil.ReadLong(stream);
			new_ = kairo.unity.util.StreamUtil.ReadBoolean(stream);
		}
		
		/**
		 * 中に入っているキャラクタを返します
		 */
		public data.Character GetCharacter()
		{
			if(type_ != TYPE_CHARA){
				return null;
			}
			return apdat_.characters_[id_];
		}
		
		/**
		 * 中に入っているステージアイテムを返します
		 */
		public StageItemData GetStageItemData()
		{
			if(type_ != TYPE_ITEM){
				return null;
			}
			return apdat_.stageItemData_[id_];
		}

		/**
		 * 開けるのに必要なチケットの数を返します
		 */
		public int GetTicket()
		{
			// A character box costs 500 tickets and any other box 300. On bonus days each is 50
			// less, giving 450 and 250.
			if(type_ == TYPE_CHARA){
				int ticket = 500;
				if(apdat_.IsBonusDayTakarabako()){
					ticket -= 50;
				}
				return ticket;
			}else{
				int ticket = 300;
				if(apdat_.IsBonusDayTakarabako()){
					ticket -= 50;
				}
				return ticket;
			}
		}
		
		/**
		 * 宝箱開封の残り時間を操作します
		 */
		public void AddSecond(long second)
		{
			// Boxes of TYPE_DOUGA ignore elapsed time, so their countdown never changes here.
			if(type_ == TYPE_DOUGA){
				return;
			}
			second_ -= second;
		}
	}
}
