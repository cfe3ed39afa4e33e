// Stand-in of the game's Adbrix analytics wrapper (the SDK is not referenced): the calls are accepted, nothing is sent.
public class AdbrixManager : Singleton<AdbrixManager>
{
    public void Initialize()
    {
    }

    public void SetInAppActivity(string activity, string param = null)
    {
    }

    public void SetNewUserSession(string session)
    {
    }
}
