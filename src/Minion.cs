/// <summary>
/// Models an auto-attacking unit tied to a numbered slot, whose damage rate comes from a manager
/// and is raised by percentage buffs. SetSlot must run before Initialize and OnEnable, because the
/// level, the attack delay and the buff tag all derive from the slot. Enabling reloads the shared
/// slot buffs and the per-skill buffs, then starts a coroutine that cycles Idle, Attack and
/// AttackEnd. Each attack scales the damage rate by the time since the previous hit, which a
/// stopwatch measures.
/// </summary>
public class Minion : AttackableObject {
    private int _slot;
    private float _attackDelay;
    private float _startTime;
    private System.Diagnostics.Stopwatch _dpsWatch = new System.Diagnostics.Stopwatch();

    public Minion() {
    }

    public void SetSlot(int slot) {
        _slot = slot;
        _buffTag = "slot_" + _slot;
        // The delay grows 0.3 s per slot, so slot 0 waits 0.9 s and slot 2 waits 1.5 s.
        _attackDelay = 0.6f + (slot + 1) * 0.3f;
    }

    private GameData.UnitSlot.Data.Detail _detail;

    public void SetDetail(GameData.UnitSlot.Data.Detail detail) {
        _detail = detail;
    }
   
    public override void ResetUnitValue() {
        ResetDefaultUnitValue();

        // Each ADUP percentage is applied to the unbuffed power before anything is added, so buffs
        // stack additively: power 1000 with buffs 10 and 25 gives 100 + 250, so 1350.
        System.Numerics.BigInteger attack = 0;
        foreach(var buff in _buffList){
            if (buff._type == GameData.Attribute.Type.ADUP){
                attack += (_power*buff._value/100);
            }
        }

        _power += attack;
    }

    public void Initialize() {
        _objectType = ObjectType.Minion;
        _level = Singleton<MinionManager>.Instance.GetLevel(_slot);
    }

    public override void OnEnable() {
        base.OnEnable();
        // Clearing first keeps a re-enabled minion from holding duplicate buffs.
        _buffList.Clear();

        // The stopwatch restarts here so the first attack measures from activation.
        _dpsWatch.Reset();
        _dpsWatch.Start();

        _startTime = UnityEngine.Time.realtimeSinceStartup;

        var buffArray = Singleton<ObjectManager>.Instance.GetSlotBuffs();
        ObjectManager.ObjectBuff data = null;
        for (int i = 0; i < buffArray.Length; ++i) {
            data = buffArray[i];
            if (null != data)
                AddBuff(data._name, data._skillName, data._parent, data._type, data._power, data._value, data._maxTime, data._saveTimer, true);
        }

        if (null != _detail) {
            string name = string.Empty;
            System.Numerics.BigInteger level = 0;
            GameData.UnitSkill.Data record = null;
            GameData.Attribute.Data? attr = null;
            for (int i = 0; i < _detail._skillList.Count; ++i) {
                if (null != _detail._skillList[i]) {
                    name = _detail._skillList[i]._name;
                    level = _detail._skillList[i]._level;

                    // Skills at level 0 or below grant no buff.
                    if(level > 0) {
                        record = Singleton<DataManager>.Instance.GetUnitSkillData(name);
                        if (null != record) {
                            attr = record._attribute;
                            if (attr != null) {
                                // Tagging with the slot tag lets Release remove these buffs by
                                // tag.
                                AddBuff(_buffTag, name, this, attr.Value._type, 0, attr.Value.GetValue(level), -1, 0);
                            }
                        }
                    }
                }
            }
        }

        ChangeState(State.Idle);
        StartCoroutine(UpdateState());
    }

    public void Release() {
        ReleaseAllBuff();
        if(null != Singleton<ObjectManager>.Instance) {
            Singleton<ObjectManager>.Instance.RemoveBuff(_buffTag);
        }
    }

    private GameEffect _levelUpEffect;

