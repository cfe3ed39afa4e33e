using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System.Xml;

/// <summary>
/// 옵션 UI 처리 클래스.
/// </summary>
public class OptionUI : MonoBehaviour 
{
	/// <summary>
	/// BGM 버튼 클래스.
	/// </summary>
	public Button _bgmOnButton = null;

	/// <summary>
	/// BGM 버튼 클래스.
	/// </summary>
	public Button _bgmOffButton = null;
	
	/// <summary>
	/// 효과음 버튼 클래스.
	/// </summary>
	public Button _effectOnButton = null;
	
	/// <summary>
	/// 효과음 버튼 클래스.
	/// </summary>
	public Button _effectOffButton = null;
	
	/// <summary>
	/// 클라우드 저장 버튼 클래스.
	/// </summary>
	public Button _cloudSaveButton = null;
	
	/// <summary>
	/// 클라우드 로드 버튼 클래스.
	/// </summary>
	public Button _cloudLoadButton = null;
	
	/// <summary>
	/// 쿠폰 버튼 클래스.
	/// </summary>
	public Button _couponButton = null;
	
	/// <summary>
	/// 쿠폰 키 인풋 텍스트 필드 클래스.
	/// </summary>
	public InputField _couponInput = null;
	
	/// <summary>
	/// 영웅 레벨 텍스트.
	/// </summary>
	public Text _heroLevelText = null;

	/// <summary>
	/// 유닛 레벨 텍스트.
	/// </summary>
	public Text _unitLevelText = null;
	
	/// <summary>
	/// 치명타 확률 텍스트.
	/// </summary>
	public Text _criticalRateText = null;

	/// <summary>
	/// 부활 시간 텍스트.
	/// </summary>
	public Text _rebornTimeText = null;

	/// <summary>
	/// 골드 텍스트.
	/// </summary>
	public Text _goldText = null;

	/// <summary>
	/// 탭 텍스트.
	/// </summary>
	public Text _tabText = null;

	/// <summary>
	/// 콤보 텍스트.
	/// </summary>
	public Text _comboText = null;

	/// <summary>
	/// 적 처치 텍스트.
	/// </summary>
	public Text _enemyText = null;

	/// <summary>
	/// 보스 처치 텍스트.
	/// </summary>
	public Text _bossText = null;

	/// <summary>
	/// 요정 처치 텍스트.
	/// </summary>
	public Text _fairyText = null;

	/// <summary>
	/// 스킬 사용 텍스트.
	/// </summary>
	public Text _skillText = null;

	/// <summary>
	/// 부활 사용 텍스트.
	/// </summary>
	public Text _rebornText = null;

	/// <summary>
	/// 일자 텍스트.
	/// </summary>
	public Text _dayText = null;

	/// <summary>
	/// 시간 텍스트.
	/// </summary>
	public Text _timeText = null;

	/// <summary>
	/// Save 클라우드 대기 여부
	/// </summary>
	private bool _saveCloud = false;
	
	/// <summary>
	/// Load 클라우드 대기 여부
	/// </summary>
	private bool _loadCloud = false;
	
	/// <summary>
	/// 쿠폰 입력 데이터.
	/// </summary>
	private Dictionary <string, string> _couponPost = new Dictionary<string, string>();
		
	/// <summary>
	/// 콜백 함수. 
	/// </summary>
	void Start() 
	{ 
		Initialize();   
	}

