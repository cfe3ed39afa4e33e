/*
 * Keeps persistent play statistics: totals for gold, taps, enemies, bosses, fairies, skills and
 * reborns, the best combo, and clock values for play start, play time and last reborn. Initialize
 * resets everything for a new game. Load then overwrites values from a "system" XML element, and
 * Save writes that element back. Counters do nothing while GameManager.LEAK is set. Timestamps are
 * milliseconds taken from UtcNow ticks, and GetDay counts whole days since play start, which
 * CheckNewDay uses to detect a day change.
 */
using System;
using System.Numerics;
using UnityEngine;
using System.Xml;

public class SystemManager : Singleton<SystemManager>
{
    long _playStartTime;
    long _playStartDay;

    long _playTime;
    long _rebornTime;

    BigInteger   _gold  = 0;
    BigInteger   _tab   = 0;
    BigInteger   _combo = 0;
    BigInteger   _enemy = 0;
    BigInteger   _boss  = 0;
    BigInteger   _fairy = 0;
    BigInteger   _skill = 0;
    BigInteger   _reborn = 0;

    //--------------------------------------------------------------------------------
    public SystemManager()
    {
    }

    //--------------------------------------------------------------------------------
    void Awake()
    {
        // Keeps the statistics object alive across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    //--------------------------------------------------------------------------------
    public void Initialize()
    {
        _gold  = 0;
        _tab   = 0;
        _combo = 0;
        _enemy = 0;
        _boss  = 0;
        _fairy = 0;
        _skill = 0;
        _reborn = 0;

        _playStartTime = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
        // Called right after the start time is set, so it returns 0.
        _playStartDay = GetDay();

        _playTime = 0;
        _rebornTime = 0;
    }

    //--------------------------------------------------------------------------------
    public void Load(XmlNode parentNode)
    {
        // A missing element or attribute keeps the current value. BigInteger.Parse and
        // Convert.ToInt64 throw on text that is not a number.
        XmlNode node = parentNode.SelectSingleNode("system");
        if (node != null)
        {
            XmlNode xmlNode = null;

            xmlNode = node.Attributes.GetNamedItem("gold");
            if (xmlNode != null) _gold = BigInteger.Parse(xmlNode.Value);

            xmlNode = node.Attributes.GetNamedItem("start_time");
            if (xmlNode != null) _playStartTime = Convert.ToInt64(xmlNode.Value);

            xmlNode = node.Attributes.GetNamedItem("start_day");
            if (xmlNode != null) _playStartDay = Convert.ToInt64(xmlNode.Value);

            xmlNode = node.Attributes.GetNamedItem("time");
            if (xmlNode != null) _playTime = Convert.ToInt64(xmlNode.Value);

            xmlNode = node.Attributes.GetNamedItem("reborn_time");
            if (xmlNode != null) _rebornTime = Convert.ToInt64(xmlNode.Value);


            xmlNode = node.Attributes.GetNamedItem("tab");
            if (xmlNode != null) _tab = BigInteger.Parse(xmlNode.Value);

            xmlNode = node.Attributes.GetNamedItem("combo");
            if (xmlNode != null) _combo = BigInteger.Parse(xmlNode.Value);

            xmlNode = node.Attributes.GetNamedItem("enemy");
            if (xmlNode != null) _enemy = BigInteger.Parse(xmlNode.Value);

            xmlNode = node.Attributes.GetNamedItem("boss");
            if (xmlNode != null) _boss = BigInteger.Parse(xmlNode.Value);

            xmlNode = node.Attributes.GetNamedItem("fairy");
            if (xmlNode != null) _fairy = BigInteger.Parse(xmlNode.Value);

            xmlNode = node.Attributes.GetNamedItem("skill");
            if (xmlNode != null) _skill = BigInteger.Parse(xmlNode.Value);

            xmlNode = node.Attributes.GetNamedItem("reborn");
            if (xmlNode != null) _reborn = BigInteger.Parse(xmlNode.Value);
        }
    }

    public void Save(XmlDocument xmlDocument, XmlElement parentElement)
    {
        XmlElement element = xmlDocument.CreateElement("system");
        parentElement.AppendChild(element);

        element.SetAttribute("gold", _gold.ToString());

        element.SetAttribute("tab"  , _tab.ToString());
        element.SetAttribute("combo", _combo.ToString());
        element.SetAttribute("enemy", _enemy.ToString());
        element.SetAttribute("boss" , _boss.ToString());
        element.SetAttribute("fairy", _fairy.ToString());
        element.SetAttribute("skill", _skill.ToString());
        element.SetAttribute("reborn", _reborn.ToString());

        element.SetAttribute("start_time", Convert.ToString(_playStartTime));
        element.SetAttribute("start_day", Convert.ToString(_playStartDay));
        // Stores the loaded play time plus the milliseconds since the app started. For example,
        // 5000 stored plus 2.5 seconds running saves 7500.
        element.SetAttribute("time"      , Convert.ToString(_playTime + Convert.ToInt64(Time.realtimeSinceStartup * 1000)));
        element.SetAttribute("reborn_time" , Convert.ToString(_rebornTime));
    }

    //--------------------------------------------------------------------------------
    public void AddGold(BigInteger gold)
    {
        // While LEAK is set, every counter and the reborn stamp stay frozen.
        if(GameManager.LEAK == true) return;
        _gold += gold;
    }

    public void AddTab()
    {
        if(GameManager.LEAK == true) return;
        _tab++;
    }
    public void BigCombo(BigInteger combo)
    {
        if(GameManager.LEAK == true) return;
        // Records only a new maximum. With 12 stored, a combo of 8 is ignored and 15 replaces it.
        if (_combo < combo)
        {
            _combo = combo;
        }
    }
    public void AddEnemy()
    {
        if(GameManager.LEAK == true) return;
        _enemy++;
    }
    public void AddBoss()
    {
        if(GameManager.LEAK == true) return;
        _boss++;
    }
    public void AddFairy()
    {
        if(GameManager.LEAK == true) return;
        _fairy++;
    }
    public void AddSkill()
    {
        if(GameManager.LEAK == true) return;
        _skill++;
    }

    public void AddReborn()
    {
        if(GameManager.LEAK == true) return;
        _reborn++;
    }

    public void ResetRebornTime()
    {
        if(GameManager.LEAK == true) return;
        _rebornTime = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
    }

    //--------------------------------------------------------------------------------
    public BigInteger GetGold()
    {
        return _gold;
    }

    public BigInteger GetTab()
    {
        return _tab;
    }

    public BigInteger GetCombo()
    {
        return _combo;
    }

    public BigInteger GetEnemy()
    {
        return _enemy;
    }

    public BigInteger GetBoss()
    {
        return _boss;
    }

    public BigInteger GetFairy()
    {
        return _fairy;
    }

    public BigInteger GetSkill()
    {
        return _skill;
    }

    public BigInteger GetReborn()
    {
        return _reborn;
    }
    //--------------------------------------------------------------------------------
    public bool CheckNewDay()
    {
        // _playStartDay holds a day index, not a timestamp. After a change it returns true once,
        // and then false until the next whole day passes.
        if (_playStartDay != GetDay())
        {
            _playStartDay = GetDay();
            return true;
        }
        return false;
    }

    public long GetDay()
    {
        long Current = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
        long StartDiff = Current - _playStartTime;
        long day = 0;

        // The nested divisions truncate at each step to give whole days elapsed. A clock earlier
        // than the start time gives day 0.
        if (StartDiff > 0)
        {
            long Sec = StartDiff / Define.THOUSAND;
            if (Sec > 0)
            {
                long Min = Sec / Define.SIXTY;
                if (Min > 0)
                {
                    long Hour = Min / Define.SIXTY;
                    if (Hour > 0)
                    {
                        day = Hour / Define.TWENTY_FOUR;
                    }
                }
            }
        }

        return day;
    }

    public long GetTime()
    {
        // Includes the current session, matching what Save writes.
        return _playTime + Convert.ToInt64(Time.realtimeSinceStartup * 1000.0f);
    }

    public long GetRebornTime()
    {
        long Diff = 0;

        // Returns 0 until ResetRebornTime has set a stamp, and after that the milliseconds elapsed
        // since it.
        if (_rebornTime > 0)
        {
            Diff = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
            Diff -= _rebornTime;
        }

        return Diff;
    }

};
