/*
 * Drives the artifact purchase button. Each frame it disables buying when the hero's artifact set
 * is full, refreshes the price label when the buy price changes, and enables buying only when the
 * account's points cover the price. Buy picks a random artifact that is not yet mounted, spends
 * the points, mounts it, applies its buff to the player, counts the achievement and passes the
 * artifact to the parent ArtifactUI for display. Initialize must set the parent before Buy or Book
 * are clicked.
 */
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;

public class AritifactBuyItemUI : MonoBehaviour
{
    public Button       _buyButton;
    public Text         _costLabel;
    public Button       _bookButton;

    private ArtifactUI  _parentUI;

    /// <summary>
    /// Cached price, so the label is rebuilt only when the price changes. Starting at zero means
    /// the first nonzero price triggers a refresh.
    /// </summary>
    BigInteger _cost = new BigInteger(0);

    public void Initialize( ArtifactUI parentUI )
    {
        _parentUI = parentUI;
    }

    void Start()
    {
        _buyButton.onClick.AddListener(Buy);
        _bookButton.onClick.AddListener(Book);
    }

    void Update()
    {
        if( Singleton<HeroManager>.Instance.GetArtifact().IsFull() )
        {
            SetBuyButtonState(false);
            return;
        }

        if( _cost != Singleton<HeroManager>.Instance.GetArtifact().GetBuyPrice() )
        {
            _cost = Singleton<HeroManager>.Instance.GetArtifact().GetBuyPrice();
            _costLabel.text = _cost.ToUnitString();
        }

        // The button is enabled only when current points are at least the price; for example, a
        // price of 500 with 499 points stays disabled.
        if( _cost <= Singleton<AccountManager>.Instance.GetCurrentPoint() )
        {
            SetBuyButtonState(true);
            return;
        }
        
        SetBuyButtonState(false);
    }

    void SetBuyButtonState( bool enable )
    {
        _buyButton.interactable = enable;
    }

    void Buy()
    {
        // 현재 가능한 아이템 확인
        GameData.Artifact.Data[] array = Singleton<DataManager>.Instance.GetArtifactArray();
        GameData.Artifact.Data data = null;
        List<GameData.Artifact.Data> list = new List<GameData.Artifact.Data>();
        for( int i = 0; i < array.Length; ++i )
        {
            data = array[i];
            if( data != null )
            {
                // 현재 마운트 되지 않은 목록 뽑아내기
                if( Singleton<HeroManager>.Instance.GetArtifact().IsMounted(data._name) == false )
                {
                    list.Add(data);
                }
            }
            else
            {
                if( GameManager.DEBUG )
                {
                    Debug.Log("null exception");
                }
            }
        }

        // If every artifact is already mounted, the list is empty and the click does nothing.
        if( 0 < list.Count )
        {
            // The int overload of Random.Range excludes the upper bound, so select is always
            // between 0 and Count-1.
            int select = Random.Range(0, list.Count);
            if( list[select] != null)
            {
                // 아이템 장착
                string artifactName = list[select]._name;

                // Points are spent before anything is mounted. If spending fails, nothing is
                // mounted and the display stays unchanged.
                if( Singleton<AccountManager>.Instance.UsePoint(Singleton<HeroManager>.Instance.GetArtifact().GetBuyPrice()) == false )
                {
                    return;
                }

                // AdbrixInApp
                Singleton<AdbrixManager>.Instance.SetInAppActivity("HeroArtifact_Get", artifactName);

                Singleton<HeroManager>.Instance.GetArtifact().AddMount(artifactName);

                // 버프 실행
                Singleton<ObjectManager>.Instance.GetPlayerScript().AddArtifactBuff(artifactName);

                // Achievement
                Singleton<AchievementManager>.Instance.Add(GameData.Achievement.Type.HaveArtifact, 1);
                
                // 보여지는거 수정
                _parentUI.AddItem(list[select]);
            }
        }
    }

    void Book()
    {
        _parentUI.ViewBookUI();
    }
}
