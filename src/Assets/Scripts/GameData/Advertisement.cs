/*
 * Describes an advertisement offer: its kind, an int rate, display text and four BigInteger
 * amounts split between accept and deny and between gold and in-app currency. ToType maps the keys
 * "fairy" and "adventure" onto the enum.
 */
using System.Numerics;
using UnityEngine;

namespace GameData
{
    public class Advertisement
    {
        public enum Type
        {
            Null = 0,
            Fairy, //요정소환
            Adventure, //탐험 시 크리티컬없이 처리
        }

        public class Data
        {
            public int _id;
            public int _rate;
            public string _text = string.Empty;
            /// <summary>
            /// All four amounts start at zero, so an offer that sets none of them carries no amount
            /// either way.
            /// </summary>
            public BigInteger _acceptGold = 0;
            public BigInteger _acceptIap = 0;
            public BigInteger _denyGold = 0;
            public BigInteger _denyIap = 0;
            public Type _type;
        }

        public class Convert
        {
            /// <summary>
            /// Exact, case-sensitive match; other text gives Null, and a null name throws.
            /// </summary>
            public static Type ToType(string name)
            {
                if(name.Equals("fairy"))
                {
                    return Type.Fairy;
                }
                else if(name.Equals("adventure"))
                {
                    return Type.Adventure;
                }

                return Type.Null;
            }
        }

    }
}
