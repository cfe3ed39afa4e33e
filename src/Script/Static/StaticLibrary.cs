using UnityEngine;

namespace Library.Static
{
	public class StatciLibrary {
		public static GameObject FindChildObject(GameObject parent, string name){
			Transform[] transform = parent.GetComponentsInChildren<Transform>();
			foreach(Transform t in transform){
				if(t.name == name){
					return t.gameObject;
				}
			}
			return null;
		}
	}
}
