/*
 * Names the two currencies, gold and in-app, and maps their text keys to the enum.
 */
namespace GameData
{
    public class Money
    {
        public enum Type
        {
            Null = 0,
            Gold,
            Iap,
        }

        public static class Convert
        {
            /// <summary>
            /// Uses the == operator rather than Equals, so a null name compares false and returns
            /// Null instead of throwing.
            /// </summary>
            public static Type ToType(string name)
            {
                if(name == "gold")
                {
                    return Type.Gold;
                }
                else if(name == "iap")
                {
                    return Type.Iap;
                }

                return Type.Null;
            }
        }
    }
}
