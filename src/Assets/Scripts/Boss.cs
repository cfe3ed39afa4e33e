/*
 * Boss enemy built on BaseObject that holds BigInteger maximum and current HP, an optional time
 * limit in milliseconds, and the reward logic that runs on death. Initialize sets HP and starts
 * the timer coroutine. Damage lowers HP and moves the state to Damage or Die, and Update returns
 * from Damage to Idle or calls StageManager.Clear after the death clip stops. Payouts depend on
 * StageManager's current mode and on buff sums read from ObjectManager. Subscribers to
 * _changeHpEvent are notified after each HP change and are dropped on disable.
 */
using System.Collections;
using System.Numerics;
using UnityEngine;
using System.Text;
using System;
using System.Collections.Generic;

public class Boss : BaseObject
{
    private const string _damageTransformName = "dum_damage";
    private const string _infoTransformName = "dum_info";

    /// <summary>
    /// _hp keeps the value passed to Initialize. _currentHp is the value Damage lowers, and it is
    /// clamped at zero.
    /// </summary>
    private BigInteger _hp = 0;
    private BigInteger _currentHp = 0;

    /// <summary>
    /// Both are in milliseconds: _startTime is a UTC timestamp taken in Initialize, and _bossTime
    /// is the allowed duration.
    /// </summary>
    private long _startTime = 0L;
    private long _bossTime = 0L;

    private Transform _attackTransform;
    private Transform _damageTransform;
    private Transform _infoTransform;
    private Transform _groundTransform;

    private StringBuilder _stringBuilder = new StringBuilder();

    public delegate void ChangeHpDelegate();
    public event ChangeHpDelegate _changeHpEvent;

    private void Start()
    {
        // Anchor transforms are found by exact name anywhere under this object. Either one stays
        // null when no active child has that name.
        var damageObject = FindChildObject(gameObject, _damageTransformName);
        if (damageObject != null)
        {
            _damageTransform = damageObject.transform;
        }

        var infoObject = FindChildObject(gameObject, _infoTransformName);
        if (infoObject != null)
        {
            _infoTransform = infoObject.transform;
        }
    }

    public override void OnDisable()
    {
        base.OnDisable();

        // Listeners are cleared here, so anything that tracks HP must subscribe again after the
        // boss is re-enabled.
        _changeHpEvent = null;
    }

    public void SetGroundTransform(Transform groundTransform)
    {
        _groundTransform = groundTransform;
    }

    public Transform GetDamageTransform()
    {
        return _damageTransform;
    }
    public Transform GetInfoTransform()
    {
        return _infoTransform;
    }
    public Transform GetGroundTransform()
    {
        return _groundTransform;
    }

    public BigInteger GetHp()
    {
        return _hp;
    }

    public BigInteger GetCurrentHp()
    {
        return _currentHp;
    }

    public void Update()
    {
        // Re-entering Idle each time a clip ends rolls a new idle01/idle02 choice.
        if (GetCurrentState() == State.Idle)
        {
            if (CheckAnimationPlaying() == false)
            {
                ChangeState(State.Idle);
            }
        }
        else if (GetCurrentState() == State.Damage)
        {
            if (CheckAnimationPlaying() == false)
            {
                ChangeState(State.Idle);
            }
        }
        else if (GetCurrentState() == State.Die)
        {
            // This check runs every frame while the state stays Die and no clip is playing.
            if (CheckAnimationPlaying() == false)
            {
                StageManager.Instance.Clear();
            }
        }
    }

