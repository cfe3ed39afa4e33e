// Stand-in for the Unity player loop: MonoBehaviour messages (Awake/OnEnable/Start/Update/OnDisable/OnDestroy),
// coroutines, end-of-frame destruction, scene loading through Application.LoadLevel. The host drives it with Engine.Frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken, _started;
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName);
			// When no method has that name, m is null here and the invoke throws
			// NullReferenceException, where Unity logs an error that the coroutine couldn't be
			// started.
			return StartCoroutine((IEnumerator)m.Invoke(this, null));
		}
		public void StopAllCoroutines() { Engine.StopCoroutines(this); }
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float _seconds; public WaitForSeconds(float seconds) { _seconds = seconds; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour _owner;
		internal Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		internal object _wait;
		internal float _until;
		internal int _frame;
		internal bool _done;
	}

	public static class Engine
	{
		internal static List<GameObject> _roots = new List<GameObject>();
		internal static List<Object> _destroyQueue = new List<Object>();
		internal static List<Coroutine> _coroutines = new List<Coroutine>();
		static List<MonoBehaviour> _pending = new List<MonoBehaviour>();
		static int _defer;
		static Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
		internal static string _pendingLevel;
		internal static bool _quit;

		/// <summary>The host builds the scene of the given name (objects, components, references).</summary>
		public static Action<string> SceneBuilder;
		/// <summary>Every exception a game script threw inside a message or coroutine (Unity logs these and goes on).</summary>
		public static List<Exception> Exceptions = new List<Exception>();
		public static string LoadedLevelName { get; private set; }
		public static bool QuitRequested { get { return _quit; } }

		internal static IEnumerable<GameObject> AllObjects() { return _roots.ToArray().Where(g => !g._destroyed).SelectMany(Tree); }
		internal static IEnumerable<GameObject> Tree(GameObject g)
		{
			yield return g;
			foreach (Transform c in g.transform._children.ToArray()) foreach (GameObject d in Tree(c.gameObject)) yield return d;
		}
		static IEnumerable<MonoBehaviour> Behaviours(GameObject g) { return g._components.OfType<MonoBehaviour>(); }
		static bool Live(MonoBehaviour b) { return !b._destroyed && b._awoken && b._enabled && b._gameObject.activeInHierarchy; }

		internal static MethodInfo FindMethod(Type t, string name)
		{
			string key = t.FullName + ":" + name;
			MethodInfo m;
			if (_methods.TryGetValue(key, out m)) return m;
			for (Type x = t; m == null && x != null && x != typeof(MonoBehaviour); x = x.BaseType)
				m = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(mi => mi.Name == name);
			return _methods[key] = m;
		}

		internal static void Send(Behaviour b, string message, params object[] args)
		{
			MethodInfo m = FindMethod(b.GetType(), message);
			if (m == null || !(b is MonoBehaviour)) return;
			try
			{
				object r = m.Invoke(b, m.GetParameters().Length == 0 ? null : args);
				if (r is IEnumerator) ((MonoBehaviour)b).StartCoroutine((IEnumerator)r);
			}
			catch (TargetInvocationException e) { Report(e.InnerException); }
		}
		static void Report(Exception e) { Exceptions.Add(e); Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }

		internal static void Attached(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null) return;
			if (_defer > 0) _pending.Add(b);
			else if (c.gameObject.activeInHierarchy) Wake(b);
		}
		static void Wake(MonoBehaviour b)
		{
			if (b._destroyed) return;
			if (!b._awoken) { b._awoken = true; Send(b, "Awake"); }
			if (b._enabled && !b._destroyed && b._gameObject.activeInHierarchy) Send(b, "OnEnable");
		}
		internal static void Activate(GameObject g)
		{
			if (_defer > 0) return;
			foreach (MonoBehaviour b in Behaviours(g).ToArray()) if (g.activeInHierarchy) Wake(b);
			foreach (Transform c in g.transform._children.ToArray()) if (c.gameObject._activeSelf) Activate(c.gameObject);
		}
		internal static void Deactivate(GameObject g)
		{
			foreach (MonoBehaviour b in Behaviours(g).ToArray())
			{
				if (b._awoken && b._enabled) Send(b, "OnDisable");
				StopCoroutines(b);
			}
			foreach (Transform c in g.transform._children.ToArray()) if (c.gameObject._activeSelf) Deactivate(c.gameObject);
			foreach (Animation a in g._components.OfType<Animation>()) a.Stop();
		}
		internal static void StopCoroutines(MonoBehaviour b)
		{
			foreach (Coroutine c in _coroutines.Where(c => c._owner == b)) c._done = true;
			_coroutines.RemoveAll(c => c._owner == b);
		}

		/// <summary>Runs the code between Begin and End as one scene build or copy: Awake/OnEnable wait until all of it exists.</summary>
		public static void BeginDefer() { _defer++; }
		public static void EndDefer()
		{
			if (--_defer > 0) return;
			var pending = _pending.ToList(); _pending.Clear();
			foreach (MonoBehaviour b in pending) if (!b._gameObject._asset && b._gameObject.activeInHierarchy) Wake(b);
		}

		internal static void DestroyNow(Object o)
		{
			if (o == null) return;
			GameObject g = o as GameObject;
			if (g != null)
			{
				if (g.activeInHierarchy) Deactivate(g);
				foreach (GameObject x in Tree(g).ToList())
					foreach (Component c in x._components.ToArray())
					{
						if (c is MonoBehaviour && ((MonoBehaviour)c)._awoken) Send((MonoBehaviour)c, "OnDestroy");
						if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c);
						c._destroyed = true;
					}
				foreach (GameObject x in Tree(g).ToList()) x._destroyed = true;
				if (g.transform._parent != null) g.transform._parent._children.Remove(g.transform);
				_roots.Remove(g);
				return;
			}
			Component comp = o as Component;
			if (comp == null) { o._destroyed = true; return; }
			MonoBehaviour mb = comp as MonoBehaviour;
			if (mb != null && mb._awoken)
			{
				if (mb._enabled && mb.gameObject.activeInHierarchy) Send(mb, "OnDisable");
				Send(mb, "OnDestroy");
				StopCoroutines(mb);
			}
			comp._destroyed = true;
			comp.gameObject._components.Remove(comp);
		}

		/// <summary>
		/// Unlike Unity, which logs an error and starts nothing when the script's object is
		/// inactive, this stub starts the coroutine whatever the owner's active state.
		/// </summary>
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { _owner = owner, _frame = Time.frameCount };
			if (routine == null) { co._done = true; return co; }
			co._stack.Push(routine);
			_coroutines.Add(co);
			Step(co);
			return co;
		}
		static void Step(Coroutine co)
		{
			co._frame = Time.frameCount;
			while (!co._done)
			{
				if (co._stack.Count == 0) { co._done = true; break; }
				IEnumerator top = co._stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Report(e); co._done = true; break; }
				if (co._done) break;
				if (!more) { co._stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator) { co._stack.Push((IEnumerator)y); continue; }
				co._wait = y;
				if (y is WaitForSeconds) co._until = Time.time + ((WaitForSeconds)y)._seconds;
				return;
			}
			_coroutines.Remove(co);
		}
		static bool Ready(Coroutine co)
		{
			object w = co._wait;
			if (w is WaitForSeconds) return Time.time >= co._until;
			if (w is WaitForEndOfFrame) return false;
			if (w is Coroutine) return ((Coroutine)w)._done;
			if (w is WWW) return ((WWW)w).isDone;
			return co._frame < Time.frameCount;
		}

		/// <summary>One frame of the player loop, dt seconds after the last.</summary>
		public static void Frame(float dt)
		{
			Time.Advance(dt);
			foreach (MonoBehaviour b in AllObjects().SelectMany(Behaviours).ToList())
				if (Live(b) && !b._started) { b._started = true; Send(b, "Start"); }
			foreach (MonoBehaviour b in AllObjects().SelectMany(Behaviours).ToList())
				if (b._started && Live(b)) Send(b, "Update");
			foreach (Coroutine co in _coroutines.ToList())
				if (!co._done && Ready(co)) Step(co);
			foreach (MonoBehaviour b in AllObjects().SelectMany(Behaviours).ToList())
				if (b._started && Live(b)) Send(b, "LateUpdate");
			foreach (Coroutine co in _coroutines.ToList())
				if (!co._done && co._wait is WaitForEndOfFrame) Step(co);
			EndOfFrame();
		}
		static void EndOfFrame()
		{
			while (_destroyQueue.Count > 0)
			{
				var queue = _destroyQueue.ToList(); _destroyQueue.Clear();
				foreach (Object o in queue) DestroyNow(o);
			}
			if (_pendingLevel != null)
			{
				string level = _pendingLevel; _pendingLevel = null;
				foreach (GameObject g in _roots.ToList()) if (!g._keep && !g._destroyed) DestroyNow(g);
				LoadScene(level);
			}
		}
		/// <summary>Builds the named scene now through the host's SceneBuilder.</summary>
		public static void LoadScene(string name)
		{
			LoadedLevelName = name;
			BeginDefer();
			try { SceneBuilder?.Invoke(name); }
			finally { EndDefer(); }
		}
		/// <summary>Sends OnApplicationPause to every live script, as the player does when the app goes to the background.</summary>
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour b in AllObjects().SelectMany(Behaviours).ToList()) if (Live(b)) Send(b, "OnApplicationPause", paused);
		}
		/// <summary>Destroys every object (kept ones too) and starts time again: a fresh player, for the next run or test.</summary>
		public static void Reset()
		{
			foreach (GameObject g in _roots.ToList()) DestroyNow(g);
			_roots.Clear(); _destroyQueue.Clear(); _coroutines.Clear(); _pending.Clear(); _defer = 0;
			_pendingLevel = null; _quit = false; Exceptions.Clear();
			Time.Reset(); Input.Reset();
		}

		/// <summary>Marks a host-made object as an asset (a prefab): outside the scene, no messages, copied by Instantiate.</summary>
		public static GameObject Asset(GameObject g)
		{
			foreach (GameObject x in Tree(g).ToList()) x._asset = true;
			_roots.Remove(g);
			return g;
		}

		internal static Object Clone(Object original)
		{
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			BeginDefer();
			try
			{
				GameObject copy = CopyTree(src, map);
				copy.name = src.name + "(Clone)";
				foreach (var pair in map.ToList())
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
				copy.transform.localPosition = src.transform.position;
				copy.transform.localRotation = src.transform.rotation;
			}
			finally { EndDefer(); }
			return map[original];
		}
		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			bool rect = src.transform is RectTransform;
			var g = rect ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
			g.layer = src.layer; g.tag = src.tag; g._activeSelf = src._activeSelf;
			map[src] = g; map[src.transform] = g.transform;
			g.transform.localPosition = src.transform.localPosition; g.transform.localRotation = src.transform.localRotation; g.transform.localScale = src.transform.localScale;
			if (rect) { var a = (RectTransform)src.transform; var b = (RectTransform)g.transform; b.sizeDelta = a.sizeDelta; }
			foreach (Component c in src._components)
			{
				if (c is Transform || c._destroyed) continue;
				Component d = (Component)Activator.CreateInstance(c.GetType(), true);
				d._gameObject = g; g._components.Add(d);
				if (c is Behaviour) ((Behaviour)d)._enabled = ((Behaviour)c)._enabled;
				map[c] = d;
				Attached(d);
			}
			foreach (Transform child in src.transform._children)
			{
				GameObject cg = CopyTree(child.gameObject, map);
				_roots.Remove(cg);
				cg.transform._parent = g.transform; g.transform._children.Add(cg.transform);
			}
			return g;
		}
		static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
		{
			bool engineType = src.GetType().Assembly == typeof(Engine).Assembly;
			for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!engineType && !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsNotSerialized || f.IsInitOnly) continue;
					if (!engineType && !Serializable(f.FieldType)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map));
				}
		}
		static bool Serializable(Type t)
		{
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			// Any non-delegate type of this assembly counts as serializable here, with no
			// [System.Serializable] attribute asked for, unlike Unity, which serializes a custom
			// class or struct only when it carries that attribute.
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == typeof(Engine).Assembly && !typeof(Delegate).IsAssignableFrom(t);
		}
		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v is Object) { Object o; return map.TryGetValue((Object)v, out o) ? o : v; }
			if (v is Array)
			{
				var a = (Array)((Array)v).Clone();
				for (int i = 0; i < a.Length; i++) a.SetValue(CopyValue(a.GetValue(i), map), i);
				return a;
			}
			if (v is IList && v.GetType().IsGenericType)
			{
				var list = (IList)Activator.CreateInstance(v.GetType());
				foreach (object x in (IList)v) list.Add(CopyValue(x, map));
				return list;
			}
			if (v is UnityEngine.Events.UnityEvent) return ((UnityEngine.Events.UnityEvent)v).CopyWith(t => t is Object && map.ContainsKey((Object)t) ? map[(Object)t] : t);
			// An instance of a plain class is returned as is, so the original and the copy share
			// one object, whereas Unity's Instantiate gives the copy its own instance of a
			// serializable class.
			return v;
		}
	}
}