    public void LevelUp() {
        _level = Singleton<MinionManager>.Instance.GetLevel(_slot);
        Singleton<SoundManager>.Instance.Play("levelup");

        // The effect is created once and reused, and it is reinitialized only when it has gone
        // inactive.
        if(null == _levelUpEffect) {
            _levelUpEffect = Singleton<ObjectManager>.Instance.CreateNewGameEffect("levelup", transform.position, transform.rotation);
        }
        else if(!_levelUpEffect.gameObject.activeSelf){
            GameData.Effect.Data? data = Singleton<DataManager>.Instance.GetEffectData("levelup");
            if (null != data){
                _levelUpEffect.gameObject.SetActive(true);
                _levelUpEffect.Initialize(data);
            }
        }

        // The new level changes the base DPS, so the power and buffs are recomputed.
        ResetUnitValue();
    }

    public override void ResetDefaultUnitValue() {
        base.ResetDefaultUnitValue();
        _power = Singleton<MinionManager>.Instance.GetDPS(_slot);
    }

    public override void ChangeState(BaseObject.State state) {
        base.ChangeState(state);
        // Entering Idle starts UpdateIdle, which re-enters Idle to replay the animation whenever
        // it stops.
        if (GetCurrentState() == State.Idle) {
            StartCoroutine(UpdateIdle());
        }
    }

    private System.Collections.IEnumerator UpdateIdle() {
        while (GetCurrentState() == State.Idle) {
            if (!CheckAnimationPlaying())
                ChangeState(State.Idle);
            yield return null;
        }
    }

    private System.Collections.IEnumerator UpdateState() {
        while (true) {
            if (GetCurrentState() == State.Idle) {
                // The idle phase always lasts the slot's attack delay, whatever the animation is
                // doing.
                yield return new UnityEngine.WaitForSeconds(_attackDelay);
                ChangeState(State.Attack);
            }
            else if (GetCurrentState() == State.Attack) {
                // Damage is dealt only after the attack animation stops playing.
                while (CheckAnimationPlaying()) {
                    yield return null;
                }

                Attack();
                ChangeState(State.AttackEnd);
            }
            else if (GetCurrentState() == State.AttackEnd) {
                while (CheckAnimationPlaying()) {
                    yield return null;
                }
                _startTime = UnityEngine.Time.realtimeSinceStartup;
                ChangeState(State.Idle);
            }
        }
    }

    public override void Attack() {
        // Slots 0 to 3 play the short sound and higher slots the long one. Range(0, 2) yields 0 or
        // 1, so the "_2" variant plays about half the time.
        if(_slot <= 3) {
            var sound = "battle_attack_short";
            var type = UnityEngine.Random.Range(0, 2);
            if (type == 1)
                sound += "_2";

            Singleton<SoundManager>.Instance.Play(sound);
        }
        else {
            var sound = "battle_attack_long";
            var type = UnityEngine.Random.Range(0, 2);
            if (type == 1)
                sound += "_2";

            Singleton<SoundManager>.Instance.Play(sound);
        }
        
        var elapsedMilliseconds = _dpsWatch.ElapsedMilliseconds;
        // Long gaps, such as a pause, are capped. For slot 0 (0.9 s delay), an elapsed 2500 ms
        // exceeds 1900 ms and becomes 900 ms.
        if (elapsedMilliseconds > (_attackDelay + 1) * 1000) {
            elapsedMilliseconds = System.Convert.ToInt64(_attackDelay*1000);
        }

        // Damage is power times elapsed seconds, so power 1000 over 1200 ms gives 1200. It is
        // floored at 1 so every hit counts.
        System.Numerics.BigInteger damage = _power * elapsedMilliseconds/1000;
        if(damage <= 0) {
            damage = 1;
        }
        
        var dest = Singleton<ObjectManager>.Instance.GetBossScript();
        if(null != dest) {
            // The projectile carries the damage, and nothing is fired without a boss or a default
            // weapon.
            GameData.Weapon.Data? weapon = _unitData._defaultSkill.Value._weapon;
            if (null != weapon) {
                Singleton<ObjectManager>.Instance.CreateWeapon(weapon, this, dest, damage);
            }
        }

        // The stopwatch restarts so the next hit measures from this one.
        _dpsWatch.Stop();
        _dpsWatch.Reset();
        _dpsWatch.Start();
    }
}
