using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using data;
using game;
using main;
using Xunit;

namespace Game.Tests
{
	// The battles through the host, from a new game's hub: the stage and the team battle.
	public class BattleTests
	{
		// A new game, then 出击 on the hub.
		static readonly string[] NEW_GAME = HostRun.NewGame("勇者").Append("touch 170:120,105").ToArray();
		// The same on 超难 (+5 levels): the lone starter loses.
		static readonly string[] STAGE_HARD = { "touch 190:120,100", "touch 200:186,200", "touch 210:80,250", "key 230:SOFT2", "touch 250:80,250" };
		// The 特殊 tab → 团体战 → 出动, 出动.
		static readonly string[] TEAM = { "touch 185:164,63", "touch 200:120,100", "touch 220:80,250", "touch 240:80,210" };

		static string Run(string save, int frames, params IEnumerable<string>[] parts)
		{
			return HostRun.Run(save, parts.SelectMany(p => p).Append("frames " + frames).ToArray()).Replace("\r", "");
		}

		[Fact]
		public void StageClearGivesMoneyTheSaveKeepsAndAnInterruptedBattleResumes()
		{
			string save = HostRun.NewSave();
			Assert.Contains("全力进攻", Run(save, 420, NEW_GAME, HostRun.STAGE, HostRun.Fight(330, 3000)));
			// restarted mid-battle: the battle in save_.bins[12] goes on from the hub to its result
			string resumed = Run(save, 2500, HostRun.Fight(80, 3000));
			Assert.Contains("商店街入口\nOK", resumed);
			long money = HostRun.Money(resumed).Last();
			Assert.True(money > 0);
			string again = Run(save, 200, HostRun.Every(80, 200, 10, "key @:SELECT"));
			Assert.Equal(money, HostRun.Money(again).Last());
			Assert.Contains("体力 17/20", again);
			// the stamina recovers while the game is closed (an hour later; each run's clock starts at noon of the fixed day)
			Assert.Contains("体力 20/20", Run(save, 300, new[] { "clock 1:3600" }, HostRun.Every(80, 250, 10, "key @:SELECT")));
		}

		// The continue's 是 without tickets asks for the ticket shop (券不够), whose 否 goes back to the continue; its 否 asks the
		// give-up question: 否 returns to the continue, whose 否 asks again, and 是 gives the stage up.
		[Fact]
		public void StageLossOffersTheContinueAndTheGiveUpQuestion()
		{
			string output = Run(HostRun.NewSave(), 720, NEW_GAME, STAGE_HARD, HostRun.Fight(330, 545),
				new[] { "touch 560:175,190", "touch 580:175,190", "touch 600:175,190", "touch 620:175,190", "touch 640:105,190" });
			Assert.Contains("使用150张券", output);
			Assert.Contains("那个…你现在好像有0张券。", output);
			Assert.Contains("哎？券不够啊。", output);
			const string GIVE_UP = "放弃这个关卡。\n真的要放弃吗？\n这个关卡中\n取得的经验值、币、斗士\n都将无法获得。\n是\n否\n";
			Assert.Equal(2, Regex.Matches(output, GIVE_UP).Count);
			Assert.Contains("放学后格斗俱乐部\n勇者\n金钱 0", output.Substring(output.LastIndexOf(GIVE_UP)));
		}

		[Fact]
		public void TeamBattleClearStartsTheCoolDownThatBlocksTheMap()
		{
			// tap the first element's panel to send the fighter; OK on the result; then the same map again
			string output = Run(HostRun.NewSave(), 1400, NEW_GAME, TEAM, HostRun.Every(270, 1200, 15, "touch @:5,180"),
				new[] { "touch 1200:80,235", "touch 1215:80,235", "touch 1300:120,105", "touch 1320:164,63", "touch 1340:120,100", "touch 1360:80,250" });
			Assert.Contains("COST", output);
			Assert.Contains("团体战 初级\nOK", output);
			// four hours, less the real seconds that passed since the clear
			Assert.Matches("还有(4小时00分00秒|3小时59分5[0-9]秒)\n无法出击。", output);
		}
	}

	// The rules the battles rest on, in-process on the booted tables (charas.txt, attack_motion.txt, levelup_table.txt).
	[Collection("InProcessGame")]
	public class BattleRuleTests : IClassFixture<GameBoot>
	{
		static AppData A { get { return AppData.GetInstance(); } }

		[Fact]
		public void DamageComesFromPowerAndDefenceTimesElementAndCriticalWithAtLeastOne()
		{
			StageMap map = new StageMap();
			for (int i = 0; i < 40; i++) {
				// (100/2 - 30/3 + (100/2)/(30/5)) x 80..99%
				Assert.InRange(map.CalcDamage(null, null, 100, 30, 0, 2, false, false), 38, 47);
				// element 0 beats 3 (+100%) and a critical (+100%): power counts three times
				Assert.InRange(map.CalcDamage(null, null, 100, 30, 0, 3, true, false), 132, 163);
				// 0 against 1 is the weak side (-50%)
				Assert.InRange(map.CalcDamage(null, null, 100, 30, 0, 1, false, false), 15, 18);
				Assert.Equal(1, map.CalcDamage(null, null, 1, 300, 0, 2, false, false));
			}
		}

