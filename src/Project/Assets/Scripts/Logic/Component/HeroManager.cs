/*
 * Keeps the hero's progression as arbitrary-size integers: level, power and upgrade cost, the
 * highest level reached and a reborn count, plus nested state for skills, equipped parts and
 * artifacts. Power and costs are stored scaled up (hundredths and thousandths), so growth rates
 * such as 103/100 and 1072/1000 run in integer math, and the public getters divide back down for
 * display. LevelUp, EasyLevelUp and Reborn change the numbers, rebuild the cached easy cost, and
 * then notify other singletons: the AfforestManager point counter, the player object, the parts
 * auto-equip check and the SystemManager. Load and Save use one "hero" XML element whose
 * attributes hold the hero numbers and whose children are handled by Skill, Parts and Artifact, in
 * that order. Parts.CheckWearable reads the max level and reborn count back from this singleton,
 * so callers update those before calling Check.
 */
using UnityEngine;
using System.Numerics;
using System.Collections.Generic;
using System.Xml;
using GameData;

public class HeroManager : Singleton<HeroManager>
{
    /// <summary>
    /// Starting values that Initialize and Reborn restore. Power is held in hundredths and cost in
    /// thousandths, so these display as power 1 and cost 5.
    /// </summary>
    private const int _defaultLevel = 1;
    private const int _defaultCost = 5000;
    private const int _defaultPower = 103;

    /// <summary>
    /// Number of single level-ups done by EasyLevelUp, and the number of successive costs summed
    /// into the easy cost.
    /// </summary>
    private const int _increaseEasyLevel = 10;

    private const int _increaseReborn = 1;
    private const int _increaseLevel = 1;
    private const int _increasePower = 103;
    /// <summary>
    /// Power grows by 103/100 per level before being rescaled by the level count; see LevelUpPower.
    /// </summary>
    private const int _devidePower = 100;
    /// <summary>
    /// Cost step in thousandths: the next cost is cost × 1072/1000 plus (1000 × 1000 + 5000)/1000,
    /// that is about 7.2% growth plus a flat 1005.
    /// </summary>
    private const int _increaseCostA = 1072;
    private const int _increaseCostB = 1000;
    private const int _devideCost = 1000;

    /// <summary>
    /// Level and the two scaled values are the only inputs to the level-up formulas, which read the
    /// stored value each time rather than recomputing it from the level.
    /// </summary>
    private BigInteger _level = _defaultLevel;
    private BigInteger _power = _defaultPower;
    private BigInteger _cost = _defaultCost;
    /// <summary>
    /// Cached total, in thousandths, of the next ten level-up costs. Every change to _cost is
    /// followed by ResetEasyCost so this stays in step.
    /// </summary>
    private BigInteger _easyCost = 0;
    private Skill _skill = new Skill();
    private Parts _parts = new Parts();
    private Artifact _artifact = new Artifact();

    /// <summary>
    /// Highest level ever reached. Initialize and Reborn leave it alone, and Parts.CheckWearable
    /// uses it as an unlock condition.
    /// </summary>
    private BigInteger _maxLevel = 1;
    private BigInteger _rebornCount = 0;

    /// <summary>
    /// DontDestroyOnLoad keeps this component and all progression state alive across Unity scene
    /// loads.
    /// </summary>
    private void Awake()
    { DontDestroyOnLoad(gameObject); }

    public BigInteger GetMaxLevel()
    { return _maxLevel; }
    public BigInteger GetRebornCount()
    { return _rebornCount; }

    /// <summary>
    /// Resets level, power, cost and skills to their defaults. Max level, reborn count, parts and
    /// artifacts are not touched.
    /// </summary>
    public void Initialize()
    {
        _level = _defaultLevel;
        _power = _defaultPower;
        _cost = _defaultCost;
        ResetEasyCost();

        GetSkill().Initialize();
    }
    /// <summary>
    /// Attributes that are missing keep whatever value is already in memory rather than falling
    /// back to defaults, and a missing "hero" element changes nothing, sub-objects included.
    /// BigInteger.Parse throws on text that is not an integer.
    /// </summary>
    public void Load(XmlNode parentNode)
    {
        XmlNode heroNode = parentNode.SelectSingleNode("hero");
        if (heroNode != null)
        {
            XmlNode levelAttribute = heroNode.Attributes.GetNamedItem("level");

            if (levelAttribute != null)
            { _level = BigInteger.Parse(levelAttribute.Value); }

            XmlNode powerAttribute = heroNode.Attributes.GetNamedItem("power");

            if (powerAttribute != null)
            { _power = BigInteger.Parse(powerAttribute.Value); }

            XmlNode costAttribute = heroNode.Attributes.GetNamedItem("cost");

            if (costAttribute != null)
            { _cost = BigInteger.Parse(costAttribute.Value); }

            XmlNode maxLevelAttribute = heroNode.Attributes.GetNamedItem("max_level");

            if (maxLevelAttribute != null)
            { _maxLevel = BigInteger.Parse(maxLevelAttribute.Value); }

            XmlNode rebornCountAttribute = heroNode.Attributes.GetNamedItem("reborn_count");

            if (rebornCountAttribute != null)
            { _rebornCount = BigInteger.Parse(rebornCountAttribute.Value); }

            // Recomputed after the loaded cost is in place, because the easy cost is derived from
            // _cost and is not itself saved.
            ResetEasyCost();


            // Each of these clears its own state first, so loading does not merge with what was
            // there before.
            GetSkill().Load(heroNode);
            GetParts().Load(heroNode);
            GetArtifact().Load(heroNode);
        }
    }
    /// <summary>
    /// Writes the raw scaled values, so power and cost round-trip without the display division
    /// losing precision.
    /// </summary>
    public void Save(XmlDocument xmlDocument, XmlElement parentElement)
    {
        XmlElement heroElement = xmlDocument.CreateElement("hero");
        parentElement.AppendChild(heroElement);

        heroElement.SetAttribute("level", _level.ToString());
        heroElement.SetAttribute("power", _power.ToString());
        heroElement.SetAttribute("cost", _cost.ToString());
        heroElement.SetAttribute("max_level", _maxLevel.ToString());
        heroElement.SetAttribute("reborn_count", _rebornCount.ToString());

        GetSkill().Save(xmlDocument, heroElement);
        GetParts().Save(xmlDocument, heroElement);
        GetArtifact().Save(xmlDocument, heroElement);

    }


    private void SetLevel(BigInteger level)
    { this._level = level; }
    private void SetPower(BigInteger power)
    { this._power = power; }
    private void SetCost(BigInteger cost)
    { this._cost = cost; }

    public BigInteger GetLevel()
    { return this._level; }
    /// <summary>
    /// Integer division drops the fractional hundredths; the default 103 shows as 1.
    /// </summary>
    public BigInteger GetPower()
    { return this._power / _devidePower; }

