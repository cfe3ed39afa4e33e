/*
 * At startup, fills this object's UI Text with the StringManager string stored under the key in
 * _string.
 */
using UnityEngine;
using UnityEngine.UI;
public class SetString : MonoBehaviour {

	public string _string;
	// Use this for initialization
	void Start () {
		Text text = this.gameObject.GetComponent<Text>();
		if(text != null){
			text.text = StringManager.Instance.GetString(_string);
		}else{
			Debug.LogError(gameObject.name + " need text component");
		}
	}
}
