/*
 * Models a unit slot as a list of evolution stages. Each Detail holds its id, the level where it
 * starts, the unit's name and its skill levels. Data's lookups take the slot's current level and
 * pick stages from _detailList by comparing it with each stage's _level; none of them assume the
 * list is sorted. GetCost gives the price for a level from a fixed growth formula.
 */
using System.Collections.Generic;
using System.Numerics;

namespace GameData
{
    public class UnitSlot
    {
        public class Data
        {
            public class Detail
            {
                public class Skill
                {
                    public string _name;
                    public BigInteger _level;

                    public Skill()
                    {
                        _name = string.Empty;
                        _level = 0;
                    }
                }

                public int _id;
                public BigInteger _level;
                public string _unitName;
                public List<Skill> _skillList = new List<Skill>();

                public Detail()
                {
                    _id = 0;
                    _level = 0;
                    _unitName  = string.Empty;
                    _skillList.Clear();
                }
            }

            public int _id;
            public List<Detail> _detailList = new List<Detail>();

            public Data()
            {
                _id = 0;
                _detailList.Clear();
            }

            /// <summary>
            /// True only when some stage starts at exactly this level, which marks the levels where
            /// an evolution happens. An empty list gives false.
            /// </summary>
            public bool CheckEvolutionLevel(BigInteger level)
            {
                foreach(Detail detail in _detailList)
                {
                    if(detail._level == level)
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Returns the largest _id among the stages whose _level is at or below level, or 0 if
            /// none qualify. Stages (id 1, level 0), (id 2, level 10) and (id 3, level 25) with
            /// level 12 give 2. It picks by id, not by stage level, so it agrees with GetDetail
            /// only when ids rise with levels.
            /// </summary>
            public int GetCurrentDeatilIndex(BigInteger level)
            {
                int id = 0;
                foreach(var detail in _detailList)
                {
                    if(detail._level <= level && id <= detail._id)
                    {
                        id = detail._id;
                    }
                }

                return id;
            }

            /// <summary>
            /// Returns the stage with the highest _level not above level. It returns null for an
            /// empty list or when every stage starts higher. maxLevel starts at -1 so a stage at
            /// level 0 can still be chosen. When two stages share a level, the first in the list
            /// wins because the test is strict.
            /// </summary>
            public Detail GetDetail(BigInteger level)
            {
                Detail ret = null;
                BigInteger maxLevel = -1;
                foreach (var detail in _detailList)
                {
                    if (detail._level <= level && maxLevel < detail._level)
                    {
                        maxLevel = detail._level;
                        ret = detail;
                    }
                }

                return ret;
            }

            /// <summary>
            /// Multiplies by 1074 and adds 1000 once per level, then divides by 1000 once per
            /// level, truncating each time. Level 1: 50 * 1074 + 1000 = 54700, and 54700 / 1000 =
            /// 54. Level 2: 54700 * 1074 + 1000 = 58748800, and two divisions by 1000 give 58.
            /// Level 0 or a negative level skips both loops and returns 50.
            /// </summary>
            public static BigInteger GetCost(int level)
            {
                BigInteger ret = 50;
                for(int i = 1; i <= level; ++i)
                {
                    ret = ret * 1074 + 1000;
                }

                for (int i = 1; i <= level; ++i)
                {
                    ret /= 1000;
                }

                return ret;
            }
        }


    }
}