    /// <summary>
    /// Previews the power the next LevelUp would produce, using the same arguments LevelUp passes:
    /// the new level and the current one. From level 1 with power 103: 103 / 1 × 103 / 100 = 106, ×
    /// 2 = 212, shown as 2.
    /// </summary>
    public BigInteger GetNextPower()
    {
        BigInteger level = GetLevel();
        BigInteger power = GetPowerForCalc();

        BigInteger nextPower = LevelUpPower(power, NextLevel(level), level);
        nextPower /= _devidePower;

        return nextPower;
    }

    private BigInteger GetPowerForCalc()
    { return this._power; }
    /// <summary>
    /// Display cost in whole units; a stored 6365 shows as 6.
    /// </summary>
    public BigInteger GetCost()
    { return this._cost / _devideCost; }
    private BigInteger GetCostForCalc()
    { return this._cost; }



    public BigInteger GetEasyLevel()
    { return _increaseEasyLevel; }

    /// <summary>
    /// Divides the cached sum by 1000; each term was already rounded down to a multiple of 1000, so
    /// this equals the sum of the ten per-level display costs.
    /// </summary>
    public BigInteger GetEasyCost()
    { return _easyCost / _devideCost; }

    
    /// <summary>
    /// Walks ten cost steps from the current cost without changing it, adding each cost rounded
    /// down to whole units. From 5000: the first term is 5000, the next cost 6365 adds 6000, and so
    /// on for ten terms.
    /// </summary>
    private void ResetEasyCost()
    {
        _easyCost = 0;
        BigInteger cost = GetCostForCalc();

        for (int i = 0; i < _increaseEasyLevel; ++i)
        {
            _easyCost += cost / _devideCost * _devideCost;
            cost = LevelUpCost(cost);
        }
    }
    /// <summary>
    /// Repeats the single-level logic ten times so the max-level check, parts check and afforest
    /// point happen at every step. The easy cost and player refresh run once, at the end.
    /// </summary>
    public void EasyLevelUp()
    {
        for(int i = 0; i < _increaseEasyLevel ; ++i)
        {
            BigInteger level = GetLevel();
            SetLevel(NextLevel(level));

            level = GetLevel();
            // The max level is updated before Parts.Check because CheckWearable reads it through
            // GetMaxLevel.
            if(_maxLevel < level)
            {
                _maxLevel = level;
                GetParts().Check();
            }

            Singleton<AfforestManager>.Instance.AddPoint(Afforest.Type.HeroLevelUp);

            BigInteger power = GetPowerForCalc();
            SetPower(LevelUpPower(power, level
                , PreLevel(level)));

            BigInteger cost = GetCostForCalc();
            SetCost(LevelUpCost(cost));
        }

        // Refreshes the cache from the cost reached after the tenth step.
        ResetEasyCost();

        Player player = Singleton<ObjectManager>.Instance.GetPlayerScript();
        player.ResetUnitValue();
        player.CreateLevelUpEffect();

    }
    /// <summary>
    /// Raises the level by one, then grows power and cost from their stored values. The order
    /// matters: power needs the new level, and the max-level update must come before Parts.Check.
    /// </summary>
    public void LevelUp()
    {
        BigInteger level = GetLevel();
        SetLevel(NextLevel(level));

        level = GetLevel();
        // Only a level above the previous best counts; levels regained after Reborn do not run the
        // parts check here.
        if(_maxLevel < level)
        {
            _maxLevel = level;
            GetParts().Check();
        }

        Singleton<AfforestManager>.Instance.AddPoint(Afforest.Type.HeroLevelUp);

        BigInteger power = GetPowerForCalc();
        // Passes the new level and the previous level, so power is divided by the old level and
        // multiplied by the new one.
        SetPower(LevelUpPower(power, level
            , PreLevel(level)));

        BigInteger cost = GetCostForCalc();
        SetCost(LevelUpCost(cost));

        // The cost just changed, so the cached easy cost must be rebuilt from it.
        ResetEasyCost();

        Player player = Singleton<ObjectManager>.Instance.GetPlayerScript();
        player.ResetUnitValue();
        player.CreateLevelUpEffect();
    }
    /// <summary>
    /// Returns level, power and cost to their defaults but keeps the max level, then counts the
    /// reborn and reports it. Only active skills are reset; passive skills, parts and artifacts
    /// stay.
    /// </summary>
    public void Reborn()
    {
        BigInteger level = GetLevel();
        SetLevel(RebornLevel(level));
        BigInteger power = GetPowerForCalc();
        SetPower(RebornPower(power));
        BigInteger cost = GetCostForCalc();
        SetCost(RebornCost(cost));

        ResetEasyCost();

        // Skill.Reborn rebuilds the active skills only; passive skill levels carry over.
        GetSkill().Reborn();

        Singleton<AfforestManager>.Instance.AddPoint(Afforest.Type.HeroReborn);

        Player player = Singleton<ObjectManager>.Instance.GetPlayerScript();
        player.ResetUnitValue();

        // Incremented before Parts.Check, because CheckWearable reads GetRebornCount and parts
        // gated on reborns should unlock at once.
        ++_rebornCount;

        GetParts().Check();

        Singleton<SystemManager>.Instance.AddReborn();
        Singleton<SystemManager>.Instance.ResetRebornTime();
    }



    private BigInteger NextLevel(BigInteger level)
    {
        BigInteger nextLevel = level + _increaseLevel;

        return nextLevel;
    }
    /// <summary>
    /// Clamped to at least 1 because LevelUpPower divides by this value; level 1 would otherwise
    /// give 0.
    /// </summary>
    private BigInteger PreLevel(BigInteger level)
    {
        BigInteger preLevel = level - _increaseLevel;

        if(preLevel < 1)
        { preLevel = 1; }

        return preLevel;
    }
    /// <summary>
    /// The argument is ignored; the result is always the default level. RebornPower and RebornCost
    /// below work the same way.
    /// </summary>
    private BigInteger RebornLevel(BigInteger level)
    {
        BigInteger rebornLevel = _defaultLevel;

        return rebornLevel;
    }
    private BigInteger RebornPower(BigInteger power)
    {
        BigInteger rebornPower = _defaultPower;

        return rebornPower;
    }
    private BigInteger RebornCost(BigInteger cost)
    {
        BigInteger rebornCost = _defaultCost;

        return rebornCost;
    }
    /// <summary>
    /// Divides by the previous level first to get a per-level base, scales it by 103/100, then
    /// multiplies by the new level. From level 2 with power 212: 212 / 2 = 106, × 103 / 100 = 109,
    /// × 3 = 327, shown as 3. Each division truncates.
    /// </summary>
    private BigInteger LevelUpPower(BigInteger power, BigInteger currentLevel
        , BigInteger preLevel)
    {
        BigInteger nextPower = power / preLevel;
        nextPower *= _increasePower;
        nextPower /= _devidePower;
        nextPower *= currentLevel;

        return nextPower;
    }
    /// <summary>
    /// Works in thousandths: 5000 × 1072 = 5,360,000, plus 1,000,000, plus 5000, divided by 1000
    /// gives 6365, which shows as a cost of 6.
    /// </summary>
    private BigInteger LevelUpCost(BigInteger cost)
    {
        BigInteger nextCost = cost * _increaseCostA + _devideCost * _devideCost;
        nextCost += _defaultCost;
        nextCost /= _devideCost;

        return nextCost;
    }
    public Skill GetSkill()
    { return _skill; }
    public Parts GetParts()
    { return _parts; }
    public Artifact GetArtifact()
    { return _artifact; }

