/*
 * Restarts a pooled effect's animations and particle systems each time it is enabled, then checks
 * every frame whether all of them have finished. Once they have, it either hands the object back
 * to PoolManager or raises a flag that callers poll through CheckReadyToDestroy. A positive
 * _eventTime delays that verdict and then fades mesh alphas over _visibilityTime seconds.
 */
using UnityEngine;
public class ReleasePool : MonoBehaviour {
	
	/// <summary>
	/// When true, a finished effect deactivates itself and goes back to PoolManager; when false it
	/// only sets _readyToDestroy.
	/// </summary>
	public bool _autoDestroy = false;
	float _elapsedTime = 0.0f;
	/// <summary>
	/// Seconds to wait before the fade starts; zero or less skips both the delay and the fade.
	/// </summary>
	public int _eventTime = 0;
	public int _visibilityTime = 0;
	bool _readyToDestroy = false;
	Animation _animation;
	Animator _animator;
	ParticleSystem _particleSystem;
	Animator[] _childAnimators;
	Animation[] _childAnimations;
	ParticleSystem[] _childParticleSystems;

	private bool _eventStart = false;
	// Use this for initialization
	void Start () {
		_animation = GetComponent<Animation>();
		_childAnimations = GetComponentsInChildren<Animation>();
		_particleSystem = GetComponent<ParticleSystem>();
		_childParticleSystems = GetComponentsInChildren<ParticleSystem>();
		_animator = GetComponent<Animator>();
		_childAnimators = GetComponentsInChildren<Animator>();
	}
	void OnEnable(){
		_readyToDestroy = false;
		_elapsedTime = 0.0f;
		_eventStart = false;

		//시작 할때 애니메이션 초기화
		//메인 오브젝트
		if(_animator != null){
			_animator.Play("start");
		}
		//하위 오브젝트
		if(_childAnimators != null){
			for(int i=0;i<_childAnimators.Length;i++){
				if(_childAnimators[i] != null){
					_childAnimators[i].Play("start");
				}
			}
		}
		//메인 오브젝트
		if(_animation != null){
			_animation.Rewind();
			_animation.Play();
		}
		//하위 오브젝트
		if(_childAnimations != null){
			for(int i=0;i<_childAnimations.Length;i++){
				if(_childAnimations[i] != null){
					_childAnimations[i].Rewind();
					_childAnimations[i].Play();
				}
			}
		}

		//메인 오브젝트
		if(_particleSystem != null){
			_particleSystem.Clear();
			_particleSystem.Play();
		}
		//하위 오브젝트
		if(_childParticleSystems != null){
			for(int i=0;i<_childParticleSystems.Length;i++){
				if(_childParticleSystems[i] != null){
					_childParticleSystems[i].Clear();
					_childParticleSystems[i].Play();
				}
			}
		}
		
	}
	// Update is called once per frame
	void Update () {
		bool readyToDestroy = true;
		//애니메이션이 계속해서 플레이되는지 체크
		if(_animator != null){
			// An Animator counts as finished only while layer 0 is in a state named "end".
			if(!_animator.GetCurrentAnimatorStateInfo(0).IsName("end")){
				readyToDestroy = false;
			}
		}
		if(_childAnimators != null && readyToDestroy){
			for(int i=0;i<_childAnimators.Length;i++){
				if(!_childAnimators[i].GetCurrentAnimatorStateInfo(0).IsName("end")){
					readyToDestroy = false;
					break;
				}
			}
		}
		if(_animation != null && readyToDestroy){
			// Looping clips and looping particle systems never hold back release, since they would
			// never stop on their own.
			if(!_animation.clip.isLooping){
				if(_animation.isPlaying){
					readyToDestroy = false;
				}
			}
		}
		if(_childAnimations != null && readyToDestroy){
			for(int i=0;i<_childAnimations.Length;i++){
				if(_childAnimations[i] != null){
					if(!_childAnimations[i].clip.isLooping){
						if(_childAnimations[i].isPlaying){
							readyToDestroy = false;
							break;
						}
					}
				}
			}
		}
		if(_particleSystem != null && readyToDestroy){
			if(!_particleSystem.loop){
				if(_particleSystem.IsAlive()){
					readyToDestroy = false;
				}
			}
		}
		if(_childParticleSystems != null && readyToDestroy){
			for(int i=0;i<_childParticleSystems.Length;i++){
				if(_childParticleSystems[i] != null){
					if(!_childParticleSystems[i].loop){
						if(_childParticleSystems[i].IsAlive()){
							readyToDestroy = false;
						}
					}
				}
			}
		}
		//event time이 0보다 크면 이 프로퍼티를 사용
		if(_eventTime > 0){
			_elapsedTime += Time.deltaTime;
			if(_eventStart == false){
				if(_eventTime <= _elapsedTime){
					_elapsedTime = 0.0f;
					_eventStart = true;
				}
				readyToDestroy = false;
			}else if(_eventStart == true){
				//alpha값을 바꾼다.
				MeshRenderer[] meshRenders = this.gameObject.GetComponentsInChildren<MeshRenderer>();
				for(var i=0;i<meshRenders.Length;i++){
					for(var j=0;j<meshRenders[i].materials.Length;j++){
						Color color = meshRenders[i].materials[j].color;
						// Alpha falls linearly over _visibilityTime seconds: with 2 seconds and
						// 0.5 elapsed it is 1 - 0.25 = 0.75, and it stays at 0 once elapsed passes
						// 2.
						color.a = 1.0f - (_elapsedTime/_visibilityTime);
						if(color.a < 0.0f){
							color.a = 0.0f;
						}
						meshRenders[i].materials[j].color = color;
					}
				}
				// Release waits until the fade time has fully passed.
				if(_visibilityTime >= _elapsedTime){
					readyToDestroy = false;
				}
			}
		}
		//준비가 되엇다면
		if(readyToDestroy == true){
			//오토 파괴 체크
			if(_autoDestroy == false){
				//파괴가 준비되었다고 알림.
				_readyToDestroy = true;
			}else{
				gameObject.SetActive(false);
				PoolManager.ReleaseObject(gameObject);
			}
		}
	}
	/// <summary>
	/// True only when _autoDestroy is false and the effect has finished since its last enable.
	/// </summary>
	public bool CheckReadyToDestroy()
	{
		return _readyToDestroy;
	}
}
