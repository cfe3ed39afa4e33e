/*
 * Holds the settings for one weapon: kind, start and end sounds, speed, and four lists of effect
 * names. It also provides a lookup that maps "body" or "bullet" to the kind and anything else to
 * Null.
 */
using System;
using System.Collections.Generic;

namespace GameData
{
	public class Weapon
	{
		public enum Type
		{ 
		    Null,
		    Body,
		    Bullet,
		}

        /// <summary>
        /// A value type holding List references, so copies of a Data share the same list objects.
        /// </summary>
        public struct Data
        {
            public string _name;
            public Type _type;
            public string _startSound;
            public string _endSound;
            public float _speed;
            public List<string> _startEffect;
            public List<string> _bulletEffect;
            public List<string> _endEffect;
            public List<string> _damageEffect;

            /// <summary>
            /// Assigns fresh empty lists instead of clearing the old ones. Lists still referenced
            /// by other copies of this struct are left unchanged, and every list is non-null
            /// afterwards.
            /// </summary>
            public void Release()
            {
                _name = string.Empty;
                _type = Type.Null;
                _startSound = string.Empty;
                _endSound = string.Empty;
                _speed = 0.0f;
                _startEffect = new List<string>();
                _bulletEffect = new List<string>();
                _endEffect = new List<string>();
                _damageEffect = new List<string>();
            }
        }

        public static class Convert
        {
            /// <summary>
            /// Uses a case-sensitive ordinal match, and a null name throws.
            /// </summary>
            public static Type ToType(string name)
            {
                if (name.Equals("body"))
                    return Type.Body;
            
                if (name.Equals("bullet"))
                    return Type.Bullet;

                return Type.Null;
            }
        }
	}
}
