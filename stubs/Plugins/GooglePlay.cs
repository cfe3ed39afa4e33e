// Stand-in of the mobile plugin's Google Play Games part: sign-in (GooglePlayConnection), achievements and
// accounts (GooglePlayManager), Google+ (GooglePlusAPI). A local player signs in; achievements are kept in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public enum GPConnectionState
{
	STATE_DISCONNECTED,
	STATE_CONNECTING,
	STATE_CONNECTED
}

public class GooglePlayConnectionResult
{
	public readonly string code;

	internal GooglePlayConnectionResult(string code) { this.code = code; }

	public bool IsSuccess { get { return code == "SUCCESS"; } }
}

public class GooglePlayResult
{
	public bool IsSucceeded { get; private set; }
	public string Message { get; private set; }

	internal GooglePlayResult(bool succeeded, string message)
	{
		IsSucceeded = succeeded;
		Message = message;
	}
}

public class GP_AchievementResult : GooglePlayResult
{
	public readonly string achievementId;

	internal GP_AchievementResult(string id, bool succeeded, string message) : base(succeeded, message) { achievementId = id; }
}

public class GPAchievement
{
	internal string _id;

	public int CurrentSteps { get; internal set; }
	public int TotalSteps { get; internal set; }
}

// Sign-in answers on a later frame, as the native side does: the state is CONNECTING until then.
public class GooglePlayConnection : MonoBehaviour
{
	public static event Action ActionPlayerConnected = delegate { };
	public static event Action ActionPlayerDisconnected = delegate { };
	public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived = delegate { };

	private static GooglePlayConnection _instance;
	internal static string _account;

	public static GPConnectionState State { get; private set; }
	public static bool IsDestroyed { get; private set; }

	public static GooglePlayConnection Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("GooglePlayConnection");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<GooglePlayConnection>();
				IsDestroyed = false;
				State = GPConnectionState.STATE_DISCONNECTED;
			}
			return _instance;
		}
	}

	public static GooglePlayConnection instance { get { return Instance; } }

	public void Connect()
	{
		Connect(GooglePlayManager.LocalAccount);
	}

	public void Connect(string accountName)
	{
		// Here sign-in always succeeds one frame later under the given name, without asking the
		// user or reaching Google Play services, whose sign-in can fail or be cancelled.
		State = GPConnectionState.STATE_CONNECTING;
		StartCoroutine(SignIn(accountName));
	}

	private IEnumerator SignIn(string accountName)
	{
		yield return null;
		_account = accountName;
		State = GPConnectionState.STATE_CONNECTED;
		Debug.Log("Google Play: signed in " + accountName);
		ActionConnectionResultReceived(new GooglePlayConnectionResult("SUCCESS"));
		ActionPlayerConnected();
	}

	public void Disconnect()
	{
		_account = null;
		State = GPConnectionState.STATE_DISCONNECTED;
		Debug.Log("Google Play: signed out");
		ActionPlayerDisconnected();
	}

	private void OnDestroy()
	{
		IsDestroyed = true;
	}
}

public class GooglePlayManager : MonoBehaviour
{
	public static event Action<GP_AchievementResult> ActionAchievementUpdated = delegate { };
	public static event Action<GooglePlayResult> ActionAchievementsLoaded = delegate { };
	public static event Action<string> ActionOAuthTokenLoaded = delegate { };
	public static event Action<List<string>> ActionAvailableDeviceAccountsLoaded = delegate { };

	internal static readonly string LocalAccount = Environment.UserName + "@localhost";

	// The achievements of the game as the Play service holds them: id -> steps.
	private static Dictionary<string, GPAchievement> _achievements = new Dictionary<string, GPAchievement>();
	private static GooglePlayManager _instance;

	public List<string> deviceGoogleAccountList = new List<string>();
	public string loadedAuthToken = string.Empty;

	public static bool IsDestroyed { get; private set; }

	public static GooglePlayManager Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("GooglePlayManager");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<GooglePlayManager>();
				IsDestroyed = false;
			}
			return _instance;
		}
	}

	private void OnDestroy()
	{
		IsDestroyed = true;
	}

	public void LoadToken()
	{
		// The token is a local string rather than an OAuth token issued by Google, and it is built
		// even when no one is signed in.
		loadedAuthToken = "local-token:" + GooglePlayConnection._account;
		ActionOAuthTokenLoaded(loadedAuthToken);
	}

	public void RetrieveDeviceGoogleAccounts()
	{
		// Only the local user-based name is listed, rather than the Google accounts registered on
		// the device.
		deviceGoogleAccountList = new List<string> { LocalAccount };
		ActionAvailableDeviceAccountsLoaded(deviceGoogleAccountList);
	}

	// The game's achievements (id and steps) are configured in its achievement table, which the service mirrors.
	public void LoadAchievements()
	{
		TextAsset table = Resources.Load<TextAsset>("Doc/Data/achievement");
		if (table == null)
		{
			ActionAchievementsLoaded(new GooglePlayResult(false, "No achievements configured"));
			return;
		}
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(table.text);
		foreach (XmlNode node in doc.SelectNodes("achievement_list/achievement"))
		{
			XmlNode id = node.Attributes.GetNamedItem("google");
			if (id == null || id.Value.Length == 0 || _achievements.ContainsKey(id.Value))
				continue;
			GPAchievement a = new GPAchievement();
			a._id = id.Value;
			a.TotalSteps = Convert.ToInt32(node.Attributes.GetNamedItem("value").Value);
			_achievements.Add(a._id, a);
		}
		ActionAchievementsLoaded(new GooglePlayResult(true, "Achievements loaded"));
	}

	public GPAchievement GetAchievement(string achievementId)
	{
		GPAchievement a;
		_achievements.TryGetValue(achievementId, out a);
		return a;
	}

	public void ShowAchievementsUI()
	{
		// The list goes to the log instead of opening Google Play's achievements screen.
		Debug.Log("Achievements (" + _achievements.Count + "):");
		foreach (GPAchievement a in _achievements.Values)
			Debug.Log("  " + a._id + " " + a.CurrentSteps + "/" + a.TotalSteps + (a.CurrentSteps >= a.TotalSteps ? " unlocked" : ""));
	}

	public void IncrementAchievementById(string achievementId, int numsteps)
	{
		Change(achievementId, a => a.CurrentSteps = Math.Min(a.TotalSteps, a.CurrentSteps + numsteps));
	}

	public void UnlockAchievement(string achievementId)
	{
		Change(achievementId, a => a.CurrentSteps = a.TotalSteps);
	}

	// Every achievement of the table is visible already: revealing one reports it unchanged.
	public void RevealAchievement(string achievementId)
	{
		Change(achievementId, a => { });
	}

	public void ResetAchievement(string achievementId)
	{
		Change(achievementId, a => a.CurrentSteps = 0);
	}

	public void ResetAllAchievements()
	{
		foreach (string id in new List<string>(_achievements.Keys))
			ResetAchievement(id);
	}

	private void Change(string achievementId, Action<GPAchievement> change)
	{
		GPAchievement a = GetAchievement(achievementId);
		if (a != null)
			change(a);
		ActionAchievementUpdated(new GP_AchievementResult(achievementId, a != null, a != null ? "STATUS_OK" : "Unknown achievement"));
	}
}

public class GooglePlusAPI
{
	private static GooglePlusAPI _instance = new GooglePlusAPI();

	public static GooglePlusAPI Instance { get { return _instance; } }

	// Forgetting the default account signs the player out; the next Connect signs in again.
	public void ClearDefaultAccount()
	{
		GooglePlayConnection.Instance.Disconnect();
	}
}
