// Blank art: what Resources.Load gives for models, effects, prefabs, sprites and sounds. Nothing is drawn; models
// carry the bones and animation clips the code names, effects an Animator that ends, sprites and sounds are empty.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Art
{
	/// <summary>
	/// Keyed by the requested type's name and the path, so one path asked for as a Sprite and as a
	/// GameObject yields two separate assets.
	/// </summary>
	static readonly Dictionary<string, UnityEngine.Object> _cache = new Dictionary<string, UnityEngine.Object>();

	public static UnityEngine.Object Load(string path, Type type)
	{
		// Example: path "Objects/Prefabs/Enemy/slime" with typeof(GameObject) gives the key
		// "GameObject:Objects/Prefabs/Enemy/slime".
		string key = type.Name + ":" + path;
		UnityEngine.Object asset;
		// A miss, a stored null from a path Make does not know, or a cached object that compares
		// equal to null each run Make again and overwrite the entry.
		if (!_cache.TryGetValue(key, out asset) || asset == null) _cache[key] = asset = Make(path, type);
		return asset;
	}

	/// <summary>
	/// Chooses by the requested type first, then by path; the checks run top to bottom, so the
	/// exact "Effect/Prefabs/gar" test must stay above the general Effect/Prefabs/ prefix.
	/// </summary>
	static UnityEngine.Object Make(string path, Type type)
	{
		// The asset name is the last path segment, e.g. "slime" for the path above; a path with no
		// slash is used whole, since LastIndexOf then gives -1.
		string name = path.Substring(path.LastIndexOf('/') + 1);
		if (type == typeof(Sprite)) return new Sprite { name = name };
		if (type == typeof(AudioClip)) return new AudioClip { name = name, length = 0.5f };
		// Any other requested type, TextAsset included, gets null.
		if (type != typeof(GameObject) && type != typeof(UnityEngine.Object)) return null;
		if (path.StartsWith("Objects/Prefabs/Player/Hero/")) return Engine.Asset(Model(name, "idle01_1 idle02_1 idle03_1", "attack_start_1 attack_idle_1_a attack_idle_1_b attack_idle_1_c attack_idle_1_f attack_end_1 skill_1 skill_end_1 damage die", true));
		if (path.StartsWith("Objects/Prefabs/Player/Units/")) return Engine.Asset(Model(name, "idle01 idle02", "attack_start attack_idle attack_end skill skill_end damage die", false));
		if (path.StartsWith("Objects/Prefabs/Enemy/")) return Engine.Asset(Model(name, "idle01 idle02", "damage die", false));
		if (path == "Effect/Prefabs/gar") return Engine.Asset(Model(name, "idle01", "attack_start_1 attack_start_2 attack_start_3 attack_end_1 attack_end_2 attack_end_3", false));
		// Names ending in "_effect" get the first state "lvup"; all others get "start".
		if (path.StartsWith("Effect/Prefabs/")) return Engine.Asset(Effect(name, name.EndsWith("_effect") ? "lvup" : "start"));
		if (path.StartsWith("Etc/Prefabs/"))
		{
			GameObject coin = Effect(name, "start");
			// Objects under Etc/Prefabs/ are effects that also carry a ReleasePool with
			// _autoDestroy switched on.
			coin.AddComponent<ReleasePool>()._autoDestroy = true;
			return Engine.Asset(coin);
		}
		if (path.StartsWith("Objects/Prefabs/Parts/") || path.StartsWith("Objects/Prefabs/Shadow/")) return Engine.Asset(new GameObject(name));
		if (path == "Interface/Prefabs/Exit")
		{
			var exit = new GameObject(name, typeof(RectTransform));
			foreach (string text in new[] { "Exit Title", "Exit Text", "Exit Cancel Text" }) Child(exit, text).AddComponent<Text>();
			foreach (string button in new[] { "Exit Button", "Exit Cancel Button" }) Child(exit, button).AddComponent<Button>();
			return Engine.Asset(exit);
		}
		if (path.StartsWith("Interface/Prefabs/")) return Engine.Asset(new GameObject(name, typeof(RectTransform)));
		return null;
	}

	static GameObject Child(GameObject parent, string name)
	{
		var g = new GameObject(name, typeof(RectTransform));
		// Passing false keeps the child's local placement instead of its world position.
		g.transform.SetParent(parent.transform, false);
		return g;
	}

	/// <summary>An effect: an Animator that plays its first state briefly, then stays in "end".</summary>
	public static GameObject Effect(string name, string state)
	{
		var g = new GameObject(name);
		var animator = g.AddComponent<Animator>();
		animator.AddState(state, 0.3f, "end");
		animator.AddState("end", 0f, null);
		return g;
	}

	/// <summary>A model: a body with an Animation (looping idle clips, short one-shot clips) and the bones the code looks up.</summary>
	public static GameObject Model(string name, string loops, string clips, bool hero)
	{
		var root = new GameObject(name);
		var body = new GameObject(name + "_body");
		body.transform.SetParent(root.transform, false);
		var animation = body.AddComponent<Animation>();
		// Clip lists are split on single spaces: "idle01 idle02" makes two looping clips of length
		// 1, while the one-shot list below gets length 0.15 and the default wrap mode.
		foreach (string clip in loops.Split(' ')) animation.AddClip(new AnimationClip { length = 1f, wrapMode = WrapMode.Loop }, clip);
		foreach (string clip in clips.Split(' ')) animation.AddClip(new AnimationClip { length = 0.15f }, clip);
		var bones = new List<string> { "dum_attack", "dum_damage", "dum_info" };
		// Only hero models get these extra sockets; every model has the three dum_ bones.
		if (hero) bones.AddRange(new[] { "soc_weapon", "soc_head", "soc_hand_l", "soc_hand_r", "mage_weapon", "mage_hair", "mage_hand_l", "mage_hand_r" });
		// Bones are direct children of the body object, not of the root.
		foreach (string bone in bones) new GameObject(bone).transform.SetParent(body.transform, false);
		return root;
	}
}
