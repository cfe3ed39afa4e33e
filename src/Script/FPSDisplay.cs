/*
 * Logs frame time and FPS about once a second, from an average that moves 10% toward each new
 * frame's delta.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
	float _deltaTime = 0.0f;
	float _elapsedTime = 0.0f;

	void Update()
	{
		_deltaTime += (Time.deltaTime - _deltaTime) * 0.1f;
		_elapsedTime += Time.deltaTime;
		if(_elapsedTime >= 1.0f){
			_elapsedTime = 0.0f;
			Debug.Log(string.Format("{0:0.0} ms ({1:0.} fps)", _deltaTime * 1000.0f, 1.0f / _deltaTime));
		}
	}
}
