/*
 * Exercises the hero panel and HeroManager: plain and ten-level upgrades paid in gold, skill
 * unlocks onto the skill bar with their buffs and cooldowns, the aura's gold per tap, skill level
 * limits, and reborn. Some tests restart with Start on the same save folder to check what the save
 * keeps.
 */
using GameData;
using Xunit;

public class HeroTests : PlayTest
{
	static HeroManager Hero { get { return Singleton<HeroManager>.Instance; } }

	[Fact]
	public void LevelUpAndTheTenLevelButtonSpendGold_RefusedWhenShort()
	{
		Host.Click("FoldButton");
		// The starting gold is too little for an upgrade; the frame after AddGold lets the button
		// become clickable.
		Assert.False(Host.Click("HeroUpgradeButton"));
		Account.AddGold(1000);
		Host.Frames(1);
		Assert.True(Host.Click("HeroUpgradeButton"));
		Assert.Equal("2", TextOf("HeroLevelText"));
		Assert.Equal("Tap damage 2", TextOf("HeroInfoText"));
		// Level 2 cost 5 of the 1000 gold, leaving 995, and the next level is quoted at 6.
		Assert.Equal("6", TextOf("HeroUpgradeCostText"));
		Assert.Equal(995, (int)Account.GetCurrentGold());

		Host.Click("HeroUpgradeButton");
		// The expected balance uses GetEasyCost read before the click, so the test checks that the
		// ten-level button charges exactly its quote; from level 3 it reaches 13.
		var gold = Account.GetCurrentGold() - Hero.GetEasyCost();
		Assert.True(Host.Click("HeroEasyButton"));
		Assert.Equal(13, (int)Hero.GetLevel());
		Assert.Equal(gold, Account.GetCurrentGold());

		Account.SetCurrentGold(5);
		Host.Frames(1);
		Assert.False(Host.Click("HeroUpgradeButton"));
		Assert.False(Host.Click("HeroEasyButton"));
		Assert.Equal(13, (int)Hero.GetLevel());
	}

	[Fact]
	public void AnUnlockedSkillIsOnTheBar_BuffMeteorAndCooldown()
	{
		Account.AddGold(1000000);
		Host.Click("FoldButton");
		// This button is refused before the hero has levels; the two upgrades and two ten-level
		// clicks that follow raise the hero enough for both unlock clicks to pass.
		Assert.False(Host.Click("HeroUpgradeButton#2"));
		Host.Click("HeroUpgradeButton");
		Host.Click("HeroUpgradeButton");
		Host.Click("HeroEasyButton");
		Host.Click("HeroEasyButton");
		Assert.True(Host.Click("HeroUnlockButton#1"));
		Assert.True(Host.Click("HeroUnlockButton#1"));
		// Unlocked skills take the bar's icons in unlock order, and the third icon stays empty.
		Assert.Equal("berserker", Find<SkillIconItemUI>("SkillIcon_1")._skillData.Value._name);
		Assert.Equal("meteor", Find<SkillIconItemUI>("SkillIcon_2")._skillData.Value._name);
		Assert.Null(Find<SkillIconItemUI>("SkillIcon_3")._skillData);

		var objects = Singleton<ObjectManager>.Instance;
		Player player = objects.GetPlayerScript();
		Assert.True(Host.Click("SkillIcon_1"));
		Assert.Equal(100, (int)objects.GetBuffSum(Attribute.Type.Berserker));
		Host.Click("SkillIcon_2");
		Host.Frames(120);
		Assert.Equal(1, (int)Singleton<SystemManager>.Instance.GetEnemy());
		// Clicks during a cooldown are not counted: four clicks so far leave the skill counter at
		// 2.
		Assert.Equal(Player.MountActiveSkill.State.Delaying, player.FindMountActiveSkill("meteor").GetCurrentState());
		Host.Click("SkillIcon_1");
		Host.Click("SkillIcon_2");
		Assert.Equal(2, (int)Singleton<SystemManager>.Instance.GetSkill());

		// Two CoolTimeDecrease(50) calls, each followed by a frame, end meteor's cooldown, so the
		// next click is the third counted use and matches the SkillUse achievement total.
		player.CoolTimeDecrease(50);
		Host.Frames(1);
		player.CoolTimeDecrease(50);
		Host.Frames(1);
		Host.Click("SkillIcon_2");
		Assert.Equal(3, (int)Singleton<SystemManager>.Instance.GetSkill());
		Assert.Equal("3", Singleton<AchievementManager>.Instance.Save(new System.Xml.XmlDocument()).GetAttribute("SkillUse"));

		// The skill bar is rebuilt from the save after the restart.
		Host.Pause();
		Start();
		Assert.Equal("meteor", Find<SkillIconItemUI>("SkillIcon_2")._skillData.Value._name);
	}

