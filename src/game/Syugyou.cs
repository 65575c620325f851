/*
 * Runs an automatic training battle between a party of residents and enemies drawn from a map
 * group's stages, then pays out experience when it ends. Setup fills parallel vectors: residents_
 * and enemies_ hold the combatants, and residentData_ and enemyData_ hold one int[DATA_END] record
 * each, read through the DATA_ indexes. Every frame Update advances animations through UpdateEnemy
 * and UpdateResident, lands hits, starts new attacks and records drops in rewards_; Draw renders
 * the same records. AddSecond fast-forwards elapsed time by replaying Update in skip mode. Once
 * IsFinish is true, Result computes experience, ResultUpdate hands it out over frames, and
 * IsResultFinish reports when it is all granted.
 */
using System;
using java.io;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.ui;
using kairo.unity.util;
using data;
using form;
using main;

namespace game
{
	/// <summary>
	/// 修行ゲーム用クラス
	/// </summary>
	public class Syugyou
	{
		/**
		 * 定数群
		 */
		public const int DATA_STATE  = 0;
		public const int DATA_FRAME  = 1;
		public const int DATA_SEB    = 2;
		public const int DATA_WAIT   = 3;
		public const int DATA_HP     = 4;
		public const int DATA_HP_MAX = 5;
		public const int DATA_POWER  = 6;
		public const int DATA_TAKARABAKO = 7;
		public const int DATA_DAMAGE_AFFINITY = 8;
		public const int DATA_LEVEL = 9;
		/// <summary>
		/// Length of every combatant record, one slot for each DATA_ index from 0 to 9.
		/// </summary>
		public const int DATA_END    = 1*10;
		
		/// <summary>
		/// Values kept in DATA_STATE. Update moves WAIT to ATTACK, and a hit moves the target from
		/// WAIT to DAMAGE or DEATH. The animation updaters return ATTACK and DAMAGE to WAIT after
		/// the last frame, and nothing in this class moves a record out of DEATH.
		/// </summary>
		public const int STATE_WAIT = 0;
		public const int STATE_ATTACK = 1;
		public const int STATE_DAMAGE = 2;
		public const int STATE_DEATH = 3;
		
		/// <summary>
		/// AddSecond runs one attack round per whole 5 seconds. For example, 12 seconds gives 2
		/// rounds, and the leftover 2 seconds start no round.
		/// </summary>
		public const int ATTACK_INTERVAL_SECOND = 5;
		/// <summary>
		/// Split among the residents in Setup: with 3 residents each gets 480 per level per
		/// training hour.
		/// </summary>
		public const int BASE_HP = 480*3;

		/**
		 * 開始に必要な祠の数
		 */
		public readonly static int[] OPEN_COST = {
			0, 800, 800, 800, 800, 800, 800, 800 };

		/// <summary>
		/// Shared by all instances and filled by the first constructor call.
		/// </summary>
		private static AppData apdat_;

		//基本情報
		public bool                                enable_;
		/// <summary>
		/// Stays null until Setup or Deserialize assigns it. Update, Draw, AddSecond and IsFinish
		/// do nothing while it is null.
		/// </summary>
		public MapGroupData                        mapgroup_;
		public java.util.Vector<Human>             residents_;
		public java.util.Vector<data.Character>    enemies_;
		public long                                second_;
		/// <summary>
		/// residentData_ is parallel to residents_ by index, and enemyData_ to enemies_. Each
		/// method pairs element i of one with element i of the other.
		/// </summary>
		public java.util.Vector<int[]>             residentData_;
		public java.util.Vector<int[]>             enemyData_;
		/// <summary>
		/// Drops won in this session. An enemy's DATA_TAKARABAKO slot holds its drop's index in
		/// this vector, or -1 when it has none.
		/// </summary>
		public java.util.Vector<Reward>            rewards_;
		/// <summary>
		/// Countdown of Update calls before another attack may start. It is set to 100 whenever
		/// Update starts one.
		/// </summary>
		public int                                 waitAttackFrame_;
		
		//修了後
		public int[] exp_;
		/// <summary>
		/// Result sizes these to the resident count. exp_ is the experience still to grant, expOld_
		/// is the total used as the easing target, expFrame_ is the easing step, expWait_ is a
		/// pause after a level-up, and lvUpFrame_ is the level-up display countdown.
		/// </summary>
		public int[] expOld_;
		public int[] expFrame_;
		public int[] expWait_;
		public int[] lvUpFrame_;

		/**
		 * コンストラクタ
		 */
		public Syugyou()
		{
			// Caches the data singleton once for all instances. mapgroup_ stays null, so the
			// battle methods return early until Setup or Deserialize runs.
			if(apdat_ == null){
				//データクラスをキャッシュ
				apdat_ = AppData.GetInstance();
			}

			rewards_ = new java.util.Vector<Reward>();
			enable_ = false;
		}

		/**
		 * 状態をリセット
		 */
		public void Reset()
		{
			// enable_ and the result arrays are left as they are. Because mapgroup_ becomes null,
			// a later Serialize writes -1 and stops before reaching the nulled vectors.
			mapgroup_ = null;
			residents_ = null;
			enemies_ = null;
			second_ = 0;
			residentData_ = null;
			enemyData_ = null;
			rewards_ = null;
			waitAttackFrame_ = 0;
		}