    public override void ChangeState(State state)
    {
        base.ChangeState(state);

        if (state == State.Damage)
        {

        }
        else if (state == State.Die)
        {
            // Each percentage buff is applied to the base stage gold, not compounded. With 1000
            // gold, REWARD_GOLD 20 and BOSS_GOLD 30, the reward is 1000 + 200 + 300 = 1500.
            var goldValue = StageManager.Instance.GetCurrentGold();
            var rewardGold = goldValue;
            var buff = ObjectManager.Instance.GetBuffSum(GameData.Attribute.Type.REWARD_GOLD);
            if (buff>0)
            {
                rewardGold += goldValue * buff / 100;
            }

            if (StageManager.Instance.GetCurrentMode() == StageManager.Mode.Boss)
            {
                buff = ObjectManager.Instance.GetBuffSum(GameData.Attribute.Type.BOSS_GOLD);
                if (buff > 0)
                {
                    rewardGold += goldValue * buff / 100;
                }

                var iapBuff = ObjectManager.Instance.GetBuffSum(GameData.Attribute.Type.BOSS_LEAF);
                var iapValue = StageManager.Instance.GetCurrentIap(iapBuff);
                if (iapValue > 0)
                {
                    ObjectManager.Instance.CreateCoin(GameData.Money.Type.Iap, iapValue);
                }

                // One BossKill afforest point, plus one more per point of PHOTOSYNTHESIS, so a sum
                // of 2 adds three points.
                var afforestBuff = new BigInteger(1);
                var photosynthesis = ObjectManager.Instance.GetBuffSum(GameData.Attribute.Type.PHOTOSYNTHESIS);
                if (photosynthesis > 0)
                {
                    afforestBuff += photosynthesis;
                }
                for (BigInteger i = 0; i < afforestBuff; ++i)
                {
                    AfforestManager.Instance.AddPoint(GameData.Afforest.Type.BossKill);
                }

                ObjectManager.Instance.CreateCoin(GameData.Money.Type.Gold, rewardGold);
            }
            else if (StageManager.Instance.GetCurrentMode() == StageManager.Mode.Special)
            {
                SoundManager.Instance.Play("battle_box_break");

                buff = ObjectManager.Instance.GetBuffSum(GameData.Attribute.Type.TREASURE_GOLD);
                if (buff > 0)
                {
                    rewardGold += goldValue * buff / 100;
                }

                // In Special mode the drop is either the Iap amount or the gold reward, never
                // both.
                var iapValue = StageManager.Instance.GetCurrentIap();
                if (iapValue > 0)
                {
                    ObjectManager.Instance.CreateCoin(GameData.Money.Type.Iap, iapValue);
                }
                else
                {
                    ObjectManager.Instance.CreateCoin(GameData.Money.Type.Gold, rewardGold);
                }
            }
            else
            {
                ObjectManager.Instance.CreateCoin(GameData.Money.Type.Gold, rewardGold);
            }

            // Runs after every death in any mode, giving the player and the slots an ADUP buff
            // equal to the ClearADUP sum.
            var adbuff = ObjectManager.Instance.GetBuffSum(GameData.Attribute.Type.ClearADUP);
            if (adbuff > 0)
            {
                ObjectManager.Instance.GetPlayerScript().AddBuff("clear", "adup", null, GameData.Attribute.Type.ADUP, 0, adbuff, 3, 0, true);
                ObjectManager.Instance.AddSlotBuffs("clear", "adup", null, GameData.Attribute.Type.ADUP, 0, adbuff, 3);
            }
        }
    }

    public void Initialize(BigInteger hp, long time)
    {
        // State is reset to Idle before HP is set, which also starts an idle clip.
        ChangeState(State.Idle);

        _hp = hp;
        _currentHp = hp;

        if (StageManager.Instance.GetCurrentMode() != StageManager.Mode.Boss)
        {
            var hpBuff = ObjectManager.Instance.GetBuffSum(GameData.Attribute.Type.ENEMY_HP);
            if (hpBuff > 0)
            {
                // Outside Boss mode, ENEMY_HP lowers the starting HP by a percentage of the
                // maximum while _hp stays unchanged. For example, hp 1000 with a buff of 25 starts
                // at 750.
                _currentHp -= hp * hpBuff / 100;
            }
        }

        // With a time of zero or less, no timer coroutine starts, and _startTime and _bossTime
        // keep their previous values.
        if (time > 0)
        {
            _startTime = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
            _bossTime = time;

            if (StageManager.Instance.GetCurrentMode() == StageManager.Mode.Boss)
            {
                var timeBuff = ObjectManager.Instance.GetBuffSum(GameData.Attribute.Type.BOSS_TIME);
                if (timeBuff > 0)
                {
                    // In Boss mode the limit grows by the BOSS_TIME sum times Define.THOUSAND
                    // milliseconds, before the coroutine reads _bossTime.
                    _bossTime += (int)timeBuff * Define.THOUSAND;
                }
            }

            StartCoroutine(UpdateBossTime());
        }

        if (_changeHpEvent != null)
        {
            _changeHpEvent();
        }
    }

    /// <summary>
    /// Formats the remaining time as whole seconds plus one truncated tenths digit. With
    /// Define.THOUSAND as 1000 and 12,345 ms left, second is 12 and tenths is 123 - 120 = 3, giving
    /// "12.3". The shared builder is emptied first so repeated calls do not accumulate text.
    /// </summary>
    public string GetBossTimeSecondToString()
    {
        var currentTime = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
        currentTime -= _startTime;
        var remainTimeValue = _bossTime - currentTime;
        var second = remainTimeValue / Define.THOUSAND;
        var tenths = remainTimeValue / 100 - (second * 10);

        var tenthsString = Convert.ToString(tenths);
        var secondString = Convert.ToString(second);

        _stringBuilder.Remove(0, _stringBuilder.Length);
        _stringBuilder.Append(secondString);
        _stringBuilder.Append(".");
        _stringBuilder.Append(tenthsString);
        return _stringBuilder.ToString();
    }

