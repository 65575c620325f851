using System;
using System.Collections.Generic;

using kairo.unity.util;

using java.io;
using java.lang;

using system.billing.ui;
using system.coin.ui;

namespace system.coin {

	//========================================
	// 斗志の券 (購入した券は期限つきで先に消費)
	//========================================
	public class MyCoin {
		public const int COIN_MAX = 99999;
		public const int LOG_MAX = 100;

		public const int LOGTYPE_FRIEND = 1;
		public const int LOGTYPE_EXPIRE = 3;
		public static readonly string[] LOGTYPENAMES = {
			"游戏", "好友", "商店", "过期",
		};

		private static MyCoin instance_;

		private SecureInt free_ = new SecureInt(0);	// 期限のない券
		public List<CoinSet> coinSets_ = new List<CoinSet>();	// CoinSet 購入した券
		public List<CoinLogRecord> logs_ = new List<CoinLogRecord>();	// CoinLogRecord 新しい順

		private MyCoin() {}

		public static MyCoin GetInstance() {
			if(instance_ == null) {
				instance_ = new MyCoin();
			}
			return instance_;
		}

		public void Init() {
			free_ = new SecureInt(0);
			coinSets_.Clear();
			logs_.Clear();
		}

		//========================================
		// 枚数
		//========================================
		public int GetCoin() {
			Expire();
			return free_.Get() + SetsNum();
		}

		// 期限切れの券をなくす
		private void Expire() {
			for(int i=0; i<coinSets_.Count; i++) {
				CoinSet set = coinSets_[i];
				if(set.Num > 0 && set.RemainDays == 0) {
					int before = free_.Get() + SetsNum();
					int lost = set.Num;
					set.Num = 0;
					AddLog(LOGTYPE_EXPIRE, before, before - lost);
				}
			}
		}

		private int SetsNum() {
			int num = 0;
			for(int i=0; i<coinSets_.Count; i++) {
				num += coinSets_[i].Num;
			}
			return num;
		}

		//========================================
		// 増やす (上限 COIN_MAX) item: 購入した商品
		//========================================
		public void AddCoin(int add, BillingItem item, int logType, params int[] logParams) {
			int before = GetCoin();
			add = System.Math.Min(add, COIN_MAX - before);
			if(add <= 0) {
				return;
			}
			if(item != null) {
				coinSets_.Add(new CoinSet(item.GetId(), add, JSystem.CurrentTimeMillis()));
			}else {
				free_ = new SecureInt(free_.Get() + add);
			}
			AddLog(logType, before, before + add);
		}

		//========================================
		// 使う (購入した古い券から)
		//========================================
		public void UseCoin(int sub, int logType, params int[] logParams) {
			int before = GetCoin();
			int rest = System.Math.Min(sub, before);
			for(int i=0; i<coinSets_.Count && rest > 0; i++) {
				CoinSet set = coinSets_[i];
				int use = System.Math.Min(set.Num, rest);
				set.Num -= use;
				rest -= use;
			}
			free_ = new SecureInt(free_.Get() - rest);
			AddLog(logType, before, GetCoin());
		}

		private void AddLog(int type, int before, int after) {
			logs_.Insert(0, new CoinLogRecord(JSystem.CurrentTimeMillis(), type, before, after));
			while(logs_.Count > LOG_MAX) {
				logs_.RemoveAt(logs_.Count - 1);
			}
		}

		//========================================
		// システムデータ: 期限なしの枚数, 購入した券, 記録
		//========================================
		public void Load(byte[] data) {
			Init();
			ByteArrayInputStream stream = new ByteArrayInputStream(data);
			if(stream.Available() <= 0) {
				return;
			}
			free_ = new SecureInt(StreamUtil.ReadInt(stream));
			int num = StreamUtil.ReadInt(stream);
			for(int i=0; i<num; i++) {
				CoinSet set = new CoinSet();
				set.Deserialize(stream);
				coinSets_.Add(set);
			}
			num = StreamUtil.ReadInt(stream);
			for(int i=0; i<num; i++) {
				CoinLogRecord log = new CoinLogRecord();
				log.Deserialize(stream);
				logs_.Add(log);
			}
		}

		public byte[] Write() {
			ByteArrayOutputStream bos = new ByteArrayOutputStream();
			StreamUtil.WriteInt(bos, free_.Get());
			StreamUtil.WriteInt(bos, coinSets_.Count);
			for(int i=0; i<coinSets_.Count; i++) {
				(coinSets_[i]).Serialize(bos);
			}
			StreamUtil.WriteInt(bos, logs_.Count);
			for(int i=0; i<logs_.Count; i++) {
				logs_[i].Serialize(bos);
			}
			return bos.ToByteArray();
		}

		//========================================
		// ゲームデータ: 券はシステムデータに持つので空
		//========================================
		public void NewGame(bool take) {
		}

		public void LoadGame(byte[] data) {
		}

		public byte[] WriteGame() {
			return new byte[0];
		}
	}
}
