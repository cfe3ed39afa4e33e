/*
 * Drives the fairy, the adventure bubble and the options panel through taps and clicks, checking
 * that rewards reach AccountManager and that counters and sound switches follow. Random.InitState
 * with a fixed seed makes the random appearances repeat from run to run, so the tap loops end the
 * same way each time.
 */
using System;
using System.Numerics;
using UnityEngine;
using Xunit;

public class FairyAdOptionTests : PlayTest
{
	static bool Active(string name) { return GameObject.Find(name) != null; }

	/// <summary>
	/// Taps at most 400 times and stops as soon as done holds; the final assert fails the test if
	/// the condition never came.
	/// </summary>
	void TapUntil(Func<bool> done)
	{
		for (int i = 0; i < 400 && !done(); i++) Host.Tap();
		Assert.True(done());
	}

	[Fact]
	public void FairyAppearsOnAKillAndItsTapPaysGoldAfterTheAd()
	{
		UnityEngine.Random.InitState(1);
		Fairy fairy = Singleton<ObjectManager>.Instance.GetFairyScript();
		TapUntil(() => fairy.IsActive());
		// Tapping the fairy before it can be touched would not open FairyUI, so the frames come
		// first and IsTouchable is checked.
		Host.Frames(70); // flies in, then waits to be touched
		Assert.True(fairy.IsTouchable());
		BigInteger gold = Account.GetCurrentGold();
		Host.Tap();
		Assert.False(fairy.IsActive());
		Assert.True(Active("FairyUI"));
		Assert.Equal(1, (int)Singleton<SystemManager>.Instance.GetFairy());

		// The reward is read from the popup's label instead of being fixed, so the gold check
		// holds for whatever amount was offered.
		BigInteger reward = BigInteger.Parse(TextOf("FairyValueText"));
		Assert.True(Host.Click("FairyOkButton"));
		Host.Frames(120);
		Assert.False(Active("FairyUI"));
		Assert.Equal(gold + reward, Account.GetCurrentGold());

		// the fairy is gone: a tap attacks again and opens nothing
		BigInteger hp = Singleton<ObjectManager>.Instance.GetBossScript().GetCurrentHp();
		Host.Tap();
		Assert.False(Active("FairyUI"));
		Assert.True(Singleton<ObjectManager>.Instance.GetBossScript().GetCurrentHp() < hp);
	}

	[Fact]
	public void AdventureBubbleOpensItsPopupAndBothChoicesPay()
	{
		UnityEngine.Random.InitState(2);
		// the table's rates share one roll: fairy 60 of 100, adventure 40 of 100
		int fairy = 0, adventure = 0;
		// Both types are rolled 1000 times with the seed above; each range allows 60 either side
		// of the expected 600 and 400.
		for (int i = 0; i < 1000; i++)
		{
			if (Singleton<DataManager>.Instance.CheckAdvertismentRate(GameData.Advertisement.Type.Fairy)) fairy++;
			if (Singleton<DataManager>.Instance.CheckAdvertismentRate(GameData.Advertisement.Type.Adventure)) adventure++;
		}
		Assert.InRange(fairy, 540, 660);
		Assert.InRange(adventure, 340, 460);
		Assert.False(Active("IngameADUI"));
		TapUntil(() => Active("IngameADUI"));
		Assert.True(Host.Click("IngameADUI"));
		Assert.False(Active("IngameADUI"));
		Host.Frames(120); // the kill's coin lands
		BigInteger gold = Account.GetCurrentGold(), leaf = Account.GetCurrentIap();
		// The plain choice pays gold only: the Iap balance is checked to stay as it was.
		BigInteger plain = BigInteger.Parse(TextOf("ADPopupRewardText"));
		Assert.True(Host.Click("ADPopupRewardButton"));
		Host.Frames(120);
		Assert.False(Active("ADPopupUI"));
		Assert.Equal(gold + plain, Account.GetCurrentGold());
		Assert.Equal(leaf, Account.GetCurrentIap());

		TapUntil(() => Active("IngameADUI"));
		Assert.True(Host.Click("IngameADUI"));
		Host.Frames(120);
		gold = Account.GetCurrentGold(); leaf = Account.GetCurrentIap();
		BigInteger watched = BigInteger.Parse(TextOf("ADPopupAdRewardText")), bonus = BigInteger.Parse(TextOf("ADPopupAdBonusText"));
		// The ad choice must offer more gold than the plain one and a positive Iap bonus, and both
		// are paid in full.
		Assert.True(watched > plain && bonus > 0);
		Assert.True(Host.Click("ADPopupAdRewardButton"));
		Host.Frames(120);
		Assert.False(Active("ADPopupUI"));
		Assert.Equal(gold + watched, Account.GetCurrentGold());
		Assert.Equal(leaf + bonus, Account.GetCurrentIap());
	}

	[Fact]
	public void OptionsSwapTheSoundButtonsAndShowTheStatistics()
	{
		for (int i = 0; i < 3; i++) Host.Tap();
		SoundManager sound = Singleton<SoundManager>.Instance;
		AudioSource bgm = sound.GetComponent<AudioSource>();
		Assert.True(bgm.isPlaying);
		Assert.True(Host.Click("OptionButton"));
		Host.Frames(2);
		Assert.Equal("3", TextOf("OptionTabText"));
		Assert.Equal("0", TextOf("OptionFairyText"));

		// Only one button of each pair takes a click: while music plays OptionBgmOnButton is the
		// clickable one and stops it, after which the pair swaps and OptionBgmOffButton starts it
		// again.
		Assert.False(Host.Click("OptionBgmOffButton"));
		Assert.True(Host.Click("OptionBgmOnButton"));
		Host.Frames(1);
		Assert.False(sound.GetBGM());
		Assert.False(bgm.isPlaying);
		Assert.False(Host.Click("OptionBgmOnButton"));
		Assert.True(Host.Click("OptionBgmOffButton"));
		Host.Frames(1);
		Assert.True(bgm.isPlaying);

		// The effect buttons swap the same way as the music pair.
		Assert.True(Host.Click("OptionEffectOnButton"));
		Host.Frames(1);
		Assert.False(sound.GetEffect());
		Assert.False(Host.Click("OptionEffectOnButton"));
		Assert.True(Host.Click("OptionEffectOffButton"));
		Host.Frames(1);
		Assert.True(sound.GetEffect());
		Assert.True(Host.Click("OptionCloseButton"));
		Assert.False(Active("OptionUI"));
	}
}