		/**
		 * 状態をファイルに保存
		 */
		public void Serialize(OutputStream os)
		{
			// The write order here must match Deserialize read for read: enable_, the map group id
			// (-1 when none), then the length-prefixed vectors, then waitAttackFrame_.
			StreamUtil.WriteBoolean(os, enable_);
			int mapgroupId = -1;
			if(mapgroup_ != null){
				mapgroupId = mapgroup_.id_;
			}
			StreamUtil.WriteInt(os, mapgroupId);
			
			if(mapgroupId == -1){
				//魔女の封地が未解禁
				return;
			}
			
			StreamUtil.WriteInt(os, residents_.Size());
			for(int i=0; i<residents_.Size(); i++){
				Human hu = residents_.ElementAt(i);
				// A resident is stored as its position in apdat_.humans_, and Deserialize resolves
				// it back by that position.
				StreamUtil.WriteInt(os, apdat_.humans_.IndexOf(hu));
			}
			StreamUtil.WriteInt(os, enemies_.Size());
			for(int i=0; i<enemies_.Size(); i++){
				data.Character ch = enemies_.ElementAt(i);
				StreamUtil.WriteInt(os, ch.id_);
			}
			StreamUtil.WriteLong(os, second_);
			StreamUtil.WriteInt(os, residentData_.Size());
			for(int i=0; i<residentData_.Size(); i++){
				int[] n = (int[])residentData_.ElementAt(i);
				// Each record is written after its own length, so Deserialize rebuilds arrays of
				// the saved size.
				StreamUtil.WriteInt(os, n.Length);
				for(int j=0; j<n.Length; j++){
					StreamUtil.WriteInt(os, n[j]);
				}
			}
			StreamUtil.WriteInt(os, enemyData_.Size());
			for(int i=0; i<enemyData_.Size(); i++){
				int[] n = (int[])enemyData_.ElementAt(i);
				StreamUtil.WriteInt(os, n.Length);
				for(int j=0; j<n.Length; j++){
					StreamUtil.WriteInt(os, n[j]);
				}
			}
			StreamUtil.WriteInt(os, rewards_.Size());
			for(int i=0; i<rewards_.Size(); i++){
				Reward re = rewards_.ElementAt(i);
				re.Serialize(os);
			}
			StreamUtil.WriteInt(os, waitAttackFrame_);
		}

		/**
		 * 状態をファイルから読込
		 */
		public void Deserialize(InputStream stream)
		{
			enable_ = StreamUtil.ReadBoolean(stream);
			int mapgroupId = StreamUtil.ReadInt(stream);
			// A stored -1 ends reading after enable_. The other fields keep their current values,
			// so a fresh instance keeps mapgroup_ null.
			if(mapgroupId == -1){
				//魔女の封地が未解禁
				return;
			}
			
			// The saved id is used directly as the index into apdat_.mapgroupData_.
			mapgroup_ = apdat_.mapgroupData_[mapgroupId];
			residents_ = new java.util.Vector<Human>();
			
			int count = StreamUtil.ReadInt(stream);
			for(int i=0; i<count; i++){
				int id = StreamUtil.ReadInt(stream);
				Human hu = apdat_.humans_.ElementAt(id);
				residents_.AddElement(hu);
			}
			enemies_ = new java.util.Vector<data.Character>();
			count = StreamUtil.ReadInt(stream);
			for(int i=0; i<count; i++){
				int id = StreamUtil.ReadInt(stream);
				data.Character ch = apdat_.characters_[id];
				enemies_.AddElement(ch);
			}
			second_ = StreamUtil.ReadLong(stream);
			residentData_ = new java.util.Vector<int[]>();
			count = StreamUtil.ReadInt(stream);
			for(int i=0; i<count; i++){
				int size = StreamUtil.ReadInt(stream);
				int[] n = new int[size];
				
				for(int j=0; j<size; j++){
					n[j] = StreamUtil.ReadInt(stream);
				}
				residentData_.AddElement(n);
			}
			enemyData_ = new java.util.Vector<int[]>();
			count = StreamUtil.ReadInt(stream);
			for(int i=0; i<count; i++){
				int size = StreamUtil.ReadInt(stream);
				int[] n = new int[size];
				
				for(int j=0; j<size; j++){
					n[j] = StreamUtil.ReadInt(stream);
				}
				enemyData_.AddElement(n);
			}
			rewards_ = new java.util.Vector<Reward>();
			count = StreamUtil.ReadInt(stream);
			for(int i=0; i<count; i++){
				Reward re = new Reward();
				re.Deserialize(stream);
				rewards_.AddElement(re);
			}
			waitAttackFrame_ = StreamUtil.ReadInt(stream);
		}

