/*
 * Shows the object, plays the "fade" animation, then hides it again once the animator has left
 * that state.
 */
using UnityEngine;
using System.Collections;

public class RebornEffectUI : MonoBehaviour
{
	public Animator _animator;
	
	public void Reborn()
	{
		gameObject.SetActive(true);
		_animator.Play("fade");
		StartCoroutine(UpdateAnimator());
	}
	
	IEnumerator UpdateAnimator()
	{
		while(_animator != null)
		{
			// Checked every frame; deactivating the object stops this coroutine, so the loop ends
			// after the first hide.
			if(!_animator.GetCurrentAnimatorStateInfo(0).IsName("fade"))
			{
				gameObject.SetActive(false);
			}
			yield return null;
		}
	}
}
