/*
 * Drives the hero unit. It mounts equipment parts as child objects on named sockets and as buffs.
 * It rebuilds power, critical and double or triple attack chances from the buff list, and turns
 * each tap into up to three weapon hits on the boss. Each mounted active skill runs a Workable,
 * Running, Delaying, Workable cycle that Update advances every frame, while DpsHelper keeps recent
 * hits for a decaying damage-per-second figure. Initilize must run first: it clears state and
 * buffs, mounts parts, registers skills and artifact buffs, and ends with ResetUnitValue so the
 * stats include every buff just added.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using GameData;
using Attribute = GameData.Attribute;

/// <summary>
/// Hero unit built on AttackableObject. It keeps its own active-skill table keyed by skill name and
/// part table keyed by part type, and overrides the attack, state and stat-reset hooks.
/// </summary>
public class Player : AttackableObject 
{
    /// <summary>
    /// Critical multiplier in percent. Attack computes power * value / 100, so 200 doubles a
    /// critical hit (power 150 becomes 300). CRITICAL_VALUE buffs add to it in ResetUnitValue.
    /// </summary>
    private const int _defaultCriticalValue = 200;
    /// <summary>
    /// Base chances in percent, from 0 to 100, before buffs. All three start at zero, so crits and
    /// extra hits come only from CRITICAL_RATE, DOUBLE_RATE and TRIPLE_RATE buffs.
    /// </summary>
    private const float _defaultCriticalRate = 0.0f;
    private const float _defaultDoubleAttackRate = 0.0f;
    private const float _defaultTripleAttackRate = 0.0f;

    /// <summary>
    /// Per-skill timer and effect runner. Running lasts _activeTime whole seconds counted from
    /// frame time. Delaying lasts _coolTime seconds measured against UTC wall-clock ticks, so the
    /// cooldown reading catches up with real time on the next update even if frames were not
    /// running. Meteor skips Running and goes straight into Delaying.
    /// </summary>
    public class MountActiveSkill
    {
        /// <summary>
        /// UseActiveSkill only fires a skill in Workable. Running applies the effect on entry, and
        /// Delaying is the cooldown.
        /// </summary>
        public enum State
        {
            Null = 0,
            Workable,
            Running,
            Delaying
        }

        /// <summary>
        /// Skill definition. When null, Running applies no effect and both durations stay 0.
        /// </summary>
        private HeroSkill.Data _heroSkillData = null;
        private State _currentState;
        /// <summary>
        /// Sub-second remainder accumulated while Running. Each time it reaches 1.0, one whole
        /// second moves into _saveTime.
        /// </summary>
        private float _currentTime = 0;
        private BigInteger _level = 0;
        /// <summary>
        /// Whole seconds elapsed in the current phase. UpdateState compares it with _activeTime
        /// while Running and with _coolTime while Delaying. For GrandAuto it mirrors the Auto
        /// object's count.
        /// </summary>
        private BigInteger _saveTime = 0;
        /// <summary>
        /// Durations in whole seconds. ResetTime loads them at the current level, and buffs adjust
        /// them afterwards.
        /// </summary>
        private BigInteger _activeTime = 0;
        private BigInteger _coolTime = 0;
        private int _hotTime;
        /// <summary>
        /// UTC tick count at which Delaying began. SetCurrentTime moves it earlier to credit
        /// cooldown time that has already passed.
        /// </summary>
        private long _startTicks;
        /// <summary>
        /// Owner tag passed to AddBuff when a buff-type skill runs. Player sets it to its own tag
        /// right after construction.
        /// </summary>
        private string _buffTag = string.Empty;

        /// <summary>
        /// Starts ready to use. The level only affects values when Running begins, because
        /// ResetTime reads it then.
        /// </summary>
        public MountActiveSkill(HeroSkill.Data heroSkillData, BigInteger level)
        {
            _heroSkillData = heroSkillData;
            _currentState = State.Workable;
            SetLevel(level);
        }

        public HeroSkill.Data GetHeroSkillData()
        {
            return _heroSkillData;
        }

        public void SetLevel(BigInteger level)
        {
            _level = level;
        }

        public void SetBuffTag(string buffTag)
        {
            _buffTag = buffTag;
        }

        public State GetCurrentState()
        {
            return _currentState;
        }

        /// <summary>
        /// Goes through ChangeState so the Running branch applies the effect at once. Callers such
        /// as UseActiveSkill check for Workable first.
        /// </summary>
        public void Active()
        {
            ChangeState(State.Running);
        }

        /// <summary>
        /// Reloads both durations from the skill data at the current level and clears the counters.
        /// The HotTime buff cuts the cooldown by a percent: cool 60 with HotTime 25 gives 60 -
        /// 60*25/100 = 45. Integer division truncates, so cool 10 with 15 gives 10 - 150/100 = 9.
        /// </summary>
        private void ResetTime()
        {
            _activeTime = 0;
            _coolTime = 0;

            if (_heroSkillData != null)
            {
                _activeTime = _heroSkillData.GetSkillTime(_level);
                _coolTime = _heroSkillData._coolTime;
                BigInteger hotValue = (int)Singleton<ObjectManager>.Instance.GetBuffSum(Attribute.Type.HotTime);
                _coolTime -= (_coolTime * hotValue) / 100;
            }

            ResetTimer();
        }

        private void ResetTimer()
        {
            _saveTime = 0;
            _currentTime = 0;
        }

        /// <summary>
        /// With the cooldown at zero, the next Delaying update sees _saveTime &gt;= 0 and returns
        /// to Workable. Entering Delaying again reloads _coolTime through ResetTime, so this only
        /// cuts an ongoing cooldown.
        /// </summary>
        public void CoolTimeInit()
        {
            _coolTime = 0;
        }
        
        /// <summary>
        /// Moves the Delaying start earlier by the given seconds, so the elapsed time in
        /// UpdateState grows by that much. For example, 10 seconds subtracts 100,000,000 ticks,
        /// since TimeSpan.TicksPerSecond is 10,000,000. It only has meaning after entering Delaying
        /// has stamped _startTicks.
        /// </summary>
        public void SetCurrentTime(BigInteger time)
        {
            _startTicks -= (long)time * TimeSpan.TicksPerSecond;
        }

        /// <summary>
        /// Stores the new state and runs its entry actions. Running resets the timers, then applies
        /// the effect for the skill type. Meteor enters Delaying inside this call before the
        /// achievement is counted, so it ends in Delaying with its cooldown already started.
        /// </summary>
        public void ChangeState(State state)
        {
            _currentState = state;
            switch (_currentState)
            {
                case State.Workable:
                    {
                    }
                    break;
                case State.Running:
                    {
                        Singleton<SystemManager>.Instance.AddSkill();
                        // Must run before the type branches below, because they scale the freshly
                        // loaded _activeTime in place.
                        ResetTime();
                        Player player = Singleton<ObjectManager>.Instance.GetPlayerScript();
                        if (_heroSkillData != null && _heroSkillData._skillData.HasValue)
                        {
                            // Effective power adds the Friendship buff percent of current minion
                            // DPS. Power 1000, minion DPS 500 and Friendship 20 give 1000 +
                            // 500*20/100 = 1100. Attack uses the same formula.
                            BigInteger power = player._power;
                            BigInteger limitBuffValue = Singleton<ObjectManager>.Instance.GetBuffSum(Attribute.Type.Friendship);
                            if (limitBuffValue > 0)
                            {
                                power = power + ((Singleton<ObjectManager>.Instance.GetCurrentMinionDps() * limitBuffValue) / 100);
                            }

                            string skillName = _heroSkillData._skillData.Value._name;
                            Skill.Type type = _heroSkillData._skillData.Value._type;
                            if (_heroSkillData._attribute.HasValue)
                            {
                                BigInteger skillValue = _heroSkillData._attribute.Value.GetValue(_level);

                                // The buff-type skills become a timed buff on the player. Their
                                // time and damage bonuses are percents of the base value: active
                                // time 10 with BERSERKER_TIME 50 gives 10 + 10*50/100 = 15.
                                if (type == Skill.Type.Berserker || type == Skill.Type.Boost || type == Skill.Type.ReinforceAura)
                                {
                                    if (type == Skill.Type.Berserker)
                                    {
                                        Singleton<SoundManager>.Instance.Play("skill_berserker");
                                        BigInteger timeBuffValue = Singleton<ObjectManager>.Instance.GetBuffSum(Attribute.Type.BERSERKER_TIME);
                                        BigInteger damageBuffValue = Singleton<ObjectManager>.Instance.GetBuffSum(Attribute.Type.BERSERKER_DAMAGE);
                                        _activeTime = _activeTime + (_activeTime * timeBuffValue) / 100;
                                        skillValue = skillValue + (skillValue * damageBuffValue) / 100;
                                    }
                                    else if (type == Skill.Type.Boost)
                                    {
                                        Singleton<SoundManager>.Instance.Play("skill_boost");
                                        BigInteger timeBuffValue = Singleton<ObjectManager>.Instance.GetBuffSum(Attribute.Type.BOOST_TIME);
                                        _activeTime = _activeTime + (_activeTime * timeBuffValue) / 100;
                                    }
                                    else if (type == Skill.Type.ReinforceAura)
                                    {
                                        Singleton<SoundManager>.Instance.Play("skill_reinforceaura");
                                        BigInteger timeBuffValue = Singleton<ObjectManager>.Instance.GetBuffSum(Attribute.Type.REINFORCEAURA_TIME);
                                        BigInteger damageBuffValue = Singleton<ObjectManager>.Instance.GetBuffSum(Attribute.Type.REINFORCEAURA_DAMAGE);
                                        _activeTime = _activeTime + (_activeTime * timeBuffValue) / 100;
                                        skillValue = skillValue + (skillValue * damageBuffValue) / 100;
                                    }

                                    // Shared by the three buff types. _activeTime already includes
                                    // the type's time bonus, and skillValue includes its damage
                                    // bonus for Berserker and ReinforceAura; Boost has no damage
                                    // bonus.
                                    player.AddBuff(_buffTag, skillName, null, _heroSkillData._attribute.Value._type, power, skillValue, _activeTime, 0, false);
                                }
                                else if (type == Skill.Type.Meteor)
                                {
                                    GameData.Weapon.Data? weaponData = _heroSkillData._skillData.Value._weapon;
                                    Boss boss = Singleton<ObjectManager>.Instance.GetBossScript();
                                    if (boss != null && weaponData.HasValue)
                                    {
                                        // Damage is effective power times skill value, plus the
                                        // METEOR_DAMAGE percent: 1100 * 3 = 3300, and 10 percent
                                        // more gives 3630. Nothing is spawned without a boss or
                                        // weapon data, but the cooldown still starts below.
                                        BigInteger damage = power * skillValue;
                                        BigInteger skillBuffValue = Singleton<ObjectManager>.Instance.GetBuffSum(Attribute.Type.METEOR_DAMAGE);
                                        damage = damage + ((damage * skillBuffValue) / 100);
                                        Singleton<ObjectManager>.Instance.CreateWeapon(weaponData, player, boss, damage, false);
                                    }

                                    // Meteor has no running duration. This nested call resets the
                                    // timers and starts the cooldown clock right away.
                                    ChangeState(State.Delaying);
                                }
                                else if (type == Skill.Type.GrandAuto)
                                {
                                    Auto auto = Singleton<ObjectManager>.Instance.GetAutoScript();
                                    if (auto != null)
                                    {
                                        Singleton<SoundManager>.Instance.Play("skill_grandautoleafy");
                                        // GrandAuto adds a flat GRANDAUTO_TIME amount rather than
                                        // a percent. It passes total power and duration to the
                                        // Auto object, whose count then drives the Running check
                                        // in UpdateState.
                                        BigInteger totalPower = power * skillValue;
                                        _activeTime = _activeTime + Singleton<ObjectManager>.Instance.GetBuffSum(Attribute.Type.GRANDAUTO_TIME);
                                        auto.gameObject.SetActive(true);
                                        auto.SetAuto(totalPower, _activeTime);
                                    }
                                }
                            }
                        }
                        Singleton<AchievementManager>.Instance.Add(Achievement.Type.SkillUse, 1);
                    }
                    break;
                case State.Delaying:
                    {
                        // Reloads durations and zeroes the counters, then stamps the wall-clock
                        // start that UpdateState and GetCurrentFloatTime measure from. For
                        // GrandAuto it also hides the Auto object.
                        ResetTime();
                        _startTicks = DateTime.UtcNow.Ticks;

                        // 오토일 경우
                        if (_heroSkillData != null && _heroSkillData._skillData.HasValue)
                        {
                            Skill.Type type = _heroSkillData._skillData.Value._type;
                            if (type == Skill.Type.GrandAuto)
                            {
                                Auto auto = Singleton<ObjectManager>.Instance.GetAutoScript();
                                if (auto != null)
                                {
                                    auto.gameObject.SetActive(false);
                                }
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Called every frame through Player.UpdateMountActiveSkill. Running counts whole seconds
        /// from Time.deltaTime, or copies Auto's count for GrandAuto. Delaying recomputes elapsed
        /// seconds from UTC ticks on each call.
        /// </summary>
        public void UpdateState()
        {
            switch (_currentState)
            {
                case State.Workable:
                    {
                    }
                    break;
                case State.Running:
                    {
                        if (_heroSkillData != null && _heroSkillData._skillData.HasValue)
                        {
                            Skill.Type type = _heroSkillData._skillData.Value._type;
                            if (type == Skill.Type.GrandAuto)
                            {
                                Auto auto = Singleton<ObjectManager>.Instance.GetAutoScript();
                                if (auto != null)
                                {
                                    _saveTime = auto.GetCurrentCount();
                                }
                            }
                            else
                            {
                                // At most one second carries per frame. A longer frame leaves the
                                // rest for later frames: deltaTime 2.5 adds 1 now and leaves 1.5
                                // in _currentTime.
                                _currentTime += Time.deltaTime;
                                if (_currentTime >= 1.0f)
                                {
                                    _saveTime += 1;
                                    _currentTime -= 1.0f;
                                }
                            }
                        }

                        // Checked for every type. With _activeTime 0, as when skill data is
                        // missing, the skill leaves Running on its first update.
                        if (_saveTime >= _activeTime)
                        {
                            ChangeState(State.Delaying);
                        }
                    }
                    break;
                case State.Delaying:
                    {
                        long endTicks = DateTime.UtcNow.Ticks;
                        long elapsedTicks = endTicks - _startTicks;
                        // Integer division floors to whole seconds: 25,000,000 elapsed ticks give
                        // 2.
                        long elapsedSeconds = elapsedTicks / TimeSpan.TicksPerSecond;
                        _saveTime = elapsedSeconds;
                        
                        if (_saveTime >= _coolTime)
                        {
                            ChangeState(State.Workable);
                        }
                    }
                    break;
            }
        }
        
        /// <summary>
        /// Shortens an ongoing cooldown by a percent of its full length. Cool 60 with rate 25 adds
        /// 15 seconds to _saveTime and moves the tick origin 15 seconds earlier, so the next
        /// UpdateState reading keeps the gain. It does nothing unless the skill is Delaying.
        /// </summary>
        public void CoolTimeDecrease(BigInteger rate)
        {
            if (_currentState == State.Delaying)
            {
                BigInteger timeGap = (_coolTime * rate) / 100;
                _saveTime += (int)timeGap;
                SetCurrentTime(timeGap);

                if (_saveTime >= _coolTime)
                {
                    ChangeState(State.Workable);
                }
            }
        }

        public BigInteger GetActiveTime()
        {
            return _activeTime;
        }

        public BigInteger GetCoolTime()
        {
            return _coolTime;
        }

        /// <summary>
        /// While Delaying this is the whole-second count from the last UpdateState or
        /// CoolTimeDecrease, not a live reading.
        /// </summary>
        public BigInteger GetCurrentSaveTime()
        {
            return _saveTime;
        }

        /// <summary>
        /// While Delaying, returns the fraction of a second past the last whole-second reading: 2.7
        /// s elapsed with _saveTime 2 returns 0.7. In any other state it returns the Running
        /// sub-second accumulator.
        /// </summary>
        public float GetCurrentFloatTime()
        {
            if (_currentState == State.Delaying)
            {
                long endTicks = DateTime.UtcNow.Ticks;
                long elapsedTicks = endTicks - _startTicks;
                long elapsedMilliseconds = elapsedTicks / TimeSpan.TicksPerMillisecond;
                elapsedMilliseconds -= (long)(_saveTime * 1000);
                float time = Convert.ToSingle(elapsedMilliseconds) / 1000.0f;
                return time;
            }

            return _currentTime;
        }
    }

    /// <summary>
    /// Links a part's data to the objects spawned for it. Hands use the Left and Right keys, head
    /// and weapon use Null, and the amulet maps Null to no object.
    /// </summary>
    public class MountPartsData
    {
        public Parts.Data _partsData;
        public Dictionary<Parts.ObjectType, GameObject> _instantDic = new Dictionary<Parts.ObjectType, GameObject>();
    }

    /// <summary>
    /// Estimates current damage per second from the hits of the last second, weighting each hit by
    /// how much of its one-second window remains.
    /// </summary>
    public class DpsHelper
    {
        private class DpsInfo
        {
            /// <summary>
            /// Starts when the hit is logged, so the elapsed time is the hit's age.
            /// </summary>
            public System.Diagnostics.Stopwatch _stopWatch = new System.Diagnostics.Stopwatch();
            public BigInteger _damage = 0;
        }

        private List<DpsInfo> _dpsList = new List<DpsInfo>();

        public void Initialize()
        {
            _dpsList.Clear();
        }

        /// <summary>
        /// Each hit gets its own running stopwatch. Entries are pruned only when GetAvrgDps runs.
        /// </summary>
        public void Add(BigInteger damage)
        {
            DpsInfo newInfo = new DpsInfo();
            newInfo._stopWatch.Start();
            newInfo._damage = damage;
            _dpsList.Add(newInfo);
        }

        /// <summary>
        /// Walks backward so that RemoveAt does not skip entries. A 1000-damage hit logged 250 ms
        /// ago adds 1000 * 750 / 1000 = 750. Hits 1000 ms or older are removed. An empty list gives
        /// 0.
        /// </summary>
        public BigInteger GetAvrgDps()
        {
            BigInteger totalDps = 0;
            for (int i = _dpsList.Count - 1; i >= 0; --i)
            {
                if (_dpsList[i] != null)
                {
                    if (_dpsList[i]._stopWatch.ElapsedMilliseconds >= 1000)
                    {
                        _dpsList[i] = null;
                        _dpsList.RemoveAt(i);
                        continue;
                    }
                    else
                    {
                        totalDps += (_dpsList[i]._damage * (1000 - _dpsList[i]._stopWatch.ElapsedMilliseconds)) / 1000;
                    }
                }
            }
            return totalDps;
        }
    }

    /// <summary>
    /// Suffix on every clip name built in ChangeState. Initilize sets "1", and mounting a weapon
    /// replaces it with that weapon's animation name.
    /// </summary>
    private string _animationName = null;
    private bool _enableAttackGroundEffect = false;
    /// <summary>
    /// Keyed by skill name. Attack and EnableAttackEffect look up fixed names here to see whether
    /// those skills are Running.
    /// </summary>
    private Dictionary<string, MountActiveSkill> _mountActiveSkillList = new Dictionary<string, MountActiveSkill>();
    private Dictionary<Parts.Type, MountPartsData> _mountPartsDic = new Dictionary<Parts.Type, MountPartsData>();
    private Transform _weaponTransform = null;
    private GameEffect _attackGroundEffect = null;
    private GameEffect _attackGroundFeverEffect = null;
    private GameEffect _attackSmokeEffect = null;
    private int _hotTime;
    /// <summary>
    /// Seconds an attack loop continues after the last tap. A repeated Attack request refills
    /// _animationLoopTimer to this value, and Update counts it down.
    /// </summary>
    private float _animationLoopTime = 1.0f;
    private bool _animationLoop;
    private float _animationLoopTimer = 0.0f;
    /// <summary>
    /// Chance in percent, from 0 to 100, read from the TabThief buff on each touched Tab.
    /// _tabThiefValue is the gold given as a percent of power.
    /// </summary>
    private BigInteger _tabThiefRate = 0;
    private BigInteger _tabThiefValue = 10;
    private BigInteger _currentCriticalValue = _defaultCriticalValue;
    private float _currentCriticalRate = 0.0f;
    private float _currentDoubleAttackRate = 0.0f;
    private float _currentTripleAttackRate = 0.0f;
    private Preview _preview = null;
    private GameEffect _levelUpEffect = null;
    private DpsHelper _dpsHelper = new DpsHelper();
    
    public float GetCriticalRate()
    {
        return _currentCriticalRate;
    }

    public void SetWeaponTransform(Transform transform)
    {
        _weaponTransform = transform;
    }

    public Transform GetWeaponTransform()
    {
        return _weaponTransform;
    }

    public override Transform GetAttackTransform()
    {
        return GetWeaponTransform();
    }

    /// <summary>
    /// Clears every mounted skill's cooldown. Skills that are Delaying become Workable on their
    /// next update.
    /// </summary>
    public void ResetCoolTime()
    {
        foreach (KeyValuePair<string, MountActiveSkill> skillPair in _mountActiveSkillList)
        {
            if (skillPair.Value != null)
            {
                skillPair.Value.CoolTimeInit();
            }
        }
    }

    /// <summary>
    /// Unknown names are ignored.
    /// </summary>
    public void ResetCoolTime(string name)
    {
        if (_mountActiveSkillList.ContainsKey(name))
        {
            _mountActiveSkillList[name].CoolTimeInit();
        }
    }

    /// <summary>
    /// Passes the percent to every skill. Only skills that are Delaying react.
    /// </summary>
    public void CoolTimeDecrease(BigInteger rate)
    {
        foreach (KeyValuePair<string, MountActiveSkill> skillPair in _mountActiveSkillList)
        {
            if (skillPair.Value != null)
            {
                skillPair.Value.CoolTimeDecrease(rate);
            }
        }
    }

    public void Initilize()
    {
        // The "Player" tag is later handed to each MountActiveSkill by ResetMountSkill, so skill
        // buffs share the player's tag.
        _objectType = ObjectType.Hero;
        _buffTag = "Player";
        _animationName = "1";

        // 무쌍
        SetLevel(Singleton<HeroManager>.Instance.GetLevel());

        // 기본상태 변경
        ChangeState(State.Idle);

        // 버프 삭제
        ReleaseAllBuff();

        // 기본 유닛 값 리셋
        ResetDefaultUnitValue();

        // 장착 파츠 나누기 : 장착 파츠 능력치 적용
        ResetMountParts();

        // 장착 스킬 다시 적용
        ResetMountSkill();

        // 장착 아티팩트 버프 다시 적용
        LoadArtifactBuff();

        // 공격시 이펙트 숨기기
        EnableAttackEffect(false);

        // 유닛 변경된 값 적용
        ResetUnitValue();

        // 계산기
        _preview = FindObjectOfType(typeof(Preview)) as Preview;
        // Preview is optional. It is looked up on each initialization and, if found, also receives
        // every MountParts call.
        if (_preview != null)
        {
            _preview.Initilize();
        }

        // DPS Helper 초기화
        _dpsHelper.Initialize();
    }

    /// <summary>
    /// Rebuilds the active-skill table from the hero's skill levels and re-adds passive skill
    /// buffs. Skills at level 0 or below are skipped.
    /// </summary>
    private void ResetMountSkill()
    {
        _mountActiveSkillList.Clear();

        string skillName = string.Empty;
        BigInteger level = 0;

        HeroSkill.Data heroSkillData = null;

        // 액티브 스킬 설정
        string[] activeNameArray = Singleton<HeroManager>.Instance.GetSkill().GetActiveNameArray();
        for (int i = 0; i < activeNameArray.Length; i++)
        {
            skillName = activeNameArray[i];
            level = Singleton<HeroManager>.Instance.GetSkill().GetLevel(skillName);

            if (level > 0)
            {
                // 스킬 설정
                heroSkillData = Singleton<DataManager>.Instance.GetHeroSkill(skillName);
                if (heroSkillData != null && heroSkillData._active)
                {
                    ResetActiveSkill(heroSkillData, level);

                    // A saved cooldown of zero or more resumes the skill in Delaying with that
                    // many seconds already elapsed. For example, saved 20 with cool 60 leaves 40
                    // seconds. A negative value leaves the skill Workable.
                    BigInteger savedCoolTime = Singleton<HeroManager>.Instance.GetSkill().GetSaveCoolTime(skillName);
                    if (savedCoolTime >= 0)
                    {
                        // Delaying must be entered first because it stamps _startTicks, which
                        // SetCurrentTime then moves earlier.
                        _mountActiveSkillList[skillName].ChangeState(MountActiveSkill.State.Delaying);
                        _mountActiveSkillList[skillName].SetCurrentTime(savedCoolTime);
                    }
                }
            }
        }

        // 패시브 스킬 설정
        string[] passiveNameArray = Singleton<HeroManager>.Instance.GetSkill().GetPassiveNameArray();
        for (int i = 0; i < passiveNameArray.Length; i++)
        {
            skillName = passiveNameArray[i];
            level = Singleton<HeroManager>.Instance.GetSkill().GetLevel(skillName);

            if (level > 0)
            {
                // 스킬 설정
                heroSkillData = Singleton<DataManager>.Instance.GetHeroSkill(skillName);
                if (heroSkillData != null && !heroSkillData._active)
                {
                    ResetPassiveSkill(heroSkillData, level);
                }
            }
        }
    }

    /// <summary>
    /// Adds the buffs of every mounted artifact. Initilize calls it after all buffs have been
    /// cleared.
    /// </summary>
    private void LoadArtifactBuff()
    {
        string[] artifactArray = Singleton<HeroManager>.Instance.GetArtifact().GetMountNameArray();
        string artifactName = string.Empty;
        for (int i = 0; i < artifactArray.Length; i++)
        {
            artifactName = artifactArray[i];
            AddArtifactBuff(artifactName);
        }
    }

    /// <summary>
    /// Adds one buff per attribute that has a value, each keyed by the artifact name and valued at
    /// the artifact's current level, with duration -1 as for part and passive buffs. It passes 0 as
    /// power, and ResetUnitValue treats an ADUP buff with power 0 as a percent of the player's own
    /// power. Unknown names do nothing.
    /// </summary>
    public void AddArtifactBuff(string name)
    {
        Artifact.Data artifactData = Singleton<DataManager>.Instance.GetArtifactData(name);
        if (artifactData != null)
        {
            Attribute.Data? attributeData = null;
            BigInteger level = Singleton<HeroManager>.Instance.GetArtifact().GetLevel(name);
            BigInteger resultValue = 0;
            for (int j = 0; j < artifactData._attributeList.Count; j++)
            {
                attributeData = artifactData._attributeList[j];
                if (attributeData.HasValue)
                {
                    resultValue = attributeData.Value.GetValue(level);
                    AddBuff(_buffTag, name, this, attributeData.Value._type, 0, resultValue, -1);
                }
            }
        }
    }

    /// <summary>
    /// Removal goes through ObjectManager by tag and artifact name, the same key AddArtifactBuff
    /// uses.
    /// </summary>
    public void RemoveArtifactBuff(string name)
    {
        Artifact.Data artifactData = Singleton<DataManager>.Instance.GetArtifactData(name);
        if (artifactData != null)
        {
            Attribute.Data? attributeData = null;
            BigInteger level = Singleton<HeroManager>.Instance.GetArtifact().GetLevel(name);
            BigInteger resultValue = 0;
            for (int j = 0; j < artifactData._attributeList.Count; j++)
            {
                attributeData = artifactData._attributeList[j];
                if (attributeData.HasValue)
                {
                    resultValue = attributeData.Value.GetValue(level);
                    Singleton<ObjectManager>.Instance.RemoveBuff(_buffTag, name);
                }
            }
        }
    }

    /// <summary>
    /// Mounts the saved part for each of the four slots in turn. An empty name leaves the slot as
    /// it is. Each MountParts call unmounts its slot first.
    /// </summary>
    public void ResetMountParts()
    {
        // 무기
        string mountedParts = Singleton<HeroManager>.Instance.GetParts().GetMountName(Parts.Type.Weapon);
        if (mountedParts.Length > 0)
        {
            MountParts(mountedParts);
        }

        // 얼굴
        mountedParts = Singleton<HeroManager>.Instance.GetParts().GetMountName(Parts.Type.Head);
        if (mountedParts.Length > 0)
        {
            MountParts(mountedParts);
        }

        // 손
        mountedParts = Singleton<HeroManager>.Instance.GetParts().GetMountName(Parts.Type.Hand);
        if (mountedParts.Length > 0)
        {
            MountParts(mountedParts);
        }

        // 부적
        mountedParts = Singleton<HeroManager>.Instance.GetParts().GetMountName(Parts.Type.Amulet);
        if (mountedParts.Length > 0)
        {
            MountParts(mountedParts);
        }
    }

    /// <summary>
    /// Shows the ground and smoke effects while attacking, choosing the fever or the normal ground
    /// effect, and hides all three otherwise. A hidden effect is deactivated and its reference
    /// dropped, so the next enable creates a new one through CreateGameEffect. Does nothing when
    /// GameManager.LEAK is set.
    /// </summary>
    private void EnableAttackEffect(bool enable)
    {
        if (GameManager.LEAK)
        {
            return;
        }

        if (enable)
        {
            // 광역 일 경우 숨김
            string skillName = "berserker";
            // While the berserker skill is Running, every effect is hidden instead.
            if (_mountActiveSkillList.ContainsKey(skillName) && _mountActiveSkillList[skillName].GetCurrentState() == MountActiveSkill.State.Running)
            {
                EnableAttackEffect(false);
                return;
            }
        }

        if (enable == true)
        {
            // Only one ground effect is kept at a time. Switching between fever and normal
            // deactivates and drops the other one.
            if (Singleton<ComboManager>.Instance.IsFever())
            {
                if (_attackGroundFeverEffect == null)
                {
                    _attackGroundFeverEffect = Singleton<ObjectManager>.Instance.CreateGameEffect("mage_spell_combo", transform.position, transform.rotation);
                }

                if (_attackGroundEffect != null)
                {
                    _attackGroundEffect.gameObject.SetActive(false);
                    _attackGroundEffect = null;
                }
            }
            else
            {
                if (_attackGroundEffect == null)
                {
                    _attackGroundEffect = Singleton<ObjectManager>.Instance.CreateGameEffect("mage_spell", transform.position, transform.rotation);
                }

                if (_attackGroundFeverEffect != null)
                {
                    _attackGroundFeverEffect.gameObject.SetActive(false);
                    _attackGroundFeverEffect = null;
                }
            }

            if (_attackSmokeEffect == null)
            {
                _attackSmokeEffect = Singleton<ObjectManager>.Instance.CreateGameEffect("spell_dust", transform.position, transform.rotation);
            }
        }
        else
        {
            if (_attackGroundEffect != null)
            {
                _attackGroundEffect.gameObject.SetActive(false);
                _attackGroundEffect = null;
            }

            if (_attackGroundFeverEffect != null)
            {
                _attackGroundFeverEffect.gameObject.SetActive(false);
                _attackGroundFeverEffect = null;
            }

            if (_attackSmokeEffect != null)
            {
                _attackSmokeEffect.gameObject.SetActive(false);
                _attackSmokeEffect = null;
            }
        }
    }

    /// <summary>
    /// The sound always plays. The effect is created once and reused: later calls reactivate and
    /// reinitialize it only after it has gone inactive, so a level-up during a playing effect does
    /// not restart it.
    /// </summary>
    public void CreateLevelUpEffect()
    {
        Singleton<SoundManager>.Instance.Play("levelup");
        if (_levelUpEffect == null)
        {
            _levelUpEffect = Singleton<ObjectManager>.Instance.CreateNewGameEffect("levelup", transform.position, transform.rotation);
        }
        else
        {
            if (!_levelUpEffect.gameObject.activeSelf)
            {
                Effect.Data? effectData = Singleton<DataManager>.Instance.GetEffectData("levelup");
                if (effectData.HasValue)
                {
                    _levelUpEffect.gameObject.SetActive(true);
                    _levelUpEffect.Initialize(effectData);
                }
            }
        }
    }

    /// <summary>
    /// Restores the base stats before buffs are applied: power from HeroManager, a critical
    /// multiplier of 200 and zero chances.
    /// </summary>
    public override void ResetDefaultUnitValue()
    {
        base.ResetDefaultUnitValue();
        _power = Singleton<HeroManager>.Instance.GetPower();

        _currentCriticalValue = _defaultCriticalValue;

        _currentCriticalRate = _defaultCriticalRate;
        _currentDoubleAttackRate = _defaultDoubleAttackRate;
        _currentTripleAttackRate = _defaultTripleAttackRate;
    }

    /// <summary>
    /// Recomputes the stats from the buff list. ADUP adds a percent of the buff's own power, or of
    /// the base power when that is 0: base 1000 with ADUP 10 and power 0 gives +100. Totals are
    /// gathered first and added after the loop, so every ADUP percent is taken from the base power,
    /// not from power already raised by other buffs.
    /// </summary>
    public override void ResetUnitValue()
    {
        ResetDefaultUnitValue();

        BigInteger adValue = 0;
        BigInteger currentCriticalValue = 0;
        float currentCriticalRate = 0.0f;
        float currentDoubleAttackRate = 0.0f;
        float currentTripleAttackRate = 0.0f;

        foreach (ObjectManager.ObjectBuff buff in _buffList)
        {
            if (buff._type == Attribute.Type.ADUP)
            {
                if (buff._power == 0)
                {
                    adValue += (_power * buff._value / 100);
                }
                else
                {
                    adValue += (buff._power * buff._value / 100);
                }
            }
            else if (buff._type == Attribute.Type.CRITICAL_VALUE)
            {
                currentCriticalValue += buff._value;
            }
            else if (buff._type == Attribute.Type.DOUBLE_RATE)
            {
                // Chances are percents summed over buffs, so two DOUBLE_RATE buffs of 10 give a 20
                // percent chance.
                currentDoubleAttackRate += (int)buff._value;
            }
            else if (buff._type == Attribute.Type.CRITICAL_RATE)
            {
                currentCriticalRate += (int)buff._value;
            }
            else if (buff._type == Attribute.Type.TRIPLE_RATE)
            {
                currentTripleAttackRate += (int)buff._value;
            }
        }

        _power += adValue;

        _currentCriticalValue += currentCriticalValue;

        _currentCriticalRate += currentCriticalRate;
        _currentDoubleAttackRate += currentDoubleAttackRate;
        _currentTripleAttackRate += currentTripleAttackRate;
    }

    /// <summary>
    /// Writes the recomputed stats to the log only when GameManager.DEBUG is set.
    /// </summary>
    public override void UnitValueLog()
    {
        if (GameManager.DEBUG)
        {
            Debug.Log("Reset Value(" + _unitData._name + ") : P(" + _power.ToString() + "), CR(" + Convert.ToString(_currentCriticalRate) + "), CV(" + Convert.ToString(_currentCriticalValue) + "), DR(" + Convert.ToString(_currentDoubleAttackRate) + "), TR(" + Convert.ToString(_currentTripleAttackRate) + ")");
        }
    }
    
    /// <summary>
    /// Adds the part's attribute as a buff keyed by "parts_" plus the numeric part type, so each
    /// slot has a single key that RemovePartsAttribute can clear. It passes the current _power as
    /// buff power. The part data must have an attribute, because .Value is read directly.
    /// </summary>
    public void SetPartsAttribute(MountPartsData mountParts)
    {
        if (mountParts != null)
        {
            Parts.Data partsData = mountParts._partsData;
            if (partsData != null)
            {
                string buffKey = "parts_" + Convert.ToString((int)partsData._type);
                AddBuff(_buffTag, buffKey, null, partsData._attribute.Value._type, _power, partsData._attribute.Value._value, -1);
            }
        }
    }
    
    public void RemovePartsAttribute(MountPartsData mountParts)
    {
        if (mountParts != null)
        {
            Parts.Data partsData = mountParts._partsData;
            if (partsData != null)
            {
                string buffKey = "parts_" + Convert.ToString((int)partsData._type);
                Singleton<ObjectManager>.Instance.RemoveBuff(_buffTag, buffKey);
            }
        }
    }

    /// <summary>
    /// Fires a mounted skill only when it is Workable. Unknown names and skills that are running or
    /// cooling down are ignored.
    /// </summary>
    public void UseActiveSkill(string skillName)
    {
        if (_mountActiveSkillList.ContainsKey(skillName))
        {
            MountActiveSkill activeSkill = _mountActiveSkillList[skillName];
            if (activeSkill != null && activeSkill.GetCurrentState() == MountActiveSkill.State.Workable)
            {
                activeSkill.Active();
            }
        }
    }

    public MountActiveSkill FindMountActiveSkill(string skillName)
    {
        if (_mountActiveSkillList.ContainsKey(skillName))
        {
            return _mountActiveSkillList[skillName];
        }
        return null;
    }

    /// <summary>
    /// Routes on the _active flag: active skills update or create their MountActiveSkill, and
    /// passive skills add a buff.
    /// </summary>
    public void ResetSkill(HeroSkill.Data data, BigInteger level)
    {
        if (data != null)
        {
            if (data._active)
            {
                ResetActiveSkill(data, level);
            }
            else
            {
                ResetPassiveSkill(data, level);
            }
        }
    }
    
    /// <summary>
    /// An existing entry keeps its state and timers and only gets the new tag and level, which take
    /// effect at its next activation. A new entry is built from DataManager's record for the skill
    /// name rather than from the data passed in.
    /// </summary>
    private void ResetActiveSkill(HeroSkill.Data data, BigInteger level)
    {
        if (data._skillData.HasValue)
        {
            string skillName = data._skillData.Value._name;

            // 해당 스킬을 가지고 있을 경우
            if (_mountActiveSkillList.ContainsKey(skillName))
            {
                MountActiveSkill mountActiveSkill = _mountActiveSkillList[skillName];
                mountActiveSkill.SetBuffTag(_buffTag);
                mountActiveSkill.SetLevel(level);
            }
            else
            {
                MountActiveSkill mountActiveSkill = new MountActiveSkill(Singleton<DataManager>.Instance.GetHeroSkill(skillName), level);
                mountActiveSkill.SetBuffTag(_buffTag);
                mountActiveSkill.SetLevel(level);
                _mountActiveSkillList.Add(skillName, mountActiveSkill);
            }
        }
    }

    /// <summary>
    /// Adds a buff keyed by the skill name, with the current _power as its power and the value at
    /// the given level.
    /// </summary>
    private void ResetPassiveSkill(HeroSkill.Data data, BigInteger level)
    {
        if (data._skillData.HasValue)
        {
            string skillName = data._skillData.Value._name;

            // 스킬 버프 설정
            if (data._attribute.HasValue)
            {
                Attribute.Type type = data._attribute.Value._type;
                BigInteger value = data._attribute.Value.GetValue(level);

                AddBuff(_buffTag, skillName, this, type, _power, value, -1);
            }
        }
    }

    /// <summary>
    /// Works like ResetActiveSkill but is keyed by the name argument and needs no skill data. New
    /// entries get their level through the constructor.
    /// </summary>
    public void SkillChangeEvent(string skillName, BigInteger level)
    {
        MountActiveSkill mountActiveSkill = null;
        if (_mountActiveSkillList.ContainsKey(skillName))
        {
            mountActiveSkill = _mountActiveSkillList[skillName];
            mountActiveSkill.SetBuffTag(_buffTag);
            mountActiveSkill.SetLevel(level);
        }
        else
        {
            mountActiveSkill = new MountActiveSkill(Singleton<DataManager>.Instance.GetHeroSkill(skillName), level);
            mountActiveSkill.SetBuffTag(_buffTag);
            _mountActiveSkillList.Add(skillName, mountActiveSkill);
        }
    }

    /// <summary>
    /// A touched tap may drop bonus gold. With TabThief 30, Random.Range(0, 101) gives 0 to 100,
    /// and the values 0 to 30 pass, which is 31 of 101 outcomes. The gold is 10 percent of power,
    /// so 1000 power gives 100. Every call then attacks and requests Attack, touched or not.
    /// </summary>
    public void Tab(bool touched)
    {
        if (touched)
        {
            Singleton<SoundManager>.Instance.Play("battle_attack_tap");
            // 피버 아이템에 의해 탭 특수 골드 지급
            _tabThiefRate = (int)Singleton<ObjectManager>.Instance.GetBuffSum(Attribute.Type.TabThief); // 0~100
            if (_tabThiefRate > 0)
            {
                int randValue = UnityEngine.Random.Range(0, 101);
                if (randValue <= _tabThiefRate)
                {
                    BigInteger tabGold = (_power * _tabThiefValue) / 100;
                    if (tabGold > 0)
                    {
                        Singleton<ObjectManager>.Instance.CreateCoin(Money.Type.Gold, tabGold);
                    }
                }
            }
        }

        // The attack runs before ChangeState, so damage lands even when ChangeState only refills
        // the loop timer.
        Attack();
        ChangeState(State.Attack);
    }
    
    /// <summary>
    /// Builds this attack's power, then handles the crit, the bonus gold and the hits. A crit
    /// applies to every hit of this attack. A triple adds two more hits and skips the double roll,
    /// and a double adds one. Every hit is logged to DpsHelper. Without a boss no hit happens, but
    /// the gold rolls still run.
    /// </summary>
    public override void Attack()
    {
        BigInteger power = _power;
        bool isCritical = false;
        
        // 파티원에 의해 공격력 증가
        BigInteger limitBuffValue = Singleton<ObjectManager>.Instance.GetBuffSum(Attribute.Type.Friendship);
        if (limitBuffValue > 0)
        {
            power = power + ((Singleton<ObjectManager>.Instance.GetCurrentMinionDps() * limitBuffValue) / 100);
        }

        // 크리티컬 확률이 있을 경우
        if (_currentCriticalRate > 0.0f)
        {
            // Unity's float Random.Range includes both ends, so a 100 percent chance always
            // passes. With a multiplier of 200, a crit turns power 1100 into 2200.
            float value = UnityEngine.Random.Range(0.0f, 100.0f);
            if (value <= _currentCriticalRate)
            {
                isCritical = true;
                power = (power * _currentCriticalValue) / 100;
                if (GameManager.DEBUG)
                {
                    string msg = "Active";
                    msg += " Critical : " + _currentCriticalValue.ToString();
                    Debug.Log(msg);
                }
            }
        }

        // 탭 골드 효과 아이템에 의해 탭 특수 골드 지급
        int result = UnityEngine.Random.Range(0, 100);
        // The integer Random.Range excludes its upper bound, so result is 0 to 99 and this passes
        // for 6 of 100 values. The gold is the TabThief percent of base power, not of crit-boosted
        // power.
        if (result <= 5)
        {
            BigInteger skillValue = Singleton<ObjectManager>.Instance.GetBuffSum(Attribute.Type.TabThief);
            BigInteger tabGold = (_power * skillValue) / 100;
            if (tabGold > 0)
            {
                Singleton<ObjectManager>.Instance.CreateCoin(Money.Type.Gold, tabGold);
                if (GameManager.DEBUG)
                {
                    Debug.Log("Active TabTheif : " + tabGold.ToString());
                }
            }
        }

        // While the reinforceaura skill is Running, every attack also drops REINFORCEAURA_GOLD
        // percent of base power as gold.
        if (_mountActiveSkillList.ContainsKey("reinforceaura") && _mountActiveSkillList["reinforceaura"].GetCurrentState() == MountActiveSkill.State.Running)
        {
            BigInteger reinforceauraSkillValue = Singleton<ObjectManager>.Instance.GetBuffSum(Attribute.Type.REINFORCEAURA_GOLD);
            BigInteger reinforceauraTabGold = (_power * reinforceauraSkillValue) / 100;
            if (reinforceauraTabGold > 0)
            {
                Singleton<ObjectManager>.Instance.CreateCoin(Money.Type.Gold, reinforceauraTabGold);
                if (GameManager.DEBUG)
                {
                    Debug.Log("Active Reinforce Aura Tab Gold : " + reinforceauraTabGold.ToString());
                }
            }
        }

        // 보스가 있을 경우
        Boss boss = Singleton<ObjectManager>.Instance.GetBossScript();
        if (boss != null)
        {
            // 무기(웨폰) 데이터가 있을 경우 설정
            GameData.Weapon.Data? weaponData = _unitData._defaultSkill.Value._weapon;
            if (weaponData.HasValue)
            {
                // With LEAK set, damage is applied straight to the boss instead of spawning a
                // weapon object. Both paths log the same amount to DpsHelper.
                if (GameManager.LEAK)
                {
                    _dpsHelper.Add(power);
                    boss.Damage(weaponData.Value._name, this, power, isCritical);
                }
                else
                {
                    _dpsHelper.Add(power);
                    Singleton<ObjectManager>.Instance.CreateWeapon(weaponData, this, boss, power, isCritical);
                }

                // 트리플 공격 확률이 있을 경우
                bool isTripleAttack = false;
                if (_currentTripleAttackRate > 0.0f)
                {
                    float value = UnityEngine.Random.Range(0.0f, 100.0f);
                    if (value <= _currentTripleAttackRate)
                    {
                        isTripleAttack = true;

                        if (GameManager.LEAK)
                        {
                            _dpsHelper.Add(power);
                            _dpsHelper.Add(power);
                            boss.Damage(weaponData.Value._name, this, power, isCritical);
                            boss.Damage(weaponData.Value._name, this, power, isCritical);
                        }
                        else
                        {
                            _dpsHelper.Add(power);
                            _dpsHelper.Add(power);
                            Singleton<ObjectManager>.Instance.CreateWeapon(weaponData, this, boss, power, isCritical);
                            Singleton<ObjectManager>.Instance.CreateWeapon(weaponData, this, boss, power, isCritical);
                        }

                        if (GameManager.DEBUG)
                        {
                            Debug.Log("Active Triple Attack");
                        }
                    }
                }

                // 더블 공격 확률이 있을 경우
                if (isTripleAttack == false)
                {
                    if (_currentDoubleAttackRate > 0.0f)
                    {
                        float value = UnityEngine.Random.Range(0.0f, 100.0f);
                        if (value <= _currentDoubleAttackRate)
                        {
                            if (GameManager.LEAK)
                            {
                                _dpsHelper.Add(power);
                                boss.Damage(weaponData.Value._name, this, power, isCritical);
                            }
                            else
                            {
                                _dpsHelper.Add(power);
                                Singleton<ObjectManager>.Instance.CreateWeapon(weaponData, this, boss, power, isCritical);
                            }

                            if (GameManager.DEBUG)
                            {
                                Debug.Log("Active Double Attack");
                            }
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// An attack request while already attacking does not restart the animation; it only refills
    /// the loop timer to keep the loop going. Otherwise the state is stored, the animation stops,
    /// and the clip named from the state and _animationName plays if it exists. For example, "1"
    /// gives "attack_start_1".
    /// </summary>
    public override void ChangeState(State state)
    {
        if (state == State.Attack)
        {
            State currentState = GetCurrentState();
            if (currentState == State.Attack || currentState == State.AttackIdle || currentState == State.FeverIdle)
            {
                _animationLoopTimer = _animationLoopTime;
                return;
            }
        }

        SetCurrentState(state);
        GetAnimationComponent().Stop();
        
        switch (state)
        {
            case State.Idle:
                {
                    // The integer range 1 to 3 picks one of idle01 to idle03.
                    int idleNumber = UnityEngine.Random.Range(1, 4);
                    if (GetAnimationComponent().GetClip("idle0" + Convert.ToString(idleNumber) + "_" + _animationName) != null)
                    {
                        GetAnimationComponent().Play("idle0" + Convert.ToString(idleNumber) + "_" + _animationName);
                    }
                    else if (GameManager.DEBUG)
                    {
                        Debug.Log("animation clip null exception : " + "idle0" + Convert.ToString(idleNumber) + "_" + _animationName);
                    }
                }
                break;
            case State.Attack:
                {
                    if (GetAnimationComponent().GetClip("attack_start_" + _animationName) != null)
                    {
                        GetAnimationComponent().Play("attack_start_" + _animationName);
                    }
                    else if (GameManager.DEBUG)
                    {
                        Debug.Log("animation clip null exception : " + "attack_start_" + _animationName);
                    }
                }
                break;
            case State.AttackIdle:
                {
                    int alphabetIndex = UnityEngine.Random.Range(0, 3);    // 0 ~ 2
                    string alphabet = "a";
                    if (alphabetIndex == 1)
                    {
                        alphabet = "b";
                    }
                    else if (alphabetIndex == 2)
                    {
                        alphabet = "c";
                    }

                    if (GetAnimationComponent().GetClip("attack_idle_" + _animationName + "_" + alphabet) != null)
                    {
                        GetAnimationComponent().Play("attack_idle_" + _animationName + "_" + alphabet);
                    }
                    else if (GameManager.DEBUG)
                    {
                        Debug.Log("animation clip null exception : " + "attack_idle_" + _animationName + "_" + alphabet);
                    }

                    EnableAttackEffect(true);
                }
                break;
            case State.FeverIdle:
                {
                    if (GetAnimationComponent().GetClip("attack_idle_" + _animationName + "_f") != null)
                    {
                        GetAnimationComponent().Play("attack_idle_" + _animationName + "_f");
                    }
                    else if (GameManager.DEBUG)
                    {
                        Debug.Log("animation clip null exception : " + "attack_idle_" + _animationName + "_f");
                    }

                    EnableAttackEffect(true);
                }
                break;
            case State.AttackEnd:
                {
                    if (GetAnimationComponent().GetClip("attack_end_" + _animationName) != null)
                    {
                        GetAnimationComponent().Play("attack_end_" + _animationName);
                    }
                    else if (GameManager.DEBUG)
                    {
                        Debug.Log("animation clip null exception : " + "attack_end_" + _animationName);
                    }
                }
                break;
            case State.Skill:
                {
                    if (GetAnimationComponent().GetClip("skill_" + _animationName) != null)
                    {
                        GetAnimationComponent().Play("skill_" + _animationName);
                    }
                    else if (GameManager.DEBUG)
                    {
                        Debug.Log("animation clip null exception : " + "skill_" + _animationName);
                    }
                }
                break;
            case State.SkillEnd:
                {
                    if (GetAnimationComponent().GetClip("skill_end_" + _animationName) != null)
                    {
                        GetAnimationComponent().Play("skill_end_" + _animationName);
                    }
                    else if (GameManager.DEBUG)
                    {
                        Debug.Log("animation clip null exception : " + "skill_end_" + _animationName);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Advances every skill's timer. Update calls it each frame.
    /// </summary>
    public void UpdateMountActiveSkill()
    {
        foreach (KeyValuePair<string, MountActiveSkill> skillPair in _mountActiveSkillList)
        {
            skillPair.Value.UpdateState();
        }
    }

    /// <summary>
    /// Creates the fever ground effect when fever is on and that effect does not exist yet.
    /// </summary>
    private void UpdateGroundEffect()
    {
        if (_attackGroundFeverEffect == null)
        {
            if (Singleton<ComboManager>.Instance.IsFever())
            {
                EnableAttackEffect(true);
            }
        }
    }
    /// <summary>
    /// Runs the animation state machine. Attack moves to AttackIdle, which loops while taps keep
    /// the timer above zero and switches to FeverIdle when fever starts. When the timer has run
    /// out, the effects are hidden and AttackEnd leads back to Idle. Each transition waits until
    /// the current clip stops playing.
    /// </summary>
    public override void Update()
    {
        base.Update();

        UpdateMountActiveSkill();

        if (_animationLoopTimer > 0)
        {
            _animationLoopTimer -= Time.deltaTime;
        }

        switch (GetCurrentState())
        {
            case State.Idle:
                {
                    if (CheckAnimationPlaying() == false)
                    {
                        // Re-entering Idle picks a new random idle clip.
                        ChangeState(State.Idle);
                    }
                }
                break;
            case State.Attack:
                {
                    if (CheckAnimationPlaying() == false)
                    {
                        ChangeState(State.AttackIdle);
                    }
                }
                break;
            case State.AttackIdle:
                {
                    if (CheckAnimationPlaying() == false)
                    {
                        // A positive timer means a tap came within the last _animationLoopTime
                        // seconds, so the loop clip plays again.
                        if (_animationLoopTimer > 0)
                        {
                            ChangeState(State.AttackIdle);
                        }
                        else
                        {
                            EnableAttackEffect(false);
                            ChangeState(State.AttackEnd);
                        }
                    }
                    else
                    {
                        // While the clip is still playing, the start of fever switches to the
                        // fever loop at once.
                        if (Singleton<ComboManager>.Instance.IsFever())
                        {
                            ChangeState(State.FeverIdle);
                        }
                    }
                }
                break;
            case State.FeverIdle:
                {
                    if (CheckAnimationPlaying() == false)
                    {
                        if (_animationLoopTimer > 0)
                        {
                            ChangeState(State.FeverIdle);
                        }
                        else
                        {
                            EnableAttackEffect(false);
                            ChangeState(State.AttackEnd);
                        }
                    }
                    else
                    {
                        if (Singleton<ComboManager>.Instance.IsFever() == false)
                        {
                            ChangeState(State.AttackIdle);
                        }
                    }
                }
                break;
            case State.AttackEnd:
                {
                    if (CheckAnimationPlaying() == false)
                    {
                        ChangeState(State.Idle);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Delegates to DpsHelper, which also prunes hits older than one second.
    /// </summary>
    public BigInteger GetCurrentDps()
    {
        return _dpsHelper.GetAvrgDps();
    }

    /// <summary>
    /// Gives every descendant its parent's layer, from the top down, so the whole prefab ends up on
    /// the root's layer.
    /// </summary>
    private void ChangeLayerRecursively(Transform parent)
    {
        foreach (Transform child in parent)
        {
            child.gameObject.layer = parent.gameObject.layer;
            ChangeLayerRecursively(child);
        }
    }

    /// <summary>
    /// Unmounts the slot first, which removes its old buff and objects. It then spawns the prefab
    /// or prefabs under the matching socket on the socket's layer, adds SingleAni to any prefab
    /// that has an Animation, records them, and adds the part's buff. Weapons also change
    /// _animationName. Amulets spawn nothing and only add the buff. Unknown part names change
    /// nothing except the preview.
    /// </summary>
    public void MountParts(string name)
    {
        if (_preview != null)
        {
            _preview.MountParts(name);
        }

        Parts.Data partsData = Singleton<DataManager>.Instance.GetParts(name);
        if (partsData != null)
        {
            UnmountParts(partsData._type);

            if (partsData._type == Parts.Type.Hand)
            {
                // The socket object is used without a null check, so the model must contain it.
                GameObject bone = FindChildObject(this.gameObject, "soc_hand_l");
                GameObject prefabObject = GameObject.Instantiate(partsData._gameObjectDic[Parts.ObjectType.Left]);
                prefabObject.layer = bone.layer;
                ChangeLayerRecursively(prefabObject.transform);
                // With worldPositionStays false, the prefab keeps its local offset and sits
                // relative to the socket.
                prefabObject.transform.SetParent(bone.transform, false);
                if(prefabObject.GetComponent<Animation>() != null) {
                    prefabObject.AddComponent<SingleAni>();
                }

                bone = FindChildObject(this.gameObject, "soc_hand_r");
                GameObject rightPrefabObject = GameObject.Instantiate(partsData._gameObjectDic[Parts.ObjectType.Right]);
                rightPrefabObject.layer = bone.layer;
                ChangeLayerRecursively(rightPrefabObject.transform);
                rightPrefabObject.transform.SetParent(bone.transform, false);
                if (rightPrefabObject.GetComponent<Animation>() != null)
                {
                    rightPrefabObject.AddComponent<SingleAni>();
                }

                MountPartsData mountParts = new MountPartsData();
                mountParts._instantDic.Add(Parts.ObjectType.Left, prefabObject);
                mountParts._instantDic.Add(Parts.ObjectType.Right, rightPrefabObject);
                mountParts._partsData = partsData;
                // Replaces the slot's record. UnmountParts has already destroyed the old record's
                // objects.
                if (_mountPartsDic.ContainsKey(partsData._type))
                {
                    _mountPartsDic[partsData._type] = mountParts;
                }
                else
                {
                    _mountPartsDic.Add(partsData._type, mountParts);
                }

                SetPartsAttribute(mountParts);
            }
            else if (partsData._type == Parts.Type.Head)
            {
                GameObject bone = FindChildObject(this.gameObject, "soc_head");
                GameObject prefabObject = GameObject.Instantiate(partsData._gameObjectDic[Parts.ObjectType.Null]);
                prefabObject.layer = bone.layer;
                ChangeLayerRecursively(prefabObject.transform);
                prefabObject.transform.SetParent(bone.transform, false);
                if (prefabObject.GetComponent<Animation>() != null)
                {
                    prefabObject.AddComponent<SingleAni>();
                }

                MountPartsData mountParts = new MountPartsData();
                mountParts._instantDic.Add(Parts.ObjectType.Null, prefabObject);
                mountParts._partsData = partsData;
                if (_mountPartsDic.ContainsKey(partsData._type))
                {
                    _mountPartsDic[partsData._type] = mountParts;
                }
                else
                {
                    _mountPartsDic.Add(partsData._type, mountParts);
                }

                SetPartsAttribute(mountParts);
            }
            else if (partsData._type == Parts.Type.Weapon)
            {
                GameObject bone = FindChildObject(this.gameObject, "soc_weapon");
                GameObject prefabObject = GameObject.Instantiate(partsData._gameObjectDic[Parts.ObjectType.Null]);
                prefabObject.layer = bone.layer;
                ChangeLayerRecursively(prefabObject.transform);
                prefabObject.transform.SetParent(bone.transform, false);
                if (prefabObject.GetComponent<Animation>() != null)
                {
                    prefabObject.AddComponent<SingleAni>();
                }

                MountPartsData mountParts = new MountPartsData();
                mountParts._instantDic.Add(Parts.ObjectType.Null, prefabObject);
                mountParts._partsData = partsData;
                if (_mountPartsDic.ContainsKey(partsData._type))
                {
                    _mountPartsDic[partsData._type] = mountParts;
                }
                else
                {
                    _mountPartsDic.Add(partsData._type, mountParts);
                }

                // The new clip names take effect from the next ChangeState.
                _animationName = partsData._animationName;

                SetPartsAttribute(mountParts);
            }
            else if (partsData._type == Parts.Type.Amulet)
            {
                MountPartsData mountParts = new MountPartsData();
                mountParts._instantDic.Add(Parts.ObjectType.Null, null);
                mountParts._partsData = partsData;
                if (_mountPartsDic.ContainsKey(partsData._type))
                {
                    _mountPartsDic[partsData._type] = mountParts;
                }
                else
                {
                    _mountPartsDic.Add(partsData._type, mountParts);
                }

                SetPartsAttribute(mountParts);
            }
        }
    }
    
    /// <summary>
    /// If the slot has a record, this removes the part's buff, destroys its spawned objects and
    /// clears the record while keeping the key. If it has none, it destroys child objects with
    /// fixed names, so the first mount in a slot removes those objects.
    /// </summary>
    public void UnmountParts(Parts.Type type)
    {
        MountPartsData mountParts = null;
        if (_mountPartsDic.TryGetValue(type, out mountParts))
        {
            RemovePartsAttribute(mountParts);

            if (type == Parts.Type.Hand)
            {
                Destroy(mountParts._instantDic[Parts.ObjectType.Left]);
                Destroy(mountParts._instantDic[Parts.ObjectType.Right]);
                mountParts._instantDic[Parts.ObjectType.Left] = null;
                mountParts._instantDic[Parts.ObjectType.Right] = null;
                mountParts._partsData = null;
            }
            else if (type == Parts.Type.Head)
            {
                Destroy(mountParts._instantDic[Parts.ObjectType.Null]);
                mountParts._instantDic[Parts.ObjectType.Null] = null;
                mountParts._partsData = null;
            }
            else if (type == Parts.Type.Weapon)
            {
                Destroy(mountParts._instantDic[Parts.ObjectType.Null]);
                mountParts._instantDic[Parts.ObjectType.Null] = null;
                mountParts._partsData = null;
            }
            else if (type == Parts.Type.Amulet)
            {
                mountParts._instantDic[Parts.ObjectType.Null] = null;
                mountParts._partsData = null;
            }
        }
        else
        {
            if (type == Parts.Type.Hand)
            {
                GameObject part = FindChildObject(this.gameObject, "mage_hand_l");
                if (part != null)
                {
                    Destroy(part);
                }
                part = FindChildObject(this.gameObject, "mage_hand_r");
                if (part != null)
                {
                    Destroy(part);
                }
            }
            else if (type == Parts.Type.Head)
            {
                GameObject part = FindChildObject(this.gameObject, "mage_hair");
                if (part != null)
                {
                    Destroy(part);
                }
            }
            else if (type == Parts.Type.Weapon)
            {
                GameObject part = FindChildObject(this.gameObject, "mage_weapon");
                if (part != null)
                {
                    Destroy(part);
                }
            }
        }
    }

    /// <summary>
    /// Searches the parent and all active descendants; inactive ones are skipped by
    /// GetComponentsInChildren's default. Returns the first object whose name matches, or null.
    /// </summary>
    protected GameObject FindChildObject(GameObject parent, string name)
    {
        Transform[] allChildren = parent.GetComponentsInChildren<Transform>();

        foreach (Transform child in allChildren)
        {
            if (child.name == name)
            {
                return child.gameObject;
            }
        }
        return null;
    }
}
