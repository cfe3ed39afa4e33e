using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>A test through the example's host: LoadingScene goes on to PlayScene, with its own save folder.</summary>
[Collection("Engine")]
public abstract class PlayTest : IDisposable
{
	protected Host Host;
	/// <summary>
	/// A new folder for each test, so tests never share a save.
	/// </summary>
	protected readonly string Data = Path.Combine(Path.GetTempPath(), "taprpg-test-" + Guid.NewGuid().ToString("N"));

	protected PlayTest() { Start(); }

	/// <summary>Starts (or restarts) the player on this test's save folder and runs it into the play scene.</summary>
	protected void Start()
	{
		Host = new Host();
		Host.Start(Data);
		// At most 600 frames, until the play scene is loaded and at least 5 frames have run.
		for (int i = 0; i < 600 && (Engine.LoadedLevelName != "PlayScene" || Time.frameCount < 5); i++) Host.Frames(1);
		Host.Frames(10);
		Assert.Equal("PlayScene", Engine.LoadedLevelName);
	}

	protected static AccountManager Account { get { return Singleton<AccountManager>.Instance; } }
	protected static T Find<T>(string name) where T : Component
	{
		return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.name == name);
	}
	protected static string TextOf(string name) { return Find<Text>(name).text; }

	public virtual void Dispose()
	{
		// The errors are taken before Reset, and checked only after cleanup, so a failure still
		// resets the engine and deletes the folder.
		var errors = Engine.Exceptions.ToList();
		Engine.Reset();
		// A missing or locked folder must not fail the test.
		try { Directory.Delete(Data, true); } catch (IOException) { }
		Assert.Empty(errors);
	}
}