		[Fact]
		public void APunchHitsTheCellInFrontOnlyAndTheSameCellAlways()
		{
			A.NewGame(0, "小明");
			A.stageMap_ = new StageMap();
			A.stageMap_.SetMap(A.mapData_[0]);
			A.stageMap_.Setup();
			Human fighter = new Human(0, 0), enemy = new Human(1, 2);
			// where the fighters stand in the first stage
			int[] cell = A.stageMap_.GetCellLocation(105, 153), at = A.stageMap_.GetCellCenter(cell[0], cell[1]);
			fighter.x_ = at[0];
			fighter.y_ = at[1];
			fighter.SetDir(1);
			bool[] hits = new bool[4];
			int[] cols = { 0, 1, -1, 2 };
			for (int i = 0; i < cols.Length; i++) {
				int[] c = A.stageMap_.GetCellCenter(cell[0] + cols[i], cell[1]);
				enemy.x_ = c[0];
				enemy.y_ = c[1];
				hits[i] = fighter.CheckHitAttackCells(enemy, 0, false, 1, false);
			}
			Assert.Equal(new[] { true, true, false, false }, hits);
			// facing left, the cell behind is the one in front
			int[] back = A.stageMap_.GetCellCenter(cell[0] - 1, cell[1]);
			enemy.x_ = back[0];
			Assert.True(fighter.CheckHitAttackCells(enemy, 0, false, 2, false));
		}

		// A fighter taken out of the battle is no longer the target of the one that went for it; an evasion at or above the
		// attacker's accuracy always dodges.
		[Fact]
		public void ARemovedFighterIsNoTargetAndAnEvasionAtTheAccuracyDodges()
		{
			A.NewGame(0, "小明");
			A.stageMap_ = new StageMap();
			A.stageMap_.SetMap(A.mapData_[0]);
			Human fighter = new Human(0, 0), enemy = new Human(1, 2);
			A.battleHumans_.AddElement(fighter);
			A.battleHumans_.AddElement(enemy);
			enemy.SetTarget(fighter);
			fighter.SetTarget(enemy);
			A.RemoveHuman(fighter);
			Assert.Null(enemy.target_);
			Assert.True(enemy.RandomKaihi(enemy.GetKaihi()));
		}

		// A friend-call item calls any of the friends that are not in the battle, not always the first.
		[Fact]
		public void AFriendCallPicksAFriendAtRandom()
		{
			A.NewGame(0, "小明");
			A.stageMap_ = new StageMap();
			A.stageMap_.SetMap(A.mapData_[0]);
			Human fighter = new Human(0, 0);
			for (int i = 0; i < 3; i++) {
				Human friend = new Human(0, i);
				friend.friend_ = new system.friend.ui.Friend("" + i, "好友" + i, 0, 0, 0);
				A.humans_.AddElement(friend);
			}
			StageItemData call = new StageItemData();
			call.itemKouka_ = new[] { 28 };
			HashSet<int> called = new HashSet<int>();
			for (int i = 0; i < 12; i++) {
				A.stageMap_.UseItem(call, fighter, fighter, null, true);
				called.Add(A.battleHumans_.LastElement().characterIndex_);
			}
			Assert.True(called.Count > 1);
		}

		[Fact]
		public void DropsFollowTheCharacterTableAndLuckRaisesTheRealOnes()
		{
			// charas.txt 2 不良少年: 50 nothing, 30 money 50, 20 box of chara 2
			Character c = A.characters_[2];
			Assert.Equal(new[] { 0, 1, 1, 2 }, new[] { 49, 50, 79, 80 }.Select(p => c.GetDropRewardIndex4Percent(p, 0)[1]).ToArray());
			Assert.Equal(new[] { 20, 2, 2 }, c.GetDropRewardIndex4Percent(99, 0));
			// lucky 100%: money 60, box 40 after the 50 of nothing
			Assert.Equal(new[] { 1, 2, 0 }, new[] { 109, 110, 150 }.Select(p => c.GetDropRewardIndex4Percent(p, 100)[1]).ToArray());
		}

		[Fact]
		public void TheCoolDownRunsOutWithTheClock()
		{
			A.NewGame(0, "小明");
			MapData m = A.mapData_[1];
			m.waitSecond_ = 14400L;
			A.Update(0);
			A.save_.lngs[1] = (long)A.save_.lngs[1] + 3600 * 1000L;
			A.Update(0);
			Assert.InRange(m.waitSecond_, 10798L, 10800L);
			A.save_.lngs[1] = (long)A.save_.lngs[1] + 3 * 3600 * 1000L;
			A.Update(0);
			Assert.Equal(-1L, m.waitSecond_);
		}

		[Fact]
		public void ExperienceRaisesTheLevelByTheLevelUpTable()
		{
			A.NewGame(0, "小明");
			Human h = new Human(0, 0);
			// levelup_table.txt group 0: level 1 needs 10, level 2 needs 40
			Assert.Equal(10, h.GetNextExp(1));
			h.AddExp(9);
			Assert.Equal(new[] { 1, 9 }, new[] { h.GetLevel(), (int)h.exp_ });
			h.AddExp(1 + 40 + 5);
			Assert.Equal(new[] { 3, 5 }, new[] { h.GetLevel(), (int)h.exp_ });
			h.AddExp(1000000);
			Assert.Equal(h.GetLevelMax(), h.GetLevel());
		}
	}
}
