/*
 * Shows a native message popup on Android or iOS and reports its outcome through one static
 * callback as a PopupResult. CreateMessagePoupup builds the platform popup and subscribes a
 * handler, which maps the native result and calls OnComplete. On other platforms nothing is shown
 * and no callback fires.
 */
using UnityEngine;

public class PopupManager : Singleton<PopupManager>
{
	private AndroidDialog _androidDialogPopup;
	private IOSDialog _iosDialogPopup;
	private AndroidMessage _androidMessagePopup;
	private IOSMessage _iosMessagePopup;

	public delegate void PopupDelegate(PopupResult result);
	/// <summary>
	/// Static, so it is shared by every listener; subscribe before the popup closes, since only
	/// listeners present then are notified.
	/// </summary>
	public static PopupDelegate PopupCallback;

	public enum PopupResult
	{
		Null,
		Ok,
		Cancel
	}

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void CreateMessagePoupup(string title, string message)
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			_androidMessagePopup = AndroidMessage.Create(title, message);
			_androidMessagePopup.ActionComplete += OnAndroidMessageComplete;
		}else if(Application.platform == RuntimePlatform.IPhonePlayer){
			_iosMessagePopup = IOSMessage.Create(title, message);
			_iosMessagePopup.OnComplete += OniOSMessageComplete;
		}
	}

	private void OnAndroidMessageComplete(AndroidDialogResult result)
	{
		// Only OK maps to Ok; the five other listed results map to Cancel, and any unlisted value
		// raises no callback.
		if(result == AndroidDialogResult.OK)
		{
			OnComplete(PopupResult.Ok);
		}else if(result == AndroidDialogResult.NO){
			OnComplete(PopupResult.Cancel);
		}else if(result == AndroidDialogResult.CLOSED){
			OnComplete(PopupResult.Cancel);
		}else if(result == AndroidDialogResult.DECLINED){
			OnComplete(PopupResult.Cancel);
		}else if(result == AndroidDialogResult.RATED){
			OnComplete(PopupResult.Cancel);
		}else if(result == AndroidDialogResult.REMIND){
			OnComplete(PopupResult.Cancel);
		}
	}

	/// <summary>
	/// The iOS event carries no result, so completion is always reported as Ok.
	/// </summary>
	private void OniOSMessageComplete()
	{
		OnComplete(PopupResult.Ok);
	}

	private void OnComplete(PopupResult result)
	{
		// Skips invocation when nobody has subscribed.
		bool hasEventListener = PopupCallback != null;
		if(hasEventListener)
		{
			PopupCallback(result);
		}
	}
}
