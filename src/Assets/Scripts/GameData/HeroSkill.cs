/*
 * Describes a hero skill's timing: whether it is active, whether its duration is a timer or a
 * count, a base duration that grows by a fixed step per level, a cooldown and unlock levels.
 * GetSkillTime works out a duration for a level from these fields, and ToTimeType reads the
 * duration kind from text.
 */
using System.Numerics;

namespace GameData
{
    public class HeroSkill
    {
        public enum TimeType
        {
            Null = 0,
            Timer,
            Count,
        }

        public class Data
        {
            public Skill.Data? _skillData;
            public bool _active;
            public TimeType _timeType;
            public BigInteger _activeTime;
            public BigInteger _increaseActiveTime;
            public int _coolTime;
            public int _unlockLevel;
            public int _nextLevel;
            public Attribute.Data? _attribute;

            public Data()
            {
                _skillData = null;
                _active = false;
                _activeTime = 0;
                _timeType = TimeType.Null;
                _increaseActiveTime = 0;
                _coolTime = 0;
                _unlockLevel = 0;
                _nextLevel = 0;
                _attribute = null;
            }

            /// <summary>
            /// Returns 0 whenever _active is false, whatever the level. Otherwise the result rises
            /// linearly with level: with _activeTime 10 and _increaseActiveTime 2, level 1 gives 10
            /// and level 3 gives 10 + 2 * 2 = 14. Level 0 or below gives less than _activeTime and
            /// can go negative.
            /// </summary>
            public BigInteger GetSkillTime(BigInteger level)
            {
                if(_active == false)
                {
                    return 0;
                }

                BigInteger ret = _activeTime + (level - 1) * _increaseActiveTime;
                return ret;
            }
        }

        public static class Convert
        {
            /// <summary>
            /// "timer" and "count" match exactly and case-sensitively; anything else gives Null,
            /// and a null name throws.
            /// </summary>
            public static TimeType ToTimeType(string name)
            {
                if(name.Equals("timer"))
                {
                    return TimeType.Timer;
                }
                else if (name.Equals("count"))
                {
                    return TimeType.Count;
                }

                return TimeType.Null;
            }
        }
    }
}