		/**
		 * 時間を加算
		 */
		public void AddSecond(long add)
		{
			// Only the time left before the limit drives rounds. For example, with a limit of
			// 3600, second_ at 3590 and add 100, diffSecond is 10, giving 2 rounds. When second_
			// is already at or past the limit, diffSecond is zero or negative and no round runs.
			if(mapgroup_ == null){
				return;
			}
			
			long diffSecond = add;
			if(second_+add > mapgroup_.GetSyugyouSecondLimit()){
				diffSecond = mapgroup_.GetSyugyouSecondLimit()-second_;
			}

			//修行の時間を加算
			if(diffSecond >= ATTACK_INTERVAL_SECOND){
				//経過した秒数によってダメージ更新回数が変わるようにする
				long attackCount = diffSecond/ATTACK_INTERVAL_SECOND;
				//size分処理を繰り返す
				for(int i=0; i<attackCount; i++){
					//攻撃を止める
					waitAttackFrame_ = 0;
					//死んでいる奴以外
					for(int j=0; j<residentData_.Size(); j++){
						int[] residentData = (int[])residentData_.ElementAt(j);
						if(residentData[DATA_STATE] != STATE_DEATH){
							Human hu = residents_.ElementAt(j);
							int seb = hu.GetCharacter().GetSebWait();
							residentData[DATA_STATE] = STATE_WAIT;
							residentData[DATA_FRAME] = 0;
							residentData[DATA_SEB] = seb;
						}
					}
					//死んでいる奴以外
					for(int j=0; j<enemyData_.Size(); j++){
						int[] enemyData = (int[])enemyData_.ElementAt(j);
						if(enemyData[DATA_STATE] != STATE_DEATH){
							data.Character chara = enemies_.ElementAt(j);
							int seb = chara.GetSebWait();
							enemyData[DATA_STATE] = STATE_WAIT;
							enemyData[DATA_FRAME] = 0;
							enemyData[DATA_SEB] = seb;
						}
					}
					Update(true);
					
					//もう一回
					
					//死んでいる、もしくは攻撃している奴以外
					for(int j=0; j<residentData_.Size(); j++){
						int[] residentData = (int[])residentData_.ElementAt(j);
						if(residentData[DATA_STATE]!=STATE_DEATH && residentData[DATA_STATE]!=STATE_ATTACK){
							Human hu = residents_.ElementAt(j);
							int seb = hu.GetCharacter().GetSebWait();
							residentData[DATA_STATE] = STATE_WAIT;
							residentData[DATA_FRAME] = 0;
							residentData[DATA_SEB] = seb;
						}
					}
					//死んでいる、もしくは攻撃している奴以外
					for(int j=0; j<enemyData_.Size(); j++){
						int[] enemyData = (int[])enemyData_.ElementAt(j);
						if(enemyData[DATA_STATE]!=STATE_DEATH && enemyData[DATA_STATE]!=STATE_ATTACK){
							data.Character chara = enemies_.ElementAt(j);
							int seb = chara.GetSebWait();
							enemyData[DATA_STATE] = STATE_WAIT;
							enemyData[DATA_FRAME] = 0;
							enemyData[DATA_SEB] = seb;
						}
					}
					Update(true);
				}
			}
			// second_ grows by the full add, not by diffSecond. So it can pass the limit, and
			// ClampMax caps it at long.MaxValue.
			second_ = AppData.ClampMax(second_+add, long.MaxValue);
		}

		/**
		 * セットアップを行います
		 */
		public void Setup(MapGroupData mapgroup, java.util.Vector humans)
		{
			// Collects every enemy entry from every stage of every map in the group into one pool.
			// It then draws one per resident without replacement, so enemies_ ends up the same
			// size as humans.
			mapgroup_ = mapgroup;
			rewards_ = new java.util.Vector<Reward>();
			residents_ = new java.util.Vector<Human>();
			for(int i=0; i<humans.Size(); i++){
				residents_.AddElement((Human)humans.ElementAt(i));
			}
			enemies_ = new java.util.Vector<data.Character>();
			
			//マップのエネミーを修行用エネミーに変換
			java.util.Vector<MapEnemyData> enemyList = new java.util.Vector<MapEnemyData>();//エネミーのベクター
			java.util.Vector<MapData> dataMapList = mapgroup_.GetMapList();//修行マップのデータリスト
			for(int j=0; j<dataMapList.Size(); j++){
				MapData dataMap = (MapData)dataMapList.ElementAt(j);//エリア
				java.util.Vector<MapStageData> dataStageList = dataMap.GetStageList();
				for(int k=0; k<dataStageList.Size(); k++){
					MapStageData dataStage = (MapStageData)dataStageList.ElementAt(k);//ステージ
					java.util.Vector<MapEnemyData> enemyDatas = dataStage.GetEnemyList();
					for(int i=0; i<enemyDatas.Size(); i++){
						enemyList.AddElement(enemyDatas.ElementAt(i));
					}
				}
			}

			for(int i=0; i<humans.Size(); i++){
				//エネミーを取得
				int randomIndex = AppData.Random(enemyList.Size());
				MapEnemyData enemyData = (MapEnemyData)enemyList.ElementAt(randomIndex);
				enemyList.RemoveElementAt(randomIndex);
				enemies_.AddElement(apdat_.characters_[enemyData.chara_]);
			}

			//エフェクト用のデータ、ステータス
			residentData_ = new java.util.Vector<int[]>();
			enemyData_ = new java.util.Vector<int[]>();
			for(int i=0; i<residents_.Size(); i++){
				//データ記録部分
				int[] n = new int[DATA_END];
				residentData_.AddElement(n);
				//ステータス記録部分
				Human hu = residents_.ElementAt(i);
				// Resident HP is level × syugyouHour_ × (1440 / resident count), using integer
				// division. For example, level 10, 2 hours and 3 residents gives 10 × 2 × 480 =
				// 9600.
				n[DATA_HP]     = hu.GetLevel() * mapgroup_.syugyouHour_ * (BASE_HP/residents_.Size());
				n[DATA_HP_MAX] = n[DATA_HP];
				// Attack power is the resident's level capped at syugyouLevel_ + 5, and raised to
				// 1 if lower.
				n[DATA_POWER]  = AppData.ClampMax(hu.GetLevel(), mapgroup_.syugyouLevel_+5);
				if(n[DATA_POWER] < 1){
					n[DATA_POWER] = 1;
				}
				n[DATA_TAKARABAKO] = -1;
			}
			for(int i=0; i<enemies_.Size(); i++){
				//データ記録部分
				int[] n = new int[DATA_END];
				enemyData_.AddElement(n);
				//ステータス記録部分
				n[DATA_HP]     = mapgroup_.syugyouLevel_*mapgroup_.syugyouHour_ * (960/residents_.Size()); 
				n[DATA_HP_MAX] = n[DATA_HP];
				n[DATA_POWER]  = mapgroup_.syugyouLevel_;
				n[DATA_TAKARABAKO] = -1;
				n[DATA_LEVEL] = mapgroup_.syugyouLevel_;
			}
		}

