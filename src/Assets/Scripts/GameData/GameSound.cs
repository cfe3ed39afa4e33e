/*
 * Pairs a sound clip with its name, id and count, and marks whether it plays as background music
 * or as an effect. ToType reads "bgm" or "effect".
 */
using UnityEngine;

namespace GameData
{
    public class GameSound
    {
        public enum Type
        {
            Null = 0,
            Bgm,
            Effect,
        }

        /// <summary>
        /// This is a struct, so assigning or passing a Data copies it; changing _count on a copy
        /// leaves the stored one unchanged.
        /// </summary>
        public struct Data
        {
            public string _name;
            public int _id;
            public Type _type;
            public AudioClip _clip;
            public int _count;
        }

        public class Convert
        {
            /// <summary>
            /// Other text, including different casing, gives Null; a null name throws.
            /// </summary>
            public static Type ToType(string name)
            {
                if(name.Equals("bgm"))
                {
                    return Type.Bgm;
                }
                else if (name.Equals("effect"))
                {
                    return Type.Effect;
                }

                return Type.Null;
            }
        }
    }

}
