// Stand-in for UnityEngine's static services: Time, Application, Screen, Input, Debug, Resources, LayerMask, WWW.
// Time and Input are fed by the host's frame loop; Resources reads text assets from the output folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		/// <summary>
		/// realtimeSinceStartup grows by the same frame step as time, so in this stub it follows
		/// the host's frame steps, unlike Unity, where it reads the real clock.
		/// </summary>
		internal static void Advance(float dt) { deltaTime = dt; time += deltaTime; realtimeSinceStartup += dt; frameCount++; }
		internal static void Reset() { time = 0; deltaTime = 0; realtimeSinceStartup = 0; frameCount = 0; }
	}

	public enum RuntimePlatform { IPhonePlayer, Android }
	public enum SystemLanguage { Korean, English }
	public enum RenderMode { ScreenSpaceOverlay }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		/// <summary>The app's data folder; the save file goes beside it (FileManager takes its parent folder).</summary>
		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "TapRpg", "files");
		public static int targetFrameRate;
		public static void LoadLevel(string name) { Engine._pendingLevel = name; }
		public static void Quit() { Engine._quit = true; }
	}

	public struct Resolution { public int width, height; }
	public static class SleepTimeout { public const int NeverSleep = -1; }
	public static class Screen
	{
		public static int width = 640, height = 960, sleepTimeout;
		public static Resolution[] resolutions = new Resolution[0];
		/// <summary>
		/// The fullscreen argument is ignored in this stub; Unity also switches fullscreen mode.
		/// </summary>
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}
	public enum KeyCode { Escape = 27 }
	public static class Input
	{
		public static Touch[] touches = new Touch[0];
		public static Vector3 mousePosition;
		/// <summary>Mouse button and key state the host sets for the frame.</summary>
		public static bool mouseDown, mouseHeld, mouseUp;
		public static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int i) { return touches[i]; }
		/// <summary>
		/// Only button 0 is tracked here, so buttons 1 and 2 always read false, unlike Unity, which
		/// reports right and middle buttons too.
		/// </summary>
		public static bool GetMouseButton(int b) { return b == 0 && mouseHeld; }
		public static bool GetMouseButtonDown(int b) { return b == 0 && mouseDown; }
		public static bool GetMouseButtonUp(int b) { return b == 0 && mouseUp; }
		public static bool GetKey(KeyCode k) { return keys.Contains(k); }
		internal static void Reset() { touches = new Touch[0]; keys.Clear(); mouseDown = mouseHeld = mouseUp = false; }
	}

	public static class Debug
	{
		/// <summary>Where the log goes (the console by default).</summary>
		public static Action<string> Output = Console.WriteLine;
		public static void Log(object m) { Output(Convert.ToString(m)); }
		public static void LogWarning(object m) { Output("Warning: " + m); }
		public static void LogError(object m) { Output("Error: " + m); }
	}

	public class TextAsset : Object
	{
		public string text { get; private set; }
		public TextAsset(string text) { this.text = text; }
	}

	public static class Resources
	{
		/// <summary>Art the host installs: (path, type asked) -> asset, or null when there is none.</summary>
		public static Func<string, Type, Object> Provider;
		static readonly string[] TextExtensions = { ".xml" };
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			if (type == typeof(Object) || type == typeof(TextAsset))
			{
				string baseName = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", path);
				string file = TextExtensions.Select(e => baseName + e).FirstOrDefault(File.Exists);
				if (file != null) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
				if (type == typeof(TextAsset)) return null;
			}
			return Provider == null ? null : Provider(path, type);
		}
	}

	public struct LayerMask
	{
		public int value;
		static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Player", "Minion", "Auto", "GameObject", "GameEffect", "BillboardEffect", "EventCanvas" };
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
		public static int NameToLayer(string name) { return Array.IndexOf(Names, name); }
	}

	public class WWWForm
	{
		internal Dictionary<string, string> _fields = new Dictionary<string, string>();
		public void AddField(string name, string value) { _fields[name] = value; }
		public byte[] data { get { return new FormUrlEncodedContent(_fields).ReadAsByteArrayAsync().Result; } }
	}

	/// <summary>Posts the form to the URL over HTTP; text is the reply, "" on failure.</summary>
	public class WWW : IDisposable
	{
		static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task<string> _task;
		public WWW(string url, WWWForm form)
		{
			_task = Task.Run(async () =>
			{
				try
				{
					HttpResponseMessage r = await Client.PostAsync(url, new FormUrlEncodedContent(form._fields));
					string body = await r.Content.ReadAsStringAsync();
					if (!r.IsSuccessStatusCode) return "";
					return body;
				}
				catch (Exception) { return ""; }
			});
		}
		public bool isDone { get { return _task.IsCompleted; } }
		public string text { get { return _task.Result; } }
		/// <summary>
		/// The empty body leaves a running request to finish on its own, unlike Unity, whose
		/// Dispose aborts the download.
		/// </summary>
		public void Dispose() { }
	}
}
