// Stand-in of the mobile plugin's Google Play saved games (GooglePlaySavedGamesManager) and Google cloud save
// (GoogleCloudManager). Snapshots and cloud states are files under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class GP_SnapshotMeta
{
	public string Title { get; internal set; }
	public long LastModifiedTimestamp { get; internal set; }
}

public class GP_Snapshot
{
	public GP_SnapshotMeta meta = new GP_SnapshotMeta();
	public string stringData = string.Empty;
}

public class GP_SpanshotLoadResult : GooglePlayResult
{
	public GP_Snapshot Snapshot { get; private set; }

	internal GP_SpanshotLoadResult(GP_Snapshot snapshot, string message) : base(snapshot != null, message) { Snapshot = snapshot; }
}

public class GP_SnapshotConflict
{
	public GP_Snapshot Snapshot { get; internal set; }
	public GP_Snapshot ConflictingSnapshot { get; internal set; }

	// The chosen version becomes the saved game and is handed on as loaded.
	public void Resolve(GP_Snapshot snapshot)
	{
		GooglePlaySavedGamesManager.instance.Write(snapshot.meta.Title, string.Empty, snapshot.stringData);
		GooglePlaySavedGamesManager.instance.LoadSpanshotByName(snapshot.meta.Title);
	}
}

// Each snapshot: <dir>/<name>.data (the data) and <dir>/<name>.txt (its description).
public class GooglePlaySavedGamesManager
{
	public static event Action<GP_SpanshotLoadResult> ActionGameSaveLoaded = delegate { };
	public static event Action<GP_SpanshotLoadResult> ActionGameSaveResult = delegate { };
	public static event Action<GooglePlayResult> ActionAvailableGameSavesLoaded = delegate { };
	public static event Action<GP_SnapshotConflict> ActionConflict = delegate { };

	private static GooglePlaySavedGamesManager _instance = new GooglePlaySavedGamesManager();

	public static GooglePlaySavedGamesManager instance { get { return _instance; } }

	public List<GP_SnapshotMeta> AvailableGameSaves = new List<GP_SnapshotMeta>();

	private static string Dir { get { return Path.Combine(Application.persistentDataPath, "SavedGames"); } }

	internal GP_Snapshot Write(string name, string description, string data)
	{
		Directory.CreateDirectory(Dir);
		File.WriteAllText(Path.Combine(Dir, name + ".data"), data);
		File.WriteAllText(Path.Combine(Dir, name + ".txt"), description);
		return Read(Path.Combine(Dir, name + ".data"));
	}

	private static GP_Snapshot Read(string file)
	{
		GP_Snapshot s = new GP_Snapshot();
		s.meta.Title = Path.GetFileNameWithoutExtension(file);
		s.meta.LastModifiedTimestamp = new DateTimeOffset(File.GetLastWriteTimeUtc(file)).ToUnixTimeMilliseconds();
		s.stringData = File.ReadAllText(file);
		return s;
	}

	/// <summary>
	/// coverImage and playedTime are ignored here, while Google Play saved games keep both in the
	/// snapshot's metadata.
	/// </summary>
	public void CreateNewSnapshot(string name, string description, Texture2D coverImage, string data, long playedTime)
	{
		GP_SpanshotLoadResult result;
		try { result = new GP_SpanshotLoadResult(Write(name, description, data), "Snapshot saved"); }
		catch (Exception e) { result = new GP_SpanshotLoadResult(null, e.Message); }
		ActionGameSaveResult(result);
	}

	// Newest first.
	public void LoadAvailableSavedGames()
	{
		AvailableGameSaves.Clear();
		if (Directory.Exists(Dir))
			foreach (string file in Directory.GetFiles(Dir, "*.data"))
				AvailableGameSaves.Add(Read(file).meta);
		AvailableGameSaves.Sort((a, b) => b.LastModifiedTimestamp.CompareTo(a.LastModifiedTimestamp));
		ActionAvailableGameSavesLoaded(new GooglePlayResult(true, AvailableGameSaves.Count + " saved games"));
	}

	public void LoadSpanshotByName(string name)
	{
		string file = Path.Combine(Dir, name + ".data");
		ActionGameSaveLoaded(File.Exists(file) ? new GP_SpanshotLoadResult(Read(file), "Snapshot loaded") : new GP_SpanshotLoadResult(null, "No snapshot " + name));
	}
}

public class GoogleCloudResult
{
	public bool isSuccess;
	public string message;
	public int stateKey;
	public byte[] stateData;
	public string resolvedVersion;

	public string stateDataString { get { return stateData == null ? string.Empty : Encoding.UTF8.GetString(stateData); } }
}

// Cloud state slots: <dir>/<key>.
public class GoogleCloudManager
{
	public static event Action<GoogleCloudResult> ActionAllStatesLoaded = delegate { };
	public static event Action<GoogleCloudResult> ActionStateLoaded = delegate { };
	public static event Action<GoogleCloudResult> ActionStateUpdated = delegate { };
	public static event Action<GoogleCloudResult> ActionStateResolved = delegate { };
	public static event Action<GoogleCloudResult> ActionStateConflict = delegate { };
	public static event Action<GoogleCloudResult> ActionStateDeleted = delegate { };

	private static GoogleCloudManager _instance = new GoogleCloudManager();

	public static GoogleCloudManager instance { get { return _instance; } }

	private static string Dir { get { return Path.Combine(Application.persistentDataPath, "CloudState"); } }

	private static GoogleCloudResult Result(int key)
	{
		string file = Path.Combine(Dir, key.ToString());
		GoogleCloudResult r = new GoogleCloudResult();
		r.stateKey = key;
		r.isSuccess = File.Exists(file);
		r.stateData = r.isSuccess ? File.ReadAllBytes(file) : null;
		r.resolvedVersion = r.isSuccess ? File.GetLastWriteTimeUtc(file).Ticks.ToString() : string.Empty;
		r.message = r.isSuccess ? "STATUS_OK" : "No state " + key;
		return r;
	}

	private static GoogleCloudResult Write(int key, byte[] data)
	{
		Directory.CreateDirectory(Dir);
		File.WriteAllBytes(Path.Combine(Dir, key.ToString()), data);
		return Result(key);
	}

	public void loadState(int stateKey)
	{
		ActionStateLoaded(Result(stateKey));
	}

	// Loads the stored slots; the result carries the lowest one.
	public void loadAllStates()
	{
		int key = int.MaxValue, k;
		if (Directory.Exists(Dir))
			foreach (string file in Directory.GetFiles(Dir))
				if (int.TryParse(Path.GetFileName(file), out k))
					key = Math.Min(key, k);
		ActionAllStatesLoaded(Result(key == int.MaxValue ? 0 : key));
	}

	public void updateState(int stateKey, byte[] data)
	{
		// The slot is overwritten at once and no conflict is ever raised here, while the cloud
		// save service can report a conflict between stored versions.
		ActionStateUpdated(Write(stateKey, data));
	}

	public void resolveState(int stateKey, byte[] resolvedData, string resolvedVersion)
	{
		// resolvedVersion is ignored here and the data is simply written, while the cloud save
		// service checks it against the version in conflict.
		ActionStateResolved(Write(stateKey, resolvedData));
	}

	public void deleteState(int stateKey)
	{
		GoogleCloudResult r = Result(stateKey);
		File.Delete(Path.Combine(Dir, stateKey.ToString()));
		r.stateData = null;
		ActionStateDeleted(r);
	}
}
