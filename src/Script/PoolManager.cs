/*
 * Pools GameObject clones per prefab. SpawnObject takes an inactive clone from that prefab's pool,
 * creating the pool on first use, activates it and records which pool it came from. ReleaseObject
 * deactivates the clone and returns it to that pool. All clones live under one root that survives
 * scene loads.
 */
using System.Collections.Generic;
using UnityEngine;
using Library.Collections;

public static class PoolManager
{
	static Transform _root;
	static Dictionary<GameObject, ObjectPool<GameObject>> _prefabLookup = new Dictionary<GameObject, ObjectPool<GameObject>>();
	static Dictionary<GameObject, ObjectPool<GameObject>> _instanceLookup = new Dictionary<GameObject, ObjectPool<GameObject>>();

	public static void WarmPool(GameObject prefab, int size)
	{
		CheckRoot();
		if(_prefabLookup.ContainsKey(prefab)){
			_prefabLookup[prefab].Warm(size);
		}else{
			_prefabLookup[prefab] = new ObjectPool<GameObject>(() => InstantiatePrefab(prefab), size);
		}
	}

	public static int CountObject(GameObject prefab)
	{
		CheckRoot();
		if(_prefabLookup.ContainsKey(prefab)){
			return _prefabLookup[prefab].Count;
		}
		return 0;
	}

	public static GameObject SpawnObject(GameObject prefab)
	{
		if(prefab == null){
			return null;
		}
		CheckRoot();
		if(!_prefabLookup.ContainsKey(prefab)){
			WarmPool(prefab, 1);
		}
		var pool = _prefabLookup[prefab];
		var clone = pool.GetItem();
		clone.SetActive(true);
		_instanceLookup.Add(clone, pool);
		return clone;
	}

	public static void ReleaseObject(GameObject clone)
	{
		clone.SetActive(false);
		// A clone that was not spawned here is only deactivated, not pooled.
		if(_instanceLookup.ContainsKey(clone)){
			_instanceLookup[clone].ReleaseItem(clone);
			_instanceLookup.Remove(clone);
		}
	}

	//풀의 오브젝트는 _root 아래에 있고 씬이 바뀌어도 유지된다. _root가 없어지면 풀도 같이 없어진 것
	static void CheckRoot()
	{
		// Unity's == null is also true for a destroyed root, so a destroyed root triggers the
		// rebuild as well.
		if(_root == null){
			_prefabLookup.Clear();
			_instanceLookup.Clear();
			_root = new GameObject("PoolManager").transform;
			Object.DontDestroyOnLoad(_root.gameObject);
		}
	}

	static GameObject InstantiatePrefab(GameObject prefab)
	{
		var go = Object.Instantiate(prefab);
		go.transform.SetParent(_root);
		// New clones start inactive under the root until SpawnObject activates them.
		go.SetActive(false);
		return go;
	}
}
