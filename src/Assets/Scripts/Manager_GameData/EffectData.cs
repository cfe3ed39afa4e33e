/*
 * Holds the settings for one visual effect: prefab, name, count, duration, display type, placement
 * target and loop flag. Convert turns lowercase name strings into the Type and Target enums and
 * returns Null for anything it does not recognise.
 */
using System;
using UnityEngine;

namespace GameData
{
	public class Effect
	{
        public enum Target
        { 
		    Null,
		    Damage,
            Info,
		    Ground,
		}

        public enum Type
        {
            Null,
            Billboard,
            Billbaord_2D,
        }

        public struct Data
        {
            public GameObject _prefab;
            public string _name;
            public int _count;
            public float _time;
            public Type _type;
            public Target _target;
            public bool _loop;

            /// <summary>
            /// Drops the prefab reference and sets name, count, type, target and loop back to
            /// empty, zero or Null.
            /// </summary>
            public void Release()
            {
                _prefab = null;
                _name = string.Empty;
                _count = 0;
                _type = Type.Null;
                _target = Target.Null;
                _loop = false;
            }
        }

        public class Convert
        {
            /// <summary>
            /// Uses a case-sensitive ordinal match, and a null name throws. "billboard_2d" maps to
            /// the member spelled Billbaord_2D.
            /// </summary>
            public static Type ToType(string name)
            {
                if (name.Equals("billboard"))
                    return Type.Billboard;

                if (name.Equals("billboard_2d"))
                    return Type.Billbaord_2D;

                return Type.Null;
            }

            /// <summary>
            /// Follows the same matching rules as ToType; any other string gives Target.Null.
            /// </summary>
            public static Target ToTarget(string name)
            {
                if (name.Equals("damage"))
                    return Target.Damage;

                if (name.Equals("info"))
                    return Target.Info;

                if (name.Equals("ground"))
                    return Target.Ground;

                return Target.Null;
            }

        }
	}
}
