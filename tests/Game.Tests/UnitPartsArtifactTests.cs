/*
 * Drives the unit, parts and artifact screens through clicks and checks manager state and labels
 * after each step. A click returns false when the action is refused. So a test usually first shows
 * a refusal with an empty wallet, then funds the account and waits a frame before it tries again.
 * Units are summoned, upgraded, raised by the +10 button and reborn at level 1000. Parts unlock by
 * purchase, hero level and boss kills. Artifacts are bought, upgraded, sold and counted in the
 * book.
 */
using System.Linq;
using System.Numerics;
using Xunit;

public class UnitPartsArtifactTests : PlayTest
{
	/// <summary>
	/// Shorthand for the minion singleton; unit index 1 is the only unit these tests touch.
	/// </summary>
	static MinionManager Units { get { return Singleton<MinionManager>.Instance; } }

	[Fact]
	public void AUnitIsSummonedUpgradedAndShownAndFightsByItself()
	{
		Host.Click("UnitTabButton");
		Assert.Equal("20", TextOf("UnitSummonCostLable"));
		Assert.False(Host.Click("UnitSummonButton"));                  // no gold: refused
		Assert.Equal(0, (int)Units.GetLevel(1));

		Account.AddGold(100000);
		Host.Frames(1);
		string hp = TextOf("TextHp");
		BigInteger next = Units.GetNextDPS(1);                         // what the summon will give
		Assert.True(Host.Click("UnitSummonButton"));
		Assert.Equal(next, Units.GetDPS(1));
		// The summon costs the 20 shown on the label, so 100000 - 20 = 99980.
		Assert.Equal(99980, (int)Account.GetCurrentGold());
		Assert.Equal("1", TextOf("UnitLevelLable"));
		Assert.Equal("21", TextOf("UnitUpgradeCostLabel"));
		// 150 frames give the minion time to attack; the test only checks that the HP text
		// changed.
		Host.Frames(150);
		Assert.NotEqual(hp, TextOf("TextHp"));                          // the minion attacks on its own

		Assert.True(Host.Click("UnitUpgradeButton"));
		Assert.Equal("DPS 3", TextOf("UnitInfoLabel"));
		// its first level-up recomputes its power
		Assert.Equal(Units.GetDPS(1), Singleton<ObjectManager>.Instance.GetMinionScript(1).GetCurrentPower());

		Assert.True(Host.Click("UnitUpgradeButton"));                  // two upgrades bring the +10 button
		Assert.Equal("+10", TextOf("UnitEasyLevelText"));
		// The summon gives level 1 and the two upgrades reach 3, so one +10 click lands on 13.
		Assert.True(Host.Click("UnitEasyButton"));
		Assert.Equal("13", TextOf("UnitLevelLable"));

		Assert.True(Host.Click("UnitInfoButton"));
		Assert.Equal("13", TextOf("UnitInfoLevelText"));
		Assert.Equal("Knight", TextOf("UnitInfoNameText"));
		Assert.StartsWith("Power Up Lv.2", TextOf("UnitInfoSkillText"));
	}

	[Fact]
	public void AUnitAtTheTopLevelIsRebornAfterTheConfirm()
	{
		// 10^40 gold, so no purchase on the way to the top level can be refused.
		Account.AddGold(BigInteger.Pow(10, 40));
		Host.Click("UnitTabButton");
		Host.Click("UnitSummonButton"); Host.Click("UnitUpgradeButton"); Host.Click("UnitUpgradeButton");
		// Level 3 plus a hundred +10 clicks would reach 1003, yet the level ends at exactly 1000.
		// The cap holds, and clicks at the cap still return true.
		for (int i = 0; i < 100; i++) Assert.True(Host.Click("UnitEasyButton"));
		Assert.Equal(1000, (int)Units.GetLevel(1));
		// Integer half of the top-level DPS; both the rebirth popup text and the DPS after rebirth
		// are compared with it.
		BigInteger half = Units.GetDPS(1) / 2;
		Host.Frames(1);
		// After a frame of refresh, the round image shows the rebirth sprite at the top level.
		Assert.Equal("UnitRebornSprite", Find<UnityEngine.UI.Image>("UnitRoundImage").overrideSprite.name);

		Assert.True(Host.Click("UnitRebornButton"));
		Assert.Equal("DPS " + half.ToUnitString(), TextOf("UnitRebornDpsText"));
		Assert.True(Host.Click("UnitRebornCloseButton"));              // cancel: nothing changes
		Assert.Equal(1000, (int)Units.GetLevel(1));

		Assert.True(Host.Click("UnitRebornButton"));
		Assert.True(Host.Click("UnitRebornRebornButton"));
		// Confirming resets the level to 1 and raises the reborn count to 1.
		Assert.Equal(1, (int)Units.GetLevel(1));
		Assert.Equal(1, (int)Units.GetReborn(1));
		Assert.Equal(half, Units.GetDPS(1));
		Assert.Equal("1", TextOf("UnitLevelLable"));
		Assert.Equal("Knight", TextOf("UnitNameLabel"));
	}

