/*
 * Shows one equippable part (weapon, head, hand or amulet) with three states. Lock means not owned
 * and buyable with the iap currency, Mount means equipped, and Unmount means owned but not
 * equipped. Reset picks the state from the hero's parts and ChangeState builds the widgets.
 * ChangeState then calls Update once, and Unity also calls Update every frame. Each call re-checks
 * ownership and affordability and moves the state on.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Numerics;

public class PartsItemUI : MonoBehaviour {
    private enum State { Lock, Mount, Unmount }

	public Text _nameLabel = null;
    public Text _infoLabel = null;
    public Image _iconImage = null;
    public Image _lockImage = null;
    public Button _mountButton = null;
    public Text _mountValueText = null;
    public Text _mountCostText = null;
    public Image _mountedImage = null;
    public Image _roundImage = null;
    public Sprite _noneSprite = null;
    public Sprite _mountSprite = null;
    public Sprite _disassembleSprite = null;
    public Sprite _mountedSprite = null;
    public Sprite _disableSprite = null;

    private GameData.Parts.Data _data = null;
	private State _state = State.Lock;

	public void Initialize(GameData.Parts.Data data)
	{
        _data = data;
		Reset();
    }

    public void Reset()
	{
		_nameLabel.text = _data._viewName;
		_iconImage.overrideSprite = _data._icon;

		string info = string.Empty;
		// Part types not listed leave the info text empty.
		if (_data._type == GameData.Parts.Type.Weapon)
		{
			info = Singleton<StringManager>.Instance.GetString("parts_weapon_info");
		}
		else if (_data._type == GameData.Parts.Type.Head)
		{
			info = Singleton<StringManager>.Instance.GetString("parts_head_info");
		}
		else if (_data._type == GameData.Parts.Type.Hand)
		{
			info = Singleton<StringManager>.Instance.GetString("parts_hand_info");
		}
		else if (_data._type == GameData.Parts.Type.Amulet)
		{
			info = Singleton<StringManager>.Instance.GetString("parts_amulet_info");
		}
		
		info = info.Replace("[v]", _data._attribute.Value._value.ToString());
		_infoLabel.text = info;

		_mountButton.onClick.RemoveListener(Mount);
		_mountButton.onClick.AddListener(Mount);

		// The mounted check comes first, so a part that passes both checks shows as mounted.
		if (Singleton<HeroManager>.Instance.GetParts().CheckMounted(_data._type, _data._name) == true)
		{
			ChangeState(State.Mount);
		}
		else if (Singleton<HeroManager>.Instance.GetParts().CheckUnmounted(_data._type, _data._name) == true)
		{
			ChangeState(State.Unmount);
		}
		else
		{
			ChangeState(State.Lock);
		}
	}

	private void ChangeState(State state)
	{
		_state = state;

		if (_state == State.Lock)
		{
            BigInteger cost = _data._cost;
			string need = string.Empty;

			// Only the first non-zero requirement is shown, in this order: player level, player
			// reborn, boss kills, minion level, minion reborn, afforest tab. If all are zero, the
			// text stays empty.
			if (_data._playerLevel > 0)
			{
				need = Singleton<StringManager>.Instance.GetString("unlock_hero_level");
				need = need.Replace("[v]", _data._playerLevel.ToString());
			}
			else if (_data._playerReborn > 0)
			{
				need = Singleton<StringManager>.Instance.GetString("unlock_hero_reborn");
				need = need.Replace("[v]", _data._playerReborn.ToString());
			}
			else if (_data._bossKill > 0)
			{
				need = Singleton<StringManager>.Instance.GetString("unlock_boss_kill");
				need = need.Replace("[v]", _data._bossKill.ToString());
			}
			else if (_data._minionLevel > 0)
			{
				need = Singleton<StringManager>.Instance.GetString("unlock_minion_level");
				need = need.Replace("[v]", _data._minionLevel.ToString());
			}
			else if (_data._minionReborn > 0)
			{
				need = Singleton<StringManager>.Instance.GetString("unlock_minion_reborn");
				need = need.Replace("[v]", _data._minionReborn.ToString());
			}
			else if (_data._afforestTab > 0)
			{
				need = Singleton<StringManager>.Instance.GetString("unlock_afforest_tab");
				need = need.Replace("[v]", _data._afforestTab.ToString());
			}

			// The lock cost is shown with plain ToString, while the sell cost below uses
			// ToUnitString.
			SetLock(need, cost.ToString());
		}
		else if (_state == State.Mount)
		{
			SetMount();
		}
		else if (_state == State.Unmount)
		{
			BigInteger cost = _data._sellCost;
			SetUnmount(cost.ToUnitString());
		}

		// Runs one check at once so the new state's button status is right before the next frame.
		// The recursion stops because the state it reaches matches the ownership it just checked.
		Update();
	}

	/// <summary>
	/// Called every frame by Unity and once by ChangeState. A locked part that becomes owned moves
	/// to Mount or Unmount. Otherwise its buy button follows the iap balance. A mounted part that
	/// is no longer mounted moves to Unmount. Unmount is left as it is.
	/// </summary>
	private void Update()
	{
		if (_state == State.Lock)
		{
			if (Singleton<HeroManager>.Instance.GetParts().CheckUnmounted(_data._type, _data._name) == true)
			{
				if (Singleton<HeroManager>.Instance.GetParts().CheckMounted(_data._type, _data._name) == true)
				{
					ChangeState(State.Mount);
				}
				else
				{
					ChangeState(State.Unmount);
				}
			}
			else
			{
				BigInteger cost = _data._cost;
				if(cost <= Singleton<AccountManager>.Instance.GetCurrentIap() )
				{
					SetLockStatus(true);
				}
				else
				{
					SetLockStatus(false);
				}
			}
		}
		else if (_state == State.Mount)
		{
			if (Singleton<HeroManager>.Instance.GetParts().CheckMounted(_data._type, _data._name) == false)
			{
				ChangeState(State.Unmount);
			}
		}
	}

	private void ReleaseItem()
	{
		_mountButton.gameObject.SetActive(false);
		_mountedImage.gameObject.SetActive(false);
        _lockImage.gameObject.SetActive(false);

        _roundImage.overrideSprite = _noneSprite;
    }

	private void SetLock(string info, string cost)
	{
		ReleaseItem();

        _mountButton.gameObject.SetActive(true);
        _mountValueText.text = info;
        _mountCostText.text = cost;
        _lockImage.gameObject.SetActive(true);
        // This sprite is replaced at once by SetLockStatus, through the Update call that
        // ChangeState makes.
        SetRoundSprite(_mountedSprite);
    }

	private void SetMount()
	{
		ReleaseItem();
		_mountedImage.gameObject.SetActive(true);
		SetRoundSprite(_mountedSprite);
    }

	private void SetUnmount(string cost)
	{
        ReleaseItem();
        SetRoundSprite(_disassembleSprite);
    }

	private void SetLockStatus(bool enable)
	{
		_mountButton.interactable = enable;
		if (enable == true)
		{
			SetRoundSprite(_mountSprite);
		}
		else
		{
			SetRoundSprite(_disableSprite);
		}
	}

	private void SetRoundSprite(Sprite sprite)
	{
		_roundImage.overrideSprite = sprite;
	}

	/// <summary>
	/// Only reachable from the Lock view, since only SetLock shows the button. It charges
	/// _data._cost in the iap currency and stops if the charge fails. On success it reports a
	/// purchase event, mounts the part and switches the row to Mount.
	/// </summary>
	private void Mount()
	{
		BigInteger cost = _data._cost;

		if (Singleton<AccountManager>.Instance.UseIap(cost) == false)
		{
			return;
		}

		Singleton<AdbrixManager>.Instance.SetInAppActivity("HeroArms_Buy", _data._name);

        Singleton<HeroManager>.Instance.GetParts().Mount(_data._type, _data._name, true);

        ChangeState(State.Mount);
	}
}
