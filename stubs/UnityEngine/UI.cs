// Stand-in for UnityEngine.UI, UnityEngine.Events and UnityEngine.EventSystems: the UI components hold their values;
// a click the host raises (Button.Click) runs onClick only when the button is interactable and active, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		internal List<UnityAction> _persistent = new List<UnityAction>();
		List<UnityAction> _runtime = new List<UnityAction>();
		/// <summary>A listener wired in the Inspector: kept by Instantiate, untouched by RemoveAllListeners.</summary>
		public void AddPersistentListener(UnityAction call) { _persistent.Add(call); }
		public void AddListener(UnityAction call) { _runtime.Add(call); }
		public void RemoveListener(UnityAction call) { _runtime.Remove(call); _persistent.Remove(call); }
		public void RemoveAllListeners() { _runtime.Clear(); }
		public void Invoke() { foreach (UnityAction a in _persistent.Concat(_runtime).ToList()) a(); }
		internal UnityEvent CopyWith(Func<object, object> remap)
		{
			var e = (UnityEvent)Activator.CreateInstance(GetType());
			foreach (UnityAction a in _persistent)
				e._persistent.Add(a.Target == null ? a : (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), remap(a.Target), a.Method));
			return e;
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class BaseEventData { public BaseEventData(EventSystem system) { } }
	public class PointerEventData : BaseEventData
	{
		public Vector2 position;
		public PointerEventData(EventSystem system) : base(system) { }
	}
	public struct RaycastResult { public GameObject gameObject; }
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get { return FindObjectOfType<EventSystem>(); } }
		/// <summary>There is no geometry to hit here: nothing is found.</summary>
		public void RaycastAll(PointerEventData data, List<RaycastResult> results) { }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}
	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public Sprite overrideSprite;
		public float fillAmount = 1f;
	}

	public class Selectable : Behaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		/// <summary>A click raised by the host: ignored when not interactable or not active in the hierarchy.</summary>
		public bool Click()
		{
			if (!interactable || !enabled || !gameObject.activeInHierarchy) return false;
			onClick.Invoke();
			return true;
		}
	}

	public class InputField : Selectable
	{
		public enum InputType { Standard }
		public string text = "";
		public InputType inputType;
	}

	public class CanvasScaler : Behaviour
	{
		public enum ScaleMode { ConstantPixelSize }
		public ScaleMode uiScaleMode;
		public float scaleFactor = 1f, referencePixelsPerUnit = 100f;
	}

	public class GraphicRaycaster : Behaviour
	{
		public enum BlockingObjects { None }
		public bool ignoreReversedGraphics = true;
		public BlockingObjects blockingObjects;
	}
}
