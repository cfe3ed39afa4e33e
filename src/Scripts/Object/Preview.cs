/*
 * Shows a preview of the hero model wearing the parts the hero has equipped, and keeps it playing
 * random idle animations. Initilize sets the default animation suffix, enters Idle, then mounts
 * each part type whose name HeroManager returns. MountParts looks up part data in DataManager,
 * instantiates its prefabs under named socket children, and records them in _mountPartsDic by part
 * type. Mounting a weapon also swaps the animation suffix and restarts idle. A coroutine started
 * in OnEnable checks every frame and returns the model to Idle.
 */
using GameData;
using static Player;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Preview : AttackableObject {
	/// <summary>
	/// Suffix appended to idle clip names. Initilize sets it to "1", and mounting a weapon replaces
	/// it with that part's _animationName.
	/// </summary>
	private string _animationName = null;
    /// <summary>
    /// Holds at most one record per part type. Unmounting nulls a record's fields but leaves its
    /// key, so MountParts later overwrites it in place.
    /// </summary>
    private Dictionary<Parts.Type, MountPartsData> _mountPartsDic = new Dictionary<Parts.Type, MountPartsData>();
	
	public Preview() {
	}

    public void Initilize() {
		// Set before ChangeState so that the first idle clip name is built with the default
		// suffix.
		_animationName = "1";

		ChangeState(State.Idle);
		ResetMountParts();
	}

	/// <summary>
	/// Mounts in the order weapon, head, hand, amulet. A part type with an empty mount name is
	/// skipped and keeps whatever it already shows.
	/// </summary>
	public void ResetMountParts() {
		var weaponName = Singleton<HeroManager>.Instance.GetParts().GetMountName(Parts.Type.Weapon);
		if(weaponName.Length > 0) {
			MountParts(weaponName);
		}
		var headName = Singleton<HeroManager>.Instance.GetParts().GetMountName(Parts.Type.Head);
		if(headName.Length > 0) {
			MountParts(headName);
		}
		var handName = Singleton<HeroManager>.Instance.GetParts().GetMountName(Parts.Type.Hand);
		if(handName.Length > 0) {
			MountParts(handName);
		}
        var amuletName = Singleton<HeroManager>.Instance.GetParts().GetMountName(Parts.Type.Amulet);
        if (amuletName.Length > 0) {
            MountParts(amuletName);
        }
    }

	private void OnEnable() {
		StartCoroutine(UpdateAnimation());
	}

	/// <summary>
	/// Loops once per frame for as long as the coroutine runs. ChangeState picks a new random idle
	/// clip when CheckAnimationPlaying returns false, so one idle clip follows another. A state
	/// other than Idle is forced back on the next frame.
	/// </summary>
	IEnumerator UpdateAnimation() {
		while (true) {
			if(false == CheckAnimationPlaying() || State.Idle != GetCurrentState()) {
				ChangeState(State.Idle);
			}

			yield return null;
		}
	}

	public override void ChangeState(State state) {
		SetCurrentState(state);
		GetAnimationComponent().Stop();

		switch (state) {
		case State.Idle:
			// The int overload of Random.Range excludes its maximum, so idleIndex is 1, 2 or 3.
			// For example, index 2 with suffix "1" plays "idle02_1".
			int idleIndex = Random.Range(1, 4);
			if (null != GetAnimationComponent().GetClip("idle0" + System.Convert.ToString(idleIndex) + "_" + _animationName)) {
				GetAnimationComponent().Play("idle0" + System.Convert.ToString(idleIndex) + "_" + _animationName);
			}
			else {
				// A missing clip leaves the animation stopped. On the next frame the coroutine
				// calls ChangeState again with another random index.
				if (true == GameManager.DEBUG) {
					Debug.Log("animation clip null exception : " + "idle0" + System.Convert.ToString(idleIndex) + "_" + _animationName);
				}
			}
			break;
		}
	}

	/// <summary>
	/// Unknown names are ignored. UnmountParts runs first, so instances or named children of the
	/// same type are destroyed before the new ones are attached.
	/// </summary>
	public void MountParts(string name) {
		var data = Singleton<DataManager>.Instance.GetParts(name);
		if(null != data) {
            UnmountParts(data._type);
            if (data._type == Parts.Type.Hand) {
				// Hand parts need both a Left and a Right prefab, each attached to its own socket.
				var targetL = FindChildObject(gameObject, "soc_hand_l");
				var weaponObjectL = Instantiate(data._gameObjectDic[Parts.ObjectType.Left]);
				// The socket's layer is copied to the root and then pushed down to every
				// descendant. SetParent with false keeps the prefab's local transform relative to
				// the socket.
				weaponObjectL.layer = targetL.layer;
				ChangeLayerRecursively(weaponObjectL.transform);
                weaponObjectL.transform.SetParent(targetL.transform, false);
                // SingleAni is added only to instances that carry an Animation component.
                if (null != weaponObjectL.GetComponent<Animation>()) {
                    weaponObjectL.AddComponent<SingleAni>();
                }
                var targetR = FindChildObject(gameObject, "soc_hand_r");
                var weaponObjectR = Instantiate(data._gameObjectDic[Parts.ObjectType.Right]);
				weaponObjectR.layer = targetR.layer;
				ChangeLayerRecursively(weaponObjectR.transform);
                weaponObjectR.transform.SetParent(targetR.transform, false);
                if (null != weaponObjectR.GetComponent<Animation>()) {
                    weaponObjectR.AddComponent<SingleAni>();
                }
				var mountPartsData = new MountPartsData();
                mountPartsData._instantDic.Add(Parts.ObjectType.Left, weaponObjectL);
                mountPartsData._instantDic.Add(Parts.ObjectType.Right, weaponObjectR);
                mountPartsData._partsData = data;
                if (_mountPartsDic.ContainsKey(data._type)) {
					_mountPartsDic[data._type] = mountPartsData;
				}
                else {
					_mountPartsDic.Add(data._type, mountPartsData);
				}
			}
            else if(data._type == Parts.Type.Head) {
                var target = FindChildObject(gameObject, "soc_head");
                var weaponObject = Instantiate(data._gameObjectDic[Parts.ObjectType.Null]);
                weaponObject.layer = target.layer;
                ChangeLayerRecursively(weaponObject.transform);
                weaponObject.transform.SetParent(target.transform, false);
                if (null != weaponObject.GetComponent<Animation>()) {
                    weaponObject.AddComponent<SingleAni>();
                }
                var mountPartsData = new MountPartsData();
                mountPartsData._instantDic.Add(Parts.ObjectType.Null, weaponObject);
                mountPartsData._partsData = data;
                if (_mountPartsDic.ContainsKey(data._type)) {
                    _mountPartsDic[data._type] = mountPartsData;
                }
                else {
                    _mountPartsDic.Add(data._type, mountPartsData);
                }
            }
            else if (data._type == Parts.Type.Weapon) {
				var target = FindChildObject(gameObject, "soc_weapon");
				var weaponObject = Instantiate(data._gameObjectDic[Parts.ObjectType.Null]);
				weaponObject.layer = target.layer;
				ChangeLayerRecursively(weaponObject.transform);
                weaponObject.transform.SetParent(target.transform, false);
                if (null != weaponObject.GetComponent<Animation>()) {
                    weaponObject.AddComponent<SingleAni>();
                }
                var mountPartsData = new MountPartsData();
                mountPartsData._instantDic.Add(Parts.ObjectType.Null, weaponObject);
                mountPartsData._partsData = data;
                if (_mountPartsDic.ContainsKey(data._type)) {
                    _mountPartsDic[data._type] = mountPartsData;
                }
                else {
                    _mountPartsDic.Add(data._type, mountPartsData);
                }
                // The weapon chooses the animation set. Idle is restarted so that clips with the
                // new suffix play at once.
                _animationName = data._animationName;
				ChangeState(State.Idle);
			}
            else if (data._type == Parts.Type.Amulet) {
                // Amulets have no visible object. The record stores a null instance so the Null
                // key exists when UnmountParts assigns to it.
                var mountPartsData = new MountPartsData();
                mountPartsData._instantDic.Add(Parts.ObjectType.Null, null);
                mountPartsData._partsData = data;
                if (_mountPartsDic.ContainsKey(data._type)) {
                    _mountPartsDic[data._type] = mountPartsData;
                }
                else {
                    _mountPartsDic.Add(data._type, mountPartsData);
                }
            }
        }
	}

	/// <summary>
	/// With no record for the type, child objects with fixed names are destroyed instead; Amulet
	/// has none. Once a record exists, those names are not searched again.
	/// </summary>
	public void UnmountParts(Parts.Type type) {
		MountPartsData data = null;
        
		if(false == _mountPartsDic.TryGetValue(type, out data)) {
			if (Parts.Type.Hand == type) {
                var targetL = FindChildObject(gameObject, "mage_hand_l");
                if (null != targetL) {
                    Destroy(targetL);
                }
                var targetR = FindChildObject(gameObject, "mage_hand_r");
                if (null != targetR) {
                    Destroy(targetR);
                }
			}
			else if(Parts.Type.Head == type) {
                var target = FindChildObject(gameObject, "mage_hair");
                if (null != target) {
                    Destroy(target);
                }
            }
            else if (Parts.Type.Weapon == type) {
                var target = FindChildObject(gameObject, "mage_weapon");
                if (null != target) {
                    Destroy(target);
                }
            }
			return;
		}

        // Destroys the stored instances and clears the fields but keeps the dictionary entry.
        if(Parts.Type.Hand == type) {
			Destroy(data._instantDic[Parts.ObjectType.Left]);
			Destroy(data._instantDic[Parts.ObjectType.Right]);
            data._instantDic[Parts.ObjectType.Left] = null;
            data._instantDic[Parts.ObjectType.Right] = null;
            data._partsData = null;
        }
        else if (Parts.Type.Head == type) {
            Destroy(data._instantDic[Parts.ObjectType.Null]);
            data._instantDic[Parts.ObjectType.Null] = null;
            data._partsData = null;
        }
        else if (Parts.Type.Weapon == type) {
            Destroy(data._instantDic[Parts.ObjectType.Null]);
            data._instantDic[Parts.ObjectType.Null] = null;
            data._partsData = null;
        }
        else if (Parts.Type.Amulet == type) {
            data._instantDic[Parts.ObjectType.Null] = null;
            data._partsData = null;
        }
    }

	/// <summary>
	/// Works top-down, giving each child its direct parent's layer. The root's own layer must be
	/// set first, as MountParts does.
	/// </summary>
	private void ChangeLayerRecursively(Transform parent) {
		foreach (Transform child in parent) {
			child.gameObject.layer = parent.gameObject.layer;
			ChangeLayerRecursively(child);
		}
	}

	/// <summary>
	/// GetComponentsInChildren includes the parent itself and, by default, only active objects. The
	/// first name match in hierarchy order is returned, and null if none match.
	/// </summary>
	protected GameObject FindChildObject(GameObject parent, string name) {
		var children = parent.GetComponentsInChildren<Transform>();
		foreach(var child in children) {
			if(child.name == name) {
				return child.gameObject;
			}
		}
		return null;
	}
}
