// The host: the Unity player's part. Builds the scenes (Scenes.cs) with blank art (Art.cs), runs the frame loop
// in step with the wall clock, and passes on a user's input given as typed commands.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public class Host
{
	public const float FrameTime = 1f / 60f;
	readonly Stopwatch _clock = new Stopwatch();
	double _last;

	/// <summary>TAPRPG_DATA chooses the app's data folder (the save file goes beside it); TAPRPG_SERVER the coupon server's URL.</summary>
	public void Start(string data = null)
	{
		Engine.Reset();
		LoadingScene._step = LoadingScene.LOADING_STEP.LOAD_START;   // a new launch: the game's static starts afresh
		data = data ?? Environment.GetEnvironmentVariable("TAPRPG_DATA");
		if (!string.IsNullOrEmpty(data)) Application.persistentDataPath = Path.Combine(Path.GetFullPath(data), "files");
		Directory.CreateDirectory(Application.persistentDataPath);
		string server = Environment.GetEnvironmentVariable("TAPRPG_SERVER");
		if (!string.IsNullOrEmpty(server)) ServerManager.DefaultURL = server;
		Resources.Provider = Art.Load;
		Engine.SceneBuilder = Scenes.Build;
		Engine.LoadScene("LoadingScene");
		_clock.Restart(); _last = 0;
	}

	/// <summary>One frame, as long as the clock says has passed since the last (at least one frame's time).</summary>
	public void Frame()
	{
		double now = _clock.Elapsed.TotalSeconds;
		float dt = (float)Math.Max(now - _last, FrameTime);
		_last = Math.Max(now, _last + dt);
		Engine.Frame(dt);
	}

	/// <summary>Runs n frames at once, each a frame's time apart (game time; the clock is not waited for).</summary>
	public void Frames(int n)
	{
		for (int i = 0; i < n && !Engine.QuitRequested; i++) { _last = _clock.Elapsed.TotalSeconds; Engine.Frame(FrameTime); }
	}

	/// <summary>Runs frames for the given seconds of wall-clock time, paced at 60 frames a second.</summary>
	public void Wait(double seconds)
	{
		var sw = Stopwatch.StartNew();
		while (sw.Elapsed.TotalSeconds < seconds && !Engine.QuitRequested)
		{
			Frame();
			int sleep = (int)(FrameTime * 1000 - (_clock.Elapsed.TotalSeconds - _last) * 1000);
			if (sleep > 0) Thread.Sleep(sleep);
		}
	}

	/// <summary>A touch on the play field: it begins on one frame and ends on the next.</summary>
	public void Tap()
	{
		Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2);
		Input.touches = new[] { new Touch { position = Input.mousePosition, phase = TouchPhase.Began } };
		Input.mouseDown = Input.mouseHeld = true;
		Frame();
		Input.touches = new[] { new Touch { position = Input.mousePosition, phase = TouchPhase.Ended } };
		Input.mouseDown = Input.mouseHeld = false; Input.mouseUp = true;
		Frame();
		Input.touches = new Touch[0]; Input.mouseUp = false;
		Frame();
	}

	static T Find<T>(string name) where T : Component
	{
		int k = 1;
		int hash = name.LastIndexOf('#');
		if (hash > 0 && int.TryParse(name.Substring(hash + 1), out k)) name = name.Substring(0, hash);
		return UnityEngine.Object.FindObjectsOfType<T>().Where(c => c.gameObject.name == name).Skip(k - 1).FirstOrDefault();
	}

	/// <summary>Clicks the named button (the k-th active one for NAME#k); false when there is none or it ignores the click.</summary>
	public bool Click(string name)
	{
		Button button = Find<Button>(name);
		bool done = button != null && button.Click();
		Frame();
		return done;
	}

	public bool Type(string name, string text)
	{
		InputField field = Find<InputField>(name);
		if (field == null) return false;
		field.text = text;
		Frame();
		return true;
	}

	/// <summary>A key press, held two frames as a press lasts (the game polls GetKey once a frame).</summary>
	public void Key(KeyCode key)
	{
		Input.keys.Add(key); Frame(); Frame(); Input.keys.Remove(key); Frame();
	}

	/// <summary>The app goes to the background and comes back.</summary>
	public void Pause()
	{
		Engine.Pause(true); Frame(); Engine.Pause(false); Frame();
	}

	/// <summary>Every active Text with its object's name, and the wallet.</summary>
	public string Show()
	{
		var sb = new StringBuilder();
		foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
			if (!string.IsNullOrEmpty(t.text)) sb.AppendLine("  " + t.gameObject.name + ": " + t.text.Replace("\n", " / "));
		AccountManager account = Singleton<AccountManager>.Instance;
		sb.Append("gold " + account.GetCurrentGold() + ", leaf " + account.GetCurrentIap() + ", point " + account.GetCurrentPoint());
		return sb.ToString();
	}

	/// <summary>Reads commands until quit or the end of the input, running frames meanwhile.</summary>
	public void Run(TextReader input)
	{
		var lines = new BlockingCollection<string>();
		new Thread(() => { string l; while ((l = input.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
		while (!Engine.QuitRequested)
		{
			string line;
			if (!lines.TryTake(out line, 1)) { if (lines.IsCompleted) break; Wait(FrameTime); continue; }
			line = line.Trim();
			if (line == "" || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			if (!Command(line)) break;
		}
		Console.WriteLine("bye");
	}

	/// <summary>One typed command; false to stop.</summary>
	public bool Command(string line)
	{
		string[] parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		string arg = parts.Length > 1 ? line.Substring(line.IndexOf(' ') + 1).Trim() : "";
		switch (parts[0])
		{
			case "tap": Tap(); break;
			case "click": if (!Click(arg)) Console.WriteLine("(no active, interactable button " + arg + ")"); break;
			case "type": if (parts.Length < 3 || !Type(parts[1], parts[2])) Console.WriteLine("(no input field " + arg + ")"); break;
			case "key": if (arg == "escape") Key(KeyCode.Escape); break;
			case "pause": Pause(); break;
			case "wait":
				double seconds;
				if (double.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds)) Wait(seconds);
				else Console.WriteLine("(wait SECONDS: a number)");
				break;
			case "show": Console.WriteLine(Show()); break;
			case "quit": return false;
			default: Console.WriteLine("commands: tap, click NAME[#k], type NAME TEXT, key escape, pause, wait SECONDS, show, quit"); break;
		}
		return !Engine.QuitRequested;
	}
}
