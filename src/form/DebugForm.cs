/*
 * A debug menu form spread over PAGE_MAX pages. It edits the shared AppData save state, MyConfig
 * switches and character layout data, and it opens preview sub forms. Each frame Update calls
 * GetText to learn the row count of the current page, moves the cursor select_, and runs the
 * action of the row whose index matches the i++ counter. Draw calls GetText again to render up to
 * 15 rows from scrollValue_, then draws a page-specific preview. The branch order in each Update
 * page must match the row order of that page in GetText, or keys act on the wrong row.
 */
using kairo.unity;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.util;
using kairo.unity.ui;
using kairo.unity.surface;

using game;
using main;
using surface;
using cfg;

namespace form
{
	//--------------------------------------------------------------------
	public class  DebugForm : MyFormBase
	{
		/// <summary>
		/// Page count. It is the modulus of every page wrap, so GetText has to return exactly this
		/// many row tables; ChangePage((page_+1+PAGE_MAX) % PAGE_MAX) on page 5 gives (5+1+6)%6 =
		/// 0.
		/// </summary>
		public const int PAGE_MAX = 6;
		/// <summary>
		/// Feedback line shown at the bottom of the screen while wait_ is positive. Each action
		/// sets it together with wait_ = 20.
		/// </summary>
		public string text_ = "";
		AppData		apdat_;
		Canvas		canvas_;
		FormManager	formMan_;

		/// <summary>
		/// Index into the rows of the current page. It wraps in both directions and ChangePage
		/// resets it to 0.
		/// </summary>
		int	select_;	//!< 選択位置
		int	resource_;
		/// <summary>
		/// Current page, 0 to PAGE_MAX-1. It selects both the Update branch and the GetText table,
		/// so it must only change through ChangePage or stay in that range.
		/// </summary>
		public int page_;	// ページ
		/// <summary>
		/// Grows by one per Update and drives the animation frames in DrawCharaSeb and
		/// DrawCharaSeb2.
		/// </summary>
		int	frame_;			//<! 演出用フレームカウンタ
		int	chara_;
		bool	alphaEnable_;

		int[]	charaList_;
		int[]	charaList2_;
		int[]	bodyList_;

		/// <summary>
		/// Countdown for showing text_. Draw decrements it once per call, so 20 shows the text for
		/// 20 draws.
		/// </summary>
		public int	wait_;
		/// <summary>
		/// Index of the first visible row. Update keeps select_ inside the 15-row window that
		/// starts here.
		/// </summary>
		int 	scrollValue_;	// スクロール量
		/// <summary>
		/// Characters whose talk_ is -1, sorted by sort_ in Init. Pages 1 and 4 browse it through
		/// chara_.
		/// </summary>
		java.util.Vector	ary1_;
		public int	place_;
		public int	vehicle_;
		public int	crop_;

		/// <summary>
		/// Atlas shown on page 5. It wraps over ImageAtlasManager.GetAtlasCount().
		/// </summary>
		int	atlasIndex_;
		int	bgm_;
		int	se_;

		int		residentWalkSpeed_,	enemyWalkSpeed_;
		int		talk_;
		int		eventMsg_;
		int		news_;
		/// <summary>
		/// Registers the form under FormId.DEBUG through the base constructor; the real setup
		/// happens in Init.
		/// </summary>
		public DebugForm() : base(FormId.DEBUG)
		{
		}
		public static string[]	HP_TEXT	= new string[]	{
			"不显示",
			"时常显示",
			"受到伤害时"
		};

		// 初期化
		public override	bool Init()
		{
			base.Init();
			apdat_		= AppData.GetInstance();
			canvas_		= Canvas.GetInstance();
			formMan_	= FormManager.GetInstance();

			// ソフトキーを取る
			canvas_.DecideKeyState();
			// Only the first and fourth soft labels are set. The IsPushSoftLabel(3) check at the
			// end of Update closes the form.
			SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3], null, null);

			chara_ = 0;