		/**
		 * 更新
		 */
		public void Update(bool skip=false)
		{
			// Animations advance before the time check, so finished battles still animate but no
			// further hits or attacks happen.
			if(mapgroup_ == null){
				return;
			}
			
			//エネミーの更新
			UpdateEnemy();
			//人間の更新
			UpdateResident();

			if(second_ >= mapgroup_.GetSyugyouSecondLimit()){
				return;
			}

			//サブフォームは攻撃エフェクトで音出す。
			bool effect = false;
			FormBase top = FormManager.GetInstance().GetTopForm();
			// Hit sounds play only when the top form has id 4 and is a SubForm of type
			// TYPE_SYUGYOU_LIST.
			if(top.GetId() == 4){
				SubForm sform = (SubForm)top;
				if(sform.type_ == SubForm.TYPE_SYUGYOU_LIST){
					effect = true;
				}
			}
			
			bool attack = true;
			bool attackMotion = false;
					
			//エネミー側
			for(int i=0; i<enemyData_.Size(); i++){
				int[] enemyData = (int[])enemyData_.ElementAt(i);
				data.Character enemyChar = enemies_.ElementAt(i);
				if(enemyData[DATA_STATE] == STATE_ATTACK){
					//ダメージを与える
					Seb seb = apdat_.resBody_.seb[enemyData[DATA_SEB]];
					int hitMotion = -1;
					// The hit frame is the first animation frame whose slot-5 sprite has an entry
					// other than -1 at index 1. If no frame matches, hitMotion stays -1 and the
					// hit lands only in skip mode.
					for(int j=0; j<seb.GetMaxFrame(); j++){
						int[] sprite = seb.GetSprite(j, 5);
						if(sprite[1] != -1){
							hitMotion = j;
							break;
						}
					}
					bool hit = hitMotion == enemyData[DATA_FRAME];
					if(skip){
						hit = true;
					}
					if(hit){
						//攻撃対象はランダムに
						int randomIndex = AppData.Random(residentData_.Size());
						for(int j=0; j<residentData_.Size(); j++){
							int index = (j+randomIndex)%residentData_.Size();
							int[] residentData = (int[])residentData_.ElementAt(index);
							int resState = residentData[DATA_STATE];
							if(resState == STATE_WAIT){
								Human residentChar = residents_.ElementAt(index);
								residentData[DATA_FRAME] = 0;
								residentData[DATA_SEB]   = residentChar.GetCharacter().GetSebDamage();
								residentData[DATA_STATE] = STATE_DAMAGE;
								
								int affinity = apdat_.GetElementAffinity(enemyChar.element_,  residentChar.GetElement());
								// Damage is power + 1 by default, power + 2 when affinity is 0,
								// and power when affinity is 1. For example, power 8 gives 10, 8
								// or 9. The affinity is stored so Draw can pick the damage effect.
								int damage = enemyData[DATA_POWER] + 1;
								if(affinity == 0){
									damage = enemyData[DATA_POWER] + 2;
								}else if(affinity == 1){
									damage = enemyData[DATA_POWER];
								}
								residentData[DATA_HP]    -= damage;
								residentData[DATA_DAMAGE_AFFINITY] = affinity;
								if(residentData[DATA_HP] <= 0){
									residentData[DATA_SEB] = residentChar.GetCharacter().GetSebKnockBack();
									residentData[DATA_STATE] = STATE_DEATH;
								}
								
								if(effect){
									apdat_.PlaySe(8);
								}
								// Marks that an enemy hit landed this call, so skip mode does not
								// also force a resident hit.
								attackMotion = true;
								break;
							}
						}
					}
					attack = false;
					break;
				}else if(enemyData[DATA_STATE] == STATE_DAMAGE){
					//攻撃中なので他の攻撃手段を持たない
					attack = false;
					break;
				}
			}
			//人側
			for(int i=0; i<residentData_.Size(); i++){
				int[] residentData = (int[])residentData_.ElementAt(i);
				Human residentChar = residents_.ElementAt(i);
				if(residentData[DATA_STATE] == STATE_ATTACK){
					//ダメージを与える
					Seb seb = apdat_.resBody_.seb[residentData[DATA_SEB]];
					int hitMotion = -1;
					for(int j=0; j<seb.GetMaxFrame(); j++){
						int[] sprite = seb.GetSprite(j, 5);
						if(sprite[1] != -1){
							hitMotion = j;
							break;
						}
					}
					bool hit = hitMotion == residentData[DATA_FRAME];
					// In skip mode a resident's hit is forced only when no enemy hit landed in
					// this call.
					if(skip && !attackMotion){
						hit = true;
					}
					if(hit){
						//攻撃対象はランダムに
						int randomIndex = AppData.Random(enemyData_.Size());
						for(int j=0; j<enemyData_.Size(); j++){
							int index = (j+randomIndex)%enemyData_.Size();
							int[] enemyData = (int[])enemyData_.ElementAt(index);
							int resState = enemyData[DATA_STATE];
							if(resState == STATE_WAIT){
								data.Character enemyChar = enemies_.ElementAt(index);
								enemyData[DATA_FRAME] = 0;
								enemyData[DATA_SEB]   = enemyChar.GetSebDamage();
								enemyData[DATA_STATE] = STATE_DAMAGE;

								int affinity = apdat_.GetElementAffinity(residentChar.GetElement(),  enemyChar.element_);
								int damage = residentData[DATA_POWER] + 1;
								if(affinity == 0){
									damage = residentData[DATA_POWER] + 2;
								}else if(affinity == 1){
									damage = residentData[DATA_POWER];
								}
								enemyData[DATA_HP]    -= damage;
								enemyData[DATA_DAMAGE_AFFINITY] = affinity;
								//体力が尽きた場合
								if(enemyData[DATA_HP] <= 0){
									enemyData[DATA_SEB] = enemyChar.GetSebKnockBack();
									enemyData[DATA_STATE] = STATE_DEATH;
									
									//宝箱を取得
									int itemLevel = -1;
									// The drop is picked from four bands of rand: below 25, below
									// 50, below 75, and the rest. Each band uses a different
									// AppData picker. When the picker returns null,
									// DATA_TAKARABAKO stays -1 and no reward is added.
									int rand = main.AppData.Random(100);
									if(rand < 25){
										StageItemData dataItem = apdat_.GetRandomRareItemSkill(
											AppData.ITEM_KEISUU, AppData.ITEM_STAR, itemLevel);
										if(dataItem != null){
											enemyData[DATA_TAKARABAKO] = rewards_.Size();
											Reward reward = new Reward(
												6, -1, -1, -1, -1, dataItem.id_);
											rewards_.AddElement(reward);
										}
									}else if(rand < 50){
										StageItemData dataItem = apdat_.GetRandomRareItemNouryoku(
											AppData.ITEM_KEISUU, AppData.ITEM_STAR, itemLevel);
										if(dataItem != null){
											enemyData[DATA_TAKARABAKO] = rewards_.Size();
											Reward reward = new Reward(
												6, -1, -1, -1, -1, dataItem.id_);
											rewards_.AddElement(reward);
										}
									}else if(rand < 75){
										if(itemLevel != -1){
											itemLevel = AppData.Clamp(itemLevel*2 + AppData.Random4battle(2)*-1, 1, 10);
										}
										data.Character dataChar = apdat_.GetRandomRareCharacter(
											AppData.CHARA_KEISUU, AppData.CHARA_STAR, itemLevel);
										if(dataChar != null){
											enemyData[DATA_TAKARABAKO] = rewards_.Size();
											Reward reward = new Reward(
												5, -1, -1, -1, -1, dataChar.id_);
											rewards_.AddElement(reward);
										}
									}else{
										// Only this band uses the map group's syugyouItemLevel_.
										// The other bands pass -1.
										itemLevel = mapgroup_.syugyouItemLevel_;
										StageItemData dataItem = apdat_.GetRandomNormalItem2(itemLevel);
										if(dataItem != null){
											enemyData[DATA_TAKARABAKO] = rewards_.Size();
											Reward reward = new Reward(
												7, -1, -1, -1, -1, dataItem.id_);
											rewards_.AddElement(reward);
										}
									}
								}
								if(effect){
									apdat_.PlaySe(8);
								}
								break;
							}
						}
					}
					attack = false;
					break;
				}else if(residentData[DATA_STATE] == STATE_DAMAGE){
					//攻撃中なので他の攻撃手段を持たない
					attack = false;
					break;
				}
			}
			
			// A new attack starts only when nobody is attacking or recoiling and the countdown has
			// reached 0. The countdown is reset to 100 even if no combatant turns out to be
			// waiting.
			if(waitAttackFrame_ > 0){
				waitAttackFrame_--;
			}

			if(attack && waitAttackFrame_ == 0){
				//攻撃開始
				waitAttackFrame_ = 100;
				//攻撃側はランダムに
				java.util.Vector<int[]> check;
				// The side is picked by AppData.Random(2), where 0 means enemies. Within that
				// side, a cyclic scan from a random index picks the first waiting combatant. Its
				// animation becomes the one for the first attack motion, taken from row 0, column
				// 1 of GetAttackMotionArray(false).
				int randomType = AppData.Random(2);
				if(randomType == 0){
					check = enemyData_;
				}else{
					check = residentData_;
				}
				int randomIndex = AppData.Random(check.Size());
				for(int j=0; j<check.Size(); j++){
					int index = (j+randomIndex)%check.Size();
					int[] data = (int[])check.ElementAt(index);
					if(data[DATA_STATE] != STATE_WAIT){
						continue;
					}
					data[DATA_STATE] = STATE_ATTACK;
					if(randomType == 0){
						global::data.Character attackChar = (global::data.Character)enemies_.ElementAt(index);
						int[][] attackMotions = attackChar.GetAttackMotionArray(false);
						int motion = attackMotions[0][1];
						int seb = apdat_.attackMotionData_[motion].seb_;
						data[DATA_FRAME] = 0;
						data[DATA_SEB]   = seb;
					}else{
						Human attackChar = residents_.ElementAt(index);
						int[][] attackMotions = attackChar.GetCharacter().GetAttackMotionArray(false);
						int motion = attackMotions[0][1];
						int seb = apdat_.attackMotionData_[motion].seb_;
						data[DATA_FRAME] = 0;
						data[DATA_SEB]   = seb;
					}
					break;
				}
			}
		}
		
