/*
 * Holds one artifact's id, internal and display names, Unity sprite icon and the list of attribute
 * entries it grants.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Numerics;

namespace GameData
{
    public class Artifact
    {
        public class Data
        {
            public int _id;
            public string _name;
            public string _viewName;
            public Sprite _icon;
            public List<Attribute.Data> _attributeList = new List<Attribute.Data>();

            /// <summary>
            /// Field initialisers run before this body, so _attributeList is already a new, empty
            /// list here and each Data owns its own list.
            /// </summary>
            public Data()
            {
                _id = 0;
                _name = string.Empty;
                _viewName = string.Empty;
                _icon = null;
                _attributeList.Clear();
            }
        }
    }
}
