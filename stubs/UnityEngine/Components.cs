// Stand-in for Unity's built-in components: Animation/Animator (clips and states that play for their length),
// AudioSource (plays, makes no sound), ParticleSystem (alive for its duration), Camera, renderers, textures, sprites.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

	public class AnimationClip : Object
	{
		public float length = 1f;
		public WrapMode wrapMode = WrapMode.Once;
		public bool isLooping { get { return wrapMode == WrapMode.Loop; } }
	}

	public class AnimationState
	{
		public AnimationClip clip;
		public string name { get { return clip.name; } }
		public float length { get { return clip.length; } }
		public float speed = 1f;
		public WrapMode wrapMode;
	}

	/// <summary>Plays its clips for their length on game time; a looping clip plays until stopped.</summary>
	public class Animation : Behaviour, IEnumerable
	{
		public List<AnimationState> _states = new List<AnimationState>();
		public AnimationClip clip;
		public WrapMode wrapMode = WrapMode.Default;
		AnimationState _current;
		float _startTime;

		/// <summary>Adds a clip (the host's blank art does this; Unity's import does it for real models).</summary>
		public void AddClip(AnimationClip c, string name)
		{
			c.name = name;
			_states.Add(new AnimationState { clip = c, wrapMode = c.wrapMode });
			if (clip == null) clip = c;
		}
		public AnimationClip GetClip(string name) { var s = _states.FirstOrDefault(x => x.clip.name == name); return s == null ? null : s.clip; }
		public AnimationState this[string name] { get { return _states.FirstOrDefault(x => x.clip.name == name); } }
		public IEnumerator GetEnumerator() { return _states.ToList().GetEnumerator(); }
		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string name)
		{
			var s = this[name];
			if (s == null) return false;
			_current = s; _startTime = Time.time;
			return true;
		}
		public void Stop() { _current = null; }
		public void Rewind() { _startTime = Time.time; }
		public bool isPlaying
		{
			get
			{
				if (_current == null || !gameObject.activeInHierarchy) return false;
				WrapMode m = _current.wrapMode != WrapMode.Default ? _current.wrapMode : wrapMode;
				if (m == WrapMode.Loop) return true;
				return Time.time - _startTime < _current.length / (_current.speed == 0 ? 1 : Math.Abs(_current.speed));
			}
		}
	}

	public struct AnimatorStateInfo
	{
		internal string _name;
		public bool IsName(string name) { return _name == name || "Base Layer." + _name == name; }
	}

	/// <summary>A state machine of named states, each lasting a time and then moving to its next state.</summary>
	public class Animator : Behaviour
	{
		public List<string> _stateNames = new List<string>();
		public List<float> _stateLengths = new List<float>();
		public List<string> _stateNext = new List<string>();
		string _current = "";
		float _startTime;

		/// <summary>Adds a state (the host's blank art does this; Unity's controller asset does it for real).</summary>
		public void AddState(string name, float length, string next)
		{
			_stateNames.Add(name); _stateLengths.Add(length); _stateNext.Add(next);
			if (_current == "") _current = name;
		}
		public static int StringToHash(string name) { unchecked { int h = 17; foreach (char c in name) h = h * 31 + c; return h; } }
		public void Stop() { _current = ""; }
		public void Play(string state) { if (state.StartsWith("Base Layer.")) state = state.Substring(11); _current = state; _startTime = Time.time; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			for (int guard = 0; guard < 16; guard++)
			{
				int i = _stateNames.IndexOf(_current);
				if (i < 0 || _stateNext[i] == null || _stateNext[i] == _current) break;
				float end = _startTime + _stateLengths[i];
				if (Time.time < end) break;
				_current = _stateNext[i]; _startTime = end;
			}
			return new AnimatorStateInfo { _name = _current };
		}
	}

	public class AudioClip : Object
	{
		public float length = 1f;
	}

	/// <summary>Plays a clip for its length; no sound is made.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f, minDistance = 1f, maxDistance = 500f;
		float _startTime = -1f;
		public void Play() { _startTime = Time.time; }
		public void Stop() { _startTime = -1f; }
		public bool isPlaying { get { return clip != null && _startTime >= 0 && (loop || Time.time - _startTime < clip.length); } }
	}

	/// <summary>Alive for its duration after Play (or always when looping).</summary>
	public class ParticleSystem : Component
	{
		public float duration = 1f;
		public bool loop;
		float _startTime = -1f;
		public void Play() { _startTime = Time.time; }
		public void Stop() { _startTime = -1f; }
		public void Clear() { }
		public bool IsAlive() { return _startTime >= 0 && (loop || Time.time - _startTime < duration); }
	}

	public class Camera : Behaviour
	{
		public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera") ?? Object.FindObjectOfType<Camera>(); } }
	}

	public class Material : Object
	{
		public Color color = Color.white;
	}
	public class Renderer : Component
	{
		public Material[] materials = { new Material() };
	}
	public class MeshRenderer : Renderer { }

	public enum TextureFormat { RGB24 }
	public class Texture2D : Object
	{
		public int width, height;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
	}
	public class Sprite : Object { }

	public class Canvas : Behaviour
	{
		public int sortingOrder;
		public RenderMode renderMode;
	}
	public class CanvasRenderer : Component { }
}
