/*
 * Checks that the game moves from the loading scene to the play scene, showing stage 1-1, an HP
 * label, zero gold and a boss, and that the loading text goes up in steps along the way.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests : PlayTest
{
	[Fact]
	public void LoadingGoesOnToThePlaySceneWithAnEnemyAndTheWallet()
	{
		Assert.Equal("1-1 1/5", TextOf("TextStage"));
		Assert.StartsWith("HP", TextOf("TextHp"));
		Assert.Equal("0", TextOf("TextGold"));
		Assert.NotNull(Singleton<ObjectManager>.Instance.GetBossScript());
	}

	[Fact]
	public void TheLoadingTextCountsUp()
	{
		Host.Start(Data);
		var seen = new List<string>();
		// Polls for up to 600 frames while the loading scene is active and records each new text
		// once, so the expected list also fixes the order.
		for (int i = 0; i < 600 && Engine.LoadedLevelName == "LoadingScene"; i++)
		{
			Host.Frames(1);
			Text loading = Find<Text>("LoadingText");
			if (loading != null && !seen.Contains(loading.text)) seen.Add(loading.text);
		}
		Assert.Equal(new[] { "0%", "33%", "66%" }, seen);
		Host.Frames(10);
		Assert.Equal("1-1 1/5", TextOf("TextStage"));
	}
}
