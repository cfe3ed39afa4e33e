// Stand-in of the mobile plugin's iOS part: Game Center (GameCenterManager, GK_*, ISN_*) and iCloud key-value
// storage (iCloudManager). iOS only; plain, consistent answers: the local player is authenticated, achievements
// are kept in memory, iCloud values are files under Application.persistentDataPath.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class ISN_Error
{
	public int Code { get; internal set; }
	public string Description { get; internal set; }
}

public class ISN_Result
{
	public bool IsSucceeded { get; private set; }
	public ISN_Error Error { get; private set; }

	internal ISN_Result(ISN_Error error)
	{
		IsSucceeded = error == null;
		Error = error;
	}
}

public class ISN_LoadSetLeaderboardsInfoResult : ISN_Result
{
	internal ISN_LoadSetLeaderboardsInfoResult(ISN_Error error) : base(error) { }
}

public class GK_LeaderboardResult : ISN_Result
{
	internal GK_LeaderboardResult(ISN_Error error) : base(error) { }
}

public class GK_PlayerSignatureResult : ISN_Result
{
	internal GK_PlayerSignatureResult(ISN_Error error) : base(error) { }
}

public class GK_AchievementTemplate
{
	public string Id { get; internal set; }
	public float Progress { get; internal set; }
}

public class GK_AchievementProgressResult : ISN_Result
{
	public readonly GK_AchievementTemplate info;

	internal GK_AchievementProgressResult(GK_AchievementTemplate info) : base(null) { this.info = info; }
}

// The authenticated local player.
public class GK_Player
{
}

public class GameCenterManager : MonoBehaviour
{
	public static event Action<ISN_Result> OnAuthFinished = delegate { };
	public static event Action<ISN_Result> OnAchievementsLoaded = delegate { };
	public static event Action<ISN_Result> OnAchievementsReset = delegate { };
	public static event Action<GK_AchievementProgressResult> OnAchievementsProgress = delegate { };
	public static event Action<GK_LeaderboardResult> OnScoreSubmitted = delegate { };
	public static event Action<GK_LeaderboardResult> OnLeadrboardInfoLoaded = delegate { };
	public static event Action<GK_PlayerSignatureResult> OnPlayerSignatureRetrieveResult = delegate { };

	private static Dictionary<string, GK_AchievementTemplate> _achievements = new Dictionary<string, GK_AchievementTemplate>();
	private static GameCenterManager _host;

	public static bool IsInitialized { get; private set; }
	public static GK_Player Player { get; private set; }

	public static void RegisterAchievement(string achievementId)
	{
		if (!_achievements.ContainsKey(achievementId))
			_achievements.Add(achievementId, new GK_AchievementTemplate { Id = achievementId });
	}

	// Authenticates the local player, then loads the registered achievements.
	public static void Init()
	{
		// Authentication and achievement loading report success at once, inside this call. In the
		// plugin, Game Center answers later and can fail, so in this stub handlers must be
		// attached before Init to see the results.
		IsInitialized = true;
		Player = new GK_Player();
		OnAuthFinished(new ISN_Result(null));
		OnAchievementsLoaded(new ISN_Result(null));
	}

	// Answers on a later frame, as the native side does.
	public static void RetrievePlayerSignature()
	{
		if (_host == null)
		{
			GameObject go = new GameObject("GameCenterManager");
			DontDestroyOnLoad(go);
			_host = go.AddComponent<GameCenterManager>();
		}
		_host.StartCoroutine(SignatureLater());
	}

	private static IEnumerator SignatureLater()
	{
		yield return null;
		OnPlayerSignatureRetrieveResult(new GK_PlayerSignatureResult(null));
	}

	public static GK_AchievementTemplate GetAchievement(string achievementId)
	{
		GK_AchievementTemplate t;
		_achievements.TryGetValue(achievementId, out t);
		return t;
	}

	public static void SubmitAchievement(float percent, string achievementId)
	{
		RegisterAchievement(achievementId);
		GK_AchievementTemplate t = _achievements[achievementId];
		t.Progress = Math.Min(100f, percent);
		OnAchievementsProgress(new GK_AchievementProgressResult(t));
	}

	public static void ResetAchievements()
	{
		foreach (GK_AchievementTemplate t in _achievements.Values)
			t.Progress = 0f;
		OnAchievementsReset(new ISN_Result(null));
	}

	public static void ShowAchievements()
	{
		// Only logs the stored progress, where the plugin opens the Game Center achievements
		// screen.
		Debug.Log("Game Center achievements (" + _achievements.Count + "):");
		foreach (GK_AchievementTemplate t in _achievements.Values)
			Debug.Log("  " + t.Id + " " + t.Progress + "%");
	}
}

public class iCloudData
{
	public readonly string key;
	public readonly byte[] bytesValue;

	internal iCloudData(string key, byte[] value)
	{
		this.key = key;
		bytesValue = value;
	}

	public string stringValue { get { return Encoding.UTF8.GetString(bytesValue); } }
}

// Key-value store: <dir>/<key>.
public class iCloudManager
{
	public static event Action<bool> OnCloudInitAction = delegate { };
	public static event Action<iCloudData> OnCloudDataReceivedAction = delegate { };
	public static event Action<List<iCloudData>> OnStoreDidChangeExternally = delegate { };

	private static iCloudManager _instance = new iCloudManager();

	public static iCloudManager Instance { get { return _instance; } }

	private static string Dir { get { return Path.Combine(Application.persistentDataPath, "iCloud"); } }

	public void init()
	{
		Directory.CreateDirectory(Dir);
		OnCloudInitAction(true);
	}

	public void setData(string key, byte[] value)
	{
		File.WriteAllBytes(Path.Combine(Dir, key), value);
	}

	public void requestDataForKey(string key)
	{
		string file = Path.Combine(Dir, key);
		OnCloudDataReceivedAction(new iCloudData(key, File.Exists(file) ? File.ReadAllBytes(file) : new byte[0]));
	}
}