			// Insertion sort into ary1_. Each character goes in front of the first element with a
			// larger sort_, otherwise at the end. Ties keep the order of apdat_.characters_; for
			// example sorts 2, 1, 1 are stored as the first 1, the second 1, then 2.
			ary1_ = new java.util.Vector();
			for(int i=0; i<apdat_.characters_.Length; i++) {
				if(apdat_.characters_[i]   == null) continue;
				if(apdat_.characters_[i].talk_ != -1) continue;
				bool f = false;
				for(int j=0;j<ary1_.Size();j++) {
					data.Character ch = (data.Character)ary1_.ElementAt(j);
					if(apdat_.characters_[i].sort_ < ch.sort_) {
						ary1_.InsertElementAt(apdat_.characters_[i], j);
						f = true;
						break;
					}
				}
				if(!f) ary1_.AddElement(apdat_.characters_[i]);
			}
			return	true;
		}

		// 更新
		public override	bool Update()
		{
			base.Update();
			// Row count of the current page, used as the wrap modulus. GetText builds every page
			// each time, and pages 1 and 4 read ary1_ at chara_, so this call depends on ary1_
			// holding that index even while page 0 is shown.
			int max = GetText()[this.page_].Length;
			int i = 0;	// カーソル位置

			// The modulus keeps the counter from overflowing. At int.MaxValue-1 the next value is
			// int.MaxValue % int.MaxValue = 0.
			this.frame_ = (this.frame_+1) % int.MaxValue;

			//	メインページ
			if(page_ == 0) {
				// Key 131072 steps the cursor back and key 524288 steps it forward, with
				// wraparound. Adding max before % keeps the result non-negative; on page 0 with 31
				// rows, 0 goes back to (0-1+31)%31 = 30.
				if(canvas_.CheckKeyRepeat(131072))    this.select_ = ((this.select_-1)+max) % max;
				if(canvas_.CheckKeyRepeat(524288))  this.select_ = ((this.select_+1)+max) % max;
				// Keeps the cursor inside the 15-row window. When select_ reaches 15 with
				// scrollValue_ 0, the window moves to start at 1; jumping to row 30 moves it to
				// 16.
				if(select_ >= scrollValue_+15)  scrollValue_ = select_-14;
				if(select_  < scrollValue_) scrollValue_ = select_;

				// i counts rows in the same order as GetText. Each block compares it before
				// incrementing, so block n runs only when select_ == n.
				if(this.select_ == i++) {
					// Row 0 of every page changes page with keys 65536 and 262144. On page 0 the
					// back key goes to (0-1+6)%6 = 5.
					if(canvas_.CheckKeyRepeat(65536))	ChangePage((this.page_-1+PAGE_MAX) % PAGE_MAX);
					if(canvas_.CheckKeyRepeat(262144))	ChangePage((this.page_+1+PAGE_MAX) % PAGE_MAX);
				}
				if(this.select_ == i++) {
					// Keys 65536 and 262144 subtract or add a fixed amount per repeat; here 10000
					// money, then 100 medals, 100 research points and 10 stamina on the next rows.
					if(canvas_.CheckKeyRepeat(65536))	apdat_.SubMoney(10000L);
					if(canvas_.CheckKeyRepeat(262144))	apdat_.AddMoney(10000L);
				}
				if(this.select_ == i++) {
					if(canvas_.CheckKeyRepeat(65536))	apdat_.SubMedal(100);
					if(canvas_.CheckKeyRepeat(262144))	apdat_.AddMedal(100, 0);
				}
				if(this.select_ == i++) {
					if(canvas_.CheckKeyRepeat(65536))	apdat_.SubResearchPoint(100);
					if(canvas_.CheckKeyRepeat(262144))	apdat_.AddResearchPoint(100);
				}
				if(this.select_ == i++) {
					if(canvas_.CheckKeyRepeat(65536)) {
						// Writes the rank plus or minus one, clamped to 1 through
						// GetMaxHonbuLevel(), into save slot 15. Then it adds a full
						// GetStaminaMax() of stamina and zeroes slot 18.
						apdat_.save_.ints[15] = (SecureInt)AppData.Clamp(apdat_.GetRank()-1, 1, apdat_.GetMaxHonbuLevel());
						apdat_.AddStamina(apdat_.GetStaminaMax());
						apdat_.save_.ints[18] = (SecureInt)0;
					}
					if(canvas_.CheckKeyRepeat(262144)) {
						apdat_.save_.ints[15] = (SecureInt)AppData.Clamp(apdat_.GetRank()+1, 1, apdat_.GetMaxHonbuLevel());
						apdat_.AddStamina(apdat_.GetStaminaMax());
						apdat_.save_.ints[18] = (SecureInt)0;
					}
				}
				if(this.select_ == i++) {
					if(canvas_.CheckKeyRepeat(65536))	apdat_.SubStamina(10);
					if(canvas_.CheckKeyRepeat(262144))	apdat_.AddStamina(10);
				}
				// Pulse rather than repeat, so holding the confirm key runs this once. Step 5 is
				// paired with COMBO_MAX[5] so the step and the count agree.
				if(this.select_ == i++ && canvas_.CheckKeyPulse(1048576)) {
					apdat_.save_.ints[SaveDataManager.BATTLE_COMBO_STEP] = (SecureInt)5;
					apdat_.save_.ints[SaveDataManager.BATTLE_COMBO_NUM] = (SecureInt)StageMap.COMBO_MAX[5];
					this.text_ = "连击槽MAX";
					wait_	   = 20;
				}
				if(this.select_ == i++ && canvas_.CheckKeyRepeat(1048576)) {
					// Uses repeat, so holding confirm can push more than one time dialog.
					SubForm sub = new SubForm((int)SubForm.Form.TIME);
					this.Push(sub);
				}
				if(this.select_ == i++ && canvas_.CheckKeyPulse(1048576)) {
					// First pass adds 9 stock to each stage item of type 1, 2, 3 or 5. Null slots
					// are skipped.
					for(int idx=0; idx<apdat_.stageItemData_.Length; idx++) {
						if(apdat_.stageItemData_[idx] == null) continue;
						if(apdat_.stageItemData_[idx].type_ != 1 &&
						   apdat_.stageItemData_[idx].type_ != 2 &&
						   apdat_.stageItemData_[idx].type_ != 3 &&
						   apdat_.stageItemData_[idx].type_ != 5
						   ) continue;
						apdat_.stageItemData_[idx].AddStock(9);
					}
					// Second pass queues a Takarabako with 7200 for type 2 and type 3 items, but
					// only when the linked skill data or nouryoku data reports IsRare().
					for(int idx=0; idx<apdat_.stageItemData_.Length; idx++) {
						if(apdat_.stageItemData_[idx] == null) continue;
						if(apdat_.stageItemData_[idx].type_ != 2 &&
						   apdat_.stageItemData_[idx].type_ != 3) continue;
						if(apdat_.stageItemData_[idx].type_ == 3) {
							data.NouryokuData nd = apdat_.nouryokuData_[apdat_.stageItemData_[idx].nouryoku_];
							if(!nd.IsRare()) continue;
						}
						if(apdat_.stageItemData_[idx].type_ == 2) {
							data.AttackMotionData amd = apdat_.attackMotionData_[apdat_.stageItemData_[idx].skill_];
							if(!amd.IsRare()) continue;
						}
						Takarabako tb = new Takarabako(apdat_.stageItemData_[idx], 7200L);
						apdat_.takarabako_.AddElement(tb);
					}
					// Third pass queues a Takarabako for each non-null character that is not rare.
					for(int idx=0; idx<apdat_.characters_.Length; idx++) {
						if(apdat_.characters_[idx] == null) continue;
						if (apdat_.characters_[idx].IsRare()) continue;
						Takarabako tb = new Takarabako(apdat_.characters_[idx], 7200L);
						apdat_.takarabako_.AddElement(tb);
					}
					this.text_ = "道具ALL";
					wait_	   = 20;
				}
				if(this.select_ == i++ && canvas_.CheckKeyPulse(1048576)) {
					// Only maps still in state 0 change. Each one goes to state 2 and gets all
					// three clear flags set, so maps already in another state keep their flags.
					for(int idx=0; idx<apdat_.mapData_.Length; idx++) {
						if(apdat_.mapData_[idx] == null) continue;
						if(apdat_.mapData_[idx].state_ != 0) continue;
						apdat_.mapData_[idx].ChangeState(2);
						apdat_.mapData_[idx].clear_		  = true;
						apdat_.mapData_[idx].clearHard_		  = true;
						apdat_.mapData_[idx].clearVeryHard_		  = true;
					}
					this.text_ = "地图ALL";
					wait_	   = 20;
				}
				if(this.select_ == i++ && canvas_.CheckKeyPulse(1048576)) {
					// Characters that fail Check(4) are left alone; the rest go to state 1.
					for(int idx=0; idx<apdat_.characters_.Length; idx++) {
						if(apdat_.characters_[idx] == null) continue;
						if(!apdat_.characters_[idx].Check(4)) continue;
						apdat_.characters_[idx].ChangeState(1);
					}
					this.text_ = "居民ALL";
					wait_	   = 20;
				}
				if(this.select_ == i++ && canvas_.CheckKeyPulse(1048576)) {
					// Sets every eventNum_ entry to 1, then runs a fixed list of events with null
					// arguments. The next row does only the first step.
					for(int idx=0; idx<apdat_.eventNum_.Length; idx++) apdat_.eventNum_[idx] = 1;
					apdat_.ExecEvent(16, null, null);
					apdat_.ExecEvent(30, null, null);
					apdat_.ExecEvent(28, null, null);
					apdat_.ExecEvent(11, null, null);
					apdat_.ExecEvent(21, null, null);
					apdat_.ExecEvent(41, null, null);
					apdat_.ExecEvent(45, null, null);
					apdat_.ExecEvent(57, null, null);
					apdat_.ExecEvent(58, null, null);
					apdat_.ExecEvent(59, null, null);
					apdat_.ExecEvent(60, null, null);
					this.text_ = "菜单全显示";
					wait_	   = 20;
				}
				if(this.select_ == i++ && canvas_.CheckKeyPulse(1048576)) {
					for(int idx=0; idx<apdat_.eventNum_.Length; idx++) apdat_.eventNum_[idx] = 1;
					this.text_ = "活动OFF";
					wait_	   = 20;
				}
				if(this.select_ == i++) {
					// The BGM index clamps at both ends instead of wrapping, so it stays between 0
					// and BGM.Length-1.
					if(canvas_.CheckKeyRepeat(65536))	bgm_ = (bgm_-1<0 ? 0 : bgm_-1					   );
					if(canvas_.CheckKeyRepeat(262144))	bgm_ = (bgm_+1>=AppData.BGM.Length ? AppData.BGM.Length-1 : bgm_+1);
					if(canvas_.CheckKeyPulse(1048576)) {
						// Before playing, every BGM and SE whose GetState() is 2 is stopped, so
						// only the chosen track is heard. The SE row below does the same before
						// PlaySe.
						for(int idx=0; idx<AppData.BGM.Length; idx++) {
							if(apdat_.resSound_.sound[AppData.BGM[idx]].GetState() == 2) {
								apdat_.resSound_.sound[AppData.BGM[idx]].Stop();
							}
						}
						for(int idx=0; idx<AppData.SE.Length; idx++) {
							if(apdat_.resSound_.sound[AppData.SE [idx]].GetState() == 2) {
								apdat_.resSound_.sound[AppData.SE [idx]].Stop();
							}
						}
						apdat_.PlayBgm(AppData.BGM[bgm_]);
					}
				}
				if(this.select_ == i++) {
					if(canvas_.CheckKeyRepeat(65536))	se_ = (se_-1<0 ? 0 : se_-1					   );
					if(canvas_.CheckKeyRepeat(262144))	se_ = (se_+1>=AppData.SE.Length  ? AppData.SE.Length -1 : se_+1 );
					if(canvas_.CheckKeyPulse(1048576)) {
						for(int idx=0; idx<AppData.BGM.Length; idx++) {
							if(apdat_.resSound_.sound[AppData.BGM[idx]].GetState() == 2) {
								apdat_.resSound_.sound[AppData.BGM[idx]].Stop();
							}
						}
						for(int idx=0; idx<AppData.SE.Length; idx++) {
							if(apdat_.resSound_.sound[AppData.SE [idx]].GetState() == 2) {
								apdat_.resSound_.sound[AppData.SE [idx]].Stop();
							}
						}
						apdat_.PlaySe(AppData.SE[se_]);
					}
				}
				if(this.select_ == i++) {
					// Talk, event message and news indices wrap like the cursor. Confirm opens the
					// entry only if that slot is not null.
					if(canvas_.CheckKeyRepeat(65536))	talk_ = (talk_-1+AppData.talks_.Length) % AppData.talks_.Length;
					if(canvas_.CheckKeyRepeat(262144))	talk_ = (talk_+1+AppData.talks_.Length) % AppData.talks_.Length;
					if(canvas_.CheckKeyPulse(1048576)) {
						if(AppData.talks_[talk_] != null) {
							SubForm sub = SubForm.MakeTalkForm(talk_, (string)null);
							// Returns the Push result at once, which skips the soft label check at
							// the end of Update for this frame.
							return Push(sub);
						}
					}
				}
				if(this.select_ == i++) {
					if(canvas_.CheckKeyRepeat(65536))	eventMsg_ = (eventMsg_-1+apdat_.eventMsgs_.Length) % apdat_.eventMsgs_.Length;
					if(canvas_.CheckKeyRepeat(262144))	eventMsg_ = (eventMsg_+1+apdat_.eventMsgs_.Length) % apdat_.eventMsgs_.Length;
					if(canvas_.CheckKeyPulse(1048576)) {
						if(apdat_.eventMsgs_[eventMsg_] != null) {
							SubForm sub = SubForm.MakeEvent(apdat_.eventMsgs_[eventMsg_], null);
							return Push(sub);
						}
					}
				}
				if(this.select_ == i++) {
					if(canvas_.CheckKeyRepeat(65536))	news_ = (news_-1+apdat_.newsTexts_.Length) % apdat_.newsTexts_.Length;
					if(canvas_.CheckKeyRepeat(262144))	news_ = (news_+1+apdat_.newsTexts_.Length) % apdat_.newsTexts_.Length;
					if(canvas_.CheckKeyPulse(1048576)) {
						if(apdat_.newsTexts_[news_] != null) {
							SubForm sub = SubForm.MakeNews(news_, null);
							return Push(sub);
						}
					}
				}
				if(this.select_ == i++) {
					// Both keys flip save slot 8 between 0 and 1: from 0, (0-1+2)%2 = 1 and
					// (0+1+2)%2 = 1. GetText shows 0 as one label and anything else as the other.
					if(canvas_.CheckKeyRepeat(65536))	apdat_.save_.ints[8] = (SecureInt)(((int)apdat_.save_.ints[8]-1+2) % 2);
					if(canvas_.CheckKeyRepeat(262144))	apdat_.save_.ints[8] = (SecureInt)(((int)apdat_.save_.ints[8]+1+2) % 2);
				}
				if(this.select_ == i++ && canvas_.CheckKeyPulse(1048576)) {
					// stageMap_ exists only while a stage is loaded, so these rows do nothing
					// without one.
					if(apdat_.stageMap_ != null) {
						apdat_.stageMap_.KillResident();
					}
				}
				if(this.select_ == i++ && canvas_.CheckKeyPulse(1048576)) {
					if(apdat_.stageMap_ != null) {
						apdat_.stageMap_.KillEnemy();
					}
				}
				if(this.select_ == i++) {
					// Pulse, so one step per press, clamped to 0 through 999.
					if(canvas_.CheckKeyPulse(65536))	MyConfig.damageHeight_ = AppData.Clamp(MyConfig.damageHeight_-1, 0, 999);
					if(canvas_.CheckKeyPulse(262144))	MyConfig.damageHeight_ = AppData.Clamp(MyConfig.damageHeight_+1, 0, 999);
				}
				if(this.select_ == i++ && canvas_.CheckKeyPulse(1048576)) {
					// For every resident and every non-null nouryoku data, an existing Nouryoku
					// that wraps the same data object is enabled; otherwise a new enabled one is
					// added. Running it twice adds no duplicates.
					for(int idx=0; idx<apdat_.residents_.Size(); idx++) {
						Human human = apdat_.residents_.ElementAt(idx);
						for(int j=0; j<apdat_.nouryokuData_.Length; j++) {
							if(apdat_.nouryokuData_[j] == null) continue;
							bool find = false;
							for(int k=0; k<human.nouryoku_.Size(); k++) {
								Nouryoku np = human.nouryoku_.ElementAt(k);
								// The object casts force a reference comparison, so equality means
								// the same data instance, not equal contents.
								if((object)np.GetData() == (object)apdat_.nouryokuData_[j]) {
									np.enable_ = true;
									find        = true;
									break;
								}
							}
							if(!find) {
								Nouryoku np = new Nouryoku(apdat_.nouryokuData_[j], true);
								human.nouryoku_.AddElement(np);
							}
						}
					}
					this.text_ = "能力ALL";
					wait_	   = 20;
				}
				if(this.select_ == i++ && canvas_.CheckKeyPulse(1048576)) {
					for(int idx=0; idx<apdat_.residents_.Size(); idx++) {
						Human human = apdat_.residents_.ElementAt(idx);
						for(int j=0; j<apdat_.attackMotionData_.Length; j++) {
							if(apdat_.attackMotionData_[j] == null) continue;
							// A skill is granted only if the attack motion passes Check(8) and its
							// charaTypeFlag_ has the bit 1 << type_ of the resident's character
							// type. For type 3 that is bit value 8.
							if(!apdat_.attackMotionData_[j].Check(8)) continue;
							if(!BitUtil.Check(apdat_.attackMotionData_[j].charaTypeFlag_, 1 << human.GetCharacter().type_)) continue;
							// An item-linked motion is also skipped when the item element is set
							// (not -1) and differs from the resident's element.
							if(apdat_.attackMotionData_[j].item_ != -1) {
								int element_ = apdat_.stageItemData_[apdat_.attackMotionData_[j].item_].element_;
								if(element_ != -1 && element_ != human.GetElement()) continue;
							}
							// Skills the resident already has, matched by the same attack motion
							// instance, are not added again.
							bool find = false;
							for(int k=0; k<human.skill_.Size(); k++) {
								Skill skill = human.skill_.ElementAt(k);
								if((object)skill.GetAttackMotionData() == (object)apdat_.attackMotionData_[j]) {
									find = true;
									break;
								}
							}
							if(!find) {
								Skill skill = new Skill(apdat_.attackMotionData_[j]);
								human.skill_.AddElement(skill);
							}
						}
					}
					this.text_ = "技能ALL";
					wait_	   = 20;
				}
				if(this.select_ == i++ && canvas_.CheckKeyPulse(1048576)) {
					for(int idx=0; idx<apdat_.residents_.Size(); idx++) {
						Human human = apdat_.residents_.ElementAt(idx);
						// Adds GetLevelMax() levels through AddLv instead of assigning level_
						// directly.
						human.AddLv(human.GetLevelMax());
					}
					this.text_ = "角色等级MAX";
					wait_	   = 20;
				}
				if(this.select_ == i++ && canvas_.CheckKeyPulse(1048576)) {
					for(int idx=0; idx<apdat_.residents_.Size(); idx++) {
						Human human = apdat_.residents_.ElementAt(idx);
						// Puts each resident one level under the cap and sets exp_ to one less
						// than GetNextExp of the level below that. With a cap of 50 this gives
						// level 49 and exp GetNextExp(48)-1.
						human.level_ = (SecureInt)(human.GetLevelMax()-1);
						human.exp_	 = (SecureInt)(human.GetNextExp((int)human.level_-1) - 1);
					}
					this.text_ = "ｷｬﾗﾚﾍﾞﾙMAX - 1";
					wait_	   = 20;
				}
				if(this.select_ == i++ && canvas_.CheckKeyPulse(1048576)) {
					// Sets the global FORCE_LEVEL_MAX before the loop, then assigns each resident
					// GetLevelMax() directly.
					MyConfig.FORCE_LEVEL_MAX = 300;
					for(int idx=0; idx<apdat_.residents_.Size(); idx++) {
						Human human = apdat_.residents_.ElementAt(idx);
						human.level_ = (SecureInt)human.GetLevelMax();
					}
					this.text_ = "角色等级300";
					wait_	   = 20;
				}
				if(this.select_ == i++ && canvas_.CheckKeyPulse(1048576)) {
					for(int idx=0; idx<apdat_.residents_.Size(); idx++) {
						Human human = apdat_.residents_.ElementAt(idx);
						human.kenkou_ = (SecureInt)20;
					}
					this.text_ = "全员状态极佳";
					wait_	   = 20;
				}
				if(this.select_ == i++ && canvas_.CheckKeyPulse(1048576)) {
					for(int idx=0; idx<apdat_.residents_.Size(); idx++) {
						Human human = apdat_.residents_.ElementAt(idx);
						human.kenkou_ = (SecureInt)(-5);
					}
					this.text_ = "全员状态极差";
					wait_	   = 20;
				}
				if(this.select_ == i++ && canvas_.CheckKeyPulse(1048576)) {
					// Empties the whole friendRecastTime_ list.
					apdat_.friendRecastTime_.RemoveAllElements();
					this.text_ = "删除重新使用好友时间";
					wait_	   = 20;
				}
				if(this.select_ == i++ && canvas_.CheckKeyPulse(1048576)) {
					// Fills save slots 52 to 56 and 71 to 75 with int.MaxValue.
					apdat_.save_.ints[52]	= (SecureInt)int.MaxValue;
					apdat_.save_.ints[53]	= (SecureInt)int.MaxValue;
					apdat_.save_.ints[54]	= (SecureInt)int.MaxValue;
					apdat_.save_.ints[55]	= (SecureInt)int.MaxValue;
					apdat_.save_.ints[56]	= (SecureInt)int.MaxValue;
					apdat_.save_.ints[71]	= (SecureInt)int.MaxValue;
					apdat_.save_.ints[72]	= (SecureInt)int.MaxValue;
					apdat_.save_.ints[73]	= (SecureInt)int.MaxValue;
					apdat_.save_.ints[74]	= (SecureInt)int.MaxValue;
					apdat_.save_.ints[75]	= (SecureInt)int.MaxValue;
					this.text_ = "每日成就期间达成";
					wait_	   = 20;
				}
			}	// end main
			else if(page_ == 1) {
				// Pages 1 to 5 repeat the cursor, scroll and page-change handling of page 0, each
				// against its own row count.
				if(canvas_.CheckKeyRepeat(131072))    this.select_ = ((this.select_-1)+max) % max;
				if(canvas_.CheckKeyRepeat(524288))  this.select_ = ((this.select_+1)+max) % max;
				if(select_ >= scrollValue_+15)  scrollValue_ = select_-14;
				if(select_  < scrollValue_) scrollValue_ = select_;

				if(this.select_ == i++) {
					if(canvas_.CheckKeyRepeat(65536))	ChangePage((this.page_-1+PAGE_MAX) % PAGE_MAX);
					if(canvas_.CheckKeyRepeat(262144))	ChangePage((this.page_+1+PAGE_MAX) % PAGE_MAX);
				}
				if(this.select_ == i++) {
					// chara_ wraps over ary1_, and page 4 shares the same index.
					if(canvas_.CheckKeyRepeat(65536) ) this.chara_ = ((this.chara_-1)+ary1_.Size()) % ary1_.Size();
					if(canvas_.CheckKeyRepeat(262144)) this.chara_ = ((this.chara_+1)+ary1_.Size()) % ary1_.Size();
					// Confirm on row 1 or row 2 builds Human(0, id_) for the chosen character and
					// adds it to both residents_ and humans_.
					if(canvas_.CheckKeyPulse(1048576)) {
						data.Character	cdat = (data.Character)ary1_.ElementAt(chara_);
						Human			human = new Human(0, cdat.id_);
						apdat_.residents_.AddElement(human);
						apdat_.humans_.AddElement(human);
					}
				}
				if(this.select_ == i++ && canvas_.CheckKeyPulse(1048576)) {
					data.Character	cdat = (data.Character)ary1_.ElementAt(chara_);
					Human			human = new Human(0, cdat.id_);
					apdat_.residents_.AddElement(human);
					apdat_.humans_.AddElement(human);
				}
			}
			else if(page_ == 2) {
				if(canvas_.CheckKeyRepeat(131072))    this.select_ = ((this.select_-1)+max) % max;
				if(canvas_.CheckKeyRepeat(524288))  this.select_ = ((this.select_+1)+max) % max;
				if(select_ >= scrollValue_+15)  scrollValue_ = select_-14;
				if(select_  < scrollValue_) scrollValue_ = select_;

				if(this.select_ == i++) {
					if(canvas_.CheckKeyRepeat(65536))	ChangePage((this.page_-1+PAGE_MAX) % PAGE_MAX);
					if(canvas_.CheckKeyRepeat(262144))	ChangePage((this.page_+1+PAGE_MAX) % PAGE_MAX);
				}
				if(this.select_ == i++) {
					// Pulse on either key flips the flag once per press. The PRINT_STAGE_INFO row
					// below uses repeat, so holding a key there flips it every repeat.
					if(canvas_.CheckKeyPulse(65536	))	MyConfig.drawHitEffect_		 = !MyConfig.drawHitEffect_;
					if(canvas_.CheckKeyPulse(262144	))	MyConfig.drawHitEffect_		 = !MyConfig.drawHitEffect_;
				}
				if(this.select_ == i++) {
					if(canvas_.CheckKeyPulse(65536	))	MyConfig.drawFukidashi_		 = !MyConfig.drawFukidashi_;
					if(canvas_.CheckKeyPulse(262144	))	MyConfig.drawFukidashi_		 = !MyConfig.drawFukidashi_;
				}
				if(this.select_ == i++) {
					// Drop percentages clamp only at 0 below, since the upper bound is
					// int.MaxValue.
					if(canvas_.CheckKeyRepeat(65536))	MyConfig.percentDropCoinEnemy_		 = AppData.Clamp(MyConfig.percentDropCoinEnemy_-1, 0, int.MaxValue);
					if(canvas_.CheckKeyRepeat(262144))	MyConfig.percentDropCoinEnemy_		 = AppData.Clamp(MyConfig.percentDropCoinEnemy_+1, 0, int.MaxValue);
				}
				if(this.select_ == i++) {
					if(canvas_.CheckKeyRepeat(65536 ))	MyConfig.percentDropElementEnemy_ = AppData.Clamp(MyConfig.percentDropElementEnemy_-1, 0, int.MaxValue);
					if(canvas_.CheckKeyRepeat(262144))	MyConfig.percentDropElementEnemy_ = AppData.Clamp(MyConfig.percentDropElementEnemy_+1, 0, int.MaxValue);
				}
				if(this.select_ == i++) {
					if(canvas_.CheckKeyRepeat(65536))	MyConfig.percentDropHeartEnemy_	 = AppData.Clamp(MyConfig.percentDropHeartEnemy_-1, 0, int.MaxValue);
					if(canvas_.CheckKeyRepeat(262144))	MyConfig.percentDropHeartEnemy_	 = AppData.Clamp(MyConfig.percentDropHeartEnemy_+1, 0, int.MaxValue);
				}
				if(this.select_ == i++) {
					if(canvas_.CheckKeyRepeat(65536))	MyConfig.percentDropElementResident_	 = AppData.Clamp(MyConfig.percentDropElementResident_-1, 0, int.MaxValue);
					if(canvas_.CheckKeyRepeat(262144))	MyConfig.percentDropElementResident_	 = AppData.Clamp(MyConfig.percentDropElementResident_+1, 0, int.MaxValue);
				}
				if(this.select_ == i++)  {
					if(canvas_.CheckKeyRepeat(65536 ))	MyConfig.PRINT_STAGE_INFO = !MyConfig.PRINT_STAGE_INFO;
					if(canvas_.CheckKeyRepeat(262144))	MyConfig.PRINT_STAGE_INFO = !MyConfig.PRINT_STAGE_INFO;
				}
			}
			else if(page_ == 3) {
				if(canvas_.CheckKeyRepeat(131072))    this.select_ = ((this.select_-1)+max) % max;
				if(canvas_.CheckKeyRepeat(524288))  this.select_ = ((this.select_+1)+max) % max;
				if(select_ >= scrollValue_+15)  scrollValue_ = select_-14;
				if(select_  < scrollValue_) scrollValue_ = select_;

				if(this.select_ == i++) {
					if(canvas_.CheckKeyRepeat(65536))	ChangePage((this.page_-1+PAGE_MAX) % PAGE_MAX);
					if(canvas_.CheckKeyRepeat(262144))	ChangePage((this.page_+1+PAGE_MAX) % PAGE_MAX);
				}
				if(this.select_ == i++ && canvas_.CheckKeyPulse(1048576)) {
					// Replaces apdat_.stageMap_ with a new map bound to mapData_[0] so the result
					// screen has a map to read. Any stage map in progress is lost.
					apdat_.stageMap_ = new StageMap();
					apdat_.stageMap_.mapData_ = apdat_.mapData_[0];
					return Push(new SubForm((int)SubForm.Form.RESULT));
				}
				if(this.select_ == i++ && canvas_.CheckKeyPulse(1048576)) {
					return Push(new SubForm((int)SubForm.Form.NEW_SHINKA));
				}
				if(this.select_ == i++ && canvas_.CheckKeyPulse(1048576)) {
					SubForm sub = new SubForm((int)SubForm.Form.NEW_CHARACTER);
					// These previews use editResidents_[0] and the id_ of the last stage item as
					// sample data.
					sub.human_ = apdat_.editResidents_[0];
					return Push(sub);
				}
				if(this.select_ == i++ && canvas_.CheckKeyPulse(1048576)) {
					SubForm sub = new SubForm((int)SubForm.Form.GET_ITEM);
					sub.value1_	 = apdat_.stageItemData_[apdat_.stageItemData_.Length-1].id_;
					sub.value2_	 = 1;
					return Push(sub);
				}
				if(this.select_ == i++ && canvas_.CheckKeyPulse(1048576)) {
					SubForm sub = new SubForm((int)SubForm.Form.NEW_SKILL);
					sub.value1_	 = apdat_.stageItemData_[apdat_.stageItemData_.Length-1].id_;
					sub.human_	 = apdat_.editResidents_[0];
					return Push(sub);
				}
				if(this.select_ == i++ && canvas_.CheckKeyPulse(1048576)) {
					SubForm sub = new SubForm((int)SubForm.Form.NEW_NOUYOKU);
					sub.value1_	 = apdat_.stageItemData_[apdat_.stageItemData_.Length-1].id_;
					sub.human_	 = apdat_.editResidents_[0];
					return Push(sub);
				}
			}
			else if(page_ == 4) {
				if(canvas_.CheckKeyRepeat(131072))    this.select_ = ((this.select_-1)+max) % max;
				if(canvas_.CheckKeyRepeat(524288))  this.select_ = ((this.select_+1)+max) % max;
				if(select_ >= scrollValue_+15)  scrollValue_ = select_-14;
				if(select_  < scrollValue_) scrollValue_ = select_;

				if(this.select_ == i++) {
					if(canvas_.CheckKeyRepeat(65536))	ChangePage((this.page_-1+PAGE_MAX) % PAGE_MAX);
					if(canvas_.CheckKeyRepeat(262144))	ChangePage((this.page_+1+PAGE_MAX) % PAGE_MAX);
				}
				if(this.select_ == i++) {
					if(canvas_.CheckKeyRepeat(65536) ) this.chara_ = ((this.chara_-1)+ary1_.Size()) % ary1_.Size();
					if(canvas_.CheckKeyRepeat(262144)) this.chara_ = ((this.chara_+1)+ary1_.Size()) % ary1_.Size();
				}
				if(this.select_ == i++) {
					if(canvas_.CheckKeyRepeat(65536)) {
						data.Character	cdat = (data.Character)ary1_.ElementAt(chara_);
						// Edits the shared data.Character entry in ary1_ one unit per repeat. No
						// range clamp is applied to height_, bustupY_ or panelY_.
						cdat.height_--;
					}
					if(canvas_.CheckKeyRepeat(262144)) {
						data.Character	cdat = (data.Character)ary1_.ElementAt(chara_);
						cdat.height_++;
					}
				}
				if(this.select_ == i++) {
					if(canvas_.CheckKeyRepeat(65536)) {
						data.Character	cdat = (data.Character)ary1_.ElementAt(chara_);
						cdat.bustupY_--;
					}
					if(canvas_.CheckKeyRepeat(262144)) {
						data.Character	cdat = (data.Character)ary1_.ElementAt(chara_);
						cdat.bustupY_++;
					}
				}
				if(this.select_ == i++) {
					if(canvas_.CheckKeyRepeat(65536)) {
						data.Character	cdat = (data.Character)ary1_.ElementAt(chara_);
						cdat.panelY_--;
					}
					if(canvas_.CheckKeyRepeat(262144)) {
						data.Character	cdat = (data.Character)ary1_.ElementAt(chara_);
						cdat.panelY_++;
					}
				}
			}
			else if(page_ == 5) {
				if(canvas_.CheckKeyRepeat(131072))    this.select_ = ((this.select_-1)+max) % max;
				if(canvas_.CheckKeyRepeat(524288))  this.select_ = ((this.select_+1)+max) % max;
				if(select_ >= scrollValue_+15)  scrollValue_ = select_-14;
				if(select_  < scrollValue_) scrollValue_ = select_;

				if(this.select_ == i++) {
					if(canvas_.CheckKeyRepeat(65536))	ChangePage((this.page_-1+PAGE_MAX) % PAGE_MAX);
					if(canvas_.CheckKeyRepeat(262144))	ChangePage((this.page_+1+PAGE_MAX) % PAGE_MAX);
				}
				// The atlas index moves with keys 65536 and 262144 on any row of page 5, so on row
				// 0 the same press also runs ChangePage. The count check keeps the modulus from
				// being zero.
				ImageAtlasManager imgAtlasMan = ImageAtlasManager.GetInstance();
				if(imgAtlasMan.GetAtlasCount() > 0) {
					if(canvas_.CheckKeyRepeat(65536) ) this.atlasIndex_	 = ((this.atlasIndex_-1)+imgAtlasMan.GetAtlasCount()) % imgAtlasMan.GetAtlasCount();
					if(canvas_.CheckKeyRepeat(262144)) this.atlasIndex_	 = ((this.atlasIndex_+1)+imgAtlasMan.GetAtlasCount()) % imgAtlasMan.GetAtlasCount();
				}
			}
			// Closes the debug form through the form manager when soft label 3 is pressed, unless
			// a branch above has already returned.
			if(apdat_.IsPushSoftLabel(3)) {
				return formMan_.Pop();
			}
			return	true;
		}

		/// <summary>
		/// Builds a fresh table every call: one array per page, and one {label, value} pair per
		/// row. The row counts decide the cursor range in Update, so rows added here need a
		/// matching i++ block in the same position.
		/// </summary>
		internal string[][][]	GetText()
		{
			return new string[][][] {
				// MAIN
				new string[][] {
					new string[] {" page" + (page_+1) + "/" + PAGE_MAX, "左右键换页"},
					new string[] {"资金", AppData.CommaSeparate( apdat_.GetMoney() ) + " 元"},
					new string[] {"券", apdat_.GetMedal() + " 张"},
					new string[] {"研究点数", apdat_.GetResearchPoint() + " 个"},
					new string[] {"本部级别", "" + apdat_.GetRank()},
					new string[] {"体力", "" + apdat_.GetStamina() + "/" + apdat_.GetStaminaMax()},
					new string[] {"连击槽MAX", "执行"},
					new string[] {"時間調整DLG", ""},
					new string[] {"道具ALL", ""},
					new string[] {"地图ALL", ""},
					new string[] {"居民ALL", ""},
					new string[] {"菜单全显示", ""},
					new string[] {"ｲﾍﾞﾝﾄALLOFF", ""},
					new string[] {"BGM " + (bgm_+1) + "/" + AppData.BGM.Length, apdat_.resSound_.list_[2][AppData.BGM[bgm_]]},
					new string[] {"SE " + (se_+1) + "/" + AppData.SE.Length, apdat_.resSound_.list_[2][AppData.SE[se_]]},
					new string[] {"对话", "" + (talk_+1) + "/" + AppData.talks_.Length},
					new string[] {"活动信息", "" + (eventMsg_+1) + "/" + apdat_.eventMsgs_.Length},
					new string[] {"新闻", "" + (news_+1) + "/" + apdat_.newsTexts_.Length},
					new string[] {"游戏速度", ((int)apdat_.save_.ints[8] == 0 ? "普通" : "高速")},
					new string[] {"我方全灭", "执行"},
					new string[] {"敌全灭", "执行"},
					new string[] {"伤害移动量", "" + MyConfig.damageHeight_},
					new string[] {"能力ALL", "执行"},
					new string[] {"技能ALL", "执行"},
					new string[] {"角色等级MAX", "执行"},
					new string[] {"ｷｬﾗﾚﾍﾞﾙMAX-1", "执行"},
					new string[] {"角色等级300", "执行"},
					new string[] {"全员状态极佳", "执行"},
					new string[] {"全员状态极差", "执行"},
					new string[] {"删除重新使用好友时间", "执行"},
					new string[] {"每日成就期间达成", "执行"},
				},
				// CHARACTER LIST
				new string[][] {
					new string[] {" page" + (page_+1) + "/" + PAGE_MAX, "左右键换页"},
					new string[] {"角色" + ((data.Character)ary1_.ElementAt(chara_)).id_, "左右键换页"},
					new string[] {"按确定键追加至BOX", ""},
				},
				// self DEBUG
				new string[][] {
					new string[] {" page" + (page_+1) + "/" + PAGE_MAX, "左右键换页"},
					new string[] {"攻击特效" + (MyConfig.drawHitEffect_ ? "○" : "×"), "左右键"},
					new string[] {"对话气泡显示 " + (MyConfig.drawFukidashi_ ? "○" : "×"), "左右键"},
					new string[] {"敌人掉落金钱 " + MyConfig.percentDropCoinEnemy_ + "%", "左右键"},
					new string[] {"敌人掉落钱 " + MyConfig.percentDropElementEnemy_ + "%", "左右键"},
					new string[] {"敌人掉落心 " + MyConfig.percentDropHeartEnemy_ + "%", "左右键"},
					new string[] {"我方掉落球 " + MyConfig.percentDropElementResident_ + "%", "左右键"},
					new string[] {"print stage info " + MyConfig.PRINT_STAGE_INFO, "左右键"},
				},
				// NEW SHINKA
				new string[][] {
					new string[] {" page" + (page_+1) + "/" + PAGE_MAX, "左右键换页"},
					new string[] {"关卡结果显示", ""},
					new string[] {"本部升级画面", ""},
					new string[] {"新居民", ""},
					new string[] {"道具GET", ""},
					new string[] {"学会了新技能", ""},
					new string[] {"学会了新能力", ""},
				},
				// REDUCE CHARACTER
				new string[][] {
					new string[] {" page" + (page_+1) + "/" + PAGE_MAX, "左右键换页"},
					new string[] {"角色" + ((data.Character)ary1_.ElementAt(chara_)).id_, "左右键换页"},
					new string[] {"吹き出しの位置 Y" + ((data.Character)ary1_.ElementAt(chara_)).height_, "左右键换页"},
					new string[] {"ﾊﾞｽﾄｱｯﾌﾟの位置 Y" + ((data.Character)ary1_.ElementAt(chara_)).bustupY_, "左右键换页"},
					new string[] {"ｷｬﾗｸﾀﾊﾟﾈﾙの位置  Y" + ((data.Character)ary1_.ElementAt(chara_)).panelY_, "左右键换页"},
				},
				// PICTURE ATLAS
				new string[][] {
					new string[] {" page" + (page_+1) + "/" + PAGE_MAX, "左右键换页"},
					new string[] {"ｲﾒｰｼﾞｱﾄﾗｽ", ""+atlasIndex_},
				},
			};
		}

		// 描画
		public override	void Draw(Graphics g)
		{
			// Paints the whole screen black first. Pages 1 and 4 then repaint it teal and page 5
			// gray, so only the last fill shows.
			base.Draw(g);

			g.PushFont(10);
			g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
			g.FillRect(0f, 0f, view_.GetGameWidth (), view_.GetGameHeight ());
			if(this.page_ == 1 || this.page_ == 4) {
				g.SetColor(Graphics.GetColorOfRGB(12, 106, 122));
				g.FillRect(0f, 0f, view_.GetGameWidth (), view_.GetGameHeight ());
			}
			if(this.page_ == 5) {
				g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
				g.FillRect(0f, 0f, view_.GetGameWidth (), view_.GetGameHeight ());
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));

				ImageAtlasManager imgAtlasMan = ImageAtlasManager.GetInstance();
				if(imgAtlasMan.GetAtlasCount() > 0) {
					ImageAtlas imgAtlas = imgAtlasMan.GetAtlas(atlasIndex_);
					if(imgAtlas != null) {
						kairo.unity.ui.Image image = imgAtlas.GetImage();
						// The preview box is 240 by 240, and only the width sx is scaled to the
						// image aspect. A 512 by 256 image gives sx = 240*256/512 = 120 while sy
						// stays 240.
						int sx = 240;
						int sy = 240;
						if(image.GetWidth() > image.GetHeight()) {
							sx = sx * image.GetHeight() / image.GetWidth();
						}
						if(image.GetWidth() < image.GetHeight()) {
							sx = sx * image.GetWidth() / image.GetHeight();
						}
						int tx = 0;
						int ty = 30;
						int s = 8;
						int k = 0;
						// Checkerboard of 8-pixel cells behind the atlas. k starts at the row
						// number and grows per cell, so neighbouring cells alternate between 255
						// and 240 gray in both directions.
						for(int iy=0; iy<sy; iy+=s) {
							k = iy / s;
							for(int x=0; x<sx; x+=s) {
								int xx = tx + x;
								int yy = ty + iy;
								if(k%2 == 0) {
									g.SetColor(255, 255, 255);
								}
								else {
									g.SetColor(240, 240, 240);
								}
								g.FillRect(xx, yy, s, s);
								k++;
							}
						}
						// Draws the whole atlas image scaled into the sx by sy box at (0, 30).
						g.DrawScaledImage(image, tx, ty, sx, sy, 0, 0, image.GetWidth(), image.GetHeight());

						int pixelMax, pixelUsed, unusedInfo, imageMax, imageUsed;
						imgAtlas.GetAtlasInfo(out pixelMax, out pixelUsed, out unusedInfo, out imageMax, out imageUsed);
						g.SetColor(255, 255, 255);
						// Usage line: used pixels as a percentage, integer-divided, for example
						// 300 of 1000 gives 30. It also shows the image count and, when imageUsed
						// is below imageMax, the difference.
						g.DrawString("pixel[" + Format((pixelUsed*100/pixelMax), 3) + "%] images[" + imageUsed + "/" + imageMax + "枚] " + (imageUsed>=imageMax ? "" : " over[" + (imageMax-imageUsed) + "枚]"),
							1, view_.GetGameHeight () - 30 - 40 - 50 - 1, 64);
					}
				}
			}

			// メッセージを描画する
			string[][] messages = GetText()[this.page_];
			// Scroll bar along the right edge for a 15-row window over messages.Length-1 entries.
			apdat_.DrawVerticalScroll(g, view_.GetGameWidth () - 10 + 2, 1, 3, view_.GetGameHeight() - 2, scrollValue_, messages.Length-1, 15);
			g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
			// Shows rows scrollValue_ to scrollValue_+14, with labels at x 20, values at x 120, 11
			// pixels per row, and a marker at x 5 on the selected row.
			for(int i=0; i<15; i++) {
				int index = i + scrollValue_;
				if(index < messages.Length) {
					g.DrawString(messages[index][0], 20, 10+i*11);
					g.DrawString(messages[index][1], 120, 10+i*11);
					if(select_ == index) {
						g.DrawString("○", 5, 10+i*11);
					}
				}
			}
			// The post-decrement means the text shows on the draw where wait_ is still positive.
			// wait_ keeps dropping below zero afterwards until an action resets it.
			if(wait_-- > 0) {
				g.SetColor(Graphics.GetColorOfRGB(0, 255, 255));
				g.DrawString(text_, 2, view_.GetGameHeight () - 11);
			}

			if(page_ == 1) {
				DrawCharaSeb(g);
			}
			if(page_ == 4) {
				DrawCharaSeb2(g);
			}
			// Page 5 returns here and draws neither the touch buttons nor the soft menu.
			if(page_ == 5) {
				return;
			}
			// Four arrow buttons at x 0, 40, 80 and 120 and a confirm button at the right edge.
			// Each is registered with surface.GameView.AddTouch and its own id.
			int y = view_.GetGameHeight () - 46;
			g.SetColor(AppData.COLOR_RED);
			g.FillRect(0     , y - 20, 30, 20);
			g.SetColor(AppData.COLOR_WHITE);
			g.DrawString("←", 15, y - 16, 2);  surface.GameView.AddTouch(g, 5, 0               , y - 20, 30, 30, 16);
			g.SetColor(AppData.COLOR_RED);
			g.FillRect(40    , y - 20, 30, 20);
			g.SetColor(AppData.COLOR_WHITE);
			g.DrawString("↑", 55, y - 16, 2);  surface.GameView.AddTouch(g, 5, 40              , y - 20, 30, 30, 17);
			g.SetColor(AppData.COLOR_RED);
			g.FillRect(80    , y - 20, 30, 20);
			g.SetColor(AppData.COLOR_WHITE);
			g.DrawString("↓", 95, y - 16, 2);  surface.GameView.AddTouch(g, 5, 80              , y - 20, 30, 30, 19);
			g.SetColor(AppData.COLOR_RED);
			g.FillRect(120   , y - 20, 30, 20);
			g.SetColor(AppData.COLOR_WHITE);
			g.DrawString("→", 135, y - 16, 2);  surface.GameView.AddTouch(g, 5, 120             , y - 20, 30, 30, 18);
			g.SetColor(AppData.COLOR_RED);
			g.FillRect(view_.GetGameWidth () - 60, y - 20, 60, 20);
			g.SetColor(AppData.COLOR_BLACK);
			g.DrawString("确定", view_.GetGameWidth () - 30, y - 16, 2);  surface.GameView.AddTouch(g, 4, view_.GetGameWidth () - 60  , y - 30, 60, 30, 20);

			// The soft menu uses the labels that Init and ChangePage set on the canvas.
			apdat_.DrawSoftMenu(g, canvas_.GetSoftLabelL(), canvas_.GetSoftLabelR());

			g.PopFont();
		}

		/// <summary>
		/// Plays the animations of the character chosen on page 1 in a grid. Cells step 60 pixels
		/// right and start a new row, 60 lower, when the next cell would pass the screen width.
		/// </summary>
		public void DrawCharaSeb(Graphics g)
		{
			int x = 30;
			int y = 100;
			int tx = x, ty = y;
			// Order matters: index 3 is the damage animation and index 5 the GetSebPiyoPiyo one,
			// because the overlays below are chosen by position. Entry 0 is always seb 34.
			java.util.Vector<java.lang.JInteger>	list = new java.util.Vector<java.lang.JInteger>();
			data.Character			cdat = (data.Character)ary1_.ElementAt(chara_);
			list.RemoveAllElements();
			list.AddElement(new java.lang.JInteger(34));
			list.AddElement(new java.lang.JInteger(cdat.GetSebWalk()));
			list.AddElement(new java.lang.JInteger(cdat.GetSebWait()));
			list.AddElement(new java.lang.JInteger(cdat.GetSebDamage()));
			list.AddElement(new java.lang.JInteger(cdat.GetSebKnockBack()));
			list.AddElement(new java.lang.JInteger(cdat.GetSebPiyoPiyo()));
			list.AddElement(new java.lang.JInteger(cdat.GetSebStandUp()));
			// The thrown animation is added only for characters passing Check(16); this changes
			// the count but not positions 0 to 6.
			if(cdat.Check(16)) {
				list.AddElement(new java.lang.JInteger(cdat.GetSebThrown()));
			}
			data.MotionData		mdat = apdat_.motionData_[cdat.motion_];
			// One entry per attack motion of the character's motion data, taken from column 1 of
			// each attackMotion_ row.
			for(int i=0; i<mdat.attackMotion_.Length; i++) {
				data.AttackMotionData			ad = apdat_.attackMotionData_[mdat.attackMotion_[i][1]];
				list.AddElement(new java.lang.JInteger(ad.seb_));
			}
			for(int i=0; i<cdat.specialMotion_.Length; i++) {
				// Special motions without an animation (seb_ -1) are skipped.
				if(apdat_.attackMotionData_[cdat.specialMotion_[i]].seb_==-1) continue;
				list.AddElement(new java.lang.JInteger(apdat_.attackMotionData_[cdat.specialMotion_[i]].seb_));
			}
			// Each cell plays frame_ modulo the animation's own frame count, so animations of
			// different lengths loop on their own.
			for(int m=0; m<list.Size(); m++) {
				int		no			= list.ElementAt(m).IntValue();
				int		frameMax	= apdat_.resBody_.seb[no].GetMaxFrame();
				int		frame		= frame_;
				cdat.Draw(g, tx, ty, 0, no, frame % frameMax);
				// The damage cell also shows a 99 that rises by Graph.Easing during the first 22
				// frames of every 30.
				if(m==3) {
					// damage
					if(frame_%30 < 22) {
						// Within that window frame_%30 is already below 22, so the extra % 22
						// changes nothing; frame_ 47 gives idx 17.
						int idx	  = frame_%30 % 22;
						int ix = tx;
						int iy = ty - cdat.height_ - Graph.Easing(2, 20, 20, idx, 80)+4;
						int num  = 99;
						int opt  = 20;
						apdat_.DrawNumImage(g, opt, num, ix, iy, 0, 2);
					}
				}
				else if(m==5) {
					// The cell at index 5 draws body animation 60 above the character, at its
					// height_, with the same frame.
					apdat_.resBody_.seb[60].DrawFrame(g, tx, ty - cdat.height_, apdat_.resBody_.img, frame % frameMax, -1);
				}
				tx += 60;
				if(tx+30 > view_.GetGameWidth()) {
					ty += 60;
					tx = x;
				}
			}
		}
		/// <summary>
		/// Page 4 preview of the chosen character in three fixed cells, all set up with seb 34.
		/// Only the index m picks what each cell draws.
		/// </summary>
		public void DrawCharaSeb2(Graphics g)
		{
			int x = 30;
			int y = 160;
			int tx = x, ty = y;
			data.Character			cdat = (data.Character)ary1_.ElementAt(chara_);
			java.util.Vector<java.lang.JInteger>	list = new java.util.Vector<java.lang.JInteger>();
			list.AddElement(new java.lang.JInteger(34));
			list.AddElement(new java.lang.JInteger(34));
			list.AddElement(new java.lang.JInteger(34));
			for(int m=0; m<list.Size(); m++) {
				int		no			= list.ElementAt(m).IntValue();
				int		frameMax	= apdat_.resBody_.seb[no].GetMaxFrame();
				int		frame		= frame_;
				// Cell 0 draws the character and a speech bubble at ty - height_, the value edited
				// on page 4.
				if(m==0) {
					cdat.Draw(g, tx, ty, 0, no, frame % frameMax);
					apdat_.DrawFukidashi(g, tx, ty - cdat.height_, 0);
				}
				else if(m==1) {
					// Cell 1 frames a 44 by 20 box with its bottom edge at ty and draws the
					// bust-up image from the same point.
					int bw = 44, bh = 20;
					g.SetColor(AppData.COLOR_WHITE);
					g.DrawRect2(tx - bw/2, ty - bh + 1, bw, bh);
					cdat.DrawBustup(g, tx, ty);
				}
				else {
					// Cell 2 draws interface animation 110, offset by (-21, -40), under the panel
					// portrait.
					apdat_.resInterface_.seb[110].DrawFrame(g, tx - 21, ty - 40, apdat_.resInterface_.img, 0, -1);
					cdat.DrawPanelChara(g, tx, ty);
				}
				tx += 60;
				if(tx+30 > view_.GetGameWidth()) {
					ty += 60;
					tx = x;
				}
			}
		}

		// サブ画面から戻ってくると呼ばれる関数
		public override bool Resume()
		{
			base.Resume();
			return true;
		}
		// 画面を終了する時に呼ばれる関数
		public override bool Finish()
		{
			base.Finish();
			return true;
		}

		// ページ変更
		public void ChangePage(int page)
		{
			// Restores the soft labels and resets the cursor and scroll to the top, so a shorter
			// page never starts with select_ past its last row.
			SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3], null, null);
			this.page_ = page;
			this.select_ = 0;
			scrollValue_ = 0;
		}
	}
}
