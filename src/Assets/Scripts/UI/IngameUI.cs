/*
 * Runs the in-game stage display: stage text, boss HP bar and text, the boss or special-stage
 * timer, rematch and exit buttons, background, DPS readouts, the replay-gold reward button and the
 * fever marker. Initialize first unhooks and then hooks ResetStage to the stage manager's change
 * event and the exit button to StageManager.Fail. It then runs ResetStage once and starts the
 * polling coroutines. ResetStage re-hooks UpdateHp on the current boss and, in boss or special
 * mode, starts the timer coroutine, which ends once the mode leaves both. The DPS, reward and
 * fever coroutines run until their target field is null.
 */
using System.Collections;
using System.Numerics;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class IngameUI : MonoBehaviour
{
    public Text     _textStage;
    public Text     _textHp;
    public Image    _imageHp;

    public Sprite   _enemySprite;
    public Sprite   _bossSprite;
    public Sprite   _boxSprite;

    bool            _enableBossTime;
    public Text     _textBossTime;
    public Image    _bossTimeImage;

    public Button   _rematchButton;
    public Button   _exitButton;

    public GameObject _eventRewardUI;
    public Button   _eventRewardButton;

    /// <summary>
    /// Reused for the HP text so each HP change does not allocate a new builder.
    /// </summary>
    StringBuilder	_stringBuilder = new StringBuilder();

    public Image    _baseImage;

    public Image    _feverImage;

    public Text     _minionDpsText;
    public Text     _heroDpsText;

    void Start()
    {
        if( _eventRewardButton != null )
        {
            // Clearing first leaves the replay-gold claim as the only listener that script code
            // has added to this button.
            _eventRewardButton.onClick.RemoveAllListeners();
            _eventRewardButton.onClick.AddListener(Singleton<AccountManager>.Instance.ReceiveReplayGold);
        }
    }

    public void Initialize( )
    {
        // Destroy unhooks Fail and ResetStage first, so calling Initialize again does not register
        // them twice. In LEAK mode they stay unhooked and no coroutines start.
        Destroy();

        if( GameManager.LEAK)
        {
            return;
        }

        _exitButton.onClick.AddListener(Singleton<StageManager>.Instance.Fail);
        Singleton<StageManager>.Instance._changeEvent += ResetStage;

        if( _textBossTime.gameObject.activeSelf )
        {
            _textBossTime.gameObject.SetActive(false);
        }
        if( _bossTimeImage.gameObject.activeSelf )
        {
            _bossTimeImage.gameObject.SetActive(false);
        }

        ResetStage();

        StartCoroutine(ResetMinionDps());
        StartCoroutine(ResetHeroDps());
        StartCoroutine(ResetReward());
        StartCoroutine(ResetFever());
    }

    IEnumerator ResetMinionDps()
    {
        while( _minionDpsText != null )
        {
            _minionDpsText.text = Singleton<ObjectManager>.Instance.GetCurrentMinionDps().ToUnitString();
            // Refreshed every 0.25 seconds rather than every frame.
            yield return new WaitForSeconds(0.25f);
        }
    }

    IEnumerator ResetHeroDps()
    {
        while( _heroDpsText != null )
        {
            _heroDpsText.text = Singleton<ObjectManager>.Instance.GetCurrentPlayerPower().ToUnitString();
            // Refreshed every 0.25 seconds, like the minion DPS.
            yield return new WaitForSeconds(0.25f);
        }
    }

    void Destroy()
    {
        _exitButton.onClick.RemoveListener(Singleton<StageManager>.Instance.Fail);
        Singleton<StageManager>.Instance._changeEvent -= ResetStage;
    }

    void ResetStage()
    {
        // 배경이미지 변경
        if (_baseImage != null && !GameManager.LEAK)
        {
            Sprite backgroundImage = Singleton<StageManager>.Instance.CurrentBackgroundSprite();

            // If the manager returns no sprite, the previous background is kept.
            if( backgroundImage != null )
            {
                _baseImage.sprite = backgroundImage;
            }
        }

        Boss boss = Singleton<ObjectManager>.Instance.GetBossScript();
        if( boss != null )
        {
            // Removing before adding stops this component from subscribing UpdateHp twice when
            // ResetStage runs again for the same boss.
            boss._changeHpEvent -= UpdateHp;
            boss._changeHpEvent += UpdateHp;
            UpdateHp();
        }
        
        // 스테이지 정보 수정
        if ( _textStage != null)
        {
            _textStage.text = Singleton<StageManager>.Instance.CurrentStageToString();
        }

        if( _imageHp != null )
        {
            // The HP bar icon is the boss sprite in boss mode, the box sprite in special mode and
            // the enemy sprite in every other mode.
            if(Singleton<StageManager>.Instance.GetCurrentMode() == StageManager.Mode.Boss)
            {
                _imageHp.overrideSprite = _bossSprite;
            }
            else if( Singleton<StageManager>.Instance.GetCurrentMode() == StageManager.Mode.Special)
            {
                _imageHp.overrideSprite = _boxSprite;
            }
            else
            {
                _imageHp.overrideSprite = _enemySprite;
            }
        }

        if( Singleton<StageManager>.Instance.GetCurrentMode() == StageManager.Mode.Boss
        || Singleton<StageManager>.Instance.GetCurrentMode() == StageManager.Mode.Special)
        {
            if( !_textBossTime.gameObject.activeSelf)
            {
                _textBossTime.gameObject.SetActive(true);
            }

            if( !_bossTimeImage.gameObject.activeSelf)
            {
                _bossTimeImage.gameObject.SetActive(true);
            }

            // Each call in boss or special mode starts the timer coroutine. It stops by itself
            // when the mode leaves both.
            StartCoroutine(UpdateBossTime());
        }
        else
        {
            if( _textBossTime.gameObject.activeSelf )
            {
                _textBossTime.gameObject.SetActive(false);
            }
            if( _bossTimeImage.gameObject.activeSelf )
            {
                _bossTimeImage.gameObject.SetActive(false);
            }
        }

        // 재도전 버튼활성화
        if ( _rematchButton != null)
        {
            // Rematch is shown in fail mode, or in special mode entered directly from fail mode.
            bool isRematch = Singleton<StageManager>.Instance.GetCurrentMode() == StageManager.Mode.Fail;
            if( !isRematch )
            {
                isRematch = Singleton<StageManager>.Instance.GetCurrentMode() == StageManager.Mode.Special
                         && Singleton<StageManager>.Instance.GetPreMode() == StageManager.Mode.Fail;
            }

            _rematchButton.gameObject.SetActive(isRematch);
        }

        // 나가기 버튼 활성화
        if (_exitButton != null)
        {
            // Exit, which calls StageManager.Fail, is shown only during boss mode.
            bool isExit = Singleton<StageManager>.Instance.GetCurrentMode() == StageManager.Mode.Boss;
            _exitButton.gameObject.SetActive(isExit);
        }
    }

    void UpdateHp()
    {
        Boss boss = Singleton<ObjectManager>.Instance.GetBossScript();
        if( boss != null)
        {
            if ( _imageHp != null)
            {
                // This is the integer percent of remaining HP: 750 of 1000 gives 75 and a fill of
                // 0.75. BigInteger division truncates, so 999 of 1000 gives 99 and a fill of 0.99.
                BigInteger percent = boss.GetCurrentHp() * 100 / boss.GetHp();

                float fillAmount = (int)percent * 0.01f;
                
                _imageHp.fillAmount = fillAmount;
            }

            if ( _textHp != null)
            {
                // Empties the shared builder before composing "HP " plus the current HP in unit
                // form.
                _stringBuilder.Remove(0, _stringBuilder.Length);
                _stringBuilder.Append("HP " );
                _stringBuilder.Append(boss.GetCurrentHp().ToUnitString());
                _textHp.text = _stringBuilder.ToString();
            }
        }
        else
        {
            // Without a boss, the bar empties and the text reads HP 0.
            if (_imageHp != null)
            {
                _imageHp.fillAmount = 0;
            }

            if (_textHp != null)
            {
                _textHp.text = "HP 0";
            }
        }
    }

    IEnumerator UpdateBossTime()
    {
        while ( Singleton<StageManager>.Instance.GetCurrentMode() == StageManager.Mode.Boss
             || Singleton<StageManager>.Instance.GetCurrentMode() == StageManager.Mode.Special)
        {
            // The boss is fetched again each frame so the display follows whichever boss is
            // current.
            Boss script = Singleton<ObjectManager>.Instance.GetBossScript();
            if( script != null)
            {
                if (_textBossTime != null)
                {
                    _textBossTime.text = script.GetBossTimeSecondToString();
                }
                if (_bossTimeImage != null)
                {
                    _bossTimeImage.fillAmount = script.GetBossTimeRate();
                }
            }

            yield return null;
        }
    }

    IEnumerator ResetReward()
    {
        while( _eventRewardUI != null )
        {
            // The reward UI is visible only while replay gold is above zero, checked every frame.
            if( 0 < Singleton<AccountManager>.Instance.GetReplayGold() )
            {
                _eventRewardUI.SetActive(true);
            }
            else
            {
                _eventRewardUI.SetActive(false);
            }

            yield return null;
        }
    }

    IEnumerator ResetFever()
    {
        while( _feverImage != null )
        {
            // The fever marker follows ComboManager's fever state every frame.
            _feverImage.gameObject.SetActive(Singleton<ComboManager>.Instance.IsFever());
            yield return null;
        }
    }
}
