/*
 * Shows how many rebirth points are available. On confirm, it resets heroes, minions and the
 * stage, adds the points to the account and saves. The points are the minions' rebirth value,
 * raised by the REBORN_POINT buff percentage.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Numerics;
using GameData;

public class RebornUI : MonoBehaviour
{
    #region Public variable
    public Text _pointText;
    public Button _rebornButton;
    public Button _closeButton;
    public RebornEffectUI _rebornEffectUI;
    #endregion

    #region MonoBehaviour override function
    void Start()
    {
        _rebornButton.onClick.AddListener(Reborn);
        _closeButton.onClick.AddListener(Close);
    }

    void OnEnable()
    {
        _pointText.text = GetRebornPoint().ToUnitString();
    }
    #endregion

    #region Private function
    // 환생 포인트 (REBORN_POINT 버프는 % 증가)
    BigInteger GetRebornPoint()
    {
        BigInteger point = MinionManager.Instance.GetRebornPoint();
        BigInteger buff = ObjectManager.Instance.GetBuffSum(Attribute.Type.REBORN_POINT);
        if (buff > 0)
        {
            // Integer percent bonus: 1000 points with a buff of 15 gives 1150.
            point += point * buff / 100;
        }
        return point;
    }

    void Reborn()
    {
        // The value is read before the Reborn calls, so the award reflects the state before the
        // reset.
        BigInteger point = GetRebornPoint();

        HeroManager.Instance.Reborn();
        MinionManager.Instance.Reborn();
        AccountManager.Instance.SetCurrentPoint(AccountManager.Instance.GetCurrentPoint() + point);

        ObjectManager.Instance.Reload();
        // Initialize followed by LoadStage restarts at stage 1 and spawns its first enemy, while
        // the boss kill count is kept.
        StageManager.Instance.Initialize();
        StageManager.Instance.LoadStage();

        if (_rebornEffectUI != null)
        {
            _rebornEffectUI.Reborn();
        }

        AchievementManager.Instance.Add(Achievement.Type.HeroReborn, 1);
        AccountManager.Instance.Save();

        gameObject.SetActive(false);
    }

    void Close()
    {
        gameObject.SetActive(false);
    }
    #endregion
}
