/*
 * Opens the achievements screen when the attached button is clicked, first connecting to the
 * social service if it is not connected.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementUI : MonoBehaviour
{
    private void Start()
    {
        Button button = GetComponent<Button>();
        button.onClick.AddListener(View);
    }

    private void View()
    {
        if(!Singleton<SocialManager>.Instance.IsConnected())
        {
            // After a successful connect, only the account's social flag is set, so a further
            // click is needed to show achievements.
            SocialManager.OnConnectResult = ConnectResult;
            Singleton<SocialManager>.Instance.Connect();
        }
        else
        {
            Singleton<SocialManager>.Instance.ShowAchievementUI();
        }
    }

    private void ConnectResult(bool success)
    {
        if(success)
        {
            Singleton<AccountManager>.Instance.SetSocial(true);
        }
    }
}