		/**
		 * エネミーの更新をします
		 */
		public void UpdateEnemy()
		{
			// A waiting enemy loops its wait animation using the frame modulo its length. Attack
			// and damage animations play once and then return to WAIT at frame 0. A dead enemy
			// holds frame 0 while DATA_WAIT counts up to the length of resGame_ animation 109,
			// which Draw uses as the death-effect frame.
			for(int i=0; i<enemyData_.Size(); i++){
				int[] enemyData = (int[])enemyData_.ElementAt(i);
				data.Character enemyChar = enemies_.ElementAt(i);
				if(enemyData[DATA_STATE] == STATE_WAIT){
					int seb = enemyChar.GetSebWait();
					enemyData[DATA_FRAME] = (enemyData[DATA_FRAME]+1)%apdat_.resBody_.seb[seb].GetMaxFrame();
					enemyData[DATA_SEB] = seb;
				}else if(enemyData[DATA_STATE] == STATE_ATTACK){
					int[][] attackMotions = enemyChar.GetAttackMotionArray(false);
					int motion = attackMotions[0][1];
					int seb = apdat_.attackMotionData_[motion].seb_;
					enemyData[DATA_FRAME]++;
					enemyData[DATA_SEB] = seb;
					if(enemyData[DATA_FRAME] >= apdat_.resBody_.seb[seb].GetMaxFrame()){
						enemyData[DATA_STATE] = STATE_WAIT;
						enemyData[DATA_SEB] = enemyChar.GetSebWait();
						enemyData[DATA_FRAME] = 0;
					}
				}else if(enemyData[DATA_STATE] == STATE_DAMAGE){
					int seb = enemyChar.GetSebDamage();
					enemyData[DATA_FRAME]++;
					enemyData[DATA_SEB] = seb;
					if(enemyData[DATA_FRAME] >= apdat_.resBody_.seb[seb].GetMaxFrame()){
						enemyData[DATA_STATE] = STATE_WAIT;
						enemyData[DATA_SEB] = enemyChar.GetSebWait();
						enemyData[DATA_FRAME] = 0;
					}
				}else if(enemyData[DATA_STATE] == STATE_DEATH){
					int seb = enemyChar.GetSebKnockBack();
					enemyData[DATA_FRAME] = 0;
					enemyData[DATA_SEB] = seb;
					enemyData[DATA_WAIT] = AppData.ClampMax(enemyData[DATA_WAIT]+1, apdat_.resGame_.seb[109].GetMaxFrame());
				}
			}
		}
		/**
		 * 住民の更新
		 */
		public void UpdateResident()
		{
			// Same state handling as UpdateEnemy, but each resident's animations come from
			// GetCharacter().
			for(int i=0; i<residentData_.Size(); i++){
				int[] residentData = (int[])residentData_.ElementAt(i);
				Human residentChar = residents_.ElementAt(i);
				if(residentData[DATA_STATE] == STATE_WAIT){
					int seb = residentChar.GetCharacter().GetSebWait();
					residentData[DATA_FRAME] = (residentData[DATA_FRAME]+1)%apdat_.resBody_.seb[seb].GetMaxFrame();
					residentData[DATA_SEB] = seb;
				}else if(residentData[DATA_STATE] == STATE_ATTACK){
					int[][] attackMotions = residentChar.GetCharacter().GetAttackMotionArray(false);
					int motion = attackMotions[0][1];
					int seb = apdat_.attackMotionData_[motion].seb_;
					residentData[DATA_FRAME]++;
					residentData[DATA_SEB] = seb;
					if(residentData[DATA_FRAME] >= apdat_.resBody_.seb[seb].GetMaxFrame()){
						residentData[DATA_STATE] = STATE_WAIT;
						residentData[DATA_SEB] = residentChar.GetCharacter().GetSebWait();
						residentData[DATA_FRAME] = 0;
					}
				}else if(residentData[DATA_STATE] == STATE_DAMAGE){
					int seb = residentChar.GetCharacter().GetSebDamage();
					residentData[DATA_FRAME]++;
					residentData[DATA_SEB] = seb;
					if(residentData[DATA_FRAME] >= apdat_.resBody_.seb[seb].GetMaxFrame()){
						residentData[DATA_STATE] = STATE_WAIT;
						residentData[DATA_SEB] = residentChar.GetCharacter().GetSebWait();
						residentData[DATA_FRAME] = 0;
					}
				}else if(residentData[DATA_STATE] == STATE_DEATH){
					int seb = residentChar.GetCharacter().GetSebKnockBack();
					residentData[DATA_FRAME] = 0;
					residentData[DATA_SEB] = seb;
					residentData[DATA_WAIT] = AppData.ClampMax(residentData[DATA_WAIT]+1, apdat_.resGame_.seb[109].GetMaxFrame());
				}
			}
		}
		
