/*
 * Waits the given milliseconds of real time, checked once per frame, so Time.timeScale neither
 * stretches nor stops it.
 */
using System.Collections;
using UnityEngine;

public static class CoroutineUtil
{
	public static IEnumerator WaitForRealMilliSeconds(long milliSeconds)
	{
		float endTime = Time.realtimeSinceStartup + milliSeconds / 1000.0f;
		while(Time.realtimeSinceStartup < endTime){
			yield return null;
		}
	}
}
