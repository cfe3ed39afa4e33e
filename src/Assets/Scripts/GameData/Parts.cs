/*
 * Describes equipment parts: a slot side and a category enum, a Data record for one part, a
 * comparer and a string converter. Data holds display info, per-side scene objects, price, sell
 * price, six unlock thresholds and an optional attribute. Wearable checks a player's progress
 * against those thresholds. Sort orders parts by their _typeIndex field. Convert maps a lowercase
 * category word to the Type enum.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Numerics;

namespace GameData
{
    public class Parts
    {
        public enum ObjectType
        {
            Null = 0,
            Right, //오른쪽이 먼저
            Left,
        }

        public enum Type
        {
            Null = 0,
            Weapon,
            Hand,
            Head,
            Amulet,
            Ring,
        }

        public class Data
        {
            public int _id;
            public string _name;
            public string _viewName;
            public string _animationName;
            public Sprite _icon;
            /// <summary>
            /// Holds the scene object for each side of the part, keyed by ObjectType.
            /// </summary>
            public Dictionary<ObjectType, GameObject> _gameObjectDic;
            /// <summary>
            /// Sort key that Sort compares; it has no link to _type in this code.
            /// </summary>
            public int _typeIndex;
            public Type _type;
            public Money.Type _costType;
            public int _cost;
            public BigInteger _sellCost;
            public int _playerLevel;
            public int _playerReborn;
            public int _minionLevel;
            public int _minionReborn;
            public int _bossKill;
            public int _afforestTab;
            /// <summary>
            /// Starts as null from the constructor.
            /// </summary>
            public Attribute.Data? _attribute;

            /// <summary>
            /// The dictionary is created here, so callers can add to it without a null check. Every
            /// unlock threshold starts at 0, so a new part passes Wearable for any non-negative
            /// progress.
            /// </summary>
            public Data()
            {
                _id = 0;
                _name = string.Empty;
                _viewName = string.Empty;
                _animationName = string.Empty;
                _icon = null;
                _gameObjectDic = new Dictionary<ObjectType, GameObject>();
                _typeIndex = 0;
                _type = Type.Null;
                _costType = Money.Type.Null;
                _cost = 0;
                _sellCost = 5000;
                _playerLevel = 0;
                _minionLevel = 0;
                _bossKill = 0;
                _afforestTab = 0;
                _attribute = null;
            }

            /// <summary>
            /// All six values must reach their thresholds, and one shortfall fails the check. For
            /// example, with _playerLevel 12 and playerLevel 10 the result is false whatever the
            /// other values are.
            /// </summary>
            public bool Wearable(BigInteger playerLevel, BigInteger playerReborn, BigInteger bossKill,
                                 BigInteger minionLevel, BigInteger minionReborn, BigInteger afforestTab)
            {
                if(playerLevel >= _playerLevel && playerReborn >= _playerReborn && bossKill >= _bossKill 
                    && minionLevel >= _minionLevel && minionReborn >= _minionReborn && afforestTab >= _afforestTab)
                {
                    return true;
                }

                return false;
            }
        }


        public class Sort : IComparer<Data>
        {
            public int Compare(Data left, Data right)
            {
                if(left == null)
                {
                    return -1;
                }

                if (right == null)
                {
                    return 0;
                }

                // Orders parts by ascending _typeIndex. Equal indices return 0, and List.Sort is
                // unstable, so parts with the same index keep no set order.
                if(left._typeIndex < right._typeIndex)
                {
                    return -1;
                }

                if(left._typeIndex > right._typeIndex)
                {
                    return 1;
                }

                return 0;
            }
        }

        public static class Convert
        {
            /// <summary>
            /// Matching is exact and case-sensitive, so "Weapon" returns Type.Null. The word "hat"
            /// maps to Type.Head. A null name throws, because Equals is called on it.
            /// </summary>
            public static Type ToType(string name)
            {
                if(name.Equals("weapon"))
                {
                    return Type.Weapon;
                }
                else if(name.Equals("hand"))
                {
                    return Type.Hand;
                }
                else if(name.Equals("hat"))
                {
                    return Type.Head;
                }
                else if(name.Equals("amulet"))
                {
                    return Type.Amulet;
                }
                else if(name.Equals("ring"))
                {
                    return Type.Ring;
                }

                return Type.Null;
            }
        }
    }
}