		/**
		 * 描画処理
		 */
		public void Draw(Graphics g, int left, int top, int w, int h, bool result=false)
		{
			// The inner rectangle is clipped for the backdrop animation, and PopClip undoes that
			// clip before the combatants are drawn.
			if(mapgroup_ == null){
				return;
			}
			
			if(!result){
				g.SetColor(9, 46, 122);
			}else{
				g.SetColor(255, 209, 25);
			}
			g.FillRect(left, top, w, h);
			g.ClipRect(left+1, top+1, w-2, h-3, true);
			apdat_.resCom_.seb[94].DrawFrame(g, left, top, apdat_.resCom_.img, 0, -1);
			g.PopClip();
			
			// Enemies are placed right of centre at x = left + w/2 + 16 + i × 32, and residents
			// left of centre at x = left + w/2 − 16 − i × 32. For example, with left 0 and w 200,
			// enemies sit at 116, 148 and so on, and residents at 84, 52 and so on. Higher indexes
			// are drawn first, so lower ones paint over them.
			int y = top+h-6;
			//敵
			for(int i=enemies_.Size()-1; i>=0; i--){
				data.Character enemyChar = enemies_.ElementAt(i);
				int[] enemyData = (int[])enemyData_.ElementAt(i);
				int x = left+w/2+16+i*32;
				enemyChar.Draw(g, x, y, 0, enemyData[DATA_SEB]+1, enemyData[DATA_FRAME]);
				enemyChar.Draw(g, x, y, 0, enemyData[DATA_SEB]+1, enemyData[DATA_FRAME], 100, true, true);

				apdat_.DrawBattleHPGauge(g, x, y,  enemyData[DATA_HP],  enemyData[DATA_HP_MAX], enemyChar.element_, 0);
				
				if(enemyData[DATA_TAKARABAKO] != -1){
					apdat_.DrawIconReward(g, x-3, y-13, 1);
				}
				
				//死亡エフェクト
				if(enemyData[DATA_STATE] == STATE_DEATH){
					if(enemyData[DATA_FRAME] < apdat_.resGame_.seb[109].GetMaxFrame()){
						apdat_.resGame_.seb[109].DrawFrame(g,  x,  y-16,  apdat_.resGame_.img, enemyData[DATA_WAIT], -1);
					}
				}
				//ダメージエフェクト
				if(enemyData[DATA_STATE] == STATE_DAMAGE){
					// Affinity 0 shows resGame_ effect 106, and any other affinity shows 104. The
					// effect plays while the damage frame is within its length.
					if(enemyData[DATA_DAMAGE_AFFINITY] == 0){
						if(enemyData[DATA_FRAME] < apdat_.resGame_.seb[106].GetMaxFrame()){
							apdat_.resGame_.seb[106].DrawFrame(g,  x,  y-16,  apdat_.resGame_.img, enemyData[DATA_FRAME], -1);
						}
					}else{
						if(enemyData[DATA_FRAME] < apdat_.resGame_.seb[104].GetMaxFrame()){
							apdat_.resGame_.seb[104].DrawFrame(g,  x,  y-16,  apdat_.resGame_.img, enemyData[DATA_FRAME], -1);
						}
					}
				}
			}
			//住民
			for(int i=residents_.Size()-1; i>=0; i--){
				Human residentChar = residents_.ElementAt(i);
				int[] residentData = (int[])residentData_.ElementAt(i);
				int x = left+w/2-i*32-16;
				residentChar.GetCharacter().Draw(g, x, y, 0, residentData[DATA_SEB], residentData[DATA_FRAME]);
				apdat_.DrawBattleHPGauge(g, x, y,  residentData[DATA_HP],  residentData[DATA_HP_MAX], residentChar.GetElement(), 0);
				
				//死亡エフェクト
				if(residentData[DATA_STATE] == STATE_DEATH){
					if(residentData[DATA_FRAME] < apdat_.resGame_.seb[109].GetMaxFrame()){
						apdat_.resGame_.seb[109].DrawFrame(g,  x,  y-16,  apdat_.resGame_.img, residentData[DATA_WAIT], -1);
					}
				}
				//ダメージエフェクト
				if(residentData[DATA_STATE] == STATE_DAMAGE){
					if(residentData[DATA_DAMAGE_AFFINITY] == 0){
						if(residentData[DATA_FRAME] < apdat_.resGame_.seb[106].GetMaxFrame()){
							apdat_.resGame_.seb[106].DrawFrame(g,  x,  y-16,  apdat_.resGame_.img, residentData[DATA_FRAME], -1);
						}
					}else{
						if(residentData[DATA_FRAME] < apdat_.resGame_.seb[104].GetMaxFrame()){
							apdat_.resGame_.seb[104].DrawFrame(g,  x,  y-16,  apdat_.resGame_.img, residentData[DATA_FRAME], -1);
						}
					}
				}
			}
			
			//時間
			if(second_ < mapgroup_.GetSyugyouSecondLimit()){
				long restSecond = mapgroup_.GetSyugyouSecondLimit() - second_; 
				int imgX = apdat_.DrawTimeImage(g, restSecond, left+w-1, top+3, 4, 39);
				apdat_.resCom_.seb[29].DrawFrame(g, imgX-16, top+1, apdat_.resCom_.img, 0, -1);
			}
		}
		
