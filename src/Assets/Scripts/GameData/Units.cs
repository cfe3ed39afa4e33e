/*
 * Describes a unit: its id, names, role Type, Unity icon, prefab GameObject and default skill.
 * ToType reads the role from text keys such as "enemy_boss". The constructor sets every field to
 * empty or null, so a Data that is never filled in has Type.Null and no visuals.
 */
using UnityEngine;
using System.Numerics;


namespace GameData
{
    public class Unit
    {
        public enum Type
        {
            Null = 0,
            Player,
            Minion,
            Enemy,
            EnemyBoss,
            Special,
            Auto, //자동죽음
        }

        /// <summary>
        /// All the reference fields start null, so code reading _icon, _gameObject or _defaultSkill
        /// has to cope with a Data that was never filled in.
        /// </summary>
        public class Data
        {
            public int _id;
            public string _name;
            public string _viewName;
            public Type _type;
            public Sprite _icon;
            public GameObject _gameObject;
            public Skill.Data? _defaultSkill;

            public Data()
            {
                _id = 0;
                _name = string.Empty;
                _viewName = string.Empty;
                _type = Type.Null;
                _icon = null;
                _gameObject = null;
                _defaultSkill = null;
            }
        }

        public static class Convert
        {
            /// <summary>
            /// Whole-string, case-sensitive match. Each key is distinct, so the order of the
            /// branches does not change the result. Unknown text gives Null, and a null name
            /// throws.
            /// </summary>
            public static Type ToType(string name)
            {
                if(name.Equals("player"))
                {
                    return Type.Player;
                }
                else if (name.Equals("minion"))
                {
                    return Type.Minion;
                }
                else if (name.Equals("enemy"))
                {
                    return Type.Enemy;
                }
                else if (name.Equals("enemy_boss"))
                {
                    return Type.EnemyBoss;
                }
                else if (name.Equals("auto"))
                {
                    return Type.Auto;
                }
                else if (name.Equals("special"))
                {
                    return Type.Special;
                }

                return Type.Null;
            }
        }

    }
}
