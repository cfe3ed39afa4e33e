/*
 * Defines the skill kinds, a per-skill record of names, icons, kind and optional weapon settings,
 * and a lookup from lowercase snake_case names to kinds. Convert.ToType resolves a name string to
 * a Type, which Data stores alongside its two sprites. Because _weapon is a nullable Weapon.Data,
 * a record can carry no weapon settings at all. Release returns a record to that empty state.
 */
using System;
using UnityEngine;

namespace GameData
{
    public class Skill
    {
        public enum Type
        {
            Null,
            Berserker,
            Meteor,
            ReinforceAura,
            Boost,
            GrandAuto,
            Reborn,
            Spirite,
            Union,
            HotTime,
            BountyHunter,
            CriticalValue,
            AllPowerUp,
            FriendShip,
            CriticalRate,
            PowerUp,
            BossBonus,
            TabThief,
            Purify,
            Adventurer,
            TabDouble,
            Assassin,
            TreasureHunter,
            HeroPowerUp,
            DoubleRate,

            UnitBody,
        }

        /// <summary>
        /// A value type; copying it copies the weapon struct too, but any lists inside that weapon
        /// stay shared between the copies.
        /// </summary>
        public struct Data
        {
            public string _name;
            public string _viewName;
            public Sprite _icon;
            public Sprite _slotIcon;
            public Type _type;
            /// <summary>
            /// Null means this skill has no weapon settings; check HasValue before reading Value.
            /// </summary>
            public Weapon.Data? _weapon;

            /// <summary>
            /// Drops both sprite references and the weapon settings, empties both names and sets
            /// the kind to Null.
            /// </summary>
            public void Release()
            {
                _name = string.Empty;
                _viewName = string.Empty;
                _icon = null;
                _slotIcon = null;
                _type = Type.Null;
                _weapon = null;
            }
        }

        public static class Convert
        {
            /// <summary>
            /// Checks each name in turn with case-sensitive ordinal equality and returns on the
            /// first match; a null name throws. Several names differ from their members, for
            /// example "all_power" gives AllPowerUp, "spirit" gives Spirite and "friendship" gives
            /// FriendShip.
            /// </summary>
            public static Type ToType(string name)
            {
                if (name.Equals("berserker"))
                    return Type.Berserker;

                if (name.Equals("meteor"))
                    return Type.Meteor;

                if (name.Equals("reinforceaura"))
                    return Type.ReinforceAura;

                if (name.Equals("boost"))
                    return Type.Boost;

                if (name.Equals("grand_auto"))
                    return Type.GrandAuto;

                if (name.Equals("reborn"))
                    return Type.Reborn;

                if (name.Equals("spirit"))
                    return Type.Spirite;

                if (name.Equals("union"))
                    return Type.Union;

                if (name.Equals("hot_time"))
                    return Type.HotTime;

                if (name.Equals("bounty_hunter"))
                    return Type.BountyHunter;

                if (name.Equals("critical_value"))
                    return Type.CriticalValue;

                if (name.Equals("all_power"))
                    return Type.AllPowerUp;

                if (name.Equals("friendship"))
                    return Type.FriendShip;

                if (name.Equals("critical_rate"))
                    return Type.CriticalRate;

                if (name.Equals("power_up"))
                    return Type.PowerUp;

                if (name.Equals("boss_bonus"))
                    return Type.BossBonus;
                
                if (name.Equals("tab_thief"))
                    return Type.TabThief;

                if (name.Equals("purify"))
                    return Type.Purify;

                if (name.Equals("adventurer"))
                    return Type.Adventurer;

                if (name.Equals("tab_double"))
                    return Type.TabDouble;

                if (name.Equals("hero_power_up"))
                    return Type.HeroPowerUp;

                if (name.Equals("assassin"))
                    return Type.Assassin;

                if (name.Equals("treasure_hunter"))
                    return Type.TreasureHunter;

                if (name.Equals("double_rate"))
                    return Type.DoubleRate;
                
                // The miss is logged only while GameManager.DEBUG is true; either way the caller
                // gets Type.Null.
                if (GameManager.DEBUG)
                    UnityEngine.Debug.Log("can not found skill type " + name);
                
                return Type.Null;
            }
        }
    }
}