		/**
		 * リザルトを開始します
		 */
		public void Result()
		{
			// Setting second_ to the limit makes Update stop attacking and IsFinish return true.
			second_ = mapgroup_.GetSyugyouSecondLimit();

			int expMax = 0;
			//エネミーの体力の残量によってレベルアップ用の経験値を取得する
			for(int i=0; i<enemyData_.Size(); i++){
				int[] enemyData = (int[])enemyData_.ElementAt(i);
				data.Character enemyChar = enemies_.ElementAt(i);
				if(enemyData[DATA_STATE] == STATE_DEATH){
					int rate = 100;
					//達成率100%
					expMax += enemyChar.GetGouseiExp(mapgroup_.syugyouGouseiLevel_) * rate / 100;
				}else{
					int rate = (enemyData[DATA_HP_MAX]-enemyData[DATA_HP])*100/enemyData[DATA_HP_MAX];
					if(rate < 20){
						rate = 20;
					}
					expMax += enemyChar.GetGouseiExp(mapgroup_.syugyouGouseiLevel_) * rate / 100;
				}
			}
			
			// These arrays must exist before ResultUpdate or IsResultFinish run with residents
			// set, since both read exp_.
			exp_      = new int[residents_.Size()];
			expOld_   = new int[residents_.Size()];
			expFrame_ = new int[residents_.Size()];
			expWait_  = new int[residents_.Size()];
			lvUpFrame_ = new int[residents_.Size()];
			
			//住民のダメージに応じて経験値の変動幅を出す
			for(int i=0; i<residentData_.Size(); i++){
				int[] residentData = (int[])residentData_.ElementAt(i);
				// A surviving resident receives expMax, and a dead one receives half of it,
				// rounded down.
				if(residentData[DATA_STATE] != STATE_DEATH){
					exp_[i]    = expMax;
					expOld_[i] = expMax;
				}else{
					exp_[i]    = expMax/2;
					expOld_[i] = expMax/2;
				}
			}
		}
		
