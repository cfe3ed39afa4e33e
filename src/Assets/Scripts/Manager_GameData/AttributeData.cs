/*
 * Defines the attribute kinds a game data entry can carry, a record that scales a BigInteger
 * amount linearly with level, and a lookup that turns lowercase snake_case name strings into those
 * kinds. Convert.ToType resolves a name to a Type. Data holds that Type with a base amount and a
 * per-level increase. GetValue gives the amount at a chosen level. Release puts a record back to
 * the Null kind with zero amounts.
 */
using System;
using System.Numerics;

namespace GameData
{
	public class Attribute
	{
		/// <summary>
		/// Null is the fallback kind: ToType returns it for any unrecognised name and Release
		/// writes it back into a record.
		/// </summary>
		public enum Type
		{
		    Null,
            Berserker,
            Boost,
            Meteor,
            CriticalValue,
            ReinforceAura,
            ReinforceAuraEffect,
            GrandAuto,
            Spirite,
            Union,
            BountyHunter,
            Collaboration,
            Friendship,
            Strong,
            HotTime,
            TabThief,
            CriticalRate,
            Assassin,
            Adventurer,
            DoubleRate,
            TreaureHunter,
            FeverGold,
            PauseGold,
            FeverADUP,
            ClearADUP,
            CriticalCoolTime,
            ADUP,

			COOLTIME,
			BOSS_GOLD,
			BOSS_TIME,
			BOSS_LEAF,
			ENEMY_HP,
            CRITICAL_VALUE,
            CRITICAL_RATE,
            CRITICAL_GOLD,
            DOUBLE_RATE,
			REWARD_GOLD,
			TRIPLE_RATE,
			TREASURE_GOLD,

			BERSERKER_TIME,
			BERSERKER_DAMAGE,
            METEOR_DAMAGE,
            METEOR_KILL,
            BOOST_TIME,
            REINFORCEAURA_TIME,
            REINFORCEAURA_DAMAGE,
            REINFORCEAURA_GOLD,
			GRANDAUTO_TIME,

            REBORN_POINT,
            PHOTOSYNTHESIS,  
		}

        /// <summary>
        /// A value type, so assigning a Data copies all three fields. Using BigInteger means the
        /// scaled amount cannot overflow however high the level or increase gets.
        /// </summary>
        public struct Data
        {
            public Type _type;
            /// <summary>
            /// Amount at level 1; GetValue adds _increase once for each level above the first.
            /// </summary>
            public BigInteger _value;
            /// <summary>
            /// Added once per level past the first. Because BigInteger is signed, a negative
            /// increase makes the amount fall as the level rises.
            /// </summary>
            public BigInteger _increase;

            /// <summary>
            /// Sets the kind to Null and both amounts to zero, so GetValue afterwards returns 0 at
            /// every level.
            /// </summary>
            public void Release()
            {
                _type = Type.Null;
                _value = new BigInteger(0);
                _increase = new BigInteger(0);
            }

            /// <summary>
            /// Linear scaling from level 1. Example: _value 10, _increase 3, level 5 gives 10 + (5
            /// - 1) * 3 = 22, and level 1 gives just 10. A level of 0 or below is not rejected; it
            /// yields _value minus multiples of _increase.
            /// </summary>
            public BigInteger GetValue(BigInteger level)
            {
                BigInteger value = _value + ((level - 1) * _increase);
                return value;
            }
        }

