using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BattleTests : PlayTest
{
	/// <summary>
	/// The stage manager read fresh each time, so a restart in the same test sees the new instance.
	/// </summary>
	static StageManager Stage { get { return Singleton<StageManager>.Instance; } }
	static Boss Enemy { get { return Singleton<ObjectManager>.Instance.GetBossScript(); } }
	static bool Shown(string name) { return Find<Component>(name) != null; }
	/// <summary>
	/// The invariant culture reads the label's decimal point the same under any device culture.
	/// </summary>
	static float BossTime() { return float.Parse(TextOf("TextBossTime"), System.Globalization.CultureInfo.InvariantCulture); }

	/// <summary>Taps until the current enemy dies, then lets the next one come.</summary>
	void Kill()
	{
		// The enemy is captured once. The loop stops when the boss script is replaced by the next
		// enemy, when its HP reaches 0, or after 300 taps, so a stuck enemy cannot hang the test.
		Boss enemy = Enemy;
		for (int i = 0; i < 300 && Enemy == enemy && enemy.GetCurrentHp() > 0; i++) Host.Tap();
		// These frames let the next enemy come in before the caller reads the stage.
		Host.Frames(20);
	}

	[Fact]
	public void ATapHurtsTheEnemy()
	{
		Host.Tap();
		Host.Frames(10);
		Assert.Equal("HP 9", TextOf("TextHp"));
		// A fill of 0.9 is 9 of 10 HP, checked to 2 decimals.
		Assert.Equal(0.9f, Find<Image>("ImageHp").fillAmount, 2);
		Assert.Equal("-1", TextOf("DamageText(Clone)"));

		// two fingers lift at once: each is reported at its own place
		var ends = new List<Vector2>();
		Find<TouchEvent>("PlayScene")._touchEndEvent += touches => ends.AddRange(touches);
		Input.touches = new[] { new Touch { position = new Vector2(10, 20), phase = TouchPhase.Ended }, new Touch { position = new Vector2(30, 40), phase = TouchPhase.Ended } };
		Host.Frame();
		// Clearing the touches keeps later frames from seeing the same two ended touches.
		Input.touches = new Touch[0];
		Assert.Equal(new[] { new Vector2(10, 20), new Vector2(30, 40) }, ends);
	}

	[Fact]
	public void EffectsStartAfreshEachTimeTheyAreUsed()
	{
		// a billboard effect faces the camera from its first frame
		GameData.Effect.Data billboard = Singleton<DataManager>.Instance.GetEffectData("levelup").Value;
		billboard._type = GameData.Effect.Type.Billbaord_2D;
		Assert.NotNull(Singleton<ObjectManager>.Instance.CreateGameEffect(billboard, Vector3.zero, Quaternion.identity));
		Host.Frames(2);
		Assert.Empty(Engine.Exceptions);

		// a pooled effect waits its event time again, then fades, each time it is taken from the pool
		var fade = new GameObject("Fade").AddComponent<ReleasePool>();
		// With a 1 s event time and a 1 s fade, 130 frames are enough to finish both.
		fade._eventTime = 1; fade._visibilityTime = 1;
		Host.Frames(130);
		Assert.True(fade.CheckReadyToDestroy());
		// Going inactive and then active again is the reuse being checked.
		fade.gameObject.SetActive(false);
		fade.gameObject.SetActive(true);
		// These 90 frames are fewer than the 130 that were enough, so the object is not ready only
		// if its timers started over.
		Host.Frames(90);
		Assert.False(fade.CheckReadyToDestroy());
	}

	[Fact]
	public void KillsPayGoldAndLeadToTheBossAndToTreasureBoxes()
	{
		Kill();
		Assert.Equal("5", TextOf("TextGold"));
		if (Stage.GetCurrentMode() == StageManager.Mode.Special) Kill(); // a treasure box came first
		Assert.Equal("1-1 2/5", TextOf("TextStage"));
		Assert.Equal("HP 10", TextOf("TextHp"));
		// A large attack buff makes each kill up to the boss take few taps.
		Singleton<ObjectManager>.Instance.GetPlayerScript().AddBuff("test", "power", null, GameData.Attribute.Type.ADUP, 0, 1000, 0);
		for (int i = 0; i < 20 && Stage.GetCurrentMode() != StageManager.Mode.Boss; i++) Kill();
		Assert.Equal("1-1", TextOf("TextStage"));
		Assert.Equal("HP 100", TextOf("TextHp"));
		// a timed treasure box comes now and then after a normal enemy (boss left: normal enemies go on)
		Assert.True(Host.Click("ExitButton"));
		// A box comes only now and then, so up to 80 kills are allowed.
		for (int i = 0; i < 80 && Stage.GetCurrentMode() != StageManager.Mode.Special; i++) Kill();
		Assert.Equal("HP 30", TextOf("TextHp"));
		Assert.True(Shown("TextBossTime"));
		var gold = Account.GetCurrentGold(); var leaves = Account.GetCurrentIap();
		Kill();
		Host.Frames(30);
		// The box pays either 25 gold or 2 leaves, so either change passes.
		Assert.True(Account.GetCurrentGold() == gold + 25 || Account.GetCurrentIap() == leaves + 2);
		// The boss was left, so after the box the stage is back in Fail mode.
		Assert.Equal(StageManager.Mode.Fail, Stage.GetCurrentMode());
	}

	[Fact]
	public void TheBossIsTimedFailsAndIsRematchedPlainOrWithTheAdsExtraTime()
	{
		for (int i = 0; i < 20 && Stage.GetCurrentMode() != StageManager.Mode.Boss; i++) Kill();
		// Some frames have run since the boss came, so the timer is a little under 30.
		Assert.InRange(BossTime(), 25f, 30f);
		Assert.False(Shown("RematchButton"));
		Engine.Frame(31f); // the boss's 30 s pass
		Host.Frames(2);
		Assert.Equal(StageManager.Mode.Fail, Stage.GetCurrentMode());
		Assert.False(Shown("TextBossTime"));
		Assert.False(Shown("ExitButton"));
		Assert.True(Host.Click("RematchButton"));
		// Watching the ad offers 10 extra seconds.
		Assert.Equal("+10", TextOf("BossAdAdValueText"));
		Assert.True(Host.Click("BossAdStartButton"));
		Assert.Equal(StageManager.Mode.Boss, Stage.GetCurrentMode());
		Assert.False(Shown("BossAdUI"));
		Assert.InRange(BossTime(), 25f, 30f);
		Assert.True(Host.Click("ExitButton"));
		Assert.Equal(StageManager.Mode.Fail, Stage.GetCurrentMode());
		// The second rematch only needs to open the popup, so its result is not checked.
		Host.Click("RematchButton");
		Assert.True(Host.Click("BossAdAdStartButton"));
		Host.Frames(3); // the ad plays to its end
		// 30 s plus the ad's 10 s, less the frames already run.
		Assert.InRange(BossTime(), 35f, 40f);
		Assert.Equal("HP 100", TextOf("TextHp"));
		// the Assassin buff raises the damage bosses take
		Singleton<ObjectManager>.Instance.GetPlayerScript().AddBuff("test", "assassin", null, GameData.Attribute.Type.Assassin, 0, 100, 0);
		for (int i = 0; i < 3 && Enemy.GetCurrentHp() == 100; i++) { Host.Tap(); Host.Frames(10); } // a waiting fairy takes a tap
		// The one tap that landed took 2 HP, not the plain 1 seen in the first test.
		Assert.Equal("HP 98", TextOf("TextHp"));
		var gold = Account.GetCurrentGold();
		Kill();
		Assert.Equal("1-2 1/5", TextOf("TextStage"));
		// A first boss kill moves the stage to 1-2 and pays 50 gold.
		Assert.Equal(gold + 50, Account.GetCurrentGold());
	}

	[Fact]
	public void CombosShowTheirCountALabelEachHundredAndFeverAtFiveHundred()
	{
		for (int i = 0; i < 3; i++) Host.Tap();
		Assert.Equal("3", TextOf("IngameComboComboCount"));
		ComboManager combo = Singleton<ComboManager>.Instance;
		// Calling TabEvent directly reaches 100 quickly, without running frames for each tap.
		for (int i = 3; i < 100; i++) combo.TabEvent(); // the combo step of a tap, without its frames
		Host.Frames(1);
		Assert.Equal("100", TextOf("IngameComboComboCount"));
		Assert.Equal("combo_1", Find<Image>("IngameComboComboName").overrideSprite.name);
		for (int i = 100; i < 499; i++) combo.TabEvent();
		// At 499 fever is still off; the 500th combo, from a real tap, turns it on.
		Assert.False(combo.IsFever());
		Host.Tap();
		Assert.True(combo.IsFever());
		Assert.Equal("FEVER!", TextOf("NoticeTitleText"));
		Assert.True(Shown("IngameFeverUI"));
		// Fever adds 20 to the sum of attack-up buffs.
		Assert.Equal(20, Singleton<ObjectManager>.Instance.GetBuffSum(GameData.Attribute.Type.ADUP));
		Host.Frames(10);
		var hp = Enemy.GetCurrentHp();
		Host.Frames(30); // fever taps by itself
		Assert.True(Enemy.GetCurrentHp() < hp);
		// TabGod is counted once, at the 11th combo label (combo 1100)
		for (int i = 500; i < 1100; i++) combo.TabEvent();
		XmlElement totals = Singleton<AchievementManager>.Instance.Save(new XmlDocument());
		Assert.Equal("2", totals.GetAttribute("ComboEvent"));
		Assert.Equal("1", totals.GetAttribute("TabGod"));
	}
}
