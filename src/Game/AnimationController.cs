using UnityEngine;

public class AnimationController : MonoBehaviour
{
	/// <summary>
	/// Filled in Awake, so the hashes are zero until Awake has run; read them from Start or later.
	/// </summary>
	public AnimationController.State _state;
	public AnimationController.Params _params;
	
	// Awake is called when the script instance is being loaded.
	void Awake()
	{
		InitState();
		InitParams();
	}
	
	void InitState()
	{
		_state = new AnimationController.State();
		// Each string is a full path including the layer prefix, so these hashes match
		// AnimatorStateInfo.fullPathHash, not shortNameHash.
		_state._idle01 = Animator.StringToHash("Base Layer.idle01");
		_state._idle02 = Animator.StringToHash("Base Layer.idle02");
		_state._attack = Animator.StringToHash("Base Layer.attack");
		_state._attackReturn = Animator.StringToHash("Base Layer.attack_return");
		_state._move = Animator.StringToHash("Base Layer.move");
		_state._skillActive = Animator.StringToHash("Base Layer.skill_active");
		_state._skillActiveReturn = Animator.StringToHash("Base Layer.skill_active_return");
		_state._die = Animator.StringToHash("Base Layer.die");
		_state._end = Animator.StringToHash("Base Layer.end");
		_state._dieEnd = Animator.StringToHash("Base Layer.die_end");
	}
	
	void InitParams()
	{
		_params = new AnimationController.Params();
		// A parameter name takes no layer prefix, so this hash can go straight to the Animator's
		// int-id parameter calls.
		_params._attack = Animator.StringToHash("Attack");
	}
	
	/// <summary>
	/// A value type: copying _state into a local gives a separate copy of the hashes.
	/// </summary>
	public struct State
	{
		public int _idle01;
		public int _idle02;
		public int _attack;
		public int _attackReturn;
		public int _move;
		public int _skillActive;
		public int _skillActiveReturn;
		public int _die;
		public int _dieEnd;
		public int _end;
	}
	
	public struct Params
	{
		public int _attack;
	}
}