    /// <summary>
    /// Fraction of the limit still left, 1 at start and 0 at expiry: 15,000 ms elapsed of 60,000
    /// gives 0.75.
    /// </summary>
    public float GetBossTimeRate()
    {
        var currentTime = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
        currentTime -= _startTime;
        var rate = (float)currentTime / (float)_bossTime;
        return 1.0f - rate;
    }

    private IEnumerator UpdateBossTime()
    {
        // After the wait, Fail is raised only if the boss has not died. Deactivating the
        // GameObject stops this coroutine before that check.
        yield return StartCoroutine(CoroutineUtil.WaitForRealMilliSeconds(_bossTime));
        if (GetCurrentState() != State.Die)
        {
            StageManager.Instance.Fail();
        }
    }

    public void Damage(string weaponName, AttackableObject parent, BigInteger power, bool critical)
    {
        // Hits on a dead boss are ignored, so a kill cannot reach ChangeState(Die) a second time
        // through this method.
        if (GetCurrentState() == State.Die)
        {
            return;
        }

        if (StageManager.Instance.GetCurrentMode() == StageManager.Mode.Special)
        {
            SoundManager.Instance.Play("battle_box_hit");
        }
        else
        {
            SoundManager.Instance.Play("battle_enemy_hit");
        }

        if (StageManager.Instance.GetCurrentMode() == StageManager.Mode.Boss)
        {
            var assassinBuff = ObjectManager.Instance.GetBuffSum(GameData.Attribute.Type.Assassin);
            // In Boss mode, power is scaled by the Assassin percentage: 200 with a sum of 50
            // becomes 300. The scaled value also feeds the critical gold drop.
            power = power + (power * assassinBuff / 100);
        }
        var damageValue = power;

        if (critical == true)
        {
            var goldBuff = ObjectManager.Instance.GetBuffSum(GameData.Attribute.Type.CRITICAL_GOLD);
            if (goldBuff > 0)
            {
                // Range(0, 101) yields 0 to 100, so a CRITICAL_GOLD sum of 30 succeeds for 30 of
                // 101 values. The coin is half the hit's power, using integer division.
                int rate = UnityEngine.Random.Range(0, 101);
                if(goldBuff > rate)
                {
                    var goldValue = power / 2;
                    if (goldValue > 0)
                    {
                        ObjectManager.Instance.CreateCoin(GameData.Money.Type.Gold, goldValue);
                    }
                }
            }

            var critcalCoolBuff = ObjectManager.Instance.GetBuffSum(GameData.Attribute.Type.CriticalCoolTime);
            if (critcalCoolBuff > 0)
            {
                ObjectManager.Instance.GetPlayerScript().CoolTimeDecrease(critcalCoolBuff);
            }
        }

        // Damage numbers are shown only for attackers whose unit data has the Player type.
        if(parent != null)
        {
            if(parent._unitData != null)
            {
                if(parent._unitData._type == GameData.Unit.Type.Player)
                {
                    ObjectManager.Instance.CreateDamageUI(damageValue.ToUnitString(), critical);
                }
            }
        }
            
        // Clamping at zero lets the zero test below detect the killing blow even on overkill.
        _currentHp -= damageValue;
        if (_currentHp < 0)
        {
            _currentHp = 0;
        }

        if (_changeHpEvent!=null)
        {
            _changeHpEvent();
        }

        if (_currentHp == 0)
        {
            string meteorString = "meteor";
            // weaponName must be non-null on a killing hit, since Equals is called on it. A meteor
            // kill has a METEOR_KILL percent chance, with Range(0,100) giving 0 to 99, of
            // resetting the meteor cooldown.
            if (weaponName.Equals(meteorString))
            {
                var meteorBuff = ObjectManager.Instance.GetBuffSum(GameData.Attribute.Type.METEOR_KILL);
                if (meteorBuff > 0)
                {
                    int rate = UnityEngine.Random.Range(0,100);
                    if(rate < meteorBuff)
                    {
                        ObjectManager.Instance.GetPlayerScript().ResetCoolTime(meteorString);
                    }
                }
            }

            ChangeState(State.Die);
        }
        else
        {
            if (parent != null)
            {
                // Only Hero attackers put the boss into Damage. Other non-lethal hits leave the
                // current state and clip running.
                if (parent._objectType == AttackableObject.ObjectType.Hero)
                {
                    ChangeState(State.Damage);
                }
            }
        }
    }

    public bool CheckAttackableState()
    {
        if (GetCurrentState() == State.Die)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Returns the first active Transform in parent's hierarchy (parent included) with the given
    /// name, or null.
    /// </summary>
    protected GameObject FindChildObject(GameObject parent, string name)
    {
        var transforms = parent.GetComponentsInChildren<Transform>();
        foreach(var tr in transforms)
        {
            if (tr.name == name)
            {
                return tr.gameObject;
            }
        }
        return null;
    }
}
