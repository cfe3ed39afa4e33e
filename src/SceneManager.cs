/*
 * Persistent singleton that loads the play scene, or the loading scene after setting
 * LoadingScene's static step to a start or reload value.
 */
using UnityEngine;
using System.Collections;

public class SceneManager : Singleton<SceneManager> 
{
	public enum SceneName
	{
		Null,
		Loading,
		Reloading,
		Play
	}

	private SceneName _sceneName;

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void ChangeScene(SceneName sceneName)
	{
		// LoadScene runs synchronously up to its first yield inside StartCoroutine, so the scene
		// load is issued with this value immediately.
		_sceneName = sceneName;
		StartCoroutine(LoadScene());
	}

	IEnumerator LoadScene()
	{
		switch(_sceneName)
		{
		case SceneName.Loading:
			LoadingScene._step = LoadingScene.LOADING_STEP.LOAD_START;
			Application.LoadLevel("LoadingScene");
			break;
		case SceneName.Reloading:
			LoadingScene._step = LoadingScene.LOADING_STEP.LOAD_RELOAD;
			Application.LoadLevel("LoadingScene");
			break;			
		case SceneName.Play:
			Application.LoadLevel("PlayScene");
			break;
		default:
			Debug.LogError("Scene name error");
			break;
		}

		yield return new WaitForSeconds(10.0f);
	}
}
