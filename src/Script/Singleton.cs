/*
 * Lazily resolves one shared instance of component T, reusing the only copy in the scene or
 * replacing zero or several copies with a new object kept across scene loads.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
	private static T instance = null;

	public static T Instance{
		get{
			if(null == instance){
				var instances = FindObjectsOfType(typeof (T)) as T[];
				if(1 == instances.Length){
					instance = instances[0];
					instance.gameObject.name = typeof(T).Name;
				}else{
					// Every duplicate is destroyed and a new object is created, so Instance never
					// returns any of the earlier copies.
					if(instances.Length != 0){
						Debug.LogError("Class "+ typeof(T).Name + " exists multiple times in violation of singleton pattern. Destroying all copies");
						foreach (var inst in instances) {
							Destroy(inst.gameObject);
						}
					}
					var obj = new GameObject (typeof(T).Name, typeof(T));
					instance = obj.GetComponent<T>();
					DontDestroyOnLoad(obj);
				}
			}
			return instance;
		}
		set{ instance = value; } 
	}
}