    /// <summary>
    /// Holds one Active or Passive object per hero skill, keyed by the skill's name from GameData.
    /// Name-based calls check the active table first and quietly do nothing, or return a fallback,
    /// for unknown names.
    /// </summary>
    public class Skill
    {

        /// <summary>
        /// A name appears in at most one table; which one follows the _active flag of its HeroSkill
        /// data.
        /// </summary>
        private Dictionary<string, Active> _activeDic = new Dictionary<string, Active>();
        private Dictionary<string, Passive> _passiveDic = new Dictionary<string, Passive>();

        public Skill()
        {

        }

        /// <summary>
        /// Rebuilds both tables from the full DataManager skill list, so every known skill starts
        /// at its defaults. Entries with no data or no skill data are skipped. Dictionary.Add
        /// throws if two entries share a name.
        /// </summary>
        public void Initialize()
        {
            _activeDic.Clear();
            _passiveDic.Clear();

            List<HeroSkill.Data> heroSkillList = Singleton<DataManager>.Instance.GetHeroSkillList();
            HeroSkill.Data data = null;
            GameData.Skill.Data? skillData = null;
            for (int i = 0; i < heroSkillList.Count; ++i)
            {
                data = heroSkillList[i];
                if (data != null)
                {
                    skillData = data._skillData;
                    if (skillData != null)
                    {
                        string name = skillData.Value._name;
                        if (data._active)
                        {
                            Active active = new Active();
                            active.Initialize(data);

                            _activeDic.Add(name, active);
                        }
                        else
                        {
                            Passive passive = new Passive();
                            passive.Initialize(data);

                            _passiveDic.Add(name, passive);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Starts from the defaults for every skill, then overwrites those that appear in the save.
        /// Saved names that are unknown to DataManager, or that sit under the wrong active or
        /// passive element, are ignored.
        /// </summary>
        public void Load(XmlNode parentNode)
        {
            Initialize();

            XmlNode activeNode = parentNode.SelectSingleNode("active");
            if (activeNode != null)
            {
                XmlNodeList activeNodeList = activeNode.SelectNodes("skill");
                XmlNode activeItemNode = null;
                for (int i = 0; i < activeNodeList.Count; ++i)
                {
                    activeItemNode = activeNodeList[i];

                    if (activeItemNode != null)
                    {
                        XmlNode nameAttribute = activeItemNode.Attributes.GetNamedItem("name");
                        if (nameAttribute != null)
                        {
                            string name = nameAttribute.Value;
                            HeroSkill.Data data = Singleton<DataManager>.Instance.GetHeroSkill(name);
                            // Requiring the active flag keeps a skill that moved to passive in the
                            // data from being loaded as an active one.
                            if (data != null && data._active)
                            {
                                Active active = null;
                                if (_activeDic.ContainsKey(name))
                                { active = _activeDic[name]; }
                                else
                                {
                                    active = new Active();
                                    _activeDic.Add(name, active);
                                }

                                // Initialize runs again so the entry gets its data and open level
                                // before the saved level and cost are applied.
                                active.Initialize(data);
                                active.Load(activeItemNode);
                            }
                        }
                    }
                }
            }

            XmlNode passiveNode = parentNode.SelectSingleNode("passive");
            if (passiveNode != null)
            {
                XmlNodeList passiveNodeList = passiveNode.SelectNodes("skill");
                XmlNode passiveItemNode = null;
                for (int i = 0; i < passiveNodeList.Count; ++i)
                {
                    passiveItemNode = passiveNodeList[i];

                    if (passiveItemNode != null)
                    {
                        XmlNode nameAttribute = passiveItemNode.Attributes.GetNamedItem("name");
                        if (nameAttribute != null)
                        {
                            string name = nameAttribute.Value;
                            HeroSkill.Data data = Singleton<DataManager>.Instance.GetHeroSkill(name);
                            if (data != null && !data._active)
                            {
                                Passive passive = null;
                                if (_passiveDic.ContainsKey(name))
                                { passive = _passiveDic[name]; }
                                else
                                {
                                    passive = new Passive();
                                    _passiveDic.Add(name, passive);
                                }

                                passive.Initialize(data);
                                passive.Load(passiveItemNode);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Both containers are always written, empty or not; each skill becomes a "skill" element
        /// named by its table key.
        /// </summary>
        public void Save(XmlDocument xmlDocument, XmlElement parentElement)
        {
            XmlElement activeElement = xmlDocument.CreateElement("active");
            parentElement.AppendChild(activeElement);

            foreach (KeyValuePair<string, Active> activeItem in _activeDic)
            {
                if (activeItem.Value != null)
                {
                    XmlElement skillElement
                        = xmlDocument.CreateElement("skill");
                    skillElement.SetAttribute("name", activeItem.Key);
                    activeItem.Value.Save(xmlDocument, skillElement);

                    activeElement.AppendChild(skillElement);
                }
            }

            XmlElement passiveElement = xmlDocument.CreateElement("passive");
            parentElement.AppendChild(passiveElement);

            foreach (KeyValuePair<string, Passive> passiveItem in _passiveDic)
            {
                if (passiveItem.Value != null)
                {
                    XmlElement skillElement
                        = xmlDocument.CreateElement("skill");
                    skillElement.SetAttribute("name", passiveItem.Key);
                    passiveItem.Value.Save(xmlDocument, skillElement);

                    passiveElement.AppendChild(skillElement);
                }
            }
        }

        /// <summary>
        /// Unknown names give 0.
        /// </summary>
        public BigInteger GetLevel(string skillName)
        {
            BigInteger level = 0;

            if (_activeDic.ContainsKey(skillName))
            { level = _activeDic[skillName].GetLevel(); }
            else if(_passiveDic.ContainsKey(skillName))
            { level = _passiveDic[skillName].GetLevel(); }

            return level;
        }
        public BigInteger GetCost(string skillName)
        {
            BigInteger cost = 0;

            if (_activeDic.ContainsKey(skillName))
            { cost = _activeDic[skillName].GetCost(); }
            else if (_passiveDic.ContainsKey(skillName))
            { cost = _passiveDic[skillName].GetCost(); }

            return cost;
        }

        /// <summary>
        /// Easy level-ups exist only for active skills; passive names give 0, and EasyLevelUp
        /// ignores them.
        /// </summary>
        public BigInteger GetEasyLevel(string skillName)
        {
            if (_activeDic.ContainsKey(skillName))
            { return _activeDic[skillName].GetEasyLevel(); }

            return 0;
        }
        public BigInteger GetEasyCost(string skillName)
        {
            if (_activeDic.ContainsKey(skillName))
            { return _activeDic[skillName].GetEasyCost(); }

            return 0;
        }

        public void EasyLevelUp(string skillName)
        {
            if (_activeDic.ContainsKey(skillName))
            { _activeDic[skillName].EasyLevelUp(); }
        }
        public void LevelUp(string skillName)
        {
            if (_activeDic.ContainsKey(skillName))
            { _activeDic[skillName].LevelUp(); }
            else if(_passiveDic.ContainsKey(skillName))
            { _passiveDic[skillName].LevelUp(); }
        }

        /// <summary>
        /// -1 means no saved cool time; passive and unknown names also give -1.
        /// </summary>
        public BigInteger GetSaveCoolTime(string skillName)
        {
            if(_activeDic.ContainsKey(skillName))
            { return _activeDic[skillName].GetSaveCoolTime(); }

            return -1;
        }

        /// <summary>
        /// Only the active table is rebuilt from data; passive entries keep their levels and costs.
        /// </summary>
        public void Reborn()
        {
            _activeDic.Clear();

            List<HeroSkill.Data> heroSkillList = Singleton<DataManager>.Instance.GetHeroSkillList();
            HeroSkill.Data data = null;
            GameData.Skill.Data? skillData = null;
            for (int i = 0; i < heroSkillList.Count; ++i)
            {
                data = heroSkillList[i];
                if (data != null)
                {
                    skillData = data._skillData;
                    if (skillData != null)
                    {
                        string name = skillData.Value._name;
                        if (data._active)
                        {
                            Active active = new Active();
                            active.Initialize(data);

                            _activeDic.Add(name, active);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Names come out in the table's enumeration order; null values are skipped.
        /// </summary>
        public string[] GetActiveNameArray()
        {
            List<string> nameList = new List<string>();

            foreach (KeyValuePair<string, Active> item in _activeDic)
            {
                if(item.Value != null)
                { nameList.Add(item.Key); }
            }

            return nameList.ToArray();
        }
        public string[] GetPassiveNameArray()
        {
            List<string> nameList = new List<string>();

            foreach (KeyValuePair<string, Passive> item in _passiveDic)
            {
                if (item.Value != null)
                { nameList.Add(item.Key); }
            }

            return nameList.ToArray();
        }
        
        /// <summary>
        /// Level and cost for one active skill. The cost is kept in thousandths and grows by a
        /// fixed multiplier each level; the first level's price depends on the skill's unlock level
        /// instead of the stored cost.
        /// </summary>
        private class Active
        {
            private const int _defaultLevel = 0;
            /// <summary>
            /// Initial stored cost and the per-step growth base used by GetDefaultIncraseCost and
            /// FirstLevelUpCost.
            /// </summary>
            private const int _defaultCost = 1072;

            private const int _increaseEasyLevel = 10;

            private const int _increaseLevel = 1;

            private const int _increaseCostTime = 100;
            private const int _increaseCostA = 5000;
            private const int _devideCost = 1000;

            private GameData.HeroSkill.Data _data;
            private BigInteger _level = _defaultLevel;
            private BigInteger _cost = 0;
            /// <summary>
            /// Unlock level copied from the skill data; FirstLevelUpCost grows with it.
            /// </summary>
            BigInteger _openLevel = 0;
            /// <summary>
            /// Multiplier in thousandths that LevelUpCost applies each level, computed once per
            /// Initialize.
            /// </summary>
            private BigInteger _defaultIncraseCost = 0;
            private BigInteger _easyCost = 0;

            /// <summary>
            /// Cool time read from a save, -1 when none was stored.
            /// </summary>
            private BigInteger _saveCoolTime = -1;

            public Active()
            {

            }
            /// <summary>
            /// Resets level and cost and recomputes the multiplier, then takes the skill data.
            /// </summary>
            public void Initialize(GameData.HeroSkill.Data data)
            {
                _level = _defaultLevel;
                _cost = _defaultCost;
                // Must be computed before ResetEasyCost, because LevelUpCost multiplies by it;
                // with the field still 0 every cached step after the first would be 0.
                _defaultIncraseCost = GetDefaultIncraseCost();

                ResetEasyCost();

                _data = data;
                _openLevel = _data._unlockLevel;
            }
            /// <summary>
            /// Missing attributes keep their current values. The easy cost is rebuilt from the
            /// loaded cost because it is not saved.
            /// </summary>
            public void Load(XmlNode parentNode)
            {
                XmlNode levelAttribute = parentNode.Attributes.GetNamedItem("level");

                if (levelAttribute != null)
                { _level = BigInteger.Parse(levelAttribute.Value); }

                XmlNode costAttribute = parentNode.Attributes.GetNamedItem("cost");

                if (costAttribute != null)
                { _cost = BigInteger.Parse(costAttribute.Value); }
                
                ResetEasyCost();

                _saveCoolTime = -1;
                XmlNode coolTimeAttribute = parentNode.Attributes.GetNamedItem("cool_time");
                if(coolTimeAttribute != null)
                {
                    _saveCoolTime = BigInteger.Parse(coolTimeAttribute.Value);
                    // The value from AccountManager.GetSaveTimeGap is added onto the saved cool
                    // time at load.
                    _saveCoolTime += Singleton<AccountManager>.Instance.GetSaveTimeGap();
                }
            }
            /// <summary>
            /// Writes "cool_time" only when the player has this skill mounted: the remaining time
            /// while Delaying, 0 while Running, and nothing in any other state or when the player
            /// or data is missing.
            /// </summary>
            public void Save(XmlDocument xmlDocument, XmlElement parentElement)
            {
                parentElement.SetAttribute("level", _level.ToString());
                parentElement.SetAttribute("cost", _cost.ToString());

                GameData.Skill.Data? skillData;
                Player.MountActiveSkill activeSkill;

                if (_data != null)
                {
                    skillData = _data._skillData;
                    if (skillData.HasValue)
                    {
                        Player player = Singleton<ObjectManager>.Instance.GetPlayerScript();
                        if(player != null)
                        {
                            activeSkill = player.FindMountActiveSkill(_data._skillData.Value._name);
                            if (activeSkill != null)
                            {
                                if(activeSkill.GetCurrentState()
                                    == Player.MountActiveSkill.State.Delaying)
                                {
                                    BigInteger currentSaveTime
                                        = activeSkill.GetCurrentSaveTime();

                                    parentElement.SetAttribute("cool_time"
                                        , currentSaveTime.ToString());
                                }
                                else if(activeSkill.GetCurrentState()
                                    == Player.MountActiveSkill.State.Running)
                                {
                                    parentElement.SetAttribute("cool_time"
                                        , 0.ToString());
                                }
                            }
                        }
                    }
                }

                
            }

            public BigInteger GetSaveCoolTime()
            { return _saveCoolTime; }
            private void SetLevel(BigInteger level)
            { this._level = level; }
            private void SetCost(BigInteger cost)
            { this._cost = cost; }
            private GameData.HeroSkill.Data GetData()
            { return _data; }
            public BigInteger GetLevel()
            { return this._level; }
            
            /// <summary>
            /// Cost after a given number of level steps, in display units: it starts from the
            /// first-level price at level 0, otherwise from the stored cost, and applies
            /// LevelUpCost that many times.
            /// </summary>
            private BigInteger GetCost(int time)
            {
                BigInteger cost = GetCostForCalc();

                if(GetLevel() == 0)
                { cost = FirstLevelUpCost(); }

                for (int i = 0; i < time; ++i)
                { cost = LevelUpCost(cost); }

                cost /= _devideCost;

                return cost;
            }
            /// <summary>
            /// At level 0 the price comes from FirstLevelUpCost rather than the stored cost, so it
            /// depends on the unlock level.
            /// </summary>
            public BigInteger GetCost()
            {
                BigInteger level = GetLevel();
                if(level == 0)
                { return FirstLevelUpCost() / _devideCost; }

                BigInteger cost = _cost / _devideCost;
                return cost;
            }

            /// <summary>
            /// Caps easy level-ups so the level does not pass 1000. At level 995 this returns 5; at
            /// 990 it returns 10, since 1000 is not above the cap; at 1000 it returns 0.
            /// </summary>
            public BigInteger GetEasyLevel()
            {
                BigInteger nextLevel
                    = GetLevel() + _increaseEasyLevel;
                if (nextLevel > 1000)
                { nextLevel = 1000 - GetLevel(); }
                else
                { nextLevel = _increaseEasyLevel; }

                return nextLevel;
            }

            /// <summary>
            /// Sums GetEasyLevel successive costs from the stored cost, each rounded down to whole
            /// units, without changing the skill.
            /// </summary>
            private void ResetEasyCost()
            {
                BigInteger cost = GetCostForCalc();

                _easyCost = 0;

                for (int i = 0; i < GetEasyLevel(); ++i)
                {
                    _easyCost += cost / _devideCost * _devideCost;
                    cost = LevelUpCost(cost);
                }
            }

            public BigInteger GetEasyCost()
            { return _easyCost / _devideCost; }

            /// <summary>
            /// With a count of 0 at level 1000, LevelUp leaves level and cost as they are and only
            /// calls ResetSkill.
            /// </summary>
            public void EasyLevelUp()
            { LevelUp((int)GetEasyLevel()); }

            /// <summary>
            /// Raises the level by time in one step, then applies LevelUpCost time times and stores
            /// each result. From level 0 with time 10: the level becomes 10, which equals
            /// NextLevel(9), so the steps start from FirstLevelUpCost.
            /// </summary>
            private void LevelUp(int time)
            {
                BigInteger level = GetLevel();
                SetLevel(NextLevel(
                    level + (time - 1)));
                level = GetLevel();

                BigInteger cost = 0;
                // True only when the level before this call was 0, because the new level then
                // equals time.
                if(level == NextLevel(0 + (time - 1)))
                { cost = FirstLevelUpCost(); }
                else
                { cost = GetCostForCalc(); }

                for (int i = 0; i < time; ++i)
                {
                    cost = LevelUpCost(cost);
                    SetCost(cost);
                }

                ResetEasyCost();

                Player player = Singleton<ObjectManager>.Instance.GetPlayerScript();
                // The player is told the new level so it can rebuild the mounted skill; a null
                // player here would throw.
                player.ResetSkill(GetData(), GetLevel());
            }
            private BigInteger GetCostForCalc()
            { return this._cost; }
            public void LevelUp()
            { LevelUp(_increaseLevel); }
            /// <summary>
            /// Resets level and cost only; the easy cost and data keep their old values.
            /// </summary>
            public void Reborn()
            {
                _level = _defaultLevel;
                _cost = _defaultCost;
            }

            private BigInteger NextLevel(BigInteger level)
            {
                BigInteger nextLevel = level + _increaseLevel;

                return nextLevel;
            }

            /// <summary>
            /// Works out 5000 × 1.072 to the power of the unlock level in thousandths, by building
            /// the numerator and the divisor separately and dividing once at the end so
            /// intermediate steps do not truncate. An unlock level of 0 gives 5000; 1 gives 1000 ×
            /// 1072 × 5000 / 1,000,000 = 5360.
            /// </summary>
            private BigInteger FirstLevelUpCost()
            {
                BigInteger cost = 1000;
                BigInteger devideCost = 1;

                for(int i = 0; i < _openLevel; ++i)
                {
                    cost *= _defaultCost;
                    devideCost *= _devideCost;
                }

                cost *= _increaseCostA;
                devideCost *= _devideCost;

                cost /= devideCost;
                return cost;
            }

            /// <summary>
            /// Works out 1000 × 1.072 to the 100th power, truncated once at the end, by multiplying
            /// by 1072 and by the outer class's _increaseCostB of 1000 a hundred times each.
            /// </summary>
            private BigInteger GetDefaultIncraseCost()
            {
                BigInteger incraseCost = 1000;
                BigInteger devideCost = 1;

                for (int i = 0; i < _increaseCostTime; ++i)
                {
                    incraseCost *= _defaultCost;
                    devideCost *= _increaseCostB;
                }

                incraseCost /= devideCost;

                return incraseCost;
            }

            /// <summary>
            /// Multiplies by the precomputed multiplier and divides by 1000, so each level scales
            /// the cost by 1.072 to the 100th power.
            /// </summary>
            private BigInteger LevelUpCost(BigInteger cost)
            {
                BigInteger nextCost = cost;
                nextCost *= _defaultIncraseCost;
                nextCost /= _devideCost;

                return nextCost;
            }

        }
        /// <summary>
        /// Level and cost for one passive skill. The cost is stored in whole units, and its growth
        /// multiplier of 1 keeps it at 50 on every level-up.
        /// </summary>
        private class Passive
        {

            private const int _defaultLevel = 0;
            /// <summary>
            /// With _increaseCost at 1, LevelUpCost and GetCost(int) return the cost unchanged.
            /// </summary>
            private const int _defaultCost = 50;

            private const int _increaseLevel = 1;
            private const int _increaseCost = 1;

            private BigInteger _level;
            private BigInteger _cost;
            private GameData.HeroSkill.Data _data;

            public Passive()
            {

            }


            public void Initialize(GameData.HeroSkill.Data data)
            {
                _level = _defaultLevel;
                _cost = _defaultCost;
                _data = data;
            }
            public void Load(XmlNode parentNode)
            {
                XmlNode levelAttribute = parentNode.Attributes.GetNamedItem("level");

                if (levelAttribute != null)
                { _level = BigInteger.Parse(levelAttribute.Value); }

                XmlNode costAttribute = parentNode.Attributes.GetNamedItem("cost");

                if (costAttribute != null)
                { _cost = BigInteger.Parse(costAttribute.Value); }
            }
            public void Save(XmlDocument xmlDocument, XmlElement parentElement)
            {
                parentElement.SetAttribute("level", _level.ToString());
                parentElement.SetAttribute("cost", _cost.ToString());
            }

            private GameData.HeroSkill.Data GetData()
            { return _data; }
            public BigInteger GetLevel()
            { return this._level; }
            public BigInteger GetCost()
            { return this._cost; }

            private void SetLevel(BigInteger level)
            { this._level = level; }
            private void SetCost(BigInteger cost)
            { this._cost = cost; }
            /// <summary>
            /// Multiplies the cost by _increaseCost once per step, which leaves it unchanged at a
            /// multiplier of 1.
            /// </summary>
            private BigInteger GetCost(int time)
            {
                BigInteger cost = _cost;

                for (int i = 0; i < time; ++i)
                { cost *= _increaseCost; }

                return cost;
            }
            /// <summary>
            /// Raises the level by time; each loop pass recomputes from the same starting cost.
            /// </summary>
            private void LevelUp(int time)
            {
                BigInteger level = GetLevel();
                SetLevel(NextLevel(level + (time - 1)));

                BigInteger cost = GetCost();

                for (int i = 0; i < time; ++i)
                {
                    SetCost(LevelUpCost(cost));
                }

                Player player = Singleton<ObjectManager>.Instance.GetPlayerScript();
                player.ResetSkill(GetData(), GetLevel());
            }

            /// <summary>
            /// Raises the level by one, then tells the player the new level; the cost is unchanged
            /// because the multiplier is 1.
            /// </summary>
            public void LevelUp()
            {
                BigInteger level = GetLevel();
                SetLevel(NextLevel(level));

                BigInteger cost = GetCost();
                SetCost(LevelUpCost(cost));

                Player player = Singleton<ObjectManager>.Instance.GetPlayerScript();
                player.ResetSkill(GetData(), GetLevel());
            }

            private BigInteger NextLevel(BigInteger level)
            {
                BigInteger nextLevel = level + _increaseLevel;

                return nextLevel;
            }

            private BigInteger LevelUpCost(BigInteger cost)
            {
                BigInteger nextCost = cost * _increaseCost;

                return nextCost;
            }
        }
    }

    /// <summary>
    /// Tracks the equipped part for each part type and, per type, names that the auto-equip check
    /// must skip. Check looks for the highest wearable part of each type and equips it unless it is
    /// already mounted or on the skip list.
    /// </summary>
    public class Parts
    {
        /// <summary>
        /// One mounted part name per type.
        /// </summary>
        private Dictionary<GameData.Parts.Type, string> _mountDic
            = new Dictionary<GameData.Parts.Type, string>();
        /// <summary>
        /// Per type, names excluded from auto-equip: after a mount it holds the parts with a lower
        /// type index than the mounted one.
        /// </summary>
        private Dictionary<GameData.Parts.Type, List<string>> _unmountList
            = new Dictionary<GameData.Parts.Type, List<string>>();
        public Parts()
        {

        }

        public void Initialize()
        {
            _mountDic.Clear();
            _unmountList.Clear();
        }
        /// <summary>
        /// Clears both tables, then mounts each saved entry without telling the player. The name
        /// and type variables persist across nodes, so a node missing an attribute reuses the
        /// previous node's value.
        /// </summary>
        public void Load(XmlNode parentNode)
        {
            Initialize();

            XmlNode mountNode = parentNode.SelectSingleNode("parts");
            if (mountNode != null)
            {
                XmlNodeList mountNodeList = mountNode.SelectNodes("mount");
                XmlNode mountItemNode = null;
                XmlNode nameNode = null;
                XmlNode typeNode = null;
                GameData.Parts.Type type = GameData.Parts.Type.Null;
                string name = string.Empty;
                for (int i = 0; i < mountNodeList.Count; ++i)
                {
                    mountItemNode = mountNodeList[i];

                    if (mountItemNode != null)
                    {
                        nameNode = mountItemNode.Attributes.GetNamedItem("name");
                        if(nameNode != null)
                        { name = nameNode.Value; }

                        typeNode = mountItemNode.Attributes.GetNamedItem("type");
                        if(typeNode != null)
                        { type = (GameData.Parts.Type)System.Convert.ToInt32(typeNode.Value); }

                        Mount(type, name, false);
                    }
                }
            }
        }
        /// <summary>
        /// Writes the type as its integer value so Load can convert it back.
        /// </summary>
        public void Save(XmlDocument xmlDocument, XmlElement parentElement)
        {
            XmlElement mountElement = xmlDocument.CreateElement("parts");
            parentElement.AppendChild(mountElement);

            Dictionary<GameData.Parts.Type, string>.Enumerator dictionaryEnumerator = _mountDic.GetEnumerator();
            while(dictionaryEnumerator.MoveNext())
            {
                XmlElement itemElement = xmlDocument.CreateElement("mount");
                itemElement.SetAttribute("type", System.Convert.ToString((int)dictionaryEnumerator.Current.Key));
                itemElement.SetAttribute("name", dictionaryEnumerator.Current.Value);

                mountElement.AppendChild(itemElement);
            }
        }

        /// <summary>
        /// Replaces the skip list for the mounted part's type with every part of that type whose
        /// _typeIndex is below it. A name unknown to DataManager leaves the lists unchanged.
        /// </summary>
        private void ResetUnmountList(string mountName)
        {
            GameData.Parts.Data mountData = Singleton<DataManager>.Instance.GetParts(mountName);
            if (mountData != null)
            {
                GameData.Parts.Data[] dataList = Singleton<DataManager>.Instance.GetPartsList(mountData._type);
                GameData.Parts.Data data = null;
                
                if(_unmountList.ContainsKey(mountData._type))
                { _unmountList[mountData._type].Clear(); }
                else
                { _unmountList.Add(mountData._type, new List<string>()); }

                for (int i = 0; i < dataList.Length; ++i)
                {
                    data = dataList[i];
                    if(data != null)
                    {
                        if(data._typeIndex < mountData._typeIndex)
                        { _unmountList[mountData._type].Add(data._name); }
                    }
                }
            }
        }

        /// <summary>
        /// The mount flag decides whether the player object equips the part as well; Load passes
        /// false. The part previously in the slot is added to the skip list, then the list is
        /// rebuilt from the new part.
        /// </summary>
        public void Mount(GameData.Parts.Type type, string name, bool mount)
        {
            if (mount)
            {
                Player player = Singleton<ObjectManager>.Instance.GetPlayerScript();
                if (player != null)
                { player.MountParts(name); }
            }

            if (_mountDic.ContainsKey(type))
            {
                // An empty name in the slot is not added to the skip list.
                if (_mountDic[type].Length > 0)
                {
					if(_unmountList.ContainsKey(type))
                    { _unmountList[type].Add(_mountDic[type]); }
                    else
                    {
                        _unmountList.Add(type, new List<string>());
                        _unmountList[type].Add(_mountDic[type]);
                    }
                }

                _mountDic[type] = name;
            }
            else
            { _mountDic.Add(type, name); }

            // When the part is found in data, this rebuilds that type's list and drops the
            // previous part's name added just above.
            ResetUnmountList(name);
        }
        public string GetMountName(GameData.Parts.Type type)
        {
            string partsName = string.Empty;

            if (_mountDic.ContainsKey(type))
            { partsName = _mountDic[type]; }

            return partsName;
        }
        public bool CheckMounted(GameData.Parts.Type type, string name)
        {
            if (_mountDic.ContainsKey(type) && _mountDic[type].Equals(name))
            { return true; }

            return false;
        }
        /// <summary>
        /// Collects the hero, stage, minion and afforest progress values once, then tests every
        /// part of the type against them.
        /// </summary>
        private void CheckWearable(GameData.Parts.Type type)
        {
            BigInteger maxHeroLevel = Singleton<HeroManager>.Instance.GetMaxLevel();
            BigInteger heroRebornCount = Singleton<HeroManager>.Instance.GetRebornCount();

            BigInteger bossKillCount = Singleton<StageManager>.Instance.GetBossKillCount();

            BigInteger maxMinionLevel = Singleton<MinionManager>.Instance.GetMaxLevel();
            BigInteger minionRebornCount = Singleton<MinionManager>.Instance.GetRebornCount();

            BigInteger tabCount = Singleton<AfforestManager>.Instance.GetTabCount();

            GameData.Parts.Data[] partsArray = Singleton<DataManager>.Instance.GetPartsList(type);
            GameData.Parts.Data item = null;
            GameData.Parts.Data mountParts = null;

            // Later entries overwrite earlier ones, so the last wearable part in the data order
            // wins.
            for (int i = 0; i < partsArray.Length; ++i)
            {
                item = partsArray[i];
                if (item != null && item.Wearable(maxHeroLevel
                    , heroRebornCount
                    , bossKillCount
                    , maxMinionLevel, minionRebornCount
                    , tabCount))
                {
                    mountParts = item;
                }
            }

            // Skipping skip-list names stops the check from equipping a lower part, or reequipping
            // the replaced one, over the current one.
            if (mountParts != null
                && !CheckMounted(mountParts._type, mountParts._name)
                && !CheckUnmounted(type, mountParts._name))
            {
                Singleton<SoundManager>.Instance.Play("levelup");
                Mount(type, mountParts._name, true);
            }
        }

        /// <summary>
        /// Returns at once while GameManager.LEAK is set; otherwise it runs the check for each of
        /// the four part types.
        /// </summary>
        public void Check()
        {
            if(GameManager.LEAK)
            { return; }

            CheckWearable(GameData.Parts.Type.Weapon);
            CheckWearable(GameData.Parts.Type.Head);
            CheckWearable(GameData.Parts.Type.Hand);
            CheckWearable(GameData.Parts.Type.Amulet);
        }


        /// <summary>
        /// Creates the type's list on first use.
        /// </summary>
        private void AddUnmount(GameData.Parts.Type type, string name)
        {
            if (_unmountList.ContainsKey(type))
            { _unmountList[type].Add(name); }
            else
            {
                _unmountList.Add(type, new List<string>());
                _unmountList[type].Add(name);
            }
        }
        /// <summary>
        /// Linear search of the type's skip list; an unknown type gives false.
        /// </summary>
        public bool CheckUnmounted(GameData.Parts.Type type, string name)
        {
            if(_unmountList.ContainsKey(type))
            {
                for (int i = 0; i < _unmountList[type].Count; ++i)
                {
                    if (_unmountList[type][i].Equals(name))
                    { return true; }
                }
            }

            return false;
        }

    }

    /// <summary>
    /// List of owned artifacts, each with its own level. Prices follow triangular numbers: the next
    /// purchase, a sale and the refund for a removed artifact all depend on how many are owned.
    /// </summary>
    public class Artifact
    {

        private const int _defaultLevel = 1;

        private const int _defaultBuyPrice = 1;
        private const int _defaultSellPrice = 20;
        private const int _increaseSellPrice = 5;

        private List<HeroManager.Artifact.Mount> _mountList = new List<Mount>();

        public Artifact()
        {

        }

        public void Initialize()
        {
            _mountList.Clear();
        }

        /// <summary>
        /// Clears the list, then adds each saved item. AddMount ignores a repeated name, so a later
        /// duplicate entry overwrites the level of the first one.
        /// </summary>
        public void Load(XmlNode parentNode)
        {
            Initialize();

            XmlNode artifactNode = parentNode.SelectSingleNode("artifact");
            if (artifactNode != null)
            {
                XmlNode mountNode = artifactNode.SelectSingleNode("mount");
                if (mountNode != null)
                {
                    XmlNodeList itemNodeList = mountNode.SelectNodes("item");
                    XmlNode itemNode = null;
                    for (int i = 0; i < itemNodeList.Count; ++i)
                    {
                        itemNode = itemNodeList[i];

                        if (itemNode != null)
                        {
                            XmlNode nameAttribute = itemNode.Attributes.GetNamedItem("name");
                            if (nameAttribute != null)
                            {
                                string name = nameAttribute.Value;
                                AddMount(name);
                                GetMount(name).Load(itemNode);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Entries are written in list order under artifact/mount, each with its name and level.
        /// </summary>
        public void Save(XmlDocument xmlDocument, XmlElement parentElement)
        {
            XmlElement artifactElement = xmlDocument.CreateElement("artifact");
            parentElement.AppendChild(artifactElement);

            XmlElement mountElement = xmlDocument.CreateElement("mount");
            artifactElement.AppendChild(mountElement);

            Mount mountItem = null;
            for (int i = 0; i < _mountList.Count; ++i)
            {
                mountItem = _mountList[i];
                if (mountItem != null)
                {
                    XmlElement itemElement = xmlDocument.CreateElement("item");
                    itemElement.SetAttribute("name"
                        , mountItem.GetName());
                    mountItem.Save(xmlDocument, itemElement);

                    mountElement.AppendChild(itemElement);
                }
            }
        }

        /// <summary>
        /// Price of the next artifact, the triangular number of the new count: with 2 owned, count
        /// 3 gives 1 + 2 + 3 = 6.
        /// </summary>
        public BigInteger GetBuyPrice()
        {
            int count = _mountList.Count + 1;
            BigInteger buyPrice = GetBuyPrice(count);
            return buyPrice;
        }

        /// <summary>
        /// 20 for up to 2 owned, then 5 more per artifact after that: 4 owned gives 20 + 5 + 5 =
        /// 30.
        /// </summary>
        public BigInteger GetSellPrice()
        {
            BigInteger sellPrice = _defaultSellPrice;

            for (int i = 2; i < _mountList.Count; ++i)
            {
                sellPrice += _increaseSellPrice;
            }

            return sellPrice;
        }

        public BigInteger GetLevel(string name)
        {
            for(int i = 0;i < _mountList.Count; ++i)
            {
                if(_mountList[i] != null
                    && _mountList[i].GetName().Equals(name))
                { return _mountList[i].GetLevel(); }
            }

            return 0;
        }

        /// <summary>
        /// Only artifacts at level 1 or above are listed.
        /// </summary>
        public string[] GetMountNameArray()
        {
            List<string> nameList = new List<string>();

            for (int i = 0; i < _mountList.Count; ++i)
            {
                if (_mountList[i].GetLevel() >= 1)
                {
                    nameList.Add(_mountList[i].GetName());
                }
            }

            return nameList.ToArray();
        }

        public bool IsMounted(string name)
        {
            if (GetMount(name) != null)
            { return true; }

            return false;
        }

        public Mount GetMount(string name)
        {
            for (int i = 0; i < _mountList.Count; ++i)
            {
                if (_mountList[i] != null
                    && _mountList[i].GetName().Equals(name))
                { return _mountList[i]; }
            }

            return null;
        }

        /// <summary>
        /// Adds the buy price of the most recent purchase (the current count) to everything spent
        /// upgrading the named artifact. With 3 owned and a level-3 artifact: 6 + 7 = 13.
        /// </summary>
        public BigInteger GetReturnPoint(string name)
        {
            BigInteger returnPoint = GetBuyPrice(_mountList.Count);

            Mount mount = GetMount(name);
            if (mount != null)
            { returnPoint += mount.GetSumPoint(); }

            return returnPoint;
        }

        /// <summary>
        /// Returns 1 + 2 + … + count; a count below 2 gives 1.
        /// </summary>
        private BigInteger GetBuyPrice(int count)
        {
            BigInteger buyPrice = _defaultBuyPrice;

            for (int i = 2; i <= count; ++i)
            {
                buyPrice += i;
            }

            return buyPrice;
        }

        /// <summary>
        /// Does nothing when the name is already owned; otherwise the new artifact starts at level
        /// 1.
        /// </summary>
        public void AddMount(string name)
        {
            for(int i = 0; i < _mountList.Count; ++i)
            {
                if (_mountList[i] != null
                    && _mountList[i].GetName().Equals(name))
                { return; }
            }

            Mount mount = new Mount();
            mount.Initialize(name);
            _mountList.Add(mount);
        }
        /// <summary>
        /// Removes only the first entry with this name.
        /// </summary>
        public void RemoveMount(string name)
        {
            for(int i = 0; i < _mountList.Count; ++i)
            {
                if (_mountList[i] != null
                    && _mountList[i].GetName().Equals(name))
                {
                    _mountList.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Full when the owned count reaches the number of artifacts in DataManager's array.
        /// </summary>
        public bool IsFull()
        {
            int mountCount = _mountList.Count;
            int max = Singleton<DataManager>.Instance.GetArtifactArray().Length;

            if (mountCount >= max)
            { return true; }

            return false;
        }

        public int GetCount()
        { return _mountList.Count; }

        /// <summary>
        /// One owned artifact: a name and a level starting at 1 that Upgrade raises by one.
        /// </summary>
        public class Mount
        {
            private const int _defaultLevel = 1;
            private const int _defaultUpgradeValue = 1;
            private const int _increaseLevel = 1;

            private string _name = string.Empty;
            private BigInteger _level = _defaultLevel;

            public Mount()
            {

            }

            public void Initialize(string name)
            {
                _name = name;
                _level = _defaultLevel;
            }
            public void Load(XmlNode parentNode)
            {
                XmlNode levelAttribute = parentNode.Attributes.GetNamedItem("level");

                if (levelAttribute != null)
                { _level = BigInteger.Parse(levelAttribute.Value); }
            }

            public void Save(XmlDocument xmlDocument, XmlElement parentElement)
            {
                parentElement.SetAttribute("level", _level.ToString());
            }

            public BigInteger GetUpgradePrice()
            {
                return GetUpgradePrice(_level);
            }
            /// <summary>
            /// Total paid to reach the current level from 1, summing prices for levels 1 up to
            /// level minus 1. At level 3: 2 + 5 = 7.
            /// </summary>
            public BigInteger GetSumPoint()
            {
                BigInteger point = 0;

                for (BigInteger i = 1; i < _level; ++i)
                {
                    point += GetUpgradePrice(i);
                }

                return point;
            }

            /// <summary>
            /// Level plus the triangular number of level: level 1 costs 1 + 1 = 2, level 2 costs 2
            /// + 3 = 5, level 3 costs 3 + 6 = 9.
            /// </summary>
            private BigInteger GetUpgradePrice(BigInteger level)
            {
                BigInteger upgradePrice = 0;

                upgradePrice += level;

                BigInteger bonusValue = 1;

                for (BigInteger i = 2; i <= level; ++i)
                {
                    bonusValue += i;
                }

                upgradePrice += bonusValue;

                return upgradePrice;
            }


            public BigInteger GetLevel()
            { return this._level; }
            public string GetName()
            { return _name; }

            /// <summary>
            /// Raises the level by one without any price check; callers handle payment.
            /// </summary>
            public void Upgrade()
            {
                BigInteger level = _level;
                _level = NextLevel(level);
            }

            private BigInteger NextLevel(BigInteger level)
            {
                BigInteger nextLevel = level + _increaseLevel;

                return nextLevel;
            }
        }

    }
}