        public static class Convert
        {
            /// <summary>
            /// Compares the name against each known string in turn with case-sensitive ordinal
            /// equality and returns on the first match, so "Boost" with a capital letter falls
            /// through to Null. A null name throws NullReferenceException at the first Equals call.
            /// </summary>
            public static Type ToType(string name)
            {
                if (name.Equals("berserker"))
                    return Type.Berserker;

                if (name.Equals("boost"))
                    return Type.Boost;

                if (name.Equals("meteor"))
                    return Type.Meteor;

                if (name.Equals("grand_auto"))
                    return Type.GrandAuto;

                if (name.Equals("critical_value"))
                    return Type.CriticalValue;

                if (name.Equals("reinforceaura"))
                    return Type.ReinforceAura;

                if (name.Equals("reinforceaura_effect"))
                    return Type.ReinforceAuraEffect;

                // The data string "spirit" maps to the enum member spelled Spirite.
                if (name.Equals("spirit"))
                    return Type.Spirite;

                if (name.Equals("union"))
                    return Type.Union;

                if (name.Equals("bounty_hunter"))
                    return Type.BountyHunter;

                if (name.Equals("collaboration"))
                    return Type.Collaboration;

                if (name.Equals("friendship"))
                    return Type.Friendship;

                if (name.Equals("hot_time"))
                    return Type.HotTime;

                // "treasure_hunter" maps to the member spelled TreaureHunter.
                if (name.Equals("treasure_hunter"))
                    return Type.TreaureHunter;

                if (name.Equals("tab_thief"))
                    return Type.TabThief;

                if (name.Equals("critical_rate"))
                    return Type.CriticalRate;

                if (name.Equals("assassin"))
                    return Type.Assassin;

                if (name.Equals("adventurer"))
                    return Type.Adventurer;

				if (name.Equals("adup"))
					return Type.ADUP;

				if (name.Equals("cooltime"))
					return Type.COOLTIME;

				if (name.Equals("boss_gold"))
					return Type.BOSS_GOLD;

				if (name.Equals("enemy_hp"))
					return Type.ENEMY_HP;

                if (name.Equals("critical_value"))
                    return Type.CRITICAL_VALUE;

                if (name.Equals("critical_rate"))
                    return Type.CRITICAL_RATE;
                
				if (name.Equals("double_rate"))
					return Type.DoubleRate;
                
				if (name.Equals("reward_gold"))
					return Type.REWARD_GOLD;

				if (name.Equals("berserker_time"))
					return Type.BERSERKER_TIME;

				if (name.Equals("berserker_damage"))
					return Type.BERSERKER_DAMAGE;

                if (name.Equals("meteor_damage"))
                    return Type.METEOR_DAMAGE;

                if (name.Equals("reinforceaura_time"))
                    return Type.REINFORCEAURA_TIME;

                if (name.Equals("reinforceaura_damage"))
                    return Type.REINFORCEAURA_DAMAGE;

                if (name.Equals("reinforceaura_gold"))
                    return Type.REINFORCEAURA_GOLD;
                
                if (name.Equals("grand_auto_time"))
					return Type.GRANDAUTO_TIME;

                if (name.Equals("clear_adup"))
                    return Type.ClearADUP;

                if (name.Equals("boost_time"))
                    return Type.BOOST_TIME;

                if (name.Equals("meteor_kill"))
                    return Type.METEOR_KILL;

                if (name.Equals("triple_rate"))
                    return Type.TRIPLE_RATE;
                
                if (name.Equals("critical_gold"))
                    return Type.CRITICAL_GOLD;

                if (name.Equals("reborn_point"))
                    return Type.REBORN_POINT;

                if (name.Equals("fever_gold"))
                    return Type.FeverGold;

                // This name and "pause_gold" further down both yield PauseGold.
                if (name.Equals("decadence_ring"))
                    return Type.PauseGold;

                if (name.Equals("critical_cooltime"))
                    return Type.CriticalCoolTime;

                if (name.Equals("fever_adup"))
                    return Type.FeverADUP;
                
                if (name.Equals("boss_leaf"))
					return Type.BOSS_LEAF;

				if (name.Equals("treasure_gold"))
					return Type.TREASURE_GOLD;

				if (name.Equals("boss_time"))
					return Type.BOSS_TIME;

                if (name.Equals("pause_gold"))
                    return Type.PauseGold;
                
                if (name.Equals("strong"))
                    return Type.Strong;

                if (name.Equals("photosynthesis"))
                    return Type.PHOTOSYNTHESIS;

                // Unknown names are logged only while GameManager.DEBUG is true; otherwise the
                // miss is silent and the caller just gets Null.
                if (GameManager.DEBUG)
                    UnityEngine.Debug.Log("can not found attribute type " + name);

                return Type.Null;
            }
        }
	}
}