	/// <summary>
	/// 초기값을 설정한다.
	/// </summary>
	private void Initialize()
	{
		// Add throws on duplicate keys, so Initialize must run only once per instance. The "act"
		// value of 5 matches the info._act check in OnHttpResult.
		_couponPost.Add("act", "5");
		_couponPost.Add("coupon", string.Empty);
		_couponPost.Add("title", "CLICKER");

		if (_bgmOnButton != null)
		{
			// Removing before adding keeps one handler per button if listeners were already
			// attached. The "on" button turns the setting off, and the "off" button turns it on.
			_bgmOnButton.onClick.RemoveListener(SetBgmOff);
			_bgmOnButton.onClick.AddListener(SetBgmOff);
			// These starting visibility states are overwritten every frame by UpdateUI from the
			// SoundManager values.
			_bgmOnButton.gameObject.SetActive(true);
		}

		if (_bgmOffButton != null)
		{
			_bgmOffButton.onClick.RemoveListener(SetBgmOn);
			_bgmOffButton.onClick.AddListener(SetBgmOn);
			_bgmOffButton.gameObject.SetActive(false);
		}

		if (_effectOnButton != null)
		{
			_effectOnButton.onClick.RemoveListener(SetEffectOff);
			_effectOnButton.onClick.AddListener(SetEffectOff);
			_effectOnButton.gameObject.SetActive(true);
		}

		if (_effectOffButton != null)
		{
			_effectOffButton.onClick.RemoveListener(SetEffectOn);
			_effectOffButton.onClick.AddListener(SetEffectOn);
			_effectOffButton.gameObject.SetActive(false);
		}

		if (_cloudSaveButton != null)
		{
			_cloudSaveButton.onClick.RemoveAllListeners();
			_cloudSaveButton.onClick.AddListener(CloudSave);
		}

		if (_cloudLoadButton != null)
		{
			_cloudLoadButton.onClick.RemoveAllListeners();
			_cloudLoadButton.onClick.AddListener(CloudLoad);
		}
		
		if (_couponButton != null)
		{
			_couponButton.onClick.RemoveAllListeners();
			_couponButton.onClick.AddListener(Coupon);
			_couponButton.gameObject.SetActive(true);
			
			// The coupon button and its input are shown everywhere except on iPhone.
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				_couponButton.gameObject.SetActive(false);
			}
		}
		
