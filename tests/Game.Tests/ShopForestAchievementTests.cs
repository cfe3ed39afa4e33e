using System.IO;
using System.Xml;
using Xunit;

public class ShopForestAchievementTests : PlayTest
{
	static AfforestManager Forest { get { return Singleton<AfforestManager>.Instance; } }

	[Fact]
	public void ShopAdGivesLeavesThatBuyGoldAndAKill_CashIsRefusedUnpaid()
	{
		Host.Click("ShopTabButton");
		Assert.False(Host.Click("ShopIapButton"));          // gold pack: 10 leaves, none held
		Assert.True(Host.Click("ShopAdButton#2"));          // free leaves: an ad
		Assert.False(Host.Click("ShopAdButton#2"));         // refused while the video plays
		Host.Frames(2);
		// The ad pays 3 leaves.
		Assert.Equal(3, (int)Account.GetCurrentIap());

		// 3 + 12 = 15 leaves; the gold pack takes 10 and the instant kill 5, leaving 0.
		Account.AddIap(12);
		Host.Frames(1);
		var bossGold = Singleton<StageManager>.Instance.GetCurrentBossGold();
		Assert.True(Host.Click("ShopIapButton"));
		// The gold pack pays 1000 times the current boss gold.
		Assert.Equal(bossGold * 1000, Account.GetCurrentGold());
		Assert.True(Host.Click("ShopIapButton#2"));         // instant kill
		Host.Frames(30);
		Assert.Equal(1, (int)Singleton<SystemManager>.Instance.GetEnemy());
		Assert.Equal(0, (int)Account.GetCurrentIap());

		Assert.True(Host.Click("ShopCashButton"));          // leaf pack: the store answers unpaid
		Assert.True(Host.Click("ShopCashButton#2"));        // ad removal: likewise
		Host.Frames(2);
		Assert.Equal(0, (int)Account.GetCurrentIap());
		// No payment was made, so ads stay on.
		Assert.Contains("block_ad=\"False\"", Account.Save());
	}

	[Fact]
	public void ForestGrowsByTaps_TimeAdHalvesTheWait_RewardOnlyWhenTheTimeIsUp_AdDoublesIt()
	{
		for (int i = 0; i < 20; i++) Host.Tap();
		Assert.Equal("20", TextOf("AfforestTextAfforestTabCount"));
		// 20 taps show as 2%, so 1000 taps would be 100%.
		Assert.EndsWith("(2%)", TextOf("AfforestTextAfforestPrecent"));

		Assert.True(Host.Click("AfforestInfoButton"));
		Host.Frames(1);
		Assert.False(Host.Click("AfforestInfoRewardButton"));   // refused: the forest is still growing
		Assert.False(Host.Click("AfforestInfoRewardAdButton"));
		long wait = Forest.GetAfforestTimeSec();
		Assert.True(Host.Click("AfforestInfoTimeAdButton"));
		Host.Frames(3);
		// The wait is halved, with 2 s of slack below for the frames run and rounding.
		Assert.InRange(Forest.GetAfforestTimeSec(), wait / 2 - 2, wait / 2 + 1);
		// Three time ads are offered; one has been used.
		Assert.Equal("2", TextOf("AfforestInfoTimeAdCountText"));
		for (int i = 0; i < 2; i++) { Assert.True(Host.Click("AfforestInfoTimeAdButton")); Host.Frames(3); }
		Assert.Null(Find<UnityEngine.UI.Text>("AfforestInfoTimeAdCountText"));            // hidden with its button after the last time ad
		Assert.Null(Find<UnityEngine.UI.Text>("AfforestTextAfforestAdCount"));

		// The player comes back an hour later.
		void StartedAnHourEarlier(XmlElement forest) => forest.SetAttribute("start_time", (long.Parse(forest.GetAttribute("start_time")) - 3600 * 1000L).ToString());
		Host.Pause();
		string file = Path.Combine(Data, "temp.xml");
		var save = new XmlDocument();
		save.LoadXml(File.ReadAllText(file));
		StartedAnHourEarlier((XmlElement)save.SelectSingleNode("account/afforest"));
		File.WriteAllText(file, save.OuterXml);
		Start();

		Assert.True(Host.Click("AfforestInfoButton"));
		Host.Frames(1);
		// The plain reward is 1 leaf; the ad doubles it to 2.
		Assert.Equal("1", TextOf("AfforestInfoRewardValueText"));
		Assert.Equal("2", TextOf("AfforestInfoRewardAdValueText"));
		Assert.True(Host.Click("AfforestInfoRewardAdButton"));
		Host.Frames(3);
		Assert.Equal(2, (int)Account.GetCurrentIap());
		Assert.Equal(1, Forest.GetTabCount());
		Assert.Equal("0", TextOf("AfforestTextAfforestTabCount"));
		Assert.False(Host.Click("AfforestInfoRewardButton"));   // the wait starts again

		// the next hour passes with the popup open: after that reward the time ads are offered again
		XmlElement saved = Forest.Save(new XmlDocument());
		StartedAnHourEarlier(saved);
		Forest.Load(saved);
		Host.Frames(1);
		Assert.True(Host.Click("AfforestInfoRewardButton"));
		Host.Frames(1);
		Assert.True(Host.Click("AfforestInfoTimeAdButton"));
	}

	[Fact]
	public void AchievementsRecordAKill_SigningInFromTheButtonIsRemembered()
	{
		Singleton<SocialManager>.Instance.ResetAllAchievements();   // signed in at start (cloud)
		for (int i = 0; i < 40 && TextOf("TextStage") == "1-1 1/5"; i++) Host.Tap();
		Assert.True(Host.Click("AchievementButton"));               // shows the list
		// One kill is one step.
		Assert.Equal(1, GooglePlayManager.Instance.GetAchievement("ach_enemy_kill").CurrentSteps);
		// Being signed in at start does not count; only a sign-in made from the button is
		// remembered.
		Assert.False(Account.IsSocial());

		GooglePlayConnection.Instance.Disconnect();                 // the player signs out
		Assert.True(Host.Click("AchievementButton"));               // signs in first
		Host.Frames(2);
		Assert.True(Singleton<SocialManager>.Instance.IsConnected());
		Assert.True(Account.IsSocial());
		Host.Pause();
		Start();
		Assert.True(Account.IsSocial());
	}
}
