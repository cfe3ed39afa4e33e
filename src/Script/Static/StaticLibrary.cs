/*
 * Searches a parent and all its descendants for the first transform with the given name, returning
 * null when none matches.
 */
using UnityEngine;

namespace Library.Static
{
	public class StatciLibrary {
		public static GameObject FindChildObject(GameObject parent, string name){
			Transform[] transforms = parent.GetComponentsInChildren<Transform>();
			foreach(Transform t in transforms){
				if(t.name == name){
					return t.gameObject;
				}
			}
			return null;
		}
	}
}