		if (_couponInput != null)
		{
			_couponInput.inputType = InputField.InputType.Standard;
			_couponInput.gameObject.SetActive(true);
			
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				_couponInput.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// 게임을 초기화하고 씬을 다시 로드한다.
	/// </summary>
	private void GameReset()
	{
		Singleton<SocialManager>.Instance.ResetAllAchievements();
		// temp.xml is emptied before the reload so that the reloaded scene starts from blank data.
		Singleton<FileManager>.Instance.WriteStringToFile(string.Empty, "temp.xml");
		Singleton<SceneManager>.Instance.ChangeScene(SceneManager.SceneName.Reloading);
	}
	
	/// <summary>
	/// UI 를 업데이트한다.
	/// </summary>
	/// <returns></returns>
	private IEnumerator UpdateUI()
	{
		// The loop never exits on its own and runs until Unity stops the coroutine. Each OnEnable
		// starts another one.
		while (true)
		{
			if (_bgmOnButton != null)
			{
				_bgmOnButton.gameObject.SetActive(Singleton<SoundManager>.Instance.GetBGM());
			}
			if (_bgmOffButton != null)
			{
				_bgmOffButton.gameObject.SetActive(!Singleton<SoundManager>.Instance.GetBGM());
			}				
			if (_effectOnButton != null)
			{
				_effectOnButton.gameObject.SetActive(Singleton<SoundManager>.Instance.GetEffect());
			}
			if (_effectOffButton != null)
			{
				_effectOffButton.gameObject.SetActive(!Singleton<SoundManager>.Instance.GetEffect());
			}
			
			// Only day, time and reborn time are refreshed each frame. The other statistics are
			// read once in OnEnable.
			ResetDayText();
			ResetTimeText();
			ResetRebornTimeText();
			yield return null;
		}
	}

	/// <summary>
	/// 옵션이 보여진다.
	/// </summary>
	void OnEnable()
	{
		if (_heroLevelText != null)
		{
			_heroLevelText.text = Singleton<HeroManager>.Instance.GetLevel().ToString();
		}
		if (_unitLevelText != null)
		{
			_unitLevelText.text = Singleton<MinionManager>.Instance.GetSumLevel().ToString();
		}
		if (_criticalRateText != null)
		{
			Player player = Singleton<ObjectManager>.Instance.GetPlayerScript();
			
			if (player != null)
			{
				_criticalRateText.text = System.Convert.ToString(player.GetCriticalRate());
			}
		}
		if (_goldText != null)
		{
			_goldText.text = Singleton<SystemManager>.Instance.GetGold().ToUnitString();
		}		
		if (_tabText != null)
		{
			_tabText.text = Singleton<SystemManager>.Instance.GetTab().ToUnitString();
		}		
		if (_comboText != null)
		{
			_comboText.text = Singleton<SystemManager>.Instance.GetCombo().ToString();
		}		
		if (_enemyText != null)
		{
			_enemyText.text = Singleton<SystemManager>.Instance.GetEnemy().ToString();
		}		
		if (_bossText != null)
		{
			_bossText.text = Singleton<SystemManager>.Instance.GetBoss().ToString();
		}				
		if (_fairyText != null)
		{
			_fairyText.text = Singleton<SystemManager>.Instance.GetFairy().ToString();
		}				
		if (_skillText != null)
		{
			_skillText.text = Singleton<SystemManager>.Instance.GetSkill().ToString();
		}				
		if (_rebornText != null)
		{
			_rebornText.text = Singleton<SystemManager>.Instance.GetReborn().ToString();
		}
		
		ResetDayText();
		ResetTimeText();
		ResetRebornTimeText();
		
		// The texts are filled before the coroutine starts, so the first frame already shows
		// values.
		StartCoroutine(UpdateUI());
	}
	
	/// <summary>
	/// Day 텍스트를 리셋한다.
	/// </summary>
	private void ResetDayText()
	{
		if (_dayText != null)
		{
			_dayText.text = System.Convert.ToString(Singleton<SystemManager>.Instance.GetDay());
		}
	}
	
	/// <summary>
	/// Time 텍스트를 리셋한다.
	/// </summary>
	private void ResetTimeText()
	{
		if (_timeText != null)
		{
			_timeText.text = MillisecondsToTime(Singleton<SystemManager>.Instance.GetTime());
		}
	}
	
	/// <summary>
	/// Reborn Time 텍스트를 리셋한다.
	/// </summary>
	private void ResetRebornTimeText()
	{
		if (_rebornTimeText != null)
		{
			_rebornTimeText.text = MillisecondsToTime(Singleton<SystemManager>.Instance.GetRebornTime());
		}
	}

	/// <summary>
	/// 밀리초를 시간 문자열로 변환합니다.
	/// </summary>
	/// <returns>시간 문자열.</returns>
	/// <param name="ms">milliseconds.</param>
	private string MillisecondsToTime(long ms)
	{
		// Seconds are truncated and never shown. If the constants hold 1000, 60 and 24, then
		// 90,061,000 ms gives 90061 s, 1501 min (minutes 1), 25 h (hours 1) and 1 day, so the
		// result is "1 01:01". Anything under a minute, zero or negative gives "00:00".
		long leftsecond = ms / Define.THOUSAND;
		long minutes = 0;
		long hours = 0;
		long days = 0;
		string value = string.Empty;
		
		if (leftsecond > 0)
		{
			leftsecond /= Define.SIXTY;  // 초 => 분
			
			if (leftsecond > 0)
			{
				minutes = leftsecond % Define.SIXTY; // 분
				leftsecond /= Define.SIXTY;
				
				if (leftsecond > 0)
				{
					hours = leftsecond % Define.TWENTY_FOUR; // 시
					leftsecond /= Define.TWENTY_FOUR; // 시간 => 일
					
					// The day count and a trailing space are prefixed only when at least one whole
					// day remains, so shorter spans read as "HH:MM".
					if (leftsecond > 0)
					{
						days = leftsecond; // 일		
						value = System.Convert.ToString(days) + " ";
					}
				}
			}	
		}
		
		value += string.Format("{0:00}", hours) + ":" + string.Format("{0:00}", minutes);
		
		return value;	
	}

	/// <summary>
	/// Sound 를 On으로 설정한다.
	/// </summary>
	private void SetBgmOn()
	{
		Singleton<SoundManager>.Instance.SetBGM(true);
	}
	
	/// <summary>
	/// Sound 를 Off로 설정한다.
	/// </summary>
	private void SetBgmOff()
	{
		Singleton<SoundManager>.Instance.SetBGM(false);
	}

	/// <summary>
	/// Effect를 On으로 설정한다.
	/// </summary>
	private void SetEffectOn()
	{
		Singleton<SoundManager>.Instance.SetEffect(true);
	}
	
	/// <summary>
	/// Effect 를 Off로 설정한다.
	/// </summary>
	private void SetEffectOff()
	{
		Singleton<SoundManager>.Instance.SetEffect(false);
	}

	/// <summary>
	/// Notification을 On으로 설정한다.
	/// </summary>
	private void SetNotificationOn()
	{
		Singleton<AccountManager>.Instance.SetNotification(true);
	}
	
	/// <summary>
	/// 게임을 리셋한다.
	/// </summary>
	private void SetNotificationOff()
	{
		Singleton<AccountManager>.Instance.ResetGame();
	}

	/// <summary>
	/// 플랫폼 로그인.
	/// </summary>
	private void SetPlatform()
	{
		Singleton<SocialManager>.Instance.Connect();
	}

	/// <summary>
	/// 클라우드에 저장합니다.
	/// </summary>
	private void CloudSave()
	{
		if (GameManager.DEBUG)
		{
			Debug.Log("Save start");
		}
		
		if (Application.platform == RuntimePlatform.Android)
		{
			// When not connected, the request is remembered in _saveCloud and retried from
			// ConnectResult after connecting. Platforms other than Android and iPhone do nothing.
			if (Singleton<SocialManager>.Instance.IsConnected() == false)
			{
				this._saveCloud = true;
				SocialManager.OnConnectResult = ConnectResult;
				Singleton<SocialManager>.Instance.Connect();
			}
			else
			{
				Singleton<SocialManager>.Instance.CreateNewSnapshot(Singleton<AccountManager>.Instance.Save());
			}
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			Singleton<CloudManager>.Instance.SaveData(Singleton<AccountManager>.Instance.Save());
		}
	}
	
	/// <summary>
	/// 클라우드에서 로드합니다.
	/// </summary>
	private void CloudLoad()
	{
		// The current progress is written before any cloud data can replace it through
		// CloudCallback. The return value is not used.
		Singleton<AccountManager>.Instance.Save();
		
		if (GameManager.DEBUG)
		{
			Debug.Log("Load start");
		}
		
		if (Application.platform == RuntimePlatform.Android)
		{
			if (Singleton<SocialManager>.Instance.IsConnected() == false)
			{
				this._loadCloud = true;
				SocialManager.OnConnectResult = ConnectResult;
				Singleton<SocialManager>.Instance.Connect();
			}
			else
			{
				// The callback is registered before the load starts so that the result has a
				// receiver.
				SocialManager.OnLoadResult = CloudCallback;
				Singleton<SocialManager>.Instance.LoadSavedGames();
			}
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			CloudManager.Callback = CloudCallback;
			Singleton<CloudManager>.Instance.LoadData();
		}
	}

	/// <summary>
	/// 구글 인증 결과 함수.
	/// </summary>
	/// <param name="success">If set to <c>true</c>成功.</param>
	private void ConnectResult(bool success)
	{
		if (success)
		{
			// A pending save takes priority over a pending load. Both flags are cleared even after
			// a failed connect, so the user has to press the button again.
			if (this._saveCloud)
			{
				CloudSave();
			}
			else if (this._loadCloud)
			{
				CloudLoad();
			}
		}
		
		this._saveCloud = false;
		this._loadCloud = false;
	}
	
	/// <summary>
	/// 클라우드에 callback 함수.
	/// </summary>
	/// <param name="data"></param>
	private void CloudCallback(string data)
	{
		// Empty data is ignored and nothing changes. Non-empty data replaces the saved game, and
		// then the scene reloads.
		if (data.Length > 0)
		{
			if (GameManager.DEBUG)
			{
				Debug.Log("Cloud Load");
			}	
			
			if (GameManager.DEBUG)
			{
				Debug.Log(data);
			}
			
			Singleton<AccountManager>.Instance.FileSave(data);
			Singleton<SceneManager>.Instance.ChangeScene(SceneManager.SceneName.Reloading);			
		}
	}
	
	/// <summary>
	/// Coupon 버튼 이벤트. 
	/// </summary>
	private void Coupon()
	{
		if (_couponInput != null)
		{
			// The same dictionary is reused on each press, with only the coupon text replaced.
			_couponPost["coupon"] = _couponInput.text;
			
			// The loading overlay stays up until OnHttpResult hides it at its end.
			Singleton<LoadingUI>.Instance.SetActive(true);
			Singleton<ServerManager>.Instance.Post(1, ServerManager.DefaultURL, _couponPost, OnHttpResult);
		}	
	}
	
	/// <summary>
	/// HTTP POST 결과.
	/// </summary>
	/// <param name="result"></param>
	private void OnHttpResult(int id, ServerManager.ServerResult result)
	{
		if (result._error == false)
		{
			int rewardId    = 0;
			int rewardCount = 0;
						
			for (int i = 0; i < result._infoList.Count; i++)
			{
				ServerManager.ServerResult.ActInfo info= result._infoList[i];
				
				// Only results whose act is 5, the coupon act sent in the request, are handled.
				if (info._act.Equals(5))
				{
					// Message 1 means the coupon was applied and 3 means it cannot be used. Any
					// other value is shown as an error.
					if (result._message.Equals(1))
					{
						XmlNode node = result._infoList[i]._xml.SelectSingleNode("reward_list");
						
						// If reward_list is missing, no popup is shown, but the loading overlay is
						// still hidden.
						if (node != null)
						{
							XmlNodeList rewardList = node.SelectNodes("reward");

							for (int index = 0; index < rewardList.Count; index++) 
							{
								if (rewardList[index] != null)
								{
									XmlNode idNode = rewardList[index].Attributes.GetNamedItem("id");
									
									if (idNode != null)
									{
										rewardId = System.Convert.ToInt32(idNode.Value);
									}
									
									XmlNode countNode = rewardList[index].Attributes.GetNamedItem("cnt");
									
									if (countNode != null)
									{
										rewardCount = System.Convert.ToInt32(countNode.Value);
									}
									
									// Reward id 1 adds IAP and id 2 adds gold. Other ids are
									// ignored. The account is saved after each granted reward.
									if (rewardId.Equals(1))
									{
										Singleton<AccountManager>.Instance.AddIap(rewardCount);
										Singleton<AccountManager>.Instance.Save();
									}
									else if (rewardId.Equals(2))
									{
										Singleton<AccountManager>.Instance.AddGold(rewardCount);
										Singleton<AccountManager>.Instance.Save();
									}
								}
							}
							Singleton<PopupManager>.Instance.CreateMessagePoupup(Singleton<StringManager>.Instance.GetString("coupon_result_title"), Singleton<StringManager>.Instance.GetString("coupon_complete_message"));
						}
					}
					else if (result._message.Equals(3))
					{
						Singleton<PopupManager>.Instance.CreateMessagePoupup(Singleton<StringManager>.Instance.GetString("coupon_result_title"), Singleton<StringManager>.Instance.GetString("coupon_can_not_use_message"));					
					}
					else
					{
						Singleton<PopupManager>.Instance.CreateMessagePoupup(Singleton<StringManager>.Instance.GetString("coupon_result_title"), Singleton<StringManager>.Instance.GetString("coupon_error_message"));
					}
				}
			}
		}
		else
		{
			Singleton<PopupManager>.Instance.CreateMessagePoupup(Singleton<StringManager>.Instance.GetString("coupon_error_title"), Singleton<StringManager>.Instance.GetString("coupon_error_message"));
		}
		
		Singleton<LoadingUI>.Instance.SetActive(false);
	}
}
