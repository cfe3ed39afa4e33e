/*
 * Lists the actions that can add afforest points and maps their text keys to that list. Each Data
 * pairs a name and an action Type with the int number of points that action adds.
 */
namespace GameData
{
    public class Afforest
    {
        public enum Type
        {
            Null = 0,
            Tab, //탭 누르기
            UnitLevelUp, //파츠착용 시 유닛업
            UnitReborn, //파츠착용 시 유닛업
            HeroLevelUp, //플레이어 업
            HeroReborn, //플레이어 리본
            BossKill, //보스 킬
        }

        public class Data
        {
            public string _name = string.Empty;
            public Type _type;
            /// <summary>
            /// An int, so it holds whole points only; a Data that is never filled in adds 0.
            /// </summary>
            public int _increasePoint;
        }

        public class Convert
        {
            /// <summary>
            /// Case-sensitive whole-string match. "boss_kill" is also a key for
            /// Achievement.Convert, but here it yields Afforest.Type.BossKill, a separate enum, so
            /// the two results can't be mixed without a cast.
            /// </summary>
            public static Type ToType(string name)
            {
                if(name.Equals("tab"))
                {
                    return Type.Tab;
                }
                else if(name.Equals("unit_level_up"))
                {
                    return Type.UnitLevelUp;
                }
                else if (name.Equals("unit_reborn"))
                {
                    return Type.UnitReborn;
                }
                else if (name.Equals("hero_level_up"))
                {
                    return Type.HeroLevelUp;
                }
                else if (name.Equals("hero_reborn"))
                {
                    return Type.HeroReborn;
                }
                else if (name.Equals("boss_kill"))
                {
                    return Type.BossKill;
                }

                // Unknown or empty text ends here as Null.
                return Type.Null;

            }
        }
    }
}
