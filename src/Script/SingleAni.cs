/*
 * On wake, plays the attached Animation's idle01 clip on a loop if it has one; otherwise nothing
 * plays.
 */
using UnityEngine;

public class SingleAni : MonoBehaviour {
	Animation _animation;
	void Awake()
	{
		_animation = this.GetComponent<Animation>();
		foreach (AnimationState state in _animation)
		{
			if(state.name.Equals("idle01"))
			{
				_animation.Play("idle01");
				_animation.wrapMode = WrapMode.Loop;
				break;
			}
		}
		
	}
}