	[Fact]
	public void PartsAreMountedForLeavesRefusedWhenShortAndUnlockedByProgress()
	{
		HeroManager.Parts parts = Singleton<HeroManager>.Instance.GetParts();
		Assert.True(Host.Click("PartsButton"));
		Assert.True(Host.Click("PartsHeadButton"));
		Assert.Equal("10", TextOf("PartsMountCostText"));
		Assert.False(Host.Click("PartsMountButton"));                  // no leaves: refused
		Account.AddIap(60);
		Host.Frames(1);
		Assert.True(Host.Click("PartsMountButton"));
		Assert.Equal("wizard_hat", parts.GetMountName(GameData.Parts.Type.Head));
		// The hat takes 10 of the 60 leaves, leaving 50 for the crown attempt that follows.
		Assert.Equal(50, (int)Account.GetCurrentIap());
		Assert.False(Host.Click("PartsMountButton#2"));                // the star crown costs 200
		Assert.Equal("wizard_hat", parts.GetMountName(GameData.Parts.Type.Head));

		Host.Click("PartsCloseButton");
		Account.AddGold(1000);
		Host.Click("HeroTabButton");
		// Four upgrades take the hero to level 5. The unchanged 50 leaves below show that this
		// unlock costs nothing.
		for (int i = 0; i < 4; i++) Host.Click("HeroUpgradeButton");   // hero level 5 unlocks the oak staff
		Assert.Equal("oak_staff", parts.GetMountName(GameData.Parts.Type.Weapon));
		Assert.Equal(50, (int)Account.GetCurrentIap());

		StageManager stage = Singleton<StageManager>.Instance;          // the third boss kill unlocks the crystal staff at once
		// Taps and waits until three bosses have fallen. The 3000-round bound keeps a stalled
		// fight from hanging the test.
		for (int i = 0; i < 3000 && stage.GetBossKillCount() < 3; i++) { Host.Tap(); Host.Frames(2); }
		Assert.Equal(3, (int)stage.GetBossKillCount());
		Assert.Equal("crystal_staff", parts.GetMountName(GameData.Parts.Type.Weapon));
	}

	[Fact]
	public void ArtifactsAreBoughtUpgradedSoldAndBookedForPoints()
	{
		HeroManager.Artifact artifact = Singleton<HeroManager>.Instance.GetArtifact();
		Player player = Singleton<ObjectManager>.Instance.GetPlayerScript();
		Host.Click("ArtifactTabButton");
		Assert.False(Host.Click("ArtifactBuyButton"));                 // no points: refused
		Account.SetCurrentPoint(4);
		Host.Frames(1);
		// With 4 points, a cost of 1 and then 3 leaves the 0 checked below.
		Assert.True(Host.Click("ArtifactBuyButton"));                  // costs 1, the next 3
		Assert.True(Host.Click("ArtifactBuyButton"));
		Assert.Equal(2, artifact.GetCount());
		Assert.Equal(0, (int)Account.GetCurrentPoint());
		string first = artifact.GetMountNameArray()[0];
		// A held artifact shows up as a player buff with the same name; after the sale that buff
		// must be gone.
		Assert.Contains(player._buffList, b => b._skillName == first);
		Assert.False(Host.Click("ArtifactUpgradeButton"));             // costs 2 points
		Account.SetCurrentPoint(2);
		Host.Frames(1);
		Assert.True(Host.Click("ArtifactUpgradeButton"));
		Assert.Equal(2, (int)artifact.GetLevel(first));
		Assert.Equal("2", TextOf("ArtifactLevelText"));

		Assert.True(Host.Click("ArtifactSellButton"));                 // returns 3 + 2 points for 20 leaves
		Assert.Equal("5", TextOf("ArtifactSellPointText"));
		Assert.False(Host.Click("ArtifactSellSellButton"));            // no leaves: refused
		Account.AddIap(20);
		Host.Frames(1);
		Assert.True(Host.Click("ArtifactSellSellButton"));
		Assert.Equal(1, artifact.GetCount());
		// The sale turns 0 points into 5 and 20 leaves into 0, and one artifact remains.
		Assert.Equal(5, (int)Account.GetCurrentPoint());
		Assert.Equal(0, (int)Account.GetCurrentIap());
		Assert.DoesNotContain(player._buffList, b => b._skillName == first);

		Assert.True(Host.Click("ArtifactBookButton"));
		// With one artifact left, the book total reads 1/8.
		Assert.Equal("1/8", TextOf("ArtifactBookTotalText"));
	}
}