		/**
		 * リザルト中の経験値等を更新
		 */
		public void ResultUpdate()
		{
			// Each call gives each resident the gap between two consecutive Graph.Easing values
			// over 60 steps toward expOld_. The same amount is taken from exp_ (floored at 0) and
			// passed to AddExp. A level change pauses that resident for 20 calls and shows the
			// level-up for 20.
			if(residents_ == null){
				return;
			}
			
			for(int i=0; i<exp_.Length; i++){
				//レベルアップ表示用のフレームを減らす
				if(lvUpFrame_[i] > 0){
					lvUpFrame_[i]--;
				}
				//次の経験値を減らすまでのウェイト中ではない
				if(expWait_[i] > 0){
					expWait_[i]--;
				}else{
					//経験値が0以下なら何もしない
					if(expOld_[i] <= 0){
						continue;
					}
					// The modulo wraps the counter to 0 before it could overflow.
					expFrame_[i] = (expFrame_[i]+1)%int.MaxValue;

					Human hu = residents_.ElementAt(i);
					int cl = Graph.Easing(0, expOld_[i], 60, expFrame_[i]-1, 0);
					int cl2 = Graph.Easing(0, expOld_[i], 60, expFrame_[i], 0);
					int diff = cl2-cl;

					if(diff <= 0){
						continue;
					}
					exp_[i] = AppData.ClampMin(exp_[i]-diff, 0);
					
					int oldLevel = hu.GetLevel();
					//経験値を増やしてレベル上げ
					hu.AddExp(diff);
					int newLevel = hu.GetLevel();
					if(oldLevel != newLevel){
						expWait_[i] = 20;
						lvUpFrame_[i] = 20;
					}
				}
			}
		}
		
		/**
		 * リザルトがフィニッシュしたか
		 */
		public bool IsResultFinish()
		{
			// Done when nothing is set up, or when every resident's remaining exp_ is 0 or below.
			if(residents_ == null){
				return true;
			}

			for(int i=0; i<exp_.Length; i++){
				if(exp_[i] > 0){
					return false;
				}
			}
			return true;
		}
		
		/**
		 * 修行が終わったか判定します
		 */
		public bool IsFinish()
		{
			if(mapgroup_ == null){
				return false;
			}
			
			// The battle ends at the time limit, or when every enemy or every resident is dead.
			// Despite its name, alive stays true only if all records checked are dead, so an empty
			// vector also counts as everyone dead.
			if(second_ >= mapgroup_.GetSyugyouSecondLimit()){
				return true;
			}

			//敵が全員死んでいる
			bool alive = true;
			for(int i=0; i<enemyData_.Size(); i++){
				int[] data = (int[])enemyData_.ElementAt(i);
				if(data[DATA_STATE] != STATE_DEATH){
					alive = false;
					break;
				}
			}
			if(alive){
				return true;
			}
			//味方が全員死んでいる
			alive = true;
			for(int i=0; i<residentData_.Size(); i++){
				int[] data = (int[])residentData_.ElementAt(i);
				if(data[DATA_STATE] != STATE_DEATH){
					alive = false;
					break;
				}
			}
			if(alive){
				return true;
			}
			return false;
		}
		
		/**
		 * 開始に必要なコストを返します
		 */
		public int GetOpenCost()
		{
			// The cost depends on this instance's position in apdat_.syugyouList_. Position 0
			// costs 0 and positions 1 to 7 cost 800.
			int index = apdat_.syugyouList_.IndexOf(this);
			return OPEN_COST[index];
		}
	}
}
