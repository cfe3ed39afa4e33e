/*
 * Describes shop entries. Type says how an item is bought, SellType says what the purchase gives,
 * and Data holds one entry's index, icon, int value and cost plus two store-specific strings. The
 * two converters read each enum from its own text key independently, so an entry needs both keys
 * to get both types.
 */
using UnityEngine;


namespace GameData
{
    public class Shop
    {
        public enum Type
        {
            Null = 0,
            Iap,
            AD,
            Cash,
        }

        /// <summary>
        /// Null is the zero default for an entry whose purchase effect is never set.
        /// </summary>
        public enum SellType
        {
            Null = 0,
            Gold, //골드충전
            Clear, //다음스테이지 클리어
            Auto, //캐릭터 자동전투
            CoolTime, //스킬 쿨타임 초기화
            Iap, //iap
            BlockAd,
        }

        /// <summary>
        /// _value and _cost are plain ints whose meaning depends on _sellType; the two strings
        /// start empty.
        /// </summary>
        public class Data
        {
            public int _index;
            public Type _type;
            public SellType _sellType;
            public Sprite _icon;
            public int _value;
            public int _cost;
            public string _google = string.Empty;
            public string _apple = string.Empty;
        }

        public class Convert
        {
            /// <summary>
            /// Case-sensitive exact match. "iap" is also a SellType key, but this method returns
            /// Type.Iap, which belongs to a different enum.
            /// </summary>
            public static Type ToType(string name)
            {
                if(name.Equals("iap"))
                {
                    return Type.Iap;
                }
                else if (name.Equals("ad"))
                {
                    return Type.AD;
                }
                else if (name.Equals("cash"))
                {
                    return Type.Cash;
                }

                return Type.Null;
            }

            /// <summary>
            /// The keys differ in style: "cooltime" has no underscore while "block_ad" has one, so
            /// "cool_time" returns Null. A null name throws.
            /// </summary>
            public static SellType ToSellType(string name)
            {
                if(name.Equals("gold"))
                {
                    return SellType.Gold;
                }
                else if (name.Equals("clear"))
                {
                    return SellType.Clear;
                }
                else if (name.Equals("auto"))
                {
                    return SellType.Auto;
                }
                else if (name.Equals("cooltime"))
                {
                    return SellType.CoolTime;
                }
                else if (name.Equals("iap"))
                {
                    return SellType.Iap;
                }
                else if (name.Equals("block_ad"))
                {
                    return SellType.BlockAd;
                }

                return SellType.Null;
            }
        }

    }
}
