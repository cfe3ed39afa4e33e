/*
 * Pairs a unit's skill data with the attribute it carries; both start null until filled in.
 */
namespace GameData
{
    public class UnitSkill
    {
        public class Data
        {
            public Skill.Data? _skillData;
            public Attribute.Data? _attribute;


            public Data()
            {
                _skillData = null;
                _attribute = null;
            }
        }

    }
}
