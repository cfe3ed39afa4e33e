/*
 * Defines the achievement categories and a record for one achievement. Convert.ToType turns
 * lowercase underscore keys such as "boss_kill" into a Type value, which can be stored in
 * Data._type next to the target number in _value. Text it does not recognise yields Type.Null
 * rather than an error.
 */
namespace GameData
{
    public class Achievement
    {
        public enum Type
        {
            /// <summary>
            /// Null is the zero value, so it is both the default of an unassigned Data._type and
            /// what ToType returns for unknown text. The later members count up from 1, so
            /// inserting one mid-list shifts the numbers of every member after it.
            /// </summary>
            Null = 0,
            EnemyKill,
            BossKill,
            ReachStage,
            HaveArtifact,
            UpgradeArtifact,
            MinionLevel,
            MinionReborn,
            HeroLevel,
            HeroReborn,
            SkillUse,
            FairyTouch,
            ComboEvent,
            TabGod,
            AfforestFullReward,
            UnlockParts,


        }

        /// <summary>
        /// The three strings start empty rather than null, while _type defaults to Null and _value
        /// to 0 until they are filled in.
        /// </summary>
        public class Data
        {
            public string _name = string.Empty;
            public string _apple = string.Empty;
            public string _google = string.Empty;
            public Type _type;
            public int _value;
        }

        public class Convert
        {
            /// <summary>
            /// Matches the whole string with string.Equals, which is ordinal and case-sensitive, so
            /// "Boss_Kill" or "boss_kill " falls through to Null. A null name throws
            /// NullReferenceException at the first comparison.
            /// </summary>
            public static Type ToType(string name)
            {
                if (name.Equals("enemy_kill"))
                {
                    return Type.EnemyKill;
                }
                else if (name.Equals("boss_kill"))
                {
                    return Type.BossKill;
                }
                else if (name.Equals("reach_stage"))
                {
                    return Type.ReachStage;
                }
                else if (name.Equals("have_artifact"))
                {
                    return Type.HaveArtifact;
                }
                else if (name.Equals("upgrade_artifact"))
                {
                    return Type.UpgradeArtifact;
                }
                else if (name.Equals("minion_level"))
                {
                    return Type.MinionLevel;
                }
                else if (name.Equals("minion_reborn"))
                {
                    return Type.MinionReborn;
                }
                else if (name.Equals("hero_level"))
                {
                    return Type.HeroLevel;
                }
                else if (name.Equals("hero_reborn"))
                {
                    return Type.HeroReborn;
                }
                else if (name.Equals("skill_use"))
                {
                    return Type.SkillUse;
                }
                else if (name.Equals("fairy_touch"))
                {
                    return Type.FairyTouch;
                }
                else if (name.Equals("combo_event"))
                {
                    return Type.ComboEvent;
                }
                else if (name.Equals("tab_god"))
                {
                    return Type.TabGod;
                }
                else if (name.Equals("afforest_full_reward"))
                {
                    return Type.AfforestFullReward;
                }
                else if (name.Equals("unlock_parts"))
                {
                    return Type.UnlockParts;
                }

                // Empty or unlisted text ends here, so callers treat Null as no match.
                return Type.Null;
            }
        }
    }
}
