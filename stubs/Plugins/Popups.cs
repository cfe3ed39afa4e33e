// Stand-in of the mobile plugin's native popups (AndroidMessage, AndroidDialog, IOSMessage, IOSDialog):
// a popup prints its title and message. Nobody taps a printed popup, so its completion events never fire.
using System;
using UnityEngine;

public enum AndroidDialogResult
{
	YES,
	NO,
	OK,
	CLOSED,
	DECLINED,
	RATED,
	REMIND
}

public class AndroidMessage
{
	public event Action<AndroidDialogResult> ActionComplete = delegate { };

	public static AndroidMessage Create(string title, string message)
	{
		Debug.Log("[" + title + "] " + message);
		return new AndroidMessage();
	}
}

public class AndroidDialog
{
	public event Action<AndroidDialogResult> ActionComplete = delegate { };

	public static AndroidDialog Create(string title, string message, string yes, string no)
	{
		Debug.Log("[" + title + "] " + message + " (" + yes + " / " + no + ")");
		return new AndroidDialog();
	}
}

public class IOSMessage
{
	public event Action OnComplete = delegate { };

	public static IOSMessage Create(string title, string message)
	{
		Debug.Log("[" + title + "] " + message);
		return new IOSMessage();
	}
}

// Only held by PopupManager; nothing opens one.
public class IOSDialog
{
}
