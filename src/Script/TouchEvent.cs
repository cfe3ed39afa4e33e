/*
 * Collects touch positions each frame, filters them by what the UI event system's raycast hits,
 * and passes them to subscribers as began, moved and ended arrays. A coroutine started in Start
 * runs once per frame and raycasts every touch through EventSystem.current. _touchMask chooses
 * whether hits on _touchInputMaks layers are the only accepted input or instead block the frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
public class TouchEvent : MonoBehaviour {

	public delegate void TouchListener();

	public delegate void TouchBeing(Vector2[] touches);
	public delegate void TouchMove(Vector2[] touches);
	public delegate void TouchEnd(Vector2[] touches);
	
	bool _enableTouchBegin = false;
	bool _enableTouchEnd = false;
	public bool _touchMask = false;
	public LayerMask _touchInputMaks;
	List<Vector2> _touchBeginList = new List<Vector2>();
	List<Vector2> _touchMoveList = new List<Vector2>();
	List<Vector2> _touchEndList = new List<Vector2>();
	public event TouchListener _touchEvent;
	public event TouchBeing _touchBeginEvent;
	public event TouchMove _touchMoveEvent;
	public event TouchEnd _touchEndEvent;
	// Use this for initialization
	void Start () {
		StartCoroutine(UpdateTouch());
	}
	IEnumerator UpdateTouch(){
		while(true){
			bool blockMove = false;
			if(Input.touchCount > 0){
				_touchBeginList.Clear();
				_touchMoveList.Clear();
				_touchEndList.Clear();

				for(int i = 0; i < Input.touches.Length; i++){
					Touch touch = Input.touches[i];
					PointerEventData pointer = new PointerEventData(EventSystem.current);
					pointer.position = new Vector2(touch.position.x, touch.position.y );
					List<RaycastResult> raycastResult = new List<RaycastResult>();
					EventSystem.current.RaycastAll(pointer, raycastResult);
					for(int j=0;j<raycastResult.Count;j++){
						if(raycastResult[j].gameObject != null){
							int layerMask = 1 << raycastResult[j].gameObject.layer;
							// The layer's bit is in the mask exactly when OR-ing it in leaves the
							// mask unchanged.
							if(_touchInputMaks == (_touchInputMaks |layerMask)){
								if(_touchMask == true){
									// In mask mode, input over a masked layer is read from the
									// mouse button rather than from the touch.
									PremissionMouseButton();
								}else{
									// A masked-layer hit without mask mode, or an unmasked hit in
									// mask mode, stops processing for this frame and suppresses
									// all three events.
									blockMove = true;
									break;
								}
							}else{
								if(_touchMask == false){
									//앞의 결과도 마스크 밖이므로 한 터치는 한 번만 추가
									if(j == 0){
										PermissionTouch(touch);
									}
								}else{
									blockMove = true;
									break;
								}
							}
						}
					}
					//백 레이어가 들어감.
					if(blockMove == true){
						break;
					}
					//백폴더가 들어감.
					if(raycastResult.Count == 0){
						if(_touchMask == false){
							PermissionTouch(touch);
						}
					}
				}

				// Events fire only in frames with at least one touch and no block, and the lists
				// are cleared only when touches exist.
				if(blockMove == false){
					if(_touchBeginEvent != null)
						_touchBeginEvent(_touchBeginList.ToArray());
					if(_touchMoveEvent != null)
						_touchMoveEvent(_touchMoveList.ToArray());
					if(_touchEndEvent != null)
						_touchEndEvent(_touchEndList.ToArray());
				}
			}

			yield return null;
		}
	}
	
	void PremissionMouseButton(){
		
		if(Input.GetMouseButtonDown(0)){
			_touchBeginList.Add(Input.mousePosition);
		}
		if(Input.GetMouseButtonUp(0)){
			_touchEndList.Add(Input.mousePosition);
		}
		if(Input.GetMouseButton(0)){
			_touchMoveList.Add(Input.mousePosition);
		}
	}

	void PermissionTouch(Touch touch){
		if(touch.phase.Equals(TouchPhase.Began)){
			_touchBeginList.Add(touch.position);
		}
		// Stationary touches are reported as moves, so a finger held still keeps appearing in the
		// move list.
		if(touch.phase.Equals(TouchPhase.Moved) || touch.phase.Equals(TouchPhase.Stationary)){
			_touchMoveList.Add(touch.position);
		}
		if(touch.phase.Equals(TouchPhase.Ended)){
			_touchEndList.Add(touch.position);
		}
		if(touch.phase.Equals(TouchPhase.Canceled)){
		}

	}
}
