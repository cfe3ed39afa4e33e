// Stand-in of the Facebook Unity SDK (Facebook.Unity): the game only starts it and logs app activation.
// Analytics are not sent anywhere; the calls are accepted.
namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static void Init(InitDelegate onInitComplete = null)
		{
			IsInitialized = true;
			if (onInitComplete != null)
				onInitComplete();
		}

		public static void ActivateApp()
		{
		}
	}

	public static class FacebookSettings
	{
		public static bool Logging;
	}
}