	[Fact]
	public void TheReinforceAuraPaysItsTapGoldOnceATap()
	{
		Hero.GetSkill().LevelUp("reinforceaura");
		Player player = Singleton<ObjectManager>.Instance.GetPlayerScript();
		player.UseActiveSkill("reinforceaura");
		Assert.Equal(Player.MountActiveSkill.State.Running, player.FindMountActiveSkill("reinforceaura").GetCurrentState());
		player.AddBuff("test", "aura_gold", null, Attribute.Type.REINFORCEAURA_GOLD, 0, 1000, -1);
		// One tap under the running aura and the REINFORCEAURA_GOLD buff is expected to pay
		// exactly ten times the player's _power once the 120 frames have passed.
		var gold = Account.GetCurrentGold() + player._power * 10;
		Host.Tap();
		Host.Frames(120);
		Assert.Equal(gold, Account.GetCurrentGold());
	}

	[Fact]
	public void AnActiveSkillsTenLevelsStartAtTheUnlockPriceAndStopAtTheTopLevel()
	{
		HeroManager.Skill skills = Hero.GetSkill();
		// The next cost after ten level-ups is recorded; after Reborn a single ten-level step
		// reaches level 10 and must quote that same cost again.
		for (int i = 0; i < 10; i++) skills.LevelUp("berserker");
		var cost = skills.GetCost("berserker");
		skills.Reborn();
		skills.EasyLevelUp("berserker");
		Assert.Equal(10, (int)skills.GetLevel("berserker"));
		Assert.Equal(cost, skills.GetCost("berserker"));

		// Ten plus 98 ten-level steps make 990 and five plain ones 995, so only 5 levels remain
		// and the last step stops at 1000.
		for (int i = 0; i < 98; i++) skills.EasyLevelUp("berserker");
		for (int i = 0; i < 5; i++) skills.LevelUp("berserker");
		Assert.Equal(5, (int)skills.GetEasyLevel("berserker"));
		skills.EasyLevelUp("berserker");
		Assert.Equal(1000, (int)skills.GetLevel("berserker"));
	}

	[Fact]
	public void RebornResetsHeroAndMinionsForPoints_KeptAfterARestart()
	{
		// Ten ten-level steps per slot, and nine pairs of ten plus one hero levels taking the hero
		// from 1 to 100, give the progress that reborn pays 1 point for.
		for (int slot = 1; slot <= Define.UNIT_SLOT_MAX; slot++)
			for (int i = 0; i < 10; i++) Singleton<MinionManager>.Instance.EasyLevelUp(slot);
		for (int i = 0; i < 9; i++) { Hero.EasyLevelUp(); Hero.LevelUp(); }
		Host.Click("FoldButton");
		Assert.True(Host.Click("HeroRebornButton"));
		Assert.Equal("1", TextOf("RebornPointText"));
		Assert.True(Host.Click("RebornButton"));
		Assert.Equal(1, (int)Hero.GetLevel());
		Assert.Equal(0, (int)Singleton<MinionManager>.Instance.GetLevel(1));
		Assert.Equal("1", TextOf("TextPoint"));
		Assert.Equal("1-1 1/5", TextOf("TextStage"));
		// The reborn button refuses right after a reborn.
		Assert.False(Host.Click("HeroRebornButton"));

		// The reborn count, a max level of 100 and the point all survive the restart.
		Start();
		Assert.Equal(1, (int)Hero.GetRebornCount());
		Assert.Equal(100, (int)Hero.GetMaxLevel());
		Assert.Equal(1, (int)Account.GetCurrentPoint());
	}
}
