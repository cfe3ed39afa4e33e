/*
 * Drives the loading screen as a step machine over the static LOADING_STEP value. Start resets the
 * progress bar, shows the optional block image and starts Process, which hides that image after
 * one second. Process then handles one step per frame: it loads string tables, then data tables,
 * then initializes managers and switches to the Play scene. Because _step is static, its value
 * outlives this component, and Process resumes from whatever value it holds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;

public class LoadingScene : MonoBehaviour {
	public enum LOADING_STEP {
		LOAD_START,
		LOAD_STRING,
		LOAD_DATA,
        LOAD_END,
        LOAD_RELOAD,
    }

	/// <summary>
	/// Static, so it is shared by every LoadingScene and keeps its value between scene loads.
	/// Setting it to LOAD_RELOAD before this scene runs skips all table loading and only
	/// re-initializes three managers.
	/// </summary>
	public static LOADING_STEP _step = LOADING_STEP.LOAD_START;
    public Image _blockImage;
	public Image _progressUI;
	public Text _loadingTextUI;

	void Awake() {
	}
	
	// Use this for initialization
	void Start() {
		_progressUI.fillAmount = 0.0f;
		// Shows "0%" until Process begins updating the bar.
		_loadingTextUI.text = PerToString(0.0f);

       
        if (null != _blockImage) {
            _blockImage.gameObject.SetActive(true);
        }

        // The loop runs as a coroutine so each step gets its own frame and the bar can redraw
        // between the heavy loads.
        StartCoroutine(Process());
	}

	/// <summary>
	/// Truncates rather than rounds, so 2/3 gives 66.67, then (int) 66, then "66%". Values above 1
	/// are capped so that LOAD_RELOAD (4/3) still reads "100%".
	/// </summary>
	string PerToString(float per) {
		if(per > 1.0f) {
			per = 1.0f;
		}
		return System.Convert.ToString((int)(per * 100.0f)) + "%";
	}

	void LoadString() {
		// Initialize is called before any LoadStringTable call.
		Singleton<StringManager>.Instance.Initialize();
		Singleton<StringManager>.Instance.LoadStringTable("string_normal");
		Singleton<StringManager>.Instance.LoadStringTable("string_skill");
		Singleton<StringManager>.Instance.LoadStringTable("string_skill_info");
		Singleton<StringManager>.Instance.LoadStringTable("string_unit_name");
		Singleton<StringManager>.Instance.LoadStringTable("string_parts_name");
		Singleton<StringManager>.Instance.LoadStringTable("string_parts_info");
		Singleton<StringManager>.Instance.LoadStringTable("string_shop");
		Singleton<StringManager>.Instance.LoadStringTable("string_notice");
        Singleton<StringManager>.Instance.LoadStringTable("string_artifact_info");
        Singleton<StringManager>.Instance.LoadStringTable("string_advertisement");
    }

	void LoadData() {
		// The data directory is set before any Load call runs.
		Singleton<DataManager>.Instance.SetDataDirectory(Path.Combine("Doc", "Data"));

        Singleton<DataManager>.Instance.LoadShopData();
		Singleton<DataManager>.Instance.LoadSoundData();
		Singleton<DataManager>.Instance.LoadEffectData();
		Singleton<DataManager>.Instance.LoadWeaponData();
        Singleton<DataManager>.Instance.LoadSkillData();
        Singleton<DataManager>.Instance.LoadUnitData();
        Singleton<DataManager>.Instance.LoadPartsData();
        Singleton<DataManager>.Instance.LoadSlotData();
        Singleton<DataManager>.Instance.LoadHeroSkillData();
        Singleton<DataManager>.Instance.LoadUnitSkillData();

        Singleton<DataManager>.Instance.LoadArtifactData();
        Singleton<DataManager>.Instance.LoadAfforestData();
        Singleton<DataManager>.Instance.LoadAchievementData();
        Singleton<DataManager>.Instance.LoadAdvertisementData();
    }

    void InitializeManager() {
        Singleton<AdbrixManager>.Instance.Initialize();
        Singleton<CloudManager>.Instance.Initialize();
        Singleton<SocialManager>.Instance.Initialize();
        Singleton<AdvertisementManager>.Instance.Initialize();
        Singleton<BillManager>.Instance.Initailize();

        Singleton<ObjectManager>.Instance.Initialize();
        Singleton<AfforestManager>.Instance.Initialize();
        Singleton<AchievementManager>.Instance.Initialize();
        Singleton<SystemManager>.Instance.Initialize();
        Singleton<SoundManager>.Instance.Initialize();
    }

	IEnumerator Process() {
		_progressUI.fillAmount = 0.0f;
		_loadingTextUI.text = PerToString(0.0f);

        // WaitForSeconds uses scaled time, so the block image stays up one second of game time.
        yield return new WaitForSeconds(1.0f);

        if (null != _blockImage) {
            _blockImage.gameObject.SetActive(false);
        }

		while (true) {
			// Divides by 3 so that LOAD_START, LOAD_STRING, LOAD_DATA and LOAD_END map to 0, 1/3,
			// 2/3 and 1.
			float per = (int)_step / 3.0f;
			_progressUI.fillAmount = per;
			_loadingTextUI.text = PerToString(per);

			switch(_step) {
			case LOADING_STEP.LOAD_START:
				break;
			case LOADING_STEP.LOAD_STRING:
				LoadString();
				break;
			case LOADING_STEP.LOAD_DATA:
				LoadData();
				break;
			case LOADING_STEP.LOAD_END:
                // Managers are initialized only after strings and data are loaded, because the
                // earlier steps run first.
                InitializeManager();

                Singleton<SceneManager>.Instance.ChangeScene(SceneManager.SceneName.Play);
                break;
            case LOADING_STEP.LOAD_RELOAD:
                // This reload path re-initializes only these three managers, then changes scene.
                // It skips the table loads and the other managers.
                Singleton<AfforestManager>.Instance.Initialize();
                Singleton<AchievementManager>.Instance.Initialize();
                Singleton<SystemManager>.Instance.Initialize();

                Singleton<SceneManager>.Instance.ChangeScene(SceneManager.SceneName.Play);
                break;
            }
	
			// Advances one step per frame. The yield below lets the bar show the new value before
			// the next step's work.
			++_step;
			yield return null;
		}
	}
}
