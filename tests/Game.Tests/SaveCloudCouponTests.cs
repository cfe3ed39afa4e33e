/*
 * Covers cloud upload and download, coupons against a local CouponServer, gold that minions earn
 * while the save's time lies in the past, and the Escape exit dialog; PanelTests checks the fold
 * bar and parts tabs. Results that show only as popups are checked through the lines captured from
 * Debug.Output, matched by their localized text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Cloud save/load, coupon, save/load with offline gold, the exit dialog.</summary>
public class SaveCloudCouponTests : PlayTest
{
	/// <summary>
	/// Every line the game writes to Debug.Output during this test, in order.
	/// </summary>
	readonly List<string> _log = new List<string>();

	/// <summary>
	/// Debug.Output is replaced for each test and put back to Console.WriteLine in Dispose before
	/// the base class resets the engine.
	/// </summary>
	public SaveCloudCouponTests() { Debug.Output = s => { _log.Add(s); Console.WriteLine(s); }; }

	public override void Dispose() { Debug.Output = Console.WriteLine; base.Dispose(); }

	static string Localized(string key) { return Singleton<StringManager>.Instance.GetString(key); }

	/// <summary>
	/// Matches by the localized string, so the check follows whatever the string table holds for
	/// the key.
	/// </summary>
	bool Logged(string key) { return _log.Exists(l => l.Contains(Localized(key))); }

	void UntilPlay()
	{
		// Waits up to 600 frames until PlayScene is loaded and its PlayScene component exists,
		// then 10 more; unlike Start it keeps the current Host.
		for (int i = 0; i < 600 && (Engine.LoadedLevelName != "PlayScene" || Find<PlayScene>("PlayScene") == null); i++) Host.Frames(1);
		Host.Frames(10);
	}

	[Fact]
	public void CloudSaveThenCloudLoadReloadsTheSavedProgress()
	{
		Account.AddGold(100);
		Host.Click("OptionButton");
		Host.Click("OptionCloudLoadButton");   // nothing in the cloud yet: a popup, no reload
		Assert.True(Logged("cloud_download_result_failed"));
		Assert.Equal("PlayScene", Engine.LoadedLevelName);

		Assert.True(Host.Click("OptionCloudSaveButton"));
		Assert.True(Logged("cloud_upload_result_success"));
		Account.AddGold(900);
		PlayScene before = Find<PlayScene>("PlayScene");
		Host.Click("OptionCloudLoadButton");
		// A successful cloud load goes back through LoadingScene, so the 900 gold added after the
		// upload is lost and a new PlayScene object replaces the old one.
		Assert.Equal("LoadingScene", Engine.LoadedLevelName);
		UntilPlay();
		Assert.NotSame(before, Find<PlayScene>("PlayScene"));
		Assert.Equal(100, (int)Account.GetCurrentGold());
		Assert.Equal("100", TextOf("TextGold"));
	}

	[Fact]
	public void CouponRewardsOnceAndAWrongCodeGivesTheErrorPopup()
	{
		int port;
		// Binding port 0 lets the system pick a free port, which is released at once so the coupon
		// server can bind it.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start(); port = ((IPEndPoint)probe.LocalEndpoint).Port; probe.Stop();
		MethodInfo main = Assembly.Load("CouponServer").EntryPoint;
		// CouponServer's entry point runs on a background thread, so it does not keep the process
		// alive after the test.
		new Thread(() => main.Invoke(null, new object[] { new[] { port.ToString(), "WELCOME=1:100", "GOLDRUSH=2:5000" } })) { IsBackground = true }.Start();
		string old = ServerManager.DefaultURL;
		ServerManager.DefaultURL = "http://127.0.0.1:" + port + "/act.php";   // as TAPRPG_SERVER does
		try
		{
			Host.Click("OptionButton");
			Func<string, Func<bool>, bool> coupon = (code, done) =>
			{
				Host.Type("OptionCouponInput", code);
				Host.Click("OptionCouponButton");
				// Each attempt polls up to 200 times at 0.05 s, about 10 s, for the result its
				// request should produce.
				for (int i = 0; i < 200 && !done(); i++) Host.Wait(0.05);
				return done();
			};
			Assert.True(coupon("WELCOME", () => Account.GetCurrentIap() == 100));
			Assert.True(coupon("GOLDRUSH", () => Account.GetCurrentGold() == 5000));
			// Each valid code shows the completion message once.
			Assert.Equal(2, _log.FindAll(l => l.Contains(Localized("coupon_complete_message"))).Count);
			Assert.True(coupon("WELCOME", () => Logged("coupon_error_message")));   // used once already
			// Clearing the log makes the next error message come from the NOPE request, not from
			// the reused WELCOME.
			_log.Clear();
			Assert.True(coupon("NOPE", () => Logged("coupon_error_message")));
			// Refused codes pay nothing: the balances stay at what the two valid codes gave.
			Assert.Equal(100, (int)Account.GetCurrentIap());
			Assert.Equal(5000, (int)Account.GetCurrentGold());
		}
		finally { ServerManager.DefaultURL = old; }
	}

	/// <summary>The player is away an hour: the save's time is set back, as the clock would have moved on.</summary>
	void AwayAnHourAndRestart()
	{
		Host.Pause();
		string file = Path.Combine(Data, "temp.xml");
		string xml = File.ReadAllText(file);
		// Subtracts 3600 * 1000 from save_time, an hour in milliseconds, and writes the file back,
		// so the next load sees the save as an hour old.
		long time = long.Parse(Regex.Match(xml, "save_time=\"(\\d+)\"").Groups[1].Value) - 3600 * 1000;
		File.WriteAllText(file, Regex.Replace(xml, "save_time=\"\\d+\"", "save_time=\"" + time + "\""));
		Assert.Empty(Engine.Exceptions);
		Start();
	}

	[Fact]
	public void ProgressIsKeptAcrossRunsAndMinionsEarnGoldWhileAway()
	{
		Account.AddGold(1000);
		AwayAnHourAndRestart();   // no minion: nothing earned
		Assert.Equal(1000, (int)Account.GetCurrentGold());
		// With nothing earned, the reward button refuses the click.
		Assert.False(Host.Click("EventRewardButton"));

		Host.Click("UnitTabButton");
		Assert.True(Host.Click("UnitSummonButton"));
		Host.Frames(5);
		var gold = Account.GetCurrentGold();
		AwayAnHourAndRestart();
		Assert.Equal(gold, Account.GetCurrentGold());
		Assert.Equal(1, (int)Singleton<MinionManager>.Instance.GetLevel(1));
		// Offline earnings are held as replay gold instead of being added on load; the reward
		// button pays them, zeroes the amount, and is gone two frames later.
		var replay = Account.GetReplayGold();
		Assert.True(replay > 0);
		Assert.True(Host.Click("EventRewardButton"));
		Assert.Equal(gold + replay, Account.GetCurrentGold());
		Assert.Equal(0, (int)Account.GetReplayGold());
		Host.Frames(2);
		Assert.Null(Find<Button>("EventRewardButton"));
	}

	[Fact]
	public void EscapeShowsTheExitDialogCancelHidesItExitSavesAndEnds()
	{
		Account.AddGold(77);
		Host.Key(KeyCode.Escape);
		Assert.Equal(Localized("exit_title"), TextOf("Exit Title"));
		Assert.True(Host.Click("Exit Cancel Button"));
		Assert.Null(Find<Text>("Exit Title"));
		// Cancelling closes the dialog without writing temp.xml.
		Assert.False(File.Exists(Path.Combine(Data, "temp.xml")));

		Host.Key(KeyCode.Escape);
		Assert.True(Host.Click("Exit Button"));
		// Exit both asks the engine to quit and writes the save, whose gold attribute holds the
		// 77.
		Assert.True(Engine.QuitRequested);
		Assert.Contains("gold=\"77\"", File.ReadAllText(Path.Combine(Data, "temp.xml")));
	}
}

/// <summary>The fold bar, its tabs and the parts tabs.</summary>
public class PanelTests : PlayTest
{
	/// <summary>
	/// A panel counts as shown when an object of that name with a RectTransform is found.
	/// </summary>
	static bool Shown(string name) { return Find<RectTransform>(name) != null; }

	[Fact]
	public void FoldBarTabsAndPartsTabsOpenAndClosePanels()
	{
		string fold = Singleton<StringManager>.Instance.GetString("fold"), unfold = Singleton<StringManager>.Instance.GetString("unfold");
		Assert.Equal(fold, TextOf("FoldText"));
		Host.Click("FoldButton");
		Assert.True(Shown("FoldUI") && Shown("HeroScrollView"));
		Assert.Equal(unfold, TextOf("FoldText"));
		foreach (string tab in new[] { "Unit", "Artifact", "Shop", "Hero" })
		{
			Host.Click(tab + "TabButton");
			Assert.True(Shown(tab + "ScrollView"));
			// After each tab click exactly one of the four scroll views is found.
			Assert.Single(new[] { "Hero", "Unit", "Artifact", "Shop" }, t => Shown(t + "ScrollView"));
		}
		Host.Click("FoldButton");
		Assert.False(Shown("FoldUI"));
		Assert.Equal(fold, TextOf("FoldText"));
		Host.Click("ShopTabButton");   // a tab opens the folded panel on its list
		Assert.True(Shown("FoldUI") && Shown("ShopScrollView"));

		Host.Click("PartsButton");
		Assert.True(Shown("PartsUI"));
		foreach (string tab in new[] { "Head", "Hand", "Amulet", "Weapon" })
		{
			Assert.True(Host.Click("Parts" + tab + "Button"));
			Assert.True(Shown(tab + "ScrollView"));
			Assert.False(Host.Click("Parts" + tab + "Button"));   // the open tab ignores a click
		}
		// Opening the later tabs has closed the Head list.
		Assert.False(Shown("HeadScrollView"));
		Host.Click("PartsCloseButton");
		Assert.False(Shown("PartsUI"));
	}
}
